/*
 * Base for saveable components, each reporting a save category, an identifier and whether it
 * should be saved.
 */
using UnityEngine;

public abstract class SaveGameObject : MonoBehaviour
{
    #region Save Type

    public enum SaveType
    {
        kPoolObject = 0,
        kManagerObject = 1,
        kItemObject = 2,
        kOther = 3
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// -1 means no ID; any value from 0 up counts as one.
    /// </summary>
    public long uniqueId = -1;

    public bool hasUniqueId
    {
        get
        {
            return uniqueId >= 0;
        }
    }

    public abstract SaveGameObject.SaveType GetObjectType();

    public abstract string GetObjectIdentifier();

    public abstract bool SafeObject();

    #endregion
}
