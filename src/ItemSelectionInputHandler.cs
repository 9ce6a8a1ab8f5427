/*
 * Builds and drives a vertically scrolling shop list for one category: subcategory tiles first,
 * then that category's shop items, all parented to a wrapper object whose local y acts as the
 * scroll offset. Init creates the wrapper, the clipping materials and the tiles. AddItems lays the
 * tiles out, and UpdateItemLayout sorts unlocked items before locked ones, repositions them and
 * refills mItemHeights, which GetCurrentShopItem and GetCurrentCategory walk to map a screen
 * position to a tile. Mouse, touch and gamepad input all funnel into InputBegin, InputUpdate and
 * InputEnded. These scroll the list, turn short presses into clicks and, once the pointer leaves
 * the shop to the right, either start an item drag or hand input to a prop placement handler.
 * LateUpdate adds scroll inertia from the recorded per-frame changes and eases the wrapper back
 * inside its bounds, and registered input modules are forwarded the raw input events.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;

public class ItemSelectionInputHandler : InputHandler, INullableUnityObject, IInputModuleDispatcher, ILongPressFilter, IHighlightRequester {    

	/// <summary>
	/// Tile edge as a fraction of the shop width; the layout and hit-test code multiply it by
	/// GetShopWidth and 0.9, so a shop width of 1 gives 0.72 world-unit tiles.
	/// </summary>
	public const float SHOP_ITEM_EDGE_LENGTH = 0.8f;

	public const float SHOP_PRICETAG_HEIGHT = 0.3f;
	
	/// <summary>
	/// Gap between tiles as a fraction of the shop width; a shop width of 1 gives a 0.15 world-unit
	/// gap above and between tiles.
	/// </summary>
	public const float SHOP_ITEM_OFFSET = 0.15f;

	private const float CLIPPING_OFFSET_TOP = 0.05f;
	/// <summary>
	/// World height of the visible list area. The wrapper y that places the top of the list at the
	/// top of this area equals this value, and both scroll bounds are derived from it.
	/// </summary>
	private float mHeightOfShownItems;

	/// <summary>
	/// The getter throws until Init assigns the wrapper, so any code reaching it before Init fails
	/// loudly instead of working on a missing object.
	/// </summary>
	public GameObject itemSelectionWrapper { 
		get{
			if(_itemSelectionWrapper == null)
			{
				throw new System.MethodAccessException("NOPE");
			}
			return _itemSelectionWrapper;
		}
		set{_itemSelectionWrapper = value;}
	}

	public Material material;
	public Material materialGrayscaled;
	/// <summary>
	/// One clipping text material per Resource value, indexed by (int)Resource and filled in
	/// SetupMaterials; GetPriceTagMaterial reads it by the same index.
	/// </summary>
	private Material[] mMaterialPriceTagLabel;

	/// <summary>
	/// Scroll slack in world units: the lowest bound sits this far below mHeightOfShownItems and
	/// the highest this far past calculatedHeight.
	/// </summary>
	private float mMinScrollOffsetBorder = 0.1f;
	public Sprite backgroundBox;
    public Sprite backgroundBoxForeground;
	/// <summary>
	/// Total list height in world units, taken as the absolute value of the running layout offset
	/// after the last tile and its gap; GetHighestScrollPosition reads it.
	/// </summary>
	public float calculatedHeight;

    public ShopItem.ShopItemCategory category;
    /// <summary>
    /// Reordered in place by UpdateItemLayout (unlocked first), so after layout an index here
    /// matches mItemHeights at that index plus the subcategory count.
    /// </summary>
    public ShopItem[] CategoryShopItems = new ShopItem[0];
	public Sprite subcategoryBackground;
	public Sprite iconBackground;
	public Sprite iconBackgroundSmall;

	protected ShopHud mShopHud;
	/// <summary>
	/// Tile heights in list order: one entry per subcategory, then one per shop item; the hit test
	/// walks it to find which tile a tap falls in.
	/// </summary>
	private List<float> mItemHeights;

    // moved item selector so that it is always child of the backgound gameobject.
    private GameObject _itemSelectionWrapper;

	/// <summary>
	/// Extra input consumers that are forwarded the raw mouse, touch and gamepad events;
	/// AddInputModule keeps each module at most once.
	/// </summary>
	private List<IInputModule> mInputModules = new List<IInputModule>();

	protected Vector2 mLastFramesInputPosition;
	protected Vector3 mInitialInputPosition;
	protected float mLastInputBegin;
	/// <summary>
	/// Stays true from input start until the pointer moves more than 20 pixels, a drag ends, or a
	/// click fires; InputEnded only clicks while it is still set.
	/// </summary>
	protected bool mInputStillClick = false;

	private ShopItem mCurrentlySelectedShopItem;

	/// <summary>
	/// Maps each shop item to its tile; Dictionary.Add in AddItems throws if the same item appears
	/// twice in CategoryShopItems.
	/// </summary>
	private Dictionary<ShopItem, ShopHudItem> mShopItemShopHudItem;

	/// <summary>
	/// Set only by InputUpdate when a non-placeable item drag starts; placeable items hand input to
	/// a prop handler and never set it.
	/// </summary>
	private bool mIsDragging = false;
	public Material textGrayscaled;
	public Material materialChargesText;
	/// <summary>
	/// The description whose long-press popup is showing, kept so LongpressGone can end it.
	/// </summary>
	private ItemDescription mLongPressedItem;

	private bool mInitialized = false;

	/// <summary>
	/// this function initializes the itemselectioninputhandler
	/// DO NOT CALL IT TWICE
	/// </summary>
	public void Init()
	{
		// Repeated calls return here, so subscriptions and the collider are added only once.
		if(mInitialized == true)
		{
			return;
		}

		mInitialized = true;

	    // Takes the first LongPressable among the children, inactive ones included; indexing [0]
	    // throws IndexOutOfRangeException if there is none.
	    var longpress = this.GetComponentsInChildren<LongPressable>(true)[0];
        longpress.callbackSuccess += Longpressed;
        longpress.callbackInputEnd += LongpressGone;
        mPriority = PRIORITY_HUD_SHOP;

        // Must be assigned before SetupMaterials and AddItems, which read the shop HUD's charges
        // material and shop width.
        mShopHud = GlobalGameObjects.ShopHud;

		// Created here because InputBegin, InputEnded and RenewItems all use this list.
		mBouncedShopObjects = new List<HighlightableShopObject>();

        // The wrapper carries every tile, so moving its local y scrolls the whole list; the tiny
        // negative z keeps it just in front of this object.
        itemSelectionWrapper =  new GameObject("_Wrapper");
		itemSelectionWrapper.transform.parent = this.transform;
		itemSelectionWrapper.transform.localPosition = new Vector3(0, 0, -0.0001f);
		itemSelectionWrapper.transform.localScale = Constant.Vector3.one;

        mHeightOfShownItems = ScreenHelper.GetScreenWorldHeight();
        
        SetupMaterials();

		calculatedHeight = 0f;
		// When CategoryShopItems is null the tile lists stay unset, so RenewItems and the input
		// hit tests would fail until items are added.
		if (CategoryShopItems != null) {
			AddItems();
		}

        mShopHud.shopOpenStateChangedCallback += OnShopOpenStateChanged;

        // The wrapper's y is about zero at this point, so the clamp raises it to the lowest bound,
        // mHeightOfShownItems minus 0.1, showing the list from its top.
        itemSelectionWrapper.transform.localPosition = ClampItemSelectionPositionInBounds(false);

        // These three subscriptions are undone in OnDestroy; each one rebuilds the layout when the
        // usable screen height changes.
        Config.OnAdsDisabled += OnScreenLayoutChanged;
        Config.OnAdsEnabled += OnScreenLayoutChanged;
        Config.OnLayoutChanged += OnScreenLayoutChanged;

        var collider = gameObject.AddComponent<BoxCollider>();
	    // The input area is 90% of the shown height, centered at half that height, so with a shown
	    // height of 10 it spans y 0.5 to 9.5 locally; mInputAreaHeight keeps that 9 for ShowItem.
	    collider.size = new Vector3(mShopHud.GetShopWidth(), mHeightOfShownItems*0.9f, 0);
	    collider.center = new Vector3(0, mHeightOfShownItems/2, 0);
	    mInputAreaHeight = collider.size.y;
    }

    protected override void OnDestroy()
    {
        Config.OnAdsDisabled -= OnScreenLayoutChanged;
        Config.OnAdsEnabled -= OnScreenLayoutChanged;
        Config.OnLayoutChanged -= OnScreenLayoutChanged;

        // The shop HUD unsubscribe is skipped while the application quits or a scene loads.
        if(!Config.applicationHasQuit && !SceneManager.isLoadingScene && mShopHud != null)
        {
            mShopHud.shopOpenStateChangedCallback -= OnShopOpenStateChanged;
        }
    }

    private void OnShopOpenStateChanged()
    {
        // Drops every claimed input so no pointer stays attached to the list across an open or
        // close.
        ReleaseAllInputs();

        if(mIsDragging)
        {
            mIsDragging = false;
            mDraggingShopItem = null;
            // A drag in progress is cancelled: the shop slides back, highlighting stops, and any
            // drag icon still present gets ItemNotUsed.
            mShopHud.MoveShopIntoScreen(true);
            GlobalGameObjects.ObjectHighlightHandler.RemoveHighlightRequester(this);
            // in case the item was not yet dropped:
            if(mDragGameObject != null)
            {
                mDragGameObject.AddComponent<ItemNotUsed>();
            }
        }
    }

    private void OnScreenLayoutChanged()
    {
        // Captured before the shown height changes, so the scroll correction below can compare old
        // and new lowest bounds.
        var lowestScrollPosition = GetLowestScrollPosition();

        Vector3 topLeft = ScreenHelper.GetScreenUpperRightCorner(true, false);
        Vector3 bottomRight = ScreenHelper.GetScreenLowerLeftCorner(true);

        // Only the y values of the two corners are used; their difference is the new visible world
        // height.
        mHeightOfShownItems = topLeft.y - bottomRight.y;

        // Tiles are rebuilt from scratch because tile sizes and gaps depend on the shop width,
        // which may change with the layout.
        RenewItems();
        BoxCollider collider = GetComponent<BoxCollider>();
        collider.size = new Vector3(mShopHud.GetShopWidth(), mHeightOfShownItems * 0.9f, 0);
        collider.center = new Vector3(0, mHeightOfShownItems / 2, 0);
        mInputAreaHeight = collider.size.y;

        // Scrolls only when the lowest bound dropped. For example, an old bound of 9.9 and a new
        // one of 8.9 scrolls by -1.0; a rise gives min(positive, 0) = 0 and leaves the correction
        // to LateUpdate's clamp.
        ScrollItemSelection(Mathf.Min(GetLowestScrollPosition()-lowestScrollPosition,0));
    }

	private void SetupMaterials()
	{
		// One clipping rectangle and fade value shared by every material built here, so all list
		// graphics clip to the same area.
		float clippingWidth = 0.75f;
		float clippingHeight = 1f;
		float clippingOffsetX = 0.125f;
		float clippingOffsetY = 0.6f;
		float fadeModifier = 29f;

		// Sprites drawn with this material are clipped by the matrix that Update sets each time
		// this transform changes.
		material = new Material (ShaderID.ClippingMatrixSprite);
		material.SetColor(ShaderID.Color, Constant.Color.white);
		SetMaterialClippingValues(material, clippingWidth, clippingHeight, clippingOffsetX, clippingOffsetY, fadeModifier);
		
		materialGrayscaled = new Material (ShaderID.ClippingMatrixSprite);
		materialGrayscaled.SetColor(ShaderID.Color, Constant.Color.white);
		// Same as the plain sprite material but with desaturation switched on; AddItems uses it
		// for icons of locked subcategories.
		materialGrayscaled.SetFloat(ShaderID.DesaturateFromAlpha, 1.0f);
		SetMaterialClippingValues(materialGrayscaled, clippingWidth, clippingHeight, clippingOffsetX, clippingOffsetY, fadeModifier);

		// build material for the charges text
		materialChargesText = new Material(ShaderID.ClippingMatrixText);
        // Copies the shop HUD's charges text look onto a clipping text shader; EdgeMin and EdgeMax
        // take that material's MainMin and MainMax values.
        materialChargesText.name = mShopHud.chargesTextMaterial.name;
		materialChargesText.mainTexture = mShopHud.chargesTextMaterial.mainTexture;
		materialChargesText.SetColor(ShaderID.OutlineColor, mShopHud.chargesTextMaterial.GetColor(ShaderID.OutlineColor));
		materialChargesText.SetFloat(ShaderID.OutlineMin, mShopHud.chargesTextMaterial.GetFloat(ShaderID.OutlineMin));
		materialChargesText.SetFloat(ShaderID.OutlineMax, mShopHud.chargesTextMaterial.GetFloat(ShaderID.OutlineMax));
		materialChargesText.SetColor(ShaderID.MainColor, mShopHud.chargesTextMaterial.GetColor(ShaderID.MainColor));
		materialChargesText.SetFloat(ShaderID.EdgeMin, mShopHud.chargesTextMaterial.GetFloat(ShaderID.MainMin));
		materialChargesText.SetFloat(ShaderID.EdgeMax, mShopHud.chargesTextMaterial.GetFloat(ShaderID.MainMax));
		SetMaterialClippingValues(materialChargesText, clippingWidth, clippingHeight, clippingOffsetX, clippingOffsetY, fadeModifier);

		// build materials for price tag labels
		Array values = Enum.GetValues(typeof(Resource));

		// Sized by the count of Resource values and indexed by (int)r, which requires each
		// Resource value to lie between 0 and that count minus one.
		mMaterialPriceTagLabel = new Material[values.Length];

		foreach (Resource r in values) {
			// Each label copies the texture, outline and main color settings of the resource
			// display's price material, then gets the shared clipping values.
			Material material = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(r).priceMaterial;
			mMaterialPriceTagLabel[(int)r] = new Material (ShaderID.ClippingMatrixText);
			mMaterialPriceTagLabel[(int)r].mainTexture = material.mainTexture;
			mMaterialPriceTagLabel[(int)r].SetColor(ShaderID.OutlineColor, material.GetColor (ShaderID.OutlineColor));
			mMaterialPriceTagLabel[(int)r].SetFloat(ShaderID.OutlineMin, material.GetFloat (ShaderID.OutlineMin));
			mMaterialPriceTagLabel[(int)r].SetFloat(ShaderID.OutlineMax, material.GetFloat (ShaderID.OutlineMax));
			mMaterialPriceTagLabel[(int)r].SetColor(ShaderID.MainColor, material.GetColor(ShaderID.MainColor));
			mMaterialPriceTagLabel[(int)r].SetFloat(ShaderID.MainMin, material.GetFloat(ShaderID.MainMin));
			mMaterialPriceTagLabel[(int)r].SetFloat(ShaderID.MainMax, material.GetFloat(ShaderID.MainMax));
			SetMaterialClippingValues(mMaterialPriceTagLabel[(int)r], clippingWidth, clippingHeight, clippingOffsetX, clippingOffsetY, fadeModifier);
		}
		// textGrayscaled is the same Material object as the price label for index 1, so the colors
		// set below apply to both.
		textGrayscaled = mMaterialPriceTagLabel[1];
		textGrayscaled.SetColor(ShaderID.OutlineColor, new Color(1f, 1f, 1f, 1f));
		textGrayscaled.SetColor(ShaderID.MainColor, new Color(.5f, .5f, .5f, 1f));
	}

	/// <summary>
	/// Writes the five clipping and fade parameters to one material; called once per material built
	/// in SetupMaterials.
	/// </summary>
	private void SetMaterialClippingValues(Material _material, float clippingWidth, float clippingHeight, float clippingOffsetX, float clippingOffsetY, float fadeModifier)
	{
		_material.SetFloat(ShaderID.ClippingWidth, clippingWidth);
		_material.SetFloat(ShaderID.ClippingHeight, clippingHeight);
		_material.SetFloat(ShaderID.ClippingOffsetX, clippingOffsetX);
		_material.SetFloat(ShaderID.ClippingOffsetY, clippingOffsetY);
		_material.SetFloat(ShaderID.FadeModifier, fadeModifier);
	}

	/// <summary>
	/// Requires AddItems to have run once so the tile lists exist; destroys every subcategory and
	/// item tile, then lays out a fresh set.
	/// </summary>
	public void RenewItems()
	{
        // Bounce bookkeeping refers to tiles about to be destroyed, so it is emptied first.
        if (mBouncedShopObjects != null)
        {
            mBouncedShopObjects.Clear();
        }

        // remove old shop objects
        for (int i = 0; i < mSubcategories.Count; i++)
        {
            var so = mSubcategories[i];
            Destroy(so.gameObject);
        }
        for (int i = 0; i < mShopItems.Count; i++)
        {
            var shi = mShopItems[i];
			// Every entry of mShopItems is a ShopHudItem, so this cast succeeds; delegate and
			// effect cleanup happens before the object is destroyed.
			ShopHudItem shihi = shi as ShopHudItem;
			shihi.RemoveDelegateDependencies();
			shihi.RemoveUnlockedEffect();
            Destroy(shi.gameObject);
        }

        // add new shop objects
        AddItems();
	}

    /// <summary>
    /// Creates a tile for each child subcategory, then one for each shop item, recording every tile
    /// height in mItemHeights. With a shop width of 1, tiles are 0.72 and gaps 0.15: the first
    /// subcategory centers at -0.15 - 0.36 = -0.51, the running offset then drops by 0.87 per
    /// subcategory, and a further 0.51 gap follows the last subcategory. Ends with
    /// UpdateItemLayout, which sorts and repositions the item tiles.
    /// </summary>
    private void AddItems()
    {
        mItemHeights = new List<float>();

        // The running offset starts one gap below the wrapper origin, and every tile is placed
        // downward from there, at negative local y.
        var shopitemoffset = ItemSelectionInputHandler.SHOP_ITEM_OFFSET * GlobalGameObjects.ShopHud.GetShopWidth();
        var heightSpace = -shopitemoffset;

        mShopItemShopHudItem = new Dictionary<ShopItem, ShopHudItem>();

        calculatedHeight = 0;

        var tempItemHight = 0f;
        var firstItemHight = 0f;

        // cache variables
        var shopItemHeight = ItemSelectionInputHandler.SHOP_ITEM_EDGE_LENGTH * GlobalGameObjects.ShopHud.GetShopWidth() * 0.9f;

        // add all subcategory shopitemshud
        mSubcategories = new List<HighlightableShopObject>();
        // The lists and lookup tables are rebuilt on every call, so references to earlier tiles
        // are dropped here.
        mItemCategoryToSubcategoy = new Dictionary<ShopItem.ShopItemCategory, SubCategoryShopItem>(new ShopItem.ShopItemCategoryComparer());
        mShopItems = new List<HighlightableShopObject>();

        ShopItem.ShopItemCategory[] childCategorys = ShopItemCategoryRelations.GetChildCategorysFor(category);
        Environments currentEnv = GlobalGameObjects.EnvironmentsManager.CurrentEnvironment;
        // Subcategory tiles come first in both the layout and mItemHeights; the hit tests depend
        // on that order.
        foreach (var subcategory in childCategorys)
	    {
			GameObject go = new GameObject(subcategory.ToString());
			var subcategoryBackgroundSi = go.AddComponent<SubCategoryShopItem>();
			go.layer = gameObject.layer;

			go.transform.parent = itemSelectionWrapper.transform;
			// The tile center sits half a tile below the running offset.
			go.transform.localPosition = new Vector3(0, heightSpace - shopItemHeight / 2, -0.00001f);
			// Scales the tile so the larger side of the background sprite equals the tile height.
			go.transform.localScale = Constant.Vector3.one * (shopItemHeight / Mathf.Max(subcategoryBackground.bounds.size.y, subcategoryBackground.bounds.size.x));

			var subcategoryItemDescription = go.AddComponent<ItemDescription>();
			subcategoryItemDescription.layer = gameObject.layer;
			subcategoryItemDescription.headline = GlobalGameObjects.ShopItemHolder.GetCategoryHeadline(subcategory);
			subcategoryItemDescription.description = GlobalGameObjects.ShopItemHolder.GetCategoryContent(subcategory);
			
			var subcategoryBackgroundGo = new GameObject("subcategoryBackground");
			
			subcategoryBackgroundSi.category = subcategory;
	        Environments itemEnv = ShopItemHolder.GetInstance().GetCategoryEnvironment(subcategory);
            // A subcategory is locked only when its environment is defined and differs from the
            // current one.
            subcategoryBackgroundSi.SetLocked(itemEnv != Environments.kUndefined && itemEnv != currentEnv);

			var subcategoryBackgroundRenderer = subcategoryBackgroundGo.AddComponent<SpriteRenderer>();
			subcategoryBackgroundGo.transform.parent = go.transform;
			subcategoryBackgroundGo.transform.localScale = Constant.Vector3.one;
			subcategoryBackgroundGo.layer = LayerID.UI;

			subcategoryBackgroundRenderer.sprite = subcategoryBackground;
			subcategoryBackgroundRenderer.sharedMaterial = material;
			
	        // sub category icons
			var icon = GlobalGameObjects.ShopItemHolder.GetCategoryIcon(subcategory);
			GameObject iconSprite = new GameObject("_iconSprite");
			iconSprite.transform.parent = go.transform;
			iconSprite.transform.localPosition = new Vector3(0, 0, -0.000001f);
			iconSprite.layer = gameObject.layer;
			iconSprite.transform.localScale = Constant.Vector3.one;
			// The background sits a millionth of a unit behind the icon on z, so the icon draws on
			// top.
			subcategoryBackgroundGo.transform.localPosition = iconSprite.transform.localPosition + Constant.Vector3.forward * 0.000001f;
			subcategoryBackgroundGo.transform.localScale = iconSprite.transform.localScale;
			var iconRenderer = iconSprite.AddComponent<SpriteRenderer>();

			iconRenderer.sprite = icon;

			// Locked icons use the desaturating material with their renderer color alpha set to 0;
			// unlocked ones share the plain material.
			if (subcategoryBackgroundSi.IsLocked())
			{

				iconRenderer.material = materialGrayscaled;

				Color col = iconRenderer.color;
				col.a = 0;
				iconRenderer.color = col;
			}
			else
			{
				iconRenderer.sharedMaterial = material;
			}

			if (firstItemHight == 0)
			{
				firstItemHight = shopItemHeight;
			}

			// One height entry per subcategory, in the same order as childCategorys.
			mItemHeights.Add(shopItemHeight);

			heightSpace -= shopItemHeight + shopitemoffset;

            mSubcategories.Add(subcategoryBackgroundSi);
            // Lets InputBegin and Longpressed go from a hit-tested category to its tile.
            mItemCategoryToSubcategoy.Add(subcategory, subcategoryBackgroundSi);
		}

		// add gap between category and items
		heightSpace -= shopItemHeight/2 + shopitemoffset;
        
        // Position passed to each ShopHudItem, in CategoryShopItems order before sorting.
        int index = 0;

        // go through shop items
        foreach (ShopItem item in CategoryShopItems)
        {
			GameObject itemGameObject = new GameObject( item.GetType().ToString() );

			itemGameObject.layer = gameObject.layer;

			itemGameObject.transform.parent = itemSelectionWrapper.transform;
            itemGameObject.transform.localScale = Constant.Vector3.one;

			ShopHudItem shopHudItem = itemGameObject.AddComponent<ShopHudItem>();
            // The tile is positioned later by UpdateItemLayout; only its parent and scale are set
            // here.
            shopHudItem.Init(this, item, material, index);
			ShopItemDescription shopItemDescription = itemGameObject.AddComponent<ShopItemDescription>();

			shopItemDescription.layer = gameObject.layer;
            shopItemDescription.shopItem = item;

			mShopItems.Add(shopHudItem);
			mShopItemShopHudItem.Add(item, shopHudItem);

            // Item tiles report their own height, which can differ from the subcategory tile size.
            tempItemHight = shopHudItem.GetHeight();

            if (firstItemHight == 0f)
                firstItemHight = tempItemHight;


            // remove the height of the item
            heightSpace -= (tempItemHight + shopitemoffset);

            // The item heights follow the subcategory entries; UpdateItemLayout overwrites them in
            // sorted order.
            mItemHeights.Add(tempItemHight);

			// unlocked effect:
			if(item.hasUnseenUnlock && !item.isLocked && !item.HasCharges())
			{
				// The unlock effect shows only for items with an unseen unlock that are unlocked
				// and have no charges.
				shopHudItem.AddUnlockedEffect();
			}
            index++;
		}
		// This value is recomputed at once by UpdateItemLayout, which uses the same spacing rules.
		calculatedHeight = Mathf.Abs(heightSpace);
		UpdateItemLayout();
    }

	#region update
	void Update()
	{
		// Runs only when this transform moved and resets the flag afterward, so the clipping
		// matrix is uploaded once per change.
		if (transform.hasChanged) {
			// Clipping is computed in the shop HUD's local space, so every clipping material gets
			// the HUD's world-to-local matrix.
			Matrix4x4 invertedMatrix = mShopHud.transform.worldToLocalMatrix;
			if (material != null) {
				material.SetMatrix (ShaderID.Matrix, invertedMatrix);
			}
			if (materialGrayscaled != null) {
				materialGrayscaled.SetMatrix (ShaderID.Matrix, invertedMatrix);
			}
			if (materialChargesText != null) {
				materialChargesText.SetMatrix (ShaderID.Matrix, invertedMatrix);
			}
			if (mMaterialPriceTagLabel != null) {
				for (int i=0; i<mMaterialPriceTagLabel.Length; i++) {
					mMaterialPriceTagLabel [i].SetMatrix (ShaderID.Matrix, invertedMatrix);
				}
			}
			transform.hasChanged = false;
		}
	}

    /// <summary>
    /// Returns true when input was handed to a new prop placement handler, which makes the caller
    /// release its own claim; returns false when a floating drag icon was created instead.
    /// </summary>
    public bool DragStart(Vector3 screenPosition)
    {
        // item being dragged here is a placeable item

		if ((mDraggingShopItem.itemType == ShopItem.ShopItemType.kTypePlaceableItem) && (screenPosition.x > mShopHud.GetCurrentWidth())) {
            // A placeable item dragged past the visible shop edge becomes a real prop at once and
            // needs no highlight targets.
            GlobalGameObjects.ObjectHighlightHandler.RemoveHighlightRequester(this);
            PlaceablePropInputHandler newPropHandler = PlaceablePropInputHandler.CreateObject(mDraggingShopItem.poolType, mDraggingShopItem.poolVariation, null, null, null, mDraggingShopItem, false, screenPosition);
            mPlacingGameObject = newPropHandler.gameObject;
			newPropHandler.OnAcceptButtonClicked += OnLostSelectedItem;
			newPropHandler.OnCancelButtonClicked += () => OnLostSelectedItem(null);
			// Passes the current pointer to the prop handler so the same press keeps moving the
			// prop.
			GiveInputsToHandler (newPropHandler);
			newPropHandler.transform.position = newPropHandler.GetTargetPosition (screenPosition);
            mShopHud.MoveShopIntoScreen(false);
            GlobalGameObjects.DiscountManager.UpdateDiscountTimer(false);
            return true;
        }
        
		// Non-placeable items drag a floating icon, placed one unit toward the camera from the
		// pointer.
		mDragGameObject = mShopHud.GetDragShopItem(mDraggingShopItem.icon, mDraggingShopItem.overlayImage, mDraggingShopItem.overlayColor);
        mDragGameObject.transform.position = GetReferenceCamera().ScreenToWorldPoint(screenPosition-Constant.Vector3.forward);
        mDraggingScreenPos = screenPosition;

        // Registering makes the highlight handler call GetHighlightProperties, which reports the
        // dragged item's mask and pointer.
        GlobalGameObjects.ObjectHighlightHandler.AddHighlightRequester(this);
        
        mShopHud.MoveShopIntoScreen(false);
        GlobalGameObjects.DiscountManager.UpdateDiscountTimer(false);
        GlobalGameObjects.ScreenshotDisplay.DisableButton();
        return false;
    }

    /// <summary>
    /// Clamping a zero position raises y to the lowest bound, which shows the list from its top.
    /// </summary>
    public void MoveToTop()
    {
        itemSelectionWrapper.transform.localPosition = ClampItemSelectionPositionInBounds(false, Constant.Vector3.zero);
    }

    /// <summary>
    /// Keeps the drag icon under the pointer and stores the position for DragEnd and
    /// GetHighlightProperties.
    /// </summary>
    void DragUpdate(Vector3 screenPosition)
    {
        mDraggingScreenPos = screenPosition;

        mDragGameObject.transform.position = GetReferenceCamera().ScreenToWorldPoint(screenPosition - Constant.Vector3.forward);

        // usually used for prop placing
        ApplyCameraScrolling(screenPosition, mInitialInputPosition);
    }

	/// <summary>
	/// Runs when the prop handler reports accept or cancel: clears the placing reference and slides
	/// the shop back with the discount timer running.
	/// </summary>
	void OnLostSelectedItem(InputHandler sender)
	{
		mPlacingGameObject = null;
        mShopHud.MoveShopIntoScreen(true);
        GlobalGameObjects.DiscountManager.UpdateDiscountTimer(true);
    }

	/// <summary>
	/// The icon for a non-placeable drag; DragEnd destroys it on a successful drop or tags it with
	/// ItemNotUsed.
	/// </summary>
	GameObject mDragGameObject;
	/// <summary>
	/// The prop object under placement; while it or the drag icon exists, GetIsPlacingProp returns
	/// true.
	/// </summary>
	public GameObject mPlacingGameObject;
    Vector3 mDraggingScreenPos;
    ShopItem mDraggingShopItem;

    /// <summary>
    /// Always restores the shop and the screenshot button. For non-placeable items it plays the
    /// button sound and activates the item on the highlighted object if a mask matches.
    /// </summary>
    void DragEnd(Vector3 screenPosition)
    {
        GlobalGameObjects.ScreenshotDisplay.EnableButton();
        mShopHud.MoveShopIntoScreen(true);
        GlobalGameObjects.DiscountManager.UpdateDiscountTimer(true);
		if (mDraggingShopItem.itemType != ShopItem.ShopItemType.kTypePlaceableItem) {
		    MasterAudio.PlaySound("Button");
            // check if highlighted object can be clicked:
	        InputHandler highlightedObject = GlobalGameObjects.ObjectHighlightHandler.GetHighlightedObject(this);
            if(highlightedObject != null)
            {
                // moved code to the if so that we can retry dropping it when no item was highlighted:
                bool highlightFits = false;
                // The drop fits when any Highlightable found on the object or its children shares
                // at least one bit with the item's mask.
                foreach (var mono in highlightedObject.GetComponentsInChildren<MonoBehaviour>())
                {
                    var highlightable = mono as Highlightable;
                    if (highlightable != null)
                    {
                        // Example: a mask of 0b0110 against an item mask of 0b0100 gives 0b0100,
                        // which is greater than 0 and fits; 0b0001 against 0b0100 gives 0 and does
                        // not.
                        highlightFits = highlightFits ||
                                        ((highlightable.GetHighlightMask() & mDraggingShopItem.GetHighlightBitMask()) >
                                         0);
                        if (highlightFits)
                            break;
                    }
                }
                if (highlightFits)
                {
                    // activate the item
                    mDraggingShopItem.ActivateItem(highlightedObject);
                    // A successful activation consumes the icon and returns before
                    // mInputStillClick is reset.
                    Destroy(mDragGameObject);
                    return;
                }
            }

            // Without a fitting target, the icon is set at the last drag position and gets
            // ItemNotUsed.
            mDragGameObject.transform.position = GlobalGameObjects.UICamera.ScreenToWorldPoint(mDraggingScreenPos);
            mDragGameObject.AddComponent<ItemNotUsed>();
        
		}
		mInputStillClick = false;
    }
    
	#endregion

	#region input events

	/// <summary>
	/// Records start position and time for the click and long-press checks, then picks the item to
	/// drag. The shop HUD's selected item wins; otherwise it is the item under the pointer. Tiles
	/// under the pointer bounce up and are remembered for InputEnded.
	/// </summary>
	public void InputBegin(Vector2 screenPosition, int claimedController = -1)
    {
        mInitialInputPosition = screenPosition;
        mLastFramesInputPosition = screenPosition;
        mLastInputBegin = Time.realtimeSinceStartup;
        if(mShopHud.GetSelectedShopItem() != null)
        {
            mDraggingShopItem = mShopHud.GetSelectedShopItem().GetShopItem();
        }
        else
        {
            mDraggingShopItem = GetCurrentShopItem(mInitialInputPosition);
        }
		// The chest scrolling animation starts on every press, whether the press becomes a scroll,
		// click or drag.
		mShopHud.chestAnimationController.PlayAnimation("chest_open_scrolling");
        mInputStillClick = true;

        // play bounce up effect
        ShopItem bouncedItem = GetCurrentShopItem(screenPosition);
        if (bouncedItem != null)
        {
            mShopItemShopHudItem[bouncedItem].BounceUp();
            mBouncedShopObjects.Add(mShopItemShopHudItem[bouncedItem]);
        }

        ShopItem.ShopItemCategory bouncedCategory = GetCurrentCategory(screenPosition);
        // The lookup skips positions whose category has no tile, such as gaps or item rows.
        if (mItemCategoryToSubcategoy.ContainsKey(bouncedCategory))
        {
            mItemCategoryToSubcategoy[bouncedCategory].BounceUp();
            mBouncedShopObjects.Add(mItemCategoryToSubcategoy[bouncedCategory]);
        }
    }

    /// <summary>
    /// A release counts as a click only when no drag is running, the pointer stayed within 20
    /// pixels of the start and less than Config.LongPressDuration has passed; a running drag ends
    /// through DragEnd instead.
    /// </summary>
    public void InputEnded(Vector2 screenPosition, int claimedController = -1)
    {
        if (mIsDragging == false)
        {
            if (Vector3.Distance(screenPosition, mInitialInputPosition) > 20)
            {
                mInputStillClick = false;
            }
            if (mInputStillClick)
            {
                if (Time.realtimeSinceStartup - mLastInputBegin < Config.LongPressDuration)
                {
                    // The controller index is passed on, so a gamepad press opens the cursor or
                    // placement flow in Clicked rather than toggling selection.
                    Clicked(screenPosition, claimedController);
                    mInputStillClick = false;
                }
            }
        }
        else
        {
            DragEnd(screenPosition);
        }
        
        // Drag state, highlighting and bounced tiles are reset on every release, whichever path
        // ran above.
        mIsDragging = false;
        GlobalGameObjects.ObjectHighlightHandler.RemoveHighlightRequester(this);

        // play bounce down effect:
        foreach(var shopObject in mBouncedShopObjects)
        {
            shopObject.BounceDown();
        }
        mBouncedShopObjects.Clear();
    }

    /// <summary>
    /// Moves the wrapper by yChange, optionally clamped to the strict bounds, and records this
    /// frame's actual change so LateUpdate can compute inertia after release. Changes up to 0.001
    /// move nothing but still record a sample.
    /// </summary>
    public void ScrollItemSelection(float yChange, bool dontOvershoot = false)
    {
        var oldYPos = itemSelectionWrapper.transform.localPosition.y;

        if (Mathf.Abs(yChange) > 0.001f)
        {
            Vector3 topPos = itemSelectionWrapper.transform.localPosition;
            topPos.y += yChange;
            if (dontOvershoot)
            {
                // update y position
                topPos = ClampItemSelectionPositionInBounds(false, topPos);
            }
            itemSelectionWrapper.transform.localPosition = topPos;
        }

        if (mYChangeOverTime == null)
        {
            mYChangeOverTime = new Dictionary<float, float>();
        }
        // At most one sample is kept per Time.timeSinceLevelLoad value, so a second call in the
        // same frame is not recorded; the check also keeps Add from throwing on a duplicate key.
        if (!mYChangeOverTime.ContainsKey(Time.timeSinceLevelLoad))
        {
            // remember how fast we are scrolling
            mYChangeOverTime.Add(Time.timeSinceLevelLoad, itemSelectionWrapper.transform.localPosition.y-oldYPos);
        }
    }


    /// <summary>
    /// Height of the input collider in world units, set in Init and OnScreenLayoutChanged; ShowItem
    /// uses it as the base scroll position.
    /// </summary>
    float mInputAreaHeight = 0;
    /// <summary>
    /// Converts a pixel delta to world units per axis and keeps its sign; for example, 54 pixels on
    /// a 1080-pixel screen that is 10 world units tall gives 0.5.
    /// </summary>
    Vector3 ScreenToUIWorldDelta(Vector3 screenDelta)
    {
        return new Vector3
            {
                x = ScreenHelper.GetScreenWorldWidth() * (Mathf.Abs(screenDelta.x) / Screen.width) * Mathf.Sign(screenDelta.x),
                y = ScreenHelper.GetScreenWorldHeight() * (Mathf.Abs(screenDelta.y) / Screen.height) * Mathf.Sign(screenDelta.y)
            };
    }
    
    /// <summary>
    /// Returns true only when a placeable item drag passed input to a prop handler, telling the
    /// caller to release its claim. A running drag just follows the pointer; otherwise the list
    /// scrolls and a drag may start.
    /// </summary>
    public bool InputUpdate(Vector3 screenPosition, int claimedController = -1)
    {
        if(mIsDragging)
        {
            DragUpdate(screenPosition);
        }
        else
        {
            // Uses the previous frame's position, so each call scrolls by one frame's movement
            // rather than by the total since the press.
            Vector3 deltaScreen = screenPosition - (Vector3)mLastFramesInputPosition;
            Vector3 delta = ScreenToUIWorldDelta(deltaScreen);

            ScrollItemSelection(delta.y);

            // A drag starts only when an item was picked at input start, the pointer is right of
            // the shop's current width, and the item can be bought.
            if (mDraggingShopItem != null && screenPosition.x > mShopHud.GetCurrentWidth() && mDraggingShopItem.CanBeBought())
            {
                // dropping an item into the gameworld (drag an item to use it)
				if(!mDraggingShopItem.CanBeBought())
				{
					mDraggingShopItem = null;
					return false;
				}
                // if there is only one mouse/touch gesture (don't start dragging when there is a zoom gesture or other multigesture)
                if(!GlobalGameObjects.InputMaster.HasExclusiveHandler())
                {
	                // When DragStart returns true, mIsDragging stays false, because input now
	                // belongs to the prop handler.
	                if (DragStart(screenPosition))
		                return true;
	                mIsDragging = true;
                }
            }
        }

        // Skipped on the early returns, which only occur once input has left this handler.
        mLastFramesInputPosition = screenPosition;
        return false;
    }

    /// <summary>
    /// Clamps the index to the item range and returns the index used; for example, with 5 items an
    /// index of 7 selects and returns 4, and an empty category returns 0 and changes nothing.
    /// </summary>
    public int SelectShopItem(int index)
    {
        if(CategoryShopItems.Length > 0)
        {
            mCurrentlySelectedShopItem = CategoryShopItems[Mathf.Clamp(index, 0, CategoryShopItems.Length-1)];
            return Mathf.Clamp(index, 0, CategoryShopItems.Length-1);
        }
        return 0;
    }

    public bool PositionIsShopItem(Vector3 screenPosition)
    {
        return (GetCurrentShopItem(screenPosition) != null);
    }

    /// <summary>
    /// Maps a screen position to a subcategory tile in pixel space: tile and gap sizes are
    /// converted from world units by the screen height without the ad strip divided by the world
    /// height. Example: 1000 pixels over 10 world units, a 0.72 tile and a 0.15 gap give 72 and 15
    /// pixels. With the wrapper at the top, a tap at y 900 gives 1000 - 900 + 15 = 115 and
    /// floor(115 / 87) = 1, the second subcategory.
    /// </summary>
    ShopItem.ShopItemCategory GetCurrentCategory(Vector3 screenPosition)
    {
        var categories = ShopItemCategoryRelations.GetChildCategorysFor(category);

        if (categories.Length > 0)
        {
            var screenHeight = ScreenHelper.GetScreenWorldHeight();
            var scaleRatio = (Screen.height - Config.GetAdHeight());
            var categoryHeight = ItemSelectionInputHandler.SHOP_ITEM_EDGE_LENGTH * GlobalGameObjects.ShopHud.GetShopWidth() * 0.9f / screenHeight * scaleRatio;
            var categoryOffset = ItemSelectionInputHandler.SHOP_ITEM_OFFSET * GlobalGameObjects.ShopHud.GetShopWidth() / screenHeight*scaleRatio;
            // Zero when the wrapper is at mHeightOfShownItems; scrolling the list up makes it
            // positive and shifts taps further down the list.
            var yPosition = scaleRatio / screenHeight * (itemSelectionWrapper.transform.localPosition.y - mHeightOfShownItems);
            var localypos = scaleRatio - screenPosition.y + yPosition + categoryOffset;
            var selectionheight = categoryHeight + categoryOffset;
            var number = Mathf.FloorToInt(localypos / selectionheight);

            // Positions above the first tile or past the last subcategory return kNone, so item
            // rows never resolve to a category.
            if (number < 0 || number >= categories.Length)
            {
                return ShopItem.ShopItemCategory.kNone;
            }

            return categories[Mathf.Clamp(number, 0, categories.Length - 1)];
        }
        return ShopItem.ShopItemCategory.kNone;

    }

    /// <summary>
    /// Walks mItemHeights from the first tile, subtracting each tile height and gap in pixels,
    /// until the remaining distance lands inside a tile. Subcategory entries come first, so their
    /// count is subtracted from the hit index; taps on a subcategory or in a gap return null.
    /// </summary>
    ShopItem GetCurrentShopItem(Vector3 screenPosition)
    {
        if (CategoryShopItems.Length > 0)
        {
            var screenHeight = ScreenHelper.GetScreenWorldHeight();
            var screenwidth = Screen.height - Config.GetAdHeight();
            var scaleratio = screenwidth/screenHeight;
            // The gap width in pixels, using the same pixels-per-world-unit ratio as the tile
            // heights.
            var shopitemoffset /* DIFFERENT ITEMS SPACING */ = ItemSelectionInputHandler.SHOP_ITEM_OFFSET * GlobalGameObjects.ShopHud.GetShopWidth() * scaleratio;
            var yPosition = scaleratio * (itemSelectionWrapper.transform.localPosition.y - mHeightOfShownItems);
            // Converts the tap into a distance down the list in pixels, measured from the top of
            // the first tile: the screen height without the ad strip, minus the tap height, plus
            // the wrapper scroll converted to pixels, minus the top gap that UpdateItemLayout
            // leaves (an offset, then half a tile and another offset).
            var localypos = screenwidth - screenPosition.y + yPosition - shopitemoffset * 2 - scaleratio * GlobalGameObjects.ShopHud.GetShopWidth() * ItemSelectionInputHandler.SHOP_ITEM_EDGE_LENGTH * 0.45f;
            // Heights are in list order, so this walk matches the order UpdateItemLayout placed
            // the tiles in.
            for (int i = 0; i < mItemHeights.Count; i++)
            {
                // Checked before each subtraction, so a distance that falls into a gap shows up
                // here as negative.
                if (localypos < 0)
                {
                    // the places before the first one are invalid
                    return null;
                }

                // remove the height of each item
                localypos -= mItemHeights[i] * scaleratio;
                

                if (localypos <= 0)
                {
                    // Converts a list index to an index in CategoryShopItems; for example, with 2
                    // subcategories list index 3 is item 1 and list index 1 gives -1, which
                    // returns null.
                    i = i - ShopItemCategoryRelations.GetChildCategorysFor(category).Length;
                    if (i >= CategoryShopItems.Length || i < 0)
                    {
                        return null;
                    }
                    return CategoryShopItems[i];
                }

                // The gap after the current tile is subtracted only when the tap was not inside
                // the tile.
                localypos -= shopitemoffset;
            }

            //clicked inbetween, that's not a valid input!
            return null;
        }
        return null;
    }

    /// <summary>
    /// Scrolls so the object at the resolved index comes into view and, for items, moves the
    /// gamepad selection and highlight to it. Subcategories come before items in the index, and an
    /// index that resolves to nothing throws from GetShopObjectIndex.
    /// </summary>
    public void ShowItem(ItemEnum item, bool showHighlight=true, int subcategory=10000)
    {
        // selects the item in the itemselection and moves it to the first position
        int shopObjectIndex = GetShopObjectIndex(item, subcategory);

        if(showHighlight)
        {
            // scroll to show the item
            // order is subcategories then items
            if(shopObjectIndex >= GetSubCategoryAmount())
            {
                // An index past the subcategories is an item index: the gamepad handler stores it
                // for this category and only that tile is highlighted.
                int startIndex = shopObjectIndex-GetSubCategoryAmount();
                mShopHud.GetGamePadInputHandler().SetSelectedItem(startIndex);
                mShopHud.GetGamePadInputHandler().StoreItemIndexForCategory(category, startIndex);
                mShopHud.GetGamePadInputHandler().RemoveAllHighlights();
                mShopItemShopHudItem[CategoryShopItems[startIndex]].AddHighlight();
            }
            
        }

        // The scroll range between the bounds; for example, a shown height of 10 and a
        // calculatedHeight of 20 give 20.1 - 9.9 = 10.2.
        float scrollUpTo = GetHighestScrollPosition()-GetLowestScrollPosition();
        // Spreads the scroll range evenly over the object indices, so the last object maps to the
        // end of the range.
        float scrollUpBy = (scrollUpTo+mMinScrollOffsetBorder)/Mathf.Max(GetSubCategoryAmount() + CategoryShopItems.Length-1, 1);

        // Continuing the example with 2 subcategories and 4 items, the step is (10.2 + 0.1) / 5 =
        // 2.06, so index 3 targets 6.18 above the base.
        float newPosY = shopObjectIndex * scrollUpBy;
        // The base is the input area height, for example 9 for a shown height of 10; index 0 then
        // gives 9, which the clamp raises to 9.9.
        float yOffset = mInputAreaHeight;

        Vector3 newPos = new Vector3(0, yOffset + newPosY, 0);
        itemSelectionWrapper.transform.localPosition = ClampItemSelectionPositionInBounds(false, newPos);
    }

    /// <summary>
    /// Returns the subcategory index when it lies within the subcategory count; otherwise it
    /// returns the item's list position, the subcategory count plus its index in CategoryShopItems.
    /// With the default of 10000, only the item search applies unless there are more subcategories
    /// than that.
    /// </summary>
    public int GetShopObjectIndex(ItemEnum item, int subcategory = 10000)
    {
        for(int i=0;i<GetSubCategoryAmount();i++)
        {
            if (i == subcategory)
            {
                return i;
            }
        }
        // PlaceHolder skips the item search, so it only resolves through the subcategory argument.
        if(item != ItemEnum.PlaceHolder)
        {
            for(int i=0;i<CategoryShopItems.Length;i++)
            {
                // get the item
                if(CategoryShopItems[i].itemIdentifier == item)
                {
                    return GetSubCategoryAmount()+i;
                }
            }
        }
        // Throws when neither a subcategory nor an item matches, naming category, item and
        // subcategory.
        throw new System.Exception("item is not part of the category: " + category + " | " + item + " | " + subcategory);
    }

    /// <summary>
    /// Does nothing while an exclusive input handler is active or for null or non-buyable items.
    /// Placeable items start prop placement, tied to a controller when claimController is at least
    /// 0. Other items enter the cursor use flow for a controller, or toggle the shop HUD's selected
    /// item for pointer input.
    /// </summary>
    public void Clicked(ShopItem item, int claimController=-1)
    {
        // You can't use this while the mantis module is active
        if(GlobalGameObjects.InputMaster.HasExclusiveHandler())
        {
            return;
        }

        if (item != null && item.CanBeBought())
        {
            mCurrentlySelectedShopItem = item;
            // Throws KeyNotFoundException if the item has no tile in this list.
            ShopHudItem shopHudItem = mShopItemShopHudItem[item];
			MasterAudio.PlaySound("Button");
            
            // special case place an item
            if(mCurrentlySelectedShopItem.itemType == ShopItem.ShopItemType.kTypePlaceableItem)
            {
                var newPropHandler = PlaceablePropInputHandler.CreateObject(mCurrentlySelectedShopItem.poolType, mCurrentlySelectedShopItem.poolVariation, null, null, null, mCurrentlySelectedShopItem, false);
                mPlacingGameObject = newPropHandler.gameObject;
                // The offset is saved right after creation, before any controller positioning
                // below.
                newPropHandler.SaveOffset();
                if (claimController >= 0)
                {
                    // The prop starts under the controller's cursor position saved before the shop
                    // opened.
                    newPropHandler.gameObject.transform.position = Helper.GetWorldPositionForScreenPosition(mShopHud.cursorScreenPositionBeforeOpeningShop[claimController]);
                    newPropHandler.ClaimControllerInput(claimController);
					GlobalGameObjects.InputMaster.ClaimInputHandler(newPropHandler);
                    ShopGamePadInputHandler sgih = mShopHud.GetComponentInChildren<ShopGamePadInputHandler>();
                    // Shared by accept and cancel: clears the placing reference, returns input to
                    // the shop's gamepad handler and slides the shop back in.
                    System.Action handleShopBehaviour = () =>
                    {
                        mPlacingGameObject = null;
                        newPropHandler.GiveInputsToHandler(sgih);
                        // Keeps the same button press that closed placement from also acting
                        // inside the shop this frame.
                        sgih.IgnoreInputForTheRestOfTheFrame();
                        mShopHud.MoveShopIntoScreen(true);
                        GlobalGameObjects.DiscountManager.UpdateDiscountTimer(true);
                    };
                    newPropHandler.OnCancelButtonClicked += () => handleShopBehaviour();
                    newPropHandler.OnAcceptButtonClicked += (InputHandler notUsed) => handleShopBehaviour();
                    GiveInputsToHandler(newPropHandler);
                    mShopHud.MoveShopIntoScreen(false);
                    GlobalGameObjects.DiscountManager.UpdateDiscountTimer(false);
                }
                else
                {
                    // Pointer placement returns to this list through OnLostSelectedItem.
                    newPropHandler.OnAcceptButtonClicked += OnLostSelectedItem;
                    newPropHandler.OnCancelButtonClicked += () => OnLostSelectedItem(null);
                    mShopHud.MoveShopIntoScreen(false);
                    GlobalGameObjects.DiscountManager.UpdateDiscountTimer(false);
                }
            }
            // other case
            else
            {
                // single player touch mode - used when a normal item is touched with one finger
                if (claimController != -1)
                {
                    // use the item instead of dragging it:
                    GamePadDevice gamePad = GamePadController.GetGamePad(claimController);

                    CursorInputHandler cih = gamePad.GetCursorInputHandler();
                    // The cursor carries the item icon and calls ActivateItem on use; the callback
                    // afterward restores the shop and returns input to its gamepad handler.
                    cih.SetInteractModule(CursorInteractModule.Create(mCurrentlySelectedShopItem.icon, mCurrentlySelectedShopItem.ActivateItem, cih, mCurrentlySelectedShopItem, () =>
                    {
                        // #898: gamepad window move into screen doesn't work
                        mShopHud.UpdateCursorPosition();
                        mShopHud.MoveShopIntoScreen(true);
                        GlobalGameObjects.DiscountManager.UpdateDiscountTimer(true);
                        cih.GiveInputsToHandler(mShopHud.gameObject.GetComponentInChildren<ShopGamePadInputHandler>());
                    }));
                    // The cursor starts where it was before the shop opened.
                    cih.SetScreenPosition(mShopHud.cursorScreenPositionBeforeOpeningShop[claimController]);
                    
                    GiveInputsToHandler(cih);
                    
                    mShopHud.MoveShopIntoScreen(false);
                    GlobalGameObjects.DiscountManager.UpdateDiscountTimer(false);
                }
                else
                {
                    // Clicking the selected tile again clears the selection; clicking another tile
                    // selects it.
                    mShopHud.SetSelectedShopItem(mShopHud.GetSelectedShopItem() == shopHudItem ? null : shopHudItem);
                }
            }
        }
    }

    /// <summary>
    /// Tries the item under the pointer first; when none is there, a hit on a subcategory tile
    /// switches the shop to that category and plays the button sound.
    /// </summary>
    public void Clicked(Vector3 screenPosition, int claimController=-1)
    {
        if (GlobalGameObjects.InputMaster.HasExclusiveHandler())
            return;

        var item = GetCurrentShopItem(screenPosition);

        // first try to get the shopitem
        Clicked(item, claimController);

        // if there is no shopitem try to get the category item
        if (item == null)
        {
            // check if a sub category was pressed
            var subCategoryItem = GetCurrentCategory(screenPosition);
            // kNone means the position is above the list, in a gap, or past the subcategory tiles.
            if (subCategoryItem != ShopItem.ShopItemCategory.kNone)
            {
                // open the category
                GlobalGameObjects.ShopHud.ChangeCategory(subCategoryItem);

            	MasterAudio.PlaySound("Button");
            }
        }
    }

    /// <summary>
    /// Called when the long-press input ends; closes the popup opened in Longpressed and clears the
    /// reference.
    /// </summary>
    void LongpressGone()
    {
        if(mLongPressedItem != null)
        {
            mLongPressedItem.OnLongPressEnded();
            mLongPressedItem = null;
        }
    }

    /// <summary>
    /// Opens the description of the item tile under the position, or else of the subcategory tile
    /// there; positions hitting neither are ignored.
    /// </summary>
    void Longpressed(Vector3 screenPosition)
    {
        // Gets called when the long press has succeeded
        var item = GetCurrentShopItem(screenPosition);

        if(item != null)
        {
            mLongPressedItem = mShopItemShopHudItem[item].gameObject.GetComponent<ItemDescription>();
            if(mLongPressedItem != null)
            {
                mLongPressedItem.OnLongPress();
            }
        }
        else
        {
            // check if a sub category was pressed
            var subCategoryItem = GetCurrentCategory(screenPosition);
            if (mItemCategoryToSubcategoy.ContainsKey(subCategoryItem))
            {
                mLongPressedItem = mItemCategoryToSubcategoy[subCategoryItem].GetComponent<ItemDescription>();
                if (mLongPressedItem != null)
                {
                    mLongPressedItem.OnLongPress();
                }
            }
        }
    }
    
	#endregion

    /// <summary>
    /// Clamps y between the lowest and highest scroll positions. With overdrag each bound widens by
    /// 10% of the screen's world height. Example: a shown height of 10 and a calculatedHeight of 15
    /// give 9.9 to 15.1, or 8.9 to 16.1 with overdrag. Uses the wrapper's current position when pos
    /// is null; x and z pass through unchanged.
    /// </summary>
    protected Vector3 ClampItemSelectionPositionInBounds(bool overdrag, Vector3? pos = null)
	{
        // in percent:
        const float overdragForce = 0.1f;

		Vector3 newPosition = Constant.Vector3.zero;
        if(pos.HasValue)
        {
            newPosition = pos.Value;
        }
        else
        {
            newPosition = itemSelectionWrapper.transform.localPosition;
        }

        float bounceLower = GetLowestScrollPosition();
        float bounceUpper = GetHighestScrollPosition();

	    if (overdrag)
	    {
	        float screenHeight = ScreenHelper.GetScreenWorldHeight();
	        float worldHeightForHalfOfScreen = screenHeight * overdragForce;

	        bounceLower -= worldHeightForHalfOfScreen;
	        bounceUpper += worldHeightForHalfOfScreen;
	    }

		newPosition.y = Mathf.Clamp(newPosition.y, bounceLower, bounceUpper);

        return newPosition;
	}

    /// <summary>
    /// The wrapper can rise until the list bottom clears the area by the slack, but never below
    /// mHeightOfShownItems, so lists shorter than the area stay top-aligned.
    /// </summary>
    private float GetHighestScrollPosition()
    {
        return Mathf.Max(calculatedHeight + mMinScrollOffsetBorder, mHeightOfShownItems);
    }

    /// <summary>
    /// The wrapper's y when the list top sits just below the top of the visible area.
    /// </summary>
    private float GetLowestScrollPosition()
    {
        return mHeightOfShownItems - mMinScrollOffsetBorder;
    }

    /// <summary>
    /// Queues a scroll sample so LateUpdate starts inertia toward the top. The sample is the
    /// negated wrapper y, or 0 when already within 0.1 of the lowest bound. For example, a y of 15
    /// gives -15, which LateUpdate turns into -75 units per second; the later clamp then settles
    /// the list at the lowest bound.
    /// </summary>
    public void ScrollToTop()
    {
        if(mYChangeOverTime!=null && !mYChangeOverTime.ContainsKey(Time.timeSinceLevelLoad))
        {
            float offsetToScroll = Mathf.Abs(-itemSelectionWrapper.transform.localPosition.y + GetLowestScrollPosition()) < 0.1f ? 0 : -itemSelectionWrapper.transform.localPosition.y;
            mYChangeOverTime.Add(Time.timeSinceLevelLoad, offsetToScroll);
        }
    }

	/// <summary>
	/// Re-clamps on each enable after Init, so a layout change made while disabled cannot leave the
	/// list out of bounds.
	/// </summary>
	private void OnEnable()
	{
		if (this.mInitialized) {
			// enforce that the shop is on the selected scroll position
			itemSelectionWrapper.transform.localPosition = ClampItemSelectionPositionInBounds (false, itemSelectionWrapper.transform.localPosition);
		}
	}

    /// <summary>
    /// Each frame: while input is held without a drag, the list may overdrag; after release,
    /// inertia is computed from recent samples and decays; then, when not held or while dragging,
    /// the wrapper eases back inside the strict bounds.
    /// </summary>
    protected override void LateUpdate()
    {
		if (this.mInitialized == false)
		{
			return;
		}
        if(HasUserInput() && !mIsDragging)
        {
            // clamp with overdrag
            itemSelectionWrapper.transform.localPosition = ClampItemSelectionPositionInBounds(true);
        }
        else if(!HasUserInput())
        {
            // The samples are averaged only on the first frame after release; the dictionary is
            // then cleared, and later frames keep the stored speed.
            if (mYChangeOverTime != null)
            {
                const float averageSpeedDuration = 0.2f;
                // keep only the changes of the recent time span
                mYChangeOverTime = mYChangeOverTime.Where(x => x.Key > (Time.timeSinceLevelLoad - averageSpeedDuration)).ToDictionary(x => x.Key, x => x.Value);
                // Example: samples of 0.1, 0.12 and 0.08 within the last 0.2 seconds sum to 0.3,
                // giving 1.5 units per second.
                if (mYChangeOverTime.Count() > 0)
                {
                    float sumDelta = 0;
                    // sum all frames
                    foreach (var kvp in mYChangeOverTime)
                    {
                        sumDelta += kvp.Value;
                    }
                    // calc change per second:
                    mYChangePerSecond = sumDelta / averageSpeedDuration;
                }
                // Emptied so the next frame does not count the same samples again.
                mYChangeOverTime.Clear();
            }
            
            if(Mathf.Abs(mYChangePerSecond) > 0.001f)
            {
                Vector3 vpos = itemSelectionWrapper.transform.localPosition;
                vpos.y += mYChangePerSecond * Time.deltaTime;
                itemSelectionWrapper.transform.localPosition = vpos;
                // Each frame moves by speed times frame time, then moves the speed a fraction of 5
                // times the frame time toward zero; at 60 frames per second that is about 8% per
                // frame.
                mYChangePerSecond = Mathf.Lerp(mYChangePerSecond, 0, Time.deltaTime*5);
            }
        }

        Vector3 updatesPosition = ClampItemSelectionPositionInBounds(false);
        // The ease-back runs only when the wrapper is more than 0.001 outside the strict bounds,
        // moving by a fraction of 10 times the frame time, and it cancels any inertia.
        if ((!HasUserInput() || mIsDragging) && Mathf.Abs(updatesPosition.y-itemSelectionWrapper.transform.localPosition.y) > 0.001f)
        {
            itemSelectionWrapper.transform.localPosition = Vector3.Lerp(itemSelectionWrapper.transform.localPosition, updatesPosition, Time.deltaTime*10);
            mYChangePerSecond = 0;
            mYChangeOverTime = new Dictionary<float, float>();
        }
    }

    public override Camera GetReferenceCamera()
    {
        return GlobalGameObjects.UICamera;
    }

    /// <summary>
    /// Input is claimed only while the game is not paused.
    /// </summary>
    public override bool WantsToClaim()
    {
        return !GlobalGameObjects.PauseHandler.IsPaused();
    }

    protected override float GetInputValue(Vector3 screenPosition)
    {
        return 1;
    }

    /// <summary>
    /// Clears the gamepad highlights first so touch input and the gamepad highlight do not both
    /// mark a tile.
    /// </summary>
    protected override void TouchBegin(int fingerId)
    {
	    mShopHud.GetGamePadInputHandler().RemoveAllHighlights();

	    // When the finger is not among this frame's touches, no input starts here, but modules are
	    // still notified.
	    var touch = Input.touches.Where(x => x.fingerId == fingerId);
	    if(touch.Any())
	    {
		    Touch t = touch.ToArray()[0];
		    InputBegin(t.position);
	    }
	    foreach(var module in mInputModules)
	    {
		    module.TouchBegin(fingerId);
	    }
    }

    protected override void MouseBegin(int mouseBtn)
    {
        InputBegin(Input.mousePosition);
        mShopHud.GetGamePadInputHandler().RemoveAllHighlights();
		foreach(var module in mInputModules)
		{
			module.MouseBegin(mouseBtn);
		}
    }

    /// <summary>
    /// A move beyond 20 pixels from the start cancels the click; a true result from InputUpdate
    /// releases this finger, because a prop handler now owns it.
    /// </summary>
    protected override void TouchUpdate(int fingerId, Vector3 movement, Touch touch)
    {
        if (Vector3.Distance(touch.position, mInitialInputPosition) > 20)
        {
            mInputStillClick = false;
        }
        if (InputUpdate(touch.position))
        {
            ReleaseTouchInput(fingerId);
        }
		foreach(var module in mInputModules)
		{
			module.TouchUpdate(fingerId, movement, touch);
		}
    }

    public bool IsItemClicked()
    {
        return mInputStillClick;
    }

    protected override void MouseUpdate(int btnId, Vector3 movement)
    {
        if (Vector3.Distance(Input.mousePosition, mInitialInputPosition) > 20)
        {
            mInputStillClick = false;
        }
        if (InputUpdate(Input.mousePosition))
        {
            ReleaseMouseInput(btnId);
        }
		foreach(var module in mInputModules)
		{
			module.MouseUpdate(btnId, movement);
		}
    }

    /// <summary>
    /// Each module receives whether an earlier module already handled the end, and the flag
    /// accumulates with OR.
    /// </summary>
    protected override void TouchEnded(int fingerId, Touch t)
    {
        InputEnded(t.position);
		bool handled = false;
		foreach(var module in mInputModules)
		{
			handled |= module.TouchEnded(fingerId, t, handled);
		}
    }

    protected override void MouseEnded(int mouseBtn)
    {
        InputEnded(Input.mousePosition);
		bool handled = false;
		foreach(var module in mInputModules)
		{
			handled |= module.MouseEnded(mouseBtn, handled);
		}
    }

    /// <summary>
    /// Modules are tried in list order and the first one that returns true stops the rest.
    /// </summary>
    protected override void GamePadBegin(int index)
    {
        base.GamePadBegin(index);
        foreach(var module in mInputModules)
        {
            if(module.GamePadBegin(index))
            {
                // input was handled!
                break;
            }
        }
    }

    protected override void GamePadUpdate(GamePadDevice gamePad, Vector3 movement)
    {
        base.GamePadUpdate(gamePad, movement);
        foreach(var module in mInputModules)
        {
            if(module.GamePadUpdate(gamePad, movement))
            {
                break;
            }
        }

        // Button A is ignored while the shop is off screen, although modules above have already
        // received the update.
        if(!mShopHud.IsShopOnScreen())
        {
            return;
        }

        // if gamepad got used
        if(gamePad.GetButtonDown(GamePadButton.kButtonA))
        {
            // emulate mouse input
            InputBegin(GlobalGameObjects.ShopHud.GetGamePadInputHandler().GetHighlightedScreenPosition(), gamePad.GetIndex());
        }
        // Held A scrolls or drags through InputUpdate at the highlighted screen position, just as
        // a moved pointer does.
        if(gamePad.GetButton(GamePadButton.kButtonA))
        {
            // emulate mouse input
            InputUpdate(GlobalGameObjects.ShopHud.GetGamePadInputHandler().GetHighlightedScreenPosition(), gamePad.GetIndex());
        }
        // On release, hands the controller to the cursor handler when a short press ends on a
        // buyable item tile and not on a category; in every other case input returns to the shop's
        // gamepad handler. InputEnded then runs with the controller index, so a click takes the
        // controller path.
        if(gamePad.GetButtonUp(GamePadButton.kButtonA))
        {
            if(GetCurrentCategory(GlobalGameObjects.ShopHud.GetGamePadInputHandler().GetHighlightedScreenPosition()) == ShopItem.ShopItemCategory.kNone)
            {
                ShopItem highlightedItem = GetCurrentShopItem(GlobalGameObjects.ShopHud.GetGamePadInputHandler().GetHighlightedScreenPosition());
                if(Time.realtimeSinceStartup - mLastInputBegin < Config.LongPressDuration && highlightedItem != null && highlightedItem.CanBeBought())
                {
                    gamePad.GetCursorInputHandler().ClaimControllerInput(gamePad.GetIndex());
                    mShopHud.ResetCursorPositions();
                }
                else
                {
                    GiveInputsToHandler(mShopHud.GetGamePadInputHandler());
                }
            }
            else
            {
                GiveInputsToHandler(mShopHud.GetGamePadInputHandler());
            }
            InputEnded(GlobalGameObjects.ShopHud.GetGamePadInputHandler().GetHighlightedScreenPosition(), gamePad.GetIndex());
        }
    }

    protected override void GamePadEnd(int index)
    {
		bool handled = false;
		foreach(var module in mInputModules)
		{
			handled |= module.GamePadEnd(index, handled);
		}
    }

	/// <summary>
	/// Registers the handler with the input master and passes it this handler's claimed mouse
	/// button, touch finger and gamepad index, each only when one is claimed.
	/// </summary>
	private void ClaimHandler(InputHandler handler)
	{
        GlobalGameObjects.InputMaster.ClaimInputHandler(handler);
	    // Claim every input that's currently active
	    int mouse = this.GetClaimedMouseIndex();
		if(mouse >= 0)
		{
			handler.ClaimMouseInput(mouse);
		}
		int touch = this.GetClaimedTouchIndex();
		if(touch >= 0)
		{
			foreach(var t in Input.touches)
			{
				if(t.fingerId == touch)
				{
					handler.ClaimTouch(t);
					break;
				}
			}
		}
		int gamepad = this.GetClaimedGamepadIndex();
		if(gamepad >= 0)
		{
			handler.ClaimControllerInput(gamepad);
		}
	}

	/// <summary>
	/// Adding the same module twice has no effect.
	/// </summary>
	public void AddInputModule(IInputModule module)
	{
		if(mInputModules.Contains(module)){
			return;
		}
		mInputModules.Add(module);
	}

	public void RemoveInputModule(IInputModule module)
	{
		mInputModules.Remove(module);
	}

	/// <summary>
	/// Returns the live list, so changes made by the caller affect which modules are forwarded
	/// events.
	/// </summary>
	public List<IInputModule> GetModules()
	{
		return mInputModules;
	}

	/// <summary>
	/// Removes the unlock effect from every item tile; does nothing when no tiles were built.
	/// </summary>
	public void BecameInactive()
	{
	    if (mShopItemShopHudItem != null)
	    {
	        foreach (var item in mShopItemShopHudItem.Values)
	        {
	            item.RemoveUnlockedEffect(true);
	        }
	    }
	}

    /// <summary>
    /// Requires AddItems to have run, since it reads mShopItemShopHudItem and overwrites
    /// mItemHeights in place. It reserves the subcategory rows with the same tile and gap sizes
    /// AddItems uses, sorts the items, then stacks each item tile downward and records its height.
    /// </summary>
    public void UpdateItemLayout()
    {
        // cache variables for performance
        float width = GlobalGameObjects.ShopHud.GetShopWidth();
        var shopitemoffsetY = GlobalGameObjects.ShopHud.GetShopWidth() * ItemSelectionInputHandler.SHOP_ITEM_OFFSET;
        var shopitemoffsetX = shopitemoffsetY;
        var shopItemWidth = width * ItemSelectionInputHandler.SHOP_ITEM_EDGE_LENGTH * 0.9f;
        var shopItemHeight = shopItemWidth;

        var heightSpace = -shopitemoffsetY;

        // reserve space for subcategory "shopitems"
        heightSpace -= ShopItemCategoryRelations.GetChildCategorysFor(category).Length*(shopItemWidth + shopitemoffsetX);

        // With a shop width of 1 and 2 subcategories, items start at -0.15 - 2 * 0.87 - 0.51 =
        // -2.40, the same offset AddItems reaches.
        heightSpace -= shopItemHeight/2 + shopitemoffsetY;

		// Item heights are written after the subcategory entries, so the hit test index order
		// matches the sorted items.
		var itemHeightIndex = ShopItemCategoryRelations.GetChildCategorysFor(category).Length;

        // Sorts CategoryShopItems in place, so item indices elsewhere change to the sorted order.
        SortShopItems(ref CategoryShopItems);

        //go through shop items
        foreach (ShopItem item in CategoryShopItems)
        {
            ShopHudItem go = mShopItemShopHudItem[item];
			Transform goTransform = go.transform;

			goTransform.transform.parent = itemSelectionWrapper.transform;
			// Items with charges are moved 0.035 lower.
			float priceTagHeight = item.HasCharges() ? 0.035f : 0;
			// The center is placed half of the unscaled tile edge (0.8 times the shop width,
			// without the 0.9 factor) below the running offset, minus the charges shift.
			goTransform.transform.localPosition = new Vector3(0, heightSpace - (ItemSelectionInputHandler.SHOP_ITEM_EDGE_LENGTH * mShopHud.GetShopWidth() / 2)-priceTagHeight, -(0.000001f));

            // get height
            float objHeight = go.GetHeight();
            // height space
            heightSpace -= (objHeight + shopitemoffsetY);
            mItemHeights[itemHeightIndex] = objHeight;
            itemHeightIndex++;
        }
        // Matches the value AddItems computed when the spacing rules agree, and feeds the highest
        // scroll bound.
        calculatedHeight = Mathf.Abs(heightSpace);
    }

    /// <summary>
    /// Splits the items into unlocked and locked groups, sorts each with the default comparer of
    /// List.Sort, and writes unlocked items first, then locked ones, back into the same array.
    /// </summary>
    private void SortShopItems(ref ShopItem[] shopItems)
    {
        List<ShopItem> unlocked = new List<ShopItem>();
        List<ShopItem> locked = new List<ShopItem>();
        for (int i = 0; i < shopItems.Length; i++) 
        {
            if(shopItems[i].isLocked)
            {
                locked.Add(shopItems[i]);
            }
            else
            {
                unlocked.Add(shopItems[i]);
            }
        }
        unlocked.Sort();
        locked.Sort();

        int index = 0;
        for (; index < unlocked.Count; index++)
        {
            shopItems[index] = unlocked[index];
        }
        // Locked items fill the slots after the unlocked ones; for example, 3 unlocked and 2
        // locked fill indices 3 and 4 with locked items.
        index = unlocked.Count;
        for (; index < locked.Count+unlocked.Count; index++)
        {
            shopItems[index] = locked[index-unlocked.Count];
        }
    }



	/// <summary>
	/// Per-frame scroll changes keyed by Time.timeSinceLevelLoad, from which LateUpdate derives
	/// inertia after release.
	/// </summary>
	private Dictionary<float, float> mYChangeOverTime;
	/// <summary>
	/// Scroll speed in world units per second, applied by LateUpdate after release and reset
	/// whenever the ease-back clamp runs.
	/// </summary>
	private float mYChangePerSecond;
    private List<HighlightableShopObject> mSubcategories;
    private Dictionary<ShopItem.ShopItemCategory, SubCategoryShopItem> mItemCategoryToSubcategoy;
    /// <summary>
    /// Tiles raised by InputBegin that InputEnded must lower again.
    /// </summary>
    private List<HighlightableShopObject> mBouncedShopObjects;
    private List<HighlightableShopObject> mShopItems;

    #region IHighlightRequester implementation

    /// <summary>
    /// Only meaningful while an item is being dragged, since it reads the dragged item's mask and
    /// the last drag position.
    /// </summary>
    public HighlightProperties GetHighlightProperties()
    {
        int bitmask = mDraggingShopItem.GetHighlightBitMask();
        

        return new HighlightProperties(gameObject, bitmask, mDraggingScreenPos, true);
    }
    #endregion

    public Material GetPriceTagMaterial(Resource r)
    {
        return mMaterialPriceTagLabel[(int) r];
    }

	 /// <summary>
	 /// Gets the ShopHudItem of a ShopItem.
	 /// </summary>
	 /// <returns>The shop Hud item of the specific ShopItem.</returns>
	 /// <param name="si">this function accepts <see cref="ShopItem"/>.</param>
	 public ShopHudItem GetShopHudItemForShopItem(ShopItem si)
	 {
	 	return mShopItemShopHudItem[si];
	 }

    /// <summary>
    /// Counts the child categories live rather than from mSubcategories, so it is valid even before
    /// tiles exist.
    /// </summary>
    public int GetSubCategoryAmount()
    {
        return ShopItemCategoryRelations.GetChildCategorysFor(category).Length;
    }

    /// <summary>
    /// Returns null for an out-of-range index instead of throwing.
    /// </summary>
    public HighlightableShopObject GetSubCategory(int index)
    {
        if (index < 0 || index >= mSubcategories.Count) { return null; }
        return mSubcategories[index];
    }

    /// <summary>
    /// Long presses are accepted only on an item tile or a subcategory tile.
    /// </summary>
    public bool IsValidLongpressLocation(Vector3 screenPosition)
    {
        // normal mode
        return ((GetCurrentShopItem(screenPosition) != null || GetCurrentCategory(screenPosition) != ShopItem.ShopItemCategory.kNone));
    }

    /// <summary>
    /// Uses the default comparer of List.Sort, so modules must be comparable or the sort throws
    /// InvalidOperationException.
    /// </summary>
    public void SortModules()
    {
        mInputModules.Sort();
    }

    public bool GetIsPlacingProp()
    {
        return mDragGameObject != null || mPlacingGameObject != null;
    }

    /// <summary>
    /// The placed prop takes priority over the floating drag icon when both exist.
    /// </summary>
    public GameObject GetPlacedProp()
    {
        return mPlacingGameObject!=null ? mPlacingGameObject : mDragGameObject;
    }
    public void SetPlacingGameObject(GameObject go)
    {
        mPlacingGameObject = go;
    }

}
