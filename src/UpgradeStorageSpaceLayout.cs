/*
 * Builds a popup, anchored to a resource pickup in the world, that reports a full resource storage
 * and hosts shop modules for that resource. InternalInit reads the typed layout data, builds a
 * two-layer tinted background with the back button and a title, and shows all resource counters.
 * It then starts a coroutine that keeps the popup beside the pickup each frame until the pickup is
 * collected or destroyed, and then closes the popup. OnDestroy releases the counters again unless
 * the application is quitting or a scene is loading.
 */
using System.Collections;
using UnityEngine;

public class UpgradeStorageSpaceLayout : FlexGridLayout
{
    public Sprite closeStretchBox;
    public Material TitleMaterial;
    public Color textColor;
    public Color outlineColor;
    public float maxTextHeight;
    public Vector2 textOffset;
    
    /// <summary>
    /// Set at the end of CreateBackground; GetLockedPosition uses it for the horizontal offset and
    /// the vertical clamp.
    /// </summary>
    private Vector2 contentSize = Constant.Vector2.zero;
    private Resource mResourceType;
    private Camera worldCam;
    private Camera uiCam;

    public class UpgradeStorageSpaceLayoutData : FlexGridLayoutData
    {
        public UpgradeStorageSpaceLayoutData(Vector3 _center, Vector3 _size, Popup _popup, GameObject _backButton, Resource _resourceType, ResourceInputHandler _resourceInputHandler) : base(_center, _size)
        {
            popup = _popup;
            backButton = _backButton;
            resourceType = _resourceType;
            resourceInputHandler = _resourceInputHandler;
        }
        
        public Popup popup { get; private set; }
        public GameObject backButton { get; private set; }
        public Resource resourceType { get; private set; }
        public ResourceInputHandler resourceInputHandler { get; private set; }
    }
    
    protected override void InternalInit(FlexGridLayoutData data)
    {
        UpgradeStorageSpaceLayoutData tData = data as UpgradeStorageSpaceLayoutData;
        // Data of any other type is ignored, and the layout is left unbuilt.
        if (tData != null)
        {
            worldCam = GlobalGameObjects.CameraController.GetComponent<Camera>();
            uiCam = GlobalGameObjects.UICamera;
            mResourceType = tData.resourceType;
            popup = tData.popup;
            // The border scales with the layout's share of the screen height; a height of 7 on a
            // 10-unit screen gives 7/10/7*0.8 = 0.08.
            borderSize = tData.size.y/ Config.GetAvailableScreenHeight(true)/7 * 0.8f;
            // CreateBackground must run before the coroutine starts, because it sets contentSize,
            // which the locked position depends on.
            CreateBackground(tData.backButton, tData.resourceType);
            CreateTitle();
            StartCoroutine(LockToTransform(tData.resourceInputHandler));
            GlobalGameObjects.ResourceDisplay.ShowAllResources(true);
        }
    }

    protected virtual IEnumerator LockToTransform(ResourceInputHandler resourceInputHandler)
    {
        Transform trans = resourceInputHandler.transform;
        // Unity's null check on trans ends the loop if the pickup's object is destroyed; either
        // way out closes the popup.
        while (!resourceInputHandler.isCollected && trans != null)
        {
            transform.position = GetLockedPosition(resourceInputHandler);
            yield return null;
        }
        popup.ClosePopup();
        yield return null;
    }
    
    public Vector3 GetLockedPosition(ResourceInputHandler resourceInputHandler)
    {
        // Half the content width, multiplied by the popup's own x scale.
        Vector3 offsetPosition = Constant.Vector3.right * contentSize.x * 0.5f * transform.localScale.x;
        float groundHeight = ScreenHelper.GetScreenLowerLeftCorner().y;
        // The pickup's world position goes to a screen point through the world camera and back to
        // a world point through the UI camera, so the popup overlays the pickup on screen.
        Vector3 screenPos = worldCam.WorldToScreenPoint(resourceInputHandler.transform.position);
        Vector3 worldPos = uiCam.ScreenToWorldPoint(screenPos);
        // On the left half of the screen the popup shifts to the right of the pickup, otherwise to
        // its left, keeping it toward the centre.
        if (screenPos.x < Screen.width / 2)
            worldPos.x += offsetPosition.x;
        else
            worldPos.x -= offsetPosition.x;
        worldPos.y += offsetPosition.y;
        // Keeps the whole popup vertically on screen; with a content height of 2, a ground height
        // of -5 and a screen height of 10, y is clamped between -4 and 4.
        worldPos.y = Mathf.Clamp(worldPos.y, contentSize.y / 2 + groundHeight, ScreenHelper.GetScreenWorldHeight(true) - contentSize.y / 2 + groundHeight);
        worldPos.z = -2.5f;
        return worldPos;
    }

