// Stand-in for the studio's platform kit (connectors): the local module behind each service, its type and backend data.
using System.Collections.Generic;

namespace miberen
{
	/// <summary>
	/// A service's module. ModuleType is what the game asks for: "dummy" is its word for a service
	/// that has nothing to deliver (no ad network), "googleplay" for the sign-in and cloud services
	/// that the stand-in keeps locally.
	/// </summary>
	public abstract class Connector
	{
		private readonly Dictionary<string, Dictionary<string, string>> mBackendData = new Dictionary<string, Dictionary<string, string>>();

		public abstract string ModuleType { get; }

		public bool IsInitialized { get; private set; }

		public IDictionary<string, Dictionary<string, string>> BackendData
		{
			get { return mBackendData; }
		}

		public void Init()
		{
			IsInitialized = true;
		}

		public void SetBackendData(string moduleIdentifier, string key, string value)
		{
			Dictionary<string, string> moduleData;
			if (!mBackendData.TryGetValue(moduleIdentifier, out moduleData))
			{
				moduleData = new Dictionary<string, string>();
				mBackendData[moduleIdentifier] = moduleData;
			}
			moduleData[key] = value;
		}
	}

	public class AdConnector : Connector { public override string ModuleType { get { return "dummy"; } } }
	public class InterstitialConnector : Connector { public override string ModuleType { get { return "dummy"; } } }
	public class VirtualCurrencyConnector : Connector { public override string ModuleType { get { return "dummy"; } } }
	public class BillingConnector : Connector { public override string ModuleType { get { return "local"; } } }
	public class SocialGamingConnector : Connector { public override string ModuleType { get { return "googleplay"; } } }
	public class CloudStorageConnector : Connector { public override string ModuleType { get { return "googleplay"; } } }
	public class DialogConnector : Connector { public override string ModuleType { get { return "local"; } } }
	public class AnalyticsConnector : Connector { public override string ModuleType { get { return "local"; } } }
	public class MoreGamesConnector : Connector { public override string ModuleType { get { return "local"; } } }
	public class ExpansionFileConnector : Connector { public override string ModuleType { get { return "local"; } } }
}
