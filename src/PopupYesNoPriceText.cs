/*
 * Builds an enlarged yes/no popup with a headline, a localized description and a price tag between
 * the buttons, reusing CreatePriceTag and GetButtons from its bases. Create stacks the headline,
 * the description and the button row from the top with the same slot rules as PopupYesNoPrice and
 * sizes the background to the total. It then scales and centres the root and shifts all parts up
 * by half the height.
 */
using UnityEngine;
using galrerel;

public class PopupYesNoPriceText : PopupYesNoPrice
{
	public new static Popup Create(PopupQueue.PopupYesNoPriceTextParameters param)
	{
		if (param.ShouldPause)
		{
			Popup.StopTimeScale();
		}
		// popup size is not the standard one, make it bigger
		Vector2 popupSize = Popup.DEFAULT_SIZE * 1.25f;
		int actionLayer = LayerID.UI;
		float internalBorder = 0.06f;
		float filledHeight = internalBorder;
		float borderDistance = 0.4f;

		GameObject go = new GameObject("PopupRoot");
		PopupYesNoPriceText popup = go.AddComponent<PopupYesNoPriceText>();
		popup.mPauseGame = param.ShouldPause;
		popup.mCancelCallback = param.CallbackCancel;


		float height = 0;
		GameObject headline = Popup.CreateHeadline(popupSize, param.Title, out height);
		headline.transform.parent = go.transform;
		headline.transform.localPosition = new Vector3(0.0f, -filledHeight - height * 0.5f, -1.0f);
		filledHeight += height + internalBorder;

		GameObject description = popup.CreateDescription(popupSize, param.Text);
		description.transform.parent = go.transform;
		// The slot uses the description's rendered height, measured after CreateDescription fitted
		// it into 85% of the width and 0.23 height; GetComponentInChildren also finds the renderer
		// on the text object itself.
		height = description.GetComponentInChildren<Renderer>().bounds.size.y;
		// This overwrites the (0, 0, -1) position CreateDescription set, keeping z at -1.
		description.transform.localPosition = new Vector3(0.0f, -filledHeight - height * 0.5f, -1.0f);
		filledHeight += height + internalBorder;

		float priceTagHeight = 0;
		GameObject priceTag = popup.CreatePriceTag(param.Prices, out priceTagHeight);
		// Needs one or two prices, since CreatePriceTag returns null otherwise.
		priceTag.transform.parent = go.transform;

		GameObject buttonRoot = popup.GetButtons(popupSize, 0.25f, param.CallbackCancel, param.CallbackConfirm, param.ShouldPause, borderDistance);
		buttonRoot.transform.parent = go.transform;
		height = 0.25f;
		buttonRoot.transform.localPosition = new Vector3(0.0f, -filledHeight - Mathf.Max(height, priceTagHeight) * 0.5f, -1.1f);
		filledHeight += Mathf.Max(height, priceTagHeight) + internalBorder;

        // The tag is centred between the first two ButtonInputHandlers before the root is scaled,
        // while world and local positions still agree.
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
		description.transform.localPosition += halfOffsetUp;
		buttonRoot.transform.localPosition += halfOffsetUp;
		priceTag.transform.localPosition += halfOffsetUp;
		background.transform.localPosition += halfOffsetUp;

		foreach (Transform t in go.GetComponentsInChildren<Transform>())
		{
			t.gameObject.layer = actionLayer;
		}

		return popup;
	}

	/// <summary>
	/// Creates a centred white CCText with a LocalizedCCText component and sets its text to
	/// Language.Get(text). It then fits the text into 85% of size.x and 0.23 height at the popup
	/// text font size.
	/// </summary>
	protected GameObject CreateDescription(Vector2 size, string text)
	{
		GameObject descriptionGo = new GameObject("Text");
		CCText descriptionText = descriptionGo.AddComponent<CCText>();
		descriptionGo.AddComponent<LocalizedCCText>();
		descriptionText.Text = Language.Get(text);
		descriptionText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		descriptionText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		descriptionText.Alignment = CCText.AlignmentMode.Center;
		BitmapManager.SetupMaterial(descriptionText, GlobalGameObjects.PopupProvider.materialChallengeDescription);
		descriptionText.Color = Constant.Color.white;
		Popup.FitTextBoxInSpace(descriptionText, size.x * 0.85f, 0.23f, Popup.FONT_SIZE_TEXT);
		descriptionText.gameObject.transform.localPosition = new Vector3(0, 0, -1.0f);

		return descriptionText.gameObject;
	}
}
