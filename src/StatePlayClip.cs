using UnityEngine;

/// <summary>
/// A state that plays one clip and ends 0.1 s before the clip does. It succeeds when the clip ran
/// out and fails when another state cut it short.
/// </summary>
public abstract class StatePlayClip : ISheepState
{
	private float mTimer;
	private bool mFinished;

	/// <summary>
	/// What the clip achieves, applied once it has run out.
	/// </summary>
	protected abstract void OnClipFinished();

	protected override void EndState(ISheepState nextState)
	{
		if (mFinished)
		{
			OnClipFinished();
			if (OnStateSucceded != null)
				OnStateSucceded();
		}
		else
		{
			if (OnStateFailed != null)
				OnStateFailed();
		}
	}

	protected void Play(AnimationData anim)
	{
		mSheepAnimationController.ForcePlayAnimation(anim);
		mFinished = false;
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
