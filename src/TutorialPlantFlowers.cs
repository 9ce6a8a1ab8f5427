/// <summary>
/// Planting: hands out the seedlings; planting one (ItemSeedling) finishes it.
/// </summary>
public class TutorialPlantFlowers : SheepTutorial
{
	protected override void Init()
	{
		base.Init();
		mTutorialItems.Add(ItemEnum.ItemFlowerSeedling);
		mTutorialItems.Add(ItemEnum.ItemHerbSeedling);
	}

	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			EnqueueSpeechBubbles("T_TUTORIAL_PLANT_FLOWERS_01");
			EnqueueBoard("T_TUTORIAL_PLANT_FLOWERS_02", "tut_plant_flowers", 15);
			return true;
		}
		return false;
	}
}
