/// <summary>
/// The game's analytics: events and screen views go to the platform kit's analytics, and only
/// when the player allows it (Config.AllowGoogleAnalytics, asked on the first start).
/// </summary>
public static class GoogleAnalyticsHandler
{
	private const string kModuleIdentifier = "DefaultModule";

	/// <summary>
	/// Whether the platform kit has started a working analytics module, whatever the player chose.
	/// </summary>
	public static bool IsAnalyticsAvailable()
	{
		miberen.AnalyticsManager manager = miberen.AnalyticsManager.Instance;
		string moduleType = manager.GetModuleType(kModuleIdentifier);
		return manager.IsInitialized && !string.IsNullOrEmpty(moduleType) && moduleType != "dummy";
	}

	public static void LogEvent(string category, string action, long value = 0)
	{
		if (IsLoggingAllowed())
		{
			miberen.AnalyticsManager.Instance.LogEvent(category, action, value);
		}
	}

	public static void LogView(string screenName)
	{
		if (IsLoggingAllowed())
		{
			miberen.AnalyticsManager.Instance.LogView(screenName);
		}
	}

	private static bool IsLoggingAllowed()
	{
		return Config.AllowGoogleAnalytics && IsAnalyticsAvailable();
	}
}
