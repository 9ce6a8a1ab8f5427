// Stand-in for the studio's platform kit (plug-in registry): starts the service managers and lists them.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace galrerel
{
	public static class PluginRegistry
	{
		private static readonly SortedDictionary<string, miberen.Connector> sModules = new SortedDictionary<string, miberen.Connector>();

		/// <summary>
		/// Creates every service manager once, so that each has its module registered before the game
		/// talks to it. A second call finds them all in place.
		/// </summary>
		public static void Startup()
		{
			object[] managers =
			{
				AdManager.Instance, InterstitialManager.Instance, SocialGamingManager.Instance,
				CloudStorageManager.Instance, MoreGamesManager.Instance, ExpansionFileManager.Instance,
				miberen.BillingManager.Instance, miberen.VirtualCurrencyManager.Instance,
				miberen.DialogManager.Instance, miberen.AnalyticsManager.Instance
			};
			Debug.Log("PluginRegistry: " + managers.Length + " services started");
		}

		public static void DumpRegistry()
		{
			StringBuilder dump = new StringBuilder("PluginRegistry:");
			foreach (KeyValuePair<string, miberen.Connector> entry in sModules)
			{
				dump.Append("\n  ").Append(entry.Key).Append(": ").Append(entry.Value.ModuleType)
					.Append(entry.Value.IsInitialized ? " (initialised)" : " (not initialised)");
				foreach (KeyValuePair<string, Dictionary<string, string>> module in entry.Value.BackendData)
				{
					foreach (KeyValuePair<string, string> data in module.Value)
					{
						dump.Append("\n    ").Append(module.Key).Append(' ').Append(data.Key).Append(" = ").Append(data.Value);
					}
				}
			}
			Debug.Log(dump.ToString());
		}

		internal static void Register(string managerName, miberen.Connector connector)
		{
			sModules[managerName] = connector;
		}

		internal static void Unregister(string managerName)
		{
			sModules.Remove(managerName);
		}
	}
}
