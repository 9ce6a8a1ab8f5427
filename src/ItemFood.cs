/*
 * Shop item for food. On a sheep it adds foodValue, stops the sheep and forces a non-abortable
 * wait for the eating animation. It then plays the baby or adult effect, reports eating progress
 * and maps fruit identifiers to solved needs. On a target with a FoodTarget but no
 * SheepInputHandler, it calls ConsumeFood with this item's identifier instead. Either path runs
 * directly when free or from BuyItem's success delegate.
 */
using UnityEngine;

public class ItemFood : ShopItemSheep
{
	/// <summary>
	/// The food value.
	/// </summary>
	public float foodValue = 0.0f;
	
	/// <summary>
	/// The FX animation names.
	/// </summary>
	public string fxAnimationAdult = string.Empty;
	
	public string fxAnimationBaby = string.Empty;
	
	public override int GetHighlightBitMask()
	{
		// Keeps the base highlight flags and adds the food flag so FoodTarget objects can also be
		// highlighted.
		return( base.GetHighlightBitMask() | HighlightProperties.HIGHLIGHT_FOOD );
	}
	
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
		// The sheep path wins; a FoodTarget is only looked up when the target has no
		// SheepInputHandler.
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
		else
		{
			FoodTarget ft = target.GetComponent<FoodTarget>();
			// Targets with neither component are ignored and nothing is charged.
			if(ft != null)
			{
				if(isForFree == true)
				{
					ft.ConsumeFood(itemIdentifier);
				}
				else
				{
					BuyItem(
						// success
						delegate{
							ft.ConsumeFood(itemIdentifier);
							return 1;
						},
						null, // failed
						isForFree,
						target.gameObject
					);
	
				}
			}
		}
	}
	
	/// <summary>
	/// Uses the item.
	/// </summary>
	/// <param name='target'>
	/// Target.
	/// </param>
	private void UseItem( InputHandler target )
	{
		FlockSheep flockSheep = target.GetComponent< FlockSheep >();
		flockSheep.food.value += foodValue;
	
		// stop sheep from walking while it eats
		SheepMover sheepMover = target.GetComponent< SheepMover >();
		sheepMover.StopMovement();
	

		// wait for end of animation to continue with behaviour
      	StateWaitForEndOfAnimation waitState = target.gameObject.AddComponent< StateWaitForEndOfAnimation >();
		waitState.sourceItem = itemIdentifier;
		// FullEatingHeadUp must finish before the sheep resumes behaviour, and other states can't
		// abort it.
		waitState.animationToEnd = Animations.FullEatingHeadUp;
		waitState.abortableByOtherState = false;
		
   		SheepStateMachine stateMachine = target.GetComponent<SheepStateMachine>();
   		stateMachine.ForceState( waitState );
		
		BaseAnimationController ctrler = target.GetComponent<BaseAnimationController>();
		// The effect is chosen by age. An empty name for that age plays no effect, even if the
		// other age has one.
		if( ctrler.isBaby == true && string.IsNullOrEmpty(fxAnimationBaby) == false )
		{
			target.GetComponent< ItemEffectController >().PlayItemEffect( fxAnimationBaby, new Vector3( 0.0f, 0.0f, 0.05f ));
		}
		else if( ctrler.isBaby == false && string.IsNullOrEmpty(fxAnimationAdult) == false )
		{
			target.GetComponent< ItemEffectController >().PlayItemEffect( fxAnimationAdult , new Vector3( 0.0f, 0.0f, 0.05f ));
		}
		
		// The checkmark appears one unit above the sheep rather than at Checkmark.OFFSET_SHEEP.
		GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeSheepEat>( 1, true, ItemEnum.PlaceHolder, target.transform.position + new Vector3( 0.0f, 1.0f, 0.0f) );
		
		SheepNeedHandler sheepNeedHandler = target.GetComponent<SheepNeedHandler>();
		
		if(sheepNeedHandler != null)
		{
			// Only apple, banana and blackberry solve a need; any other food identifier solves
			// none.
			switch(itemIdentifier)
			{
				case ItemEnum.ItemApple:
				{
					sheepNeedHandler.OnNeedSolved(SheepNeedSolution.Solution.kApple);
					break;
				}
				case ItemEnum.ItemBanana:
				{
					sheepNeedHandler.OnNeedSolved(SheepNeedSolution.Solution.kBanana);
					break;
				}	
				case ItemEnum.ItemBlackberry:
				{
					sheepNeedHandler.OnNeedSolved(SheepNeedSolution.Solution.kBlackberry);
					break;
				}
			}
		}
	}
}
