/*
 * Input for a swing: taps through ActivateOnTap and gamepad input push the swing through its
 * SwingController. Inputs are released when the swing becomes vacant or the back button is
 * pressed. Start registers with ActivateOnTap and subscribes to the swing's OnToyFree event, and
 * OnDestroy undoes both. Long press is turned off while A is held on a swing that cannot be used
 * here, and turned back on when the swing becomes free.
 */
using System;
using UnityEngine;

public class SwingInputModule : IInputModule, Highlightable, IActivatableOnTap {

    SwingController mSwing;
    ModularInputHandler mInputHandler;
    LongPressable mLongPressable;
    /// <summary>
    /// True until the first frame of a held direction or A press, so only that frame passes true to
    /// OnTapped.
    /// </summary>
    private bool newControllerInput = true;

    protected override void Start() {
        base.Start();

        mInputHandler = GetComponent<ModularInputHandler>();
        mSwing = GetComponent<SwingController>();
        ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();
        if (activateOnTap != null) {
            activateOnTap.RegisterActivatable(this);
        }
        mSwing.OnToyFree += new Toy.ToyDelegate(OnSwingBecameVacant);
        LongPressable longpressable = GetComponent<LongPressable>();
        if (longpressable != null) {
            mLongPressable = longpressable;
        }
    }

    void OnDestroy() {
        ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();
        if (activateOnTap != null) {
            activateOnTap.UnregisterActivatable(this);
        }
        if (mSwing != null) {
            // A new delegate for the same method and target compares equal, so this removes the
            // handler added in Start.
            mSwing.OnToyFree -= new Toy.ToyDelegate(OnSwingBecameVacant);
        }
    }

    public override bool WantsToClaim() {
        return true;
    }

    void OnTapped(Vector3 screenPosition) {
        mSwing.OnTapped(true);
    }

    /// <summary>
    /// Highlightable
    /// </summary>
    /// <returns>Returns the Mask for the highlight</returns>
    public int GetHighlightMask() { return HighlightProperties.HIGHLIGHT_PROPS; }



    public override bool GamePadUpdate(GamePadDevice gamePad, Vector3 movement) {
        base.GamePadUpdate(gamePad, movement);

        if (gamePad.GetButton(GamePadButton.kButtonA) && !mSwing.CanBeUsed(transform.position) && mLongPressable != null) {
            mLongPressable.EnableLongpress(false);
        }

        // Sign of the combined D-pad and stick X, plus one while A is held; stick left with A held
        // gives -1 + 1 = 0, so there is no push.
        int sign = Math.Sign(gamePad.GetAxis(GamePadAxis.kAxisDPadX) + gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogX));
        sign += gamePad.GetButton(GamePadButton.kButtonA) ? 1 : 0;

        // Each frame with input calls OnTapped, and newControllerInput is reset only after input
        // stops.
        if (sign != 0) {
            mSwing.OnTapped(newControllerInput);
            if (newControllerInput) {
                newControllerInput = false;
            }
        } else {
            newControllerInput = true;
        }

        return false;
    }

    /// <summary>
    /// Leaves swing control: clears the mode, removes the cursor from the claimed gamepad if there
    /// is one (-1 means none), and releases all inputs.
    /// </summary>
    public override void OnBackButtonPressed() {
        mInputHandler.inputMode = ModularInputHandler.InputMode.kModeNone;
        int index = mInputHandler.GetClaimedGamepadIndex();
        if (index != -1) {
            GamePadController.GetGamePad(index).SetCursorOver(null);
        }
        mInputHandler.ReleaseAllInputs(false);
    }

    /// <summary>
    /// Handler for the swing's OnToyFree event.
    /// </summary>
    void OnSwingBecameVacant() {
        if (mLongPressable != null) {
            mLongPressable.EnableLongpress(true);
        }

        mInputHandler.ReleaseAllInputs(false);
    }

    public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod) {
        return false;
    }

    public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod) {
        // Tap ends that are only cleanup are ignored.
        if (!justCleanUp) {
            OnTapped(screenPosition);
        }
        return false;
    }

    public int GetPriority() {
        return 0;
    }

    public bool ReceiveHitEvents() {
        return false;
    }
}
