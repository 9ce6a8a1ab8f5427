/*
 * Tutorial elements call these methods to show arrow highlights, speech bubbles and board
 * animations. Highlights come from a pool of TutorialHighlight objects that only grows, and the
 * list index that is returned is the handle later passed to HideHighlight. Bubbles and boards are
 * not kept here. Each call fills a parameter object and hands it to PopupQueue, with pausing
 * turned off for bubbles and the resource display hidden in every case.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using galrerel;

public class TutorialDisplay : MonoBehaviour
{
	private const float HIGHLIGHT_SCALE = 0.25f;

	/// <summary>
	/// TutorialHighlight reads these sprites and materials. It uses the arrow sprites on every show
	/// (arrowDown also at construction) and the background and text material when a highlight is
	/// built.
	/// </summary>
	public Sprite arrowDown;

	public Sprite arrowUp;

	public Sprite highlightBackground;

	public Material defaultMaterial;

	public Material highlightTextMaterial;

	/// <summary>
	/// The list never shrinks, so an index handed out always refers to the same TutorialHighlight.
	/// An entry is reused once both its fade and follow coroutines have ended.
	/// </summary>
	private List<TutorialHighlight> mHighlights = new List<TutorialHighlight>();

	/// <summary>
	/// Takes the first free pooled highlight, or appends a new one if none is free. For example,
	/// with entries 0 and 1 busy, a third is created and 2 is returned.
	/// TutorialHighlight.ShowHighlight takes offset before height, so the arguments are reordered
	/// here.
	/// </summary>
	public int ShowHighlight(GameObject target, string description, TutorialElementArrow.Direction direction = TutorialElementArrow.Direction.kDown, float height = 0.35f, bool hideIfOutOfScreen = false, Vector3 offset = default(Vector3))
	{
		for (int i = 0; i < mHighlights.Count; i++)
		{
			if (mHighlights[i].IsAvailable())
			{
				mHighlights[i].ShowHighlight(target, description, direction, offset, height, hideIfOutOfScreen);
				return i;
			}
		}
		mHighlights.Add(new TutorialHighlight(this));
		mHighlights[mHighlights.Count - 1].ShowHighlight(target, description, direction, offset, height, hideIfOutOfScreen);
		return mHighlights.Count - 1;
	}

	/// <summary>
	/// This only starts the fade-out; the slot stays busy until that fade and the follow loop
	/// finish. An index that ShowHighlight never returned throws from the list indexer.
	/// </summary>
	public void HideHighlight(int index)
	{
		mHighlights[index].HideHighlight();
	}

	/// <summary>
	/// A plain bubble facing the requested side, with shop and resource display hidden. The confirm
	/// and cancel callbacks are passed through unchanged.
	/// </summary>
	public void ShowSpeechBubble(GameObject target, string text, bool faceLeft, Action confirmCallback, Action cancelCallback)
	{
		PopupQueue.PopupSpeechbubbleParameters popupSpeechbubbleParameters = new PopupQueue.PopupSpeechbubbleParameters();
		popupSpeechbubbleParameters.Description = text;
		popupSpeechbubbleParameters.Target = target;
		popupSpeechbubbleParameters.faceLeft = faceLeft;
		popupSpeechbubbleParameters.CallbackCancel = cancelCallback;
		popupSpeechbubbleParameters.CallbackConfirm = confirmCallback;
		popupSpeechbubbleParameters.ShouldPause = false;
		popupSpeechbubbleParameters.ShopVisibility = PopupQueue.Visibility.kHide;
		popupSpeechbubbleParameters.ResourceDisplayVisibility = PopupQueue.Visibility.kHide;
		PopupQueue.CreatePopup<PopupSpeechbubble>(popupSpeechbubbleParameters);
	}

	/// <summary>
	/// Unlike the plain bubble, this shows the shop, fixes faceLeft to false, and sets a 0.5
	/// horizontal offset fraction and the "Talk" animation trigger.
	/// </summary>
	public void ShowSpeechBubbleShop(GameObject target, string text, Action confirmCallback, Action cancelCallback)
	{
		PopupQueue.PopupSpeechbubbleParameters popupSpeechbubbleParameters = new PopupQueue.PopupSpeechbubbleParameters();
		popupSpeechbubbleParameters.Description = text;
		popupSpeechbubbleParameters.Target = target;
		popupSpeechbubbleParameters.CallbackCancel = cancelCallback;
		popupSpeechbubbleParameters.CallbackConfirm = confirmCallback;
		popupSpeechbubbleParameters.ShouldPause = false;
		popupSpeechbubbleParameters.ShopVisibility = PopupQueue.Visibility.kShow;
		popupSpeechbubbleParameters.ResourceDisplayVisibility = PopupQueue.Visibility.kHide;
		popupSpeechbubbleParameters.faceLeft = false;
		popupSpeechbubbleParameters.offsetPercentageX = 0.5f;
		popupSpeechbubbleParameters.animationTrigger = "Talk";
		PopupQueue.CreatePopup<PopupSpeechbubble>(popupSpeechbubbleParameters);
	}

	/// <summary>
	/// Same as the shop bubble, but the book is also shown and the bubble's down arrow is turned
	/// off.
	/// </summary>
	public void ShowSpeechBubbleBook(GameObject target, string text, Action confirmCallback, Action cancelCallback)
	{
		PopupQueue.PopupSpeechbubbleParameters popupSpeechbubbleParameters = new PopupQueue.PopupSpeechbubbleParameters();
		popupSpeechbubbleParameters.Description = text;
		popupSpeechbubbleParameters.Target = target;
		popupSpeechbubbleParameters.CallbackCancel = cancelCallback;
		popupSpeechbubbleParameters.CallbackConfirm = confirmCallback;
		popupSpeechbubbleParameters.ShouldPause = false;
		popupSpeechbubbleParameters.ShopVisibility = PopupQueue.Visibility.kShow;
		popupSpeechbubbleParameters.ResourceDisplayVisibility = PopupQueue.Visibility.kHide;
		popupSpeechbubbleParameters.BookVisibility = PopupQueue.Visibility.kShow;
		popupSpeechbubbleParameters.faceLeft = false;
		popupSpeechbubbleParameters.arrowDown = false;
		popupSpeechbubbleParameters.offsetPercentageX = 0.5f;
		popupSpeechbubbleParameters.animationTrigger = "Talk";
		PopupQueue.CreatePopup<PopupSpeechbubble>(popupSpeechbubbleParameters);
	}

	/// <summary>
	/// The board popup takes only a confirm callback and adds a background plane.
	/// </summary>
	public void ShowBoardAnimation(string description, string animationName, Action confirmCallback)
	{
		PopupQueue.CreatePopup<PopupTutorialBoard>(new PopupQueue.PopupTutorialBoardParameters
		{
			Description = description,
			AnimationName = animationName,
			CallbackConfirm = confirmCallback,
			ShopVisibility = PopupQueue.Visibility.kHide,
			ResourceDisplayVisibility = PopupQueue.Visibility.kHide,
			AddBackgroundPlane = true
		});
	}
}
