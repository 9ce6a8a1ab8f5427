/*
 * Second wrong-house step: the same arrow and two bubbles on "Winter_House2", with tap bounce but
 * no glitter, then AdventureHouseCorrect on solve.
 */
using UnityEngine;

public class AdventureHouseWrong2 : Adventure
{
	public AdventureHouseWrong2()
	{}

	protected override bool OnStart()
	{
		if(base.OnStart())
		{
			enqueueOnTargetRemoved = true;
			mSolveOnQueueEnd = true;

			mTutorialElements.Enqueue(new TutorialElementArrow(this, "", TutorialElementArrow.Direction.kDown, null, true, 2.0f, true, false));
			mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_HOUSE_03", true));
			mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_HOUSE_04", true));

			ActivateBounceOnTap();

			return true;
		}

		return false;
	}

	public override bool GetShowCheckmark ()
	{
		return false;
	}

	public override GameObject FindTarget()
	{
		// Returns null when no tutorial object is registered under this name.
		TutorialObject tutObj = TutorialSystem.GetInstance().GetTutorialObject("Winter_House2");
		if(tutObj != null)
		{
			return tutObj.gameObject;
		}
		return null;
	}

	public override void OnSolved()
	{
		base.OnSolved();
		// The bounce is turned off only after the next step has been shown.
		TutorialSystem.GetInstance().ShowTutorial<AdventureHouseCorrect>(null);
		DeactivateBounceOnTap();
	}
}
