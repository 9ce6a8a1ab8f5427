/*
 * Stores a list of bundle definitions as a Unity ScriptableObject asset and answers two lookups
 * over it: which definitions a given platform supports, and which definition has a given name.
 */
using UnityEngine;
public class AssetBundleConfiguration : ScriptableObject
{
    public System
              .Collections
              .Generic
              .List<AssetBundleDefinition> definitions = new System.Collections.Generic.List<AssetBundleDefinition>();
    /// <summary>
    /// Builds a fresh list on each call, in list order; it is empty when nothing matches.
    /// </summary>
    public System
              .Collections
              .Generic
              .List<AssetBundleDefinition> GetSupportedDefinitions(RuntimePlatform platform)
    {
        System.Collections.Generic.List<AssetBundleDefinition> result = new System.Collections.Generic.List<AssetBundleDefinition>();
        for (int i = 0; i < definitions.Count; i++)
        {
            if (definitions[i].IsSupportOnPlatform(platform))
            {
                result.Add(definitions[i]);
            }
        }
        return result;
    }
    /// <summary>
    /// On duplicate names the earliest entry wins; null means no match.
    /// </summary>
    public AssetBundleDefinition GetDefinition(string name)
    {
        for (int i = 0; i < definitions.Count; i++)
        {
            if (definitions[i].name == name)
            {
                return definitions[i];
            }
        }
        return null;
    }
}
