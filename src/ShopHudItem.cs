/*
 * Builds and keeps current the shop tile for one item: a tilted icon on two layered background
 * boxes, then a lock, a charges badge, or one or two currency price tags, plus a cooldown dial and
 * an "unlocked" marker. Init subscribes to events on the item and the discount manager and creates
 * all child objects, adding to mObjectHeight as it goes. UpdateItemDisplay destroys the
 * containers, unsubscribes, calls Init again and then asks the input handler to redo its layout,
 * so every relevant event leads to a full rebuild. Update creates the cooldown mesh the first time
 * the item is in cooldown and only toggles it after that. OnDestroy and RemoveDelegateDependencies
 * drop the event subscriptions.
 */
#define ASSERTS_ON
using UnityEngine;
using System;
using System.Linq;

public class ShopHudItem : HighlightableShopObject
{
	const float PRICE_MAX_HEIGHT_PERCENTAGE = .85f;
	/// <summary>
	/// Fraction of the shop width used as the side of the square tile; with a shop width of 1.0 the
	/// tile is 0.8 by 0.8.
	/// </summary>
	const float RESOURCE_ICON_MAX_HEIGHT_PERCENTAGE = .8f;

	static ShopHudItem sDescriptionInstance;

	ItemSelectionInputHandler mItemSelectionInputHandler;
	ShopHud mShopHud;
	ShopItem mShopItem;
	/// <summary>
	/// Shared by the cooldown dial's background sprite and by its generated mesh.
	/// </summary>
	Material mCooldownMaterial;

	/// <summary>
	/// Kept so a rebuild reuses the same index, which sets the direction of the tilt.
	/// </summary>
	int mItemIndex;

	/// <summary>
	/// Root of the icon, both background boxes, the lock, the charges badge and the unlocked
	/// marker. Destroying it removes all of them in one step.
	/// </summary>
	GameObject mShopIconContainer;
	/// <summary>
	/// Holds the charges badge (a child of the icon container) or the price tag (a child of this
	/// transform). It stays null when there is no price tag, that is, when there are zero prices or
	/// the item is locked.
	/// </summary>
	GameObject mPriceTagContainer;

	StretchBox mItemBackgroundStretchBox;
	Material mItemDescriptionBackgroundMaterial;

	GameObject mRecentlyUnlockedEffect;

	CooldownMeshGenerator mCooldownMeshGenerator;

	/// <summary>
	/// Set to the background box height on each Init, so rebuilds do not pile up. Read through
	/// GetHeight.
	/// </summary>
	float mObjectHeight;

	/// <summary>
	/// Greyscale state captured at the last Init. CheckChanges compares against it to decide
	/// whether a rebuild is needed.
	/// </summary>
	bool mShowGreyscaledInShop;

