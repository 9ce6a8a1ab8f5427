using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Input module of a sheep: a touch holds the sheep (it looks at the player, StateUserInputLook),
/// dragging lifts and carries it (StateUserInputMove), and letting go drops or throws it
/// (StateFalling). Pulling the tail is PullTail's part and a toy in use is SheepToyModule's: this
/// module only takes a press that neither of them took (input mode kModeNone) and moves the sheep
/// while the mode is kModeSheepMove (which those modules also hand over to it).
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/SheepInputHandler")]
public class SheepInputHandler : IInputModule, IPoolable
{
	// Higher above the ground than this the sheep counts as carried (as StateUserInputMove checks).
	private const float kCarryHeight = 0.6f;
	// A press that moves less than this (pixels) is still a touch and not a drag.
	private const float kDragThreshold = 12f;
	// The throw velocity is taken from the last positions of this many seconds.
	private const float kThrowTrackDuration = 0.15f;
	private const float kMaxThrowSpeed = 8f;
	// Length of the touch clip of StateUserInputLook; a tap lets it play to its end.
	private const float kTouchClipDuration = 0.85f;
	// Gamepad movement is scaled like the flying objects' (vertical slower than horizontal).
	private const float kGamePadScaleX = 1.3f;
	private const float kGamePadScaleY = 0.6f;

	/// <summary>
	/// Where the finger (or the gamepad cursor) is, in the world, on the depth plane of the sheep.
	/// </summary>
	public Vector3 touchPosition { get; private set; }

	/// <summary>
	/// The sheep is held with a gamepad, which has no point that the sheep hangs from.
	/// </summary>
	public bool inputIsGamePad { get; private set; }

	private ModularInputHandler mInputHandler;
	private SheepStateMachine mStateMachine;
	private SheepMover mMover;
	private ShadowMeshGenerator mShadow;

	private bool mHolding;
	private bool mDragging;
	private float mHoldTime;
	private float mPlaneZ;
	private Vector3 mGrabOffset;
	private Vector3 mInputStart;
	private Vector3 mGamePadScreenPosition;

	// Recent positions of the carried sheep with their times, for the throw.
	private List<Vector3> mTrackPositions = new List<Vector3>();
	private List<float> mTrackTimes = new List<float>();

	protected override void Init()
	{
		CacheComponents();
		priority = (int)InputPriorities.kPrioritySheepInputHandler;
	}

	private void CacheComponents()
	{
		if (mInputHandler == null)
		{
			mInputHandler = GetComponent<ModularInputHandler>();
			mStateMachine = GetComponent<SheepStateMachine>();
			mMover = GetComponent<SheepMover>();
			mShadow = GetComponent<ShadowMeshGenerator>();
		}
	}

	/// <summary>
	/// A sheep can be touched unless it is dying.
	/// </summary>
	public override bool WantsToClaim()
	{
		CacheComponents();
		return mStateMachine == null || !mStateMachine.IsSheepDying();
	}

	private void Update()
	{
		if (mHolding)
		{
			mHoldTime += Time.deltaTime;
		}
	}

	#region input events
	public override bool MouseBegin(int mouseBtn)
	{
		return InputBegin(Input.mousePosition, false);
	}

	public override bool MouseUpdate(int btnId, Vector3 movement)
	{
		return InputUpdate(Input.mousePosition);
	}

	public override bool MouseEnded(int mouseBtn, bool justCleanUp)
	{
		return InputEnd(justCleanUp);
	}

	public override bool TouchBegin(int fingerId)
	{
		Touch t;
		if (Helper.GetTouchByFingerId(fingerId, out t))
		{
			return InputBegin(new Vector3(t.position.x, t.position.y, 0f), false);
		}
		return false;
	}

	public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
	{
		return InputUpdate(new Vector3(touch.position.x, touch.position.y, 0f));
	}

	public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
	{
		return InputEnd(justCleanUp);
	}

	public override bool GamePadBegin(int index)
	{
		GamePadDevice gamePad = GamePadController.GetGamePad(index);
		mGamePadScreenPosition = gamePad.GetCursorScreenPosition(true);
		return InputBegin(mGamePadScreenPosition, true);
	}

	public override bool GamePadUpdate(GamePadDevice gamePad, Vector3 movement)
	{
		if (movement == Vector3.zero)
		{
			return false;
		}
		if (!mHolding)
		{
			mGamePadScreenPosition = gamePad.GetCursorScreenPosition(true);
		}

		// The cursor is moved by the stick and carries the sheep along.
		mGamePadScreenPosition += new Vector3(movement.x * kGamePadScaleX, movement.y * kGamePadScaleY, 0f);
		bool moved = InputUpdate(mGamePadScreenPosition);
		if (moved)
		{
			gamePad.SetCursorScreenPosition(mGamePadScreenPosition, true);
		}
		return moved;
	}

