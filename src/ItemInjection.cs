/*
 * Adds fixed health and poison amounts to a sheep and forces an uninterruptible injection
 * animation. The sheep smiles if it was sick before the shot and looks angry otherwise. Babies and
 * adults get different effect offsets and sounds, and the need is reported as solved.
 */
using ObjectPoolEnum = ObjectPool.ObjectType;
using UnityEngine;
using DarkTonic.MasterAudio;


public class ItemInjection : ShopItemSheep
{
	/// <summary>
	/// Both default to 20 and are added without clamping.
	/// </summary>
	public float healthValue = 20.0f;
	public float poisonValue = 20.0f;
	
	public override void ActivateItem(InputHandler target, bool isForFree = false)
	{
		SheepInputHandler sheep = target.GetComponent<SheepInputHandler> ();
		if(sheep != null)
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
		
		// Sampled before the amounts are added. A sheep at health -5 counts as sick and smiles,
		// even though it ends at 15.
		bool wasSick = sheep.health.value < 0.0f || sheep.poison.value < 0.0f;
		
		sheep.health.value += healthValue;
		sheep.poison.value += poisonValue;

		SheepStateMachine sheepStateMachine = target.GetComponent<SheepStateMachine> ();
		StateWaitForEndOfAnimation stateWaitForEndOfAnimation = target.gameObject.AddComponent<StateWaitForEndOfAnimation> ();
		stateWaitForEndOfAnimation.sourceItem = itemIdentifier;
		AnimationData animationData = (wasSick) ? Animations.FullInjectionSmile : Animations.FullInjectionAngry;
		stateWaitForEndOfAnimation.animationToEnd = animationData;
		stateWaitForEndOfAnimation.abortableByOtherState = false;
		sheepStateMachine.ForceState (stateWaitForEndOfAnimation);

		ItemEffectController itemEffectController = target.GetComponent<ItemEffectController>();
		if (target.GetComponent<BaseAnimationController>().isBaby)
		{
			// Babies use a smaller offset and their own sound, and both are placed on the body
			// part.
			itemEffectController.PlayItemEffect("item_injection", new Vector3(0.1f, 0.0f, -0.05f), WoolSizeController.WoolPart.kPartBody);
			Helper.PlaySoundWhenUnpaused(target, "ShopItemInjectionBaby", target.transform.position);
		}
		else
		{
			itemEffectController.PlayItemEffect("item_injection", new Vector3(0.15f, 0.075f, -0.05f), WoolSizeController.WoolPart.kPartBody);
			Helper.PlaySoundWhenUnpaused(target, "ShopItemInjection", target.transform.position);
		}

		// The need handler is optional, so sheep without one still get the effect.
		SheepNeedHandler sheepNeedHandler = target.GetComponent<SheepNeedHandler>();
		if (sheepNeedHandler != null)
		{
			sheepNeedHandler.OnNeedSolved(SheepNeedSolution.Solution.kInjection);
		}
	}
}
