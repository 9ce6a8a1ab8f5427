/*
 * Two requirement kinds that gate shop items. AdventureRequirement covers items in a static list
 * and always reports unfulfilled, with a message pointing to adventures. EnvironmentRequirement
 * maps each item to the environment that unlocks it and is fulfilled once that environment is
 * available or active. Both build their static tables lazily on first use and return null from
 * GetRequirement for items they do not list.
 */
using UnityEngine;
using galrerel;
using System.Collections.Generic;

public class AdventureRequirement : Requirement
{
	/// <summary>
	/// Created on first lookup with a single item and searched linearly.
	/// </summary>
	private static List<ItemEnum> mAdventureItems = null;
	
	public static AdventureRequirement GetRequirement(ItemEnum itemIdentifier)
	{
		if(mAdventureItems == null) {
			mAdventureItems = new List<ItemEnum>() {
				ItemEnum.ItemFountainOfYouth
			};
		}
		
		for(int i=0; i<mAdventureItems.Count; ++i) {
			if(mAdventureItems[i] == itemIdentifier) {
				return new AdventureRequirement();
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Never fulfilled, so these items are not unlocked through this check.
	/// </summary>
	public override bool IsFulfilled ()
	{
		return false;
	}
	public override string GetUnlockMessage()
	{
		return Language.Get("T_ITEM_UNLOCK_BY_ADVENTURE");
	}
	
	
}

public class EnvironmentRequirement : Requirement {
	/// <summary>
	/// The environment is resolved lazily by GetEnvironment; kUndefined means it has not been
	/// looked up yet.
	/// </summary>
	private Environments mEnvironment = Environments.kUndefined;

	private static Dictionary<ItemEnum, Environments> mUnlockEnvironmentsForItem = null;
	public static EnvironmentRequirement GetRequirement(ItemEnum itemIdentifier) {
		if (mUnlockEnvironmentsForItem == null) {
			InitializeItemMap();
		}

		if (mUnlockEnvironmentsForItem.ContainsKey (itemIdentifier)) {
			// Only the item is stored; its environment is looked up when first needed.
			return new EnvironmentRequirement () {
				mItemIdentifier = itemIdentifier
			};
		
		}

		return null;
	}

	public Environments GetEnvironment() {
		if (mUnlockEnvironmentsForItem == null) {
			InitializeItemMap();
		}

		// Looks up only while the cache is still undefined; an item missing from the map logs a
		// warning.
		if (mEnvironment == Environments.kUndefined && !mUnlockEnvironmentsForItem.TryGetValue (mItemIdentifier, out mEnvironment)) {
			Debug.LogWarning (mItemIdentifier + " has environment requirement but is missing in mUnlockEnvironmentsForItem Dictionary!");
		}

		return mEnvironment;
	}

	private static void InitializeItemMap() {
		//Puts the environment Entry in our Dictionary
		mUnlockEnvironmentsForItem = new Dictionary<ItemEnum, Environments>(new ItemEnumComparer());
		AddEnvironments (Environments.kFarm, ItemEnum.ItemBarrow, ItemEnum.ItemPinwheel, ItemEnum.ItemBirdhouse, ItemEnum.ItemBrokenWheel, ItemEnum.ItemBrokenBarrel, ItemEnum.ItemHeylevers, ItemEnum.ItemScareCrow);
		AddEnvironments (Environments.kPirate, ItemEnum.ItemHatPirate, ItemEnum.ItemHatScarf, ItemEnum.ItemBanana, ItemEnum.ItemBananaTreeSeedling, ItemEnum.ItemBottle, ItemEnum.ItemSteeringWheel, ItemEnum.ItemFigurehead, ItemEnum.ItemSaber, ItemEnum.ItemAnchor, ItemEnum.ItemParrot, ItemEnum.ItemReeling, ItemEnum.ItemTreasure, ItemEnum.ItemBottleShip, ItemEnum.ItemFishTrap);
		AddEnvironments (Environments.kWildWest, ItemEnum.ItemHatSoldier, ItemEnum.ItemHatFeather, ItemEnum.ItemHatCowboy, ItemEnum.ItemAxe, ItemEnum.ItemGold, ItemEnum.ItemLamp, ItemEnum.ItemSkeleton, ItemEnum.ItemStake, ItemEnum.ItemSaddle, ItemEnum.ItemSkull, ItemEnum.ItemLeather, ItemEnum.ItemCactus, ItemEnum.ItemBottles);
		AddEnvironments (Environments.kWinter, ItemEnum.ItemIceSculpture, ItemEnum.ItemIlluminatedSheep, ItemEnum.ItemSki, ItemEnum.ItemSingingSanta, ItemEnum.ItemConiferSeedling, ItemEnum.ItemRamp, ItemEnum.ItemStreetLight, ItemEnum.ItemHatEarMuffs, ItemEnum.ItemHatFur, ItemEnum.ItemHatChristmas, ItemEnum.ItemHatWoolenCap, ItemEnum.ItemSledge);
	}
	private static void AddEnvironments(Environments environment, params ItemEnum[] items) {
		for(int i=0; i<items.Length; ++i) {
			// A duplicate logs this warning, and Dictionary.Add then throws for the repeated key.
			if (mUnlockEnvironmentsForItem.ContainsKey (items [i])) {
				Debug.LogWarning (items [i] + " is already registered in mUnlockEnvironmentsForItem Dictionary!");
			}

			mUnlockEnvironmentsForItem.Add (items [i], environment);
		}
	}

	public override bool IsFulfilled ()
	{
		// Any other state counts as unfulfilled.
		EnvironmentData.State state = GlobalGameObjects.EnvironmentsManager.GetEnvironmentData (GetEnvironment()).GetState();
		return (state == EnvironmentData.State.kStateAvailable || state == EnvironmentData.State.kStateActive);
	}

	public override string GetUnlockMessage ()
	{
		Dictionary<string, string> paramar = new Dictionary<string, string>();
		// Fills the "scenario" placeholder with the environment's display name.
		paramar.Add( "scenario", EnvironmentData.GetName (GetEnvironment ()));
				
		return Language.GetStringWithParams("T_ITEM_UNLOCK_BY_SCENARIO", paramar);
	}
};
