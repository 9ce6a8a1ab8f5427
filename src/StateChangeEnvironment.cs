using UnityEngine;

/// <summary>
/// While the environment changes, the sheep floats up out of sight (after timeToMoveUp) and, once
/// the new pasture is there, comes falling back down (after timeUntilFalling more).
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateChangeEnvironment")]
public class StateChangeEnvironment : ISheepState
{
	private const float kRiseSpeed = 8f;
	private const float kRiseDuration = 1.25f;
	// Time the sheep stays away while the pasture changes under the fade.
	private const float kAwayDuration = 1.5f;

	public float timeToMoveUp;
	public float timeUntilFalling;

	private SheepMover mMover;
	private float mTimer;
	private bool mFalling;

	protected override void BeginState(ISheepState previousState)
	{
		mMover = GetComponent<SheepMover>();
		mMover.StopMovement();
		mSheepAnimationController.PlayAnimation(Animations.BodyIdleSeparated);
	}

	protected override void EndState(ISheepState nextState)
	{
		mMover.useGravity = true;
		if (mFalling)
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

		mTimer += Time.deltaTime;
		if (mTimer < timeToMoveUp)
		{
			return;
		}

		float risen = mTimer - timeToMoveUp;
		if (risen < kRiseDuration)
		{
			if (mMover.useGravity)
			{
				mMover.useGravity = false;
				mSheepAnimationController.PlayAnimation(Animations.FullFalling);
			}
			transform.position += Vector3.up * kRiseSpeed * Time.deltaTime;
		}
		else if (risen > kRiseDuration + kAwayDuration + timeUntilFalling)
		{
			mFalling = true;
			StateFalling falling = gameObject.AddComponent<StateFalling>();
			mSheepStateMachine.ForceState(falling);
		}
	}

	public override bool CanBeAborted(AbortType abortType)
	{
		return abortType == AbortType.kAbortForced;
	}

	public override bool AllowThoughtBubble()
	{
		return false;
	}

	public override bool CanBeFlashed()
	{
		return false;
	}

	public override bool CanBeCrashed()
	{
		return false;
	}
}
