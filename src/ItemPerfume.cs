/*
 * Adds love to an adult sheep, holds it idle for 5.5 seconds so no other state can abort it, and
 * plays a perfume effect on its body and a sound.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class ItemPerfume : ShopItemSheep 
{
	public float loveValue;

	/// <summary>
	/// Only adults are highlighted, which matches the baby check in ActivateItem.
	/// </summary>
	public override int GetHighlightBitMask() {
		return HighlightProperties.HIGHLIGHT_SHEEP_ADULT;
	}
	
	public override void ActivateItem(InputHandler target, bool isForFree = false)
	{
		SheepInputHandler sheep = target.GetComponent <SheepInputHandler> ();
		// Babies are turned away before any purchase, so they are never charged.
		if(sheep != null && !target.GetComponent<BaseAnimationController>().isBaby)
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
		
		sheep.love.value += loveValue;

		StateIdleForSeconds stateIdleForSeconds = target.gameObject.AddComponent<StateIdleForSeconds> ();
		// A fixed 5.5 s idle is used instead of waiting for an animation to end.
		stateIdleForSeconds.duration = 5.5f;
		stateIdleForSeconds.abortableByOtherState = false;

		SheepStateMachine sheepStateMachine = target.GetComponent<SheepStateMachine> ();
		sheepStateMachine.ForceState (stateIdleForSeconds);

		ItemEffectController itemEffectController = target.GetComponent<ItemEffectController>();
		itemEffectController.PlayItemEffect("item_perfume 1", new Vector3(0.7f, 0.9f, -0.05f), WoolSizeController.WoolPart.kPartBody);

		Helper.PlaySoundWhenUnpaused(target, "ShopItemPerfume", target.transform.position);
	}
}
