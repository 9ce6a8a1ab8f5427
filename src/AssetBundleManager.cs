using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Loads the game's asset bundles from StreamingAssets/AssetBundles/&lt;definition&gt;/. The
/// definitions (quality sets, e.g. by the device's memory) come from the AssetBundleConfiguration
/// in Resources; the chosen one is kept in Config.CurrentAssetBundleDefinition. A bundle whose name
/// ends in "_variants" exists once per bundle type (the environment's look: "default", "winter")
/// as the file &lt;name&gt;.&lt;type&gt;; the others are one file each.
/// </summary>
public class AssetBundleManager
{
	private const string kConfigurationPath = "AssetBundleConfiguration";
	private const string kBundleFolder = "AssetBundles";
	private const string kVariantSuffix = "_variants";

	private static AssetBundleManager sInstance;

	private AssetBundleConfiguration mConfiguration;
	private string mDefinition = string.Empty;
	private string mBundleType = "default";
	private string mBundleFolder;
	private Dictionary<string, AssetBundle> mBundles = new Dictionary<string, AssetBundle>();
	// The bundle type each loaded variant bundle was loaded with.
	private Dictionary<string, string> mLoadedVariants = new Dictionary<string, string>();

	public static AssetBundleManager instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new AssetBundleManager();
			}
			return sInstance;
		}
	}

	/// <summary>
	/// The bundle type that variant bundles are loaded with now.
	/// </summary>
	public string bundleVariant
	{
		get { return mBundleType; }
	}

	private AssetBundleManager()
	{
		mConfiguration = Resources.Load<AssetBundleConfiguration>(kConfigurationPath);
		if (mConfiguration == null)
		{
			// Without a configuration there are no definitions and the bundles lie directly in
			// the bundle folder.
			mConfiguration = ScriptableObject.CreateInstance<AssetBundleConfiguration>();
		}
	}

	public List<AssetBundleDefinition> GetSupportedDefinitions()
	{
		return mConfiguration.GetSupportedDefinitions(Application.platform);
	}

	/// <summary>
	/// Keeps the saved definition if this device still supports it; otherwise takes the supported
	/// definition of the highest order, the richest one that the device can take.
	/// </summary>
	public void AutoDetectDefinition(string savedDefinition)
	{
		List<AssetBundleDefinition> supported = GetSupportedDefinitions();
		AssetBundleDefinition best = null;
		for (int i = 0; i < supported.Count; i++)
		{
			if (supported[i].name == savedDefinition)
			{
				best = supported[i];
				break;
			}
			if (best == null || supported[i].order > best.order)
			{
				best = supported[i];
			}
		}
		SetDefinition(best != null ? best.name : string.Empty);
	}

	public string GetDefinition()
	{
		return mDefinition;
	}

	/// <summary>
	/// Chooses the definition for the next load of the bundles and keeps it for the next start.
	/// </summary>
	public void SetDefinition(string definition)
	{
		mDefinition = definition;
		mBundleFolder = null;
		Config.CurrentAssetBundleDefinition = definition;
	}

	public void SetBundleType(string bundleType)
	{
		mBundleType = bundleType;
	}

	/// <summary>
	/// Finds the folder of the chosen definition; falls back to the bundle folder itself when the
	/// definition has none.
	/// </summary>
	public IEnumerator Initialze()
	{
		ResolveBundleFolder();
		yield break;
	}

	private void ResolveBundleFolder()
	{
		string root = Path.Combine(Application.streamingAssetsPath, kBundleFolder);
		string definitionFolder = Path.Combine(root, mDefinition);
		mBundleFolder = (mDefinition.Length > 0 && Directory.Exists(definitionFolder)) ? definitionFolder : root;
	}

	public AsyncLoadOperation LoadBundle(string bundleName)
	{
		return new AsyncOperation_LoadBundle(bundleName);
	}

	/// <summary>
	/// Unloads every bundle; assets already in use stay alive.
	/// </summary>
	public IEnumerator UnloadBundles()
	{
		foreach (AssetBundle bundle in mBundles.Values)
		{
			bundle.Unload(false);
		}
		mBundles.Clear();
		mLoadedVariants.Clear();
		yield return null;
	}

	/// <summary>
	/// Loads again each variant bundle that was loaded with another bundle type than the current.
	/// </summary>
	public IEnumerator ReloadBundles()
	{
		List<string> changed = new List<string>();
		foreach (KeyValuePair<string, string> loaded in mLoadedVariants)
		{
			if (loaded.Value != mBundleType)
			{
				changed.Add(loaded.Key);
			}
		}
		for (int i = 0; i < changed.Count; i++)
		{
			mBundles[changed[i]].Unload(false);
			mBundles.Remove(changed[i]);
			mLoadedVariants.Remove(changed[i]);
			GetBundle(changed[i]);
			yield return null;
		}
	}

	/// <summary>
	/// True if assets taken from the bundle while variantWhenLoaded was current are of another
	/// variant than the bundle gives now.
	/// </summary>
	public bool BundleChanged(string bundleName, string variantWhenLoaded)
	{
		return IsVariantBundle(bundleName) && variantWhenLoaded != mBundleType;
	}

	/// <summary>
	/// Loads the bundle first if it is not loaded yet; null (with an error logged) if the bundle
	/// or the asset is missing.
	/// </summary>
	public T GetAssetFromBundle<T>(string bundleName, string assetName) where T : Object
	{
		AssetBundle bundle = GetBundle(bundleName);
		if (bundle == null)
		{
			return null;
		}
		T asset = bundle.LoadAsset<T>(assetName);
		if (asset == null)
		{
			Debug.LogError("AssetBundleManager: no " + typeof(T).Name + " \"" + assetName + "\" in bundle " + bundleName);
		}
		return asset;
	}

	public T[] GetAllAssetsFromBundle<T>(string bundleName) where T : Object
	{
		AssetBundle bundle = GetBundle(bundleName);
		if (bundle == null)
		{
			return new T[0];
		}
		return bundle.LoadAllAssets<T>();
	}

	/// <summary>
	/// Gives a shared material of a bundle its texture from another bundle.
	/// </summary>
	public void SetupMaterialReference(string materialBundle, string materialName, string textureBundle, string textureName)
	{
		Material material = GetAssetFromBundle<Material>(materialBundle, materialName);
		if (material != null)
		{
			SetupMaterialReference(material, textureBundle, textureName);
		}
	}

	public void SetupMaterialReference(Material material, string textureBundle, string textureName)
	{
		material.mainTexture = GetAssetFromBundle<Texture2D>(textureBundle, textureName);
	}

	private static bool IsVariantBundle(string bundleName)
	{
		return bundleName.EndsWith(kVariantSuffix);
	}

	private AssetBundle GetBundle(string bundleName)
	{
		AssetBundle bundle;
		if (mBundles.TryGetValue(bundleName, out bundle))
		{
			return bundle;
		}

		if (mBundleFolder == null)
		{
			ResolveBundleFolder();
		}
		bool isVariant = IsVariantBundle(bundleName);
		string path = Path.Combine(mBundleFolder, isVariant ? bundleName + "." + mBundleType : bundleName);
		bundle = AssetBundle.LoadFromFile(path);
		if (bundle == null)
		{
			Debug.LogError("AssetBundleManager: could not load bundle " + path);
			return null;
		}
		mBundles.Add(bundleName, bundle);
		if (isVariant)
		{
			mLoadedVariants.Add(bundleName, mBundleType);
		}
		return bundle;
	}

	/// <summary>
	/// Loads one bundle for the loading sequence.
	/// </summary>
	private class AsyncOperation_LoadBundle : AsyncLoadOperation
	{
		private string mBundleName;

		public AsyncOperation_LoadBundle(string bundleName)
		{
			mBundleName = bundleName;
		}

		public override IEnumerator Update()
		{
			instance.GetBundle(mBundleName);
			progress = 1.0f;
			yield break;
		}
	}
}
