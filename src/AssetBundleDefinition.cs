/*
 * Describes one asset bundle configuration as a list of per-platform settings and decides whether
 * it may be used on a given platform.
 */
using System.Collections.Generic;

[System.Serializable]
public class AssetBundleDefinition
{
    public int                              order;
    public string                           name = string.Empty;
    public List<AssetBundleSettings>        settings = new List<AssetBundleSettings>();

    public AssetBundleDefinition()
    {
        // A new definition starts with one settings entry, which defaults to Android and one
        // requirement.
        name = "New Configuration";
        settings.Add(new AssetBundleSettings());
    }

    public bool IsSupportOnPlatform(UnityEngine.RuntimePlatform platform)
    {
        // Only the first entry that lists the platform decides, and later entries for it are
        // ignored; a platform listed nowhere counts as supported.
        for (int i = 0; i < settings.Count; i++)
        {
            if (settings[i].platforms.Contains(platform))
            {
                return settings[i].IsSupportedOnPlatform(platform);
            }
        }

        return true;
    }
}
