/// <summary>
/// The trampoline was unlocked (TrampolineController shows this on it): an arrow and the board;
/// a well-timed tap of a jumping sheep finishes it.
/// </summary>
public class TutorialTrampoline : Tutorial
{
	protected override bool OnStart()
	{
		if (mTarget != null && base.OnStart())
		{
			mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, mTarget, true, 0.75f));
			mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_TRAMPOLINE", "tut_trampolin", 15));
			return true;
		}
		return false;
	}
}
