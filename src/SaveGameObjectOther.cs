/*
 * Saveable component of the kOther category, identified by its game object's name and always
 * marked for saving.
 */
using UnityEngine;

public class SaveGameObjectOther : SaveGameObject
{
    #region Public Methods

    /// <summary>
    /// Other objects are saved via <see cref="SaveGameManager.SPECIFIC_CLASS_TYPES"/>.
    /// </summary>
    public override SaveGameObject.SaveType GetObjectType()
    {
        return SaveGameObject.SaveType.kOther;
    }

    public override string GetObjectIdentifier()
    {
        return name;
    }

    public override bool SafeObject()
    {
        return true;
    }

    #endregion
}
