/*
 * Builds a yes/no purchase popup for enlarging the pasture, made of a headline, an icon with the
 * flock-size increase, a price tag between the two buttons, and a background sized to fit. Create
 * stacks these blocks downward from the root with a running offset. It then shifts them all up by
 * half the total height so the stack is centred on the root.
 */
using UnityEngine;

public class PopupIncreasePasture : PopupYesNoPrice
{
	/// <summary>
	/// offsetY is the running distance from the top: each block is centred at -offsetY - height/2,
	/// then offsetY grows by that height plus 0.06 spacing. For example, a 0.1 high headline sits
	/// at -0.11 and leaves offsetY at 0.22, so the 0.30 content sits at -0.37.
	/// </summary>
	public static Popup Create(PopupQueue.PopupIncreasePastureParameters param)
	{
		if (param.ShouldPause)
		{
			Popup.StopTimeScale();
		}

		Vector2 size = PopupYesNoPrice.DEFAULT_SIZE;

		int layer = LayerID.UI;
		const float blockSpacing = 0.06f;
		float offsetY = blockSpacing;
		const float backgroundAlpha = 0.4f;

		GameObject root = new GameObject("PopupRoot");
		PopupIncreasePasture popup = root.AddComponent<PopupIncreasePasture>();
		popup.mPauseGame = param.ShouldPause;
		popup.mCancelCallback = param.CallbackCancel;


		//1. Headline
		float blockHeight = 0f;
		GameObject headline = PopupYesNoPrice.CreateHeadline(size, param.Title, out blockHeight);
		headline.transform.parent = root.transform;
		headline.transform.localPosition = new Vector3(0f, -offsetY - blockHeight * 0.5f, -1.0f);
		offsetY += blockHeight + blockSpacing;
		
		//2. Content
		Vector2 contentSize = new Vector2(size.x * 0.6f, 0.30f);
		GameObject content = popup.CreateContent(contentSize, param.FlockSizeIncrease);
		content.transform.parent = root.transform;
		blockHeight = contentSize.y;
		content.transform.localPosition = new Vector3(0f, -offsetY - blockHeight * 0.5f, -1.0f);
		offsetY += blockHeight + blockSpacing;

		//3. Buttons
		float priceHeight = 0f;
		GameObject priceRoot = popup.CreatePriceTag(param.Prices, out priceHeight);
		priceRoot.transform.parent = root.transform;

		const float buttonHeight = 0.5f * 0.5f;
		GameObject buttons = popup.GetButtons(size, buttonHeight, param.CallbackCancel, param.CallbackConfirm, param.ShouldPause, backgroundAlpha);
		buttons.transform.parent = root.transform;
		blockHeight = buttonHeight;
		// The button row takes the taller of the 0.25 button height and the price tag's height.
		buttons.transform.localPosition = new Vector3(0f, -offsetY - Mathf.Max(blockHeight, priceHeight) * 0.5f, -1.1f);
		offsetY += Mathf.Max(blockHeight, priceHeight) + blockSpacing;
		
		ButtonInputHandler[] handlers = buttons.GetComponentsInChildren<ButtonInputHandler>();
		// The price tag is set in world space at the midpoint of the first two button handlers so
		// it sits between them; GetButtons must yield at least two.
		Vector3 middlePosition = (handlers[0].transform.position + handlers[1].transform.position) * 0.5f;
		priceRoot.transform.position = middlePosition;
		// Bottom margin added before the background is sized.
		offsetY += blockSpacing;

		//4. Background
		GameObject background = popup.CreateBackground(new Vector2(size.x, offsetY), backgroundAlpha);
		background.transform.parent = root.transform;
		// The background spans the full stack height, from 0 down to -offsetY, shifted left by
		// half its width.
		background.transform.localPosition = new Vector3(-size.x * 0.5f, -offsetY, 0f);
		size.y = offsetY;

		// The scale combines screen density and the available screen height.
		root.transform.localScale = Vector3.one * ScreenData.densityScale;
		root.transform.localScale *= Config.GetAvailableScreenHeight(true);

		// Place Popup in the middle of the screen
		PlaceInMidOfScreen(root, true);

		// Moves each block up by half the stack height so the stack is centred on the root; a
		// stack from 0 to -1.0 ends up from 0.5 to -0.5.
		headline.transform.localPosition += new Vector3(0f, offsetY * 0.5f, 0f);
		content.transform.localPosition += new Vector3(0f, offsetY * 0.5f, 0f);
		buttons.transform.localPosition += new Vector3(0f, offsetY * 0.5f, 0f);
		priceRoot.transform.localPosition += new Vector3(0f, offsetY * 0.5f, 0f);
		background.transform.localPosition += new Vector3(0f, offsetY * 0.5f, 0f);

		foreach (Transform child in root.GetComponentsInChildren<Transform>())
		{
			child.gameObject.layer = layer;
		}
		
		GoogleAnalyticsHandler.LogView("INCREASE_PASTURE_POPUP");

		return popup;
	}
	
	/// <summary>
	/// Lays out the flock icon on the left, the +amount text anchored right at the right edge, and
	/// a stretch-box panel filling the gap between them.
	/// </summary>
	protected GameObject CreateContent(Vector2 size, int amount)
	{
		GameObject root = new GameObject("GraphicsRoot");
		
		float fontSize = size.y * FONT_SIZE_TEXT;

		GameObject icon = new GameObject("Icon");
		SpriteRenderer iconRenderer = icon.AddComponent<SpriteRenderer>();
		iconRenderer.sprite = PopupConfiguration.IconFlocksize();
		// Scales the icon so its height equals size.y; a sprite 1.5 tall with size.y 0.30 gets
		// scale 0.2.
		icon.transform.localScale = Constant.Vector3.one * (size.y / iconRenderer.bounds.size.y);
		icon.transform.parent = root.transform;
		icon.transform.localPosition = new Vector3(-size.x * 0.5f + iconRenderer.bounds.extents.x, -fontSize, 0f - 0.1f);
		
		GameObject desc = new GameObject("Text");
		CCText text = desc.AddComponent<CCText>();
		text.transform.parent = root.transform;
		text.Text = string.Format("+{0}", amount);
		text.HorizontalAnchor = CCText.HorizontalAnchorMode.Right;
		text.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		text.Alignment = CCText.AlignmentMode.Right;
		BitmapManager.SetupMaterial(text, GlobalGameObjects.PopupProvider.materialUpgradePasture);
		text.Color = Constant.Color.white;
		
		text.transform.localScale = Constant.Vector3.one * size.y * 0.8f;
		text.transform.localPosition = new Vector3(size.x * 0.5f, 0f, -1f);
		
		// The mesh bounds are recalculated so the renderer width read below reflects the new text.
		text.mesh.RecalculateBounds();

		// The panel width is what remains after half the icon's width and the full text width, and
		// its height is half the content height.
		Vector2 bgSize = new Vector2(size.x - iconRenderer.bounds.extents.x - text.GetComponent<Renderer>().bounds.size.x, size.y * 0.5f);
		StretchBox innerPanel = new StretchBox(bgSize.x, bgSize.y, 0.15f, PopupConfiguration.ProgressbarStretchbox(), PopupConfiguration.PopupBackgroundMaterial());
		innerPanel.gameObject.transform.parent = root.transform;
		innerPanel.gameObject.transform.localPosition = new Vector3(icon.transform.localPosition.x, -bgSize.y * 0.5f - fontSize, 0f);
		innerPanel.gameObject.transform.localScale = Constant.Vector3.one;

		return root;
	}
}