	/// <summary>
	/// Builds the whole tile. It can run again on the same object only after the subscriptions
	/// below have been removed, otherwise every handler would be added twice. UpdateItemDisplay
	/// does this removal before it calls Init.
	/// </summary>
	public void Init (ItemSelectionInputHandler itemSelectionInputHandler, ShopItem currentItem, Material cooldownMaterial, int itemIndex)
	{
		mItemSelectionInputHandler = itemSelectionInputHandler;
		mShopHud = GlobalGameObjects.ShopHud;
		mShopItem = currentItem;
		mItemIndex = itemIndex;
		mCooldownMaterial = cooldownMaterial;

		// Unlock, use, charge and price events always rebuild. A resource change only goes through
		// CheckChanges, which rebuilds only when the greyscale state flips.
		mShopItem.OnItemUnlocked += UpdateItemDisplay;
		mShopItem.OnItemUsed += UpdateItemDisplay;
		mShopItem.OnChargesUpdated += UpdateItemDisplay;
		mShopItem.OnPriceChanged += UpdateItemDisplay;
		mShopItem.OnResourcesChanged += CheckChanges;

		GlobalGameObjects.DiscountManager.OnDiscountChanged += OnDiscountChanged;

		// The tilt is +4 or -4 degrees around z, depending on whether itemIndex is even or odd.
		Quaternion priceTagRot = GetRotationForPricetag (itemIndex);

		Material iconMaterial = mItemSelectionInputHandler.material;
		Color boxColor = mShopItem.backgroundColor;

		mShowGreyscaledInShop = mShopItem.ShowGreyscaledInShop ();

		// A greyscaled item gets the greyscale icon material and a near-white box in place of its
		// own background colour.
		if (mShowGreyscaledInShop) {
			iconMaterial = mItemSelectionInputHandler.materialGrayscaled;
			boxColor = new Color (0.9f, 0.9f, 0.9f);
		}

		mShopIconContainer = new GameObject ("shopIconContainer");
		mShopIconContainer.transform.parent = this.transform;
		mShopIconContainer.transform.localPosition = Constant.Vector3.zero;
		mShopIconContainer.transform.localScale = Constant.Vector3.one;

		// Applies the inverse Euler angles of the tilt so the icon stays upright inside the tilted
		// container. A tilt of z=4 gives 356, which is -4. A tilt of -4 is reported as 356 and
		// gives 4.
		GameObject counterRotator = new GameObject ("counterRotator");
		counterRotator.transform.parent = mShopIconContainer.transform;
		counterRotator.transform.localScale = Constant.Vector3.one;
		counterRotator.transform.localPosition = Constant.Vector3.zero;
		counterRotator.transform.localRotation = Quaternion.Euler (360f - priceTagRot.eulerAngles.x, 360f - priceTagRot.eulerAngles.y,
		                                                           360f - priceTagRot.eulerAngles.z);

		GameObject iconSprite = new GameObject ("_iconSprite");
		iconSprite.transform.parent = counterRotator.transform;
		iconSprite.layer = this.gameObject.layer;
		// Scales the sprite so its longer side is 75% of the tile side. With shop width 1 and a
		// 2x1 sprite: 0.8*1/2*0.75 = 0.3, so the long side becomes 0.6, which is 75% of the 0.8
		// tile.
		iconSprite.transform.localScale = Constant.Vector3.one *
		                                RESOURCE_ICON_MAX_HEIGHT_PERCENTAGE * GlobalGameObjects.ShopHud.GetShopWidth() /
		                                Mathf.Max (currentItem.icon.bounds.size.y, currentItem.icon.bounds.size.x) * .75f;
		iconSprite.transform.localRotation = Constant.Quaternion.identity;
		SpriteRenderer iconSpriteRenderer = iconSprite.AddComponent<SpriteRenderer> ();
		iconSpriteRenderer.sprite = currentItem.icon;
		iconSpriteRenderer.material = iconMaterial;

		// When greyscaled, the icon's alpha is set to zero and only the near-white box shows
		// through.
		if (mShowGreyscaledInShop) {
			Color col = iconSpriteRenderer.color;
			col.a = 0f;
			iconSpriteRenderer.color = col;
		}

		// The tiny z offsets order the layers: overlay at -0.000002, icon at -0.000001, outer box
		// at +0.000001, and the inner box just in front of the outer one.
		iconSprite.transform.localPosition = new Vector3 (0, 0, -0.000001f);

		if (currentItem.hasOverlay) {
			GameObject overlayIcon = new GameObject ("_iconSpriteOverlay");
			overlayIcon.transform.parent = iconSprite.transform;
			overlayIcon.transform.localPosition = new Vector3 (0, 0, -0.000002f);
			overlayIcon.layer = this.gameObject.layer;
			overlayIcon.transform.localScale = Constant.Vector3.one;
			overlayIcon.transform.localRotation = Constant.Quaternion.identity;
			SpriteRenderer overlaySpriteRenderer = overlayIcon.AddComponent<SpriteRenderer> ();
			overlaySpriteRenderer.sprite = currentItem.overlayImage;
			overlaySpriteRenderer.sharedMaterial = iconMaterial;
			overlaySpriteRenderer.color = currentItem.overlayColor;
			// A sheep-colour overlay keeps its alpha even when greyscaled. Every other overlay is
			// zeroed like the icon.
			if (mShowGreyscaledInShop && currentItem.category != ShopItem.ShopItemCategory.kSheepColor) {
				Color col = overlaySpriteRenderer.color;
				col.a = 0f;
				overlaySpriteRenderer.color = col;
			}
		}

		// Outer square box, side 0.8 times the shop width, using the iconBackground sprite. The
		// inner box below has the same size, uses the small sprite and carries the tint.
		mItemBackgroundStretchBox = new StretchBox (RESOURCE_ICON_MAX_HEIGHT_PERCENTAGE * GlobalGameObjects.ShopHud.GetShopWidth(),
		                                           RESOURCE_ICON_MAX_HEIGHT_PERCENTAGE * GlobalGameObjects.ShopHud.GetShopWidth(),
		                                           0.0735f,
		                                           itemSelectionInputHandler.iconBackground, mItemSelectionInputHandler.material, false);
		mItemBackgroundStretchBox.gameObject.layer = LayerID.UI;
		mItemBackgroundStretchBox.gameObject.transform.parent = mShopIconContainer.transform;
		// Shifted by minus half its side on both axes, which centres it on the icon container when
		// the box is drawn up and to the right from its local origin.
		mItemBackgroundStretchBox.gameObject.transform.localPosition = new Vector3 (-RESOURCE_ICON_MAX_HEIGHT_PERCENTAGE * GlobalGameObjects.ShopHud.GetShopWidth() / 2f,
		                                                                            -RESOURCE_ICON_MAX_HEIGHT_PERCENTAGE * GlobalGameObjects.ShopHud.GetShopWidth() / 2f, 0.000001f);
		mItemBackgroundStretchBox.gameObject.transform.localScale = Constant.Vector3.one;

		StretchBox backgroundBox = new StretchBox (RESOURCE_ICON_MAX_HEIGHT_PERCENTAGE * GlobalGameObjects.ShopHud.GetShopWidth(),
		                                           RESOURCE_ICON_MAX_HEIGHT_PERCENTAGE * GlobalGameObjects.ShopHud.GetShopWidth(),
		                                           0.0735f,
		                                           itemSelectionInputHandler.iconBackgroundSmall, mItemSelectionInputHandler.material, false);
		backgroundBox.SetColor (boxColor);
		backgroundBox.gameObject.layer = mItemBackgroundStretchBox.gameObject.layer;
		backgroundBox.gameObject.transform.parent = mItemBackgroundStretchBox.gameObject.transform;
		backgroundBox.gameObject.transform.localPosition = new Vector3 (0.0f, 0.0f, -0.0000001f);
		backgroundBox.gameObject.transform.localScale = Constant.Vector3.one;

		// Resets the height at the start of each build. The price tag or charges badge adds to it
		// below.
		mObjectHeight = mItemBackgroundStretchBox.height;

		// The lock appears only on locked items without charges. It is scaled with the chest and
		// placed at backgroundBox.height in the outer box's space.
		if (currentItem.IsLocked() && !currentItem.HasCharges()) {
			GameObject lockIconRoot = new GameObject ("_lockIcon");
			lockIconRoot.transform.parent = mItemBackgroundStretchBox.gameObject.transform;
			lockIconRoot.layer = this.gameObject.layer;
			lockIconRoot.transform.localScale = Constant.Vector3.one *
				mShopHud.GetChest ().transform.localScale.x;
			lockIconRoot.transform.localPosition = new Vector3 (0f, backgroundBox.height, -0.0001f);

			SpriteRenderer lockIconRenderer = lockIconRoot.AddComponent<SpriteRenderer> ();
			lockIconRenderer.sprite = mShopHud.lockedIcon;
			lockIconRenderer.material = itemSelectionInputHandler.material;
		}

		// Items with charges get a charges badge and no price tag. Init returns here, and
		// CreateChargesBox applies the tilt itself.
		if (currentItem.HasCharges ()) {
			Vector2 itemSize = new Vector2 (backgroundBox.width, backgroundBox.height);
			mPriceTagContainer = CreateChargesBox (itemSelectionInputHandler, currentItem, itemSize, priceTagRot, iconMaterial);
			return;
		}

		// Only prices with a positive amount count. The number left picks the layout: 0 means no
		// tag, 1 a single tag, 2 a double tag, and any other number throws.
		ShopItem.CurrencyPrices[] currencyPrices = currentItem.itemPrice.Where (x => x.amount > 0).ToArray ();

		// The price tag is parented to this transform, not to the tilted container. It receives
		// these inverse angles, so it leans opposite to the icon.
		Quaternion counterRotation = Quaternion.Euler (360f - priceTagRot.eulerAngles.x,
		                                               360f - priceTagRot.eulerAngles.y,
		                                               360f - priceTagRot.eulerAngles.z);
		mShopIconContainer.gameObject.transform.localRotation = priceTagRot;
		int count = currencyPrices.Length;

		// Locked items, by flag or by environment, get no tag. The else branch still reserves 40%
		// of a small tag's scaled height.
		if (!currentItem.isLocked && !currentItem.IsLockedByEnvironment ()) {
			switch (count) {
			case 1: {
					ShopItem.CurrencyPrices price = currencyPrices [0];
					Vector3 chestScale = GlobalGameObjects.ShopHud.GetChest ().transform.localScale;
					Material textCurrencyPriceMaterial = mItemSelectionInputHandler.GetPriceTagMaterial (price.resource);
					CCFont priceFont = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource (price.resource).priceFont;
					Sprite priceTagBox = mShopHud.priceTagBackgroundBoxSmall;
					Sprite backgroundBoxForeground = mShopHud.priceTagBackgroundBoxSmallForeground;
					// Adds 90% of the scaled tag sprite height. With chest scale y 0.5 and sprite
					// height 0.4 this adds 0.18.
					mObjectHeight += chestScale.y * priceTagBox.bounds.size.y * 0.9f;
					mPriceTagContainer = CreatePriceTagSingle (price, chestScale, counterRotation, this.transform, iconMaterial, textCurrencyPriceMaterial, priceFont, priceTagBox, backgroundBoxForeground);
					break;
				}
			case 2: {
					Vector3 chestScale = GlobalGameObjects.ShopHud.GetChest ().transform.localScale;
					Material textCurrencyPriceMaterial1 = mItemSelectionInputHandler.GetPriceTagMaterial (currencyPrices [0].resource);
					Material textCurrencyPriceMaterial2 = mItemSelectionInputHandler.GetPriceTagMaterial (currencyPrices [1].resource);
					CCFont priceFont1 = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource (currencyPrices [0].resource).priceFont;
					CCFont priceFont2 = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource (currencyPrices [1].resource).priceFont;

					Sprite priceTagBox = mShopHud.priceTagBackgroundBoxBig;
					Sprite backgroundBoxFGUp = mShopHud.priceTagBackgroundBoxBigForegroundUpper;
					Sprite backgroundBoxFGDown = mShopHud.priceTagBackgroundBoxBigForegroundLower;
					mObjectHeight += chestScale.y * priceTagBox.bounds.size.y * 0.9f;
					mPriceTagContainer = CreatePriceTagDouble (currencyPrices, chestScale, counterRotation, this.transform, iconMaterial, textCurrencyPriceMaterial1, textCurrencyPriceMaterial2, priceFont1, priceFont2, priceTagBox, backgroundBoxFGUp, backgroundBoxFGDown);
					break;
				}
			case 0: {
					break;
				}
			default:
				throw new InvalidOperationException ("can not handle " + count + " price tags");
			}
		} else {
			mObjectHeight += mShopHud.priceTagBackgroundBoxSmall.bounds.size.y * GlobalGameObjects.ShopHud.GetChest ().transform.localScale.y * 0.4f;
		}

	}

