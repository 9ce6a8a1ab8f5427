using UnityEngine;

/// <summary>
/// One tab of the shop's category selection: a background (big with its foreground while the tab
/// is the selected one, small otherwise) and the category icon in front of it. While a
/// subcategory of the tab is shown, the icon turns into the category's back icon.
/// </summary>
public class CategoryTab : HighlightableCategory
{
	private SpriteRenderer mBackground;
	private SpriteRenderer mForeground;
	private SpriteRenderer mIcon;

	private Sprite mCategoryIcon;
	private Sprite mBackIcon;


	/// <summary>
	/// Builds the sprites of the tab. The tab's own scale is set by the caller; all sizes here are
	/// local to the tab.
	/// </summary>
	public void Init(ShopItem.ShopItemCategory tabCategory, Sprite categoryIcon, Sprite backIcon, Material material)
	{
		category = tabCategory;
		mCategoryIcon = categoryIcon;
		mBackIcon = backIcon;

		mBackground = CreateSprite("background", material, 0f);
		mForeground = CreateSprite("foreground", material, -0.00001f);
		mIcon = CreateSprite("_iconSprite", material, -0.00002f);
		mIcon.sprite = mCategoryIcon;
	}

	private SpriteRenderer CreateSprite(string spriteName, Material material, float z)
	{
		GameObject go = new GameObject(spriteName);
		go.layer = gameObject.layer;
		go.transform.parent = transform;
		go.transform.localPosition = new Vector3(0f, 0f, z);
		go.transform.localScale = Constant.Vector3.one;
		go.transform.localRotation = Constant.Quaternion.identity;

		SpriteRenderer spriteRenderer = go.AddComponent<SpriteRenderer>();
		if (material != null)
		{
			spriteRenderer.sharedMaterial = material;
		}
		return spriteRenderer;
	}

	/// <summary>
	/// Shows the tab as the selected one (big background with foreground) or as a small tab.
	/// showBackIcon swaps the icon for the back icon, e.g. on the sheep tab while hats are shown.
	/// </summary>
	public void SetSelected(bool selected, bool showBackIcon, Sprite backgroundBig, Sprite backgroundBigForeground, Sprite backgroundSmall)
	{
		mBackground.sprite = selected ? backgroundBig : backgroundSmall;
		mForeground.sprite = backgroundBigForeground;
		mForeground.gameObject.SetActive(selected && backgroundBigForeground != null);

		// A category without a back icon keeps its own icon.
		mIcon.sprite = (showBackIcon && mBackIcon != null) ? mBackIcon : mCategoryIcon;
	}

	/// <summary>
	/// True when the world point lies inside the tab's box (x and y only).
	/// </summary>
	public bool Contains(Vector3 worldPosition)
	{
		Vector3 local = transform.InverseTransformPoint(worldPosition);
		Vector3 size = GetAbsoluteSize();
		return Mathf.Abs(local.x) <= size.x * 0.5f && Mathf.Abs(local.y) <= size.y * 0.5f;
	}

	/// <summary>
	/// Size of the shown background in the tab's local space; a tab without background art counts
	/// as a unit square.
	/// </summary>
	public override Vector3 GetAbsoluteSize()
	{
		if (mBackground == null || mBackground.sprite == null)
		{
			return new Vector3(1f, 1f, 0f);
		}
		return mBackground.sprite.bounds.size;
	}
}
