using UnityEngine;

/// <summary>
/// The sheep's wool grows by one size; it spends the wool it has gathered.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateGrowWool")]
public class StateGrowWool : ISheepState
{
	private float mTimer;
	private bool mFinished;

	/// <summary>
	/// Wool the sheep gathers for one size more (PlanController starts this state from 15 on).
	/// </summary>
	private const float kWoolPerSize = 15f;

	protected override void BeginState(ISheepState previousState)
	{
		GetComponent<SheepMover>().StopMovement();
		Play(Animations.FullBahShort);
	}

	protected override void EndState(ISheepState nextState)
	{
		if (mFinished)
		{
			WoolSizeController woolSize = GetComponent<WoolSizeController>();
			woolSize.Grow();
			mFlockSheep.wool = Mathf.Max(0f, mFlockSheep.wool - kWoolPerSize);
			TutorialSystem.GetInstance().EnqueueTutorial<TutorialWool>();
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
