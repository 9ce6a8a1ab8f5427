/*
 * Builds a resource shop popup frame on top of FlexGridLayout. When initialised with
 * ResourceShopLayoutData, it stores the resource, adopts the given popup, derives a border size
 * and centres the popup on this layout. It then draws a two-layer background, places the back
 * button and adds a localised title. Each module that is a ResourceShopModule is handed the stored
 * resource, so the shop's entries share one resource.
 */
using UnityEngine;

public class ResourceShopLayout : FlexGridLayout 
{
	#region Members
	public Sprite closeStretchBox;
	public Material TitleMaterial;	//!< For title rendering styling
	public Color textColor;
	public Color outlineColor;
	/// <summary>
	/// Height limit for the title in local units; CreateTitle also uses it to place the title above
	/// the content.
	/// </summary>
	public float maxTextHeight;
	/// <summary>
	/// Only the y component is read, as an extra vertical shift of the title.
	/// </summary>
	public Vector2 textOffset;
	
	/// <summary>
	/// Set from the layout data in InternalInit; it picks the title, the background tint and the
	/// resource handed to each ResourceShopModule.
	/// </summary>
	private Resource mResourceType;
	
	/// <summary>
	/// Language key for the title; only an exactly empty value falls back to the resource's own
	/// popupTitle key.
	/// </summary>
	[SerializeField]
	string customTitle;
	#endregion	
	#region Methodes
	protected override void InternalInit(FlexGridLayoutData data)
	{
		// Runs first because CreateBackground and CreateTitle size and place everything from
		// mLayoutSize.
		CalculateSize();
		
		//Check if passed data is a ResourceShopLayoutData object
		ResourceShopLayoutData resourceShopLayoutData = data as ResourceShopLayoutData;
		// Any other data type leaves resource, popup and border unchanged and builds no background
		// or title.
		if(resourceShopLayoutData != null)
		{
			// Resource this shopEntry contains
			mResourceType = resourceShopLayoutData.resourceType;
			
			//Set parent popup
			popup = resourceShopLayoutData.popup;
			
			//Calculate border-size depending on collider size
			borderSize = resourceShopLayoutData.size.y / Config.GetAvailableScreenHeight() / 7f * 0.8f;
			
			//Set popup center accordingly
			popup.transform.position = new Vector3(transform.position.x, transform.position.y, -1.5f);
			
			CreateBackground(resourceShopLayoutData.backButton, resourceShopLayoutData.resourceType);
			CreateTitle();
		}
	}
	
	protected override void InitModule(FlexGridModule module)
	{
		// The base setup runs before the resource is assigned; modules receive whatever
		// mResourceType holds at this point.
		base.InitModule(module);
		
		// Pass resource this module should contain to the modules, so they know
		if(module != null && module is ResourceShopModule)
		{
			(module as ResourceShopModule).ResourceType = mResourceType;
		}
	}
	
	void CreateBackground(GameObject backButton, Resource resourceType)
	{
		// One material copy is shared by both boxes, so changes to it affect both layers.
		Material mat = new Material(BackgroundMaterial);
		ResourceDisplay.ResourceGraphics col = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(resourceType);
		
		// Untinted back layer; the half-size offset centres the box on this transform.
		StretchBox box = new StretchBox(mLayoutSize.x, mLayoutSize.y, borderSize, StretchBoxBackground, mat); 
		box.gameObject.transform.parent = transform;
		box.gameObject.transform.localPosition = new Vector3(-mLayoutSize.x / 2, -mLayoutSize.y / 2, 0);
		box.gameObject.layer = gameObject.layer;
		
		// Front frame 0.05 closer to the camera, tinted with the resource's popupColor.
		box = new StretchBox(mLayoutSize.x, mLayoutSize.y, borderSize, this.StretchBox, mat); 
		box.gameObject.transform.parent = transform;
		box.gameObject.transform.localPosition = new Vector3(-mLayoutSize.x / 2, -mLayoutSize.y / 2, -0.05f);
		box.gameObject.layer = gameObject.layer;		
		box.SetColor(col.popupColor);
		
		backButton.transform.parent = this.transform;
		// Puts the back button in the top-right corner, inset by a sixth of the border and in
		// front of both boxes at z -0.1.
		backButton.transform.localPosition = new Vector3(mLayoutSize.x/2f - this.borderSize/6f, mLayoutSize.y/2f - this.borderSize/6f, -0.1f);
		backButton.transform.localScale = Constant.Vector3.one * borderSize;
	}
	
	void CreateTitle()
	{
		string titleText;
		if(string.Empty == customTitle)
		{
			titleText = galrerel.Language.Get(GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(mResourceType).popupTitle);
		} else
		{
			titleText = galrerel.Language.Get(customTitle);
		}
		
		GameObject title = new GameObject("Title");
		title.transform.parent = transform;
		title.layer = LayerID.UI;

		CCText text = title.AddComponent<CCText>();
		text.Text = titleText;
		text.Alignment = CCText.AlignmentMode.Center;
		text.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		text.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		text.Color = textColor;
		BitmapManager.SetupMaterial(text, TitleMaterial, false);
		text.WordWrap = true;
		text.mesh.RecalculateBounds();
		
		// Fits the title into 60% of the layout width and into maxTextHeight, taking the smaller
		// factor; e.g. width 10 over mesh width 4 gives 1.5, height 0.5 over mesh height 0.5 gives
		// 1, so the scale is 1.
		float scale = Mathf.Min(mLayoutSize.x * 0.6f / text.mesh.bounds.size.x, maxTextHeight / text.mesh.bounds.size.y);
		
		title.transform.localScale = Constant.Vector3.one * scale;
		// Top edge minus the top padding, raised by half of maxTextHeight so the text is centred
		// in that band.
		title.transform.localPosition = new Vector3(0, mLayoutSize.y * 0.5f - padding.top + maxTextHeight * 0.5f + textOffset.y, -0.1f);

		// A coloured background copy 0.01 down, then a shadow copy 0.02 down and pushed 0.01 back
		// in z.
		Helper.CreateTextShadow (title, TextBackgroundBig, new Vector2(0, -0.01f), 0f, new Color(0.133f, 0.314f, 0.455f, 1f));
		GameObject textShadow = Helper.CreateTextShadow (title, TextShadowBig, new Vector2(0, -0.02f), -0.1f);
		textShadow.transform.Translate (0f, 0f, 0.01f);
	}
	#endregion
	#region Data Helper Classed
	/// <summary>
	/// Carries the popup, back button and resource into InternalInit in addition to the base centre
	/// and size.
	/// </summary>
	public class ResourceShopLayoutData : FlexGridLayoutData
	{
		public Popup popup {get; private set;}
		public GameObject backButton {get; private set;}
		public Resource resourceType {get; private set;}
		
		public ResourceShopLayoutData(Vector3 _center, Vector3 _size, Popup _popup, GameObject _backButton, Resource _resourceType) 
			: base(_center, _size)
		{
			this.popup = _popup;
			this.backButton = _backButton;
			this.resourceType = _resourceType;
		}
	}
	#endregion
}
