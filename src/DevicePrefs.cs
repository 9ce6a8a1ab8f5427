using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// Settings that belong to this device and never travel with the save game or the cloud save
/// (CloudStorageManager leaves the file out). They are kept in cns2_DevicePrefs.xml beside the save
/// files in Application.persistentDataPath, and written only on Save.
/// </summary>
public static class DevicePrefs
{
	private const string kFileName = "cns2_DevicePrefs.xml";
	private const string kRootElement = "DevicePrefs";
	private const string kEntryElement = "Bool";

	private static Dictionary<string, bool> mBools = null;
	// The folder the values were read from; a different persistentDataPath reads them again.
	private static string mLoadedPath = null;

	/// <summary>
	/// False for a key that was never set.
	/// </summary>
	public static bool GetBool(string key)
	{
		Load();
		bool value;
		return mBools.TryGetValue(key, out value) && value;
	}

	public static void SetBool(string key, bool value)
	{
		Load();
		mBools[key] = value;
	}

	/// <summary>
	/// Writes all values to the device.
	/// </summary>
	public static void Save()
	{
		Load();
		XmlDocument document = new XmlDocument();
		XmlElement root = document.CreateElement(kRootElement);
		document.AppendChild(root);
		foreach (KeyValuePair<string, bool> pair in mBools)
		{
			XmlElement entry = document.CreateElement(kEntryElement);
			entry.SetAttribute("key", pair.Key);
			entry.SetAttribute("value", pair.Value ? "true" : "false");
			root.AppendChild(entry);
		}
		string path = GetPath();
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		document.Save(path);
	}

	private static string GetPath()
	{
		return Path.Combine(Application.persistentDataPath, kFileName);
	}

	private static void Load()
	{
		string path = GetPath();
		if (mBools != null && mLoadedPath == path)
		{
			return;
		}
		mBools = new Dictionary<string, bool>();
		mLoadedPath = path;
		if (!File.Exists(path))
		{
			return;
		}
		try
		{
			XmlDocument document = new XmlDocument();
			document.Load(path);
			foreach (XmlNode node in document.DocumentElement.ChildNodes)
			{
				XmlElement entry = node as XmlElement;
				if (entry != null && entry.Name == kEntryElement && entry.HasAttribute("key"))
				{
					mBools[entry.GetAttribute("key")] = entry.GetAttribute("value") == "true";
				}
			}
		}
		catch (XmlException e)
		{
			// A damaged file is treated like a missing one; the next Save replaces it.
			Debug.LogWarning("DevicePrefs: could not read " + path + ": " + e.Message);
			mBools.Clear();
		}
	}
}
