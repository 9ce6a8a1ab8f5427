/*
 * Builds a centred yes/no popup with a headline and a price tag placed between the two buttons.
 * Create follows the same top-down stacking as PopupYesNo, but the button row is as tall as the
 * larger of the button height and the price tag height. The tag is then moved to the midpoint of
 * the two buttons. CreatePriceTag picks a single or a double price tag layout from the number of
 * prices and reports the tag's height through its out parameter.
 */
using UnityEngine;
using galrerel;

/// <summary>
/// Yes/no box with a title and a price tag between the buttons, positioned in the middle of the screen
/// </summary>
public class PopupYesNoPrice : PopupYesNo
{
	/// <summary>
	/// Creates a simple frame with title, price tag and yes/no buttons
	/// </summary>
	/// <returns>the popup instance</returns>
	/// <param name="param">Title, prices, pause flag and callbacks of the popup</param>
	public new static Popup Create(PopupQueue.PopupYesNoPriceParameters param)
	{
		if (param.ShouldPause)
		{
			Popup.StopTimeScale();
		}

		Vector2 popupSize = Popup.DEFAULT_SIZE;
		int actionLayer = LayerID.UI;
		float internalBorder = 0.06f;
		float filledHeight = internalBorder;
		float borderDistance = 0.4f;

		GameObject go = new GameObject("PopupRoot");
		PopupYesNoPrice popup = go.AddComponent<PopupYesNoPrice>();
		popup.mPauseGame = param.ShouldPause;
		popup.mCancelCallback = param.CallbackCancel;

		float height = 0;
		GameObject headline = Popup.CreateHeadline(popupSize, param.Title, out height);
		headline.transform.parent = go.transform;
		headline.transform.localPosition = new Vector3(0.0f, -filledHeight - height * 0.5f, -1.0f);
		filledHeight += height + internalBorder;

		float priceTagHeight = 0;
		// Create relies on param.Prices holding one or two entries; for other counts
		// CreatePriceTag logs an error and returns null.
		GameObject priceTag = popup.CreatePriceTag(param.Prices, out priceTagHeight);
        priceTag.transform.parent = go.transform;

		GameObject buttonRoot = popup.GetButtons(popupSize, 0.25f, param.CallbackCancel, param.CallbackConfirm, param.ShouldPause, borderDistance);
		buttonRoot.transform.parent = go.transform;
		height = 0.25f;
		// The row takes the larger of 0.25 and the tag height: a single price (0.2) leaves it at
		// 0.25 and a double price makes it 0.35; e.g. with filledHeight 0.32 a double row is
		// centred at -0.32 - 0.175 = -0.495.
		buttonRoot.transform.localPosition = new Vector3(0.0f, -filledHeight - Mathf.Max(height, priceTagHeight) * 0.5f, -1.1f);
		filledHeight += Mathf.Max(height, priceTagHeight) + internalBorder;

        // Takes the first two ButtonInputHandlers found under buttonRoot and centres the tag
        // between them; the root is still unscaled at the origin, so world and local positions
        // agree here.
        ButtonInputHandler[] ihands = buttonRoot.GetComponentsInChildren<ButtonInputHandler>();
		Vector3 centerPosPriceTag = (ihands[0].transform.position + ihands[1].transform.position) * 0.5f;
		priceTag.transform.position = centerPosPriceTag;

		// order above corresponds to buildup order last added means layered on top
		// background
		filledHeight += internalBorder;
		GameObject background = popup.CreateBackground(new Vector2(popupSize.x, filledHeight), borderDistance);
		background.transform.parent = go.transform;
		background.transform.localPosition = new Vector3(-popupSize.x * 0.5f, -filledHeight, 0.0f);
		popupSize.y = filledHeight;


		// scale
		go.transform.localScale = Constant.Vector3.one * ScreenData.densityScale;
		go.transform.localScale *= Config.GetAvailableScreenHeight();
		Popup.PlaceInMidOfScreen(go);

		Vector3 halfOffsetUp = new Vector3(0.0f, filledHeight * 0.5f, 0.0f);
		// positioning, adjust all children according to height int the upper part of the popup
		headline.transform.localPosition += halfOffsetUp;
		buttonRoot.transform.localPosition += halfOffsetUp;
		// The tag was placed before scaling, so it needs the same half-height shift as the other
		// parts.
		priceTag.transform.localPosition += halfOffsetUp;
		background.transform.localPosition += halfOffsetUp;

		foreach (Transform t in go.GetComponentsInChildren<Transform>())
		{
			t.gameObject.layer = actionLayer;
		}


		return popup;
	}

	protected GameObject CreatePriceTag(ShopItem.CurrencyPrices[] prices, out float height)
	{
		height = 0;
		// A null array, or a count outside 1 to 2, logs an error and returns null with height left
		// at 0.
		if (prices == null)
		{
			Debug.LogError("No prices submitted to popup: " + name);
			return null;
		}

		if (prices.Length <= 0 || prices.Length >= 3)
		{
			Debug.LogError(prices.Length + " prices can't be displayed in popup: " + name + ". The amount of different prices has to be 1 or 2.");
			return null;
		}

		GameObject priceTag = null;

		if (prices.Length == 1)
		{
			// set containers
			Material mat = GlobalGameObjects.PopupProvider.materialStretchbox;
			Material matPriceText = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(prices[0].resource).priceMaterial;
			CCFont font = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(prices[0].resource).priceFont;

			// set box
			Sprite boxSpriteSmall = GlobalGameObjects.ShopHud.priceTagBackgroundBoxSmall;
			Sprite boxSpriteSmallFg = GlobalGameObjects.ShopHud.priceTagBackgroundBoxSmallForeground;
			// The single box is 0.2 tall; dividing by the sprite's own height gives the scale that
			// renders it at that size, and both layouts tilt the tag 5 degrees around z.
			height = 0.2f;
			Vector3 scale = Constant.Vector3.one * (height / boxSpriteSmall.bounds.size.y);

			// finally build stuff
			priceTag = ShopHudItem.CreatePriceTagSingle(prices[0], scale, Quaternion.Euler(0, 0, 5.0f), transform, mat, matPriceText, font, boxSpriteSmall, boxSpriteSmallFg);
		}
		else // prices.Length == 2
		{
			// set containers
			Material mat = GlobalGameObjects.PopupProvider.materialStretchbox;
			// Each of the two prices gets the material and font that ResourceDisplay returns for
			// its own resource, and the box is 0.35 tall.
			Material matGold = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(prices[0].resource).priceMaterial;
			Material matMoonstones = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(prices[1].resource).priceMaterial;
			CCFont fontGold = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(prices[0].resource).priceFont;
			CCFont fontMoonstones = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(prices[1].resource).priceFont;

			// set box
			Sprite boxSpriteBig = GlobalGameObjects.ShopHud.priceTagBackgroundBoxBig;
			Sprite boxSpriteBigFgUpper = GlobalGameObjects.ShopHud.priceTagBackgroundBoxBigForegroundUpper;
			Sprite boxSpriteBigFgLower = GlobalGameObjects.ShopHud.priceTagBackgroundBoxBigForegroundLower;
			height = 0.35f;
			Vector3 scale = Constant.Vector3.one * (height / boxSpriteBig.bounds.size.y);

			// finally build stuff
			priceTag = ShopHudItem.CreatePriceTagDouble(prices, scale, Quaternion.Euler(0, 0, 5.0f), transform, mat, matGold, matMoonstones, fontGold, fontMoonstones, boxSpriteBig, boxSpriteBigFgUpper, boxSpriteBigFgLower);
		}

		return priceTag;
	}
}
