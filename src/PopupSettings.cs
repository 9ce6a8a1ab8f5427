/*
 * Builds and runs an in-game and main-menu settings popup: Create sizes the panel from which
 * social-gaming and cloud-storage modules are active, then assembles a headline background, a
 * right and a left column of buttons, an optional bottom row of service buttons, a close button
 * and two volume sliders, and centers the whole panel on screen. The static flags Create sets are
 * read later by the instance layout methods and button handlers, so Create must finish setting
 * them before any of those run. GetRightButtons must run before GetLeftButtons, because it
 * measures the shared defaultButtonSize that the left column depends on. Every button handler
 * checks and sets the static buttonPress flag, so only one action runs per opening. Most handlers
 * open a follow-up popup through PopupQueue and then remove this one.
 */
using System;
using UnityEngine;

public class PopupSettings : Popup
{
	protected Vector3 mScreenOffset = Constant.Vector3.zero; 
	private Vector3 screenPosition; 
	/// <summary>
	/// Copied from ScreenData in Create. It is static, so each new popup overwrites the value for
	/// all instances.
	/// </summary>
	private static float densityScale;
	/// <summary>
	/// Filled only by the AddPopupInputhandler override, which keeps the handler the base class
	/// creates.
	/// </summary>
	private PopupInputhandler mInputHandler;
	/// <summary>
	/// Starts at -1, so the first slider callback with any value above -0.99 passes the 0.01 change
	/// test and records that value.
	/// </summary>
	private float soundSliderVolume = -1;
	/// <summary>
	/// These flags are static: Create writes them and the instance methods read them, so the most
	/// recent Create decides every instance's layout and behavior.
	/// </summary>
	private static bool isMainMenu;
	private static bool hasPlayServices;
	private static bool hasGameCenter;
	private static bool hasCloudSave;
	/// <summary>
	/// Shared single-action lock. Create resets it to false, and the first handled button sets it,
	/// blocking every other handler until the next Create.
	/// </summary>
	private static bool buttonPress;
	/// <summary>
	/// Rendered size of the info button, measured in GetRightButtons. It stays a zero vector until
	/// that call, and GetLeftButtons uses it for spacing.
	/// </summary>
	private Vector2 defaultButtonSize;

	/// <summary>
	/// Pauses if asked, detects services, builds every part while the background is still at the
	/// world origin with unit scale, and then moves and scales the finished panel. Because of that
	/// origin, setting a child's localPosition before or after parenting gives the same result.
	/// </summary>
	public static Popup Create (PopupQueue.PopupSettingsParameters param)
	{
		if (param.ShouldPause) {
			StopTimeScale ();
		}

		// A module type of "googleplay" or "gamecenter" picks which bottom row GetBottomButtons
		// builds. If neither matches, the row is skipped and the panel is shorter.
		hasPlayServices = miberen.AbstractManager<galrerel.SocialGamingManager, miberen.SocialGamingConnector, galrerel.SocialGamingManager.Delegate>.Instance.GetModuleType ("DefaultModule") == "googleplay";
		hasGameCenter = miberen.AbstractManager<galrerel.SocialGamingManager, miberen.SocialGamingConnector, galrerel.SocialGamingManager.Delegate>.Instance.GetModuleType ("DefaultModule") == "gamecenter";
		// Cloud save counts as available for either the "googleplay" or the "icloud" storage
		// module. It only adds a button inside an existing bottom row.
		hasCloudSave = miberen.AbstractManager<galrerel.CloudStorageManager, miberen.CloudStorageConnector, galrerel.CloudStorageManager.Delegate>.Instance.GetModuleType ("DefaultModule") == "googleplay" ||
		miberen.AbstractManager<galrerel.CloudStorageManager, miberen.CloudStorageConnector, galrerel.CloudStorageManager.Delegate>.Instance.GetModuleType ("DefaultModule") == "icloud";

		isMainMenu = param.isMainmenu;
		buttonPress = false;
		// When a service row exists, the extra 0.15 of height makes room for it. For example, with
		// services the headline offset is 1.6 * 0.09 = 0.144, and without them it is 1.45 * 0.09 =
		// 0.1305.
		Vector2 size = hasPlayServices || hasGameCenter ? new Vector2 (2.25f, 1.6f) : new Vector2 (2.25f, 1.45f);
		float headlineOffset = size.y * 0.09f;
		densityScale = ScreenData.densityScale;
		// On the main menu only the density scale is applied. In game, it is also multiplied by
		// the available screen height from Config.
		float screenScale = param.isMainmenu ? densityScale : Config.GetAvailableScreenHeight (true) * densityScale;
		// Derived from the world-space top edge of the UI camera. The value serves as the box
		// border, the close-button scale and the inset for the close button and side columns.
		float distBorderAndIconCenter = GlobalGameObjects.UICamera.ScreenToWorldPoint (new Vector3 (Screen.width, Screen.height, 0)).y / 63;
		int layerID = LayerID.UI;

		GameObject background = CreateBackgroundWithHeadline (size, param.Headline, distBorderAndIconCenter, headlineOffset);
		background.layer = layerID;
		// Attaching the component to the background makes the background the popup's root.
		// Removing that root removes every part created below.
		PopupSettings settingsPopup = background.AddComponent<PopupSettings> ();
		settingsPopup.screenPosition = param.Target.transform.position;
		settingsPopup.mPauseGame = param.ShouldPause;
		settingsPopup.mCancelCallback += param.CallbackClose;
		settingsPopup.mBlockInputs = true;

		// Must come before GetLeftButtons, because this call measures defaultButtonSize.
		GameObject rightButtons = settingsPopup.GetRightButtons (size, param.ShouldPause, distBorderAndIconCenter);
		// Both side columns start at 75% of the panel height and stack downward from there, using
		// the negative Y offsets computed inside them.
		rightButtons.transform.localPosition = new Vector3 (rightButtons.transform.localPosition.x, size.y * 0.75f, rightButtons.transform.localPosition.z);
		rightButtons.transform.parent = background.transform;

		GameObject leftButtons = settingsPopup.GetLeftButtons (size, param.ShouldPause, distBorderAndIconCenter);
		leftButtons.transform.parent = background.transform;
		leftButtons.transform.localPosition = new Vector3 (leftButtons.transform.localPosition.x, size.y * 0.75f, leftButtons.transform.localPosition.z);

		// The bottom row is built only when a social-gaming module was detected, which matches the
		// taller panel size chosen above.
		if (hasGameCenter || hasPlayServices) {
			GameObject bottomButtons = settingsPopup.GetBottomButtons (size, param.ShouldPause, distBorderAndIconCenter);
			bottomButtons.transform.parent = background.transform;
		}

		float scaleFactor = distBorderAndIconCenter;

		// The close button routes through ClosePopup, so closing with it runs the cancel callback
		// and the buttonPress lock.
		GameObject closeButton = CreateCloseButton (PopupConfiguration.CloseButton (), new ButtonInputHandler.InputEndDelegate (settingsPopup.ClosePopup), settingsPopup.transform, new Color32 (174, 218, 255, 255));
		// Placed at the top-right corner (size.x, size.y), moved inward by a sixth of the border
		// on each axis and slightly forward on Z.
		closeButton.transform.localPosition = new Vector3 (size.x - distBorderAndIconCenter / 6f, size.y - distBorderAndIconCenter / 6f, -0.05f);
		closeButton.transform.localScale = Constant.Vector3.one * scaleFactor;

		// With width 2.25 the box is 1.125 wide, so its left edge lands at (2.25 - 1.125) * 0.5 =
		// 0.5625, centering it horizontally. With height 1.6 its bottom sits at 1.2 - 0.65 = 0.55,
		// just under the side columns' start.
		Vector2 sliderSize = new Vector2 (size.x * 0.5f, 0.65f);
		GameObject sliders = CreateSliderBox (sliderSize, FONT_SIZE_TEXT, settingsPopup);
		sliders.transform.parent = background.transform;
		sliders.transform.localPosition = new Vector3 ((size.x - sliderSize.x) * 0.5f, size.y * 0.75f - sliderSize.y, -0.075f);


		Vector3 position = Vector3.zero;
		// The in-game center uses half of the screen height minus the ad height. The main-menu
		// center uses the full screen height.
		if (isMainMenu) {
			position = GlobalGameObjects.UICamera.ScreenToWorldPoint (new Vector3 (Screen.width * 0.5f, Screen.height * 0.5f, 1));
		}
		else {
			position = GlobalGameObjects.UICamera.ScreenToWorldPoint (new Vector3 (Screen.width * 0.5f, (Screen.height - Config.GetAdHeight (true)) * 0.5f, 1));
		}

		// The panel's local layout runs from 0 to size on each axis. Subtracting half the scaled
		// size moves its origin so the middle of the panel sits on the computed center.
		position.x -= size.x * 0.5f * screenScale;
		position.y -= size.y * 0.5f * screenScale;
		background.transform.position = position;
		background.transform.localScale = Constant.Vector3.one * screenScale;

		// Runs after every part exists, so helper objects created with other layers all end on the
		// UI layer.
		Transform[] children = background.GetComponentsInChildren<Transform> ();
		foreach (Transform child in children) {
			child.gameObject.layer = layerID;
		}

		GoogleAnalyticsHandler.LogView ("SETTINGS_POPUP");

		return settingsPopup;
	}


