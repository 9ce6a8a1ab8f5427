/*
 * Turns a pasture object into a draggable placement preview. CreateObject attaches this component,
 * and Init takes exclusive input, disables the object's other behaviours, and builds confirm,
 * cancel and centre buttons, a warning icon and a ground overlay. Each drag event and each idle
 * LateUpdate runs InputUpdate. It projects the screen point onto the terrain, clamps it to the
 * world bounds, tests overlaps, and swaps the model for the icon while the spot is blocked.
 * Accept, cancel, dust bin, back button, gamepad or an EnvironmentChange state lead to FinishDrag.
 * FinishDrag restores the disabled behaviours, re-adds a ModularInputHandler and destroys this
 * component.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RegisterButtonCombination("T_CONTROLS_CANCEL", 2, new int[]{ 2 })]
[RegisterButtonCombination("T_CONTROLS_CONFIRM", 1, new int[]{ 1 })]
[RegisterButtonCombination("T_GAMEPAD_HINT_RANDOMIZE_PROP", "HasRandomizeButton", 3, new int[]{ 32 })]
[RegisterButtonCombination("T_GAMEPAD_HINT_DELETE", "HasDustBinButton", 4, new int[]{ 32 })]
public class PlaceablePropInputHandler : PlaceableObjectInputHandler, IBackButtonReceiver, INullableUnityObject
{
    // Besides lifting the decay bar and buttons, this value is the fade time of button saturation:
    // each frame adds or removes Time.deltaTime / 0.1, so a full fade takes 0.1 seconds.
    // GetTargetPosition also uses it as a horizontal movement threshold.
    private const float DECAY_BAR_OFFSET_Y = 0.1f;

    // Behaviours whose exact runtime type is listed stay enabled during the drag. EnableComponents
    // compares with GetType(), so a subclass of a listed type is still disabled.
    public static readonly System.Collections.Generic.List<Type> PERMITED_TYPES = new List<System.Type>
													    {
															typeof(PlaceableObjectData),
															typeof(ColorizableObject),
															typeof(ColorizableMesh),
															typeof(LightZone),
															typeof(LightMeshGenerator),
															typeof(ShadowMeshGenerator),
															typeof(PlaceablePropInputHandler),
															typeof(ModularInputHandler),
															typeof(AbsorbShadow),
															typeof(SaveGameObjectPool),
															typeof(WellController),
															typeof (MoveToGround),
															typeof (Fountain)
													    };

	// Placement settings of the dragged object. It supplies the footprint size, offset and
	// buttonOffset used by the overlap test, the range marker and the button layout.
	private PlaceableObjectData mObjectData;

    // Shadow generators under the object. They are moved by hand each LateUpdate and fetched again
    // after randomizing, since a different child is then active.
    private ShadowMeshGenerator[] mShadows = null;
    // Flat ground marker from the "particles" bundle, scaled to the footprint and kept at ground
    // height plus offset; FinishDrag destroys it.
    private GameObject mRangeObject = null;

    // Invoked by OnSuccess with this handler as sender, after any shop item activation has
    // reported success.
    public AcceptButtonClicked OnAcceptButtonClicked = null;
    // Invoked by OnCancelClicked before the object is moved back to its start position.
    public CancelButtonClicked OnCancelButtonClicked = null;
    // Invoked by OnDustBinClicked after the drag has been finished.
    public DustBinButtonClicked OnDustBinButtonClicked = null;

    private GameObject mBtnAccept = null;
    private GameObject mBtnCancel = null;
    private GameObject mBtnCenter = null;
    private Camera mUiCamera = null;
    // Width of the accept button in screen pixels, measured once in Init; it spaces the buttons
    // while the real model is shown.
    private float mButtonWidth = 0f;

    // Screen position of the object after the last InputUpdate; LateUpdate subtracts it from the
    // current one to get this frame's movement.
    private Vector3 mLastScreenPosition = Constant.Vector3.zero;
    // Pixel distance from the object to the pointer at grab time. It is subtracted from later
    // pointer positions so the object keeps its place relative to the finger or cursor.
    private Vector3 mInputOffset = Constant.Vector3.zero;
    private Vector3 mInputStart = Constant.Vector3.zero;
    private bool mScrollCamera = false;
    // False until the first pointer begin or a SaveOffset call. The first begin therefore takes no
    // offset and the object snaps under the pointer; later begins keep their grab offset.
    private bool mGetOffset = false;
    private bool mClampInPastureBounds = true;
    private bool mHasButtons = false;
    // Copied from data.activateOnRelease. Such objects get no buttons and are placed or dropped in
    // InputEnd when the pointer lifts.
    private bool mActivateOnRelease = false;
    private bool mClampHeight = false;
    private bool mCheckCollisions = true;
    // Set once the object has gone back to the object pool, so OnCancelClicked does not move a
    // pooled object to its start position.
    private bool mIsPooled = false;
    // True when an existing object shows its decay bar; UpdateButtonPositions then raises the
    // buttons above the icon by DECAY_BAR_OFFSET_Y.
    private bool mHasDecayHandler = false;

    private GameObject mIcon = null;
    private SpriteRenderer[] mIconRenderer = null;
    private Vector3 mIconDefaultScale = Constant.Vector3.one;
    // Pulse timer from 0 to 1, rising four per real second. OnAcceptClicked resets it to 0 when
    // placement is refused, which gives a quarter-second swell of the icon.
    private float mIconScaleTimer = 1f;

    private Vector3 mDelta = Constant.Vector3.zero;
    // Non-UI children hidden while the icon stands in for the model; they are reactivated when the
    // spot becomes valid again or in FinishDrag.
    private List<GameObject> mDisabledChildren = new List<GameObject>();

    // World size of the accept button's renderer bounds, used to space the buttons around the
    // icon.
    private Vector3 mDefaultButtonSize = Constant.Vector3.zero;
    private ConsumablesSpawnManager mConsumableSpawnManager;

    // Instance ids that the overlap test skips: all of the object's own colliders, plus any passed
    // to AddOmittedColliderId.
    private List<int> mOmittedColliderIds = new List<int>();

    private RandomizableObject mRandomizableObject = null;
    // Right trigger state of the previous frame. The trigger fires the centre button only on the
    // frame it crosses Config.AxisPressedRatio, not on every frame it is held.
    private bool mRightTriggerWasPressed = false;

    // Height above the pivot where buttons are anchored: the top of the combined collider bounds,
    // but at least 0.5.
    private float mButtonPositionY = 0f;
    private GameObject mOverlay = null;

    // Position that cancel and dust bin restore. CreateObject captures it after Init and after any
    // screen placement.
    private Vector3 mStartPosition = Constant.Vector3.zero;

    // Time.frameCount of the last press that CheckAndUpdateValidInput let through.
    private int mLastFrameWithButtonPress = 0;

    // Consumables under the footprint that are currently shaded. mHandledConsumables collects
    // those found in the current InputUpdate, so the ones no longer found can be unshaded.
    private List<Consumable> mConsumablesInRange = new List<Consumable>();
    private List<Consumable> mHandledConsumables = new List<Consumable>();
    // True whenever mItem is set. The rest of this class treats that as a new purchase: it gets a
    // start spot, is pooled on cancel or success, and shows no decay bar.
    protected bool IsFromShop()
    {
        return mItem != null;
    }

    // Fetches an instance of the given type and variation from the pool and passes it to the
    // GameObject overload, which returns null if the pool gave none.
    public static PlaceablePropInputHandler CreateObject(ObjectPool.ObjectType objectType, int variation, AcceptButtonClicked confirmCallback, CancelButtonClicked cancelCallback, DustBinButtonClicked dustBinCallback, ShopItem item, bool addDustBinButton, Vector3? screenPosition = null)
    {
        GameObject go = ObjectPool.GetInstance().GetObject(objectType, variation);
		return CreateObject(go, confirmCallback, cancelCallback, dustBinCallback, item, addDustBinButton, screenPosition);
    }

    // The object in the current placement session. It is set at the top of CreateObject even when
    // that returns null, and cleared by FinishDrag or by OnDestroy while a scene loads.
    public static GameObject currentlyPlaced = null;

	// Attaches and sets up the handler in a fixed order. Init may move a shop item to the pasture
	// front or centre, then a given screen position overrides that, and only then is the start
	// position saved. Cancel therefore returns to where the session really began. A null object or
	// a customization item returns null without adding a component.
	public static PlaceablePropInputHandler CreateObject(GameObject go, AcceptButtonClicked confirmCallback, CancelButtonClicked cancelCallback, DustBinButtonClicked dustBinCallback, ShopItem item, bool addDustBinButton, Vector3? screenPosition = null)
	{
		currentlyPlaced = go;
		if (go == null)
            return null;

        if(item != null && item.itemType == ShopItem.ShopItemType.kCustomization)
            return null;

        // Tutorial targets get no dust bin button; Init may then offer a randomize button instead.
        if(TutorialSystem.GetInstance().IsTutorialTarget(go))
            addDustBinButton = false;

        PlaceablePropInputHandler inputHandler = go.AddComponent<PlaceablePropInputHandler>();

        PlaceableObjectData placeable = go.GetComponent<PlaceableObjectData>();
        inputHandler.Init(confirmCallback, cancelCallback, dustBinCallback, placeable, item, addDustBinButton);

        if (screenPosition.HasValue)
            go.transform.position = inputHandler.GetTargetPosition(screenPosition.Value);

        // Must come after the optional screen placement above, or cancel would jump back to the
        // pre-placement spot.
        inputHandler.SaveStartPosition();
        return inputHandler;
    }

    public void SaveStartPosition()
    {
        mStartPosition = transform.position;
    }

    // Shadows follow the object only through UpdatePosition, so they are moved here as well;
    // without it they would stay at the dragged spot.
    private void SetToStartPosition()
    {
        transform.position = mStartPosition;
        if (mShadows != null && mShadows.Length > 0)
        {
            for (int i = 0; i < mShadows.Length; i++)
                mShadows[i].UpdatePosition();
        }
    }

    // Behaviours that EnableComponents(false) switched off, so that enabling restores exactly
    // those and leaves ones that were already off alone.
    private List<MonoBehaviour> components = new List<MonoBehaviour>();
    // With false, switches off every enabled behaviour under the object unless its exact type is
    // permitted or it sits on the UI layer, so UI pieces keep working, and records each one. With
    // true, switches the recorded ones back on, skipping any destroyed in the meantime.
    private void EnableComponents(bool enable)
    {
        if(!enable)
        {
            int uiLayer = LayerID.UI;
			components.Clear();
            MonoBehaviour[] behaviours = GetComponentsInChildren<MonoBehaviour>();
            foreach (MonoBehaviour component in behaviours)
            {
                if (!PERMITED_TYPES.Contains(component.GetType()))
                {
                    if (component.gameObject.layer != uiLayer)
                    {
                        if(component.enabled)
                        {
                            component.enabled = false;
                            components.Add(component);
                        }
                    }
                }
            }
        }
        else
        {
            foreach (MonoBehaviour component in components)
            {
                if(component != null)
                    component.enabled = true;
            }
        }
    }

    // Makes the next pointer begin measure a grab offset, so the object keeps its distance to the
    // pointer instead of snapping to it.
    public void SaveOffset()
    {
        mGetOffset = true;
    }

    // Public entry point: passes the item to the base class, adds the three callbacks and runs the
    // private setup.
    public void Init(AcceptButtonClicked acceptCallback, CancelButtonClicked cancelCallback, DustBinButtonClicked dustbinCallback, PlaceableObjectData data, ShopItem item, bool addDustBinButton)
    {
        base.Init(item);
        OnAcceptButtonClicked += acceptCallback;
        OnCancelButtonClicked += cancelCallback;
        OnDustBinButtonClicked += dustbinCallback;
        Init(addDustBinButton, data);
    }

    // Builds the placement session. The object's colliders are recorded as omitted and its
    // behaviours disabled before the icon and buttons are created, so those later pieces are
    // neither switched off nor in the omitted list.
    private void Init(bool addDustBinButton, PlaceableObjectData data)
    {
        GlobalGameObjects.InputMaster.RegisterInputHandler(this);
        // Paired with SetExclusiveHandler(null) in FinishDrag.
        GlobalGameObjects.InputMaster.SetExclusiveHandler(this);

        mUiCamera = GlobalGameObjects.UICamera;
        Vector3 ownScale = transform.localScale;

        bool startAtFront = true;
        mHasButtons = true;
        mClampInPastureBounds = true;
        mClampHeight = false;
        mCheckCollisions = true;
        mConsumableSpawnManager = GlobalGameObjects.ConsumablesSpawnManager;

        // Removed for the whole session; FinishDrag adds a new ModularInputHandler and points
        // every InputCollider at it.
        Destroy(GetComponent<ModularInputHandler>());
        EnableComponents(false);
        // Including inactive children, so colliders that appear later, for example after
        // randomizing, already report to this handler.
        foreach (InputCollider collider in GetComponentsInChildren<InputCollider>(true))
            collider.handler = this;

        // Keeps the object from colliding with itself in InputUpdate's overlap test.
        foreach (Collider coll in GetComponentsInChildren<Collider>(true))
            AddOmittedColliderId(coll.GetInstanceID());

        mObjectData = data;
        if (data != null)
        {
            startAtFront = data.startAtPasutreFront;
            mActivateOnRelease = data.activateOnRelease;
            // Objects placed on release get no buttons, which also skips all button layout below.
            mHasButtons = !mActivateOnRelease;
            mClampInPastureBounds = data.clampInPastureBounds;
            mClampHeight = data.clampHeight;
            mCheckCollisions = data.checkCollisions;

            if (data.renderOnTop)
            {
                SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();
                for (int i = 0; i < renderers.Length; i++)
                {
                    if (renderers[i] != null)
                    {
                        // Order 10 draws these sprites over their neighbours during the drag; this
                        // class never resets it.
                        renderers[i].sortingOrder = 10;
                    }
                }
            }
        }

        // One material instance for all buttons, at full saturation. Later reads through
        // Renderer.material give each button its own copy, so accept and randomize fade
        // independently.
        Material buttonMaterial = new Material(GlobalGameObjects.ShopItemHolder.desaturatedMaterial);
        buttonMaterial.SetFloat(ShaderID.Saturation, 1f);

        // Without placement data, the icon comes from the shop item that the handler was given.
        mIcon = (data != null ? data.GetShopItem() : mItem).SupplyIcon(LayerID.UI);

        //Find largest dimension of the icon and normalize it to 1
        Vector2 iconSize = Constant.Vector2.zero;

        mIconRenderer = mIcon.GetComponentsInChildren<SpriteRenderer>();
        // Keeps the renderer with the largest area. For sprites of 1 x 2 and 1.5 x 1.5 the areas
        // are 2 and 2.25, so iconSize becomes 1.5 x 1.5. Every sprite also gets a red tint.
        for (int i = 0; i < mIconRenderer.Length; i++)
        {
            if (mIconRenderer[i].bounds.size.x * mIconRenderer[i].bounds.size.y > iconSize.x * iconSize.y)
                iconSize = new Vector2(mIconRenderer[i].bounds.size.x, mIconRenderer[i].bounds.size.y);

            mIconRenderer[i].color = new Color(1f, 0.5f, 0.5f, 1f);
        }

        mIcon.transform.parent = transform;
        float maxComponent = Mathf.Max(iconSize.x, iconSize.y);
        // Dividing by the parent scale cancels it, and dividing by the longest side normalises the
        // icon. With ownScale 2 and maxComponent 1.4 the local scale is 0.5 * 0.35 / 1.4 = 0.125.
        // An icon that started at unit scale then spans 1.4 * 0.125 * 2 = 0.35 world units.
        mIcon.transform.localScale = new Vector3(1f / ownScale.x, 1f / ownScale.y, 1f / ownScale.z) * 0.35f * (1f / maxComponent);
        mIconDefaultScale = mIcon.transform.localScale;
        mIconScaleTimer = 1f;

        // The icon gets a collider and an InputCollider, so the object can still be grabbed while
        // the icon replaces the model.
        mIcon.AddComponent<BoxCollider>();
        InputCollider iconInputCollider = mIcon.AddComponent<InputCollider>();
        iconInputCollider.handler = this;

        // Hidden at start; InputUpdate shows it while the spot is blocked.
        mIcon.SetActive(false);
        if (mHasButtons)
        {
            // Inverse of the object scale, so the buttons keep one size whatever the object's
            // scale.
            Vector3 buttonScale = new Vector3(1f / ownScale.x, 1f / ownScale.y, 1f / ownScale.z) * 0.25f;

            mBtnAccept = BasicButton.CreateButton("Button_Accept", GlobalGameObjects.ShopItemHolder.btnAccept, OnAcceptClicked, transform, PRIORITY_INGAME_UI, true, DECAY_BAR_OFFSET_Y);
            mBtnAccept.transform.localScale = buttonScale;
            mBtnAccept.GetComponent<Renderer>().sharedMaterial = buttonMaterial;
			mBtnAccept.GetComponent<InputHandler>().SetPriority(PRIORITY_INGAME_UI);
			mDefaultButtonSize = mBtnAccept.GetComponent<Renderer>().bounds.size;

            mBtnCancel = BasicButton.CreateButton("Button_Cancel", GlobalGameObjects.ShopItemHolder.btnCancel, OnCancelClicked, transform, PRIORITY_INGAME_UI, true, DECAY_BAR_OFFSET_Y);
            mBtnCancel.transform.localScale = buttonScale;
            mBtnCancel.GetComponent<Renderer>().sharedMaterial = buttonMaterial;
			mBtnCancel.GetComponent<InputHandler>().SetPriority(PRIORITY_INGAME_UI);

            // The dust bin takes precedence; randomize appears only without a dust bin and when
            // the object has a RandomizableObject.
            if (addDustBinButton)
            {
                mBtnCenter = BasicButton.CreateButton("Button_DustBin", GlobalGameObjects.ShopItemHolder.btnDustBin, OnDustBinClicked, transform, PRIORITY_INGAME_UI, true, DECAY_BAR_OFFSET_Y);
                mBtnCenter.transform.localScale = buttonScale;
                mBtnCenter.GetComponent<Renderer>().sharedMaterial = buttonMaterial;
				mBtnCenter.GetComponent<InputHandler>().SetPriority(PRIORITY_INGAME_UI);
            }
            else if(GetComponent<RandomizableObject>() != null)
            {
                mRandomizableObject = GetComponent<RandomizableObject>();
                mBtnCenter = BasicButton.CreateButton("Button_Randomize", GlobalGameObjects.ShopItemHolder.btnRandomize, OnRandomizeClicked, transform, PRIORITY_INGAME_UI, true, DECAY_BAR_OFFSET_Y);
                mBtnCenter.transform.localScale = buttonScale;
                mBtnCenter.GetComponent<Renderer>().sharedMaterial = buttonMaterial;
                mBtnCenter.GetComponent<InputHandler>().SetPriority(PRIORITY_INGAME_UI);
            }

            Vector3 originOnScreen = GlobalGameObjects.UICamera.WorldToScreenPoint(Constant.Vector3.zero);
            // The screen point of the bounds size minus the screen point of the origin gives the
            // button's extent in pixels.
            Vector3 buttonSizeOnScreen = GlobalGameObjects.UICamera.WorldToScreenPoint(mBtnAccept.GetComponent<Renderer>().bounds.size);
            mButtonWidth = buttonSizeOnScreen.x - originOnScreen.x;
            UpdateButtonPositions();
        }

        // Decoration stuff:
        var rangePrefab = AssetBundleManager.instance.GetAssetFromBundle<GameObject>("particles", "prefPlaceObjectParticle");
        // Rotated 90 degrees about x so the marker lies flat; its scale is the footprint in x and
        // y.
        mRangeObject = (GameObject.Instantiate(rangePrefab, Constant.Vector3.zero, Quaternion.Euler(90,0,0)) as GameObject);
        mRangeObject.transform.localScale = new Vector3(data.size.x, data.size.y, 1);

        mShadows = gameObject.GetComponentsInChildren<ShadowMeshGenerator>();
        // New purchases start at the pasture front or centre and are excluded from saving until
        // placed. Existing objects store their current position, which FinishDrag releases.
        if (IsFromShop())
        {
            if (startAtFront)
                PlaceAtPastureFront();
            else 
                PlaceInPastureCenter();
            
            SaveGameObjectPool save = GetComponent<SaveGameObjectPool>();
            if(save != null)
                save.save = false;
        }
        else
        {
            PlaceableObject placeableObject = GetComponent<PlaceableObject>();
            if(placeableObject != null)
                placeableObject.StoreCurrentPosition();
        }
        // Shows nearby decoration grass after the position is final; FinishDrag hides it again.
        StartCoroutine(ShowDekoGrassAtFinalPosition());
        GlobalGameObjects.PauseButtonController.DisablePauseButton();
        GlobalGameObjects.InputMaster.AddBackButtonReceiver(this);
        // Only existing objects show their decay bar; FinishDrag hides it for the same case.
        if (!IsFromShop())
        {
            DecayHandler decay = GetComponent<DecayHandler>();
            if (decay != null)
            {
                mHasDecayHandler = true;
                decay.ShowDecayBar(true);
            }
        }

        // Colliders are measured while the group is forced active; RevertState puts the previous
        // states back afterwards.
        GameObjectActivator group = new GameObjectActivator(gameObject);
        group.SetState(true);

        Vector3 minBounds = Constant.Vector3.zero;
        Vector3 maxBounds = Constant.Vector3.zero;
        Vector3 center = Constant.Vector3.zero;
        Helper.CalculateCombinedBoundsForColliders(GetComponentsInChildren<Collider>(true), transform.position, ref minBounds, ref maxBounds, ref center);
        Vector3 realSize = maxBounds - minBounds;
        // Overlay radius: half the larger horizontal or vertical extent plus 0.2. Bounds 2 wide
        // and 1 high give 2 * 0.5 + 0.2 = 1.2 world units.
        float maxSize = Mathf.Max(realSize.x, realSize.y) * 0.5f + 0.2f;

        mButtonPositionY = Mathf.Max(maxBounds.y, 0.5f);
        // Measured at the front edge depth so the size conversion below has a fixed reference.
        Vector3 position = new Vector3(transform.position.x, transform.position.y, GlobalGameObjects.WorldConstraints.worldMin.y);
        Vector3 beginScreenPosition = Camera.main.WorldToScreenPoint(position);
        Vector3 endScreenPosition = Camera.main.WorldToScreenPoint(position + new Vector3(0f, maxSize, 0f));

        beginScreenPosition = GlobalGameObjects.UICamera.ScreenToWorldPoint(beginScreenPosition);
        endScreenPosition = GlobalGameObjects.UICamera.ScreenToWorldPoint(endScreenPosition);
        // The radius is projected through the main camera and read back through the UI camera,
        // which turns it into a vertical span in UI world units.
        maxSize = endScreenPosition.y - beginScreenPosition.y;

        mOverlay = Hole.Create(64, maxSize, maxSize + 0.05f, 10f, Constant.Color.black, ShopItemHolder.GetInstance().moveObjectOverlayMaterial).gameObject;
        mOverlay.layer = LayerID.UI;
        // The wobble runs until StopAllCoroutines in FinishDrag.
        StartCoroutine(OverlayWobble(Constant.Vector3.one, Constant.Vector3.one * 1.1f, center.y));

        group.RevertState();

        GlobalGameObjects.ScreenshotDisplay.DisableButton();

        // Unsubscribed in FinishDrag.
        GlobalGameObjects.StateHandler.OnStateChanged += OnGameStateChanged;

    }

    // Endless loop. Each frame it places the overlay over the object, raised by heightOffset, at
    // UI depth 2.25, shrinks it with depth in the pasture, and pulses its scale.
    IEnumerator OverlayWobble(Vector3 startScale, Vector3 targetScale, float heightOffset)
    {
        float t = 0f;
        float min = GlobalGameObjects.WorldConstraints.worldMin.y + 0.5f;
        float max = GlobalGameObjects.WorldConstraints.worldMax.y - 0.5f;
        while (true)
        {
            t += Time.deltaTime;

            Vector3 position = Camera.main.WorldToScreenPoint(transform.position + new Vector3(0f, heightOffset, 0f));
            position.z = 2.25f;
            mOverlay.transform.position = GlobalGameObjects.UICamera.ScreenToWorldPoint(position);

            // At the front edge (z = min) sine is 0, so the factor is 0.975. At the back edge (z =
            // max) sine is 1, so the factor is 0.625. Objects farther back get a smaller overlay.
            float scaleByPosition = Mathf.Lerp(0.625f, 0.975f, 1f - Mathf.Sin((Mathf.PI / 2f) * ((transform.position.z - min) / (max - min))));
            // Sin(t * PI) * 0.5 + 0.5 swings from 0 to 1 and back every 2 seconds, so the scale
            // pulses between 1x and 1.1x of the depth factor.
            mOverlay.transform.localScale = Vector3.Lerp(startScale * scaleByPosition, targetScale * scaleByPosition, Mathf.Sin(t * Mathf.PI) * 0.5f + 0.5f);

            yield return null;
        }
    }
    
    // Waiting to the end of the frame lets CreateObject's screen placement, made after Init, take
    // effect before grass is shown around the final spot.
    private IEnumerator ShowDekoGrassAtFinalPosition()
    {
        yield return new WaitForEndOfFrame();
        HandleGrassInRange(true);
    }

    protected override void MouseBegin(int button)
    {
        // Only begins after the first one, or after SaveOffset, keep the grab offset.
        if(mGetOffset)
        {
            mInputOffset = Input.mousePosition - Camera.main.WorldToScreenPoint(transform.position);
        }
        mGetOffset = true;
        mInputStart = Input.mousePosition;
        mDelta = Constant.Vector3.zero;
        base.MouseBegin(button);
    }

    protected override void MouseUpdate(int button, Vector3 delta)
    {
        mDelta = delta;
        // The grab offset is removed before projecting, so the object moves with the pointer
        // instead of jumping under it.
        InputUpdate(Input.mousePosition - mInputOffset);
    }

    protected override void TouchBegin(int fingerId)
    {
        if(mGetOffset)
        {
            // The touch matching fingerId is looked up and overwrites this initial value.
            Touch touch = Input.touches[0];
            Helper.GetTouchByFingerId(fingerId, out touch);
            mInputOffset = new Vector3(touch.position.x, touch.position.y, 0f) - Camera.main.WorldToScreenPoint(transform.position);
            // mInputStart is set here only when an offset is taken, unlike the mouse path, which
            // sets it on every begin.
            mInputStart = (Vector3)touch.position;
        }
        mGetOffset = true;
        mDelta = Constant.Vector3.zero;
        base.TouchBegin(fingerId);
    }

    protected override void TouchUpdate(int fingerId, Vector3 movement, Touch touch)
    {
        mDelta = movement;
        InputUpdate(new Vector3(touch.position.x, touch.position.y, 0f) - mInputOffset);
    }

    protected override void InputBegin()
    {
        // Edge scrolling is active while a pointer is held; InputEnd turns it off, and gamepad
        // updates set it by cursor position.
        mScrollCamera = true;
    }

    // Projects the screen point to the pasture, lifts the result to ground height, and decides
    // whether the spot is usable. Usable means inside the side margins and not overlapping
    // anything but consumables. The result drives the icon swap, button saturation and consumable
    // shading. The gamepad, pointer and LateUpdate paths all end here.
    protected override void InputUpdate(Vector3 screenPosition, Vector3? movement = null)
    {
		WorldConstraints bounds = GlobalGameObjects.WorldConstraints;

        Vector3 newPos = GetTargetPosition(screenPosition);
        if(movement.HasValue)
        {
            // With almost no horizontal movement, x stays at its current value whenever either
            // depth comparison holds.
            if(Mathf.Abs(movement.Value.x) < 0.01f)
            {
                if(Mathf.Abs(newPos.z) - Mathf.Abs(bounds.worldMin.y) < 0.01f || Mathf.Abs(newPos.z) - Mathf.Abs(bounds.worldMax.y) < 0.01f)
                {
                    newPos.x = transform.position.x;
                }
            }
        }

        Vector3 groundPos = newPos;
        groundPos.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(groundPos);
        // The object never sinks below the terrain at its target spot.
        newPos.y = Math.Max(newPos.y, groundPos.y);
        Vector3 offset = Constant.Vector3.zero;

        if (mObjectData != null)
            offset = mObjectData.offset;

        mRangeObject.transform.position = groundPos + Vector3.up * 0.05f + offset;

        // Reset to usable each call; any failing check below clears it again.
        mCanBeUsed = true;
        if (mClampHeight)
        {
            transform.position = groundPos;
        }
        else
        {
            transform.position = newPos;
            // Within 1 unit of either side bound the object may be shown there, but it cannot be
            // placed.
            if(newPos.x < GlobalGameObjects.WorldConstraints.worldMin.x + 1f || newPos.x > GlobalGameObjects.WorldConstraints.worldMax.x - 1f)
                mCanBeUsed = false;
        }
        // Without pasture clamping GetTargetPosition leaves x free, so the same 1-unit side margin
        // decides usability here.
        if (!mClampInPastureBounds)
        {
            float size = 1f;
            if (newPos.x < GlobalGameObjects.WorldConstraints.worldMin.x + size || newPos.x > GlobalGameObjects.WorldConstraints.worldMax.x - size)
                mCanBeUsed = false;
        }

        bool collision = false;

        // Search radius: the larger footprint side, or the larger horizontal extent of the
        // object's own collider, otherwise 1.
        float sizeMax = 1f;
        if(mCheckCollisions)
        {
            sizeMax = Mathf.Max(mObjectData.size.x, mObjectData.size.y);
        }
        else
        {
            Collider ownCollider = GetComponent<Collider>();
            if (ownCollider != null)
                sizeMax = Mathf.Max(ownCollider.bounds.extents.x, ownCollider.bounds.extents.z);
        }

        mHandledConsumables.Clear();
        // The sphere only gathers candidates; each one is then tested against the footprint
        // rectangle below.
        Collider[] colliders = Physics.OverlapSphere(groundPos + offset,
                                                        sizeMax,
                                                        LayerMask.GetMask("CollideWithSheep", "Items", "CollisionObject3D"));

        foreach (Collider coll in colliders)
        {
            if (coll == null)
                continue;

            if (coll == GetComponent<Collider>())
                continue;

            if (coll.CompareTag("Sheep"))
                continue;

            int colliderId = coll.GetInstanceID();
            if (mOmittedColliderIds.Contains(colliderId))
                continue;

            // The footprint is doubled on both axes, so size acts as half-extents. Only x and z
            // are compared, and the y size of 1 is ignored.
            if (CheckBoundCollision(transform.position + mObjectData.offset, new Vector3(mObjectData.size.x * 2, 1, mObjectData.size.y * 2), coll.transform.position, coll.bounds.size))
            {
                // Layer bit test: only the CollisionObject3D and CollideWithSheep layers count as
                // a blocking collision here.
                if ((((1 << coll.gameObject.layer) & (LayerMask.GetMask("CollisionObject3D", "CollideWithSheep"))) > 0))
                {
                    collision = true;
                }

                // Consumables are found directly or through an ItemCollider whose item derives
                // from Consumable.
                Consumable consumable = coll.GetComponent<Consumable>();
                if (consumable == null)
                {
                    ItemCollider itemCollider = coll.GetComponent<ItemCollider>();
                    if (itemCollider != null)
                    {
                        if(itemCollider.item != null && itemCollider.item.GetType().IsSubclassOf(typeof(Consumable)))
                            consumable = (Consumable)(object)itemCollider.item;
                    }
                }
                if (consumable != null)
                {
                    if (mCheckCollisions)
                    {
                        // Each consumable is shaded once, when it enters the footprint, and it is
                        // recorded as handled every call.
                        if (!mConsumablesInRange.Contains(consumable))
                        {
                            mConsumablesInRange.Add(consumable);
                            ColorizableObject[] colorizables = coll.GetComponentsInChildren<ColorizableObject>();
                            for (int i = 0; i < colorizables.Length; i++)
                            {
                                colorizables[i].SetShadow(gameObject, Constant.Color.white * 0.5f, 1.0f);
                                colorizables[i].UpdateColor(true);
                            }
                        }
                        mHandledConsumables.Add(consumable);
                    }
                }
                else
                {
                    // Any overlapping non-consumable makes the spot unusable.
                    mCanBeUsed = false;
                }

            }
        }
        // An unusable spot is handled like a collision, so the icon is shown for margin violations
        // too.
        if(!mCanBeUsed)
        {
            collision = true;
        }
        // Walks backwards so RemoveAt does not skip entries; consumables missing from this call
        // are unshaded and dropped.
        for (int i = mConsumablesInRange.Count - 1; i >= 0; i--)
        {
            if (!mHandledConsumables.Contains(mConsumablesInRange[i]))
            {
                if (mConsumablesInRange[i] != null)
                {
                    ColorizableObject[] colorizables = mConsumablesInRange[i].GetComponentsInChildren<ColorizableObject>();
                    for (int j = 0; j < colorizables.Length; j++)
                    {
                        colorizables[j].SetShadow(gameObject, Constant.Color.white, 0.0f);
                        colorizables[j].UpdateColor(true);
                    }
                }
                mConsumablesInRange.RemoveAt(i);
            }
        }

        // Blocked: the model gives way to the icon. The randomize button greys out over 0.1 s. At
        // 60 fps one frame removes 0.0167 / 0.1 = 0.167 saturation.
        if (collision)
        {
            if (HasRandomizeButton())
            {
                float saturation = mBtnCenter.GetComponent<Renderer>().material.GetFloat(ShaderID.Saturation);
                saturation = Mathf.Max(0, saturation - Time.deltaTime / DECAY_BAR_OFFSET_Y);
                mBtnCenter.GetComponent<Renderer>().material.SetFloat(ShaderID.Saturation, saturation);
            }
            // The model and icon are swapped only on the first blocked call, so the children list
            // is not filled twice.
            if (!mIcon.activeSelf)
            {
                for (int i = 0; i < transform.childCount; i++)
                {
                    GameObject child = transform.GetChild(i).gameObject;
                    // UI-layer children, such as the buttons and icon, stay visible.
                    if (child.layer != LayerID.UI && child.activeSelf)
                    {
                        child.SetActive(false);
                        mDisabledChildren.Add(child);
                    }
                }

                mIcon.SetActive(true);
                EnableShadows(false);

                if (mOverlay != null)
                    mOverlay.SetActive(true);
            }
        }
        else
        {
            if (HasRandomizeButton())
            {
                float saturation = mBtnCenter.GetComponent<Renderer>().material.GetFloat(ShaderID.Saturation);
                saturation = Mathf.Min(1, saturation + Time.deltaTime / DECAY_BAR_OFFSET_Y);
                mBtnCenter.GetComponent<Renderer>().material.SetFloat(ShaderID.Saturation, saturation);
            }
            // Swaps back only once: the hidden children are restored, the list is emptied, and
            // shadows return.
            if (mIcon.activeSelf)
            {
                for (int i = 0; i < mDisabledChildren.Count; i++)
                {
                    mDisabledChildren[i].SetActive(true);
                }
                mDisabledChildren.Clear();

                mIcon.SetActive(false);
                EnableShadows(true);
            }
        }

        mIconScaleTimer = Mathf.Clamp01(mIconScaleTimer + RealTimesystem.RealDeltaTime * 4f);
        // Sin(PI * timer) is 0 at both ends, so the icon keeps its default scale except during the
        // pulse, which peaks at 1.2x when the timer reaches 0.5.
        mIcon.transform.localScale = Vector3.Lerp(mIconDefaultScale, mIconDefaultScale * 1.2f, Mathf.Sin(mIconScaleTimer * Mathf.PI));

        if (mIcon.activeSelf)
        {
            // Lerp at 0.8 gives 0.2 * |sin| + 0.24, so the green and blue channels flicker between
            // 0.24 and 0.44 while red stays 1.
            float tint = Mathf.Lerp(Mathf.Abs(Mathf.Sin(Time.timeSinceLevelLoad * Mathf.PI)), 0.3f, 0.8f);
            Color iconColor = new Color(1f, tint, tint, 1f);
            for (int i = 0; i < mIconRenderer.Length; i++)
            {
                mIconRenderer[i].color = iconColor;
            }
        }

        // The accept button fades to grey over 0.1 s while the spot is unusable and back to full
        // colour once it is usable.
        if (mHasButtons)
        {
            float saturation = mBtnAccept.GetComponent<Renderer>().material.GetFloat(ShaderID.Saturation);
            if (mCanBeUsed)
                saturation = Mathf.Min(1, saturation + Time.deltaTime / DECAY_BAR_OFFSET_Y);
            else
                saturation = Mathf.Max(0, saturation - Time.deltaTime / DECAY_BAR_OFFSET_Y);
            mBtnAccept.GetComponent<Renderer>().material.SetFloat(ShaderID.Saturation, saturation);
        }

        if (mScrollCamera)
            ApplyCameraScrolling(screenPosition, mInputStart, scrollUpwards : true, zoomOutAtBottomEdge : true);

        // Stored for LateUpdate's movement and edge checks.
        mLastScreenPosition = Camera.main.WorldToScreenPoint(transform.position);
        // Collider bounds change when the object moves or switches to the icon, so they are
        // recomputed on every call.
        RecalculateColliderSize();
    }

    private void EnableShadows(bool enable)
    {
        for (int i = 0; i < mShadows.Length; i++)
            mShadows[i].SetEnabled(enable);
    }

    // Axis-aligned rectangles in the x/z plane, centred on the positions; y is ignored. Because
    // the comparisons are strict, rectangles whose edges just touch count as overlapping.
    private bool CheckBoundCollision(Vector3 positionA, Vector3 sizeA, Vector3 positionB, Vector3 sizeB)
    {
		if (positionA.x + (sizeA.x * 0.5f) < positionB.x - (sizeB.x * 0.5f))
			return false;
		if (positionA.x - (sizeA.x * 0.5f) > positionB.x + (sizeB.x * 0.5f))
			return false;
		if (positionA.z + (sizeA.z * 0.5f) < positionB.z - (sizeB.z * 0.5f))
			return false;
		if (positionA.z - (sizeA.z * 0.5f) > positionB.z + (sizeB.z * 0.5f))
			return false;

        return true;
    }

    protected override void LateUpdate()
    {
		Vector3 screenPosition = Camera.main.WorldToScreenPoint(transform.position);
        Vector3 movement = screenPosition - mLastScreenPosition;

        // Only while no touch, mouse or controller input is claimed: the object keeps being
        // validated and nudged out from under the shop panel.
        if (mClaimedTouches.Count == 0 && mClaimedMouseInputs.Count == 0 && mClaimedControllerInput.Count == 0)
        {
			float objectSize = mObjectData != null ? mObjectData.size.x : 1f;
			Vector3 leftScreen = Camera.main.WorldToScreenPoint(transform.position - new Vector3(objectSize, 0, 0));
			Vector3 rightScreen = Camera.main.WorldToScreenPoint(transform.position + new Vector3(objectSize, 0, 0));

			float shopWidth = GlobalGameObjects.ShopHud.GetCurrentWidth();

			// The left extent is under the shop panel and the object is moving left, so the last
			// accepted screen position is reused and the leftward move is held back.
			if (leftScreen.x < shopWidth && movement.x < 0f)
			{
				InputUpdate(mLastScreenPosition);
			}
			else if (leftScreen.x < shopWidth)
			{
				float halfWidth = rightScreen.x - screenPosition.x;
				// Pushes the object right so that its left extent lines up with the shop width;
				// halfWidth is its half width on screen.
				mLastScreenPosition.x = shopWidth + halfWidth;
				InputUpdate(mLastScreenPosition);
			}
			else if (rightScreen.x > Screen.width && movement.x > 0)
			{
				InputUpdate(mLastScreenPosition);
			}
			else
			{
				// Otherwise the object's current screen position is accepted and revalidated.
				mLastScreenPosition = screenPosition;
				InputUpdate(mLastScreenPosition);
			}
        }
        // Buttons and shadows follow the object every frame, whether or not input is claimed.
        UpdateButtonPositions();
        if (mShadows != null && mShadows.Length > 0)
        {
            for (int i = 0; i < mShadows.Length; i++)
                mShadows[i].UpdatePosition();
        }
    }

    protected override void InputEnd()
    {
        mScrollCamera = false;
        // Objects without buttons are settled on release. A usable shop item is dropped to ground
        // height and activated, and FinishDrag runs after ItemPlaceable reports back. Anything
        // else simply ends the drag.
        if (mActivateOnRelease)
        {
            if (IsFromShop() && mCanBeUsed)
            {
                Vector3 pos = transform.position;
                pos.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(pos);
                transform.position = pos;
                ItemPlaceable placeable = mItem as ItemPlaceable;
				if(placeable != null)
				{
					placeable.ActivateItem(this, FinishDrag, FinishDrag);
				}
				else
				{
					mItem.ActivateItem(this);
					FinishDrag();
				}
            }
            else
            {
                FinishDrag();
            }
        }
    }

    protected override void GamePadBegin(int index)
    {
        // The gamepad has no pointer of its own, so the scroll origin is the object's current
        // screen position.
        mInputStart = Camera.main.WorldToScreenPoint(transform.position);
        mDelta = Constant.Vector3.zero;
        base.GamePadBegin(index);
    }

    protected override void GamePadUpdate(GamePadDevice gamePad, Vector3 movement)
    {
        mDelta = movement;
        
        // Movement is handled by the base class before the buttons are read.
        base.GamePadUpdate(gamePad, movement);
        
        if (gamePad.GetButtonDown(GamePadButton.kButtonA))
        {
            OnAcceptClicked();
        }

        // X works as back only when no centre button exists, which keeps it apart from the centre
        // action.
        if (gamePad.GetButtonDown(GamePadButton.kButtonX) && HasShopButton())
            OnBackButtonPressed();

        // Upper shoulder press, or the frame the right trigger crosses the threshold, fires the
        // centre button: dust bin if present, otherwise randomize.
        if (gamePad.GetButtonDown(GamePadButton.kButtonRightShoulderUpper) ||
            (!mRightTriggerWasPressed && Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderRight)) > Config.AxisPressedRatio))
        {
            if (mBtnCenter != null)
            {
                if (HasDustBinButton())
                { 
                    OnDustBinClicked();
                }
                else
                {
                    OnRandomizeClicked();
                }
            }
        }

        mRightTriggerWasPressed = (Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderRight)) > Config.AxisPressedRatio);

        // Check if the controller is moved towards the edge of the display
		mScrollCamera = mCameraController.PointIsCloseToScreenEdge(gamePad.GetCursorScreenPosition());
    }

    protected override bool AllowResourceShopToBeOpened()
    {
        return true;
    }

    public override bool AllowScreenshot()
    {
        return false;
    }

    // Turns a screen point into a pasture position. The point is clamped to the screen, with y at
    // least 5 pixels, and cast against the Terrain layer up to 100 units. If nothing is hit, or
    // the hit lies past 1 unit before the back bound, the ray is cut with the plane z = back bound
    // - 1. The result is then clamped to the pasture and the screen.
    public override Vector3 GetTargetPosition(Vector3 screenPosition)
    {
        screenPosition.x = Mathf.Clamp(screenPosition.x, 0f, Screen.width);
        screenPosition.y = Mathf.Clamp(screenPosition.y, 5f, Screen.height);

        Vector3 pos = Constant.Vector3.zero;
        Ray ray = Camera.main.ScreenPointToRay(screenPosition);
        RaycastHit hit;
		// World constraints are 2D: their y component holds world z.
		Vector2 boundMin = GlobalGameObjects.WorldConstraints.worldMin;
		Vector2 boundMax = GlobalGameObjects.WorldConstraints.worldMax;

        bool terrainRaycast = Physics.Raycast(ray, out hit, 100f, LayerMask.GetMask("Terrain"));

        if (terrainRaycast && hit.point.z < GlobalGameObjects.WorldConstraints.worldMax.y - 1f)
        {
            pos = hit.point;
        }
        else
        {
            float z = boundMax.y - 1f;
            // Ray-plane intersection. With ray origin z = -10, direction z = 0.5 and a back bound
            // of 10, the plane is z = 9 and scale = (9 + 10) / 0.5 = 38.
            float scale = (z - ray.origin.z) / ray.direction.z;
            pos = ray.origin + scale * ray.direction;
        }

        float size = 1f;
        if (mClampInPastureBounds)
            pos.x = Mathf.Clamp(pos.x, boundMin.x + size, boundMax.x - size);
        if (mClampHeight)
            pos.z = Math.Min(pos.z, boundMax.y);

        // Never in front of the front bound.
        pos.z = Mathf.Max(pos.z, boundMin.y);

        if(pos.z < boundMin.y || pos.z > boundMax.y)
        {
            if(Mathf.Abs(mDelta.x) < DECAY_BAR_OFFSET_Y)
            {
                pos.x = transform.position.x;
            }
        }

        // Final clamp so the object stays within the visible screen horizontally.
        pos = ClampInScreenBounds(pos, clampHorizontal : true);
        return pos;
    }

    // Lays out the icon and buttons in UI camera space. In icon mode the icon sits over the object
    // at UI depth 2 with the buttons above it. Otherwise buttons float above mButtonPositionY.
    // Three buttons are spaced 1.1 button widths apart; two sit 0.55 widths either side of centre.
    private void UpdateButtonPositions()
    {
        float z = 2f;
        if (mIcon.activeSelf)
        {
            // Computed but not used by the layout below.
            float heightForUi = Mathf.Max(maxColliderDimensions.y, 0.5f);
            Vector3 screenPoint = Camera.main.WorldToScreenPoint(transform.position);
            mIcon.transform.position = mUiCamera.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, z));
            if (mHasButtons)
            {
                float widthForUi = mDefaultButtonSize.x;
                // Button row height above the icon: icon half-height, half a button, and 0.075
                // spacing.
                float heightForBars = mIcon.GetComponent<Renderer>().bounds.extents.y + mDefaultButtonSize.y * 0.5f + 0.075f;
                if (mHasDecayHandler)
                {
                    heightForBars += DECAY_BAR_OFFSET_Y;
                }

                if (mBtnCenter != null)
                {
                    // With three buttons the icon moves up its full half-height plus 0.025; with
                    // two it moves up 0.9 of it.
                    mIcon.transform.position += new Vector3(0f, mIcon.GetComponent<Renderer>().bounds.extents.y + 0.025f, 0f);
                    mBtnAccept.transform.position = mIcon.transform.position + new Vector3(widthForUi * 1.1f, heightForBars, 0f);
                    mBtnCenter.transform.position = mIcon.transform.position + new Vector3(0f, heightForBars, 0f);
                    mBtnCancel.transform.position = mIcon.transform.position + new Vector3(-widthForUi * 1.1f, heightForBars, 0f);
                }
                else
                {
                    mIcon.transform.position += new Vector3(0f, mIcon.GetComponent<Renderer>().bounds.extents.y*0.9f, 0f);
                    mBtnAccept.transform.position = mIcon.transform.position + new Vector3(widthForUi * 0.55f, heightForBars, 0f);
                    mBtnCancel.transform.position = mIcon.transform.position + new Vector3(-widthForUi * 0.55f, heightForBars, 0f);
                }
            }
        }
        else if (mHasButtons)
        {
            Vector3 buttonScreenPos = Camera.main.WorldToScreenPoint(transform.position + Vector3.up * mButtonPositionY);
            buttonScreenPos.z = 0f;
            // Lift in UI world units: 0.6 of a button height, the object's buttonOffset, and 0.05.
            Vector3 bias = new Vector3(0f, mDefaultButtonSize.y * 0.6f + mObjectData.buttonOffset + 0.05f, 0f);


            

            if (mBtnCenter != null)
            {
                // The horizontal spread is applied in pixels before conversion, so it matches the
                // measured button width at any camera zoom.
                mBtnAccept.transform.position = mUiCamera.ScreenToWorldPoint(buttonScreenPos + new Vector3(mButtonWidth * 1.1f, 0f, z)) + bias;
                mBtnCenter.transform.position = mUiCamera.ScreenToWorldPoint(buttonScreenPos + new Vector3(0f, 0f, z)) + bias;
                mBtnCancel.transform.position = mUiCamera.ScreenToWorldPoint(buttonScreenPos + new Vector3(-mButtonWidth * 1.1f, 0f, z)) + bias;
            }
            else
            {
                mBtnAccept.transform.position = mUiCamera.ScreenToWorldPoint(buttonScreenPos + new Vector3(mButtonWidth * 0.55f, 0f, z)) + bias;
                mBtnCancel.transform.position = mUiCamera.ScreenToWorldPoint(buttonScreenPos + new Vector3(-mButtonWidth * 0.55f, 0f, z)) + bias;

            }
        }
    }

    // Refreshes the layout first so the icon position used for the bar is current; in icon mode
    // the bar sits just above the icon.
    public override Vector3 GetPositionForDecayBar()
    {
        UpdateButtonPositions();

        if (mIcon.activeSelf)
        {
            return mIcon.transform.position + new Vector3(0f, mIcon.GetComponent<Renderer>().bounds.extents.y + DECAY_BAR_OFFSET_Y, 0f);
        }

        return base.GetPositionForDecayBar();
    }

    // Lets only the first press in a frame through. A gamepad A press and a touch on the accept
    // button in the same frame thus confirm once.
    private bool CheckAndUpdateValidInput()
    {
        if(mLastFrameWithButtonPress < Time.frameCount)
        {
            mLastFrameWithButtonPress = Time.frameCount;
            return true;
        }
        return false;
    }

    private void OnAcceptClicked()
    {
        // A refused confirm, for an unusable spot or an open popup, only pulses the icon.
        if(!mCanBeUsed || GlobalGameObjects.PopupManager.IsPopupOpen())
        {
            mIconScaleTimer = 0f;
            return;
        }
        if(!CheckAndUpdateValidInput())
        {
            return;
        }
        
        // Purchases must be activated by their item first. ItemPlaceable reports back to OnSuccess
        // or OnCancelClicked; other items are activated directly.
        if (IsFromShop())
        {
            ItemPlaceable placeable = mItem as ItemPlaceable;
            if(placeable != null)
            {
                placeable.ActivateItem(this, OnSuccess, OnCancelClicked);
            }
            else
            {
                mItem.ActivateItem(this);
            }
        }
        else
        {
            OnSuccess();
        }
    }

    // Completes a confirmed placement: notifies the listener, replaces covered consumables,
    // finishes tutorials for moved objects, and pools purchased objects.
    private void OnSuccess()
    {
        if (OnAcceptButtonClicked != null)
        {
            OnAcceptButtonClicked.Invoke(this);
        }

        if (mCheckCollisions)
        {
            // Each covered consumable gets a replacement nearby before it is pooled and removed,
            // so the pasture keeps its consumable count.
            for (int i = mConsumablesInRange.Count - 1; i >= 0; i--)
            {
                SpawnConsumableClose(mConsumablesInRange[i]);
                // Remove if it is a poolable...
                ObjectPool.GetInstance().TryToPoolObject(mConsumablesInRange[i].gameObject, true);
                mConsumablesInRange.RemoveAt(i);
            }
        }

        // Only moving an existing object completes the move tutorial; scarecrow, parrot and stake
        // props also finish their treasure hunt steps.
        if (!IsFromShop())
        {
	        TutorialSystem.GetInstance().FinishTutorial<TutorialMoveObjects>(0, false, transform.position + Checkmark.OFFSET_SHEEP, null);
        
            var prop = GetComponentInChildren<Prop>();
            if(prop != null)
            {
                switch(prop.poolType)
                {
                    case ObjectPool.ObjectType.kPropScarecrow:
                        TutorialSystem.GetInstance().FinishTutorial<AdventureTreasureHuntScarecrow>(0, false, transform.position + Checkmark.OFFSET_SHEEP * 2f, gameObject);
                        break;
                    case ObjectPool.ObjectType.kPropParrot:
                        TutorialSystem.GetInstance().FinishTutorial<AdventureTreasureHuntParrot>(0, false, transform.position + Checkmark.OFFSET_SHEEP * 2f, gameObject);
                        break;
                    case ObjectPool.ObjectType.kPropStake:
                        TutorialSystem.GetInstance().FinishTutorial<AdventureTreasureHuntStake>(0, false, transform.position + Checkmark.OFFSET_SHEEP * 2f, gameObject);
                        break;
                }
            
            }
        }
        else
        {
            // The purchased preview object goes back to the pool.
            ObjectPool.GetInstance().PoolObject(gameObject, mItem.poolType, mItem.poolVariation);
            mIsPooled = true;
        }

        FinishDrag();
    }

    // Picks the consumable kind by its factors, first match wins. Poison above 0 means mushrooms.
    // Health with negative poison means herbs. Food with love means flowers, food with mood means
    // clovers, and food alone means grass. Anything else spawns nothing.
    protected void SpawnConsumableClose(Consumable c)
    {
        if (c.poisonFactor > 0f)
            mConsumableSpawnManager.SpawnAtClosePosition(ref mConsumableSpawnManager.mushrooms, c.transform.position, false);
        else if (c.healthFactor > 0f && c.poisonFactor < 0f)
            mConsumableSpawnManager.SpawnAtClosePosition(ref mConsumableSpawnManager.herbs, c.transform.position, false);
        else if (c.foodFactor > 0f && c.loveFactor > 0f)
            mConsumableSpawnManager.SpawnAtClosePosition(ref mConsumableSpawnManager.flowers, c.transform.position, false);
        else if (c.foodFactor > 0f && c.moodFactor > 0f)
            mConsumableSpawnManager.SpawnAtClosePosition(ref mConsumableSpawnManager.clovers, c.transform.position, false);
        else if (c.foodFactor > 0f)
            mConsumableSpawnManager.SpawnAtClosePosition(ref mConsumableSpawnManager.grass, c.transform.position, false);
    }

    private void OnCancelClicked()
    {
        if(!CheckAndUpdateValidInput())
        {
            return;
        }
        ResetGamepadCursor();
        
        // check if we are the placing object right now
        ItemSelectionInputHandler handler = GlobalGameObjects.ShopHud.GetCurrentItemSelectionInputHandler();
        // If the shop is placing this very object, its placing reference is cleared and gamepad
        // input goes back to the shop's handler.
        if(handler != null && handler.GetPlacedProp() == this.gameObject)
        {
            handler.SetPlacingGameObject(null);
            GiveInputsToHandler(GlobalGameObjects.ShopHud.GetGamePadInputHandler());
        }

        if(OnCancelButtonClicked != null)
            OnCancelButtonClicked.Invoke();

        // A pooled object is not moved to its start position.
        if(!mIsPooled)
            SetToStartPosition();

        FinishDrag();
        // A cancelled purchase goes back to the pool after the drag is finished.
        if (IsFromShop())
        {
            ObjectPool.GetInstance().PoolObject(gameObject, mItem.poolType, mItem.poolVariation);
            mIsPooled = true;
        }
    }

    // Restores the start position and ends the drag before notifying the listener; unlike cancel,
    // it has no once-per-frame check.
    private void OnDustBinClicked()
    {
        SetToStartPosition();
        FinishDrag();
        if(OnDustBinButtonClicked != null)
            OnDustBinButtonClicked.Invoke();
    }

    private void OnRandomizeClicked()
    {
        // Randomizing is ignored while the spot is blocked and the icon is shown.
        if (mIcon.activeSelf)
            return;

        mRandomizableObject.ActivateNextObject();
        // The newly active variant has its own shadows, so the array is fetched again.
        mShadows = GetComponentsInChildren<ShadowMeshGenerator>();
        RecalculateColliderSize();

    }

    private void OnGameStateChanged(StateHandler.State previous, StateHandler.State current)
    {
        // An environment change cancels placement.
        if(current == StateHandler.State.EnvironmentChange)
        {
            OnCancelClicked();
        }
    }

    private void ResetGamepadCursor()
    {
        int playerIndex = GetClaimedGamepadIndex();
        if (playerIndex >= 0)
        {
            // Puts the gamepad cursor back over the object: over the icon, or over the centre of
            // the model's colliders.
            Vector3 colliderOffset = mIcon.activeSelf ? Constant.Vector3.zero : averageColliderCenter;
			GamePadController.GetGamePad(playerIndex).SetCursorScreenPosition( Camera.main.WorldToScreenPoint(transform.position + colliderOffset), true);
        }
    }

    // Ends the session in order: overlay and coroutines are stopped, and shading and exclusive
    // input are released. Hidden children, behaviours, the modular handler and collider routing
    // are restored, then range, saving, stored position, shadows, grass and inputs are cleaned up.
    // Destroy(this) comes last, so every step still has this component's state.
    private void FinishDrag()
    {
        ResetGamepadCursor();
        currentlyPlaced = null;
        StopAllCoroutines();
        if (mOverlay != null)
            Destroy(mOverlay);
        GlobalGameObjects.PauseButtonController.EnablePauseButton();
        GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(this);

        if (mCheckCollisions)
        {
            for (int i = mConsumablesInRange.Count - 1; i >= 0; i--)
            {
                ColorizableObject[] colorizables = mConsumablesInRange[i].GetComponentsInChildren<ColorizableObject>();
                for (int j = 0; j < colorizables.Length; j++)
                {
                    colorizables[j].SetShadow(gameObject, Constant.Color.white, 0.0f);
                    colorizables[j].UpdateColor(true);
                }
                mConsumablesInRange.RemoveAt(i);
            }
        }

        GlobalGameObjects.InputMaster.SetExclusiveHandler(null);

        // The hidden children are reactivated; the list is not cleared, but this component is
        // destroyed at the end.
        if (mDisabledChildren.Count > 0)
        {
            for (int i = 0; i < mDisabledChildren.Count; i++)
            {
                mDisabledChildren[i].SetActive(true);
            }
        }
        ModularInputHandler inputHandler = gameObject.AddComponent<ModularInputHandler>();
        // we need this!! else inputHandler would not know anything about its own components -.- check needs to be done because
        // removing a placeable prop component will also remove the modular input handler...
        EnableComponents(true);
        inputHandler.FindInputModules();

        // Existing objects hide the decay bar that Init showed.
        if (!IsFromShop())
        {
            DecayHandler decay = GetComponent<DecayHandler>();
            if (decay != null)
            {
                decay.HideDecayBar(true);
            }
        }

        // Input on the object's colliders now reaches the modular handler again.
        foreach (InputCollider collider in GetComponentsInChildren<InputCollider>(true))
            collider.handler = inputHandler;

        if (mRangeObject != null)
            Destroy(mRangeObject);

        SaveGameObjectPool save = GetComponent<SaveGameObjectPool>();
        // Saving is turned back on only if the pool lists the object as in the pasture.
        if (save != null && ObjectPool.GetInstance().GetObjectsInPasture(save.type).Contains(gameObject))
            save.save = true;

        PlaceableObject placeableObject = GetComponent<PlaceableObject>();
        if(placeableObject != null)
            placeableObject.ReleaseStoredPosition();

        GlobalGameObjects.ScreenshotDisplay.EnableButton();

        EnableShadows(true);
        HandleGrassInRange(false);
        ReleaseAllInputs();

        GlobalGameObjects.StateHandler.OnStateChanged -= OnGameStateChanged;
        Destroy(this);
    }

    // Adds an instance id that the overlap test in InputUpdate will skip.
    public void AddOmittedColliderId(int index)
    {
        mOmittedColliderIds.Add(index);
    }
    
    // Shows or hides decoration grass within a sphere sized by the larger footprint side, or
    // radius 1 without data.
    private void HandleGrassInRange(bool enable)
    {
        float size = mObjectData != null ? Mathf.Max(mObjectData.size.x, mObjectData.size.y) : 1f;
		Collider[] colliders = Physics.OverlapSphere(transform.position, size);

        foreach(Collider collider in colliders)
        {
            DekoGrass grass = collider.GetComponent<DekoGrass>();
            if(grass != null)
            {
                if(enable)
                {
                    grass.Show();
                }
                else
                {
                    grass.Hide();
                }
            }
        }
    }

    protected override void OnDestroy()
    {
        // During normal play the UI pieces created by Init are destroyed with this component.
        // While a scene loads only the static reference is cleared, and after quit nothing is
        // touched.
        if (!Config.applicationHasQuit && !SceneManager.isLoadingScene)
        {
            if (GlobalGameObjects.InputMaster != null)
            {
                GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(this);
            }

            if (mBtnAccept != null)
            {
                Destroy(mBtnAccept);
            }

            if (mBtnCancel != null)
            {
                Destroy(mBtnCancel);
            }

            if (mBtnCenter != null)
            {
                Destroy(mBtnCenter);
            }

            if (mIcon != null)
            {
                Destroy(mIcon);
            }
        }
        else if(!Config.applicationHasQuit && SceneManager.isLoadingScene)
        {
            currentlyPlaced = null;
        }
    }

    public void OnBackButtonPressed()
    {
        OnCancelClicked();
    }

    // The centre button counts as a dust bin when no RandomizableObject was recorded; Init records
    // one only for the randomize button.
    private bool HasDustBinButton()
    {
        return (mBtnCenter != null && mRandomizableObject == null);
    }

    private bool HasRandomizeButton()
    {
        return (mBtnCenter != null && mRandomizableObject != null);
    }

    // True when there is no centre button; only then does the gamepad X button act as back.
    private bool HasShopButton()
    {
        return mBtnCenter == null;
    }

	public int GetBackButtonPriority()
	{
		return 4;
	}

	// Cursor highlights use the UI camera while the icon, which lives in UI space, is shown.
	public override Camera GetCameraForCursorHighlights()
	{
		if(mIcon.activeSelf)
			return GlobalGameObjects.UICamera;
		return Camera.main;
	}

	// In icon mode only the icon's collider is measured; otherwise every active child collider is
	// measured. On success the current scale is recorded with the bounds.
	protected override bool CalculateColliderBounds()
	{
		bool calculated = false;

		//Colliders are recalculated when shown, hidden or moved
		//Their parent colliders should be used when showing the icon
		if( mIcon.activeSelf )
		{
			calculated = Helper.CalculateCombinedBoundsForColliders(new Collider[]{ mIcon.GetComponent<Collider>() }, transform.position, ref _minColliderDimensions, ref _maxColliderDimensions, ref _averageColliderCenter);
		}
		else
		{
			calculated = Helper.CalculateCombinedBoundsForColliders(GetComponentsInChildren<Collider>(false), transform.position, ref _minColliderDimensions, ref _maxColliderDimensions, ref _averageColliderCenter);
		}

		if(calculated)
		{
			mScaleWhenCalculatedColliderBounds = transform.localScale;
		}

		return calculated;
	}

    #region Delegates
    // The accept callback receives this handler as sender; cancel and dust bin pass nothing.
    public delegate void AcceptButtonClicked(InputHandler sender);
    public delegate void CancelButtonClicked();
    public delegate void DustBinButtonClicked();
    #endregion
}
