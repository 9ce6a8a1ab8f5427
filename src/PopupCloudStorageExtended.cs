/*
 * Builds and runs a settings popup for cloud save storage. It shows an on/off switch, or a
 * conflict headline when there is a conflict, above two side-by-side snapshot boxes for the local
 * and cloud saves. Each box has date, time, sheep, gem and device rows and one action button.
 * Create assembles the UI through CreateBackgroundWithHeadline, CreateToggleBox, CreateSnapshotBox
 * and CreateTextButton; these write their parts into the popup instance and into static label
 * lists, so all labels of one kind end up at one shared scale. The popup observes the cloud
 * storage manager from Start on: UpdateSnapshotBox(param) writes fresh data into the boxes and
 * OnCloudStorageFailure shows an error. Buttons either open a yes/no confirmation and remove this
 * popup, or resolve a conflict directly, and Update animates spinners and overlay fades each
 * frame.
 */
using System;
using System.Collections.Generic;
using galrerel;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Also acts as an ICloudStorageObserver: Start registers it with the cloud storage manager, and
/// ClosePopup and RemovePopup unregister it before the popup object is removed.
/// </summary>
public class PopupCloudStorageExtended : Popup, ICloudStorageObserver
{
	/// <summary>
	/// Invoked with this popup by ClosePopup only; RemovePopup, which the confirmation prompts use,
	/// skips it.
	/// </summary>
	private Action<PopupCloudStorageExtended> mCloseCallback;

	/// <summary>
	/// Serializable settings for the device row, which is a UnityEngine.UI.Text on a canvas rather
	/// than a CCText. CanvasScale is also used by Create to size and scale that canvas so it covers
	/// the popup.
	/// </summary>
	[Serializable]
	public class PopupCloudStorageExtendedConfig
	{
		public float DeviceFontSize;

		public Color DeviceColor;

		public Font DeviceFont;

		public Material DeviceMaterial;

		public Vector2 DeviceSize;

		public Vector2 CanvasScale;
	}

	/// <summary>
	/// World position of param.Target, captured in Create and returned by GetPositionForRootObject.
	/// </summary>
	private Vector3 screenPosition;

	/// <summary>
	/// True when Create ran while the state handler was in the menu state; this selects the scale
	/// and centering rules that ignore the ad area.
	/// </summary>
	private bool isMainmenu;

	/// <summary>
	/// Set once in Create from the parameters. None shows the on/off switch and enables automatic
	/// snapshot requests, Local and Remote show a conflict headline, and Remote also wires the
	/// buttons to resolve the conflict directly.
	/// </summary>
	private CloudStorageManager.ConflictType conflictType;

	/// <summary>
	/// Stored by the AddPopupInputhandler override; it may be null, so UpdateButton checks it
	/// before moving the gamepad highlight.
	/// </summary>
	private PopupInputhandler mInputHandler;

	/// <summary>
	/// The close button's handler, which UpdateButton highlights when a button that is being hidden
	/// currently holds the gamepad highlight.
	/// </summary>
	private InputHandler mBackButtonInputHandler;

	/// <summary>
	/// Static and recreated at the start of every Create. CreateSnapshotBox appends the four data
	/// labels and the device icon carrier of each box, and Create then sets all of them to
	/// mMaxDataScale.
	/// </summary>
	private static List<Transform> mDataLabels;

	/// <summary>
	/// Filled by CreateTextButton with each button's label and its shadow; Create then gives them
	/// all mMaxButtonScale.
	/// </summary>
	private static List<Transform> mButtonLabels;

	/// <summary>
	/// Created in CreateToggleBox only when there is no conflict; UpdateSnapshotBox, UploadToCloud
	/// and DownloadFromCloud call it without a null check.
	/// </summary>
	private Toggle mToggle;

	/// <summary>
	/// The "on" and "off" labels beside the switch. Whichever matches the current setting gets the
	/// TextToggledOn material, and both get TextToggledOff while a transfer runs.
	/// </summary>
	private CCText textBoxOn;

	private CCText textBoxOff;

	protected Vector3 mScreenOffset = Constant.Vector3.zero;

	/// <summary>
	/// Stays false until Create has finished building everything; OnSwitchToggled does nothing
	/// before that, so the toggle's setup cannot request snapshots early.
	/// </summary>
	private bool mInitialized;

	/// <summary>
	/// The three max-scale fields start at float.MaxValue and are lowered with Mathf.Min to the
	/// smallest scale that FitTextBoxInSpace left on any label of their group. That way, the
	/// longest text sets the size for all labels in the group.
	/// </summary>
	private float mMaxTitleScale = float.MaxValue;

	private float mMaxDataScale = float.MaxValue;

	private float mMaxButtonScale = float.MaxValue;

	/// <summary>
	/// Filled in by CreateSnapshotBox before CreateTextButton runs, because CreateTextButton writes
	/// the button parts into these objects.
	/// </summary>
	private SnapshotBox mSnapshotBoxLocal;

	private SnapshotBox mSnapshotBoxCloud;

	/// <summary>
	/// At most one message at a time; CreateSnapshotMessage destroys the previous one before
	/// creating a new one under the cloud box's overlay.
	/// </summary>
	private CCText mSnapshotNotification;

	/// <summary>
	/// Snapshot box size stored by Create so CreateSnapshotMessage can size and center its text
	/// inside the cloud box.
	/// </summary>
	private Vector2 mSnapshotBoxSize = Constant.Vector2.zero;

	/// <summary>
	/// Filled by CreateSnapshotBox with each title and its shadow; Create then sets all of them to
	/// mMaxTitleScale.
	/// </summary>
	private static List<Transform> mTitleLabels = null;

	protected override void Start()
	{
		base.Start();
		// From here on the manager can call OnCloudStorageFailure on this popup until ClosePopup
		// or RemovePopup unregisters it.
		GlobalGameObjects.CloudStorageManager.AddObserver(this);
	}

	public void OnCloudStorageSuccess()
	{
	}

	/// <summary>
	/// Stops both spinners and hides both overlays at once, then disables both buttons.
	/// CreateSnapshotMessage runs last because it turns the cloud overlay back on, so the error
	/// text ends up showing over the cloud box only.
	/// </summary>
	public void OnCloudStorageFailure()
	{
		mSnapshotBoxCloud.ToggleSpinner(false);
		mSnapshotBoxLocal.ToggleSpinner(false);
		UpdateButtons(enable: false);
		CreateSnapshotMessage(Language.Get("T_CLOUD_NETWORK_ERROR"));
	}

	/// <summary>
	/// Holds the parts of one snapshot box so the popup can update labels, the button, the overlay
	/// and the spinner after creation.
	/// </summary>
	internal class SnapshotBox
	{
		public StretchBox backgroundBox { get; set; }

		public StretchBox buttonBox { get; set; }

		public CCText buttonTextLabel { get; set; }

		public CCText buttonTextShadowLabel { get; set; }

		public CCText dateLabel { get; set; }

		public CCText timeLabel { get; set; }

		public CCText sheepLabel { get; set; }

		public CCText gemLabel { get; set; }

		public global::UnityEngine.UI.Text deviceLabel { get; set; }

		public StretchBox overlayBox { get; set; }

		/// <summary>
		/// Overlay alpha change per second, as applied by the popup's per-frame UpdateSnapshotBox:
		/// +2 fades in, -2 fades out, and 0 means no fade is running.
		/// </summary>
		public float overlayFade { get; set; }

		public GameObject spinner { get; set; }

		/// <summary>
		/// By default the overlay follows the spinner, so a shown spinner also gets a visible
		/// overlay behind it. Callers pass affectOverlay false to stop the spinner while leaving a
		/// message overlay in place.
		/// </summary>
		public void ToggleSpinner(bool enable, bool affectOverlay = true, bool fadeOverlay = false)
		{
			if (affectOverlay)
			{
				ToggleOverlay(enable, fadeOverlay);
			}
			spinner.SetActive(enable);
		}

		/// <summary>
		/// With fade, this sets the overlay to its starting alpha and a fade rate that Update then
		/// applies. Without fade, it sets the target alpha at once and cancels any running fade.
		/// </summary>
		public void ToggleOverlay(bool enable, bool fade = false)
		{
			if (fade)
			{
				Color color = overlayBox.GetColor();
				// The fade is skipped when the overlay is already at its target alpha, so it does
				// not restart from the opposite end. For example, enabling an overlay at alpha 1
				// returns here instead of jumping back to 0.
				if ((!enable && color.a <= 0f) || (enable && color.a >= 1f))
				{
					return;
				}
				// At 2 alpha per second a full fade takes 0.5 s. At 60 frames per second each
				// frame changes alpha by about 0.033.
				overlayFade = ((!enable) ? (-2) : 2);
				color.a = (enable ? 0 : 1);
				overlayBox.SetColor(color);
			}
			else
			{
				// Cancels a running fade so Update does not keep changing the alpha that is set
				// next.
				overlayFade = 0f;
				Color overlayColor = overlayBox.GetColor();
				overlayColor.a = (enable ? 1 : 0);
				overlayBox.SetColor(overlayColor);
			}
		}
	}

