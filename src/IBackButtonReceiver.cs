/*
 * Contract for objects that handle a back-button press and give a priority for it.
 */
using UnityEngine;

public interface IBackButtonReceiver : INullableUnityObject
{
    void OnBackButtonPressed();
    int GetBackButtonPriority();
}
