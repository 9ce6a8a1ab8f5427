/// <summary>
/// A poisoned sheep tells about poisonous mushrooms; solved after its bubbles.
/// </summary>
public class TutorialPoison : SheepTutorial
{
	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			mSolveOnQueueEnd = true;
			EnqueueSpeechBubbles("T_TUTORIAL_MUSHROOM_01", "T_TUTORIAL_MUSHROOM_02");
			return true;
		}
		return false;
	}

	protected override bool IsSuitable(FlockSheep sheep)
	{
		return base.IsSuitable(sheep) && sheep.poison.isPoisoned;
	}
}
