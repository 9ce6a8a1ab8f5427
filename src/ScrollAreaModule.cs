/*
 * Scrolls a transform along one axis in response to mouse drags, touch drags and gamepad sticks,
 * with momentum after release and a rubber-band return when content is pulled past its limits.
 * Input callbacks only set mDelta and the one-frame flags. LateUpdate advances mTarget, applies
 * the bounds and writes it to the transform, so targets set elsewhere take effect on the next
 * LateUpdate. Horizontal content rests between mDefaultPosition.x - mSize and mDefaultPosition.x,
 * and vertical content between mDefaultPosition.y and mDefaultPosition.y + mSize. LateUpdate
 * writes mScrollTransform on every unpaused frame, so Init has to run first.
 */
using UnityEngine;
using System;

public class ScrollAreaModule : UIInputModule
{
    public enum ScrollDirection
    {
        kScrollHorizontal,
        kScrollVertical
    }

    /// <summary>
    /// The transform that actually moves. This object's own collider defines the visible window for
    /// MoveOnScreen, IsValidInputPosition and WantsToClaim.
    /// </summary>
    private Transform mScrollTransform;
    private ScrollDirection mScrollDirection;
    /// <summary>
    /// Distance the content may go past either end of the range before it is hard-clamped; without
    /// input it then springs back to the range edge.
    /// </summary>
    private float mMaxOvershoot = 1.0F;
    /// <summary>
    /// Length of the scroll range measured from mDefaultPosition, in the same space as mTarget
    /// (local or world, per mUseLocalPosition).
    /// </summary>
    private float mSize;
    private ModularInputHandler mInputHandler;
    /// <summary>
    /// Movement for the current frame: a raw drag delta while input is held, or a velocity that
    /// LateUpdate decays after release.
    /// </summary>
    private Vector3 mDelta = Constant.Vector3.zero;
    /// <summary>
    /// Position written to the transform at the end of each LateUpdate that is not paused.
    /// </summary>
    private Vector3 mTarget = Constant.Vector3.zero;
    /// <summary>
    /// Resting edge of the range: the upper x limit for horizontal scrolling and the lower y limit
    /// for vertical scrolling.
    /// </summary>
    private Vector3 mDefaultPosition = Constant.Vector3.zero;
    private bool mHasInput;
    private int mTrackedIndex;
    /// <summary>
    /// Ring buffer of recent drag samples; mTrackedIndex is the next slot to write and wraps from
    /// 49 back to 0. InputEnd reads about the last 0.2 seconds of it to derive the release
    /// velocity.
    /// </summary>
    private TrackDelta[] mTrackedDelta = new TrackDelta[50];
    /// <summary>
    /// Set by ForcePosition so the next LateUpdate writes mTarget as is, even while paused,
    /// skipping momentum and bounds.
    /// </summary>
    private bool mForced;
    /// <summary>
    /// Set by PauseUpdate; InputBegin and ScrollByInputValue clear it so new input always resumes
    /// scrolling.
    /// </summary>
    private bool mPauseUpdate;
    private Scrollbar mScrollbar;
    private bool mUseLocalPosition;
    /// <summary>
    /// Scale of the per-second momentum decay in LateUpdate.
    /// </summary>
    private float mScrollReduceFactor = 0.045F;
    /// <summary>
    /// Scales the summed release drag into the starting momentum velocity.
    /// </summary>
    private float mScrollStartFactor = 0.025F;
    /// <summary>
    /// Handler that owned the gamepad before HitControllerInput took it; OnBackButtonPressed gives
    /// the inputs back to it.
    /// </summary>
    private InputHandler mClaimee;
    /// <summary>
    /// True for one frame after ScrollByInputValue, so LateUpdate applies mDelta directly and
    /// suppresses momentum and spring-back; LateUpdate clears it.
    /// </summary>
    private bool mHasTmpInput = false;

    protected override void Start ()
    {
        base.Start ();
        mInputHandler = GetComponent<ModularInputHandler>();
        mInputHandler.SetPriority(12000);                           // We want to rather be processed before than after Buttons or others because they overlay scroll box
        priority = (int)mInputHandler.GetPriority();               // This is used to increase priority during processing. We use constant priority
    
        // Keeps the gamepad claimed when A is released; A is instead handled in GamePadUpdate to
        // return control.
        releaseGamepadOnAButtonRelease = false;
    }

