/// <summary>
/// A new sheep from the shop (board); buying a sheep (ItemBuySheep) finishes it.
/// </summary>
public class TutorialMoreSheep : SheepTutorial
{
	protected override void Init()
	{
		base.Init();
		mTutorialItems.Add(ItemEnum.ItemBuySheep);
	}

	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			EnqueueBoard("T_TUTORIAL_SHOP_02", "new_sheep", 15);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Follows the shop tutorial.
	/// </summary>
	public override UnityEngine.GameObject FindTarget()
	{
		return IsFinished<TutorialShop>() ? base.FindTarget() : null;
	}
}
