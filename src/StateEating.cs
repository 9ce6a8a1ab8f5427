using UnityEngine;

/// <summary>
/// The sheep eats its target: while the eating clip runs it takes from the consumable, whose
/// factors feed its needs. Emptying the food or finishing the clip succeeds.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateEating")]
public class StateEating : TargetState
{
	// How much of a consumable one second of eating takes, times the sheep's consume factor.
	private const float kConsumePerSecond = 10f;

	private float mTimer;
	private bool mFinished;
	private Consumable mConsumable;

	protected override void BeginState(ISheepState previousState)
	{
		mConsumable = target as Consumable;
		GetComponent<SheepMover>().StopMovement();
		mSheepAnimationController.PlayAnimation(Animations.FullEating);
		mTimer = mSheepAnimationController.GetAnimationDuration(Animations.FullEating) - 0.1f;
	}

	protected override void EndState(ISheepState nextState)
	{
		base.EndState(nextState);

		if (mFinished)
		{
			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeSheepEat>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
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