	/// <summary>
	/// Creates the charges badge at the tile's top-left corner. chargeCounter ("x7", or "&gt;150"
	/// from 100 upward) is used only for its length. The label itself shows the bare number. For 7
	/// charges the length is 2, so the size is (0.14, 0.1). Only its y of 0.1 is read further down.
	/// </summary>
	GameObject CreateChargesBox(ItemSelectionInputHandler itemSelectionInputHandler, ShopItem currentItem, Vector2 itemSize, Quaternion rotation, Material spriteMaterial)
	{
		// Create Charge Root
		string chargeCounter = currentItem.charges < 100 ? "x" + currentItem.charges : ">" + currentItem.charges;
		Vector2 chargeRootSize = new Vector2 (0.07f + chargeCounter.Length * 0.035f, 0.1f);
		GameObject chargesRoot = new GameObject ("ChargeRoot");
		chargesRoot.transform.parent = mShopIconContainer.transform;
		// The top-left corner of the item box, moved slightly right and up.
		chargesRoot.transform.localPosition = new Vector3 (-0.5f * itemSize.x  + 0.015f, 
		                                                   0.5f * itemSize.y  + 0.0125f,
		                                                   -0.00001f);

		// Create Charges Background
		GameObject chargesBackground = new GameObject ("ChargesBackground");
		chargesBackground.transform.SetParent(chargesRoot.transform, false);
		chargesBackground.layer = LayerID.UI;
		chargesBackground.transform.localPosition = Vector3.zero;
		// Keeps the tilt's x and y but negates z, so the badge leans against the container's
		// rotation.
		chargesBackground.transform.localRotation = Quaternion.Euler (rotation.eulerAngles.x, rotation.eulerAngles.y, -rotation.eulerAngles.z);
		chargesBackground.transform.localScale = Vector3.one * 0.2f;
		SpriteRenderer backgroundSpriteRenderer = chargesBackground.AddComponent<SpriteRenderer> ();
		backgroundSpriteRenderer.sprite = mShopHud.chargesBackground;
		backgroundSpriteRenderer.sharedMaterial = spriteMaterial;

		// Create Text Label
		GameObject chargesText = new GameObject("ChargeText");
		CCText to = Helper.CreateText(chargesText, itemSelectionInputHandler.materialChargesText, currentItem.charges + "");
		to.GetComponent<Renderer>().sharedMaterial = itemSelectionInputHandler.materialChargesText;
		to.mesh.RecalculateBounds();
		// Scales the text so its mesh height is 60% of 0.1, which is 0.06. A mesh 0.3 tall is
		// multiplied by 0.2.
		chargesText.transform.localScale *= chargeRootSize.y * 0.6f / to.mesh.bounds.size.y;
		chargesText.transform.parent = chargesRoot.transform;
		chargesText.transform.localPosition = new Vector3 (0, 0.0225f, -0.00002f);
		chargesText.layer = LayerID.UI;

		//Adjust Height
		mObjectHeight += chargeRootSize.y * RESOURCE_ICON_MAX_HEIGHT_PERCENTAGE;
		// The tilt is applied here because Init returns before it reaches its own rotation step.
		mShopIconContainer.gameObject.transform.localRotation = rotation;
		chargesRoot.transform.localScale = Vector3.one;

		return chargesRoot;
	}

