/*
 * Keeps a fixed set of gamepad slots in step with InControl's InputManager. Init sets up the
 * manager, creates the slots, subscribes to device attach and detach, and fills slots from devices
 * already connected. UpdateGamePads is meant to run each frame: it updates InputManager, wakes or
 * idles each pad, collects or pulls in collectables near the pad's cursor, and rebuilds the button
 * bitmask returned by GetPressedButtons. GamePadDevice wraps one slot: it owns a
 * CursorInputHandler and maps buttons and axes to InControl controls. Reading a pressed button or
 * a nonzero axis marks the pad active and resets its idle timer, and activation updates the active
 * list, highlight requesters and on-screen hints.
 */
using InControl;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Interact/GamePadController")]
public abstract class GamePadController
{
	public const Single CURSOR_SPEED = 750.0f;

	/// <summary>
	/// Seconds without a button press before an active pad is set inactive, checked only in the
	/// Game state.
	/// </summary>
	public const Single TIME_TO_INACTIVITY = 5.0f;

	public const Int32 MAX_CONTROLLERS = 1;

	/// <summary>
	/// Slots currently active; AddActiveGamePad keeps it free of duplicates.
	/// </summary>
	private static List<GamePadDevice> sActiveGamePads = new
		List<GamePadDevice>();

	private static GamePadDevice[] sGamePads;
	
	private static Boolean sIsInitialized = false;
	
	/// <summary>
	/// Scanned by UpdateGamePads on every update for cursor collection.
	/// </summary>
	public static List<CollectableInputHandler> mCollectableObjects = new
		List<CollectableInputHandler>();
	
	/// <summary>
	/// Bit per held button, rebuilt from zero on each UpdateGamePads.
	/// </summary>
	private static Int32 mCurrentlyPressedButtons = 0;

	public static void Init()
	{
		// A second call is ignored until Reset clears the flag.
		if (sIsInitialized)
		{
			return;
		}
		sIsInitialized = true;

		InputManager.Setup();
		sGamePads = new GamePadDevice[MAX_CONTROLLERS];
		for (Int32 i = 0; i < sGamePads.Length; i++)
		{
			sGamePads[i] = new GamePadDevice(i);
		}
		InputManager.OnDeviceAttached += OnDeviceConnected;
		InputManager.OnDeviceDetached += OnDeviceDisconnected;

		// A null device scans every connected device and skips the "connected" message, so nothing
		// is shown at startup.
		CheckForActiveGamepads(null);
	}
	
	private static void OnDeviceConnected(InputDevice device)
	{
		CheckForActiveGamepads(device);
	}
	
	private static void OnDeviceDisconnected(InputDevice device)
	{
		// Only the slot holding the detached device is deactivated, emptied and removed, and only
		// then is the message shown.
		for (Int32 i = 0; i < MAX_CONTROLLERS; i++)
		{
			GamePadDevice gpd = GetGamePad(i);
			if (gpd != null && gpd.HasDeviceAttached() && gpd.GetInputDevice() == device)
			{
				gpd.SetIsActive(false);
				gpd.DetachDevice();
				RemoveActiveGamePad(gpd);
				MessageSystem.ShowMessage<TextOnlyMessage>(
					galrerel.Language.Get("T_MESSAGE_CONTROLLER_DISCONNECTED"));
			}
		}
	}
	
	private static void CheckForActiveGamepads(InputDevice _device = null)
	{
		if (InputManager.Devices == null)
		{
			return;
		}
		for (Int32 i = 0; i < InputManager.Devices.Count; i++)
		{
			InputDevice ipd = InputManager.Devices[i];
			if (!ipd.IsKnown)
			{
				continue;
			}
			// With a device given, only that device is considered; others are already handled.
			if (_device != null && _device != ipd)
			{
				continue;
			}
			// The device is attached to each slot that has none yet; with MAX_CONTROLLERS at 1
			// that is the single slot, so a second known device finds no free slot and is skipped.
			for (Int32 j = 0; j < MAX_CONTROLLERS; j++)
			{
				GamePadDevice gpd = GetGamePad(j);
				if (gpd == null || gpd.HasDeviceAttached())
				{
					continue;
				}
				// SetIsActive(true) also adds the pad, and AddActiveGamePad's Contains check keeps
				// the list free of a duplicate.
				AddActiveGamePad(gpd);
				gpd.AttachDevice(ipd);
				gpd.SetIsActive(true);
				if (_device != null)
				{
					MessageSystem.ShowMessage<TextOnlyMessage>(galrerel.
						Language.Get("T_MESSAGE_CONTROLLER_CONNECTED"));
				}
			}
		}
	}
	
