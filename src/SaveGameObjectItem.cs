using UnityEngine;

/// <summary>
/// This class needs to implemented by items that want to be saved.
/// </summary>
public class SaveGameObjectItem : SaveGameObject
{
    #region Public Methods

    public override SaveGameObject.SaveType GetObjectType()
    {
        return SaveGameObject.SaveType.kItemObject;
    }

    public override string GetObjectIdentifier()
    {
        // The identifier is the GameObject name, so renaming changes it.
        return name;
    }

    public override bool SafeObject()
    {
        return true;
    }

    #endregion
}
