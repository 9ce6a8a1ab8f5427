using UnityEngine;

/// <summary>
/// A baby jumps aside from a lightning flash.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateAvoidFlash")]
public class StateAvoidFlash : ISheepState
{
	private float mTimer;
	private bool mFinished;

	protected override void BeginState(ISheepState previousState)
	{
		GetComponent<SheepMover>().StopMovement();
		Play(Animations.BabyFullDodgeLightning);
		SheepMover mover = GetComponent<SheepMover>();
		// The jump goes away from where the sheep looks.
		mover.AddVelocity(new Vector3(mover.IsFlipped() ? -1f : 1f, 3f, 0f));
	}

	protected override void EndState(ISheepState nextState)
	{
		if (mFinished)
		{
			mFlockSheep.mood = Mathf.Max(FlockSheep.MOOD_MIN, mFlockSheep.mood - 10f);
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
