/*
 * A grid tile for one gem package: it shows the package amount as its title, puts the store price
 * on its button, and starts an in-app purchase when clicked. It registers with the purchase
 * manager as an observer on init and unregisters on destroy. While a request for this package is
 * in flight, a spinner shows and the background, price box and both labels are made fully
 * transparent. The manager's success or failure callbacks restore them, and item-information
 * updates refresh the price.
 */
using System;
using UnityEngine;

public class BuyGemsModule : GemsModul, IPurchaseObserver {
	[Header("Buy Settings")]
	public InAppPurchaseData.Identifier identifier = InAppPurchaseData.Identifier.kGemPackage01;

	protected override void InitModule() {
		base.InitModule();
		// The tile registers before asking for item information so that OnItemInformationUpdated
		// can receive the refreshed data.
		GlobalGameObjects.InAppPurchaseManager.AddObserver(this);
		GlobalGameObjects.InAppPurchaseManager.UpdateItemInformation();

		SetPriceByItemData();

		// If a request for this package was already pending when the tile was built, the tile
		// starts out in its busy look.
		if (GlobalGameObjects.InAppPurchaseManager.GetCurrentRequestIdentifier() == identifier) {
			ShowSpinner();
			Desaturate();
		}
	}

	protected override String GetTitle() {
		InAppPurchaseData.ItemData itemData = GlobalGameObjects.InAppPurchaseManager.GetItemData(identifier);

		if (itemData != null) {
			return itemData.amount.ToString();
		}

		// The title stays empty until item data for the identifier is known.
		return string.Empty;
	}

	private void SetPriceByItemData() {
		InAppPurchaseData.ItemData itemData = GlobalGameObjects.InAppPurchaseManager.GetItemData(identifier);

		// Without a non-empty price, the label shows the localized fallback text and uses the
		// button material instead of the number material.
		if (itemData != null && !string.IsNullOrEmpty(itemData.price)) {
			mPriceLabel.Text = itemData.price;
			BitmapManager.SetupMaterial(mPriceLabel, numberMaterial, false);
		}
		else {
			mPriceLabel.Text = galrerel.Language.Get("T_INAPP_GET_IT");
			BitmapManager.SetupMaterial(mPriceLabel, buttonMaterial, false);
		}

		// The margin grows with GridWidth, clamped to 1..2. For example, a width of 2 gives 0.15
		// per side, so the label fits buttonSize minus 0.3 on each axis.
		var margin = 0.075f * Mathf.Clamp(GridWidth, 1f, 2f);
		mPriceLabel.transform.localScale = GetTextScale(mPriceLabel, buttonSize.x - margin * 2f, buttonSize.y - margin * 2f);
	}

	void OnDestroy() {
		if (GlobalGameObjects.InAppPurchaseManager != null) {
			GlobalGameObjects.InAppPurchaseManager.RemoveObserver(this);
		}
	}

	protected override void OnClicked() {
		// Clicks are ignored while the popup blocks input or any purchase request is pending, so
		// this tile never starts a second request.
		if (!mParent.popup.CanProcessInputs() || GlobalGameObjects.InAppPurchaseManager.HasPendingPurchaseRequest()) {
			return;
		}

		GlobalGameObjects.InAppPurchaseManager.RequestPurchase(identifier);

		ShowSpinner();
		Desaturate();
	}

	/// <summary>
	/// Sets the alpha of the background, price box, price label and title to 0, hiding them behind
	/// the spinner. Saturate sets the same four alphas back to 1.
	/// </summary>
	private void Desaturate() {
		var tempColor = mBackground.GetComponent<SpriteRenderer>().color;
		tempColor.a = 0f;
		mBackground.GetComponent<SpriteRenderer>().color = tempColor;

		tempColor = mPriceStretchbox.GetColor();
		tempColor.a = 0f;
		mPriceStretchbox.SetColor(tempColor);

		tempColor = mPriceLabel.Color;
		tempColor.a = 0f;
		mPriceLabel.Color = tempColor;

		tempColor = mTitleLabel.Color;
		tempColor.a = 0f;
		mTitleLabel.Color = tempColor;
	}

	private void Saturate() {
		var tempColor = mBackground.GetComponent<SpriteRenderer>().color;
		tempColor.a = 1f;
		mBackground.GetComponent<SpriteRenderer>().color = tempColor;

		tempColor = mPriceStretchbox.GetColor();
		tempColor.a = 1f;
		mPriceStretchbox.SetColor(tempColor);

		tempColor = mPriceLabel.Color;
		tempColor.a = 1f;
		mPriceLabel.Color = tempColor;

		tempColor = mTitleLabel.Color;
		tempColor.a = 1f;
		mTitleLabel.Color = tempColor;
	}

	public void OnPurchaseSuccess() {
		HideSpinner();
		Saturate();
	}

	public void OnPurchaseFailure() {
		HideSpinner();
		Saturate();
	}

	public void OnItemInformationUpdated() {
		SetPriceByItemData();
	}
}
