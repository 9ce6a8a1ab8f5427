/// <summary>
/// Hands the platform's offer wall answers to the game's VirtualCurrencySystem.
/// </summary>
public class VirtualCurrencyDelegate : miberen.VirtualCurrencyManager.Delegate
{
	public void OnVirtualCurrencyReceived(string moduleIdentifier, int amount)
	{
		UnityEngine.Debug.Log("onVirtualCurrencyReceived(" + moduleIdentifier + "," + amount + ")");
		if (GlobalGameObjects.VirtualCurrencySystem != null)
		{
			GlobalGameObjects.VirtualCurrencySystem.OnVirtualCurrencyReceived(amount);
		}
	}
}
