/// <summary>
/// A freezing sheep asks for warmth; hands out the hot water bottle. Solved after its bubbles.
/// </summary>
public class TutorialHeat : SheepTutorial
{
	protected override void Init()
	{
		base.Init();
		mTutorialItems.Add(ItemEnum.ItemHotWaterBottle);
	}

	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			mSolveOnQueueEnd = true;
			EnqueueSpeechBubbles("T_TUTORIAL_HEAT_01", "T_TUTORIAL_HEAT_02");
			return true;
		}
		return false;
	}

	protected override bool IsSuitable(FlockSheep sheep)
	{
		return base.IsSuitable(sheep) && sheep.heat.isFreezing;
	}
}
