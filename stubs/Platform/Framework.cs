// Stand-in for the studio's platform kit (framework services): locale and device facts, installation id, URLs logged, local notifications kept in a list, no news server.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace galrerel
{
	public static class Framework
	{
		public class Locale
		{
			public string LanguageCode;
			public string CountryCode;
		}

		public class Notification
		{
			public string Title;
			public string Text;
			public string Sound;
			public string Icon;
			public bool Vibrate;
			public DateTime FireTime;
		}

		private const string kInstallationIdFile = "installation_id";

		private static readonly List<Notification> sNotifications = new List<Notification>();

		/// <summary>
		/// Notifications waiting to fire, in the order they were scheduled.
		/// </summary>
		public static IList<Notification> ScheduledNotifications
		{
			get { return sNotifications.AsReadOnly(); }
		}

		public static bool NotificationPermissionRequested { get; private set; }

		/// <summary>
		/// Language and country of the culture the process runs in; English when it has none.
		/// </summary>
		public static Locale GetCurrentLocale()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			Locale locale = new Locale { LanguageCode = "en", CountryCode = string.Empty };
			if (!string.IsNullOrEmpty(culture.Name))
			{
				locale.LanguageCode = culture.TwoLetterISOLanguageName;
				if (!culture.IsNeutralCulture)
				{
					locale.CountryCode = new RegionInfo(culture.Name).TwoLetterISORegionName;
				}
			}
			return locale;
		}

		/// <summary>
		/// Memory of the machine in kilobytes.
		/// </summary>
		public static long GetMemorySize()
		{
			return GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / 1024;
		}

		public static string GetDeviceName()
		{
			return Environment.MachineName;
		}

		/// <summary>
		/// A GUID made on first use and kept in a file, so it stays the same for this installation.
		/// </summary>
		public static string GetUniqueInstallationID()
		{
			string path = Path.Combine(Application.persistentDataPath, kInstallationIdFile);
			if (File.Exists(path))
			{
				string stored = File.ReadAllText(path).Trim();
				if (stored.Length > 0)
				{
					return stored;
				}
			}
			string id = Guid.NewGuid().ToString();
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(path, id);
			return id;
		}

		/// <summary>
		/// The game's info text followed by the kit's: version, device and installation.
		/// </summary>
		public static string GetDefaultInfoText(string text)
		{
			return text + "\n\nVersion " + Application.version + "\nDevice " + GetDeviceName() + "\nInstallation " + GetUniqueInstallationID();
		}

		/// <summary>
		/// The shared storage of the device: here the game's own data folder.
		/// </summary>
		public static string GetExternalStorageDirectory()
		{
			return Application.persistentDataPath;
		}

		public static void OpenURL(string url)
		{
			Debug.Log("Framework: would open " + url);
		}

		public static void RequestNotificationPermission()
		{
			NotificationPermissionRequested = true;
		}

		public static void ScheduleNotification(string title, string text, string sound, string icon, bool vibrate, int secondsFromNow)
		{
			sNotifications.Add(new Notification { Title = title, Text = text, Sound = sound, Icon = icon, Vibrate = vibrate, FireTime = DateTime.Now.AddSeconds(secondsFromNow) });
		}

		public static void RemoveAllNotifications()
		{
			sNotifications.Clear();
		}

		/// <summary>
		/// There is no news server: the answer, on the next frame, is no news and no updates.
		/// </summary>
		public static void CheckNewsItems(Action<int, int> onReceived, string secret, string parameters)
		{
			PlatformCallbacks.Post(() => onReceived(0, 0));
		}

		/// <summary>
		/// There is no news page: it is closed again on the next frame.
		/// </summary>
		public static void ShowNewsPage(Action onClosed, string placeholder, string parameters)
		{
			PlatformCallbacks.Post(onClosed);
		}
	}
}
