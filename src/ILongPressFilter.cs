/*
 * Decides whether a screen position is a valid place for a long press.
 */
using UnityEngine;

public interface ILongPressFilter
{
    bool IsValidLongpressLocation(Vector3 screenPosition);
}
