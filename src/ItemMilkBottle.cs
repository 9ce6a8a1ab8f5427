/*
 * Adds water to a sheep, forces an uninterruptible milk-bottle animation and plays an effect
 * matched to its age. Babies also count toward the baby-milk challenge, and every use counts
 * toward the drink challenge. It derives from ShopItem rather than ShopItemSheep and highlights
 * both adult and baby sheep.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class ItemMilkBottle : ShopItem 
{
	public float waterValue;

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
		
		// waterValue is added without clamping in this class.
		sheep.water.value += waterValue;

		StateWaitForEndOfAnimation stateWaitForEndOfAnimation = target.gameObject.AddComponent<StateWaitForEndOfAnimation> ();
		stateWaitForEndOfAnimation.sourceItem = itemIdentifier;
		stateWaitForEndOfAnimation.animationToEnd = Animations.FullMilkbottle;
		stateWaitForEndOfAnimation.abortableByOtherState = false;

		SheepStateMachine sheepStateMachine = target.GetComponent<SheepStateMachine> ();
		sheepStateMachine.ForceState (stateWaitForEndOfAnimation);

		ItemEffectController itemEffectController = target.GetComponent<ItemEffectController>();
		if (target.GetComponent<BaseAnimationController>().isBaby)
		{
			itemEffectController.PlayItemEffect("item_milkbottle_baby", new Vector3(0, 0, 0.05f));
			// The baby sound plays right away through MasterAudio, while the adult sound goes
			// through Helper.PlaySoundWhenUnpaused.
			MasterAudio.PlaySound3DAtVector3AndForget("ShopItemMilkBottleBaby", target.transform.position);

			GlobalGameObjects.ChallengeController.OnChallengeProgress(typeof(ChallengeBabyMilk), 1, true, ItemEnum.PlaceHolder, target.transform.position + Checkmark.OFFSET_SHEEP);
		}
		else
		{
			itemEffectController.PlayItemEffect("item_milkbottle_man", new Vector3(0, 0, 0.05f));
			Helper.PlaySoundWhenUnpaused(target, "ShopItemMilkBottle", target.transform.position);
		}

		// Counted for every use, baby or adult, and placed at the sheep with the checkmark offset.
		GlobalGameObjects.ChallengeController.OnChallengeProgress(typeof(ChallengeSheepDrink), 1, true, ItemEnum.PlaceHolder, target.transform.position + Checkmark.OFFSET_SHEEP);

		SheepNeedHandler sheepNeedHandler = target.GetComponent<SheepNeedHandler>();
		if (sheepNeedHandler != null)
		{
			sheepNeedHandler.OnNeedSolved(SheepNeedSolution.Solution.kMilk);
		}
	}

	/// <summary>
	/// Both flags are ORed together, so adults and babies are both highlighted as targets.
	/// </summary>
	public override int GetHighlightBitMask() {
		return HighlightProperties.HIGHLIGHT_SHEEP_ADULT | HighlightProperties.HIGHLIGHT_SHEEP_BABY;
	}
}
