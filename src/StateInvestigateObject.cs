/*
 * The sheep stops and plays one of three investigate clips on its target, ending 0.1 s before the
 * clip does. Only a clip that ran out raises the sheep's play value and succeeds.
 */
using UnityEngine;

/// <summary>
/// The sheep sniffs at its target; being curious is a little play.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateInvestigateObject")]
public class StateInvestigateObject : TargetState
{
	private const float kPlayValueGain = 10f;

	private float mTimer;

	protected override void BeginState(ISheepState previousState)
	{
		GetComponent<SheepMover>().StopMovement();

		float r = Random.value;
		// Each clip has roughly a one-in-three chance: below 0.33, below 0.66, or the rest.
		AnimationData anim = r < 0.33f ? Animations.FullInvestigate1 : (r < 0.66f ? Animations.FullInvestigate2 : Animations.FullSniff);
		mSheepAnimationController.PlayAnimation(anim);
		mTimer = mSheepAnimationController.GetAnimationDuration(anim) - 0.1f;
	}

	protected override void EndState(ISheepState nextState)
	{
		base.EndState(nextState);

		// A cut-short state keeps a positive timer, so it gains no play value.
		if (mTimer <= 0f)
		{
			mFlockSheep.playValue.value += kPlayValueGain;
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

		mTimer -= Time.deltaTime;
		if (mTimer <= 0f)
		{
			mSheepStateMachine.EndState();
		}
	}
}
