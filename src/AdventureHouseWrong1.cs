/*
 * First wrong-house step: the tutorial object "Winter_House3" glitters and bounces on tap under an
 * arrow and two speech bubbles. On solve the glitter and bounce are removed and
 * AdventureHouseWrong2 is shown.
 */
using UnityEngine;

public class AdventureHouseWrong1 : Adventure
{
	public AdventureHouseWrong1()
	{}

	protected override bool OnStart()
	{
		if(base.OnStart())
		{
			enqueueOnTargetRemoved = true;
			mSolveOnQueueEnd = true;

			mTutorialElements.Enqueue(new TutorialElementArrow(this, "", TutorialElementArrow.Direction.kDown, null, true, 2.0f, true, false));
			mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_HOUSE_01", true));
			mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_HOUSE_02", true));

			// Glitter is optional; a target without a GlitterEffect only gets the bounce.
			GlitterEffect glitter = mTarget.GetComponent<GlitterEffect>();
			if(glitter != null)
			{
				glitter.AddGlitterEffect();
			}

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
		TutorialObject tutObj = TutorialSystem.GetInstance().GetTutorialObject("Winter_House3");
		if(tutObj != null)
		{
			return tutObj.gameObject;
		}
		return null;
	}

	public override void OnSolved()
	{
		base.OnSolved();
		// The next house step is shown before this target's effects are removed.
		TutorialSystem.GetInstance().ShowTutorial<AdventureHouseWrong2>(null);

		GlitterEffect glitter = mTarget.GetComponent<GlitterEffect>();
		if(glitter != null)
		{
			glitter.RemoveGlitterEffect();
		}
		DeactivateBounceOnTap();
	}
}
