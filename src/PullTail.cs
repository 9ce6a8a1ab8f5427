/*
 * Lets the player grab a sheep's tail with mouse, touch or gamepad, stretch it, and let go to
 * launch the sheep into a roll. A grab starts in InputBegin only near the tail, with the sheep on
 * the ground and not already rolling. It sets the shared input mode to kModeSheepRoll and forces a
 * StateUserInputRoll, which the later steps look up. While that mode holds, InputUpdate passes
 * each movement to UpdateModeRoll, which moves the tail and plays stretch sounds. On release,
 * InputEnd or the gamepad path asks InitiateRoll for a StateRoll, and if the pull is too weak
 * SnapBackTail picks the sheep's next state.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// Registers a gamepad hint for this module tied to the upper left shoulder button, the same button
/// GamePadUpdate uses to start a pull.
/// </summary>
[RegisterButtonCombination("T_GAMEPAD_HINT_SHEEP_TAILSHOT", 1, (int)GamePadButton.kButtonLeftShoulderUpper)]
public class PullTail : IInputModule {

    /// <summary>
    /// Window of recent time, in seconds, whose deltas UpdateModeRoll sums to judge how fast the
    /// tail moves.
    /// </summary>
    const float TRACK_DURATION = 0.25f;
    /// <summary>
    /// Squared length the summed motion must exceed to start a rubber sound, meaning a length above
    /// 0.02.
    /// </summary>
    const float MIN_DELTA_FOR_SOUND = 0.0004f;
    /// <summary>
    /// Squared length above which an extend or shorten sound plays, meaning a summed motion longer
    /// than 0.25.
    /// </summary>
    const float MIN_DELTA_FOR_SPECIAL_SOUND = 0.0625f;
    /// <summary>
    /// Below this squared length (a length of 0.005) a playing rubber sound is stopped.
    /// </summary>
    const float MIN_DELTA_TO_STOP_SOUND = 0.000025f;
    /// <summary>
    /// Least seconds between two extend or shorten sounds; SnapBackTail also compares ground
    /// distance against this value when choosing the next state.
    /// </summary>
    const float MIN_DELAY_FOR_SOUND = 0.6f;

    SheepPartTail mTail;
    SheepPartTailCollider mTailCollider;
    /// <summary>
    /// Set to the tail's local position on the first roll update of a pull, and zeroed on snap-back
    /// or release.
    /// </summary>
    protected Vector3 mRollTailTarget;
    /// <summary>
    /// Realtime of the last SnapBackTail call; GamePadUpdate reads it for its half-second A-button
    /// window and GetLastPullRelease exposes it.
    /// </summary>
    private float mLastPullRelease;
    private ModularInputHandler mInputHandler;
    private SheepStateMachine mStateMachine;
    private SheepMover mSheepMover;
    /// <summary>
    /// Offset of the tail collider from the sheep's handler, subtracted from the pointer's world
    /// point so the tail follows the pointer from where it was grabbed.
    /// </summary>
    private Vector3 mTailPositionStart;
    private SheepSoundController mSound;
    private float mSoundTimer;
    /// <summary>
    /// Set when InitiateRoll starts a roll and cleared at each InputBegin; GamePadEnd reports it as
    /// handled input.
    /// </summary>
    private bool mStartedRolling;
    /// <summary>
    /// Left trigger state from the previous GamePadUpdate, compared with the current reading to
    /// catch the analog trigger's press and release edges.
    /// </summary>
    private bool mLeftTriggerWasPressed;
    /// <summary>
    /// Tail offset handed to StateUserInputRoll, built up from controller deltas or recomputed from
    /// the pointer ray.
    /// </summary>
    private Vector3 mTailPos = Vector3.zero;
    /// <summary>
    /// Newest entries sit at the end; the list is trimmed to the tracking window on each roll
    /// update and cleared after a special sound or a new grab.
    /// </summary>
    private List<TrackDelta> mDeltas = new List<TrackDelta>();
    /// <summary>
    /// Starts at the minimum delay so the first big pull of a gesture can sound at once.
    /// </summary>
    private float mSpecialSoundTimer = MIN_DELAY_FOR_SOUND;
    /// <summary>
    /// Squared distance limit from pointer to tail for a grab.
    /// </summary>
    private float mMaxDistToPullTail = 1.0f;

    /// <summary>
    /// Caches sibling components and takes a first tail offset. The reach values are squared
    /// because GetDistanceToTail returns a squared distance: 0.0225 gives a baby a reach of 0.15
    /// units and 0.09 gives an adult 0.3.
    /// </summary>
    protected override void Init() {
        base.Init();

        mTail = GetComponentInChildren<SheepPartTail>();
        mTailCollider = GetComponentInChildren<SheepPartTailCollider>();
        mRollTailTarget = Vector3.zero;
        mInputHandler = GetComponent<ModularInputHandler>();
        mStateMachine = GetComponent<SheepStateMachine>();
        mSheepMover = GetComponent<SheepMover>();
        mSound = GetComponent<SheepSoundController>();
        mTailPositionStart = mTailCollider.transform.position - mInputHandler.transform.position;
        priority = 100;
        var animationController = GetComponent<BaseAnimationController>();
        if (animationController.isBaby) {
            mMaxDistToPullTail = 0.0225f;
        } else {
            mMaxDistToPullTail = 0.09f;
        }
    }

    /// <summary>
    /// Ends a pull that did not become a roll: it zeroes the tail, stamps the release time and
    /// forces a follow-up state chosen by the input mode the caller leaves. In kModeSheepMove the
    /// sheep gets StateUserInputMove when more than 0.6 above ground, else StateUserInputLook. In
    /// any other mode it falls with a downward force when above 0.6, or else plays the idle
    /// animation, enters StateIdle and sets the mode to kModeNone.
    /// </summary>
    private void SnapBackTail() {
        var state = GetComponent<StateUserInputRoll>();
        state.SetTailPosition(Vector3.zero);
        mTailPos = Vector3.zero;
        mRollTailTarget = Vector3.zero;
        mLastPullRelease = Time.realtimeSinceStartup;
        if (mInputHandler.inputMode == ModularInputHandler.InputMode.kModeSheepMove) {
            if (mSheepMover.groundDistance > MIN_DELAY_FOR_SOUND) {
                StateUserInputMove stateMove = gameObject.AddComponent<StateUserInputMove>();
                mStateMachine.ForceState(stateMove);
            } else {
                StateUserInputLook stateLook = gameObject.AddComponent<StateUserInputLook>();
                mStateMachine.ForceState(stateLook);
            }
        } else {
            if (mSheepMover.groundDistance > MIN_DELAY_FOR_SOUND) {
                StateFalling stateFalling = gameObject.AddComponent<StateFalling>();
                stateFalling.guessIntentionWhenLanded = true;
                stateFalling.force = new Vector3(0f, -1f, 0f);
                mStateMachine.ForceState(stateFalling);
            } else {
                GetComponent<BaseAnimationController>().ForcePlayAnimation(Animations.BodyIdleSeparated);
                mStateMachine.ForceState(gameObject.AddComponent<StateIdle>());
                mInputHandler.inputMode = ModularInputHandler.InputMode.kModeNone;
            }
        }
    }

    private void ReenableMovement() {
        mInputHandler.inputMode = ModularInputHandler.InputMode.kModeSheepMove;
    }

    /// <summary>
    /// Runs each frame of a pull. Without a StateUserInputRoll it only restores the roll mode and
    /// returns. Otherwise it records this frame's delta, sums the newest deltas over about
    /// TRACK_DURATION, drives the sounds from that sum, and moves the tail either from controller
    /// deltas or from the pointer ray.
    /// </summary>
    private void UpdateModeRoll(Vector3 delta, Vector3 screenPos, Ray screenRay) {
        StateUserInputRoll stateUserInputRoll = GetComponent<StateUserInputRoll>();
        if (stateUserInputRoll == null) {
            mInputHandler.inputMode = ModularInputHandler.InputMode.kModeSheepRoll;
            return;
        }

        if (mRollTailTarget == Vector3.zero) {
            mRollTailTarget = mTail.transform.localPosition;
        }

        mDeltas.Add(new TrackDelta(delta, Time.deltaTime, false));
        float duration = 0f;
        Vector3 avgDelta = Vector3.zero;
        // Walks from newest to oldest and checks the window before adding, so the entry that
        // crosses it is still counted and only older ones are dropped. With 0.1 s frames, three
        // entries are summed (duration reaches 0.3) and the fourth is removed.
        for (int i = mDeltas.Count - 1; i >= 0; --i) {
            if (duration <= TRACK_DURATION) {
                avgDelta += mDeltas[i].worldDelta;
                duration += mDeltas[i].deltaTime;
            } else {
                mDeltas.RemoveAt(i);
            }
        }

        // mSoundTimer holds what is left of the playing rubber variation, so a new one starts only
        // after it ends and the motion is large enough.
        mSoundTimer -= Time.deltaTime;
        if (mSoundTimer <= 0.0f && avgDelta.sqrMagnitude > MIN_DELTA_FOR_SOUND) {
            // Random.Range with int arguments excludes the upper bound, so variations 1 to 4 are
            // picked.
            string variationName = string.Format("sfx_rolling_tail_draw_rubber_var{0}", Random.Range(1, 5));
            mSoundTimer = MasterAudio.GetVariationLength("SheepPullTailDefault", variationName);
            mSound.PlaySound(SheepSoundController.SheepSoundType.kPullTailDefault, variationName);
        } else if (mSoundTimer > 0.0f && avgDelta.sqrMagnitude < MIN_DELTA_TO_STOP_SOUND) {
            mSound.StopSound(SheepSoundController.SheepSoundType.kPullTailDefault);
            mSoundTimer = 0.0f;
        }

        mSpecialSoundTimer += Time.deltaTime;
        if (avgDelta.sqrMagnitude > MIN_DELTA_FOR_SPECIAL_SOUND && mSpecialSoundTimer >= MIN_DELAY_FOR_SOUND) {
            // A positive dot product between the summed motion and the direction from the sheep's
            // position to mTailPos picks the extend sound; otherwise the shorten sound plays.
            Vector3 dir = (mTailPos - transform.position).normalized;
            if (Vector3.Dot(dir, avgDelta.normalized) > 0f) {
                mSound.PlaySound(SheepSoundController.SheepSoundType.kPullTailExtend, string.Empty);
            } else {
                mSound.PlaySound(SheepSoundController.SheepSoundType.kPullTailShorten, string.Empty);
            }
            // Clearing the history keeps the same burst of motion from triggering the next special
            // sound.
            mDeltas.Clear();
            mSpecialSoundTimer = 0.0f;
        }

        // A negative x scale marks a mirrored sheep, so the tail's x range is mirrored too.
        bool flipRelativeToDirection = transform.localScale.x < 0f;

        // A claimed controller moves the tail by relative deltas; mouse and touch place it under
        // the pointer.
        if (mInputHandler.GetClaimedControllerInputs().Count > 0) {
            if (!stateUserInputRoll.isSnappingBack) {
                // Each 250 units of delta move the tail one unit, so a delta of 50 moves it 0.2.
                // The result is then clamped to 0..1.8 in x (-1.8..0 when mirrored) and to
                // -0.6..0.6 in y.
                mTailPos.x += (delta.x / 250f);
                mTailPos.y += (delta.y / 250f);
                float minX = 0f, maxX = 1.8f;
                mTailPos.x = Mathf.Clamp(mTailPos.x, flipRelativeToDirection ? -maxX : minX, flipRelativeToDirection ? minX : maxX);
                float minY = -0.6f, maxY = 0.6f;
                mTailPos.y = Mathf.Clamp(mTailPos.y, minY, maxY);
                // The roll state may adjust the position, so its returned value is kept for the
                // next frame's accumulation.
                mTailPos = stateUserInputRoll.SetTailPosition(mTailPos);
            }
        } else {
            // Intersects the pointer ray with the plane at the sheep's z, then subtracts the grab
            // offset.
            float planeZ = transform.position.z;
            float distance = (planeZ - screenRay.origin.z) / screenRay.direction.z;
            mTailPos = screenRay.origin + distance * screenRay.direction - mTailPositionStart;
            stateUserInputRoll.SetTailPosition(mTailPos);

            // When the roll state asks to release, switching to move mode stops further
            // UpdateModeRoll calls, and all three pull sounds are silenced.
            if (stateUserInputRoll.ShouldBeReleased()) {
                mInputHandler.inputMode = ModularInputHandler.InputMode.kModeSheepMove;
                mSound.StopSound(SheepSoundController.SheepSoundType.kPullTailDefault);
                mSound.StopSound(SheepSoundController.SheepSoundType.kPullTailShorten);
                mSound.StopSound(SheepSoundController.SheepSoundType.kPullTailExtend);
            }
        }
    }

    /// <summary>
    /// Squared distance in the x-y plane from a world point to the tail collider, with z ignored.
    /// With no collider it returns float.MaxValue, so no grab can start.
    /// </summary>
    private float GetDistanceToTail(Vector3 worldPos) {
        if (mTailCollider == null) {
            return float.MaxValue;
        }

        return new Vector2(worldPos.x - mTailCollider.transform.position.x,
                           worldPos.y - mTailCollider.transform.position.y).sqrMagnitude;
    }

    /// <summary>
    /// Starts a roll only if the horizontal pull is at least 0.5 in either direction, and the whole
    /// pull vector becomes the roll force. A pull of (0.3, 2, 0) is refused with false, leaving the
    /// caller to snap the tail back.
    /// </summary>
    private bool InitiateRoll(Vector3 pullValue) {
        Vector3 force = pullValue;
        const float MIN_INIT_DIST = 0.5f;

        if (Mathf.Abs(force.x) < MIN_INIT_DIST) {
            return false;
        }

        StateRoll stateRoll = gameObject.AddComponent<StateRoll>();
        stateRoll.force = force;
        mStateMachine.ForceState(stateRoll);
        mStartedRolling = true;

        return true;
    }

    /// <summary>
    /// Gives back what this pull claimed: the input master's claim, then the first claimed mouse,
    /// touch and controller input, each only when present.
    /// </summary>
    private void ReleaseInput() {
        GlobalGameObjects.InputMaster.ReleaseClaimedInput(mInputHandler);
        if (mInputHandler.GetClaimedMouseInputs().Count > 0) {
            mInputHandler.ReleaseMouseInput(mInputHandler.GetClaimedMouseInputs()[0]);
        }
        if (mInputHandler.GetClaimedTouches().Count > 0) {
            mInputHandler.ReleaseTouchInput(mInputHandler.GetClaimedTouches()[0]);
        }
        if (mInputHandler.GetClaimedControllerInputs().Count > 0) {
            mInputHandler.ReleaseControllerInput(mInputHandler.GetClaimedControllerInputs()[0]);
        }
    }

    /// <summary>
    /// Realtime of the last snap-back, or zero if none has happened yet.
    /// </summary>
    public float GetLastPullRelease() {
        return mLastPullRelease;
    }

    /// <summary>
    /// Looks the finger up; if it is not found, the touch is not handled and false is returned.
    /// </summary>
    public override bool TouchBegin(int fingerId) {
        Touch t;
        if (Helper.GetTouchByFingerId(fingerId, out t)) {
            return InputBegin(new Vector3(t.position.x, t.position.y, 0f));
        }

        return false;
    }

    public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp) {
        return InputEnd(t.position);
    }

    /// <summary>
    /// Touch and mouse moves use kModeDynamic, so InputUpdate leaves their deltas unscaled.
    /// </summary>
    public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch) {
        return InputUpdate(movement, new Vector3(touch.position.x, touch.position.y, 0f), InputHandler.InputHeightMode.kModeDynamic);
    }

    public override bool MouseBegin(int buttonNumber) {
        return InputBegin(Input.mousePosition);
    }

    public override bool MouseEnded(int mouseBtn, bool justCleanUp) {
        return InputEnd(Input.mousePosition);
    }

    public override bool MouseUpdate(int mouseBtn, Vector3 movement) {
        return InputUpdate(movement, Input.mousePosition, InputHandler.InputHeightMode.kModeDynamic);
    }

    /// <summary>
    /// Gamepad path of a pull, run every frame. The upper left shoulder button, or the left trigger
    /// crossing the pressed threshold, starts a pull. While either is held, the sheep's own screen
    /// point offset by the movement feeds InputUpdate, and releasing tries a roll.
    /// </summary>
    public override bool GamePadUpdate(GamePadDevice gamePad, Vector3 movement) {
        // Releasing A during a pull stops sounds, launches a roll only if the tail snapped back
        // within the last 0.5 s, and releases this controller.
        if (gamePad.GetButtonUp(GamePadButton.kButtonA) && mInputHandler.inputMode == ModularInputHandler.InputMode.kModeSheepRoll) {
            mSound.StopSound();
            StateUserInputRoll stateUserInputRoll = GetComponent<StateUserInputRoll>();
            if (stateUserInputRoll != null && mLastPullRelease + 0.5f >= Time.realtimeSinceStartup) {
                mTailPos = Vector3.zero;
                InitiateRoll(stateUserInputRoll.GetPullValue());
            }

            mInputHandler.ReleaseControllerInput(gamePad.GetIndex());
        }

        // The trigger counts only on the frame it first exceeds Config.AxisPressedRatio, matching
        // the button-down edge.
        if (gamePad.GetButtonDown(GamePadButton.kButtonLeftShoulderUpper) ||
           (!mLeftTriggerWasPressed && Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderLeft)) > Config.AxisPressedRatio)) {

            mInputHandler.inputMode = ModularInputHandler.InputMode.kModeSheepRoll;
            StateUserInputRoll stateRoll = gameObject.AddComponent<StateUserInputRoll>();
            stateRoll.tail = mTail.transform;
            mStateMachine.ForceState(stateRoll);
        }

        if (gamePad.GetButton(GamePadButton.kButtonLeftShoulderUpper) || Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderLeft)) > Config.AxisPressedRatio) {
            // Holding the right shoulder as well picks kModeFixZ over kModeFixY; both are
            // non-dynamic, so InputUpdate scales the delta by 0.4.
            if (gamePad.GetButton(GamePadButton.kButtonRightShoulderUpper) ||
               (Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderRight)) > Config.AxisPressedRatio)) {
                InputUpdate(movement, Camera.main.WorldToScreenPoint(transform.position) + movement, InputHandler.InputHeightMode.kModeFixZ);
            } else {
                InputUpdate(movement, Camera.main.WorldToScreenPoint(transform.position) + movement, InputHandler.InputHeightMode.kModeFixY);
            }
        }

        // Release edge of the button or trigger. After a weak pull, movement mode is set before
        // SnapBackTail so it chooses the move or look state; a successful roll frees all claimed
        // inputs and reports the input as handled.
        if (gamePad.GetButtonUp(GamePadButton.kButtonLeftShoulderUpper) || (mLeftTriggerWasPressed && !(Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderLeft)) > Config.AxisPressedRatio))) {
            StateUserInputRoll stateUserInputRoll = mStateMachine.GetCurrentState() as StateUserInputRoll;
            if (stateUserInputRoll != null) {
                mSound.StopSound();
                if (!InitiateRoll(stateUserInputRoll.GetPullValue())) {
                    ReenableMovement();
                    SnapBackTail();
                } else {
                    ReleaseInput();
                    return true;
                }
            }
        }

        // Must stay at the end of the frame so the edge checks above compare against the previous
        // reading.
        mLeftTriggerWasPressed = (Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderLeft)) > Config.AxisPressedRatio);
        return false;
    }

    /// <summary>
    /// Uses the sheep's own screen position as the pointer, so the grab test measures from the
    /// sheep's position to its tail.
    /// </summary>
    public override bool GamePadBegin(int number) {
        return InputBegin(Camera.main.WorldToScreenPoint(transform.position));
    }

    /// <summary>
    /// Reports the input as handled when a roll began at any point during it, even if InputEnd
    /// itself did not start one.
    /// </summary>
    public override bool GamePadEnd(int number, bool justCleanUp) {
        mTailPos = Vector3.zero;
        bool ret = InputEnd(Camera.main.WorldToScreenPoint(transform.position));
        return mStartedRolling || ret;
    }

    /// <summary>
    /// Finishes a pointer pull, and only acts in roll mode. With a roll state present it plays the
    /// snap sound and tries a roll, returning true with mode kModeNone on success. On failure
    /// SnapBackTail still sees kModeSheepRoll, so it chooses falling or idle. Without a roll state
    /// it only clears the mode.
    /// </summary>
    private bool InputEnd(Vector3 screenPos) {
        if (mInputHandler.inputMode == ModularInputHandler.InputMode.kModeSheepRoll) {
            mRollTailTarget = Vector3.zero;
            StateUserInputRoll stateUserInputRoll = GetComponent<StateUserInputRoll>();
            if (stateUserInputRoll != null) {
                mSound.StopSound();
                mSound.PlaySound(SheepSoundController.SheepSoundType.kSnapBackTail, string.Empty);
                if (!InitiateRoll(stateUserInputRoll.GetPullValue())) {
                    SnapBackTail();
                } else {
                    mInputHandler.inputMode = ModularInputHandler.InputMode.kModeNone;
                    return true;
                }
            } else {
                mInputHandler.inputMode = ModularInputHandler.InputMode.kModeNone;
            }
        }

        return false;
    }

    /// <summary>
    /// Pulls only while in roll mode and never marks the input as handled; gamepad deltas are cut
    /// to 0.4 of their size.
    /// </summary>
    private bool InputUpdate(Vector3 delta, Vector3 screenPos, InputHandler.InputHeightMode heightMode) {
        if (mInputHandler.inputMode == ModularInputHandler.InputMode.kModeSheepRoll) {
            Ray screenRay = Camera.main.ScreenPointToRay(screenPos);
            UpdateModeRoll(delta * (heightMode != InputHandler.InputHeightMode.kModeDynamic ? 0.4f : 1f), screenPos, screenRay);
        }

        return false;
    }

    /// <summary>
    /// Resets the per-gesture history and timers, then projects the screen point onto the sheep's z
    /// plane. A grab needs the point within the squared reach of the tail, the sheep less than 0.1
    /// above ground, and no StateRoll running.
    /// </summary>
    private bool InputBegin(Vector3 screenPos, object touchOffset = null) {
        mStartedRolling = false;
        mDeltas.Clear();
        mSoundTimer = 0.0f;
        mSpecialSoundTimer = MIN_DELAY_FOR_SOUND;

        Ray screenRay = Camera.main.ScreenPointToRay(screenPos);
        float planeZ = transform.position.z;
        float distance = (planeZ - screenRay.origin.z) / screenRay.direction.z;
        Vector3 pos = screenRay.origin + distance * screenRay.direction;

        float distToTail = GetDistanceToTail(pos);
        StateRoll stateRoll = mStateMachine.GetCurrentState() as StateRoll;
        if (distToTail < mMaxDistToPullTail && mSheepMover.groundDistance < 0.1f && stateRoll == null) {
            mInputHandler.inputMode = ModularInputHandler.InputMode.kModeSheepRoll;
            // Taken again at each grab: the tail lies on the other side of a turned sheep.
            mTailPositionStart = mTailCollider.transform.position - mInputHandler.transform.position;
            StateUserInputRoll userInputRoll = gameObject.AddComponent<StateUserInputRoll>();
            userInputRoll.tail = mTail.transform;
            mStateMachine.ForceState(userInputRoll);
            // A grabbed tail sets the long-press delay to 0.5 and the drag tolerance factor for
            // the next long press to 0.5.
            LongPressable longpressable = GetComponent<LongPressable>();
            if (longpressable != null) {
                longpressable.SetDelay(0.5f);
                longpressable.dragToleranceFactorForNextLongPress = 0.5f;
            }
        }

        return false;
    }

}
