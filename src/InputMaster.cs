/*
 * Routes each new touch, mouse click and gamepad press to an InputHandler found by raycasting
 * through the UI camera, then the main camera. Chosen handlers go into a claimed list that Update
 * drives with UpdateInputs every tick. Releases are only queued and are applied after that pass,
 * so handlers can release themselves mid-iteration. Touch, mouse and gamepad each have a nesting
 * block counter. Escape or gamepad B goes to the top back-button receiver, else closes the shop,
 * else opens the settings menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[AddComponentMenu("CloudsAndSheep/Interact/InputMaster")]
public class InputMaster : MonoBehaviour
{
	// ================================================
	// Requests camera specific inputs.
	// First request comes first serve.
	// ================================================

	public const float VALUE_NOT_INTERESTED = 10000000.0f;
	private Camera mUiCamera; 
	
	/// <summary>
	/// Takes a touch or click that no raycast target claimed; it is looked up again whenever it is
	/// null.
	/// </summary>
	private ModularInputHandler mFallbackInputHandler = null;
	/// <summary>
	/// Lets MouseUpdate skip the mouse events a touch produces in the same tick.
	/// </summary>
	private bool mTouchDownThisTick = false;
	public GameObject defaultGameObject; //Default input redirection (background sheep)

	private List<InputHandler> _currentlyActiveInputHandlers;
	/// <summary>
	/// Created on first access, so handlers can register before Start; Update drops entries whose
	/// objects were destroyed.
	/// </summary>
	public List<InputHandler> CurrentlyActiveInputHandlers
	{
		get
		{
			if (_currentlyActiveInputHandlers == null)
			{
				_currentlyActiveInputHandlers = new List<InputHandler>();
			}
			return _currentlyActiveInputHandlers;
		}
	}
	
	// Redirection of inputs to the targeted HUD element.
	// Each input gets an GameObject in charge thats updated until the user releases his finger.
	private List<InputHandler> mClaimedHandler;
	/// <summary>
	/// Emptied at the end of Update; ClaimInputHandler takes a handler back out, so a release
	/// followed by a claim in one tick leaves it claimed.
	/// </summary>
	private List<InputHandler> mRemoveClaimedHandler;
	/// <summary>
	/// While set, the main-camera pass of HitTargets returns only this handler and ignores
	/// everything else it hits.
	/// </summary>
	private InputHandler mExclusiveHandler = null;
	/// <summary>
	/// Kept sorted by BackButtonReceiverComparer, highest priority first, so HandleBackKey only
	/// looks at index 0.
	/// </summary>
	private List<IBackButtonReceiver> mBackButtonReceiver = new List<IBackButtonReceiver>();


	/// <summary>
	/// The counters nest: each block adds one and each unblock subtracts one, clamped at zero; two
	/// blocks and one unblock leave 1, which is still blocked.
	/// </summary>
	private int mBlockTouchInputCount = 0;
	private int mBlockMouseInputCount = 0;
	private int mBlockGamePadInputCount = 0;

	void Start ()
	{
		mUiCamera = GlobalGameObjects.UICamera;
		mFallbackInputHandler = defaultGameObject.GetComponent<ModularInputHandler>();
		mClaimedHandler = new List<InputHandler>();
		mRemoveClaimedHandler = new List<InputHandler>();

		GamePadController.Init();
	}

	public void RegisterInputHandler(InputHandler that)
	{
		if (!CurrentlyActiveInputHandlers.Contains(that))
		{
			CurrentlyActiveInputHandlers.Add(that);
		}
	}

	public void RemoveInputHandler(InputHandler that)
	{
		CurrentlyActiveInputHandlers.Remove(that);
	}

	public void BlockAllInputs(bool blockInputs)
	{
		BlockTouchInput(blockInputs);
		BlockMouseInput(blockInputs);
		BlockGamePadInput(blockInputs);
	}

	public void BlockTouchInput(bool blockInput)
	{
		if (blockInput)
		{
			mBlockTouchInputCount ++;
		}
		else
		{
			mBlockTouchInputCount = Mathf.Max(mBlockTouchInputCount - 1, 0);
		}
	}

	public void BlockMouseInput(bool blockInput)
	{
		if (blockInput)
		{
			mBlockMouseInputCount ++;
		}
		else
		{
			mBlockMouseInputCount = Mathf.Max(mBlockMouseInputCount - 1, 0);
		}
	}

	public void BlockGamePadInput(bool blockInput)
	{
		if(blockInput)
		{
			mBlockGamePadInputCount ++;

			if(mBlockGamePadInputCount > 0)
			{
				// Handlers reporting a negative gamepad index are released without end callbacks
				// and queued; handlers holding a gamepad index stay claimed.
				for(int h = mClaimedHandler.Count - 1; h >= 0; --h)
				{
					if (mClaimedHandler[h].GetClaimedGamepadIndex() < 0)
					{
						mClaimedHandler[h].ReleaseAllInputs(false);
						ReleaseClaimedInput(mClaimedHandler[h]);
					}
				}
			}

			List<GamePadDevice> gamePads = GamePadController.GetActiveGamePads();
			for(int i = 0; i < gamePads.Count; ++i)
			{
				gamePads[i].SetCursorBlocked(true);
			}
		}
		else if(mBlockGamePadInputCount > 0)
		{
			// Extra unblocks are ignored. Cursors are unblocked on every decrement, even if the
			// count stays positive. Each cursor then hands its inputs to the shop's gamepad
			// handler when the shop is shown, else to the main menu's default handler if that is
			// enabled.
			mBlockGamePadInputCount --;
			List<GamePadDevice> gamePads = GamePadController.GetActiveGamePads();
			for(int i = 0; i < gamePads.Count; ++i)
			{
				gamePads[i].SetCursorBlocked(false);
				if (GlobalGameObjects.ShopHud.IsShopOnScreen())
				{
					gamePads[i].GetCursorInputHandler().GiveInputsToHandler(GlobalGameObjects.ShopHud.GetGamePadInputHandler());
				}
				else if (GlobalGameObjects.MainMenuController.GetDefaultHandler().enabled)
				{
					gamePads[i].GetCursorInputHandler().GiveInputsToHandler(GlobalGameObjects.MainMenuController.GetDefaultHandler());
				}
			}
		}
	}

	public bool IsTouchInputBlocked() {
		return mBlockTouchInputCount > 0;
	}

	public bool IsMouseInputBlocked() {
		return mBlockMouseInputCount > 0;
	}

	public bool IsGamePadInputBlocked() {
		return mBlockGamePadInputCount > 0;
	}

	void Update()
	{
		mTouchDownThisTick = false;
		if (mFallbackInputHandler == null)
		{
			mFallbackInputHandler = defaultGameObject.GetComponent<ModularInputHandler>();
		}

		// >< Touch control =====================================
		if(IsTouchInputBlocked() == false && Input.touchCount > 0)
		{
			TouchUpdate();
		}
        
		if (IsMouseInputBlocked() == false && Input.mousePresent)
		{
			MouseUpdate();
		}

		// >< Controller control ==============================
		GamePadController.UpdateGamePads();
		if (IsGamePadInputBlocked() == false && InControl.InputManager.Devices.Count > 0) {
			GamePadUpdate();
		}

		//Remove all the input handlers that were destroyed.
		for(int i = CurrentlyActiveInputHandlers.Count - 1; i >= 0; --i)
		{
			InputHandler currentIObject = CurrentlyActiveInputHandlers[i];
			if(currentIObject == null){
				CurrentlyActiveInputHandlers.RemoveAt(i);
			}
		}
		
		if (mClaimedHandler.Count > 0)
		{
			// Pops destroyed handlers off the end; the surviving last entry marks where the update
			// pass stops.
			InputHandler last = null;
			do
			{
				last = mClaimedHandler[mClaimedHandler.Count - 1];
				if (last == null)
				{
					mClaimedHandler.RemoveAt(mClaimedHandler.Count - 1);
				}
			}
			while (last == null && mClaimedHandler.Count > 0);
			
			if (last != null)
			{
				bool wasFound = false;
				// Updates entries from index 0 through last, passing the three not-blocked flags;
				// wasFound ends the loop right after last. Destroyed entries met on the way are
				// removed and i is stepped back.
				for(int i = 0; i < mClaimedHandler.Count && !wasFound; ++i)
				{
					wasFound = mClaimedHandler[i] == last;

					InputHandler currentIObject = mClaimedHandler[i];
					if (currentIObject != null)
					{
						currentIObject.UpdateInputs(IsTouchInputBlocked() == false, IsMouseInputBlocked() == false, IsGamePadInputBlocked() == false);
					}
					else
					{
						mClaimedHandler.RemoveAt(i);
						i--;
					}
				}
				
				if (!wasFound)
				{
					Debug.LogWarning("Couldn't find target element.");
				}
				
			}
		}
		
		// Applied only after the update pass, so ReleaseClaimedInput calls made from inside
		// UpdateInputs never shift the list being iterated.
		for(int i = mRemoveClaimedHandler.Count - 1; i >= 0; --i)
		{
			InputHandler currentIObject = mRemoveClaimedHandler[i];
			mClaimedHandler.Remove(currentIObject);
			mRemoveClaimedHandler.RemoveAt(i);
		}

		// True while the debug windows are in gamepad mode, which suppresses the back key; always
		// false outside debug builds.
		bool didCheat = HandleCheatKey();
		if (!didCheat)
		{
			HandleBackKey();
		}
	}


	/// <summary>
	/// Each handler is passed callInputEndMethods and then queued; mClaimedHandler shrinks only at
	/// the end of Update.
	/// </summary>
	public void ReleaseAllInputs(bool callInputEndMethods)
	{
		for(int i = mClaimedHandler.Count - 1; i >= 0; --i)
		{
			mClaimedHandler[i].ReleaseAllInputs(callInputEndMethods);
			ReleaseClaimedInput(mClaimedHandler[i]);
		}
	}

	/// <summary>
	/// Ignored during a transition; otherwise opens settings, telling it whether the game is in the
	/// Menu state.
	/// </summary>
	public void OnBackKeyFallback()
	{
		if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Transition)
		{
			return;
		}	
		GlobalGameObjects.MainMenuController.OpenSettingsMenu(GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu, false);
	}

	private void HandleBackKey()
	{
		// Escape ignores the block counters; gamepad B counts only while gamepad input is
		// unblocked.
		bool gotBack = false;
		gotBack |= Input.GetKeyDown (KeyCode.Escape);

		if(IsGamePadInputBlocked() == false)
		{
			List<GamePadDevice> gamePads = GamePadController.GetActiveGamePads();
			for(int i = gamePads.Count - 1; i >= 0; --i)
			{
				gotBack |= gamePads[i].GetButtonDown(GamePadButton.kButtonB);
			}
		}

		if (gotBack)
		{
			if (mBackButtonReceiver.Count > 0) {
				// Dead receivers are dropped from the front. If none survive, receiver still holds
				// the last dead one, so the settings fallback runs and the shop is not checked.
				IBackButtonReceiver receiver = mBackButtonReceiver[0];
				while(receiver.IsNull()){
					mBackButtonReceiver.RemoveAt(0);
					if(mBackButtonReceiver.Count > 0) {
						receiver = mBackButtonReceiver[0];
					} else {
						break;
					}
				}
				if (!receiver.IsNull()) {
					receiver.OnBackButtonPressed();
				} else {
					OnBackKeyFallback();
				}
			} else if(GlobalGameObjects.ShopHud.shopVisible) {
				GlobalGameObjects.ShopHud.CloseShop();
			}
			else {
				OnBackKeyFallback();
			}
		}
	}

	/// <summary>
	/// Debug builds only: pushing the right analog stick on any active pad, even while gamepad
	/// input is blocked, toggles the windows' gamepad mode. The current mode is returned whether or
	/// not a press happened.
	/// </summary>
	private bool HandleCheatKey()
	{
		if (!Debug.isDebugBuild) {
			return false;
		}
		bool cheat = false;
		List<GamePadDevice> gamePads = GamePadController.GetActiveGamePads();
		for(int i = gamePads.Count - 1; i >= 0; --i)
		{
			cheat |= gamePads[i].GetButtonDown(GamePadButton.kButtonPushAnalogRight);
		}

		if (cheat) {
			OnScreenWindowManager.instance.GamePadInput = !OnScreenWindowManager.instance.GamePadInput;
			OnScreenWindowManager.instance.GamepadInputToggleWindows();
		}

		return OnScreenWindowManager.instance.GamePadInput;
	}

	/// <summary>
	/// Only queues the handler, ignoring duplicates; it keeps getting UpdateInputs until the
	/// removal loop at the end of Update.
	/// </summary>
	public void ReleaseClaimedInput(InputHandler handler)
	{
		if (!mRemoveClaimedHandler.Contains(handler))
		{
			mRemoveClaimedHandler.Add(handler);
		}
	}

	public ModularInputHandler GetFallbackInputHandler()
	{
		if (mFallbackInputHandler == null)
		{
			mFallbackInputHandler = defaultGameObject.GetComponent<ModularInputHandler>();
		}
		return mFallbackInputHandler;
	}


	private delegate void InputAction(InputHandler arg);

	/// <summary>
	/// Casts 100 units against the RaycastOnly, UI and Clouds layers. A hit counts only if it
	/// yields a handler without current user input that is not paused unless it continues on pause.
	/// Unless its collider is tagged IgnoreInputArea, the hit must also fall inside the handler's
	/// InputArea. Claimants compete for bestInput by value; the others compete for hitInput.
	/// </summary>
	private void FindTargets(Ray ray, Vector3 screenpos, ref InputHandler bestInput, ref InputHandler hitInput)
	{
		RaycastHit[] targets = Physics.RaycastAll(ray, 100.0f
		                                          , LayerMask.GetMask("RaycastOnly","UI","Clouds"));

		float bestValue = 0.0f;
		float bestHudValue = 0.0f;
		float bestHudPriority = 0.0f;
		InputHandler hudInput = null;
		float hudInputPriority = 0.0f;
		for(int i = 0; i < targets.Length; ++i)
		{
			RaycastHit hit = targets[i];
		
			InputHandler hitHandler = hit.collider.gameObject.GetComponent<InputHandler>();
			if (hitHandler == null)
			{
				hitHandler = GetHandlerFromInputCollider(hit.collider);
			}

			if (hitHandler != null && !hitHandler.HasUserInput())
			{
				if (!GlobalGameObjects.PauseHandler.IsPaused() || hitHandler.ContinueOnPause())
				{
					if(!hit.collider.CompareTag("IgnoreInputArea"))
					{
						InputArea inputArea = hitHandler.GetInputArea();
						if (inputArea != null && !inputArea.IsAreaHit(hit.point))
						{
							continue;
						}
					}

					// bestInput needs a value above zero; hudInput tracks the highest-priority
					// claimant regardless of value. A claimant with a value of zero or less falls
					// through to the hit scoring below.
					if (hitHandler.WantsToClaim())
					{
						float value = hitHandler.GetPrioritizedInputValue(screenpos);
						float priority = hitHandler.GetPriority();
						if (priority > hudInputPriority)
						{
							hudInputPriority = priority;
							hudInput = hitHandler;
						}
						if (value > bestValue)
						{
							bestValue = value;
							bestInput = hitHandler;
							bestHudPriority = priority;
							continue;
						}
					}
					
					// Find the closest input handler that is not hud.
					if (bestInput == null)
					{
						// Hit candidates are scored by priority over distance, and only while no
						// claimant has been found: priority 10 at distance 2 scores 5 and beats
						// priority 12 at distance 4, which scores 3.
						float priority = hitHandler.GetPriority() / hit.distance;
						if (priority > bestHudValue)
						{
							bestHudValue = priority;
							hitInput = hitHandler;
						}
					}
				}
			}
		}
		
		// if walking input has higher priority than hit input -> choose walk input
		if (bestHudPriority < 10000.0f && hudInputPriority >= 10000.0f)
		{
			// A claimant with priority 10000 or more replaces a winner below 10000. With no
			// winner, bestHudPriority is 0, so such a claimant is chosen even with a value of
			// zero.
			bestInput = hudInput;
		}
	}

	/// <summary>
	/// Returns the claimant, or with onlyHit the handler that was merely hit. The UI camera pass
	/// decides first: a claimant returns, a hit fires the callback and returns, and onlyHud stops
	/// the search here. Otherwise a main-camera ray is cast on every layer but ColorZone.
	/// </summary>
	private InputHandler HitTargets(Vector3 screenpos, InputAction hit, bool onlyHit = false, bool onlyHud = false)
	{
		screenpos.z = float.MinValue;

		InputHandler bestInput = null;
		InputHandler hitInput = null;

		Ray ray = GlobalGameObjects.UICamera.ScreenPointToRay(screenpos);
		FindTargets(ray, screenpos, ref bestInput, ref hitInput);

		if (bestInput != null)
		{
			return onlyHit ? null : bestInput;
		}
		else if(hitInput != null)
		{
			// Callers without onlyHit get null here, so touch and mouse still hand the input to
			// the fallback after the hit.
			if (hit != null)
			{
				hit(hitInput);
			}

			if (onlyHit)
			{
				return hitInput;
			}
			return null;
		}
		else if(onlyHud)
		{
			return null;
		}

		ray = Camera.main.ScreenPointToRay(screenpos);
		RaycastHit[] targetsMainCamera = Physics.RaycastAll(ray, 100.0f
		                                                    , ~LayerMask.GetMask("ColorZone"));

		// Only a hit on this exact instance is returned, and only inside its InputArea, ignoring
		// onlyHit, pause and callbacks; anything else returns null.
		if (mExclusiveHandler != null)
		{
			for(int i = 0; i < targetsMainCamera.Length; ++i)
			{
				RaycastHit hit2 = targetsMainCamera[i];
				
				InputHandler hitHandler = hit2.collider.gameObject.GetComponent<InputHandler>();
				if (hitHandler == null)
				{
					hitHandler = GetHandlerFromInputCollider(hit2.collider);
				}
				if (hitHandler != null && !hitHandler.HasUserInput() && hitHandler.GetInstanceID() == mExclusiveHandler.GetInstanceID())
				{
					if(!hit2.collider.CompareTag("IgnoreInputArea"))
					{
						InputArea inputArea = hitHandler.GetInputArea();
						if (inputArea != null && !inputArea.IsAreaHit(hit2.point))
						{
							return null;
						}
					}

					return hitHandler;
				}
			}
			return null;
		}
		else if(mExclusiveHandler == null)
		{
			// Same selection as the UI pass; both refs are still null here because every earlier
			// outcome returned.
			FindTargets(ray, screenpos, ref bestInput, ref hitInput);
		}

		if (bestInput == null && hitInput != null)
		{
			hit(hitInput);
			if (onlyHit)
			{
				return hitInput;
			}
		}

		return onlyHit ? null : bestInput;
	}

	/// <summary>
	/// Picks, among claiming handlers hit on the UI layer, the one with the highest prioritized
	/// value above zero; unlike FindTargets it ignores user input state and InputArea.
	/// </summary>
	private InputHandler FindUiTarget(Vector3 screenpos)
	{
		Ray ray = mUiCamera.ScreenPointToRay(screenpos);
		RaycastHit[] targets = Physics.RaycastAll(ray, 100.0f, LayerMask.GetMask("UI"));
		
		float bestValue = 0.0f;
		InputHandler bestInput = null;
		for(int i=0; i<targets.Length; i++) {
			RaycastHit hit = targets[i];
			
			InputHandler hitHandler = hit.collider.gameObject.GetComponent<InputHandler>();
			if (hitHandler == null)
			{
				hitHandler = GetHandlerFromInputCollider(hit.collider);
			}

			if (hitHandler != null) {
				if (!GlobalGameObjects.PauseHandler.IsPaused() || hitHandler.ContinueOnPause())
				{
					if(hitHandler.WantsToClaim())
					{
						float value = hitHandler.GetPrioritizedInputValue(screenpos);
						if(value > bestValue) {
							bestValue = value;
							bestInput = hitHandler;
						}
					}
				}
			}
		}

		return bestInput;
	}


	/// <summary>
	/// Lets a collider without its own InputHandler forward to one through an InputCollider
	/// component; returns null when neither is present.
	/// </summary>
	private InputHandler GetHandlerFromInputCollider(Collider source)
	{
		InputCollider inputCollider = source.gameObject.GetComponent<InputCollider>();
		if (inputCollider != null)
		{
			if (inputCollider.handler != null)
			{
				return inputCollider.handler;
			}
		}

		return null;
	}

	/// <summary>
	/// A pad held by its own cursor and not occupied uses A to claim the highlighted object, or
	/// only hits it if it won't claim. With nothing highlighted, the cursor position is hit-tested
	/// with onlyHit. A pad held by the shop hit-tests the shop's highlighted point on the UI camera
	/// only.
	/// </summary>
	private void GamePadUpdate()
	{
		for(int l = 0; l < GamePadController.GetActiveGamePads().Count; ++l)
		{
			GamePadDevice currentGamePad = GamePadController.GetActiveGamePads()[l];

			if(currentGamePad.IsClaimedBy(currentGamePad.GetCursorInputHandler()) && !currentGamePad.IsOccupied())
			{
				InputAction claimInputs = delegate(InputHandler f)
				{
					f.ClaimControllerInput(currentGamePad.GetIndex());
					currentGamePad.GetCursorInputHandler().GiveInputsToHandler(f);
				};

				InputAction hitInputs = delegate(InputHandler f)
				{
					f.HitControllerInput(currentGamePad.GetIndex());
				};

				if(currentGamePad.GetButtonDown(GamePadButton.kButtonA))
				{
					InputHandler highlightedObject = GlobalGameObjects.ObjectHighlightHandler.GetHighlightedObject(currentGamePad.GetCursorInputHandler());
					if (highlightedObject != null)
					{
						if(highlightedObject.WantsToClaim())
						{
							claimInputs(highlightedObject);
							ClaimInputHandler(highlightedObject);
						}
						else
						{
							hitInputs(highlightedObject);
						}
					}
					else
					{
						HitTargets(currentGamePad.GetCursorScreenPosition(false), hitInputs, true);
					}
				}
			}

			if(currentGamePad.IsClaimedBy(GlobalGameObjects.ShopHud.GetGamePadInputHandler()))
			{
				InputAction claimInputs = delegate(InputHandler f)
				{
					f.ClaimControllerInput(currentGamePad.GetIndex());
				};

				if(currentGamePad.GetButtonDown(GamePadButton.kButtonA))
				{
					InputHandler newlyHighlightedObject = HitTargets(GlobalGameObjects.ShopHud.GetGamePadInputHandler().GetHighlightedScreenPosition(), null, false, true);
					if(newlyHighlightedObject != null)
					{
						// The old claimee is released without end callbacks and queued before the
						// new target claims.
						currentGamePad.GetClaimee().ReleaseAllInputs(false);
						ReleaseClaimedInput(currentGamePad.GetClaimee());
						claimInputs(newlyHighlightedObject);
						ClaimInputHandler(newlyHighlightedObject);
					}
				}
			}
		}
	}
    
    /// <summary>
    /// Only touches that began this tick are routed. Touches on a debug window, or with y at or
    /// above the available screen height, are skipped; a factor of 0.9 on a 1000-pixel screen
    /// accepts y below 900, measured from the bottom. Any routed touch deactivates all gamepads.
    /// </summary>
    private void TouchUpdate()
    {
        bool touchRegistered = false;
		for (int i = 0; i < Input.touchCount; ++i) 
		{
			Touch touch = Input.GetTouch(i);
			if(touch.phase == TouchPhase.Began)
			{
				// Touches on a debug window belong to the window.
				if(OnScreenWindowManager.instance.InputIsOnWindow(touch.position)){
					continue;
				}

				if(touch.position.y<Screen.height * Config.GetAvailableScreenHeight(true))
				{
					mTouchDownThisTick = true;
					Vector3 hudPosition = new Vector3(touch.position.x, touch.position.y , 0);

					InputAction claim = delegate(InputHandler f) 
					{
						f.ClaimTouch(touch);
					};
					
					InputAction hit = delegate(InputHandler f) 
					{
						f.HitTouch(touch.fingerId);
					};
					
					// A claimant returned here takes the touch. Otherwise the fallback takes it,
					// even after a plain hit, unless the game is paused and the fallback does not
					// continue on pause.
					InputHandler handler = HitTargets(hudPosition, hit);
                    if(handler != null)
					{
						claim(handler);
						ClaimInputHandler(handler);
					}
                    else if (GlobalGameObjects.PauseHandler.IsPaused() == false ||              
					         mFallbackInputHandler.ContinueOnPause())
					{
						claim(mFallbackInputHandler);
						ClaimInputHandler(mFallbackInputHandler);
					}
					
					touchRegistered = true;
				}
			}
        }

		if(touchRegistered == true)
		{
			DeactivateGamePads();
		}
	}

	/// <summary>
	/// Same routing as TouchUpdate for buttons 0 to 2. At button 0 the whole method returns if a
	/// touch began this tick or any touch is active, so buttons 1 and 2 are skipped and the
	/// gamepads stay active.
	/// </summary>
	private void MouseUpdate()
	{
		bool registeredMouseInput = false;

		for(int btnId = 0; btnId < 3; ++btnId)
		{
			if (btnId == 0)
			{
				// Mouse event simulation is blocked if processing touch of device supports touch input.
				if (mTouchDownThisTick || Input.touchCount > 0)
				{
					return;
				}
			}

			if(Input.GetMouseButtonDown(btnId))
			{
				if(OnScreenWindowManager.instance.InputIsOnWindow(Input.mousePosition)){
					continue;
				}
                
				if(Input.mousePosition.y < Screen.height * Config.GetAvailableScreenHeight(true))
				{
					Vector3 position = Input.mousePosition;
					InputAction claim = delegate(InputHandler f) 
					{
						f.ClaimMouseInput(btnId);
					};
					
					InputAction hit = delegate(InputHandler f) 
					{
						f.HitMouseInput(btnId);
					};
					
					InputHandler handler = HitTargets(position, hit);

                    if(handler != null)
					{
						claim(handler);
						ClaimInputHandler(handler);
					}
                    else if (GlobalGameObjects.PauseHandler.IsPaused() == false ||
					         mFallbackInputHandler.ContinueOnPause())
					{
						claim(mFallbackInputHandler);
						ClaimInputHandler(mFallbackInputHandler);
					}
					
					registeredMouseInput = true;
				}
			}
		}
	
		if(registeredMouseInput == true)
		{
			DeactivateGamePads();
		}
	}

	private void DeactivateGamePads()
	{
		List<GamePadDevice> gamePads = GamePadController.GetActiveGamePads();
		for (int i = 0; i < gamePads.Count; ++i)
		{
			gamePads[i].SetIsActive(false);
		}
	}

	private bool HandleUiTarget(Vector3 screenPosition, InputAction action)
	{
		InputHandler target = FindUiTarget(screenPosition);
		if (target != null) {
			action(target);
			ClaimInputHandler(target);
			return true;
		}
		return false;
	}


	/// <summary>
	/// Adds a non-null handler once and cancels a pending release, so a handler released and
	/// reclaimed in the same tick stays claimed.
	/// </summary>
	public void ClaimInputHandler(InputHandler handler)
	{
		if (!mClaimedHandler.Contains(handler) && handler != null)
		{
			mClaimedHandler.Add(handler);
		}
		
		if (mRemoveClaimedHandler.Contains(handler))
		{
			mRemoveClaimedHandler.Remove(handler);
		}
	}

	public void SetExclusiveHandler(InputHandler handler)
	{
		mExclusiveHandler = handler;
	}

	public bool HasExclusiveHandler()
	{
		return (mExclusiveHandler != null);
	}

	/// <summary>
	/// True when any claimed handler counts as active. Types are compared exactly, so subclasses of
	/// CursorInputHandler or ShopGamePadInputHandler are counted like other handlers; handlers
	/// queued for release still count until the end of Update.
	/// </summary>
	public bool HasActiveInputs()
	{
		for (int i = 0; i < mClaimedHandler.Count; ++i)
		{
			bool evaluate = true;
			if(mClaimedHandler[i].GetType() == typeof(CursorInputHandler))
			{
				if (!((CursorInputHandler)mClaimedHandler[i]).HasInteractModule())
				{
					evaluate = false; // ignore cursors that have no InteractModule
				}
			}
			else if (mClaimedHandler[i].GetType() == typeof(ShopGamePadInputHandler))
			{
				evaluate = false; // ignore gamepad shop handler
			}

			if (evaluate)
			{
				return true;
			}
		}
		return false; // can happen (shop only claims handler)
	}

	/// <summary>
	/// Duplicates are ignored; the list is re-sorted after each change so index 0 holds the highest
	/// priority.
	/// </summary>
	public void AddBackButtonReceiver(IBackButtonReceiver receiver)
	{
		if (!mBackButtonReceiver.Contains(receiver)) {
			mBackButtonReceiver.Add(receiver);
			mBackButtonReceiver.Sort(new BackButtonReceiverComparer());
		}
	}

	public void RemoveBackButtonReceiver(IBackButtonReceiver receiver)
	{
		mBackButtonReceiver.Remove(receiver);
		mBackButtonReceiver.Sort(new BackButtonReceiverComparer());
	}
}

/// <summary>
/// Orders by descending GetBackButtonPriority: priorities 5 and 2 compare as -1, so 5 sorts first.
/// List.Sort is not stable, so receivers with equal priority keep no guaranteed order.
/// </summary>
public class BackButtonReceiverComparer : IComparer<IBackButtonReceiver> {
	public int Compare(IBackButtonReceiver x, IBackButtonReceiver y) {
		if (x.GetBackButtonPriority() == y.GetBackButtonPriority()) {
			return 0;
		} else {
			return x.GetBackButtonPriority() > y.GetBackButtonPriority() ? -1 : 1;
		}
	}
}
