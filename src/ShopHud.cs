/*
 * Builds and runs a slide-in shop overlay anchored at the screen's lower-left corner, made of a
 * chest, a category selector and one item-selection handler per category. Awake spawns the chest
 * first, because the category selector, the item handlers and the UI root all hang under the
 * chest's ShopPartBandBack; the item handlers finish their Init only after save loading. OpenShop
 * and CloseShop flip shopVisible, notify listeners, realign the item root and register or remove
 * the back-button receiver. MoveShopIntoScreen slides the whole HUD off or on screen, using a
 * request counter so that several move-out callers must all release the shop. mLastCategoryIndex
 * holds the shown category and is shared by opening, closing, back handling, gamepad index memory
 * and discount badges, which are nested DiscountCarrier objects filtered by
 * HandleDiscountAnimation and animated in LateUpdate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using galrerel;
using UnityEngine;

public class ShopHud : MonoBehaviour, IBackButtonReceiver, INullableUnityObject {
    // slide duration
    private const float SHOP_SLIDE_DURATION = 0.125f;

    // Enable/Disable the group. This is being used by the GUI system.
    public bool shopVisible = false;

    protected Camera mUICamera;
    protected Mesh mMesh;
    public Material material;
    public Material lockedMaterial;
    public Material desaturatedMaterial;
    public Material chargesTextMaterial;
    public Sprite cooldownSprite;

    public Sprite cooldownBackground;

    public Sprite chargesBackground;

    // Callbacks
    public delegate void CategoryChangedCallback();

    public delegate void ShopOpenStateChangedCallback();

    /// <summary>
    /// Invoked in OpenShop and CloseShop right after shopVisible changes, so listeners already read
    /// the new value.
    /// </summary>
    public ShopHud.ShopOpenStateChangedCallback shopOpenStateChangedCallback;

    /// <summary>
    /// Uses the open-state delegate type but is raised by MoveShopIntoScreen, only when a move
    /// request actually takes effect and after mMovedOutOfScreen holds the new state.
    /// </summary>
    public ShopHud.ShopOpenStateChangedCallback shopMoved;

    // shop items
    private GameObject mChestCarrier;
    private ShopChestController mChestController;

    /// <summary>
    /// Keyed by gamepad index; UpdateCursorPosition fills it on open, ResetCursorPositions reads
    /// it, and CloseShop clears it.
    /// </summary>
    public Dictionary<int, Vector3> cursorScreenPositionBeforeOpeningShop;

    // Category selection
    private Transform mItemRootTransform;
    private GameObject mItemSelectionParent;
    private GameObject mCategorySelectionParent;

    public Material shopDescriptionMaterial;

    public CategoryChangedCallback onCategoryChanged;

    // Category selection callbacks
    private int mLastCategoryIndex = -1;

    /// <summary>
    /// Replaced in InitializeChest by a component added to the spawned chest, so any value assigned
    /// beforehand is overwritten.
    /// </summary>
    public ChestAnimationController chestAnimationController;
    public Sprite itemDescriptionBackground;

    // item description speach bubble
    public Sprite itemDescriptionSpeachBubble;

    /// <summary>
    /// Handle of the running slide, kept so a new move request can stop it before starting its own.
    /// </summary>
    private IEnumerator mMoveCoroutine;
    /// <summary>
    /// The highlighted item; while it is set, the shop is pushed out by one move-out request and
    /// Camera.main's input handler is exclusive.
    /// </summary>
    private ShopHudItem mSelectedShopHudItem;

    // Position
    public Vector3 shopPosition;
    public Material materialChestUnlockedItems;
    public Sprite unlockedIndicatorCategory;

    /// <summary>
    /// Set once a move-out request takes effect; OpenShop refuses to open while it is true, and the
    /// back button slides the shop back in instead of closing it.
    /// </summary>
    private bool mMovedOutOfScreen;

    // Counter for MoveShopOut and MoveShopIn requests
    private int mMoveShopOutRequestAmount;

    public Sprite shopItemUnlockIcon;
    public Sprite shopItemDiscountIconForeground;
    public Sprite shopItemDiscountIconBackground;

    public ItemDescriptionManager shopItemDescriptionmanager;
    /// <summary>
    /// Frame number of the last successful OpenShop; OnBackButtonPressed ignores a back press that
    /// arrives in that same frame.
    /// </summary>
    private long mShopOpenFrame = 0;
    /// <summary>
    /// True from the start of MoveShopCoroutine until its loop finishes; it is not reset if the
    /// coroutine is stopped midway.
    /// </summary>
    private bool mShopIsMoving = false;
    /// <summary>
    /// Looked up lazily in GetCurrentWidth and kept for later calls.
    /// </summary>
    private Transform mBeamPosition;

    public GameObject chestPrefab;

    // Chest animation
    private GameObject mChest;

    public Sprite categoryBackgroundBig;
    public Sprite categoryBackgroundBigForeground;
    public Sprite categoryBackgroundSmall;
    public Sprite iconBackground;
    public Sprite iconBackgroundSmall;
    private CategorySelectionInputHandler mCategorySelectionInputHandler;
    /// <summary>
    /// Keyed by the int value of each category except kNone; created inside the
    /// InitializeItemSelection coroutine.
    /// </summary>
    private Dictionary<int, ItemSelectionInputHandler> mItemSelectionInputHandlers;
    public Sprite priceTagBackgroundBoxBig;
    public Sprite priceTagBackgroundBoxBigForegroundUpper;
    public Sprite priceTagBackgroundBoxBigForegroundLower;
    public Sprite priceTagBackgroundBoxSmall;
    public Sprite priceTagBackgroundBoxSmallForeground;
    public Sprite subcategoryBackground;
    public Sprite lockedIcon;

    // GamePad
    protected GameObject mGamePadControlGameObject;
    protected ShopGamePadInputHandler mShopGamePadInputHandler;

    /// <summary>
    /// Called when application started.
    /// </summary>
    public void Awake() {
        // The UI camera and a fresh mesh are stored first, then the HUD is placed at the screen's
        // lower-left corner before any child object is created under it.
        mUICamera = GlobalGameObjects.UICamera;
        mMesh = new Mesh();

        transform.position = ScreenHelper.GetScreenLowerLeftCorner();

        // The chest must exist before the next initializers: GetItemRoot parents the UI root under
        // the chest's ShopPartBandBack, and the category selector measures the chest's band sprite
        // and width.
        InitializeChest();
        InitializeCategorySelection();
        InitializeGamePadControls();
        // StartCoroutine runs the body up to its first yield at once, so the handler dictionary
        // and the item-selection parent already exist when PositionElements runs; only the
        // handlers' Init calls wait for save loading.
        StartCoroutine(InitializeItemSelection());

        PositionElements();

        // Created here, after the initializers; only OpenShop, CloseShop and ResetCursorPositions
        // touch it.
        cursorScreenPositionBeforeOpeningShop = new Dictionary<int, Vector3>();

        // Created at runtime, so a value set on the public field beforehand is replaced.
        shopItemDescriptionmanager = gameObject.AddComponent<ItemDescriptionManager>();

        // Ad state changes the height used by CalculateCategoryParentPosition, so both ad events
        // re-run UpdateShopPosition; every subscription made here is removed again in OnDestroy.
        Config.OnAdsDisabled += UpdateShopPosition;
        Config.OnAdsEnabled += UpdateShopPosition;
        GlobalGameObjects.EnvironmentsManager.OnEnvironmentUnlocked += OnEnvironmentUnlocked;
        GlobalGameObjects.DiscountManager.OnDiscountChanged += OnDiscountChanged;
        mMovedOutOfScreen = false;

        // mMovedOutOfScreen was cleared just above, so this call re-anchors the HUD and sets the
        // category parent height for the current ad state.
        UpdateShopPosition();
        GlobalGameObjects.StateHandler.OnStateChanged += OnGameStateChanged;
    }

    /// <summary>
    /// -1 marks a width that has not been measured yet.
    /// </summary>
    private float mShopWidth = -1;

    public float GetShopWidth() {
        // The width is read once from the chest controller and reused, so a later change to the
        // item area is not picked up here.
        if (mShopWidth == -1) {
            mShopWidth = mChestController.GetWidthOfItemArea();
        }

        return mShopWidth;
    }

    /// <summary>
    /// Open is not enough: a shop pushed out by a move request still has shopVisible set, so both
    /// flags are checked.
    /// </summary>
    public bool IsShopOnScreen() {
        return shopVisible && !(mMovedOutOfScreen);
    }

    public bool IsShopMovedOutOfScreen() {
        return mMovedOutOfScreen;
    }

    /// <summary>
    /// Chooses where a gamepad cursor starts when the shop opens, with the screen centre as
    /// fallback.
    /// </summary>
    private Vector3 FindInitialCursorPosition(GamePadDevice gp) {
        // Take the position from the handler below if it is a popup so cursor does not jump
        // but gets opened right where it is right now in mouse controls.
        InputHandler claimee = gp.GetClaimee();

        // Screen.width / 2 is integer division, so a 1081 pixel wide screen gives x = 540.
        Vector3 cursorPos = new Vector3(Screen.width / 2, Screen.height / 2);
        // When a popup owns the device, its stored per-device position is used; if the popup has
        // no entry for this index, the centre is kept.
        if (claimee != null && claimee is PopupInputhandler) {
            PopupInputhandler ih = claimee as PopupInputhandler;
            if (ih.cursorScreenPositions.ContainsKey(gp.GetIndex())) {
                cursorPos = ih.cursorScreenPositions[gp.GetIndex()];
            }
        } else {
            // If another inputhandler is in charge, get the "permanent" cursor for the device.
            cursorPos = gp.GetCursorScreenPosition();
        }

        // Any position outside the screen, such as x = -5, is replaced by the centre, so the
        // cursor never starts off screen.
        if (cursorPos.x < 0 || cursorPos.x > Screen.width || cursorPos.y < 0 || cursorPos.y > Screen.height) {
            cursorPos = new Vector3(Screen.width / 2, Screen.height / 2);
        }

        return cursorPos;
    }

    public void UpdateCursorPosition() {
        // The loop bound is 1, so only the gamepad with index 0 is handled.
        for (int i = 0; i < 1; i++) {
            GamePadDevice g = GamePadController.GetGamePad(i);
            // Overwrites the stored start position if one exists, otherwise adds it.
            if (cursorScreenPositionBeforeOpeningShop.ContainsKey(g.GetIndex())) {
                cursorScreenPositionBeforeOpeningShop[g.GetIndex()] = FindInitialCursorPosition(g);
            } else {
                cursorScreenPositionBeforeOpeningShop.Add(g.GetIndex(), FindInitialCursorPosition(g));
            }

            // Hides that gamepad's free cursor while the shop has input.
            g.GetCursorInputHandler().SetIsVisible(false, true);
        }
    }

    /// <summary>
    /// Opens the shop unless it is already open, pushed off screen, or blocked by the chest
    /// tutorial; on the first open it also chooses the default category.
    /// </summary>
    public void OpenShop(List<ItemEnum> items = null) {
        // Runs before the early returns, so the requested item's category is switched to and the
        // item shown even when the shop does not open here.
        HighlightItem(items);

        // Repeated calls while open do nothing more, and a shop pushed off screen cannot be opened
        // until it has moved back in.
        if (mMovedOutOfScreen || shopVisible) {
            return;
        }

        Tutorial.TutorialState adventureChestState = TutorialSystem.GetInstance().GetTutorialState<AdventureChestStart>();
        if ((adventureChestState == Tutorial.TutorialState.kStateHighlight || adventureChestState == Tutorial.TutorialState.kStateActive) &&
            GlobalGameObjects.ChallengeController.GetChallenge(typeof(ChallengeAdventureFindBook)) == null) {
            // The player has not been introduced to the idea of collectable books,
            // do not let this shop open because it will make the tutorial popup to appear.
            return;
        }


        // MoveShopCoroutine disables the handler colliders when it slides a visible shop out, so
        // they are turned back on before the shop takes input.
        EnableInputColliders();

        UpdateCursorPosition();

        // if this is the first time the shop is opened
        if ((mLastCategoryIndex < 0)) {
            // mLastCategoryIndex is still -1 only before the first open; Init runs again for every
            // handler (InitializeItemSelection already called it after loading), then kSheepItem
            // becomes the shown category.
            foreach (var isih in mItemSelectionInputHandlers) {
                isih.Value.Init();
            }

            ChangeCategory(ShopItem.ShopItemCategory.kSheepItem);
        }

        // Set before the callback and before HandleDiscountAnimation, which hides the chest badge
        // once shopVisible is true.
        shopVisible = true;

        if (shopOpenStateChangedCallback != null) {
            shopOpenStateChangedCallback();
        }

        // Re-aligns the item root with the chest band for one second while the open animation
        // plays.
        StartCoroutine(UpdateItemLocation());

        // Each badge re-checks its visibility against the current category and the new open state.
        HandleDiscountAnimation();

        GlobalGameObjects.PauseButtonController.DisablePauseButton();

        GlobalGameObjects.InputMaster.AddBackButtonReceiver(this);

        // Recorded so that OnBackButtonPressed can ignore a back press in this same frame.
        mShopOpenFrame = Time.frameCount;

        MasterAudio.PlaySound("ShopItemOpen");
    }

    public ShopHudItem GetSelectedShopItem() {
        return mSelectedShopHudItem;
    }

    /// <summary>
    /// Swaps the highlighted item, keeping the move-out counter balanced: clearing an item adds one
    /// move-in request, selecting one adds a move-out request.
    /// </summary>
    public void SetSelectedShopItem(ShopHudItem shopItem) {
        // Selecting A and then B traces as: count 0→1 and slide out for A; for B the in-request
        // drops it to 0 and may start a slide in, then the out-request raises it to 1 and stops
        // that slide and restarts the slide out, so the shop stays out.
        if (mSelectedShopHudItem != null) {
            mSelectedShopHudItem.RemoveHighlight();
            MoveShopIntoScreen(intoScreen: true);
            GlobalGameObjects.DiscountManager.UpdateDiscountTimer(forceContinue: true);
        }

        mSelectedShopHudItem = shopItem;

        // A non-null item is highlighted, its name and icon are shown as a message, and input is
        // made exclusive to the main camera's handler; null clears that exclusivity.
        if (mSelectedShopHudItem != null) {
            mSelectedShopHudItem.AddHighlight();
            MoveShopIntoScreen();
            GlobalGameObjects.DiscountManager.UpdateDiscountTimer();
            MessageSystem.ShowMessage<SelectedShopItemMessage>(Language.Get(shopItem.GetShopItem().displayName),
                shopItem.GetShopItem().icon, true);
            GlobalGameObjects.InputMaster.SetExclusiveHandler(Camera.main.GetComponent<InputHandler>());
        } else {
            GlobalGameObjects.InputMaster.SetExclusiveHandler(null);
        }
    }

    public GameObject GetDragShopItem(ShopHudItem item) {
        if (item == null) {
            return null;
        }

        return GetDragShopItem(item.GetShopItem());
    }

    public GameObject GetDragShopItem(ShopItem item) {
        if (item == null) {
            return null;
        }

        return GetDragShopItem(item.icon, item.overlayImage, item.overlayColor);
    }

    /// <summary>
    /// Builds a draggable icon under the HUD at one third scale, with an overlay child 0.2 units
    /// along negative z; the caller owns the returned object, since nothing in this class destroys
    /// it.
    /// </summary>
    public GameObject GetDragShopItem(Sprite icon, Sprite overlay = null, Color? overlayColor = null) {
        // Create object to show item icon
        GameObject itemObject = new GameObject("_ItemDrag");
        itemObject.transform.parent = transform;
        itemObject.transform.localScale = Vector3.one / 3.0f;
        itemObject.layer = gameObject.layer;

        SpriteRenderer spriteRenderer = itemObject.AddComponent<SpriteRenderer>();

        // Create Object to display item overlay
        GameObject itemOverlayObject = new GameObject("_ItemDragOverlay");
        itemOverlayObject.transform.parent = itemObject.transform;
        itemOverlayObject.transform.localScale = Vector3.one;
        itemOverlayObject.transform.localPosition = Vector3.back / 5.0f;
        itemOverlayObject.layer = gameObject.layer;
        SpriteRenderer spriteRendererOverlay = itemOverlayObject.AddComponent<SpriteRenderer>();

        // make visible by default
        itemObject.SetActive(true);

        // set icon
        spriteRenderer.sprite = icon;

        // The overlay child is created in every case but is shown only when an overlay sprite is
        // given.
        if (overlay != null) {
            // make overlay visible
            itemOverlayObject.SetActive(true);

            // set overlay
            spriteRendererOverlay.sprite = overlay;
            // A missing colour tints the overlay white, which leaves the sprite unchanged.
            spriteRendererOverlay.color = overlayColor == null ? Color.white : overlayColor.Value;
        } else {
            // no overlay, set invisible
            itemOverlayObject.SetActive(false);
        }

        return itemObject;
    }

    /// <summary>
    /// Measures how far right of the screen's lower-left corner the shop's first collider reaches,
    /// clamped to be non-negative; when the category selection has no collider, the first collider
    /// anywhere under the HUD is used instead.
    /// </summary>
    public float GetShopExtentX() {
        Collider selectionParentCollider = mCategorySelectionParent.GetComponentInChildren<Collider>();
        if (selectionParentCollider == null) {
            selectionParentCollider = GetComponentInChildren<Collider>();
            return Mathf.Clamp(selectionParentCollider.bounds.center.x + selectionParentCollider.bounds.size.x / 2 -
                               ScreenHelper.GetScreenLowerLeftCorner().x, 0, float.MaxValue);
        }

        return Mathf.Clamp(selectionParentCollider.bounds.center.x + selectionParentCollider.bounds.size.x -
                           ScreenHelper.GetScreenLowerLeftCorner().x, 0, float.MaxValue);
    }

    public int GetAmountOfUnseenItems() {
        return mChestController.GetAmountOfUnseenItems();
    }


    /// <summary>
    /// Closing mirrors OpenShop: it deactivates the current item handler, clears visibility,
    /// notifies listeners, realigns the item root and drops the stored cursor positions.
    /// </summary>
    public void CloseShop() {
        if (!shopVisible) {
            return;
        }

        // The range check keeps the -1 index of a never-opened shop from being used as a key.
        if (mLastCategoryIndex >= 0 && mLastCategoryIndex < mItemSelectionInputHandlers.Count) {
            mItemSelectionInputHandlers[mLastCategoryIndex].BecameInactive();
        }

        shopVisible = false;

        if (shopOpenStateChangedCallback != null) {
            shopOpenStateChangedCallback();
        }

        // Runs the same one-second alignment as on open, while the close animation plays.
        StartCoroutine(UpdateItemLocation());

        // Stored start positions are gone after this, so ResetCursorPositions only restores them
        // if it is called before CloseShop.
        cursorScreenPositionBeforeOpeningShop.Clear();

        HandleDiscountAnimation();

        GlobalGameObjects.PauseButtonController.EnablePauseButton();

        GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(this);

        MasterAudio.PlaySound("ShopItemClose");
    }

    /// <summary>
    /// Put item menu at correct position
    /// </summary>
    /// <returns></returns>
    private IEnumerator UpdateItemLocation() {
        // Duration of the animation
        float duration = 1.0f;
        // For one second of scaled time, each frame moves the item root horizontally onto the
        // front band of the big chest and cancels the scale its ancestors apply.
        float timer = 0.0f;
        // The chest prefab must contain a transform named band_front_sprite whose grandparent's
        // name contains "big"; indexing [0] on an empty array throws.
        Transform t = mChest.GetComponentsInChildren<Transform>(true)
            .Where(x => x.name == "band_front_sprite" && x.parent.parent.name.Contains("big")).ToArray()[0];
        Transform shopUIParentTransform = mChest.GetComponentsInChildren<ShopPartBandBack>(true).ToArray()[0].transform;

        while (timer < duration) {
            timer += Time.deltaTime;

            Vector3 pos = mItemRootTransform.position;
            // Only x follows the band; y and z keep the root's current values.
            mItemRootTransform.position = pos + new Vector3(t.position.x - pos.x, 0, 0);

            // Scale counter
            Transform tempTrans = shopUIParentTransform.parent;
            Vector3 scaleFac = Vector3.one;
            while (tempTrans.parent != null) {
                tempTrans = tempTrans.parent;
                scaleFac.x *= tempTrans.localScale.x;
                scaleFac.y *= tempTrans.localScale.y;
                scaleFac.z *= tempTrans.localScale.z;
            }

            // The inverse cancels that product, and y also cancels the band's own y scale: with
            // band y scale 0.5 and ancestor product 4, y becomes 1 / (0.5 × 4) = 0.5.
            mItemRootTransform.localScale = new Vector3(1 / scaleFac.x,
                1f / (shopUIParentTransform.localScale.y * scaleFac.y),
                1 / scaleFac.z);

            yield return null;
        }
    }

    /// <summary>
    /// Returns the screen x, in pixels, of the shop's right edge, or 0 when the shop is closed or
    /// pushed off screen.
    /// </summary>
    public float GetCurrentWidth() {
        if (!IsShopOnScreen()) {
            return 0;
        }

        // World x of the screen's left edge as seen by the UI camera.
        float startX = GlobalGameObjects.UICamera.ScreenToWorldPoint(Vector3.zero).x;
        float endX = startX + GetShopWidth();

        if (mBeamPosition == null) {
            mBeamPosition = mChest.GetComponentsInChildren<Transform>(true)
                .Where(x => x.name == "band_back_sprite").ToArray()[0];
        }

        // Adds the back band's offset from the left edge; with startX -5, width 3 and band x -4,
        // endX is -5 + 3 + 1 = -1 before conversion to pixels.
        endX += mBeamPosition.position.x - startX;
        return GlobalGameObjects.UICamera.WorldToScreenPoint(new Vector3(endX, 0, 0)).x;
    }

    /// <summary>
    /// Create the gameobject for the item root.
    /// </summary>
    /// <returns></returns>
    private Transform GetItemRoot() {
        // Created on first call and reused; the first caller must run after InitializeChest
        // because the root hangs under the chest's first ShopPartBandBack.
        if (mItemRootTransform == null) {
            mItemRootTransform = new GameObject("ShopUI").transform;
            mItemRootTransform.parent = mChest.GetComponentsInChildren<ShopPartBandBack>(true)[0].transform;
            mItemRootTransform.localPosition = Vector3.zero;
        }

        return mItemRootTransform;
    }

    /// <summary>
    /// Zeroes the x offset of the chest carrier and the item parent while keeping their y and z,
    /// then sets the category parent height.
    /// </summary>
    private void PositionElements() {
        // Offset
        mChestCarrier.transform.localPosition =
            new Vector3(0, mChestCarrier.transform.localPosition.y, mChestCarrier.transform.localPosition.z);
        mItemSelectionParent.transform.localPosition =
            new Vector3(0, mItemSelectionParent.transform.localPosition.y, mItemSelectionParent.transform.localPosition.z);
        mCategorySelectionParent.transform.localPosition = CalculateCategoryParentPosition();
    }

    public GameObject GetChest() {
        return mChest;
    }

    /// <summary>
    /// Defers opening until the shop is back on screen and hands gamepad input to the shop first.
    /// </summary>
    public void OpenShopLater(List<ItemEnum> items) {
        StartCoroutine(OpenShopLaterCoroutine(items));
    }

    private IEnumerator OpenShopLaterCoroutine(List<ItemEnum> items) {
        // Waits frame by frame while a move-out request is in effect; OpenShop would otherwise
        // return early.
        while (mMovedOutOfScreen) {
            yield return new WaitForEndOfFrame();
        }

        // Only gamepad index 0 is checked; when it is active, the shop's gamepad handler is
        // activated and takes input either from the device's current claimee or by claiming it
        // directly.
        for (int i = 0; i < 1; i++) {
            GamePadDevice gp = GamePadController.GetGamePad(i);
            if (gp.IsActive()) {
                mShopGamePadInputHandler.ActivateWithGamepad(gp);
                if (gp.GetClaimee() != null) {
                    gp.GetClaimee().GiveInputsToHandler(mShopGamePadInputHandler);
                } else {
                    mShopGamePadInputHandler.ClaimControllerInput(gp.GetIndex());
                }
            }
        }

        // OpenShop can still stop here, for example when the shop is already open or the chest
        // tutorial blocks it.
        OpenShop(items);
    }

    /// <summary>
    /// Requests a slide out (default) or back in; out-requests are counted, and the shop returns
    /// only when every one has been matched by an in-request while the game state is Game.
    /// </summary>
    public void MoveShopIntoScreen(bool intoScreen = false) {
        // change request amount
        mMoveShopOutRequestAmount += intoScreen ? -1 : 1;
        mMoveShopOutRequestAmount = Mathf.Max(mMoveShopOutRequestAmount, 0);

        // A request in the direction the shop is already in (out while out, in while in) only
        // changes the counter.
        if (mMovedOutOfScreen != intoScreen) {
            return;
        }

        // Stop previous movements
        if (mMoveCoroutine != null) {
            // A running slide is stopped so two slides never move the HUD at once; the new slide
            // starts from wherever the old one left it.
            StopCoroutine(mMoveCoroutine);
            mMoveCoroutine = null;
        }

        // Move out on request; move back in only if there are no requests left to keep the shop out of the screen
        if ((!mMovedOutOfScreen && !intoScreen) ||
            (mMoveShopOutRequestAmount <= 0 && intoScreen &&
             GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game)) {
            if (mMovedOutOfScreen || !shopVisible || !intoScreen) {
                // move into or out of the screen
                mMoveCoroutine = MoveShopCoroutine(intoScreen);
                StartCoroutine(mMoveCoroutine);
            }

            // Remember if it is out of the screen
            mMovedOutOfScreen = !intoScreen;

            // "Unselect" last input handler if it moved out
            if (mMovedOutOfScreen && mLastCategoryIndex >= 0 && mLastCategoryIndex < mItemSelectionInputHandlers.Count) {
                // When moved out, the current category's item handler is told it became inactive,
                // guarded against the -1 start index.
                mItemSelectionInputHandlers[mLastCategoryIndex].BecameInactive();
            }

            // Listeners are notified only when the on-screen state actually changed, after
            // mMovedOutOfScreen was updated; an in-request with the counter at 1, or outside the
            // Game state, changes nothing else.
            if (shopMoved != null) {
                shopMoved();
            }
        }
    }

    /// <summary>
    /// Only the entry at index 0 switches the category and is revealed in its handler; it is looked
    /// up by linear search over all shop items, and null skips everything.
    /// </summary>
    public void HighlightItem(List<ItemEnum> items) {
        if (items != null) {
            ShopItem[] shopItems = GlobalGameObjects.ShopItemHolder.GetAllShopItems();
            for (int i = items.Count - 1; i >= 0; i--) {
                ShopItem shopItem = null;
                for (int j = 0; j < shopItems.Length; j++) {
                    if (shopItems[j].itemIdentifier == items[i]) {
                        shopItem = shopItems[j];
                        break;
                    }
                }

                if (shopItem != null && i == 0) {
                    ChangeCategory(shopItem.category);
                    mItemSelectionInputHandlers[(int)shopItem.category].ShowItem(items[i], true, 10000);
                }
            }
        }
    }

    /// <summary>
    /// Move the shop into or out of the screen
    /// <param name="intoScreen">True if the shop should be moved to a completely visible position.</param>
    /// </summary>
    private IEnumerator MoveShopCoroutine(bool intoScreen = false) {
        // Slides the HUD over 0.25 seconds of RealTimesystem time and toggles resource display and
        // input colliders around the slide.
        mShopIsMoving = true;

        // The duration here is read from RealTimesystem.RealDeltaTime, not Time.deltaTime.
        float duration = 0.25f;
        float timer = 0;
        Vector3 currentPos = transform.position;

        Vector3 inner = ScreenHelper.GetScreenLowerLeftCorner();
        Vector3 outer = ScreenHelper.GetScreenLowerLeftCorner(false);

        // Moving out places the HUD 2.5 shop widths left of the corner given by
        // GetScreenLowerLeftCorner(false), keeping the y of the default corner; with that corner
        // at x -8 and width 2, x becomes -13.
        Vector3 destinationPosition = intoScreen
            ? inner
            : new Vector3(outer.x - GetShopWidth() * 2.5f, inner.y, 0);

        // Resources are shown or released only while the shop is open.
        if (shopVisible) {
            if (intoScreen) {
                GlobalGameObjects.ResourceDisplay.ShowAllResources();
            } else {
                GlobalGameObjects.ResourceDisplay.ReleaseAllResources();
            }
        }

        // Disable collider
        if (shopVisible && !intoScreen) {
            // Colliders are switched off at the start of a move-out, so the shop cannot be clicked
            // while it slides away.
            foreach (var isih in mItemSelectionInputHandlers) {
                isih.Value.GetComponent<Collider>().enabled = false;
            }

            if (mCategorySelectionParent != null) {
                Collider categorySelectionCollider = mCategorySelectionParent.GetComponentInChildren<Collider>();
                if (categorySelectionCollider != null) {
                    categorySelectionCollider.enabled = false;
                }
            }
        }

        // The wait comes before the time step, so the first position is set one frame after the
        // start.
        while (timer < duration) {
            yield return new WaitForEndOfFrame();
            timer += RealTimesystem.RealDeltaTime;
            float ratio = timer / duration;
            // Vector3.Lerp clamps its ratio to 1, so a final timer of 0.26 (ratio 1.04) lands
            // exactly on the destination.
            transform.position = Vector3.Lerp(currentPos, destinationPosition, ratio);
        }

        // Enable input after shop fully moved into the screen
        if (shopVisible && intoScreen) {
            // Colliders return only once the move-in has fully finished and the shop is open.
            EnableInputColliders();
        }

        mShopIsMoving = false;
    }

    public bool IsShopMoving() {
        return mShopIsMoving;
    }

    /// <summary>
    /// Turns on the collider of every item handler and the first collider under the category
    /// selection, inactive children included.
    /// </summary>
    private void EnableInputColliders() {
        foreach (var isih in mItemSelectionInputHandlers) {
            Collider c = isih.Value.GetComponent<Collider>();
            if (c != null) {
                c.enabled = true;
            }
        }

        if (mCategorySelectionParent != null) {
            Collider c = mCategorySelectionParent.GetComponentsInChildren<Collider>(true)[0];
            if (c != null) {
                c.enabled = true;
            }
        }
    }

    /// <summary>
    /// Keeps the HUD anchored to the lower-left corner and the category parent at the height for
    /// the current ad state.
    /// </summary>
    private void UpdateShopPosition() {
        // A shop pushed off screen keeps its off-screen position; only an on-screen HUD is snapped
        // back to the corner.
        if (!mMovedOutOfScreen) {
            transform.position = ScreenHelper.GetScreenLowerLeftCorner();
        }

        Vector3 idealParentPosition = CalculateCategoryParentPosition();
        if (mCategorySelectionParent != null) {
            mCategorySelectionParent.transform.localPosition = idealParentPosition;
        }
    }

    public Vector3 openShopHudButtonPosition {
        get { return mChest.transform.position; }
    }

    // chest
    private void InitializeChest() {
        // The carrier is a UI-layer child of the HUD at its position, and the chest prefab is
        // instantiated under it; setting layer affects only the chest root, not its children.
        mChestCarrier = new GameObject("chest_carrier");
        mChestCarrier.transform.parent = transform;
        mChestCarrier.transform.position = transform.position;
        mChestCarrier.layer = LayerID.UI;

        mChest = (GameObject)Instantiate(chestPrefab, transform.position, Quaternion.identity);
        mChest.transform.parent = mChestCarrier.transform;
        mChest.layer = LayerID.UI;

        // Init runs before anything asks for the shop width, which GetShopWidth reads from this
        // controller.
        mChestController = mChest.AddComponent<ShopChestController>();
        mChestController.Init();

        chestAnimationController = mChest.AddComponent<ChestAnimationController>();
    }

    /// <summary>
    /// Closes the shop before showing the tutorial anchored on the chest.
    /// </summary>
    public void ShowTutorial<T>() where T : Tutorial {
        CloseShop();
        TutorialSystem.GetInstance().ShowTutorial<T>(mChest);
    }

    /// <summary>
    /// Initialize the category selection objects.
    /// </summary>
    private void InitializeCategorySelection() {
        // Builds the category selector under the item root and places it from the chest's
        // measurements.
        mCategorySelectionParent = new GameObject("category_selection_parent");
        mCategorySelectionParent.transform.parent = GetItemRoot();

        GameObject categorySelection = new GameObject("Category Selection");
        categorySelection.transform.parent = mCategorySelectionParent.transform;
        categorySelection.layer = LayerID.UI;

        mCategorySelectionInputHandler = categorySelection.AddComponent<CategorySelectionInputHandler>();
        mCategorySelectionInputHandler.categoryBgBig = categoryBackgroundBig;
        mCategorySelectionInputHandler.categoryBgBigForeground = categoryBackgroundBigForeground;
        mCategorySelectionInputHandler.categoryBgSmall = categoryBackgroundSmall;
        mCategorySelectionInputHandler.Init();

        // Same band lookup as UpdateItemLocation; the chest must contain such a transform or the
        // indexing throws.
        float xPos = mChest.GetComponentsInChildren<Transform>(true)
            .Where(x => x.name == "band_front_sprite" && x.parent.parent.name.Contains("big")).ToArray()[0].position.x;
        // The selector sits at the band's x relative to the chest plus 0.55 shop widths; with band
        // x 1.2, chest x 0.2 and width 4 that is 1.0 + 2.2 = 3.2.
        categorySelection.transform.localPosition = new Vector3(xPos - mChest.transform.position.x + GetShopWidth() * 0.55f,
            0, 0);

        // The index is set to 0 around the position call and then restored, so OpenShop's
        // first-open check still sees -1.
        int lastCategoryIndex = mLastCategoryIndex;
        mLastCategoryIndex = 0;
        mCategorySelectionParent.transform.localPosition = CalculateCategoryParentPosition();
        mLastCategoryIndex = lastCategoryIndex;
    }

    /// <summary>
    /// Returns the category parent's local offset: the chosen height measured up from the screen
    /// bottom, minus the chest's height above that bottom.
    /// </summary>
    protected Vector3 CalculateCategoryParentPosition() {
        float screenHeight = ScreenHelper.GetScreenUpperRightCorner().y - ScreenHelper.GetScreenLowerLeftCorner(false).y;
        // With ads the full screen height is used, otherwise 87.5 percent; a 10 unit screen
        // without ads and a chest 2 units above the bottom give y = 8.75 - 2 = 6.75.
        float ysize = (Config.HasAds) ? screenHeight : screenHeight * 0.875f;
        return new Vector3(0, ysize - (mChest.transform.position.y - ScreenHelper.GetScreenLowerLeftCorner(false).y), 0);
    }

    public CategorySelectionInputHandler GetCategoryInputHandler() {
        return mCategorySelectionInputHandler;
    }

    /// <summary>
    /// Returns the handler of the shown category; before any category has been chosen (-1) it falls
    /// back to the handler stored under key 0.
    /// </summary>
    public ItemSelectionInputHandler GetCurrentItemSelectionInputHandler() {
        ItemSelectionInputHandler ish = null;
        if (mItemSelectionInputHandlers.TryGetValue(mLastCategoryIndex, out ish)) {
            return ish;
        } else if (mItemSelectionInputHandlers != null) {
            return mItemSelectionInputHandlers[0];
        }

        return null;
    }

    /// <summary>
    /// Callback for category changed message.
    /// </summary>
    public void ChangeCategory(ShopItem.ShopItemCategory category) {
        // Same category or kNone does nothing; otherwise the new handler is activated before the
        // old one is hidden, and the index changes before listeners run.
        if (mLastCategoryIndex != (int)category && category != ShopItem.ShopItemCategory.kNone) {
            mShopGamePadInputHandler.RemoveAllHighlights();

            // Item index memory is used when the new or the old category has a parent category.
            bool shouldRemember = false;
            shouldRemember |= ShopItemCategoryRelations.GetParentCategoryFor(category) !=
                              ShopItem.ShopItemCategory.kNone;
            shouldRemember |=
                ShopItemCategoryRelations.GetParentCategoryFor((ShopItem.ShopItemCategory)mLastCategoryIndex) !=
                ShopItem.ShopItemCategory.kNone;

            // Remember last selected item index before changing to/from a subcategory
            if (shouldRemember && mShopGamePadInputHandler.IsInItemSelection()) {
                // Stored before mLastCategoryIndex changes, so the index is saved under the
                // category being left.
                mShopGamePadInputHandler.StoreItemIndexForCategory(GetCurrentlyShownCategory());
            }

            // Activate item input handler for the category
            mItemSelectionInputHandlers[(int)category].gameObject.SetActive(true);

            // move discount indicator to new category
            if (GlobalGameObjects.DiscountManager.ShouldFocusDiscountItem(category)) {
                mItemSelectionInputHandlers[(int)category].ShowItem(
                    GlobalGameObjects.DiscountManager.currentDiscountItem.itemIdentifier, false, 10000);
            }

            // deactivate old input handler for the old category
            if (mLastCategoryIndex != -1) {
                // Clearing the selection also adds a move-in request, cancelling the out-request
                // the selected item had made.
                SetSelectedShopItem(null);
                mItemSelectionInputHandlers[mLastCategoryIndex].gameObject.SetActive(false);
                mItemSelectionInputHandlers[mLastCategoryIndex].BecameInactive();
            }

            // Updated before onCategoryChanged, so callbacks reading GetCurrentlyShownCategory see
            // the new category.
            mLastCategoryIndex = (int)category;

            if (onCategoryChanged != null) {
                onCategoryChanged();
            }

            // The stored gamepad index for the new category is loaded only after the switch, so it
            // applies to the new handler.
            if (shouldRemember) {
                mShopGamePadInputHandler.LoadStoredItemIndexForCategory(category);
            }

            mShopGamePadInputHandler.OnCategoryChanged();

            HandleDiscountAnimation();
        }
    }

    public ShopItem.ShopItemCategory GetCurrentlyShownCategory() {
        return (ShopItem.ShopItemCategory)mLastCategoryIndex;
    }

    public ShopGamePadInputHandler GetGamePadInputHandler() {
        return mShopGamePadInputHandler;
    }

    /// <summary>
    /// Initialize the item selection objects.
    /// </summary>
    private IEnumerator InitializeItemSelection() {
        // Creates one hidden handler per category and waits for save loading before initializing
        // them.
        mItemSelectionInputHandlers = new Dictionary<int, ItemSelectionInputHandler>();

        var allShopItems = GlobalGameObjects.ShopItemHolder.GetAllShopItems().ToList();
        // Sorting first matters: the grouping below keeps this order, so each category's array is
        // ordered by sortingOrder.
        allShopItems.Sort((x, y) => x.sortingOrder.CompareTo(y.sortingOrder));

        var shopItemsByCategory = allShopItems
            .Select(x => x.category)
            .Distinct()
            .ToDictionary(
                x => x,
                x => allShopItems.Where(a => a.category == x).ToArray()
            );

        mItemSelectionParent = new GameObject("_CategoryItemSelection");
        mItemSelectionParent.transform.parent = GetItemRoot();
        mItemSelectionParent.transform.localPosition = Vector3.zero;

        // Every enum value except kNone gets a handler, even without items; those handlers get no
        // CategoryShopItems assigned.
        ShopItem.ShopItemCategory[] categories = (ShopItem.ShopItemCategory[])Enum.GetValues(typeof(ShopItem.ShopItemCategory));
        for (int i = 0; i < categories.Length; i++) {
            if (categories[i] == ShopItem.ShopItemCategory.kNone) {
                continue;
            }

            int catIndex = (int)categories[i];

            GameObject tmp = new GameObject("_CategoryItemSelection_" + catIndex);
            mItemSelectionInputHandlers.Add(catIndex, tmp.AddComponent<ItemSelectionInputHandler>());
            tmp.AddComponent<LongPressable>();

            if (shopItemsByCategory.ContainsKey((ShopItem.ShopItemCategory)catIndex)) {
                mItemSelectionInputHandlers[catIndex].CategoryShopItems = shopItemsByCategory[(ShopItem.ShopItemCategory)catIndex];
            }

            mItemSelectionInputHandlers[catIndex].backgroundBox = priceTagBackgroundBoxSmall;
            mItemSelectionInputHandlers[catIndex].backgroundBoxForeground = priceTagBackgroundBoxSmallForeground;
            mItemSelectionInputHandlers[catIndex].material = material;
            mItemSelectionInputHandlers[catIndex].category = (ShopItem.ShopItemCategory)catIndex;
            mItemSelectionInputHandlers[catIndex].subcategoryBackground = subcategoryBackground;
            mItemSelectionInputHandlers[catIndex].iconBackground = iconBackground;
            mItemSelectionInputHandlers[catIndex].iconBackgroundSmall = iconBackgroundSmall;

            tmp.transform.parent = mItemSelectionParent.transform;
            tmp.transform.localPosition = new Vector3(0, 0, -0.0000001f); // if this z-value is to small, everything within the highlighted item will be invisible while item is selected
            tmp.layer = LayerID.UI;

            // hide input handler initially
            tmp.SetActive(false);
        }

        // Init waits until the save game has finished loading; without a save manager it still
        // waits one frame.
        if (GlobalGameObjects.SaveGameManager != null) {
            while (!GlobalGameObjects.SaveGameManager.FinishedLoading()) {
                yield return null;
            }
        } else {
            yield return null;
        }

        // Init here runs after loading; OpenShop calls Init again on the first open.
        foreach (var isih in mItemSelectionInputHandlers) {
            isih.Value.Init();
        }
    }

    /// <summary>
    /// The gamepad handler lives on its own UI-layer child at the HUD origin.
    /// </summary>
    private void InitializeGamePadControls() {
        mGamePadControlGameObject = new GameObject("_ShopGamePadControls");
        mGamePadControlGameObject.transform.parent = transform;
        mGamePadControlGameObject.layer = LayerID.UI;
        mGamePadControlGameObject.transform.localPosition = Vector3.zero;
        mShopGamePadInputHandler = mGamePadControlGameObject.AddComponent<ShopGamePadInputHandler>();
    }

    /// <summary>
    /// Back handling in order: ignore while an item is clicked, clear a selected item, slide a
    /// pushed-out shop back in, step up to the parent category, or close at the top level.
    /// </summary>
    public void OnBackButtonPressed() {
        // Nothing happens while the current handler reports an item as clicked.
        if (GetCurrentItemSelectionInputHandler() != null && GetCurrentItemSelectionInputHandler().IsItemClicked()) {
            return;
        }

        // A selected item is cleared first; the shop stays open.
        if (mSelectedShopHudItem != null) {
            SetSelectedShopItem(null);
        } else if (shopVisible && mShopOpenFrame != Time.frameCount) {
            // This in-request lowers the counter; with two outstanding out-requests it goes 2→1
            // and the shop stays out.
            if (mMovedOutOfScreen) {
                MoveShopIntoScreen(intoScreen: true);
                return;
            }

            // The parent of the selector's category in direction 0 decides; kNone means a
            // top-level category, so the shop closes.
            ShopItem.ShopItemCategory previousCategory =
                ShopItemCategoryRelations.GetParentCategoryFor(mCategorySelectionInputHandler.GetCategoryInDirection(0));

            if (previousCategory == ShopItem.ShopItemCategory.kNone) {
                CloseShop();
            } else {
                ChangeCategory(previousCategory);
            }
        }
    }

    /// <summary>
    /// Restores the cursor positions recorded at open for every active gamepad that has one; only
    /// index 0 is recorded, so other gamepads are skipped.
    /// </summary>
    public void ResetCursorPositions() {
        foreach (GamePadDevice gp in GamePadController.GetActiveGamePads()) {
            if (cursorScreenPositionBeforeOpeningShop.ContainsKey(gp.GetIndex())) {
                gp.SetCursorScreenPosition(cursorScreenPositionBeforeOpeningShop[gp.GetIndex()], false);
            }
        }
    }

    public int GetBackButtonPriority() {
        return 3;
    }

    /// <summary>
    /// -1 means no mouse or touch is claimed; any claim on the category selector or the current
    /// item handler counts as non-gamepad input.
    /// </summary>
    public bool NonGamePadInputsPresent() {
        return GetCategoryInputHandler().GetClaimedMouseIndex() != -1 || GetCategoryInputHandler().GetClaimedTouchIndex() != -1 ||
               GetCurrentItemSelectionInputHandler().GetClaimedMouseIndex() != -1 ||
               GetCurrentItemSelectionInputHandler().GetClaimedTouchIndex() != -1;
    }

    // used for adding shop items to the shophud after init time
    public void ResetItemSelection() {
        // Rebuilds every handler's items, then tears down all discount badges and recreates them
        // if a discount is running.
        mShopGamePadInputHandler.ResetHighlights();

        foreach (var isih in mItemSelectionInputHandlers) {
            isih.Value.RenewItems();
        }

        // Clearing first matters: OnDiscountChanged(true) adds badges without removing old ones.
        OnDiscountChanged(false);

        if (GlobalGameObjects.DiscountManager.currentDiscountItem != null) {
            OnDiscountChanged(true);
        }
    }

    // shows shop and book if its hidden (ie, on tutorial)
    public void EnableShop() {
        // Acts only while the shop is hidden by config; the in-request then slides it in if the
        // counter allows and the state is Game.
        if (!Config.ShowShop) {
            Config.ShowShop = true;
            MoveShopIntoScreen(true);
        }
    }

    /// <summary>
    /// Every badge currently alive; LateUpdate animates them and OnDiscountChanged(false) disposes
    /// them.
    /// </summary>
    private List<DiscountCarrier> mDiscountCarrier = new List<DiscountCarrier>();

    /// <summary>
    /// False disposes every badge; true creates badges on the discounted item, on each category tab
    /// from its category up to the top, on matching subcategory tiles, and on the chest.
    /// </summary>
    private void OnDiscountChanged(bool active) {
        if (!active) {
            // Iterates backward so RemoveAt does not shift entries still to be visited.
            for (int i = mDiscountCarrier.Count - 1; i >= 0; --i) {
                mDiscountCarrier[i].Dispose();
                mDiscountCarrier.RemoveAt(i);
            }
        }

        if (active) {
            ShopItem discountItem = GlobalGameObjects.DiscountManager.currentDiscountItem;

            // Stores the gamepad index of the discounted item, skipping the subcategory tiles that
            // come first; object index 7 with 2 subcategory tiles gives 5.
            mShopGamePadInputHandler.StoreItemIndexForCategory(discountItem.category,
                mItemSelectionInputHandlers[(int)discountItem.category].GetShopObjectIndex(discountItem.itemIdentifier, 10000) -
                mItemSelectionInputHandlers[(int)discountItem.category].GetSubCategoryAmount());

            ShopHudItem discountShopHudItem = mItemSelectionInputHandlers[(int)discountItem.category].GetShopHudItemForShopItem(discountItem);
            // The item badge sits at 45 percent of the item's width and height from its centre,
            // slightly in front along z.
            CreateDiscountIcon<DiscountCarrierItem>(discountShopHudItem.gameObject, discountItem.category, 0.1f,
                new Vector3(discountShopHudItem.GetAbsoluteSize().x * 0.45f,
                    discountShopHudItem.GetAbsoluteSize().y * 0.45f, -0.0001f),
                DiscountCarrier.AnimationType.kAnimationScale, 0.1f);

            // Follows parent links to the top; for C under B under A, topCategory becomes A.
            ShopItem.ShopItemCategory workCategory = discountItem.category;
            ShopItem.ShopItemCategory topCategory = workCategory;
            bool success = false;
            while (!success) {
                ShopItem.ShopItemCategory loopCategory = ShopItemCategoryRelations.GetParentCategoryFor(topCategory);
                if (loopCategory == ShopItem.ShopItemCategory.kNone) {
                    success = true;
                } else {
                    topCategory = loopCategory;
                }
            }

            // Walks from the item's category up to the top; each tab badge is tagged with the top
            // category, so all of them hide together while that tree is browsed.
            while (workCategory != ShopItem.ShopItemCategory.kNone) {
                CategoryTab categoryTab = mCategorySelectionInputHandler.GetCategoryTabForCategory(workCategory);
                CreateDiscountIcon<DiscountCarrierCategoryTab>(categoryTab.gameObject, topCategory, 0.1f,
                    new Vector3(categoryTab.GetAbsoluteSize().x * 0.45f,
                        -categoryTab.GetAbsoluteSize().y * 0.45f, -0.25f),
                    DiscountCarrier.AnimationType.kAnimationScale, 0.1f);

                ShopItem.ShopItemCategory parentCategory = ShopItemCategoryRelations.GetParentCategoryFor(workCategory);
                if (parentCategory != ShopItem.ShopItemCategory.kNone) {
                    ItemSelectionInputHandler han = mItemSelectionInputHandlers[(int)parentCategory];
                    for (int i = 0; i < han.GetSubCategoryAmount(); ++i) {
                        // Subcategory tiles are matched by GameObject name equal to the enum name,
                        // and the badge is tagged with the parent category where the tile is
                        // shown.
                        if (han.GetSubCategory(i).name.Equals(workCategory.ToString())) {
                            HighlightableShopObject highlightableShopObject = mItemSelectionInputHandlers[(int)parentCategory].GetSubCategory(i);
                            CreateDiscountIcon<DiscountCarrierSubCategory>(highlightableShopObject.gameObject, parentCategory,
                                0.1f,
                                new Vector3(highlightableShopObject.GetAbsoluteSize().x * 0.45f,
                                    -highlightableShopObject.GetAbsoluteSize().y * 0.45f, -0.225f),
                                DiscountCarrier.AnimationType.kAnimationScale, 0.1f);
                        }
                    }
                }

                workCategory = parentCategory;
            }

            // The chest badge uses the jump animation, and the chest prefab must have a
            // chest_big_transform/chest_front_transform child.
            Vector3 chestSize = mChestController.GetChestSize();
            GameObject chestObject = GetChest().transform.FindChild("chest_big_transform/chest_front_transform")
                .gameObject;
            CreateDiscountIcon<DiscountCarrierChest>(chestObject, ShopItem.ShopItemCategory.kNone, 0.1f,
                new Vector3(chestSize.x * 0.55f, chestSize.y * 0.35f, -0.01f),
                DiscountCarrier.AnimationType.kAnimationJump,
                0.075f);

            // New badges start hidden, so visibility is set for the current category right away.
            HandleDiscountAnimation();
        }
    }

    /// <summary>
    /// Creates a badge of type T on the parent object and adds it to the list that LateUpdate
    /// animates.
    /// </summary>
    public void CreateDiscountIcon<T>(GameObject parentObject, ShopItem.ShopItemCategory category, float targetHeight,
        Vector3 offset, DiscountCarrier.AnimationType animationType,
        float amplitude) where T : DiscountCarrier, new() {
        // The chest badge uses this HUD's material; every other badge uses the material of the
        // handler stored under key 0.
        Material usedMaterial = (typeof(T) == typeof(DiscountCarrierChest)) ? material : mItemSelectionInputHandlers[0].material;

        T discountCarrier = new T();
        discountCarrier.Initialize(this, parentObject.transform, category, targetHeight, offset, animationType, amplitude,
            shopItemDiscountIconForeground, shopItemDiscountIconBackground, usedMaterial);
        mDiscountCarrier.Add(discountCarrier);
    }

    /// <summary>
    /// Each badge shows or hides based on the shown category, which falls back to the key 0 handler
    /// before the first open.
    /// </summary>
    private void HandleDiscountAnimation() {
        ShopItem.ShopItemCategory category = GetCurrentItemSelectionInputHandler().category;
        for (int i = 0; i < mDiscountCarrier.Count; ++i) {
            mDiscountCarrier[i].CheckForVisibility(category);
        }
    }

    private void OnEnvironmentUnlocked() {
        mChestController.OnEnvironmentUnlocked();
    }

    public void OnUnlockedEnvironmentSeen() {
        mChestController.OnUnlockedEnvironmentSeen();
    }

    /// <summary>
    /// Entering an environment change drops the selected item, which also issues its pending
    /// move-in request.
    /// </summary>
    private void OnGameStateChanged(StateHandler.State previousState, StateHandler.State currentState) {
        if (currentState == StateHandler.State.EnvironmentChange) {
            SetSelectedShopItem(null);
        }
    }

    /// <summary>
    /// Manager references are null-checked before unsubscribing; the Config events are removed
    /// unconditionally.
    /// </summary>
    private void OnDestroy() {
        if (GlobalGameObjects.InputMaster != null) {
            GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(this);
        }

        if (GlobalGameObjects.StateHandler != null) {
            GlobalGameObjects.StateHandler.OnStateChanged -= OnGameStateChanged;
        }

        Config.OnAdsDisabled -= UpdateShopPosition;
        Config.OnAdsEnabled -= UpdateShopPosition;

        if (GlobalGameObjects.EnvironmentsManager != null) {
            GlobalGameObjects.EnvironmentsManager.OnEnvironmentUnlocked -= OnEnvironmentUnlocked;
        }

        if (GlobalGameObjects.DiscountManager != null) {
            GlobalGameObjects.DiscountManager.OnDiscountChanged -= OnDiscountChanged;
        }
    }

    /// <summary>
    /// The count is read once, so badges must not be added or removed while this loop runs.
    /// </summary>
    private void LateUpdate() {
        for (int i = 0, j = mDiscountCarrier.Count; i < j; ++i) {
            mDiscountCarrier[i].UpdateCarrier();
        }
    }

    /// <summary>
    /// A plain object, not a component, that owns one badge GameObject: a background sprite with a
    /// CooldownMeshGenerator child filled by the elapsed share of the discount time.
    /// </summary>
    public abstract class DiscountCarrier {
        protected ShopHud mRoot = null;
        private GameObject mGameObject = null;
        private SpriteRenderer mSpriteRenderer = null;
        private float mTargetHeight = 0;
        private float mTargetWidth = 0;
        private CooldownMeshGenerator mProgress = null;
        private float mAmplitude = 0;
        private AnimationType mAnimationType = AnimationType.kAnimationJump;
        private float mAnimationTime = 0;

        protected ShopItem.ShopItemCategory mCategory = ShopItem.ShopItemCategory.kNone;
        private Vector3 mDefaultLocalPosition = Vector3.zero;
        /// <summary>
        /// Static, so the first carrier's Initialize sets it for all later carriers, including
        /// those of other ShopHud instances.
        /// </summary>
        private static Transform mRootScaleObject = null;

        public enum AnimationType {
            kAnimationJump,
            kAnimationScale
        };

        public abstract void CheckForVisibility(ShopItem.ShopItemCategory currentCategory);

        /// <summary>
        /// Stores the settings, builds the badge object and leaves it hidden until
        /// CheckForVisibility activates it.
        /// </summary>
        public void Initialize(ShopHud _root, Transform _parent, ShopItem.ShopItemCategory _category, float _targetHeight, Vector3 _offset,
            AnimationType _animationType, float _amplitude,
            Sprite _foreground, Sprite _background, Material _material) {
            mRoot = _root;
            mCategory = _category;
            mAmplitude = _amplitude;
            mAnimationType = _animationType;
            // The first ShopPartBandBack under the root, inactive objects included, provides the
            // extra scale in GetAdditionalScale.
            if (mRootScaleObject == null) {
                mRootScaleObject = mRoot.GetComponentInChildren<ShopPartBandBack>(true).transform;
            }

            CreateGameObject(_parent, _targetHeight, _offset, _foreground, _background, _material);

            // Created inactive so nothing shows before a visibility check runs.
            mGameObject.SetActive(false);
        }

        /// <summary>
        /// Sizes the background to the target height while keeping the sprite's aspect ratio, then
        /// adds the progress mesh child.
        /// </summary>
        private void CreateGameObject(Transform _parent, float _targetHeight, Vector3 _offset, Sprite _foreground,
            Sprite _background, Material _material) {
            // create gameobject
            mTargetHeight = _targetHeight;
            // A background twice as wide as it is tall with target height 0.1 gives target width
            // 0.2.
            mTargetWidth = mTargetHeight * (_background.bounds.size.x / _background.bounds.size.y);
            mGameObject = new GameObject("_discount");
            mGameObject.transform.parent = _parent;
            mGameObject.layer = LayerID.UI;
            mSpriteRenderer = mGameObject.AddComponent<SpriteRenderer>();
            mSpriteRenderer.sprite = _background;
            mSpriteRenderer.sharedMaterial = _material;
            // Bounds are world-space, so the current scale is multiplied by target over actual
            // size to reach the target world size.
            mGameObject.transform.localScale = new Vector3(
                mGameObject.transform.localScale.x * (mTargetWidth / mSpriteRenderer.bounds.size.x),
                mGameObject.transform.localScale.y * (mTargetHeight / mSpriteRenderer.bounds.size.y),
                1);
            mGameObject.transform.localPosition = _offset;
            mDefaultLocalPosition = _offset;

            // create progress mesh
            var progressObject = new GameObject("Foreground");
            progressObject.layer = LayerID.UI;
            mProgress = progressObject.AddComponent<CooldownMeshGenerator>();
            mProgress.sprite = _foreground;
            // The progress radius is 38 percent of the target height.
            mProgress.radius = _targetHeight * 0.38f;
            mProgress.Init(_material);
            // The fill is one minus the remaining time share, so 0.25 remaining draws 0.75.
            mProgress.UpdateMesh(1f - GlobalGameObjects.DiscountManager.GetRemainingDiscountNormalizedTime(), 1f);
            progressObject.transform.parent = mGameObject.transform;
            progressObject.transform.localPosition = new Vector3(0f, 0.005f, -0.0001f);
        }

        /// <summary>
        /// Destroying the badge object also removes the progress child; removing the carrier from
        /// the list is the caller's job.
        /// </summary>
        public void Dispose() {
            if (mGameObject != null) {
                UnityEngine.Object.Destroy(mGameObject);
            }
        }

        /// <summary>
        /// Restarts the animation from zero each time a hidden badge is shown.
        /// </summary>
        protected void Activate() {
            if (mGameObject != null && !mGameObject.activeSelf) {
                mGameObject.SetActive(true);
                mAnimationTime = 0f;
            }
        }

        protected void Deactivate() {
            if (mGameObject != null && mGameObject.activeSelf) {
                mGameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Uniform factor taken from x of the band back's local scale; the chest badge overrides it
        /// with one.
        /// </summary>
        protected virtual Vector3 GetAdditionalScale() {
            return mRootScaleObject.localScale;
        }

        /// <summary>
        /// Runs only for badges that are active and visible in the hierarchy; the position and
        /// scale are recomputed from scratch each frame.
        /// </summary>
        public void UpdateCarrier() {
            if (mGameObject != null && mGameObject.activeSelf && mGameObject.activeInHierarchy) {
                mAnimationTime += Time.deltaTime;

                bool shouldPlayAnimation = GlobalGameObjects.DiscountManager.ShouldPlayDiscountIconAnimation();
                // Resetting to the default position first keeps the jump offsets from adding up
                // across frames.
                mGameObject.transform.localPosition = mDefaultLocalPosition;

                float animationAmplitude = 0f;
                if (shouldPlayAnimation) {
                    // Only the positive half of a one second sine wave is used; with amplitude 0.1
                    // it peaks at 0.1 at 0.25 s and rests at 0 from 0.5 s to 1 s.
                    animationAmplitude = Mathf.Max(Mathf.Sin(mAnimationTime * Mathf.PI * 2f) * mAmplitude, 0f);

                    // to ensures that mesh is updated when discount timer is up (and at that time animation not visible)
                    if (animationAmplitude <= 0.001f &&
                        !GlobalGameObjects.DiscountManager.ShouldPlayDiscountIconAnimation()) {
                        shouldPlayAnimation = false;
                    }
                }

                // Since bounds scale with localScale, this ratio yields the base scale that gives
                // the target world size, undoing last frame's pulse and parent factor.
                Vector3 myScale = new Vector3(
                    mGameObject.transform.localScale.x * (mTargetWidth / mSpriteRenderer.bounds.size.x),
                    mGameObject.transform.localScale.y * (mTargetHeight / mSpriteRenderer.bounds.size.y),
                    1);

                switch (mAnimationType) {
                    case AnimationType.kAnimationJump:
                        // The jump moves the world position upward, applied after the local
                        // position was reset.
                        mGameObject.transform.position += new Vector3(0f, animationAmplitude, 0f);
                        break;
                    case AnimationType.kAnimationScale:
                        // The pulse grows both axes by 1 plus the amplitude, so 0.1 gives 110
                        // percent.
                        myScale = new Vector3(myScale.x * (1 + animationAmplitude), myScale.y * (1 + animationAmplitude), 1);
                        break;
                }

                // Multiplies all components by the x of the additional scale, so scale stays
                // uniform.
                myScale *= GetAdditionalScale().x;
                // The 0.001 floor keeps bounds from reaching zero, which would divide by zero in
                // the next frame's base scale.
                myScale.x = Mathf.Max(myScale.x, 0.001f);
                myScale.y = Mathf.Max(myScale.y, 0.001f);

                mGameObject.transform.localScale = myScale;

                // The progress fill is refreshed every animated frame with the remaining discount
                // time.
                mProgress.UpdateMesh(1f - GlobalGameObjects.DiscountManager.GetRemainingDiscountNormalizedTime(), 1f);
            }
        }
    }

    // classes are here instead of their own file to make use of mRoot and keep a simpler file/folder structure

    public class DiscountCarrierItem : DiscountCarrier {
        /// <summary>
        /// Shown only while the item's own category is displayed.
        /// </summary>
        public override void CheckForVisibility(ShopItem.ShopItemCategory currentCategory) {
            if (currentCategory == mCategory) {
                Activate();
            } else {
                Deactivate();
            }
        }
    }

    public class DiscountCarrierCategoryTab : DiscountCarrier {
        /// <summary>
        /// Shown when the displayed category's top-level ancestor differs from the tagged top
        /// category; viewing C under B under A hides an A badge, viewing another tree shows it.
        /// </summary>
        public override void CheckForVisibility(ShopItem.ShopItemCategory currentCategory) {
            ShopItem.ShopItemCategory topCategory = currentCategory;
            while (true) {
                ShopItem.ShopItemCategory loopCategory = ShopItemCategoryRelations.GetParentCategoryFor(topCategory);
                if (loopCategory == ShopItem.ShopItemCategory.kNone) {
                    break;
                }

                topCategory = loopCategory;
            }

            if (topCategory != mCategory) {
                Activate();
            } else {
                Deactivate();
            }
        }
    }

    public class DiscountCarrierSubCategory : DiscountCarrier {
        /// <summary>
        /// Shown only while the parent category that holds the subcategory tile is displayed.
        /// </summary>
        public override void CheckForVisibility(ShopItem.ShopItemCategory currentCategory) {
            if (currentCategory == mCategory) {
                Activate();
            } else {
                Deactivate();
            }
        }
    }

    public class DiscountCarrierChest : DiscountCarrier {
        /// <summary>
        /// Shown only while the shop is closed; OpenShop and CloseShop re-run
        /// HandleDiscountAnimation after changing shopVisible, so this check sees the new state.
        /// </summary>
        public override void CheckForVisibility(ShopItem.ShopItemCategory currentCategory) {
            if (!mRoot.shopVisible) {
                Activate();
            } else {
                Deactivate();
            }
        }

        /// <summary>
        /// The chest badge does not follow the band back's scale.
        /// </summary>
        protected override Vector3 GetAdditionalScale() {
            return Vector3.one;
        }
    }
}
