/*
 * Tracks a press held nearly still on this object, whether by left mouse button, touch or gamepad
 * A button, and shows a ring that fills at the press point before firing a success callback. Begin
 * handlers run the object's filters and the static switch to decide whether the press may count.
 * Update handlers feed movement and time through UpdateInput into UpdateIndicator. Once the hold
 * exceeds Config.LongPressDuration within the drag tolerance, OnLongPress fires. Moving too far
 * fires the cancel callback and stops the press. OnInputEnded fires cancel or input-end and resets
 * the per-press state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LongPressable : IInputModule
{
    /// <summary>
    /// Receives the screen position at which the long press completed.
    /// </summary>
    public delegate void ActivateDelegate(Vector3 screenPos);

    public delegate void FingerLift();

    /// <summary>
    /// Invoked once per press, when the hold passes the duration, with the world point converted
    /// back to screen space.
    /// </summary>
    public LongPressable.ActivateDelegate callbackSuccess;

    /// <summary>
    /// Fired when moving too far, or when input ends before triggering unless the move already
    /// fired it.
    /// </summary>
    public LongPressable.FingerLift callbackCancel;

    /// <summary>
    /// Fired when input ends, and only if the press had already triggered.
    /// </summary>
    public LongPressable.FingerLift callbackInputEnd;

    /// <summary>
    /// Seconds held so far; SetDelay can make it negative.
    /// </summary>
    private float mTimer;

    /// <summary>
    /// Movement summed since the press began, compared against the drag tolerance.
    /// </summary>
    private Vector3 mDelta;

    private CooldownMeshGenerator mIndicator;

    private Vector3 mInputLocation;

    private Camera mCamera;

    /// <summary>
    /// Z value handed to ScreenToWorldPoint when placing the ring.
    /// </summary>
    private float mIndicatorDepth;

    private GameObject mCarrier;

    private bool mTriggered;

    /// <summary>
    /// -1 means no finger is tracked; the first finger to begin is kept until it ends.
    /// </summary>
    private int mTouchId = -1;

    /// <summary>
    /// Time.time of the last UpdateInput from any source, so MouseUpdate skips a frame already
    /// counted and time and movement are not added twice.
    /// </summary>
    private float mLastUpdateTime;

    /// <summary>
    /// Blocks UpdateInput for the rest of the press; cleared only after the input ends.
    /// </summary>
    private bool mLongPressFailed;

    // Set when moving too far has already fired the cancel callback of this press.
    private bool mCancelFired;

    /// <summary>
    /// Multiplies maxMovementDelta; reset to 1 when a press ends, a gamepad press starts or a drag
    /// begins.
    /// </summary>
    public float dragToleranceFactorForNextLongPress = 1f;

    /// <summary>
    /// Static, so switching it off stops long presses on every instance.
    /// </summary>
    private static bool mLongPressActive = true;

    private bool mLongPressAllowed = true;

    private float mScaleFactor;

    private List<ILongPressFilter> mLongPressFilters;

    public static void SetLongpressActive(bool active)
    {
        LongPressable.mLongPressActive = active;
    }

    public override bool WantsToClaim()
    {
        return this.mLongPressAllowed && LongPressable.mLongPressActive;
    }

    /// <summary>
    /// True only while enabled and the object carries a FlockSheep or PlaceableObjectData
    /// component, which give a non-empty hint key.
    /// </summary>
    private bool ShouldShowLongPressHint()
    {
        return base.isActiveAndEnabled && !string.IsNullOrEmpty(this.GetLongPressHint());
    }

    private string GetLongPressHint()
    {
        if (base.GetComponent<FlockSheep>() != null)
        {
            return "T_GAMEPAD_HINT_LONGPRESS_SHEEP";
        }
        if (base.GetComponent<PlaceableObjectData>() != null)
        {
            return "T_GAMEPAD_HINT_LONGPRESS_OBJECT";
        }
        return string.Empty;
    }

    protected override void Start()
    {
        this.Init();
        // Sets priority 700, collects the long-press filters and subscribes to Dragable. It also
        // creates the ring carrier, which starts hidden.
        this.priority = 700;
        this.AddToInputHandler();
        this.mCamera = GlobalGameObjects.UICamera;
        this.mIndicatorDepth = -1f;
        this.mLongPressFilters = new List<ILongPressFilter>();
        // Filters are gathered once here, so filter components added later are never checked.
        MonoBehaviour[] components = base.GetComponents<MonoBehaviour>();
        for (int i = 0; i < components.Length; i++)
        {
            ILongPressFilter filter = components[i] as ILongPressFilter;
            if (filter != null)
            {
                this.mLongPressFilters.Add(filter);
            }
        }
        Dragable dragable = base.GetComponent<Dragable>();
        if (dragable != null)
        {
            // Delegate.Combine keeps any callbacks already attached to the drag.
            dragable.startedDraggingCallback = (Dragable.Dragged)Delegate.Combine(dragable.startedDraggingCallback, new Dragable.Dragged(this.OnDrag));
        }
        GameObject assetFromBundle = AssetBundleManager.instance.GetAssetFromBundle<GameObject>("prefabs", "prefabLongPress");
        this.mCarrier = UnityEngine.Object.Instantiate(assetFromBundle, Constant.Vector3.zero, Constant.Quaternion.identity);
        this.mCarrier.layer = LayerID.UI;
        this.mIndicator = this.mCarrier.GetComponent<CooldownMeshGenerator>();
        this.mIndicator.Init(null);
        // Starts with an empty mesh until IndicateLongPress fills it.
        this.mIndicator.UpdateMesh(0f, 0f);
        this.mIndicator.mTurnDirection = CooldownMeshGenerator.TurnDirection.DirectionClockwise;
        this.mCarrier.SetActive(false);
        this.HandleCarrierScaling();
    }

    /// <summary>
    /// A starting drag aborts the press: the ring hides and mLongPressFailed stops further progress
    /// until input ends.
    /// </summary>
    private void OnDrag()
    {
        this.RemoveIndicator();
        this.mTimer = 0f;
        this.dragToleranceFactorForNextLongPress = 1f;
        this.mTriggered = false;
        this.mLongPressFailed = true;
    }

    public override bool MouseBegin(int mouseBtn)
    {
        if (mouseBtn == 0)
        {
            // Only button 0 counts; the press fails if any filter rejects the cursor position or
            // the static switch is off.
            this.mLongPressFailed = (!this.CheckFilters(Input.mousePosition.x, Input.mousePosition.y) || !LongPressable.mLongPressActive);
        }
        return false;
    }

    public override bool TouchBegin(int fingerId)
    {
        // A second finger is ignored while one is tracked; a finger that cannot be looked up fails
        // the press.
        if (this.mTouchId == -1)
        {
            this.mTouchId = fingerId;
            Touch touch;
            if (Helper.GetTouchByFingerId(fingerId, out touch))
            {
                this.mLongPressFailed = (!this.CheckFilters(touch.position.x, touch.position.y) || !LongPressable.mLongPressActive);
            }
            else
            {
                this.mLongPressFailed = true;
            }
        }
        return false;
    }

    public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
    {
        if (this.mTouchId == fingerId)
        {
            this.OnInputEnded();
            // Cleared after OnInputEnded so the next press starts unblocked.
            this.mLongPressFailed = false;
        }
        return false;
    }

    public override bool MouseEnded(int mouseBtn, bool justCleanUp)
    {
        if (mouseBtn == 0)
        {
            this.OnInputEnded();
            this.mLongPressFailed = false;
        }
        return false;
    }

    public override bool GamePadUpdate(GamePadDevice gamePad, Vector3 movement)
    {
        // Pressing A resets per-press state and reruns the filters at the cursor.
        if (gamePad.GetButtonDown(GamePadButton.kButtonA))
        {
            this.mDelta = Constant.Vector3.zero;
            this.mTimer = 0f;
            this.dragToleranceFactorForNextLongPress = 1f;
            this.mTriggered = false;
            this.mLongPressFailed = (!this.CheckFilters(gamePad.GetCursorScreenPosition(false).x, gamePad.GetCursorScreenPosition(false).y) || !LongPressable.mLongPressActive);
        }
        // Holding either upper shoulder button fails the press.
        if (gamePad.GetButton(GamePadButton.kButtonLeftShoulderUpper) || gamePad.GetButton(GamePadButton.kButtonRightShoulderUpper))
        {
            this.mLongPressFailed = true;
        }
        if (gamePad.GetButton(GamePadButton.kButtonA))
        {
            this.UpdateInput(movement, gamePad.GetCursorScreenPosition(false).x, gamePad.GetCursorScreenPosition(false).y);
        }
        // Releasing A, or pressing B, ends the press.
        if (gamePad.GetButtonUp(GamePadButton.kButtonA) || gamePad.GetButtonDown(GamePadButton.kButtonB))
        {
            this.OnInputEnded();
            this.mLongPressFailed = false;
        }
        // Keeps the ring hidden on every frame the press has failed.
        if (this.mLongPressFailed)
        {
            this.RemoveIndicator();
        }
        return false;
    }

    public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
    {
        if (fingerId == this.mTouchId)
        {
            this.UpdateInput(movement, touch.position.x, touch.position.y);
        }
        return false;
    }

    public override bool MouseUpdate(int btnId, Vector3 movement)
    {
        if (btnId == 0 && Time.time != this.mLastUpdateTime)
        {
            this.UpdateInput(movement, Input.mousePosition.x, Input.mousePosition.y);
        }
        return false;
    }

    private void UpdateInput(Vector3 movement, float screenPosX, float screenPosY)
    {
        // Each call adds one Time.deltaTime, so progress is counted per frame of input and not per
        // wall time.
        if (!this.mLongPressFailed && this.mLongPressAllowed && LongPressable.mLongPressActive)
        {
            this.mLastUpdateTime = Time.time;
            this.mDelta += movement;
            this.mTimer += Time.deltaTime;
            // Converts the screen point with the UI camera so the ring sits under the pointer.
            this.mInputLocation = this.mCamera.ScreenToWorldPoint(new Vector3(screenPosX, screenPosY, this.mIndicatorDepth));
            this.UpdateIndicator();
        }
    }

    /// <summary>
    /// Every filter must accept the point; an empty filter list accepts any point. The vector
    /// passed has z of 0.
    /// </summary>
    private bool CheckFilters(float screenPosX, float screenPosY)
    {
        for (int i = 0; i < this.mLongPressFilters.Count; i++)
        {
            if (!this.mLongPressFilters[i].IsValidLongpressLocation(new Vector3(screenPosX, screenPosY)))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Unregisters from the InputHandler on this object and ends any current press, which may fire
    /// cancel or input-end.
    /// </summary>
    private void OnDisable()
    {
        IInputModuleDispatcher dispatcher = base.GetComponent<InputHandler>() as IInputModuleDispatcher;
        if (dispatcher != null)
        {
            dispatcher.RemoveInputModule(this);
            this.OnInputEnded();
        }
    }

    private void OnDestroy()
    {
        // The static switch outlives instances, so a destroy during scene loading, but not at
        // application quit, turns it back on.
        if (!Config.applicationHasQuit && SceneManager.isLoadingScene)
        {
            LongPressable.mLongPressActive = true;
        }
    }

    private void OnEnable()
    {
        IInputModuleDispatcher dispatcher = base.GetComponent<InputHandler>() as IInputModuleDispatcher;
        if (dispatcher != null)
        {
            dispatcher.AddInputModule(this);
        }
    }

    /// <summary>
    /// At most one callback fires here: cancel if not triggered and not already fired by a move,
    /// input-end only if triggered.
    /// </summary>
    private void OnInputEnded()
    {
        if (this.callbackCancel != null && !this.mTriggered && !this.mCancelFired)
        {
            this.callbackCancel();
        }
        if (this.callbackInputEnd != null && this.mTriggered)
        {
            this.callbackInputEnd();
        }
        this.mDelta = Constant.Vector3.zero;
        this.mTimer = 0f;
        this.dragToleranceFactorForNextLongPress = 1f;
        this.mTriggered = false;
        this.mCancelFired = false;
        // EnableLongpress(false) therefore lasts only until the current press ends.
        this.mLongPressAllowed = true;
        // Does not clear mLongPressFailed; each caller does that afterwards.
        this.mTouchId = -1;
        this.RemoveIndicator();
    }

    private void UpdateIndicator()
    {
        if (this.NotMovedTooMuch())
        {
            // Example: duration 1 s, timer 0.5 gives 0.5 and the ring keeps filling. A negative
            // timer from SetDelay falls below the hidden fraction and shows nothing.
            float percentage = this.mTimer / Config.LongPressDuration;
            if (percentage <= 1f)
            {
                this.IndicateLongPress(percentage);
                this.HandleCarrierScaling();
                this.PlaceCarrier(this.mInputLocation);
            }
            else if (!this.mTriggered)
            {
                this.OnLongPress();
            }
        }
        else
        {
            // Cancel fires here once; OnInputEnded then skips it for this press.
            if (this.callbackCancel != null)
            {
                this.callbackCancel();
                this.mCancelFired = true;
            }
            this.mLongPressFailed = true;
            this.RemoveIndicator();
        }
    }

    private bool NotMovedTooMuch()
    {
        // Compares squared lengths. Example: height 1080 and density 1 give 108 and a squared
        // limit of 11664; a delta of (60, 90) gives 11700 and counts as too far.
        float tolerance = LongPressable.maxMovementDelta * this.dragToleranceFactorForNextLongPress;
        return this.mDelta.sqrMagnitude < tolerance * tolerance;
    }

    public static float maxMovementDelta
    {
        get
        {
            // Tolerance is 10% of screen height in pixels, scaled by density.
            return (float)Screen.height * 0.1f * ScreenData.densityScale;
        }
    }

    private void OnLongPress()
    {
        this.mTriggered = true;
        if (this.callbackSuccess != null)
        {
            // Converts the stored world point back to screen coordinates for the callback.
            this.callbackSuccess(this.mCamera.WorldToScreenPoint(this.mInputLocation));
        }
        this.RemoveIndicator();
    }

    private void RemoveIndicator()
    {
        if (this.mCarrier != null && this.mCarrier.activeSelf)
        {
            this.mCarrier.SetActive(false);
        }
    }

    /// <summary>
    /// Sizes the ring to 2 cm on screen. Example: dpi 254 gives 100 px/cm and 200 px; with a 1000
    /// px camera and orthographicSize 5, that is 2 world units. Bounds of 1 at scale 0.5 give scale
    /// 1.
    /// </summary>
    private void HandleCarrierScaling()
    {
        // Inactive carriers are skipped, so scaling waits until the ring is shown.
        if (this.mCarrier.activeSelf)
        {
            float pixelsPerCm = ScreenData.dpi / 2.54f;
            float ringSizeCm = 2f;
            float cameraPixelHeight = (float)this.mCamera.pixelHeight;
            float ringWorldHeight = pixelsPerCm * ringSizeCm / cameraPixelHeight * this.mCamera.orthographicSize * 2f;
            this.mScaleFactor = this.mCarrier.transform.localScale.y * (ringWorldHeight / this.mCarrier.GetComponent<Renderer>().bounds.size.y);
            // Writes the same value to all three axes.
            this.mCarrier.transform.localScale = new Vector3(this.mScaleFactor, this.mScaleFactor, this.mScaleFactor);
        }
    }

    private void PlaceCarrier(Vector3 inputLocation)
    {
        if (this.mCarrier != null)
        {
            this.mCarrier.transform.position = inputLocation;
        }
    }

    private void IndicateLongPress(float percentage)
    {
        // The first 0.25 s shows no ring.
        float hiddenDuration = 0.25f;
        float hiddenFraction = hiddenDuration / Config.LongPressDuration;
        if (percentage < hiddenFraction)
        {
            return;
        }
        if (!this.mCarrier.activeSelf)
        {
            this.mCarrier.SetActive(true);
        }
        // Remaps the rest to 0..1. Example: duration 1, percentage 0.625 gives (0.625 - 0.25) /
        // 0.75 = 0.5; the first UpdateMesh argument falls to 0, the second reaches 1 in the first
        // fifth.
        percentage = (percentage - hiddenFraction) / (1f - hiddenFraction);
        this.mIndicator.UpdateMesh(1f - percentage, Mathf.Clamp01(percentage * 5f));
        // Mirrors the carrier's x sign to this object's; Mathf.Sign returns 1 for zero, so zero
        // counts as positive.
        if (Mathf.Sign(base.transform.localScale.x) == -1f)
        {
            Vector3 carrierScale = this.mCarrier.transform.localScale;
            if (carrierScale.x > 0f)
            {
                carrierScale.x *= -1f;
                this.mCarrier.transform.localScale = carrierScale;
            }
        }
        else if (Mathf.Sign(base.transform.localScale.x) == 1f)
        {
            Vector3 carrierScale = this.mCarrier.transform.localScale;
            if (carrierScale.x < 0f)
            {
                carrierScale.x *= -1f;
                this.mCarrier.transform.localScale = carrierScale;
            }
        }
    }

    public void EnableLongpress(bool enable)
    {
        this.mLongPressAllowed = enable;
    }

    /// <summary>
    /// Negative start time: with delay 0.5 and duration 1 the hold must last 1.5 s.
    /// </summary>
    public void SetDelay(float delay)
    {
        this.mTimer = -delay;
    }
}