	/// <summary>
	/// Creates the root object, adds a headline near the top, then a back and a front stretch box.
	/// The front box sits 0.02 closer on Z, so it draws over the back one.
	/// </summary>
	private static GameObject CreateBackgroundWithHeadline (Vector2 size, string headline, float border, float headlineOffset)
	{
		GameObject settingsPopup = new GameObject ("Popup_Settings");

		Vector2 iconSize = PopupConfiguration.SettingsHeadlineSize ();
		GameObject head = CreateHeadline (iconSize, headline, PopupConfiguration.IconSettingsGear (), new Vector4 (174, 218, 255, 255) / 255.0f, FONT_SIZE_TEXT);
		head.transform.parent = settingsPopup.transform;
		// The headline is centered horizontally and placed its own height plus 15% of the border
		// below the top edge.
		head.transform.localPosition = new Vector3 (size.x * 0.5f, size.y - iconSize.y - border*0.15f, -0.075f);
		head.layer = settingsPopup.gameObject.layer;

		// The final false argument is the only difference from the front box's constructor call,
		// apart from the sprite.
		StretchBox boxBack = new StretchBox (size.x, size.y, border, PopupConfiguration.SettingsBackgroundBack (), PopupConfiguration.PopupBackgroundMaterial (), false);
		boxBack.gameObject.transform.parent = settingsPopup.transform;
		boxBack.gameObject.layer = settingsPopup.gameObject.layer;
		StretchBox boxFront = new StretchBox (size.x, size.y, border, PopupConfiguration.SettingsBackgroundFront (), PopupConfiguration.PopupBackgroundMaterial ());
		boxFront.gameObject.transform.parent = settingsPopup.transform;
		boxFront.gameObject.transform.localPosition = new Vector3 (0, 0, -0.02f);
		boxFront.gameObject.layer = settingsPopup.gameObject.layer;
		boxFront.SetColor (new Color (240f / 255f, 238f / 255f, 190f / 255f, 1f));

		return settingsPopup;
	}

