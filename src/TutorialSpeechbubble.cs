/// <summary>
/// The first speech bubble (PopupSpeechbubble shows this on its background): an arrow shows where
/// to tap; closing the bubble finishes it.
/// </summary>
public class TutorialSpeechbubble : Tutorial
{
	protected override bool OnStart()
	{
		if (mTarget != null && base.OnStart())
		{
			mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, mTarget, false, 0.35f, false));
			return true;
		}
		return false;
	}
}
