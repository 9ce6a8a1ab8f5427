/*
 * Adds purchase behaviour to a shop box built elsewhere. CreatePriceTag and CreateSpinner build a
 * tilted price tag and a hidden spinner under a root, and InitModule links the box and title and
 * registers as a purchase observer. The price is filled in on init only if CreatePriceTag ran
 * first, and the spinner and price steps skip themselves when those objects are missing. While a
 * request is pending, the box, price and title go transparent and the spinner turns. Success or
 * failure restores them, and a successful remove-ads purchase on a kRemoveAds box swaps the icon
 * sprite.
 */
using UnityEngine;

public class GemShopExtension : MonoBehaviour, IPurchaseObserver {
	public InAppPurchaseData.Identifier identifier;

    private GameObject mSpinner;
	private StretchBox mStretchBox;
	private CCText mBoxTitle;
    private StretchBox mPriceBox;
	private CCText mPriceText;
    private Vector2 mSize;
    private GameObject mPriceButton;

	public void InitModule(StretchBox stretchBox, CCText boxTitle) {
		mStretchBox = stretchBox;
		mBoxTitle = boxTitle;
        
        GlobalGameObjects.InAppPurchaseManager.AddObserver(this);
        GlobalGameObjects.InAppPurchaseManager.UpdateItemInformation();
		
		if (mPriceText != null) {
			SetPriceByItemData();
		}

		// A box whose identifier is kNone never takes on the busy look here.
		if (GlobalGameObjects.InAppPurchaseManager.GetCurrentRequestIdentifier() == identifier && identifier != InAppPurchaseData.Identifier.kNone) {
			ShowSpinner(true);
			Desaturate(true);
		}
	}

	private void SetPriceByItemData() {
		InAppPurchaseData.ItemData itemData = GlobalGameObjects.InAppPurchaseManager.GetItemData(identifier);
		if (itemData != null && !string.IsNullOrEmpty(itemData.price)) {
			mPriceText.Text = itemData.price;
		} else {
			mPriceText.Text = galrerel.Language.Get("T_INAPP_GET_IT");
		}

		if (itemData != null && !string.IsNullOrEmpty(itemData.price)) {
			mPriceText.Text = itemData.price;
			BitmapManager.SetupMaterial(mPriceText, PopupConfiguration.ShopPriceNumberMaterial(), false);
		} else {
			mPriceText.Text = galrerel.Language.Get("T_INAPP_GET_IT");
			BitmapManager.SetupMaterial(mPriceText, PopupConfiguration.ShopPriceMaterial(), false);
		}

		// The width limit is fixed at 0.5, the price box's width, minus the margins. The height
		// limit uses the size stored by CreatePriceTag.
		var margin = 0.075f;
		mPriceText.transform.localScale = GetTextScale(mPriceText, 0.5f - margin * 2f, mSize.y - margin * 2f);
	}

	public GameObject CreatePriceTag(GameObject root, Vector2 size) {
        mSize = size;
        
		Material textMaterial = new Material(PopupConfiguration.ShopPriceTagMaterial());
        
		var margin = 0.05f;

		mPriceButton = new GameObject("PriceBox");
		mPriceButton.transform.parent = root.transform;
		mPriceButton.layer = root.layer;
		// The tag sits at 0.4 of the box width to the right, in front of the box at z -1.25. It is
		// later tilted 3 degrees about z.
		mPriceButton.transform.localPosition = new Vector3(0.4f * size.x, 0.03f, -1.25f);

		// Both stretch boxes share one copy of the price-tag material. This green-tinted box sits
		// behind the tag outline, at z 0.25 against 0.
		mPriceBox = new StretchBox(0.5f, 0.5f * size.y, 0.2f, PopupConfiguration.ShopPriceTagBackground(), textMaterial);
		mPriceBox.gameObject.transform.parent = mPriceButton.transform;
		mPriceBox.gameObject.transform.localPosition = new Vector3(-0.25f, -0.25f * size.y * 0.5f, 0.25f);
		mPriceBox.gameObject.layer = root.layer;
		mPriceBox.SetColor(new Color(177f / 255f, 227f / 255f, 42f / 255f));

		StretchBox priceTag = new StretchBox(0.5f, 0.5f * size.y, 0.2f, PopupConfiguration.ShopPriceTag(), textMaterial);
		priceTag.gameObject.transform.parent = mPriceButton.transform;
		priceTag.gameObject.layer = root.layer;
		priceTag.gameObject.transform.localPosition = new Vector3(-0.25f, -0.25f * size.y * 0.5f, 0f);

		GameObject priceObject = new GameObject("Price");
		priceObject.transform.parent = mPriceButton.transform;
		priceObject.layer = root.layer;
		// The text starts as the localized fallback and is replaced once item information arrives
		// through OnItemInformationUpdated.
		mPriceText = Helper.CreateText(priceObject, PopupConfiguration.ShopPriceMaterial(), galrerel.Language.Get("T_INAPP_GET_IT"));
		priceObject.transform.localScale = GetTextScale(mPriceText, 0.5f - margin * 2f, size.y - margin * 2f);
		priceObject.transform.localPosition = new Vector3(0f, 0.125f * size.y, -0.5f);

        mPriceButton.transform.localRotation = Quaternion.Euler(0f, 0f, -3f);

		GlobalGameObjects.InAppPurchaseManager.UpdateItemInformation();
        
        return mPriceButton;
	}

