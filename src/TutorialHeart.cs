/// <summary>
/// Feeding babies (board); babies eat love food once it is done. Solved after its bubbles.
/// </summary>
public class TutorialHeart : SheepTutorial
{
	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			mSolveOnQueueEnd = true;
			EnqueueSpeechBubbles("T_TUTORIAL_EAT_01", "T_TUTORIAL_EAT_02", "T_TUTORIAL_EAT_03");
			EnqueueBoard("T_TUTORIAL_EAT_04", "tut_feed_sheep", 10);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Shown once there is a baby in the flock.
	/// </summary>
	public override UnityEngine.GameObject FindTarget()
	{
		return HasBaby() ? base.FindTarget() : null;
	}

	private static bool HasBaby()
	{
		foreach (FlockSheep sheep in GlobalGameObjects.FlockManager.mSheeps)
		{
			if (sheep != null && sheep.IsBaby())
			{
				return true;
			}
		}
		return false;
	}
}
