/*
 * Base for draggable balloons that float in the world, react to taps through ActivateOnTap, live
 * in an object pool and load from savegames. While the game state is Game and the balloon is not
 * held, Update runs a tutorial countdown, bobs the balloon at its highest point, pushes it away
 * from overlapping balloons tracked by the trigger callbacks, and steers it back from screen edges
 * and world borders. Dragging tilts a child anchor around the grabbed point; afterwards the tilt
 * eases back and is clamped to ±45 degrees. A tap runs OnBalloonTapped or the subclass popup, and
 * DestroyBallon plays an animation that Update waits out before destroying. OnCreated must run
 * first because it caches the animator, input handler and anchor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class BalloonModule : FlyingObjectModule, IActivatableOnTap, IPoolable, ISavegameSerializeable
{
    public delegate void BalloonTapped();
	public BalloonTapped OnBalloonTapped;


    [SaveGameValue]
    public string mIdentifier { get; set; }
    /// <summary>
    /// x and y are the minimum and maximum seconds for the random move countdown.
    /// </summary>
    protected Vector2 moveCountdownValues = new Vector2(55, 65);
    protected float mTutorialCountdownDefault = 60f;
    /// <summary>
    /// Counts down only while the balloon moves and is not held; reaching zero shows
    /// TutorialReadBalloon once. A negative value never counts down.
    /// </summary>
    protected float mTutorialCountdown = 60f;
    private float mMoveCountdown = 60f;
    private const float ROTATION_DAMPING_FACTOR = 4f;
    private const float ROTATION_STRENGTH_ON_DRAG = 1000f;
    /// <summary>
    /// Scales the upright-return speed from 0 to 1. A horizontal drag sets it to 0, and it climbs
    /// back to 1 over 0.5 s.
    /// </summary>
    private float factor = 1;
    private bool mUpdatePosition = true;
    /// <summary>
    /// Balloons overlapping this trigger; entries can become null when those objects are destroyed.
    /// </summary>
    private List<GameObject> mOtherBalloons = new List<GameObject>();
    private ModularInputHandler mInputHandler;
    private bool mMoveTowardsScreen = false;
    /// <summary>
    /// Phase time of the bobbing sine; InputEnd resets it.
    /// </summary>
    private float mTimer = 0;
    private float mSpeedX = 0;
    private const float MAX_SPEED = 3f;
    private Animator mAnimator;
    private bool mShouldBeDestroyed;
    private Transform mRotationAnchor;
    private float mRotationStrength;
    /// <summary>
    /// Time of the last popup, used by OpenPopup for its 0.3 s throttle.
    /// </summary>
    private float mInputTime = 0;

    protected override void Start()
    {
        var worldConstraints = GlobalGameObjects.WorldConstraints;
        if (worldConstraints != null)
        {
            // Keeps y at least 2 and clamps z into the world constraints' y range before
            // base.Start runs.
            transform.localPosition = new Vector3(transform.localPosition.x,
                                                  Mathf.Max(transform.localPosition.y, 2),
                                                  Mathf.Clamp(transform.localPosition.z, worldConstraints.worldMin.y, worldConstraints.worldMax.y));
        }
        
        base.Start();

        mMoveCountdown = UnityEngine.Random.Range(moveCountdownValues.x, moveCountdownValues.y);
    }

    /// <summary>
    /// With moveInstant set, the balloon starts heading in from a border on the next Update instead
    /// of waiting for the countdown. If it is not at a border, Update clears the flag again.
    /// </summary>
    protected void SetMovementCountdownValues(Vector2 values, bool moveInstant = false)
    {
        moveCountdownValues = values;
        mMoveCountdown = UnityEngine.Random.Range(values.x, values.y);
        mMoveTowardsScreen = moveInstant;
    }


    protected override void InputBegin(Vector3 screenPos, bool isGamePad = false)
    {
        base.InputBegin(screenPos, isGamePad);

        Ray guideRay = Camera.main.ScreenPointToRay(screenPos);
        // Ray parameter where the ray reaches the anchor's z plane; pointOnXPlane is the grabbed
        // point on that plane.
        float t = (mRotationAnchor.position.z - guideRay.origin.z) / guideRay.direction.z; 
        Vector3 pointOnXPlane = guideRay.origin + guideRay.direction * t;
        Bounds bounds = GetComponentInChildren<Collider>().bounds;
        // Maps the grab height inside the collider bounds to -1..1. Example: min y 0, size 2, hit
        // y 1.5 gives (0.75 - 0.5) * 2 = 0.5, and a hit at the bottom gives -1.
        mRotationStrength = ((pointOnXPlane.y - bounds.min.y) / bounds.size.y - 0.5f) * 2f;
        
        Vector3 localPoint = mRotationAnchor.parent.InverseTransformPoint(pointOnXPlane) - mRotationAnchor.localPosition;

        // Moves the pivot to the grabbed point and shifts every child back by the same offset, so
        // the visuals stay put but rotate around where the user grabbed.
        mRotationAnchor.localPosition += localPoint;

        for(int i = 0; i < mRotationAnchor.childCount; i++)
        {
            mRotationAnchor.GetChild(i).localPosition -= localPoint;
        }
	}
    
    protected override void InputUpdate(Vector3 screenPosition, Vector3 delta)
    {
        base.InputUpdate(screenPosition, delta);

        // Turns around world z in proportion to the horizontal drag delta; grabbing below the
        // middle makes the strength negative and reverses the turn.
        mRotationAnchor.Rotate(new Vector3(0, 0, -mDelta.x * Time.deltaTime * mRotationStrength * ROTATION_STRENGTH_ON_DRAG), Space.World);

        if (Mathf.Abs(mDelta.x) > 0.05f)
        {
            factor = 0;
        }
    }

    protected override void InputEnd()
    {
        base.InputEnd();
        mTimer = 0;

    }

	protected override void Update ()
	{
		// Movement only runs when not stopped by StopUpdate or DestroyBallon and the state is
		// Game; the rotation and destroy checks below run every frame.
		if(mUpdatePosition == true && GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game)
		{
			base.Update();

			if(mHasInput == false)
			{
				if (mTutorialCountdown > 0)
				{
					mTutorialCountdown -= Time.deltaTime;
					
					if (mTutorialCountdown <= 0)
					{
						TutorialSystem.GetInstance().ShowTutorial<TutorialReadBalloon>(this.gameObject);
					}
				}

				Vector3 screenPosition = Camera.main.WorldToScreenPoint(transform.position);

				float thresholdX = ScreenData.dpi / 2.54f; // 10 mm
				bool atRightBorder = screenPosition.x > Screen.width - thresholdX;
				// The left border also includes the current width of the shop HUD.
				bool atLeftBorder = screenPosition.x < GlobalGameObjects.ShopHud.GetCurrentWidth() + thresholdX;

                float WORLD_BORDER_THRESHOLD = 0.25f;

				// The countdown only keeps falling while the balloon sits at a border, because the
				// block below resets it whenever it is off both borders. So roughly 55 to 65 s
				// spent at an edge sets mMoveTowardsScreen.
				if(mMoveCountdown > 0)
				{
					mMoveCountdown -= Time.deltaTime;
					if(mMoveCountdown <= 0 && !mMoveTowardsScreen)
					{
						if (atLeftBorder || atRightBorder)
                        {
                            mMoveTowardsScreen = true;
						}
					}
				}

				Vector3 newPosition = transform.position;

				if(mAtHighestPoint)
				{
					mTimer += Time.deltaTime;
					// Bobs with a period of 2 s and an amplitude of 0.05 around mMinPosY, with a
					// matching scaled offset in z.
					float timePosition = Mathf.Sin(mTimer * Mathf.PI) * 0.05f;
					float timeRot = Mathf.Sin(0.20943952f) * timePosition;
					newPosition.y = mMinPosY + timePosition;
					newPosition.z = mPositionZ + timeRot;
				}

				if(!atLeftBorder && !atRightBorder)
				{
					mMoveCountdown = UnityEngine.Random.Range(moveCountdownValues.x, moveCountdownValues.y);
					mMoveTowardsScreen = false;
				}


                for (int i = mOtherBalloons.Count - 1; i >= 0; --i)
                {

                    if (mOtherBalloons[i] == null)
                    {
                        // DESTROY CAN BE CALLED BEFORE COLLISION IS UPDATED
                        mOtherBalloons.RemoveAt(i);
                        continue;
                    }
					float avoidanceSpeed = 0.75f;
					float xDistanceToOtherBalloon = (transform.position.x - mOtherBalloons[i].transform.position.x);

                    // Per neighbour at x distance d, the acceleration is clamp(sign(d) * 0.75 - d,
                    // -0.75, 0.75). Example: d = 0.25 gives +0.5. At d = 0 Mathf.Sign returns 1,
                    // so the push goes to +x.
                    mSpeedX += Mathf.Clamp(Mathf.Sign(xDistanceToOtherBalloon) * avoidanceSpeed - xDistanceToOtherBalloon, -avoidanceSpeed, avoidanceSpeed) * Time.deltaTime;

                }


				// Accelerates at 1 unit/s² toward the inside, capped at MAX_SPEED. Otherwise the
				// same push applies within 0.25 of the world x borders. When neither applies, the
				// speed eases toward 0 and snaps to 0 below 0.001.
				if(mMoveTowardsScreen)
				{
					if(atLeftBorder)
					{
						mSpeedX = Mathf.Min(mSpeedX + Time.deltaTime, MAX_SPEED);
						newPosition.x += mSpeedX * Time.deltaTime;
					}
					else if(atRightBorder)
					{
						mSpeedX = Mathf.Max(mSpeedX - Time.deltaTime, -MAX_SPEED);
						newPosition.x += mSpeedX * Time.deltaTime;
					}
				}
                else if(newPosition.x < GlobalGameObjects.WorldConstraints.worldMin.x + WORLD_BORDER_THRESHOLD)
				{
					mSpeedX = Mathf.Min(mSpeedX + Time.deltaTime, MAX_SPEED); 
					newPosition.x += mSpeedX * Time.deltaTime;
                }
                else if (newPosition.x > GlobalGameObjects.WorldConstraints.worldMax.x - WORLD_BORDER_THRESHOLD)
                {
                    mSpeedX = Mathf.Max(mSpeedX - Time.deltaTime, -MAX_SPEED);
                    newPosition.x += mSpeedX * Time.deltaTime;
                }
				else if (mSpeedX != 0)
				{
					mSpeedX = Mathf.Lerp(mSpeedX, 0, Time.deltaTime);
					mSpeedX = Mathf.Abs(mSpeedX) < 0.001f ? 0 : mSpeedX;
					newPosition.x += mSpeedX * Time.deltaTime;
				}

				transform.position = newPosition;

				mShadow.SetDirty();
			}
		}

        // rotate balloon back to normal when stop dragging
       
        factor = Mathf.Min(factor + Time.deltaTime / 0.5f, 1);
        // Returns toward the rest rotation only while the horizontal drag delta is under 0.05, at
        // rate deltaTime * factor * 4.
        if (Mathf.Abs(mDelta.x) < 0.05f)
        {
            mRotationAnchor.rotation = Quaternion.Slerp(mRotationAnchor.rotation, Quaternion.Euler(12, 0, 0), Time.deltaTime * factor * ROTATION_DAMPING_FACTOR);
        }

        // keep balloon straight
        Vector3 rotation = mRotationAnchor.rotation.eulerAngles;
        // eulerAngles.z lies in 0..360, so values between 180 and 315 are tilts beyond -45 and are
        // set to 315, and values between 45 and 180 are set to 45.
        if (rotation.z < 315 && rotation.z > 180)
        {
            mRotationAnchor.rotation = Quaternion.Euler(rotation.x, rotation.y, 315);
        }
        else if (rotation.z > 45 && rotation.z < 180)
        {
            mRotationAnchor.rotation = Quaternion.Euler(rotation.x, rotation.y, 45);
        }
        
        if (mShouldBeDestroyed)
        {
            AnimatorStateInfo currentState = mAnimator.GetCurrentAnimatorStateInfo(0);
            // Waits until layer 0 is in the "Destroy" state and has played through once
            // (normalizedTime >= 1).
            if (currentState.IsName("Destroy") && currentState.normalizedTime >= 1)
            {
                Destroy(gameObject);
            }
        }
	}

	void OnTriggerEnter(Collider other)
	{
		// Tracks only objects tagged "Balloon", without duplicates.
		if(other.CompareTag("Balloon") && !mOtherBalloons.Contains(other.gameObject))
		{
			mOtherBalloons.Add(other.gameObject);
		}
	}

	void OnTriggerExit(Collider other)
	{
        if (other.CompareTag("Balloon") && mOtherBalloons.Contains(other.gameObject))
		{
			mOtherBalloons.Remove(other.gameObject);
		}
	}

	/// <summary>
	/// With no Animator the object is destroyed at once; otherwise the Destroy trigger starts the
	/// animation that Update waits for. Then the shadow fades out, the pool's save flag is cleared,
	/// the tutorial is finished, the subclass chooses whether movement continues, and all input is
	/// released and blocked.
	/// </summary>
	public virtual void DestroyBallon(bool success)
	{
        if (mAnimator == null)
            mAnimator = GetComponent<Animator>();

        if (mAnimator == null)
        {
            Destroy(gameObject);
        }
        else
        {
            mAnimator.SetTrigger("Destroy");
        }

        ShadowMeshGenerator generator = GetComponent<ShadowMeshGenerator>();
        generator.StartCoroutine("FadeShadow", new MeshGenerator.FadingInfo() { fadeIn = false, destroyAfterFadeout = true, duration = 0.5f});

        SaveGameObjectPool pool = GetComponent<SaveGameObjectPool>();
        if(pool != null)
        {
            pool.save = false;
        }

        mShouldBeDestroyed = true;
        Helper.PlaySoundWhenUnpaused(this, "BalloonDestroy", transform.position);
        TutorialSystem.GetInstance().FinishTutorial<TutorialReadBalloon>();
        mUpdatePosition = UpdatePositionOnDestroy();
        mInputHandler.ReleaseAllInputs(true);
        mInputHandler.BlockInput(true);
    }

    /// <summary>
    /// Default false stops the movement block in Update during the destroy animation; subclasses
    /// return true to keep it.
    /// </summary>
    protected virtual bool UpdatePositionOnDestroy()
    {
        return false;
    }

    /// <summary>
    /// Ignores taps within 0.3 s of the last popup. Example: last popup at 10.0, tap at 10.2: 10.3
    /// &lt; 10.2 is false, so no popup.
    /// </summary>
    void OpenPopup(Vector3 screenPosition)
    {
        if (mInputTime + 0.3f < Time.timeSinceLevelLoad)
		{
			mInputTime = Time.timeSinceLevelLoad;
			ShowPopup(screenPosition);
		}
	}

    protected abstract void ShowPopup(Vector3 screenPosition);

    #region IActivatableOnTap implementation

    /// <summary>
    /// Never claims the begin, so other listeners still receive it.
    /// </summary>
    public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        return false;
    }

    /// <summary>
    /// Always returns false, so lower-priority listeners still get justCleanUp false. In clean-up
    /// mode nothing happens.
    /// </summary>
    public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        if (!justCleanUp)
        {
			if(OnBalloonTapped !=  null)
			{
				OnBalloonTapped();
			}
			else
			{
				OpenPopup(screenPosition);
			}
			return false;
        }

        return false;
    }

    public int GetPriority()
    {
        return 0;
    }

    public bool ReceiveHitEvents()
    {
        return true;
    }

    #endregion

    #region ISaveable implementation

    /// <summary>
    /// Stops movement and blocks input; OnActivated reverses both.
    /// </summary>
    public void StopUpdate()
    {
        mUpdatePosition = false;
        mInputHandler.BlockInput(true);
    }

    public virtual void OnLoad(List<System.Type> attributes)
    {
        // Registers this object with the challenge controller under its saved identifier.
        GlobalGameObjects.ChallengeController.AddBalloon(mIdentifier, gameObject);
    }

    #endregion

    #region IPoolable implementation

    /// <summary>
    /// Re-registering is harmless because RegisterActivatable skips duplicates. Resetting to the
    /// default keeps a negative default, and so a disabled tutorial, disabled.
    /// </summary>
    public void OnActivated()
    {
        mUpdatePosition = true;
        mInputHandler.BlockInput(false);

        ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();
        if (activateOnTap != null)
            activateOnTap.RegisterActivatable(this);

        mTutorialCountdown = mTutorialCountdownDefault;
    }

    public void OnDeactivated()
    {
        mHandler.ReleaseAllInputs(false);
        // Cleared so stale neighbours from a previous use don't push the balloon after it is taken
        // from the pool again.
        mOtherBalloons.Clear();

		ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();
		if(activateOnTap != null)
			activateOnTap.UnregisterActivatable(this);
	}

    /// <summary>
    /// Caches the components used by the other methods and puts every renderer, inactive ones
    /// included, on the cloud sorting layer and order.
    /// </summary>
    public void OnCreated()
    {
        mAnimator = GetComponent<Animator>();
        mInputHandler = GetComponent<ModularInputHandler>();
        mRotationAnchor = Extensions.GetChildWithTag(transform, "AnimatedObject");

        ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();
        if (activateOnTap != null)
            activateOnTap.RegisterActivatable(this);

        Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].sortingLayerName = Cloud.CloudMaster.SORTING_LAYER_CLOUD_NAME;
            renderers[i].sortingOrder     = Cloud.CloudMaster.SORTING_LAYER_CLOUD_ORDER;
        }
    }

    public int GetPoolPriority()
    {
        return 1;
    }

    #endregion
}
