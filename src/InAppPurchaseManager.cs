using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's side of in-app purchases: the gem packages and ad removal with their store keys,
/// one purchase or restore at a time through the platform's billing, and observers (shop popups,
/// main menu) told of the outcome. Bought gems are credited and saved at once.
/// </summary>
public class InAppPurchaseManager : MonoBehaviour
{
	private InAppPurchaseData mData = new InAppPurchaseData();
	private Dictionary<string, InAppPurchaseData.Identifier> mIdentifiersByKey = new Dictionary<string, InAppPurchaseData.Identifier>();
	private List<IPurchaseObserver> mObservers = new List<IPurchaseObserver>();
	private InAppPurchaseData.Identifier mCurrentRequest = InAppPurchaseData.Identifier.kNone;

	private void Awake()
	{
		AddItem(InAppPurchaseData.Identifier.kGemPackage01, "gems_package_01", 50);
		AddItem(InAppPurchaseData.Identifier.kGemPackage02, "gems_package_02", 120);
		AddItem(InAppPurchaseData.Identifier.kGemPackage03, "gems_package_03", 300);
		AddItem(InAppPurchaseData.Identifier.kGemPackage04, "gems_package_04", 700);
		AddItem(InAppPurchaseData.Identifier.kGemPackage05, "gems_package_05", 1500);
		AddItem(InAppPurchaseData.Identifier.kGemPackagePromo, "gems_package_promo", 200);
		AddItem(InAppPurchaseData.Identifier.kRemoveAds, "remove_ads", 0);
	}

	private void AddItem(InAppPurchaseData.Identifier identifier, string key, int gems)
	{
		mData.AddItem(identifier, key, gems);
		mIdentifiersByKey[key] = identifier;
	}

	public void AddObserver(IPurchaseObserver observer)
	{
		if (!mObservers.Contains(observer))
		{
			mObservers.Add(observer);
		}
	}

	public void RemoveObserver(IPurchaseObserver observer)
	{
		mObservers.Remove(observer);
	}

	public InAppPurchaseData.ItemData GetItemData(InAppPurchaseData.Identifier identifier)
	{
		return mData.GetData(identifier);
	}

	/// <summary>
	/// Asks the store for the names and prices of all items.
	/// </summary>
	public void UpdateItemInformation()
	{
		miberen.BillingManager.Instance.RequestItemInformation(new List<string>(mIdentifiersByKey.Keys));
	}

	public InAppPurchaseData.Identifier GetCurrentRequestIdentifier()
	{
		return mCurrentRequest;
	}

	public bool HasPendingPurchaseRequest()
	{
		return mCurrentRequest != InAppPurchaseData.Identifier.kNone;
	}

	public void RequestPurchase(InAppPurchaseData.Identifier identifier)
	{
		InAppPurchaseData.ItemData item = mData.GetData(identifier);
		if (HasPendingPurchaseRequest() || item == null)
		{
			return;
		}
		mCurrentRequest = identifier;
		GoogleAnalyticsHandler.LogEvent("IN_APP_PURCHASE", "REQUESTED_" + item.key, item.amount);
		miberen.BillingManager.Instance.Purchase(item.key);
	}

	/// <summary>
	/// Restoring brings back ad removal, the only item bought once; it is offered while ads show.
	/// </summary>
	public bool IsRestoreTransactionAvailable()
	{
		return Config.HasAds;
	}

	public void RestoreTransactions()
	{
		if (HasPendingPurchaseRequest())
		{
			return;
		}
		mCurrentRequest = InAppPurchaseData.Identifier.kRestoreTransactions;
		miberen.BillingManager.Instance.RestoreTransactions();
	}

	#region Billing answers (InAppPurchaseDelegate)

	public void OnFailedToReceiveItemInformation()
	{
		// Names and prices stay empty; the observers show their call to action instead.
		NotifyObservers(o => o.OnItemInformationUpdated());
	}

	public void OnPurchaseSucceeded(string key)
	{
		InAppPurchaseData.Identifier identifier;
		if (!mIdentifiersByKey.TryGetValue(key, out identifier))
		{
			Debug.LogWarning("Purchase of an unknown item: " + key);
			return;
		}
		Deliver(identifier);
		GoogleAnalyticsHandler.LogEvent("IN_APP_PURCHASE", "PURCHASED_" + key, mData.GetData(identifier).amount);
		mCurrentRequest = InAppPurchaseData.Identifier.kNone;
		NotifyObservers(o => o.OnPurchaseSuccess());
	}

	public void OnPurchaseFailed(string key)
	{
		InAppPurchaseData.Identifier identifier;
		if (mIdentifiersByKey.TryGetValue(key, out identifier) && identifier == InAppPurchaseData.Identifier.kRemoveAds)
		{
			Config.OnRemoveAdsFailed();
		}
		GoogleAnalyticsHandler.LogEvent("IN_APP_PURCHASE", "FAILED_" + key, 0);
		mCurrentRequest = InAppPurchaseData.Identifier.kNone;
		NotifyObservers(o => o.OnPurchaseFailure());
		MessageSystem.ShowImportantMessageGems<ImportantMessageGems>(false, 0, string.Empty, galrerel.Language.Get(Strings.T_INAPP_FAILED));
	}

	/// <summary>
	/// Only ad removal is restored; gem packages were used up when bought.
	/// </summary>
	public void OnPurchaseRestored(string key)
	{
		InAppPurchaseData.Identifier identifier;
		if (mIdentifiersByKey.TryGetValue(key, out identifier) && identifier == InAppPurchaseData.Identifier.kRemoveAds && Config.HasAds)
		{
			Deliver(identifier);
		}
	}

	public void OnRestoreTransactionsFinished(bool success)
	{
		mCurrentRequest = InAppPurchaseData.Identifier.kNone;
		if (success)
		{
			NotifyObservers(o => o.OnPurchaseSuccess());
		}
		else
		{
			NotifyObservers(o => o.OnPurchaseFailure());
		}
	}

	#endregion

	private void Deliver(InAppPurchaseData.Identifier identifier)
	{
		if (identifier == InAppPurchaseData.Identifier.kRemoveAds)
		{
			Config.OnRemoveAdsSucceeded();
		}
		else
		{
			GlobalGameObjects.ResourceManager.AddResource(Resource.Gem, mData.GetData(identifier).amount, false);
			if (GlobalGameObjects.ResourceDisplay != null)
			{
				GlobalGameObjects.ResourceDisplay.ShowResource(Resource.Gem);
			}
		}
		if (GlobalGameObjects.SaveGameManager != null)
		{
			GlobalGameObjects.SaveGameManager.TryToAutosave();
		}
	}

	private void NotifyObservers(System.Action<IPurchaseObserver> notify)
	{
		// A copy, since observers may remove themselves while being told.
		IPurchaseObserver[] observers = mObservers.ToArray();
		for (int i = 0; i < observers.Length; i++)
		{
			notify(observers[i]);
		}
	}
}
