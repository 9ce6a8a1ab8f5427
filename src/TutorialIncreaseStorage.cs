/// <summary>
/// A resource storage is full (ResourceDisplay shows this on its display): an arrow tells how to
/// make it larger; solved when it is tapped.
/// </summary>
public class TutorialIncreaseStorage : Tutorial
{
	protected override bool OnStart()
	{
		if (mTarget != null && base.OnStart())
		{
			mSolveOnQueueEnd = true;
			mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_INCREASE_STORAGE_01", TutorialElementArrow.Direction.kUp, mTarget, true, 0.35f));
			return true;
		}
		return false;
	}
}