	public static void UpdateGamePads()
	{
		InputManager.Update();
		
		mCurrentlyPressedButtons = 0;
		for (Int32 i = 0; i < MAX_CONTROLLERS; i++)
		{
			GamePadDevice gpd = GetGamePad(i);
			if (gpd == null)
			{
				continue;
			}
			if (!gpd.IsActive())
			{
				// An inactive pad wakes on any button or any nonzero stick or d-pad vector.
				if (gpd.GetAnyButtonPressed() || gpd.GetAnyAxisMoved())
				{
					gpd.SetIsActive(true);
				}
			}
			else
			{
				Boolean inactive = false;
				if (GlobalGameObjects.StateHandler.GetState() ==
					StateHandler.State.Game)
				{
					// A pad goes idle only in the Game state, after TIME_TO_INACTIVITY seconds
					// without a button press, and only when unclaimed or claimed by its own
					// cursor.
					inactive = gpd.UpdateLastInputTime() && (!gpd.IsClaimed() ||
						gpd.IsClaimedBy(gpd.GetCursorInputHandler()));
				}

				if (inactive)
				{
					gpd.SetIsActive(false);
				}
				else
				{
					// While the shop is open and still, this is the shop's highlighted position
					// rather than the cursor's.
					Ray ray = Camera.main.ScreenPointToRay(gpd.
						GetCursorScreenPosition());
					// Both thresholds are squared so they can be compared with sqrMagnitude: 1.2
					// squared is 1.44 and 0.2 squared is 0.04.
					Single mCollectableDistance =
						(1.2f * 1.2f);
					Single mCollectableSquaredRadius = (0.2f * 0.2f);
					foreach (CollectableInputHandler cih in mCollectableObjects)
					{
						ResourceInputHandler rih = cih as ResourceInputHandler;
						if (rih != null && (rih.isCollected || rih.DoNotCollect))
						{
							continue;
						}
						// Intersects the cursor ray with the plane z equals the collectable's z;
						// e.g. origin z -10, direction z 1 and collectable z 0 give d = 10.
						Single d = (cih.transform.position.z - ray.origin.z) / 
							ray.direction.z;
						Vector3 pos = ray.origin + d * ray.direction;
						
						Vector3 distance = pos - cih.transform.position;
						Single distanceSqrMagnitude = distance.sqrMagnitude;
						// A point 0.5 units away gives 0.25, which is inside 1.44 but not 0.04, so
						// it is attracted if allowed; 0.1 units away gives 0.01 and is collected.
						if (distanceSqrMagnitude < mCollectableDistance)
						{
							if (distanceSqrMagnitude < mCollectableSquaredRadius)
							{
								cih.CollectWithGamepad(gpd);
							}
							else if (cih.CanBeAttracted())
							{
								cih.MoveTowards(gpd, mCollectableDistance);
							}
						}
					}
				}
			}

			// GetButton also resets the idle timer, so a held button keeps the pad awake.
			if (gpd.IsActive())
			{
				if (gpd.GetButton(GamePadButton.kButtonA))
				{
					// Bits are A=1, B=2, X=4, Y=8, left bumper 16 and right bumper 32; A and Y
					// held gives 9.
					mCurrentlyPressedButtons |= 1;
				}
				if (gpd.GetButton(GamePadButton.kButtonB))
				{
					mCurrentlyPressedButtons |= 2;
				}
				if (gpd.GetButton(GamePadButton.kButtonX))
				{
					mCurrentlyPressedButtons |= 4;
				}
				if (gpd.GetButton(GamePadButton.kButtonY))
				{
					mCurrentlyPressedButtons |= 8;
				}
				if (gpd.GetButton(GamePadButton.kButtonLeftShoulderUpper))
				{
					mCurrentlyPressedButtons |= 16;
				}
				if (gpd.GetButton(GamePadButton.kButtonRightShoulderUpper))
				{
					mCurrentlyPressedButtons |= 32;
				}
			}
		}
	}
	
	public static Int32 GetPressedButtons()
	{
		return mCurrentlyPressedButtons;
	}
	
