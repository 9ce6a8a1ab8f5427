/*
 * Loads an XML savegame, decrypting it if it can, and writes the stored property values back into
 * scene objects; it can also read a single value by key. Both LoadGame and TryGetValue go through
 * ReadFileContent, which opens the file and hands an XmlReader to a callback. LoadFromXmlReader
 * walks the "_GameObject" elements, GetGameObject resolves each target from its ObjectType,
 * ObjectIdentifier and ObjectUniqueId fields, and LoadComponent sets the tagged properties and
 * then calls OnLoad. The element names match the ones SaveGameSerializer writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Xml;
using UnityEngine;

public class SaveGameDeserializer
{
	/// <summary>
	/// Set only in LoadGame; GetGameObject needs them for manager and shop item lookups.
	/// </summary>
	private GlobalManager mGlobalManager;

	private ShopItemHolder mShopItemHolder;

	/// <summary>
	/// Takes the text of the first element named mKey after the reader's position; result stays
	/// empty when no such element exists.
	/// </summary>
	private class XmlDataFinder
	{
		private string mKey = string.Empty;

		public string result
		{
			get;
			private set;
		}

		public XmlDataFinder(string _key)
		{
			mKey = _key;
			result = string.Empty;
		}

		public void GetValue(XmlReader xr)
		{
			if (xr.ReadToFollowing(mKey))
			{
				// Moves from the start tag onto its content, so an empty element gives an empty
				// string.
				xr.Read();
				result = xr.Value;
			}
		}
	}

	public void LoadGame(string fileName)
	{
		if (mGlobalManager == null)
		{
			mGlobalManager = UnityEngine.Object.FindObjectOfType<GlobalManager>();
		}
		if (mShopItemHolder == null)
		{
			mShopItemHolder = UnityEngine.Object.FindObjectOfType<ShopItemHolder>();
		}
		ReadFileContent(fileName, LoadFromXmlReader);
	}

	/// <summary>
	/// For example, `&lt;X&gt;5&lt;/X&gt;` with key "X" gives "5", which is converted to T; a
	/// missing file, key or text returns defaultValue.
	/// </summary>
	public T TryGetValue<T>(string fileName, string key, T defaultValue)
	{
		XmlDataFinder xmlDataFinder = new XmlDataFinder(key);
		ReadFileContent(fileName, xmlDataFinder.GetValue);
		if (!string.IsNullOrEmpty(xmlDataFinder.result))
		{
			return (T)SaveGameValueSerializer.FromSaveGameValue(xmlDataFinder.result, typeof(T));
		}
		return defaultValue;
	}

	/// <summary>
	/// A missing file only logs a warning and never runs the action. Any exception in the decrypted
	/// read, including one thrown by the action, leads to a second attempt that reads the file as
	/// plain XML. Errors from that attempt are logged and not thrown.
	/// </summary>
	private void ReadFileContent(string fileName, Action<XmlReader> action)
	{
		if (!File.Exists(fileName))
		{
			UnityEngine.Debug.LogWarning("Savegame file \"" + fileName + "\" does not exist.");
			return;
		}
		try
		{
			using (FileStream fileStream = new FileStream(fileName, FileMode.Open))
			{
                using (CryptoStream cryptoStream = new CryptoStream(fileStream, SaveGameManager.GetDecryptionKey(), CryptoStreamMode.Read))
				{
					using (XmlReader reader = XmlReader.Create((Stream)cryptoStream))
					{
						action(reader);
					}
				}
			}
		}
		catch (Exception ex)
		{
			Debug.LogWarning("Couldn't load encrypted savegame at path: " + fileName + "\n" + ex.Message);
			try {
				// GetPath returns the name unchanged, so the same file is read without decryption.
				using (XmlReader reader = XmlReader.Create(GetPath(fileName))) {
					action(reader);
				}
			}
			catch (Exception plainEx) {
				Debug.LogError("Error loading game at path: " + fileName + "\n" + plainEx.Message);
            }
		}
	}

	private void LoadFromXmlReader(XmlReader xr)
	{
		// This first node is read without a check, so it is never treated as an object element.
		xr.Read();
		while (xr.Read())
		{
			if (xr.NodeType == XmlNodeType.Element && xr.Name.EndsWith("_GameObject"))
			{
				LoadGameObject(xr);
			}
		}
	}

	private string GetPath(string fileName)
	{
		return fileName;
	}

	private void LoadGameObject(XmlReader xr)
	{
		// Kept so the loop stops at this element's own end tag. GetGameObject has already moved
		// the reader past the three identity fields.
		string name = xr.Name;
		GameObject gameObject = GetGameObject(xr);
		if ((UnityEngine.Object)gameObject != (UnityEngine.Object)null)
		{
			while (xr.Read())
			{
				if (xr.NodeType == XmlNodeType.EndElement && xr.Name.Equals(name))
				{
					break;
				}
				if (xr.NodeType == XmlNodeType.Element && xr.Name.EndsWith("_Component"))
				{
					LoadComponent(xr, gameObject);
				}
			}
            // Check conditions to add to pasture
			PastureLimitCheck limitCheck = gameObject.GetComponent<PastureLimitCheck>();
			// An object with a PastureLimitCheck handles its own pasture check. A pooled object is
			// registered in the pasture directly only when it has no such check.
			if (limitCheck != null)
			{
				limitCheck.CheckInsideLimits();
			}
            else
            {
                // If the object has a pool component we have to add it to its pasture
                SaveGameObjectPool pool = gameObject.GetComponent<SaveGameObjectPool>();
                if (pool != null)
                {
                    ObjectPool.GetInstance().AddObjectToObjectsInPasture(gameObject, pool.type);
                }
            }
		}
	}

	/// <summary>
	/// The element name minus "_Component" is the component type name, for example "Foo_Component"
	/// becomes "Foo". If the object has no such component, its children are skipped and OnLoad is
	/// not called. Each child element names a public property, and its text is the value. A failing
	/// property is logged and the loop moves on to the next one.
	/// </summary>
	private void LoadComponent(XmlReader xr, GameObject gameObject)
	{
		string name = xr.Name;
		Component component = gameObject.GetComponent(name.Replace("_Component", string.Empty));
		List<Type> attributeTypes = new List<Type>();
		while (xr.Read())
		{
			if (xr.NodeType == XmlNodeType.EndElement && xr.Name.Equals(name))
			{
				break;
			}
			if (!(component != null))
			{
				continue;
			}
			string propertyName = string.Empty;
			string propertyValue = string.Empty;
			try
			{
				Type type = component.GetType();
				if (xr.NodeType != XmlNodeType.Element)
				{
					continue;
				}
				propertyName = xr.Name;
				// Moves onto the text node. The property's end tag that follows is neither an
				// Element nor the component's end tag, so the loop skips it.
				xr.Read();
				propertyValue = xr.Value;
				PropertyInfo property = type.GetProperty(propertyName);
				if (property == null)
				{
					continue;
				}
				// Gathers every SaveGameValueBase subclass on the property, inherited ones
				// included, without duplicates. OnLoad receives them so the component knows which
				// kinds of values were restored.
				object[] customAttributes = property.GetCustomAttributes(typeof(SaveGameValueBase), true);
				for (int i = 0; i < customAttributes.Length; i++)
				{
					if (!attributeTypes.Contains(customAttributes[i].GetType()))
					{
						attributeTypes.Add(customAttributes[i].GetType());
					}
				}
				property.SetValue(component, SaveGameValueSerializer.FromSaveGameValue(propertyValue, property.PropertyType), null);
			}
			catch (Exception ex)
			{
				Debug.LogWarning(ex.GetType() + " propertyName: " + propertyName + " " + ex.Message + " propertyValue: " + propertyValue);
			}
		}
		if (component != null)
		{
			(component as ISavegameSerializeable).OnLoad(attributeTypes);
		}
	}

	/// <summary>
	/// Each ReadToFollowing only searches forward, so the three fields must appear in this order.
	/// </summary>
	private GameObject GetGameObject(XmlReader xr)
	{
		xr.ReadToFollowing("ObjectType");
		xr.Read();
		SaveGameObject.SaveType saveType = (SaveGameObject.SaveType)(int)SaveGameValueSerializer.FromSaveGameValue(xr.Value, typeof(SaveGameObject.SaveType));
		xr.ReadToFollowing("ObjectIdentifier");
		xr.Read();
		string identifier = xr.Value;
		xr.ReadToFollowing("ObjectUniqueId");
		xr.Read();
		long uniqueid = (long)SaveGameValueSerializer.FromSaveGameValue(xr.Value, typeof(long));
		switch (saveType)
		{
		case SaveGameObject.SaveType.kManagerObject:
			return mGlobalManager.transform.Find(identifier).gameObject;
		case SaveGameObject.SaveType.kItemObject:
		{
			Transform transform = mShopItemHolder.transform.Find(identifier);
			if (transform != null)
			{
				return transform.gameObject;
			}
			return null;
		}
		case SaveGameObject.SaveType.kPoolObject:
		{
			// For example, "Name;3" splits into the enum name "Name" and pool ID 3.
			string[] parts = identifier.Split(new string[1]
			{
				";"
			}, StringSplitOptions.RemoveEmptyEntries);
			ObjectPool.ObjectType type = (ObjectPool.ObjectType)Enum.Parse(typeof(ObjectPool.ObjectType), parts[0]);
			int poolID = int.Parse(parts[1]);
			GameObject gameObject = ObjectPool.GetInstance().GetObject(type, poolID, false, false, null, null);
			// The pooled instance takes the saved id.
			gameObject.GetComponent<SaveGameObject>().uniqueId = uniqueid;
			return gameObject;
		}
		case SaveGameObject.SaveType.kOther:
			// Looked up by name across the whole scene.
			return GameObject.Find(identifier);
		default:
			return null;
		}
	}
}
