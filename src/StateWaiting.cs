using UnityEngine;

/// <summary>
/// The sheep waits for its partner of an interaction. SetSuccessful ends the wait; a partner that
/// does not come within kMaxWaitTime lets it fail.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateWaiting")]
public class StateWaiting : ISheepState
{
	private const float kMaxWaitTime = 15f;

	/// <summary>
	/// Played while waiting (on the head layer if isHeadAnimation); idle if null.
	/// </summary>
	public AnimationData waitAnimation;
	public bool isHeadAnimation;

	private bool mSuccessful;
	private float mTimer;

	protected override void BeginState(ISheepState previousState)
	{
		mTimer = kMaxWaitTime;
		GetComponent<SheepMover>().StopMovement();

		if (waitAnimation == null)
		{
			mSheepAnimationController.PlayAnimation(Animations.BodyIdleSeparated);
		}
		else if (isHeadAnimation)
		{
			mSheepAnimationController.PlayAnimation(Animations.BodyIdleSeparated);
			mSheepAnimationController.PlayHeadAnimation(waitAnimation);
		}
		else
		{
			mSheepAnimationController.PlayAnimation(waitAnimation);
		}
	}

	public void SetSuccessful()
	{
		mSuccessful = true;
		if (!HasEnded() && mSheepStateMachine != null && mSheepStateMachine.GetCurrentState() == this)
		{
			mSheepStateMachine.EndState();
		}
	}

	protected override void EndState(ISheepState nextState)
	{
		if (mSuccessful)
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

		if (waitAnimation == null)
		{
			UpdateHeadAnimation();
		}

		mTimer -= Time.deltaTime;
		if (mTimer <= 0f)
		{
			mSheepStateMachine.EndState();
		}
	}
}
