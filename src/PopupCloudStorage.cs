using System;
using UnityEngine;

/// <summary>
/// Popup that lets the player switch cloud saving on or off. Only the most recent instance is kept
/// in the static mPopup, which the OK button closes.
/// </summary>
public class PopupCloudStorage : Popup
{
	private Action mCloseCallback;

	private Vector3 screenPosition;

	protected Vector3 mScreenOffset = Constant.Vector3.zero;

	private static bool isMainmenu = false;

	private bool firstStart;

	private PopupInputhandler mInputHandler;

	private Toggle mToggle;

	private static PopupCloudStorage mPopup;

	private CCText textBoxOff;

	private CCText textBoxOn;

	private static ButtonInputHandler.InputEndDelegate us;
	
	/// <summary>
	/// Builds the whole popup in local units of a 2 x 1.35 box, then scales it by num and centres
	/// it on screen. Pauses time first when requested.
	/// </summary>
	public static Popup Create(PopupQueue.PopupCloudStorageParameters param)
	{
		if (param.ShouldPause)
		{
			StopTimeScale();
		}

		Vector2 vector = new Vector2(2f, 1.35f);
		float headlineOffset = vector.y * 0.09f;
		float num = ScreenData.densityScale;
		// In the main menu the scale is the density scale alone; in game it is also multiplied by
		// the available screen height.
		isMainmenu = GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu;
		if (!isMainmenu)
		{
			num = (float)Config.GetAvailableScreenHeight() * ScreenData.densityScale;
		}

		// Border width is one 36th of the UI camera's world height at the top of the screen.
		float num2 = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3((float)Screen.width, (float)Screen.height, 0f)).y / 36f;
		int mUILayer = LayerID.UI;
		string headline = param.Headline;
		GameObject gameObject = CreateBackgroundWithHeadline(vector, headline, num2, headlineOffset);
		gameObject.layer = mUILayer;
		// The static reference is overwritten on each Create, so the OK lambda always closes the
		// newest popup.
		mPopup = gameObject.AddComponent<PopupCloudStorage>();
		mPopup.screenPosition = param.Target.transform.position;
		mPopup.mPauseGame = param.ShouldPause;
		mPopup.mBlockInputs = true;
		mPopup.mCancelCallback += param.CallbackClose;
		mPopup.firstStart = param.firstStart;
		Vector2 boxSize = new Vector2(vector.x * 0.8f, vector.y * 0.225f);
		GameObject gameObject2 = CreateToggleBox(boxSize, new Vector2(0.5f, boxSize.y * 0.5f), FONT_SIZE_TEXT, mPopup);
		gameObject2.transform.parent = gameObject.transform;
		// The toggle box is centred horizontally: (2 - 1.6) * 0.5 = 0.2, and raised to 65% of the
		// free height: (1.35 - 0.30375) * 0.65 ≈ 0.68.
		gameObject2.transform.localPosition = new Vector3((vector.x - boxSize.x) * 0.5f, (vector.y - boxSize.y) * 0.65f, -0.1f);
		GameObject gameObject3 = new GameObject("TextDescription");
		CCText cCText = gameObject3.AddComponent<CCText>();
		cCText.transform.parent = gameObject.transform;
		cCText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		cCText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		string text = galrerel.Language.Get("T_CLOUD_SETTINGS_TEXT");
		Popup.SetUpTextBox(cCText, text, PopupConfiguration.NotificationTextDescription(), false);
		Vector2 vector2 = new Vector2(vector.x * 0.8f, vector.y * 0.2f);
		Popup.FitTextBoxInSpace(cCText, vector2.x, vector2.y, FONT_SIZE_TEXT);
		cCText.LineHeight = 1.075f;
		cCText.gameObject.transform.localPosition = new Vector3(vector.x * 0.5f, vector.y * 0.35f, -0.075f);
		GameObject gameObject4 = new GameObject("Ok");
		gameObject4.transform.SetParent(gameObject.transform);
		BasicButton.CreateButton("ok", PopupConfiguration.SocialRequestConfig().OkButton, () =>
		{
			mPopup.ClosePopup();
			return;
		}, gameObject4.transform, 12000f, true, FONT_SIZE_TEXT);
		gameObject4.transform.localScale = (Vector2)new Vector2(0.275f, 0.275f);
		gameObject4.transform.localPosition = new Vector3(1.75f, 0.225f, -2f);
		Vector3 vector3 = Constant.Vector3.zero;