	/// <summary>
	/// Builds the popup, sets its initial switch and snapshot state, and starts any pending manual
	/// upload or download. The popup is laid out in local units 2.5 wide by 2 high, with its origin
	/// at the bottom-left, then scaled and placed at the screen center.
	/// </summary>
	public static Popup Create(PopupQueue.PopupCloudStorageExtendedParameters param)
	{
		if (param.ShouldPause)
		{
			Popup.StopTimeScale();
		}
		// All local positions below are fractions of these 2.5 by 2 units.
		Vector2 popupSize = new Vector2(2.5f, 2f);
		float densityScale = ScreenData.densityScale;
		mTitleLabels = new List<Transform>();
		mDataLabels = new List<Transform>();
		mButtonLabels = new List<Transform>();
		int uiLayer = LayerID.UI;
		// The border is derived from the world y of the top screen edge as seen by the UI camera,
		// divided by 70. It also sets the close button's scale and the vertical offset of the
		// snapshot boxes.
		float border = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0f)).y / 70f;
		// Create always asks for the closable variant, so the back-and-front background pair is
		// built.
		GameObject root = PopupCloudStorageExtended.CreateBackgroundWithHeadline(popupSize, border, closable: true);
		root.layer = uiLayer;
		PopupCloudStorageExtended popup = root.AddComponent<PopupCloudStorageExtended>();
		popup.conflictType = param.conflictType;
		popup.isMainmenu = GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu;
		popup.screenPosition = param.Target.transform.position;
		popup.mPauseGame = param.ShouldPause;
		popup.mBlockInputs = true;
		popup.mBlockAndIgnoreInputs = false;
		popup.mCloseCallback = param.CallbackClose;
		float scale = border * 1f;
		GameObject closeButton = Popup.CreateCloseButton(PopupConfiguration.CloseButtonGreen(), popup.ClosePopup, popup.transform, new Color32(194, 231, 62, byte.MaxValue));
		// Sets the close button near the top-right corner, inset by a sixth of the border on both
		// axes.
		closeButton.transform.localPosition = new Vector3(popupSize.x - border / 6f, popupSize.y - border / 6f, -0.05f);
		closeButton.transform.localScale = Constant.Vector3.one * scale;
		popup.mBackButtonInputHandler = closeButton.GetComponent<InputHandler>();
		// The on/off switch exists only when there is no conflict; conflict popups show a headline
		// instead and never create mToggle or the text boxes.
		if (popup.conflictType == CloudStorageManager.ConflictType.None)
		{
			Vector2 toggleBoxSize = new Vector2(popupSize.x * 0.8f, 0.3f);
			GameObject toggleBox = PopupCloudStorageExtended.CreateToggleBox(toggleBoxSize, new Vector2(0.5f, toggleBoxSize.y * 0.5f), Popup.FONT_SIZE_TEXT, popup);
			toggleBox.transform.parent = root.transform;
			// A toggle box 80% of the width is centered by offsetting it by half the spare width:
			// (2.5 - 2.0) * 0.5 = 0.25. The toggle inside it is 0.5 by 0.15.
			toggleBox.transform.localPosition = new Vector3((popupSize.x - toggleBoxSize.x) * 0.5f, popupSize.y - 2f * toggleBoxSize.y - 0.75f * PopupConfiguration.CloudStorageExtendedHeadlineSize().y, -0.1f);
		}
		else
		{
			Vector2 size = new Vector2(popupSize.x, 0.5f);
			float headlineHeight = 0f;
			// A Local conflict gets the conflict headline; Remote and any other conflict type get
			// the in-cloud text.
			string text = ((param.conflictType != CloudStorageManager.ConflictType.Local) ? Language.Get("T_CLOUD_CONFLICT_IN_CLOUD") : Language.Get("T_CLOUD_CONFLICT_HEADLINE"));
			GameObject headline = Popup.CreateHeadline(size, text, out headlineHeight);
			headline.transform.parent = root.transform;
			headline.transform.localPosition = new Vector3(popupSize.x * 0.5f, 1.47f, -0.075f);
			headline.layer = root.gameObject.layer;
		}
		// In the menu the scale depends on screen density only. In game it is also multiplied by
		// the available screen height, which the call computes with ad visibility taken into
		// account.
		float popupScale = (popup.isMainmenu ? (densityScale * 0.9f) : (Config.GetAvailableScreenHeight(checkAdVisibility: true) * densityScale * 0.9f));
		// Each box is 2.5 * 0.42 = 1.05 wide and 2 * 0.53 = 1.06 high.
		Vector2 snapshotBoxSize = new Vector2(popupSize.x * 0.42f, popupSize.y * 0.53f);
		popup.mSnapshotBoxSize = snapshotBoxSize;
		popup.mMaxDataScale = float.MaxValue;
		GameObject canvas = new GameObject("Canvas");
		RectTransform rectTransform = canvas.AddComponent<RectTransform>();
		rectTransform.SetParent(root.transform);
		// The size is divided by CanvasScale and then multiplied back by localScale, so the canvas
		// covers exactly the popup's 2.5 by 2 units. For example, a scale of 0.01 gives a 250 by
		// 200 canvas shown at 2.5 by 2.
		rectTransform.sizeDelta = new Vector2(popupSize.x * (1f / PopupConfiguration.CloudStorageExtendedConfig().CanvasScale.x), popupSize.y * (1f / PopupConfiguration.CloudStorageExtendedConfig().CanvasScale.y));
		rectTransform.localPosition = new Vector3(popupSize.x / 2f, popupSize.y / 2f, -1f);
		rectTransform.localScale = new Vector3(PopupConfiguration.CloudStorageExtendedConfig().CanvasScale.x, PopupConfiguration.CloudStorageExtendedConfig().CanvasScale.y, 1f);
		canvas.AddComponent<Canvas>();
		canvas.AddComponent<CanvasScaler>();
		canvas.AddComponent<GraphicRaycaster>();
		// The local box is built first; both calls add to the static label lists and lower the max
		// scales that the loops below apply.
		GameObject localBox = PopupCloudStorageExtended.CreateSnapshotBox(canvas, snapshotBoxSize, Popup.FONT_SIZE_TEXT, param.local, param.conflictType, localSnapshot: true, popup);
		localBox.transform.parent = root.transform;
		// The local box starts at 1.25 - 1.05 - 0.05 = 0.15 and the cloud box at 1.25 + 0.05 =
		// 1.3. The two 1.05-wide boxes therefore sit 0.1 apart around the center.
		localBox.transform.localPosition = new Vector3(popupSize.x * 0.5f - snapshotBoxSize.x - 0.05f, 0.15f + (border - 0.5f) * Popup.FONT_SIZE_TEXT, -0.1f);
		GameObject cloudBox = PopupCloudStorageExtended.CreateSnapshotBox(canvas, snapshotBoxSize, Popup.FONT_SIZE_TEXT, param.remote, param.conflictType, localSnapshot: false, popup);
		cloudBox.transform.parent = root.transform;
		cloudBox.transform.localPosition = new Vector3(popupSize.x * 0.5f + 0.05f, 0.15f + (border - 0.5f) * Popup.FONT_SIZE_TEXT, -0.1f);
		// The device labels live on the canvas, not inside the box roots, so they can only be
		// placed in world space after the boxes have been positioned.
		popup.mSnapshotBoxLocal.deviceLabel.transform.position = localBox.transform.position + new Vector3(popupSize.x * 0.26f, popupSize.y * 0.185f, -0.15f);
		popup.mSnapshotBoxCloud.deviceLabel.transform.position = cloudBox.transform.position + new Vector3(popupSize.x * 0.26f, popupSize.y * 0.185f, -0.15f);
		// Applies each group's smallest fitted scale to every label in that group, so the same
		// kind of text looks the same size in both boxes.
		if (PopupCloudStorageExtended.mTitleLabels != null)
		{
			for (int i = 0; i < PopupCloudStorageExtended.mTitleLabels.Count; i++)
			{
				PopupCloudStorageExtended.mTitleLabels[i].localScale = Constant.Vector3.one * popup.mMaxTitleScale;
			}
		}
		if (PopupCloudStorageExtended.mDataLabels != null)
		{
			for (int j = 0; j < PopupCloudStorageExtended.mDataLabels.Count; j++)
			{
				PopupCloudStorageExtended.mDataLabels[j].localScale = Constant.Vector3.one * popup.mMaxDataScale;
			}
		}
		if (PopupCloudStorageExtended.mButtonLabels != null)
		{
			for (int k = 0; k < PopupCloudStorageExtended.mButtonLabels.Count; k++)
			{
				PopupCloudStorageExtended.mButtonLabels[k].localScale = Constant.Vector3.one * popup.mMaxButtonScale;
			}
		}
		// The popup is centered on the screen center. In game, the ad height is first taken off
		// the screen height, so the popup is centered in the space that remains.
		Vector3 position = Constant.Vector3.zero;
		if (popup.isMainmenu)
		{
			position = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3((float)Screen.width * 0.5f, (float)Screen.height * 0.5f, 1f));
		}
		else
		{
			float adHeight = Config.GetAdHeight(checkAdVisibility: true);
			position = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3((float)Screen.width * 0.5f, ((float)Screen.height - adHeight) * 0.5f, 1f));
		}
		// Because the root's origin is its bottom-left corner, it is shifted by half the scaled
		// popup size. At scale 1 that is 1.25 left and 1.0 down.
		position.x -= popupSize.x * 0.5f * popupScale;
		position.y -= popupSize.y * 0.5f * popupScale;
		root.transform.position = position;
		root.transform.localScale = Constant.Vector3.one * popupScale;
		// Objects created in the build steps start on their default layer, so every descendant is
		// moved to the UI layer here in one pass.
		Transform[] componentsInChildren = root.GetComponentsInChildren<Transform>();
		foreach (Transform child in componentsInChildren)
		{
			child.gameObject.layer = uiLayer;
		}
		// Must be set before OnSwitchToggled below, which does nothing while the popup is not
		// initialized.
		popup.mInitialized = true;
		// An unresolved conflict shows the network error state directly. Otherwise the stored
		// switch setting decides between a snapshot request and the "---" message.
		if (param.hasUnresolvedConflict)
		{
			popup.OnCloudStorageFailure();
		}
		else
		{
			// On the first showing cloud storage is switched on and the popup is marked as shown.
			// This matches CreateToggleBox, which treats the switch as on until the popup has been
			// shown.
			if (!Config.CloudStoragePopupShown)
			{
				Config.AllowCloudStorage = true;
				Config.CloudStoragePopupShown = true;
			}
			popup.OnSwitchToggled(Config.AllowCloudStorage);
		}
		// A pending manual flag makes OnSwitchToggled skip its snapshot request, so a no-conflict
		// popup can start the pending transfer here. A conflict popup instead clears the flag, so
		// it is never acted on.
		if (popup.conflictType == CloudStorageManager.ConflictType.None)
		{
			if (GlobalGameObjects.CloudStorageManager.GetManualSynchronizationFlag() == CloudStorageManager.ManualSyncFlag.Download)
			{
				popup.DownloadFromCloud();
			}
			else if (GlobalGameObjects.CloudStorageManager.GetManualSynchronizationFlag() == CloudStorageManager.ManualSyncFlag.Upload)
			{
				popup.UploadToCloud();
			}
		}
		else
		{
			GlobalGameObjects.CloudStorageManager.SetManualSynchronizationFlag(CloudStorageManager.ManualSyncFlag.None);
		}
		GoogleAnalyticsHandler.LogView("CLOUD_STORAGE_RESOLVE_POPUP");
		return popup;
	}

	/// <summary>
	/// Runs only with no conflict and cloud storage allowed. It asks the manager for snapshots,
	/// disables both buttons, removes any message and shows the cloud spinner over an instantly
	/// opaque overlay.
	/// </summary>
	private void RequestSnapshots()
	{
		if (conflictType == CloudStorageManager.ConflictType.None && Config.AllowCloudStorage)
		{
			GlobalGameObjects.CloudStorageManager.RequestSnapshots();
			UpdateButtons(enable: false);
			if (mSnapshotNotification != null)
			{
				UnityEngine.Object.Destroy(mSnapshotNotification.gameObject);
			}
			mSnapshotBoxCloud.ToggleSpinner(true);
		}
	}

	/// <summary>
	/// Builds the popup root with the settings headline positioned near the top, inset by 15% of
	/// the border. The background pair is stacked behind it.
	/// </summary>
	private static GameObject CreateBackgroundWithHeadline(Vector2 size, float border, bool closable)
	{
		GameObject root = new GameObject("Popup_CloudStorage");
		Vector2 headlineSize = PopupConfiguration.CloudStorageExtendedHeadlineSize();
		GameObject headline = Popup.CreateHeadline(headlineSize, Language.Get("T_CLOUD_SETTINGS_HEADLINE"), PopupConfiguration.CloudStorageIcon(), new Vector4(0.7607843f, 0.90588236f, 0.24313726f, 1f), FONT_SIZE_TEXT);
		headline.transform.parent = root.transform;
		headline.transform.localPosition = new Vector3(size.x * 0.5f, size.y - headlineSize.y - border * 0.15f, -0.075f);
		headline.layer = root.gameObject.layer;
		// The front box sits at z -0.02 in front of the back box and is tinted with a light color.
		if (closable)
		{
			StretchBox backBox = new StretchBox(size.x, size.y, border, PopupConfiguration.SettingsBackgroundBack(), PopupConfiguration.PopupBackgroundMaterial(), createNewMaterialInstance: false);
			backBox.gameObject.transform.parent = root.transform;
			backBox.gameObject.layer = root.gameObject.layer;
			Sprite sprite = PopupConfiguration.SettingsBackgroundFront();
			StretchBox frontBox = new StretchBox(size.x, size.y, border, sprite, PopupConfiguration.PopupBackgroundMaterial(), createNewMaterialInstance: false);
			frontBox.gameObject.transform.parent = root.transform;
			frontBox.gameObject.transform.localPosition = new Vector3(0f, 0f, -0.02f);
			frontBox.gameObject.layer = root.gameObject.layer;
			frontBox.SetColor(new Color(0.9411765f, 0.93333334f, 0.74509805f, 1f));
		}
		else
		{
			// In the non-closable variant the overlay is a child of the background at z -0.005,
			// and only the background is parented to the root.
			StretchBox background = new StretchBox(size.x, size.y, border, PopupConfiguration.PopupBackgroundSprite(), PopupConfiguration.PopupBackgroundMaterial(), createNewMaterialInstance: false);
			StretchBox overlay = new StretchBox(size.x, size.y, border, PopupConfiguration.PopupBackgroundOverlaySprite(), PopupConfiguration.PopupBackgroundMaterial(), createNewMaterialInstance: false);
			overlay.SetColor(PopupConfiguration.PopupBackgroundOverlayColor());
			overlay.gameObject.transform.parent = background.gameObject.transform;
			overlay.gameObject.transform.localPosition = new Vector3(0f, 0f, -0.005f);
			background.gameObject.transform.parent = root.transform;
		}
		return root;
	}

	/// <summary>
	/// Builds the on/off switch row. It writes textBoxOn, textBoxOff and mToggle into the popup,
	/// and the toggle calls ToggleSwitch when it is changed.
	/// </summary>
	private static GameObject CreateToggleBox(Vector2 boxSize, Vector2 toggleSize, float border, PopupCloudStorageExtended popup)
	{
		GameObject root = new GameObject("ToggleBox");
		StretchBox background = new StretchBox(boxSize.x, boxSize.y, border, PopupConfiguration.SettingsSliderBackground(), PopupConfiguration.PopupBackgroundMaterial(), createNewMaterialInstance: true);
		background.gameObject.transform.parent = root.transform;
		background.SetColor(new Color(0.99607843f, 0.99607843f, 0.85490197f, 1f));
		// Before the popup has ever been shown the switch starts on, whatever AllowCloudStorage
		// holds.
		bool isOn = (Config.CloudStoragePopupShown ? Config.AllowCloudStorage : true);
		// The label that matches the current state gets the TextToggledOn material. Here "off" is
		// dimmed when the switch is on, and the reverse below for "on".
		Material offMaterial = (isOn ? PopupConfiguration.TextToggledOff() : PopupConfiguration.TextToggledOn());
		GameObject textOff = new GameObject("TextOff");
		popup.textBoxOff = textOff.AddComponent<CCText>();
		popup.textBoxOff.transform.parent = root.transform;
		popup.textBoxOff.HorizontalAnchor = CCText.HorizontalAnchorMode.Right;
		popup.textBoxOff.VerticalAnchor = CCText.VerticalAnchorMode.Bottom;
		string text = Language.Get("T_NOTIFICATION_OFF");
		popup.textBoxOff.Alignment = CCText.AlignmentMode.Right;
		popup.textBoxOff.Text = Language.Get(text);
		BitmapManager.SetupMaterial(popup.textBoxOff, offMaterial, createInstance: false);
		popup.textBoxOff.Color = Constant.Color.white;
		float textWidth = boxSize.x * 0.5f - toggleSize.x * 0.5f;
		float height = boxSize.y * 0.33f;
		Popup.FitTextBoxInSpace(popup.textBoxOff, textWidth, height, FONT_SIZE_TEXT);
		popup.textBoxOff.LineHeight = 1.075f;
		Material onMaterial = (isOn ? PopupConfiguration.TextToggledOn() : PopupConfiguration.TextToggledOff());
		GameObject textOn = new GameObject("TextOn");
		popup.textBoxOn = textOn.AddComponent<CCText>();
		popup.textBoxOn.transform.parent = root.transform;
		popup.textBoxOn.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
		popup.textBoxOn.VerticalAnchor = CCText.VerticalAnchorMode.Bottom;
		text = Language.Get("T_NOTIFICATION_ON");
		popup.textBoxOn.Alignment = CCText.AlignmentMode.Left;
		popup.textBoxOn.Text = Language.Get(text);
		BitmapManager.SetupMaterial(popup.textBoxOn, onMaterial, createInstance: false);
		popup.textBoxOn.Color = Constant.Color.white;
		Popup.FitTextBoxInSpace(popup.textBoxOn, textWidth, height, FONT_SIZE_TEXT);
		popup.textBoxOn.LineHeight = 1.075f;
		// Both labels take the smaller of their two fitted scales, so "on" and "off" render at the
		// same size.
		float textScale = Mathf.Min(textOn.transform.localScale.y, textOff.transform.localScale.y);
		textOn.transform.localScale = Constant.Vector3.one * textScale;
		textOff.transform.localScale = Constant.Vector3.one * textScale;
		// The labels sit left and right of the centered toggle, offset by 0.575 of the toggle
		// width. They are lowered by half a scaled line height, so their bottom-anchored text is
		// vertically centered in the box.
		textOff.transform.localPosition = new Vector3(boxSize.x * 0.5f - 0.575f * toggleSize.x, boxSize.y * 0.5f - 0.5f * popup.textBoxOff.LineHeight * textScale, -0.075f);
		textOn.transform.localPosition = new Vector3(boxSize.x * 0.5f + 0.575f * toggleSize.x, boxSize.y * 0.5f - 0.5f * popup.textBoxOn.LineHeight * textScale, -0.075f);
		Vector4 backgroundColor = new Vector4(0.76862746f, 0.76862746f, 0.56078434f, 1f);
		Vector4 activeColor = new Vector4(0.43137255f, 0.62352943f, 0.7921569f, 1f);
		Vector4 thumbColor = new Vector4(1f, 1f, 1f, 1f);
		GameObject toggleObject = new GameObject("Toggle");
		popup.mToggle = toggleObject.AddComponent<Toggle>();
		Sprite textureSpin = (isOn ? PopupConfiguration.CloudStorageOn() : PopupConfiguration.CloudStorageOff());
		// The toggle is registered with the same priority value, 12000, that CreateTextButton
		// gives the snapshot buttons. Its last argument wires changes to ToggleSwitch.
		popup.mToggle.Init(new Vector2(boxSize.x * 0.5f - toggleSize.x * 0.5f, boxSize.y * 0.25f), toggleSize, 12000f, boxSize.y * Popup.FONT_SIZE_TEXT, PopupConfiguration.SettingsProgressbarBackground(), backgroundColor, PopupConfiguration.SettingsProgressbarBackground(), activeColor, PopupConfiguration.SettingsProgressbarThumb(), thumbColor, textureSpin, isOn, PopupConfiguration.CloudStorageToggleMaterial(), popup.ToggleSwitch);
		toggleObject.transform.localPosition = new Vector3(0f, 0f, -0.05f);
		toggleObject.transform.parent = root.transform;
		return root;
	}

	/// <summary>
	/// Toggle callback: stores the new setting, highlights the matching label and then runs
	/// OnSwitchToggled. Config is written first because RequestSnapshots reads AllowCloudStorage.
	/// </summary>
	public void ToggleSwitch(bool enable)
	{
		Config.AllowCloudStorage = enable;
		if (enable)
		{
			if (textBoxOn != null)
			{
				textBoxOn.GetComponent<Renderer>().material = BitmapManager.GetMaterial(PopupConfiguration.TextToggledOn());
			}
			if (textBoxOff != null)
			{
				textBoxOff.GetComponent<Renderer>().material = BitmapManager.GetMaterial(PopupConfiguration.TextToggledOff());
			}
		}
		else
		{
			if (textBoxOn != null)
			{
				textBoxOn.GetComponent<Renderer>().material = BitmapManager.GetMaterial(PopupConfiguration.TextToggledOff());
			}
			if (textBoxOff != null)
			{
				textBoxOff.GetComponent<Renderer>().material = BitmapManager.GetMaterial(PopupConfiguration.TextToggledOn());
			}
		}
		OnSwitchToggled(enable);
	}

	/// <summary>
	/// Reacts to a switch change only once the popup is initialized, only with no conflict, and
	/// only while no manual sync is pending. Switching on requests snapshots; switching off shows
	/// "---" over the cloud box.
	/// </summary>
	private void OnSwitchToggled(bool enable)
	{
		if (mInitialized && conflictType == CloudStorageManager.ConflictType.None && GlobalGameObjects.CloudStorageManager.GetManualSynchronizationFlag() == CloudStorageManager.ManualSyncFlag.None)
		{
			UpdateButtons(enable: false);
			if (enable)
			{
				RequestSnapshots();
				return;
			}
			// The spinners are stopped with affectOverlay false, so the cloud overlay that
			// CreateSnapshotMessage just made visible stays on.
			CreateSnapshotMessage("---");
			mSnapshotBoxCloud.ToggleSpinner(enable: false, affectOverlay: false);
			mSnapshotBoxLocal.ToggleSpinner(enable: false, affectOverlay: false);
		}
	}

	/// <summary>
	/// Writes new local and cloud snapshot data into the boxes, stops both spinners, and enables
	/// the buttons and the switch again. A missing snapshot leaves its rows as empty strings.
	/// </summary>
	public void UpdateSnapshotBox(PopupQueue.PopupCloudStorageExtendedParameters param)
	{
		string localDate;
		string localTime;
		string localSheep;
		string localGems;
		string localDevice = (localDate = (localTime = (localSheep = (localGems = string.Empty))));
		if (param.local != null)
		{
			param.local.GetString(out localDate, out localTime, out localSheep, out localGems, out localDevice);
		}
		mSnapshotBoxLocal.dateLabel.Text = localDate;
		mSnapshotBoxLocal.timeLabel.Text = localTime;
		mSnapshotBoxLocal.sheepLabel.Text = localSheep;
		mSnapshotBoxLocal.gemLabel.Text = localGems;
		string cloudDate;
		string cloudTime;
		string cloudSheep;
		string cloudGems;
		string cloudDevice = (cloudDate = (cloudTime = (cloudSheep = (cloudGems = string.Empty))));
		if (param.remote != null)
		{
			param.remote.GetString(out cloudDate, out cloudTime, out cloudSheep, out cloudGems, out cloudDevice);
		}
		mSnapshotBoxCloud.dateLabel.Text = cloudDate;
		mSnapshotBoxCloud.timeLabel.Text = cloudTime;
		mSnapshotBoxCloud.sheepLabel.Text = cloudSheep;
		mSnapshotBoxCloud.gemLabel.Text = cloudGems;
		// Names longer than 15 characters are cut to 12 characters plus "...", which keeps the
		// result at 15. A 20-character name becomes its first 12 characters and "...", while a
		// 15-character name is kept as is.
		if (localDevice.Length > 15)
		{
			localDevice = localDevice.Substring(0, 12);
			localDevice += "...";
		}
		if (cloudDevice.Length > 15)
		{
			cloudDevice = cloudDevice.Substring(0, 12);
			cloudDevice += "...";
		}
		mSnapshotBoxLocal.deviceLabel.text = localDevice;
		mSnapshotBoxCloud.deviceLabel.text = cloudDevice;
		// affectOverlay is false so the overlays can be faded out or kept for a message below,
		// rather than cleared here.
		mSnapshotBoxLocal.ToggleSpinner(enable: false, affectOverlay: false);
		mSnapshotBoxCloud.ToggleSpinner(enable: false, affectOverlay: false);
		// The cloud save counts as present only when all five fields are non-empty; one empty
		// field shows the no-save message instead.
		bool hasCloudSave = !string.IsNullOrEmpty(cloudDate) && !string.IsNullOrEmpty(cloudTime) && !string.IsNullOrEmpty(cloudSheep) && !string.IsNullOrEmpty(cloudGems) && !string.IsNullOrEmpty(cloudDevice);
		if (hasCloudSave)
		{
			if (mSnapshotNotification != null)
			{
				UnityEngine.Object.Destroy(mSnapshotNotification.gameObject);
				// When a message was showing, both overlays are reset to transparent first. The
				// fade-out calls that follow then find alpha at 0 and return without fading.
				mSnapshotBoxLocal.overlayBox.SetColor(new Color(1f, 1f, 1f, 0f));
				mSnapshotBoxCloud.overlayBox.SetColor(new Color(1f, 1f, 1f, 0f));
			}
			mSnapshotBoxCloud.ToggleOverlay(enable: false, fade: true);
			mSnapshotBoxLocal.ToggleOverlay(enable: false, fade: true);
			UpdateButton(mSnapshotBoxCloud, hasCloudSave);
		}
		else
		{
			CreateSnapshotMessage(Language.Get("T_CLOUD_NO_SAVE"));
		}
		// The local button is always enabled, while the cloud button is enabled only when a cloud
		// save exists. Otherwise the cloud button keeps the state it had before.
		UpdateButton(mSnapshotBoxLocal, true);
		mToggle.UpdateButtonToggle(enable: true);
		// Re-applies the label highlighting that UploadToCloud and DownloadFromCloud dimmed, based
		// on the stored setting.
		textBoxOff.GetComponent<Renderer>().material = ((!Config.AllowCloudStorage) ? PopupConfiguration.TextToggledOn() : PopupConfiguration.TextToggledOff());
		textBoxOn.GetComponent<Renderer>().material = ((!Config.AllowCloudStorage) ? PopupConfiguration.TextToggledOff() : PopupConfiguration.TextToggledOn());
	}

	/// <summary>
	/// Runs every frame for both boxes.
	/// </summary>
	private void Update()
	{
		UpdateSnapshotBox(mSnapshotBoxLocal);
		UpdateSnapshotBox(mSnapshotBoxCloud);
	}

	private void UpdateSnapshotBox(SnapshotBox box)
	{
		if (box.spinner != null && box.spinner.activeSelf)
		{
			// Rotates by -180 degrees per second of real time, one full turn every 2 seconds. Real
			// time is used, so the spinner also turns while the game is paused.
			float angle = -180f * RealTimesystem.RealDeltaTime;
			box.spinner.transform.Rotate(Constant.Vector3.forward, angle);
		}
		// Moves the overlay alpha by the fade rate scaled by real frame time.
		if (box.overlayFade != 0f)
		{
			Color color = box.overlayBox.GetColor();
			color.a += box.overlayFade * RealTimesystem.RealDeltaTime;
			box.overlayBox.SetColor(color);
			// The fade stops once alpha reaches or passes 0 or 1. The alpha is not clamped, so the
			// final frame can leave it slightly beyond that bound.
			if (color.a <= 0f || color.a >= 1f)
			{
				box.overlayFade = 0f;
			}
		}
	}

	/// <summary>
	/// Builds one snapshot box at the given size and stores it in the popup as its local or cloud
	/// box. The box has a background, an overlay with a hidden spinner, a title and rows of data
	/// labels with icons, a device row on the canvas and an action button. Each label's fitted
	/// scale lowers the popup's max scale for its group, and its transform is added to the matching
	/// static list.
	/// </summary>
	private static GameObject CreateSnapshotBox(GameObject canvas, Vector2 size, float border, SnapshotData snapshotData, CloudStorageManager.ConflictType conflictType, bool localSnapshot, PopupCloudStorageExtended popup)
	{
		GameObject root = new GameObject("SnapshotBox");
		Sprite sprite = PopupConfiguration.SettingsSliderBackground();
		StretchBox background = new StretchBox(size.x, size.y, border, sprite, PopupConfiguration.PopupBackgroundMaterial(), createNewMaterialInstance: true);
		background.gameObject.transform.parent = root.transform;
		background.SetColor(new Color(1f, 1f, 1f, 1f));
		Sprite overlaySprite = PopupConfiguration.SettingsSliderBackground();
		StretchBox overlay = new StretchBox(size.x, size.y, border, overlaySprite, PopupConfiguration.PopupBackgroundMaterial(), createNewMaterialInstance: true);
		overlay.gameObject.transform.parent = root.transform;
		overlay.gameObject.transform.localPosition = new Vector3(0f, 0f, -0.2f);
		overlay.SetColor(new Color(1f, 1f, 1f, 0f));
		// The spinner is a child of the overlay, centered in the box at scale 0.2 and inactive
		// until ToggleSpinner enables it.
		GameObject spinner = new GameObject("Spinner");
		SpriteRenderer spinnerRenderer = spinner.AddComponent<SpriteRenderer>();
		spinnerRenderer.sprite = PopupConfiguration.CloudStorageSpinner();
		spinner.transform.parent = overlay.gameObject.transform;
		spinner.transform.localPosition = new Vector3(0.5f * size.x, 0.5f * size.y, -0.2f);
		spinner.transform.localScale = Constant.Vector3.one * 0.2f;
		spinner.layer = LayerID.UI;
		spinner.SetActive(value: false);
		string defaultDate;
		string defaultTime;
		string defaultSheep;
		string defaultGems;
		string defaultDevice = (defaultDate = (defaultTime = (defaultSheep = (defaultGems = string.Empty))));
		if (snapshotData != null)
		{
			snapshotData.GetString(out defaultDate, out defaultTime, out defaultSheep, out defaultGems, out defaultDevice);
		}
		// A cloud box with any empty field starts behind an opaque overlay. The local box always
		// starts with its data visible.
		if (!localSnapshot && (string.IsNullOrEmpty(defaultDate) || string.IsNullOrEmpty(defaultTime) || string.IsNullOrEmpty(defaultSheep) || string.IsNullOrEmpty(defaultGems) || string.IsNullOrEmpty(defaultDevice)))
		{
			overlay.SetColor(new Color(1f, 1f, 1f, 1f));
		}
		string title = string.Empty;
		// Titles name the boxes as local and cloud saves, except in a Remote conflict where they
		// are labeled A (local) and B (cloud). Those letters match ResolveCloudConflictWithA and
		// WithB.
		switch (conflictType)
		{
		case CloudStorageManager.ConflictType.None:
		case CloudStorageManager.ConflictType.Local:
			title = ((!localSnapshot) ? Language.Get("T_CLOUD_SAVE_CLOUD") : Language.Get("T_CLOUD_SAVE_LOCAL"));
			break;
		case CloudStorageManager.ConflictType.Remote:
			title = ((!localSnapshot) ? Language.GetStringWithParams("T_CLOUD_CONFLICT_SAVE", "number", "B") : Language.GetStringWithParams("T_CLOUD_CONFLICT_SAVE", "number", "A"));
			break;
		}
		// Rows are measured down from 90% of the box height. With a height of 1.06 the title sits
		// at 0.954, date at 0.764, time at 0.634, sheep and gems at 0.504 and the device at 0.374.
		float rowTop = 0.9f;
		float rowOffset = 0.19f;
		float iconScale = 1.1f;
		GameObject labelObject = new GameObject("Title");
		CCText titleLabel = Helper.CreateText(labelObject, GlobalGameObjects.PopupProvider.materialChallengeTitle, title);
		titleLabel.Alignment = CCText.AlignmentMode.Center;
		titleLabel.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		titleLabel.WordWrap = false;
		Popup.FitTextBoxInSpace(titleLabel, size.x * 0.8f, 0.25f, 0.125f);
		titleLabel.transform.parent = root.transform;
		titleLabel.transform.localPosition = new Vector3(0.5f * size.x, size.y * rowTop, -0.25f);
		// Both the title and its shadow lower mMaxTitleScale, so a shadow that fitted smaller also
		// limits the shared title size.
		popup.mMaxTitleScale = Mathf.Min(popup.mMaxTitleScale, titleLabel.transform.localScale.x);
		GameObject titleShadow = Helper.CreateTextShadow(titleLabel.gameObject, GlobalGameObjects.PopupProvider.materialBackground, new Vector2(0f, -0.01f), 0f, new Color(0.133f, 0.314f, 0.455f));
		popup.mMaxTitleScale = Mathf.Min(popup.mMaxTitleScale, titleShadow.transform.localScale.x);
		mTitleLabels.Add(titleLabel.transform);
		mTitleLabels.Add(titleShadow.transform);
		labelObject = new GameObject("DateText");
		CCText dateLabel = Helper.CreateText(labelObject, PopupConfiguration.CloudStorageMaterial(), defaultDate);
		dateLabel.Alignment = CCText.AlignmentMode.Left;
		dateLabel.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
		dateLabel.WordWrap = false;
		Popup.FitTextBoxInSpace(dateLabel, size.x * 0.625f, 0.15f, 0.15f);
		dateLabel.transform.parent = root.transform;
		dateLabel.transform.localPosition = new Vector3(size.x * 0.275f, size.y * rowTop - rowOffset, -0.15f);
		popup.mMaxDataScale = Mathf.Min(popup.mMaxDataScale, dateLabel.transform.localScale.x);
		SpriteRenderer icon = new GameObject("DateIcon").AddComponent<SpriteRenderer>();
		icon.sprite = PopupConfiguration.CloudStorageDateIcon();
		// The icon is a child of the label, so its -1.1 offset and its scale are in the label's
		// scaled space and follow the scale Create applies later.
		icon.transform.parent = dateLabel.transform;
		icon.transform.localPosition = new Vector3(-1.1f, 0f, 0f);
		icon.transform.localScale = Constant.Vector3.one * iconScale;
		rowOffset += 0.13f;
		labelObject = new GameObject("TimeText");
		CCText timeLabel = Helper.CreateText(labelObject, PopupConfiguration.CloudStorageMaterial(), defaultTime);
		timeLabel.Alignment = CCText.AlignmentMode.Left;
		timeLabel.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
		timeLabel.WordWrap = false;
		Popup.FitTextBoxInSpace(timeLabel, size.x * 0.625f, 0.13f, 1f);
		timeLabel.transform.parent = root.transform;
		timeLabel.transform.localPosition = new Vector3(size.x * 0.275f, size.y * rowTop - rowOffset, -0.15f);
		popup.mMaxDataScale = Mathf.Min(popup.mMaxDataScale, timeLabel.transform.localScale.x);
		icon = new GameObject("TimeIcon").AddComponent<SpriteRenderer>();
		icon.sprite = PopupConfiguration.CloudStorageTimeIcon();
		icon.transform.parent = timeLabel.transform;
		icon.transform.localPosition = new Vector3(-1.1f, 0f, 0f);
		icon.transform.localScale = Constant.Vector3.one * iconScale;
		rowOffset += 0.13f;
		labelObject = new GameObject("SheepText");
		CCText sheepLabel = Helper.CreateText(labelObject, PopupConfiguration.CloudStorageMaterial(), defaultSheep);
		sheepLabel.Alignment = CCText.AlignmentMode.Left;
		sheepLabel.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
		sheepLabel.WordWrap = false;
		Popup.FitTextBoxInSpace(sheepLabel, size.x * 0.35f, 0.3f, 1f);
		sheepLabel.transform.parent = root.transform;
		sheepLabel.transform.localPosition = new Vector3(size.x * 0.275f, size.y * rowTop - rowOffset, -0.15f);
		popup.mMaxDataScale = Mathf.Min(popup.mMaxDataScale, sheepLabel.transform.localScale.x);
		icon = new GameObject("SheepIcon").AddComponent<SpriteRenderer>();
		icon.sprite = PopupConfiguration.CloudStorageSheepIcon();
		icon.transform.parent = sheepLabel.transform;
		icon.transform.localPosition = new Vector3(-1.1f, 0f, 0f);
		icon.transform.localScale = Constant.Vector3.one * iconScale;
		// Gems share the sheep row without advancing rowOffset; the gem label starts at 58% of the
		// width and its icon sits closer, at -0.725.
		labelObject = new GameObject("GemText");
		CCText gemLabel = Helper.CreateText(labelObject, PopupConfiguration.CloudStorageMaterial(), defaultGems);
		gemLabel.Alignment = CCText.AlignmentMode.Left;
		gemLabel.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
		gemLabel.WordWrap = false;
		Popup.FitTextBoxInSpace(gemLabel, size.x * 0.35f, 0.3f, 1f);
		gemLabel.transform.parent = root.transform;
		gemLabel.transform.localPosition = new Vector3(size.x * 0.58f, size.y * rowTop - rowOffset, -0.15f);
		popup.mMaxDataScale = Mathf.Min(popup.mMaxDataScale, gemLabel.transform.localScale.x);
		icon = new GameObject("GemIcon").AddComponent<SpriteRenderer>();
		icon.sprite = PopupConfiguration.CloudStorageGemIcon();
		icon.transform.parent = gemLabel.transform;
		icon.transform.localPosition = new Vector3(-0.725f, 0f, 0f);
		icon.transform.localScale = Constant.Vector3.one * iconScale;
		rowOffset += 0.13f;
		// The device name is a UI Text on the canvas, sized from the config, rather than a CCText
		// in the box. Create positions it in world space after the boxes are placed.
		labelObject = new GameObject("Device");
		global::UnityEngine.UI.Text deviceLabel = labelObject.AddComponent<global::UnityEngine.UI.Text>();
		deviceLabel.fontSize = (int)PopupConfiguration.CloudStorageExtendedConfig().DeviceFontSize;
		deviceLabel.font = PopupConfiguration.CloudStorageExtendedConfig().DeviceFont;
		deviceLabel.color = PopupConfiguration.CloudStorageExtendedConfig().DeviceColor;
		deviceLabel.alignment = TextAnchor.MiddleLeft;
		deviceLabel.material = PopupConfiguration.CloudStorageExtendedConfig().DeviceMaterial;
		deviceLabel.text = defaultDevice;
		labelObject.transform.SetParent(canvas.transform);
		labelObject.transform.localScale = Constant.Vector3.one;
		labelObject.GetComponent<RectTransform>().sizeDelta = PopupConfiguration.CloudStorageExtendedConfig().DeviceSize;
		// This carrier holds the device icon inside the box and is added to mDataLabels, so the
		// icon scales with the other data rows even though the device text does not.
		GameObject deviceIconCarrier = new GameObject("DeviceIconCarrier");
		deviceIconCarrier.transform.parent = root.transform;
		deviceIconCarrier.transform.localPosition = new Vector3(size.x * 0.275f, size.y * rowTop - rowOffset, -0.15f);
		icon = new GameObject("DeviceIcon").AddComponent<SpriteRenderer>();
		icon.sprite = PopupConfiguration.CloudStorageDeviceIcon();
		icon.transform.parent = deviceIconCarrier.transform;
		icon.transform.localPosition = new Vector3(-1.1f, 0f, 0f);
		icon.transform.localScale = Constant.Vector3.one * iconScale;
		mDataLabels.Add(dateLabel.transform);
		mDataLabels.Add(timeLabel.transform);
		mDataLabels.Add(sheepLabel.transform);
		mDataLabels.Add(gemLabel.transform);
		mDataLabels.Add(deviceIconCarrier.transform);
		SnapshotBox snapshotBox = new SnapshotBox();
		snapshotBox.backgroundBox = background;
		snapshotBox.dateLabel = dateLabel;
		snapshotBox.timeLabel = timeLabel;
		snapshotBox.sheepLabel = sheepLabel;
		snapshotBox.gemLabel = gemLabel;
		snapshotBox.deviceLabel = deviceLabel;
		snapshotBox.overlayBox = overlay;
		snapshotBox.spinner = spinner;
		// The overlay is moved under the background, keeping z -0.2, so it stays in front of the
		// background.
		snapshotBox.overlayBox.gameObject.transform.SetParent(snapshotBox.backgroundBox.gameObject.transform);
		snapshotBox.overlayBox.gameObject.transform.localPosition = new Vector3(0f, 0f, -0.2f);
		// The box must be stored before CreateTextButton below, which writes the button parts into
		// popup.mSnapshotBoxLocal or mSnapshotBoxCloud.
		if (localSnapshot)
		{
			popup.mSnapshotBoxLocal = snapshotBox;
		}
		else
		{
			popup.mSnapshotBoxCloud = snapshotBox;
		}
		GameObject button = PopupCloudStorageExtended.CreateTextButton(new Vector2(0.9f * size.x, 0.2f), conflictType, localSnapshot, popup);
		button.transform.parent = root.transform;
		button.transform.localPosition = new Vector3(0.5f * size.x, 0.2f - 0.33f * border, -1f);
		return root;
	}

	/// <summary>
	/// Builds one action button whose root holds the collider and input handlers, and records its
	/// parts in the popup's matching snapshot box. UpdateButton later looks up the collider and
	/// handler on the button box's parent, which is this root.
	/// </summary>
	private static GameObject CreateTextButton(Vector2 buttonSize, CloudStorageManager.ConflictType conflictType, bool localSnapshot, PopupCloudStorageExtended popup)
	{
		// Each button gets its own copy of the material, which the StretchBox uses without making
		// another instance.
		Material material = new Material(PopupConfiguration.CloudStorageButtonMaterial());
		GameObject root = new GameObject("Button");
		// The root is centered on the button and the StretchBox is shifted back by half its size,
		// so the collider centered at the root covers the visible box.
		root.transform.localPosition = new Vector3(buttonSize.x * 0.5f, buttonSize.y * 0.5f, 0f);
		Sprite sprite = PopupConfiguration.SettingsProgressbarThumb();
		StretchBox buttonBox = new StretchBox(buttonSize.x, buttonSize.y, 0.185f, sprite, material, createNewMaterialInstance: false);
		buttonBox.gameObject.transform.parent = root.transform;
		buttonBox.gameObject.transform.localPosition = new Vector3(-buttonSize.x * 0.5f, (0f - buttonSize.y) * 0.53f, 0f);
		GameObject labelObject = new GameObject("Label");
		labelObject.transform.parent = buttonBox.gameObject.transform;
		labelObject.transform.localPosition = new Vector3(buttonSize.x * 0.5f, buttonSize.y * 0.55f, -0.1f);
		string defaultText = string.Empty;
		// The label text matches the title logic: upload and download without a Remote conflict,
		// and save A or B with one.
		switch (conflictType)
		{
		case CloudStorageManager.ConflictType.None:
		case CloudStorageManager.ConflictType.Local:
			defaultText = ((!localSnapshot) ? Language.Get("T_CLOUD_DOWNLOAD") : Language.Get("T_CLOUD_UPLOAD"));
			break;
		case CloudStorageManager.ConflictType.Remote:
			defaultText = ((!localSnapshot) ? Language.GetStringWithParams("T_CLOUD_CONFLICT_SAVE", "number", "B") : Language.GetStringWithParams("T_CLOUD_CONFLICT_SAVE", "number", "A"));
			break;
		}
		Material textMaterial = PopupConfiguration.CloudStorageButtonTextMaterial();
		CCText label = Helper.CreateText(labelObject, textMaterial, defaultText);
		Popup.FitTextBoxInSpace(label, buttonSize.x * 0.85f, buttonSize.y * 0.85f, 1f);
		popup.mMaxButtonScale = Mathf.Min(popup.mMaxButtonScale, label.transform.localScale.x);
		mButtonLabels.Add(label.transform);
		GameObject shadow = Helper.CreateTextShadow(labelObject, PopupConfiguration.CloudStorageButtonTextMaterial(), new Vector2(0f, -0.01f), 0f, new Color(0.133f, 0.314f, 0.455f));
		popup.mMaxButtonScale = Mathf.Min(popup.mMaxButtonScale, shadow.transform.localScale.x);
		mButtonLabels.Add(shadow.transform);
		if (localSnapshot)
		{
			popup.mSnapshotBoxLocal.buttonBox = buttonBox;
			popup.mSnapshotBoxLocal.buttonTextLabel = label;
			popup.mSnapshotBoxLocal.buttonTextShadowLabel = shadow.GetComponent<CCText>();
		}
		else
		{
			popup.mSnapshotBoxCloud.buttonBox = buttonBox;
			popup.mSnapshotBoxCloud.buttonTextLabel = label;
			popup.mSnapshotBoxCloud.buttonTextShadowLabel = shadow.GetComponent<CCText>();
		}
		// The collider is what makes the button pressable; UpdateButton disables it to block
		// presses while the button is hidden.
		BoxCollider boxCollider = root.AddComponent<BoxCollider>();
		boxCollider.size = new Vector3(buttonSize.x, buttonSize.y, 0.2f);
		boxCollider.center = new Vector3(0f, 0f, -0.2f);
		ModularInputHandler modularInputHandler = root.AddComponent<ModularInputHandler>();
		modularInputHandler.SetPriority(12000f);
		ButtonInputHandler buttonInputHandler = root.AddComponent<ButtonInputHandler>();
		// None and Local both open a confirmation before uploading or downloading. Remote resolves
		// the conflict at once, local with A and cloud with B.
		switch (conflictType)
		{
		case CloudStorageManager.ConflictType.None:
			if (localSnapshot)
			{
				buttonInputHandler.OnInputEnd += popup.PromptUploadToCloud;
			}
			else
			{
				buttonInputHandler.OnInputEnd += popup.PromptDownloadFromCloud;
			}
			break;
		case CloudStorageManager.ConflictType.Local:
			if (localSnapshot)
			{
				buttonInputHandler.OnInputEnd += popup.PromptUploadToCloud;
			}
			else
			{
				buttonInputHandler.OnInputEnd += popup.PromptDownloadFromCloud;
			}
			break;
		case CloudStorageManager.ConflictType.Remote:
			if (localSnapshot)
			{
				buttonInputHandler.OnInputEnd += popup.ResolveCloudConflictWithLocal;
			}
			else
			{
				buttonInputHandler.OnInputEnd += popup.ResolveCloudConflictWithCloud;
			}
			break;
		}
		return root;
	}

	/// <summary>
	/// Returns the target position captured in Create.
	/// </summary>
	protected override Vector3 GetPositionForRootObject()
	{
		return screenPosition;
	}

	/// <summary>
	/// Builds a speech-bubble background with centered text sized to 80% of the width and 40% of
	/// the height. The border size is the configured fraction times the width.
	/// </summary>
	protected static GameObject CreateBackgroundWithText(Vector2 size, string text, float borderDistance)
	{
		GameObject root = new GameObject("Popup_CloudStorageResolve");
		float border = PopupConfiguration.StretchBoxBorderSize() * size.x;
		Sprite sprite = PopupConfiguration.SpeechbubbleStretchbox();
		StretchBox background = new StretchBox(size.x, size.y, border, sprite, PopupConfiguration.EnvironmentTitleMaterial(), createNewMaterialInstance: true);
		background.gameObject.transform.parent = root.transform;
		GameObject textCarrier = new GameObject("TextboxCarrier");
		CCText textBox = textCarrier.AddComponent<CCText>();
		textBox.transform.parent = root.transform;
		textBox.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		textBox.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		Popup.SetUpTextBox(textBox, text, GlobalGameObjects.PopupProvider.materialText, createMaterialInstance: false);
		textBox.LineHeight = 1f;
		Material material = new Material(GlobalGameObjects.PopupProvider.materialSpeechBubble);
		textBox.GetComponent<Renderer>().material = material;
		// The two screen points convert the border from screen pixels into a world-space height
		// through the UI camera.
		Vector3 bottom = GlobalGameObjects.UICamera.ScreenToWorldPoint(Constant.Vector3.zero);
		Vector3 borderTop = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(0f, border, 0f));
		Popup.FitTextBoxInSpace(textBox, size.x * 0.8f, 0.4f * size.y, 0.15f);
		float borderHeight = borderTop.y - bottom.y;
		// The text is centered in the top 55% of the box below the border. Its y is the full
		// height minus half that space and minus the border height.
		float textSpace = size.y * 0.55f - borderHeight;
		textBox.gameObject.transform.localPosition = new Vector3(size.x * 0.5f, size.y - textSpace * 0.5f - borderHeight, -0.1f);
		return root;
	}

	/// <summary>
	/// Resolves a local conflict by keeping the local save. It clears the manual flag and disables
	/// the buttons, fades in the cloud spinner overlay and removes any message.
	/// </summary>
	public void ResolveLocalConflictWithLocal()
	{
		GlobalGameObjects.CloudStorageManager.ResolveLocalConflictWithLocal();
		GlobalGameObjects.CloudStorageManager.SetManualSynchronizationFlag(CloudStorageManager.ManualSyncFlag.None);
		UpdateButtons(enable: false);
		mSnapshotBoxCloud.ToggleSpinner(enable: true, affectOverlay: true, fadeOverlay: true);
		if (mSnapshotNotification != null)
		{
			UnityEngine.Object.Destroy(mSnapshotNotification.gameObject);
		}
	}

	public void ResolveLocalConflictWithCloud()
	{
		GlobalGameObjects.CloudStorageManager.ResolveLocalConflictWithCloud();
		GlobalGameObjects.CloudStorageManager.SetManualSynchronizationFlag(CloudStorageManager.ManualSyncFlag.None);
		UpdateButtons(enable: false);
		mSnapshotBoxLocal.ToggleSpinner(enable: true, affectOverlay: true, fadeOverlay: true);
	}

	/// <summary>
	/// Keeps save A, the local one in a Remote conflict, and shows the local box's spinner over a
	/// fading overlay until new data or a failure arrives.
	/// </summary>
	public void ResolveCloudConflictWithLocal()
	{
		GlobalGameObjects.CloudStorageManager.ResolveCloudConflictWithA();
		GlobalGameObjects.CloudStorageManager.SetManualSynchronizationFlag(CloudStorageManager.ManualSyncFlag.None);
		UpdateButtons(enable: false);
		mSnapshotBoxLocal.ToggleSpinner(enable: true, affectOverlay: true, fadeOverlay: true);
	}

	public void ResolveCloudConflictWithCloud()
	{
		GlobalGameObjects.CloudStorageManager.ResolveCloudConflictWithB();
		GlobalGameObjects.CloudStorageManager.SetManualSynchronizationFlag(CloudStorageManager.ManualSyncFlag.None);
		UpdateButtons(enable: false);
		mSnapshotBoxCloud.ToggleSpinner(enable: true, affectOverlay: true, fadeOverlay: true);
		if (mSnapshotNotification != null)
		{
			UnityEngine.Object.Destroy(mSnapshotNotification.gameObject);
		}
	}

	/// <summary>
	/// Keeps the base fade-in from ever receiving a percentage below 0.001.
	/// </summary>
	protected override void UpdateFadeIn(float percentage)
	{
		percentage = Mathf.Max(percentage, 0.001f);
		base.UpdateFadeIn(percentage);
	}

	/// <summary>
	/// Asks for confirmation before an upload and removes this popup; the cloud storage manager
	/// reopens it from either answer. The check keeps a second yes/no popup from opening while one
	/// is shown.
	/// </summary>
	public void PromptUploadToCloud()
	{
		if (!(PopupQueue.currentlyOpenPopupParameters is PopupQueue.PopupYesNoTextParameters))
		{
			PopupQueue.CreatePopup<PopupYesNoText>(new PopupQueue.PopupYesNoTextParameters
			{
				Title = Language.Get("T_CLOUD_SETTINGS_HEADLINE"),
				Text = Language.Get("T_CLOUD_CONFIRM_UPLOAD"),
				ShouldPause = true,
				ResourceDisplayVisibility = PopupQueue.Visibility.kHide,
				XpBarVisibility = PopupQueue.Visibility.kHide,
				ShopVisibility = PopupQueue.Visibility.kHide,
				AddBackgroundPlane = true,
				CallbackConfirm = delegate
				{
					// Only in conflict mode is the manual Upload flag set before reopening. Create
					// acts on that flag only when the reopened popup has no conflict, and clears
					// it otherwise.
					if (conflictType != CloudStorageManager.ConflictType.None)
					{
						GlobalGameObjects.CloudStorageManager.SetManualSynchronizationFlag(CloudStorageManager.ManualSyncFlag.Upload);
					}
					GlobalGameObjects.CloudStorageManager.OpenPopup(fromSettingsPopup: true, reopenWithLocalConflict: false);
				},
				CallbackCancel = delegate
				{
					// Cancelling clears any pending flag and reopens the popup, keeping the local
					// conflict view if this popup showed one.
					GlobalGameObjects.CloudStorageManager.SetManualSynchronizationFlag(CloudStorageManager.ManualSyncFlag.None);
					GlobalGameObjects.CloudStorageManager.OpenPopup(fromSettingsPopup: true, reopenWithLocalConflict: conflictType == CloudStorageManager.ConflictType.Local);
				}
			});
			// RemovePopup skips mCloseCallback, so closing for the prompt does not report a close.
			RemovePopup();
		}
	}

	public void PromptDownloadFromCloud()
	{
		if (!(PopupQueue.currentlyOpenPopupParameters is PopupQueue.PopupYesNoTextParameters))
		{
			PopupQueue.CreatePopup<PopupYesNoText>(new PopupQueue.PopupYesNoTextParameters
			{
				Title = Language.Get("T_CLOUD_SETTINGS_HEADLINE"),
				Text = Language.Get("T_CLOUD_CONFIRM_DOWNLOAD"),
				ShouldPause = true,
				ResourceDisplayVisibility = PopupQueue.Visibility.kHide,
				XpBarVisibility = PopupQueue.Visibility.kHide,
				ShopVisibility = PopupQueue.Visibility.kHide,
				AddBackgroundPlane = true,
				CallbackConfirm = delegate
				{
					if (conflictType != CloudStorageManager.ConflictType.None)
					{
						GlobalGameObjects.CloudStorageManager.SetManualSynchronizationFlag(CloudStorageManager.ManualSyncFlag.Download);
					}
					GlobalGameObjects.CloudStorageManager.OpenPopup(fromSettingsPopup: true, reopenWithLocalConflict: false);
				},
				CallbackCancel = delegate
				{
					GlobalGameObjects.CloudStorageManager.SetManualSynchronizationFlag(CloudStorageManager.ManualSyncFlag.None);
					GlobalGameObjects.CloudStorageManager.OpenPopup(fromSettingsPopup: true, reopenWithLocalConflict: conflictType == CloudStorageManager.ConflictType.Local);
				}
			});
			RemovePopup();
		}
	}

	/// <summary>
	/// Starts an upload and logs it, clears the manual flag, and disables the switch while dimming
	/// both of its labels. It also disables both buttons and shows the cloud spinner over a fading
	/// overlay.
	/// </summary>
	public void UploadToCloud()
	{
		GlobalGameObjects.CloudStorageManager.UploadSavegame();
		GoogleAnalyticsHandler.LogEvent("CLOUD_STORAGE_UPDATE", "manual upload", 0);
		// With the flag cleared, later switch changes are handled by OnSwitchToggled again.
		GlobalGameObjects.CloudStorageManager.SetManualSynchronizationFlag(CloudStorageManager.ManualSyncFlag.None);
		mToggle.UpdateButtonToggle(enable: false);
		textBoxOff.GetComponent<Renderer>().material = PopupConfiguration.TextToggledOff();
		textBoxOn.GetComponent<Renderer>().material = PopupConfiguration.TextToggledOff();
		UpdateButtons(enable: false);
		mSnapshotBoxCloud.ToggleSpinner(enable: true, affectOverlay: true, fadeOverlay: true);
		// The local box hides its spinner and overlay instantly, since only the cloud side is
		// being written.
		mSnapshotBoxLocal.ToggleSpinner(enable: false, affectOverlay: true, fadeOverlay: false);
		if (mSnapshotNotification != null)
		{
			UnityEngine.Object.Destroy(mSnapshotNotification.gameObject);
		}
	}

	/// <summary>
	/// Mirrors UploadToCloud for a download. Here the local box shows the spinner with a fading
	/// overlay and the cloud box is cleared instantly.
	/// </summary>
	public void DownloadFromCloud()
	{
		GlobalGameObjects.CloudStorageManager.DownloadSavegame();
		GoogleAnalyticsHandler.LogEvent("CLOUD_STORAGE_UPDATE", "manual download", 0);
		GlobalGameObjects.CloudStorageManager.SetManualSynchronizationFlag(CloudStorageManager.ManualSyncFlag.None);
		mToggle.UpdateButtonToggle(enable: false);
		textBoxOff.GetComponent<Renderer>().material = PopupConfiguration.TextToggledOff();
		textBoxOn.GetComponent<Renderer>().material = PopupConfiguration.TextToggledOff();
		UpdateButtons(enable: false);
		mSnapshotBoxLocal.ToggleSpinner(enable: true, affectOverlay: true, fadeOverlay: true);
		mSnapshotBoxCloud.ToggleSpinner(enable: false, affectOverlay: true, fadeOverlay: false);
	}

	/// <summary>
	/// Both buttons always change together; UpdateSnapshotBox instead uses UpdateButton to enable
	/// them one at a time.
	/// </summary>
	private void UpdateButtons(bool enable)
	{
		UpdateButton(mSnapshotBoxLocal, enable);
		UpdateButton(mSnapshotBoxCloud, enable);
	}

	/// <summary>
	/// Hides or shows a button by setting the alpha of its box, label and shadow to 0 or 1, and
	/// switches its collider with it.
	/// </summary>
	private void UpdateButton(SnapshotBox box, bool enable)
	{
		box.buttonBox.gameObject.transform.parent.GetComponent<BoxCollider>().enabled = enable;
		Color color = box.buttonBox.GetColor();
		color.a = (enable ? 1 : 0);
		box.buttonBox.SetColor(color);
		color = box.buttonTextLabel.Color;
		color.a = (enable ? 1 : 0);
		box.buttonTextLabel.Color = color;
		color = box.buttonTextShadowLabel.Color;
		color.a = (enable ? 1 : 0);
		box.buttonTextShadowLabel.Color = color;
		// When a gamepad holds the highlight on a button that is being hidden, the highlight moves
		// to the close button. Focus is then never left on an unpressable button.
		if (!enable && mInputHandler != null && mInputHandler.GetClaimedGamepadIndex() >= 0)
		{
			InputHandler buttonHandler = box.buttonBox.gameObject.transform.parent.GetComponent<InputHandler>();
			InputHandler highlightedInputHandler = mInputHandler.GetHighlightedInputHandler();
			if (highlightedInputHandler == buttonHandler)
			{
				mInputHandler.HighlightInputHandler(mBackButtonInputHandler);
			}
		}
	}

	/// <summary>
	/// Shows a centered message inside the cloud box, at 80% of its width and 60% of its height,
	/// and makes the cloud overlay opaque behind it.
	/// </summary>
	private void CreateSnapshotMessage(string text)
	{
		// Removes the previous message first, so only one exists; the reference is replaced at
		// once.
		if (mSnapshotNotification != null)
		{
			UnityEngine.Object.Destroy(mSnapshotNotification.gameObject);
		}
		mSnapshotNotification = Helper.CreateText(new GameObject("Notification"), PopupConfiguration.CloudStorageMaterial(), text);
		// The message is parented to the cloud overlay, so it sits in that box and in front of it
		// at z -0.25.
		mSnapshotNotification.transform.parent = mSnapshotBoxCloud.overlayBox.gameObject.transform;
		mSnapshotNotification.gameObject.layer = LayerID.UI;
		mSnapshotNotification.Alignment = CCText.AlignmentMode.Center;
		mSnapshotNotification.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		Popup.FitTextBoxInSpace(mSnapshotNotification, mSnapshotBoxSize.x * 0.8f, mSnapshotBoxSize.y * 0.6f, 0.125f);
		mSnapshotNotification.transform.localPosition = new Vector3(0.5f * mSnapshotBoxSize.x, 0.55f * mSnapshotBoxSize.y, -0.25f);
		// Set without a fade, so the message is readable at once.
		mSnapshotBoxCloud.ToggleOverlay(enable: true);
	}

	/// <summary>
	/// The user-facing close: unregisters the observer, reports the close through mCloseCallback,
	/// then removes the popup object.
	/// </summary>
	public override void ClosePopup()
	{
		if (GlobalGameObjects.CloudStorageManager != null)
		{
			GlobalGameObjects.CloudStorageManager.RemoveObserver(this);
		}
		if (mCloseCallback != null)
		{
			mCloseCallback(this);
		}
		Popup.RemovePopup(base.gameObject);
	}

	/// <summary>
	/// Removes the popup without invoking mCloseCallback; the confirmation prompts use it before
	/// the manager reopens the popup.
	/// </summary>
	public void RemovePopup()
	{
		if (GlobalGameObjects.CloudStorageManager != null)
		{
			GlobalGameObjects.CloudStorageManager.RemoveObserver(this);
		}
		Popup.RemovePopup(base.gameObject);
	}

	/// <summary>
	/// Keeps the handler the base creates so UpdateButton can move the gamepad highlight.
	/// </summary>
	protected override PopupInputhandler AddPopupInputhandler()
	{
		mInputHandler = base.AddPopupInputhandler();
		return mInputHandler;
	}

	public CloudStorageManager.ConflictType GetConflictType()
	{
		return conflictType;
	}
}
