/// <summary>
/// Hands the platform's billing answers to the game's InAppPurchaseManager.
/// </summary>
public class InAppPurchaseDelegate : miberen.BillingManager.Delegate
{
	/// <summary>
	/// Item information failures reach the manager without the module name, which is only logged
	/// here.
	/// </summary>
	public void OnFailedToReceiveItemInformation(string moduleIdentifier)
	{
		UnityEngine.Debug.Log("onFailedToReceiveItemInformation(" + moduleIdentifier + ")");
		// With no manager in the scene, the billing answer is only logged; every method below
		// checks this the same way.
		if (GlobalGameObjects.InAppPurchaseManager != null)
		{
			GlobalGameObjects.InAppPurchaseManager.OnFailedToReceiveItemInformation();
		}
	}

	public void OnPurchaseSucceeded(string moduleIdentifier, string itemIdentifier)
	{
		UnityEngine.Debug.Log("onPurchaseSucceeded(" + moduleIdentifier + "," + itemIdentifier + ")");
		if (GlobalGameObjects.InAppPurchaseManager != null)
		{
			// The manager maps the store key (e.g. "gems_package_01") to its item, delivers it and
			// clears the pending request.
			GlobalGameObjects.InAppPurchaseManager.OnPurchaseSucceeded(itemIdentifier);
		}
	}

	public void OnPurchaseFailed(string moduleIdentifier, string itemIdentifier, miberen.BillingManager.Error errorCode)
	{
		// The error code is only logged; the manager learns just which key failed.
		UnityEngine.Debug.Log("onPurchaseFailed(" + moduleIdentifier + "," + itemIdentifier + "," + errorCode + ")");
		if (GlobalGameObjects.InAppPurchaseManager != null)
		{
			GlobalGameObjects.InAppPurchaseManager.OnPurchaseFailed(itemIdentifier);
		}
	}

	public void OnPurchaseRestored(string moduleIdentifier, string itemIdentifier)
	{
		UnityEngine.Debug.Log("onPurchaseRestored(" + moduleIdentifier + "," + itemIdentifier + ")");
		if (GlobalGameObjects.InAppPurchaseManager != null)
		{
			GlobalGameObjects.InAppPurchaseManager.OnPurchaseRestored(itemIdentifier);
		}
	}

	public void OnRestoreTransactionsFinished(string moduleIdentifier, bool success)
	{
		UnityEngine.Debug.Log("onRestoreTransactionsFinished(" + moduleIdentifier + "," + success + ")");
		if (GlobalGameObjects.InAppPurchaseManager != null)
		{
			// This ends a restore, so the manager clears its pending request and tells observers
			// the outcome.
			GlobalGameObjects.InAppPurchaseManager.OnRestoreTransactionsFinished(success);
		}
	}
}
