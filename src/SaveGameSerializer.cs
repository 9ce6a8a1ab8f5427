using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Groups every SaveGameObject in the scene for which SafeObject holds by its concrete type, ready
/// for writing.
/// </summary>
public class SaveGameSerializer
{
	private Dictionary<Type, List<SaveGameObject>> saveGameObjects;

	public SaveGameSerializer()
	{
		SaveGameObject[] array = (from x in UnityEngine.Object.FindObjectsOfType<SaveGameObject>()
		where x.SafeObject()
		select x).ToArray();
		saveGameObjects = new Dictionary<Type, List<SaveGameObject>>();
		for (int i = 0; i < array.Length; i++)
		{
			Type type = array[i].GetType();
			if (!saveGameObjects.ContainsKey(type))
			{
				saveGameObjects.Add(type, new List<SaveGameObject>());
			}
			saveGameObjects[type].Add(array[i]);
		}
	}

	/// <summary>
	/// Types are written in the order given; one node per type is named after the save type of its
	/// first object, so types sharing a save type repeat that node name.
	/// </summary>
	public string SaveGame(Type[] saveTypes, Type[] attributes)
	{
		XMLBuilder xMLBuilder = new XMLBuilder();
		using (new XMLBuilderNode(xMLBuilder, "cloudsandsheep2"))
		{
			for (int i = 0; i < saveTypes.Length; i++)
			{
				if (!saveGameObjects.ContainsKey(saveTypes[i]))
				{
					continue;
				}
				List<SaveGameObject> list = saveGameObjects[saveTypes[i]];
				SaveGameObject.SaveType objectType = list[0].GetObjectType();
				using (new XMLBuilderNode(xMLBuilder, objectType.ToString()))
				{
					for (int j = 0; j < list.Count; j++)
					{
						SaveGameObjectToXML(list[j], xMLBuilder, attributes);
					}
				}
			}
		}
        return xMLBuilder.stringBuilder.ToString();
	}

	/// <summary>
	/// Objects whose components carry no matching properties are left out entirely.
	/// </summary>
	protected void SaveGameObjectToXML(SaveGameObject saveGameObject, XMLBuilder xb, Type[] attributes)
	{
		GameObject gameObject = saveGameObject.gameObject;
		MonoBehaviour[] array = (from x in gameObject.GetComponents<MonoBehaviour>()
		where x is ISavegameSerializeable
		select x).ToArray();
		if (array == null || array.Length == 0)
		{
			return;
		}
		List<PropertyInfo>[] array2 = new List<PropertyInfo>[array.Length];
		int num = 0;
		for (int i = 0; i < array.Length; i++)
		{
			array2[i] = GetPropertiesWithAttributes(array[i].GetType(), attributes);
			num += array2[i].Count;
		}
		if (num == 0)
		{
			return;
		}
		// Spaces and "(Clone)" are stripped so the name is usable as an element tag, e.g. "Big
		// Sheep(Clone)" becomes "BigSheep_GameObject".
		string text = gameObject.name.Replace(" ", string.Empty);
		text = text.Replace("(Clone)", string.Empty);
		using (new XMLBuilderNode(xb, string.Format("{0}_GameObject", text)))
		{
			XMLBuilderValue.Write(xb, "ObjectType", saveGameObject.GetObjectType().ToString());
			XMLBuilderValue.Write(xb, "ObjectIdentifier", saveGameObject.GetObjectIdentifier());
			XMLBuilderValue.Write(xb, "ObjectUniqueId", SaveGameValueSerializer.ToSaveGameValue<long>(saveGameObject.uniqueId));
			for (int j = 0; j < array.Length; j++)
			{
				MonoBehaviour monoBehaviour = array[j];
				Type type = monoBehaviour.GetType();
				if (array2[j].Count <= 0)
				{
					continue;
				}
				using (new XMLBuilderNode(xb, string.Format("{0}_Component", type.Name)))
				{
					for (int k = 0; k < array2[j].Count; k++)
					{
						PropertyInfo propertyInfo = array2[j][k];
						try
						{
							string valueValue = SaveGameValueSerializer.ToSaveGameValue<object>(propertyInfo.GetValue(monoBehaviour, null));
							XMLBuilderValue.Write(xb, propertyInfo.Name, valueValue);
						}
						catch (Exception ex)
						{
							// A failing property is logged and skipped so the rest still saves.
							UnityEngine.Debug.LogWarning("Error saving property: " + saveGameObject.name + " =>" + type + " => " + propertyInfo.Name + "\n" + ex.Message);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// A property tagged with several of the given attributes is listed once per match and so
	/// written more than once.
	/// </summary>
	private List<PropertyInfo> GetPropertiesWithAttributes(Type componentType, Type[] attributes)
	{
		List<PropertyInfo> list = new List<PropertyInfo>();
		for (int i = 0; i < attributes.Length; i++)
		{
			PropertyInfo[] properties = componentType.GetProperties();
			foreach (PropertyInfo propertyInfo in properties)
			{
				if (propertyInfo.GetCustomAttributes(attributes[i], true).Length > 0)
				{
					list.Add(propertyInfo);
				}
			}
		}
		return list;
	}
}