    protected Vector3 GetTextScale(CCText label, float maxX, float maxY) {
        label.mesh.RecalculateBounds();

        var scaleX = maxX / label.mesh.bounds.size.x;
        var scaleY = maxY / label.mesh.bounds.size.y;

        return Constant.Vector3.one * Mathf.Min(scaleX, scaleY);
    }

    public void CreateSpinner(GameObject root) {
        mSpinner = new GameObject("Spinner");
        mSpinner.layer = LayerID.UI;
        mSpinner.transform.parent = root.transform;
        mSpinner.transform.localPosition = new Vector3(0f, 0.03f, -2f);
        SpriteRenderer renderer = mSpinner.AddComponent<SpriteRenderer>();
        renderer.sprite = PopupConfiguration.DailyRewardDoubleSpinner();

        // The spinner starts inactive at 0.3 scale. ShowSpinner toggles it, and Update rotates it
        // only while it is active.
        mSpinner.transform.localScale = Constant.Vector3.one * 0.3f;
        mSpinner.SetActive(false);
    }

	private void ShowSpinner(bool enable) {
        if (mSpinner != null)
        {
            mSpinner.SetActive(enable);
        }
    }

	/// <summary>
	/// Sets alpha to 0 or 1 on the box, the optional price box, the title and the optional price
	/// text. It needs InitModule to have run first, and it needs a child named "Icon" with a
	/// SpriteRenderer under the stretch box.
	/// </summary>
	private void Desaturate(bool desaturate) {
		Color stretchColor = mStretchBox.GetColor();
		stretchColor.a = desaturate ? 0 : 1;
		mStretchBox.SetColor(stretchColor);

        if (mPriceBox != null) {
            Color boxColor = mPriceBox.GetColor();
            boxColor.a = desaturate ? 0 : 1;
            mPriceBox.SetColor(boxColor);
        }

        Color textColor = mBoxTitle.Color;
		textColor.a = desaturate ? 0 : 1;
		mBoxTitle.Color = textColor;

        if (mPriceText != null) {
            textColor = mPriceText.Color;
            textColor.a = desaturate ? 0 : 1;
            mPriceText.Color = textColor;
        }

		var iconTransform = mStretchBox.gameObject.transform.FindChild("Icon");
        
        Color iconColor = iconTransform.GetComponent<SpriteRenderer>().color;
        iconColor.a = desaturate ? 0 : 1;
        iconTransform.GetComponent<SpriteRenderer>().color = iconColor;
        
	}

	void Update() {
        if (mSpinner != null && mSpinner.activeInHierarchy)
        {
            // Rotates by -180 degrees per unit of RealTimesystem.RealDeltaTime, which is half a
            // turn per unit of that delta.
            var angle = -180f * RealTimesystem.RealDeltaTime;
            mSpinner.transform.Rotate(Constant.Vector3.forward, angle);
        }
	}

	void OnDestroy() {
        if (GlobalGameObjects.InAppPurchaseManager != null) {
            GlobalGameObjects.InAppPurchaseManager.RemoveObserver(this);
        }
    }

	public void OnRestoreTransactionsClicked() {
		// Restoring runs only when no request is pending and the manager reports restore as
		// available.
		if (GlobalGameObjects.InAppPurchaseManager.HasPendingPurchaseRequest() || !GlobalGameObjects.InAppPurchaseManager.IsRestoreTransactionAvailable()) {
			return;
		}

		GlobalGameObjects.InAppPurchaseManager.RestoreTransactions();
	}
    
	public void OnRemoveAdsClicked() {
		// Remove-ads is requested only when no request is pending and Config.HasAds is set.
		if (GlobalGameObjects.InAppPurchaseManager.HasPendingPurchaseRequest() || !Config.HasAds) {
			return;
		}

		GlobalGameObjects.InAppPurchaseManager.RequestPurchase(InAppPurchaseData.Identifier.kRemoveAds);
		ShowSpinner(true);
		Desaturate(true);
    }

	public void OnPurchaseSuccess() {
		ShowSpinner(false);
		Desaturate(false);

		// The icon is swapped only on a box whose own identifier is kRemoveAds.
		if (identifier == InAppPurchaseData.Identifier.kRemoveAds) {
			var iconTransform = mStretchBox.gameObject.transform.FindChild("Icon");
			iconTransform.GetComponent<SpriteRenderer>().sprite = PopupConfiguration.RemovedAdsButton();
		}
	}

	public void OnPurchaseFailure() {
		ShowSpinner(false);
		Desaturate(false);
	}

	public void OnItemInformationUpdated() {
		if (mPriceText != null) {
			SetPriceByItemData();
		}
	}
}
