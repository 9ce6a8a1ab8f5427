/*
 * Lets a placed object be picked up and moved. A drag starts from a LongPressable component's
 * callback, from this module's own hold timer, or at once when requiresLongpress is false.
 * StartMoveObject then creates a PlaceablePropInputHandler, passes this object's inputs to it,
 * slides the shop away and hides deactivateDuringDrag. The handler reports back through
 * OnDragAccepted, OnDragCanceled or OnDustBin. The dustbin path asks for confirmation, then either
 * cancels or removes and pools the object. mMovedShopOutOfScreen is shared by all these paths so
 * the shop is moved back once per drag.
 */
using galrerel;
using UnityEngine;

public class Dragable : IInputModule{
	public delegate void Dragged();
	
	/// <summary>
	/// Seconds the pointer has stayed inside the 0.5-unit drag radius since the input began; each
	/// Begin handler resets it.
	/// </summary>
	private float mTimer;
	
	private ShadowMeshGenerator mShadowMeshGenerator;
	
	/// <summary>
	/// World-space pointer movement summed since the input began, found by projecting each screen
	/// delta at the screen centre.
	/// </summary>
	private Vector3 mDrag = Constant.Vector3.zero;
	
	/// <summary>
	/// Set by Init when a LongPressable component exists. In that case InputUpdate does no timing,
	/// because that component's callback starts the move.
	/// </summary>
	private bool mLongPressIndicatorAvailable = false;
	
	/// <summary>
	/// Set when StartMoveObject slides the shop out. Each exit path slides it back and clears the
	/// flag, so the shop moves only once per drag.
	/// </summary>
	private bool mMovedShopOutOfScreen = false;
	
	[SerializeField] private GameObject[] deactivateDuringDrag;
	
	public Dragged draggingSuccessfulCallback;
	public Dragged draggingCanceledCallback;
	public Dragged objectRemovedCallback;
	public Dragged startedDraggingCallback;
	
	public bool requiresLongpress = true;
	
	public override bool WantsToClaim () {
		return true;
	}


	private void OnDragAccepted(InputHandler sender){
		// Takes the final position from the placing handler, then fires the success callback and
		// shows the hidden objects again.
		transform.position = sender.transform.position;

        if (mShadowMeshGenerator != null)
        {
            mShadowMeshGenerator.UpdatePosition();
        }
		
		if (draggingSuccessfulCallback != null) draggingSuccessfulCallback();
		
		if (mMovedShopOutOfScreen){
			GlobalGameObjects.ShopHud.MoveShopIntoScreen(true);
			mMovedShopOutOfScreen = false;
		}
		
		for (int i = 0; i < deactivateDuringDrag.Length; ++i){
			deactivateDuringDrag[i].SetActive(true);
		}
		
	}

	private void OnDragCanceled(){
		
		StopDraggingObject();
		
		if (draggingCanceledCallback != null) draggingCanceledCallback();
		
		// Only the cancel path removes the back-button receiver here.
		GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(GetComponent<ModularInputHandler>());
		
		if (mMovedShopOutOfScreen){
			GlobalGameObjects.ShopHud.MoveShopIntoScreen(true);
			mMovedShopOutOfScreen = false;
		}
		
	}

	private void OnDustBin(){
		if (mMovedShopOutOfScreen){
			GlobalGameObjects.ShopHud.MoveShopIntoScreen(true);
			mMovedShopOutOfScreen = false;
		}
		// Slides the shop back before the popup opens. Cancel goes through OnDragCanceled and
		// confirm goes through RemoveObject, so either answer ends the drag.
		PopupQueue.CreatePopup<PopupYesNo>(new PopupQueue.PopupYesNoParameters() { Title = Language.Get("T_POPUP_DELETE_OBJECT"), CallbackCancel = OnDragCanceled, CallbackConfirm = RemoveObject });
	}
	
	private void StopDraggingObject(){
		
		// Drops any inputs this object still holds, so the release does not depend on which path
		// ended the drag.
		GetComponent<InputHandler>().ReleaseAllInputs();

		for (int i = 0; i < deactivateDuringDrag.Length; ++i){
			deactivateDuringDrag[i].SetActive(true);
		}
		
	}
	
	private void RemoveObject(){
		
		StopDraggingObject();
		
		if (objectRemovedCallback != null) objectRemovedCallback();
		
		// The tutorial and challenge reports use the object's current position for their
		// checkmark, so pooling waits until they are done.
		TutorialSystem.GetInstance().FinishTutorial<TutorialMoveObjects>(0, false, transform.position + Checkmark.OFFSET_SHEEP);
		GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeRemoveObject>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
		if (GetComponent<Tombstone>() != null){
			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeReviveSheep>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
		}
		TutorialSystem.GetInstance().OnObjectRemoved(gameObject);
		ObjectPool.GetInstance().TryToPoolObject(this.gameObject, true);
		
	}


	private void OnLongPress(Vector3 inputScreenPosition){
		
        StartMoveObject();
		
	}

