/*
 * Extends INullableUnityObject with a method that returns HighlightProperties.
 */
using UnityEngine;

public interface IHighlightRequester : INullableUnityObject
{
    HighlightProperties GetHighlightProperties();
}
