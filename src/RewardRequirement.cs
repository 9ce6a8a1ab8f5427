/*
 * Marks items that are unlocked only as a reward. GetRequirement looks an item up in a static list
 * that is created empty on the first call, and IsFulfilled always returns false.
 */
using UnityEngine;
using galrerel;
using System.Collections.Generic;

public class RewardRequirement : Requirement
{

    private static List<ItemEnum> mRewardItems = null;

	static public RewardRequirement GetRequirement(ItemEnum itemIdentifier)
	{
        if (mRewardItems == null)
        {
            mRewardItems = new List<ItemEnum>();
        }

        // Linear search. A match returns a fresh instance without the item, which
        // Requirement.AddRequirement sets afterwards.
        for (int i = 0; i < mRewardItems.Count; ++i )
        {
            if (mRewardItems[i] == itemIdentifier)
            {
                return new RewardRequirement();
            }
        }
        return null;
	}

    public override bool IsFulfilled()
    {
        return false;
    }
    public override string GetUnlockMessage()
    {
        return Language.Get("T_ITEM_UNLOCK_BY_REWARD");
    }
}