	/// <summary>
	/// Callers get the live list, not a copy.
	/// </summary>
	public static List<GamePadDevice> GetActiveGamePads()
	{
		return sActiveGamePads;
	}
	
	public static GamePadDevice GetGamePad(Int32 index)
	{
		// Out-of-range indexes, and any index after Reset empties the array, give null.
		if (index < 0 || index >= sGamePads.Length)
		{
			return null;
		}
		return sGamePads[index];
	}
	
	public static void AddActiveGamePad(GamePadDevice gamePad)
	{
		if (!sActiveGamePads.Contains(gamePad))
		{
			sActiveGamePads.Add(gamePad);
		}
	}
	
	public static void RemoveActiveGamePad(GamePadDevice gamePad)
	{
		sActiveGamePads.Remove(gamePad);
	}

	public static void Reset()
	{
		sIsInitialized = false;
		// An empty array makes every slot lookup return null until Init runs again.
		sGamePads = new GamePadDevice[0];
		sActiveGamePads = new List<GamePadDevice>();
		mCollectableObjects = new List<CollectableInputHandler>();
		mCurrentlyPressedButtons = 0;
	}
}

public class GamePadDevice
{
	public delegate void BecomeActiveCallback();
	public BecomeActiveCallback becomeActiveCallback;
	public delegate void BecomeInactiveCallback();
	public BecomeInactiveCallback becomeInactiveCallback;
	
	/// <summary>
	/// Slot index passed in by GamePadController.Init.
	/// </summary>
	private Int32 mIndex = -1;
	private InputDevice mAttachedDevice;
	private Boolean mClaimed;
	private Boolean mActive;
	private Boolean mBlockCursorPosition;
	private CursorInputHandler mCursorHandler;
	private InputHandler mCursorOver;
	/// <summary>
	/// Seconds since the last input that reset it; compared against TIME_TO_INACTIVITY.
	/// </summary>
	private Single mLastInputTime;
	private Boolean mIsOccupied;
	
	
	/// <summary>
	/// Each slot gets its own cursor GameObject, which is initialised with this slot.
	/// </summary>
	public GamePadDevice(Int32 index)
	{
		mIndex = index;

		GameObject go = new GameObject();
		mCursorHandler = go.AddComponent<CursorInputHandler>();
		mCursorHandler.Init(this);
	}
	
	public Boolean HasDeviceAttached()
	{
		return mAttachedDevice != null;
	}
	
	public void AttachDevice(InputDevice device)
	{
		mAttachedDevice = device;
	}
	
	public void DetachDevice()
	{
		mAttachedDevice = null;
	}
	
	public Boolean IsClaimed()
	{
		return mClaimed;
	}
	
	public Boolean IsActive()
	{
		return mActive;
	}
	
	public Boolean IsOccupied()
	{
		return mIsOccupied;
	}
	
	public void SetIsOccupied(Boolean val)
	{
		mIsOccupied = val;
	}
	
	/// <summary>
	/// The claim flag, the cursor's claimant and InputMaster are updated before hints are rebuilt,
	/// so the hints reflect the new claimant.
	/// </summary>
	public void SetIsClaimed(Boolean claimed, InputHandler ih = null)
	{
		mClaimed = claimed;
		mCursorHandler.SetIsClaimed(ih);
		GlobalGameObjects.InputMaster.ClaimInputHandler(ih);
		UpdateGamePadHints();
	}
	
	public InputHandler GetClaimee()
	{
		return mCursorHandler.ClaimedBy;
	}
	
	public void ShowCursorIfActive()
	{
		if (mActive)
		{
			mCursorHandler.SetIsVisible(true, true);
		}
	}
	
