using System.Linq;
using UnityEngine;


public abstract class SaveGameObjectPool : SaveGameObject
{
    #region Public Methods

    public ObjectPool.ObjectType type;

    public int variation;

    public bool save;

    public bool isDirty;

    private bool mIsInitialized = false;

    public bool isInitialized
    {
        get
        {
            return mIsInitialized;
        }
    }

    #endregion

    #region Implementation SaveGameObject

    public override SaveGameObject.SaveType GetObjectType()
    {
        return SaveGameObject.SaveType.kPoolObject;
    }

    public override string GetObjectIdentifier()
    {
        // The identifier is type and variation joined by ";". Objects of the same type and
        // variation share it.
        return string.Format("{0};{1}", type, variation);
    }

    public override bool SafeObject()
    {
        // Unlike the other save objects, pool objects are saved only when save is set.
        return save;
    }

    public void SetInitialized()
    {
        mIsInitialized = true;
    }

    /// <summary>
    /// Returns a gameobject by a specific unique ID.
    /// </summary>
    /// <param name="id">Unique ID identifying a gameobject.</param>
    /// <returns>GameObject with <see cref="SaveGameObject.uniqueId"/> equal to the given ID. If there is no gameobject with the ID null is returned.</returns>
    public static GameObject GetGameObjectByUniqueId(long id)
    {
        // Every call scans the active objects and searches only those with an id. The first match
        // is returned.
        SaveGameObjectPool[] saveGameObjects = GameObject.FindObjectsOfType<SaveGameObjectPool>().Where(x => x.hasUniqueId).ToArray();

        for ( int i = 0; i < saveGameObjects.Length; ++i )
        {
            if ( saveGameObjects[i].uniqueId == id )
            {
                return saveGameObjects[i].gameObject;
            }
        }

        return null;
    }

    #endregion
}