    private void StartMoveObject()
    {
        // No drag starts while another handler holds input exclusively or while a speech-bubble
        // popup is showing.
        if (GlobalGameObjects.InputMaster.HasExclusiveHandler())
        {
            return;
        }

        Popup curPopup = PopupQueue.GetCurrentPopup();

        if (curPopup != null && curPopup is PopupSpeechbubble)
        {
            return;
        }

        if (startedDraggingCallback != null) startedDraggingCallback();

        var screenPos = Camera.main.WorldToScreenPoint(transform.position);
        // The placing handler starts at the object's own screen position, not the pointer's.
        // SaveOffset keeps that offset so the object does not jump to the finger.
        PlaceablePropInputHandler placablePropInputHandler = PlaceablePropInputHandler.CreateObject(gameObject, OnDragAccepted, OnDragCanceled, OnDustBin, null, true, screenPosition: screenPos);
        placablePropInputHandler.transform.position = placablePropInputHandler.GetTargetPosition(screenPos);
        placablePropInputHandler.SaveOffset();

        if (!mMovedShopOutOfScreen)
        {
            GlobalGameObjects.ShopHud.MoveShopIntoScreen(false);
            mMovedShopOutOfScreen = true;
        }

        if (placablePropInputHandler != null)
        {
            ModularInputHandler inputHandler = GetComponent<ModularInputHandler>();
            // The inputs are handed to the new handler first and released here second. Otherwise
            // the touch or click would end instead of moving on to the handler.
            inputHandler.GiveInputsToHandler(placablePropInputHandler);
            inputHandler.ReleaseAllInputs();
        }

        MoveCamera moveCamera = GetComponent<MoveCamera>();

        if (moveCamera != null)
        {
            moveCamera.ReleaseCamera();
        }

        //Release sheep claim
        GlobalGameObjects.InputMaster.ReleaseClaimedInput(GetComponent<InputHandler>());

        for (int i = 0; i < deactivateDuringDrag.Length; ++i)
        {
            deactivateDuringDrag[i].SetActive(false);
        }
    }

    /// <summary>
    /// Runs only when no LongPressable exists and always returns false. Example: a hold that drifts
    /// 0.3 units on x and 0.3 on y has sqrMagnitude 0.18, which is below 0.25, so the timer keeps
    /// running. Once mTimer passes Config.LongPressDuration, OnLongPress fires. mTimer is not reset
    /// here, so it fires again on each later still frame.
    /// </summary>
    bool InputUpdate(Vector3 delta, Vector3 inputScreenPosition){
		
			if (mLongPressIndicatorAvailable){
				return false;
			}
			
			//follow camera floorplane, calculate distance of touch
			//if keeping the touch still for longer than longpressDuration, trigger longpress.
			
			Vector3 screenCenter = new Vector3 (Screen.width * 0.5f, Screen.height * 0.5f, 10);
			
			var before = Camera.main.ScreenToWorldPoint(screenCenter);
			var after = Camera.main.ScreenToWorldPoint(screenCenter + delta);
			
			mDrag += after - before;
			
			var threshold = 0.5f;
			if (mDrag.sqrMagnitude < threshold*threshold) {
				mTimer += Time.deltaTime;
				if (mTimer > Config.LongPressDuration) {
					OnLongPress(inputScreenPosition);
				}
			}
			
		return false;
	}
	
	
	
	/// <summary>
	/// Starts a fresh hold measurement. When no long press is needed, the move starts straight away
	/// instead.
	/// </summary>
	public override bool MouseBegin (int mouseBtn) {
		
		mTimer = 0f;
		mDrag = Constant.Vector3.zero;
		
		if (!requiresLongpress){
			StartMoveObject();
		}
		
		return false;
	}	
	
	
	public override bool GamePadBegin(int index){
		
		mTimer = 0f;
		mDrag = Constant.Vector3.zero;
		
		if (!requiresLongpress){
			StartMoveObject();
		}
		
		return false;
	}
	
	public override bool TouchBegin (int fingerId) {
		
		mTimer = 0f;
		mDrag = Constant.Vector3.zero;
		
		if (!requiresLongpress){
			StartMoveObject();
		}
		
		return false;
	}	
	
	public override bool GamePadUpdate (GamePadDevice gamePad, Vector3 movement) {
		
		if (gamePad.GetButton(GamePadButton.kButtonA)){
			InputUpdate (movement, gamePad.GetCursorScreenPosition());
		}
		
		// Releasing A clears the hold so the next press times from zero. Gamepad motion only
		// counts while A is held.
		if (gamePad.GetButtonUp(GamePadButton.kButtonA)){
			mTimer = 0f;
			mDrag = Constant.Vector3.zero;
		}
		
		return false;
		
	}
	
	public override bool MouseUpdate (int btnId, Vector3 movement) {
		return InputUpdate (movement, Input.mousePosition);
	}
	
	public override bool TouchUpdate (int fingerId, Vector3 movement, Touch touch) {
		return InputUpdate (movement, touch.position);
	}
		

	
	protected override void Init () {
		// Subscribes OnLongPress to the component's success callback, so that press path skips the
		// timer in InputUpdate.
		LongPressable pressable = GetComponent<LongPressable>();
		
		if (pressable != null){
			pressable.callbackSuccess += OnLongPress;
			mLongPressIndicatorAvailable = true;
		} else {
			mLongPressIndicatorAvailable = false;
		}
	}
	

}
