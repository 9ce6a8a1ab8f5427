/// <summary>
/// Rain put the campfire out (FireRainTarget shows this on the fire): an arrow tells to light it
/// again with lightning, which (FireThunderTarget) finishes it.
/// </summary>
public class TutorialReignite : Tutorial
{
	protected override bool OnStart()
	{
		if (mTarget != null && base.OnStart())
		{
			mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_LIGHTNING_01", TutorialElementArrow.Direction.kDown, mTarget, true, 0.75f));
			mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_CAMPFIRE_03", TutorialElementArrow.Direction.kDown, mTarget, false, 0.75f, false));
			return true;
		}
		return false;
	}
}
