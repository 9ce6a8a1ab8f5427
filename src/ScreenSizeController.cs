using UnityEngine;

/// <summary>
/// ScreenSizeController recalculates the camera rect and size whenever the layout or the ads change, to fit the appropriate layout. 
/// It should assigned to the front camera. For the tv mode it assigned to the front camera temporary.
/// </summary>
public class ScreenSizeController : MonoBehaviour
{
    private Camera mCamera;

    /// <summary>
    /// The size of the border of the TVcamera. The camera ist always a
    /// so('requested tv-size') x 'requested tv-size' square plus two black borders.
    /// </summary>
    public float tvLayoutBorder;

    private static Camera mBannerCamera = null;

    protected virtual void Awake() {
        Config.OnAdsDisabled += OnAdsDisabled;
        Config.OnAdsEnabled += OnAdsEnabled;
        Config.OnLayoutChanged += OnLayoutChanged;

        mCamera = GetComponent<Camera>();

        // Starts with the banner hidden; the ads events resize the camera later.
        CheckForResize(true);
    }

    /// <summary>
    /// Checks for a change in the layout and resizes the camera and everything else
    /// </summary>
    /// <param name="hide">If set to <c>true</c> hide the Banner.</param>
    public void CheckForResize(bool hide = false) {
        // height is in pixels; newHeight is the fraction of the screen left for this camera, e.g.
        // a 100 px banner on 1000 px gives 0.9.
        float height = hide ? 0f : Config.GetAdHeight(true);
        Rect cameraRect = mCamera.rect;
        float newHeight = (Screen.height - height) / Screen.height;
        // Computed before the UI camera override, so the banner camera still gets the real banner
        // share.
        float bannerHeight = 1f - newHeight;

        if (height > 0.001f && CompareTag("UI_Camera")) {
            //if banner exists and this is the camera containing the banner -> needs to be full height
            newHeight = 1f;
        }

        // The rect and banner camera are only touched when the height fraction actually changes.
        if (mCamera.rect.height != newHeight) {
            cameraRect.width = 1f;
            cameraRect.height = newHeight;
            cameraRect.x = 0f;
            cameraRect.y = 0f;

            mCamera.rect = cameraRect;

            UpdateBannerCamera(bannerHeight);
        }

        float newSize = GetTargetOrthographicSize(Config.IsTvLayout());

        if (mCamera.orthographicSize != newSize) {
            mCamera.orthographicSize = newSize;
        }

        // Runs on every call, even when neither rect nor size changed.
        ScreenHelper.Recalculate();
    }

    public float GetTargetOrthographicSize(bool tvLayout) {
        // The TV layout widens the view by the border on top of the base size of 1.
        return tvLayout ? 1f + tvLayoutBorder : 1f;
    }

    /// <summary>
    /// Updates the Camera that is used to fill the void from a banner ad. Making a camera that always has the same color
    /// as the bottom of the screen in the level/pause scene. And only dummy objects in its projection to save c-power for the rendering
    /// of black. // Hint: we could use a quad instead of a camera, but we need a camera for the render to texture function
    /// </summary>
    /// <param name="bannerHeight">Banner height.</param>
    public void UpdateBannerCamera(float bannerHeight) {
        //make sure the banner camera exists, or nor if the banner is not displayed
        if (bannerHeight < 0.001f) {
            // Shared static camera: any controller with no banner destroys it for all of them.
            if (mBannerCamera != null) {
                Destroy(mBannerCamera.gameObject);
            }
            return;//no need to change anything
        }

        //set size and move to 1, like the main camera (out of view)
        Rect r = new Rect();
        r.x = 0f;
        // Anchored to the top of the viewport, where y runs from 0 at the bottom to 1 at the top.
        r.y = 1f - bannerHeight;
        r.width = 1f;
        r.height = bannerHeight;

        if (mBannerCamera == null) {
            GameObject cameraHolder = new GameObject("BannerCamera");

            mBannerCamera = cameraHolder.AddComponent<Camera>();
            mBannerCamera.clearFlags = CameraClearFlags.SolidColor;
            mBannerCamera.backgroundColor = Constant.Color.black;
            // Culling mask 0 renders no objects, so only the solid clear colour shows.
            mBannerCamera.cullingMask = 0; // Nothing! It will always have the right color, cause its static
            mBannerCamera.depth = 2; //above skybox and particle cam its own depth, that should hide everything
        }

        mBannerCamera.rect = r;
    }

    private void OnAdsDisabled() {
        CheckForResize(true);
    }

    private void OnAdsEnabled() {
        CheckForResize(false);
    }

    private void OnLayoutChanged() {
        CheckForResize();
    }

    /// <summary>
    /// Static Config events would otherwise keep calling into this destroyed component.
    /// </summary>
    void OnDestroy() {
        Config.OnAdsDisabled -= OnAdsDisabled;
        Config.OnAdsEnabled -= OnAdsEnabled;
        Config.OnLayoutChanged -= OnLayoutChanged;
    }
}
