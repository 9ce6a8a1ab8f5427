/// <summary>
/// Introduction: a sheep tells about happy stars; solved after its bubbles.
/// </summary>
public class TutorialFirstHappyStar : SheepTutorial
{
	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			mSolveOnQueueEnd = true;
			EnqueueSpeechBubbles("T_TUTORIAL_HAPPY_STARS_01", "T_TUTORIAL_HAPPY_STARS_02");
			return true;
		}
		return false;
	}
}
