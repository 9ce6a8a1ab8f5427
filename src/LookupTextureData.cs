/*
 * Stores the texture, pixel size and sprite-name-to-UV list for one named lookup texture, and
 * answers UV queries by a linear search over that list. Initialize empties everything except the
 * name and bundle type.
 */
using UnityEngine;
using System.Collections.Generic;

public class LookupTextureData : ScriptableObject
{
    /// <summary>
    /// Serializable so the entries are saved with the asset and show in the inspector.
    /// </summary>
    [System.Serializable]
    public class NameToUv
    {
        public string name;
        public Vector2 uv;

        public NameToUv(string _name, Vector2 _uv)
        {
            name = _name;
            uv = _uv;
        }

        /// <summary>
        /// Exact, case-sensitive string comparison.
        /// </summary>
        public bool IsName(string _name)
        {
            return name == _name;
        }
    }

    /// <summary>
    /// This field hides the name inherited from UnityEngine.Object. IsName and the warning below
    /// use this serialized value, not the asset's object name.
    /// </summary>
    public string name;
    public string assetBundleType;
    public Texture2D texture;
    public Vector2 pixelSize;
    public List<NameToUv> data;
    public string pathToSpritesheet;

    /// <summary>
    /// Gives the asset its name and bundle type, with no texture, zero pixel size, an empty entry
    /// list and an empty spritesheet path.
    /// </summary>
    public void Initialize(string _name, string _assetBundleType)
    {
        name = _name;
        assetBundleType = _assetBundleType;
        texture = null;
        pixelSize = Constant.Vector2.zero;
        data = new List<NameToUv>();
        pathToSpritesheet = string.Empty;
    }

    public bool IsName(string _name)
    {
        return name == _name;
    }

    public Vector2 GetUvForSprite(string spriteName)
    {
        // The first matching entry wins, so any later entry with the same sprite name is never
        // returned.
        for (int i = 0; i < data.Count; i++)
        {
            if(data[i].IsName(spriteName))
            {
                return data[i].uv;
            }
        }

        // A missing sprite logs a warning and yields (0,0). Callers get a value back, not an
        // exception.
        Debug.LogWarning("Couldn't find Sprite \"" + spriteName + "\" in object: " + name + "!");
        return Constant.Vector2.zero;
    }
}
