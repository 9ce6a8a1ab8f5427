/*
 * Base component for objects that take touch, mouse and gamepad input. Each instance registers
 * with InputMaster in Start and keeps its claimed finger ids, mouse buttons and gamepad numbers in
 * lists. UpdateInputs polls those inputs and turns their state into Begin, Update and Ended
 * callbacks that subclasses override. Releasing an input removes it from its list and notifies
 * InputMaster, and GiveInputsToHandler moves held inputs to another handler mid-gesture. Beside
 * input, it caches combined collider bounds (recalculated when the local scale changes) and offers
 * screen clamping, edge scrolling, hover detection and gamepad shortcuts for the shops and
 * screenshots.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("CloudsAndSheep/Interact/InputHandler/InputHandler")]
[SelectionBase]
public abstract class InputHandler : MonoBehaviour, IPoolable {
    /// <summary>
    /// GetPrioritizedInputValue multiplies these tiers by the depth value from GetInputValue. A
    /// larger constant puts a handler ahead of lower tiers. Several in-game tiers share 100 and
    /// others share 1000, so within one tier the object's depth decides the order.
    /// </summary>
    public const float PRIORITY_INGAME_LIMITTER = 100f;
    public const float PRIORITY_INGAME_PROPS = 100f;
    public const float PRIORITY_DEFAULT = 100f;
    public const float PRIORITY_INGAME_USABLES = 100f;
    public const float PRIORITY_INGAME_SHEEP = 1000f;
    public const float PRIORITY_INGAME_CLOUDS = 100f;
    public const float PRIORITY_INGAME_RESOURCES = 1000f;
    public const float PRIORITY_INGAME_HIGHLIGHT = 1000f;
    public const float PRIORITY_INGAME_UI = 5000f;
    public const float PRIORITY_HUD_DEFAULT = 10000f;
    public const float PRIORITY_HUD_SHOP = 11000f;
    public const float PRIORITY_HUD_POPUPS = 12000f;
    public const float PRIORITY_HUD_IMPORTANT_MESSAGE = 13000f;
    public const float PRIORITY_PAUSE = 1000000f; // IMPORTANT: if this is not the highest priority, the Pause button can't be deactivated by the gamepad's X button!!!


    public enum InputHeightMode {
        kModeDynamic,
        kModeFixY,
        kModeFixZ,
    }

    public abstract bool WantsToClaim();

    /// <summary>
    /// An input counts as held by this handler while its number is in the matching list, and
    /// HasUserInput is true if any of the three lists is non-empty.
    /// </summary>
    protected List<int> mClaimedTouches = new List<int>();
    protected List<int> mClaimedMouseInputs = new List<int>();
    protected List<int> mClaimedControllerInput = new List<int>();
    
    /// <summary>
    /// Holds each claimed finger's position at the previous tick, keyed by finger id. ClaimTouch
    /// adds entries and every end or release path removes them, so GetTouchDelta gives zero for any
    /// finger not in it.
    /// </summary>
    protected Dictionary<int, Vector2> mLastTickTouches = new Dictionary<int, Vector2>(); 

    /// <summary>
    /// Snapshot of Input.touches taken at the end of each CleanUpTouches. The next call uses it to
    /// find claimed fingers that disappeared without an Ended or Canceled phase.
    /// </summary>
    private Touch[] mAllTouches = new Touch[0];
    protected float mPriority = PRIORITY_DEFAULT;

    /// <summary>
    /// Set at the end of UpdateMouse and at claim time, so GetMouseDelta measures movement since
    /// the previous tick or since the claim.
    /// </summary>
    private Vector3 mLastTicksMousePosition;

    /// <summary>
    /// When true and a Collider sits on this object, LateUpdate projects that collider to the
    /// screen and raises the mouse enter, hover and leave callbacks.
    /// </summary>
    protected bool mDetectMouseStates;

    /// <summary>
    /// Per-drag state for ApplyCameraScrolling: the distance moved toward the screen edge and
    /// whether edge scrolling is unlocked. It resets whenever a different drag start position
    /// arrives.
    /// </summary>
    private float mScrollingInputDeltaX;
    private bool mAllowScrollingAtScreenBorder;

    private Vector3 mLastScrollingInputStartPosition = Constant.Vector3.zero;
    private Vector3 mLastScrollingInputPosition = Constant.Vector3.zero;

    /// <summary>
    /// Local scale at the last successful bounds calculation. The zero start value makes the first
    /// bounds read recalculate for any non-zero scale.
    /// </summary>
    protected Vector3 mScaleWhenCalculatedColliderBounds = Constant.Vector3.zero;

    public bool offerToGamepad = true;

    protected InputHandler.InputHeightMode mHeightMode;
    protected CameraController mCameraController;

    /// <summary>
    /// GetInputArea fills the array once and caches the last active area it found.
    /// </summary>
    private InputArea[] mInputAreas;
    private InputArea mLastInputArea;


    protected Vector3 _minColliderDimensions;
    protected Vector3 _maxColliderDimensions;
    protected Vector3 _averageColliderCenter;

    /// <summary>
    /// Each bounds getter first recalculates the cache if the local scale changed since the last
    /// calculation. Setters write the cache directly without touching the scale stamp, so a later
    /// scale change still overwrites them.
    /// </summary>
    public Vector3 minColliderDimensions {
        get {
            UpdateBounds();
            return _minColliderDimensions;
        }
        set { _minColliderDimensions = value; }
    }
    /// <summary>
    /// Reading averageColliderCenter and colliderSize here can itself trigger a bounds
    /// recalculation while the editor draws gizmos.
    /// </summary>
    void OnDrawGizmos() {
        Gizmos.DrawWireCube(averageColliderCenter + transform.position, colliderSize);
    }

    public Vector3 maxColliderDimensions {
        get {
            UpdateBounds();
            return _maxColliderDimensions;
        }
        set { _maxColliderDimensions = value; }
    }

    public Vector3 colliderSize {
        get {
            UpdateBounds();
            return maxColliderDimensions - minColliderDimensions;
        }
    }

    /// <summary>
    /// Mirrors the cached center's x by the sign of the x scale, so a horizontally flipped object
    /// reports its center on the flipped side.
    /// </summary>
    public Vector3 averageColliderCenter {
        get {
            UpdateBounds();
            float x = _averageColliderCenter.x * Mathf.Sign(transform.localScale.x);
            return new Vector3(x, _averageColliderCenter.y, _averageColliderCenter.z);
        }
        set { _averageColliderCenter = value; }
    }

    private void UpdateBounds() {
        if(ShouldRecalculateColliderBounds()) {
            CalculateColliderBounds();
        }
    }

    private bool ShouldRecalculateColliderBounds() {
        return mScaleWhenCalculatedColliderBounds != transform.localScale;
    }

    public InputHeightMode GetHeightMode() {
        return mHeightMode;
    }

    // return true if the touch input should be handled even while the game is paused
    public virtual bool ContinueOnPause() {
        return false;
    }

    public virtual Camera GetReferenceCamera() {
        Camera useCamera = null;

        // Objects on the UI layer are projected through the UI camera; everything else uses the
        // camera on the global CameraController.
        if(gameObject.layer == LayerID.UI) {
            useCamera = GlobalGameObjects.UICamera;
        } else {
            useCamera = GlobalGameObjects.CameraController.GetComponent<Camera>();
        }

        return useCamera;
    }

    public virtual bool HasUserInput() {
        return mClaimedTouches.Count > 0 || mClaimedMouseInputs.Count > 0 || mClaimedControllerInput.Count > 0;
    }

    // pass the whole bounding object rect
    protected virtual bool CalculateColliderBounds() {
        // Combines the colliders of active children relative to the object's position. The scale
        // stamp is only updated on success, so a failed calculation is retried on the next bounds
        // read.
        bool success = Helper.CalculateCombinedBoundsForColliders(GetComponentsInChildren<Collider>(false), transform.position, ref _minColliderDimensions, ref _maxColliderDimensions, ref _averageColliderCenter);

        if(success) {
            mScaleWhenCalculatedColliderBounds = transform.localScale;
        }

        return success;
    }

    /// <summary>
    /// The initialized flag is set here, so UpdateInputs ignores any call made before Start has
    /// run.
    /// </summary>
    protected virtual void Start() {
        GlobalGameObjects.InputMaster.RegisterInputHandler(this);
        mCameraController = GlobalGameObjects.CameraController;

        initialized = true;

        CalculateColliderBounds();
    }

    public InputArea GetInputArea() {
        // Re-validates the cached area on every call. When the cached area is missing or inactive,
        // the first active and enabled child area becomes the result; if none is active, null is
        // returned.
        if(mLastInputArea == null || !mLastInputArea.isActiveAndEnabled) {
            mLastInputArea = null;
            if(mInputAreas == null) {
                // Fetched once and includes inactive children, so InputArea components added later
                // are never seen.
                mInputAreas = GetComponentsInChildren<InputArea>(true);
            }
            for(int i = 0; i < mInputAreas.Length && mLastInputArea == null; i++) {
                if(mInputAreas[i].isActiveAndEnabled) {
                    mLastInputArea = mInputAreas[i];
                }
            }
        }

        return mLastInputArea;
    }

    protected Vector3 GetMouseDelta() {
        return Input.mousePosition - mLastTicksMousePosition;
    }

    /// <summary>
    /// The first update after ClaimTouch measures from the position stored at claim time. A finger
    /// with no stored position yields a zero delta.
    /// </summary>
    protected Vector3 GetTouchDelta(Touch t) {
        if(mLastTickTouches.ContainsKey(t.fingerId)) {
            Vector2 current = t.position;
            Vector2 last = mLastTickTouches[t.fingerId];

            return new Vector3(current.x, current.y, 0f) - new Vector3(last.x, last.y, 0f);
        }

        return Constant.Vector3.zero;
    }

    protected Vector3 GetCursorDelta(GamePadDevice g) {
        // Stick and D-pad are added and clamped per axis to -1..1. Full deflection moves 750
        // pixels per second on a 1280-wide screen and scales with screen width. For example, at
        // 1920 width with deltaTime 0.016, that is 750 * 0.016 * 1.5 = 18 pixels per frame. Both
        // axes use the width as scale.
        Vector3 motion = new Vector3(
                Mathf.Clamp(g.GetAxis(GamePadAxis.kAxisLeftAnalogX) + g.GetAxis(GamePadAxis.kAxisDPadX), -1f, 1f),
                Mathf.Clamp(g.GetAxis(GamePadAxis.kAxisLeftAnalogY) + g.GetAxis(GamePadAxis.kAxisDPadY), -1f, 1f));

        // Values within 0.01 of zero are treated as no movement, so tiny stick drift does not move
        // the cursor.
        if(Mathf.Abs(motion.x) > 0.01f) {
            motion.x *= (750f * Time.deltaTime * Screen.width / 1280f);
        } else {
            motion.x = 0f;
        }
        if(Mathf.Abs(motion.y) > 0.01f) {
            motion.y *= (750f * Time.deltaTime * Screen.width / 1280f);
        } else {
            motion.y = 0f;
        }


        return motion;
    }

    protected virtual void OnDestroy() {
        // Skipped while quitting or loading a scene. Otherwise, any gamepad this handler still
        // holds is unclaimed, so the device does not keep pointing at a destroyed handler.
        if(!Config.applicationHasQuit && !SceneManager.isLoadingScene) {
            for(int i = 0; i < mClaimedControllerInput.Count; i++) {
                int number = mClaimedControllerInput[i];
                // we need this to fix a memory leak
                if(GamePadController.GetGamePad(number).IsClaimedBy(this)) {
                    GamePadController.GetGamePad(number).SetIsClaimed(false);
                }
            }
            mClaimedControllerInput.Clear();
        }
    }

    public void OnApplicationPause(bool paused) {
        // release all inputs. otherwise, when the gamepad is plugged it out while the game is paused,
        // we don't get the necessary data on resume
        if(paused) {
            // release our touches
            for(int i = 0, imax = Input.touches.Length; i < imax; ++i) {
                Touch t = Input.touches[i];
                if(mClaimedTouches.Contains(t.fingerId)) {
                    TouchEnded(t.fingerId, t);
                    mLastTickTouches.Remove(t.fingerId);
                }
            }
            // Touches still listed in Input.touches were ended above. CleanUpTouches then ends
            // claimed fingers that had already vanished, before the touch list is cleared.
            CleanUpTouches();
            mClaimedTouches.Clear();

            // release our mouse buttons
            for(int i = 0; i < mClaimedMouseInputs.Count; i++) {
                MouseEnded(mClaimedMouseInputs[i]);
            }
            mClaimedMouseInputs.Clear();

            // don't release controller input, since we may want the controller to still control the game even when paused
        }
    }

    protected void CleanUpTouches() {
        // clean up leaked touches that did not receive the proper back notification
        if(mAllTouches.Length > Input.touchCount && mClaimedTouches.Count > 0) {

            for(int i = 0; i < mAllTouches.Length && mClaimedTouches.Count > 0; i++) {
                Touch t = mAllTouches[i];

                int id = t.fingerId;

                if(mClaimedTouches.Contains(id)) {
                    // find the touch with this id
                    bool found = false;
                    // A claimed finger from the old snapshot that has no match among the current
                    // touches gets its TouchEnded with the last known Touch data and is released.
                    for(int j = Input.touchCount - 1; j >= 0; --j) {
                        Touch thisTouch = Input.GetTouch(j);
                        if(thisTouch.fingerId == id) {
                            found = true;
                            break;
                        }
                    }

                    if(!found) {
                        Debug.Log("Removed leaked touch in InputHandler: " + gameObject.name);

                        TouchEnded(id, t);
                        ReleaseTouchInput(id);
                    }
                }
            }
        }

        // Refreshing the snapshot on every call keeps the comparison one tick apart.
        mAllTouches = Input.touches;
    }

    protected virtual void UpdateTouches() {
        if(mClaimedTouches.Count > 0) {
            // Iterates the current touches and only reacts to fingers this handler claimed.
            // Removing from the claim list during the loop does not disturb it, because the loop
            // walks Input's touches.
            for(int i = Input.touchCount - 1; i >= 0; --i) {
                Touch t = Input.GetTouch(i);
                if(mClaimedTouches.Contains(t.fingerId)) {
                    if(t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) {
                        TouchEnded(t.fingerId, t);
                        mClaimedTouches.Remove(t.fingerId);
                        mLastTickTouches.Remove(t.fingerId);

                        // InputMaster is told once, when the last claimed finger ends, not for
                        // every finger.
                        if(mClaimedTouches.Count == 0) {
                            GlobalGameObjects.InputMaster.ReleaseClaimedInput(this);
                        }
                    } else {
                        // The delta is taken before the stored position is overwritten, so it
                        // covers exactly one tick.
                        TouchUpdate(t.fingerId, GetTouchDelta(t), t);

                        if(mLastTickTouches.ContainsKey(t.fingerId)) {
                            mLastTickTouches[t.fingerId] = t.position;
                        }
                    }
                }
            }
        }

        // Runs even when nothing is claimed, so the snapshot stays current for the next leak
        // check.
        CleanUpTouches();
    }

    protected virtual void UpdateMouse() {
        if(Input.mousePresent) {
            // The wheel is forwarded whenever a mouse is present, whether or not a button is
            // claimed. Movements of 0.001 or less are ignored.
            float wheel = Input.GetAxis("Mouse ScrollWheel");

            if(System.Math.Abs(wheel) > 0.001f) {
                MouseWheelUpdate(wheel);
            }
        }

        if(mClaimedMouseInputs.Count > 0) {

            // Walks backwards because ReleaseMouseInput removes entries from the list being
            // iterated. A button released this frame gets MouseEnded instead of a last
            // MouseUpdate.
            for(int i = mClaimedMouseInputs.Count - 1; i >= 0; --i) {
                int btn = mClaimedMouseInputs[i];
                if(Input.GetMouseButtonUp(btn)) {
                    MouseEnded(btn);
                    ReleaseMouseInput(btn);   
                } else if(Input.GetMouseButton(btn)) {
                    MouseUpdate(btn, GetMouseDelta());
                }
            }
        }

        // Updated after the buttons are processed, so every MouseUpdate this tick sees the same
        // delta.
        mLastTicksMousePosition = Input.mousePosition;
    }

    protected virtual void OnMouseEnter() {

    }

    protected virtual void OnMouseHover() {

    }

    protected virtual void OnMouseLeave() {

    }

    protected virtual void UpdateGamePads() {
        // Walks backwards because ReleaseControllerInput removes entries. A device that is no
        // longer active is released, with GamePadEnd, and gets no update.
        for(int i = mClaimedControllerInput.Count - 1; i >= 0; --i) {
            int number = mClaimedControllerInput[i];
            GamePadDevice gd = GamePadController.GetGamePad(number);
            if(!gd.IsActive()) {
                ReleaseControllerInput(number);
                continue;
            }

            GamePadUpdate(gd, GetCursorDelta(gd));
        }
    }

    private bool initialized;

    public void UpdateInputs(bool updateTouches, bool updateMouse, bool updateGamepad) {
        if(!initialized) {
            return;
        }

        if(updateTouches) {
            UpdateTouches();
        }

        if(updateMouse) {
            UpdateMouse();
        }

        if(updateGamepad) {
            UpdateGamePads();
        }
    }

    protected virtual float GetInputValue(Vector3 screenPosition) {
        WorldConstraints wc = GlobalGameObjects.WorldConstraints;
        // Maps the object's z across the world's y range and inverts it. Objects near worldMin
        // score close to 1, and the clamp keeps the value at least 0.001. For example, with
        // worldMin.y 0, worldMax.y 100 and z 25, the value is 1 - 0.25 = 0.75.
        return  1f - Mathf.Clamp((transform.position.z - wc.worldMin.y) / (wc.worldMax.y - wc.worldMin.y), 0f, 0.999f);
    }

    public float GetPrioritizedInputValue(Vector3 screenPosition) {
        // For example, a sheep (1000) at value 0.75 scores 750, while a prop (100) at the front
        // with value 1 scores only 100. The priority tier outweighs depth unless the tiers are
        // equal.
        return GetInputValue(screenPosition) * mPriority;
    }

    public virtual void ClaimTouch(Touch touch) {
        int fingerId = touch.fingerId;
        // A finger already claimed is ignored. The claim position is stored so the first
        // TouchUpdate delta starts from here.
        if(!mClaimedTouches.Contains(fingerId)) {
            mClaimedTouches.Add(fingerId);
            mLastTickTouches.Add(fingerId, touch.position);
            TouchBegin(fingerId);
        }
    }

    public virtual void ClaimMouseInput(int buttonNumber) {
        // Resetting the last position here keeps the first MouseUpdate delta from including
        // movement made before the claim.
        mLastTicksMousePosition = Input.mousePosition;

        mClaimedMouseInputs.Add(buttonNumber);
        MouseBegin(buttonNumber);
    }

    public virtual void ClaimControllerInput(int number) {
        if(!WantsToClaim()) {
            return;
        }
        GamePadDevice gd = GamePadController.GetGamePad(number);
        // The device is marked as claimed by this handler on every call that passes WantsToClaim.
        // Registration with InputMaster and GamePadBegin only happen the first time the number is
        // added.
        gd.SetIsClaimed(true, this);


        if(!mClaimedControllerInput.Contains(number)) {
            GlobalGameObjects.InputMaster.ClaimInputHandler(this);
            mClaimedControllerInput.Add(number);
            GamePadBegin(number);
        }
    }

    // this should be called by child classes when they are done
    public void ReleaseAllInputs(bool callInputEndMethods = false) {
        // Each loop walks backwards because the release methods remove entries from the list being
        // iterated. End callbacks run only when callInputEndMethods is true.
        for(int i = mClaimedMouseInputs.Count - 1; i >= 0; --i) {
            int btn = mClaimedMouseInputs[i];
            if(callInputEndMethods) {
                MouseEnded(btn);
            }
            ReleaseMouseInput(btn);
        }
        for(int i = mClaimedTouches.Count - 1; i >= 0; --i) {
            int fingerId = mClaimedTouches[i];
            Touch t;
            // TouchEnded needs the live Touch, so a finger no longer on the screen is released
            // without the callback.
            if(callInputEndMethods && Helper.GetTouchByFingerId(fingerId, out t)) {
                TouchEnded(fingerId, t);
            }
            ReleaseTouchInput(fingerId);
        }
        for(int i = mClaimedControllerInput.Count - 1; i >= 0; --i) {
            int number = mClaimedControllerInput[i];
            if(callInputEndMethods) {
                GamePadEnd(number);
            }
            ReleaseControllerInput(number);
        }
    }

    public virtual void ReleaseMouseInput(int mouseBtn) {
        // InputMaster is notified on every mouse release, even if other inputs remain claimed.
        mClaimedMouseInputs.Remove(mouseBtn);
        GlobalGameObjects.InputMaster.ReleaseClaimedInput(this);
    }

    public virtual void ReleaseTouchInput(int fingerId) {
        mClaimedTouches.Remove(fingerId);
        mLastTickTouches.Remove(fingerId);
        GlobalGameObjects.InputMaster.ReleaseClaimedInput(this);
    }

    public virtual void ReleaseControllerInput(int number) {
        // Only a number this handler holds is cleaned up. The device's claim and cursor-over are
        // cleared only if they still point at this handler, and then GamePadEnd runs. InputMaster
        // is notified in every case.
        if(mClaimedControllerInput.Contains(number)) {
            mClaimedControllerInput.Remove(number);
            if(GamePadController.GetGamePad(number).IsClaimedBy(this)) {
                GamePadController.GetGamePad(number).SetIsClaimed(false);
            }
            if(GamePadController.GetGamePad(number).GetCursorOver() == this) {
                GamePadController.GetGamePad(number).SetCursorOver(null);
            }

            GamePadEnd(number);
        }
        GlobalGameObjects.InputMaster.ReleaseClaimedInput(this);
    }

    public virtual void HitTouch(int fingerId) {
        // leave empty
    }

    public virtual void HitMouseInput(int buttonNumber) {
        // leave empty
    }

    public virtual void HitControllerInput(int number) {
        // leave empty
    }

    protected virtual void MouseBegin(int mouseBtn) {
    }

    protected virtual void MouseEnded(int mouseBtn) {
    }

    protected virtual void MouseUpdate(int btnId, Vector3 movement) {
    }

    protected virtual void MouseWheelUpdate(float wheel) {
        
    }

    protected virtual void TouchBegin(int fingerId) {
    }

    protected virtual void TouchEnded(int fingerId, Touch t) {
    }

    protected virtual void TouchUpdate(int fingerId, Vector3 movement, Touch touch) {
    }

    // make sure you respect inputs being claimed/unclaimed
    protected virtual void GamePadBegin(int index) {
        
    }

    protected virtual void GamePadEnd(int index) {
        
    }

    // called each update cycle while the gamepad is claimed by this object
    protected virtual void GamePadUpdate(GamePadDevice gamePad, Vector3 movement) {
        // open the shop with X
        if(AllowShopHudToBeOpened() && gamePad.GetButtonDown(GamePadButton.kButtonX) && !gamePad.GetButtonDown(GamePadButton.kButtonY) && Config.ShowShop) {
            ShopHud sh = GlobalGameObjects.ShopHud;
            if(!sh.shopVisible) {
                Helper.CallAtEndOfFrame(() => { // open the shop at the end of the frame to prevent the StandInputHandler to pick up this button press (the gamepad will be already handled by now)
                    if(gamePad.GetClaimee() != gamePad.GetCursorInputHandler()) {
                        return; // seems something changed in the meantime! StandInputHandler tends to rob the input from time to time
                    }
                    // Inside the deferred call, the shop's gamepad handler is activated for this
                    // device and then receives this handler's claimed inputs.
                    ShopGamePadInputHandler s = sh.GetComponentInChildren<ShopGamePadInputHandler>();
                    s.ActivateWithGamepad(gamePad);
                    GiveInputsToHandler(s);
                }, this);
            }
        }

        // open the ResourceShop with Y
        if(AllowResourceShopToBeOpened() && gamePad.GetButtonDown(GamePadButton.kButtonY) && !gamePad.GetButtonDown(GamePadButton.kButtonX)) {
            OpenResourceShop();
        }

        if(AllowScreenshot() && GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game) {
            // gamePad's L+R triggers also take a screenshot
            if((gamePad.GetButton(GamePadButton.kButtonRightShoulderUpper) && gamePad.GetButtonDown(GamePadButton.kButtonLeftShoulderUpper)) ||(gamePad.GetButton(GamePadButton.kButtonLeftShoulderUpper) && gamePad.GetButtonDown(GamePadButton.kButtonRightShoulderUpper))) {
                // Requires one shoulder button to be held and the other to go down this frame, so
                // holding both does not repeat the shot. The main camera renders at its own pixel
                // size.
                GlobalGameObjects.ScreenshotManager.TakeScreenshot(Camera.main.pixelWidth, Camera.main.pixelHeight, Camera.main);
            }
        }
    }

    protected void OpenResourceShop() {
        // Skipped when a resource shop popup is already active, so repeated presses do not stack
        // popups. Otherwise the resource display is hidden and the popup opens on gems.
        if(!PopupQueue.PopupCurrentlyActive<PopupResourceShop>()) {
            GlobalGameObjects.ResourceDisplay.ShowAllResources(false);
            PopupQueue.CreatePopup<PopupResourceShop>(new PopupQueue.PopupResourceShopParameters() { Resource = Resource.Gem, AddBackgroundPlane = true, 
                ShopVisibility = PopupQueue.Visibility.kHide, 
                ResourceDisplayVisibility = PopupQueue.Visibility.kOpen });
        }
    }

    protected virtual bool GamePadReleaseable(int index) {
        return true;
    }

    protected virtual void LateUpdate() {
        // The hover test runs only for a collider on this object itself; colliders on children do
        // not count.
        if(mDetectMouseStates && gameObject.GetComponent<Collider>() != null) {
            Vector2 mousePosition = Input.mousePosition;

            Camera useCamera = GetReferenceCamera();

            // Projects the world-space corners of the collider's axis-aligned bounds at the
            // center's depth. The hover box is therefore the screen rectangle between these two
            // points.
            Vector2 screenColliderTopLeft = useCamera.WorldToScreenPoint(gameObject.GetComponent<Collider>().bounds.center + new Vector3(-gameObject.GetComponent<Collider>().bounds.extents.x, gameObject.GetComponent<Collider>().bounds.extents.y));
            Vector2 screenColliderBottomRight = useCamera.WorldToScreenPoint(gameObject.GetComponent<Collider>().bounds.center + new Vector3(gameObject.GetComponent<Collider>().bounds.extents.x, -gameObject.GetComponent<Collider>().bounds.extents.y));
            // Uses strict comparisons, so a pointer exactly on an edge counts as outside.
            bool isHover = mousePosition.x > screenColliderTopLeft.x && mousePosition.x < screenColliderBottomRight.x && mousePosition.y < screenColliderTopLeft.y && mousePosition.y > screenColliderBottomRight.y;
            // Compares with the previous frame: entering fires OnMouseEnter, staying fires
            // OnMouseHover, and leaving fires OnMouseLeave. No callback fires while the pointer
            // stays outside.
            if(isHover && !lastTickHovering) {
                OnMouseEnter();
            } else if(isHover && lastTickHovering) {
                OnMouseHover();
            } else if(!isHover && lastTickHovering) {
                OnMouseLeave();
            }
            lastTickHovering = isHover;
        }
    }

    private bool lastTickHovering;

    // target in world space
    // returns the clamped target in world space
    public virtual Vector3 ClampInScreenBounds(Vector3 target, bool clampHorizontal = true, bool clampVertical = true) {
        Vector3 screen = GetReferenceCamera().WorldToScreenPoint(target);
        float leftInset = GlobalGameObjects.ShopHud.GetCurrentWidth();
        // -1 marks an axis that needs no clamping. An axis left at -1 keeps its projected screen
        // value below.
        float xScreen = -1f;
        float yScreen = -1f;
        if(clampHorizontal) {
            if(screen.x > Screen.width) {
                xScreen = Screen.width;
            }
            // The left limit is the current shop width, so targets stay out from under the shop
            // panel. This check runs after the right-edge check and wins if both apply.
            if(screen.x < leftInset) {
                xScreen = leftInset;
            }
        }
        if(clampVertical) {
            // The upper screen y limit is the screen height minus the ad height, and the lower
            // limit is 0.
            float bottomInset = Config.GetAdHeight(true);
            if(screen.y > Screen.height - bottomInset) {
                yScreen = Screen.height - bottomInset;
            }
            if(screen.y < 0f) {
                yScreen = 0f;
            }
        }

        // update
        if(xScreen != -1f || yScreen != -1f) {
            // The projected depth screen.z is kept, so the clamped point maps back into the world
            // at the same distance from the camera.
            target = GetReferenceCamera().ScreenToWorldPoint(new Vector3(xScreen == -1f ? screen.x : xScreen, yScreen == -1f ? screen.y : yScreen, screen.z));
        }

        return target;
    }

    public void SetPriority(float value) {
        mPriority = value;
    }

    public virtual void ApplyCameraScrolling(Vector3 screenPosition, Vector3 startPosition, bool scrollUpwards = false, bool zoomOutAtBottomEdge = false) {
        float shopInset = GlobalGameObjects.ShopHud.GetCurrentWidth();
        float minimumScreenBorderInset = Screen.width * CameraController.SCREEN_RATIO_OF_SCROLLING;
        // A new start position means a new drag, which resets the accumulated distance and locks
        // edge scrolling again.
        if(mLastScrollingInputStartPosition != startPosition) {
            mLastScrollingInputStartPosition = startPosition;
            mScrollingInputDeltaX = 0f;
            mLastScrollingInputPosition = screenPosition;
            mAllowScrollingAtScreenBorder = false;
        }
        // Edge scrolling unlocks when the pointer enters the central band between the border
        // zones. It also unlocks once outward movement inside a border zone adds up to more than
        // one border width. A drag that starts at the edge therefore does not scroll at once.
        if(!mAllowScrollingAtScreenBorder) {
            if(screenPosition.x > minimumScreenBorderInset + shopInset && screenPosition.x < Screen.width - minimumScreenBorderInset) {
                mAllowScrollingAtScreenBorder = true;
            } else if(screenPosition.x < minimumScreenBorderInset + shopInset || screenPosition.x > Screen.width - minimumScreenBorderInset) {
                float xDifference = 0f;
                if(screenPosition.x < minimumScreenBorderInset + shopInset) {
                    xDifference = Mathf.Max(mLastScrollingInputPosition.x - screenPosition.x, 0f);
                } else {
                    xDifference = Mathf.Max(screenPosition.x - mLastScrollingInputPosition.x, 0f);
                }
                // For example, if the border zone is 100 pixels wide and the pointer moves further
                // left by 40, then 70, the total of 110 exceeds 100 and scrolling unlocks.
                // Movement back toward the center adds nothing.
                mScrollingInputDeltaX += xDifference;
                if(mScrollingInputDeltaX > Screen.width * CameraController.SCREEN_RATIO_OF_SCROLLING) {
                    mAllowScrollingAtScreenBorder = true;
                }
                mLastScrollingInputPosition = screenPosition;
            }
        }
        if(mAllowScrollingAtScreenBorder) {
            mCameraController.ApplyCameraScrolling(screenPosition, startPosition, scrollUpwards, zoomOutAtBottomEdge);
        }
    }

    public virtual void GiveInputsToHandler(InputHandler handler) {
        // The first claimed input of each kind is captured before ReleaseAllInputs empties the
        // lists. Only those are handed over.
        int mouseIndex = GetClaimedMouseIndex();
        int touchId = GetClaimedTouchIndex();
        int number = GetClaimedGamepadIndex();
        // release our claimed inputs
        ReleaseAllInputs();
        // claim on the new inputHandler
        GlobalGameObjects.InputMaster.ClaimInputHandler(handler);
        if(mouseIndex >= 0) {
            // MouseEnded runs here for the lowest of buttons 0 to 2 that is still held. The new
            // handler then claims the button that was recorded.
            for(int i = 0; i < 3; ++i) {
                if(Input.GetMouseButton(i)) {
                    MouseEnded(i);
                    break;
                }
            }
            handler.ClaimMouseInput(mouseIndex);
        }
        // The finger is handed over only if it is still in Input.touches. This handler ends it,
        // and the new handler claims it with its current position.
        if(touchId >= 0) {
            for(int i = 0, imax = Input.touches.Length; i < imax; ++i) {
                Touch t = Input.touches[i];
                if(t.fingerId == touchId) {
                    TouchEnded(t.fingerId, t);
                    handler.ClaimTouch(t);
                    break;
                }
            }
        }
        if(number >= 0) {

            GamePadEnd(number);


            // A target that does not want to claim only gets HitControllerInput. The cursor-over
            // is cleared either way.
            if(handler.WantsToClaim()) {
                handler.ClaimControllerInput(number);
            } else {
                handler.HitControllerInput(number);
            }
            GamePadController.GetGamePad(number).SetCursorOver(null);
        }
    }

    /// <summary>
    /// Each of these getters returns the first claimed entry, or -1 when nothing of that kind is
    /// held.
    /// </summary>
    public int GetClaimedMouseIndex() {
        if(mClaimedMouseInputs.Count > 0) {
            return mClaimedMouseInputs[0];
        }

        return -1;
    }

    public int GetClaimedTouchIndex() {
        if(mClaimedTouches.Count > 0) {
            return mClaimedTouches[0];
        }

        return -1;
    }

    public int GetClaimedGamepadIndex() {
        if(mClaimedControllerInput.Count > 0) {
            return mClaimedControllerInput[0];
        }

        return -1;
    }

    protected virtual bool AllowShopHudToBeOpened() {
        return false;
    }

    protected virtual bool AllowResourceShopToBeOpened() {
        return false;
    }

    public virtual bool AllowScreenshot() {
        return true;
    }

    public void RecalculateColliderSize() {
        if(CalculateColliderBounds()) {
            // Mirrors the x range for a flipped object: min -1 and max 3 become min -3 and max 1,
            // and the center's x changes sign.
            if(transform.localScale.x < 0f) {
                // we have to switch min and max, sadly
                float tmp = -_minColliderDimensions.x;
                _minColliderDimensions.x = -_maxColliderDimensions.x;
                _maxColliderDimensions.x = tmp;
                _averageColliderCenter.x *= -1f;
            }
        }
    }

    public float GetPriority() {
        return mPriority;
    }

    public virtual Vector3 GetPositionForDecayBar() {
        // The bar is anchored at least 0.5 units above the pivot, even for flat colliders.
        float yAdd = Mathf.Max(maxColliderDimensions.y, 0.5f);
        Vector3 screen = Camera.main.WorldToScreenPoint(transform.position + Constant.Vector3.up * yAdd);
        screen.z = 0f;
        PlaceableObjectData pod = GetComponent<PlaceableObjectData>();
        Vector3 addPosition = new Vector3(0f, (pod != null) ? pod.buttonOffset : 0f, 0f);
        // Converts from the main camera's screen point to the UI camera's world space at depth 2,
        // then adds the buttonOffset of a PlaceableObjectData on this object, if there is one.
        Vector3 result = GlobalGameObjects.UICamera.ScreenToWorldPoint(screen + new Vector3(0f, 0f, 2f)) + addPosition;
        return result;
    }

    public virtual Vector3 GetHighlightedSize() {
        // Both highlight getters use the first BoxCollider found on this object or its children.
        return GetComponentInChildren<BoxCollider>().bounds.size;
    }

    public virtual Vector3 GetHighlightedPosition() {
        return GetComponentInChildren<BoxCollider>().bounds.center;
    }

    /// <summary>
    /// Pool activation recomputes the bounds, so a reused object picks up its current scale and
    /// flip.
    /// </summary>
    public void OnActivated() {
        RecalculateColliderSize();
    }

    /// <summary>
    /// Pool deactivation drops every claimed input without calling the end callbacks.
    /// </summary>
    public void OnDeactivated() {
        ReleaseAllInputs();
    }

    public void OnCreated() {
    }

    public int GetPoolPriority() {
        return 0;
    }

    public virtual Camera GetCameraForCursorHighlights() {
        return GetReferenceCamera();
    }
}