    protected override void InitModule(FlexGridModule module)
    {
        base.InitModule(module);
        // Shop modules receive the resource type captured in InternalInit.
        if (module != null && module is ResourceShopModule)
        {
            ((ResourceShopModule) module).ResourceType = mResourceType;
        }
    }

    private void CreateBackground(GameObject backButton, Resource resoruceType)
    {
        // A fresh copy of the background material, used by both stretch boxes.
        Material mat = new Material(BackgroundMaterial);
        ResourceDisplay.ResourceGraphics resourceGraphics = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(resoruceType);
        StretchBox background = new StretchBox(mLayoutSize.x, mLayoutSize.y, borderSize, StretchBoxBackground, mat);
        background.gameObject.transform.SetParent(transform, false);
        background.gameObject.transform.localPosition = new Vector3(-mLayoutSize.x * 0.5f, -mLayoutSize.y * 0.5f, 0);
        background.gameObject.layer = gameObject.layer;
        // The second box sits 0.05 in front of the first and is tinted with the resource's popup
        // colour.
        background = new StretchBox(mLayoutSize.x, mLayoutSize.y, borderSize, StretchBox, mat);
        background.gameObject.transform.SetParent(transform, false);
        background.gameObject.transform.localPosition = new Vector3(-mLayoutSize.x * 0.5f, -mLayoutSize.y * 0.5f, -0.05f);
        background.gameObject.layer = gameObject.layer;
        background.SetColor(resourceGraphics.popupColor);
        backButton.transform.parent = transform;
        // Places the back button at the top-right corner, inset by a sixth of the border and
        // scaled to the border size.
        backButton.transform.localPosition = new Vector3(mLayoutSize.x / 2 - borderSize / 6, mLayoutSize.y / 2 - borderSize / 6, -0.1f);
        backButton.transform.localScale = Constant.Vector3.one * borderSize;
        contentSize = new Vector2(mLayoutSize.x, mLayoutSize.y);
    }

    private void CreateTitle()
    {
        string textToShow = galrerel.Language.Get("T_MESSAGE_RESOURCE_STORAGE_FULL");
        GameObject go = new GameObject("Title");
        go.transform.parent = transform;
        go.layer = LayerID.UI;
        CCText titleText = go.AddComponent<CCText>();
        titleText.Width = 100; //it is limited by the flex grid layouts size. No need to set value here
        titleText.Text = textToShow;
        titleText.Alignment = CCText.AlignmentMode.Center;
        titleText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        titleText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        BitmapManager.SetupMaterial(titleText, TitleMaterial);
        titleText.Color = textColor;
        titleText.mesh.RecalculateBounds();

		//Downsizing/Upsizing  the text to a fixed size
        go.transform.localScale = Constant.Vector3.one * (maxTextHeight / titleText.mesh.bounds.size.y);
        // Sits above the top padding by half the text height plus a height-scaled offset, and 0.1
        // in front of the background.
        go.transform.localPosition = new Vector3(0, mLayoutSize.y * 0.5f - padding.top * 0.95f + maxTextHeight * 0.5f + textOffset.y * HeightPercentage, -0.1f);
		
		Popup.FitTextBoxInSpace(titleText, 0.98f, 0.18f, 0.1f);
		Helper.CreateTextShadow(go, TextBackgroundBig, new Vector2(-0f, -0.01f), 0, new Color(0.133f, 0.314f, 0.455f, 1));
		// A second shadow is placed 0.02 lower and pushed 0.01 further back.
		GameObject shadow = Helper.CreateTextShadow(go.gameObject, TextShadowBig, new Vector2(-0.0f, -0.02f), -0.1f);
		shadow.transform.Translate(0.0f, 0.0f, 0.01f);
    }

	private void OnDestroy()
	{
		// Pairs with ShowAllResources in InternalInit; the release is skipped while quitting or
		// loading a scene.
		if (Config.applicationHasQuit == false && SceneManager.isLoadingScene == false) {
			GlobalGameObjects.ResourceDisplay.ReleaseAllResources ();
		}
	}
}