	/// <summary>
	/// Builds a two-row price tag under the tile. Entry 0 uses foregroundTop and the "lower" text
	/// material and font. It is placed in the upper half, with the icon on the right and the text
	/// on the left. Entry 1 is mirrored into the lower half. Rotation and scale are applied only
	/// after all measuring is done.
	/// </summary>
	public static GameObject CreatePriceTagDouble (ShopItem.CurrencyPrices[] costs, Vector3 scale, Quaternion rotation, Transform root,
												            Material spriteMaterial, Material lowerTextMaterial, Material upperTextMaterial, CCFont lowerTextFont, CCFont upperTextFont,
												            Sprite background, Sprite foregroundTop, Sprite foregroundBottom)
	{
		Vector2 backgroundSize = (Vector2)background.bounds.size;

		// Both text materials get the shared small-number distance map. The material objects are
		// changed in place.
		lowerTextMaterial.mainTexture = BitmapManager.smallNumberDistanceMap;
		upperTextMaterial.mainTexture = BitmapManager.smallNumberDistanceMap;

		GameObject priceTagContainer = new GameObject ("priceTagContainer");

		priceTagContainer.transform.parent = root;
		// Sits below the tile: half the tile side down, plus 7% of the tag sprite height.
		priceTagContainer.transform.localPosition = new Vector3 (0, 
			                                                     -RESOURCE_ICON_MAX_HEIGHT_PERCENTAGE * GlobalGameObjects.ShopHud.GetShopWidth() / 2f - backgroundSize.y * 0.07f, -0.000005f);

		GameObject background2 = new GameObject ("priceBackground");
		SpriteRenderer backgroundSpriteRenderer = background2.AddComponent<SpriteRenderer> ();
		backgroundSpriteRenderer.sprite = background;
		backgroundSpriteRenderer.sharedMaterial = spriteMaterial;
		backgroundSpriteRenderer.gameObject.layer = LayerID.UI;
		backgroundSpriteRenderer.gameObject.transform.parent = priceTagContainer.transform;
		backgroundSpriteRenderer.gameObject.transform.localPosition = Constant.Vector3.zero;
		background2.transform.localScale = Vector3.one;

		int counter = 0;

		GameObject priceContainer = new GameObject ("priceWrapper");
		priceContainer.transform.parent = priceTagContainer.transform;
		priceContainer.transform.localScale = Vector3.one;
		priceContainer.transform.localPosition = Vector3.zero + Vector3.forward * -0.00001f;

		// Rows alternate by the parity of counter. Any entry after the first uses foregroundBottom
		// and the "upper" text settings.
		foreach (ShopItem.CurrencyPrices costEntry in costs) {
			int amount = costEntry.amount;
			Resource currency = costEntry.resource;
			Sprite resourceSprite = GlobalGameObjects.ResourceManager.GetShopResourceIcon (currency);
			// Each row may fill 75% of the background width and 35% of its height.
			Vector2 contentSpace = new Vector2 (backgroundSize.x * 0.75f, backgroundSize.y * 0.35f);
			GameObject priceTag2 = new GameObject ("priceTagForeground");
			SpriteRenderer priceTag2SpriteRenderer = priceTag2.AddComponent<SpriteRenderer> ();
			priceTag2SpriteRenderer.sprite = counter == 0 ? foregroundTop : foregroundBottom;
			priceTag2SpriteRenderer.color = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource (currency).popupColor;
			priceTag2SpriteRenderer.sharedMaterial = spriteMaterial;
			priceTag2.layer = LayerID.UI;
			priceTag2.transform.parent = backgroundSpriteRenderer.transform;
			priceTag2.transform.localPosition = Vector3.forward * -0.00001f;
			priceTag2.transform.localScale = Vector3.one;

			//make carrier and add sprite

			GameObject carrier = new GameObject ("priceCarrier");
			carrier.transform.parent = priceContainer.transform;
			carrier.transform.localScale = Vector3.one;

			//Create and Setup Text

			GameObject priceText = CreateTextLabel (amount, currency, counter == 0 ? lowerTextMaterial : upperTextMaterial, counter == 0 ? lowerTextFont : upperTextFont);
			priceText.transform.parent = carrier.transform;
			priceText.transform.localScale = Vector3.one;

			CCText priceCCText = priceText.GetComponent<CCText> ();
			priceCCText.WordWrap = false;
			priceCCText.mesh.RecalculateBounds ();
			priceCCText.Font = counter == 0 ? lowerTextFont : upperTextFont;

			Vector3 textDimensions = priceCCText.GetComponent<Renderer> ().bounds.size;
			priceCCText.transform.localScale = Vector3.one;

			//Create and Setup Icon

			GameObject resourceIcon = new GameObject ("_" + currency.ToString () + "_icon");
			resourceIcon.transform.parent = carrier.transform;
			resourceIcon.transform.localScale = Vector3.one;
			resourceIcon.layer = LayerID.UI;
			SpriteRenderer resourceIconSpriteRenderer = resourceIcon.AddComponent<SpriteRenderer> ();
			resourceIconSpriteRenderer.sharedMaterial = spriteMaterial;
			resourceIconSpriteRenderer.sprite = resourceSprite;

			//Adjust Sizes

			Vector2 iconDimensions = (Vector2)resourceIconSpriteRenderer.bounds.size;

			// Sizes the text to the icon's height, so both read as one line.
			float resourceIconScale = iconDimensions.y / priceCCText.GetComponent<Renderer> ().bounds.size.y;

			priceText.transform.localScale = Vector3.one * resourceIconScale;

			priceCCText.mesh.RecalculateBounds ();
			textDimensions = priceCCText.GetComponent<Renderer> ().bounds.size;

			float lossyScale = Helper.GetGlobalScaleForTransform (priceCCText.transform).x;
			// Width is set in the text's own units by dividing the measured world width by its
			// global x scale.
			priceCCText.Width = (textDimensions.x / lossyScale);

			// The difference between text width and icon width. Half of it shifts the carrier so
			// the pair is centred.
			float totalWidth = textDimensions.x - iconDimensions.x;

			// Fits the row into its content area on both axes. With content (0.3, 0.14), text 0.2
			// by 0.1 and an icon 0.1 wide: min(1.4, 0.3/0.3 = 1.0) gives 1.0.
			float carrierScale = Mathf.Min (contentSpace.y / textDimensions.y, contentSpace.x / (textDimensions.x + iconDimensions.x));
			carrier.transform.localScale = Vector3.one * carrierScale;

			// Offsets are divided by carrierScale, so after the carrier is scaled they equal half
			// of the measured widths.
			resourceIcon.transform.localPosition = new Vector3 ((counter % 2 == 0 ? 1 : -1) * (resourceIconSpriteRenderer.bounds.size.x / 2) / carrierScale, 0, 0);
			priceCCText.transform.localPosition = new Vector3 ((counter % 2 == 0 ? -1 : 1) * (textDimensions.x / 2) / carrierScale, 0, -0.001f);

			float globalScale = Helper.GetGlobalScaleForTransform (carrier.transform).x;
			// Shifts each row sideways by half the width difference and vertically by a quarter of
			// the background height, upward for even rows and downward for odd rows.
			carrier.transform.localPosition = Vector3.right * (totalWidth / 2) * globalScale * (counter % 2 == 0 ? 1 : -1) + Vector3.up * backgroundSize.y / 4 * (counter % 2 == 0 ? 1 : -1) + Vector3.back * 0.0001f;

			counter++;
		}

		// Applied last, so every bounds measurement above is free of this rotation and scale.
		priceTagContainer.transform.localRotation = rotation;
		priceTagContainer.transform.localScale = scale;

		return priceTagContainer;
	}