	/// <summary>
	/// Builds a tinted box and two sliders, one for music and one for sound effects. Each slider
	/// reports changes to this popup and starts at the current Config volume. The sound slider also
	/// becomes the popup's default input handler.
	/// </summary>
	private static GameObject CreateSliderBox (Vector2 size, float border, PopupSettings popup)
	{
		GameObject sliders = new GameObject ("Sliders");

		StretchBox sliderBox = new StretchBox (size.x, size.y, border, PopupConfiguration.SettingsSliderBackground (), PopupConfiguration.PopupBackgroundMaterial (), true);
		sliderBox.gameObject.transform.parent = sliders.transform;
		sliderBox.SetColor (new Color (254f / 255f, 254f / 255f, 218f / 255f, 1f));

		Vector4 background = new Vector4 (196f / 255f, 196f / 255f, 143f / 255f, 1f);
		Vector4 fill = new Vector4 (110f / 255f, 159f / 255f, 202f / 255f, 1f);
		Vector4 thumb = new Vector4 (255f / 255f, 255f / 255, 255f / 255f, 1f);

		// The sliders' root was just created and is not yet parented, so its position is the
		// origin. With a height of 0.65, the music slider sits at 0.65 * 0.675 ≈ 0.439.
		Vector3 pos = new Vector3 (sliders.transform.position.x + size.x * 0.05f, sliders.transform.position.y + size.y * 0.675f, sliders.transform.position.z - 0.05f);
		GameObject musicSlider = new GameObject ("MusicSlider");
		Slider slider0 = musicSlider.AddComponent<Slider> ();
		slider0.Init (pos, new Vector2 (size.x * 0.9f, size.y * 0.065f), 12000f, border*0.5f, PopupConfiguration.SettingsProgressbarBackground (), background, PopupConfiguration.SettingsProgressbarBackground (), fill, PopupConfiguration.SettingsProgressbarThumb (), thumb, PopupConfiguration.SettingsProgressbarMusicIcon (), 0.24f, 0f, 1f, 0.5f, PopupConfiguration.SettingsProgressbarMaterial (), new Action<float> (popup.SetMusicVolume), "MusicSliderSound");
		musicSlider.transform.parent = sliders.transform;
		slider0.SetValue (Config.musicVolume);

		// The sound slider sits lower, at 0.65 * 0.265 ≈ 0.172, with the same width and depth as
		// the music slider.
		pos = new Vector3 (sliders.transform.position.x + size.x * 0.05f, sliders.transform.position.y + size.y * 0.265f, sliders.transform.position.z - 0.05f);
		GameObject soundSlider = new GameObject ("SoundSlider");
		Slider slider1 = soundSlider.AddComponent<Slider> ();
		slider1.Init(pos, new Vector2(size.x*0.9f, size.y*0.065f), 12000f, border*0.5f, PopupConfiguration.SettingsProgressbarBackground(), background, PopupConfiguration.SettingsProgressbarBackground(),fill, PopupConfiguration.SettingsProgressbarThumb() , thumb, PopupConfiguration.SettingsProgressbarSoundIcon(), 0.24f, 0f, 1f, 0.5f, PopupConfiguration.SettingsProgressbarMaterial(), new Action<float>(popup.SetSoundVolume), "SoundEffectsSliderSound");
		soundSlider.transform.parent = sliders.transform;
		slider1.SetValue(Config.soundVolume);

		// Takes the InputHandler component that the sound slider's object carries after Init.
		popup.defaultInputHandler = soundSlider.GetComponent<InputHandler> ();
		return sliders;
	}

	/// <summary>
	/// Returns the position of the target object passed in Create's parameters.
	/// </summary>
	protected override Vector3 GetPositionForRootObject ()
	{
		return screenPosition;
	}

	/// <summary>
	/// Stacks buttons downward from the carrier's origin. The main menu shows statistics and
	/// notifications. In game it shows home, statistics and notifications. Each button shares one X
	/// position inset from the left edge.
	/// </summary>
	protected virtual GameObject GetLeftButtons (Vector2 size, bool shouldPauseGame, float borderDistance)
	{
		Vector3 worldNull = GlobalGameObjects.UICamera.ScreenToWorldPoint (Constant.Vector3.zero);
		// Converts a border width given in screen pixels (box border size times panel width) into
		// world units. It does this by taking the difference of two ScreenToWorldPoint results
		// along X.
		Vector3 worldBorder = GlobalGameObjects.UICamera.ScreenToWorldPoint (new Vector3 (PopupConfiguration.StretchBoxBorderSize () * size.x, 0, 0));
		float UI_BORDER_SIZE = worldBorder.x - worldNull.x;
		float offsetY = 0;
		float scaleButtons = size.x * 0.125f;
		float offset = 0.25f;
		GameObject buttonCarrier = new GameObject ("buttonCarrier");

		// The first button starts lower on the main menu (0.85 button heights) than in game (0.3).
		// This is because the in-game column holds three buttons instead of two.
		if (isMainMenu) {
			GameObject achievements = BasicButton.CreateButton ("button_stats", PopupConfiguration.ButtonStats (), new ButtonInputHandler.InputEndDelegate (OpenStatisticsPopup), buttonCarrier.transform, 12000f);
			offsetY = -defaultButtonSize.y * scaleButtons * 0.85f;
			achievements.transform.parent = buttonCarrier.transform;
			achievements.transform.localPosition = new Vector3 (defaultButtonSize.x / 2 * scaleButtons + UI_BORDER_SIZE / scaleButtons + offset - borderDistance * 0.05f, offsetY, -0.1f);
			// The negative X scale mirrors the button sprite horizontally at the button scale of
			// size.x * 0.125, which is 0.28125 for a width of 2.25.
			achievements.transform.localScale = new Vector3 (-1, 1, 1) * scaleButtons;

			GameObject notifications = BasicButton.CreateButton ("button_notify", PopupConfiguration.ButtonNotifications (), new ButtonInputHandler.InputEndDelegate (OpenNotificationsPopup), buttonCarrier.transform, 12000f);
			offsetY -= 0.5f * defaultButtonSize.y * scaleButtons + 0.775f * offset;
			notifications.transform.parent = buttonCarrier.transform;
			notifications.transform.localPosition = new Vector3 (defaultButtonSize.x / 2 * scaleButtons + UI_BORDER_SIZE / scaleButtons + offset - borderDistance * 0.05f, offsetY, -0.1f);
			notifications.transform.localScale = new Vector3 (-1, 1, 1) * scaleButtons;
		}
		else {
			GameObject home = BasicButton.CreateButton ("button_home", PopupConfiguration.ButtonHome (), new ButtonInputHandler.InputEndDelegate (OpenMainMenu), buttonCarrier.transform, 12000f);
			offsetY = -defaultButtonSize.y * scaleButtons * 0.3f;
			home.transform.parent = buttonCarrier.transform;
			home.transform.localPosition = new Vector3 (defaultButtonSize.x / 2 * scaleButtons + UI_BORDER_SIZE / scaleButtons + offset - borderDistance * 0.05f, offsetY, -0.1f);
			home.transform.localScale = new Vector3 (-1, 1, 1) * scaleButtons;

			GameObject statistics = BasicButton.CreateButton ("button_stats", PopupConfiguration.ButtonStats (), new ButtonInputHandler.InputEndDelegate (OpenStatisticsPopup), buttonCarrier.transform, 12000f);
			// Each step down is half a scaled button height plus 0.7 * 0.25 = 0.175. The main-menu
			// column uses 0.775 * 0.25 ≈ 0.194.
			offsetY -= 0.5f * defaultButtonSize.y * scaleButtons + 0.7f * offset;
			statistics.transform.parent = buttonCarrier.transform;
			statistics.transform.localPosition = new Vector3 (defaultButtonSize.x / 2 * scaleButtons + UI_BORDER_SIZE / scaleButtons + offset - borderDistance * 0.05f, offsetY, -0.1f);
			statistics.transform.localScale = new Vector3 (-1, 1, 1) * scaleButtons;

			GameObject notifications = BasicButton.CreateButton ("button_notify", PopupConfiguration.ButtonNotifications (), new ButtonInputHandler.InputEndDelegate (OpenNotificationsPopup), buttonCarrier.transform, 12000f);
			offsetY -= 0.5f * defaultButtonSize.y * scaleButtons + 0.7f * offset;
			notifications.transform.parent = buttonCarrier.transform;
			notifications.transform.localPosition = new Vector3 (defaultButtonSize.x / 2 * scaleButtons + UI_BORDER_SIZE / scaleButtons + offset - borderDistance * 0.05f, offsetY, -0.1f);
			notifications.transform.localScale = new Vector3 (-1, 1, 1) * scaleButtons;
		}

		return buttonCarrier;
	}

