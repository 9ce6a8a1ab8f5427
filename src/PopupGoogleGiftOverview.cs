/*
 * Shows the incoming social requests of a queue as a scrollable two-column grid, each element
 * holding a type icon, header, resource amounts, sender picture, name label and accept and reject
 * buttons. Create builds the background, canvas and scroll area, then Init lays out the grid and
 * subscribes to request and ad events that ClosePopup unsubscribes again. Answering disables both
 * buttons of the element and shows a spinner, and, unless a wish has to be paid with gems,
 * registers success and failure callbacks that the send events find by RequestIdentifier. Update
 * feeds every clipping material in mTextMaterials the popup's world-to-local matrix each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using galrerel;

[PopupSupportsResourceBar]
public partial class PopupGoogleGiftOverview : Popup
{
	/// <summary>
	/// Serialized layout and look values that this popup reads through
	/// PopupConfiguration.GoogleGiftConfig() each time it needs one; the ScrollAreaText values feed
	/// the clipping shaders of texts, resource icons and button labels.
	/// </summary>
	[Serializable]
	public class GifOverviewConfig
	{
		[Header ("Popup")]
    	public Vector2 Size;
    	public Vector2 HeadlineBarSize;
    	public Sprite HeadlineIcon;
    	public Color HeadlineColor;
    	
    	[Header ("Canvas")]
    	public Vector3 CanvasPosition;
    	public Vector2 CanvasSize;
    	public Vector3 CanvasScale;
    	
    	[Header ("Scrollbar")]
    	public Vector2 ScrollbarOffset;
    	public float ScrollbarWidth;
    	public float ScrollbarHeightOffset;
    	/// <summary>
    	/// Scroll length added for each row of elements beyond the first two; five incoming
    	/// requests make three rows and a content length of one ScrollbarElementHeight.
    	/// </summary>
    	public float ScrollbarElementHeight;
    	public float ScrollbarSpeed;    	
    	
		[Header ("Scroll Area")]
		public float ScrollAreaSpriteClippingWidth;
		public float ScrollAreaSpriteFadeModifier;
		public float ScrollAreaSpriteCenterOffset;
    	/// <summary>
    	/// Clipping width, height, offsets and fade modifier for text, resource icon and button
    	/// label materials; the height and Y offset are overwritten right afterwards by the fixed
    	/// values 0.5 and 0.355.
    	/// </summary>
    	public float ScrollAreaTextWidth;
    	public float ScrollAreaTextHeight;
    	public float ScrollAreaTextClippingOffsetX;
    	public float ScrollAreaTextClippingOffsetY;
    	public float ScrollAreaTextFadeModifier;
    	
    	[Header ("Element Background")]
    	public Sprite ElementBackgroundSprite;
    	public Material ElementBackgroundMaterial;
    	public Color ElementBackgroundColor;
    	/// <summary>
    	/// In Init, TopOffset and twice PopupBorder.y shrink the cell height, while RightOffset,
    	/// ElementBorder.x and twice PopupBorder.x shrink its width.
    	/// </summary>
    	public float TopOffset;
    	public float RightOffset;
    	public Vector2 ElementBorder;
    	public Vector2 PopupBorder;
    	
    	[Header ("ContentOffset")]
    	public Vector2 ContentOffset;   	
    	
    	[Header ("Element Header")]
    	public Vector2 HeaderSize;
    	public Vector2 HeaderOffset;
    	public Material HeaderMaterial;
    	
    	[Header ("Element Icon")]
    	public Sprite GiftReceivedIcon;
    	public Sprite RequestReceivedIcon;
    	public Sprite RequestOutgoingIcon;
    	public Vector2 IconSize;
    	public Vector2 IconOffset;
    	public Vector2 IconFrameSize;	
    	/// <summary>
    	/// Inset of the inner icon frame on each side; the inner box is IconFrameSize minus twice
    	/// this value.
    	/// </summary>
    	public float IconFrameBorder;
    	public Color IconFrameOuterColor;
    	public Color IconFrameInnerColor;
    	public Vector2 IconFrameOffset;	
    	public Sprite IconFrameSprite;
    	public Material IconFrameMaterial;
    	
    	[Header ("Element Name")]
    	public float NameMultiplier;
    	public int NameFontSize;
    	public Vector2 NameOffset; 
    	public Font NameFont;
    	public Color NameColor;
    	public Vector2 NameSize;
    	public Material NameMaterial;
    	
    	[Header ("Element Resources")]
    	public float ResourcesSpacing;
    	public Vector2 ResourcesOffset; 
    	
    	[Header ("Element Resource")]
    	public Sprite ResourceStretchBoxSprite;
    	public Material ResourceStretchBoxMaterial;	
    	public Vector2 ResourceSize;
    	public float ResourceIconSize;
    	public Vector2 ResourceIconOffset;
    	public Vector2 ResourceTextSize;
    	public Vector2 ResourceTextOffset;
    	
    	[Header ("Element Button")]
    	public Sprite ButtonStretchBoxSprite;
    	public Material ButtonStretchBoxMaterial;
    	public Vector2 ButtonStretchBoxSize; 
    	public float ButtonStretchboxBorder;
    	public Vector2 ButtonTextSize; 
    	public Vector2 ButtonTextOffset; 
    	public Material ButtonTextMaterial;
    	public Sprite ButtonSpinnerSprite;
    	public float ButtonSpinnerSize;
    	public Sprite ButtonSuccessSprite;
    	public float ButtonSuccessSize;	
    	
    	[Header ("Element Buttons Ingoing")]
    	public Vector2 ButtonsIngoingOffset;
    	/// <summary>
    	/// Gap left between the reject and accept button backgrounds, see CreateIngoingButtons.
    	/// </summary>
    	public float ButtonsIngoingSpacing;
    	
    	[Header ("Element Player Icon")]
    	public float PlayerIconTargetSize;
    	public Vector2 PlayerIconOffset;    	
    	public Sprite PlayerIconBackground;
    	public float PlayerIconBackgroundTargetSize;
    	public Vector2 PlayerIconBackgroundOffset;    	
	}
	
	/// <summary>
	/// Kept so ReopenPopup can rebuild the popup from the same queue.
	/// </summary>
	private PopupQueue.PopupGoogleGiftOverviewParameters parameters;
	/// <summary>
	/// Snapshot of the queue taken in Create; Init builds one element for each entry not sent by
	/// the player.
	/// </summary>
	private List<RequestHandlerQueueItem> mRequests;
	
	/// <summary>
	/// mScrollRoot is what the scroll area moves; mElementRoot holds the element objects and
	/// mCanvasRoot the UI name labels, and both are its children.
	/// </summary>
	private GameObject mScrollRoot;
	private GameObject mElementRoot;
	private GameObject mCanvasRoot;
	
	/// <summary>
	/// Columns and rows that fit into the popup; mGridWidth is compared with the integer column
	/// counter in Init, so two elements go in each row.
	/// </summary>
	private float mGridWidth;
	private float mGridHeight;
	
	private ScrollAreaModule mScrollArea;
	/// <summary>
	/// Position and size of the first grid cell, computed in Init; Create reads its height and
	/// width for the scroll range and the input collider, so Init has to run first.
	/// </summary>
	private Rect mDefaultRect;
	
	/// <summary>
	/// All four are keyed by the button root made in CreateButton: whether it takes input, its
	/// background box, its spinner and its success mark.
	/// </summary>
	private Dictionary<GameObject, bool> mButtonMappings;
    private Dictionary<GameObject, StretchBox> mStretchBoxMappings;
    private Dictionary<GameObject, GameObject> mSpinnerMappings;
    private Dictionary<GameObject, GameObject> mSuccessMappings;
						
	/// <summary>
	/// Pending callbacks for requests answered from this popup; every add is preceded by removing
	/// any entry with the same RequestIdentifier, so each dictionary holds at most one per
	/// identifier.
	/// </summary>
	private Dictionary<SocialGamingManager.Request, Action> mSuccessHandlers;
	private Dictionary<SocialGamingManager.Request, Action> mFailureHandlers;
	
	/// <summary>
	/// Materials that clip against the popup; Update sets the popup's matrix on each of them every
	/// frame.
	/// </summary>
	private List<Material> mTextMaterials;
										
	/// <summary>
	/// The time scale stopped here is restarted in ClosePopup. Order matters: mRequests,
	/// mCanvasRoot and mScrollArea must exist before Init, because Init creates name labels on the
	/// canvas and buttons bound to the scroll area, and Init must run before mDefaultRect is read
	/// below.
	/// </summary>
	public static Popup Create(PopupQueue.PopupGoogleGiftOverviewParameters param)
    {
        StopTimeScale();

		// Border unit is the world-space y of the screen's top edge divided by 63; it sizes the
		// background frame and places and scales the close button.
		float border = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0f)).y / 63f;
		
		Vector2 size = PopupConfiguration.GoogleGiftConfig().Size;
		size.y *= 0.8f; // Temp fixes some troubles with the background
		float headlineOffset = size.y * 0.09f;

		int currentLayerID = LayerID.UI;
		GameObject popup = CreateBackgroundWithHeadline(size, Language.Get("T_GIFTS_OVERVIEW_HEADLINE"), border, headlineOffset);
		popup.layer = currentLayerID;
		
		// The position set here is replaced further down by one that leaves room for the resource
		// display.
		Popup.PlaceInMidOfScreen(popup, true);
		
		PopupGoogleGiftOverview script = popup.AddComponent<PopupGoogleGiftOverview>();
        
		script.mScrollRoot = new GameObject("ScrollArea");
		script.mScrollRoot.transform.parent = popup.transform;        
      	script.mScrollRoot.transform.localPosition = Constant.Vector3.zero;
		
		// ToList copies the entries into a new list, so later changes to the live queue do not
		// alter the grid Init builds.
		script.mRequests = param.Queue.ToList();
		
		script.mCanvasRoot = CreateCanvas(script.mScrollRoot);
		
		script.parameters = param;

		popup.AddComponent<ModularInputHandler>();
		script.mScrollArea = popup.AddComponent<ScrollAreaModule>();
		script.Init(script.mScrollRoot);		
		
		// After the loop, count is the number of incoming requests, the same entries Init turns
		// into elements.
		int count = param.Queue.Count;
		// Remove all outgoing requests!
		foreach (RequestHandlerQueueItem item in param.Queue)
		{
			if (item.socialRequest.Sender == RequestManager.Player)
			{
				count--;
			}
		}
		
		popup.AddComponent<ModularInputHandler>();
		
		// Rows needed are count divided by two, rounded up; two rows fit without scrolling, so the
		// range covers the rows beyond the second, clamped at zero, plus one. Five requests give 3
		// rows, 3 - 2 = 1, then 2; one request gives 1 - 2 = -1, clamped to 0, then 1.
		int visibleElements = (count / 2 + (count % 2 == 1 ? 1 : 0)) - 2;
		if (visibleElements < 0)
		{
			visibleElements = 0;
		}
		visibleElements++;
		
		// The scrollbar track is the scaled popup height minus ScrollbarHeightOffset at each end;
		// its content length is rows minus two times ScrollbarElementHeight.
		GameObject scrollbar = CreateScrollbar(new Vector2(PopupConfiguration.GoogleGiftConfig().ScrollbarWidth, size.y - 2f * PopupConfiguration.GoogleGiftConfig().ScrollbarHeightOffset), ((count / 2 + (count % 2 == 1 ? 1 : 0)) - 2) * PopupConfiguration.GoogleGiftConfig().ScrollbarElementHeight, 0.03f, script);
		scrollbar.transform.parent = popup.transform;
		// Lifted by ScrollbarHeightOffset so the track starts above the bottom margin it was
		// shortened by.
		scrollbar.transform.localPosition = new Vector3(PopupConfiguration.GoogleGiftConfig().ScrollbarOffset.x, PopupConfiguration.GoogleGiftConfig().ScrollbarOffset.y + PopupConfiguration.GoogleGiftConfig().ScrollbarHeightOffset, -0.1f);		

		// Vertical scroll range is visibleElements times one cell height; a cell height of 4.1 and
		// visibleElements 2 give 8.2.
		script.mScrollArea.Init(script.mScrollRoot.transform, ScrollAreaModule.ScrollDirection.kScrollVertical, 1f, (visibleElements) * script.mDefaultRect.height, scrollbar, true);
		
		var collider = script.mScrollArea.gameObject.AddComponent<BoxCollider>();
		// Input area for the scroll gesture, twice the cell width wide and twice
		// ScrollAreaTextHeight tall, with its depth taken from FONT_SIZE_TEXT.
		collider.size = new Vector3(script.mDefaultRect.width * 2f,
        							PopupConfiguration.GoogleGiftConfig().ScrollAreaTextHeight * 2f,
								    z: FONT_SIZE_TEXT);

		// Centered horizontally on the part left of the scrollbar and vertically at 45% of the
		// scaled height.
		collider.center = new Vector3((size.x - PopupConfiguration.GoogleGiftConfig().ScrollbarWidth) * 0.5f,
									  size.y * 0.45f,
									  0);
									  
										
		// The close button calls ClosePopup, so a tap on it also drops the event subscriptions and
		// restarts time.
		GameObject closeButton = CreateCloseButton(PopupConfiguration.CloseButton(), script.ClosePopup, script.transform, new Color32(174, 218, 255, 255));
		
		// Placed at the top-right corner pulled in by a sixth of the border unit, and scaled to a
		// quarter of it.
		closeButton.transform.localPosition = new Vector3(size.x - border / 6f, size.y - border / 6f, -0.05f);
		closeButton.transform.localScale = Constant.Vector3.one * (border / 4f);
		
		 Vector3 bottomLeft = ScreenHelper.GetScreenLowerLeftCorner(true);
        Vector3 topRight = ScreenHelper.GetScreenUpperRightCorner(true, true);
        float resourcePlacementFix = GlobalGameObjects.ResourceDisplay.GetResourceDisplayWidth();
        // Centers the popup between the left screen edge and the resource display on the right.
        // With left -8, right 8, display width 2 and popup width 10: (-8 + 6 - 10) * 0.5 = -6, so
        // the popup spans -6 to 4, centered on -1 like the free span from -8 to 6; vertically it
        // is centered on the whole screen.
        popup.transform.position = new Vector3((bottomLeft.x + (topRight.x - resourcePlacementFix) - size.x) * 0.5f, (bottomLeft.y + topRight.y - size.y) * 0.5f, 0);
        
		// Set all to the same layer
	      foreach (Transform t in popup.GetComponentsInChildren<Transform>())
        {
            t.gameObject.layer = currentLayerID;
        }
		
        return script;
    }
    
    /// <summary>
    /// Keeps an input handler already on the popup; otherwise adds a scrollable one with the top
    /// and bottom padding set here.
    /// </summary>
    protected override PopupInputhandler AddPopupInputhandler()
    {
        PopupInputhandler popupInputhandler;
        popupInputhandler = GetComponent<PopupInputhandler>();
        if (popupInputhandler == null)
        {
            var scrollablePopupInputHandler = gameObject.AddComponent<ScrollablePopupInputHandler>();
            scrollablePopupInputHandler.paddingTop = 0.475f;
            scrollablePopupInputHandler.paddingBottom = 0.2f;
            popupInputhandler = scrollablePopupInputHandler;
        }
        
        return popupInputhandler;
    }
    
    /// <summary>
    /// Holds the name labels made by CreateName; adding RectTransform first replaces the plain
    /// Transform, so the position, size and scale below apply to the canvas rect.
    /// </summary>
    private static GameObject CreateCanvas(GameObject parent)
    {
    	GameObject canvasRoot = new GameObject("Canvas");
		RectTransform canvas = canvasRoot.AddComponent<RectTransform>();
		canvas.SetParent(parent.transform);
		canvas.localPosition = PopupConfiguration.GoogleGiftConfig().CanvasPosition;
		canvas.sizeDelta = PopupConfiguration.GoogleGiftConfig().CanvasSize;
		canvas.localScale = PopupConfiguration.GoogleGiftConfig().CanvasScale;
		canvasRoot.AddComponent<Canvas>();
		canvasRoot.AddComponent<CanvasScaler>();
		canvasRoot.AddComponent<GraphicRaycaster>();	
		
		return canvasRoot;
    }
    
    /// <summary>
    /// Builds the popup root with a headline 80% as wide as the popup near its top edge and two
    /// full-size stretched background boxes, the front one tinted and placed 0.02 further along
    /// negative z than the back one.
    /// </summary>
    private static GameObject CreateBackgroundWithHeadline(Vector2 size, string headline, float border, float headlineOffset)
    {
        
        var root = new GameObject("Popup_Overview");
        
        
        Vector2 headlineBarSize = PopupConfiguration.GoogleGiftConfig().HeadlineBarSize;
        var title = Popup.CreateHeadline(new Vector2(size.x * 0.8f, headlineBarSize.y), headline, PopupConfiguration.GoogleGiftConfig().HeadlineIcon, new Vector4(PopupConfiguration.GoogleGiftConfig().HeadlineColor.r, PopupConfiguration.GoogleGiftConfig().HeadlineColor.g, PopupConfiguration.GoogleGiftConfig().HeadlineColor.b, PopupConfiguration.GoogleGiftConfig().HeadlineColor.a), FONT_SIZE_TEXT);
        title.transform.parent = root.transform;
        // Headline y is the top edge minus the bar height and 15% of the border unit.
        title.transform.localPosition = new Vector3(size.x * 0.5f,
                                                    size.y - headlineBarSize.y - border * 0.15f,
                                                    -0.075f);
        title.layer = root.gameObject.layer;
        
        // Bg
        var bgBack = new StretchBox(size.x,
        							size.y,
                                    border,
                                    stretchBoxSprite: PopupConfiguration.SettingsBackgroundBack(),
                                    material: PopupConfiguration.PopupBackgroundMaterial());
        bgBack.gameObject.transform.parent = root.transform;
        bgBack.gameObject.layer = root.gameObject.layer;
        
        var bgFront = new StretchBox(size.x,
        							 size.y,
                                     border,
                                     PopupConfiguration.SettingsBackgroundFront(),
                                     PopupConfiguration.PopupBackgroundMaterial());
       

        bgFront.gameObject.transform.parent = root.transform;
        bgFront.gameObject.transform.localPosition = new Vector3(0, 0, -0.02f);
        bgFront.gameObject.layer = root.gameObject.layer;
        bgFront.SetColor(new Color(240f / 255f, 238f / 255f, 190f / 255f));
        return root;
        
    }
    
    /// <summary>
    /// Creates the scrollbar with the given track size and content length; moving it calls
    /// ForceScroll on the popup, which sets the scroll area's position directly.
    /// </summary>
    private static GameObject CreateScrollbar(Vector2 size, float textLength, float border, PopupGoogleGiftOverview popup)
    {
        var scrollbarGO = new GameObject("Scrollbar");
        var scrollbar = scrollbarGO.AddComponent<Scrollbar>();
        
        Vector4 backgroundColor = new Vector4(196f / 255f, 196f / 255f, 143f / 255f, 1.0f);
        Vector4 foregroundColor = Vector4.one;
        scrollbar.Init(size, textLength, priority: 12000f, border: border,
        			   backgroundSprite: PopupConfiguration.StatisticsScrollbarBack(), backColor: backgroundColor,
                       thumbSprite: PopupConfiguration.StatisticsScollbarFront(), thumbColor: foregroundColor,
                       mat: PopupConfiguration.SettingsProgressbarMaterial(),
                       callback: popup.ForceScroll);
                       
       return scrollbarGO;
    }
    
    /// <summary>
    /// Runs once from Create; the bookkeeping collections are created before any element because
    /// CreateButton and the other builders write into them.
    /// </summary>
    private void Init(GameObject parent)
    {
    	mButtonMappings = new Dictionary<GameObject, bool>();
    	mStretchBoxMappings = new Dictionary<GameObject, StretchBox>();
    	mSuccessMappings = new Dictionary<GameObject, GameObject>();
    	mSpinnerMappings = new Dictionary<GameObject, GameObject>();
    	
    	mSuccessHandlers = new Dictionary<SocialGamingManager.Request, Action>();
    	mFailureHandlers = new Dictionary<SocialGamingManager.Request, Action>();
    	    	
    	mTextMaterials = new List<Material>();
    	// The shared button material goes in first because the type icon, player icon and success
    	// sprites reuse it as sharedMaterial, so this one entry drives their clipping.
    	mTextMaterials.Add(PopupConfiguration.GoogleGiftConfig().ButtonStretchBoxMaterial);
    	    	
    	mElementRoot = new GameObject("ElementRoot");
		mElementRoot.transform.parent = parent.transform;
    	
    	mGridWidth = 2f;
		mGridHeight = 2.2f; // 2 wegen 2 volle elemente + 2 zus√§tzlich 20 % von 2
		
		var size = PopupConfiguration.GoogleGiftConfig().Size;
		
		// Element size equals with gab the height of one grid
		float height = size.y / mGridHeight - PopupConfiguration.GoogleGiftConfig().TopOffset - PopupConfiguration.GoogleGiftConfig().PopupBorder.y * 2f;
		
		// Cell width example: Size.x 10, ElementBorder.x 0.1, PopupBorder.x 0.2 and RightOffset
		// 0.3 give 5 - 0.1 - 0.4 - 0.3 = 4.2.
		float width = (size.x / mGridWidth - PopupConfiguration.GoogleGiftConfig().ElementBorder.x - PopupConfiguration.GoogleGiftConfig().PopupBorder.x * 2f - PopupConfiguration.GoogleGiftConfig().RightOffset);
		
		// Origin in plane of alignment
		float originY = size.y - height - PopupConfiguration.GoogleGiftConfig().TopOffset - PopupConfiguration.GoogleGiftConfig().ElementBorder.y;
		// originX is 9% of the popup height plus ElementBorder.x; a height of 11 gives 0.99 + 0.1
		// = 1.09.
		float originX = size.y * 0.09f + PopupConfiguration.GoogleGiftConfig().ElementBorder.x;
		
		mDefaultRect = new Rect(originX, originY, width, height);
		
		// Fill the grid
		int row = 0;
		int coloumn = 0;
		
		// Incoming requests fill the grid left to right, two per row, so the third incoming
		// request lands in row 1, column 0; player-sent entries are skipped without advancing the
		// counters.
		foreach (RequestHandlerQueueItem item in mRequests)
		{
			if (item.socialRequest.Sender == RequestManager.Player)
			{
				continue;
			}
			
			CreateElement(row, coloumn, item.socialRequest);
			coloumn++;
			if (coloumn == mGridWidth)
			{
				coloumn = 0;
				row++;
			}
		}
				
		// The element root is pushed 0.1 along negative z relative to the scroll root.
		mElementRoot.transform.localPosition = new Vector3(0f, 0f, -0.1f);
		
		// Do checks everytime a request list changes
		RequestDisplay.instance.RequestCountChanged += RequestDisplay_RequestCountChanged;
		RequestManager.SentRequest += RequestManager_SentRequest;
		RequestManager.FailedToSendRequest += RequestManager_FailedToSendRequest;
		Config.OnAdsEnabled += ReopenPopup;
        Config.OnAdsDisabled += ReopenPopup;
    }
    
    /// <summary>
    /// Rebuilds from the stored parameters when ads are turned on or off; ClosePopup runs first, so
    /// the old instance drops its subscriptions before the new one adds its own.
    /// </summary>
    private void ReopenPopup()
    {
        ClosePopup();

        PopupQueue.CreatePopup<PopupGoogleGiftOverview>(parameters);
    }
    
    private void RequestManager_FailedToSendRequest (SocialGamingManager.Request obj)
    {
		try
		{
			// The handler is found by RequestIdentifier, not by reference, because the Request
			// object raised by the event can differ from the dictionary key. If nothing matches,
			// the request was not registered by this popup and is ignored.
			var success = this.mFailureHandlers.FirstOrDefault(r => r.Key.RequestIdentifier.Equals(obj.RequestIdentifier));
			if (success.Equals(default(KeyValuePair<SocialGamingManager.Request, Action>)))
			{
				return;
			}
			var callback = success.Value;
							
		    // Removed before invoking, so a callback runs at most once per registration and a
		    // second event for the same identifier returns early.
		    this.mFailureHandlers.Remove(success.Key);
			
			callback();
		} catch (Exception e) {
			// Any exception from the lookup or the callback is logged together with the event's
			// identifier and every registered key, and then the application is quit.
			var status = "==========\nError!\nOperation: Sent\nObject: " + obj + "\nIdentifier: " + obj.RequestIdentifier + "\nException" + e.Message;
			status += "\n Handlers:";
			foreach(var key in this.mFailureHandlers.Keys)
			{
				status += "\nKey: " + key.RequestIdentifier;
			}
			status += "\n==========";
				
			Debug.Log(status);
			Application.Quit();
		}
    }

	private void RequestManager_SentRequest(SocialGamingManager.Request obj)
	{
		try
		{
			// Matched by RequestIdentifier like the failure lookup; an identifier with no
			// registered callback ends the method.
			var tuple = this.mSuccessHandlers.FirstOrDefault(r => r.Key.RequestIdentifier.Equals(obj.RequestIdentifier));
			// The sent-call made the callback and is known to the system, so that it should be removed!
			if (tuple.Equals(default(KeyValuePair<SocialGamingManager.Request, Action>)))
			{
				return;
			}
			var callback = tuple.Value;
			
							
		    // Removed before invoking; a success callback leaves both buttons disabled, so the
		    // element cannot be answered a second time.
		    this.mSuccessHandlers.Remove(tuple.Key);
			
			callback();
		} catch (Exception e) {
			// Logs the event's identifier and every registered success key, then quits the
			// application.
			var status = "==========\nError!\nOperation: Sent\nObject: " + obj + "\nIdentifier: " + obj.RequestIdentifier + "\nException" + e.Message;
			status += "\n Handlers:";
			foreach(var key in this.mSuccessHandlers.Keys)
			{
				status += "\nKey: " + key.RequestIdentifier;
			}
			status += "\n==========";
				
			Debug.Log(status);
			Application.Quit();
		}
	}
	
    private void RequestDisplay_RequestCountChanged(int count, int outgoing, int ingoing)
    {
    	
    }
    
    /// <summary>
    /// Each frame, writes the popup's world-to-local matrix into every registered clipping
    /// material, so the clip region follows the popup as it moves.
    /// </summary>
    protected void Update()
	{
		for(int i = 0; i < mTextMaterials.Count; i++)
		{
			mTextMaterials[i].SetMatrix(ShaderID.Matrix, transform.worldToLocalMatrix);
		}
	}
    
    // Override this to get rid of this wierd popup bounce effect
    protected override void UpdateFadeIn(float percentage)
    {
        // Caps the fade progress, so the base fade-in only receives values up to 0.001; 0.5
        // becomes 0.001.
        percentage = Math.Min(percentage, 0.001f);
        
        base.UpdateFadeIn(percentage);
    }
    
    /// <summary>
    /// Builds one grid element for a request: the type icon and header depend on sender and type,
    /// incoming wishes and gifts get accept and reject buttons, and every piece is gathered under a
    /// Content object before the row-and-column overload places it; a gift sent by the player gets
    /// no element at all.
    /// </summary>
    private void CreateElement(int row, int coloumn, SocialGamingManager.Request request)
    {
    	GameObject content = new GameObject("Content");
    	GameObject types = null;
    	GameObject header = null;
    	GameObject buttons = null;
    	// Decide what to display
		if (request.Sender == RequestManager.Player && request.Type == SocialGamingManager.RequestType.WISH)
		{
			types = CreateIcon(PopupConfiguration.GoogleGiftConfig().RequestOutgoingIcon);
			header = CreateHeader(Language.Get("T_GIFTS_OUTGOING_REQUEST"));
			buttons = new GameObject("buttons"); // cool down
		} else if (request.Sender == RequestManager.Player && request.Type == SocialGamingManager.RequestType.GIFT) {
			return; // Should never happen!
		} else if (request.Sender != RequestManager.Player && request.Type == SocialGamingManager.RequestType.WISH) {
			types = CreateIcon(PopupConfiguration.GoogleGiftConfig().RequestReceivedIcon);
			header = CreateHeader(Language.Get("T_GIFTS_INGOING_REQUEST"));
			buttons = CreateIngoingButtons(request);
		} else if (request.Sender != RequestManager.Player && request.Type == SocialGamingManager.RequestType.GIFT) {
			types = CreateIcon(PopupConfiguration.GoogleGiftConfig().GiftReceivedIcon);
			header = CreateHeader(Language.Get("T_GIFT_INGOING_GIFT"));
			buttons = CreateIngoingButtons(request);
		}
		
		types.transform.parent = content.transform;
		header.transform.parent = content.transform;
		buttons.transform.parent = content.transform;
		
		// Ressources
		var resources = CreateResources(new Request { Bytes = request.Data });
		resources.transform.parent = content.transform;
		
		// Append senders icon and name
		var playerIcon = CreatePlayerIcon(request.Sender);
		playerIcon.transform.parent = content.transform;
		
		// Create the Element itself
		Rect scrollRect;
		// Hands the content to the overload that places it in its grid cell; the rectangle it
		// returns is then used to position the name label on the canvas.
		CreateElement(row, coloumn, content, out scrollRect);
		
		if (request.Sender == RequestManager.Player && request.Type == SocialGamingManager.RequestType.GIFT)
		{
			// Only one recipient for this kind of request
			var name = CreateName(request.Recipients[0], scrollRect);
		} else {
			// The label shows the sender's player name.
			var name = CreateName(request.Sender.PlayerName, scrollRect);
		}
    }
    
    /// <summary>
    /// Builds a tinted background box and sets clipping height and Y offset on its sharedMaterial,
    /// which changes them for every renderer using ElementBackgroundMaterial; the content is moved
    /// by ContentOffset in front of the box, and the element is placed at offset under
    /// mElementRoot.
    /// </summary>
    private void CreateElement(Vector2 size, Vector2 offset, Color color, GameObject content)
    {
    	GameObject element = new GameObject("Element");
    	
    	StretchBox background = new StretchBox(size.x, 
    								 		   size.y,
    								 		   FONT_SIZE_TEXT,
    								 		   PopupConfiguration.GoogleGiftConfig().ElementBackgroundSprite,
    								 		   PopupConfiguration.GoogleGiftConfig().ElementBackgroundMaterial);
    	background.SetColor(color);
    	background.gameObject.transform.parent = element.transform;
    	background.gameObject.name = "Background";
    	
		background.gameObject.GetComponent<Renderer>().sharedMaterial.SetFloat (ShaderID.ClippingHeight, 0.49f);
		background.gameObject.GetComponent<Renderer>().sharedMaterial.SetFloat (ShaderID.ClippingOffsetY, 0.36f);
    	
    	content.transform.parent = element.transform;
    	content.transform.localPosition = new Vector3(PopupConfiguration.GoogleGiftConfig().ContentOffset.x, 
    												  PopupConfiguration.GoogleGiftConfig().ContentOffset.y, -0.001f);

    	element.transform.parent = mElementRoot.transform;    	
    	element.transform.localPosition = new Vector3(offset.x, offset.y, -0.03f);
    }
    
    /// <summary>
    /// Name labels are Unity UI Text objects on the canvas rather than children of their element,
    /// so their position is computed from the element rectangle; the canvas is a child of the
    /// scroll root.
    /// </summary>
    private GameObject CreateName(string name, Rect rect)
    {
		GameObject headerText = new GameObject("Name");
		
		Text text = headerText.AddComponent<Text>();
		
		text.text = name;
		text.fontSize = PopupConfiguration.GoogleGiftConfig().NameFontSize;
		text.font = PopupConfiguration.GoogleGiftConfig().NameFont;
		text.color = PopupConfiguration.GoogleGiftConfig().NameColor;
		text.alignment = TextAnchor.MiddleLeft;
		// Text.material returns the assigned asset itself, so the shader and clipping values set
		// next are shared by every name label, and the same material is added to mTextMaterials
		// once per label.
		text.material = PopupConfiguration.GoogleGiftConfig().NameMaterial;
		text.material.shader = ShaderID.ClippingMatrixText;
		text.material.SetFloat(ShaderID.ClippingWidth, PopupConfiguration.GoogleGiftConfig().ScrollAreaTextWidth);
		text.material.SetFloat(ShaderID.ClippingHeight, PopupConfiguration.GoogleGiftConfig().ScrollAreaTextHeight);
		text.material.SetFloat (ShaderID.ClippingOffsetX, PopupConfiguration.GoogleGiftConfig().ScrollAreaTextClippingOffsetX);
		text.material.SetFloat(ShaderID.ClippingOffsetY, PopupConfiguration.GoogleGiftConfig().ScrollAreaTextClippingOffsetY);
		text.material.SetFloat(ShaderID.FadeModifier, PopupConfiguration.GoogleGiftConfig().ScrollAreaTextFadeModifier);	
    	// Worked example: NameMultiplier 10, cell (1.09, 6.3) and NameOffset (5, -3) give a label
    	// position of (15.9, 60).
    	Vector3 textPosition = new Vector3(PopupConfiguration.GoogleGiftConfig().NameOffset.x + PopupConfiguration.GoogleGiftConfig().NameMultiplier * rect.x, 
    									   PopupConfiguration.GoogleGiftConfig().NameOffset.y + PopupConfiguration.GoogleGiftConfig().NameMultiplier * rect.y, -0.1f);

		// These fixed values replace the height and Y offset just taken from the configuration;
		// the same pair is used for headers, resource icons, amounts and button labels.
		text.material.SetFloat(ShaderID.ClippingHeight, 0.5f);
		text.material.SetFloat(ShaderID.ClippingOffsetY, 0.355f);

    	
    	headerText.transform.parent = mCanvasRoot.transform;
    	headerText.transform.localPosition = textPosition;
    	headerText.transform.localScale = Constant.Vector3.one;
    	
    	headerText.GetComponent<RectTransform>().sizeDelta = PopupConfiguration.GoogleGiftConfig().NameSize;
      	mTextMaterials.Add (text.material);
      	// Starts FixLabel, which switches the label off and on again over the next two frames.
      	StartCoroutine (FixLabel (text));
      
    	return headerText;
    }
    
    /// <summary>
    /// Builds the type icon from an outer frame box, an inner box inset by IconFrameBorder, and the
    /// sprite on the inner box; with IconFrameSize (1, 1) and a border of 0.1, the inner box is 0.8
    /// by 0.8 and placed at (0.1, 0.1), leaving a 0.1 rim on each side.
    /// </summary>
    private GameObject CreateIcon(Sprite sprite)
    {
    	GameObject typesView = new GameObject("Icon");
    	
    	StretchBox background = new StretchBox(PopupConfiguration.GoogleGiftConfig().IconFrameSize.x, PopupConfiguration.GoogleGiftConfig().IconFrameSize.y, 
    										   FONT_SIZE_TEXT, PopupConfiguration.GoogleGiftConfig().IconFrameSprite, PopupConfiguration.GoogleGiftConfig().IconFrameMaterial);
    	StretchBox background2 = new StretchBox(PopupConfiguration.GoogleGiftConfig().IconFrameSize.x - PopupConfiguration.GoogleGiftConfig().IconFrameBorder * 2f, PopupConfiguration.GoogleGiftConfig().IconFrameSize.y - PopupConfiguration.GoogleGiftConfig().IconFrameBorder * 2f,
    												FONT_SIZE_TEXT, PopupConfiguration.GoogleGiftConfig().IconFrameSprite, PopupConfiguration.GoogleGiftConfig().IconFrameMaterial);

    	background.SetColor(PopupConfiguration.GoogleGiftConfig().IconFrameOuterColor);
    	background.gameObject.transform.SetParent(typesView.gameObject.transform);
    	background.gameObject.transform.localPosition = new Vector3(0f, 0f, -0.1f);

    	background2.SetColor(PopupConfiguration.GoogleGiftConfig().IconFrameInnerColor);
    	background2.gameObject.transform.SetParent(background.gameObject.transform);
    	background2.gameObject.transform.localPosition = new Vector3(PopupConfiguration.GoogleGiftConfig().IconFrameBorder, PopupConfiguration.GoogleGiftConfig().IconFrameBorder, -0.1f);
    	
    	GameObject icon = new GameObject("Sprite");
    	SpriteRenderer renderer = icon.AddComponent<SpriteRenderer>();
    	renderer.sprite = sprite;
    	// The sprite is scaled to IconSize, and its position adds half of that size to IconOffset.
    	icon.transform.localScale = new Vector3(PopupConfiguration.GoogleGiftConfig().IconSize.x, PopupConfiguration.GoogleGiftConfig().IconSize.y, 1f);
    	icon.transform.SetParent(background2.gameObject.transform);
    	icon.transform.localPosition = new Vector3(PopupConfiguration.GoogleGiftConfig().IconOffset.x + PopupConfiguration.GoogleGiftConfig().IconSize.x/2f, PopupConfiguration.GoogleGiftConfig().IconOffset.y + PopupConfiguration.GoogleGiftConfig().IconSize.y/2f, -0.1f);
    	// Uses the shared button material, so its clipping comes from the first entry in
    	// mTextMaterials.
    	renderer.sharedMaterial = PopupConfiguration.GoogleGiftConfig().ButtonStretchBoxMaterial;

		typesView.transform.localPosition = new Vector3(PopupConfiguration.GoogleGiftConfig().IconFrameOffset.x, PopupConfiguration.GoogleGiftConfig().IconFrameOffset.y, -0.1f);
    	
    	return typesView;
    }
    
    /// <summary>
    /// Header text fitted into HeaderSize; Renderer.material hands back a copy owned by this
    /// renderer, so each header gets its own clipping material, which is registered for Update.
    /// </summary>
    private GameObject CreateHeader(string text)
    {
    	GameObject root = new GameObject("header");

    	GameObject header = Popup.CreateText(text, PopupConfiguration.GoogleGiftConfig().HeaderMaterial);
    	header.transform.parent = root.transform;
    	Popup.FitTextBoxInSpace(header.GetComponent<CCText>(), PopupConfiguration.GoogleGiftConfig().HeaderSize.x, PopupConfiguration.GoogleGiftConfig().HeaderSize.y, 1f);
    	
      	Renderer r = header.GetComponent<Renderer> ();
		r.material.shader = ShaderID.ClippingMatrixText;
		r.material.SetFloat (ShaderID.ClippingWidth, PopupConfiguration.GoogleGiftConfig().ScrollAreaTextWidth);
		r.material.SetFloat (ShaderID.ClippingHeight, PopupConfiguration.GoogleGiftConfig().ScrollAreaTextHeight);
		r.material.SetFloat (ShaderID.ClippingOffsetX, PopupConfiguration.GoogleGiftConfig().ScrollAreaTextClippingOffsetX);
		r.material.SetFloat (ShaderID.ClippingOffsetY, PopupConfiguration.GoogleGiftConfig().ScrollAreaTextClippingOffsetY);
		r.material.SetFloat (ShaderID.FadeModifier, PopupConfiguration.GoogleGiftConfig().ScrollAreaTextFadeModifier);

		r.material.SetFloat(ShaderID.ClippingHeight, 0.5f);
		r.material.SetFloat(ShaderID.ClippingOffsetY, 0.355f);

		mTextMaterials.Add (r.material);
		
		root.transform.localPosition = new Vector3(PopupConfiguration.GoogleGiftConfig().HeaderOffset.x, PopupConfiguration.GoogleGiftConfig().HeaderOffset.y, -0.1f);	
    	return root;
    }
    
    /// <summary>
    /// Adds one box for each resource with a positive amount, at most four, and spreads them around
    /// the root's x = 0 with a step of ResourceSize.x plus ResourcesSpacing; if no amount is
    /// positive, the root stays empty.
    /// </summary>
    private GameObject CreateResources (Request request)
    {
    	GameObject root = new GameObject("resources");
    	
    	List<GameObject> resourceGOs = new List<GameObject>();
    	
		if (request.HappyStarAmount > 0)
		{
			resourceGOs.Add(CreateResource(request.HappyStarAmount, Resource.HappyStars));
		}	
		
		if (request.WoolAmount > 0)
		{
			resourceGOs.Add(CreateResource(request.WoolAmount, Resource.Wool));
		}			

		if (request.WoodAmount > 0)
		{
			resourceGOs.Add(CreateResource(request.WoodAmount, Resource.Wood));
		}
		
		if (request.PetalAmount > 0)
		{
			resourceGOs.Add(CreateResource(request.PetalAmount, Resource.Petal));
		
		}
    	
    	for (int i = 0; i < resourceGOs.Count; i++)
    	{
    		GameObject resource = resourceGOs[i];
			resource.transform.parent = root.transform;
			// Odd count: x = (count / 2 - i) * step, so three boxes sit at +1, 0 and -1 steps,
			// with the first on the right. Even count: x = (i - count / 2 + 0.5) * step, so two
			// boxes sit at -0.5 and +0.5 steps and four sit from -1.5 to +1.5, with the first on
			// the left.
			switch(resourceGOs.Count % 2)
			{
				case 1:
						resource.transform.localPosition = new Vector3((resourceGOs.Count / 2 - i) * (PopupConfiguration.GoogleGiftConfig().ResourceSize.x + PopupConfiguration.GoogleGiftConfig().ResourcesSpacing), 0f, 0f);
						break;
				case 0:
						int offset = -(resourceGOs.Count / 2 - i);
						float x = offset * (PopupConfiguration.GoogleGiftConfig().ResourceSize.x + PopupConfiguration.GoogleGiftConfig().ResourcesSpacing);
						x += 0.5f * (PopupConfiguration.GoogleGiftConfig().ResourceSize.x + PopupConfiguration.GoogleGiftConfig().ResourcesSpacing);
						resource.transform.localPosition = new Vector3(x, 0f, 0f);
						break;
			}
    	}
    	root.transform.localPosition = new Vector3(PopupConfiguration.GoogleGiftConfig().ResourcesOffset.x, PopupConfiguration.GoogleGiftConfig().ResourcesOffset.y, -0.1f);		    	
    	return root;
    }
    
    /// <summary>
    /// Builds one resource box: a stretch box tinted with the resource's background color, carrying
    /// its shadowed icon and its amount as centered text, each with its own clipping material
    /// registered for Update.
    /// </summary>
    private GameObject CreateResource(int amount, Resource res)
    {
    	GameObject root = new GameObject("resource");
    	
		ResourceDisplay.ResourceGraphics resourceGraphics = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(res);
		
		StretchBox resourceSprite = new StretchBox(PopupConfiguration.GoogleGiftConfig().ResourceSize.x, PopupConfiguration.GoogleGiftConfig().ResourceSize.y, 0.05f, PopupConfiguration.GoogleGiftConfig().ResourceStretchBoxSprite, PopupConfiguration.GoogleGiftConfig().ResourceStretchBoxMaterial);
    	resourceSprite.SetColor(resourceGraphics.backgroundColor);
		
		GameObject icon = new GameObject("icon");
		icon.transform.SetParent(resourceSprite.gameObject.transform);
		
		SpriteRenderer renderer = icon.AddComponent<SpriteRenderer>();
		
		renderer.sprite = resourceGraphics.IconWithshadow;
		icon.transform.localPosition = new Vector3(PopupConfiguration.GoogleGiftConfig().ResourceIconOffset.x, PopupConfiguration.GoogleGiftConfig().ResourceIconOffset.y, -0.1f);
		icon.transform.localScale = new Vector3(PopupConfiguration.GoogleGiftConfig().ResourceIconSize, PopupConfiguration.GoogleGiftConfig().ResourceIconSize, 1f);
		// Renderer.material makes a copy for this sprite, so changing its shader does not touch
		// other sprites.
		renderer.material.shader = ShaderID.ClippingMatrixSprite;
		renderer.material.SetFloat(ShaderID.ClippingWidth, PopupConfiguration.GoogleGiftConfig().ScrollAreaTextWidth);
		renderer.material.SetFloat(ShaderID.ClippingHeight, PopupConfiguration.GoogleGiftConfig().ScrollAreaTextHeight);
		renderer.material.SetFloat (ShaderID.ClippingOffsetX, PopupConfiguration.GoogleGiftConfig().ScrollAreaTextClippingOffsetX);
		renderer.material.SetFloat (ShaderID.ClippingOffsetY, PopupConfiguration.GoogleGiftConfig().ScrollAreaTextClippingOffsetY);
		renderer.material.SetFloat (ShaderID.FadeModifier, PopupConfiguration.GoogleGiftConfig().ScrollAreaTextFadeModifier);

		renderer.material.SetFloat(ShaderID.ClippingHeight, 0.5f);
		renderer.material.SetFloat(ShaderID.ClippingOffsetY, 0.355f);

		mTextMaterials.Add(renderer.material);
		
    	// The amount is shown as plain integer text in the resource's price font, fitted into
    	// ResourceTextSize.
    	GameObject amountText = Popup.CreateText(""+amount, resourceGraphics.amountMaterial);
    	amountText.GetComponent<CCText>().Font = resourceGraphics.priceFont;
    	Popup.FitTextBoxInSpace(amountText.GetComponent<CCText>(), PopupConfiguration.GoogleGiftConfig().ResourceTextSize.x, PopupConfiguration.GoogleGiftConfig().ResourceTextSize.y, FONT_SIZE_TEXT);
    	amountText.GetComponent<CCText>().Alignment = CCText.AlignmentMode.Center;

      	Renderer r = amountText.GetComponent<Renderer> ();
		r.material.shader = ShaderID.ClippingMatrixText;
		r.material.SetFloat (ShaderID.ClippingWidth, PopupConfiguration.GoogleGiftConfig().ScrollAreaTextWidth);
		r.material.SetFloat (ShaderID.ClippingHeight, PopupConfiguration.GoogleGiftConfig().ScrollAreaTextHeight);
		r.material.SetFloat (ShaderID.ClippingOffsetX, PopupConfiguration.GoogleGiftConfig().ScrollAreaTextClippingOffsetX);
		r.material.SetFloat (ShaderID.ClippingOffsetY, PopupConfiguration.GoogleGiftConfig().ScrollAreaTextClippingOffsetY);
		r.material.SetFloat (ShaderID.FadeModifier, PopupConfiguration.GoogleGiftConfig().ScrollAreaTextFadeModifier);

		r.material.SetFloat(ShaderID.ClippingHeight, 0.5f);
		r.material.SetFloat(ShaderID.ClippingOffsetY, 0.355f);

		mTextMaterials.Add (r.material);
    	amountText.transform.SetParent(resourceSprite.gameObject.transform);
    	amountText.transform.localPosition = new Vector3(PopupConfiguration.GoogleGiftConfig().ResourceTextOffset.x, PopupConfiguration.GoogleGiftConfig().ResourceTextOffset.y, -0.1f);
    	
    	resourceSprite.gameObject.transform.SetParent(root.transform);
    	return root;
    }
    
    /// <summary>
    /// The accept and reject lambdas capture acceptBtn and rejectBtn as variables that are assigned
    /// only after the lambdas exist; this works because both are set before any tap can run them.
    /// </summary>
    private GameObject CreateIngoingButtons(SocialGamingManager.Request request)
    {
    	GameObject buttons = new GameObject("buttons");
    	GameObject rejectBtn = null;
    	GameObject acceptBtn = null;
    	
    	Action<GameObject> accept = (GameObject go) => 
    	{
    		AcceptRequest(request, acceptBtn, rejectBtn);
    	};
    	Action<GameObject> dismiss = (GameObject go) => 
    	{
    		DismissRequest(request, acceptBtn, rejectBtn);
    	};
    	
    	rejectBtn = CreateButton(Language.Get("T_GIFT_REJECT"), dismiss);
    	acceptBtn = CreateButton(Language.Get("T_GIFT_ACCEPT"), accept);
    	
    	rejectBtn.transform.SetParent(buttons.transform);
    	acceptBtn.transform.SetParent(buttons.transform);
    	
    	// Position the buttons
    	float ownSpacing = PopupConfiguration.GoogleGiftConfig().ButtonsIngoingSpacing;
		float width = PopupConfiguration.GoogleGiftConfig().ButtonStretchBoxSize.x;
		float height = PopupConfiguration.GoogleGiftConfig().ButtonStretchBoxSize.y;
    	// Button roots are their centers, so reject centers at -spacing / 2 and accept at spacing
    	// / 2 + width, leaving a gap of spacing between the boxes; spacing 0.2 and width 1 give
    	// centers at -0.1 and 1.1 and facing edges at 0.4 and 0.6. Both are raised by half the
    	// height so their bottoms rest at y = 0.
    	rejectBtn.transform.localPosition = new Vector3(-0.5f * ownSpacing, (0.5f) * height, 0f);
    	acceptBtn.transform.localPosition = new Vector3(0.5f * ownSpacing + width, (0.5f) * height, 0f);
    	
    	buttons.transform.localPosition = new Vector3(PopupConfiguration.GoogleGiftConfig().ButtonsIngoingOffset.x, PopupConfiguration.GoogleGiftConfig().ButtonsIngoingOffset.y, -0.1f);
    	
    	return buttons;
    }
    
    /// <summary>
    /// Builds one button: a centered background box with a fitted label, a collider, input
    /// handlers, and hidden spinner and success sprites; its parts are registered under the new
    /// root in the mapping dictionaries, which EnableButton, DisableButton, ShowSpinner and the
    /// success callbacks index by that root.
    /// </summary>
    private GameObject CreateButton(string text, Action<GameObject> handler)
    {
		GameObject root = new GameObject("button");
				
		// Starts enabled; the tap handler below checks this flag, so a disabled button ignores
		// input.
		mButtonMappings.Add(root, true);
			
		StretchBox bg = new StretchBox(PopupConfiguration.GoogleGiftConfig().ButtonStretchBoxSize.x, PopupConfiguration.GoogleGiftConfig().ButtonStretchBoxSize.y, PopupConfiguration.GoogleGiftConfig().ButtonStretchboxBorder, PopupConfiguration.GoogleGiftConfig().ButtonStretchBoxSprite, PopupConfiguration.GoogleGiftConfig().ButtonStretchBoxMaterial);
		bg.gameObject.transform.SetParent(root.transform);
		// Shifted by half its size so the box is centered on the root.
		bg.gameObject.transform.localPosition = new Vector3(-bg.width * 0.5f, -bg.height * 0.5f, 0f);	
		
		mStretchBoxMappings.Add(root, bg);

		GameObject popupButtonText = Popup.CreateText(text, PopupConfiguration.GoogleGiftConfig().ButtonTextMaterial);
        popupButtonText.transform.parent = bg.gameObject.transform;
        popupButtonText.GetComponent<CCText>().Alignment = CCText.AlignmentMode.Center;
        popupButtonText.GetComponent<CCText>().HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        popupButtonText.GetComponent<CCText>().VerticalAnchor = CCText.VerticalAnchorMode.Middle;		
		
        Popup.FitTextBoxInSpace(popupButtonText.GetComponent<CCText>(), PopupConfiguration.GoogleGiftConfig().ButtonTextSize.x, PopupConfiguration.GoogleGiftConfig().ButtonTextSize.y, 1f);
		popupButtonText.transform.localPosition = new Vector3(PopupConfiguration.GoogleGiftConfig().ButtonStretchBoxSize.x * 0.5f, PopupConfiguration.GoogleGiftConfig().ButtonStretchBoxSize.y * 0.5f, -0.1f);
		

      	Renderer r = popupButtonText.GetComponent<Renderer> ();
		r.material.shader = ShaderID.ClippingMatrixText;
		r.material.SetFloat (ShaderID.ClippingWidth, PopupConfiguration.GoogleGiftConfig().ScrollAreaTextWidth);
		r.material.SetFloat (ShaderID.ClippingHeight, PopupConfiguration.GoogleGiftConfig().ScrollAreaTextHeight);
		r.material.SetFloat (ShaderID.ClippingOffsetX, PopupConfiguration.GoogleGiftConfig().ScrollAreaTextClippingOffsetX);
		r.material.SetFloat (ShaderID.ClippingOffsetY, PopupConfiguration.GoogleGiftConfig().ScrollAreaTextClippingOffsetY);
		r.material.SetFloat (ShaderID.FadeModifier, PopupConfiguration.GoogleGiftConfig().ScrollAreaTextFadeModifier);

		r.material.SetFloat(ShaderID.ClippingHeight, 0.5f);
		r.material.SetFloat(ShaderID.ClippingOffsetY, 0.355f);

		mTextMaterials.Add (r.material);

		var collider = root.gameObject.AddComponent<BoxCollider>();
		// The collider matches the box, with its depth taken from FONT_SIZE_TEXT.
		collider.size = new Vector3(bg.width, bg.height, z: FONT_SIZE_TEXT);

		var whatever = root.gameObject.AddComponent<ModularInputHandler>();
		// Priority 12100 is set above the 12000 given to the scrollbar.
		whatever.SetPriority(12100);
		
		var buttonInputHandler = root.gameObject.AddComponent<ButtonInputHandler>();
		buttonInputHandler.ShouldBounce(true);
		// Runs the handler only while mButtonMappings marks the button as enabled; AcceptRequest
		// and DismissRequest clear that flag first, which blocks repeated taps until a failure
		// callback turns it back on.
		buttonInputHandler.OnInputEnd = () =>
							{
								if (mButtonMappings[root])
								{
									handler(root);
								}
							};

		// Bound to the scroll area, which must already be set; Create assigns mScrollArea before
		// calling Init.
		var scrollableButton = root.gameObject.AddComponent<ScrollableButton>();
		scrollableButton.scrollArea = this.mScrollArea;

		// Add a loading sprite
		GameObject spinner = new GameObject("Spinner");
		SpriteRenderer spinnerSprite = spinner.AddComponent<SpriteRenderer>();
		spinnerSprite.sprite = PopupConfiguration.GoogleGiftConfig().ButtonSpinnerSprite;
		
		spinner.transform.SetParent(root.transform);
		spinner.transform.localPosition = new Vector3(0f, 0f, -1f);	
		spinner.transform.localScale = new Vector3(PopupConfiguration.GoogleGiftConfig().ButtonSpinnerSize, PopupConfiguration.GoogleGiftConfig().ButtonSpinnerSize, 1f);
		
		mSpinnerMappings.Add(root, spinner);
		// Hidden until ShowSpinner; its layer is set here because the layer pass in Create skips
		// inactive objects.
		spinner.SetActive(false);
		spinner.layer = LayerID.UI;
		
		// Add a success sprite
		GameObject success = new GameObject("Success");
		spinnerSprite = success.AddComponent<SpriteRenderer>();
		spinnerSprite.sprite = PopupConfiguration.GoogleGiftConfig().ButtonSuccessSprite;
		spinnerSprite.sharedMaterial = PopupConfiguration.GoogleGiftConfig().ButtonStretchBoxMaterial;
		
		success.transform.SetParent(root.transform);
		success.transform.localPosition = new Vector3(0f, 0f, -1f);	
		success.transform.localScale = new Vector3(PopupConfiguration.GoogleGiftConfig().ButtonSuccessSize, PopupConfiguration.GoogleGiftConfig().ButtonSuccessSize, 1f);

		mSuccessMappings.Add(root, success);
		
		success.SetActive(false);
		success.layer = LayerID.UI;
		
		return root;  	
    }
    
	/// <summary>
	/// Turns input back on and restores the background's alpha to 1; the button must come from
	/// CreateButton, otherwise the dictionary lookup throws.
	/// </summary>
	public void EnableButton(GameObject button)
	{
		mButtonMappings[button] = true;
		StretchBox box = mStretchBoxMappings[button];
		Color color = box.GetColor();
		color.a = 1f;
		box.SetColor(color);
	}
	/// <summary>
	/// Blocks input and sets the background alpha to 0, which hides the box.
	/// </summary>
	public void DisableButton(GameObject button)
	{
		mButtonMappings[button] = false;     	
     	// Set Transparancy
		StretchBox box = mStretchBoxMappings[button];	
		Color color = box.GetColor();	
		color.a = 0f;
		box.SetColor(color);	
	}
    
    /// <summary>
    /// Builds the sender picture: a background sprite scaled by PlayerIconBackgroundTargetSize over
    /// its texture size, and an icon that is filled in later when RequestManager delivers the
    /// picture.
    /// </summary>
    private GameObject CreatePlayerIcon(SocialGamingManager.PlayerProfile player)
    {
    	GameObject root = new GameObject("player_icon");
    	
    	GameObject bg = new GameObject("background");
    	bg.transform.SetParent(root.transform);
    	SpriteRenderer bgRenderer = bg.AddComponent<SpriteRenderer>();
    	bgRenderer.sprite = PopupConfiguration.GoogleGiftConfig().PlayerIconBackground;
    	// The scale is the target size over the texture's pixels: a target of 1.2 and a texture
    	// 240 pixels wide give 0.005.
    	bgRenderer.gameObject.transform.localScale = new Vector3(PopupConfiguration.GoogleGiftConfig().PlayerIconBackgroundTargetSize / PopupConfiguration.GoogleGiftConfig().PlayerIconBackground.textureRect.width, PopupConfiguration.GoogleGiftConfig().PlayerIconBackgroundTargetSize / PopupConfiguration.GoogleGiftConfig().PlayerIconBackground.textureRect.height, 1f);
    	bgRenderer.sharedMaterial = PopupConfiguration.GoogleGiftConfig().ButtonStretchBoxMaterial;
    	bg.transform.localPosition = new Vector3(PopupConfiguration.GoogleGiftConfig().PlayerIconBackgroundOffset.x, PopupConfiguration.GoogleGiftConfig().PlayerIconBackgroundOffset.y, -0.1f);
    						
    	GameObject iconGO = new GameObject("icon");
    	iconGO.transform.SetParent(bg.transform);
    	SpriteRenderer renderer = iconGO.AddComponent<SpriteRenderer>();
		renderer.sharedMaterial = PopupConfiguration.GoogleGiftConfig().ButtonStretchBoxMaterial;
		
    	// The picture arrives through a callback; once mClosed is set, the callback returns
    	// without touching the popup's objects.
    	RequestManager.RequestPlayerIcon(player, (icon) =>
    	{
    		if (this.mClosed)
    		{
    			return;
    		}
    		
    		// With no picture, the icon object is destroyed and only the background is left.
    		if (icon == null)
    		{
    			// Destroy icon
    			GameObject.Destroy(renderer.gameObject);
    		} else {
    		
				// The sprite covers the whole texture with a centered pivot, and the scale maps
				// its pixel size to PlayerIconTargetSize.
				renderer.sprite = Sprite.Create(icon, new Rect(0f, 0f, icon.width, icon.height), new Vector2(0.5f, 0.5f)); 
				renderer.gameObject.transform.localScale = new Vector3(PopupConfiguration.GoogleGiftConfig().PlayerIconTargetSize / icon.width, PopupConfiguration.GoogleGiftConfig().PlayerIconTargetSize / icon.height, 1f);
    		}
    	});

		iconGO.transform.localPosition = new Vector3(PopupConfiguration.GoogleGiftConfig().PlayerIconOffset.x, PopupConfiguration.GoogleGiftConfig().PlayerIconOffset.y, -0.1f);
		
		return root;
    }
        
    /// <summary>
    /// Disables both buttons and shows the accept spinner, then sends the answer and registers
    /// callbacks that the send events run later. Gifts are accepted with no cost table; wishes are
    /// charged the requested resources, and if any of them is short the player is sent to a
    /// pay-with-gems popup instead.
    /// </summary>
    public void AcceptRequest(SocialGamingManager.Request request, GameObject acceptButton, GameObject dismissButton)
    {
    	DisableButton(acceptButton);
    	DisableButton(dismissButton);
    	ShowSpinner(acceptButton);

    	if (request.Type == SocialGamingManager.RequestType.GIFT)
    	{
	        // To avoid doublings there can only be one handler at a time
	        var success = this.mSuccessHandlers.FirstOrDefault(p => p.Key.RequestIdentifier.Equals(request.RequestIdentifier));
			if (!success.Equals(default(KeyValuePair<SocialGamingManager.Request, Action>)))
			{
				this.mSuccessHandlers.Remove(success.Key);
			}
	        
			var failure = this.mFailureHandlers.FirstOrDefault(p => p.Key.RequestIdentifier.Equals(request.RequestIdentifier));
			if (!failure.Equals(default(KeyValuePair<SocialGamingManager.Request, Action>)))
			{
				this.mFailureHandlers.Remove(failure.Key);
			}
			
			// On success, the spinner is replaced by the success mark and the buttons stay
			// disabled; on failure, the spinner hides and both buttons become usable again.
			mSuccessHandlers.Add(request, () =>
			{
				HideSpinner(acceptButton);
				mSuccessMappings[acceptButton].SetActive(true);
			});
			mFailureHandlers.Add(request, () => 
			{
				HideSpinner(acceptButton);
				EnableButton(acceptButton);
				EnableButton(dismissButton);
			});
			
	    	RequestManager.AcceptRequest(request, null);
    	} else {
    		Request parsedRequest = new Request {Bytes = request.Data};
    		
    		// check if it is possible to pay it with currency
    		var prices = new List<ShopItem.CurrencyPrices>();
    		// Each resource the player cannot cover is listed with its shortfall: 50 wool
    		// requested and 30 owned give a price of 20 wool.
    		if (!GlobalGameObjects.ResourceManager.HasResource(Resource.HappyStars, parsedRequest.HappyStarAmount))
    		{
    			int difference = parsedRequest.HappyStarAmount - GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.HappyStars];
    			prices.Add(new ShopItem.CurrencyPrices(Resource.HappyStars, difference));
    		}
			if (!GlobalGameObjects.ResourceManager.HasResource(Resource.Wool, parsedRequest.WoolAmount))
    		{
    			int difference = parsedRequest.WoolAmount - GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wool];
    			prices.Add(new ShopItem.CurrencyPrices(Resource.Wool, difference));
    		}
			if (!GlobalGameObjects.ResourceManager.HasResource(Resource.Wood, parsedRequest.WoodAmount))
    		{
    			int difference = parsedRequest.WoodAmount - GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wood];
    			prices.Add(new ShopItem.CurrencyPrices(Resource.Wood, difference));
    		}
			if (!GlobalGameObjects.ResourceManager.HasResource(Resource.Petal, parsedRequest.PetalAmount))
    		{
    			int difference = parsedRequest.PetalAmount - GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Petal];
    			prices.Add(new ShopItem.CurrencyPrices(Resource.Petal, difference));
    		}
    		
    		// Cost table with all five resources starting at zero; the Gem entry stays zero on
    		// both paths below.
    		Dictionary<Resource, int> realCosts = new Dictionary<Resource, int> (new ResourceComparer ());
			realCosts.Add (Resource.Gem, 0);
			realCosts.Add (Resource.HappyStars, 0);
			realCosts.Add (Resource.Wool, 0);
			realCosts.Add (Resource.Wood, 0);
			realCosts.Add (Resource.Petal, 0);
			
			// There are some missing ressources
    		if (prices.Count != 0)
    		{
    			List<ShopItem.CurrencyPrices> requestPrices = new List<ShopItem.CurrencyPrices>();
				requestPrices.Add(new ShopItem.CurrencyPrices(Resource.HappyStars, (int) parsedRequest.HappyStarAmount));
				requestPrices.Add(new ShopItem.CurrencyPrices(Resource.Wool, (int) parsedRequest.WoolAmount));
				requestPrices.Add(new ShopItem.CurrencyPrices(Resource.Wood, (int) parsedRequest.WoodAmount));
				requestPrices.Add(new ShopItem.CurrencyPrices(Resource.Petal, (int) parsedRequest.PetalAmount));
    		
    			// The gem cost is computed from the full requested amounts of all four resources,
    			// while the shortfalls in prices are passed on separately.
    			var gemcosts = ResourceManager.GetGemCostForMissingResources (requestPrices);
    			
				realCosts[Resource.HappyStars] = (int) parsedRequest.HappyStarAmount;
				realCosts[Resource.Wool] = (int) parsedRequest.WoolAmount;
				realCosts[Resource.Wood] = (int) parsedRequest.WoodAmount;
				realCosts[Resource.Petal] = (int) parsedRequest.PetalAmount;
				// A resource that is short is charged at what the player owns: in the example,
				// wool is charged 30, not 50.
				foreach(var price in prices)
				{
					var amount = GlobalGameObjects.ResourceManager.ResourceAmounts[price.resource];
					realCosts[price.resource] = amount;
				}
			
				// On confirm, reopens the overview without this request if other requests remain,
				// then accepts with realCosts; on cancel, reopens with the live queue unchanged.
				ResourceManager.CreatePayWithGemsPopup(() => 
				{
					// Built from the live request queue, because this popup and its snapshot are
					// closed by the time the callback runs.
					var newQueue = RequestDisplay.instance.Queue.ToList();
					
					// If no entry matches, FirstOrDefault gives null and Remove finds nothing, so
					// the list stays as it was.
					newQueue.Remove(newQueue.FirstOrDefault(q => q.socialRequest.RequestIdentifier.Equals(request.RequestIdentifier)));
					
					// Recreate Popup
					if (newQueue.Count > 0)
					{
						var requestParameters = new PopupQueue.PopupGoogleGiftOverviewParameters();
						requestParameters.Queue = new Queue<RequestHandlerQueueItem>(newQueue);
						PopupQueue.CreatePopup<PopupGoogleGiftOverview>(requestParameters);
					}
					
					// Accept Request
					RequestManager.AcceptRequest(request, realCosts);
				}, 
				() =>
				{
					// Recreate Popup
					var requestParameters = new PopupQueue.PopupGoogleGiftOverviewParameters();
					requestParameters.Queue = RequestDisplay.instance.Queue;
					PopupQueue.CreatePopup<PopupGoogleGiftOverview>(requestParameters);
				}, 
				gemcosts, prices.ToArray(), true);
				
				// This popup closes while the gem popup is open, dropping its event subscriptions,
				// so the later answer is not reported back to it.
				ClosePopup();
    		} else {
				// Affordable: the full requested amounts are charged.
				realCosts[Resource.HappyStars] = (int) parsedRequest.HappyStarAmount;
				realCosts[Resource.Wool] = (int) parsedRequest.WoolAmount;
				realCosts[Resource.Wood] = (int) parsedRequest.WoodAmount;
				realCosts[Resource.Petal] = (int) parsedRequest.PetalAmount;
				
				// Else accept the message normaly
				var success = this.mSuccessHandlers.FirstOrDefault(p => p.Key.RequestIdentifier.Equals(request.RequestIdentifier));
				if (!success.Equals(default(KeyValuePair<SocialGamingManager.Request, Action>)))
				{
					this.mSuccessHandlers.Remove(success.Key);
				}
	        
				var failure = this.mFailureHandlers.FirstOrDefault(p => p.Key.RequestIdentifier.Equals(request.RequestIdentifier));
				if (!failure.Equals(default(KeyValuePair<SocialGamingManager.Request, Action>)))
				{
					this.mFailureHandlers.Remove(failure.Key);
				}
				
				mSuccessHandlers.Add(request, () =>
				{
					HideSpinner(acceptButton);
					mSuccessMappings[acceptButton].SetActive(true);
				});
				mFailureHandlers.Add(request, () => 
				{
					HideSpinner(acceptButton);
					EnableButton(acceptButton);
					EnableButton(dismissButton);
				});
			
	    		RequestManager.AcceptRequest(request, realCosts);
    		}
    	}
    }
    
    /// <summary>
    /// Follows the same flow as accepting, with the spinner and the success mark on the reject
    /// button, and RequestManager.DismissRequest sending the answer.
    /// </summary>
    public void DismissRequest(SocialGamingManager.Request request, GameObject acceptButton, GameObject dismissButton)
    {
    	DisableButton(acceptButton);
    	DisableButton(dismissButton);
    	ShowSpinner(dismissButton);
    	
    	// To avoid doublings there can only be one handler at a time
        var success = this.mSuccessHandlers.FirstOrDefault(p => p.Key.RequestIdentifier.Equals(request.RequestIdentifier));
		if (!success.Equals(default(KeyValuePair<SocialGamingManager.Request, Action>)))
		{
			this.mSuccessHandlers.Remove(success.Key);
		}
        
		var failure = this.mFailureHandlers.FirstOrDefault(p => p.Key.RequestIdentifier.Equals(request.RequestIdentifier));
		if (!failure.Equals(default(KeyValuePair<SocialGamingManager.Request, Action>)))
		{
			this.mFailureHandlers.Remove(failure.Key);
		}
    	
    	mSuccessHandlers.Add(request, () =>
		{
			HideSpinner(dismissButton);
			mSuccessMappings[dismissButton].SetActive(true);
		});
		mFailureHandlers.Add(request, () => 
		{
			HideSpinner(dismissButton);
			EnableButton(acceptButton);
			EnableButton(dismissButton);
		});
    	
    	RequestManager.DismissRequest(request);
    }
    
    /// <summary>
    /// Rotates the spinner by -180 times RealTimesystem.RealDeltaTime degrees each frame, so a
    /// delta of 1/60 turns it 3 degrees; the loop ends once the spinner is no longer active in the
    /// hierarchy.
    /// </summary>
    private IEnumerator Spinn(GameObject spinner)
    {
    	while(spinner.activeInHierarchy)
    	{
    		float rotation = -180f * RealTimesystem.RealDeltaTime;
    		spinner.transform.Rotate(Constant.Vector3.forward, rotation);
    		
    		yield return null;
    	}
    }
    
    /// <summary>
    /// Each call starts a new rotation coroutine; HideSpinner only deactivates the object, and that
    /// ends the coroutine on its next frame.
    /// </summary>
    private void ShowSpinner(GameObject button)
    {
    	GameObject spinner = mSpinnerMappings[button];
    	spinner.SetActive(true);
    	
    	StartCoroutine(Spinn(spinner));
    	
    }
    
    private void HideSpinner(GameObject button)
    {
    	mSpinnerMappings[button].SetActive(false);
    }
    
    /// <summary>
    /// Undoes every subscription made in Init, removes the popup object and restarts the time scale
    /// stopped in Create; ReopenPopup calls this before creating a new instance.
    /// </summary>
    public override void ClosePopup()
    {
    	RequestDisplay.instance.RequestCountChanged -= RequestDisplay_RequestCountChanged;
    	RequestManager.SentRequest -= RequestManager_SentRequest;
		RequestManager.FailedToSendRequest -= RequestManager_FailedToSendRequest;
		Config.OnAdsEnabled -= ReopenPopup;
        Config.OnAdsDisabled -= ReopenPopup;
        
        Popup.RemovePopup(gameObject);
		Popup.RestartTimeScale();
    }
   
	/// <summary>
	/// Called by the scrollbar with its new value, which is passed straight to the scroll area.
	/// </summary>
	public void ForceScroll(float value)
    {
        mScrollArea.ForcePosition(value);
    }
   
    /// <summary>
    /// Switches the label off after one frame and on again after the next, so the Text goes through
    /// a disable and enable once its material and position have been set.
    /// </summary>
    private IEnumerator FixLabel(Text label)
    {
      yield return null;
      label.gameObject.SetActive (false);
      yield return null;
      label.gameObject.SetActive (true);
    }
}
