using UnityEngine;

/// <summary>
/// The sheep drinks from its target while the drinking clip runs, taking from the water source
/// whose factors quench its thirst.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateDrinking")]
public class StateDrinking : TargetState
{
	// How much of a consumable one second of drinking takes, times the sheep's consume factor.
	private const float kConsumePerSecond = 10f;

	private float mTimer;
	private bool mFinished;
	private Consumable mConsumable;

	/// <summary>
	/// The clip of this way of drinking.
	/// </summary>
	protected virtual AnimationData GetDrinkAnimation()
	{
		return Animations.FullDrinking;
	}

	protected override void BeginState(ISheepState previousState)
	{
		mConsumable = target as Consumable;
		GetComponent<SheepMover>().StopMovement();
		AnimationData anim = GetDrinkAnimation();
		mSheepAnimationController.PlayAnimation(anim);
		mTimer = mSheepAnimationController.GetAnimationDuration(anim) - 0.1f;
	}

	protected override void EndState(ISheepState nextState)
	{
		base.EndState(nextState);

		if (mFinished)
		{
			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeSheepDrink>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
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