	/// <summary>
	/// Builds a tinted strip with leaderboard, achievements and optional cloud buttons for the
	/// "gamecenter" module. For the "googleplay" module it adds an icon and a quests button as
	/// well. All buttons share one Y position, and their X positions are measured from the panel's
	/// horizontal center.
	/// </summary>
	protected virtual GameObject GetBottomButtons (Vector2 size, bool shouldPauseGame, float borderDistance)
	{
		Vector3 worldNull = GlobalGameObjects.UICamera.ScreenToWorldPoint (Constant.Vector3.zero);
		Vector3 worldBorder = GlobalGameObjects.UICamera.ScreenToWorldPoint (new Vector3 (PopupConfiguration.StretchBoxBorderSize () * size.x, 0, 0));
		float UI_BORDER_SIZE = worldBorder.x - worldNull.x;

		float scaleButtons = size.x * 0.125f;
		float offset = 0.25f;
		GameObject buttonCarrier = new GameObject ("bottomButtonCarrier");
		float sliderY = 0.13f;

		if (hasGameCenter) {
			// The box width and left edge are chosen so that the box stays centered. Either 0.15 +
			// 0.7/2 or 0.2225 + 0.555/2 gives 0.5 of the panel width.
			Vector2 sliderBoxSize = hasCloudSave == true ? new Vector2 (size.x * 0.7f, size.y * 0.115f) : new Vector2 (size.x * 0.555f, size.y * 0.115f);
			StretchBox boxSlider = new StretchBox (sliderBoxSize.x, sliderBoxSize.y, FONT_SIZE_TEXT, PopupConfiguration.SettingsSliderBackground (), PopupConfiguration.PopupBackgroundMaterial (), true);
			boxSlider.gameObject.transform.parent = buttonCarrier.transform;
			boxSlider.gameObject.transform.localPosition = hasCloudSave == true ? new Vector3 (0.15f * size.x, size.y * 0.14f, -0.05f) : new Vector3 (0.2225f * size.x, size.y * 0.14f, -0.05f);
			boxSlider.SetColor (new Color (254f / 255f, 254f / 255f, 218f / 255f, 1f));

			GameObject leaderboard = BasicButton.CreateButton ("button_leaderboard", PopupConfiguration.ButtonAppleLeaderboard (), new ButtonInputHandler.InputEndDelegate (OpenLeaderbord), buttonCarrier.transform, 12000f);
			// The leaderboard sits left of center by half its scaled width, the border term and a
			// gap. The gap is 1.10 * 0.25 = 0.275 with cloud save and 0.75 * 0.25 = 0.1875
			// without.
			float positionX = 0.5f * size.x - leaderboard.GetComponent<Renderer> ().bounds.size.x / 2 * scaleButtons - UI_BORDER_SIZE / scaleButtons - (hasCloudSave ? 1.10f * offset : 0.75f * offset);
			float positionY = size.y * sliderY + leaderboard.GetComponent<Renderer> ().bounds.size.y / 2 * scaleButtons;
			float distanceZ = -0.15f;
			leaderboard.transform.parent = buttonCarrier.transform;
			leaderboard.transform.localPosition = new Vector3 (positionX, positionY, distanceZ);
			leaderboard.transform.localScale = Constant.Vector3.one * scaleButtons;

			GameObject achievements = BasicButton.CreateButton ("button_achievements", PopupConfiguration.ButtonAppleAchievements (), new ButtonInputHandler.InputEndDelegate (OpenAchievements), buttonCarrier.transform, 12000f);
			achievements.transform.parent = buttonCarrier.transform;
			// With cloud save the achievements button stays at the center. Without it, the button
			// shifts right by 1.3 * 0.25 = 0.325, to 1.45 for a width of 2.25.
			positionX = 0.5f * size.x - (hasCloudSave ? 0 : -1.3f * offset);
			achievements.transform.localPosition = new Vector3 (positionX, positionY, distanceZ);
			achievements.transform.localScale = Constant.Vector3.one * scaleButtons;

			if (hasCloudSave) {
				GameObject cloudStorage = BasicButton.CreateButton ("button_cloudstorage", PopupConfiguration.ButtonICloud (), new ButtonInputHandler.InputEndDelegate (OpenCloudStorage), buttonCarrier.transform, 12000f);
				cloudStorage.transform.parent = buttonCarrier.transform;
				positionX = 0.5f * size.x + cloudStorage.GetComponent<Renderer> ().bounds.size.x / 2 * scaleButtons + UI_BORDER_SIZE / scaleButtons + 1.10f * offset;
				cloudStorage.transform.localPosition = new Vector3 (positionX, positionY, distanceZ);
				cloudStorage.transform.localScale = Constant.Vector3.one * scaleButtons;
			}
		}
		else if (hasPlayServices) {
			// Here too the box stays centered: 0.075 + 0.85/2 and 0.15 + 0.7/2 both equal 0.5 of
			// the panel width.
			Vector2 sliderBoxSize = hasCloudSave == true ? new Vector2 (size.x * 0.85f, size.y * 0.115f) : new Vector2 (size.x * 0.7f, size.y * 0.115f);
			StretchBox boxSlider = new StretchBox (sliderBoxSize.x, sliderBoxSize.y, FONT_SIZE_TEXT, PopupConfiguration.SettingsSliderBackground (), PopupConfiguration.PopupBackgroundMaterial (), true);
			boxSlider.gameObject.transform.parent = buttonCarrier.transform;
			boxSlider.gameObject.transform.localPosition = hasCloudSave == true ? new Vector3 (0.075f * size.x, size.y * 0.14f, -0.05f) : new Vector3 (0.15f * size.x, size.y * 0.14f, -0.05f);
			boxSlider.SetColor (new Color (254f / 255f, 254f / 255f, 218f / 255f, 1f));

			// The service icon is parented to the strip itself, not to the button carrier. It sits
			// 0.06 in from the strip's origin.
			GameObject iconBox = new GameObject ("Icon");
			iconBox.transform.parent = boxSlider.gameObject.transform;
			iconBox.transform.localPosition = new Vector3 (0.06f, 0, -0.1f);
			iconBox.transform.localScale = Constant.Vector3.one * scaleButtons;

			SpriteRenderer iconRenderer = iconBox.AddComponent<SpriteRenderer> ();
			iconRenderer.sprite = PopupConfiguration.IconGooglePlayServices();

			GameObject leaderboard = BasicButton.CreateButton ("button_leaderboard", PopupConfiguration.ButtonGoogleLeaderboard (), new ButtonInputHandler.InputEndDelegate (OpenLeaderbord), buttonCarrier.transform, 12000f);
			// This branch has one more button than the other, so the leaderboard moves further
			// left by an extra 0.5 * offset when cloud save is shown.
			float positionX = 0.5f * size.x - leaderboard.GetComponent<Renderer> ().bounds.size.x / 2 * scaleButtons - UI_BORDER_SIZE / scaleButtons - (hasCloudSave ? (1.10f + 0.50f) * offset : 1.10f * offset);
			float positionY = size.y * sliderY + leaderboard.GetComponent<Renderer> ().bounds.size.y / 2 * scaleButtons;
			float distanceZ = -0.15f;
			leaderboard.transform.parent = buttonCarrier.transform;
			leaderboard.transform.localPosition = new Vector3 (positionX, positionY, distanceZ);
			leaderboard.transform.localScale = Constant.Vector3.one * scaleButtons;

			GameObject achievements = BasicButton.CreateButton ("button_achievements", PopupConfiguration.ButtonGoogleAchievements (), new ButtonInputHandler.InputEndDelegate (OpenAchievements), buttonCarrier.transform, 12000f);
			achievements.transform.parent = buttonCarrier.transform;
			positionX = 0.5f * size.x - (hasCloudSave ? 0.5f * offset : 0f);
			achievements.transform.localPosition = new Vector3 (positionX, positionY, distanceZ);
			achievements.transform.localScale = Constant.Vector3.one * scaleButtons;

			GameObject quest = BasicButton.CreateButton ("button_quests", PopupConfiguration.ButtonGoogleQuests (), new ButtonInputHandler.InputEndDelegate (OpenQuests), buttonCarrier.transform, 12000f);
			quest.transform.parent = buttonCarrier.transform;
			positionX = 0.5f * size.x + quest.GetComponent<Renderer> ().bounds.size.x / 2 * scaleButtons + UI_BORDER_SIZE / scaleButtons + (hasCloudSave ? 0.5f * offset : 1.10f * offset);
			quest.transform.localPosition = new Vector3 (positionX, positionY, distanceZ);
			quest.transform.localScale = Constant.Vector3.one * scaleButtons;

			if (hasCloudSave == true) {
				GameObject cloudStorage = BasicButton.CreateButton ("button_saved_games", PopupConfiguration.ButtonGoogleSavedGames (), new ButtonInputHandler.InputEndDelegate (OpenCloudStorage), buttonCarrier.transform, 12000f);
				cloudStorage.transform.parent = buttonCarrier.transform;
				// hasCloudSave is true inside this branch, so the inner gap is 0.8 * offset.
				// Doubling the whole distance places this button about two steps right of center,
				// beyond quests.
				positionX = 0.5f * size.x + (cloudStorage.GetComponent<Renderer> ().bounds.size.x / 2 * scaleButtons + UI_BORDER_SIZE / scaleButtons + (hasCloudSave ? 0.8f * offset : 1.10f * offset)) * 2;
				cloudStorage.transform.localPosition = new Vector3 (positionX, positionY, distanceZ);
				cloudStorage.transform.localScale = Constant.Vector3.one * scaleButtons;
			}
		}

		return buttonCarrier;
	}

