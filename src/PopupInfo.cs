/*
 * Builds and runs a modal information popup with a headline, a scrollable text box, a close button
 * and a privacy-policy button. Create sets several static fields before it calls the static
 * builders, and the builders read them: densityScale and isMainmenu size the text, mPopup supplies
 * the scrollbar callback, and mScrollModule, textCarrier and mCustomInputPreventer are read back
 * afterwards. Because this state is static, creating a second popup overwrites what the first one
 * stored. At runtime, Update gives the text shader the popup's current transform. ClosePopup stops
 * scrolling, runs the cancel callback and removes the popup.
 */
using UnityEngine;
using System;

public class PopupInfo : Popup {
	
	protected Vector3 mScreenOffset = Constant.Vector3.zero;

	Action 	mCloseCallback;

	Vector3 screenPosition;
	PopupInputhandler 	mInputHandler;

	static PopupInfo	mPopup;
	static GameObject 	textCarrier;
	static ScrollAreaModule
						mScrollModule;

	Vector2 mSize;
	static float densityScale;
	static Transform shaderBackground;
	static Renderer mCustomInputPreventer;
	Material mTextMaterial;

	static bool 		isMainmenu = false;

	/// <summary>
	/// Steps must stay in this order: mPopup must be assigned before CreateTextBox, because
	/// CreateScrollbar binds to mPopup.ForceScroll. The root scale must be set before the scroll
	/// default position is read from textCarrier.
	/// </summary>
	public static Popup Create( PopupQueue.PopupInfoParameters param )
	{
		// mPauseGame records the same flag further down, so the popup knows it stopped time.
		if( param.ShouldPause )
			Popup.StopTimeScale();

		// The popup anchors on the target when one is given, and otherwise on the centre of the UI
		// camera's view. GetPositionForRootObject hands this value back.
		Vector3 anchorPosition = param.Target != null ? param.Target.transform.position : GlobalGameObjects.UICamera.ViewportToWorldPoint( new Vector3( 0.5f, 0.5f, 0.0f ) );
		Vector2 popupSize   = new Vector2( 2.6f, 2.0f );
		float headlineOffset = popupSize.y * 0.09f;

		densityScale 	  = ScreenData.densityScale;
		isMainmenu = ( GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu );
		// In the menu the popup scales by density only. Elsewhere density is multiplied by the
		// available screen height, and CreateTextBox repeats the same factor when it measures
		// overflow.
		float initHeadlineScale = isMainmenu
			? ( densityScale )
			: ( Config.GetAvailableScreenHeight( true ) * densityScale );
		// The unit is the world-space y of the top-right screen corner divided by 63, so it
		// follows camera size. If that y is 6.3, iWidth is 0.1, and this value is used as the
		// border and as the close-button scale.
		float iWidth		  = GlobalGameObjects.UICamera.ScreenToWorldPoint( new Vector3( Screen.width, Screen.height, 0.0f ) ).y / 63.0f;

		int layer = LayerID.UI;

		GameObject	mPopup_Info 	 = CreateBackgroundWithHeadline( popupSize, param.Headline, iWidth, headlineOffset );
		mPopup_Info.layer = layer;
		mPopup      = mPopup_Info.AddComponent<PopupInfo>();
		mPopup.screenPosition = anchorPosition;
		mPopup.mPauseGame 	 = param.ShouldPause;
		mPopup.mBlockInputs  = true;
		// The caller's close callback is added to mCancelCallback, which ClosePopup invokes.
		mPopup.mCancelCallback += param.CallbackClose;
		mPopup.mTextMaterial 	= BitmapManager.GetMaterial( PopupConfiguration.InfoText() );

		float closeScale = iWidth;
		GameObject		quicksettings_Close = CreateCloseButton( PopupConfiguration.CloseButtonYellow(), mPopup.ClosePopup, mPopup.transform, new Color32( 206, 194, 0, 255 ) );
		// The close button sits at the top-right corner of the unscaled popup, inset by iWidth/6
		// on each axis.
		quicksettings_Close.transform.localPosition = new Vector3( popupSize.x - iWidth / 6.0f, popupSize.y - iWidth / 6.0f, -0.05f );
		quicksettings_Close.transform.localScale = Constant.Vector3.one * closeScale;

		Vector2 buttonSize = new Vector2( 1.75f, 0.175f );
		GameObject		quicksettings_Button = CreateTextButton( buttonSize );
		quicksettings_Button.transform.parent = mPopup_Info.transform;
		// The privacy button is centred horizontally at 11.25% of the popup height. Its z of -1
		// puts it in front of the backgrounds.
		quicksettings_Button.transform.localPosition = new Vector3( 0.5f * popupSize.x, popupSize.y * 0.1125f, -1.0f );

		Vector3 pos = Constant.Vector3.zero;

		if( isMainmenu )
		{
			pos = GlobalGameObjects.UICamera.ScreenToWorldPoint( new Vector3( Screen.width * 0.5f, Screen.height * 0.5f, 1.0f ) );
		}
		else
		{
			pos = GlobalGameObjects.UICamera.ScreenToWorldPoint( new Vector3( Screen.width * 0.5f, ( Screen.height - Config.GetAdHeight( true ) ) * 0.5f, 1.0f ) );
		}


		// The root's content spans 0..size from its origin, so the origin is shifted back by half
		// the scaled size. With size 2.6 x 2.0 and a scale of 1, pos moves left 1.3 and down 1.0,
		// which centres the popup on pos.
		pos.x -= ( popupSize.x * 0.5f ) * initHeadlineScale;
		pos.y -= ( popupSize.y * 0.5f ) * initHeadlineScale;
		mPopup_Info.transform.position = pos;

		CreateTextBox( mPopup_Info, new Vector2( popupSize.x, popupSize.y - 0.2f ), iWidth, param.Text );

		// This scale is applied after CreateTextBox. Its renderer bounds were measured unscaled,
		// so contentDifference multiplies in the same factor by hand.
		mPopup_Info.transform.localScale = Constant.Vector3.one * initHeadlineScale;

		// set root layer to all children

		Transform[] transforms = mPopup_Info.GetComponentsInChildren<Transform>();
		// GetComponentsInChildren includes the root and every nested object, so all of them end up
		// on the UI layer.
		for( int i = 0; i < transforms.Length; i ++ )
		{
			transforms[i].gameObject.layer = layer;
		}

		// The text carrier is read after the root scale is set, so its world position already
		// reflects that scale.
		mScrollModule.SetDefaultPosition( new Vector3( textCarrier.transform.position.x, textCarrier.transform.position.y, -1.6f ) );

		// This renderer comes from the back background box created in
		// CreateBackgroundWithHeadline.
		mPopup.customInputPreventer = mCustomInputPreventer;
		GoogleAnalyticsHandler.LogView( "INFO_POPUP" );

		return mPopup;
	}

