/*
 * Builds a centred yes/no popup with a headline and a text block, whose confirm button only runs
 * its callback and can show a rotating spinner while the popup stays open. Create stacks the parts
 * from the top, adds the background, scales and centres the root, then registers the instance as
 * InterstitialManager.videoPopup and in the static mBalloonPopup. GetButtons creates the spinner
 * as an inactive child of the yes button, EnableSpinner shows or hides it, and Update turns it
 * while it is active.
 */
using System;
using UnityEngine;



public class PopupVideoBalloon : PopupYesNoText
{
	GameObject mSpinner;

	/// <summary>
	/// Holds the popup made by the last Create call; each call overwrites it.
	/// </summary>
	static PopupVideoBalloon mBalloonPopup;


	public static Popup Create(PopupQueue.PopupVideoBalloonParameters param)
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
		mBalloonPopup = go.AddComponent<PopupVideoBalloon>();
		mBalloonPopup.mPauseGame = param.ShouldPause;

		float height = 0;

		Vector2 titleSize = new Vector2(Popup.DEFAULT_SIZE.x,FONT_SIZE_TEXT);
		GameObject headline = Popup.CreateHeadline(titleSize, param.Title, out height);
		headline.transform.parent = go.transform;
		// Parts stack downward from the top edge: each is centred in its slot at -filledHeight -
		// height/2, then filledHeight grows by its height plus the border.
		headline.transform.localPosition = new Vector3(0.0f, -filledHeight - height * 0.5f, -1.0f);
		filledHeight += height + internalBorder;

		height = 0.25f;
		GameObject textCarrier = new GameObject("textCarrier");
		textCarrier.transform.parent = go.transform;
		GameObject textObject = new GameObject("text");
		textObject.transform.parent = textCarrier.transform;
		textObject.transform.localPosition = Vector3.zero;
		CCText ccText = Helper.CreateText(textObject, GlobalGameObjects.PopupProvider.materialChallengeDescription, param.Text);
		// The text is fitted into 80% of the popup width and 0.25 height, and its rendered height,
		// not the 0.25 budget, sizes its slot.
		Popup.FitTextBoxInSpace(ccText, popupSize.x*0.8f, height, FONT_SIZE_TEXT);
		float textHeight = ccText.GetComponent<Renderer>().bounds.size.y;
		textCarrier.transform.localPosition = new Vector3(0.0f, -filledHeight - textHeight * 0.5f, -1.0f);
		filledHeight += textHeight + internalBorder;

		GameObject buttonRoot = mBalloonPopup.GetButtons(popupSize, 0.25f, param.CallbackCancel, param.CallbackConfirm, param.ShouldPause, borderDistance, param.Spinner);
		buttonRoot.transform.parent = go.transform;
		height = 0.25f;
		buttonRoot.transform.localPosition = new Vector3(0.0f, -filledHeight - height * 0.5f, -1.1f);
		filledHeight += height + internalBorder;

		// order above corresponds to buildup order last added means layered on top
		// background
		filledHeight += internalBorder;
		GameObject background = mBalloonPopup.CreateBackground(new Vector2(popupSize.x, filledHeight), borderDistance);
		background.transform.parent = go.transform;
		background.transform.localPosition = new Vector3(-popupSize.x * 0.5f, -filledHeight, 0.0f);
		popupSize.y = filledHeight;


		// scale
		go.transform.localScale = Constant.Vector3.one * ScreenData.densityScale;
		go.transform.localScale *= Config.GetAvailableScreenHeight();
		Popup.PlaceInMidOfScreen(go);

		// Shifting every part up by half the total height centres the stack vertically on the
		// root.
		Vector3 halfOffsetUp = new Vector3(0.0f, filledHeight * 0.5f, 0.0f);
		// positioning, adjust all children according to height int the upper part of the popup
		headline.transform.localPosition += halfOffsetUp;
		textCarrier.transform.localPosition += halfOffsetUp;
		buttonRoot.transform.localPosition += halfOffsetUp;
		background.transform.localPosition += halfOffsetUp;

		// GetComponentsInChildren skips inactive objects, so the hidden spinner is not touched
		// here; its Rotation child gets the UI layer in GetButtons instead.
		foreach (Transform t in go.GetComponentsInChildren<Transform>())
		{
			t.gameObject.layer = actionLayer;
		}

