/*
 * Builds a modal popup where the player turns cloud storage on or off, then applies the choice
 * when it closes. Create builds the background and headline, a toggle row and an OK button, keeps
 * the instance in a static field, then centres and scales the whole tree for the UI camera. The
 * toggle's callback, ToggleSwitch, writes Config.AllowCloudStorage at once and swaps the label
 * materials so the active side stands out. The OK button reaches ClosePopup through the static
 * instance, which runs the cancel callback, marks the popup as shown, synchronizes if storage is
 * allowed and removes the popup.
 */
using System;
using UnityEngine;

public class PopupCloudStorage : Popup
{
	private Action mCloseCallback;

	private Vector3 screenPosition;

	protected Vector3 mScreenOffset = Constant.Vector3.zero;

	/// <summary>
	/// Reset by every Create call; it picks both the scale and whether the ad height is left out
	/// when centring.
	/// </summary>
	private static bool isMainmenu = false;

	/// <summary>
	/// When true, the toggle starts in the allowed state whatever Config.AllowCloudStorage holds.
	/// </summary>
	private bool firstStart;

	private PopupInputhandler mInputHandler;

	private Toggle mToggle;

	/// <summary>
	/// Overwritten by each Create call; the OK button's callback reads it when pressed, so it acts
	/// on the most recently created popup.
	/// </summary>
	private static PopupCloudStorage mPopup;

	private CCText textBoxOff;

	private CCText textBoxOn;

	private static ButtonInputHandler.InputEndDelegate us;
	
	/// <summary>
	/// Builds the whole popup in local units of a 2 x 1.35 box, then scales it by scale and centres
	/// it on screen. Pauses time first when requested.
	/// </summary>
	public static Popup Create(PopupQueue.PopupCloudStorageParameters param)
	{
		if (param.ShouldPause)
		{
			StopTimeScale();
		}

		Vector2 popupSize = new Vector2(2f, 1.35f);
		float headlineOffset = popupSize.y * 0.09f;
		float scale = ScreenData.densityScale;
		isMainmenu = GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu;
		// Outside the menu the density scale is multiplied by the available screen height, so the
		// popup grows with the play area.
		if (!isMainmenu)
		{
			scale = Config.GetAvailableScreenHeight() * ScreenData.densityScale;
		}

		// Border width is the world-space height of the top screen edge divided by 36; a top edge
		// at 5 world units gives about 0.139.
		float border = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3((float)Screen.width, (float)Screen.height, 0f)).y / 36f;
		int uiLayer = LayerID.UI;
		string headline = param.Headline;
		GameObject popupRoot = CreateBackgroundWithHeadline(popupSize, headline, border, headlineOffset);
		popupRoot.layer = uiLayer;
		mPopup = popupRoot.AddComponent<PopupCloudStorage>();
		// Returned by GetPositionForRootObject.
		mPopup.screenPosition = param.Target.transform.position;
		mPopup.mPauseGame = param.ShouldPause;
		mPopup.mBlockInputs = true;
		// Added to, not replaced; ClosePopup invokes it before the popup is removed.
		mPopup.mCancelCallback += param.CallbackClose;
		// Must be set before CreateToggleBox, which reads it to choose the toggle's starting
		// state.
		mPopup.firstStart = param.firstStart;
		// Box is 1.6 x 0.30375 units; the toggle passed below is 0.5 x 0.151875.
		Vector2 boxSize = new Vector2(popupSize.x * 0.8f, popupSize.y * 0.225f);
		GameObject toggleBox = CreateToggleBox(boxSize, new Vector2(0.5f, boxSize.y * 0.5f), FONT_SIZE_TEXT, mPopup);
		toggleBox.transform.parent = popupRoot.transform;
		// x = (2 - 1.6) * 0.5 = 0.2 centres the row; y = (1.35 - 0.30375) * 0.65 ≈ 0.68 puts it in
		// the upper part of the popup.
		toggleBox.transform.localPosition = new Vector3((popupSize.x - boxSize.x) * 0.5f, (popupSize.y - boxSize.y) * 0.65f, -0.1f);
		GameObject descriptionObject = new GameObject("TextDescription");
		CCText description = descriptionObject.AddComponent<CCText>();
		description.transform.parent = popupRoot.transform;
		description.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		description.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		string descriptionText = galrerel.Language.Get("T_CLOUD_SETTINGS_TEXT");
		Popup.SetUpTextBox(description, descriptionText, PopupConfiguration.NotificationTextDescription(), false);
		Vector2 textSpace = new Vector2(popupSize.x * 0.8f, popupSize.y * 0.2f);
		// Description is fitted into 1.6 x 0.27 units.
		Popup.FitTextBoxInSpace(description, textSpace.x, textSpace.y, FONT_SIZE_TEXT);
		description.LineHeight = 1.075f;
		description.gameObject.transform.localPosition = new Vector3(popupSize.x * 0.5f, popupSize.y * 0.35f, -0.075f);
		GameObject okButton = new GameObject("Ok");
		okButton.transform.SetParent(popupRoot.transform);
		// The lambda reads the static mPopup at click time rather than a captured local.
		BasicButton.CreateButton("ok", PopupConfiguration.SocialRequestConfig().OkButton, () =>
		{
			mPopup.ClosePopup();
			return;
		}, okButton.transform, 12000f, true, FONT_SIZE_TEXT);
		okButton.transform.localScale = new Vector2(0.275f, 0.275f);
		// Near the right edge of the 2-unit width and low in the box, with a z further negative
		// than any other part.
		okButton.transform.localPosition = new Vector3(1.75f, 0.225f, -2f);
		Vector3 popupPosition = Constant.Vector3.zero;

