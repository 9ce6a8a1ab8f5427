/*
 * Drives a sheep being carried by touch or gamepad. BeginState caches the body, legs and ears,
 * plays the carry animation and records the camera's x rotation. Each frame, LateUpdate tilts
 * legs, ears and body towards the touch point, lets the body lag sideways behind the sheep's
 * movement and swing back with a damped oscillation, and switches to StateUserInputLook once the
 * sheep is within 0.6 of the ground. EndState resets the body's rotation and position and clears
 * the body reference, which stops LateUpdate.
 */
using UnityEngine;
using System;

[AddComponentMenu("CloudsAndSheep/Sheep/States/StateUserInputMove")]
public class StateUserInputMove : ISheepState
{
    private SheepMover mSheepMover;
    private SheepInputHandler mSheepInputHandler;
    private float mCameraRotation;
    /// <summary>
    /// Starts at the same MaxValue sentinel as mDefaultStartVector, so the first frame, which has
    /// no previous position, skips the tilt step.
    /// </summary>
    private Vector3 mLastFramesPosition = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
    private Vector3 mDefaultStartVector;
    /// <summary>
    /// Local offset of the body from the sheep; it is moved by the sheep's x movement, pulled back
    /// towards zero and set as the body's local position each frame.
    /// </summary>
    private Vector3 currentTargetPosition = Constant.Vector3.zero;

    private GameObject mSheepPartBody;
    private GameObject mSheepPartLegRightBack;
    private GameObject mSheepPartLegRightFront;
    private GameObject mSheepPartLegLeftBack;
    private GameObject mSheepPartLegLeftFront;
    private GameObject mSheepPartEarLeft;
    private GameObject mSheepPartEarRight;
    private GameObject mSheepPartLegsComplete;

    /// <summary>
    /// Scales the tilt angle for legs and ears; the body uses the full angle, clamped to ±45.
    /// </summary>
    public float mLegTiltModifier = 0.8f;

    /// <summary>
    /// Current push from the damped swing, added to or subtracted from the offset.
    /// </summary>
    private float currentWinkelPos = 0.0f;

    private float swingTimeStart = 0.0f;

    /// <summary>
    /// Side the offset was on when it was last outside ±2; a negative side makes the swing push
    /// add, a positive side makes it subtract.
    /// </summary>
    private bool wasNegative = false;

    /// <summary>
    /// Only forced aborts succeed, so input, shop items and other states cannot interrupt carrying.
    /// </summary>
    public override bool CanBeAborted(ISheepState.AbortType abortType)
    {
        switch (abortType)
        {
            case ISheepState.AbortType.kAbortByState:
            case ISheepState.AbortType.kAbortByInput:
            case ISheepState.AbortType.kAbortByShopItem:
                return false;

            case ISheepState.AbortType.kAbortForced:
                return true;

            default:
                return false;
        }
    }

    protected override void BeginState(ISheepState previousState)
    {
        mSheepMover = GetComponent<SheepMover>();
        mSheepInputHandler = GetComponent<SheepInputHandler>();

        mSheepAnimationController.ForcePlayAnimation(Animations.BodyCarry);

        mSheepPartLegRightBack = GetSheepPart<SheepPartLegRightBack>();
        mSheepPartLegRightFront = GetSheepPart<SheepPartLegRightFront>();
        mSheepPartLegLeftBack = GetSheepPart<SheepPartLegLeftBack>();
        mSheepPartLegLeftFront = GetSheepPart<SheepPartLegLeftFront>();
        mSheepPartEarLeft = GetSheepPart<SheepPartEarLeft>();
        mSheepPartEarRight = GetSheepPart<SheepPartEarRight>();
        mSheepPartBody = GetSheepPart<SheepPartBody>();

        // For babies, the legs' shared parent is moved and rotated as one group.
        if (mSheepAnimationController.isBaby) {
            mSheepPartLegsComplete = mSheepPartLegLeftBack.transform.parent.gameObject;
        }

        mCameraRotation = Camera.main.transform.rotation.eulerAngles.x;

        mDefaultStartVector = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
    }

    protected override void EndState(ISheepState nextState)
    {
        // Restores the body's x rotation to the camera angle saved in BeginState.
        mSheepPartBody.transform.localRotation = Quaternion.Euler(new Vector3(mCameraRotation, 0, 0));
        mSheepPartBody.transform.localPosition = Constant.Vector3.zero;

        if (mSheepPartLegsComplete != null) {
            mSheepPartLegsComplete.SetEulerRotation(0.0f, 0.0f, 0.0f);
        }

        mSheepPartBody = null;

        if (OnStateSucceded != null)
        {
            OnStateSucceded();
        }
    }

