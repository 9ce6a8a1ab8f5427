/*
 * Builds and shows the popup for raising a resource's storage limit, optionally pausing time
 * first. Create loads the layout prefab under a new root, attaches this popup, wires a
 * resource-coloured close button and hands the available screen area to UpgradeStorageSpaceLayout.
 * The layout's locked position is stored and returned as the root position. Once started, the
 * popup also closes through the fallback action of any InputPreventer above it.
 */
using UnityEngine;

public class PopupStorageIncrease : Popup {
	
	/// <summary>
	/// Root position taken from the layout in Create; it stays at zero until Initialize has run
	/// there.
	/// </summary>
	private Vector3 mInitialRootPosition = Constant.Vector3.zero;

	public override void ClosePopup()
	{
		Popup.RemovePopup(gameObject);
	}

	protected override Vector3 GetPositionForRootObject()
	{
		return mInitialRootPosition;
	}

	public static Popup Create(PopupQueue.PopupStorageIncreaseParameters param)
	{
		if(param.ShouldPause)
		{
			TimeScaleHandler.RequestStop();
		}
		
		GameObject iPrefab = AssetBundleManager.instance.GetAssetFromBundle<GameObject>("prefabs", "StorageIncreasePopup");
		GameObject iRoot = new GameObject("PopupStorageIncreaseParent");

		GameObject iInstance = GameObject.Instantiate(iPrefab) as GameObject;


		iInstance.transform.parent = iRoot.transform;
		PopupStorageIncrease iPopup = iRoot.AddComponent<PopupStorageIncrease>();
		iPopup.mPauseGame = param.ShouldPause;
			
		iPopup.mBlockInputs = true;

		float iShopWidth = GlobalGameObjects.ShopHud.GetShopExtentX();
		// Width left for the layout: the screen's world width minus the resource display and the
		// shop extent.
		float iScreenWidth = ScreenHelper.GetScreenWorldWidth() - GlobalGameObjects.ResourceDisplay.GetResourceDisplayWidth() - iShopWidth;

		ResourceDisplay.ResourceGraphics iGraphicsForResource = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(param.resourceType);
		GameObject iCloseButton = CreateCloseButton(iGraphicsForResource.close, delegate()
        {
            // The button does nothing while the popup cannot process inputs; otherwise it runs the
            // back-button callback before closing.
            if (iPopup.CanProcessInputs())
            {
                if (iPopup.backbuttonCallback != null)
                {
                    iPopup.backbuttonCallback();
                }
                iPopup.ClosePopup();
            }
        }, iPopup.transform, iGraphicsForResource.buttonColor);


        UpgradeStorageSpaceLayout iUpgradeStorage = iInstance.GetComponent<UpgradeStorageSpaceLayout>();

		UpgradeStorageSpaceLayout.UpgradeStorageSpaceLayoutData iData = new UpgradeStorageSpaceLayout.UpgradeStorageSpaceLayoutData
			(
				iRoot.transform.position,
				new Vector3(iScreenWidth, ScreenHelper.GetScreenWorldHeight(true), 0),
				iPopup,
				iCloseButton, 
				param.resourceType,
				param.resourceInputHandler
			);
		iUpgradeStorage.Initialize(iData);

		// This is read after Initialize because the locked position comes from the layout that was
		// just set up.
		iPopup.mInitialRootPosition = iUpgradeStorage.GetLockedPosition(param.resourceInputHandler);
		
		iInstance.transform.localScale = Constant.Vector3.one * Config.GetAvailableScreenHeight();

		GoogleAnalyticsHandler.LogView ("INCREASE_STORAGE_POPUP");

		return iPopup;
	}

    protected override void Start()
    {
        base.Start();

        // GetComponentInParent also checks this object, and a missing preventer is skipped.
        InputPreventer iPreventer = this.GetComponentInParent<InputPreventer>();

        if(iPreventer != null)
		    iPreventer.fallbackAction += HandleInput;

    }

    protected virtual void HandleInput()
    {
        ClosePopup();
    }
}
