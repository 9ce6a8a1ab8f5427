/*
 * Groups the platforms that a list of asset bundle requirements applies to; AssetBundleDefinition
 * selects an entry by platform, then this class checks its requirements.
 */
using System.Collections.Generic;

[System.Serializable]
public class AssetBundleSettings
{
    public List<UnityEngine.RuntimePlatform>    platforms = new List<UnityEngine.RuntimePlatform>();
    public List<AssetBundleRequirement>         requirements = new List<AssetBundleRequirement>();



    public AssetBundleSettings()
    {
        // Defaults to Android with one kMinRAM requirement of "0".
        platforms.Add(UnityEngine.RuntimePlatform.Android);
        requirements.Add(new AssetBundleRequirement());
    }

    public bool IsSupportedOnPlatform(UnityEngine.RuntimePlatform platform)
    {
        // Every requirement must pass, and an empty list counts as supported; the platform
        // argument is not read because the caller has already matched it.
        bool isSupported = true;

        for (int i = 0; i < requirements.Count; i++)
        {
            // &= keeps evaluating after a failure, but the result stays false.
            isSupported &= requirements[i].IsSupported();
        }

        return isSupported;
    }
}
