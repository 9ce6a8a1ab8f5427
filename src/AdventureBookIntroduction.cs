/*
 * Introduces the adventure book. Once the base start succeeds, it queues an up arrow on the book
 * and three book speech bubbles, and the last bubble's callback unlocks adventure picture 1.
 * Solving it opens AdventureFindPirates.
 */
using UnityEngine;

public class AdventureBookIntroduction : Adventure
{
	public AdventureBookIntroduction()
	{
	}

	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			this.mSolveOnQueueEnd = true;
			this.mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kUp, this.mTarget, true, 0.525f, true, true, default(Vector3)));
			this.mTutorialElements.Enqueue(new TutorialElementSpeechBubbleBook(this, "T_ADVENTURE_BOOK_01"));
			this.mTutorialElements.Enqueue(new TutorialElementSpeechBubbleBook(this, "T_ADVENTURE_BOOK_02"));
			TutorialElement item = new TutorialElementSpeechBubbleBook(this, "T_ADVENTURE_BOOK_03");
			item.SetCallback(new TutorialElement.Callback(this.ActivateHighlights));
			this.mTutorialElements.Enqueue(item);
			return true;
		}
		return false;
	}

	private void ActivateHighlights()
	{
		GlobalGameObjects.AdventureDisplay.UnlockAdventurePicture(1);
	}

	public override GameObject FindTarget()
	{
		GameObject book = GlobalGameObjects.AdventureDisplay.GetBook();
		// Only a book whose first child is active counts as a target.
		// AdventureBookPurchaseSuccess.OnSolved deactivates that child, and after that this
		// returns null.
		if (book.transform.GetChild(0).gameObject.activeSelf)
		{
			return book;
		}
		return null;
	}

	public override bool GetShowCheckmark()
	{
		return false;
	}

	public override void OnSolved()
	{
		base.OnSolved();
		TutorialSystem.GetInstance().ShowTutorial<AdventureFindPirates>(null);
	}
}
