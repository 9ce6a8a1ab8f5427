/*
 * Loads every LookupTextureData asset from the "lookuptexturedata" bundle and serves them by name.
 * It returns sprite UVs and pushes a data set's texture and pixel width into materials. Materials
 * passed to InitializeMaterial are remembered with their data name, and their setup is reapplied
 * whenever the application regains focus. GetInstance finds the single scene instance and loads
 * its data on first use; Reset drops it so the next call does both again.
 */
using UnityEngine;
using System.Collections.Generic;

public class LookupTextureManager : MonoBehaviour
{
    /// <summary>
    /// Filled only by Initialize, which only GetInstance calls. The instance methods therefore
    /// expect to be reached through GetInstance.
    /// </summary>
    private LookupTextureData[] mLookupTextureData;

    /// <summary>
    /// Every material registered so far, mapped to the data name it was set up with. Entries are
    /// never removed.
    /// </summary>
    private Dictionary<Material, string> mInitializedMaterials = new Dictionary<Material, string>();

    public float clippingOffset = 1f;

    private static LookupTextureManager mInstance = null;

    public static LookupTextureManager GetInstance()
    {
        if (mInstance == null)
        {
            mInstance = FindObjectOfType<LookupTextureManager>();
            mInstance.Initialize();
        }
        return mInstance;
    }

    private void Initialize()
    {
        mLookupTextureData = AssetBundleManager.instance.GetAllAssetsFromBundle<LookupTextureData>("lookuptexturedata");
    }

    /// <summary>
    /// Returns UVs from the first data set whose name matches. An unknown object name logs a
    /// warning here and returns (0,0). A known object with an unknown sprite gets the data set's
    /// own warning and (0,0).
    /// </summary>
    public Vector2 GetUv(string objectName, string spriteName)
    {
        for (int i = 0; i < mLookupTextureData.Length; i++)
        {
            if (mLookupTextureData[i].IsName(objectName))
            {
                return mLookupTextureData[i].GetUvForSprite(spriteName);
            }
        }

        Debug.LogWarning("Could't find uv for object: " + objectName + "!");
        return Constant.Vector2.zero;
    }

    public void InitializeMaterial(Material material, string objectName)
    {
        // A material that is already registered is skipped, even when a different object name is
        // passed, so its first name stays in effect.
        if (!mInitializedMaterials.ContainsKey(material))
        {
            mInitializedMaterials.Add(material, objectName);
            SetupMaterial(material, objectName);
        }
    }

    private void SetupMaterial(Material material, string objectName)
    {
        // The loop has no break, so if several data sets share a name, the last one's texture and
        // width are applied. With no match, the material is left unchanged.
        for (int i = 0; i < mLookupTextureData.Length; i++)
        {
            if (mLookupTextureData[i].IsName(objectName))
            {
                material.SetTexture(ShaderID.LookupTex, mLookupTextureData[i].texture);
                // Only the x component of pixelSize is sent to the shader.
                material.SetFloat(ShaderID.PixelSizeX, mLookupTextureData[i].pixelSize.x);
            }
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        // On regaining focus, reapplies the lookup texture and pixel width to every registered
        // material.
        if (focus)
        {
            foreach (KeyValuePair<Material, string> pair in mInitializedMaterials)
            {
                SetupMaterial(pair.Key, pair.Value);
            }
        }
    }

    public static void Reset()
    {
        // The next GetInstance finds a scene instance again and reloads the data. It also starts
        // from that instance's own, separate material dictionary.
        mInstance = null;
    }
}