    /// <summary>
    /// Captures the transform's current position as both the resting edge and the target, so
    /// scrolling starts from wherever the content was placed. sBar is optional; without a Scrollbar
    /// nothing is synced and the highlight falls back to Vector3.zero.
    /// </summary>
    public void Init(Transform scrollTransform, ScrollDirection scrollDirection, float maxOvershoot, float size,
                     GameObject sBar = null, bool useLocalPosition = false)
    {
        mScrollTransform = scrollTransform;
        mScrollDirection = scrollDirection;
        mMaxOvershoot = maxOvershoot;
        mSize = size;
        mUseLocalPosition = useLocalPosition;

        if (sBar != null)
        {
            mScrollbar = sBar.GetComponent<Scrollbar>();
        }

        mDefaultPosition = mUseLocalPosition ? mScrollTransform.localPosition : mScrollTransform.position;
        mTarget = mDefaultPosition;
    }

    /// <summary>
    /// Snaps the target to the new resting edge; the transform follows on the next unpaused
    /// LateUpdate.
    /// </summary>
    public void SetDefaultPosition(Vector3 defaultPosition)
    {
        mDefaultPosition = defaultPosition;
        mTarget = defaultPosition;
    }

    public override bool WantsToClaim()
    {
        return true;
    }

    public override bool ContinueOnPause()
    {
        return true;
    }

    public override float GetInputValue(Vector3 screenPosition)
    {
        return 1.0F;
    }

    /// <summary>
    /// Only the button matching MouseButton.kButton0 scrolls; other buttons go straight to the base
    /// handler.
    /// </summary>
    public override bool MouseBegin(int mouseBtn)
    {
        if (mouseBtn == (int)MouseButton.kButton0)
        {
            InputBegin();
        }

        return base.MouseBegin(mouseBtn);
    }

    public override bool MouseUpdate(int btnId, Vector3 movement)
    {
        if (btnId == (int)MouseButton.kButton0)
        {
            InputUpdate(movement);
        }

        return base.MouseUpdate(btnId, movement);
    }

    public override bool MouseEnded(int mouseBtn, bool justCleanUp)
    {
        if (mouseBtn == (int)MouseButton.kButton0)
        {
            InputEnd();
        }

        return base.MouseEnded(mouseBtn, justCleanUp);
    }

    /// <summary>
    /// Touch callbacks act for any finger id, so a new touch restarts tracking through InputBegin.
    /// </summary>
    public override bool TouchBegin(int fingerId)
    {
        InputBegin();

        return base.TouchBegin(fingerId);
    }

    public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
    {
        InputUpdate(movement);

        return base.TouchUpdate(fingerId, movement, touch);
    }

    public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
    {
        InputEnd();

        return base.TouchEnded(fingerId, t, justCleanUp);
    }

    /// <summary>
    /// Takes over a gamepad from its current owner and remembers that owner in mClaimee, so the A
    /// button can hand control back.
    /// </summary>
    public override void HitControllerInput(int number)
    {
        base.HitControllerInput(number);

        mClaimee = GamePadController.GetGamePad(number).GetClaimee();
        GamePadController.GetGamePad(number).GetClaimee().GiveInputsToHandler(mInputHandler);
    }

    public override bool GamePadBegin(int index)
    {
        InputBegin();

        return base.GamePadBegin(index);
    }

    /// <summary>
    /// Sums right stick, left stick and D-pad per axis, so the combined value can exceed 1 when
    /// several are pushed together. The sum is fed to ScrollByInputValue on every update, and
    /// pressing A gives the gamepad back to the previous owner.
    /// </summary>
    public override bool GamePadUpdate(GamePadDevice gamePad, Vector3 movement)
    {
        bool result = base.GamePadUpdate(gamePad, movement);

        float rightStick = gamePad.GetAxis(GamePadAxis.kAxisRightAnalogX);
        float leftStick = gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogX);
        float dpad = gamePad.GetAxis(GamePadAxis.kAxisDPadX);