		// In the menu the popup centres on the full screen; elsewhere on the area above the ad,
		// e.g. height 1920 with a 150-pixel ad gives y = 885.
		if (isMainmenu)
		{
			popupPosition = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3((float)Screen.width * 0.5f, (float)Screen.height * 0.5f, 1f));
		}
		else
		{
			popupPosition = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3((float)Screen.width * 0.5f, ((float)Screen.height - Config.GetAdHeight()) * 0.5f, 1f));
		}

		// Children sit at positive offsets from the root, so the root is its bottom-left corner;
		// shifting by half the scaled size centres it, e.g. scale 1.5 moves x by 1.5.
		popupPosition.x -= popupSize.x * 0.5f * scale;
		popupPosition.y -= popupSize.y * 0.5f * scale;
		popupRoot.transform.position = popupPosition;
		popupRoot.transform.localScale = Constant.Vector3.one * scale;
		// Covers the root and everything the helpers created, so the UI camera renders every part.
		Transform[] componentsInChildren = popupRoot.GetComponentsInChildren<Transform>();
		for(int c = 0; c < componentsInChildren.Length; c++)
		{
			Transform child = componentsInChildren[c];
			child.gameObject.layer = uiLayer;

		}
		GoogleAnalyticsHandler.LogView("CLOUD_STORAGE_POPUP");
		return mPopup;
	}

	private static GameObject CreateBackgroundWithHeadline(Vector2 size, string headline, float border, float headlineOffset)
	{
		GameObject background = new GameObject("Popup_CloudStorage");

		Vector2 headlineSize = PopupConfiguration.CloudStorageHeadlineSize();
		GameObject headlineObject = CreateHeadline(headlineSize, galrerel.Language.Get("T_CLOUD_SETTINGS_HEADLINE"), PopupConfiguration.CloudStorageIcon(),
			new Vector4(0.7607843f, 0.90588236f, 0.24313726f, 1f), FONT_SIZE_TEXT);
		headlineObject.transform.parent = background.transform;
		// The headline's origin sits its own height plus 0.15 border below the top edge.
		headlineObject.transform.localPosition = new Vector3(size.x * 0.5f, size.y - headlineSize.y - border * 0.15f, -0.075f);
		// The background still has its default layer here; Create's final loop assigns the UI
		// layer to all children later.
		headlineObject.layer = background.gameObject.layer;
		StretchBox backBox = new StretchBox(size.x, size.y, border, PopupConfiguration.CloudSaveBackgroundBack(), PopupConfiguration.PopupBackgroundMaterial());
		backBox.gameObject.transform.parent = background.transform;
		backBox.gameObject.layer = background.gameObject.layer;
		// Same size as the back box but 0.02 nearer in z and tinted, so it draws over it.
		StretchBox frontBox = new StretchBox(size.x, size.y, border, PopupConfiguration.CloudSaveBackgroundFront(), PopupConfiguration.PopupBackgroundMaterial());
		frontBox.gameObject.transform.parent = background.transform;
		frontBox.gameObject.transform.localPosition = new Vector3(0f, 0f, -0.02f);
		frontBox.gameObject.layer = background.gameObject.layer;
		frontBox.SetColor(new Color(0.9411765f, 0.93333334f, 0.74509805f, 1f));

		return background;
	}

	private static GameObject CreateToggleBox(Vector2 boxSize, Vector2 toggleSize, float border, PopupCloudStorage popup)
	{
		GameObject toggleBox = new GameObject("ToggleBox");
		StretchBox stretchBox = new StretchBox(boxSize.x, boxSize.y, border, PopupConfiguration.SettingsSliderBackground(), PopupConfiguration.PopupBackgroundMaterial(), true);
		stretchBox.gameObject.transform.parent = toggleBox.transform;
		stretchBox.SetColor(new Color(0.99607843f, 0.99607843f, 0.85490197f, 1f));

		// Material choice below follows this: the side that matches the state gets the toggled-on
		// material, as ToggleSwitch does later.
		bool allowStorage = popup.firstStart ? true : Config.AllowCloudStorage;
		Material offMaterial = allowStorage ? PopupConfiguration.TextToggledOff() : PopupConfiguration.TextToggledOn();
		GameObject textOff = new GameObject("TextOff");
		popup.textBoxOff = textOff.AddComponent<CCText>();
		popup.textBoxOff.transform.parent = toggleBox.transform;
		popup.textBoxOff.HorizontalAnchor = CCText.HorizontalAnchorMode.Right;
		popup.textBoxOff.VerticalAnchor = CCText.VerticalAnchorMode.Bottom;
		string labelText = galrerel.Language.Get("T_NOTIFICATION_OFF");
		popup.textBoxOff.Alignment = CCText.AlignmentMode.Right;
		popup.textBoxOff.Text = galrerel.Language.Get(labelText);
		BitmapManager.SetupMaterial(popup.textBoxOff, offMaterial);
		popup.textBoxOff.Color = Constant.Color.white;
		// Off label fits 0.512 x 0.151875 units; the On label below gets a lower 0.512 x 0.1002.
		Vector2 newSpace = new Vector2(boxSize.x * 0.32f, boxSize.y * 0.5f);
		Popup.FitTextBoxInSpace(popup.textBoxOff, newSpace.x, newSpace.y, FONT_SIZE_TEXT);
		popup.textBoxOff.LineHeight = 1.075f;

		Material onMaterial = allowStorage ? PopupConfiguration.TextToggledOn() : PopupConfiguration.TextToggledOff();
		GameObject textOn = new GameObject("TextOn");
		popup.textBoxOn = textOn.AddComponent<CCText>();
		popup.textBoxOn.transform.parent = toggleBox.transform;
		popup.textBoxOn.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
		popup.textBoxOn.VerticalAnchor = CCText.VerticalAnchorMode.Bottom;
		labelText = galrerel.Language.Get("T_NOTIFICATION_ON");
		popup.textBoxOn.Alignment = CCText.AlignmentMode.Left;
		popup.textBoxOn.Text = galrerel.Language.Get(labelText);
		BitmapManager.SetupMaterial(popup.textBoxOn, onMaterial);
		popup.textBoxOn.Color = Constant.Color.white;
		newSpace = new Vector2(boxSize.x * 0.32f, boxSize.y * 0.33f);
		Popup.FitTextBoxInSpace(popup.textBoxOn, newSpace.x, newSpace.y, FONT_SIZE_TEXT);
		popup.textBoxOn.LineHeight = 1.075f;

		// Both labels take the smaller of the two fitted scales so they show at the same text
		// size.
		var scaleY = Mathf.Min(textOn.transform.localScale.y, textOff.transform.localScale.y);
		textOn.transform.localScale = Constant.Vector3.one * scaleY;
		textOff.transform.localScale = Constant.Vector3.one * scaleY;

		// Off is right-anchored at 32.5% of the width and On left-anchored at 67.5%, leaving the
		// toggle between; y subtracts half a scaled line height to centre one line vertically.
		textOff.transform.localPosition = new Vector3(boxSize.x * 0.325f, boxSize.y * 0.5f - 0.5f * popup.textBoxOff.LineHeight * scaleY, -0.075f);
		textOn.transform.localPosition = new Vector3(boxSize.x * 0.675f, boxSize.y * 0.5f - 0.5f * popup.textBoxOn.LineHeight * scaleY, -0.075f);
		Vector4 normal = new Vector4(0.76862746f, 0.76862746f, 0.56078434f, 1f);
		Vector4 highlighted = new Vector4(0.43137255f, 0.62352943f, 0.7921569f, 1f);
		Vector4 selected = new Vector4(1f, 1f, 1f, 1f);

		GameObject toggleObject = new GameObject("Toggle");
		popup.mToggle = toggleObject.AddComponent<Toggle>();
		Sprite icon = allowStorage ? PopupConfiguration.CloudStorageOn() : PopupConfiguration.CloudStorageOff();
		// Positioned at x = 0.8 - 0.24 = 0.56, y ≈ 0.076 in the box, starting in allowStorage's
		// state and calling ToggleSwitch on change.
		popup.mToggle.Init(new Vector2(boxSize.x * 0.5f - boxSize.x * 0.15f, boxSize.y * 0.25f), toggleSize, 12000f, boxSize.y * FONT_SIZE_TEXT, PopupConfiguration.SettingsProgressbarBackground(), normal, PopupConfiguration.SettingsProgressbarBackground(), highlighted, PopupConfiguration.SettingsProgressbarThumb(), selected, icon, allowStorage, PopupConfiguration.SettingsProgressbarMaterial(), popup.ToggleSwitch);
		toggleObject.transform.localPosition = new Vector3(0f, 0f, -0.05f);
		// toggleBox still sits at the world origin here, so setting the position before parenting
		// gives the same local offset.
		toggleObject.transform.parent = toggleBox.transform;
		return toggleBox;
	}

	protected override Vector3 GetPositionForRootObject()
	{
		return screenPosition;
	}

	/// <summary>
	/// Builds a speech-bubble box with a fitted text; the text is placed from the top with the
	/// border measured in world units.
	/// </summary>
	protected static GameObject CreateBackgroundWithText(Vector2 size, string text, float borderDistance)
	{
		GameObject background = new GameObject("Popup_Notifications");

		float borderSize = PopupConfiguration.StretchBoxBorderSize();
		StretchBox stretchBox = new StretchBox(size.x, size.y, borderSize * size.x, PopupConfiguration.SpeechbubbleStretchbox(), PopupConfiguration.EnvironmentTitleMaterial(), true);
		stretchBox.gameObject.transform.parent = background.transform;

		GameObject textCarrier = new GameObject("TextboxCarrier");
		CCText textBox = textCarrier.AddComponent<CCText>();
		textBox.transform.parent = background.transform;
		textBox.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		textBox.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		SetUpTextBox(textBox, text, GlobalGameObjects.PopupProvider.materialText, false);
		textBox.LineHeight = 1f;

		// new Material copies the provider's speech-bubble material, so this text's renderer does
		// not share that instance.
		Material material = new Material(GlobalGameObjects.PopupProvider.materialSpeechBubble);
		textBox.GetComponent<Renderer>().material = material;
		Vector3 worldOrigin = GlobalGameObjects.UICamera.ScreenToWorldPoint(Constant.Vector3.zero);
		// Border height in world units is the y difference of two points a border-width of pixels
		// apart.
		Vector3 worldBorder = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(0f, borderSize * size.x, 0f));
		Popup.FitTextBoxInSpace(textBox, size.x * 0.8f, 0.4f * size.y, 0.15f);
		float borderHeight = worldBorder.y - worldOrigin.y;
		float textAreaHeight = size.y * 0.55f - borderHeight;
		// With size.y 1 and a border of 0.05, textAreaHeight is 0.5 and y = 1 - 0.25 - 0.05 = 0.7.
		textBox.gameObject.transform.localPosition = new Vector3(size.x / 2f, size.y - textAreaHeight * 0.5f - borderHeight, -0.1f);

		return background;
	}

	/// <summary>
	/// The setting changes as soon as the toggle moves, not when OK is pressed; ClosePopup reads
	/// the value then in force.
	/// </summary>
	public void ToggleSwitch(bool value)
	{
		if(value)
		{
			Config.AllowCloudStorage = true;
			textBoxOn.GetComponent<Renderer>().material = PopupConfiguration.TextToggledOn();
			textBoxOff.GetComponent<Renderer>().material = PopupConfiguration.TextToggledOff();

		}
		else
		{
			Config.AllowCloudStorage = false;
			textBoxOff.GetComponent<Renderer>().material = PopupConfiguration.TextToggledOn();
			textBoxOn.GetComponent<Renderer>().material = PopupConfiguration.TextToggledOff();
		}
	}

	public override void ClosePopup()
	{
		// When inputs can't be processed nothing happens and the popup stays open.
		if (CanProcessInputs())
		{
			if (mCancelCallback != null)
			{
				mCancelCallback();
			}
			// Marked shown on every close; synchronization runs only if storage is allowed at that
			// moment.
			Config.CloudStoragePopupShown = true;
			if(Config.AllowCloudStorage)
			{
				GlobalGameObjects.CloudStorageManager.Synchronize();
			}
			RemovePopup(gameObject);
		}
	}

	protected override PopupInputhandler AddPopupInputhandler()
	{
		// Keeps the handler the base class creates so this popup holds a reference to it.
		mInputHandler = base.AddPopupInputhandler();
		return mInputHandler;
	}
}
