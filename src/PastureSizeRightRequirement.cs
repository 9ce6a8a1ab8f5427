/*
 * Locks an item until the pasture in the current environment has reached a given size right. A
 * static table, built lazily by InitializeItemMap through AddPastureSize, maps each item to a
 * required size for each environment. GetRequirement returns an instance only for items in that
 * table. IsFulfilled reads the current environment and compares the pasture limitter's current
 * right against that environment's entry. The same item can therefore unlock at different sizes,
 * or not at all, depending on where the player is.
 */
using UnityEngine;
using galrerel;
using System.Collections.Generic;

public class PastureSizeRightRequirement : Requirement 
{
    /// <summary>
    /// Maps each item to an inner map from environment to required size. An item that is missing
    /// from an environment's inner map never unlocks there.
    /// </summary>
    private static Dictionary<ItemEnum, Dictionary<Environments, int>> mUnlockPastureSizesForItem = null;

    public static PastureSizeRightRequirement GetRequirement(ItemEnum itemIdentifier)
    {
        if (mUnlockPastureSizesForItem == null)
        {
            InitializeItemMap();
        }

        if (mUnlockPastureSizesForItem.ContainsKey(itemIdentifier))
        {
            return new PastureSizeRightRequirement() { mItemIdentifier = itemIdentifier };
        }
        return null;
    }

    /// <summary>
    /// One table row, used only while the map is being built.
    /// </summary>
    struct SizeRequirement
    {
        public ItemEnum item;
        public int size;
        public Environments environment;
        public SizeRequirement(ItemEnum _item, int _size, Environments _environment)
        {
            item = _item;
            size = _size;
            environment = _environment;
        }
    }

    static void InitializeItemMap()
    {
        // The rows below are grouped by environment, with sizes from 0 to 6. ItemWell appears in
        // four groups, so its inner map ends with four entries, each at size 5.
        mUnlockPastureSizesForItem = new Dictionary<ItemEnum, Dictionary<Environments, int>>(new ItemEnumComparer());

        // Size 0 is met by any current right of 0 or more, once the limitter exists.
        AddPastureSize(new SizeRequirement(ItemEnum.ItemTreeSeedling, 0, Environments.kFarm));
        AddPastureSize(new SizeRequirement(ItemEnum.ItemTrampoline, 1, Environments.kFarm));
        AddPastureSize(new SizeRequirement(ItemEnum.ItemPinwheel, 2, Environments.kFarm));
        AddPastureSize(new SizeRequirement(ItemEnum.ItemBlackberryBushSeedling, 3, Environments.kFarm));
        AddPastureSize(new SizeRequirement(ItemEnum.ItemBirdhouse, 4, Environments.kFarm));
        AddPastureSize(new SizeRequirement(ItemEnum.ItemWell, 5, Environments.kFarm));
        AddPastureSize(new SizeRequirement(ItemEnum.ItemAppleTreeSeedling, 6, Environments.kFarm));

        AddPastureSize(new SizeRequirement(ItemEnum.ItemSaber, 1, Environments.kPirate));
        AddPastureSize(new SizeRequirement(ItemEnum.ItemReeling, 2, Environments.kPirate));
        AddPastureSize(new SizeRequirement(ItemEnum.ItemSwing, 3, Environments.kPirate));
        AddPastureSize(new SizeRequirement(ItemEnum.ItemFishTrap, 4, Environments.kPirate));
        AddPastureSize(new SizeRequirement(ItemEnum.ItemWell, 5, Environments.kPirate));
        AddPastureSize(new SizeRequirement(ItemEnum.ItemBananaTreeSeedling, 6, Environments.kPirate));

        AddPastureSize(new SizeRequirement(ItemEnum.ItemSkull, 1, Environments.kWildWest));
        AddPastureSize(new SizeRequirement(ItemEnum.ItemCactus, 2, Environments.kWildWest));
        AddPastureSize(new SizeRequirement(ItemEnum.ItemLeather, 3, Environments.kWildWest));
        AddPastureSize(new SizeRequirement(ItemEnum.ItemSkeleton, 4, Environments.kWildWest));
        AddPastureSize(new SizeRequirement(ItemEnum.ItemWell, 5, Environments.kWildWest));
        AddPastureSize(new SizeRequirement(ItemEnum.ItemSeeSaw, 6, Environments.kWildWest));

        AddPastureSize(new SizeRequirement(ItemEnum.ItemIceSculpture, 1, Environments.kWinter));
        AddPastureSize(new SizeRequirement(ItemEnum.ItemConiferSeedling, 2, Environments.kWinter));
        AddPastureSize(new SizeRequirement(ItemEnum.ItemStreetLight, 3, Environments.kWinter));
        AddPastureSize(new SizeRequirement(ItemEnum.ItemRamp, 4, Environments.kWinter));
        AddPastureSize(new SizeRequirement(ItemEnum.ItemWell, 5, Environments.kWinter));
        AddPastureSize(new SizeRequirement(ItemEnum.ItemStove, 6, Environments.kWinter));
    }

    /// <summary>
    /// Merges rows into the nested map. The first row for an item creates its inner map, and later
    /// rows add other environments. A repeat of the same item and environment is only warned about,
    /// so the first size stays.
    /// </summary>
    static void AddPastureSize(params SizeRequirement[] items)
    {
        for (int i = 0; i < items.Length; ++i)
        {
            if (mUnlockPastureSizesForItem.ContainsKey(items[i].item))
            {
                Dictionary<Environments, int> mUnlockPasturesForEnviroment = mUnlockPastureSizesForItem[items[i].item];
                if (mUnlockPasturesForEnviroment.ContainsKey(items[i].environment))
                {
                    Debug.LogWarning(items[i].item + " is already registered for " + items[i].environment + " in mUnlockPastureSizesForItem Dictionary!");
                }
                else
                {
                    mUnlockPasturesForEnviroment.Add(items[i].environment, items[i].size);
                }
            }
            else
            {
                Dictionary<Environments, int> mUnlockPasturesForEnviroment = new Dictionary<Environments, int>(new EnvironmentsComparer());
                mUnlockPasturesForEnviroment.Add(items[i].environment, items[i].size);
                mUnlockPastureSizesForItem.Add(items[i].item, mUnlockPasturesForEnviroment);
            }
        }
    }

    /// <summary>
    /// Uses the static map without building it, so it depends on GetRequirement having run first,
    /// as it has for any instance that call returns.
    /// </summary>
    public override bool IsFulfilled()
    {
        Environments currentEnvironment = GlobalGameObjects.EnvironmentsManager.CurrentEnvironment;
        Dictionary<Environments, int> mUnlockPasturesForEnviroment;
        if (mUnlockPastureSizesForItem.TryGetValue(mItemIdentifier, out mUnlockPasturesForEnviroment))
        {
            int requiredPastureSize = -1;
            // The shop's items are made with the HUD, before the pasture and its limitter are there: until then no size counts.
            if (mUnlockPasturesForEnviroment.TryGetValue(currentEnvironment, out requiredPastureSize) && GlobalGameObjects.PastureLimitter != null)
            {
                // For example, ItemSwing in kPirate needs 3, so a current right of 3 or more
                // returns true. In kFarm it has no entry and falls through to false.
                return (GlobalGameObjects.PastureLimitter.GetCurrentLimitRight() >= requiredPastureSize);
            }
        }
        return false;
    }

    public override string GetUnlockMessage()
    {
        // Unlike the level messages, this text takes no size parameter.
        return Language.Get("T_ITEM_UNLOCK_BY_PASTURE");
    }
}
