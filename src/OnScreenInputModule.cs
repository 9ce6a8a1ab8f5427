/*
 * Turns gamepad input into navigation of the on-screen windows. When enabled it raises its
 * priority, claims input and takes gamepads over from their current handlers, recording each
 * previous handler by gamepad index. OnGamePadBecameActive does the same for gamepad 0 when it
 * becomes active later. GamePadUpdate turns the left stick into single-step moves guarded by
 * per-direction locks, maps A, X and B to click, highlight and hide, and turns the right stick
 * into a drag direction. All of these go to OnScreenWindowManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class OnScreenInputModule : GamepadUIBaseInputHandler {

	internal enum Direction {
		UP, DOWN, LEFT, RIGHT
	}

	/// <summary>
	/// Compares and hashes directions by their integer value for the lock dictionary.
	/// </summary>
	internal class DirectionComparer : IEqualityComparer<Direction> {
		public bool Equals(Direction x, Direction y) {
			return x == y;
		}
		public int GetHashCode(Direction x) {
			return (int)x;
		}
	}

	/// <summary>
	/// Stick values between -0.1 and 0.1 count as neutral.
	/// </summary>
	const float DEADZONE = 0.1f;

	/// <summary>
	/// Unity calls OnEnable before Start when the object is first enabled. This flag makes that
	/// first OnEnable return early, so setup happens only on later enables.
	/// </summary>
	bool mStarted = false;

	/// <summary>
	/// A true lock means that direction has already fired and is waiting for the stick to return
	/// inside the deadzone.
	/// </summary>
	Dictionary<Direction, bool> mDirectionLocks;

	protected void Awake() {
		mDirectionLocks = new Dictionary<Direction, bool>(new DirectionComparer());
		mDirectionLocks.Add(Direction.UP, false);
		mDirectionLocks.Add(Direction.DOWN, false);
		mDirectionLocks.Add(Direction.LEFT, false);
		mDirectionLocks.Add(Direction.RIGHT, false);
	}

	protected override void Start() {
		base.Start();
		mStarted = true;
	}
	
	protected void OnEnable() {
		if (!mStarted) {
			return;
		}
		SetPriority(PRIORITY_PAUSE);
		GlobalGameObjects.InputMaster.ClaimInputHandler(this);
		// The loop runs once, so only gamepad 0 is subscribed.
		for (int i = 0; i < 1; ++i) {
			GamePadDevice gamepad = GamePadController.GetGamePad(i);
			gamepad.becomeActiveCallback += OnGamePadBecameActive;
		}
		foreach (GamePadDevice gamepad in GamePadController.GetActiveGamePads()) {
			if (gamepad.IsClaimed()) {
				InputHandler claimee = gamepad.GetClaimee();
				// If the owner is another instance of this module, the handler that module
				// recorded is stored instead, so the stored handler is the one it displaced and
				// not the module itself.
				if (claimee != null && claimee is OnScreenInputModule) {
					claimee = (claimee as OnScreenInputModule).mGamePadIndexToInitialClaimee[gamepad.GetIndex()];
				}
				if (mGamePadIndexToInitialClaimee.ContainsKey(gamepad.GetIndex()))
				{
					mGamePadIndexToInitialClaimee[gamepad.GetIndex()] = claimee;
				} else {
					mGamePadIndexToInitialClaimee.Add (gamepad.GetIndex(), claimee);
				}

				// Calls GetClaimee again rather than using the substituted value, so the handler
				// that currently owns the pad is the one that gives up its inputs.
				gamepad.GetClaimee().GiveInputsToHandler(this);
			} else {
				// A pad with no owner is claimed directly.
				ClaimControllerInput(gamepad.GetIndex());
			}
		}
	}

	protected void OnDisable() {
		GlobalGameObjects.InputMaster.ReleaseClaimedInput(this);
		// Unsubscribes the same single gamepad that OnEnable subscribed.
		for (int i = 0; i < 1; ++i) {
			GamePadDevice gamepad = GamePadController.GetGamePad(i);
			gamepad.becomeActiveCallback -= OnGamePadBecameActive;
		}
		ReleaseInputs();
	}

	protected override void OnDirectionalInput (float x, float y)
	{
		// ignore dpad, as it does not have any use here, i.e. isn't  analog  input
	}

	protected override void GamePadBegin (int index)
	{
		base.GamePadBegin (index);
	}

	protected override void OnGamePadBecameActive() {
		for (int i = 0; i < 1; ++i) {
			GamePadDevice gamepad = GamePadController.GetGamePad(i);
			// Pads that this module has already claimed are skipped.
			if (gamepad.IsActive() && !gamepad.IsClaimedBy(this)) {
				if (gamepad.GetClaimee() != null) {
					if (mGamePadIndexToInitialClaimee.ContainsKey (i)) {
						mGamePadIndexToInitialClaimee [i] = gamepad.GetClaimee ();
					} else {
						mGamePadIndexToInitialClaimee.Add (i, gamepad.GetClaimee ());
					}

					gamepad.GetClaimee().GiveInputsToHandler(this);
				} else {
					ClaimControllerInput(gamepad.GetIndex());
				}
			}
		}
	}

	protected override void GamePadUpdate (GamePadDevice gamePad, Vector3 movement)
	{
		// Update directional locks
		// right
		if (gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogX) < DEADZONE) {
			mDirectionLocks[Direction.RIGHT] = false;
		}
		// left
		if (gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogX) > -DEADZONE) {
			mDirectionLocks[Direction.LEFT] = false;
		}
		// up
		if (gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogY) < DEADZONE) {
			mDirectionLocks[Direction.UP] = false;
		}
		// down
		if (gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogY) > -DEADZONE) {
			mDirectionLocks[Direction.DOWN] = false;
		}

		// Right
		if (gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogX) > DEADZONE && !mDirectionLocks[Direction.RIGHT]) {
			OnScreenWindowManager.instance.GamepadInputRight();
			mDirectionLocks[Direction.RIGHT] = true;
		}
		// Left
		if (gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogX) < -DEADZONE && !mDirectionLocks[Direction.LEFT]) {
			OnScreenWindowManager.instance.GamepadInputLeft();
			mDirectionLocks[Direction.LEFT] = true;
		}

		// Up
		if (gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogY) > DEADZONE && !mDirectionLocks[Direction.UP]) {
			OnScreenWindowManager.instance.GamepadInputUp();
			mDirectionLocks[Direction.UP] = true;
		}	
		// Down
		if (gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogY) < -DEADZONE && !mDirectionLocks[Direction.DOWN]) {
			OnScreenWindowManager.instance.GamepadInputDown();
			mDirectionLocks[Direction.DOWN] = true;
		}

		// A
		if (gamePad.GetButtonDown(GamePadButton.kButtonA)) {
			OnScreenWindowManager.instance.GamepadInputClick();
		}
		// X
		if (gamePad.GetButtonDown(GamePadButton.kButtonX)) {
			OnScreenWindowManager.instance.GamepadInputHighlightMainWindow();
		}
		// B
		if (gamePad.GetButtonDown(GamePadButton.kButtonB)) {
			OnScreenWindowManager.instance.GamepadInputHide();
		}

		// Right analog
		Vector2 dragInput = Constant.Vector2.zero;
		// Right-stick Y is inverted: pushing fully up and right yields (1, -1).
		if (gamePad.GetAxis(GamePadAxis.kAxisRightAnalogX) > DEADZONE) {
			dragInput.x = 1;
		}
		if (gamePad.GetAxis(GamePadAxis.kAxisRightAnalogX) < -DEADZONE) {
			dragInput.x = -1;
		}
		if (gamePad.GetAxis(GamePadAxis.kAxisRightAnalogY) > DEADZONE) {
			dragInput.y = -1;
		}
		if (gamePad.GetAxis(GamePadAxis.kAxisRightAnalogY) < -DEADZONE) {
			dragInput.y = 1;
		}
		
		// Only a non-zero drag is forwarded, at one unit per axis per frame whatever the stick
		// depth.
		if (dragInput != Constant.Vector2.zero) {
			OnScreenWindowManager.instance.GamepadInputDrag(dragInput);
		}
	}
}
