using UnityEngine;

/// <summary>
/// Moves the sheep over the ground of the WorldGenerator: walks in the direction the states give,
/// falls under gravity when lifted and turns (flips) towards where it walks. An unflipped sheep
/// (positive x scale) faces -x.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/SheepMover")]
public class SheepMover : MonoBehaviour, IPoolable
{
	public const float MOVEMENT_SPEED_DEFAULT = 0.5f;
	public const float MOVEMENT_SPEED_QUICK = 0.8f;
	public const float MOVEMENT_SPEED_FAST = 1.1f;

	private const float kGravity = 9.81f;
	private const float kGroundTolerance = 0.01f;

	public float speed = MOVEMENT_SPEED_DEFAULT;
	public bool useGravity = true;

	public bool isGrounded { get; private set; }

	/// <summary>
	/// Height of the sheep above the ground below it.
	/// </summary>
	public float groundDistance { get; private set; }

	private Vector3 mDirection = Vector3.zero;
	private Vector3 mVelocity = Vector3.zero;
	private Vector3 mTarget;
	private Vector3 mLookTarget;
	private bool mHasTarget;

	private bool mTurning;
	private float mTurnTimer;
	private bool mTurnSecondHalf;
	private bool mTurnToFlipped;
	private AnimationData mAnimationAfterTurn;

	private BaseAnimationController mAnimationController;
	private SheepStateMachine mStateMachine;
	private ShadowMeshGenerator mShadow;

	private void Awake()
	{
		CacheComponents();
	}

	private void CacheComponents()
	{
		mAnimationController = GetComponent<BaseAnimationController>();
		mStateMachine = GetComponent<SheepStateMachine>();
		mShadow = GetComponent<ShadowMeshGenerator>();
	}

	public void SetDirection(Vector3 direction)
	{
		mDirection = direction;
	}

	/// <summary>
	/// Where the walk ends and what the sheep looks at when it stops there.
	/// </summary>
	public void SetTarget(Vector3 target, Vector3 lookTarget)
	{
		mTarget = target;
		mLookTarget = lookTarget;
		mHasTarget = true;
	}

	public void ResetTarget()
	{
		mHasTarget = false;
	}

	/// <summary>
	/// Stops walking; a sheep with a look target turns to face it.
	/// </summary>
	public void StopMovement()
	{
		mDirection = Vector3.zero;
		mVelocity.x = 0f;
		mVelocity.z = 0f;

		if (mHasTarget && !mTurning)
		{
			bool lookRight = mLookTarget.x > transform.position.x;
			if (Mathf.Abs(mLookTarget.x - transform.position.x) > 0.05f && lookRight != IsFlipped())
			{
				TurnAround(lookRight, true, null);
			}
		}
	}

	public void ResetVelocity()
	{
		mVelocity = Vector3.zero;
	}

	public void AddVelocity(Vector3 velocity)
	{
		mVelocity += velocity;
	}

	public bool IsFlipped()
	{
		return transform.localScale.x < 0f;
	}

	public bool IsTurning()
	{
		return mTurning;
	}

	/// <summary>
	/// Turns the sheep so that it is flipped (faces +x) or not. Instantly, or with the two turn
	/// clips, after which animationAfterTurn (or the idle body) plays.
	/// </summary>
	public void TurnAround(bool flipped, bool instant = false, AnimationData animationAfterTurn = null)
	{
		if (mAnimationController == null)
		{
			CacheComponents();
		}

		if (instant || mAnimationController == null)
		{
			mTurning = false;
			SetFlipped(flipped);
			if (animationAfterTurn != null && mAnimationController != null)
			{
				mAnimationController.PlayAnimation(animationAfterTurn);
			}
			return;
		}

		if (flipped == IsFlipped() && !mTurning)
		{
			if (animationAfterTurn != null)
			{
				mAnimationController.PlayAnimation(animationAfterTurn);
			}
			return;
		}

		mTurning = true;
		mTurnSecondHalf = false;
		mTurnToFlipped = flipped;
		mAnimationAfterTurn = animationAfterTurn != null ? animationAfterTurn : Animations.BodyIdleSeparated;
		mAnimationController.ForcePlayAnimation(Animations.BodySheepTurn01);
		mTurnTimer = mAnimationController.GetAnimationDuration(Animations.BodySheepTurn01);
	}

