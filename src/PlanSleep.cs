using UnityEngine;

/// <summary>
/// The tired sheep lies down where it stands and sleeps until it is rested.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/AI/Plans/PlanSleep")]
public class PlanSleep : Plan
{
	private StateSleeping mSleeping;

	/// <summary>
	/// A sheep can only fall asleep standing on the ground and not in the middle of a turn.
	/// </summary>
	public static bool IsValidPositionForPlan(SheepMover mover)
	{
		return mover != null && mover.isGrounded && !mover.IsTurning();
	}

	public override void ExecutePlan()
	{
		mSleeping = gameObject.AddComponent<StateSleeping>();
		mSleeping.OnStateSucceded += OnSlept;
		mSleeping.OnStateFailed += OnFailed;
		mSheepStateMachine.ForceState(mSleeping);
	}

	public override void DestroyPlan()
	{
		if (mSleeping != null)
		{
			mSleeping.OnStateSucceded -= OnSlept;
			mSleeping.OnStateFailed -= OnFailed;
		}
	}

	private void OnSlept()
	{
		if (OnPlanSucceded != null)
		{
			OnPlanSucceded();
		}
	}

	private void OnFailed()
	{
		if (OnPlanFailed != null)
		{
			OnPlanFailed();
		}
	}
}
