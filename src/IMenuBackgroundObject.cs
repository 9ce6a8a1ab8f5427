/*
 * Menu background object hooks for created, activate and deactivate, plus access to its
 * GameObject.
 */
using UnityEngine;

public interface IMenuBackgroundObject : INullableUnityObject
{
    void CreatedBackgroundObject();
    void ActivateBackgroundObject();
    void DeactivateBackgroundObject();
    GameObject GetGameObject();
}
