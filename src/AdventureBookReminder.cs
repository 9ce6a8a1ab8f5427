using UnityEngine;

public class AdventureBookReminder : Adventure
{
	public AdventureBookReminder()
	{
	}

	protected override bool OnStart()
	{
		if(base.OnStart())
		{
			enqueueOnTargetRemoved = false;

			// Book does get removed on solve and is added back to inventory
			// Arrow should disappear during this time and not restart
			mTutorialElements.Enqueue(new TutorialElementArrow(this, "", TutorialElementArrow.Direction.kUp, mTarget, true, 0.525f, true, true));

			canBeSolvedDuringHighlight = true;

			return true;
		}

		return false;
	}

	public override GameObject FindTarget()
	{
		return GlobalGameObjects.AdventureDisplay.GetBook();
	}

	public override void OnSolved()
	{
		base.OnSolved();

		// Returning to available after solving lets a later unlock show this reminder again.
		mState = TutorialState.kStateAvailable;
	}

	public override bool GetShowCheckmark()
	{
		return false;
	}
}
