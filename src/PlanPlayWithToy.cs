/*
 * Walks the sheep to a toy and then runs the toy's own use state, failing the plan as soon as the
 * toy is missing or unusable. ExecutePlan finds a target with FindTarget if none was given and
 * forces a quick StateMove to the toy's play position. OnMovedToToy adds the state type given by
 * UseAction and hands it the toy when it is a TargetState. That state's success ends the plan, and
 * DestroyPlan unhooks both states' events.
 */
using UnityEngine;

/// <summary>
/// The playful sheep walks to a toy nearby and plays with it (the toy's UseAction state).
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/AI/Plans/PlanPlayWithToy")]
public class PlanPlayWithToy : Plan
{
	private StateMove mMove;
	private ISheepState mPlay;

	/// <summary>
	/// The closest toy in the search radius that can be used from here, or null.
	/// </summary>
	public static TargetedItem<Item> FindTarget(PlanController planController, Vector3 position)
	{
		TargetedItem<Toy> toy = Item.FindClosest<Toy>(planController.searchRadius, position, planController);
		// The toy must exist and be usable from the given position; otherwise there is no target.
		if (toy == null || toy.targetObject == null || !toy.targetObject.CanBeUsed(position))
		{
			return null;
		}
		return TargetedItem<Toy>.Convert(toy);
	}

	public override void ExecutePlan()
	{
		if (target == null)
		{
			targetedItem = FindTarget(mPlanController, transform.position);
		}

		Toy toy = target as Toy;
		// A null target, or one that is not a Toy, fails the plan before any state is added.
		if (toy == null)
		{
			OnFailed();
			return;
		}

		mMove = gameObject.AddComponent<StateMove>();
		mMove.target = toy.GetPositionToPlay(transform.position);
		mMove.lookTarget = toy.transform.position;
		mMove.targetObject = toy.gameObject;
		mMove.SetWalkSpeed(SheepMover.MOVEMENT_SPEED_QUICK);
		mMove.OnStateSucceded += OnMovedToToy;
		mMove.OnStateFailed += OnFailed;
		mSheepStateMachine.ForceState(mMove);
	}

	public override void DestroyPlan()
	{
		if (mMove != null)
		{
			mMove.OnStateSucceded -= OnMovedToToy;
			mMove.OnStateFailed -= OnFailed;
		}
		if (mPlay != null)
		{
			mPlay.OnStateSucceded -= OnPlayed;
			mPlay.OnStateFailed -= OnFailed;
		}
	}

	private void OnMovedToToy()
	{
		Toy toy = target as Toy;
		// Checked again after the walk, now from the sheep's new position, and the toy must name a
		// use state to add.
		if (toy == null || !toy.CanBeUsed(transform.position) || toy.UseAction == null)
		{
			OnFailed();
			return;
		}

		mPlay = gameObject.AddComponent(toy.UseAction) as ISheepState;
		TargetState targetState = mPlay as TargetState;
		if (targetState != null)
		{
			targetState.target = toy;
		}
		mPlay.OnStateSucceded += OnPlayed;
		mPlay.OnStateFailed += OnFailed;
		mSheepStateMachine.ForceState(mPlay);
	}

	private void OnPlayed()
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