	/// <summary>
	/// Places the info and help buttons in a column inset from the right edge. In debug builds
	/// outside the main menu, a cheats button is added above them.
	/// </summary>
	protected virtual GameObject GetRightButtons (Vector2 size, bool shouldPauseGame, float borderDistance)
	{
		Vector3 worldNull = GlobalGameObjects.UICamera.ScreenToWorldPoint (Constant.Vector3.zero);
		Vector3 worldBorder = GlobalGameObjects.UICamera.ScreenToWorldPoint (new Vector3 (PopupConfiguration.StretchBoxBorderSize () * size.x, 0, 0));
		float UI_BORDER_SIZE = worldBorder.x - worldNull.x;
		float offsetY = 0f;
		float scaleButtons = size.x * 0.125f;
		float offset = 0.25f;
		GameObject buttonCarrier = new GameObject ("buttonCarrier");

		GameObject buttonInfo = BasicButton.CreateButton ("button_info", PopupConfiguration.ButtonInfo (), new ButtonInputHandler.InputEndDelegate (OpenInfoPopup), buttonCarrier.transform, 12000f);
		Renderer rendererInfo = buttonInfo.GetComponent<Renderer> ();
		// Other layout code reuses the info button's rendered bounds as the standard button size.
		defaultButtonSize = new Vector2 (rendererInfo.bounds.size.x, rendererInfo.bounds.size.y);

		// In game the column starts lower (1.5 button heights versus 0.85), leaving space for the
		// debug cheats button at 0.375 button heights.
		offsetY = isMainMenu ? - defaultButtonSize.y * scaleButtons * 0.85f : - defaultButtonSize.y * scaleButtons * 1.5f;
		buttonInfo.transform.parent = buttonCarrier.transform;
		buttonInfo.transform.localPosition = new Vector3 (size.x - defaultButtonSize.x / 2 * scaleButtons - UI_BORDER_SIZE / scaleButtons - offset + borderDistance * 0.05f, offsetY, -0.1f);
		buttonInfo.transform.localScale = Constant.Vector3.one * scaleButtons;

		// Debug.isDebugBuild is Unity's development-build flag, so release builds never create
		// this button.
		if (!isMainMenu && Debug.isDebugBuild) {
			GameObject buttonCheatsMenu = BasicButton.CreateButton ("button_cheats", PopupConfiguration.LockIcon(), new ButtonInputHandler.InputEndDelegate (OpenCheats), buttonCarrier.transform, 12000f);
			buttonCheatsMenu.transform.parent = buttonCarrier.transform;
			buttonCheatsMenu.transform.localPosition = new Vector3 (size.x - 0.75f * defaultButtonSize.x * scaleButtons - UI_BORDER_SIZE / scaleButtons - offset + borderDistance * 0.05f, - 0.5f * defaultButtonSize.y * scaleButtons * 0.75f, -0.1f);
			buttonCheatsMenu.transform.localScale = new Vector3 (-1, 1, 1) * scaleButtons;
		}

		GameObject buttonHelp = BasicButton.CreateButton ("button_help", PopupConfiguration.ButtonHelp (), new ButtonInputHandler.InputEndDelegate (OpenHelpPopup), buttonCarrier.transform, 12000f);
		// The help button steps down by half a scaled button height plus 0.8 * offset on the main
		// menu, or plus 0.7 * offset in game.
		offsetY -= isMainMenu ? 0.5f * defaultButtonSize.y * scaleButtons + 0.8f * offset : 0.5f * defaultButtonSize.y * scaleButtons + 0.7f * offset;
		buttonHelp.transform.parent = buttonCarrier.transform;
		buttonHelp.transform.localPosition = new Vector3 (size.x - defaultButtonSize.x / 2 * scaleButtons - UI_BORDER_SIZE / scaleButtons - offset + borderDistance * 0.05f, offsetY, -0.1f);
		buttonHelp.transform.localScale = Constant.Vector3.one * scaleButtons;


		return buttonCarrier;
	}

