/// <summary>
/// Shearing: hands out the scissors; ItemScissor finishes it.
/// </summary>
public class TutorialWool : SheepTutorial
{
	protected override void Init()
	{
		base.Init();
		mTutorialItems.Add(ItemEnum.ItemScissors);
	}

	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			// The scissors are taken from the shop, which a new game keeps hidden until now.
			GlobalGameObjects.ShopHud.EnableShop();
			EnqueueSpeechBubbles("T_TUTORIAL_WOOL_01");
			EnqueueBoard("T_TUTORIAL_WOOL_02", "tut_use_scissor", 15);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Wool only grows after the cloud tutorial.
	/// </summary>
	public override UnityEngine.GameObject FindTarget()
	{
		return IsFinished<TutorialSplitClouds>() ? base.FindTarget() : null;
	}
}