	static GameObject CreateBackgroundWithHeadline( Vector2 size, string headline, float border, float headlineOffset )
	{
		GameObject iPopupRoot = new GameObject( "Popup_Info" );

		// headline
		{
			Vector2 iHeadlineSize = PopupConfiguration.InfoHeadlineSize();
			GameObject iHeadline = Popup.CreateHeadline(	iHeadlineSize, headline,PopupConfiguration.InfoIcon(), new Vector4( 0.8078431f, 0.7607843f, 0.0f, 1.0f ),
															FONT_SIZE_TEXT );
			iHeadline.transform.parent = iPopupRoot.transform;
			// The headline is centred horizontally and placed its own height plus 15% of the
			// border below the top edge.
			iHeadline.transform.localPosition  = new Vector3( size.x * 0.5f, size.y - iHeadlineSize.y - ( border * 0.15f ), -0.075f );
			iHeadline.layer = iPopupRoot.gameObject.layer;
		}

		// background
		{
			StretchBox	popupBackground = new StretchBox( size.x, size.y, border, PopupConfiguration.SettingsBackgroundBack(), PopupConfiguration.PopupBackgroundMaterial(), false );
			// The back box's renderer is kept statically so Create can hand it to the popup as its
			// input preventer.
			mCustomInputPreventer = popupBackground.gameObject.GetComponent<Renderer>();
			popupBackground.gameObject.transform.parent = iPopupRoot.transform;
			popupBackground.gameObject.layer = iPopupRoot.gameObject.layer;
		}
		{
			StretchBox	popupBackgroundFront = new StretchBox( size.x, size.y, border, PopupConfiguration.SettingsBackgroundFront(), PopupConfiguration.PopupBackgroundMaterial(), false );
			popupBackgroundFront.gameObject.transform.parent = iPopupRoot.transform;
			// The front box sits at z -0.02, just in front of the back box, so the two layer into
			// one frame.
			popupBackgroundFront.gameObject.transform.localPosition = new Vector3( 0.0f, 0.0f, -0.02f );
			popupBackgroundFront.gameObject.layer = iPopupRoot.gameObject.layer;
			popupBackgroundFront.SetColor( new Color( 0.94117647058823529411764705882353f, 0.93333333333333333333333333333333f, 0.74509803921568627450980392156863f, 1.0f ) );
		}

		return iPopupRoot;
	}

