/*
 * Builds one clickable shop entry that offers a storage upgrade for the module's resource. The
 * entry is a framed card with a title, a bar showing the current and next storage limits around an
 * arrow, and a price button unless storage is already maxed. A click spends the related price
 * resource, raises the limit and asks the parent layout to update; UpdateModule answers by
 * destroying and rebuilding the whole card under a fresh root. When funds are short, it closes the
 * parent popup and opens a gem payment popup, whose callbacks reopen the popup recorded at click
 * time. All visuals hang under mRoot, which the scale, shake and update coroutines animate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This module displays possibilities for upgrading resource storage.
/// See inspector for properties.
/// </summary>
public class UpgradeResourceStorageModule : ResourceShopModule
{
	#region Members
	[Header("Main Settings")]
	public Vector2 size;
	public float heightOffset;
	public float margin;			//!< Margin from left and right boarder
	public float borderSize;		//!< Size of the border of the stretchbox			
	public Color backgroundColor;	//!< Stretchbox background color
	public Sprite stretchBox;
	public Sprite stretchBoxBackground;
	public Material defaultMaterial;
	public Material backgroundMaterial;
	public Material shadowMaterial;

	[Header("Text Settings")]
	public Material TextMaterial;	//!< Button text material
	public float textHeightOffset;
	public Color textColor;	//!< Title text color
	
	[Header("Bar Settings")]
	public Sprite barStretchBox;
	public Sprite barStretchBoxInner;
	public Sprite barStretchBoxBackground;
	public Vector2 barSize;
	public float barHeightOffset;
	
	[Header("Content Settings")]
	public float iconSize;
	public Sprite arrow;
	public Sprite arrowBackground;
	public float arrowHeight;
	public float arrowWidthOffset;
	public float currentMaxWidthOffset;
	public float newMaxWidthOffset;
	
	[Header("Button Settings")]
	public Vector2 buttonSize;
	public float buttonHeightOffset;
	public float buttonRotation;

	/// <summary>
	/// Parent of every object this module creates; replaced wholesale on each UpdateModule.
	/// </summary>
	private GameObject mRoot;
	private CCText mPriceText;
	private CCText mCurrentMaxText;
	private CCText mNewMaxText;
	/// <summary>
	/// Parameters of the popup that was open when the card was clicked, used by the gem callbacks
	/// to reopen it.
	/// </summary>
	private PopupQueue.PopupParameters mPopupParameters;
	/// <summary>
	/// Card size after the maxed-storage shrink; every layout step after InitModule reads this
	/// instead of size.
	/// </summary>
	private Vector2 mUsedSize = Constant.Vector2.zero;
	
	/// <summary>
	/// Scale captured in Start; UpdateScale eases back to it and the rebuilt button uses it as its
	/// default.
	/// </summary>
	private Vector3 mDefaultScale = Constant.Vector3.zero;
	[SerializeField]
	private bool useCustomResource = false;
	
	/*! custom resource can be used to change the displayed resource which still depends on the modules resourceType*/
	[SerializeField]
	private Resource customResourceType = Resource.Gem;
	#endregion
	#region Methodes
	/// <summary>
	/// Builds the card from scratch, so UpdateModule can call it again after destroying the old
	/// root. Build order is collider and click handler, two background boxes, title, bar content,
	/// then the price box.
	/// </summary>
	protected override void InitModule()
	{
		mRoot = new GameObject("Root");
		mRoot.transform.parent = transform;
		// Centres the root in the module's grid cell; the negative y suggests the grid grows
		// downwards from its origin.
		mRoot.transform.localPosition = new Vector3(GridWidth * 0.5f, -GridHeight * 0.5f, 0);
		mRoot.gameObject.layer = LayerID.UI;
		
		Resource displayResource = mResourceType;
		if(useCustomResource)
		{
			// The custom resource only changes the displayed graphics; prices and limits still use
			// mResourceType.
			displayResource = customResourceType;
		}
		
		ResourceDisplay.ResourceGraphics resourceData = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(displayResource);
		// A maxed storage turns the whole card gray and removes the price button.
		bool grayedOut = GlobalGameObjects.ResourceManager.IsResourceStorageMaxed(mResourceType);
		bool isPoorCat = !grayedOut;
		mUsedSize = size;
		// Example: size.y = 2 becomes 1.6 when maxed, since no price button needs room.
		mUsedSize.y *= (isPoorCat) ? 1f : 0.8f;
		
		BoxCollider col = mRoot.AddComponent<BoxCollider> ();
		// The collider is 10% taller than the card and its centre is lowered by 2.5% of the
		// height, so the enlarged area extends evenly around the card.
		col.size = new Vector3(mUsedSize.x, mUsedSize.y * 1.1f, 0.2f);
		col.center = new Vector3(0, -mUsedSize.y * 0.025f + heightOffset, -0.2f);
		
		AddButtonComponents(mRoot, OnClicked);
		
		// Lower-left corner of the card relative to the root; every later element is placed from
		// this point.
		Vector3 position = new Vector3(-mUsedSize.x * 0.5f, -mUsedSize.y * 0.5f + heightOffset, 0);
		Material mat = new Material(defaultMaterial);
		StretchBox box = new StretchBox(mUsedSize.x, mUsedSize.y, borderSize, stretchBoxBackground, mat, false);
		box.gameObject.transform.parent = mRoot.transform;
		box.gameObject.transform.localPosition = position;
		box.gameObject.layer = mRoot.layer;
		// Gray white stays white, since the gray weights sum to 1.
		if(grayedOut) box.SetColor(GrayOutColor(Constant.Color.white));

		box = new StretchBox(mUsedSize.x, mUsedSize.y, borderSize, stretchBox, mat, false);
		box.gameObject.transform.parent = mRoot.transform;
		box.gameObject.transform.localPosition = position + Constant.Vector3.back * 0.05f;
		box.gameObject.layer = mRoot.layer;
		
		Color finalColor = backgroundColor;
		if(grayedOut) finalColor = GrayOutColor(finalColor);
		box.SetColor(finalColor);
		CreateTitle(mRoot, position, resourceData, grayedOut);
		
		CreateContent(mRoot, position, resourceData, grayedOut);
		
		if(isPoorCat)
		{
			CreatePriceBox(mRoot, position, buttonSize);
		}
		
		if(mParent != null && mParent is UpgradeStorageSpaceLayout)
		{
			// The pulsing only runs when the parent is an UpgradeStorageSpaceLayout.
			StartCoroutine(ScaleAnimation());
		}
	}
	
	/// <summary>
	/// Endless pulse: the scale factor is 1 + modifier * -0.05 with modifier between 0 and 1, so
	/// the root swings between 95% and 100% of its starting scale. Because sin(ratio * PI) repeats
	/// every 2 ratio units, one cycle takes 2 * 0.66 = 1.32 seconds of scaled time.
	/// </summary>
	protected virtual IEnumerator ScaleAnimation()
	{
		float timer = 0.0f;
		float frenquency = 0.66f;
		float amplitude = -0.05f;
		
		Vector3 defaultScale = mRoot.transform.localScale;
		while(true)
		{
			timer+=Time.deltaTime;
			
			float ratio = timer/frenquency;
			float modifier = (0.5f + (Mathf.Sin(ratio * Mathf.PI) * 0.5f));
			mRoot.transform.localScale = defaultScale* (1.0f + (modifier*amplitude));
			
			yield return null;
		}
		
	}
	
	void Start()
	{
		// Records the root scale for the later rebuild in UpdateModule.
		mDefaultScale = mRoot.transform.localScale;
	}
	
	void CreateTitle(GameObject root, Vector3 rootPosition, ResourceDisplay.ResourceGraphics resourceData, bool grayScaled)
	{
		GameObject title = new GameObject("Title");
		title.transform.parent = root.transform;
		// Centred horizontally above the card's top edge, raised by textHeightOffset.
		title.transform.localPosition = new Vector3(rootPosition.x + mUsedSize.x * 0.5f, rootPosition.y + mUsedSize.y + textHeightOffset, -0.25f);
		title.layer = root.layer;
		
		// Storage
		string resourceStorageName = galrerel.Language.Get(resourceData.storageTitle);
		string storageUpgrade = galrerel.Language.GetStringWithParams("T_STORAGE_UPGRADE", "type", resourceStorageName);
		
		// With a custom resource, the plain storage name is shown instead of the formatted upgrade
		// string.
		if(useCustomResource)
		{
			string temp = resourceStorageName;
			resourceStorageName = storageUpgrade;
			storageUpgrade = temp;
		}
		CCText text = Helper.CreateText(title, resourceData.textMaterial, storageUpgrade);
		// Fits the title into the card width minus both margins, with 0.25 as the height limit.
		title.transform.localScale = GetTextScale(text, mUsedSize.x - margin * 2, 0.25f);
		
		// Grayed cards switch the text to the button title material and use a slightly offset
		// shadow with no background copy.
		if(grayScaled)
		{
			BitmapManager.SetupMaterial(text, GlobalGameObjects.ResourceDisplay.materialButtonTitle, false);
			Helper.CreateTextShadow(title, shadowMaterial, new Vector2(0.001f, -0.03f));
		} else
		{
			Helper.CreateTextBackground(title, backgroundMaterial);
			Helper.CreateTextShadow(title, shadowMaterial, new Vector2(0, -0.03f));
		}
	}
	
	/// <summary>
	/// Converts a colour to gray with weights 0.3, 0.59 and 0.11 and keeps its alpha; e.g. pure red
	/// becomes 0.3 gray, white stays 1.
	/// </summary>
	Color GrayOutColor(Color c)
	{
		Vector3 colorToGrayScale = new Vector3(0.3f, 0.59f, 0.11f);
		float col = Vector3.Dot(new Vector3(c.r, c.g, c.b), colorToGrayScale);
		c.r = col;
		c.g = col;
		c.b = col;
		return c;
	}
	
	void CreateContent(GameObject root, Vector3 rootPosition, ResourceDisplay.ResourceGraphics resourceData, bool grayedOut)
	{
		Material barMat = new Material(defaultMaterial);
		// Centres the bar in the card, then shifts it by barHeightOffset; grayed cards drop it
		// another 0.1 because the card is shorter.
		Vector3 barPosition = new Vector3(rootPosition.x + (mUsedSize.x - barSize.x) * 0.5f, 
			                              rootPosition.y + (mUsedSize.y - barSize.y) * 0.5f + barHeightOffset, 
			                              -0.1f);
		
		if(grayedOut) barPosition.y -= 0.1f;

		StretchBox box;
		Color color;
		
		// Layers, from back to front: outline at z -0.1, white frame at -0.15, decoration at
		// -0.175, inner outline at -0.2 and coloured fill at -0.25, all relative to the bar
		// position.
		box = new StretchBox(barSize.x, barSize.y, 0.9f * 0.25f, barStretchBoxBackground, barMat, false);
		box.gameObject.transform.parent = root.transform;
		box.gameObject.transform.localPosition = barPosition;
		box.gameObject.layer = root.layer;
		color = resourceData.outlineColor;
		if (grayedOut) color = GrayOutColor(color);
		box.SetColor(color);

		box = new StretchBox(barSize.x, barSize.y, 0.9f * 0.25f, barStretchBox, barMat, false);
		box.gameObject.transform.parent = root.transform;
		box.gameObject.transform.localPosition = barPosition + Constant.Vector3.back * 0.05f;
		box.gameObject.layer = root.layer;
		color = Constant.Color.white;
		if (grayedOut) color = GrayOutColor(color);
		box.SetColor(color);

		// The inner fill is always half the bar width, whatever the current or next limit is.
		box = new StretchBox(barSize.x*0.5f, barSize.y, 0.9f * 0.25f, barStretchBoxInner, barMat, false);
		box.gameObject.transform.parent = root.transform;
		box.gameObject.transform.localPosition = barPosition + Constant.Vector3.back * 0.1f;
		box.gameObject.layer = root.layer;
		color = resourceData.outlineColor;
		if (grayedOut) color = GrayOutColor(color);
		box.SetColor(color);
		
		box = new StretchBox(barSize.x*0.5f, barSize.y, 0.9f * 0.25f, barStretchBox, barMat, false);
		box.gameObject.transform.parent = root.transform;
		box.gameObject.transform.localPosition = barPosition + Constant.Vector3.back * 0.15f;
		box.gameObject.layer = root.layer;
		color = resourceData.buttonColor;
		if (grayedOut) color = GrayOutColor(color);
		box.SetColor(color);
		
		box = new StretchBox(barSize.x, barSize.y, 0.9f * 0.25f, barStretchBox, barMat, false);
		box.gameObject.transform.parent = root.transform;
		box.gameObject.transform.localPosition = barPosition + Constant.Vector3.back * 0.075f;
		box.gameObject.layer = root.layer;
		// Decoration colour at 60% alpha, drawn between the white frame and the inner fill.
		color = new Color(resourceData.decoColor.r, resourceData.decoColor.g, resourceData.decoColor.b, 0.6f);
		if (grayedOut) color = GrayOutColor(color);
		box.SetColor(color);

		GameObject iconGo = new GameObject("ResourceIcon");
		iconGo.transform.parent = root.transform;
		iconGo.layer = root.layer;
		SpriteRenderer icon = iconGo.AddComponent<SpriteRenderer>();
		icon.sprite = resourceData.IconWithshadow;
		
		if (grayedOut) icon.material = GlobalGameObjects.ResourceDisplay.materialGrayscaleSprites; 

		float x = icon.bounds.size.x;
		float y = icon.bounds.size.y;
		// Scales by the longer side so the icon fits into iconSize; e.g. bounds 2 by 1 give scale
		// 0.5, so the icon ends up iconSize wide.
		float scale = (x > y) ? 1f / x : 1f / y;
		iconGo.transform.localScale = Constant.Vector3.one * scale * iconSize;
		iconGo.transform.localPosition = new Vector3(barPosition.x + iconSize * 0.33f, barPosition.y + barSize.y * 0.5f, -0.35f);

		GameObject arrowBackgroundGo = new GameObject("ArrowBackground");
		arrowBackgroundGo.transform.parent = root.transform;
		arrowBackgroundGo.layer = root.layer;
		SpriteRenderer arrowBackgroundRenderer = arrowBackgroundGo.AddComponent<SpriteRenderer>();
		arrowBackgroundRenderer.sprite = arrowBackground;
		arrowBackgroundRenderer.color = resourceData.outlineColor;
		if (grayedOut) arrowBackgroundRenderer.material = GlobalGameObjects.ResourceDisplay.materialGrayscaleSprites; 

		GameObject arrowGo = new GameObject("Arrow");
		arrowGo.transform.parent = root.transform;
		arrowGo.layer = root.layer;
		SpriteRenderer arrowRenderer = arrowGo.AddComponent<SpriteRenderer>();
		arrowRenderer.sprite = arrow;
		if (grayedOut) arrowRenderer.material = GlobalGameObjects.ResourceDisplay.materialGrayscaleSprites; 

		// Both arrow sprites use the background's height to derive one scale, so they stay the
		// same size with arrowHeight as the target height.
		scale = 1f / arrowBackgroundRenderer.bounds.size.y;
		// x of 0 is the root centre, so the arrow sits mid-card on the bar's centre line.
		arrowBackgroundGo.transform.localPosition = new Vector3(0, barPosition.y + barSize.y* 0.5f, -0.4f);
		arrowBackgroundGo.transform.localScale = Constant.Vector3.one * scale * arrowHeight;
		arrowGo.transform.localPosition = new Vector3(0, barPosition.y + barSize.y* 0.5f, -0.45f);
		arrowGo.transform.localScale = Constant.Vector3.one * scale * arrowHeight;

		GameObject currentMaxGo = new GameObject("CurrentMax");
		currentMaxGo.transform.parent = root.transform;
		currentMaxGo.layer = root.layer;
		currentMaxGo.transform.localPosition = new Vector3(iconGo.transform.localPosition.x + iconSize*0.5f + currentMaxWidthOffset, barPosition.y + barSize.y*0.5f, -0.5f);
		
		int current = GlobalGameObjects.ResourceManager.ResourceMax[mResourceType];
		mCurrentMaxText = Helper.CreateText(currentMaxGo, resourceData.amountMaterial, current.ToString());
		// The current limit is fitted to 85% of the arrow width and to arrowHeight.
		currentMaxGo.transform.localScale = GetTextScale(mCurrentMaxText, arrowRenderer.bounds.size.x * 0.85f, arrowHeight);
		if (grayedOut) mCurrentMaxText.GetComponent<Renderer>().material = GlobalGameObjects.ResourceDisplay.materialGrayscaleText;

		int next = GlobalGameObjects.ResourceManager.GetNextStorageSize(mResourceType);
		GameObject newMaxGo = new GameObject("NewMax");
		newMaxGo.transform.parent = root.transform;
		newMaxGo.layer = root.layer;
		newMaxGo.transform.localPosition = new Vector3(iconGo.transform.localPosition.x + iconSize*0.5f + newMaxWidthOffset, barPosition.y + barSize.y * 0.5f, -0.5f);
		// When storage is maxed, the next size gets a "+" suffix.
		string nextText = GlobalGameObjects.ResourceManager.IsResourceStorageMaxed(mResourceType) ? next.ToString() + "+" : next.ToString();
		mNewMaxText = Helper.CreateText(newMaxGo, resourceData.amountMaterial, nextText);
		newMaxGo.transform.localScale = GetTextScale(mNewMaxText, barSize.x, arrowHeight);
		if (grayedOut) mNewMaxText.GetComponent<Renderer>().material = GlobalGameObjects.ResourceDisplay.materialGrayscaleText;
	}
	
	void CreatePriceBox(GameObject root, Vector3 rootPosition, Vector2 buttonSize)
	{
		Material mat = new Material(defaultMaterial);

		// Padding is 10% of the button height and is used on every side.
		float buttonPadding = buttonSize.y * 0.1f;
		int price = GlobalGameObjects.ResourceManager.GetPriceForStorageUpgrade(mResourceType);
		// The upgrade is paid in a related resource, whose colour, icon, material and font style
		// the button.
		Resource priceResource = GlobalGameObjects.ResourceManager.GetRelatedResource(mResourceType);
		
		GameObject buttonGO = new GameObject("PriceBox");
		buttonGO.transform.parent = root.transform;
		buttonGO.layer = root.layer;
		buttonGO.transform.localPosition = new Vector3(rootPosition.x + mUsedSize.x * 0.5f, rootPosition.y + buttonHeightOffset, -0.25f);
		
		StretchBox box = new StretchBox(buttonSize.x, buttonSize.y, 0.3f, 
		                                stretchBoxBackground, mat, false);
		box.gameObject.transform.parent = buttonGO.transform;
		box.gameObject.transform.localPosition = new Vector3(-buttonSize.x * 0.5f, -buttonSize.y * 0.5f, -0.1f);
		box.gameObject.layer = root.layer;
		
		box = new StretchBox(buttonSize.x, buttonSize.y, 0.3f, 
		                     stretchBox, mat, false);
		box.gameObject.transform.parent = buttonGO.transform;
		box.gameObject.layer = root.layer;
		box.gameObject.transform.localPosition = new Vector3(-buttonSize.x * 0.5f, -buttonSize.y * 0.5f, -0.15f);
		box.SetColor(GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(priceResource).buttonColor);
		
		GameObject iconGo = new GameObject("PriceIcon");
		iconGo.transform.parent = buttonGO.transform;
		iconGo.layer = root.layer;
		SpriteRenderer icon = iconGo.AddComponent<SpriteRenderer>();
		icon.sprite = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(priceResource).simpleIcon;
		
		float x = icon.bounds.size.x;
		float y = icon.bounds.size.y;
		float scale = (x > y) ? 1f / x : 1f / y;
		iconGo.transform.localScale = Constant.Vector3.one * scale * (buttonSize.y - buttonPadding * 2f);
		
		GameObject priceGo = new GameObject("Price");
		priceGo.transform.parent = buttonGO.transform;
		priceGo.layer = root.layer;
		mPriceText = Helper.CreateText(priceGo, GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(priceResource).priceMaterial, price.ToString());
		mPriceText.Font = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(priceResource).priceFont;
		// The price text is fitted to the width left after the icon and padding, and to the button
		// height minus three paddings.
		priceGo.transform.localScale = GetTextScale(mPriceText, buttonSize.x - icon.bounds.size.x - buttonPadding * 2f, buttonSize.y - buttonPadding * 3f);
		
		float priceWidth = mPriceText.mesh.bounds.size.x * mPriceText.transform.localScale.x;
		// Splits the leftover width into three equal gaps around the price and the icon; e.g.
		// width 4, padding 0.1, price 1.6 and icon 0.8 give (4 - 0.2 - 1.6 - 0.8) / 3 ≈ 0.47 each.
		float spaceLeft = (buttonSize.x - buttonPadding*2f - priceWidth - icon.bounds.size.x)/3f;
		
		priceGo.transform.localPosition = new Vector3(-buttonSize.x * 0.5f + buttonPadding + spaceLeft + priceWidth * 0.5f, 0, -0.25f);
		iconGo.transform.localPosition = new Vector3(-buttonSize.x * 0.5f + buttonPadding + spaceLeft*2f + priceWidth + icon.bounds.size.x * 0.5f, 0, -0.25f);
		// The rotation is applied last, after all children are positioned in the unrotated frame.
		buttonGO.transform.localRotation = Quaternion.Euler(0, 0, buttonRotation);
	}
	
	void OnClicked()
	{
		// Ignores clicks while the parent popup does not accept input.
		if(!mParent.popup.CanProcessInputs()) return;
		
		// Captured before any popup is opened or closed, so the callbacks can restore this popup
		// later.
		mPopupParameters = PopupQueue.currentlyOpenPopupParameters;
		Resource priceResource = GlobalGameObjects.ResourceManager.GetRelatedResource(mResourceType);
		int price = GlobalGameObjects.ResourceManager.GetPriceForStorageUpgrade(mResourceType);
		
		// With enough funds, it pays, raises the limit, logs the spend when the price is positive,
		// then triggers the parent update and refreshes gamepad focus.
		if(GlobalGameObjects.ResourceManager.HasResource(priceResource, price))
		{						
			GlobalGameObjects.ResourceManager.UseResource(priceResource, price, true);
			GlobalGameObjects.ResourceManager.IncreaseLimit(mResourceType);
			
			//Trigger the spendResource-Event (where price is the resource used)
			if (price > 0)
			{
				GoogleAnalyticsHandler.LogEvent ("SPENT_RESOURCE_"+priceResource.ToString().ToUpper(), "increase storage", price);
			}
			
			//Notifies parent layout that module was changed
			mParent.TriggerModuleUpdate();
			
			//if this level is deeper than the gamepad layer it needs to be refreshed, as the buttons have been recreated
			GamepadUIBaseInputHandler gamepadHandler = GetComponentInParent<GamepadUIBaseInputHandler>();
			// The button objects have been recreated, so the gamepad handler has to collect its
			// input handlers again and highlight the new root's button.
			if(gamepadHandler != null)
			{
				gamepadHandler.FindInputHandlers();
				gamepadHandler.HighlightInputHandler(mRoot.GetComponent<InputHandler>());
			}
		} else
		{
			// Pay resource by gems
			if(priceResource == Resource.Gem)
			{
				// When the price resource is gems itself, the gem shop popup opens, hiding the
				// shop and opening the resource display.
				PopupQueue.PopupGemsParameters param = new PopupQueue.PopupGemsParameters();
				
				param.CallbackCancel = OnPayWithGemsCanceled;
				param.CallbackSuccess = OnPayWithGemsCanceled;
				param.AddBackgroundPlane = true;
				param.ShopVisibility = PopupQueue.Visibility.kHide;
				param.ResourceDisplayVisibility = PopupQueue.Visibility.kOpen;
				param.ShouldPause = true;
				param.AddBackgroundPlane = true;
				
				PopupQueue.CreatePopup<PopupGems>(param);
			} else
			{
				// Any other price resource goes through a gem payment for the missing amount.
				CreateGemPopup();
			}

			//FadeOut parent
			mParent.ClosePopup();
		}
	}
	
	/// <summary>
	/// Reopens the popup captured in OnClicked: a resource shop is rebuilt for this resource with
	/// the cursor on this module's grid cell, while a storage-increase popup reuses the original
	/// parameters. Any other or missing parameters reopen nothing.
	/// </summary>
	void OnPayWithGemsCanceled()
	{
		if (mPopupParameters != null && mPopupParameters is PopupQueue.PopupResourceShopParameters)
		{
			PopupQueue.PopupResourceShopParameters param = new PopupQueue.PopupResourceShopParameters();
			param.Resource = mResourceType;
			param.AddBackgroundPlane = true;
			param.ShopVisibility = PopupQueue.Visibility.kHide;
			param.ResourceDisplayVisibility = PopupQueue.Visibility.kOpen;
			GetPositionInGrid(out param.cursorPosX, out param.cursorPosY);
			
			PopupQueue.CreatePopup<PopupResourceShop>(param);
		} 
		else if (mPopupParameters != null && mPopupParameters is PopupQueue.PopupStorageIncreaseParameters)
		{
			PopupQueue.PopupParameters param = mPopupParameters;
			PopupQueue.CreatePopup<PopupStorageIncrease>(param);
		}
	}
	
	/// <summary>
	/// Runs after a gem payment for the shortfall: it logs the full price, spends what is held of
	/// the price resource, raises the limit and reopens only a resource shop popup.
	/// </summary>
	void OnPayWithGemsConfirmed()
	{
		//get gem-prices to add analytics event
		Resource priceResource = GlobalGameObjects.ResourceManager.GetRelatedResource(mResourceType);
		int price = GlobalGameObjects.ResourceManager.GetPriceForStorageUpgrade(mResourceType);
		
		List<ShopItem.CurrencyPrices> inAppPrices = new List<ShopItem.CurrencyPrices>();
		inAppPrices.Add(new ShopItem.CurrencyPrices(priceResource, price));
		
		if (price > 0)
		{
			GoogleAnalyticsHandler.LogEvent ("SPENT_RESOURCE_"+priceResource.ToString().ToUpper(), "increase storage", price);
		}
		
		// Spends at most the amount held; e.g. price 500 with 320 held spends 320.
		GlobalGameObjects.ResourceManager.UseResource(priceResource, Mathf.Min(price, GlobalGameObjects.ResourceManager.ResourceAmounts[priceResource]), true);
		GlobalGameObjects.ResourceManager.IncreaseLimit(mResourceType);
		
		if (mPopupParameters != null && mPopupParameters is PopupQueue.PopupResourceShopParameters)
		{
			PopupQueue.PopupResourceShopParameters param = new PopupQueue.PopupResourceShopParameters();
			param.Resource = mResourceType;
			param.AddBackgroundPlane = true;
			param.ShopVisibility = PopupQueue.Visibility.kHide;
			param.ResourceDisplayVisibility = PopupQueue.Visibility.kOpen;
			GetPositionInGrid(out param.cursorPosX, out param.cursorPosY);
			
			PopupQueue.CreatePopup<PopupResourceShop>(param);
		}
	}

	void OnTeaserPopupClosed()
	{
		CreateGemPopup();
	}

	void CreateGemPopup()
	{
		// Pay resource by gems
		Resource priceResource = GlobalGameObjects.ResourceManager.GetRelatedResource(mResourceType);
		int price = GlobalGameObjects.ResourceManager.GetPriceForStorageUpgrade(mResourceType);
		// The gem cost covers only the missing part of the price, as computed by ResourceManager.
		int gemCost = ResourceManager.GetGemCostForMissingResource(priceResource, price);
		
		ShopItem.CurrencyPrices[] gemPrices = new ShopItem.CurrencyPrices[1];
		gemPrices[0] = new ShopItem.CurrencyPrices(Resource.Gem, gemCost);
		// The shortfall shown in the popup; e.g. price 500 with 320 held gives 180.
		ShopItem.CurrencyPrices[] inAppPrices = new ShopItem.CurrencyPrices[1] { new ShopItem.CurrencyPrices(priceResource, price - GlobalGameObjects.ResourceManager.ResourceAmounts[priceResource]) };

		// show gem payment popup
		ResourceManager.CreatePayWithGemsPopup(OnPayWithGemsConfirmed, OnPayWithGemsCanceled, gemCost, inAppPrices, true);
	}

	public void Shake()
	{
		// Stops a running shake first so that two coroutines never fight over the root rotation.
		if(mShakeAction != null) StopCoroutine(mShakeAction);
		
		mShakeAction = ShakeAction();
		StartCoroutine(mShakeAction);
	}
	
	System.Collections.IEnumerator mShakeAction = null;
	/// <summary>
	/// Wobbles the root around z for 0.75 seconds of real time: sin(progress * 4 * PI) gives two
	/// full swings, and the amplitude fades linearly from 10 degrees to 0. For example, at progress
	/// 0.125 the angle is 1 * 8.75 degrees.
	/// </summary>
	IEnumerator ShakeAction()
	{
		float timer = 0.0f;
		float progress = 0.0f;
		float duration = 0.75f;
		float shakes = 4.0f;
		float maxAngle = 10f;
		
		Vector3 rotation = mRoot.transform.localRotation.eulerAngles;
		while(timer < duration)
		{
			timer += RealTimesystem.RealDeltaTime;
			progress = timer / duration;
			rotation.z = Mathf.Sin(progress * shakes * Mathf.PI) * Mathf.Lerp(maxAngle, 0f, progress);
			mRoot.transform.localRotation = Quaternion.Euler(rotation);
			
			yield return null;
		}
		
		// Resets the z rotation exactly, since the last frame's progress rarely lands on 1.
		rotation.z = 0;
		mRoot.transform.localRotation = Quaternion.Euler(rotation);
		
		mShakeAction = null;
	}
	
	/// <summary>
	/// Eases the root from its current scale to mDefaultScale over 0.1 seconds of real time.
	/// Vector3.Lerp clamps t, so the last step lands exactly on mDefaultScale.
	/// </summary>
	IEnumerator UpdateScale()
	{
		float timer = 0.0f;
		float duration = 0.1f;
		
		Vector3 beginScale = mRoot.transform.localScale;
		while(timer < duration)
		{
			timer += RealTimesystem.RealDeltaTime;
			
			mRoot.transform.localScale = Vector3.Lerp(beginScale, mDefaultScale, timer / duration);
			
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Rebuilds the card to show new limits and prices, keeping the old root's position and scale
	/// for the new one.
	/// </summary>
	public override void UpdateModule ()
	{
		Vector3 position = mRoot.transform.localPosition;
		Vector3 scale = mRoot.transform.localScale;
		
		// Remove old data
		Destroy(mRoot);
		// Unity's Destroy takes effect at the end of the frame, so the old root is simply dropped
		// here and a new one is built at once.
		mRoot = null;
		
		//Recreate content and continue updates
		InitModule();
		
		//Scale and position
		mRoot.transform.localPosition = position;
		// InitModule placed the new root at its default spot; this restores the previous position
		// and scale.
		mRoot.transform.localScale = scale;
		
		ButtonInputHandler button = mRoot.GetComponentInChildren<ButtonInputHandler>();
		// The rebuilt button must treat mDefaultScale, not the restored scale, as its resting
		// size.
		button.SetDefaultScale(mDefaultScale);
		
		// Eases the restored scale back to mDefaultScale.
		StartCoroutine(UpdateScale());
	}
	#endregion
}
