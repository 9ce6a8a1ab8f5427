using UnityEngine;

/// <summary>
/// The player pulls the sheep's tail (to let it roll away). The tail follows the pull up to
/// kMaxPull; pulling further makes the sheep slip out of the player's hold.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateUserInputRoll")]
public class StateUserInputRoll : ISheepState
{
	private const float kMaxPull = 1.8f;
	// Pulled further than this the tail slips out of the hold.
	private const float kReleasePull = 2.5f;
	private const float kSnapBackSpeed = 10f;

	public Transform tail;

	/// <summary>
	/// The tail springs back to its rest after being let go.
	/// </summary>
	public bool isSnappingBack { get; private set; }

	private Vector3 mTailRest;
	private Vector3 mPull;
	private float mRequestedPull;
	private ModularInputHandler mInputHandler;

	protected override void BeginState(ISheepState previousState)
	{
		GetComponent<SheepMover>().StopMovement();
		mInputHandler = GetComponent<ModularInputHandler>();
		if (tail != null)
		{
			mTailRest = tail.localPosition;
		}
		mSheepAnimationController.ForcePlayAnimation(Animations.FullRollCharge);
	}

	/// <summary>
	/// Sets where the tail is pulled to: with a gamepad an offset from the sheep, with a pointer
	/// the point in the world; zero lets the tail snap back. Returns the pull that was applied.
	/// </summary>
	public Vector3 SetTailPosition(Vector3 position)
	{
		if (position == Vector3.zero)
		{
			isSnappingBack = true;
			mPull = Vector3.zero;
			mRequestedPull = 0f;
			return Vector3.zero;
		}

		bool gamePad = mInputHandler != null && mInputHandler.GetClaimedControllerInputs().Count > 0;
		Vector3 pull = gamePad ? position : position - transform.position;
		pull.z = 0f;

		isSnappingBack = false;
		mRequestedPull = pull.magnitude;
		mPull = Vector3.ClampMagnitude(pull, kMaxPull);

		if (mSheepAnimationController.currentAnim == Animations.FullRollCharge && mPull.sqrMagnitude > 0.01f)
		{
			mSheepAnimationController.PlayAnimation(Random.value < 0.2f ? Animations.FullRollChargeIdleBlinking : Animations.FullRollChargeIdle);
		}

		return gamePad ? mPull : transform.position + mPull;
	}

	public Vector3 GetPullValue()
	{
		return mPull;
	}

	public bool ShouldBeReleased()
	{
		return mRequestedPull > kReleasePull;
	}

	protected override void EndState(ISheepState nextState)
	{
		if (tail != null)
		{
			tail.localPosition = mTailRest;
		}

		if (OnStateSucceded != null)
			OnStateSucceded();
	}

	private void LateUpdate()
	{
		if (HasEnded() || tail == null)
			return;

		Vector3 target = mTailRest;
		if (!isSnappingBack)
		{
			// The pull is in world units; the tail's local space is mirrored with the sheep.
			Vector3 scale = transform.lossyScale;
			target += new Vector3(mPull.x / scale.x, mPull.y / scale.y, 0f);
			tail.localPosition = target;
		}
		else
		{
			tail.localPosition = Vector3.MoveTowards(tail.localPosition, target, kSnapBackSpeed * Time.deltaTime);
			if (tail.localPosition == target)
			{
				isSnappingBack = false;
			}
		}
	}

	public override bool CanBeAborted(AbortType abortType)
	{
		return abortType == AbortType.kAbortForced;
	}

	public override bool AllowThoughtBubble()
	{
		return false;
	}

	public override bool CanBeCrashed()
	{
		return false;
	}
}
