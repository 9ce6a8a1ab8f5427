/// <summary>
/// Dark clouds and lightning (board); thunder strikes only after it. Solved after its bubbles.
/// </summary>
public class TutorialThunderCloud : SheepTutorial
{
	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			mSolveOnQueueEnd = true;
			EnqueueSpeechBubbles("T_TUTORIAL_THUNDER_01");
			EnqueueBoard("T_TUTORIAL_THUNDER_02", "dark_cloud", 10);
			EnqueueSpeechBubbles("T_TUTORIAL_THUNDER_03");
			return true;
		}
		return false;
	}
}
