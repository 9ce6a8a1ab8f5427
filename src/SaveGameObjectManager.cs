using UnityEngine;

/// <summary>
/// This class needs to implemented by managers that want to be saved.
/// </summary>
public class SaveGameObjectManager : SaveGameObject
{
    #region Public Methods

    public override SaveGameObject.SaveType GetObjectType()
    {
        return SaveGameObject.SaveType.kManagerObject;
    }

    public override string GetObjectIdentifier()
    {
        // The identifier is the GameObject name, so renaming the object changes it.
        return name;
    }

    public override bool SafeObject()
    {
        return true;
    }

    #endregion
}
