// Stand-in for the studio's platform kit (analytics): events and screen views are logged and kept in memory, nothing is sent.
using System.Collections.Generic;
using UnityEngine;

namespace miberen
{
	public class AnalyticsManager : AbstractManager<AnalyticsManager, AnalyticsConnector, object>
	{
		private readonly List<string> mLog = new List<string>();

		/// <summary>
		/// Everything logged, oldest first: "event category/action/value" or "view name".
		/// </summary>
		public IList<string> Log
		{
			get { return mLog.AsReadOnly(); }
		}

		public void LogEvent(string category, string action, long value = 0)
		{
			Add("event " + category + "/" + action + "/" + value);
		}

		public void LogView(string screenName)
		{
			Add("view " + screenName);
		}

		private void Add(string entry)
		{
			mLog.Add(entry);
			Debug.Log("Analytics: " + entry);
		}
	}
}
