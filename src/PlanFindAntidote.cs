using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plan to find a antidote (water or food) when sheep is infected by poison.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/AI/Plans/PlanFindHealing")]
public class PlanFindAntidote : Plan {
  /// <summary>
  /// The flock sheep.
  /// Stored as member to avoid twice lookup.
  /// </summary>
  private FlockSheep mFlockSheep;

  #region API
  /// <summary>
  /// Finds the target that should be used by plan antidote.
  /// Is necessary because the plan is executed asynchronously but can be modified synchronously.
  /// </summary>
  /// <param name="planController">The plan controller.</param>
  /// <param name="position">Reference position.</param>
  /// <returns>A targeted plan target if found or null if none in range.</returns>
  public static TargetedItem<Item> FindTarget(PlanController planController, Vector3 position) {
    // Food candidates are listed before water, so with several antidotes a food one is chosen
    // first.
    List<TargetedItem<Consumable>> resources = new List<TargetedItem<Consumable>>();
    resources.AddRange(Consumable.FindFood(planController.searchRadius, position, planController));
    resources.AddRange(Consumable.FindWater(planController.searchRadius, position, planController));
    TargetedItem<Consumable> poison = null;
    for (int i = 0; i < resources.Count; ++i) {
      if (resources[i] != null && resources[i].targetObject != null) {
        // A negative poison factor marks an item that cures poisoning.
        if (resources[i].targetObject.poisonFactor < 0.0f) {
          return TargetedItem<Consumable>.Convert(resources[i]);
        }
        // save poison to better know that antidote can not be found
        if (poison == null) {
          // Only the first poisoned candidate is kept as a fallback.
          poison = resources[i];
        }
      }
    }
    // if nothing was found, return at least the poisoned food / water to avoid infinite loops and a better case handling
    if (poison != null) {
      // Returning a poisoned item means a result is non-null even when no antidote exists; callers
      // cannot treat non-null as "cure found".
      return TargetedItem<Consumable>.Convert(poison);
    }
    return null;
  }

  /// <summary>
  /// Execute the plan.
  /// Initializes the plan and applies it.
  /// Just override this function if your plan is run synchronously.
  /// Make sure to delete the plan after you've finished with OnPlanSucceeded / OnPlanFailed.
  /// </summary>
  public override void ExecutePlan() {
    if (target == null) {
      targetedItem = FindTarget(mPlanController, transform.position);
    }
    if (target != null) {
      mFlockSheep = GetComponent<FlockSheep>();
      StateMove move = gameObject.AddComponent<StateMove>();
      move.target = targetedItem.targetPosition;
      move.lookTarget = target.transform.position;
      move.OnStateSucceded += OnMovedToTarget;
      move.OnStateFailed += OnStateFailed;
      move.SetWalkSpeed(SheepMover.MOVEMENT_SPEED_FAST);
      mSheepStateMachine.ForceState(move);
    } else if (OnPlanFailed != null) {
      OnPlanFailed();
    }
  }

  /// <summary>
  /// Destroys the plan.
  /// Make sure to destroy all subscriptions to the plan in this function.
  /// If your plan is run asynchronously, it's not guaranteed the plan controller will be called when the plan is destroyed.
  /// </summary>
  public override void DestroyPlan() {
    StateMove move = GetComponent<StateMove>();
    if (move != null) {
      move.OnStateSucceded -= OnMovedToTarget;
      move.OnStateFailed -= OnStateFailed;
    }
    StateDrinking drink = GetComponent<StateDrinking>();
    if (drink != null) {
      drink.OnStateSucceded -= OnSuccess;
      drink.OnStateFailed -= OnStateFailed;
    }
    StateEating eat = GetComponent<StateEating>();
    if (eat != null) {
      eat.OnStateSucceded -= OnSuccess;
      eat.OnStateFailed -= OnStateFailed;
    }
  }

  #endregion

  #region Internal API

  /// <summary>
  /// Called when sheep moved to target.
  /// </summary>
  private void OnMovedToTarget() {
    if (mFlockSheep != null && target != null && target.enabled) {
      // decide if we want to play the drinking animation, or do something else, that surely is entertaining for her
      System.Type actionType = target.GetDefaultAction(mFlockSheep.IsBaby());
      TargetState newState = null;
      // Only an exact StateEating match eats; any StateDrinking subclass plays the base
      // StateDrinking component, not the subclass.
      if (actionType == typeof(StateEating)) {
        newState = gameObject.AddComponent<StateEating>();
      } else if (actionType == typeof(StateDrinking) || (actionType != null && actionType.IsSubclassOf(typeof(StateDrinking)))) {
        newState = gameObject.AddComponent<StateDrinking>();
      }
      // create the plan state which will eat the food
      if (newState != null) {
        newState.target = target;
        newState.OnStateSucceded += OnSuccess;
        newState.OnStateFailed += OnStateFailed;
        mSheepStateMachine.ForceState(newState);
        // Returns early so the failure callback below runs only when no state could be started.
        return;
      }
    }
    if (OnPlanFailed != null) {
      OnPlanFailed();
    }
  }

  /// <summary>
  /// Called when the drinking/eating is done successfully.
  /// </summary>
  private void OnSuccess() {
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
