/*
 * A grid tile with an empty title whose button opens the gem resource shop and then closes the
 * popup that holds this grid.
 */
using System;
using UnityEngine;

public class BuyGemsMoreOffers : GemsModul {
	[Header("Buy Settings")]
	public InAppPurchaseData.Identifier identifier;

	protected override void InitModule() {
		base.InitModule();
		// The button text key is set after base init, and the price label is then rescaled with
		// the same grid-width margin rule used for gem packages.
		buttonText = "T_SHOP_TEASER_1";

		ModifyButtonScale();
	}

	protected override String GetTitle() {
		return string.Empty;
	}

	private void ModifyButtonScale() {
		var margin = 0.075f * Mathf.Clamp(GridWidth, 1f, 2f);
		mPriceLabel.transform.localScale = GetTextScale(mPriceLabel, buttonSize.x - margin * 2f, buttonSize.y - margin * 2f);
	}

	protected override void OnClicked() {
		if (!mParent.popup.CanProcessInputs()) {
			return;
		}

		PopupQueue.CreatePopup<PopupResourceShop>(new PopupQueue.PopupResourceShopParameters() {
			Resource = Resource.Gem,
			AddBackgroundPlane = true,
			ShopVisibility = PopupQueue.Visibility.kHide,
			ResourceDisplayVisibility = PopupQueue.Visibility.kOpen
		});

		mParent.popup.ClosePopup();
	}
}
