using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;
using System.Text;

/// <summary>
/// Turns the values of [SaveGameValue] properties into the text of their save-file element and
/// back. Numbers are written culture-invariant, enums by name, DateTime in round-trip form.
/// Arrays and lists, and structs or classes (their fields, else their settable properties, as
/// name=value), are written as parts separated by ';', with '\' escaping ';' and '\' inside a
/// part, so they nest. The result is escaped for XML, since XMLBuilderValue writes it as it is.
/// </summary>
public static class SaveGameValueSerializer
{
	private const char kSeparator = ';';
	private const char kEscape = '\\';
	private const BindingFlags kMembers = BindingFlags.Public | BindingFlags.Instance;

	public static string ToSaveGameValue<T>(T value)
	{
		return SecurityElement.Escape(Encode(value));
	}

	/// <summary>
	/// Reads the text of an element (already unescaped by the XmlReader) as a value of the type.
	/// </summary>
	public static object FromSaveGameValue(string text, Type type)
	{
		if (type == typeof(string))
		{
			return text;
		}
		if (type.IsEnum)
		{
			return Enum.Parse(type, text);
		}
		if (type == typeof(DateTime))
		{
			return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
		}
		if (type.IsPrimitive || type == typeof(decimal))
		{
			return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}
		if (type.IsArray)
		{
			List<string> parts = Split(text);
			Array array = Array.CreateInstance(type.GetElementType(), parts.Count);
			for (int i = 0; i < parts.Count; i++)
			{
				array.SetValue(FromSaveGameValue(parts[i], type.GetElementType()), i);
			}
			return array;
		}
		if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType)
		{
			Type elementType = type.GetGenericArguments()[0];
			IList list = (IList)Activator.CreateInstance(type);
			List<string> parts = Split(text);
			for (int i = 0; i < parts.Count; i++)
			{
				list.Add(FromSaveGameValue(parts[i], elementType));
			}
			return list;
		}
		return DecodeObject(text, type);
	}

	private static string Encode(object value)
	{
		if (value == null)
		{
			return string.Empty;
		}
		if (value is string)
		{
			return (string)value;
		}
		if (value is Enum)
		{
			return value.ToString();
		}
		if (value is DateTime)
		{
			return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
		}
		if (value is IConvertible)
		{
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}
		List<string> parts = new List<string>();
		IList list = value as IList;
		if (list != null)
		{
			for (int i = 0; i < list.Count; i++)
			{
				parts.Add(Encode(list[i]));
			}
		}
		else
		{
			Type type = value.GetType();
			foreach (FieldInfo field in type.GetFields(kMembers))
			{
				parts.Add(field.Name + "=" + Encode(field.GetValue(value)));
			}
			if (parts.Count == 0)
			{
				foreach (PropertyInfo property in GetStoredProperties(type))
				{
					parts.Add(property.Name + "=" + Encode(property.GetValue(value, null)));
				}
			}
		}
		return Join(parts);
	}

	/// <summary>
	/// Builds the struct or class without running a constructor (saved classes such as
	/// AchievementManager.Achievement have none without parameters) and sets the saved members.
	/// </summary>
	private static object DecodeObject(string text, Type type)
	{
		object result = RuntimeHelpers.GetUninitializedObject(type);
		List<string> parts = Split(text);
		for (int i = 0; i < parts.Count; i++)
		{
			int equals = parts[i].IndexOf('=');
			if (equals < 0)
			{
				continue;
			}
			string name = parts[i].Substring(0, equals);
			string memberText = parts[i].Substring(equals + 1);
			FieldInfo field = type.GetField(name, kMembers);
			if (field != null)
			{
				field.SetValue(result, FromSaveGameValue(memberText, field.FieldType));
				continue;
			}
			PropertyInfo property = type.GetProperty(name, kMembers);
			if (property != null && property.GetSetMethod(true) != null)
			{
				property.GetSetMethod(true).Invoke(result, new object[] { FromSaveGameValue(memberText, property.PropertyType) });
			}
		}
		return result;
	}

	/// <summary>
	/// The public properties that can be written back (a setter of any access), no indexers.
	/// </summary>
	private static List<PropertyInfo> GetStoredProperties(Type type)
	{
		List<PropertyInfo> result = new List<PropertyInfo>();
		foreach (PropertyInfo property in type.GetProperties(kMembers))
		{
			if (property.CanRead && property.GetSetMethod(true) != null && property.GetIndexParameters().Length == 0)
			{
				result.Add(property);
			}
		}
		return result;
	}

	private static string Join(List<string> parts)
	{
		StringBuilder builder = new StringBuilder();
		for (int i = 0; i < parts.Count; i++)
		{
			if (i > 0)
			{
				builder.Append(kSeparator);
			}
			foreach (char c in parts[i])
			{
				if (c == kSeparator || c == kEscape)
				{
					builder.Append(kEscape);
				}
				builder.Append(c);
			}
		}
		return builder.ToString();
	}

	/// <summary>
	/// Undoes Join; an empty text holds no parts.
	/// </summary>
	private static List<string> Split(string text)
	{
		List<string> parts = new List<string>();
		if (string.IsNullOrEmpty(text))
		{
			return parts;
		}
		StringBuilder part = new StringBuilder();
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (c == kEscape && i + 1 < text.Length)
			{
				part.Append(text[++i]);
			}
			else if (c == kSeparator)
			{
				parts.Add(part.ToString());
				part.Length = 0;
			}
			else
			{
				part.Append(c);
			}
		}
		parts.Add(part.ToString());
		return parts;
	}
}
