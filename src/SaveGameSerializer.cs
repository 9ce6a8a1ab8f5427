/*
 * Writes saveable scene objects as XML text. The constructor gathers them once and groups them by
 * concrete type. SaveGame writes a "cloudsandsheep2" root with one section for each requested
 * type. The section is named after the SaveType of the group's first object. Each object becomes a
 * "<name>_GameObject" element holding its identity fields and "<Type>_Component" elements. Only
 * properties tagged with one of the given attribute types are written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class SaveGameSerializer
{
	/// <summary>
	/// Keyed by runtime type, so each subclass has its own group. Objects created after
	/// construction are not included.
	/// </summary>
	private Dictionary<Type, List<SaveGameObject>> saveGameObjects;

	public SaveGameSerializer()
	{
		// Objects whose SafeObject() returns false are left out.
		SaveGameObject[] safeObjects = (from x in UnityEngine.Object.FindObjectsOfType<SaveGameObject>()
		where x.SafeObject()
		select x).ToArray();
		saveGameObjects = new Dictionary<Type, List<SaveGameObject>>();
		for (int i = 0; i < safeObjects.Length; i++)
		{
			Type type = safeObjects[i].GetType();
			if (!saveGameObjects.ContainsKey(type))
			{
				saveGameObjects.Add(type, new List<SaveGameObject>());
			}
			saveGameObjects[type].Add(safeObjects[i]);
		}
	}

	/// <summary>
	/// Sections follow the order of saveTypes. Types with no collected objects get no section, so
	/// an empty array gives just the root.
	/// </summary>
	public string SaveGame(Type[] saveTypes, Type[] attributes)
	{
		XMLBuilder builder = new XMLBuilder();
		using (new XMLBuilderNode(builder, "cloudsandsheep2"))
		{
			for (int i = 0; i < saveTypes.Length; i++)
			{
				if (!saveGameObjects.ContainsKey(saveTypes[i]))
				{
					continue;
				}
				List<SaveGameObject> objectsOfType = saveGameObjects[saveTypes[i]];
				// Every list holds at least one object, because a list is created only when an
				// object is added.
				SaveGameObject.SaveType objectType = objectsOfType[0].GetObjectType();
				using (new XMLBuilderNode(builder, objectType.ToString()))
				{
					for (int j = 0; j < objectsOfType.Count; j++)
					{
						SaveGameObjectToXML(objectsOfType[j], builder, attributes);
					}
				}
			}
		}
        return builder.stringBuilder.ToString();
	}

	/// <summary>
	/// Nothing is written for an object with no ISavegameSerializeable MonoBehaviour, or when none
	/// of its properties match the attributes.
	/// </summary>
	protected void SaveGameObjectToXML(SaveGameObject saveGameObject, XMLBuilder xb, Type[] attributes)
	{
		GameObject gameObject = saveGameObject.gameObject;
		MonoBehaviour[] components = (from x in gameObject.GetComponents<MonoBehaviour>()
		where x is ISavegameSerializeable
		select x).ToArray();
		if (components == null || components.Length == 0)
		{
			return;
		}
		List<PropertyInfo>[] componentProperties = new List<PropertyInfo>[components.Length];
		int propertyCount = 0;
		for (int i = 0; i < components.Length; i++)
		{
			componentProperties[i] = GetPropertiesWithAttributes(components[i].GetType(), attributes);
			propertyCount += componentProperties[i].Count;
		}
		if (propertyCount == 0)
		{
			return;
		}
		// For example, "My Object(Clone)" becomes "MyObject". The loader finds the target through
		// ObjectIdentifier, not through this name.
		string objectName = gameObject.name.Replace(" ", string.Empty);
		objectName = objectName.Replace("(Clone)", string.Empty);
		using (new XMLBuilderNode(xb, string.Format("{0}_GameObject", objectName)))
		{
			XMLBuilderValue.Write(xb, "ObjectType", saveGameObject.GetObjectType().ToString());
			XMLBuilderValue.Write(xb, "ObjectIdentifier", saveGameObject.GetObjectIdentifier());
			XMLBuilderValue.Write(xb, "ObjectUniqueId", SaveGameValueSerializer.ToSaveGameValue<long>(saveGameObject.uniqueId));
			for (int j = 0; j < components.Length; j++)
			{
				MonoBehaviour monoBehaviour = components[j];
				Type type = monoBehaviour.GetType();
				if (componentProperties[j].Count <= 0)
				{
					continue;
				}
				// LoadComponent passes this type name to GetComponent.
				using (new XMLBuilderNode(xb, string.Format("{0}_Component", type.Name)))
				{
					for (int k = 0; k < componentProperties[j].Count; k++)
					{
						PropertyInfo propertyInfo = componentProperties[j][k];
						try
						{
							// A throwing getter or conversion is logged, and the property is left
							// out; the others are still written.
							string valueValue = SaveGameValueSerializer.ToSaveGameValue<object>(propertyInfo.GetValue(monoBehaviour, null));
							XMLBuilderValue.Write(xb, propertyInfo.Name, valueValue);
						}
						catch (Exception ex)
						{
							UnityEngine.Debug.LogWarning("Error saving property: " + saveGameObject.name + " =>" + type + " => " + propertyInfo.Name + "\n" + ex.Message);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Scans all public properties once for each requested attribute type and includes inherited
	/// attributes.
	/// </summary>
	private List<PropertyInfo> GetPropertiesWithAttributes(Type componentType, Type[] attributes)
	{
		List<PropertyInfo> result = new List<PropertyInfo>();
		for (int i = 0; i < attributes.Length; i++)
		{
			PropertyInfo[] properties = componentType.GetProperties();
			foreach (PropertyInfo propertyInfo in properties)
			{
				if (propertyInfo.GetCustomAttributes(attributes[i], true).Length > 0)
				{
					result.Add(propertyInfo);
				}
			}
		}
		return result;
	}
}
