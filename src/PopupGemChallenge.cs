/*
 * Creates a Challenge popup on a new GameObject and lets the inherited Create build it under the
 * given localisation key.
 */
using UnityEngine;


public class PopupGemChallenge : PopupChallengeBase
{

	public PopupGemChallenge () {
	}

    public static Popup Create(PopupQueue.PopupGemChallengeParameters param) {
        GameObject root = new GameObject("Popup_Challenge");

        PopupGemChallenge popup = root.AddComponent<PopupGemChallenge>();
        popup.Create(root, param, "SPECIAL_QUEST_POPUP", null);



        return popup;
    }
}