	/// <summary>
	/// Builds the text background, the scrolling text and the scrollbar. It leaves mScrollModule
	/// initialised but paused, and sets shaderBackground, textCarrier and mScrollModule as static
	/// state.
	/// </summary>
	static GameObject CreateTextBox( GameObject parent, Vector2 size, float border, string text )
	{
		float keyArtTextOffset = 0.15f;

		GameObject iAchievementTextBox = new GameObject( "TextBox" );
		iAchievementTextBox.transform.parent = parent.transform;
		iAchievementTextBox.transform.localPosition  = Vector3.zero;

		StretchBox iTextBackground = new StretchBox( size.x * 0.8f, size.y * 0.65f, border * FONT_SIZE_TEXT, PopupConfiguration.SettingsSliderBackground(), PopupConfiguration.PopupBackgroundMaterial(), true );
		shaderBackground = iTextBackground.gameObject.transform;
		shaderBackground.parent = iAchievementTextBox.transform;
		iTextBackground.gameObject.transform.localPosition = new Vector3( FONT_SIZE_TEXT * size.x, size.y * 0.13f + keyArtTextOffset, -0.05f );
		iTextBackground.SetColor( new Color( 0.99607843137254901960784313725490f, 0.99607843137254901960784313725490f, 0.85490196078431372549019607843137f, 1.0f ) );
		// The collider lets the text background receive input, and the scroll module and input
		// handler are attached to that same object.
		iTextBackground.gameObject.AddComponent<BoxCollider>();

		ModularInputHandler iExclusiveInputHandler = iTextBackground.gameObject.AddComponent<ModularInputHandler>();

		mScrollModule = iTextBackground.gameObject.AddComponent<ScrollAreaModule>();

		textCarrier = Popup.CreateScrollbarText( iTextBackground, border * 0.05f, text, isMainmenu, iExclusiveInputHandler, PopupConfiguration.InfoText() );
		textCarrier.transform.parent = iAchievementTextBox.transform;
		// The text starts at the top-left of the background, inset by border * 0.05 on both axes.
		// Its top edge is the background's y plus its height.
		textCarrier.transform.localPosition  = new Vector3(
			iTextBackground.gameObject.transform.localPosition.x + ( border * 0.05f ), 
			iTextBackground.gameObject.transform.localPosition.y + ( iTextBackground.height ) - ( border * 0.05f ),
			-0.1f );
		
		CCText textMesh = textCarrier.GetComponentInChildren<CCText>();
		textMesh.WordWrap = false;
		textMesh.WordWrap = true;
		textMesh.mesh.RecalculateBounds();

		float highestTextPosition 	= 0.0f;
		for( int i = 0; i < textCarrier.transform.childCount; i ++ )
		{
			// The tallest child renderer's height is taken as the text height. The value starts at
			// 0, so a carrier with no children measures 0.
			highestTextPosition = Mathf.Max( highestTextPosition, textCarrier.transform.GetChild( i ).GetComponent<MeshRenderer>().bounds.size.y );
		}

		// Overflow is the text height minus the background height, plus a border term converted
		// into bounds units by bounds height / box height. The result is then multiplied by the
		// popup scale. Example: text 3.0, background 1.0, border term 0.1, scale 1 gives 2.1. Text
		// shorter than the box gives a negative value.
		float contentDifference = ( highestTextPosition - iTextBackground.gameObject.transform.GetComponent<MeshRenderer>().bounds.size.y + ( border * FONT_SIZE_TEXT * ( iTextBackground.gameObject.transform.GetComponent<MeshRenderer>().bounds.size.y / iTextBackground.height ) ) ) * densityScale * ( isMainmenu ? 1.0f : Config.GetAvailableScreenHeight( true ) );

		GameObject	iScrollbar = CreateScrollbar( new Vector2( 0.06f, 0.65f * size.y ), contentDifference, border * 0.125f );
		iScrollbar.transform.parent = iAchievementTextBox.transform;
		// The scrollbar is placed just right of the text background, 0.2 border widths out minus
		// 0.03, aligned with the background's bottom.
		iScrollbar.transform.localPosition = new Vector3( iTextBackground.gameObject.transform.localPosition.x + iTextBackground.width + ( 0.2f * border) - 0.03f, iTextBackground.gameObject.transform.localPosition.y, -0.1f ) ;


		mScrollModule.Init( textCarrier.transform, ScrollAreaModule.ScrollDirection.kScrollVertical, 0.5f, contentDifference, iScrollbar, false );
		// Scrolling is initialised and then paused immediately. ClosePopup pauses it again before
		// removal.
		mScrollModule.PauseUpdate( true );

		return iAchievementTextBox;
	}

