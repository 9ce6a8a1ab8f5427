/*
 * Builds the popup offering gems for missing resources. Create stacks the headline, the text, the
 * resource row and the button row downwards from the root. After each part, filledHeight grows by
 * that part's height plus kInternalBorder. The final depth sizes the background, and every part is
 * then shifted up by half of it so the root sits in the middle. The root is scaled by density and
 * free screen height, placed mid-screen and put on the UI layer, and the back button runs the
 * cancel callback.
 */
using System;
using UnityEngine;
using galrerel;

/// <summary>
/// Offers to pay the resources that are missing for a purchase with gems: a headline, a short
/// text, one icon with its amount per missing resource, the gem price between the yes/no buttons.
/// </summary>
public class PopupMissingResources : PopupYesNoPrice
{
	/// <summary>
	/// Layout of the popup, set in the scene's PopupConfiguration.
	/// </summary>
	[Serializable]
	public class PopupMissingResourcesConfig
	{
		// Popup size relative to the default popup size.
		public float sizeFactor = 1.25f;
		// Height of one missing resource (icon and amount).
		public float resourceHeight = 0.22f;
		// Horizontal room taken by one missing resource.
		public float resourceWidth = 0.45f;
		public float textHeight = 0.2f;
	}

	private const float kInternalBorder = 0.06f;
	private const float kBorderDistance = 0.4f;
	private const float kButtonHeight = 0.25f;

	public static Popup Create(PopupQueue.PopupMissingResourcesParameters param)
	{
		if (param.ShouldPause)
		{
			Popup.StopTimeScale();
		}

		PopupMissingResourcesConfig config = PopupConfiguration.PopupMissingResourcesConfig();
		// Without a scene configuration, the field defaults of PopupMissingResourcesConfig are
		// used.
		if (config == null)
		{
			config = new PopupMissingResourcesConfig();
		}

		Vector2 popupSize = Popup.DEFAULT_SIZE * config.sizeFactor;
		// filledHeight is the running depth below the top; each part is centred at minus that
		// depth minus half its height. With a headline 0.3 high, it sits at -0.21 and filledHeight
		// becomes 0.06 + 0.3 + 0.06 = 0.42.
		float filledHeight = kInternalBorder;

		GameObject go = new GameObject("PopupRoot");
		PopupMissingResources popup = go.AddComponent<PopupMissingResources>();
		popup.mPauseGame = param.ShouldPause;
		popup.mCancelCallback = param.CallbackCancel;

		float height = 0f;
		string title = string.IsNullOrEmpty(param.Title) ? Strings.T_POPUP_NOT_ENOUGH_RESOURCES_TITLE : param.Title;
		GameObject headline = Popup.CreateHeadline(popupSize, title, out height);
		headline.transform.parent = go.transform;
		headline.transform.localPosition = new Vector3(0f, -filledHeight - height * 0.5f, -1f);
		filledHeight += height + kInternalBorder;

		string text = string.IsNullOrEmpty(param.Text) ? Strings.T_POPUP_NOT_ENOUGH_RESOURCES_TEXT : param.Text;
		GameObject description = CreateDescription(popupSize, text, config.textHeight);
		description.transform.parent = go.transform;
		// The rendered height after fitting is used, not config.textHeight, which is only the
		// limit given to the fit.
		height = description.GetComponent<Renderer>().bounds.size.y;
		description.transform.localPosition = new Vector3(0f, -filledHeight - height * 0.5f, -1f);
		filledHeight += height + kInternalBorder;

		GameObject resources = CreateMissingResources(param.MissingResources, config);
		resources.transform.parent = go.transform;
		resources.transform.localPosition = new Vector3(0f, -filledHeight - config.resourceHeight * 0.5f, -1f);
		// The row's full height is reserved even when there are no missing resources.
		filledHeight += config.resourceHeight + kInternalBorder;

		float priceTagHeight = 0f;
		GameObject priceTag = popup.CreatePriceTag(new ShopItem.CurrencyPrices[] { new ShopItem.CurrencyPrices(Resource.Gem, param.GemCost) }, out priceTagHeight);
		priceTag.transform.parent = go.transform;

		GameObject buttonRoot = popup.GetButtons(popupSize, kButtonHeight, param.CallbackCancel, param.CallbackConfirm, param.ShouldPause, kBorderDistance);
		buttonRoot.transform.parent = go.transform;
		// The row is as tall as the taller of the buttons and the price tag: with a tag 0.3 high,
		// the row is 0.3.
		float rowHeight = Mathf.Max(kButtonHeight, priceTagHeight);
		buttonRoot.transform.localPosition = new Vector3(0f, -filledHeight - rowHeight * 0.5f, -1.1f);
		filledHeight += rowHeight + kInternalBorder;

		// The price sits between the no and the yes button.
		ButtonInputHandler[] buttons = buttonRoot.GetComponentsInChildren<ButtonInputHandler>();
		// This uses the first two handlers found under the button root. It is set in world space
		// while the root is still at the origin with scale 1, so it equals a local position and
		// survives the later scaling and the shift.
		priceTag.transform.position = (buttons[0].transform.position + buttons[1].transform.position) * 0.5f;

		// Together with the border after the button row, this leaves two borders below the
		// buttons.
		filledHeight += kInternalBorder;
		GameObject background = popup.CreateBackground(new Vector2(popupSize.x, filledHeight), kBorderDistance);
		background.transform.parent = go.transform;
		// The background's corner is half the width left of the centre and at the full stacked
		// depth, so it spans the whole stack.
		background.transform.localPosition = new Vector3(-popupSize.x * 0.5f, -filledHeight, 0f);

		go.transform.localScale = Constant.Vector3.one * ScreenData.densityScale;
		// The scale is the density scale times the available screen height.
		go.transform.localScale *= Config.GetAvailableScreenHeight();
		Popup.PlaceInMidOfScreen(go);

		// Everything was stacked downwards from the root; move it up so the root is the middle.
		Vector3 halfOffsetUp = new Vector3(0f, filledHeight * 0.5f, 0f);
		// With filledHeight 1.2, each part moves up 0.6, so the stack spans +0.6 to -0.6 around
		// the root.
		headline.transform.localPosition += halfOffsetUp;
		description.transform.localPosition += halfOffsetUp;
		resources.transform.localPosition += halfOffsetUp;
		buttonRoot.transform.localPosition += halfOffsetUp;
		priceTag.transform.localPosition += halfOffsetUp;
		background.transform.localPosition += halfOffsetUp;

		foreach (Transform t in go.GetComponentsInChildren<Transform>())
		{
			t.gameObject.layer = LayerID.UI;
		}

		// The back button cancels just like the no button.
		popup.backbuttonCallback += param.CallbackCancel;

		return popup;
	}

