// Stand-in for the studio's platform kit (localisation): reads the text table for the current locale from Resources/ and looks keys up.
using System.Collections.Generic;
using UnityEngine;

namespace galrerel
{
	/// <summary>
	/// Tables are Resources/&lt;table&gt;/&lt;locale&gt;.txt with one "KEY=text" per line ("\n" in a
	/// text is a line break; lines starting with '#' are comments). Not static: the game's own
	/// Language (the locale codes) derives from it, so its callers reach these members too.
	/// </summary>
	public class Language
	{
		private const string kFallbackLocale = "en";

		private static readonly Dictionary<string, string> sTexts = new Dictionary<string, string>();

		/// <summary>
		/// Loads the table for the current locale: language and country (zh_TW), else the language,
		/// else English.
		/// </summary>
		public static void Load(string tableName)
		{
			Framework.Locale locale = Framework.GetCurrentLocale();
			string[] candidates = { locale.LanguageCode + "_" + locale.CountryCode, locale.LanguageCode, kFallbackLocale };
			sTexts.Clear();
			for (int i = 0; i < candidates.Length; i++)
			{
				TextAsset table = Resources.Load<TextAsset>(tableName + "/" + candidates[i]);
				if (table != null)
				{
					Parse(table.text);
					return;
				}
			}
			Debug.LogWarning("Language: no table " + tableName + " for " + candidates[0]);
		}

		/// <summary>
		/// The text for the key, or the key itself when the table has none.
		/// </summary>
		public static string Get(string key)
		{
			string text;
			if (key != null && sTexts.TryGetValue(key, out text))
			{
				return text;
			}
			return key;
		}

		public static string GetStringWithParams(string key, string name, string value)
		{
			return Get(key).Replace("{" + name + "}", value);
		}

		/// <summary>
		/// The key first, then name and value pairs.
		/// </summary>
		public static string GetStringWithParams(params string[] keyAndParams)
		{
			string text = Get(keyAndParams[0]);
			for (int i = 1; i + 1 < keyAndParams.Length; i += 2)
			{
				text = text.Replace("{" + keyAndParams[i] + "}", keyAndParams[i + 1]);
			}
			return text;
		}

		public static string GetStringWithParams(string key, Dictionary<string, string> parameters)
		{
			string text = Get(key);
			foreach (KeyValuePair<string, string> parameter in parameters)
			{
				text = text.Replace("{" + parameter.Key + "}", parameter.Value);
			}
			return text;
		}

		private static void Parse(string table)
		{
			string[] lines = table.Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				string line = lines[i].TrimEnd('\r');
				int split = line.IndexOf('=');
				if (line.StartsWith("#") || split <= 0)
				{
					continue;
				}
				sTexts[line.Substring(0, split).Trim()] = line.Substring(split + 1).Replace("\\n", "\n");
			}
		}
	}
}
