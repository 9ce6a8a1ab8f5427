/*
 * Routes pointer input to a toy while a StateUseToy has activated the module. A press claims
 * kModeSheepToy and net movement is tracked in world space. A drag past 1.25 units hands input
 * back to sheep movement and deactivates the module, while a short press counts as a tap passed to
 * the toy state. While active it reports mouse and touch moves as handled.
 */
using UnityEngine;

public class SheepToyModule : IInputModule {

    bool mActive;
    ModularInputHandler mInputHandler;
    StateUseToy mToyState;
    float mInputTime;
    Vector3 mDelta = Vector3.zero;
    Vector3 mLastInputPosition = Vector3.zero;

    protected override void Start() {
        base.Start();

        priority = 800;

        mInputHandler = GetComponent<ModularInputHandler>();
    }

    /// <summary>
    /// Stores the state that receives taps; before this, presses are timed but nothing is claimed.
    /// </summary>
    public void Activate(StateUseToy toyState) {
        mActive = true;
        mToyState = toyState;
    }

    public void Deactivate(bool canceled = false) {
        mActive = false;
        mToyState = null;
    }

    void InputBegin(Vector3 screenPosition) {

        if (mActive) {
            mInputHandler.inputMode = ModularInputHandler.InputMode.kModeSheepToy;
        }

        mInputTime = 0f;
        mDelta = Vector3.zero;

        mLastInputPosition = GetWorldPosition(screenPosition);
    }

    void InputUpdate(Vector3 screenPosition) {

        if (mActive) {

            Vector3 currentWorldPos = GetWorldPosition(screenPosition);
            mInputTime += Time.deltaTime;
            // Summing frame-to-frame displacements gives the net movement since the press, so a
            // drag out and back cancels.
            mDelta += currentWorldPos - mLastInputPosition;
            mLastInputPosition = currentWorldPos;

            // Net drag beyond 1.25 world units ends toy control.
            if (mDelta.magnitude > 1.25f) {
                mInputHandler.inputMode = ModularInputHandler.InputMode.kModeSheepMove;
                Deactivate(true);
            }
        }
    }

    /// <summary>
    /// Scales the pointer ray so its z step equals the camera's distance to z = 0, then adds that
    /// to the ray origin.
    /// </summary>
    Vector3 GetWorldPosition(Vector3 screenPosition) {
        Ray pointer = Camera.main.ScreenPointToRay(screenPosition);
        float distance = -Camera.main.transform.position.z / pointer.direction.z;
        return pointer.origin + pointer.direction * distance;
    }

    bool InputEnd(ActivateOnTap.ActivatedByInputMethod inputMethod) {

        // Only a short press while active counts as a tap, and returning true marks the release
        // handled; the toy gets the current mouse position for either input method.
        if (mActive && mInputTime < Config.TapDuration) {
            if (mToyState != null) {
                mToyState.Tapped(Input.mousePosition, inputMethod);
            }
            return true;
        }
        return false;
    }

    public override bool MouseBegin(int mouseBtn) {
        InputBegin(Input.mousePosition);

        return false;
    }

    public override bool MouseUpdate(int btnId, Vector3 movement) {
        InputUpdate(Input.mousePosition);
        return mActive;
    }

    public override bool MouseEnded(int mouseBtn, bool justCleanUp) {
        return InputEnd(ActivateOnTap.ActivatedByInputMethod.kMouse);
    }

    public override bool TouchBegin(int fingerId) {
        Touch t;
        if (Helper.GetTouchByFingerId(fingerId, out t)) {
            InputBegin(t.position);
        }

        return false;
    }

    public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch) {
        InputUpdate(touch.position);
        return mActive;
    }

    public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp) {
        return InputEnd(ActivateOnTap.ActivatedByInputMethod.kTouch);
    }
}
