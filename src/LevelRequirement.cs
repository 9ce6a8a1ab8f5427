/*
 * Decides whether an item or an environment is unlocked by the player's level. Two static tables
 * map items and environments to a level, and InitializeItemMap fills both together on first use.
 * GetRequirement and GetLevelRequirement hand out an instance only for keys found in those tables.
 * GetLevel resolves and caches the level for each instance, and IsFulfilled and both message
 * methods are built on it.
 */
using UnityEngine;
using galrerel;
using System.Collections.Generic;

[System.Serializable]
public class LevelRequirement : Requirement 
{

    /// <summary>
    /// Maps each environment to its required level. It is built only alongside
    /// sUnlockLevelsForItem, so callers test the item map for null to know that both tables exist.
    /// </summary>
    private static Dictionary<Environments, int> sUnlockLevelsForEnvironment = null;
    private static Dictionary<ItemEnum, int> sUnlockLevelsForItem = null;
    /// <summary>
    /// Level handed out by the next AddLevel call. It starts at 2 and rises by one per call, so the
    /// order of the AddLevel calls sets each item's level.
    /// </summary>
    private static int sLevelCount = 2;

    /// <summary>
    /// Cached result of GetLevel, where 0 means not yet resolved. A key missing from the tables is
    /// therefore looked up again, and warned about again, on every call.
    /// </summary>
    private int mLevel = 0;
    private Environments mEnvironment = Environments.kUndefined;

     static public LevelRequirement GetRequirement(ItemEnum itemIdentifier)
    {
        if (sUnlockLevelsForItem == null)
        {
            InitializeItemMap();
        }

        if (sUnlockLevelsForItem.ContainsKey(itemIdentifier))
        {
            return new LevelRequirement() { mItemIdentifier = itemIdentifier };
        }
        return null;
    }

     static public LevelRequirement GetLevelRequirement(Environments environment)
    {
        // Checks the item map for null because InitializeItemMap fills both tables at once.
        if (sUnlockLevelsForItem == null)
        {
            InitializeItemMap();
        }

        if (sUnlockLevelsForEnvironment.ContainsKey(environment))
        {
            // mItemIdentifier stays PlaceHolder here, which is what steers GetLevel to the
            // environment table.
            return new LevelRequirement() { mEnvironment = environment };
        }
        return null;
    }

    public int GetLevel()
    {
        if (sUnlockLevelsForItem == null)
        {
            InitializeItemMap();
        }

        if (mLevel == 0)
        {
            // The item lookup takes priority; the environment is used only when no item was set.
            if (mItemIdentifier != ItemEnum.PlaceHolder)
            {
                // A failed TryGetValue writes 0 into mLevel, so the value stays unresolved.
                if (!sUnlockLevelsForItem.TryGetValue(mItemIdentifier, out mLevel))
                {
                    Debug.LogWarning(mItemIdentifier + " has level requirement but is missing in mUnlockLevelsForItem Dictionary!");
                }
            }
            else
            {
                if (mEnvironment != Environments.kUndefined)
                {
                    if (!sUnlockLevelsForEnvironment.TryGetValue(mEnvironment, out mLevel))
                    {
                        Debug.LogWarning(mEnvironment + " has level requirement but is missing in mUnlockLevelsForEnvironment Dictionary!");
                    }
                }
            }
        }

        return mLevel;
    }

