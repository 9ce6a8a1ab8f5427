/*
 * Input module for a popup bubble that closes the popup when a press ends. It times each press
 * from begin to end for subclasses, and releasing A on a gamepad also ends it.
 */
using UnityEngine;

public class SpeechbubbleModule : IInputModule {

    public Popup popup;
    protected float mInputTime;

    protected override void Start() {
        base.Start();

        priority = 800;
    }

    public override bool WantsToClaim() {
        return true;
    }

    void InputBegin() {
        mInputTime = 0f;
    }

    /// <summary>
    /// Counts frame time rather than movement, so mInputTime is the hold length in seconds.
    /// </summary>
    void InputUpdate(Vector3 movement) {
        mInputTime += Time.deltaTime;
    }

    /// <summary>
    /// Virtual so a subclass can decide by hold length; the base closes the popup on any release
    /// and reports it handled.
    /// </summary>
    protected virtual bool InputEnd(ActivateOnTap.ActivatedByInputMethod inputMethod) {
        popup.ClosePopup();
        return true;
    }

    public override bool MouseBegin(int mouseBtn) {
        InputBegin();
        return false;
    }

    /// <summary>
    /// Moves are always reported as handled.
    /// </summary>
    public override bool MouseUpdate(int btnId, Vector3 movement) {
        InputUpdate(movement);
        return true;
    }

    public override bool MouseEnded(int mouseBtn, bool justCleanUp) {
        return InputEnd(ActivateOnTap.ActivatedByInputMethod.kMouse);
    }

    public override bool TouchBegin(int fingerId) {
        InputBegin();
        return false;
    }

    public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch) {
        InputUpdate(movement);
        return true;
    }

    public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp) {
        return InputEnd(ActivateOnTap.ActivatedByInputMethod.kTouch);
    }

    public override bool GamePadUpdate(GamePadDevice gamePad, Vector3 movement) {
        if (gamePad.GetButtonUp(GamePadButton.kButtonA)) {
            return InputEnd(ActivateOnTap.ActivatedByInputMethod.kGamePad);
        }

        return false;
    }
}
