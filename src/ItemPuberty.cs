/*
 * Turns a baby sheep into an adult by calling GrowUp, whether it was bought or given for free.
 * ActivateItem refuses non-babies before any purchase, and UseItem checks again at the moment of
 * use.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class ItemPuberty : ShopItemSheep
{
	public override void ActivateItem(InputHandler target, bool isForFree = false)
	{
		SheepInputHandler sheep = target.GetComponent<SheepInputHandler> ();
		FlockSheep flockSheep = target.GetComponent<FlockSheep>();
		if(sheep != null && flockSheep != null && flockSheep.IsBaby())
		{
			if(isForFree)
			{
				HandleSleepingSheep(target, UseItem);
			}
			else
			{
				BuyItem(new ShopItemSuccess(() => { HandleSleepingSheep(target, UseItem); return 1; }), null, isForFree, target.gameObject);
			}
		}
	}
	
	private void UseItem(InputHandler target)
	{
		FlockSheep sheep = target.GetComponent<FlockSheep>();
		
		// Adults and missing sheep are ignored.
		if(sheep == null || !sheep.IsBaby()) {
			return;
		}

		sheep.GrowUp ();
	}
}