	public override bool GamePadEnd(int index, bool justCleanUp)
	{
		return InputEnd(justCleanUp);
	}

	// Inputs taken away from the sheep (given to another handler) let it go like a release.
	public override void ReleaseMouseInput(int mouseBtn)
	{
		InputEnd(false);
	}

	public override void ReleaseTouchInput(int fingerId)
	{
		InputEnd(false);
	}

	public override void ReleaseControllerInput(int number)
	{
		InputEnd(false);
	}
	#endregion

	/// <summary>
	/// A press that no module of higher priority took: the sheep is held and looks at the player.
	/// </summary>
	private bool InputBegin(Vector3 screenPosition, bool isGamePad)
	{
		CacheComponents();
		if (mInputHandler.inputMode != ModularInputHandler.InputMode.kModeNone || !CanBeHeld())
		{
			return false;
		}

		mInputHandler.inputMode = ModularInputHandler.InputMode.kModeSheepMove;
		StartHolding(screenPosition, isGamePad);

		ISheepState current = mStateMachine.GetCurrentState();
		if (current is StateSleeping)
		{
			// A sleeping sheep is woken by a touch; it is only lifted if it is dragged.
			((StateSleeping)current).WakeUpWhenReady(null);
		}
		else if (!(current is StateWakeUp))
		{
			TakeHold();
		}

		return false;
	}

	private void StartHolding(Vector3 screenPosition, bool isGamePad)
	{
		inputIsGamePad = isGamePad;
		mHolding = true;
		mDragging = false;
		mHoldTime = 0f;
		mInputStart = screenPosition;
		mPlaneZ = transform.position.z;
		touchPosition = ScreenToSheepPlane(screenPosition);
		// The sheep keeps its place relative to the finger, so it does not jump when grabbed.
		mGrabOffset = transform.position - touchPosition;
		mTrackPositions.Clear();
		mTrackTimes.Clear();
	}

	private bool InputUpdate(Vector3 screenPosition)
	{
		if (mInputHandler.inputMode != ModularInputHandler.InputMode.kModeSheepMove)
		{
			// Another module (the tail, a toy) has the input; it moves the sheep its own way.
			if (mHolding)
			{
				mMover.useGravity = true;
			}
			return false;
		}

		if (!mHolding)
		{
			// The tail slipped out of the hold or a toy was dragged away: the sheep is handed
			// over to be carried from where it is.
			if (!mInputHandler.HasUserInput() || !CanBeHeld())
			{
				return false;
			}
			StartHolding(screenPosition, mInputHandler.GetClaimedControllerInputs().Count > 0);
			mDragging = true;
			if (!TakeHold())
			{
				mHolding = false;
				return false;
			}
		}

		touchPosition = ScreenToSheepPlane(screenPosition);

		if (!mDragging)
		{
			if ((screenPosition - mInputStart).sqrMagnitude < kDragThreshold * kDragThreshold)
			{
				return false;
			}
			mDragging = true;
			// Sleeping or waking sheep are taken out of their state only now.
			if (!TakeHold())
			{
				return false;
			}
		}

		MoveSheep(touchPosition + mGrabOffset);
		mInputHandler.ApplyCameraScrolling(screenPosition, mInputStart);
		return true;
	}

	/// <summary>
	/// Lets the sheep go. A carried sheep falls with the speed it was moved with (a throw); a
	/// sheep on the ground goes back to what it does by itself.
	/// </summary>
	private bool InputEnd(bool justCleanUp)
	{
		if (!mHolding)
		{
			return false;
		}

		mHolding = false;
		bool wasDragged = mDragging;
		mDragging = false;
		inputIsGamePad = false;
		mMover.useGravity = true;

		// A module of higher priority used this input (e.g. a tap opened a quest and gave the
		// sheep its state): the state is left to it.
		if (justCleanUp)
		{
			return false;
		}

		ISheepState current = mStateMachine.GetCurrentState();
		if (current is StateUserInputMove || (current is StateUserInputLook && wasDragged && mMover.groundDistance > kCarryHeight))
		{
			StateFalling falling = gameObject.AddComponent<StateFalling>();
			falling.force = GetThrowVelocity();
			falling.guessIntentionWhenLanded = true;
			mStateMachine.ForceState(falling);
		}
		else if (current is StateUserInputLook)
		{
			// A short touch lets the touch clip end before the sheep returns to its plans.
			float rest = wasDragged ? 0f : kTouchClipDuration - mHoldTime;
			if (rest > 0f && gameObject.activeInHierarchy)
			{
				StartCoroutine(EndLookState(current, rest));
			}
			else
			{
				mStateMachine.EndState();
			}
		}

		return wasDragged;
	}

