/*
 * Builds a challenge popup on a new GameObject. The base Create does the layout, passing the
 * analytics key and the removal callback.
 */
using galrerel;
using UnityEngine;

public class PopupChallenge : PopupChallengeBase
{
	public static Popup Create(PopupQueue.PopupChallengeParameters param)
	{
		GameObject gameObject = new GameObject("Popup_Challenge");
		PopupChallenge popupChallenge = gameObject.AddComponent<PopupChallenge>();
		popupChallenge.Create(gameObject, param, "QUEST_POPUP", param.CallbackRemove);
		return popupChallenge;
	}
}