        float rightStickY = gamePad.GetAxis(GamePadAxis.kAxisRightAnalogY);
        float leftStickY = gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogY);
        float dpadY = gamePad.GetAxis(GamePadAxis.kAxisDPadY);

        float x = rightStick + leftStick + dpad;
        float y = rightStickY + leftStickY + dpadY;

        ScrollByInputValue(x, y);

        if (gamePad.GetButtonDown(GamePadButton.kButtonA))
        {
            OnBackButtonPressed();
        }

        return result;
    }

    /// <summary>
    /// Squares the analog value, keeps its sign, negates it and scales it by real frame time unless
    /// timeDependent is false. For example x = 0.5 at 60 fps gives -0.25 / 60 ≈ -0.0042.
    /// mHasTmpInput makes only the next LateUpdate apply it, so callers must repeat the call each
    /// frame for continuous scrolling.
    /// </summary>
    public void ScrollByInputValue(float x, float y, bool timeDependent = true)
    {
        float deltaTime = timeDependent ? RealTimesystem.RealDeltaTime : 1.0F;

        float a = -Mathf.Sign(x) * x * x * deltaTime;
        float b = -Mathf.Sign(y) * y * y * deltaTime;
        mDelta = new Vector3(a, b, 0);
        ClampDelta();

        // Drops motion that would push further past a limit. Content already beyond an end may
        // only move back toward the range.
        if (mScrollDirection == ScrollDirection.kScrollHorizontal)
        {
            if (mTarget.x > mDefaultPosition.x && mDelta.x > 0)
            {
                mDelta.x = 0;
            }
            else if (mTarget.x < mDefaultPosition.x - mSize && mDelta.x < 0)
            {
                mDelta.x = 0;
            }
        }
        else
        {
            if (mTarget.y < mDefaultPosition.y && mDelta.y < 0)
            {
                mDelta.y = 0;
            }
            else if (mTarget.y > mDefaultPosition.y + mSize && mDelta.y > 0)
            {
                mDelta.y = 0;
            }
        }

        mPauseUpdate = false;
        mHasTmpInput = true;
    }

    public override bool GamePadEnd(int index, bool justCleanUp)
    {
        InputEnd();

        // InputEnd builds a fling from tracked drag samples; zeroing afterwards means releasing
        // the gamepad never starts momentum.
        mDelta = Vector3.zero;

        return base.GamePadEnd(index, justCleanUp);
    }

    /// <summary>
    /// While this handler holds any mouse, touch or gamepad input, the highlight follows the
    /// scrollbar thumb; otherwise the base behaviour applies. A claimed index below zero means
    /// nothing of that kind is held.
    /// </summary>
    public override Func<Vector3> GetHighlightPositionMethodPointer()
    {
        if (mInputHandler.GetClaimedGamepadIndex() < 0 && mInputHandler.GetClaimedMouseIndex() < 0 && mInputHandler.GetClaimedTouchIndex() < 0)
        {
            return base.GetHighlightPositionMethodPointer();
        }

        return new Func<Vector3>(GetHighlightPosition);
    }

    public override Func<Vector3> GetHighlightSizeMethodPointer()
    {
        if (mInputHandler.GetClaimedGamepadIndex() < 0 && mInputHandler.GetClaimedMouseIndex() < 0 && mInputHandler.GetClaimedTouchIndex() < 0)
        {
            return base.GetHighlightSizeMethodPointer();
        }

        return new Func<Vector3>(GetHighlightSize);
    }

    private Vector3 GetHighlightPosition()
    {
        if (mScrollbar != null)
        {
            return mScrollbar.GetThumbColliderBounds().center;
        }

        return Vector3.zero;
    }

    private Vector3 GetHighlightSize()
    {
        if (mScrollbar != null)
        {
            return mScrollbar.GetThumbColliderBounds().size;
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Re-reads the transform position so a new drag continues from where momentum or ForcePosition
    /// left it, and restarts sample tracking at slot 0.
    /// </summary>
    private void InputBegin()
    {    
        mHasInput = true;
        mPauseUpdate = false;
        mDelta = Constant.Vector3.zero;
        mTarget = mUseLocalPosition ? mScrollTransform.localPosition : mScrollTransform.position;
        mTrackedIndex = 0;
    }

    private void InputUpdate(Vector3 movement)
    {
        if (mUseLocalPosition)
        {
            // In local mode this divides screen movement by the transform's world scale; the
            // 0.0001 floor avoids dividing by a zero scale.
            movement.x /= Mathf.Max(mScrollTransform.lossyScale.x, 0.0001F);
            movement.y /= Mathf.Max(mScrollTransform.lossyScale.y, 0.0001F);
        }

        TrackDelta trackDelta = new TrackDelta(movement, RealTimesystem.RealDeltaTime);
        mDelta = trackDelta.worldDelta;
        ClampDelta();
        mTrackedDelta[mTrackedIndex] = trackDelta;
        mTrackedIndex = mTrackedIndex == mTrackedDelta.Length - 1 ? 0 : mTrackedIndex + 1;
    }

    /// <summary>
    /// Derives the release velocity from recent drag samples and clears the buffer so a later
    /// release cannot reuse them.
    /// </summary>
    private void InputEnd()
    {
        mHasInput = false;
        mDelta = Constant.Vector3.zero;

        float deltaTime = 0.0F;

        for (int i = 0; i < mTrackedDelta.Length; ++i)
        {
            // Walks backwards from mTrackedIndex, wrapping below zero: with mTrackedIndex 2, i = 3
            // reads slot 49.
            int index = mTrackedIndex - i < 0 ? mTrackedDelta.Length - (i - mTrackedIndex) : mTrackedIndex - i;

            // Samples are summed only until about 0.2 seconds of frame time is covered; at 60 fps
            // that is roughly the last 12 or 13 samples.
            if (deltaTime < 0.2F)
            {
                mDelta += mTrackedDelta[index].worldDelta;
                deltaTime += mTrackedDelta[index].deltaTime;
            }

            // Every slot is reset, including those outside the 0.2 second window.
            mTrackedDelta[index] = new TrackDelta();
        }

        // Example: drags summing to 10 units become a starting velocity of 0.25.
        mDelta *= mScrollStartFactor;
        ClampDelta();
    }

    /// <summary>
    /// Zeroes the off-axis and z components so all movement stays on the scroll axis.
    /// </summary>
    private void ClampDelta()
    {
        if (mScrollDirection == ScrollDirection.kScrollVertical)
        {
            mDelta.x = 0;
        }
        else if (mScrollDirection == ScrollDirection.kScrollHorizontal)
        {
            mDelta.y = 0;
        }

        mDelta.z = 0;
    }

    /// <summary>
    /// Paused frames write nothing unless ForcePosition set mForced, and a forced frame writes
    /// mTarget unchanged. Otherwise the target moves by decaying momentum when there is no input,
    /// or directly by mDelta while dragging or after ScrollByInputValue. It then goes through the
    /// bounds checks and the scrollbar sync.
    /// </summary>
    private void LateUpdate()
    {
        if (mPauseUpdate && !mForced)
        {   
            return;
        }

        if (!mForced)
        {
            if (!mHasInput && !mHasTmpInput)
            {
                // Momentum step: a velocity of 0.25 at 60 fps moves the target 0.25 * 300 / 60 =
                // 1.25 units this frame.
                mTarget += mDelta * RealTimesystem.RealDeltaTime * 300F;

                if (mScrollDirection == ScrollDirection.kScrollHorizontal)
                {
                    if (mDelta.x > 0)
                    {
                        // Decays speed toward zero without crossing it. Above 0.1 the cosine
                        // factor is 1, removing π * 0.045 ≈ 0.141 per second; below that it
                        // shrinks, e.g. 0.05 gives cos(0.5) ≈ 0.88.
                        mDelta.x = Mathf.Max(0F, mDelta.x - Mathf.Cos(1F - Mathf.Min(1F, mDelta.x * 10F)) * Mathf.PI * RealTimesystem.RealDeltaTime * mScrollReduceFactor);
                    }
                    else if (mDelta.x < 0)
                    {
                        // Mirror of the positive case; the -10 keeps the Min argument positive for
                        // a negative velocity.
                        mDelta.x = Mathf.Min(0F, mDelta.x + Mathf.Cos(1F - Mathf.Min(1F, mDelta.x * -10F)) * Mathf.PI * RealTimesystem.RealDeltaTime * mScrollReduceFactor);
                    }
                }
                else
                {
                    if (mDelta.y > 0)
                    {
                        mDelta.y = Mathf.Max(0F, mDelta.y - Mathf.Cos(1F - Mathf.Min(1F, mDelta.y * 10F)) * Mathf.PI * RealTimesystem.RealDeltaTime * mScrollReduceFactor);
                    }
                    else if (mDelta.y < 0)
                    {
                        mDelta.y = Mathf.Min(0F, mDelta.y + Mathf.Cos(1F - Mathf.Min(1F, mDelta.y * -10F)) * Mathf.PI * RealTimesystem.RealDeltaTime * mScrollReduceFactor);
                    }
                }
            }
            else if(mUseLocalPosition)
            {
                // Multiplies the drag by localScale on the scroll axis after InputUpdate divided
                // it by lossyScale; for an unscaled parent the two cancel.
                float localScaleFactor = mScrollDirection == ScrollDirection.kScrollHorizontal ? mScrollTransform.localScale.x : mScrollTransform.localScale.y;
                mTarget += mDelta * localScaleFactor;
            }
            else
            {
                mTarget += mDelta;
            }

            if (mScrollDirection == ScrollDirection.kScrollHorizontal)
            {
                CheckHorizontalBounds();
            }
            else
            {
                CheckVerticalBounds();
            }

            if (mScrollbar)
            {
                // Maps vertical position to the scrollbar: mDefaultPosition.y gives 1 and
                // mDefaultPosition.y + mSize gives 0, with overshoot going outside 0..1. The
                // 0.0001 floor guards an mSize of zero.
                mScrollbar.SetValue(1F - (mTarget.y - mDefaultPosition.y) / Mathf.Max(mSize, 0.0001F));
            }
        }
       
        if (mUseLocalPosition)
        {
            mScrollTransform.localPosition = mTarget;
        }
        else
        {
            mScrollTransform.position = mTarget;
        }

        // Both one-frame flags are cleared here, so ForcePosition and ScrollByInputValue affect
        // only the next LateUpdate.
        mForced = false;
        mHasTmpInput = false;
    }

    /// <summary>
    /// Hard-clamps at the overshoot limit, which also stops momentum and snaps y and z to the
    /// default. Then, only when no input is active, it eases the target back toward the range edge
    /// by 8 × frame time of the gap, about 13% per frame at 60 fps.
    /// </summary>
    private void CheckHorizontalBounds()
    {
        if (mTarget.x > mDefaultPosition.x + mMaxOvershoot)
        {
            mTarget = new Vector3(mDefaultPosition.x + mMaxOvershoot, mDefaultPosition.y, mDefaultPosition.z);
            mDelta = Constant.Vector3.zero;
        }
        if (!mHasInput && !mHasTmpInput && mTarget.x > mDefaultPosition.x)
        {
            mTarget = Vector3.Lerp(mTarget, mDefaultPosition, RealTimesystem.RealDeltaTime * 8);
        }

        if (mTarget.x < mDefaultPosition.x - mSize - mMaxOvershoot)
        {
            mTarget = new Vector3(mDefaultPosition.x - mSize - mMaxOvershoot, mDefaultPosition.y, mDefaultPosition.z);
            mDelta = Constant.Vector3.zero;
        }
        if (!mHasInput && !mHasTmpInput && mTarget.x < mDefaultPosition.x - mSize)
        {
            mTarget = Vector3.Lerp(mTarget, new Vector3(mDefaultPosition.x - mSize, mDefaultPosition.y, mDefaultPosition.z),
                                                          RealTimesystem.RealDeltaTime * 8);
        }
    }

    /// <summary>
    /// Same hard clamp and spring-back as the horizontal case, for a range running from
    /// mDefaultPosition.y up to mDefaultPosition.y + mSize.
    /// </summary>
    private void CheckVerticalBounds()
    {
        if (mTarget.y < mDefaultPosition.y - mMaxOvershoot)
        {
            mTarget = new Vector3(mDefaultPosition.x, mDefaultPosition.y - mMaxOvershoot, mDefaultPosition.z);
            mDelta = Constant.Vector3.zero;
        }
        if (!mHasInput && !mHasTmpInput && mTarget.y < mDefaultPosition.y)
        {
            mTarget = Vector3.Lerp(mTarget, mDefaultPosition, RealTimesystem.RealDeltaTime * 8);
        }

        if (mTarget.y > mDefaultPosition.y + mSize + mMaxOvershoot)
        {
            mTarget = new Vector3(mDefaultPosition.x, mDefaultPosition.y + mSize + mMaxOvershoot, mDefaultPosition.z);
            mDelta = Constant.Vector3.zero;
        }
        if (!mHasInput && !mHasTmpInput && mTarget.y > mDefaultPosition.y + mSize)
        {
            mTarget = Vector3.Lerp(mTarget, new Vector3(mDefaultPosition.x, mDefaultPosition.y + mSize, mDefaultPosition.z),
                                                          RealTimesystem.RealDeltaTime * 8);
        }
    }

    /// <summary>
    /// Scrolls just enough to bring the handler's collider plus padding inside this object's
    /// collider bounds, then writes the transform at once instead of waiting for LateUpdate. Only
    /// one edge is corrected per call, top or right first, so an item larger than the view aligns
    /// to that edge. The result is clamped to the range without overshoot.
    /// </summary>
    public void MoveOnScreen(InputHandler handler, float paddingTop, float paddingBottom, float paddingLeft, float paddingRight)
    {
        // Mirrors the collider offset when the item is flipped on x; a zero x scale also takes the
        // mirrored branch.
        float x = handler.transform.localScale.x > 0 ? handler.averageColliderCenter.x : -handler.averageColliderCenter.x;
        float y = handler.averageColliderCenter.y;

        {
            Vector3 itemPosition = handler.transform.position + new Vector3(x, y, 0);
            Vector3 colliderSize = handler.colliderSize;

            // In local mode padding is converted by this object's lossyScale, and the world-space
            // correction is divided back so mTarget stays in local units.
            float localScaleFactorX = mUseLocalPosition ? transform.lossyScale.x : 1;
            float localScaleFactorY = mUseLocalPosition ? transform.lossyScale.y : 1;

            paddingLeft *= localScaleFactorX;
            paddingRight *= localScaleFactorX;

            paddingTop *= localScaleFactorY;
            paddingBottom *= localScaleFactorY;

            Collider boundsCollider = GetComponent<Collider>();
            Vector3 extents = boundsCollider.bounds.extents;
            Vector3 center = boundsCollider.bounds.center;

            Vector3 min = center - extents;
            Vector3 max = center + extents;

            if (mScrollDirection == ScrollDirection.kScrollHorizontal)
            {
                if (itemPosition.x + colliderSize.x * 0.5F + paddingRight > max.x)
                {
                    mTarget.x += (max.x - (itemPosition.x + colliderSize.x * 0.5F + paddingRight)) / localScaleFactorX;
                }
                else if (itemPosition.x - colliderSize.x * 0.5F - paddingLeft < min.x)
                {
                    mTarget.x += (min.x - (itemPosition.x - colliderSize.x * 0.5F - paddingLeft)) / localScaleFactorX;
                }

                if (mTarget.x > mDefaultPosition.x)
                {
                    mTarget.x = mDefaultPosition.x;
                }
                else if (mTarget.x < mDefaultPosition.x - mSize)
                {
                    mTarget.x = mDefaultPosition.x - mSize;
                }
            }
            else
            {
                if (itemPosition.y + colliderSize.y * 0.5F + paddingTop > max.y)
                {
                    // Example: an item top at 5.2 plus padding 0.3 against a view top of 5 moves
                    // the target by -0.5 world units.
                    mTarget.y += (max.y - (itemPosition.y + colliderSize.y * 0.5F + paddingTop)) / localScaleFactorY;
                }
                else if (itemPosition.y - colliderSize.y * 0.5F - paddingBottom < min.y)
                {
                    mTarget.y += (min.y - (itemPosition.y - colliderSize.y * 0.5F - paddingBottom)) / localScaleFactorY;
                }

                if (mTarget.y < mDefaultPosition.y)
                {
                    mTarget.y = mDefaultPosition.y;
                }
                else if (mTarget.y > mDefaultPosition.y + mSize)
                {
                    mTarget.y = mDefaultPosition.y + mSize;
                }
            }
        }

        if (mUseLocalPosition)
        {
            mScrollTransform.localPosition = mTarget;
        }
        else
        {
            mScrollTransform.position = mTarget;
        }
        
    }

    /// <summary>
    /// Vertical 0 puts the target at mDefaultPosition.y + mSize and 1 at mDefaultPosition.y,
    /// matching the scrollbar value LateUpdate sets; horizontal 0 is mDefaultPosition.x and 1 is
    /// mDefaultPosition.x - mSize. The target is applied on the next LateUpdate even if paused.
    /// mDelta is left as is, so remaining momentum continues on later unpaused frames.
    /// </summary>
    public void ForcePosition(float percent)
    {
        if (mScrollTransform != null)
        {
            mForced = true;

            if (mScrollDirection == ScrollDirection.kScrollVertical)
            {
                mTarget = new Vector3(mDefaultPosition.x, mDefaultPosition.y + mSize * (1F - percent), mDefaultPosition.z);
            }
            else
            {
                mTarget = new Vector3(mDefaultPosition.x - mSize * percent, mDefaultPosition.y, mDefaultPosition.z);
            }
        }
    }

    /// <summary>
    /// While paused, LateUpdate leaves the transform alone.
    /// </summary>
    public void PauseUpdate(bool pause)
    {
        mPauseUpdate = pause;
    }

    public Transform GetScrollTransform()
    {
        return mScrollTransform;
    }

    /// <summary>
    /// Projects the corners of this object's collider bounds through the UI camera and tests the
    /// screen point against that rectangle, edges included.
    /// </summary>
    public bool IsValidInputPosition(Vector3 screenPosition)
    {
        Collider boundsCollider = GetComponent<Collider>();
        Vector3 extents = boundsCollider.bounds.extents;
        Vector3 center = boundsCollider.bounds.center;

        Vector3 min = GlobalGameObjects.UICamera.WorldToScreenPoint(center - extents);
        Vector3 max = GlobalGameObjects.UICamera.WorldToScreenPoint(center + extents);

        if (screenPosition.x < min.x)
        {
            return false;
        }
        else if (screenPosition.x > max.x)
        {
            return false;
        }
        else if (screenPosition.y < min.y)
        {
            return false;
        }
        else if (screenPosition.y > max.y)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Claims the mouse button on this module's handler and registers the handler with the global
    /// input master; ReleaseMouse undoes both.
    /// </summary>
    public void ClaimMouse(int mouseBtn)
    {
        mInputHandler.ClaimMouseInput(mouseBtn);
        GlobalGameObjects.InputMaster.ClaimInputHandler(mInputHandler);
    }

    public void ReleaseMouse(int mouseBtn)
    {
        mInputHandler.ReleaseMouseInput(mouseBtn);
        GlobalGameObjects.InputMaster.ReleaseClaimedInput(mInputHandler);
    }

    public void ClaimTouch(Touch touch)
    {
        mInputHandler.ClaimTouch(touch);
        GlobalGameObjects.InputMaster.ClaimInputHandler(mInputHandler);
    }

    public void ReleaseTouch(int fingerId)
    {
        mInputHandler.ReleaseTouchInput(fingerId);
        GlobalGameObjects.InputMaster.ReleaseClaimedInput(mInputHandler);
    }

    /// <summary>
    /// Gives gamepad inputs back to the handler saved in HitControllerInput; it does nothing if no
    /// gamepad was ever taken over.
    /// </summary>
    public override void OnBackButtonPressed()
    {
        if (mClaimee != null && mInputHandler != null)
        {
            mInputHandler.GiveInputsToHandler(mClaimee);
        }
    }

    /// <summary>
    /// Builds the same projected screen rectangle as IsValidInputPosition, as a Rect, and tests a
    /// 2D position against it.
    /// </summary>
    public bool WantsToClaim(Vector2 mousePos)
    {
        Collider boundsCollider = GetComponent<Collider>();
        Vector3 extents = boundsCollider.bounds.extents;
        Vector3 center = boundsCollider.bounds.center;

        Vector3 min = center - extents;
        Vector3 max = center + extents;

        Vector3 minScreen = GlobalGameObjects.UICamera.WorldToScreenPoint(min);
        Vector3 maxScreen = GlobalGameObjects.UICamera.WorldToScreenPoint(max);

        Rect rect = new Rect(minScreen.x, minScreen.y, maxScreen.x - minScreen.x, maxScreen.y - minScreen.y);
        if (rect.Contains(mousePos))
        {
            return true;
        }

        return false;
    }
}
