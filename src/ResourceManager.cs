using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns the player's resources: the amount of each, its storage limit (raised tier by tier) and
/// the amounts still flying towards the display. Gems have no limit. Amounts and storage tiers are
/// saved with the game.
/// </summary>
public class ResourceManager : MonoBehaviour, ISavegameSerializeable
{
	public delegate void ResourceChanged(Resource resource);

	/// <summary>
	/// Gems that skipping one minute of a shop item's cooldown costs.
	/// </summary>
	public const float GEMS_TO_SKIP_COOLDOWN_PER_MINUTE = 1f;

	// Storage size of each tier; the upgrade to the next tier costs the price of the current one.
	private static readonly int[] kStorageTiers = { 50, 100, 200, 400, 800, 1500 };
	private static readonly int[] kStorageUpgradePrices = { 20, 40, 80, 160, 25, 50 };
	// From this tier on the upgrade is paid in gems instead of the stored resource.
	private const int kFirstGemPaidTier = 4;

	private static readonly Resource[] kResources = (Resource[])Enum.GetValues(typeof(Resource));

	/// <summary>
	/// Icons in the order of Resource (happy star, wool, wood, petal, gem).
	/// </summary>
	public Sprite[] resourceIcons;
	/// <summary>
	/// Price icons of the shop, in the order of Resource.
	/// </summary>
	public Sprite[] shopResourceIcons;

	public event ResourceChanged OnResourceChanged;

	private Dictionary<Resource, int> mAmounts = new Dictionary<Resource, int>();
	private Dictionary<Resource, int> mMax = new Dictionary<Resource, int>();
	private Dictionary<Resource, int> mTemporary = new Dictionary<Resource, int>();
	private Dictionary<Resource, int> mTiers = new Dictionary<Resource, int>();

	public ResourceManager()
	{
		for (int i = 0; i < kResources.Length; i++)
		{
			mAmounts[kResources[i]] = 0;
			mTemporary[kResources[i]] = 0;
			mTiers[kResources[i]] = 0;
			mMax[kResources[i]] = IsResourceUnlimited(kResources[i]) ? int.MaxValue : kStorageTiers[0];
		}
	}

	public Dictionary<Resource, int> ResourceAmounts
	{
		get { return mAmounts; }
	}

	public Dictionary<Resource, int> ResourceMax
	{
		get { return mMax; }
	}

	#region Saved values

	/// <summary>
	/// Amounts in the order of Resource.
	/// </summary>
	[SaveGameValue]
	public int[] savedAmounts
	{
		get
		{
			int[] amounts = new int[kResources.Length];
			for (int i = 0; i < kResources.Length; i++)
			{
				amounts[i] = mAmounts[kResources[i]];
			}
			return amounts;
		}
		set
		{
			for (int i = 0; i < kResources.Length && i < value.Length; i++)
			{
				mAmounts[kResources[i]] = Mathf.Max(0, value[i]);
			}
		}
	}

	/// <summary>
	/// Storage tier of each resource, in the order of Resource.
	/// </summary>
	[SaveGameValue]
	public int[] savedStorageTiers
	{
		get
		{
			int[] tiers = new int[kResources.Length];
			for (int i = 0; i < kResources.Length; i++)
			{
				tiers[i] = mTiers[kResources[i]];
			}
			return tiers;
		}
		set
		{
			for (int i = 0; i < kResources.Length && i < value.Length; i++)
			{
				SetTier(kResources[i], value[i]);
			}
		}
	}

	public void OnLoad(List<Type> attributes)
	{
		for (int i = 0; i < kResources.Length; i++)
		{
			mTemporary[kResources[i]] = 0;
			NotifyChanged(kResources[i]);
		}
	}

	#endregion

	#region Amounts

	public bool HasResource(Resource resource, int amount)
	{
		return mAmounts[resource] >= amount;
	}

	/// <summary>
	/// Takes the amount, at most down to zero. With syncToServer the change is written to the save
	/// game at once (purchases and upgrades), instead of with the next autosave.
	/// </summary>
	public void UseResource(Resource resource, int amount, bool syncToServer = false)
	{
		if (amount <= 0)
		{
			return;
		}
		mAmounts[resource] = Mathf.Max(0, mAmounts[resource] - amount);
		NotifyChanged(resource);
		if (syncToServer && GlobalGameObjects.SaveGameManager != null)
		{
			GlobalGameObjects.SaveGameManager.TryToAutosave();
		}
	}

