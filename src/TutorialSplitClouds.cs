/// <summary>
/// Introduction: merging and splitting clouds (boards); wool grows once it is done.
/// </summary>
public class TutorialSplitClouds : SheepTutorial
{
	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			mSolveOnQueueEnd = true;
			EnqueueSpeechBubbles("T_TUTORIAL_CLOUDS_01");
			EnqueueBoard("T_TUTORIAL_CLOUDS_02", "tut_merge_clouds", 10);
			EnqueueSpeechBubbles("T_TUTORIAL_CLOUDS_SPLIT_01");
			EnqueueBoard("T_TUTORIAL_CLOUDS_SPLIT_02", "tut_split_clouds", 10);
			return true;
		}
		return false;
	}
}
