using UnityEngine;

/// <summary>
/// An arrow on the shop chest; hands out the sheep of the shop. Buying a sheep (ItemBuySheep)
/// finishes it.
/// </summary>
public class TutorialShop : Tutorial
{
	protected override void Init()
	{
		base.Init();
		mTutorialItems.Add(ItemEnum.ItemBuySheep);
	}

	protected override bool OnStart()
	{
		if (mTarget != null && base.OnStart())
		{
			// A new game keeps the shop hidden (Config.ShowShop) until a tutorial brings it in.
			GlobalGameObjects.ShopHud.EnableShop();
			mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_SHOP_01", TutorialElementArrow.Direction.kDownLeft, mTarget, false, 0.35f, false));
			return true;
		}
		return false;
	}

	public override GameObject FindTarget()
	{
		return GlobalGameObjects.ShopHud != null ? GlobalGameObjects.ShopHud.GetChest() : null;
	}
}