    private void LateUpdate()
    {
        if (HasEnded())
            return;

        // Near the ground the sheep switches to the look state; mSheepPartBody is null once
        // EndState has run, which the next check catches.
        if (mSheepMover.groundDistance <= 0.6f)
        {
            var lookState = this.gameObject.AddComponent<StateUserInputLook>();
            mSheepStateMachine.ForceState(lookState);
        }

        if (mSheepPartBody == null)
            return;

        // Calculate the Delta X position of the character model directly (XREF-1)
        float deltaPosX = mLastFramesPosition.x - transform.position.x;

        float winkel = 0;

        if (mLastFramesPosition != mDefaultStartVector)
        {
            Vector3 comparingPos = currentTargetPosition + transform.position;

            Vector2 touchPos = new Vector2(mSheepInputHandler.touchPosition.x, mSheepInputHandler.touchPosition.y);
            
            if (mSheepInputHandler.inputIsGamePad)
            {
                // Gamepad input uses a point 5 units above the sheep, so the tilt stays small.
                touchPos = (transform.position + new Vector3(0, 5.0f, 0));
            }

            // Angle in degrees from the body to the touch point, minus 90 so a touch straight
            // above gives 0. A touch level and to the right gives 0 - 90 = -90, which the body
            // clamps to -45 and legs and ears take as -72.
            winkel = (Mathf.Atan2(touchPos.y - comparingPos.y, touchPos.x - comparingPos.x) * Mathf.Rad2Deg) - 90;
            
            // The offset moves by last x minus current x, mirrored when the sheep is flipped, so
            // the body trails the movement in local space.
            if (transform.lossyScale.x < 0)
                currentTargetPosition -= new Vector3(deltaPosX, 0, 0);
            else
                currentTargetPosition += new Vector3(deltaPosX, 0, 0);

            mSheepPartLegRightBack.SetEulerRotation(0, 0, winkel * mLegTiltModifier);
            mSheepPartLegRightFront.SetEulerRotation(0, 0, winkel * mLegTiltModifier);
            mSheepPartLegLeftBack.SetEulerRotation(0, 0, winkel * mLegTiltModifier);
            mSheepPartLegLeftFront.SetEulerRotation(0, 0, winkel * mLegTiltModifier);
            mSheepPartEarLeft.SetEulerRotation(0, 0, winkel * mLegTiltModifier);
            mSheepPartEarRight.SetEulerRotation(0, 0, winkel * mLegTiltModifier);

			// Adults get a 12 degree first Euler angle on the body, babies 0.
			float targetRotY = mSheepAnimationController.isBaby ? 0.0f : 12.0f;
			Vector3 targetRot = new Vector3(targetRotY, 0, Mathf.Clamp(winkel, -45.0f, 45.0f));
			mSheepPartBody.SetEulerRotation(targetRot.x, targetRot.y, targetRot.z);
        }
  
        // Lerp for smooth animation
        currentTargetPosition = Vector3.Lerp(currentTargetPosition, Constant.Vector3.zero, Time.deltaTime * 5.0f);
        

        // Before this, the lerp moves the offset about 10% of the way to zero per frame at 50 fps
        // (0.02 * 5). Within ±2 of centre the damped swing runs; outside, the swing start time and
        // side are reset every frame.
        if ((currentTargetPosition.x < 2.0f) && (currentTargetPosition.x > -2.0f))
        {
            // adopted Math.Sin and change it for our needs.

            float ampFactor = 0.5f;
            // At t = 0 the push is 0.01, since the sine ratio starts at 1, and the 1.5^(-2t)
            // factor shrinks it to about 44% after one second. Until the offset first leaves the
            // band, swingTimeStart is 0, so t counts from level load.
            currentWinkelPos = 0.01f * Mathf.Pow(1.5f, -ampFactor * ((Time.timeSinceLevelLoad-swingTimeStart)*4.0f)) *
                (Mathf.Sin(Mathf.Sqrt(1 - ampFactor) * ((Time.timeSinceLevelLoad - swingTimeStart) * 4.0f) + Mathf.Acos(ampFactor)) / Mathf.Sin(Mathf.Acos(ampFactor)));

            if (wasNegative)
            {
                currentTargetPosition += new Vector3(currentWinkelPos, 0, 0);
            }
            else
            {
                currentTargetPosition -= new Vector3(currentWinkelPos, 0, 0);
            }
        }
        else
        {
            swingTimeStart = Time.timeSinceLevelLoad;

            wasNegative = (currentTargetPosition.x < 0.0f) ? true : false;
        }

        // move sheeps body to calculated position
        mSheepPartBody.transform.localPosition = currentTargetPosition;

        // fix for XREF-1
        mLastFramesPosition = transform.position;

        if (mSheepPartLegsComplete != null) {
            mSheepPartLegsComplete.transform.position = mSheepPartBody.transform.position;
            // Baby legs follow the body's world position and take the unclamped tilt angle.
            mSheepPartLegsComplete.SetEulerRotation(0.0f, 0.0f, winkel);
        }

        UpdateHeadAnimation();
    }

    public override bool AllowThoughtBubble()
    {
        return false;
    }

    public override bool CanBeCrashed()
    {
        return false;
    }

    public override bool BounceOffTrampoline()
    {
        return false;
    }
}
