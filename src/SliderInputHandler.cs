/*
 * Drives a Slider from pointer and gamepad input. Touch and mouse map the pointer's screen x onto
 * the collider's span as seen by the UI camera. The gamepad moves the value at a rate set by the
 * horizontal axes. Press and release bounce the thumb scale through the mAction coroutine, and
 * update and end events are passed on to the slider's OnInputUpdate and OnInputEnded.
 * HitControllerInput takes the gamepad claim over from its current holder, and the back button
 * returns it.
 */
using UnityEngine;
using System.Collections;

public class SliderInputHandler : UIInputModule
{
    struct MoveDelta
    {
        public Vector3 vector;
        public float time;
    };

    private ModularInputHandler mInputHandler;
    private Slider mSlider;
    private BoxCollider mCollider;
    private InputHandler mClaimee;
    /// <summary>
    /// The thumb's resting scale, read in Start; Bounce always scales relative to this value and
    /// never to the current scale.
    /// </summary>
    private Vector3 mDefaultScale;
    /// <summary>
    /// Horizontal offset, in pixels, between the pointer and the thumb center at mouse-down; it is
    /// 0 when the press missed the thumb.
    /// </summary>
    private float mStartPosition;

    /// <summary>
    /// True between GamePadBegin and GamePadEnd.
    /// </summary>
    public bool inputIsGamePad = false;

    protected IEnumerator mAction;

    public float HEIGHT_CHANGE_MIN = 10.0f;

    public float DEPTH_CHANGE_MAX = 20.0f;

    public float minHeightOnDrag = 0.8f;

    public float fingerOffset = 1.5f;

    public Vector3 touchPosition = Constant.Vector3.zero;    

    protected override void Start()
    {
        base.Start();
        mInputHandler = GetComponent<ModularInputHandler>();
        // Takes the priority from ModularInputHandler, which replaces the 300 assigned in Init if
        // Init has already run.
        priority = (int)mInputHandler.GetPriority();
        mSlider = GetComponent<Slider>();
        mCollider = GetComponent<BoxCollider>();
        mDefaultScale = mSlider.GetThumbScale();
        releaseGamepadOnAButtonRelease = false;
    }

    protected override void Init()
    {
        base.Init();
        priority = 300;
    }

    IEnumerator Bounce(bool up)
    {
        float timer = 0.0f;
        float duration = 0.1f;
        float bounciness = 0.2f;
        Vector3 targetScale = Constant.Vector3.zero;
        // Eases over 0.1 s toward 1.2 times the resting thumb scale, or back to it, with a sine
        // curve.
        Vector3 currentScale = mSlider.GetThumbScale();
        if (up)
        {
            targetScale = mDefaultScale*(1.0f+bounciness);
        }
        else
        {
            targetScale = mDefaultScale;
        }

        while (timer < duration)
        {
            timer += RealTimesystem.RealDeltaTime;
            mSlider.SetThumbScale(Vector3.Lerp(currentScale, targetScale, Mathf.Sin(Mathf.PI * (timer / duration) * 0.5f)));

            yield return null;
        }
        mSlider.SetThumbScale(targetScale);
        mAction = null;
    }

