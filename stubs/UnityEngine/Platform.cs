// Stand-in for UnityEngine (engine stub): SystemInfo, the Android Java bridge (AndroidJavaClass/Object) and WWW (no network).
using System;

namespace UnityEngine
{
	public static partial class SystemInfo
	{
		public static string deviceModel = "Stand-in device";
		public static string deviceName = Environment.MachineName;
		public static string operatingSystem = Environment.OSVersion.ToString();
		/// <summary>Megabytes of memory of this machine.</summary>
		public static int systemMemorySize = (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
		public static int processorCount = Environment.ProcessorCount;
		public static int graphicsMemorySize = 512;
		public static bool supportsVibration = false;

		static string sDeviceUniqueIdentifier;

		/// <summary>A stable id for this machine, kept in the data folder.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (sDeviceUniqueIdentifier == null)
				{
					string file = System.IO.Path.Combine(Application.persistentDataPath, "device-id.txt");
					if (System.IO.File.Exists(file))
						sDeviceUniqueIdentifier = System.IO.File.ReadAllText(file).Trim();
					if (string.IsNullOrEmpty(sDeviceUniqueIdentifier))
					{
						sDeviceUniqueIdentifier = Guid.NewGuid().ToString("N");
						System.IO.File.WriteAllText(file, sDeviceUniqueIdentifier);
					}
				}
				return sDeviceUniqueIdentifier;
			}
		}
	}

	/// <summary>
	/// A Java object seen through the bridge. The stand-in knows the few Android calls that the game makes:
	/// the application instance and its files folder (which is Application.persistentDataPath).
	/// </summary>
	public partial class AndroidJavaObject : IDisposable
	{
		readonly string mClassName;
		// For a java.io.File: its path.
		readonly string mPath;

		public AndroidJavaObject(string className, params object[] args)
		{
			mClassName = className;
			if (className == "java.io.File" && args != null && args.Length > 0)
				mPath = System.Convert.ToString(args[0]);
		}

		internal string ClassName { get { return mClassName; } }

		public T Call<T>(string methodName, params object[] args)
		{
			return Convert<T>(Invoke(methodName, args), methodName);
		}

		public void Call(string methodName, params object[] args)
		{
			Invoke(methodName, args);
		}

		public T Get<T>(string fieldName)
		{
			return Convert<T>(Invoke(fieldName, null), fieldName);
		}

		object Invoke(string methodName, object[] args)
		{
			switch (methodName)
			{
				case "getFilesDir":
				case "getExternalFilesDir":
					return new AndroidJavaObject("java.io.File", Application.persistentDataPath);
				case "getCacheDir":
					return new AndroidJavaObject("java.io.File", Application.temporaryCachePath);
				case "getPackageName":
					return Application.identifier;
				case "getAbsolutePath":
				case "getPath":
				case "toString":
					return mPath ?? mClassName;
				case "getApplicationContext":
					return this;
				default:
					Debug.LogWarning("AndroidJavaObject: " + mClassName + "." + methodName + " is not known to the stand-in");
					return null;
			}
		}

		internal static T Convert<T>(object value, string name)
		{
			if (value == null)
				return default(T);
			if (value is T)
				return (T)value;
			return (T)System.Convert.ChangeType(value, typeof(T));
		}

		public void Dispose()
		{
		}
	}

	public partial class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}

		/// <summary>Static calls: a class's getInstance and the player activity give an instance of it.</summary>
		public T CallStatic<T>(string methodName, params object[] args)
		{
			return Convert<T>(InvokeStatic(methodName), methodName);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			InvokeStatic(methodName);
		}

		public T GetStatic<T>(string fieldName)
		{
			return Convert<T>(InvokeStatic(fieldName), fieldName);
		}

		object InvokeStatic(string name)
		{
			switch (name)
			{
				case "getInstance":
				case "currentActivity":
					return new AndroidJavaObject(ClassName);
				default:
					Debug.LogWarning("AndroidJavaClass: " + ClassName + "." + name + " is not known to the stand-in");
					return null;
			}
		}
	}

	/// <summary>A web request. There is no network here: it is done at once with an error.</summary>
	public partial class WWW : CustomYieldInstruction, IDisposable
	{
		readonly string mUrl;

		public WWW(string url)
		{
			mUrl = url;
			Debug.Log("WWW: no network, not fetched: " + url);
		}

		public string url { get { return mUrl; } }
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public string error { get { return "Cannot resolve destination host (no network in this build)"; } }
		public string text { get { return string.Empty; } }
		public byte[] bytes { get { return new byte[0]; } }

		public override bool keepWaiting { get { return !isDone; } }

		public void Dispose()
		{
		}
	}
}
