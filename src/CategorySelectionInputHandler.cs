using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// The category tabs of the shop HUD, one per top-level category, stacked downwards from the top
/// of the shop. A tap on a tab shows its category; the background tab opens the environment
/// selection instead. The gamepad steps through the tabs with GetCategoryInDirection.
/// </summary>
public class CategorySelectionInputHandler : ModularInputHandler, IActivatableOnTap
{
	// Tab height and the gap between tabs, as parts of the shop width.
	private const float kTabHeightFactor = 0.5f;
	private const float kTabGapFactor = 0.1f;

	public Sprite categoryBgBig;
	public Sprite categoryBgBigForeground;
	public Sprite categoryBgSmall;

	private ShopHud mShopHud;
	private List<CategoryTab> mTabs = new List<CategoryTab>();
	private CategoryTab mBouncedTab;
	private bool mInitialized;

	/// <summary>
	/// Builds the tabs, the input collider around them and the tap module. Runs once; ShopHud calls
	/// it after setting the background sprites.
	/// </summary>
	public void Init()
	{
		if (mInitialized)
		{
			return;
		}
		mInitialized = true;

		mShopHud = GlobalGameObjects.ShopHud;
		mPriority = PRIORITY_HUD_SHOP;

		CreateTabs();

		ActivateOnTap activateOnTap = gameObject.AddComponent<ActivateOnTap>();
		activateOnTap.RegisterActivatable(this);

		mShopHud.onCategoryChanged += UpdateTabs;
		UpdateTabs();
	}

	private void CreateTabs()
	{
		float shopWidth = mShopHud.GetShopWidth();
		float tabHeight = shopWidth * kTabHeightFactor;
		float gap = shopWidth * kTabGapFactor;

		// One scale for all tabs, taken from the big background, so the small background keeps its
		// size relative to the big one.
		Vector3 bigSize = SpriteSize(categoryBgBig);
		float tabScale = tabHeight / Mathf.Max(bigSize.x, bigSize.y);

		List<ShopItem.ShopItemCategory> categories = GetTabCategories();
		for (int i = 0; i < categories.Count; i++)
		{
			ShopItem.ShopItemCategory tabCategory = categories[i];

			GameObject go = new GameObject(tabCategory.ToString());
			go.layer = gameObject.layer;
			go.transform.parent = transform;
			go.transform.localPosition = new Vector3(0f, -(gap + tabHeight * 0.5f + i * (tabHeight + gap)), -0.0001f);
			go.transform.localScale = Constant.Vector3.one * tabScale;

			CategoryTab tab = go.AddComponent<CategoryTab>();
			tab.Init(tabCategory,
				GlobalGameObjects.ShopItemHolder.GetCategoryIcon(tabCategory),
				GlobalGameObjects.ShopItemHolder.GetBackIcon(tabCategory),
				mShopHud.material);

			mTabs.Add(tab);
		}

		// The input area covers the whole column of tabs.
		float columnHeight = gap + categories.Count * (tabHeight + gap);
		BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
		boxCollider.size = new Vector3(bigSize.x * tabScale, columnHeight, 0f);
		boxCollider.center = new Vector3(0f, -columnHeight * 0.5f, 0f);
	}

	/// <summary>
	/// The top-level categories in enum order. The background tab comes last: choosing it opens
	/// the environment selection and never becomes the shown category, so a gamepad could not step
	/// past it. The cheat category only gets a tab when cheat items exist.
	/// </summary>
	private static List<ShopItem.ShopItemCategory> GetTabCategories()
	{
		List<ShopItem.ShopItemCategory> categories = new List<ShopItem.ShopItemCategory>();
		foreach (ShopItem.ShopItemCategory category in Enum.GetValues(typeof(ShopItem.ShopItemCategory)))
		{
			if (category == ShopItem.ShopItemCategory.kNone || category == ShopItem.ShopItemCategory.kBackground ||
			    ShopItemCategoryRelations.GetParentCategoryFor(category) != ShopItem.ShopItemCategory.kNone)
			{
				continue;
			}
			if (category == ShopItem.ShopItemCategory.kCheat && !HasItemsIn(category))
			{
				continue;
			}
			categories.Add(category);
		}
		categories.Add(ShopItem.ShopItemCategory.kBackground);
		return categories;
	}

	private static bool HasItemsIn(ShopItem.ShopItemCategory topCategory)
	{
		ShopItem[] items = GlobalGameObjects.ShopItemHolder.GetAllShopItems();
		for (int i = 0; i < items.Length; i++)
		{
			if (GetTopCategory(items[i].category) == topCategory)
			{
				return true;
			}
		}
		return false;
	}

	private static ShopItem.ShopItemCategory GetTopCategory(ShopItem.ShopItemCategory category)
	{
		ShopItem.ShopItemCategory parent = ShopItemCategoryRelations.GetParentCategoryFor(category);
		while (parent != ShopItem.ShopItemCategory.kNone)
		{
			category = parent;
			parent = ShopItemCategoryRelations.GetParentCategoryFor(category);
		}
		return category;
	}

	private static Vector3 SpriteSize(Sprite sprite)
	{
		// Without art a tab counts as a unit square.
		return sprite != null ? sprite.bounds.size : Constant.Vector3.one;
	}