	public void SetIsActive(Boolean active)
	{
		// Repeated calls with the same state do nothing, so the callbacks and list updates run
		// once per change.
		if (active == mActive)
		{
			return;
		}
		mActive = active;
		mCursorHandler.SetIsVisible(active, false);
		mLastInputTime = 0.0f;
		if (active)
		{
			GamePadController.AddActiveGamePad(this);
			if (becomeActiveCallback != null)
			{
				becomeActiveCallback();
			}

			// When a prop is being placed, a claimed pad hands its inputs to that prop; otherwise
			// a pad claimed by its own cursor resumes highlighting.
			if (GetClaimee() != null && PlaceablePropInputHandler.
				currentlyPlaced != null)
			{
				GetClaimee().GiveInputsToHandler(PlaceablePropInputHandler.
					currentlyPlaced.GetComponent<PlaceablePropInputHandler>());
			}
			else if (GetClaimee() == mCursorHandler)
			{
				GlobalGameObjects.ObjectHighlightHandler.
					AddHighlightRequester(mCursorHandler);
			}
		}
		else
		{
			if (becomeInactiveCallback != null)
			{
				becomeInactiveCallback();
			}
			GamePadController.RemoveActiveGamePad(this);
			GlobalGameObjects.ObjectHighlightHandler.
				RemoveHighlightRequester(mCursorHandler);
		}

		// Clearing the hovered handler also refreshes the hints for the inactive pad.
		if (!active)
		{
			SetCursorOver(null);
		}
	}
	
	public Int32 GetIndex()
	{
		return mIndex;
	}
	
	public Boolean IsCursorBlocked()
	{
		return mBlockCursorPosition;
	}
	
	/// <summary>
	/// Unblocking restores highlighting unless a gamepad UI handler holds the claim.
	/// </summary>
	public void SetCursorBlocked(Boolean blocked)
	{
		mBlockCursorPosition = blocked;
		if (mBlockCursorPosition)
		{
			GlobalGameObjects.ObjectHighlightHandler.
				RemoveHighlightRequester(mCursorHandler);
		}
		else if (GetClaimee() == null || !(GetClaimee() is
			GamepadUIBaseInputHandler))
		{
			GlobalGameObjects.ObjectHighlightHandler.
				AddHighlightRequester(mCursorHandler);
		}
	}
	
	public InputHandler GetCursorOver()
	{
		return mCursorOver;
	}
	
	public CursorInputHandler GetCursorInputHandler()
	{
		return mCursorHandler;
	}
	
	/// <summary>
	/// Returns true once the idle time exceeds TIME_TO_INACTIVITY; axis movement does not reset it
	/// here.
	/// </summary>
	public Boolean UpdateLastInputTime()
	{
		if (GetAnyButtonPressed())
		{
			mLastInputTime = 0.0f;
		}
		mLastInputTime += Time.deltaTime;
		return mLastInputTime > GamePadController.TIME_TO_INACTIVITY;
	}
	
	public void SetCursorOver(InputHandler handler)
	{
		mCursorOver = handler;
		UpdateGamePadHints();
	}
	
	public Boolean GetButtonDown(GamePadButton button)
	{
		Boolean result;
		if (mAttachedDevice != null)
		{
			// True only when the button is down and its control changed this update, that is, on
			// the press.
			result = GamePadButtonToDevice(button) > 0f && 
				GamePadButtonToDeviceNow(button);
		}
		else
		{
			result = false;
		}
		if (result)
		{
			SetIsActive(true);
			mLastInputTime = 0f;
		}
		return result;
	}
	
	/// <summary>
	/// Maps a logical button to the InControl control's value; Start and Select always read 0.
	/// </summary>
	private Single GamePadButtonToDevice(GamePadButton button)
	{
		if (mAttachedDevice != null)
		{
			switch (button)
			{
			case GamePadButton.kButtonA:
				return mAttachedDevice.Action1;
			case GamePadButton.kButtonB:
				return mAttachedDevice.Action2;
			case GamePadButton.kButtonX:
				return mAttachedDevice.Action3;
			case GamePadButton.kButtonY:
				return mAttachedDevice.Action4;
			case GamePadButton.kButtonRightShoulderUpper:
				return mAttachedDevice.RightBumper;
			case GamePadButton.kButtonLeftShoulderUpper:
				return mAttachedDevice.LeftBumper;
			case GamePadButton.kButtonStart:
			case GamePadButton.kButtonSelect:
				return 0f;
			case GamePadButton.kButtonPushAnalogRight:
				return mAttachedDevice.RightStickButton;
			case GamePadButton.kButtonPushAnalogLeft:
				return mAttachedDevice.LeftStickButton;
			default:
				return 0f;
			}
		}
		return 0f;
	}
	