	/// <summary>
	/// The button root sits at the button's centre, and both boxes are offset by minus half the
	/// size, so the visuals and the collider are centred on it. Both boxes use one new material
	/// created here.
	/// </summary>
	static GameObject CreateTextButton( Vector2 buttonSize )
	{
		Material iCoachButtonMaterial = new Material( PopupConfiguration.PopupBackgroundMaterial() );

		GameObject	iButton = new GameObject( "Button" );
		iButton.transform.localPosition = new Vector3( buttonSize.x * 0.5f, buttonSize.y * 0.5f, 0.0f );

		StretchBox rate_Background = new StretchBox( buttonSize.x, buttonSize.y, 0.175f, PopupConfiguration.PrivacyPolicyButtonBack(), iCoachButtonMaterial, false );
		rate_Background.gameObject.transform.parent = iButton.transform;
		rate_Background.gameObject.transform.localPosition = new Vector3( -buttonSize.x * 0.5f, -buttonSize.y * 0.5f, 0.0f );

		rate_Background = new StretchBox( buttonSize.x, buttonSize.y, 0.175f, PopupConfiguration.PrivacyPolicyButtonFront(), iCoachButtonMaterial, false );
		rate_Background.gameObject.transform.parent = iButton.transform;
		rate_Background.gameObject.transform.localPosition = new Vector3( -buttonSize.x * 0.5f, -buttonSize.y * 0.5f, -0.05f );
		rate_Background.SetColor( new Color( 0.77254901960784313725490196078431f, 0.82352941176470588235294117647059f, 1.0f, 1.0f ) );

		GameObject	iLabel = new GameObject( "Label" );
		iLabel.transform.parent = rate_Background.gameObject.transform;
		iLabel.transform.localPosition = new Vector3( buttonSize.x * 0.5f, buttonSize.y * 0.5f, -0.1f );

		String hint = galrerel.Language.Get( "T_INFO_PRIVACY_POLICY" );
		CCText iLabelMesh = Helper.CreateText( iLabel, PopupConfiguration.PrivacyPolicyTextMaterial(), hint );
		
		Popup.FitTextBoxInSpace( iLabelMesh, buttonSize.x * 0.75f, buttonSize.y * 0.75f, 1.0f );

		Helper.CreateTextShadow( iLabel, PopupConfiguration.TextShadowSmall(), new Vector2( 0.0f, -0.01f ), 0.0f );

		// input handling
		BoxCollider boxCollider = iButton.AddComponent<BoxCollider>();
		boxCollider.size = new Vector3( buttonSize.x, buttonSize.y, 0.2f );
		boxCollider.center = new Vector3( 0.0f, 0.0f, -0.2f );

		ModularInputHandler exclusiveInputHandler = iButton.AddComponent<ModularInputHandler>();
		// The button uses the same priority as the scrollbar input, 12000.
		exclusiveInputHandler.SetPriority( 12000.0f );
		ButtonInputHandler buttonInputHandler = iButton.AddComponent<ButtonInputHandler>();
		buttonInputHandler.OnInputEnd += ShowPrivacyPolicy;

		return iButton;
	}