     static void InitializeItemMap()
    {
        sUnlockLevelsForEnvironment = new Dictionary<Environments, int>(new EnvironmentsComparer());
        // Level 0 is absent cause it represents the tutorial level which doesn't have a requirement.
        sUnlockLevelsForEnvironment.Add(Environments.kWinter, 4);
        sUnlockLevelsForEnvironment.Add(Environments.kPirate, 7);
        sUnlockLevelsForEnvironment.Add(Environments.kWildWest, 11);

        sUnlockLevelsForItem = new Dictionary<ItemEnum, int>(new ItemEnumComparer());
        // Level 0 is absent cause it represents the tutorial level which doesn't have a requirement.
        AddLevel(ItemEnum.ItemInjection, ItemEnum.ItemGoblet);
        AddLevel(ItemEnum.ItemWater, ItemEnum.ItemBarrow);
        AddLevel(ItemEnum.ItemSexChange, ItemEnum.ItemScareCrow, ItemEnum.ItemColorYellow);
        AddLevel(ItemEnum.ItemGrassSeedling, ItemEnum.ItemBottle, ItemEnum.ItemEasterBasket);
        AddLevel(ItemEnum.ItemWateringCan, ItemEnum.ItemColorDarkBrown, ItemEnum.ItemColorBeige);
        AddLevel(ItemEnum.ItemHatShepherd, ItemEnum.ItemHatBunny);
        AddLevel(ItemEnum.ItemColorBrightBrown, ItemEnum.ItemColorBrightGrey, ItemEnum.ItemParrot);
        AddLevel(ItemEnum.ItemBlackberry, ItemEnum.ItemBunnyTree, ItemEnum.ItemHatEasterBasket);
        AddLevel(ItemEnum.ItemMilkBottle, ItemEnum.ItemSteeringWheel, ItemEnum.ItemBrokenBarrel);
        AddLevel(ItemEnum.ItemHatFemale02, ItemEnum.ItemHatFloppy, ItemEnum.ItemColorTurquois);
        AddLevel(ItemEnum.ItemColorPink, ItemEnum.ItemHatEarMuffs, ItemEnum.ItemEasterIslandStatue);
        AddLevel(ItemEnum.ItemHatWoolenCap, ItemEnum.ItemSingingSanta);
        AddLevel(ItemEnum.ItemCoffee, ItemEnum.ItemTreasure);
        AddLevel(ItemEnum.ItemHatFemale01, ItemEnum.ItemHatViking, ItemEnum.ItemHeylevers);
        AddLevel(ItemEnum.ItemColorBrightOrange, ItemEnum.ItemAxe, ItemEnum.ItemFabergeEgg);
        AddLevel(ItemEnum.ItemBanana, ItemEnum.ItemHatSombrero, ItemEnum.ItemHatZylinder);
        AddLevel(ItemEnum.ItemBrokenWheel, ItemEnum.ItemStake);
        AddLevel(ItemEnum.ItemApple, ItemEnum.ItemFigurehead, ItemEnum.ItemHatChinese);
        AddLevel(ItemEnum.ItemColorPurple, ItemEnum.ItemLamp);
        AddLevel(ItemEnum.ItemHatBeret, ItemEnum.ItemHatFemale03);
        AddLevel(ItemEnum.ItemPerfume, ItemEnum.ItemGold);
        AddLevel(ItemEnum.ItemHatFemale04);
        AddLevel(ItemEnum.ItemColorBrightBlue, ItemEnum.ItemSaddle);
        AddLevel(ItemEnum.ItemHatFootball);
        AddLevel(ItemEnum.ItemColorBrightGreen);
        AddLevel(ItemEnum.ItemHatFemale06);
        AddLevel(ItemEnum.ItemColorBlue);
        AddLevel(ItemEnum.ItemColorDarkRed);
        AddLevel(ItemEnum.ItemColorDarkBlue);
    }

    /// <summary>
    /// Gives every item passed the same level, sLevelCount, then advances it once, so each call is
    /// one level step. A duplicate item is reported with a warning before it is added.
    /// </summary>
    static void AddLevel(params ItemEnum[] items)
    {
        for (int i = 0; i < items.Length; ++i)
        {
            if (sUnlockLevelsForItem.ContainsKey(items[i]))
            {
                Debug.LogWarning(items[i] + " is already registered in mUnlockLevelsForItem Dictionary!");
            }
            sUnlockLevelsForItem.Add(items[i], sLevelCount);
        }
        sLevelCount++;
    }

    public override bool IsFulfilled()
    {
        // If GetLevel finds no entry it returns 0, so any player level of 0 or more passes.
        return GlobalGameObjects.PlayerStats.Level >= GetLevel();
    }

    public override string GetUnlockMessage()
    {
        Dictionary<string, string> replace = new Dictionary<string, string>();
        // Supplies the resolved level as the "number" parameter of the localized text.
        replace.Add("number", GetLevel().ToString());
        return Language.GetStringWithParams("T_ITEM_UNLOCK_BY_LEVEL", replace);
    }

    /// <summary>
    /// Uses the same level value as GetUnlockMessage, but with the locked-scenario text, for
    /// environments.
    /// </summary>
    public string GetEnvironmentUnlockMessage()
    {
        Dictionary<string, string> replace = new Dictionary<string, string>(); 
        replace.Add("number", GetLevel().ToString()); 
        return Language.GetStringWithParams("T_SCENARIO_LOCKED", replace);
    }

}
