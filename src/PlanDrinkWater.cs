using UnityEngine;

/// <summary>
/// A DRIVE fufillment plan that seeks out nearby water sources.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/AI/Plans/PlanDrinkWater")]
public class PlanDrinkWater : Plan {
  /// <summary>
  /// The flock sheep.
  /// Stored as a member to avoid excessive lookups.
  /// </summary>
  private FlockSheep mFlockSheep;

  #region API

  /// <summary>
  /// Finds the target that should be used by drink water plan.
  /// Is necessary because the plan is executed asynchronously but can be modified synchronously.
  /// </summary>
  /// <param name="planController">The plan controller.</param>
  /// <param name="position">Reference position.</param>
	/// <param name="flockSheep">The flock sheep.</param>
  /// <returns>A targeted plan target if found or null if none in range.</returns>
  public static TargetedItem<Item> FindTarget(PlanController planController, Vector3 position, FlockSheep flockSheep, bool fromGuessIntention) {
    // Takes the first water source in the order FindWater returns; null entries and entries with a
    // destroyed target object are skipped.
    TargetedItem<Consumable>[] waterSources = Consumable.FindWater(planController.searchRadius, position, planController);
    for (int i = 0; i < waterSources.Length; ++i) {
      if (waterSources[i] != null && waterSources[i].targetObject != null) {
        // A sheep without a food attention slot, or a call from intention guessing, accepts any
        // water source without the puddle size check.
        if (!flockSheep.food.hasAttentionSlot || fromGuessIntention) {
          return TargetedItem<Consumable>.Convert(waterSources[i]);
        }

        PuddleMeshGenerator puddlePrefab = waterSources[i].targetObject.GetComponent<PuddleMeshGenerator>();
        // With an attention slot, only non-puddle sources or big puddles are accepted; small
        // puddles are skipped for the next candidate.
        if (puddlePrefab == null || puddlePrefab.isBigPuddle) {
          return TargetedItem<Consumable>.Convert(waterSources[i]);
        }
      }
    }
    // Null when no source passes, which makes ExecutePlan report failure.
    return null;
  }

  /// <summary>
  /// Execute the plan.
  /// Initializes the plan and applies it.
  /// Just override this function if your plan is run synchronously.
  /// Make sure to delete the plan after you've finished with OnPlanSucceeded / OnPlanFailed.
  /// </summary>
  public override void ExecutePlan() {
    // Looked up before FindTarget because the target search needs the sheep's attention slot
    // state.
    mFlockSheep = GetComponent<FlockSheep>();
    // A target preset by the caller is kept; only an empty plan searches on its own.
    if (target == null) {
      targetedItem = FindTarget(mPlanController, transform.position, mFlockSheep, fromGuessIntention);
    }
    if (target != null) {
      StateMove move = gameObject.AddComponent<StateMove>();
      move.SetWalkSpeed(SheepMover.MOVEMENT_SPEED_QUICK);
      move.target = targetedItem.targetPosition;
      move.lookTarget = target.transform.position;
      move.OnStateSucceded += OnMovedToWater;
      move.OnStateFailed += OnStateFailed;
      mSheepStateMachine.ForceState(move);

      // Puddle removal is held off while the sheep walks there and is turned back on in both
      // success and failure paths.
      PuddleWaterController controller = target.gameObject.GetComponent<PuddleWaterController>();
      if (controller != null) {
        controller.DisablePuddleRemoval();
      } else {
        this.Log(false, "PuddleWaterController not found!");
      }
    }
    else if (OnPlanFailed != null) {
      OnPlanFailed();
    }
  }

  /// <summary>
  /// Destroys the plan.
  /// Make sure to destroy all subscriptions to the plan in this function.
  /// If your plan is run asynchronously, it's not guaranteed the plan controller will be called when the plan is destroyed.
  /// </summary>
  public override void DestroyPlan() {
    StateMove move = gameObject.GetComponent<StateMove>();
    if (move != null) {
      move.OnStateSucceded -= OnMovedToWater;
      move.OnStateFailed -= OnStateFailed;
    }
    StateDrinking drink = gameObject.GetComponent<StateDrinking>();
    if (drink != null) {
      drink.OnStateSucceded -= OnDrinkingSuccess;
      drink.OnStateFailed -= OnStateFailed;
    }
    EnablePuddleRemoval();
  }
  #endregion

  #region internal API

  /// <summary>
  /// Called when sheep moved to water.
  /// </summary>
  private void OnMovedToWater() {
    // Any outcome that does not start a drinking state falls through to plan failure.
    bool stateChanged = false;
    if (mFlockSheep != null &&
      target != null && target.enabled) {
      // decide if we want to play the drinking animation, or do something else, that surely is entertaining for her
      System.Type action = target.GetDefaultAction(mFlockSheep.IsBaby());
      // Subclasses of StateDrinking are accepted too, so the concrete action type is added as the
      // component.
      if (action == typeof(StateDrinking) || (action != null && action.IsSubclassOf(typeof(StateDrinking)))) {
        // create our plan state, which will play the drinking animation
        StateDrinking drink = gameObject.AddComponent(action) as StateDrinking;
        drink.target = target;
        drink.OnStateSucceded += OnDrinkingSuccess;
        drink.OnStateFailed += OnStateFailed;
        mSheepStateMachine.ForceState(drink);
        stateChanged = true;
      }
    }

    if (!stateChanged) {
      EnablePuddleRemoval();
    }
    if (!stateChanged && OnPlanFailed != null) {
      OnPlanFailed();
    }
  }

  /// <summary>
  /// Called when the drinking is done successfully.
  /// </summary>
  private void OnDrinkingSuccess() {
    // Re-enabled before reporting success so the puddle is not left permanently protected.
    EnablePuddleRemoval();

    // invoke callback to let plan controller know, that everything has succeeded
    if (OnPlanSucceded != null) {
      OnPlanSucceded();
    }
  }

  /// <summary>
  /// Called when state failed.
  /// </summary>
  private void OnStateFailed() {
    // Also re-enables removal so a failed walk or drink does not pin the puddle.
    EnablePuddleRemoval();

    if (OnPlanFailed != null) {
      OnPlanFailed();
    }
  }

  /// <summary>
  /// Enables the puddle removal.
  /// </summary>
  private void EnablePuddleRemoval() {
    if (target != null) {
      PuddleWaterController controller = target.transform.gameObject.GetComponent<PuddleWaterController>();
      if (controller != null) {
        controller.EnablePuddleRemoval();
      }
    }
  }
  #endregion
}
