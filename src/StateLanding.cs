/*
 * Plays the landing clip and counts down its length less 0.1 s, but only while the sheep stands on
 * the ground. When the timer reaches zero, the state ends itself and may ask PlanController to
 * guess an intention.
 */
using UnityEngine;

/// <summary>
/// The sheep comes down on its feet (also how a newly bought baby arrives).
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateLanding")]
public class StateLanding : ISheepState
{
	public bool guessIntentionWhenLanded;

	private float mTimer;
	private SheepMover mMover;

	protected override void BeginState(ISheepState previousState)
	{
		mMover = GetComponent<SheepMover>();
		mMover.SetDirection(Vector3.zero);
		mMover.useGravity = true;
		mSheepAnimationController.ForcePlayAnimation(Animations.FullLanding);
		mTimer = mSheepAnimationController.GetAnimationDuration(Animations.FullLanding) - 0.1f;
	}

	protected override void EndState(ISheepState nextState)
	{
		// A timer still above zero means another state cut the landing short, which counts as
		// failure.
		if (mTimer <= 0f)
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

		// The clip only runs once the sheep is down.
		if (!mMover.isGrounded)
		{
			return;
		}

		mTimer -= Time.deltaTime;
		if (mTimer <= 0f)
		{
			mSheepStateMachine.EndState();
			if (guessIntentionWhenLanded)
			{
				GetComponent<PlanController>().StartGuessIntention();
			}
		}
	}

	public override bool CanBeAborted(AbortType abortType)
	{
		// Only aborts requested by another state are refused; every other abort type can still end
		// the landing.
		return abortType != AbortType.kAbortByState;
	}

	public override bool AllowThoughtBubble()
	{
		return false;
	}
}
