/*
 * Opens the gem shop: it instantiates the GemShop prefab under a new root, attaches the popup and
 * a close button, and lets ResourceShopLayout fill the screen width left over beside the resource
 * display and shop HUD. ClosePopup removes the popup and runs the cancel callback on the first
 * close.
 */
using UnityEngine;
using galrerel;


/// <summary>
/// Popup showing the gem shop.
/// </summary>
public class PopupGems : Popup {

    public static Popup Create(PopupQueue.PopupGemsParameters param) {
        if (param.ShouldPause) {
            // Time is stopped only when asked; the same flag is stored in mPauseGame below.
            TimeScaleHandler.RequestStop();
        }

        // Setup the root object
        GameObject prefabContent = AssetBundleManager.instance.GetAssetFromBundle<GameObject>("prefabs", "GemShop");
        GameObject root = new GameObject("PopupResourceShopParent");
        GameObject rootContent = (GameObject)GameObject.Instantiate(prefabContent);
        rootContent.transform.parent = root.transform;

        PopupGems popup = root.AddComponent<PopupGems>();
        popup.mPauseGame = param.ShouldPause;
        popup.mCancelCallback = param.CallbackCancel;
        popup.backbuttonCallback += param.CallbackSuccess;

        PlaceInMidOfScreen(root);

        // calculate required space
        float shopExtentX = GlobalGameObjects.ShopHud.GetShopExtentX();
        // Width left for the shop after the resource display and the shop HUD. Example: screen
        // width 10, display width 2 and shop extent 1.5 give a popup 6.5 wide.
        float popupSizeX = ScreenHelper.GetScreenWorldWidth() - GlobalGameObjects.ResourceDisplay.GetResourceDisplayWidth() - shopExtentX;

        // Create close button
        ResourceDisplay.ResourceGraphics gfx = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(Resource.Gem);
        // The close button runs backbuttonCallback, which now holds CallbackSuccess, and then
        // ClosePopup, which also runs mCancelCallback on the first close. Both callbacks therefore
        // fire on this path.
        GameObject cancelButton = CreateCloseButton(gfx.close, delegate {
            if (popup.CanProcessInputs()) {
                if (popup.backbuttonCallback != null)
                    popup.backbuttonCallback();
                popup.ClosePopup();
            }
            return;
        }, popup.transform, gfx.buttonColor);

        // Setup shop
        ResourceShopLayout resourceShopLayout = rootContent.GetComponent<ResourceShopLayout>();
        resourceShopLayout.Initialize(new ResourceShopLayout.ResourceShopLayoutData(root.transform.position, new Vector3(popupSizeX, ScreenHelper.GetScreenWorldHeight(true), 0), popup, cancelButton, Resource.Gem));

        // prefab stuffs
        rootContent.transform.localScale = Constant.Vector3.one * Config.GetAvailableScreenHeight(true);

        // log that we opened the popup.
        GoogleAnalyticsHandler.LogView("GEM_TEASER_POPUP");

        return popup;
    }

    public override void ClosePopup() {
        // The cancel callback fires once, on the first close.
        bool firstClose = !mClosed;
        // The flag is read before RemovePopup runs, so it shows the state from before this call.
        RemovePopup(gameObject);
        if (firstClose && mCancelCallback != null)
            mCancelCallback();
    }
}
