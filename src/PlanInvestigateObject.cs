using UnityEngine;

/// <summary>
/// A curiosity plan that triggers sheep to inspect an Item in her pasture.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/AI/Plans/PlanInvestigateObject")]
public class PlanInvestigateObject : Plan {
  #region API

  /// <summary>
  /// Execute the plan.
  /// Initializes the plan and applies it.
  /// Just override this function if your plan is run synchronously.
  /// Make sure to delete the plan after you've finished with OnPlanSucceeded / OnPlanFailed.
  /// </summary>
  public override void ExecutePlan() {
    // A random prop in range is picked, not the closest one.
    TargetedItem<Prop> item = Item.FindRandom<Prop>(mPlanController.searchRadius, transform.position, mPlanController);
    if (item != null && item.targetObject != null) {
      targetedItem = TargetedItem<Prop>.Convert(item);
      // add state
      StateMove move = gameObject.AddComponent<StateMove>();
      move.target = targetedItem.targetPosition;
      move.maxSqrDistanceToTarget = target.maxDistance * target.maxDistance;
      move.minSqrDistanceToTarget = target.minDistance * target.minDistance;
      move.lookTarget = target.transform.position;
      move.OnStateSucceded += OnMovedToTarget;
      move.OnStateFailed += OnFail;
      mSheepStateMachine.ForceState(move);
    } else {
      // fall back to idle state
      StateIdle idle = gameObject.AddComponent<StateIdle>();
      mSheepStateMachine.ForceState(idle);
      OnFail();
    }
  }

  #endregion

  #region internal API

  /// <summary>
  /// Called when moved to target.
  /// </summary>
  private void OnMovedToTarget() {
    FlockSheep flockSheep = GetComponent<FlockSheep>();
    bool isBaby = false;
    if (flockSheep != null) {
      isBaby = flockSheep.IsBaby();
    }
    System.Type action = null;
    if (target != null && target.enabled) {
      action = target.GetDefaultAction(isBaby);
    }
    // Sheep with a food attention slot only inspect water instead of drinking it.
    if (flockSheep != null && flockSheep.food.hasAttentionSlot && action == typeof(StateDrinking)) {
      action = typeof(StateInvestigateObject);
    }

    if (action != null) {
      // create the state which will perform the action at the target
      ISheepState investigate = gameObject.AddComponent(action) as ISheepState;
      TargetState targetState = investigate as TargetState;
      if (targetState != null) {
        targetState.target = target;
      }
      investigate.OnStateSucceded += OnSuccess;
      investigate.OnStateFailed += OnFail;
      mSheepStateMachine.ForceState(investigate);
    }
    else {
      OnFail();
    }

  }

  /// <summary>
  /// Called when the plan succeeded.
  /// </summary>
  private void OnSuccess() {
    if (OnPlanSucceded != null) {
      OnPlanSucceded();
    }
  }

  /// <summary>
  /// Called when the plan failed.
  /// </summary>
  private void OnFail() {
    if (OnPlanFailed != null) {
      OnPlanFailed();
    }
  }

  /// <summary>
  /// Removes the state from sheep state machine.
  /// </summary>
  public override void DestroyPlan() {
    StateMove move = GetComponent<StateMove>();
    if (move != null) {
      move.OnStateSucceded -= OnMovedToTarget;
      move.OnStateFailed -= OnFail;
    }
    // Only the first TargetState component found is unsubscribed.
    TargetState state = GetComponent<TargetState>();
    if (state != null) {
      state.OnStateSucceded -= OnSuccess;
      state.OnStateFailed -= OnFail;
    }
  }
  #endregion
}
