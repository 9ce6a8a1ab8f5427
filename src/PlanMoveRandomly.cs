using UnityEngine;

/// <summary>
/// The sheep strolls to a random spot nearby.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/AI/Plans/PlanMoveRandomly")]
public class PlanMoveRandomly : Plan
{
	private const float kRadius = 4f;

	private StateMove mMove;

	public override void ExecutePlan()
	{
		mMove = gameObject.AddComponent<StateMove>();
		// A radius above 3 makes the move pick a random target within it, inside the world.
		mMove.target = transform.position;
		mMove.ClampTarget(kRadius);
		mMove.maxSqrDistanceToTarget = 0.04f;
		mMove.OnStateSucceded += OnMoved;
		mMove.OnStateFailed += OnFailed;
		mSheepStateMachine.ForceState(mMove);
	}

	public override void DestroyPlan()
	{
		if (mMove != null)
		{
			mMove.OnStateSucceded -= OnMoved;
			mMove.OnStateFailed -= OnFailed;
		}
	}

	private void OnMoved()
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