	static void ShowPrivacyPolicy()
	{
		galrerel.Framework.OpenURL("http://play.publisher.example/privacy");
	}


	#region Create Methods

	/// <summary>
	/// This method reads the static mPopup, so it fails unless Create has already assigned it.
	/// </summary>
	public static GameObject CreateScrollbar( Vector2 size, float textLength, float border )
	{
		GameObject iScrollbarObject 		= new GameObject( "Scrollbar" );
		Scrollbar iScrollbar 		= iScrollbarObject.AddComponent<Scrollbar>();

		Vector4 BackColor = new Vector4( 0.76862745098039215686274509803922f, 0.76862745098039215686274509803922f, 0.56078431372549019607843137254902f, 1.0f );
		Vector4 FrontColor = new Vector4( 1.0f, 1.0f, 1.0f, 1.0f );

		iScrollbar.Init( size, textLength, 12000.0f, border,
		               PopupConfiguration.StatisticsScrollbarBack(), BackColor, PopupConfiguration.StatisticsScollbarFront(), FrontColor,
					   PopupConfiguration.SettingsProgressbarMaterial(),
		               mPopup.ForceScroll );

		return iScrollbarObject;
	}

	#endregion

	#region Move Methods / Events

	void Update()
	{
		// The text material receives the popup's current world-to-local matrix every frame, so the
		// shader follows any movement or scaling of the popup.
		mTextMaterial.SetMatrix(ShaderID.Matrix, transform.worldToLocalMatrix);
	}

	/// <summary>
	/// The scrollbar calls this method to move the text directly to a given position.
	/// </summary>
	public void ForceScroll( float value )
	{
		mScrollModule.ForcePosition( value );
	}

	protected override Vector3 GetPositionForRootObject()
	{
		return screenPosition;
	}

	public override void ClosePopup()
	{
		// Closing is ignored while the popup cannot accept input.
		if( CanProcessInputs() == false )
			return;

		mScrollModule.PauseUpdate( true );

		if( mCancelCallback != null )
			mCancelCallback();

		Popup.RemovePopup( gameObject );
	}
	
	protected override PopupInputhandler AddPopupInputhandler()
	{
		// An existing InfoInputHandler is reused, so repeated calls never add a second one.
		PopupInputhandler inputHandler = GetComponent<InfoInputHandler>();
		
		if( inputHandler == null )
		{
			inputHandler = gameObject.AddComponent<InfoInputHandler>();
		}
		
		mInputHandler = inputHandler;
		return mInputHandler;
	}
	
	#endregion
}