	private IEnumerator EndLookState(ISheepState lookState, float delay)
	{
		yield return new WaitForSeconds(delay);
		// Only if nothing else took over the sheep in the meantime (or it was held again).
		if (!mHolding && lookState != null && mStateMachine.GetCurrentState() == lookState)
		{
			mStateMachine.EndState();
		}
	}

	/// <summary>
	/// The current state lets the player take the sheep: the held states and the tail pull are
	/// the player's own, others must allow an abort by input.
	/// </summary>
	private bool CanBeHeld()
	{
		if (mStateMachine == null || mMover == null || mStateMachine.IsSheepDying())
		{
			return false;
		}

		ISheepState current = mStateMachine.GetCurrentState();
		return current == null || current is StateUserInputLook || current is StateUserInputMove
			|| current is StateUserInputRoll || current.CanBeAborted(ISheepState.AbortType.kAbortByInput);
	}

	/// <summary>
	/// Stops the sheep and puts it into the held state that fits its height. Returns false if
	/// the sheep may not be held.
	/// </summary>
	private bool TakeHold()
	{
		if (!CanBeHeld())
		{
			return false;
		}

		mMover.StopMovement();
		mMover.ResetTarget();
		mMover.ResetVelocity();
		UpdateHeldState();
		return true;
	}

	/// <summary>
	/// Carried above kCarryHeight, looking at the player below it. StateUserInputMove goes to the
	/// look state by itself when the sheep comes down.
	/// </summary>
	private void UpdateHeldState()
	{
		ISheepState current = mStateMachine.GetCurrentState();
		if (mMover.groundDistance > kCarryHeight)
		{
			if (!(current is StateUserInputMove))
			{
				mStateMachine.ForceState(gameObject.AddComponent<StateUserInputMove>());
			}
		}
		else if (!(current is StateUserInputLook) && !(current is StateUserInputMove))
		{
			mStateMachine.ForceState(gameObject.AddComponent<StateUserInputLook>());
		}
	}

	/// <summary>
	/// Puts the sheep where it is held, never below the ground, and remembers the position for the
	/// throw.
	/// </summary>
	private void MoveSheep(Vector3 target)
	{
		float ground = GlobalGameObjects.WorldGenerator.GetGroundHeight(target);
		if (target.y < ground)
		{
			target.y = ground;
		}

		mMover.useGravity = false;
		mMover.ResetVelocity();
		transform.position = target;
		if (mShadow != null)
		{
			mShadow.SetDirty();
		}

		mTrackPositions.Add(target);
		mTrackTimes.Add(Time.time);
		// Positions older than the tracked time are dropped, but at least two are kept.
		while (mTrackTimes.Count > 2 && Time.time - mTrackTimes[1] > kThrowTrackDuration)
		{
			mTrackPositions.RemoveAt(0);
			mTrackTimes.RemoveAt(0);
		}

		UpdateHeldState();
	}

	/// <summary>
	/// The speed (units per second) the sheep was moved with lately, limited to kMaxThrowSpeed.
	/// </summary>
	private Vector3 GetThrowVelocity()
	{
		int count = mTrackPositions.Count;
		if (count < 2)
		{
			return Vector3.zero;
		}

		float duration = mTrackTimes[count - 1] - mTrackTimes[0];
		if (duration <= 0f)
		{
			return Vector3.zero;
		}

		Vector3 velocity = (mTrackPositions[count - 1] - mTrackPositions[0]) / duration;
		velocity.z = 0f;
		return Vector3.ClampMagnitude(velocity, kMaxThrowSpeed);
	}

	/// <summary>
	/// The point under the screen position on the plane through the sheep at its depth.
	/// </summary>
	private Vector3 ScreenToSheepPlane(Vector3 screenPosition)
	{
		Ray ray = Camera.main.ScreenPointToRay(screenPosition);
		if (Mathf.Abs(ray.direction.z) < 0.0001f)
		{
			return transform.position;
		}
		float distance = (mPlaneZ - ray.origin.z) / ray.direction.z;
		return ray.origin + ray.direction * distance;
	}

	#region IPoolable implementation
	public void OnActivated()
	{
		mHolding = false;
		mDragging = false;
	}

	public void OnDeactivated()
	{
		mHolding = false;
		mDragging = false;
		inputIsGamePad = false;
	}

	public void OnCreated()
	{
		CacheComponents();
	}

	public int GetPoolPriority()
	{
		return (int)PoolController.ePoolPersistence.kSceneObjectsHighPriority;
	}
	#endregion
}