	/// <summary>
	/// Guards against closing while inputs are blocked or after another button has acted. It then
	/// runs the close callback, tells the main menu controller when opened from the main menu, and
	/// removes the popup.
	/// </summary>
	public override void ClosePopup ()
	{
		// buttonPress stays set after this point and is reset only by the next Create, so a second
		// tap does nothing.
		if (CanProcessInputs () == false || buttonPress) {
			return;
		}
		buttonPress = true;

		if (mCancelCallback != null) {
			mCancelCallback ();
		}

		if (isMainMenu) {
			GlobalGameObjects.MainMenuController.CloseSettingsMenu ();
		}

		Popup.RemovePopup (gameObject);
	}

	/// <summary>
	/// Keeps a reference to the handler the base class creates before returning it unchanged.
	/// </summary>
	protected override PopupInputhandler AddPopupInputhandler ()
	{
		mInputHandler = base.AddPopupInputhandler ();
		return mInputHandler;
	}

	/// <summary>
	/// Only buttonPress is checked here, not CanProcessInputs. The popup is removed without running
	/// the cancel callback.
	/// </summary>
	public void OpenMainMenu ()
	{
		if (buttonPress) {
			return;
		}
		buttonPress = true;
		GlobalGameObjects.MainMenuController.OpenMainMenu ();
		Popup.RemovePopup (gameObject);
	}

	/// <summary>
	/// Looks up each key through galrerel.Language.Get and joins the results with the given number
	/// of newlines. For example, with 2 line breaks, keys A and B become text(A) + "\n\n" +
	/// text(B). The texts array must hold at least one key, because index 0 is read
	/// unconditionally.
	/// </summary>
	private string CombineTexts(int linebreaks, params string[] texts) 
	{
		string combinedText = galrerel.Language.Get (texts [0]);
		string breaks = string.Empty;

		for (int i = 0; i < linebreaks; ++i) {
			breaks += "\n";
		}

		for (int textIndex = 1; textIndex < texts.Length; ++textIndex) {
			combinedText += breaks + galrerel.Language.Get (texts [textIndex]);
		}

		return combinedText;
	}

