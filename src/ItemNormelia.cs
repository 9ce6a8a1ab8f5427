using UnityEngine;

/// <summary>
/// Sheep item that starts wool growth; baby sheep are refused before any purchase.
/// </summary>
public class ItemNormelia : ShopItemSheep
{
	/// <summary>
	/// Uses the item.
	/// </summary>
	/// <param name='target'>
	/// Target.
	/// </param>
	public override void ActivateItem( InputHandler target, bool isForFree = false )
	{
		// only apply if target is a sheep
		SheepInputHandler dualInputHandler = target.GetComponent< SheepInputHandler >();
		if( dualInputHandler != null )
		{
			// The check comes before BuyItem, so nothing is charged for a baby sheep.
			if( target.GetComponent<BaseAnimationController>().isBaby == true )
			{
				// "increase wool" is passed as the message as it stands.
				MessageSystem.ShowMessage<TextOnlyMessage>("increase wool");
				return;
			}
			if( isForFree == true)
			{
				HandleSleepingSheep( target, UseItem);
			}
			else
			{
				BuyItem(
					// success
					delegate{
						HandleSleepingSheep( target, UseItem);
						return 1;
					},
					null, // failed
					isForFree,
					target.gameObject
				);
			}
		}
	}
	
	/// <summary>
	/// starts growing the wool on this sheep
	/// </summary>
	/// <param name='target'>
	/// Target.
	/// </param>
	private void UseItem( InputHandler target  )
	{
		// Replaces the sheep's current plan with one starting in StateGrowWool.
		PlanController plans = target.GetComponent< PlanController >();
		plans.StartNewPlanWithState( typeof(StateGrowWool), null );
	}
}
