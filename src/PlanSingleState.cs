using UnityEngine;

/// <summary>
/// A plan of one state: it starts a state of stateType (on the plan's target, if it is a
/// TargetState) and succeeds or fails with it.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/AI/Plans/PlanSingleState")]
public class PlanSingleState : Plan
{
	public System.Type stateType;

	private ISheepState mState;

	public override void ExecutePlan()
	{
		mState = stateType != null ? gameObject.AddComponent(stateType) as ISheepState : null;
		if (mState == null)
		{
			OnFailed();
			return;
		}

		TargetState targetState = mState as TargetState;
		if (targetState != null)
		{
			targetState.target = target;
		}

		mState.OnStateSucceded += OnSucceded;
		mState.OnStateFailed += OnFailed;
		mSheepStateMachine.ForceState(mState);
	}

	public override void DestroyPlan()
	{
		if (mState != null)
		{
			mState.OnStateSucceded -= OnSucceded;
			mState.OnStateFailed -= OnFailed;
		}
	}

	private void OnSucceded()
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
