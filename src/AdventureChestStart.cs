/*
 * Adventure that starts at the shop chest from level 5. It closes the shop and queues an arrow,
 * three speech bubbles and a ChallengeAdventureFindBook challenge, whose callback opens
 * AdventureHouseWrong1.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdventureChestStart : Adventure
{
	public AdventureChestStart()
	{}

	/// <summary>
	/// At exactly 5, the base OnStart refuses lower levels without starting the level-up adventure,
	/// which needs a minimum above 5.
	/// </summary>
	public override int GetMinLevel()
	{
		return 5;
	}

	protected override bool OnStart ()
	{
		if(base.OnStart())
		{
			// Check any attention sheep
			List<FlockSheep> sheeps = GlobalGameObjects.FlockManager.mSheeps;
			for(int i=0; i<sheeps.Count; i++)
			{
				FlockSheep sheep = sheeps[i];
				SheepValue sheepValue = sheep.attentionValue;
				// A single sheep whose attention value lowers health blocks the start.
				if(sheepValue != null && sheepValue.healthChange < 0)
				{
					return false;
				}
			}

			// Close shop
			GlobalGameObjects.ShopHud.CloseShop();

			mTutorialElements.Enqueue(new TutorialElementArrow(this, "", TutorialElementArrow.Direction.kDownLeft, mTarget, true, 0.2f, true, true));
			mTutorialElements.Enqueue(new TutorialElementSpeechBubbleShop(this, "T_ADVENTURE_CHEST_START_01"));
			mTutorialElements.Enqueue(new TutorialElementSpeechBubbleShop(this, "T_ADVENTURE_CHEST_START_02"));
			mTutorialElements.Enqueue(new TutorialElementSpeechBubbleShop(this, "T_ADVENTURE_CHEST_START_03"));
			TutorialElement element = new TutorialElementChallenge(this, typeof(ChallengeAdventureFindBook));
			// The callback opens the first house step of the adventure.
			element.SetCallback(ActivateHighlights);
			mTutorialElements.Enqueue(element);

			return true;
		}

		return false;
	}

	private void ActivateHighlights()
	{
		TutorialSystem.GetInstance().ShowTutorial<AdventureHouseWrong1>(null);
	}

	public override GameObject FindTarget()
	{
		// The chest on the shop HUD is the target the first arrow points at.
		return GlobalGameObjects.ShopHud.GetChest();
	}

	public override bool GetShowCheckmark ()
	{
		return false;
	}

	public override void OnSolved()
	{
		base.OnSolved();
	}
}