	public void OpenInfoPopup ()
	{
		// && binds tighter than ||, so this returns when an info popup is already current, or
		// whenever buttonPress is set.
		if (PopupQueue.currentlyOpenPopupParameters != null && PopupQueue.currentlyOpenPopupParameters is PopupQueue.PopupInfoParameters || buttonPress) {
			return;
		}
		buttonPress = true;
		string translatedInfoText = CombineTexts (2, new String [] { "T_INFO_FONT_TITAN_ONE",  "T_INFO_FONT_LUCKIEST_GUY",  "T_INFO_FONT_M_PLUS_2P",  "T_INFO_FONT_BM_HANNA", "T_INFO_FONT_SOURCE_HAN_SANS", "T_INFO_FONT_CHONBURI" });
		translatedInfoText = galrerel.Framework.GetDefaultInfoText(translatedInfoText);
		// Closing the info popup calls ReopenPopup, which brings the settings menu back in the
		// same main-menu or in-game mode.
		PopupQueue.CreatePopup<PopupInfo> (new PopupQueue.PopupInfoParameters
			{
				Headline = galrerel.Language.Get("T_INFO_TITLE"),
				Text = translatedInfoText,
				Target = GlobalGameObjects.PauseButtonController.gameObject,
				ShouldPause = true,
				AddBackgroundPlane = true,
				ResourceDisplayVisibility = PopupQueue.Visibility.kHide,
				XpBarVisibility = PopupQueue.Visibility.kHide,
				ShopVisibility = PopupQueue.Visibility.kHide,
				CallbackClose = new Action (ReopenPopup)
			});
		Popup.RemovePopup (gameObject);
	}

	/// <summary>
	/// Reads the static isMainMenu, so it reopens in the mode set by the most recent Create.
	/// </summary>
	private void ReopenPopup () {
		GlobalGameObjects.MainMenuController.OpenSettingsMenu (isMainMenu, true);
	}

	public void OpenHelpPopup ()
	{
		// Works the same way as OpenInfoPopup, but has no close callback. Leaving the help board
		// does not reopen settings from here.
		if (PopupQueue.currentlyOpenPopupParameters != null && PopupQueue.currentlyOpenPopupParameters is PopupQueue.PopupHelpBoardParameters || buttonPress) {
			return;
		}
		buttonPress = true;
		PopupQueue.CreatePopup <PopupHelpBoard> (new PopupQueue.PopupHelpBoardParameters
            {
                ShopVisibility = PopupQueue.Visibility.kHide,
                ResourceDisplayVisibility = PopupQueue.Visibility.kHide,
                AddBackgroundPlane = true,
				isMainMenu = isMainMenu
            });
		Popup.RemovePopup (gameObject);
	}

	/// <summary>
	/// Opens the notifications popup with the shop, resource display and XP bar hidden, then
	/// removes this popup.
	/// </summary>
	public void OpenNotificationsPopup() {
		if (PopupQueue.currentlyOpenPopupParameters != null && PopupQueue.currentlyOpenPopupParameters is PopupQueue.PopupNotificationsParameters || buttonPress) {
			return;
		}
		buttonPress = true;
		PopupQueue.PopupNotificationsParameters param = new PopupQueue.PopupNotificationsParameters();
		param.Headline = galrerel.Language.Get("T_NOTIFICATION_TITLE");
		param.Target = GlobalGameObjects.PauseButtonController.gameObject;
		param.ShouldPause = true;
		param.AddBackgroundPlane = true;
		param.ResourceDisplayVisibility = PopupQueue.Visibility.kHide;
		param.XpBarVisibility = PopupQueue.Visibility.kHide;
		param.ShopVisibility = PopupQueue.Visibility.kHide;
		param.AddBackgroundPlane = true;
		PopupQueue.CreatePopup<PopupNotifications>(param);
		Popup.RemovePopup (gameObject);
	}

	/// <summary>
	/// Mirrors OpenNotificationsPopup, but opens the statistics popup under its own headline key.
	/// </summary>
	public void OpenStatisticsPopup() {
		if (PopupQueue.currentlyOpenPopupParameters != null && PopupQueue.currentlyOpenPopupParameters is PopupQueue.PopupStatisticsParameters || buttonPress) {
			return;
		}
		buttonPress = true;
		PopupQueue.PopupStatisticsParameters param = new PopupQueue.PopupStatisticsParameters();
		param.Headline = galrerel.Language.Get("T_STATISTICS_TITLE");
		param.Target = GlobalGameObjects.PauseButtonController.gameObject;
		param.ShouldPause = true;
		param.AddBackgroundPlane = true;
		param.ResourceDisplayVisibility = PopupQueue.Visibility.kHide;
		param.XpBarVisibility = PopupQueue.Visibility.kHide;
		param.ShopVisibility = PopupQueue.Visibility.kHide;
		param.AddBackgroundPlane = true;
		PopupQueue.CreatePopup<PopupStatistics>(param);
		Popup.RemovePopup (gameObject);

	}

	/// <summary>
	/// Opens a one-button message popup whose confirm callback reopens settings. This reports that
	/// Game Center sign-in was cancelled.
	/// </summary>
	public void OpenNoGameCenterPopup ()
	{
		if (PopupQueue.currentlyOpenPopupParameters != null && PopupQueue.currentlyOpenPopupParameters is PopupQueue.PopupOKTextParameters || buttonPress) {
			return;
		}
		buttonPress = true;
		PopupQueue.PopupOKTextParameters param = new PopupQueue.PopupOKTextParameters ();
		param.Title = galrerel.Language.Get ("T_GAMECENTER_TITLE");
		param.Text = galrerel.Language.Get ("T_GAMECENTER_ERROR_CANCELLED");
		param.ShouldPause = true;
		param.AddBackgroundPlane = true;
		param.ResourceDisplayVisibility = PopupQueue.Visibility.kHide;
		param.XpBarVisibility = PopupQueue.Visibility.kHide;
		param.ShopVisibility = PopupQueue.Visibility.kHide;
		param.AddBackgroundPlane = true;
		param.TextBoxHeight = 0.425f;
		param.CallbackConfirm = delegate {
			GlobalGameObjects.MainMenuController.OpenSettingsMenu (isMainMenu, true);
		};
		PopupQueue.CreatePopup<PopupOKText> (param);
		Popup.RemovePopup (gameObject);
	}