    public override bool TouchBegin(int fingerId)
    {
        Touch t;
        if (Helper.GetTouchByFingerId(fingerId, out t))
        {
            Vector3 touch = new Vector3(t.position.x, t.position.y, 0);
            // Maps the touch x linearly onto the collider's left and right edges in screen space;
            // e.g. edges at 100 and 500 px with a touch at 300 give 0.5.
            float newValue = (touch.x - GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.min).x) / (GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.max).x - GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.min).x);
            mSlider.SetValue(newValue);

            // Stops a bounce still running so that two coroutines never drive the thumb scale at
            // once.
            if (mAction != null)
            {
                StopCoroutine(mAction);
            }
            mAction = Bounce(true);
            StartCoroutine(mAction);

            return InputBegin(touch);
        }
        return false;
    }

    public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
    {
        if (mAction != null)
        {
            StopCoroutine(mAction);
        }
        mAction = Bounce(false);
        StartCoroutine(mAction);

        return InputEnd(t.position, justCleanUp);
    }

    public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
    {
        float newValue = (touch.position.x - GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.min).x) / (GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.max).x - GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.min).x);
        mSlider.SetValue(newValue);

        return InputUpdate(movement, new Vector3(touch.position.x, touch.position.y, 0), InputHandler.InputHeightMode.kModeDynamic);
    }

    public override bool MouseBegin(int buttonNumber)
    {
        // Recorded before the drag starts so that MouseUpdate keeps the grab point under the
        // cursor.
        mStartPosition = ThumbHit();
        
        if (mAction != null)
        {
            StopCoroutine(mAction);
        }
        mAction = Bounce(true);
        StartCoroutine(mAction);

        return InputBegin(Input.mousePosition);
    }

    public override bool MouseEnded(int mouseBtn, bool justCleanUp)
    {
        if (mAction != null)
        {
            StopCoroutine(mAction);
        }
        mAction = Bounce(false);
        StartCoroutine(mAction);

        return InputEnd(Input.mousePosition, justCleanUp);
    }

    public override bool MouseUpdate(int mouseBtn, Vector3 movement)
    {
        // Half the thumb's width in screen pixels: the projected extents minus the projected
        // origin.
        float thumbOffset = GlobalGameObjects.UICamera.WorldToScreenPoint(mSlider.GetThumbColliderBounds().extents).x - GlobalGameObjects.UICamera.WorldToScreenPoint(Constant.Vector3.zero).x;
        // Narrows the track by half a thumb at each end and subtracts the grab offset; e.g. edges
        // 100 and 500, thumbOffset 20, mStartPosition 0 and the mouse at 300 give (300 - 120) /
        // (480 - 120) = 0.5.
        float value = (Input.mousePosition.x - (GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.min).x + thumbOffset + mStartPosition)) / (GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.max).x - thumbOffset - (GlobalGameObjects.UICamera.WorldToScreenPoint(mCollider.bounds.min).x + thumbOffset));
        mSlider.SetValue(value);

        return InputUpdate(movement, Input.mousePosition, InputHandler.InputHeightMode.kModeDynamic);
    }

    private float ThumbHit()
    {
        float thumbOffset = GlobalGameObjects.UICamera.WorldToScreenPoint(mSlider.GetThumbColliderBounds().extents).x - GlobalGameObjects.UICamera.WorldToScreenPoint(Constant.Vector3.zero).x;
        // Returns the mouse's distance from the thumb center only when the mouse lies within half
        // a thumb width of it, and 0 otherwise.
        if (Input.mousePosition.x < GlobalGameObjects.UICamera.WorldToScreenPoint(mSlider.GetThumbColliderBounds().center).x + thumbOffset)
        {
            if (Input.mousePosition.x > GlobalGameObjects.UICamera.WorldToScreenPoint(mSlider.GetThumbColliderBounds().center).x - thumbOffset)
            {
                return Input.mousePosition.x - GlobalGameObjects.UICamera.WorldToScreenPoint(mSlider.GetThumbColliderBounds().center).x;
            }
        }
        return 0.0f;
    }

    public override void HitControllerInput(int number)
    {
        base.HitControllerInput(number);
        // Stores the gamepad's current claimee so that OnBackButtonPressed can give the claim back
        // to it.
        mClaimee = GamePadController.GetGamePad(number).GetClaimee();
        GamePadController.GetGamePad(number).GetClaimee().GiveInputsToHandler(mInputHandler);
    }

    public override System.Func<Vector3> GetHighlightPositionMethodPointer()
    {
        // Highlight delegates are offered only while a gamepad, mouse or touch is claimed by this
        // handler; otherwise null is returned.
        if (mInputHandler.GetClaimedGamepadIndex() >= 0
            || mInputHandler.GetClaimedMouseIndex() >= 0
            || mInputHandler.GetClaimedTouchIndex() >= 0)
        {
            return GetHighlightPosition;
        }
        else
        {
            return null;
        }
    }

    public override System.Func<Vector3> GetHighlightSizeMethodPointer()
    {
        if (mInputHandler.GetClaimedGamepadIndex() >= 0
            || mInputHandler.GetClaimedMouseIndex() >= 0
            || mInputHandler.GetClaimedTouchIndex() >= 0)
        {
            return GetHighlightSize;
        }
        else
        {
            return null;
        }
    }

    private Vector3 GetHighlightPosition()
    {
        return mSlider.GetThumbColliderBounds().center;
    }

    private Vector3 GetHighlightSize()
    {
        return mSlider.GetThumbColliderBounds().size;
    }

    public override bool GamePadUpdate(GamePadDevice gamePad, Vector3 movement)
    {
        // D-pad and left stick are summed and clamped to [-1, 1], so the value changes by up to
        // one unit per second; e.g. full right for 0.5 s adds 0.5.
        float gamePadValue = Mathf.Clamp(gamePad.GetAxis(GamePadAxis.kAxisDPadX) + gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogX), -1.0f, 1.0f);
        mSlider.SetValue(mSlider.GetValue() + gamePadValue * RealTimesystem.RealDeltaTime);
        return UpdateRegularGamepadInput(gamePad, movement);
    }

    public override bool GamePadBegin(int number)
    {   
        inputIsGamePad = true;
        return InputBegin(Camera.main.WorldToScreenPoint(transform.position));
    }

    public override bool GamePadEnd(int number, bool justCleanUp)
    {
        inputIsGamePad = false;
        return InputEnd(Camera.main.WorldToScreenPoint(transform.position), justCleanUp);
    }

    private bool UpdateRegularGamepadInput(GamePadDevice gamePad, Vector3 movement)
    {
        // Holding the upper right shoulder, or pressing its axis past Config.AxisPressedRatio,
        // chooses kModeFixZ instead of kModeFixY; InputUpdate only calls mSlider.OnInputUpdate.
        if (gamePad.GetButton(GamePadButton.kButtonRightShoulderUpper) || Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderRight)) > Config.AxisPressedRatio)
        {
            return InputUpdate(movement, Camera.main.WorldToScreenPoint(transform.position) + movement, InputHandler.InputHeightMode.kModeFixZ);
        }
        return InputUpdate(movement, Camera.main.WorldToScreenPoint(transform.position) + movement, InputHandler.InputHeightMode.kModeFixY);
    }

    /// <summary>
    /// Returns false without acting on either argument.
    /// </summary>
    public bool InputBegin(Vector3 screenPos, object touchOffset = null)
    {
        return false;
    }

    private bool InputUpdate(Vector3 delta, Vector3 screenPos, InputHandler.InputHeightMode heightMode)
	{
        mSlider.OnInputUpdate();
        return false;
    }

    private bool InputEnd(Vector3 screenPos, bool justCleanUp)
	{
        mSlider.OnInputEnded();
        return false;
    }

    public override bool WantsToClaim()
    {
        return true;
    }

    public override void OnBackButtonPressed()
    {
        // Has an effect only after HitControllerInput has stored a previous claimee.
        if(mClaimee != null && mInputHandler != null)
        {
            mInputHandler.GiveInputsToHandler(mClaimee);
        }
    }
}
