/*
 * Passes taps on a sledge to its SledgeController through ActivateOnTap. It registers with that
 * component in Start and unregisters in OnDestroy, each time only if the component exists.
 */
using UnityEngine;

public class SledgeInputModule : IInputModule, IActivatableOnTap {

    SledgeController mSledge;

    protected override void Start()  {
        base.Start();

        mSledge = GetComponent<SledgeController>();
        ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();
        if (activateOnTap != null) {
            activateOnTap.RegisterActivatable(this);
        }
    }

    void OnDestroy() {
        ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();
        if (activateOnTap != null) {
            activateOnTap.UnregisterActivatable(this);
        }
    }

    public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod) {
        return false;
    }

    /// <summary>
    /// The cleanup flag is not checked, so each call reaches the sledge; false is returned.
    /// </summary>
    public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUpActivatedByInputMethod, ActivateOnTap.ActivatedByInputMethod inputMethod) {
        mSledge.OnTapped();
        return false;
    }

    public int GetPriority() {
        return 0;
    }

    public bool ReceiveHitEvents() {
        return false;
    }
}