	/// <summary>
	/// Marks the tab of the shown category; while one of its subcategories is shown, that tab
	/// shows its back icon.
	/// </summary>
	private void UpdateTabs()
	{
		ShopItem.ShopItemCategory shown = mShopHud.GetCurrentlyShownCategory();
		CategoryTab shownTab = GetCategoryTabForCategory(shown);
		for (int i = 0; i < mTabs.Count; i++)
		{
			bool selected = mTabs[i] == shownTab;
			mTabs[i].SetSelected(selected, selected && shown != mTabs[i].category, categoryBgBig, categoryBgBigForeground, categoryBgSmall);
		}
	}

	/// <summary>
	/// Direction 0 gives the shown category (a subcategory too); -1 and 1 give the category of the
	/// tab above or below the shown one, stopping at the first and the last tab.
	/// </summary>
	public ShopItem.ShopItemCategory GetCategoryInDirection(int direction)
	{
		if (mTabs.Count == 0)
		{
			return ShopItem.ShopItemCategory.kNone;
		}

		ShopItem.ShopItemCategory shown = mShopHud.GetCurrentlyShownCategory();
		int index = mTabs.IndexOf(GetCategoryTabForCategory(shown));
		if (index < 0)
		{
			// Nothing shown yet (the shop was never opened).
			return mTabs[0].category;
		}
		if (direction == 0)
		{
			return shown;
		}
		return mTabs[Mathf.Clamp(index + direction, 0, mTabs.Count - 1)].category;
	}

	/// <summary>
	/// The tab of a category; a subcategory gives the tab of its top-level category. Null when the
	/// category has no tab.
	/// </summary>
	public CategoryTab GetCategoryTabForCategory(ShopItem.ShopItemCategory category)
	{
		while (category != ShopItem.ShopItemCategory.kNone)
		{
			for (int i = 0; i < mTabs.Count; i++)
			{
				if (mTabs[i].category == category)
				{
					return mTabs[i];
				}
			}
			category = ShopItemCategoryRelations.GetParentCategoryFor(category);
		}
		return null;
	}

	public CategoryTab GetCurrentCategoryTab()
	{
		return GetCategoryTabForCategory(GetCategoryInDirection(0));
	}

	/// <summary>
	/// Highlights the tab of the category and takes the highlight off all other tabs.
	/// </summary>
	public void AddHighlightToCategory(ShopItem.ShopItemCategory category)
	{
		CategoryTab tab = GetCategoryTabForCategory(category);
		for (int i = 0; i < mTabs.Count; i++)
		{
			if (mTabs[i] != tab)
			{
				mTabs[i].RemoveHighlight();
			}
		}
		if (tab != null)
		{
			tab.AddHighlight();
		}
	}

	public void AddHighlightToCurrentCategory()
	{
		AddHighlightToCategory(GetCategoryInDirection(0));
	}

	private CategoryTab GetTabAtScreenPosition(Vector3 screenPosition)
	{
		Vector3 worldPosition = GetReferenceCamera().ScreenToWorldPoint(screenPosition);
		for (int i = 0; i < mTabs.Count; i++)
		{
			if (mTabs[i].gameObject.activeInHierarchy && mTabs[i].Contains(worldPosition))
			{
				return mTabs[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Shows the category of a chosen tab; the background tab opens the environment selection.
	/// </summary>
	private void ChooseCategory(ShopItem.ShopItemCategory category, bool withGamePad)
	{
		MasterAudio.PlaySound("Button");
		if (category == ShopItem.ShopItemCategory.kBackground)
		{
			// With a gamepad the highlight comes back to the shown tab when the popup closes.
			GlobalGameObjects.EnvironmentsManager.ShowEnvironmentSelectionPopup(withGamePad ? (Action)AddHighlightToCurrentCategory : null);
		}
		else
		{
			mShopHud.ChangeCategory(category);
		}
	}

	private void BounceDownTab()
	{
		if (mBouncedTab != null)
		{
			mBouncedTab.BounceDown();
			mBouncedTab = null;
		}
	}

	#region IActivatableOnTap

	public int GetPriority()
	{
		return 0;
	}

	public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		BounceDownTab();
		mBouncedTab = GetTabAtScreenPosition(screenPosition);
		if (mBouncedTab == null)
		{
			return false;
		}
		mBouncedTab.BounceUp();
		return true;
	}

	public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		BounceDownTab();
		if (justCleanUp)
		{
			return false;
		}

		CategoryTab tab = GetTabAtScreenPosition(screenPosition);
		if (tab == null)
		{
			return false;
		}
		ChooseCategory(tab.category, inputMethod == ActivateOnTap.ActivatedByInputMethod.kGamePad);
		return true;
	}

	public bool ReceiveHitEvents()
	{
		return false;
	}

	#endregion

	// A press that ends without a tap (dragged away, held too long) lets its tab down again.
	protected override void MouseEnded(int mouseBtn)
	{
		base.MouseEnded(mouseBtn);
		BounceDownTab();
	}

	protected override void TouchEnded(int fingerId, Touch t)
	{
		base.TouchEnded(fingerId, t);
		BounceDownTab();
	}

	protected override void GamePadEnd(int index)
	{
		base.GamePadEnd(index);
		BounceDownTab();
	}

	/// <summary>
	/// The tap module does not ask for input itself, so the tabs claim it while the shop is on
	/// screen (and the tap module is registered).
	/// </summary>
	public override bool WantsToClaim()
	{
		return enabled && mInitialized && GetModules() != null && GetModules().Count > 0 &&
		       mShopHud.IsShopOnScreen() && !GlobalGameObjects.PauseHandler.IsPaused();
	}

	public override Camera GetReferenceCamera()
	{
		return GlobalGameObjects.UICamera;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (mShopHud != null)
		{
			mShopHud.onCategoryChanged -= UpdateTabs;
		}
	}
}
