/*
 * Adds and removes objects of type T, and extends INullableUnityObject.
 */
using UnityEngine;

public interface IObjectHandler<T> : INullableUnityObject
{
    void AddObject(T obj);
    void RemoveObject(T obj);
}