	private void SetFlipped(bool flipped)
	{
		Vector3 scale = transform.localScale;
		scale.x = flipped ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
		transform.localScale = scale;

		if (mShadow != null)
		{
			mShadow.SetFlipped(flipped);
			mShadow.SetDirty();
		}
	}

	private void UpdateTurn(float dt)
	{
		mTurnTimer -= dt;
		if (mTurnTimer > 0f)
		{
			return;
		}

		if (!mTurnSecondHalf)
		{
			// The sprite is mirrored between the two halves of the turn.
			SetFlipped(mTurnToFlipped);
			mTurnSecondHalf = true;
			mAnimationController.ForcePlayAnimation(Animations.BodySheepTurn02);
			mTurnTimer = mAnimationController.GetAnimationDuration(Animations.BodySheepTurn02);
		}
		else
		{
			mTurning = false;
			mAnimationController.ForcePlayAnimation(mAnimationAfterTurn);
		}
	}

	private void Update()
	{
		float dt = Time.deltaTime;
		Vector3 position = transform.position;
		float groundHeight = GlobalGameObjects.WorldGenerator.GetGroundHeight(position);

		if (mTurning)
		{
			UpdateTurn(dt);
		}

		// Walking: only on the ground and not while turning.
		Vector3 walk = new Vector3(mDirection.x, 0f, mDirection.z);
		if (!mTurning && isGrounded && walk.sqrMagnitude > 0.0001f)
		{
			walk.Normalize();
			bool faceRight = walk.x > 0f;
			if (Mathf.Abs(walk.x) > 0.1f && faceRight != IsFlipped())
			{
				ISheepState state = mStateMachine != null ? mStateMachine.GetCurrentState() : null;
				bool smooth = state != null && state.SupportsSmoothFlip();
				AnimationData after = mAnimationController != null ? mAnimationController.currentAnim : null;
				TurnAround(faceRight, !smooth, after);
			}
			else
			{
				position += walk * speed * dt;
			}
		}

		// Thrown or dropped sheep keep their horizontal velocity until they land.
		position += new Vector3(mVelocity.x, 0f, mVelocity.z) * dt;

		if (useGravity)
		{
			if (position.y > groundHeight + kGroundTolerance || mVelocity.y > 0f)
			{
				mVelocity.y -= kGravity * dt;
				position.y += mVelocity.y * dt;
			}

			if (position.y <= groundHeight + kGroundTolerance && mVelocity.y <= 0f)
			{
				position.y = groundHeight;
				mVelocity = Vector3.zero;
			}
		}
		else
		{
			mVelocity.y = 0f;
		}

		// The pasture's edges hold the sheep in.
		if (GlobalGameObjects.WorldConstraints != null)
		{
			Vector2 min = GlobalGameObjects.WorldConstraints.worldMin;
			Vector2 max = GlobalGameObjects.WorldConstraints.worldMax;
			position.x = Mathf.Clamp(position.x, min.x, max.x);
			position.z = Mathf.Clamp(position.z, min.y, max.y);
		}

		groundDistance = position.y - GlobalGameObjects.WorldGenerator.GetGroundHeight(position);
		isGrounded = groundDistance <= kGroundTolerance;

		if (position != transform.position)
		{
			transform.position = position;
			if (mShadow != null)
			{
				mShadow.SetDirty();
			}
		}
	}

	#region IPoolable implementation
	public void OnActivated()
	{
		mDirection = Vector3.zero;
		mVelocity = Vector3.zero;
		mHasTarget = false;
		mTurning = false;
		useGravity = true;
		speed = MOVEMENT_SPEED_DEFAULT;
	}

	public void OnDeactivated()
	{
		mDirection = Vector3.zero;
		mVelocity = Vector3.zero;
		mTurning = false;
	}

	public void OnCreated()
	{
		CacheComponents();
	}

	public int GetPoolPriority()
	{
		return (int)PoolController.ePoolPersistence.kSceneObjectsHighPriority;
	}
	#endregion
}
