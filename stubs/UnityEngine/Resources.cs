// Stand-in for UnityEngine (engine stub): Resources (text from the Resources folder beside the program, blank placeholders for art and prefabs), TextAsset, ScriptableObject, AssetBundle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public partial class TextAsset : Object
	{
		readonly byte[] mBytes;

		public TextAsset() : this(string.Empty)
		{
		}

		public TextAsset(string text)
		{
			mBytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
		}

		internal TextAsset(byte[] bytes)
		{
			mBytes = bytes;
		}

		/// <summary>The content as UTF-8 text (without a byte order mark).</summary>
		public string text
		{
			get
			{
				int start = mBytes.Length >= 3 && mBytes[0] == 0xEF && mBytes[1] == 0xBB && mBytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(mBytes, start, mBytes.Length - start);
			}
		}

		public byte[] bytes { get { return (byte[])mBytes.Clone(); } }

		public override string ToString() { return text; }
	}

	public partial class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
			instance.name = string.Empty;
			return instance;
		}
	}

	/// <summary>Makes the stand-in assets: text from files, blank placeholders for everything else.</summary>
	internal static class AssetFactory
	{
		internal static readonly string[] kTextExtensions = { ".txt", ".json", ".xml", ".bytes", ".csv" };

		internal static string BaseName(string path)
		{
			string trimmed = path.Replace('\\', '/').TrimEnd('/');
			int slash = trimmed.LastIndexOf('/');
			string name = slash >= 0 ? trimmed.Substring(slash + 1) : trimmed;
			int dot = name.LastIndexOf('.');
			return dot > 0 ? name.Substring(0, dot) : name;
		}

		/// <summary>A blank object of the requested type named name; null for a type that cannot stand blank.</summary>
		internal static Object Placeholder(string name, Type type)
		{
			Object result;
			if (type == typeof(Object))
				return null;
			// A prefab (a GameObject or a component on one) is what the host registered: a name that nobody registered
			// answers null, as Unity does for an asset that is not there.
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				Debug.LogWarning("No prefab registered under " + name + " (" + type.Name + ")");
				return null;
			}
			else if (type == typeof(Sprite))
				result = Sprite.CreatePlaceholder(name, 100, 100);
			else if (type == typeof(Texture) || type == typeof(Texture2D))
				result = new Texture2D(100, 100);
			else if (type == typeof(Material))
				result = new Material(Shader.Find("Standard"));
			else if (type == typeof(Shader))
				result = Shader.Find(name);
			else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
				result = ScriptableObject.CreateInstance(type);
			else if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(TextAsset))
				result = (Object)Activator.CreateInstance(type, true);
			else
				return null;
			if (!(result is Component))
				result.name = name;
			return result;
		}
	}

	public static partial class Resources
	{
		static readonly Dictionary<string, Object> sRegistered = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> sLoaded = new Dictionary<string, Object>();

		/// <summary>The folder whose files Load reads: "Resources" beside the program.</summary>
		public static string RootFolder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		/// <summary>Makes asset be what Load returns for path (host and tests).</summary>
		public static void Register(string path, Object asset)
		{
			sRegistered[Normalize(path)] = asset;
		}

		static string Normalize(string path)
		{
			return (path ?? string.Empty).Replace('\\', '/').Trim('/');
		}

		/// <summary>The text file for path, if there is one.</summary>
		static string FindTextFile(string path)
		{
			string basePath = Path.Combine(RootFolder, path.Replace('/', Path.DirectorySeparatorChar));
			foreach (string ext in AssetFactory.kTextExtensions)
			{
				if (File.Exists(basePath + ext))
					return basePath + ext;
			}
			return null;
		}

		static TextAsset LoadText(string path)
		{
			string file = FindTextFile(path);
			if (file == null)
				return null;
			TextAsset asset = new TextAsset(File.ReadAllBytes(file));
			asset.name = AssetFactory.BaseName(path);
			return asset;
		}

		/// <summary>What is at path: a registered asset, else the text file of that name, else nothing.</summary>
		public static Object Load(string path)
		{
			path = Normalize(path);
			Object registered;
			if (sRegistered.TryGetValue(path, out registered) && registered != null)
				return registered;
			return LoadText(path);
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		/// <summary>
		/// A registered asset of the type; a TextAsset from its file (null when there is none); for art and prefabs a
		/// blank placeholder named after the path, the same object for every load of that path.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			path = Normalize(path);
			Object registered;
			if (sRegistered.TryGetValue(path, out registered) && registered != null && systemTypeInstance.IsInstanceOfType(registered))
				return registered;
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				TextAsset text = LoadText(path);
				if (text != null || systemTypeInstance == typeof(TextAsset))
					return text;
			}
			string key = systemTypeInstance.FullName + ":" + path;
			Object loaded;
			if (sLoaded.TryGetValue(key, out loaded) && loaded != null)
				return loaded;
			loaded = AssetFactory.Placeholder(AssetFactory.BaseName(path), systemTypeInstance);
			if (loaded != null)
				sLoaded[key] = loaded;
			return loaded;
		}

		/// <summary>The registered assets and text files in the folder path.</summary>
		public static Object[] LoadAll(string path)
		{
			return LoadAll(path, typeof(Object));
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			return LoadAll(path, typeof(T)).Cast<T>().ToArray();
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			path = Normalize(path);
			string prefix = path.Length == 0 ? string.Empty : path + "/";
			List<Object> result = new List<Object>();
			foreach (KeyValuePair<string, Object> pair in sRegistered)
			{
				if (pair.Key.StartsWith(prefix) && pair.Key.IndexOf('/', prefix.Length) < 0 && pair.Value != null && systemTypeInstance.IsInstanceOfType(pair.Value))
					result.Add(pair.Value);
			}
			string folder = Path.Combine(RootFolder, path.Replace('/', Path.DirectorySeparatorChar));
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(folder))
			{
				foreach (string file in Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal))
				{
					if (!AssetFactory.kTextExtensions.Contains(Path.GetExtension(file)))
						continue;
					TextAsset asset = new TextAsset(File.ReadAllBytes(file));
					asset.name = Path.GetFileNameWithoutExtension(file);
					result.Add(asset);
				}
			}
			return result.ToArray();
		}

		/// <summary>Forgets the placeholders handed out so far; they are made again on the next load.</summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			List<string> unused = sLoaded.Where(pair => pair.Value == null).Select(pair => pair.Key).ToList();
			foreach (string key in unused)
				sLoaded.Remove(key);
			AsyncOperation operation = new AsyncOperation();
			operation.Step();
			return operation;
		}

		/// <summary>Drops a loaded asset (not a GameObject, as in the engine).</summary>
		public static void UnloadAsset(Object assetToUnload)
		{
			if (assetToUnload == null)
				return;
			if (assetToUnload is GameObject || assetToUnload is Component)
				throw new ArgumentException("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components or AssetBundles");
			foreach (string key in sLoaded.Where(pair => ReferenceEquals(pair.Value, assetToUnload)).Select(pair => pair.Key).ToList())
				sLoaded.Remove(key);
		}
	}

	/// <summary>A bundle of assets; the stand-in has no bundle files, so its assets are registered ones or blank placeholders.</summary>
	public partial class AssetBundle : Object
	{
		static readonly List<AssetBundle> sLoadedBundles = new List<AssetBundle>();
		// Assets that every bundle of a name holds (the host's stand-ins for the bundle files' prefabs).
		static readonly Dictionary<string, Object> sShared = new Dictionary<string, Object>();

		readonly Dictionary<string, Object> mAssets = new Dictionary<string, Object>();
		readonly Dictionary<string, Object> mPlaceholders = new Dictionary<string, Object>();

		public static AssetBundle LoadFromFile(string path)
		{
			AssetBundle bundle = new AssetBundle();
			bundle.name = Path.GetFileName(path);
			sLoadedBundles.Add(bundle);
			return bundle;
		}

		/// <summary>Puts an asset into every bundle named bundleName (without a variant suffix), loaded now or later.</summary>
		public static void Register(string bundleName, string assetName, Object asset)
		{
			sShared[bundleName + "/" + assetName] = asset;
		}

		/// <summary>Puts an asset into the bundle under its name (host and tests).</summary>
		public void Add(string assetName, Object asset)
		{
			mAssets[assetName] = asset;
		}

		public bool Contains(string name)
		{
			return mAssets.ContainsKey(name);
		}

		public Object LoadAsset(string name)
		{
			return LoadAsset(name, typeof(Object));
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return (T)LoadAsset(name, typeof(T));
		}

		public Object LoadAsset(string name, Type type)
		{
			Object asset;
			if (mAssets.TryGetValue(name, out asset) && asset != null && type.IsInstanceOfType(asset))
				return asset;
			string bundleName = this.name.Split('.')[0];
			if (sShared.TryGetValue(bundleName + "/" + name, out asset) && asset != null && type.IsInstanceOfType(asset))
				return asset;
			if (type == typeof(TextAsset))
				return null;
			string key = type.FullName + ":" + name;
			if (mPlaceholders.TryGetValue(key, out asset) && asset != null)
				return asset;
			asset = AssetFactory.Placeholder(AssetFactory.BaseName(name), type);
			if (asset != null)
				mPlaceholders[key] = asset;
			return asset;
		}

		public Object[] LoadAllAssets()
		{
			return LoadAllAssets(typeof(Object));
		}

		public T[] LoadAllAssets<T>() where T : Object
		{
			return LoadAllAssets(typeof(T)).Cast<T>().ToArray();
		}

		public Object[] LoadAllAssets(Type type)
		{
			string prefix = name.Split('.')[0] + "/";
			IEnumerable<Object> shared = sShared.Where(pair => pair.Key.StartsWith(prefix, StringComparison.Ordinal) && !mAssets.ContainsKey(pair.Key.Substring(prefix.Length))).Select(pair => pair.Value);
			return mAssets.Values.Concat(shared).Where(a => a != null && type.IsInstanceOfType(a)).ToArray();
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
			{
				foreach (Object asset in mAssets.Values.Concat(mPlaceholders.Values))
				{
					if (asset != null)
						DestroyImmediate(asset);
				}
			}
			mAssets.Clear();
			mPlaceholders.Clear();
			sLoadedBundles.Remove(this);
		}
	}
}
