using UnityEngine;

/// <summary>
/// A bunch of caused that are common to all shop categories such as tho "unlock new content" logic.
/// </summary>
public abstract class HighlightableCategory : HighlightableShopObject
{

	/// <summary>
	/// Which category this is.
	/// </summary>
	public ShopItem.ShopItemCategory category;

	/// <summary>
	/// Holds the unlock display.
	/// </summary>
	private GameObject mUnlockDisplay;

	/// <summary>
	/// How many new unlocks we have unseen, calculated by the parent chest
	/// </summary>
	private int mAmount = -1;

	/// <summary>
	/// The text element that displays the amount of unlocks
	/// </summary>
	private CCText mUnseenText;

	/// <summary>
	/// Used to track when this category is dirty and needs update to the display.
	/// </summary>
	private bool mIsDirty = false;

	/// <summary>
	/// Update the amount display of no amount of unlocks.
	/// </summary>
	/// <param name="amountOfUnlocks">Amount of unlocks</param>
	public void UpdateUnlockDisplay (int amountOfUnlocks)
	{
		// Create / remove unlock display
		if (mUnlockDisplay == null && IsAllowedToDisplayUnlock()) {
			// The badge is created at most once and only when allowed; later calls only store the
			// count, and Update applies it on the next frame.
			CreateUnlockDisplay ();
		}

		// Stored without clamping; a negative or zero count tears the badge down when Update
		// handles it.
		mAmount = amountOfUnlocks;
		mIsDirty = true;
	}

	protected GameObject GetUnlockDisplay() {
		return mUnlockDisplay;
	}

	/// <summary>
	/// Check against any null references of components in subclasses.
	/// </summary>
	/// <returns><c>true</c> If we can, <c>false</c> if we can not.</returns>
	protected virtual bool IsAllowedToDisplayUnlock() {
		// Only top-level categories, those whose parent is kNone, show a badge.
		return ShopItemCategoryRelations.GetParentCategoryFor (category) == ShopItem.ShopItemCategory.kNone;
	}

	/// <summary>
	/// Creates the assets and adds components for new unlocks
	/// </summary>
	protected virtual void CreateUnlockDisplay()
	{
		mUnlockDisplay = new GameObject("newUnlocks");
		SpriteRenderer itemImage = mUnlockDisplay.AddComponent<SpriteRenderer>();
		mUnlockDisplay.transform.parent = transform;

		itemImage.sprite = GlobalGameObjects.ShopHud.unlockedIndicatorCategory;
		mUnlockDisplay.layer = gameObject.layer;
		// Pushed toward the camera and offset to the upper-right at 35% of the category size, e.g.
		// a 2x2 category puts it at (0.7, 0.7, -0.11).
		mUnlockDisplay.transform.localPosition = ( Constant.Vector3.back * 0.11f +
		                                          Constant.Vector3.up * GetAbsoluteSize().y * 0.35f +
		                                          Constant.Vector3.right * GetAbsoluteSize().x * 0.35f );
		mUnlockDisplay.transform.localScale = Constant.Vector3.one;

		GameObject amount = new GameObject("newItemLabel");
		amount.transform.parent = mUnlockDisplay.transform;
		amount.transform.localPosition = Constant.Vector3.back*0.1f;
		amount.layer = mUnlockDisplay.gameObject.layer;
		amount.transform.localScale = Constant.Vector3.one;

		// Kept so Update can set the count; created empty and filled on the first dirty frame.
		mUnseenText = amount.AddComponent<CCText>();
		
		mUnseenText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		mUnseenText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		mUnseenText.Alignment = CCText.AlignmentMode.Center;
		mUnseenText.Text = string.Empty;
		BitmapManager.SetupMaterial(mUnseenText, GlobalGameObjects.ShopHud.materialChestUnlockedItems, false);
		mUnseenText.Color = Color.white;
		if( mUnseenText.mesh != null ) {
			mUnseenText.mesh.RecalculateBounds();
		}
	}

	/// <summary>
	/// Handles the unlock display change.
	/// </summary>
	/// <param name="amountOfUnlocks">Amount of unlocks.</param>
	private void HandleUnlockDisplayChange( int amountOfUnlocks )
	{
		// Clearing the dirty flag here means one change is handled per UpdateUnlockDisplay call.
		mAmount = amountOfUnlocks;
		mIsDirty = false;

		// Zero or fewer unlocks removes the badge and the text entirely; the next positive count
		// builds them again.
		if (amountOfUnlocks <= 0) {
			mAmount = 0;
			Destroy (mUnlockDisplay);
			mUnlockDisplay = null;
			Destroy (mUnseenText);
			mUnseenText = null;
			return;
		} 

		mUnseenText.Text = amountOfUnlocks.ToString();
	}

	protected override void Update ()
	{
		base.Update ();

		// Needs both the badge and its text; when the badge was not allowed, the count stays
		// stored and dirty.
		if (mIsDirty && mUnseenText != null && mUnlockDisplay != null) {
			HandleUnlockDisplayChange (mAmount);

			if(mAmount > 0) {
				mUnseenText.UpdateText();
				mUnseenText.mesh.RecalculateBounds();
				
				Vector3 sizeUnlockText = mUnseenText.GetComponent<Renderer>().bounds.size;
				Vector3 sizeUnlockBackground = mUnlockDisplay.GetComponent<Renderer>().bounds.size * 0.6f;
				// Scales the number to fit 60% of the badge on the tighter axis, e.g. badge 1x1
				// and text 0.3x0.2 gives min(2, 3) = 2.
				float fitScale = Mathf.Min (sizeUnlockBackground.x / sizeUnlockText.x, sizeUnlockBackground.y / sizeUnlockText.y);
				
				// Scaling factor!
				mUnseenText.transform.localScale *= fitScale;
				// Important to recalculate this, as it is used in Auto Width calc
				mUnseenText.mesh.RecalculateBounds();
				
				// Set the with explicitly
				mUnseenText.Width = mUnseenText.mesh.bounds.size.x;
				mUnseenText.WordWrap = false;
			}
		}
	}

	public void RemoveUnlockDisplay() {
		// Only the badge is destroyed here; the text reference is left as it was.
		if (mUnlockDisplay) {
			Destroy(mUnlockDisplay);
			mUnlockDisplay = null;
		}
	}
}
