/*
 * Plays after the book is paid for. It activates at once, switches on the target's animator if
 * there is one, and shows two speech bubbles. On solve it records progress on
 * ChallengeAdventureFindBook, hides the book's first child and shows AdventureBookIntroMessage
 * with a new instance of the display prefab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdventureBookPurchaseSuccess : AdventurePurchaseBook
{
	public AdventureBookPurchaseSuccess()
	{
	}

	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			this.SetState(Tutorial.TutorialState.kStateActive);
			TutorialAnimator component = this.mTarget.GetComponent<TutorialAnimator>();
			// The target is the Winter_House object from AdventurePurchaseBook.FindTarget. A
			// missing TutorialAnimator or animator is skipped.
			if (component != null && component.animator != null)
			{
				component.animator.enabled = true;
			}
			this.mSolveOnQueueEnd = true;
			this.mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_WATERMILL_04", true));
			this.mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_WATERMILL_05", true));
			return true;
		}
		return false;
	}

	public override void OnSolved()
	{
		base.OnSolved();
		GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeAdventureFindBook>(1, true, ItemEnum.PlaceHolder, null);
		GlobalGameObjects.AdventureDisplay.GetBook().transform.GetChild(0).gameObject.SetActive(false);
		List<GameObject> list = new List<GameObject>(1);
		GameObject item = UnityEngine.Object.Instantiate<GameObject>(GlobalGameObjects.AdventureDisplay.displayPrefab);
		list.Add(item);
		MessageSystem.ShowMessage<AdventureBookIntroMessage>(list);
	}
}
