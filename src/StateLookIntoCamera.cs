using UnityEngine;

/// <summary>
/// The sheep turns its head to the player and bleats.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateLookIntoCamera")]
public class StateLookIntoCamera : ISheepState
{
	private float mTimer;
	private bool mFinished;

	protected override void BeginState(ISheepState previousState)
	{
		GetComponent<SheepMover>().StopMovement();
		Play(Random.value < 0.5f ? Animations.FullBahShort : Animations.FullBahLong);
	}

	protected override void EndState(ISheepState nextState)
	{
		if (mFinished)
		{
			mFlockSheep.playValue.value += 5f;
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
