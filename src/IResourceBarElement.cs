/*
 * Resource bar element with activation, checks for being active and belonging to the current
 * popup, a sort order and an input handler.
 */
using UnityEngine;

public interface IResourceBarElement
{
    void ActivateElement();
    bool BelongsToCurrentPopup();
    bool IsActive();
    int GetOrder();
    InputHandler GetInputHandler();
}