	private static GameObject CreateDescription(Vector2 size, string text, float maxHeight)
	{
		GameObject descriptionObject = new GameObject("Text");
		CCText description = descriptionObject.AddComponent<CCText>();
		description.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		description.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		Popup.SetUpTextBox(description, text, GlobalGameObjects.PopupProvider.materialChallengeDescription);
		Popup.FitTextBoxInSpace(description, size.x * 0.85f, maxHeight, Popup.FONT_SIZE_TEXT);
		return descriptionObject;
	}

	/// <summary>
	/// One icon with the missing amount next to it per resource, centred as a row.
	/// </summary>
	private static GameObject CreateMissingResources(ShopItem.CurrencyPrices[] missingResources, PopupMissingResourcesConfig config)
	{
		GameObject root = new GameObject("MissingResources");
		// A null list gives an empty row object.
		if (missingResources == null)
		{
			return root;
		}

		// This centres the row on the root: three resources with width 0.45 start at -0.45 and sit
		// at -0.45, 0 and 0.45.
		float startX = -(missingResources.Length - 1) * config.resourceWidth * 0.5f;
		for (int i = 0; i < missingResources.Length; i++)
		{
			ResourceDisplay.ResourceGraphics graphics = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(missingResources[i].resource);

			GameObject entry = new GameObject(missingResources[i].resource.ToString());
			entry.transform.parent = root.transform;
			entry.transform.localPosition = new Vector3(startX + i * config.resourceWidth, 0f, 0f);

			GameObject iconObject = new GameObject("Icon");
			iconObject.transform.parent = entry.transform;
			SpriteRenderer icon = iconObject.AddComponent<SpriteRenderer>();
			icon.sprite = graphics.IconWithshadow;
			float iconHeight = icon.bounds.size.y;
			// The icon is scaled so its height equals resourceHeight. A sprite of zero height
			// keeps scale 1, which avoids a division by zero.
			if (iconHeight > Mathf.Epsilon)
			{
				iconObject.transform.localScale = Constant.Vector3.one * (config.resourceHeight / iconHeight);
			}
			// The icon sits left of the entry's centre, and the amount text starts at the centre,
			// left-anchored, so the text runs to the right of the icon.
			iconObject.transform.localPosition = new Vector3(-config.resourceWidth * 0.2f, 0f, 0f);

			GameObject amountObject = new GameObject("Amount");
			amountObject.transform.parent = entry.transform;
			CCText amount = Helper.CreateText(amountObject, graphics.amountMaterial, missingResources[i].amount.ToString());
			amount.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
			amount.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
			amount.Alignment = CCText.AlignmentMode.Left;
			Popup.FitTextBoxInSpace(amount, config.resourceWidth * 0.45f, config.resourceHeight * 0.6f, Popup.FONT_SIZE_RESOURCES);
			// The amount is drawn slightly in front of the icon.
			amountObject.transform.localPosition = new Vector3(0f, 0f, -0.05f);
		}

		return root;
	}
}
