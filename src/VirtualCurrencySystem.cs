/*
 * Credits gems from the offer wall: a positive amount is added to the gem resource, the gem
 * display is shown, the event is logged and an autosave is tried.
 */
using UnityEngine;

/// <summary>
/// Credits the gems that the platform's offer walls report as earned.
/// </summary>
public class VirtualCurrencySystem : MonoBehaviour
{
	public void OnVirtualCurrencyReceived(int amount)
	{
		ResourceManager resourceManager = GlobalGameObjects.ResourceManager;
		// A zero or negative amount, or no ResourceManager, credits nothing and skips the log and
		// the save.
		if (amount <= 0 || resourceManager == null)
		{
			return;
		}
		resourceManager.AddResource(Resource.Gem, amount, false);
		if (GlobalGameObjects.ResourceDisplay != null)
		{
			GlobalGameObjects.ResourceDisplay.ShowResource(Resource.Gem);
		}
		GoogleAnalyticsHandler.LogEvent("VIRTUAL_CURRENCY", "RECEIVED_GEMS", amount);
		if (GlobalGameObjects.SaveGameManager != null)
		{
			GlobalGameObjects.SaveGameManager.TryToAutosave();
		}
	}
}
