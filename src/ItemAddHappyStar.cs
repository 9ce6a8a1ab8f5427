/*
 * Shop item that, applied to a sheep, starts a new plan in the target's PlanController with
 * StateHappyStarGain. A free use applies it at once; otherwise the purchase's success callback
 * does. Both paths go through HandleSleepingSheep. Targets without a SheepInputHandler are
 * ignored.
 */
using UnityEngine;

public class ItemAddHappyStar : ShopItemSheep
{
	/// <summary>
	/// Uses the item.
	/// </summary>
	/// <param name='target'>
	/// Target.
	/// </param>
	public override void ActivateItem( InputHandler target, bool isForFree = false )
	{
		SheepInputHandler dualInputHandler = target.GetComponent< SheepInputHandler >();
		if( dualInputHandler != null )
		{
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
	
	private void UseItem( InputHandler target )
	{
		PlanController plans = target.GetComponent< PlanController >();
		plans.StartNewPlanWithState( typeof(StateHappyStarGain), null );
	}
}
