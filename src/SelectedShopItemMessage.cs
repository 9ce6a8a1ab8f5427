/*
 * Shows the shop HUD's selected item as a text-with-icon message. Tapping clears the selection,
 * and the message starts ending once the selection is gone.
 */
using UnityEngine;

public class SelectedShopItemMessage : TextWithIconMessage
{

	protected override void OnTapped()
	{
		base.OnTapped();
		GlobalGameObjects.ShopHud.SetSelectedShopItem(null);
	}

	protected override void Update()
	{
		// mIsRemoving makes sure EndingCoroutine starts only once.
		if (!mIsRemoving && GlobalGameObjects.ShopHud.GetSelectedShopItem() == null)
		{
			mIsRemoving = true;
			StartCoroutine(EndingCoroutine());
		}
	}

	protected override GameObject CreateIcon()
	{
		ShopHudItem shopItem = GlobalGameObjects.ShopHud.GetSelectedShopItem();

		if (shopItem != null)
		{
			GameObject iconObj = shopItem.GetShopItem().SupplyIcon(LayerID.UI);
			SpriteRenderer iconRenderer = iconObj.GetComponent<SpriteRenderer>();
			// The icon takes the smaller of two scales, fitting it within 30% of the background's
			// width and 90% of its height.
			iconObj.transform.localScale = Constant.Vector3.one * Mathf.Min(this.mBackgroundRenderer.bounds.size.x * 0.3f / iconRenderer.bounds.size.x, this.mBackgroundRenderer.bounds.size.y * 0.9f / iconRenderer.bounds.size.y);

			return iconObj;
		}

		return null;
	}

}
