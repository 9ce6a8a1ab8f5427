// Stand-in for UnityEngine (engine stub): PlayerPrefs, kept in a file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static partial class PlayerPrefs
	{
		const string kFileName = "playerprefs.txt";

		// Values are stored with a type letter: i (int), f (float), s (string).
		static Dictionary<string, string> sValues;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, kFileName); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (sValues == null)
					Load();
				return sValues;
			}
		}

		static void Load()
		{
			sValues = new Dictionary<string, string>();
			string path = FilePath;
			if (!File.Exists(path))
				return;
			foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
			{
				int tab = line.IndexOf('\t');
				if (tab <= 0)
					continue;
				sValues[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
			}
		}

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> pair in Values)
				sb.Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value)).Append('\n');
			File.WriteAllText(FilePath, sb.ToString(), Encoding.UTF8);
		}

		/// <summary>Drops the values held in memory so that the next read loads the file again (for tests).</summary>
		public static void Reload() { sValues = null; }

		public static void SetInt(string key, int value) { Values[key] = "i" + value.ToString(CultureInfo.InvariantCulture); }
		public static void SetFloat(string key, float value) { Values[key] = "f" + value.ToString("R", CultureInfo.InvariantCulture); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			string v;
			int result;
			if (Values.TryGetValue(key, out v) && v[0] == 'i' && int.TryParse(v.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
				return result;
			return defaultValue;
		}

		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			string v;
			float result;
			if (Values.TryGetValue(key, out v) && v[0] == 'f' && float.TryParse(v.Substring(1), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
				return result;
			return defaultValue;
		}

		public static string GetString(string key) { return GetString(key, string.Empty); }
		public static string GetString(string key, string defaultValue)
		{
			string v;
			if (Values.TryGetValue(key, out v) && v[0] == 's')
				return v.Substring(1);
			return defaultValue;
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else
					sb.Append(c);
			}
			return sb.ToString();
		}
	}
}
