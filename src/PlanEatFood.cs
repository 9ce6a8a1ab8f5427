/// <summary>
/// A Drive fulfillment plan that seeks out nearby food sources.
/// </summary>
[UnityEngine.AddComponentMenu("CloudsAndSheep/Sheep/AI/Plans/PlanEatFood")]
public class PlanEatFood : Plan {
  /// <summary>
  /// The flock sheep reference.
  /// Stored as a member to avoid excessive lookups.
  /// </summary>
  private FlockSheep mFlockSheep;

  #region API
  /// <summary>
  /// Finds the target that should be used by eat food plan.
  /// Is necessary because the plan is executed asynchronously but can be modified synchronously.
  /// </summary>
  /// <param name="planController">The plan controller.</param>
  /// <param name="position">Reference position.</param>
  /// <returns>A targeted plan target if found or null if none in range.</returns>
  public static TargetedItem<Item> FindTarget(PlanController planController, UnityEngine.Vector3 position) {
    // Returns the first usable food source in the order FindFood returns, or null if none is in
    // range.
    TargetedItem<Consumable>[] foodSources = Consumable.FindFood(planController.searchRadius, position, planController);
    for (int i = 0; i < foodSources.Length; ++i) {
      if (foodSources[i] != null && foodSources[i].targetObject != null) {
        return TargetedItem<Consumable>.Convert(foodSources[i]);
      }
    }
    return null;
  }

  /// <summary>
  /// Called to Execute the Plan.
  /// </summary>
  public override void ExecutePlan() {
    // A preset target is kept; the search only runs when the plan has none.
    if (target == null) {
      targetedItem = FindTarget(mPlanController, transform.position);
    }
    if (target != null) {
      mFlockSheep = GetComponent<FlockSheep>();
      StateMove move = gameObject.AddComponent<StateMove>();
      move.target = targetedItem.targetPosition;
      move.lookTarget = target.transform.position;
      move.OnStateSucceded += OnMovedToFood;
      move.OnStateFailed += OnStateFailed;
      // Speed is set after the callbacks; it only has to be in place before ForceState starts the
      // move.
      move.SetWalkSpeed(SheepMover.MOVEMENT_SPEED_FAST);
      mSheepStateMachine.ForceState(move);
    }
    else if (OnPlanFailed != null) {
      OnPlanFailed();
    }
  }

  /// <summary>
  /// Destroys the plan.
  /// </summary>
  public override void DestroyPlan() {
    StateMove move = GetComponent<StateMove>();
    if (move != null) {
      move.OnStateSucceded -= OnMovedToFood;
      move.OnStateFailed -= OnStateFailed;
    }
    // Both the move and the eating state may still hold callbacks into this plan, so both are
    // unsubscribed.
    StateEating eat = GetComponent<StateEating>();
    if (eat != null) {
      eat.OnStateSucceded -= OnEatingSuccess;
      eat.OnStateFailed -= OnStateFailed;
    }
  }
  #endregion

  #region internal API

  /// <summary>
  /// Called when sheep moved to food.
  /// </summary>
  private void OnMovedToFood() {
    // Fails unless the target's default action for this sheep's age is exactly StateEating;
    // subclasses are not accepted here.
    if (mFlockSheep != null && target != null && target.GetDefaultAction(mFlockSheep.IsBaby()) == typeof(StateEating) && target.enabled) {
      // create the plan state which will eat the food
      StateEating eat = gameObject.AddComponent<StateEating>();
      eat.target = target;
      eat.OnStateSucceded += OnEatingSuccess;
      eat.OnStateFailed += OnStateFailed;
      mSheepStateMachine.ForceState(eat);
    }
    else if (OnPlanFailed != null) {
      OnPlanFailed();
    }
  }

  /// <summary>
  /// Called when the eating is done successfully.
  /// </summary>
  private void OnEatingSuccess() {
    // invoke callback to let plan controller know, that everything has succeeded
    if (OnPlanSucceded != null) {
      OnPlanSucceded();
    }
  }

  /// <summary>
  /// Called when state failed.
  /// </summary>
  private void OnStateFailed() {
    if (OnPlanFailed != null) {
      OnPlanFailed();
    }
  }
  #endregion
}
