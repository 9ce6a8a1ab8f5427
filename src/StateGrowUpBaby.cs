using UnityEngine;

/// <summary>
/// A baby grows up: after the grow-up clip an adult sheep takes its place.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateGrowUpBaby")]
public class StateGrowUpBaby : ISheepState
{
	private float mTimer;
	private bool mFinished;

	protected override void BeginState(ISheepState previousState)
	{
		GetComponent<SheepMover>().StopMovement();
		Play(Animations.BabyFullGrowUp);
	}

	protected override void EndState(ISheepState nextState)
	{
		if (mFinished)
		{
			// The adult that takes this baby's place carries on; this sheep goes back to the pool.
			mFlockSheep.GrowUp();
			if (OnStateSucceded != null)
				OnStateSucceded();
		}
		else
		{
			if (OnStateFailed != null)
				OnStateFailed();
		}
	}

	/// <summary>
	/// Plays the clip and ends the state 0.1 s before the clip ends.
	/// </summary>
	private void Play(AnimationData anim)
	{
		mSheepAnimationController.ForcePlayAnimation(anim);
		mTimer = mSheepAnimationController.GetAnimationDuration(anim) - 0.1f;
	}

	private void Update()
	{
		if (HasEnded())
			return;

		mTimer -= Time.deltaTime;
		if (mTimer <= 0f)
		{
			mFinished = true;
			mSheepStateMachine.EndState();
		}
	}
}
