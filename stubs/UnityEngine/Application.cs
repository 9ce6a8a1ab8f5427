// Stand-in for UnityEngine (engine stub): Application, platform and language enums, log callback.
using System;
using System.IO;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
		WebGLPlayer = 17,
		PS4 = 25,
		XboxOne = 27,
		tvOS = 31,
		Switch = 32
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public static partial class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		/// <summary>Raised for every Debug message.</summary>
		public static event LogCallback logMessageReceived;

		/// <summary>The game was written for phones: its platform code (AndroidJavaClass, bundle settings) expects Android.</summary>
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static bool isPlaying = true;
		public static bool isEditor = false;
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
		public static int targetFrameRate = -1;
		public static bool runInBackground = false;
		public static string version = "1.0";
		public static string productName = "Game";
		public static string companyName = "Studio";
		public static string identifier = "com.example.game";
		public static string unityVersion = "5.6.0f3";
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static NetworkReachability internetReachability = NetworkReachability.NotReachable;

		/// <summary>Set by Quit(); the stub Engine reads it to end its loop.</summary>
		internal static bool sQuitRequested;

		static string sPersistentDataPath;
		static string sTemporaryCachePath;

		/// <summary>The folder named by GAME_DATA_DIR, else "sheep-game" in the temp folder; created on first use.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (sPersistentDataPath == null)
				{
					string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
					if (string.IsNullOrEmpty(dir))
						dir = Path.Combine(Path.GetTempPath(), "sheep-game");
					Directory.CreateDirectory(dir);
					sPersistentDataPath = dir;
				}
				return sPersistentDataPath;
			}
		}

		public static string temporaryCachePath
		{
			get
			{
				if (sTemporaryCachePath == null)
				{
					string dir = Path.Combine(persistentDataPath, "cache");
					Directory.CreateDirectory(dir);
					sTemporaryCachePath = dir;
				}
				return sTemporaryCachePath;
			}
		}

		/// <summary>The folder the program runs from (its Resources folder sits there).</summary>
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar); } }
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

		/// <summary>Forgets the cached data folders so that a changed GAME_DATA_DIR is read again (for tests).</summary>
		public static void ResetDataPaths()
		{
			sPersistentDataPath = null;
			sTemporaryCachePath = null;
		}

		public static void Quit()
		{
			sQuitRequested = true;
		}

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL (not opened): " + url);
		}

		internal static bool HasLogListeners { get { return logMessageReceived != null; } }

		internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
		{
			LogCallback handler = logMessageReceived;
			if (handler != null)
				handler(condition, stackTrace, type);
		}
	}
}
