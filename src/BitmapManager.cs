/*
 * Loads the font and distance-map resources for the current locale, then asset-bundle material
 * data, and binds them to materials and CCText components. LoadResourceData must run before
 * LoadAssetBundleData, because the second one reads mCmap and the four distance-map textures that
 * the first one sets. GetCMap turns the locale into a character-map name. That name picks the text
 * fonts and text distance maps, while the number fonts and maps are shared by every locale.
 * SetupMaterial later finds a material by name in the loaded map, then puts that material and its
 * size's font on a text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class BitmapManager {

    /// <summary>
    /// Set by GetFonts inside LoadResourceData and null until then.
    /// </summary>
    public static CCFont smallTextFont { get; private set; }
    public static CCFont bigTextFont { get; private set; }
    public static CCFont bigNumberFont { get; private set; }
    public static CCFont smallNumberFont { get; private set; }
    public static Texture smallTextDistanceMap { get { return mSmallTextDistanceMap; } }
    public static Texture bigTextDistanceMap { get { return mBigTextDistanceMap; } }
    public static Texture smallNumberDistanceMap { get { return mSmallNumberDistanceMap; } }
    public static Texture bigNumberDistanceMap { get { return mBigNumberDistanceMap; } }

    /// <summary>
    /// Stays null until LoadAssetBundleData runs, and GetMaterial and SetupMaterial return early
    /// while it is null.
    /// </summary>
    private static MaterialMap mMatMap = null;
    private static MaterialSettings mSettings = null;
    private static Texture mSmallTextDistanceMap;
    private static Texture mBigTextDistanceMap;
    private static Texture mSmallNumberDistanceMap;
    private static Texture mBigNumberDistanceMap;
    private static string mCmap;
    /// <summary>
    /// LoadAssetBundleData replaces this list rather than filling it, so a reference taken earlier
    /// keeps the old, empty list.
    /// </summary>
    private static List<int> mLineBreakCharacter = new List<int>();

    public static Material GetMaterial(Material material) {
    	if(mMatMap == null || material == null) {
    		return null;
    	}
    	// Matches by name and returns the map's own material, not the argument, so callers get the
    	// instance whose texture AssignMatMap set.
    	var information = mMatMap.Infos.FirstOrDefault(i => i.Material.name == material.name);
    	if(information == null) {
    		return null;
    	}
    	return information.Material;
    }

    public static void SetupMaterial(this CCText text, Material material, bool createInstance = false) {
    	if(mMatMap == null || text == null || material == null) {
    		return;
    	}
    	var information = mMatMap.Infos.FirstOrDefault(i => i.Material.name == material.name);
    	if(information == null) {
    		Debug.LogWarning(material.name + ": no information entry found.");
    		return;
    	}
    	var renderer = text.GetComponent<Renderer>();
    	if(renderer != null) {
    		// A copy lets this renderer change its material without affecting every other user of
    		// the shared map material.
    		if(createInstance) {
    			renderer.material = new Material(information.Material);
    		}
    		else {
    			renderer.sharedMaterial = information.Material;
    		}
    	}
    	else {
    		Debug.LogWarning(material.name + ": no renderer found on target.");
    	}
        // The font is set even when no renderer was found. For T_UNDEFINED the font is left
        // unchanged.
        switch(information.Size) {
        case DistanceMapSize.T_TEXT_SMALL:
            text.Font = BitmapManager.smallTextFont;
            return;
        case DistanceMapSize.T_TEXT_BIG:
            text.Font = BitmapManager.bigTextFont;
            return;
        case DistanceMapSize.T_NUMBER_SMALL:
            text.Font = BitmapManager.smallNumberFont;
            return;
        case DistanceMapSize.T_NUMBER_BIG:
            text.Font = BitmapManager.bigNumberFont;
            return;
        case DistanceMapSize.T_UNDEFINED:
            Debug.LogWarning(material.name + ": size not set up correctly.");
            return;
        }
    }

    public static List<int> GetLineBreakCharacter() {
        return mLineBreakCharacter;
    }

    public static void LoadResourceData() {
    	mCmap = GetCMap();
    	GetDistanceMaps(mCmap, out mSmallTextDistanceMap, out mBigTextDistanceMap, out mSmallNumberDistanceMap, out mBigNumberDistanceMap);
        GetFonts(mCmap);
    }

    public static void LoadAssetBundleData() {
        mMatMap = GetMatMap();
        mSettings = GetSettings();
        mLineBreakCharacter = LoadLineBreakCharacter(mCmap);
        AssignMatMap(mMatMap, mSmallTextDistanceMap, mBigTextDistanceMap, mSmallNumberDistanceMap, mBigNumberDistanceMap);
        AssignSettings(mCmap);
    }

    private static List<int> LoadLineBreakCharacter(string cMap) {
        // Global ids come first, then the ids of every entry whose language equals the cmap name.
        // Duplicates are kept.
        LineBreakCharacter lbc = AssetBundleManager.instance.GetAssetFromBundle<LineBreakCharacter>("data", "LineBreakCharacter");
        List<int> allCharacters = new List<int>();
        allCharacters.AddRange(lbc.globalCharacterInformation);
        for (int i = 0; i < lbc.characterInformation.Count; i++) {
            if (lbc.characterInformation[i].language != cMap) {
                continue;
            }
            allCharacters.AddRange(lbc.characterInformation[i].characterIds);
        }
        return allCharacters;
    }

    private static string GetCMap() {
    	const string defaultCMap = "latin";

    	var languageCode = galrerel.Framework.GetCurrentLocale().LanguageCode;
    	var countryCode = galrerel.Framework.GetCurrentLocale().CountryCode;
    	// For example, language de and country AT give de_AT, which is compared with the
    	// five-character keys below.
    	var code = $"{languageCode}_{countryCode}";

    	TextAsset languageMapping = Resources.Load<TextAsset>("Localization/Config/languagemapping");
    	if(languageMapping == null) {
    		return defaultCMap;
    	}

    	string cMap = defaultCMap;
    	using(System.IO.StringReader reader = new System.IO.StringReader(languageMapping.text)) {
    		// Lines without exactly one '=' are skipped. A five-character key must equal the full
    		// code and stops the scan. Any other key is compared with the language code only and
    		// does not stop the scan, so for de_AT a line de=latin is used unless a later de_AT
    		// line matches.
    		while(reader.Peek() > -1) {
    			string line = reader.ReadLine();
    			string[] split = line.Split('=');
    			if(split.Length != 2) {
    				continue;
    			}
    			if(split[0].Length == 5) {
    				if(split[0].Equals(code)) {
    					cMap = split[1];
    					break;
    				}
    			}
    			else if(split[0].Equals(languageCode)) {
    				cMap = split[1];
    			}
    		}
    	}
    	return cMap;
    }

    private static void GetDistanceMaps(string cmap, out Texture smallDistanceMap, out Texture bigDistanceMap, out Texture smallNumberDistanceMap, out Texture bigNumberDistanceMap) {
        // With cmap latin this loads Localization/DistanceMaps/latin_small. A missing resource
        // yields null, which the cast passes through.
        smallDistanceMap = (Texture)Resources.Load("Localization/DistanceMaps/" + cmap + "_small");
        bigDistanceMap = (Texture)Resources.Load("Localization/DistanceMaps/" + cmap + "_big");
        smallNumberDistanceMap = (Texture)Resources.Load("Localization/DistanceMaps/" + "numbers_small");
        bigNumberDistanceMap = (Texture)Resources.Load("Localization/DistanceMaps/" + "numbers_big");
    }

    private static void GetFonts(string cmap) {
        smallTextFont = (CCFont)Resources.Load("Localization/CCFonts/" + cmap + "_small");
        bigTextFont = (CCFont)Resources.Load("Localization/CCFonts/" + cmap + "_big");
        smallNumberFont = (CCFont)Resources.Load("Localization/CCFonts/" + "numbers_small");
        bigNumberFont = (CCFont)Resources.Load("Localization/CCFonts/" + "numbers_big");
    }

    private static MaterialMap GetMatMap() {
        MaterialMap matMap = AssetBundleManager.instance.GetAssetFromBundle<MaterialMap>("data", "MaterialMap");
    	return matMap;
    }

    private static MaterialSettings GetSettings() {
        MaterialSettings settings = AssetBundleManager.instance.GetAssetFromBundle<MaterialSettings>("data", "MaterialSettings");
        return settings;
    }

    /// <summary>
    /// Writes into the map's material assets themselves, so every renderer sharing one of them sees
    /// the new texture. Entries of any other size keep their texture.
    /// </summary>
    private static void AssignMatMap(MaterialMap matMap, Texture smallDistanceMap, Texture bigDistanceMap, Texture smallNumbersDistanceMap, Texture bigNumbersDistanceMap) {
        List<MaterialInformation> info = matMap.Infos;
        if(info == null) {
            return;
        }
        for(int i = 0; i < info.Count; i++) {
            MaterialInformation m = info[i];
            switch(m.Size) {
            case DistanceMapSize.T_TEXT_SMALL:
                m.Material.mainTexture = smallDistanceMap;
                continue;
            case DistanceMapSize.T_TEXT_BIG:
                m.Material.mainTexture = bigDistanceMap;
                continue;
            case DistanceMapSize.T_NUMBER_SMALL:
                m.Material.mainTexture = smallNumbersDistanceMap;
                continue;
            case DistanceMapSize.T_NUMBER_BIG:
                m.Material.mainTexture = bigNumbersDistanceMap;
                continue;
            }
        }
    }

    private static void AssignSettings(string cmap) {
        foreach(MaterialSetting setting in mSettings.settings) {
            Material material = setting.material;
            // Takes the first language entry equal to the cmap and then the first preset with that
            // name. A material with neither is left untouched.
            string settingsPresetName = setting.settings.FirstOrDefault(s => s.language.Equals(cmap))?.preset;
            if(settingsPresetName == null) {
                continue;
            }
            MaterialSettingsPreset preset = mSettings.presets.FirstOrDefault(p => p.name.Equals(settingsPresetName));
            if(preset == null) {
                continue;
            }
            material.SetFloat(ShaderID.OutlineMin, preset.outlineFadeStart);
            material.SetFloat(ShaderID.OutlineMax, preset.outlineFadeEnd);
            material.SetFloat(ShaderID.MainMin, preset.mainFadeStart);
            material.SetFloat(ShaderID.MainMax, preset.mainFadeEnd);
        }
    }
}
