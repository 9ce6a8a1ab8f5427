using UnityEngine;

/// <summary>
/// Puts its hat (its prefab's data) on the sheep that it is dropped on; the item of no hat takes
/// the hat off.
/// </summary>
public class ItemHat : ShopItemSheep
{
	public HatSpriteProvider.Hat hat;
	public AnimatedSprite.HatType hatType = AnimatedSprite.HatType.kHat;

	public override void ActivateItem(InputHandler target, bool isForFree = false)
	{
		if(target.GetComponent<SheepInputHandler>() != null)
		{
			if(isForFree)
			{
				UseItem(target);
			}
			else
			{
				BuyItem(new ShopItemSuccess(() => { UseItem(target); return 1; }), null, isForFree, target.gameObject);
			}
		}
	}

	private void UseItem(InputHandler target)
	{
		target.GetComponent<BaseAnimationController>().SetHatSprite(hat, hatType);
	}
}
