using UnityEngine;

/// <summary>
/// Plan to decide where sheep wants to go.
/// This is done by analysing the environment and deciding which attractions are the most valuable for her at the moment.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/AI/Plans/PlanGuessIntention")]
public class PlanGuessIntention : Plan {
  #region Private members

  /// <summary>
  /// The type of the action to perform.
  /// </summary>
  private System.Type mAction = null;

  /// <summary>
  /// The flock sheep.
  /// Stored as a member to avoid excessive lookups.
  /// </summary>
  private FlockSheep mFlockSheep;

  /// <summary>
  /// The target position that was at target when the AI started moving.
  /// Only used to correctly handle the drinking animation where the animation has a offset.
  /// </summary>
  private Vector3 mTargetPosition = Constant.Vector3.zero;
  #endregion

  #region API

  /// <summary>
  /// Execute the plan.
  /// Initializes the plan and applies it.
  /// Just override this function if your plan is run synchronously.
  /// Make sure to delete the plan after you've finished with OnPlanSucceeded / OnPlanFailed.
  /// </summary>
  public override void ExecutePlan() {
    // When the tutorial takes over, the plan neither starts a state nor reports success or
    // failure.
    if (mPlanController.CheckTutorial()) {
      return;
    }
    if (targetedItem == null) {
      // Without a preset target only items within a radius of 2.0 are considered.
      targetedItem = Item.FindClosest<Item>(2.0f, transform.position, mPlanController);
    }
    if (target != null) {
      mFlockSheep = GetComponent<FlockSheep>();
      if (target is Consumable) {
        PuddleWaterController controller = target.transform.GetComponent<PuddleWaterController>();
        if (controller != null) {
          // Puddle removal is held off for consumable targets and re-enabled in OnSuccess and
          // OnFail.
          controller.DisablePuddleRemoval();
        }
      }
      bool isBaby = false;
      if (mFlockSheep != null) {
        isBaby = mFlockSheep.IsBaby();
      }
      mAction = target.GetDefaultAction(isBaby);
      
      Vector3 position = Constant.Vector3.zero;
      if (targetedItem.hasTargetPosition) {
        position = targetedItem.targetPosition;
      } else if (!target.GetTargetPosition(mPlanController, ref position)) {
        // fall back to idle state
        StateIdle idle = gameObject.AddComponent<StateIdle>();
        mSheepStateMachine.ForceState(idle);
        OnFail();
        return;
      }
      // if sheep is very playful, we might already want to do the action at the toy directly
      if (mFlockSheep != null && mFlockSheep.playValue.IsImportant()) {
        Toy toy = target as Toy;
        if (toy != null && toy.CanBeUsed(this.transform.position)) {
          mAction = toy.UseAction;
          position = toy.GetPositionToPlay(this.transform.position);
        }
      }

      StateMove move = gameObject.AddComponent<StateMove>();
      move.target = position;
      move.maxSqrDistanceToTarget = target.maxDistance * target.maxDistance;
      move.minSqrDistanceToTarget = target.minDistance * target.minDistance;
      move.lookTarget = target.transform.position;
      move.targetObject = target.gameObject;
      move.OnStateSucceded += OnMovedToTarget;
      move.OnStateFailed += OnFail;
      // Remembers where the target was so OnMovedToTarget can detect that it moved during the
      // walk.
      mTargetPosition = target.transform.position;
      mSheepStateMachine.ForceState(move);
    } else {
      // fall back to idle state
      StateIdle idle = gameObject.AddComponent<StateIdle>();
      mSheepStateMachine.ForceState(idle);
      OnFail();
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
      move.OnStateFailed -= OnFail;
    }
    if (mAction != null) {
      ISheepState state = GetComponent(mAction) as ISheepState;
      if (state != null) {
        state.OnStateSucceded -= OnSuccess;
        state.OnStateFailed -= OnFail;
      }
    }
    if (target != null) {
      PuddleWaterController controller = target.transform.gameObject.GetComponent<PuddleWaterController>();
      if (controller != null) {
        controller.EnablePuddleRemoval();
      }
    }
  }

  #endregion

  #region internal API

  /// <summary>
  /// Called when sheep moved to target.
  /// </summary>
  private void OnMovedToTarget() {
    if (target == null || !target.enabled) {
      OnFail();
      return;
    }
    // create the state which will perform the action at the target
    if (mAction != null) {

      // check if the sheep moved enough to use the toy directly
      if (Vector3.SqrMagnitude(mTargetPosition - target.transform.position) < 0.001f) {
        Toy toy = target as Toy;
        // The toy may have become unusable from where the sheep arrived, so the play action is
        // checked again.
        if (toy != null && mAction == toy.UseAction && !toy.CanBeUsed(this.transform.position)) {
          OnFail();
          return;
        }

        TossableItem item = target.GetComponent<TossableItem>();
        if (item != null && item.itemType != ItemEnum.PlaceHolder) {
          // Tossable items other than the placeholder are used directly; no state is started and
          // no plan callback fires from this branch.
          item.UseItem(gameObject);
        } else {
          // hack for now, to avoid that sleeping and warm up animation play interchangeable over and over.
          if (mAction == typeof(StateWarmUp) && mFlockSheep.energy.isSleepy) {
            mAction = typeof(StateSleeping);
          }
          ISheepState state = gameObject.AddComponent(mAction) as ISheepState;
          TargetState targetState = state as TargetState;
          if (targetState != null) {
            targetState.target = target;
          }
          state.OnStateSucceded += OnSuccess;
          state.OnStateFailed += OnFail;
          mSheepStateMachine.ForceState(state);
        }
        return;
      }
    }
    OnFail();
  }

  /// <summary>
  /// Called when the plan completed successfully.
  /// </summary>
  private void OnSuccess() {    
    if (target != null) {
      PuddleWaterController controller = target.transform.gameObject.GetComponent<PuddleWaterController>();
      if (controller != null) {
        controller.EnablePuddleRemoval();
      }
    }
    // invoke callback to let plan controller know, that everything has succeeded
    if (OnPlanSucceded != null) {
      OnPlanSucceded();
    }
  }

  /// <summary>
  /// Called when sheep failed to inspect the final target.
  /// </summary>
  private void OnFail() {
    if (target != null) {
      PuddleWaterController controller = target.transform.gameObject.GetComponent<PuddleWaterController>();
      if (controller != null) {
        controller.EnablePuddleRemoval();
      }
    }
    if (OnPlanFailed != null) {
      OnPlanFailed();
    }
  }
  #endregion
}
