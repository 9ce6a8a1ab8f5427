/*
 * Shop item that feeds coffee to an adult sheep. It adds the configured energy, water and heat
 * values, stops the sheep and forces a non-abortable wait for the coffee animation. It also
 * reports challenge progress, plays the effect and sound, and marks a coffee need as solved. A
 * free use applies it directly; a paid use applies it from BuyItem's success delegate. Both go
 * through HandleSleepingSheep.
 */
using UnityEngine;

public class ItemCoffee : ShopItemSheep
{
	/// <summary>
	/// The Caffein Value.
	/// </summary>
	public float caffeinValue = 0.0f;
	
	public float waterValue = 0.0f;
	
	public float heatValue = 0.0f;
	
	public override int GetHighlightBitMask()
	{
		return( HighlightProperties.HIGHLIGHT_SHEEP_ADULT );
	}
	
	/// <summary>
	/// Activates the item.
	/// </summary>
	/// <param name='target'>
	/// Target.
	/// </param>
	public override void ActivateItem( InputHandler target, bool isForFree = false )
	{
		SheepInputHandler dualInputHandler = target.GetComponent< SheepInputHandler >();
		// Babies and non-sheep targets are ignored without a message. The target must have a
		// BaseAnimationController.
		if( dualInputHandler != null && target.GetComponent<BaseAnimationController>().isBaby == false )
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
	
	/// <summary>
	/// Uses the item.
	/// </summary>
	/// <param name='target'>
	/// Target.
	/// </param>
	private void UseItem( InputHandler target )
	{
		FlockSheep flockSheep = target.GetComponent< FlockSheep >();
		// Each inspector value is added to the matching stat; at the default of 0.0 that stat is
		// unchanged.
		flockSheep.energy.value += caffeinValue;
		flockSheep.water.value += waterValue;
		flockSheep.heat.value += heatValue;
				
		// stop sheep from walking while it eats
		SheepMover sheepMover = target.GetComponent< SheepMover >();
		sheepMover.StopMovement();

		// wait for end of animation to continue with behaviour
      	StateWaitForEndOfAnimation waitState = target.gameObject.AddComponent< StateWaitForEndOfAnimation >();
		// The wait state records which item started it and blocks other states until FullCoffee
		// ends.
		waitState.sourceItem = itemIdentifier;
		waitState.animationToEnd = Animations.FullCoffee;
		waitState.abortableByOtherState = false;		

   		SheepStateMachine stateMachine = target.GetComponent<SheepStateMachine>();
		ISheepState currentState = stateMachine.GetCurrentState();
	
		// The current state must be read before ForceState below replaces it. Coffee drunk while
		// the sheep is in StateWakeUp also counts for ChallengeMorningCoffee.
		if(currentState != null && currentState is StateWakeUp)
		{
			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeMorningCoffee>( 1, true, ItemEnum.PlaceHolder, target.transform.position + Checkmark.OFFSET_SHEEP );
		}
      	   // Forcing the wait state here lets the later effect and sound play while the sheep is
      	   // held still.
      	   stateMachine.ForceState( waitState );
		
		// animation
		ItemEffectController effectController = target.GetComponent< ItemEffectController >();
		effectController.PlayItemEffect( "item_coffee", new Vector3( 0.0f, 0.0f, 0.009f ) );
		GlobalGameObjects.ChallengeController.OnChallengeProgress( typeof(ChallengeSheepDrink), 1, true, ItemEnum.PlaceHolder, target.transform.position + Checkmark.OFFSET_SHEEP );
		
		// sound
		Helper.PlaySoundWhenUnpaused( target, "ShopItemCoffee", target.transform.position );
		
		SheepNeedHandler sheepNeedHandler = target.GetComponent<SheepNeedHandler>();
        if (sheepNeedHandler != null)
        {
            // Need handling is optional; sheep without a SheepNeedHandler skip it.
            sheepNeedHandler.OnNeedSolved(SheepNeedSolution.Solution.kCoffee);
        }
	}
}
