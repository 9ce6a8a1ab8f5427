using System.Linq;
using UnityEngine;

/// <summary>
/// Shop chest HUD control: toggles the shop on tap or gamepad press, counts unseen unlocks as a
/// badge and keeps per-category unlock counts for every category and its parents.
/// </summary>
class ShopChestController : MonoBehaviour, IActivatableOnTap
{
	private Vector3 mDefaultScale = Constant.Vector3.zero;	///< The initial ("unmodified") size of this control.
	private Vector3 mChestSize	= Constant.Vector3.zero;	///< The size of the shop chest itself. The bounds of the (ShopArea) may extend slightly above this.

	private InputHandler 	mHandler 	   = null; //< handles input events
	private ShopHud 		mShopHud 	   = null; //< the Shop Hud
	private float 		 	mWidthOfItemArea;      //< the width of the item area in the window
	private int 			mAmountOfUnseenItems;  //< the amount of Unseen items in the chest
	private CCText 			mUnseenText;		   //< the UnseenText Label on top of the chest Sprite
	
	private System.Collections.Generic.Dictionary<ShopItem.ShopItemCategory, int> mUnlockedItemsPerCategory;
	private System.Collections.Generic.Dictionary<ShopItem.ShopItemCategory, System.Collections.Generic.List<HighlightableCategory>> mCategoryToHighlightableCategory;

	public void Init()
	{
		mDefaultScale = transform.localScale;

		mHandler = gameObject.AddComponent<ModularInputHandler>();
		mShopHud = GlobalGameObjects.ShopHud;

		mUnlockedItemsPerCategory = new System.Collections.Generic.Dictionary<ShopItem.ShopItemCategory, int>(new ShopItem.ShopItemCategoryComparer());
		mCategoryToHighlightableCategory = new System.Collections.Generic.Dictionary<ShopItem.ShopItemCategory, System.Collections.Generic.List<HighlightableCategory>>(new ShopItem.ShopItemCategoryComparer());
		// Input priority for the chest's handler; the tap activation priority itself is returned
		// separately by GetPriority.
		mHandler.SetPriority(11000f);

		ActivateOnTap activateOnTap = gameObject.AddComponent<ActivateOnTap>();
		activateOnTap.RegisterActivatable(this);

		// chest may be highlighted
		ShopHighlightable shopHighlightable = gameObject.AddComponent<ShopHighlightable>();

		// add InputCollider for isTouched
		InputCollider collider = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(GetComponentsInChildren<Transform>(true), x => x.gameObject.name.Contains("chest_big_")))[0].gameObject.AddComponent<InputCollider>();
		collider.handler = mHandler;

