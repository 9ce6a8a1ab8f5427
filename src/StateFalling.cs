using UnityEngine;

/// <summary>
/// The sheep flies with the given force (a starting velocity) and falls until it lands.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateFalling")]
public class StateFalling : ISheepState
{
	public Vector3 force = Vector3.zero;

	/// <summary>
	/// After landing the sheep looks at what is near (PlanController.StartGuessIntention).
	/// </summary>
	public bool guessIntentionWhenLanded;

	private SheepMover mMover;
	private bool mLanded;
	private float mTimeInAir;

	protected override void BeginState(ISheepState previousState)
	{
		mMover = GetComponent<SheepMover>();
		mMover.SetDirection(Vector3.zero);
		mMover.useGravity = true;
		mMover.ResetVelocity();
		mMover.AddVelocity(force);
		mSheepAnimationController.ForcePlayAnimation(Animations.FullFalling);
	}

	protected override void EndState(ISheepState nextState)
	{
		if (mLanded)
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

		mTimeInAir += Time.deltaTime;
		// The first frame has not moved yet, so the ground is checked from the second on.
		if (mTimeInAir > Time.deltaTime && mMover.isGrounded)
		{
			mLanded = true;
			StateLanding landing = gameObject.AddComponent<StateLanding>();
			landing.guessIntentionWhenLanded = guessIntentionWhenLanded;
			mSheepStateMachine.ForceState(landing);
		}
	}

	public override bool CanBeAborted(AbortType abortType)
	{
		return abortType != AbortType.kAbortByState;
	}

	public override bool AllowThoughtBubble()
	{
		return false;
	}

	public override bool CanBeCrashed()
	{
		return false;
	}

	public override bool SupportsSmoothFlip()
	{
		return false;
	}
}
