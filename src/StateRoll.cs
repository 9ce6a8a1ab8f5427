using UnityEngine;

/// <summary>
/// Let go after its tail was pulled, the sheep rolls away from the pull, turning over, until
/// it comes to rest.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateRoll")]
public class StateRoll : ISheepState
{
	private const float kSpeedPerPull = 4f;
	private const float kFriction = 2.5f;
	private const float kMinSpeed = 0.1f;
	// Degrees the body turns per unit rolled.
	private const float kDegreesPerUnit = 180f;

	/// <summary>
	/// The pull on the tail (sheep-relative); the sheep rolls the opposite way.
	/// </summary>
	public Vector3 force;

	/// <summary>
	/// The tail that was pulled (put back to rest when the roll starts).
	/// </summary>
	public Transform tail;

	private SheepMover mMover;
	private Transform mBody;
	private float mSpeed;
	private float mAngle;
	private bool mStopped;

	protected override void BeginState(ISheepState previousState)
	{
		mMover = GetComponent<SheepMover>();
		mMover.StopMovement();
		GameObject body = GetSheepPart<SheepPartBody>();
		mBody = body != null ? body.transform : null;

		mSpeed = -force.x * kSpeedPerPull;
		mSheepAnimationController.ForcePlayAnimation(Animations.BodyTumble);
		GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeSomersault>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
	}

	protected override void EndState(ISheepState nextState)
	{
		mMover.ResetVelocity();
		if (mBody != null)
		{
			mBody.localRotation = Constant.Quaternion.identity;
		}

		if (mStopped)
		{
			if (OnStateSucceded != null)
				OnStateSucceded();
		}
		else
		{
			if (OnStateFailed != null)
				OnStateFailed();
		}
	}

	private void Update()
	{
		if (HasEnded())
			return;

		float dt = Time.deltaTime;
		mSpeed = Mathf.MoveTowards(mSpeed, 0f, kFriction * dt);

		Vector3 before = transform.position;
		transform.position += new Vector3(mSpeed * dt, 0f, 0f);

		mAngle -= mSpeed * dt * kDegreesPerUnit;
		if (mBody != null)
		{
			mBody.localRotation = Quaternion.Euler(0f, 0f, mAngle);
		}

		// Stopped by its own friction or by the edge of the pasture.
		if (Mathf.Abs(mSpeed) < kMinSpeed || (transform.position - before).sqrMagnitude == 0f)
		{
			mStopped = true;
			mSheepStateMachine.EndState();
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
}
