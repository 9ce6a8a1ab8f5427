/*
 * Points at the book after the parrot hunt with two bubbles, plus a third only below player level
 * 10, the minimum level that AdventureFindScarecrow reports. Solving opens AdventureFindScarecrow.
 */
using UnityEngine;

public class AdventureTreasureHuntParrotSuccess : Adventure
{
	public AdventureTreasureHuntParrotSuccess()
	{
	}

	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			this.mSolveOnQueueEnd = true;
			this.mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kUp, this.mTarget, true, 0.525f, true, true, default(Vector3)));
			this.mTutorialElements.Enqueue(new TutorialElementSpeechBubbleBook(this, "T_ADVENTURE_FIND_SCARECROW_01"));
			this.mTutorialElements.Enqueue(new TutorialElementSpeechBubbleBook(this, "T_ADVENTURE_FIND_SCARECROW_02"));
			// For example, a level 9 player sees three book bubbles and a level 10 player sees
			// two.
			if (GlobalGameObjects.PlayerStats.Level < 10)
			{
				this.mTutorialElements.Enqueue(new TutorialElementSpeechBubbleBook(this, "T_ADVENTURE_FIND_SCARECROW_03"));
			}
			return true;
		}
		return false;
	}

	public override GameObject FindTarget()
	{
		// Returns the book whatever the state of its first child.
		return GlobalGameObjects.AdventureDisplay.GetBook();
	}

	public override bool GetShowCheckmark()
	{
		return false;
	}

	public override void OnSolved()
	{
		base.OnSolved();
		TutorialSystem.GetInstance().ShowTutorial<AdventureFindScarecrow>(null);
	}
}
