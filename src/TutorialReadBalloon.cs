/// <summary>
/// A quest balloon nobody tapped (BalloonModule shows this on it): an arrow points at it until it
/// is popped, which finishes the tutorial.
/// </summary>
public class TutorialReadBalloon : Tutorial
{
	protected override bool OnStart()
	{
		if (mTarget != null && base.OnStart())
		{
			mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_BALLOONS", TutorialElementArrow.Direction.kDown, mTarget, false, 0.5f, false));
			return true;
		}
		return false;
	}
}
