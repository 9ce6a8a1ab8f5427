using UnityEngine;

/// <summary>
/// Orchestrates interactions between sheep.
/// A plan is not only assigned for the sheep itself, that is used for the interaction,
/// but also additional plans are added to all partners that take part in the interaction.
/// They will communicate with eachother through the plan controllers.
/// </summary>
[AddComponentMenu("")]
public abstract class PlanInteraction : Plan {

  /// <summary>
  /// The connector that orchestrates the interaction between the several partners.
  /// Must be initialized in the subclasses.
  /// </summary>
  public InteractionConnector connector;

  /// <summary>
  /// If set to <c>true</c> is used to avoid to fail plans multiple times.
  /// </summary>
  protected bool mFailed = false;

  /// <summary>
  /// The other partner.
  /// </summary>
  private GameObject mOther;

  /// <summary>
  /// The last state.
  /// Used in case the last state is aborted to not call the callback twice.
  /// </summary>
  protected ISheepState mLastState;

  /// <summary>
  /// Whether the sheep should wait for partners and start the interaction itself followed by starting waiting.
  /// </summary>
  [HideInInspector]
  public bool interacting = false;

  #region public API
  /// <summary>
  /// Starts the interaction task.
  /// Must be defined by subclass.
  /// </summary>
  public abstract void StartTask();

  /// <summary>
  /// Starts the waiting state.
  /// </summary>
  public virtual void StartWaiting() {
    StateWaiting wait = gameObject.AddComponent<StateWaiting>();
    wait.OnStateFailed += OnFail;
    mSheepStateMachine.ForceState(wait);
    mLastState = wait;
  }

  /// <summary>
  /// Call if plan succeded.
  /// </summary>
  public virtual void OnSuccess() {
    // check if gameObject is still valid.
    // on main menu sometimes the game object is destoryed at this point
    if (this != null && OnPlanSucceded != null) {
      OnPlanSucceded();
    }
  }

  /// <summary>
  /// Call if plan failed.
  /// </summary>
  public virtual void OnFail() {
    // do nothing if plan already failed (so we do not fail twice)
    if (mFailed) { return; }
    mFailed = true;
    connector.OnFail();
  }

  /// <summary>
  /// Aborts the plan.
  /// </summary>
  public virtual void AbortPlan() {
    // check if gameObject is still valid.
    // on main menu sometimes the game object is destoryed at this point
    if (this != null && OnPlanFailed != null) {
      OnPlanFailed();
    }
    // Callbacks are cleared so the aborted state cannot report back into this plan later.
    ISheepState currentState = mSheepStateMachine.GetCurrentState();
    currentState.OnStateFailed = null;
    currentState.OnStateSucceded = null;
    // The current state is ended only if it is the one this plan started; a state from elsewhere
    // is left running.
    if (mLastState != null && mLastState == currentState) {
      mSheepStateMachine.EndState();
    }
  }

  /// <summary>
  /// Find the other partner involved in the interaction plan.
  /// </summary>
  /// <returns>The other partner.</returns>
  public GameObject GetOtherPartner() {
    // The partner is cached after the first successful lookup; a null result is looked up again
    // next time.
    if (mOther == null && connector != null) {
      mOther = connector.GetOtherPartner(this);
    }
    return mOther;
  }
  #endregion
}
