/*
 * Builds an enlarged yes/no popup with a headline and a text block whose height budget grows with
 * its line count and width. Its GetButtons keeps both buttons in fields and wires each one through
 * ClosePopupWithCallback, which runs the button's callback, clears mCancelCallback and calls
 * ClosePopup. ClosePopup runs any remaining cancel callback, hands input back to the main menu's
 * default handler when the menu is open, and removes the popup.
 */
using UnityEngine;
using System;



public class PopupYesNoText : PopupYesNo
{
	/// <summary>
	/// Filled by this class's GetButtons.
	/// </summary>
	protected GameObject buttonYes;
	protected GameObject buttonNo;
	/// <summary>
	/// Creates a frame with title, text and yes/no buttons
	/// </summary>
	/// <returns>the popup instance</returns>
	/// <param name="param">Title, text, pause flag and callbacks of the popup</param>
	public new static Popup Create(PopupQueue.PopupYesNoTextParameters param)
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
		PopupYesNoText popup = go.AddComponent<PopupYesNoText>();
		popup.mPauseGame = param.ShouldPause;
		popup.mCancelCallback = param.CallbackCancel;

		float height = 0;
		// The headline is laid out in the default width with FONT_SIZE_TEXT as its height, not in
		// the enlarged popup width.
		Vector2 titleSize = new Vector2(Popup.DEFAULT_SIZE.x,FONT_SIZE_TEXT);
		GameObject headline = Popup.CreateHeadline(titleSize, param.Title, out height);
		headline.transform.parent = go.transform;
		headline.transform.localPosition = new Vector3(0.0f, -filledHeight - height * 0.5f, -1.0f);
		filledHeight += height + internalBorder;

		height = 0.25f;
		GameObject textCarrier = new GameObject("textCarrier");
		textCarrier.transform.parent = go.transform;
		GameObject textObject = new GameObject("text");
		textObject.transform.parent = textCarrier.transform;
		textObject.transform.localPosition = Vector3.zero;
		CCText ccText = Helper.CreateText(textObject, GlobalGameObjects.PopupProvider.materialChallengeDescription, param.Text);
		// Budget = 0.25 × (LineCount + Max(1, FONT_SIZE_TEXT × text width / 80% of popup width ×
		// densityScale × available screen height)); with one line and the Max term at 1 it is 0.25
		// × 2 = 0.5.
		height *= ccText.LineCount + Mathf.Max(1f, (FONT_SIZE_TEXT * (ccText.GetComponent<Renderer>().bounds.size.x/ (popupSize.x * 0.8f))) * ScreenData.densityScale * Config.GetAvailableScreenHeight());

		Popup.FitTextBoxInSpace(ccText, popupSize.x * 0.8f, height, FONT_SIZE_TEXT);
		// The slot uses the rendered height after fitting, not the budget.
		float textHeight = ccText.GetComponent<Renderer>().bounds.size.y;
		textCarrier.transform.localPosition = new Vector3(0.0f, -filledHeight - textHeight * 0.5f, -1.0f);
		filledHeight += textHeight + internalBorder;

		GameObject buttonRoot = popup.GetButtons(popupSize, 0.25f, param.CallbackCancel, param.CallbackConfirm, param.ShouldPause, borderDistance);
		buttonRoot.transform.parent = go.transform;
		height = 0.25f;
		buttonRoot.transform.localPosition = new Vector3(0.0f, -filledHeight - height * 0.5f, -1.1f);
		filledHeight += height + internalBorder;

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
		textCarrier.transform.localPosition += halfOffsetUp;
		buttonRoot.transform.localPosition += halfOffsetUp;
		background.transform.localPosition += halfOffsetUp;

		foreach (Transform t in go.GetComponentsInChildren<Transform>())
		{
			t.gameObject.layer = actionLayer;
		}


		return popup;
	}

	protected override GameObject GetButtons(Vector2 popupSize, float height, Action negativeCallback, Action positiveCallback, bool shouldPauseGame, float borderDistance)
	{
		GameObject buttonRoot = new GameObject("ButtonRoot");
		float borderSize = 0.125f;

		buttonNo = BasicButton.CreateButton("ButtonNo", PopupConfiguration.ButtonIconCancel(), ClosePopupWithCallback(negativeCallback), buttonRoot.transform, 12000.0f, true, FONT_SIZE_TEXT);
		buttonNo.transform.parent = buttonRoot.transform;
		buttonNo.transform.localScale = Constant.Vector3.one * height / buttonNo.GetComponent<Renderer>().bounds.size.y;
		buttonNo.transform.localPosition = new Vector3(-popupSize.x * 0.5f + buttonNo.GetComponent<Renderer>().bounds.extents.x + borderSize, 0.0f, -1.0f);

		buttonYes = BasicButton.CreateButton("ButtonYes", PopupConfiguration.ButtonAccept(), ClosePopupWithCallback(positiveCallback), buttonRoot.transform, 12000.0f, true, FONT_SIZE_TEXT);
		buttonYes.transform.parent = buttonRoot.transform;
		buttonYes.transform.localScale = Constant.Vector3.one * height / buttonYes.GetComponent<Renderer>().bounds.size.y;
		buttonYes.transform.localPosition = new Vector3(popupSize.x * 0.5f - buttonNo.GetComponent<Renderer>().bounds.extents.x - borderSize, 0.0f, -1.0f);
		defaultInputHandler = buttonYes.GetComponent<InputHandler>();

		return buttonRoot;
	}

	/// <summary>
	/// Powers down the popup, close it
	/// </summary>
	public override void ClosePopup()
	{
		// The cancel callback runs before removal; when a button has already run its own callback,
		// ClosePopupWithCallback has cleared the field, so this step is skipped.
		mCancelCallback?.Invoke();

		// While the main menu is open, the popup's PopupInputhandler passes input back to the
		// menu's default handler before the popup goes away.
		if(!GlobalGameObjects.MainMenuController.IsClosed())
		{
			GetComponent<PopupInputhandler>().GiveInputsToHandler(GlobalGameObjects.MainMenuController.GetDefaultHandler());		
		}

		Popup.RemovePopup(gameObject);
}

	/// <summary>
	/// Taps rejected by CanProcessInputs neither run the callback nor close the popup.
	/// </summary>
	protected override ButtonInputHandler.InputEndDelegate ClosePopupWithCallback(Action callback)
	{
		return delegate()
		{
			if(CanProcessInputs())
			{
				callback?.Invoke();

				// Clearing the field stops ClosePopup from also running the cancel callback. The
				// no button's callback is the cancel callback, so it runs once, not twice, and the
				// yes button never triggers it.
				mCancelCallback = null;
				ClosePopup();
			}
		};
	}
}