	private Boolean GamePadButtonToDeviceNow(GamePadButton button)
	{
		if (mAttachedDevice != null)
		{
			switch (button)
			{
			case GamePadButton.kButtonA:
				return mAttachedDevice.Action1.HasChanged;
			case GamePadButton.kButtonB:
				return mAttachedDevice.Action2.HasChanged;
			case GamePadButton.kButtonX:
				return mAttachedDevice.Action3.HasChanged;
			case GamePadButton.kButtonY:
				return mAttachedDevice.Action4.HasChanged;
			case GamePadButton.kButtonRightShoulderUpper:
				return mAttachedDevice.RightBumper.HasChanged;
			case GamePadButton.kButtonLeftShoulderUpper:
				return mAttachedDevice.LeftBumper.HasChanged;
			case GamePadButton.kButtonStart:
			case GamePadButton.kButtonSelect:
				return false;
			case GamePadButton.kButtonPushAnalogRight:
				return mAttachedDevice.RightStickButton.HasChanged;
			case GamePadButton.kButtonPushAnalogLeft:
				return mAttachedDevice.LeftStickButton.HasChanged;
			default:
				return false;
			}
		}
		return false;
	}
	
	public String GetName()
	{
		return mAttachedDevice != null ? mAttachedDevice.Name : String.Empty;
	}
	
	public Boolean GetButtonUp(GamePadButton button)
	{
		// Value 0 with a change this update means the release; with no device both helpers return
		// 0 and false, so the result is false.
		Boolean result = GamePadButtonToDevice(button) == 0f && 
			GamePadButtonToDeviceNow(button);
		if (result)
		{
			SetIsActive(true);
			mLastInputTime = 0f;
		}
		return result;
	}
	
	/// <summary>
	/// Any held button wakes the pad and resets its idle timer as a side effect.
	/// </summary>
	public Boolean GetButton(GamePadButton button)
	{
		Boolean result = GamePadButtonToDevice(button) > 0f;
		if (result)
		{
			SetIsActive(true);
			mLastInputTime = 0f;
		}
		return result;
	}
	
	/// <summary>
	/// Checks buttons in a fixed order and stops at the first held one.
	/// </summary>
	public Boolean GetAnyButtonPressed()
	{
		if (GetButton(GamePadButton.kButtonA))
		{
			mLastInputTime = 0.0f;
			return true;
		}
		if (GetButton(GamePadButton.kButtonB))
		{
			mLastInputTime = 0.0f;
			return true;
		}
		if (GetButton(GamePadButton.kButtonX))
		{
			mLastInputTime = 0.0f;
			return true;
		}
		if (GetButton(GamePadButton.kButtonY))
		{
			mLastInputTime = 0.0f;
			return true;
		}
		if (GetButton(GamePadButton.kButtonLeftShoulderUpper))
		{
			mLastInputTime = 0.0f;
			return true;
		}
		if (GetButton(GamePadButton.kButtonRightShoulderUpper))
		{
			mLastInputTime = 0.0f;
			return true;
		}
		if (GetButton(GamePadButton.kButtonStart))
		{
			mLastInputTime = 0.0f;
			return true;
		}
		if (GetButton(GamePadButton.kButtonPushAnalogLeft))
		{
			mLastInputTime = 0.0f;
			return true;
		}
		if (GetButton(GamePadButton.kButtonPushAnalogRight))
		{
			mLastInputTime = 0.0f;
			return true;
		}
		if (GetButton(GamePadButton.kButtonSelect))
		{
			mLastInputTime = 0.0f;
			return true;
		}
		if (GetButton(GamePadButton.kButtonStart))
		{
			mLastInputTime = 0.0f;
			return true;
		}
		return false;
		
	}
	
	public Boolean GetAnyAxisMoved()
	{
		if (mAttachedDevice != null)
		{
			// Any nonzero left stick, right stick or d-pad vector counts as movement.
			if (mAttachedDevice.LeftStickVector == Constant.Vector2.zero &&
			    mAttachedDevice.RightStickVector == Constant.Vector2.zero &&
			    mAttachedDevice.DPadVector == Constant.Vector2.zero)
			{
				return false;
			}
			return true;
		}
		return false;
	}
	
	public InputDevice GetInputDevice()
	{
		return mAttachedDevice;
	}
	
