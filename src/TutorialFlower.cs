/// <summary>
/// Lightning turns flowers into petals; flowers are spared while it runs. Solved after its bubbles.
/// </summary>
public class TutorialFlower : SheepTutorial
{
	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			mSolveOnQueueEnd = true;
			EnqueueSpeechBubbles("T_TUTORIAL_FLOWER_PETALS_01", "T_TUTORIAL_FLOWER_PETALS_02", "T_TUTORIAL_FLOWER_PETALS_03");
			return true;
		}
		return false;
	}

	/// <summary>
	/// Follows the thunder cloud tutorial.
	/// </summary>
	public override UnityEngine.GameObject FindTarget()
	{
		return IsFinished<TutorialThunderCloud>() ? base.FindTarget() : null;
	}
}
