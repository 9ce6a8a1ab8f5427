using UnityEngine;

/// <summary>
/// The two sheep cuddle; a heart rises between them and their love is answered.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateCuddling")]
public class StateCuddling : ISheepState
{
	private float mTimer;
	private bool mFinished;

	public Vector3 heartSpawnPosition;

	protected override void BeginState(ISheepState previousState)
	{
		GetComponent<SheepMover>().StopMovement();
		Play(mFlockSheep.gender == FlockSheep.SheepGender.Male ? Animations.FullLoveMale : Animations.FullLoveFemale);
		GameObject heart = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kSheepHeart, 0, false, true, heartSpawnPosition);
		if (heart != null)
		{
			heart.transform.position = heartSpawnPosition;
		}
	}

	protected override void EndState(ISheepState nextState)
	{
		if (mFinished)
		{
			mFlockSheep.love.value = SheepValue.LIMIT_MAX;
			mFlockSheep.mood = Mathf.Max(mFlockSheep.mood, 60f);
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