	/// <summary>
	/// Meaningful only after Init. Includes the tile, plus the price tag, charges badge or locked
	/// reserve.
	/// </summary>
	public float GetHeight ()
	{
		return mObjectHeight;
	}

	/// <summary>
	/// Creates an unparented, centred, white, middle-anchored number label. Callers parent it and
	/// scale it.
	/// </summary>
	static GameObject CreateTextLabel (int amount, Resource resource, Material textMaterial, CCFont font)
	{
		GameObject textBox = new GameObject ("_" + resource.ToString () + "_label");
		textBox.layer = LayerID.UI;
		CCText text = textBox.AddComponent<CCText> ();

		text.Text = amount.ToString ();
		text.Alignment = CCText.AlignmentMode.Center;
		text.GetComponent<Renderer> ().sharedMaterial = textMaterial;
		text.Font = font;
		text.Color = Constant.Color.white;
		text.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		text.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		text.mesh.RecalculateBounds ();

		return textBox;
	}

	/// <summary>
	/// Builds a one-row price tag: background scaled by size, a resource-coloured foreground, and a
	/// carrier holding the icon and the amount, centred together.
	/// </summary>
	public static GameObject CreatePriceTagSingle (ShopItem.CurrencyPrices currencyPrice, Vector3 size, Quaternion rotation, Transform root, 
	                                               Material spriteMaterial, Material textMaterial, CCFont textFont, 
	                                               Sprite background, Sprite foreground)
	{
		int amount = currencyPrice.amount;
		Resource resource = currencyPrice.resource;


		Sprite resourceSprite = GlobalGameObjects.ResourceManager.GetShopResourceIcon (resource);
		textMaterial.mainTexture = BitmapManager.smallNumberDistanceMap;

		GameObject root2 = new GameObject ("priceTagContainer");

		root2.transform.parent = root;
		root2.transform.localScale = Constant.Vector3.one;

		GameObject priceTag = new GameObject ("ItemPriceBackground");
		SpriteRenderer priceTagSpriteRenderer = priceTag.AddComponent<SpriteRenderer> ();
		priceTagSpriteRenderer.sprite = background;
		priceTagSpriteRenderer.sharedMaterial = spriteMaterial;
		priceTag.gameObject.layer = LayerID.UI;
		priceTag.gameObject.transform.parent = root2.transform;
		priceTag.gameObject.transform.localPosition = Constant.Vector3.zero;
		priceTag.gameObject.transform.localScale = size;

		// Measured in world bounds, with 0.1 as a floor on each axis to keep the layout from
		// collapsing.
		Vector2 dimension = new Vector2 (Mathf.Max (0.1f, priceTagSpriteRenderer.bounds.size.x), Mathf.Max(0.1f, priceTagSpriteRenderer.bounds.size.y));

		GameObject priceTag2 = new GameObject ("ItemPriceBackgroundSmall");
		SpriteRenderer priceTag2SpriteRenderer = priceTag2.AddComponent<SpriteRenderer> ();
		priceTag2SpriteRenderer.sprite = foreground;
		priceTag2SpriteRenderer.material = spriteMaterial;
		priceTag2.gameObject.layer = LayerID.UI;
		priceTag2.gameObject.transform.parent = priceTag.transform;
		priceTag2.gameObject.transform.localPosition = Constant.Vector3.forward * -0.00001f;
		priceTag2SpriteRenderer.color = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource (resource).popupColor;
		priceTag2.gameObject.transform.localScale = Constant.Vector3.one;
		//make carrier and add sprite

		GameObject carrier = new GameObject ("priceCarrier");
		carrier.transform.parent = root2.transform;
		carrier.transform.localScale = Constant.Vector3.one;

		// Places the tag below the tile: half the tile side, plus half the measured tag height
		// times size.y.
		root2.transform.localPosition = new Vector3 (0, 
			                                            
			-RESOURCE_ICON_MAX_HEIGHT_PERCENTAGE * GlobalGameObjects.ShopHud.GetShopWidth() / 2f - dimension.y * 0.5f * size.y, -0.000005f);

		//Create and Setup Text

		GameObject priceText = CreateTextLabel (amount, resource, textMaterial, textFont);
		priceText.transform.parent = carrier.transform;
		priceText.transform.localScale = Constant.Vector3.one;

		CCText priceCCText = priceText.GetComponent<CCText> ();
		priceCCText.Font = textFont;
		priceCCText.WordWrap = false;
		priceCCText.mesh.RecalculateBounds ();

		// Icon and text may fill 60% of the tag on each axis.
		Vector2 contentSpace = new Vector2 (dimension.x * 0.6f, dimension.y * 0.6f);

		//Create and Setup Icon
		GameObject resourceIcon = new GameObject ("_" + resource.ToString () + "_icon");
		resourceIcon.transform.parent = carrier.transform;
		resourceIcon.layer = LayerID.UI;
		resourceIcon.transform.localScale = Constant.Vector3.one;
		SpriteRenderer resourceIconSpriteRenderer = resourceIcon.AddComponent<SpriteRenderer> ();
		resourceIconSpriteRenderer.material = spriteMaterial;
		resourceIconSpriteRenderer.sprite = resourceSprite;

		//Adjust Sizes

		Vector2 iconDimensions = (Vector2)resourceIconSpriteRenderer.bounds.size;

		// Sizes the text to the icon's height.
		float resourceIconScale = iconDimensions.y / priceCCText.GetComponent<Renderer> ().bounds.size.y;

		priceText.transform.localScale = Vector3.one * resourceIconScale;

		priceCCText.mesh.RecalculateBounds ();

		float lossyScale = Helper.GetGlobalScaleForTransform (priceCCText.transform).x;
		// 1% padding on the measured text size.
		Vector2 textBoundingBox = (Vector2)(priceCCText.GetComponent<Renderer> ().bounds.size * 1.01f);
		priceCCText.Width = (textBoundingBox.x / lossyScale);

		// Height fits on the icon height, width fits on text plus icon. With content (0.24, 0.12),
		// icon 0.1 by 0.1 and text 0.2 wide: min(1.2, 0.8) = 0.8.
		float carrierScale = Mathf.Min (contentSpace.y / iconDimensions.y, contentSpace.x / (textBoundingBox.x + iconDimensions.x));

		// A NaN scale is logged and replaced with 0, which collapses the carrier instead of
		// passing NaN to the transform.
		if (Single.IsNaN(carrierScale))
		{
			Debug.Log(
				String.Format("carrierScale was NaN... contentSpace.y {0} | textDimensions.y {1} | contentSpace.x {2} | textDimensions.x {3} | iconDimensions.x {4}",
				              contentSpace.y,
				              textBoundingBox.y,
				              contentSpace.x,
				              textBoundingBox.x,
				              iconDimensions.x));
			carrierScale = 0;
		}

		carrier.transform.localScale = Vector3.one * carrierScale;

		// Rescaled so the icon width matches the carrier scale that has just been applied.
		iconDimensions = iconDimensions * carrierScale;

		float tmpWidth = priceCCText.GetComponent<Renderer> ().bounds.size.x;

		tmpWidth = Single.IsNaN(tmpWidth) ? 0.1f : tmpWidth;

		// World positions: the icon goes right of the carrier centre by half its width, and the
		// text goes left by half its width.
		resourceIcon.transform.position = carrier.transform.position + new Vector3 (iconDimensions.x / 2f, 0, -0.0001f);
		priceCCText.transform.position = carrier.transform.position + new Vector3 (-tmpWidth / 2, 0, -0.0001f);

		float totalWidth = tmpWidth - iconDimensions.x;

		// Moves the carrier by half the width difference, centring the icon and text as a pair.
		carrier.transform.localPosition = Vector3.right * totalWidth / 2 + Vector3.back * 0.00001f;

		root2.transform.localRotation = rotation;

		return root2;
	}

