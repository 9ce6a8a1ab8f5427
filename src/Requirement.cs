/*
 * Base of all unlock requirements, which by default is never fulfilled and has no message. Its
 * static GetRequirements gathers every requirement type that applies to an item. It finds each
 * type's public static GetRequirement by reflection, calls it, and keeps the non-null results in a
 * fixed order.
 */
using UnityEngine;
using System.Reflection;
using System.Collections.Generic;

[System.Serializable]
public class Requirement
{
	public string RequirementType;

    protected ItemEnum mItemIdentifier = ItemEnum.PlaceHolder;

    public Requirement()
    {
        // GetType gives the runtime subclass, so a LevelRequirement records "LevelRequirement".
        RequirementType = GetType().Name;
    }

    public virtual bool IsFulfilled()
    {
        return false;
    }

    static void AddRequirement<T>(List<Requirement> list, ItemEnum itemIdentifier) where T : Requirement
    {
        BindingFlags publicInstanceMethods = BindingFlags.Public | BindingFlags.Static;
        // The flags pick a public static method; if the type has none, nothing is added.
        MethodInfo getRequirementMethod = typeof(T).GetMethod("GetRequirement", publicInstanceMethods);
        if (getRequirementMethod != null)
        {
            // The method is static, so the target is null. A null result means the item has no
            // such requirement.
            Requirement requirement = getRequirementMethod.Invoke(null, new object[] { itemIdentifier }) as Requirement;
            if (requirement != null)
            {
                // Set here as well, because some GetRequirement methods return an instance without
                // the item.
                requirement.mItemIdentifier = itemIdentifier;
                list.Add(requirement);
            }
        }
    }

    static public Requirement[] GetRequirements(ItemEnum itemIdentifier)
    {
        List<Requirement> requirements = new List<Requirement>();

        // The array order follows these calls, and an item with no requirements gets an empty
        // array.
        AddRequirement<RewardRequirement>(requirements, itemIdentifier);
        AddRequirement<AdventureRequirement>(requirements, itemIdentifier);
        AddRequirement<TutorialRequirement>(requirements, itemIdentifier);
        AddRequirement<LevelRequirement>(requirements, itemIdentifier);
        AddRequirement<EnvironmentRequirement>(requirements, itemIdentifier);
        AddRequirement<PastureSizeRightRequirement>(requirements, itemIdentifier);

        return requirements.ToArray();
    }

    public virtual string GetUnlockMessage()
    {
        return string.Empty;
    }
}
