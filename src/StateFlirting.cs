using UnityEngine;

/// <summary>
/// The sheep flirts with its partner (the ram talks, the ewe answers).
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateFlirting")]
public class StateFlirting : ISheepState
{
	private float mTimer;
	private bool mFinished;

	protected override void BeginState(ISheepState previousState)
	{
		GetComponent<SheepMover>().StopMovement();
		Play(mFlockSheep.gender == FlockSheep.SheepGender.Male ? Animations.HeadLoveTalkMale : Animations.FullBahShort);
	}

	protected override void EndState(ISheepState nextState)
	{
		if (mFinished)
		{
			mFlockSheep.mood = Mathf.Min(mFlockSheep.mood + 10f, FlockSheep.MOOD_MAX);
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
