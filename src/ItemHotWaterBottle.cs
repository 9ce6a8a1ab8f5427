/*
 * Warms one sheep by adding heatValue, then forces an uninterruptible wait-for-animation state for
 * the bottle animation. It also plays a bottle effect, placed by wool size on adults or at a fixed
 * offset on babies, plays a sound, and reports the need as solved.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class ItemHotWaterBottle : ShopItemSheep
{
	/// <summary>
	/// Added to heat on each use, with no clamp in this class.
	/// </summary>
	public float heatValue;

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

	private void UseItem(InputHandler target) {
		// Challenge progress counts when the target itself is freezing, or when no sheep in the
		// flock is. It is skipped only if the target is warm while some other sheep is freezing.
		bool healAll = true;
		FlockSheep sheep = target.GetComponent<FlockSheep>();
		if(!sheep.heat.isFreezing) {
			List<FlockSheep> sheeps = GlobalGameObjects.FlockManager.mSheeps;
			for(int i = 0; i < sheeps.Count; i++) {
				if(sheeps[i].heat.isFreezing) {
					healAll = false;
					break;
				}
			}
		}

		if(healAll) {
			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeUseHotWaterBottle>(1, true, ItemEnum.PlaceHolder, target.transform.position);
		}

		sheep.heat.value += heatValue;

		// The state is configured before ForceState so it starts with the right animation, and it
		// cannot be aborted by other states.
		StateWaitForEndOfAnimation stateWaitForEndOfAnimation = target.gameObject.AddComponent<StateWaitForEndOfAnimation>();
		stateWaitForEndOfAnimation.sourceItem = itemIdentifier;
		stateWaitForEndOfAnimation.animationToEnd = Animations.FullWaterbottle;
		stateWaitForEndOfAnimation.abortableByOtherState = false;

		SheepStateMachine sheepStateMachine = target.GetComponent<SheepStateMachine>();
		sheepStateMachine.ForceState(stateWaitForEndOfAnimation);

		ItemEffectController itemEffectController = target.GetComponent<ItemEffectController>();
		if (target.GetComponent<BaseAnimationController>().isBaby)
		{
			itemEffectController.PlayItemEffect("item_waterbottle_baby", new Vector3(0, 0, 0.00005f));
		}
		else
		{
			// Get the item position based on woolstage
			float part = 0.5f;
			WoolSizeController woolSizeComponent = target.GetComponent<WoolSizeController>();
			if (woolSizeComponent != null) {
				// Part is the wool-size enum's integer value over 5. A value of 3 gives 0.6, and
				// so an offset of (0.078, 0.09, 0.0292). Without a WoolSizeController it stays at
				// 0.5, the midpoint.
				int woolSize = (int) woolSizeComponent.GetWoolSize();
				int maxWoolSize = 5;
				part = woolSize / (float) maxWoolSize;
			}
			Vector3 placementOffsetStart = new Vector3(0.0f, 0.0f, 0.01f);
			Vector3 placementOffsetEnd = new Vector3(0.13f, 0.15f, 0.042f);
			Vector3 placementOffset = Vector3.Lerp(placementOffsetStart, placementOffsetEnd, part);
			itemEffectController.PlayItemEffect("item_waterbottle_man", placementOffset);
		}

		Helper.PlaySoundWhenUnpaused(target, "ShopItemHotWaterBottle", target.transform.position);

		SheepNeedHandler sheepNeedHandler = target.GetComponent<SheepNeedHandler>();
		if (sheepNeedHandler != null)
		{
			sheepNeedHandler.OnNeedSolved(SheepNeedSolution.Solution.kHotWaterBottle);
		}
	}
}