	/// <summary>
	/// Even index gives +4 degrees around z, odd gives -4. Index 3 gives -4.
	/// </summary>
	Quaternion GetRotationForPricetag (int counter)
	{
		return Quaternion.Euler (0, 0, 4 * (counter % 2 == 0 ? 1 : -1));
	}

	/// <summary>
	/// Removes the subscriptions, so events on the item or the discount manager no longer reach a
	/// destroyed tile.
	/// </summary>
	protected override void OnDestroy ()
	{
		base.OnDestroy();
		RemoveDelegateDependencies();
	}

	/// <summary>
	/// Does nothing if Init never ran. The discount manager is null-checked because it may already
	/// be gone during teardown.
	/// </summary>
	public void RemoveDelegateDependencies()
	{
		if (mShopItem != null) {
			mShopItem.OnItemUnlocked -= UpdateItemDisplay;
			mShopItem.OnItemUsed -= UpdateItemDisplay;
			mShopItem.OnChargesUpdated -= UpdateItemDisplay;
			mShopItem.OnPriceChanged -= UpdateItemDisplay;
			mShopItem.OnResourcesChanged -= CheckChanges;
			var discountManager = GlobalGameObjects.DiscountManager;
			if(discountManager != null)
				discountManager.OnDiscountChanged -= OnDiscountChanged;
		}
	}

