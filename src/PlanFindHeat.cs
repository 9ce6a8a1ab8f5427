using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plan to find a place with heat, so when sheep freezes, she can warm up
/// </summary>
[AddComponentMenu("")]
public class PlanFindHeat : Plan {
  #region API

  /// <summary>
  /// Finds the target that should be used by plan find heat.
  /// Is necessary because the plan is executed asynchronously but can modified synchronously.
  /// </summary>
  /// <param name="planController">The plan controller.</param>
  /// <param name="position">Reference position.</param>
  /// <returns>A targeted plan target if found or null if none in range.</returns>
  public static TargetedItem<Item> FindTarget(PlanController planController, Vector3 position) {
    // find all objects, that are used to produce heat to warm up sheep
    List<GameObject> heatObjects = new List<GameObject>();
    // Campfires and stoves are the only heat sources considered.
    heatObjects.AddRange(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropCampfire));
    heatObjects.AddRange(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropStove));

    Item target = null;
    float minSqrDistance = float.MaxValue;
    Vector3 targetPosition = Constant.Vector3.zero;
    // Distances are compared squared to avoid square roots; e.g. a search radius of 10 gives a
    // limit of 100.
    float maxSqrRadius = planController.searchRadius * planController.searchRadius;
    for (int i = 0; i < heatObjects.Count; ++i) {
      GameObject obj = heatObjects[i];
      if (obj != null) {
        // only use fireplaces / stoves (identified through the light zone) that are actually warming up the area
        LightZone lightZone = obj.GetComponent<LightZone>();
        // Objects whose light zone gives no positive heat are ignored.
        if (lightZone != null && lightZone.heat > 0.0f) {
          float sqrDistance = (position - obj.transform.position).sqrMagnitude;
          // Strictly inside the radius and closer than the best so far; on equal distance the
          // earlier object wins.
          if (sqrDistance < maxSqrRadius && sqrDistance < minSqrDistance) {
            // find an actual target, where sheep can go to
            Item item = obj.GetComponentInChildren<Item>();
            // A candidate only counts if its item yields a reachable target position;
            // targetPosition may be overwritten by a failed probe, but only a successful one is
            // kept with the target.
            if (item != null && item.GetTargetPosition(planController, ref targetPosition)) {
              minSqrDistance = sqrDistance;
              target = item;
            }
          }
        }
      }
    }

    if (target != null) {
      return new TargetedItem<Item>(target, targetPosition);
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
      StateMove move = gameObject.AddComponent<StateMove>();
      // Squared bounds so the move state can compare against squared distances directly.
      move.maxSqrDistanceToTarget = target.maxDistance * target.maxDistance;
      move.minSqrDistanceToTarget = target.minDistance * target.minDistance;
      move.target = targetedItem.targetPosition;
      move.OnStateSucceded += OnMovedToFire;
      move.OnStateFailed += OnStateFailed;
      move.SetWalkSpeed(SheepMover.MOVEMENT_SPEED_DEFAULT);
      mSheepStateMachine.ForceState(move);
    }
    else if (OnPlanFailed != null) {
      OnPlanFailed();
    }
  }

  #endregion

  #region internal API

  /// <summary>
  /// Called when the warming up is done successfully.
  /// </summary>
  private void OnWarmedUp() {
    // invoke callback to let plan controller know, that everything has succeeded
    if (OnPlanSucceded != null) {
      OnPlanSucceded();
    }
  }

  /// <summary>
  /// Called when sheep moved to fire.
  /// </summary>
  private void OnMovedToFire() {
    FlockSheep flockSheep = GetComponent<FlockSheep>();
    ISheepState warmUp;
    // if sheep is sleepy, use sleeping state instead
    if (flockSheep.energy.isSleepy) {
      warmUp = gameObject.AddComponent<StateSleeping>();
    }
    else {
      warmUp = gameObject.AddComponent<StateWarmUp>();
    }
    warmUp.OnStateSucceded += OnWarmedUp;
    warmUp.OnStateFailed += OnStateFailed;
    mSheepStateMachine.ForceState(warmUp);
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
