/*
 * Builds a centred popup with a headline, a no button and a yes button, and removes it again on
 * close. Create stacks the parts from the top and sizes a background to the filled height. It then
 * scales the root by density and available screen height, centres it, and moves every part up by
 * half the height. The cancel callback is kept in mCancelCallback, and ClosePopup runs it after
 * removing the popup.
 */
using System;
using UnityEngine;



/// <summary>
/// Simple yes/no box with a title and two buttons, positioned in the middle of the screen
/// </summary>
public class PopupYesNo : PopupOK
{
	/// <summary>
	/// Creates a simple frame with title and yes/no buttons
	/// </summary>
	/// <returns>the popup instance</returns>
	/// <param name="param">Title, pause flag and callbacks of the popup</param>
	public new static Popup Create(PopupQueue.PopupYesNoParameters param)
	{
		if (param.ShouldPause)
		{
			Popup.StopTimeScale();
		}

		Vector2 popupSize = Popup.DEFAULT_SIZE;
		int actionLayer = LayerID.UI;
		float internalBorder = 0.06f;
		// filledHeight tracks the used height from the top; e.g. a 0.2 headline brings it to 0.32,
		// the 0.25 button row to 0.63, and the closing border to 0.69.
		float filledHeight = internalBorder;
		float borderDistance = 0.4f;

		GameObject go = new GameObject("PopupRoot");
        PopupYesNo popup = go.AddComponent<PopupYesNo>();
		popup.mPauseGame = param.ShouldPause;
		popup.mCancelCallback = param.CallbackCancel;

		float height = 0;
		GameObject headline = Popup.CreateHeadline(popupSize, param.Title, out height);
		headline.transform.parent = go.transform;
		headline.transform.localPosition = new Vector3(0.0f, -filledHeight - height * 0.5f, -1.0f);
		filledHeight += height + internalBorder;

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

		// Continuing that example, the shift is 0.345: the headline centre goes from -0.16 to
		// 0.185 and the button row from -0.445 to -0.1, centring the stack on the root.
		Vector3 halfOffsetUp = new Vector3(0.0f, filledHeight * 0.5f, 0.0f);
		// positioning, adjust all children according to height int the upper part of the popup
		headline.transform.localPosition += halfOffsetUp;
		buttonRoot.transform.localPosition += halfOffsetUp;
		background.transform.localPosition += halfOffsetUp;

		// Covers the root itself and every active child.
		foreach (Transform t in go.GetComponentsInChildren<Transform>())
		{
			t.gameObject.layer = actionLayer;
		}


		return popup;
	}

	protected virtual GameObject GetButtons(Vector2 popupSize, float height, Action negativeCallback, Action positveCallback, bool shouldPauseGame, float borderDistance)
	{
		GameObject buttonRoot = new GameObject("ButtonRoot");
		float borderSize = 0.125f;

		GameObject buttonNo = BasicButton.CreateButton("ButtonNo", PopupConfiguration.ButtonIconCancel(), ClosePopupWithCallback(negativeCallback), buttonRoot.transform, 12000.0f, true, FONT_SIZE_TEXT);
		buttonNo.transform.parent = buttonRoot.transform;
		// Bounds are measured while buttonRoot sits unscaled at the origin, so this makes the
		// button exactly height units tall.
		buttonNo.transform.localScale = Constant.Vector3.one * height / buttonNo.GetComponent<Renderer>().bounds.size.y;
		// The scaled half-width puts the button's left edge 0.125 inside the popup edge; for a
		// width of 2 and a half-width of 0.3 the centre lands at -0.575.
		buttonNo.transform.localPosition = new Vector3(-popupSize.x * 0.5f + buttonNo.GetComponent<Renderer>().bounds.extents.x + borderSize, 0.0f, -1.0f);

		GameObject buttonYes;
		if (positveCallback != null)
		{
			buttonYes = BasicButton.CreateButton("ButtonYes", PopupConfiguration.ButtonAccept(), ClosePopupWithCallback(positveCallback), buttonRoot.transform, 12000.0f, true, FONT_SIZE_TEXT);
		}
		else
		{
			// Without a confirm callback the yes button gets no ClosePopupWithCallback delegate;
			// the cast gives the null argument the delegate type.
			buttonYes = BasicButton.CreateButton("ButtonYes", PopupConfiguration.ButtonAccept(),(ButtonInputHandler.InputEndDelegate) null, buttonRoot.transform, 12000.0f, true, FONT_SIZE_TEXT);
		}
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
		// The popup is removed first, and mCancelCallback, when set, runs afterwards.
		Popup.RemovePopup(gameObject);

		mCancelCallback?.Invoke();
	}
}
