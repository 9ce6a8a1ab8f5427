/// <summary>
/// Partners and love (boards); sheep flirt before making love once it is done. Solved after its bubbles.
/// </summary>
public class TutorialLove : SheepTutorial
{
	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			mSolveOnQueueEnd = true;
			EnqueueSpeechBubbles("T_TUTORIAL_FLOWERS_01", "T_TUTORIAL_FLOWERS_02", "T_TUTORIAL_FLOWERS_03");
			EnqueueBoard("T_TUTORIAL_FLOWERS_04", "tut_partner", 10);
			EnqueueBoard("T_TUTORIAL_FLOWERS_05", "tut_love", 10);
			EnqueueSpeechBubbles("T_TUTORIAL_FLOWERS_06");
			return true;
		}
		return false;
	}

	/// <summary>
	/// Needs two sheep.
	/// </summary>
	public override UnityEngine.GameObject FindTarget()
	{
		return GlobalGameObjects.FlockManager.GetSheepCount() >= 2 ? base.FindTarget() : null;
	}
}