	public Single GetAxis(GamePadAxis axis)
	{
		if (mAttachedDevice == null)
		{
			return 0.0f;
		}
		Single axisValue = 0.0f;
		switch (axis)
		{
		case GamePadAxis.kAxisRightAnalogX:
			axisValue = mAttachedDevice.RightStickX.Value;
			break;
		case GamePadAxis.kAxisRightAnalogY:
			axisValue = mAttachedDevice.RightStickY.Value;
			break;
		case GamePadAxis.kAxisDPadX:
			axisValue = mAttachedDevice.DPadX;
			break;
		case GamePadAxis.kAxisDPadY:
			axisValue = mAttachedDevice.DPadY;
			break;
		case GamePadAxis.kAxisLeftAnalogX:
			axisValue = mAttachedDevice.LeftStickX.Value;
			break;
		case GamePadAxis.kAxisLeftAnalogY:
			axisValue = mAttachedDevice.LeftStickY.Value;
			break;
		case GamePadAxis.kAxisShoulderLeft:
			axisValue = mAttachedDevice.LeftTrigger.Value;
			break;
		case GamePadAxis.kAxisShoulderRight:
			axisValue = mAttachedDevice.RightTrigger.Value;
			break;
		default:
			break;
		}
		// A nonzero axis wakes the pad and resets its idle timer, like a button.
		if (axisValue != 0.0f)
		{
			mLastInputTime = 0.0f;
			SetIsActive(true);
		}
		return axisValue;
	}
	
	/// <summary>
	/// Passing true always returns the cursor's own position.
	/// </summary>
	public Vector3 GetCursorScreenPosition(Boolean onlyCursorPosition = false)
	{
		if (GlobalGameObjects.ShopHud.IsShopOnScreen() && 
			!GlobalGameObjects.ShopHud.IsShopMoving() && !onlyCursorPosition)
		{
			return GlobalGameObjects.ShopHud.GetGamePadInputHandler().
				GetHighlightedScreenPosition();
		}

		return mCursorHandler.GetScreenPosition();
	}
	
	public void SetCursorScreenPosition(Vector2 screenPos,
	                                    Boolean instant = false)
	{
		mCursorHandler.SetScreenPosition(screenPos, instant);
	}

	public Boolean IsClaimedBy(InputHandler handler)
	{
		return mCursorHandler.ClaimedBy == handler;
	}
	
	public void ForceHintUpdate()
	{
		UpdateGamePadHints();
	}
	
	public void UpdateGamePadHints()
	{
		// The hovered handler takes precedence; the claimant is used only when nothing is hovered.
		InputHandler desiredInputHandler =
			mCursorOver != null ? mCursorOver : GetClaimee();
		if (desiredInputHandler != null)
		{
			List<RegisterButtonCombination> list = new
				List<RegisterButtonCombination>();
			// Inherited RegisterButtonCombination attributes are included, each kept only if
			// CheckIfButtonCombiAllowed accepts it for this handler.
			object[] customAttributes =
				desiredInputHandler.GetType().GetCustomAttributes(typeof(
					RegisterButtonCombination), true);
			for (Int32 i = 0; i < customAttributes.Length; i++)
			{
				if (RegisterButtonCombination.
					CheckIfButtonCombiAllowed((RegisterButtonCombination)
					                          customAttributes[i], 
				                          desiredInputHandler))
				{
					list.Add((RegisterButtonCombination)customAttributes[i]);
				}
			}
			// A dispatcher's modules add their own allowed combinations to the same list.
			IInputModuleDispatcher inputModuleDispatcher = desiredInputHandler
				as IInputModuleDispatcher;
			if (inputModuleDispatcher != null)
			{
				List<IInputModule> modules = inputModuleDispatcher.GetModules();
				for (Int32 j = 0; j < modules.Count; j++)
				{
					customAttributes = modules[j].GetType().GetCustomAttributes(
						typeof(RegisterButtonCombination), true);
					for (Int32 k = 0; k < customAttributes.Length; k++)
					{
						if (RegisterButtonCombination.CheckIfButtonCombiAllowed(
							(RegisterButtonCombination)customAttributes[k],
							modules[j]))
						{
							list.Add((RegisterButtonCombination)
							         customAttributes[k]);
						}
					}
				}
			}

			// Hints are shown in ascending Order.
			list.Sort((a, b) => a.Order - b.Order);

			GlobalGameObjects.GamePadHints.SetHints(list.ToArray(),
			                                  desiredInputHandler);
		}
		else
		{
			// With no target handler the hint bar is cleared.
			GlobalGameObjects.GamePadHints.SetHints(new
				RegisterButtonCombination[0], null);
		}
	}
}