		mBalloonPopup.backbuttonCallback += param.CallbackCancel;
		GlobalGameObjects.InterstitialManager.videoPopup = mBalloonPopup;
		return mBalloonPopup;
	}

	/// <summary>
	/// Enables the spinner.
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	public void EnableSpinner(bool enable)
	{
		// The yes button's collider and ModularInputHandler are switched off for either value of
		// enable; only the spinner's visibility follows the argument, and nothing here switches
		// them back on.
		defaultInputHandler.GetComponent<BoxCollider>().enabled = false;
		defaultInputHandler.GetComponent<ModularInputHandler>().enabled = false;
		mSpinner.SetActive(enable);
	}

	/// <summary>
	/// The no button closes the popup through ClosePopupWithCallback, while the yes button uses
	/// ConfirmCallback, so confirming leaves the popup open.
	/// </summary>
	protected GameObject GetButtons(Vector2 popupSize, float height, Action negativeCallback, Action positiveCallback, bool shouldPauseGame, float borderDistance, Sprite sprite)
	{
		GameObject buttonRoot = new GameObject("ButtonRoot");
		float borderSize = 0.125f;

		GameObject buttonNo = BasicButton.CreateButton("ButtonNo", PopupConfiguration.ButtonIconCancel(), ClosePopupWithCallback(negativeCallback), buttonRoot.transform, 12000.0f, true, FONT_SIZE_TEXT);
		buttonNo.transform.parent = buttonRoot.transform;
		// Bounds are read while buttonRoot still sits unscaled at the origin, so dividing the
		// target height by the rendered height makes the button exactly height units tall.
		buttonNo.transform.localScale = Constant.Vector3.one * height / buttonNo.GetComponent<Renderer>().bounds.size.y;
		buttonNo.transform.localPosition = new Vector3(-popupSize.x * 0.5f + buttonNo.GetComponent<Renderer>().bounds.extents.x + borderSize, 0.0f, -1.0f);

		GameObject buttonYes = BasicButton.CreateButton("ButtonYes", PopupConfiguration.ButtonAccept(), ConfirmCallback(positiveCallback), buttonRoot.transform, 12000.0f, true, FONT_SIZE_TEXT);
		buttonYes.transform.parent = buttonRoot.transform;
		buttonYes.transform.localScale = Constant.Vector3.one * height / buttonYes.GetComponent<Renderer>().bounds.size.y;
		buttonYes.transform.localPosition = new Vector3(popupSize.x * 0.5f - buttonNo.GetComponent<Renderer>().bounds.extents.x - borderSize, 0.0f, -1.0f);
		defaultInputHandler = buttonYes.GetComponent<InputHandler>();

		mSpinner = new GameObject("Spinner");
		mSpinner.transform.parent = buttonYes.transform;
		mSpinner.transform.localPosition = new Vector3(0.0f, 0.0f, -0.5f);
		// The spinner scales relative to the already scaled yes button and sits 0.5 in front of it
		// on z.
		mSpinner.transform.localScale = Constant.Vector3.one * 2.125f;
		GameObject spinnerVisualChild = new GameObject ("Rotation");
		spinnerVisualChild.transform.parent = mSpinner.transform;
		spinnerVisualChild.transform.localPosition = new Vector3 (0.0094f, 0.004f, 0f);
		spinnerVisualChild.transform.localScale = Constant.Vector3.one;
		spinnerVisualChild.layer = LayerID.UI;
		SpriteRenderer sprRender = spinnerVisualChild.AddComponent<SpriteRenderer> ();
		sprRender.sprite = sprite;
		mSpinner.SetActive(false);

		return buttonRoot;
	}

	public void Update()
	{
		// mSpinner is set in GetButtons during Create, in the same frame the component is added,
		// so it exists before the first Update runs.
		if (mSpinner.activeSelf)
		{
			// Turns the spinner at 150 degrees per second of RealDeltaTime around z, in the
			// negative direction.
			mSpinner.transform.Rotate(new Vector3(0.0f, 0.0f, -150.0f) * RealTimesystem.RealDeltaTime);
		}
	}

	protected ButtonInputHandler.InputEndDelegate ConfirmCallback(Action callback)
	{
		return delegate()
		{
			// Unlike ClosePopupWithCallback, this neither closes the popup nor clears
			// mCancelCallback; with a null callback the tap does nothing.
			if(CanProcessInputs() && callback != null)
			{
				callback();
			}
		};
	}
}
