using UnityEngine;

/// <summary>
/// Plays one clip to its end (e.g. while the sheep uses an item) and then succeeds.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateWaitForEndOfAnimation")]
public class StateWaitForEndOfAnimation : ISheepState
{
	public AnimationData animationToEnd;

	/// <summary>
	/// The item whose use this animation shows.
	/// </summary>
	public ItemEnum sourceItem = ItemEnum.PlaceHolder;

	private float mTimer;

	protected override void BeginState(ISheepState previousState)
	{
		GetComponent<SheepMover>().StopMovement();
		mSheepAnimationController.ForcePlayAnimation(animationToEnd);
		mTimer = mSheepAnimationController.GetAnimationDuration(animationToEnd) - 0.1f;
	}

	protected override void EndState(ISheepState nextState)
	{
		if (mTimer <= 0f)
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

		mTimer -= Time.deltaTime;
		if (mTimer <= 0f)
		{
			mSheepStateMachine.EndState();
		}
	}
}