	/// <summary>
	/// Adds the amount; the storage limit only stops collecting, so rewards are never cut. With
	/// countAsCollected the amount goes into the collected statistics.
	/// </summary>
	public void AddResource(Resource resource, int amount, bool countAsCollected)
	{
		if (amount <= 0)
		{
			return;
		}
		mAmounts[resource] += amount;
		if (countAsCollected && GlobalGameObjects.StatisticsManager != null)
		{
			GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsManager.GetCollectedToken(resource), amount, true);
		}
		NotifyChanged(resource);
	}

	/// <summary>
	/// Amounts collected but still on their way to the display count against the limit.
	/// </summary>
	public void AddTemporary(Resource resource, int amount)
	{
		mTemporary[resource] += amount;
	}

	public void RemoveTemporary(Resource resource, int amount)
	{
		mTemporary[resource] = Mathf.Max(0, mTemporary[resource] - amount);
	}

	#endregion

	#region Storage

	public bool IsResourceUnlimited(Resource resource)
	{
		return resource == Resource.Gem;
	}

	public bool IsAtResourceLimit(Resource resource)
	{
		return !IsResourceUnlimited(resource) && mAmounts[resource] + mTemporary[resource] >= mMax[resource];
	}

	public bool IsResourceStorageMaxed(Resource resource)
	{
		return IsResourceUnlimited(resource) || mTiers[resource] >= kStorageTiers.Length - 1;
	}

	/// <summary>
	/// The size after the next upgrade; a maxed storage gives its own size.
	/// </summary>
	public int GetNextStorageSize(Resource resource)
	{
		if (IsResourceUnlimited(resource))
		{
			return mMax[resource];
		}
		return kStorageTiers[Mathf.Min(mTiers[resource] + 1, kStorageTiers.Length - 1)];
	}

	public int GetPriceForStorageUpgrade(Resource resource)
	{
		if (IsResourceStorageMaxed(resource))
		{
			return 0;
		}
		return kStorageUpgradePrices[mTiers[resource]];
	}

	/// <summary>
	/// The resource that pays for the next storage upgrade: the stored resource itself, the last
	/// tiers gems.
	/// </summary>
	public Resource GetRelatedResource(Resource resource)
	{
		return mTiers[resource] >= kFirstGemPaidTier ? Resource.Gem : resource;
	}

	public void IncreaseLimit(Resource resource)
	{
		if (IsResourceStorageMaxed(resource))
		{
			return;
		}
		SetTier(resource, mTiers[resource] + 1);
		GoogleAnalyticsHandler.LogEvent("STORAGE_INCREASED_" + resource.ToString().ToUpper(), "tier " + mTiers[resource], mMax[resource]);
		NotifyChanged(resource);
	}

	/// <summary>
	/// The largest storage that any limited resource has reached.
	/// </summary>
	public int GetHighestResourceTier()
	{
		int highest = kStorageTiers[0];
		for (int i = 0; i < kResources.Length; i++)
		{
			if (!IsResourceUnlimited(kResources[i]))
			{
				highest = Mathf.Max(highest, mMax[kResources[i]]);
			}
		}
		return highest;
	}

	/// <summary>
	/// Opens the resource shop of this resource, where its storage can be upgraded.
	/// </summary>
	public void RequestStorageIncrease(Resource resource, bool shouldPause)
	{
		if (IsResourceUnlimited(resource))
		{
			return;
		}
		PopupQueue.PopupResourceShopParameters parameters = new PopupQueue.PopupResourceShopParameters();
		parameters.Resource = resource;
		parameters.ShouldPause = shouldPause;
		parameters.AddBackgroundPlane = true;
		parameters.ShopVisibility = PopupQueue.Visibility.kHide;
		parameters.ResourceDisplayVisibility = PopupQueue.Visibility.kOpen;
		PopupQueue.CreatePopup<PopupResourceShop>(parameters);
	}

	private void SetTier(Resource resource, int tier)
	{
		if (IsResourceUnlimited(resource))
		{
			return;
		}
		tier = Mathf.Clamp(tier, 0, kStorageTiers.Length - 1);
		mTiers[resource] = tier;
		mMax[resource] = kStorageTiers[tier];
	}

	#endregion

	#region Icons

	public Sprite GetShopResourceIcon(Resource resource)
	{
		int index = (int)resource;
		if (shopResourceIcons != null && index < shopResourceIcons.Length && shopResourceIcons[index] != null)
		{
			return shopResourceIcons[index];
		}
		return (resourceIcons != null && index < resourceIcons.Length) ? resourceIcons[index] : null;
	}

	#endregion

	#region Rewards and gem payment

	/// <summary>
	/// Drops the amount as collectables at the position, a few units apart; they are collected by a
	/// tap or by themselves after autoCollectTime seconds (below zero: the collectable's own time).
	/// More than Config.MaxResourceInstancesAtOnce units are credited directly for the rest.
	/// </summary>
	public static void SpawnResources(Resource resource, int amount, Vector3 position, float autoCollectTime = -1f)
	{
		if (amount <= 0)
		{
			return;
		}
		int instances = Mathf.Min(amount, Mathf.Max(1, Config.MaxResourceInstancesAtOnce));
		for (int i = 0; i < instances; i++)
		{
			Vector3 offset = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), 0f, UnityEngine.Random.Range(-0.25f, 0.25f));
			GameObject instance = ObjectPool.GetInstance().GetObject(GetPoolType(resource), position: position + offset);
			instance.transform.position = position + offset;
			ResourceInputHandler collectable = instance.GetComponent<ResourceInputHandler>();
			if (collectable != null)
			{
				collectable.resourceType = resource;
				if (autoCollectTime >= 0f)
				{
					collectable.autoCollectTimer = autoCollectTime;
				}
			}
		}
		if (amount > instances)
		{
			GlobalGameObjects.ResourceManager.AddResource(resource, amount - instances, true);
		}
	}

	/// <summary>
	/// Gems that pay for what the player lacks of an amount: one gem per missing unit.
	/// </summary>
	public static int GetGemCostForMissingResource(Resource resource, int amount)
	{
		return Mathf.Max(0, amount - GlobalGameObjects.ResourceManager.ResourceAmounts[resource]);
	}

	/// <summary>
	/// Gems that pay for the missing part of a price; gem entries are not counted, since gems
	/// cannot be paid with gems.
	/// </summary>
	public static int GetGemCostForMissingResources(IList<ShopItem.CurrencyPrices> prices)
	{
		int gems = 0;
		for (int i = 0; i < prices.Count; i++)
		{
			if (prices[i].resource != Resource.Gem)
			{
				gems += GetGemCostForMissingResource(prices[i].resource, prices[i].amount);
			}
		}
		return gems;
	}

	/// <summary>
	/// All gems that paying a price takes: the gem entries plus the gems for missing resources.
	/// </summary>
	public static int GetMissingResourcesAsGemCosts(IList<ShopItem.CurrencyPrices> prices)
	{
		int gems = GetGemCostForMissingResources(prices);
		for (int i = 0; i < prices.Count; i++)
		{
			if (prices[i].resource == Resource.Gem && prices[i].amount > 0)
			{
				gems += prices[i].amount;
			}
		}
		return gems;
	}

	/// <summary>
	/// The entries of a price that the player lacks, with the missing amount each.
	/// </summary>
	public static ShopItem.CurrencyPrices[] GetMissingResources(IList<ShopItem.CurrencyPrices> prices)
	{
		List<ShopItem.CurrencyPrices> missing = new List<ShopItem.CurrencyPrices>();
		for (int i = 0; i < prices.Count; i++)
		{
			int lacking = prices[i].amount - GlobalGameObjects.ResourceManager.ResourceAmounts[prices[i].resource];
			if (lacking > 0)
			{
				missing.Add(new ShopItem.CurrencyPrices(prices[i].resource, lacking));
			}
		}
		return missing.ToArray();
	}

	/// <summary>
	/// Offers to pay the missing resources with gems. On confirm, with payGems the gems are taken
	/// here before confirmCallback runs (otherwise the callback pays them); without enough gems
	/// the gem shop opens and the offer comes back after a purchase.
	/// </summary>
	public static void CreatePayWithGemsPopup(Action confirmCallback, Action cancelCallback, int gemCost, ShopItem.CurrencyPrices[] missingResources, bool payGems = true)
	{
		PopupQueue.PopupMissingResourcesParameters parameters = new PopupQueue.PopupMissingResourcesParameters();
		parameters.GemCost = gemCost;
		parameters.MissingResources = missingResources;
		parameters.AddBackgroundPlane = true;
		parameters.ResourceDisplayVisibility = PopupQueue.Visibility.kOpen;
		parameters.CallbackCancel = cancelCallback;
		parameters.CallbackConfirm = delegate()
		{
			ResourceManager manager = GlobalGameObjects.ResourceManager;
			if (manager.HasResource(Resource.Gem, gemCost))
			{
				if (payGems)
				{
					manager.UseResource(Resource.Gem, gemCost, true);
				}
				if (confirmCallback != null)
				{
					confirmCallback();
				}
			}
			else
			{
				PopupQueue.PopupGemsParameters gemParameters = new PopupQueue.PopupGemsParameters();
				gemParameters.CallbackSuccess = delegate()
				{
					CreatePayWithGemsPopup(confirmCallback, cancelCallback, gemCost, missingResources, payGems);
				};
				gemParameters.CallbackCancel = cancelCallback;
				gemParameters.ResourceDisplayVisibility = PopupQueue.Visibility.kOpen;
				gemParameters.AddBackgroundPlane = true;
				PopupQueue.CreatePopup<PopupGems>(gemParameters);
			}
		};
		PopupQueue.CreatePopup<PopupMissingResources>(parameters);
	}

	private static ObjectPool.ObjectType GetPoolType(Resource resource)
	{
		switch (resource)
		{
		case Resource.HappyStars:
			return ObjectPool.ObjectType.kDefaultResourceStar;
		case Resource.Wool:
			return ObjectPool.ObjectType.kDefaultResourceWool;
		case Resource.Wood:
			return ObjectPool.ObjectType.kDefaultResourceWood;
		case Resource.Petal:
			return ObjectPool.ObjectType.kDefaultResourcePetal;
		default:
			return ObjectPool.ObjectType.kDefaultResourceGem;
		}
	}

	#endregion

	private void NotifyChanged(Resource resource)
	{
		if (OnResourceChanged != null)
		{
			OnResourceChanged(resource);
		}
	}
}
