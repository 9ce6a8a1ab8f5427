using UnityEngine;

/// <summary>
/// Inherited from interaction connector to orchestrate the love interaction between two partners
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/AI/Plans/PlanMakeLove")]
public class PlanMakeLove : PlanInteraction {

  #region Properties

  /// <summary>
  /// If set to <c>true</c> the partners skip the flirting.
  /// </summary>
  /// <value><c>true</c> if skip flirting; otherwise, <c>false</c>.</value>
  public bool skipFlirting { get; private set; }

  /// <summary>
  /// If set to <c>true</c> the plan is currently in flirting state.
  /// </summary>
  /// <value><c>true</c> if is flirting; otherwise, <c>false</c>.</value>
  public bool isFlirting { get; private set; }

  #endregion

  #region public API

  /// <summary>
  /// Execute the plan.
  /// Initializes the plan and applies it.
  /// Just override this function if your plan is run synchronously.
  /// Make sure to delete the plan after you've finished with OnPlanSucceeded / OnPlanFailed.
  /// </summary>
  public override void ExecutePlan() {
    // The flirting step is skipped while the love tutorial is unfinished or when the plan came
    // from intention guessing.
    skipFlirting = !TutorialSystem.GetInstance().IsTutorialFinished<TutorialLove>() || fromGuessIntention;
    MoveToTarget(GetMoveTarget(!skipFlirting));
  }

  /// <summary>
  /// Starts the task.
  /// </summary>
  public override void StartTask() {
  }
  #endregion

  #region internal API

  /// <summary>
  /// Calculates the move target target.
  /// Before the connector was created, the rough direction, the partners should look at is not known yet.
  /// </summary>
  /// <returns>The move target position.</returns>
  /// <param name="planStart">If set to <c>true</c> will calculate a target that is closer to partner than the next target.</param>
  private Vector3 GetMoveTarget(bool planStart) {
    Vector3 moveTarget = connector.target;
    if(planStart) {
      // Stops 1.0 unit short of the connector target on the sheep's own side; e.g. sheep at x = 5,
      // target at x = 3 gives x = 4.
      moveTarget.x = (connector.target.x < transform.position.x) ? moveTarget.x + 1.0f : moveTarget.x - 1.0f;
    }
    else {
      // Later approaches stop 0.75 units short, closer than the first approach.
      moveTarget.x = (connector.target.x < transform.position.x) ? moveTarget.x + 0.75f : moveTarget.x - 0.75f;
    }

    return moveTarget;
  }

  /// <summary>
  /// Move to target with the given position.
  /// </summary>
  /// <param name="target">Target.</param>
  private void MoveToTarget(Vector3 target) {
    // create move state to get near front of other partner
    StateMove move = gameObject.AddComponent<StateMove>();
    move.target = target;
    move.lookTarget = connector.target;
    // Assignment rather than +=, so any earlier handlers on this move state are replaced.
    move.OnStateSucceded = OnMovedToTarget;
    move.OnStateFailed = OnFail;
    mSheepStateMachine.ForceState(move);
    // Tracked so AbortPlan ends only a state started by this plan.
    mLastState = move;
  }

  /// <summary>
  /// Calls back when sheep moved to the target position.
  /// </summary>
  private void OnMovedToTarget() {
    // in case the plan is aborted right afterwards
    if (this == null || connector == null) { return; }
    float distanceToTarget = connector.target.x - transform.position.x;
    // Stop our movement so we can rotate 180º
    SheepMover mover = GetComponent<SheepMover>();
    mover.StopMovement();
    // Equal signs of the target direction and the x scale mean the sheep faces away from its
    // partner and must turn first.
    if (Mathf.Sign(distanceToTarget) == Mathf.Sign(transform.localScale.x)) {
      StateTurnAround turnAround = gameObject.AddComponent<StateTurnAround>();
      turnAround.OnStateSucceded += OnTurnedAround;
      turnAround.OnStateFailed += OnFail;
      mSheepStateMachine.ForceState(turnAround);
    }
    else {
      // position is right, report back
      connector.AdvancePlan(this);
    }
  }

  /// <summary>
  /// Called when sheep is turned around state turned around.
  /// </summary>
  private void OnTurnedAround() {
    connector.AdvancePlan(this);
  }

  /// <summary>
  ///  override waiting state
  ///  add heart body language
  /// </summary>
  public override void StartWaiting() {
    // create SheepState for waiting.
    StateWaiting wait = gameObject.AddComponent<StateWaiting>();
    wait.OnStateFailed += OnFail;
    wait.waitAnimation = Animations.HeadLoveDefault;
    wait.isHeadAnimation = true;
    mSheepStateMachine.ForceState(wait);
    mLastState = wait;
  }

  /// <summary>
  /// Starts flirting task
  /// </summary>
  public void StartFlirting() {
    // start the actual love making
    StateFlirting flirt = gameObject.AddComponent<StateFlirting>();
    flirt.OnStateSucceded += AdvancePlan;
    flirt.OnStateFailed += OnFail;
    mSheepStateMachine.ForceState(flirt);
    mLastState = flirt;
  }

  /// <summary>
  /// Starts the grine
  /// </summary>
  public void StartGrining() {
    FlockSheep flockSheep = GetComponent<FlockSheep>();
    // Mood is raised to at least 60 and never lowered.
    flockSheep.mood = Mathf.Max(flockSheep.mood, 60.0f);
    // start the actual love making
    StateWaitForEndOfAnimation love = gameObject.AddComponent<StateWaitForEndOfAnimation>();
    love.animationToEnd = Animations.FullBahShort;
    // The love animation must finish; other states cannot interrupt it.
    love.abortableByOtherState = false;
    love.OnStateSucceded += AdvancePlan;
    love.OnStateFailed += OnFail;
    mSheepStateMachine.ForceState(love);
    SheepSoundController sound = GetComponent<SheepSoundController>();
    if (sound != null) {
      sound.PlaySound(SheepSoundController.SheepSoundType.kLove);
    }
    mLastState = love;
  }

  /// <summary>
  /// Walks towards partner
  /// </summary>
  public void WalkTowardsPartner() {
    MoveToTarget(GetMoveTarget(false));
  }

  /// <summary>
  /// Advance the plan to the next state.
  /// </summary>
  private void AdvancePlan() {
    // finish plan
    connector.AdvancePlan(this);
  }

  /// <summary>
  /// Called when the state is succesful.
  /// </summary>
  public override void OnSuccess() {
    // finish plan
    connector.AdvancePlan(this);
    // The connector is advanced before the plan controller hears about success.
    base.OnSuccess();
  }

  /// <summary>
  /// Destroys the plan.
  /// Make sure to destroy all subscriptions to the plan in this function.
  /// If your plan is run asynchronously, it's not guaranteed the plan controller will be called when the plan is destroyed.
  /// </summary>
  public override void DestroyPlan() {
    // Destroying one partner's plan tears down the whole shared interaction.
    connector.DestroyConnector();
  }

  /// <summary>
  /// Starts cuddling orchestrated by the connector.
  /// </summary>
  /// <param name="center">Position where the cuddling should start.</param>
  public void StartCuddling(Vector3 center) {
    StateCuddling cuddling = gameObject.AddComponent<StateCuddling>();
    cuddling.heartSpawnPosition = center;

    cuddling.OnStateSucceded += this.OnSuccess;
    cuddling.OnStateFailed += OnFail;
    mSheepStateMachine.ForceState(cuddling);
    mLastState = cuddling;
  }
  #endregion
}
