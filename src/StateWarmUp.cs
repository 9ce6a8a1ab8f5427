/*
 * Runs in three phases: a lie-down clip, a loop of lying idle clips, then a stand-up clip. The
 * state only ends after standing up. That happens once the heat reaches kWarmEnough, the target is
 * lost, or kMaxDuration seconds pass. Only the first of these counts as success.
 */
using UnityEngine;

/// <summary>
/// The sheep lies down by a heat source (its ColorizableSheep takes the heat) until it is warm,
/// then stands up.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateWarmUp")]
public class StateWarmUp : TargetState
{
	private const float kMaxDuration = 30f;
	private const float kWarmEnough = 0f;

	private float mTimer;
	private float mTotalTime;
	private bool mLyingDown;
	private bool mStandingUp;
	private bool mWarm;
	private bool mNaked;

	protected override void SetEnergyFactor()
	{
		mFlockSheep.energyFactor = 0.5f;
	}

	protected override void BeginState(ISheepState previousState)
	{
		GetComponent<SheepMover>().StopMovement();
		// Being naked only picks which lie-down clip plays.
		mNaked = GetComponent<WoolSizeController>() != null && GetComponent<WoolSizeController>().GetWoolSize() == WoolSizeController.WoolSize.kSizeNaked;

		AnimationData anim = mNaked ? Animations.FullGotoWarmNaked : Animations.FullGotoWarmWool;
		mSheepAnimationController.PlayAnimation(anim);
		mTimer = mSheepAnimationController.GetAnimationDuration(anim) - 0.1f;
		mLyingDown = true;
	}

	protected override void EndState(ISheepState nextState)
	{
		base.EndState(nextState);

		if (mWarm)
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

		mTotalTime += Time.deltaTime;
		mTimer -= Time.deltaTime;

		if (mStandingUp)
		{
			if (mTimer <= 0f)
			{
				mSheepStateMachine.EndState();
			}
			return;
		}

		if (mTimer <= 0f)
		{
			// Lying by the heat: the idle clips alternate.
			mLyingDown = false;
			float r = Random.value;
			// Half of the idle turns use the default clip. The blinking and watching clips get a
			// quarter each.
			AnimationData idle = r < 0.5f ? Animations.FullWarmWoolDefault : (r < 0.75f ? Animations.FullWarmWoolIdleBlinking : Animations.FullWarmWoolIdleWatching);
			mSheepAnimationController.PlayAnimation(idle);
			// Without the 0.1 s trim, each idle clip plays fully before the next is chosen.
			mTimer = mSheepAnimationController.GetAnimationDuration(idle);
		}

		bool warm = mFlockSheep.heat.value >= kWarmEnough;
		// The check waits until the lie-down clip is done. mTotalTime includes that time, so a 30
		// s timeout counts it too.
		if (!mLyingDown && (warm || IsTargetLost() || mTotalTime > kMaxDuration))
		{
			mWarm = warm;
			mStandingUp = true;
			mSheepAnimationController.PlayAnimation(Animations.FullWarmStandUp);
			mTimer = mSheepAnimationController.GetAnimationDuration(Animations.FullWarmStandUp) - 0.1f;
		}
	}

	public override bool AllowThoughtBubble()
	{
		return false;
	}
}