	/// <summary>
	/// Creates the cooldown dial the first time the item is in cooldown. After that it only shows
	/// or hides it and updates its progress.
	/// </summary>
	protected override void Update ()
	{
		base.Update ();

		if (mShopItem.IsInCooldown ()) {
			if (mCooldownMeshGenerator == null) {
				GameObject meshRoot = new GameObject ("_CooldownMesh");
				meshRoot.transform.parent = this.transform;
				// Top-left of the tile at 45% of its side, divided by this transform's local scale
				// so the offset holds in world terms.
				meshRoot.transform.localPosition = new Vector3 (-RESOURCE_ICON_MAX_HEIGHT_PERCENTAGE * GlobalGameObjects.ShopHud.GetShopWidth() / transform.localScale.x * 0.45f,
				                                                RESOURCE_ICON_MAX_HEIGHT_PERCENTAGE * GlobalGameObjects.ShopHud.GetShopWidth() / transform.localScale.y * 0.45f,
				                                                -0.00015f);
				meshRoot.layer = this.gameObject.layer;
				// Makes the sprite's half-width 15% of the shop width. With width 1 and extents
				// 0.5 the scale is 0.3.
				meshRoot.transform.localScale = Constant.Vector3.one * mShopHud.GetShopWidth() * 0.15f / mShopHud.cooldownSprite.bounds.extents.x;
				GameObject meshBackground = new GameObject ("meshBackground");
				meshBackground.transform.parent = meshRoot.transform;
				SpriteRenderer tmp = meshBackground.AddComponent<SpriteRenderer> ();
				tmp.sprite = mShopHud.cooldownBackground;
				tmp.sharedMaterial = mCooldownMaterial;
				meshBackground.transform.localPosition = new Vector3 (0, 0, 0.00005f);
				meshBackground.transform.localScale = Constant.Vector3.one;
				meshBackground.layer = this.gameObject.layer;
				mCooldownMeshGenerator = meshRoot.AddComponent<CooldownMeshGenerator> ();
				mCooldownMeshGenerator.sprite = mShopHud.cooldownSprite;
				mCooldownMeshGenerator.radius = mShopHud.cooldownSprite.bounds.extents.x;
				mCooldownMeshGenerator.Init (null);
				mCooldownMeshGenerator.GetComponent<Renderer> ().sharedMaterial = mCooldownMaterial;
			}

			mCooldownMeshGenerator.gameObject.SetActive (true);
			// Redraws the dial every frame from the item's current cooldown progress.
			mCooldownMeshGenerator.UpdateMesh (mShopItem.GetCooldownProgress (), 1f);			
		} else {
			if(mCooldownMeshGenerator != null)
				mCooldownMeshGenerator.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Rebuilds only when the discount concerns this tile's item. The active flag is not used.
	/// </summary>
	void OnDiscountChanged(bool active)
	{
		if(GlobalGameObjects.DiscountManager.currentDiscountItem == GetShopItem()) {
			UpdateItemDisplay();
		}
	}

	/// <summary>
	/// A resource change matters only if it flips whether the item is shown greyscaled.
	/// </summary>
	void CheckChanges()
	{
		if(mShowGreyscaledInShop != mShopItem.ShowGreyscaledInShop()) {
			UpdateItemDisplay();
		}
	}

	/// <summary>
	/// The order matters. It destroys both containers, removes every subscription so Init can add
	/// them back without duplicates, clears the marker, rebuilds, puts the marker back if needed,
	/// and then asks for a relayout with the new height.
	/// </summary>
	void UpdateItemDisplay ()
	{
		//destroy current display
		if (mShopIconContainer != null) {
			UnityEngine.Object.Destroy (mShopIconContainer);
			mShopIconContainer = null;
		}
		if (mPriceTagContainer != null) {
			UnityEngine.Object.Destroy (mPriceTagContainer);
			mPriceTagContainer = null;
		}

		//unregister events
		mShopItem.OnItemUnlocked -= UpdateItemDisplay;
		mShopItem.OnItemUsed -= UpdateItemDisplay;
		mShopItem.OnChargesUpdated -= UpdateItemDisplay;
		mShopItem.OnPriceChanged -= UpdateItemDisplay;
		mShopItem.OnResourcesChanged -= CheckChanges;
		GlobalGameObjects.DiscountManager.OnDiscountChanged -= OnDiscountChanged;

		if (mRecentlyUnlockedEffect != null) {
			RemoveUnlockedEffect();
		}

		Init (mItemSelectionInputHandler, mShopItem, mCooldownMaterial, mItemIndex);

		// The marker is added only for unseen unlocks that are unlocked and have no charges.
		if (mShopItem.hasUnseenUnlock && !mShopItem.isLocked && !mShopItem.HasCharges()) {
			AddUnlockedEffect ();
		}

		mItemSelectionInputHandler.UpdateItemLayout ();
	}

	public void OnLongPress ()
	{
	}

	Camera GetCamera ()
	{
		return GlobalGameObjects.UICamera;
	}

	/// <summary>
	/// Clears the unseen flag only when itemSeen is true. It always tells the parent chest
	/// controller and destroys the marker, as long as one exists.
	/// </summary>
	public void RemoveUnlockedEffect (bool itemSeen = false)
	{
		if (mRecentlyUnlockedEffect != null) {
			if (itemSeen && mShopItem.hasUnseenUnlock) {
				mShopItem.hasUnseenUnlock = false;
			}

			GetComponentInParent<ShopChestController> ().OnUnlockedItemSeen (mShopItem);
			UnityEngine.Object.Destroy (mRecentlyUnlockedEffect);
		}
	}

	/// <summary>
	/// Puts the marker at the tile's top-left, in the icon container, scaled to half of the largest
	/// size that fits inside the box. For a 0.8 box and a 0.4 sprite: min(2, 2)*0.5 = 1.
	/// </summary>
	public void AddUnlockedEffect ()
	{
		mRecentlyUnlockedEffect = new GameObject ("recentlyUnlocked");
		mRecentlyUnlockedEffect.transform.parent = mItemBackgroundStretchBox.gameObject.transform.parent;
		mRecentlyUnlockedEffect.layer = LayerID.UI;
		mRecentlyUnlockedEffect.transform.localPosition = new Vector3 (-mItemBackgroundStretchBox.width * .5f, 
		                                                               mItemBackgroundStretchBox.height * .45f, -0.0001f);
		SpriteRenderer recentlyUnlockedIconSpriteRenderer = mRecentlyUnlockedEffect.AddComponent<SpriteRenderer> ();
		recentlyUnlockedIconSpriteRenderer.sprite = GlobalGameObjects.ShopHud.shopItemUnlockIcon;
		recentlyUnlockedIconSpriteRenderer.sharedMaterial = mItemSelectionInputHandler.material;
		mRecentlyUnlockedEffect.transform.localScale = Constant.Vector3.one *
			Mathf.Min (mItemBackgroundStretchBox.height / recentlyUnlockedIconSpriteRenderer.sprite.bounds.size.y, 
			    mItemBackgroundStretchBox.width / recentlyUnlockedIconSpriteRenderer.sprite.bounds.size.x) * 0.5f;

		// Tells the parent chest controller that this item now shows as unlocked.
		GetComponentInParent<ShopChestController> ().OnItemUnlocked (mShopItem);
	}

	public ShopItem GetShopItem ()
	{
		return mShopItem;
	}

	/// <summary>
	/// The square tile only, 0.8 times the shop width on each side, with z 0. The price tag is not
	/// included.
	/// </summary>
	public override Vector3 GetAbsoluteSize ()
	{
		return new Vector3 (RESOURCE_ICON_MAX_HEIGHT_PERCENTAGE * GlobalGameObjects.ShopHud.GetShopWidth(),
		                    RESOURCE_ICON_MAX_HEIGHT_PERCENTAGE * GlobalGameObjects.ShopHud.GetShopWidth(),
		                    0);
	}
}
