using UnityEngine;

/// <summary>
/// The sheep takes from its target consumable while the clip runs; the consumable's factors feed
/// its needs. Emptying the consumable or finishing the clip succeeds, losing the target fails.
/// </summary>
public abstract class StateConsume : TargetState
{
	// How much of a consumable one second takes, times the sheep's consume factor.
	private const float kConsumePerSecond = 10f;

	private float mTimer;
	private bool mFinished;
	private Consumable mConsumable;

	/// <summary>
	/// The clip of this way of eating or drinking.
	/// </summary>
	protected abstract AnimationData GetConsumeAnimation();

	/// <summary>
	/// Counts the meal for the quests that wait for it.
	/// </summary>
	protected abstract void OnConsumed();

	protected override void BeginState(ISheepState previousState)
	{
		mConsumable = target as Consumable;
		GetComponent<SheepMover>().StopMovement();
		AnimationData anim = GetConsumeAnimation();
		mSheepAnimationController.PlayAnimation(anim);
		mTimer = mSheepAnimationController.GetAnimationDuration(anim) - 0.1f;
	}

	protected override void EndState(ISheepState nextState)
	{
		base.EndState(nextState);

		if (mFinished)
		{
			OnConsumed();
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

		if (IsTargetLost())
		{
			mSheepStateMachine.EndState();
			return;
		}

		Consume(mConsumable, kConsumePerSecond * mFlockSheep.animationConsumeFactor * Time.deltaTime);

		mTimer -= Time.deltaTime;
		if (mTimer <= 0f || mConsumable == null || mConsumable.consumeValue <= 0f)
		{
			mFinished = true;
			mSheepStateMachine.EndState();
		}
	}
}