	/// <summary>
	/// Same pattern as OpenNoGameCenterPopup, with cloud-drive text. It is not called anywhere in
	/// this class.
	/// </summary>
	public void OpenNoCloudDrivePopup ()
	{
		if (PopupQueue.currentlyOpenPopupParameters != null && PopupQueue.currentlyOpenPopupParameters is PopupQueue.PopupOKTextParameters || buttonPress) {
			return;
		}
		buttonPress = true;
		PopupQueue.PopupOKTextParameters param = new PopupQueue.PopupOKTextParameters ();
		param.Title = galrerel.Language.Get ("T_CLOUD_SETTINGS_HEADLINE");
		param.Text = galrerel.Language.Get ("T_ICLOUD_DRIVE_DEACTIVATED");
		param.ShouldPause = true;
		param.AddBackgroundPlane = true;
		param.ResourceDisplayVisibility = PopupQueue.Visibility.kHide;
		param.XpBarVisibility = PopupQueue.Visibility.kHide;
		param.ShopVisibility = PopupQueue.Visibility.kHide;
		param.AddBackgroundPlane = true;
		param.TextBoxHeight = 0.425f;
		param.CallbackConfirm = delegate {
			GlobalGameObjects.MainMenuController.OpenSettingsMenu (isMainMenu, true);
		};
		PopupQueue.CreatePopup<PopupOKText> (param);
		Popup.RemovePopup (gameObject);
	}

	/// <summary>
	/// With an active player, this blocks gamepad input and shows the leaderboard. Without one, it
	/// starts a login.
	/// </summary>
	public void OpenLeaderbord ()
	{
		if (miberen.AbstractManager<galrerel.SocialGamingManager, miberen.SocialGamingConnector, galrerel.SocialGamingManager.Delegate>.Instance.GetActivePlayer ("DefaultModule") != null) {
			GlobalGameObjects.InputMaster.BlockGamePadInput (true);
			GlobalGameObjects.LeaderboardManager.ShowLeaderboardPopup();
		}
		else {
			// The login is started first. On Game Center the error popup follows right away, which
			// removes this settings popup.
			miberen.AbstractManager<galrerel.SocialGamingManager, miberen.SocialGamingConnector, galrerel.SocialGamingManager.Delegate>.Instance.Login (null);
			if (hasGameCenter == true) {
				OpenNoGameCenterPopup ();
			}
		}
	}

	public void OpenAchievements ()
	{
		if (miberen.AbstractManager<galrerel.SocialGamingManager, miberen.SocialGamingConnector, galrerel.SocialGamingManager.Delegate>.Instance.GetActivePlayer ("DefaultModule") != null) {
			GlobalGameObjects.InputMaster.BlockGamePadInput (true);
			GlobalGameObjects.AchievementManager.ShowAchievementPopup ();
		}
		else {
			miberen.AbstractManager<galrerel.SocialGamingManager, miberen.SocialGamingConnector, galrerel.SocialGamingManager.Delegate>.Instance.Login (null);
			if (hasGameCenter == true) {
				OpenNoGameCenterPopup ();
			}
		}
	}

	/// <summary>
	/// Unlike the leaderboard and achievements handlers, this shows the Game Center error without
	/// first attempting a login. It logs in only for other modules.
	/// </summary>
	public void OpenQuests(){
		if (miberen.AbstractManager<galrerel.SocialGamingManager, miberen.SocialGamingConnector, galrerel.SocialGamingManager.Delegate>.Instance.GetActivePlayer ("DefaultModule") != null) {
			miberen.AbstractManager<galrerel.SocialGamingManager, miberen.SocialGamingConnector, galrerel.SocialGamingManager.Delegate>.Instance.ShowQuests (null);
		} else {
			if (hasGameCenter == true) {
				OpenNoGameCenterPopup ();
			} else {
				miberen.AbstractManager<galrerel.SocialGamingManager, miberen.SocialGamingConnector, galrerel.SocialGamingManager.Delegate>.Instance.Login (null);
			}
		}
	}

	/// <summary>
	/// Only this handler closes through ClosePopup rather than RemovePopup. That means the cancel
	/// callback and main-menu close also run, and ClosePopup itself sets buttonPress.
	/// </summary>
	public void OpenCloudStorage() {
		// The manual sync flag is cleared before the login check, so it is reset even when a login
		// is started instead.
		GlobalGameObjects.CloudStorageManager.SetManualSynchronizationFlag (CloudStorageManager.ManualSyncFlag.None);

		if (miberen.AbstractManager<galrerel.SocialGamingManager, miberen.SocialGamingConnector, galrerel.SocialGamingManager.Delegate>.Instance.GetActivePlayer ("DefaultModule") != null) {
			// The duplicate-popup and buttonPress guard applies only to a logged-in player. The
			// login path ignores it.
			if (PopupQueue.currentlyOpenPopupParameters != null && PopupQueue.currentlyOpenPopupParameters is PopupQueue.PopupCloudStorageExtendedParameters || buttonPress) {
				return;
			}
			GlobalGameObjects.CloudStorageManager.OpenPopup (true, false);
			ClosePopup ();
		}
		else {
			miberen.AbstractManager<galrerel.SocialGamingManager, miberen.SocialGamingConnector, galrerel.SocialGamingManager.Delegate>.Instance.Login (null);
		}
	}

	/// <summary>
	/// Pauses the game through the pause handler and then removes the popup, without running the
	/// cancel callback.
	/// </summary>
	public void OpenCheats ()
	{
		if (!Debug.isDebugBuild || buttonPress) {
			return;
		}
		buttonPress = true;
		GlobalGameObjects.PauseHandler.Pause ();
		Popup.RemovePopup (gameObject);
	}

	/// <summary>
	/// Music slider callback. The slider's value is written directly into Config.musicVolume on
	/// every call.
	/// </summary>
	public void SetMusicVolume (float volume) {
		if (Mathf.Abs (volume - soundSliderVolume) > 0.01f) {
			soundSliderVolume = volume;
		}
		Config.musicVolume = volume;
	}
	/// <summary>
	/// Sound slider callback. The value goes into Config.soundVolume, and soundSliderVolume is
	/// updated only for changes larger than 0.01.
	/// </summary>
	public void SetSoundVolume (float volume) {
		if (Mathf.Abs (volume - soundSliderVolume) > 0.01f) {
			soundSliderVolume = volume;
		}
		Config.soundVolume = volume;
	}

}