		if (isMainmenu)
		{
			// The menu has no ad banner, so the popup centres on the full screen; in game the ad
			// height is removed before finding the middle.
			vector3 = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3((float)Screen.width * 0.5f, (float)Screen.height * 0.5f, 1f));
		}
		else
		{
			vector3 = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3((float)Screen.width * 0.5f, ((float)Screen.height - Config.GetAdHeight()) * 0.5f, 1f));
		}

		// The popup's origin is its lower-left corner, so half the scaled size is subtracted to
		// put its centre on the screen point.
		vector3.x -= vector.x * 0.5f * num;
		vector3.y -= vector.y * 0.5f * num;
		gameObject.transform.position = vector3;
		gameObject.transform.localScale = Constant.Vector3.one * num;
		// Children are created after the root's layer was set, so every transform is moved to the
		// UI layer here for the UI camera to draw them.
		Transform[] componentsInChildren = gameObject.GetComponentsInChildren<Transform>();
		for(int c = 0; c < componentsInChildren.Length; c++)
		{
			Transform transform = componentsInChildren[c];
			transform.gameObject.layer = mUILayer;

		}
		GoogleAnalyticsHandler.LogView("CLOUD_STORAGE_POPUP");
		return mPopup;
	}

	private static GameObject CreateBackgroundWithHeadline(Vector2 size, string headline, float border, float headlineOffset)
	{
		GameObject gameObject = new GameObject("Popup_CloudStorage");

		Vector2 headlineSize = PopupConfiguration.CloudStorageHeadlineSize();
		GameObject gameObject2 = CreateHeadline(headlineSize, galrerel.Language.Get("T_CLOUD_SETTINGS_HEADLINE"), PopupConfiguration.CloudStorageIcon(),
			new Vector4(0.7607843f, 0.90588236f, 0.24313726f, 1f), FONT_SIZE_TEXT);
		gameObject2.transform.parent = gameObject.transform;
		// The headline sits at the top edge, lowered by its own height plus 15% of the border.
		gameObject2.transform.localPosition = new Vector3(size.x * 0.5f, size.y - headlineSize.y - border * 0.15f, -0.075f);
		gameObject2.layer = gameObject.gameObject.layer;
		StretchBox stretchBox = new StretchBox(size.x, size.y, border, PopupConfiguration.CloudSaveBackgroundBack(), PopupConfiguration.PopupBackgroundMaterial());
		stretchBox.gameObject.transform.parent = gameObject.transform;
		stretchBox.gameObject.layer = gameObject.gameObject.layer;
		// The front box is drawn 0.02 closer than the back box so it stays on top; the text uses
		// -0.075 and the toggle -0.05 for the same reason.
		StretchBox stretchBox2 = new StretchBox(size.x, size.y, border, PopupConfiguration.CloudSaveBackgroundFront(), PopupConfiguration.PopupBackgroundMaterial());
		stretchBox2.gameObject.transform.parent = gameObject.transform;
		stretchBox2.gameObject.transform.localPosition = new Vector3(0f, 0f, -0.02f);
		stretchBox2.gameObject.layer = gameObject.gameObject.layer;
		stretchBox2.SetColor(new Color(0.9411765f, 0.93333334f, 0.74509805f, 1f));

		return gameObject;
	}

	private static GameObject CreateToggleBox(Vector2 boxSize, Vector2 toggleSize, float border, PopupCloudStorage popup)
	{
		GameObject gameObject = new GameObject("ToggleBox");
		StretchBox stretchBox = new StretchBox(boxSize.x, boxSize.y, border, PopupConfiguration.SettingsSliderBackground(), PopupConfiguration.PopupBackgroundMaterial(), true);
		stretchBox.gameObject.transform.parent = gameObject.transform;
		stretchBox.SetColor(new Color(0.99607843f, 0.99607843f, 0.85490197f, 1f));

		// On the first start the switch always opens in the allowed state, whatever the stored
		// setting; otherwise it mirrors Config.AllowCloudStorage. The label materials, switch icon
		// and initial toggle value below all derive from this one flag, so they must stay in step.
		bool allowStorage = popup.firstStart ? true : Config.AllowCloudStorage;
		Material material = allowStorage ? PopupConfiguration.TextToggledOff() : PopupConfiguration.TextToggledOn();
		GameObject gameObject2 = new GameObject("TextOff");
		popup.textBoxOff = gameObject2.AddComponent<CCText>();
		popup.textBoxOff.transform.parent = gameObject.transform;
		popup.textBoxOff.HorizontalAnchor = CCText.HorizontalAnchorMode.Right;
		popup.textBoxOff.VerticalAnchor = CCText.VerticalAnchorMode.Bottom;
		string text = galrerel.Language.Get("T_NOTIFICATION_OFF");
		popup.textBoxOff.Alignment = CCText.AlignmentMode.Right;
		popup.textBoxOff.Text = galrerel.Language.Get(text);
		BitmapManager.SetupMaterial(popup.textBoxOff, material);
		popup.textBoxOff.Color = Constant.Color.white;
		Vector2 newSpace = new Vector2(boxSize.x * 0.32f, boxSize.y * 0.5f);
		Popup.FitTextBoxInSpace(popup.textBoxOff, newSpace.x, newSpace.y, FONT_SIZE_TEXT);
		popup.textBoxOff.LineHeight = 1.075f;

		Material material2 = allowStorage ? PopupConfiguration.TextToggledOn() : PopupConfiguration.TextToggledOff();
		GameObject gameObject3 = new GameObject("TextOn");
		popup.textBoxOn = gameObject3.AddComponent<CCText>();
		popup.textBoxOn.transform.parent = gameObject.transform;
		popup.textBoxOn.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
		popup.textBoxOn.VerticalAnchor = CCText.VerticalAnchorMode.Bottom;
		text = galrerel.Language.Get("T_NOTIFICATION_ON");
		popup.textBoxOn.Alignment = CCText.AlignmentMode.Left;
		popup.textBoxOn.Text = galrerel.Language.Get(text);
		BitmapManager.SetupMaterial(popup.textBoxOn, material2);
		popup.textBoxOn.Color = Constant.Color.white;
		newSpace = new Vector2(boxSize.x * 0.32f, boxSize.y * 0.33f);
		Popup.FitTextBoxInSpace(popup.textBoxOn, newSpace.x, newSpace.y, FONT_SIZE_TEXT);
		popup.textBoxOn.LineHeight = 1.075f;

		// Each label was fitted to a different height (half versus a third of the box), so both
		// take the smaller of the two scales to render at the same text size.
		var scaleY = Mathf.Min(gameObject3.transform.localScale.y, gameObject2.transform.localScale.y);
		gameObject3.transform.localScale = Constant.Vector3.one * scaleY;
		gameObject2.transform.localScale = Constant.Vector3.one * scaleY;

		// Labels are bottom-anchored, so half a scaled line height is subtracted to centre each
		// text vertically in the box; Off sits left of centre (0.325) and On right of it (0.675),
		// with the toggle between them.
		gameObject2.transform.localPosition = new Vector3(boxSize.x * 0.325f, boxSize.y * 0.5f - 0.5f * popup.textBoxOff.LineHeight * scaleY, -0.075f);
		gameObject3.transform.localPosition = new Vector3(boxSize.x * 0.675f, boxSize.y * 0.5f - 0.5f * popup.textBoxOn.LineHeight * scaleY, -0.075f);
		Vector4 normal = new Vector4(0.76862746f, 0.76862746f, 0.56078434f, 1f);
		Vector4 highlighted = new Vector4(0.43137255f, 0.62352943f, 0.7921569f, 1f);
		Vector4 selected = new Vector4(1f, 1f, 1f, 1f);

		GameObject gameObject4 = new GameObject("Toggle");
		popup.mToggle = gameObject4.AddComponent<Toggle>();
		Sprite icon = allowStorage ? PopupConfiguration.CloudStorageOn() : PopupConfiguration.CloudStorageOff();
		popup.mToggle.Init(new Vector2(boxSize.x * 0.5f - boxSize.x * 0.15f, boxSize.y * 0.25f), toggleSize, 12000f, boxSize.y * FONT_SIZE_TEXT, PopupConfiguration.SettingsProgressbarBackground(), normal, PopupConfiguration.SettingsProgressbarBackground(), highlighted, PopupConfiguration.SettingsProgressbarThumb(), selected, icon, allowStorage, PopupConfiguration.SettingsProgressbarMaterial(), popup.ToggleSwitch);
		gameObject4.transform.localPosition = new Vector3(0f, 0f, -0.05f);
		gameObject4.transform.parent = gameObject.transform;
		return gameObject;
	}

	protected override Vector3 GetPositionForRootObject()
	{
		return screenPosition;
	}

	/// <summary>
	/// Sizes the text area from the border converted into world units through the UI camera, so the
	/// text keeps clear of the speech-bubble frame.
	/// </summary>
	protected static GameObject CreateBackgroundWithText(Vector2 size, string text, float borderDistance)
	{
		GameObject gameObject = new GameObject("Popup_Notifications");

		float num = PopupConfiguration.StretchBoxBorderSize();
		StretchBox stretchBox = new StretchBox(size.x, size.y, num * size.x, PopupConfiguration.SpeechbubbleStretchbox(), PopupConfiguration.EnvironmentTitleMaterial(), true);
		stretchBox.gameObject.transform.parent = gameObject.transform;

		GameObject gameObject3 = new GameObject("TextboxCarrier");
		CCText cCText = gameObject3.AddComponent<CCText>();
		cCText.transform.parent = gameObject.transform;
		cCText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		cCText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		SetUpTextBox(cCText, text, GlobalGameObjects.PopupProvider.materialText, false);
		cCText.LineHeight = 1f;

		// A new material instance is created for this text, so changing it does not affect the
		// shared speech-bubble material.
		Material material = new Material(GlobalGameObjects.PopupProvider.materialSpeechBubble);
		cCText.GetComponent<Renderer>().material = material;
		Vector3 vector = GlobalGameObjects.UICamera.ScreenToWorldPoint(Constant.Vector3.zero);
		Vector3 vector2 = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(0f, num * size.x, 0f));
		Popup.FitTextBoxInSpace(cCText, size.x * 0.8f, 0.4f * size.y, 0.15f);
		float num2 = vector2.y - vector.y;
		float num3 = size.y * 0.55f - num2;
		cCText.gameObject.transform.localPosition = new Vector3(size.x / 2f, size.y - num3 * 0.5f - num2, -0.1f);

		return gameObject;
	}

	/// <summary>
	/// Writes the setting immediately on every flip and swaps the two label materials so the active
	/// side is highlighted; the popup closing later relies on Config.AllowCloudStorage already
	/// holding the final choice.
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
		// Guard against closing while inputs are blocked, so the callback, the shown flag and the
		// sync run at most once per accepted close.
		if (CanProcessInputs())
		{
			if (mCancelCallback != null)
			{
				mCancelCallback();
			}
			// Marked as shown before syncing, and the sync runs only when storage is allowed at
			// close time, reflecting the last switch position.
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
		mInputHandler = base.AddPopupInputhandler();
		return mInputHandler;
	}
}
