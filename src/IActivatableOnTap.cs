/*
 * Contract for tap targets: a priority, tap-begin and tap-success handlers that take screen
 * position and input method, and a hit-event opt-in.
 */
using UnityEngine;

public interface IActivatableOnTap
{
    int GetPriority();
    bool OnTapBegan(Vector3 screenPosition,ActivateOnTap.ActivatedByInputMethod inputMethod);
    bool OnTapSuccess(Vector3 screenPosition, bool justCleanUpActivatedByInputMethod, ActivateOnTap.ActivatedByInputMethod inputMethod);
    bool ReceiveHitEvents();
}
