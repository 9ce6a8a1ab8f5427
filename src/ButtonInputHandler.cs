/*
 * Turns presses on a collider into button taps, with a short scale "bounce" as feedback. Mouse,
 * touch and gamepad events all go through InputBegin, InputUpdate and InputEnd. InputBegin records
 * the start position and bounces the button up. InputUpdate cancels the press once the pointer has
 * drifted too far. InputEnd hit-tests the release point against every registered collider, then
 * plays the "Button" sound and fires OnInputEnd through OnTap. The Bounce coroutine is held in
 * mAction, so starting a new bounce can stop the old one first.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("CloudsAndSheep/Interact/InputHandler/ButtonInputHandler")]
public class ButtonInputHandler : UIInputModule, IObjectHandler<Collider>, Highlightable, INullableUnityObject
{
    /// <summary>
    /// Fraction added to the resting scale at the top of a bounce; with 0.2 the button grows to 1.2
    /// times its default scale.
    /// </summary>
    public float bounciness = 0.2f;

    /// <summary>
    /// Largest drift, in centimeters, allowed between press and release; InputUpdate compares
    /// squared lengths against this squared.
    /// </summary>
    private const float MAX_MOVEMENT_DELTA = 0.75f;
    public delegate void InputEndDelegate();
    /// <summary>
    /// Raised by OnTap once for each accepted tap.
    /// </summary>
    public InputEndDelegate OnInputEnd;
    protected InputHandler mHandler;
    /// <summary>
    /// The bounce coroutine now running, or null; Bounce sets it back to null when it finishes.
    /// </summary>
    protected IEnumerator mAction;
    private bool mUseHitAction = false;
    private Vector2 mPositionOnInputBegin;
    private bool mMovedTooMuch = false;
    /// <summary>
    /// Zero means not yet captured, so Start and Bounce take the current localScale; a value given
    /// to SetDefaultScale before Start is therefore kept.
    /// </summary>
    protected Vector3 mDefaultScale = Constant.Vector3.zero;
    protected bool mBounceOnTap = true;
    /// <summary>
    /// Colliders whose screen area counts as this button; Start adds the object's own collider and
    /// AddObject adds colliders from other objects.
    /// </summary>
    private List<Collider> mCollider = new List<Collider>();

    public event System.Action onBackButtonPressed;

    protected override void Start()
    {
        base.Start();
        mHandler = GetComponent<InputHandler>();
        // A priority of exactly 100 is raised to 10000; any other value already on the handler is
        // left alone.
        if (mHandler.GetPriority() == 100.0f)
        {
            mHandler.SetPriority(10000.0f);
        }
        if (mDefaultScale == Constant.Vector3.zero)
        {
            mDefaultScale = transform.localScale;
        }
        mCollider.Add(GetComponent<Collider>());
    }

    public override bool WantsToClaim()
    {
        // Refuses the claim while hit-action mode is on or while the own collider is disabled.
        return !mUseHitAction && GetComponent<Collider>().enabled;
    }

    public override bool MouseBegin(int mouseBtn)
    {
        InputBegin(Input.mousePosition);
        return false;
    }

    public override bool TouchBegin(int fingerId)
    {
        Touch t;
        if (Helper.GetTouchByFingerId(fingerId, out t))
        {
            InputBegin(t.position);
        }
        return false;
    }

    public override bool MouseEnded(int mouseBtn, bool justCleanUp)
    {
        InputEnd(Input.mousePosition, ActivateOnTap.ActivatedByInputMethod.kMouse);
        return false;
    }

    public override bool MouseUpdate(int btnId, Vector3 movement)
    {
        InputUpdate(Input.mousePosition, ActivateOnTap.ActivatedByInputMethod.kMouse);
        return false;
    }

    public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
    {
        InputUpdate(touch.position, ActivateOnTap.ActivatedByInputMethod.kTouch);
        return false;
    }

    public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
    {
        InputEnd(t.position, ActivateOnTap.ActivatedByInputMethod.kTouch);
        return false;
    }

    public override bool GamePadUpdate(GamePadDevice gamePad, Vector3 movement)
    {
        if (gamePad.GetButtonDown(GamePadButton.kButtonA))
        {
            InputBegin(gamePad.GetCursorScreenPosition());
        }
        if (gamePad.GetButtonUp(GamePadButton.kButtonA))
        {
            InputEnd(gamePad.GetCursorScreenPosition(), ActivateOnTap.ActivatedByInputMethod.kGamePad);
        }
        return false;
    }

    public override void HitControllerInput(int number)
    {
        // The start point is set to the current cursor position so that the release goes through
        // the same path as a normal InputEnd.
        mPositionOnInputBegin = GamePadController.GetGamePad(number).GetCursorScreenPosition();
        InputEnd(GamePadController.GetGamePad(number).GetCursorScreenPosition(), ActivateOnTap.ActivatedByInputMethod.kGamePad);
    }

    public override void HitMouseInput(int buttonNumber)
    {
        mPositionOnInputBegin = Input.mousePosition;
        InputEnd(Input.mousePosition, ActivateOnTap.ActivatedByInputMethod.kMouse);
    }

    public override void HitTouch(int fingerId)
    {
        Touch t;
        if (Helper.GetTouchByFingerId(fingerId, out t))
        {
            mPositionOnInputBegin = t.position;
            InputEnd(t.position, ActivateOnTap.ActivatedByInputMethod.kTouch);
        }
    }

    protected virtual void InputBegin(Vector2 screenPosition)
    {
        mMovedTooMuch = false;
        mPositionOnInputBegin = screenPosition;
        // With bouncing turned off only the start position is tracked, and no scale animation
        // runs.
        if (!mBounceOnTap)
        {
            return;
        }
        // A bounce still running has left the scale enlarged, so the scale is first restored;
        // otherwise the enlarged scale would be saved below as the new default.
        if(mAction != null)
        {
            StopCoroutine(mAction);
            transform.localScale = mDefaultScale;
        }
        mDefaultScale = transform.localScale;

        mAction = Bounce(true);
        StartCoroutine(mAction);
    }

    protected virtual void InputUpdate(Vector2 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        if (!mMovedTooMuch)
        {
            // Pixels divided by dpi give inches, and times 2.54 give centimeters; e.g. 60 px at
            // 160 dpi is 0.95 cm, which is above 0.75, so the press is cancelled and the button
            // shrinks back.
            mMovedTooMuch = ((screenPosition - mPositionOnInputBegin) / ScreenData.dpi * 2.54f).sqrMagnitude > MAX_MOVEMENT_DELTA * MAX_MOVEMENT_DELTA;
            if (mMovedTooMuch)
            {
                UnselectButton();
            }
        }
    }

    private void UnselectButton()
    {
        // Apart from the bounce-off or disabled case, which leaves the scale untouched, the bounce
        // back down can only be animated while the object is active; when it is inactive the scale
        // snaps straight to the default.
        if (!mBounceOnTap || !enabled)
        {
            return;
        }
        if (mAction != null)
        {
            StopCoroutine(mAction);
        }
        if (isActiveAndEnabled)
        {
            mAction = Bounce(false);
            StartCoroutine(mAction);
        }
        else
        {
            transform.localScale = mDefaultScale;
        }
    }

    public void AddObject(Collider _collider)
    {
        // Null and duplicate colliders are ignored, so each collider is hit-tested at most once.
        if(_collider != null && !mCollider.Contains(_collider))
        {
            mCollider.Add(_collider);
        }
    }

    public void RemoveObject(Collider _collider)
    {
        if (mCollider.Contains(_collider))
        {
            mCollider.Remove(_collider);
        }
    }

    protected virtual void InputEnd(Vector2 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        bool hit = false;
        // Walks backwards so that RemoveAt on a destroyed collider does not skip the next entry,
        // and stops at the first collider that contains the point.
        for(int i = mCollider.Count - 1; i >= 0 && !hit; i--)
        {
            if (mCollider[i] != null)
            {
                hit |= Helper.CheckIfScreenpositionIsOnCollider(mCollider[i], screenPosition);
            }
            else
            {
                mCollider.RemoveAt(i);
            }
        }
        bool valid = !mMovedTooMuch;

        // A gamepad release always counts as a tap; mouse and touch need a hit and a press that
        // stayed within the movement limit.
        if (inputMethod == ActivateOnTap.ActivatedByInputMethod.kGamePad || (hit && valid))
        {
            MasterAudio.PlaySound("Button");
            OnTap(inputMethod);
        }
        // Runs whether or not a tap fired, so the button always scales back down after a release.
        UnselectButton();
    }

    protected void OnTap(ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        if (inputMethod != ActivateOnTap.ActivatedByInputMethod.kGamePad)
        {
            // The loop runs once and deactivates gamepad 0 when the tap came from mouse or touch.
            for (int gamePadLoop = 0; gamePadLoop < 1; gamePadLoop++)
            {
                GamePadController.GetGamePad(gamePadLoop).SetIsActive(false);
            }
        }
        if (OnInputEnd != null)
        {
            OnInputEnd();
        }
    }

    private IEnumerator BounceUpAndDown()
    {
        mAction = Bounce(true);
        yield return this.StartCoroutine(mAction);
        mAction = Bounce(false);
        yield return this.StartCoroutine(mAction);
    }

    /// <summary>
    /// Eases over 0.1 s from the current scale toward the default scale, or toward default times (1
    /// + bounciness), using sin(π/2 · t/duration) so the motion slows near the end.
    /// </summary>
    protected IEnumerator Bounce(bool up)
    {
        float timer = 0.0f;
        float duration = 0.1f;
        Vector3 targetScale = Constant.Vector3.zero;
        Vector3 currentScale = transform.localScale;
        if (mDefaultScale.sqrMagnitude == 0.0f)
        {
            mDefaultScale = transform.localScale;
        }
        if (up)
        {
            targetScale = mDefaultScale * (1.0f + bounciness);
        }
        else
        {
            targetScale = mDefaultScale;
        }

        while (timer < duration)
        {
            timer += RealTimesystem.RealDeltaTime;
            transform.localScale = Vector3.Lerp(currentScale, targetScale, Mathf.Sin(Mathf.PI * (timer / duration) * 0.5f));

            yield return null;
        }
        // The timer overshoots duration on the last frame, so the exact target is set here.
        transform.localScale = targetScale;
        mAction = null;
    }

    public void ShouldBounce(bool bounce)
    {
        mBounceOnTap = bounce;
    }

    public void UseHitAction(bool useHit)
    {
        mUseHitAction = useHit;
    }

    public void SetDefaultScale(Vector3 input)
    {
        mDefaultScale = input;
    }

    public int GetHighlightMask()
    {
        return HighlightProperties.HIGHLIGHT_CLOUD;
    }

    public override void OnBackButtonPressed()
    {
        if(onBackButtonPressed != null)
        {
            onBackButtonPressed();
        }
    }
}
