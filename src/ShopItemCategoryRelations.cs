/*
 * Lazily builds a static map from each shop category to its parent category and answers parent and
 * child lookups against it. Every category except kNone starts with kNone as its parent before a
 * few are reassigned. Child lists put the current environment's category first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ShopItemCategoryRelations
{
	private static Dictionary<ShopItem.ShopItemCategory, ShopItem.ShopItemCategory> mCategoryRelations;
	private static bool didInitialize = false;
	
	/// <summary>
	/// Runs once; both public methods call it before reading the map.
	/// </summary>
	private static void InitializeCategoryRelations()
	{
		if(didInitialize) {
			return;
		}
		
		didInitialize = true;
		
		mCategoryRelations = new Dictionary<ShopItem.ShopItemCategory, ShopItem.ShopItemCategory>(new ShopItem.ShopItemCategoryComparer());
		
		ShopItem.ShopItemCategory[] categories = (ShopItem.ShopItemCategory[])Enum.GetValues(typeof(ShopItem.ShopItemCategory));
		
		foreach(ShopItem.ShopItemCategory currentCategory in categories) 
		{
			if(currentCategory != ShopItem.ShopItemCategory.kNone) 
			{
				// kNone is never a key, so a lookup for it falls through to the kNone default in
				// GetParentCategoryFor.
				mCategoryRelations.Add(currentCategory, ShopItem.ShopItemCategory.kNone);
			}
		}
		
		mCategoryRelations[ShopItem.ShopItemCategory.kSheepHat] = ShopItem.ShopItemCategory.kSheepItem;
		mCategoryRelations[ShopItem.ShopItemCategory.kSheepColor] = ShopItem.ShopItemCategory.kSheepItem;
		
		mCategoryRelations[ShopItem.ShopItemCategory.kTree] = ShopItem.ShopItemCategory.kCheat;
		
		mCategoryRelations[ShopItem.ShopItemCategory.kWildWest] = ShopItem.ShopItemCategory.kDecoObjects;
		mCategoryRelations[ShopItem.ShopItemCategory.kFarm] = ShopItem.ShopItemCategory.kDecoObjects;
		mCategoryRelations[ShopItem.ShopItemCategory.kPirate] = ShopItem.ShopItemCategory.kDecoObjects;
		mCategoryRelations[ShopItem.ShopItemCategory.kWinter] = ShopItem.ShopItemCategory.kDecoObjects;
	}
	
	public static ShopItem.ShopItemCategory[] GetChildCategorysFor(ShopItem.ShopItemCategory category)
	{
		InitializeCategoryRelations();

		// Children are all keys whose parent equals category; for example, kDecoObjects yields
		// kFarm, kPirate, kWildWest and kWinter.
		ShopItem.ShopItemCategory[] itemsCategory = mCategoryRelations.Where(x => x.Value == category).Select(x => x.Key).ToArray();

		ShopItem.ShopItemCategory environmentCategory = ShopItem.ShopItemCategory.kNone;

		switch (GlobalGameObjects.EnvironmentsManager.CurrentEnvironment) {
			case Environments.kFarm:
					environmentCategory = ShopItem.ShopItemCategory.kFarm;
					break;
			
			case Environments.kPirate:
					environmentCategory = ShopItem.ShopItemCategory.kPirate;
					break;
			
			case Environments.kWildWest:
					environmentCategory = ShopItem.ShopItemCategory.kWildWest;
					break;
			
			case Environments.kWinter:
					environmentCategory = ShopItem.ShopItemCategory.kWinter;
					break;
			
			default:
				break;
		}

		// Swaps the current environment's category into index 0, so in the Pirate environment
		// [kFarm, kPirate, kWildWest] becomes [kPirate, kFarm, kWildWest]. With no match the order
		// is unchanged.
		for (int i = 0; i < itemsCategory.Length; i++) {
			if(itemsCategory[i] == environmentCategory){
				ShopItem.ShopItemCategory save = itemsCategory[0];
				itemsCategory[0] = itemsCategory[i];
				itemsCategory[i] = save;
			}
		}

		return itemsCategory;
	}
	
	public static ShopItem.ShopItemCategory GetParentCategoryFor(ShopItem.ShopItemCategory category)
	{
		InitializeCategoryRelations();
		
		if(mCategoryRelations.ContainsKey(category))
		{
			return mCategoryRelations[category];
		}
		
		return ShopItem.ShopItemCategory.kNone;
	}
}
