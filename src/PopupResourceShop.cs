/*
 * Builds and runs a pausing shop popup for one resource type, with an optional strip below the
 * shop for gem purchases that holds a remove-ads button and, where available, a
 * restore-transactions button. Create stops time scale, loads a prefab chosen by resource and gift
 * flag, lays it out from the screen corners, wires the close button and gift module, and registers
 * the popup as a purchase observer. The strip is built collapsed to zero height and opened by a
 * coroutine that sets mExtensionOpened only after its tween time has passed. ClosePopup and
 * OnPurchaseSuccess both read that state, and closing removes the observer before the callback
 * runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using galrerel;

[PopupSupportsResourceBar]
public class PopupResourceShop : Popup, IPurchaseObserver 
{

    /// <summary>
    /// Set from the parameters in Create and invoked once by ClosePopupWithMessage, after the
    /// observer is removed and before the popup object is removed.
    /// </summary>
    private Action mCloseCallback = null;
    /// <summary>
    /// Remembered so GetResourceType can report which resource this shop was opened for.
    /// </summary>
    private Resource mResource;

    // Cursor Positions (Multiplayer)
    private System.Collections.Generic.Dictionary<int, Vector2> mCursorScreenPositions = null;

    /// <summary>
    /// Closing runs as a coroutine so an open extension can animate shut before the popup is
    /// removed.
    /// </summary>
    public override void ClosePopup()
    {
        StartCoroutine(ClosePopupWithMessage());
    }

    /// <summary>
    /// The wait uses real seconds because Create requested a time scale stop, so scaled time would
    /// not advance while the popup is up. If the strip's opening coroutine has not yet finished,
    /// mExtensionOpened is still false and the popup is removed without the closing animation.
    /// </summary>
    IEnumerator ClosePopupWithMessage()
    {
        if (mExtensionOpened)
        {
            StartCoroutine(OpenExtension(0.125f, false));

            yield return StartCoroutine(Helper.WaitForRealSeconds(0.125f));
        }

        // Unregistering before the callback and removal means no purchase notification can reach
        // this popup once it is on its way out.
        GlobalGameObjects.InAppPurchaseManager.RemoveObserver(this);

        if (mCloseCallback != null)
        {
            mCloseCallback();
        }

        Popup.RemovePopup(gameObject);
    }

    protected override void Start()
    {
        base.Start();
    }


    /// <summary>
    /// Reuses a PopupInputhandler already on the object; only a newly added one receives the cursor
    /// dictionary, and it gets whatever reference mCursorScreenPositions holds at the time of the
    /// call.
    /// </summary>
    protected override PopupInputhandler AddPopupInputhandler()
    {
        PopupInputhandler inputHandler = GetComponent<PopupInputhandler>();
        if (inputHandler == null)
        {
            PopupInputhandler resourceShopInputHandler = gameObject.AddComponent<PopupInputhandler>();
            // Cursor Positions (Multiplayer)
            resourceShopInputHandler.cursorScreenPositions = mCursorScreenPositions;
            inputHandler = resourceShopInputHandler;
        }

        return inputHandler;
    }
    /// <summary>
    /// Every popup made here pauses the game and observes purchases until ClosePopupWithMessage
    /// unregisters it. Gems always use their own prefab; other resources use the gift or no-gift
    /// prefab depending on RequestManager.GOOGLE_GIFTS.
    /// </summary>
    public static Popup Create(PopupQueue.PopupResourceShopParameters param)
    {
        TimeScaleHandler.RequestStop();

        GameObject prefabGameObject;

        if (param.Resource == Resource.Gem)
        {
            prefabGameObject = AssetBundleManager.instance.GetAssetFromBundle<GameObject>("prefabs", "ResourceShopGem");
        }
        else if (RequestManager.GOOGLE_GIFTS)
        {
            prefabGameObject = AssetBundleManager.instance.GetAssetFromBundle<GameObject>("prefabs", "ResourceShop");
        }
        else
        {
            prefabGameObject = AssetBundleManager.instance.GetAssetFromBundle<GameObject>("prefabs", "ResourceShop_NoGifts");
        }

        // An empty parent carries the PopupResourceShop component, and the instantiated prefab and
        // close button hang under it.
        GameObject popupGameObject = new GameObject("PopupResourceShopParent");

        GameObject resourceShopGameObject = GameObject.Instantiate(prefabGameObject) as GameObject;
        resourceShopGameObject.transform.parent = popupGameObject.transform;

        PopupResourceShop popup = popupGameObject.AddComponent<PopupResourceShop>();
        popup.mPauseGame = true;

        // The same callback serves both the normal close path and the back-button delegate.
        popup.mCloseCallback = param.Callback;
        popup.backbuttonCallback += param.Callback;
        popup.mResource = param.Resource;

        // Cursor Positions (Multiplayer)
        popup.mCursorScreenPositions = (param as PopupQueue.PopupResourceShopParameters).cursorScreenPositions;

        // Only the gem shop can have the extension strip. It is shown when ads are configured or
        // restoring transactions is available.
        if (param.Resource == Resource.Gem)
        {
            popup.hasExtension = Config.HasAds || GlobalGameObjects.InAppPurchaseManager.IsRestoreTransactionAvailable();
        }

        ResourceDisplay.ResourceGraphics resourceGraphics = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(param.Resource);
        // The close delegate checks CanProcessInputs so a press is ignored while the popup is not
        // accepting input.
        GameObject closeButtonGameObject = CreateCloseButton(
            resourceGraphics.close,
            delegate
            {
                if (popup.CanProcessInputs())
                {
                    popup.ClosePopup();
                }
            },
            popup.transform,
            resourceGraphics.buttonColor);

		// With an extension the layout's HeightPercentage drops to 0.6, and the strip takes 0.175
		// of the layout height when ads are visible, otherwise 0.15.
		ResourceShopLayout resourceShopLayout = resourceShopGameObject.GetComponent<ResourceShopLayout>();
        float extensionPercentage = 0f;
        if(popup.hasExtension)
        {
            resourceShopLayout.HeightPercentage = 0.6f;
            extensionPercentage = Config.GetAdVisibility() ? 0.175f : 0.15f;
        }
		Vector3 screenUpperRightCorner = ScreenHelper.GetScreenUpperRightCorner(true, false);
        Vector3 screenLowerLeftCorner = ScreenHelper.GetScreenLowerLeftCorner(true);
		// The layout fills 90 percent of the screen after subtracting the resource display width.
		// For example, corners (-5,-3) and (5,3) with a display width of 2 give a size of (8*0.9,
		// 6*0.9) = (7.2, 5.4).
		Vector3 layoutSize = new Vector3(
			(screenUpperRightCorner.x - screenLowerLeftCorner.x - GlobalGameObjects.ResourceDisplay.GetResourceDisplayWidth()) * 0.9f, 
            (screenUpperRightCorner.y - screenLowerLeftCorner.y) * 0.9f, 
			0f
		);
        // The centre is shifted left by half the resource display width and, with an extension,
        // raised by half its share of the height. Continuing the example with 0.15 gives x =
        // (-5+5-2)*0.5 = -1 and y = 0 + 0.5*5.4*0.15 = 0.405.
        Vector3 layoutPosition = new Vector3(
            (screenLowerLeftCorner.x + screenUpperRightCorner.x - GlobalGameObjects.ResourceDisplay.GetResourceDisplayWidth()) * 0.5f,
            (screenLowerLeftCorner.y + screenUpperRightCorner.y) * 0.5f + (0.5f * layoutSize.y) * extensionPercentage,
            0f
        );
        // The layout height shrinks by the strip's share, so in the example 5.4*0.85 = 4.59 is
        // left for the shop grid.
        float heightPercentageScale = popup.hasExtension ? (1f - extensionPercentage) : 1f;
		resourceShopLayout.Initialize(new ResourceShopLayout.ResourceShopLayoutData(
			layoutPosition,
			new Vector3(layoutSize.x, layoutSize.y * heightPercentageScale, layoutSize.z),
			popup,
			closeButtonGameObject,
			param.Resource
		));

		// The module at grid cell (0,0) supplies the default input handler, which
		// OnPurchaseSuccess falls back to when the highlighted button disappears.
		FlexGridModule flexGridModule = resourceShopLayout.GetModuleAtPosition(0, 0);
		if(flexGridModule != null)
        {
			popup.defaultInputHandler = flexGridModule.GetComponentInChildren<InputHandler>();
		}

		// The cast yields null when the cell holds some other module type, so only a real
		// GiftModule gets the close action.
		GiftModule giftModule = resourceShopLayout.GetModuleAtPosition(0, 2) as GiftModule;
        if(giftModule != null)
        {
            giftModule.PopupCloseAction = popup.ClosePopup;
        }
		
		if(popup.hasExtension)
        {
            // The requested strip height is the layout height times the strip share, 5.4*0.15 =
            // 0.81 in the example. CreateExtension turns this into mMaxScale.
            GameObject extension = popup.CreateExtension(layoutSize.y * extensionPercentage);

            extension.transform.parent = resourceShopGameObject.transform;
            // The strip is placed half the layout height below the raised centre, 0.405 - 2.7 =
            // -2.295 in the example, under the shrunken grid.
            extension.transform.position = new Vector3(layoutPosition.x, layoutPosition.y - layoutSize.y * 0.5f, layoutPosition.z);
        }

        // Add Google Analytics logging
        #region Google Analytics logging
        switch (param.Resource)
        {
            // Petal and HappyStars both log the stars view name; resources without a case log
            // nothing.
            case Resource.Gem:       GoogleAnalyticsHandler.LogView("RESOURCE_SHOP_POPUP_GEMS");  break;
            case Resource.Petal:     GoogleAnalyticsHandler.LogView("RESOURCE_SHOP_POPUP_STARS"); break;
            case Resource.Wool:      GoogleAnalyticsHandler.LogView("RESOURCE_SHOP_POPUP_WOOL");  break;
            case Resource.Wood:      GoogleAnalyticsHandler.LogView("RESOURCE_SHOP_POPUP_WOOD");  break;
            case Resource.HappyStars: GoogleAnalyticsHandler.LogView("RESOURCE_SHOP_POPUP_STARS"); break;
            default: break;
        }
        #endregion

        // Registration happens last, once the popup is fully built, and is undone in
        // ClosePopupWithMessage.
        GlobalGameObjects.InAppPurchaseManager.AddObserver(popup);

        return popup;
    }



    // Extension
    private GameObject CreateExtension(float maxScale)
    {
        // Parent Gameobject
        GameObject parent = new GameObject("Extension");

        // The tween sits on the strip's root so scaling it scales the whole strip. It is kept
        // after finishing because it is reused for opening and closing.
        mMessageTween = parent.AddComponent<TweenComponent>();
        mMessageTween.destroyOnFinish = false;

        float worldWidth = ScreenHelper.GetScreenWorldWidth();
        Vector2 boxSize = new Vector2(worldWidth, 0.2f);
        
        // When restoring is available, two half-width buttons share the row; otherwise the single
        // remove-ads box is a fixed 1.5 wide. The height is twice the base box height, 0.4, in
        // both cases.
        Vector2 removeAdsBoxSize = (GlobalGameObjects.InAppPurchaseManager.IsRestoreTransactionAvailable()) ? new Vector2(boxSize.x * 0.5f, 2f * boxSize.y) : new Vector2(1.5f, 2f * boxSize.y);

        #region Background
        // The background is 2.5 times the world width and is shifted left by half that width so it
        // is centred on the strip.
        StretchBox background = new StretchBox(
            boxSize.x * 2.5f,
            0.8f * boxSize.y,
            FONT_SIZE_TEXT,
            PopupConfiguration.RewardBackground(),
            PopupConfiguration.PopupBackgroundMaterial(),
            true);

        background.gameObject.transform.parent = parent.transform;
        background.gameObject.transform.localPosition = new Vector3(-0.5f * boxSize.x * 2.5f, -0.25f * boxSize.y, 0f);
        background.gameObject.layer = LayerID.UI;
        #endregion

        // Used both as the stretch-box border size and as the unit for icon and text margins
        // below.
        float popupBackgroundSize = 0.365f;

        #region Carrier
        // Both buttons hang under one carrier so they can be scaled together at the end.
        GameObject carrier = new GameObject("Carrier");
        carrier.transform.parent = parent.transform;
        #endregion

        #region RemoveAds
        GameObject removeAdsGameObject = new GameObject("RemoveAds");
        removeAdsGameObject.transform.parent = carrier.transform;
        removeAdsGameObject.transform.localPosition = new Vector3(0,0, -0.5f);
        removeAdsGameObject.layer = LayerID.UI;

        // Shifting left by half the box width centres the box on its button object.
        mRemoveAds = new StretchBox(
            removeAdsBoxSize.x,
            removeAdsBoxSize.y,
            popupBackgroundSize,
            PopupConfiguration.SpeechbubbleStretchbox(),
            PopupConfiguration.ShopPriceTagMaterial(),
            true);

        mRemoveAds.gameObject.transform.parent = removeAdsGameObject.transform;
        mRemoveAds.gameObject.transform.localPosition = new Vector3(-0.5f * mRemoveAds.width, -0.5f * boxSize.y - 0.25f * popupBackgroundSize, -0.5f);
        mRemoveAds.gameObject.layer = LayerID.UI;

        // Attach logic
        GemShopExtension removeAdsExtension = removeAdsGameObject.AddComponent<GemShopExtension>();
        // The identifier tells the GemShopExtension which product this button stands for.
        removeAdsExtension.CreateSpinner(removeAdsGameObject.gameObject);
        removeAdsExtension.identifier = InAppPurchaseData.Identifier.kRemoveAds;

        GameObject removeAdsPriceTagGameObject = removeAdsExtension.CreatePriceTag(mRemoveAds.gameObject, removeAdsBoxSize);
        removeAdsPriceTagGameObject.transform.localPosition = new Vector3(0.6f * removeAdsBoxSize.x, 0.03f, -0.75f);

        // Collider and input handler size match the box. The priority of 12100 is the same for
        // both buttons.
        removeAdsGameObject.AddComponent<BoxCollider>().size = new Vector3(removeAdsBoxSize.x, removeAdsBoxSize.y, 0.2f);
        removeAdsGameObject.AddComponent<ModularInputHandler>().SetPriority(12100f);

        ButtonInputHandler removeAdsButtonInputHandler = removeAdsGameObject.AddComponent<ButtonInputHandler>();
        removeAdsButtonInputHandler.OnInputEnd += removeAdsExtension.OnRemoveAdsClicked;

        GameObject removeIconGameObject = new GameObject("Icon");
        removeIconGameObject.transform.parent = mRemoveAds.gameObject.transform;
        removeIconGameObject.layer = LayerID.UI;

        SpriteRenderer removeIconGameObjectSpriteRenderer = removeIconGameObject.AddComponent<SpriteRenderer>();
        removeIconGameObjectSpriteRenderer.sharedMaterial = PopupConfiguration.ShopPriceTagMaterial();
        removeIconGameObjectSpriteRenderer.sprite = PopupConfiguration.RemoveAdsButton();

        // The icon is scaled to 0.2 and placed so its left edge meets the box's left edge, a
        // little above the vertical middle of the box's mesh.
        removeIconGameObject.transform.localScale = Constant.Vector3.one * 0.2f;
        removeIconGameObject.transform.localPosition = new Vector3(
            0.5f * removeIconGameObjectSpriteRenderer.bounds.size.x,
            0.5f * mRemoveAds.gameObject.GetComponent<MeshRenderer>().bounds.size.y + 0.125f * popupBackgroundSize,
            -1.1f);

        GameObject removeTextboxGameObject = new GameObject("Textbox");
        removeTextboxGameObject.transform.parent = mRemoveAds.gameObject.transform;

        // The text gets the box width minus the icon width minus 0.3 of the border size (0.1095
        // with 0.365), and is centred in what is left to the right of the icon.
        float removeTextboxWidth = mRemoveAds.width - removeIconGameObjectSpriteRenderer.bounds.size.x - popupBackgroundSize * 0.3f;
        removeTextboxGameObject.transform.localPosition = new Vector3(removeIconGameObjectSpriteRenderer.bounds.size.x + 0.5f * removeTextboxWidth, 0.675f * removeAdsBoxSize.y, -1.15f);

        CCText removeTextbox = Helper.CreateText(
            removeTextboxGameObject, 
            PopupConfiguration.ShopExtensionMaterial(), 
            Language.Get("T_REMOVE_ADS_HEADER")
            );

        // The height allowance is the box height minus 0.6 of the border size (0.219), leaving a
        // margin above and below the label.
        Popup.FitTextBoxInSpace(removeTextbox, removeTextboxWidth, mRemoveAds.height - popupBackgroundSize * 0.6f, 1f);
        removeTextboxGameObject.gameObject.layer = LayerID.UI;

        // Attach logic
        removeAdsExtension.InitModule(mRemoveAds, removeTextbox);

        #endregion

        #region RestoreTransactions

        // With restore available, remove-ads moves from the centre to the left at -0.275 world
        // widths, and the restore button goes at the mirrored +0.275 position.
        if (GlobalGameObjects.InAppPurchaseManager.IsRestoreTransactionAvailable())
        {
            removeAdsGameObject.transform.localPosition = new Vector3(-0.275f * boxSize.x, 0, -0.5f);

            GameObject restoreTransactionsGameObject = new GameObject("RestoreTransactions");
            restoreTransactionsGameObject.transform.parent = carrier.transform;
            restoreTransactionsGameObject.transform.localPosition = new Vector3(0.275f * boxSize.x, 0, -0.5f); 
            restoreTransactionsGameObject.layer = LayerID.UI;

            mRestoreStretchBox = new StretchBox(
                removeAdsBoxSize.x,
                removeAdsBoxSize.y,
                popupBackgroundSize,
                PopupConfiguration.SpeechbubbleStretchbox(),
                PopupConfiguration.ShopPriceTagMaterial(),
                true);

            mRestoreStretchBox.gameObject.transform.parent = restoreTransactionsGameObject.transform;
            mRestoreStretchBox.gameObject.transform.localPosition = new Vector3(-0.5f * mRestoreStretchBox.width, -0.5f * boxSize.y - 0.25f * popupBackgroundSize, -0.5f);
            mRestoreStretchBox.gameObject.layer = LayerID.UI;

            // Attach logic
            mRestoreTransactionsExtension = restoreTransactionsGameObject.AddComponent<GemShopExtension>();
            mRestoreTransactionsExtension.CreateSpinner(restoreTransactionsGameObject.gameObject);
            mRestoreTransactionsExtension.identifier = InAppPurchaseData.Identifier.kRestoreTransactions;

            restoreTransactionsGameObject.AddComponent<BoxCollider>().size = new Vector3(removeAdsBoxSize.x, removeAdsBoxSize.y, 0.2f);
            restoreTransactionsGameObject.AddComponent<ModularInputHandler>().SetPriority(12100f);

            ButtonInputHandler restoreTransactionsButtonInputHandler = restoreTransactionsGameObject.AddComponent<ButtonInputHandler>();
            restoreTransactionsButtonInputHandler.OnInputEnd += mRestoreTransactionsExtension.OnRestoreTransactionsClicked;

            GameObject restoreIconGameObject = new GameObject("Icon");
            restoreIconGameObject.transform.parent = mRestoreStretchBox.gameObject.transform;
            restoreIconGameObject.layer = LayerID.UI;

            SpriteRenderer restoreIconSpriteRenderer = restoreIconGameObject.AddComponent<SpriteRenderer>();
            restoreIconSpriteRenderer.sharedMaterial = PopupConfiguration.ShopPriceTagMaterial();
            restoreIconSpriteRenderer.sprite = PopupConfiguration.RestoreTransactionsButton();

            restoreIconGameObject.transform.localScale = Constant.Vector3.one * 0.2f;
            restoreIconGameObject.transform.localPosition = new Vector3(
                0.5f * restoreIconSpriteRenderer.bounds.size.x,
                0.5f * mRestoreStretchBox.gameObject.GetComponent<MeshRenderer>().bounds.size.y + 0.125f * popupBackgroundSize,
                -1.1f);

            GameObject restoreTextboxGameObject = new GameObject("Textbox");
            restoreTextboxGameObject.transform.parent = mRestoreStretchBox.gameObject.transform;

            float restoreTextboxWidth = mRestoreStretchBox.width - restoreIconSpriteRenderer.bounds.size.x - popupBackgroundSize * 0.3f;
            // The restore label's height matches the restore icon's local y, while the remove-ads
            // label uses 0.675 of the box height.
            restoreTextboxGameObject.transform.localPosition = new Vector3(restoreIconSpriteRenderer.bounds.size.x + 0.5f * restoreTextboxWidth, restoreIconGameObject.transform.localPosition.y, -1.15f);

            CCText restoreTransactionsTextBox = Helper.CreateText(
                restoreTextboxGameObject, 
                PopupConfiguration.ShopExtensionMaterial(), 
                Language.Get("T_RESTORE_TRANSACTIONS")
                );

            Popup.FitTextBoxInSpace(restoreTransactionsTextBox, restoreTextboxWidth, mRestoreStretchBox.height - popupBackgroundSize * 0.6f, 1f);
            restoreTextboxGameObject.gameObject.layer = LayerID.UI;


            // Each label was fitted on its own, so both are set to the smaller of the two scales
            // to make them read at one size.
            float scale = Mathf.Min(removeTextboxGameObject.transform.localScale.x, restoreTransactionsTextBox.transform.localScale.x);
            removeTextboxGameObject.transform.localScale = Constant.Vector3.one * scale;
            restoreTransactionsTextBox.transform.localScale = Constant.Vector3.one * scale;

            // Attach logic
            mRestoreTransactionsExtension.InitModule(mRestoreStretchBox, restoreTransactionsTextBox);
        }
        #endregion
        // Shrinking the carrier to 0.8 leaves the background at full width while the buttons sit
        // slightly inside it.
        carrier.transform.localScale = Constant.Vector3.one * 0.8f;

        // mMaxScale converts the requested strip height into a scale factor using the remove-ads
        // box's rendered height. It is measured here before the root's y scale is set to zero.
        mMaxScale = maxScale / mRemoveAds.gameObject.GetComponent<Renderer>().bounds.size.y;
        // The strip starts flattened to zero height and only becomes visible when the delayed
        // OpenExtension runs 0.25 real seconds later.
        parent.transform.localScale = new Vector3(parent.transform.localScale.x, 0, parent.transform.localScale.z);

        StartCoroutine(OpenExtension(0.25f, true, 0.25f));

        return parent;
    }

    /// <summary>
    /// Returns the resource passed to Create.
    /// </summary>
    public Resource GetResourceType()
    {
        return mResource;
    }

    // Gem shop
#region Gem shop extension
    private StretchBox mRemoveAds;
    private StretchBox mRestoreStretchBox;
    private GemShopExtension mRemoveAdsExtension;
    private GemShopExtension mRestoreTransactionsExtension;

    private bool hasExtension;

    private TweenComponent mMessageTween;
    private bool mExtensionOpened = false;

    private float mMaxScale;
    /// <summary>
    /// Waits the optional delay, starts the tween, then waits its full duration before recording
    /// the new state. During the animation mExtensionOpened still holds the previous value.
    /// </summary>
    IEnumerator OpenExtension(float time, bool open, float invoke = 0f)
    {
        if (invoke > 0f)
        {
            yield return StartCoroutine(Helper.WaitForRealSeconds(invoke));
        }

        PlayExtensionAnimation(time, open);
        yield return StartCoroutine(Helper.WaitForRealSeconds(time));

        mExtensionOpened = open;
    }

    /// <summary>
    /// Opening grows the y scale from 0 to mMaxScale with an elastic ease, and closing shrinks it
    /// linearly back to 0. x and z stay at mMaxScale in both directions.
    /// </summary>
    public void PlayExtensionAnimation(float time, bool open)
    {

        bool active = true;
        if (open)
        {
            active = true;
            StartCoroutine(mMessageTween.Run(new Tween[]{new TweenValueScale(mMessageTween.gameObject.transform, 
                                                                             new Vector3(1, 0, 1)*mMaxScale, 
                                                                             Vector3.one*mMaxScale, 
                                                                             time, 
                                                                             Tween.TweenType.kTweenElasticOut)}));
        }
        else
        {
            active = false;
            StartCoroutine(mMessageTween.Run(new Tween[]{new TweenValueScale(mMessageTween.gameObject.transform, 
                                                                             Vector3.one*mMaxScale, 
                                                                             new Vector3(1, 0, 1)*mMaxScale, 
                                                                             time, 
                                                                             Tween.TweenType.kTweenLinear)}));
        }
        
        // Colliders, inactive ones included, are switched on when opening begins and off as soon
        // as closing begins. This keeps hidden buttons from receiving input.
        Collider[] colliders = mMessageTween.GetComponentsInChildren<Collider>(true);
        for(int i = 0;i < colliders.Length;i++)
        {
             colliders[i].enabled = active;
        }
    }

        #region IPurchaseObserver

       
        /// <summary>
        /// Reacts only when the strip holds the remove-ads button alone, that is when restoring is
        /// unavailable, by collapsing it over 0.15 seconds.
        /// </summary>
        public void OnPurchaseSuccess()
        {
            if (hasExtension && !GlobalGameObjects.InAppPurchaseManager.IsRestoreTransactionAvailable())
            {
                StartCoroutine(OpenExtension(0.15f, false));

                GamepadUIBaseInputHandler gamepadUIBaseInputHandler = GetComponent<GamepadUIBaseInputHandler>();

                // check if any of the extension inputHandlers is highlighted
                if (gamepadUIBaseInputHandler.GetClaimedGamepadIndex() >= 0)
                {
                    InputHandler[] extensionInputHandlers = mMessageTween.GetComponentsInChildren<InputHandler>(true);

                    InputHandler highlightedInputHandler = gamepadUIBaseInputHandler.GetHighlightedInputHandler();

                    for (int i = 0; i < extensionInputHandlers.Length; ++i)
                    {
                        if (highlightedInputHandler == extensionInputHandlers[i])
                        {
                            gamepadUIBaseInputHandler.HighlightInputHandler(defaultInputHandler);
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Failures leave the strip and highlight as they are.
        /// </summary>
        public void OnPurchaseFailure()
        {
        }
        /// <summary>
        /// Item information updates need no change to this popup.
        /// </summary>
        public void OnItemInformationUpdated()
        {
        }
        #endregion
#endregion
}
