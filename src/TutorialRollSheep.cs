/// <summary>
/// Rolling sheep (board); after it bought sheep roll in as babies. Solved after the board.
/// </summary>
public class TutorialRollSheep : SheepTutorial
{
	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			mSolveOnQueueEnd = true;
			EnqueueSpeechBubbles("T_TUTORIAL_ROLL_01");
			EnqueueBoard("T_TUTORIAL_ROLL_02", "tut_roll_sheep", 10);
			return true;
		}
		return false;
	}
}
