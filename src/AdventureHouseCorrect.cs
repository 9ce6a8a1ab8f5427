/*
 * Points at the Winter_House target and shows two speech bubbles. The second bubble's callback
 * opens the wood price popup, and paying runs AdventurePurchaseBook.OnSuccess. Bounce on tap is
 * switched on at start and off on solve.
 */
using UnityEngine;

public class AdventureHouseCorrect : AdventurePurchaseBook
{
	public AdventureHouseCorrect()
	{
	}

	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			this.mStepCount = 3;
			this.enqueueOnTargetRemoved = true;
			this.mSolveOnQueueEnd = true;
			this.mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 2f, true, false, default(Vector3)));
			this.mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_WATERMILL_01", true));
			TutorialElement item = new TutorialElementSpeechBubble(this, "T_ADVENTURE_WATERMILL_02", true);
			item.SetCallback(new TutorialElement.Callback(base.ShowWoodPopup));
			this.mTutorialElements.Enqueue(item);
			this.ActivateBounceOnTap();
			return true;
		}
		return false;
	}

	public override bool GetShowCheckmark()
	{
		return false;
	}

	public override void OnSolved()
	{
		base.OnSolved();
		this.DeactivateBounceOnTap();
	}
}
