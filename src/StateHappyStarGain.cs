using UnityEngine;

/// <summary>
/// A happy sheep gives a happy star: it jumps for joy and a star appears above it.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateHappyStarGain")]
public class StateHappyStarGain : ISheepState
{
	private float mTimer;
	private bool mFinished;

	protected override void BeginState(ISheepState previousState)
	{
		GetComponent<SheepMover>().StopMovement();
		Play(Animations.FullHappyStarGain);
	}

	protected override void EndState(ISheepState nextState)
	{
		if (mFinished)
		{
			ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kDefaultResourceStar, 0, false, true, transform.position + Vector3.up * 1.5f);
			// Giving the star spends some of the joy.
			mFlockSheep.mood = Mathf.Max(0f, mFlockSheep.mood - FlockSheep.kHappyStarMood);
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
