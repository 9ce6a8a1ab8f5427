/*
 * Marks a fixed set of eight items as unlocked through the tutorial. The list is built on the
 * first GetRequirement call, and membership in it decides whether an instance is returned.
 * IsFulfilled always returns false, so these items never pass this check.
 */
using UnityEngine;
using galrerel;
using System.Collections.Generic;

public class TutorialRequirement : Requirement
{

    private static List<ItemEnum> mTutorialItems = null;
	
	static public TutorialRequirement GetRequirement(ItemEnum itemIdentifier)
	{
        if (mTutorialItems == null)
        {
            mTutorialItems = new List<ItemEnum>();
            mTutorialItems.Add(ItemEnum.ItemBuySheep);
            mTutorialItems.Add(ItemEnum.ItemScissors);
            mTutorialItems.Add(ItemEnum.ItemFlowerSeedling);
            mTutorialItems.Add(ItemEnum.ItemHerbSeedling);
            mTutorialItems.Add(ItemEnum.ItemCampFire);
            mTutorialItems.Add(ItemEnum.ItemHatBasecap);
            mTutorialItems.Add(ItemEnum.ItemHatFemale05);
            mTutorialItems.Add(ItemEnum.ItemHotWaterBottle);
        }

        // Returns on the first match and leaves the item identifier for the caller to set.
        for (int i = 0; i < mTutorialItems.Count; ++i)
        {
            if (mTutorialItems[i] == itemIdentifier)
            {
                return new TutorialRequirement();
            }
        }
        return null;
	}

    public override bool IsFulfilled()
    {
        // Never true here, so these items read as locked whenever this requirement is checked.
        return false;
    }
    public override string GetUnlockMessage()
    {
        return Language.Get("T_ITEM_UNLOCK_BY_TUTORIAL");
    }
}