		// set size of control to fit chest
		transform.localScale = mDefaultScale * ScreenData.densityScale;
		mChestSize = Constant.Vector3.zero;
		// The null check below cannot catch an empty result: [0] throws first, and boxCollider is
		// used unguarded afterwards.
		BoxCollider boxCollider = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(transform.GetComponentsInChildren<BoxCollider>(true), x => x.gameObject.name.Contains("chest_big_")))[0];
		if (boxCollider != null)
		{
			mChestSize = boxCollider.size;
		}

		// Position is the collider's world size times the shop position factor, e.g. a bounds
		// width of 2 with factor 0.5 gives x = 1.
		float x_position = boxCollider.bounds.size.x * mShopHud.shopPosition.x;
		float y_position = boxCollider.bounds.size.y * mShopHud.shopPosition.y;
		transform.localPosition = new Vector3(x_position, y_position, 0);

		#region NewItem label

		Transform newItemSpriteTransform = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(GetComponentsInChildren<Transform>(true), x => x.gameObject.name.Contains("newitem_sprite")))[0];
		Transform hierarchyTransform = newItemSpriteTransform;
		newItemSpriteTransform.gameObject.SetActive(true);
		// The label's sprite and every ancestor are activated so the badge is visible even if the
		// prefab ships them inactive.
		while(hierarchyTransform.parent != null)
		{
			hierarchyTransform = hierarchyTransform.parent;
			hierarchyTransform.gameObject.SetActive(true);
		}

		GameObject unseenTextGo = new GameObject("newItemLabel");
		unseenTextGo.transform.parent = newItemSpriteTransform;
		// Slightly towards the camera so the number draws in front of the badge sprite.
		unseenTextGo.transform.localPosition = Constant.Vector3.back * 0.01f;
		// Same layer as the badge so the same camera renders it.
		unseenTextGo.layer = newItemSpriteTransform.gameObject.layer;

		// create CCText renderer for number in top-left corner
		mUnseenText 				= unseenTextGo.AddComponent<CCText>();
		mUnseenText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		mUnseenText.VerticalAnchor 	= CCText.VerticalAnchorMode.Middle;
		mUnseenText.Alignment 		= CCText.AlignmentMode.Center;

		BitmapManager.SetupMaterial(mUnseenText, GlobalGameObjects.ShopHud.materialChestUnlockedItems, false);

		mUnseenText.Color 			= Constant.Color.white;
		mUnseenText.WordWrap 		= false;


		// Must run after the text is created and parented, since UpdateText measures the parent
		// sprite's renderer.
		UpdateText();

		#endregion

		// XBOX GP Button
		GamePadButtonHint xboxHint = gameObject.AddComponent<GamePadButtonHint>();
		xboxHint.button = GamePadButton.kButtonX;
		// Hint sits at the lower right of the chest; mChestSize must already be set above.
		xboxHint.spriteOffset = new Vector3(GetChestSize().x * 0.35f, -(GetChestSize().y * 0.25f), -0.01f);
		xboxHint.scale = Constant.Vector3.one * 0.7f;
	}

	void OnClick(Vector3 location)
	{
		if( mShopHud.shopVisible)
		{
			mShopHud.CloseShop();
		}
		else
		{
			mShopHud.OpenShop(null);
		}
	}

	#region chest changing methods

	/// <summary>
	/// Gets the amount of unseen items in the chest
	/// </summary>
	/// <returns>the amount of unseen items in the chest</returns>
	public int GetAmountOfUnseenItems()
	{
		return mAmountOfUnseenItems;
	}


	/// <summary>
	/// Gets the width of the item area in the window
	/// item area: the area which is needed to show the chest
	/// </summary>
	/// <returns>the width of the item area in the window</returns>
	public float GetWidthOfItemArea()
	{
		// Lazily computed once from the current scale; later scale changes are not reflected.
		if(mWidthOfItemArea == 0)
		{
			mWidthOfItemArea = 1.5f * transform.localScale.x;
		}
		return mWidthOfItemArea;
	}

	/// <summary>
	/// Will be called if an Item gets unlocked
	/// The Chest has to get the up to date information about how many items are unlocked
	/// </summary>
	/// <param name="shopItem">the shopitem speciefied</param>
	public void OnItemUnlocked(ShopItem shopItem)
	{
		AddUnlockToCategory(shopItem.category);
	}

	public void OnEnvironmentUnlocked()
	{
		AddUnlockToCategory(ShopItem.ShopItemCategory.kBackground);
	}

	/// <summary>
	/// Adds an additional unlock to the chest display for the specified category.
	/// </summary>
	/// <param name="category">The category that corresponds to the added unlock.</param>
	private void AddUnlockToCategory(ShopItem.ShopItemCategory category)
	{
		// update amount of unseen items
		++mAmountOfUnseenItems;
		// Always true right after the increment unless the count was negative from extra "seen"
		// calls.
		if(mAmountOfUnseenItems > 0)
		{
			mShopHud.chestAnimationController.SetNewItemAvailable();

			// The arrival animation only plays while the shop is closed.
			if (!mShopHud.shopVisible)
			{
				mShopHud.chestAnimationController.PlayAnimation("chest_get_new_item");
			}
		}

		// iterates over a category and all of its parent categories

		while (category != ShopItem.ShopItemCategory.kNone)
		{
			if (!mUnlockedItemsPerCategory.Keys.Contains(category))
				mUnlockedItemsPerCategory.Add(category, 0);

			mUnlockedItemsPerCategory[category]++;

			// Rescanned on every step so categories added to the hierarchy later are still picked
			// up; duplicates are skipped.
			HighlightableCategory[] highlightableCategories = GetComponentsInChildren<HighlightableCategory>(true);
			foreach (HighlightableCategory hc in highlightableCategories)
			{
				if (!mCategoryToHighlightableCategory.ContainsKey(hc.category))
					mCategoryToHighlightableCategory.Add(hc.category, new System.Collections.Generic.List<HighlightableCategory>());

				if (!mCategoryToHighlightableCategory[hc.category].Contains(hc))
					mCategoryToHighlightableCategory[hc.category].Add(hc);
			}

			// Categories without a matching HighlightableCategory child only keep a count.
			if (mCategoryToHighlightableCategory.ContainsKey(category) && mCategoryToHighlightableCategory[category] != null)
			{
				for (int i = 0; i < mCategoryToHighlightableCategory[category].Count; ++i)
				{
					System.Collections.Generic.List<HighlightableCategory> h = mCategoryToHighlightableCategory[category];
					HighlightableCategory hCategory = h[i];
					if (hCategory != null)
					{
						hCategory.UpdateUnlockDisplay(mUnlockedItemsPerCategory[category]);
					}
				}
			}

			category = ShopItemCategoryRelations.GetParentCategoryFor(category);
		}

		// update texts
		UpdateText();
	}

	/// <summary>
	/// Will be called if the chest gets opened
	/// </summary>
	/// <param name="shopitem">the shopitem which was unseen</param>
	public void OnUnlockedItemSeen(ShopItem shopItem)
	{
		RemoveUnlockFromCategory(shopItem.category);
	}

	public void OnUnlockedEnvironmentSeen()
	{
		// Guard against decrementing a background count that was never added; the total unseen
		// counter is still decremented by the callee.
		if (mUnlockedItemsPerCategory.ContainsKey(ShopItem.ShopItemCategory.kBackground))
		{
			RemoveUnlockFromCategory(ShopItem.ShopItemCategory.kBackground);
		}
	}

	/// <summary>
	/// Removes an unlock from the chest display for the specified category.
	/// </summary>
	/// <param name="category">The category that corresponds to the removed unlock.</param>
	private void RemoveUnlockFromCategory(ShopItem.ShopItemCategory category)
	{
		// change amount of unseen items
		--mAmountOfUnseenItems;

		// An unknown category leaves all per-category counts untouched.
		if (mUnlockedItemsPerCategory.Keys.Contains(category))
		{
			while (category != ShopItem.ShopItemCategory.kNone)
			{
				if (!mUnlockedItemsPerCategory.Keys.Contains(category))
					mUnlockedItemsPerCategory.Add(category, 0);
				
				// Counts may drop below zero; the display is removed for any value of zero or
				// less.
				mUnlockedItemsPerCategory[category]--;

				if (mCategoryToHighlightableCategory.ContainsKey(category))
				{
					if (mUnlockedItemsPerCategory[category] <= 0)
					{
						for (int i = 0; i < mCategoryToHighlightableCategory[category].Count; ++i)
						{
							// Unlike the update branch, entries are not null-checked here, so a
							// destroyed HighlightableCategory throws.
							mCategoryToHighlightableCategory[category][i].RemoveUnlockDisplay();
						}
					}
					else
					{
						for (int i = 0; i < mCategoryToHighlightableCategory[category].Count; ++i)
						{
							HighlightableCategory hCategory = mCategoryToHighlightableCategory[category][i];
							if (hCategory != null)
							{
								hCategory.UpdateUnlockDisplay(mUnlockedItemsPerCategory[category]);
							}
						}
					}
				}
				
				category = ShopItemCategoryRelations.GetParentCategoryFor(category);
			}
		}

		// check if there are categories where we can remove the icon
		if (mAmountOfUnseenItems <= 0)
		{
			mShopHud.chestAnimationController.ResetNewItem();
		}
		UpdateText();
	}

	private void UpdateText()
	{
		// Fixed width so the text layout is measured consistently before scaling.
		mUnseenText.Width = 5f;
		// Badge shows at most two characters: 12 unseen items display as "9+".
		mUnseenText.Text = mAmountOfUnseenItems > 9 ? "9+" : mAmountOfUnseenItems.ToString();
		mUnseenText.mesh.RecalculateBounds();
		Vector3 sizeOfNumberText = mUnseenText.GetComponent<Renderer> ().bounds.size;
        Vector2 sizeOfNewItemBackground = ((Vector2)mUnseenText.gameObject.transform.parent.gameObject.GetComponent<Renderer>().bounds.size) * 0.7f;
        // Scales the number to fit 70% of the badge in both axes; the factor multiplies the
        // current scale, so repeated calls converge to that fit rather than resetting it.
        mUnseenText.transform.localScale *= Mathf.Min (sizeOfNewItemBackground.x / sizeOfNumberText.x, sizeOfNewItemBackground.y / sizeOfNumberText.y);
	}

	/// <summary>
	/// Gets the size of the shop chest.
	/// (Does not take size of screen-edge clickable area into account!)
	/// </summary>
	public Vector3 GetChestSize()
	{
		return mChestSize;
	}

	#endregion

	#region IActivatableOnTap methods

	/// <summary>
	/// This function gets called when a tap against us begins
	/// </summary>
	/// <param name="screenPosition">the screen position of the tap</param>
	/// <returns>true if you like to swallow this activation, otherwise specify false</returns>
	public bool OnTapBegan( Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod )
	{
		// Never swallows the tap start; all work happens on success.
		return false;
	}

	/// <summary>
	/// This function gets called after a tap was successfull
	/// </summary>
	/// <param name="screenPosition">the screen position of the tap</param>
	/// <param name="justCleanUp">specifies whether the function should actually do something or cleanup from the previous call</param>
	/// <returns>true if you like to swallow this activation, otherwise specify false</returns>
	public bool OnTapSuccess( Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod )
	{
		if( !justCleanUp )
		{
            OnClick(screenPosition);

            // After opening or closing with a gamepad, input claimed by the pad is moved to the
            // shop so navigation continues there.
            if (inputMethod == ActivateOnTap.ActivatedByInputMethod.kGamePad)
			{
                // Only the first gamepad is handed over to the shop's input handler.
                for (int deviceID = 0; deviceID < 1; ++deviceID)
                {
                    var gamepad = GamePadController.GetGamePad(deviceID);
            
                    InputHandler handler = gamepad.GetClaimee();
                    if (handler != null)
                        handler.GiveInputsToHandler(mShopHud.GetGamePadInputHandler());
                }
			}
		}

		return false;
	}

	/// <summary>
	/// This function gives back the priority at which we would like to receive our activation
	/// The highest priority from all IActivatableOnTap classes registered for an specific object will get picked
	/// </summary>
	/// <returns>the highest priority of this class</returns>
	public int GetPriority()
	{
		return 0;
	}

	/// <summary>
	/// This function will be called if an InputCollider will check if we want to receive hit events
	/// You can use this to change the behavior of an InputCollider if you need/want to
	/// </summary>
	/// <returns>true if you want to process hit events, otherwise specify false</returns>
	public bool ReceiveHitEvents()
	{
		return true;
	}

	#endregion
}
