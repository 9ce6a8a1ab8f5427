/*
 * Holds the sheep still with the idle clip and head animation for duration seconds, then ends
 * itself. It succeeds only when the countdown ran out, so being replaced sooner counts as failure.
 */
using UnityEngine;

/// <summary>
/// The sheep stands still for duration seconds.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateIdleForSeconds")]
public class StateIdleForSeconds : ISheepState
{
	public float duration = 2f;

	private float mTimer;

	protected override void BeginState(ISheepState previousState)
	{
		mTimer = duration;
		GetComponent<SheepMover>().StopMovement();
		mSheepAnimationController.PlayAnimation(Animations.BodyIdleSeparated);
	}

	protected override void EndState(ISheepState nextState)
	{
		// A zero or negative duration succeeds on the first frame.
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

		UpdateHeadAnimation();
		mTimer -= Time.deltaTime;
		if (mTimer <= 0f)
		{
			mSheepStateMachine.EndState();
		}
	}
}
