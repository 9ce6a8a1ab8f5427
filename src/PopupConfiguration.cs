/*
 * Holds the sprites, materials, colours, prefabs, sizes and nested config objects that the popups
 * draw with, all assigned in the Unity inspector on one scene component, and hands them out
 * through static accessors so callers need no reference to it. Each accessor goes through a cached
 * lookup of that component and returns one field. On Start the component measures six configured
 * headline entries by laying out each translated text in a throwaway CCText and shrinking it where
 * it would overflow its box. It then lowers headlineScale to the smallest scale found.
 * HeadlineScale therefore gives its reduced value only after Start has run; read earlier, it
 * returns the serialized value.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

/// <summary>
/// Popup configuration.
/// </summary>
public class PopupConfiguration : MonoBehaviour {

	/// <summary>
	/// Cached result of the scene search. It is filled on first access, not in Awake, so nothing
	/// registers the component ahead of time.
	/// </summary>
	private static PopupConfiguration _instance;
	/// <summary>
	/// Lazy lookup behind every static accessor. Unity's overloaded == also treats a destroyed
	/// component as null, so after the holding scene unloads, the next access searches again. If no
	/// active PopupConfiguration exists, FindObjectOfType returns null and the calling accessor
	/// throws NullReferenceException on its field read. With several in the scene, the search picks
	/// which one serves all callers, and that one is kept until destroyed.
	/// </summary>
	private static PopupConfiguration instance {
		get {
			if (_instance == null)
				_instance = GameObject.FindObjectOfType<PopupConfiguration>() as PopupConfiguration;
			return _instance;
		}
	}

	/// <summary>
	/// Read by callers through StretchBoxBorderSize; this class does no scaling with it.
	/// </summary>
	[SerializeField][Header("General")]
	float stretchBoxBorderSize;
	[SerializeField]
	Sprite popupBackgroundSprite;
	[SerializeField]
	Sprite popupBackgroundOverlaySprite;
	[SerializeField]
	Color popupBackgroundOverlayColor;
	[SerializeField]
	Material popupBackgroundMaterial;
	[SerializeField]
	Sprite buttonAccept;
	[SerializeField]
	Sprite buttonIconCancel;
	[SerializeField]
	Sprite buttonDustBin;

	/// <summary>
	/// Exposed as HeadlineHeightPercentage. Start's headline measuring reads neither this nor
	/// headlineWidthPercentage, so changing them does not alter the measured headlineScale.
	/// </summary>
	[SerializeField]
	float headlineHeightPercentage;

	[SerializeField]
	float headlineWidthPercentage;

	/// <summary>
	/// Handed out as the array itself, so a caller that writes into it changes the frames every
	/// other caller sees.
	/// </summary>
	[SerializeField]
	Sprite[] highlightFrames;

	[SerializeField]
	Material saturationMaterial;
	[SerializeField]
	Sprite lockIcon;
	[SerializeField]
	Material lockedTextMaterial;

	[SerializeField]
	Material textShadowSmall;

	[SerializeField][Header("Experience Display Popup")]
	Sprite experienceBackground;


	[SerializeField][Header("Level Item Popup")]
	Material levelTextMaterial;

	[SerializeField]
	Material levelTextMaterialLocked;

	[SerializeField]
	Material levelItemMaterialLocked;

	[SerializeField]
	Sprite levelAdventurePictureLocked;

	[SerializeField]
	Sprite levelAdventurePictureUnLocked;

	[SerializeField]
	Material levelPictureNumber;

	[SerializeField]
	Material levelTitle;

	[SerializeField]
	Sprite xpBoostIcon;

	[SerializeField]
	Sprite xpBoostCooldown;



	/// <summary>
	/// Nested config object from NewQuestImportantMessage. It is serialized in place here and
	/// returned whole by NewQuestImportantMessageData.
	/// </summary>
	[SerializeField][Header("New Quest Important Message")]
	NewQuestImportantMessage.Data newQuestImportantData;


	[SerializeField][Header("Missing Resources Popup")]
	PopupMissingResources.PopupMissingResourcesConfig popupMissingResourcesConfig;

	[Header("Increase Pasutre Popup")][SerializeField]
	Sprite iconFlocksize;
	[SerializeField]
	Sprite progressbarStretchbox;

	[SerializeField][Header("Speechbubble Popup")]
	Sprite speechbubbleStretchbox;
	[SerializeField]
	Sprite speechbubbleArrow;
	[SerializeField]
	Sprite speechbubbleArrowTop;


	[SerializeField][Header("Tutorial Board Popup")]
	Sprite tutorialBoard;
	[SerializeField]
	Material unlitColorMaterial;
	[SerializeField]
	Sprite boardDescriptionBackground;
	[SerializeField]
	Sprite buttonBoardConfirm;
	[SerializeField]
	Sprite buttonShadowRight;
	/// <summary>
	/// Prefab reference. TutorialAnimationPrefab returns it without instantiating it, leaving
	/// instantiation to the caller.
	/// </summary>
	[SerializeField]
	GameObject tutorialAnimationPrefab;


	/// <summary>
	/// The help board's arrows are exposed as BoardArrowLeft and BoardArrowRight, not under their
	/// field names.
	/// </summary>
	[Header("Help Board Popup")][SerializeField]
	Sprite buttonArrowLeft;
	[SerializeField]
	Sprite buttonArrowRight;
	[SerializeField]
	Sprite pageCounter;
	[SerializeField]
	Material pageCounterMaterial;

	/// <summary>
	/// Only a left arrow is configured for the adventure popup, and AdventureArrowLeft is its one
	/// arrow accessor.
	/// </summary>
	[SerializeField][Header("Adventure Popup")]
	Sprite adventureButtonArrowLeft;
	[SerializeField]
	Sprite adventureStretchbox;
	[SerializeField]
	Material adventureMaterial;
	[SerializeField]
	Material adventureDescriptionTextMaterial;
	[SerializeField]
	Material adventurePageNumberMaterial;
	[SerializeField]
	Material adventureRewardNumberMaterial;
	/// <summary>
	/// AdventureBookEyesPrefab and AdventureBookBlobs likewise return these GameObject references
	/// as they are, without instantiating them.
	/// </summary>
	[SerializeField]
	GameObject adventureBookEyesPrefab;
	[SerializeField]
	GameObject adventureBookBlobs;


	[Header("Challenge Popup")][SerializeField]
	Sprite challengeBackground;
	[SerializeField]
	Sprite challengeDescriptionBackground;
	[SerializeField]
	Sprite challengeDescriptionBackgroundOverlay;
	[SerializeField]
	Color challengeDescriptionBackgroundOverlayColor;
	[SerializeField]
	Sprite challengeRewardBackground;

	[SerializeField][Header("Reward Popups")]
	Sprite rewardBackground;
	[SerializeField]
	Sprite rewardGlow;
	[SerializeField]
	Material rewardTextMaterial;
	[SerializeField]
	Material rewardTitleMaterial;
	[SerializeField]
	Sprite transparentBubble;


	[SerializeField][Header("Environment Popup")]
	Sprite environmentBackground;
	[SerializeField]
	Material environmentTitleMaterial;
	[SerializeField]
	Sprite environmentStretchboxFront;
	[SerializeField]
	Sprite environmentStretchboxBack;
	[SerializeField]
	Sprite environmentStretchboxActive;
	[SerializeField]
	Material environmentIconTitleMaterial;

	/// <summary>
	/// iconSettingsGear doubles as the settings headline icon in Start, so its bounds affect the
	/// measured headline scale.
	/// </summary>
	[Header("Settings Popup")][SerializeField]
	Sprite iconSettingsGear;
	[SerializeField]
	Sprite iconGooglePlayServices;
	[SerializeField]
	Sprite buttonHome;
	[SerializeField]
	Sprite buttonInfo;
	[SerializeField]
	Sprite buttonHelp;
	[SerializeField]
	Sprite buttonStats;
	[SerializeField]
	Sprite buttonNotifications;

	[SerializeField]
	Sprite buttonAppleLeaderboard;
	[SerializeField]
	Sprite buttonAppleAchievements;

	[SerializeField]
	Sprite buttonGoogleLeaderboard;
	[SerializeField]
	Sprite buttonGoogleAchievements;
	[SerializeField]
	Sprite buttonGoogleQuests;
	[SerializeField]
	Sprite buttonGoogleSavedGames;

	[SerializeField]
	Sprite buttonICloud;
	[SerializeField]
	Sprite closeStretchBox;
	[SerializeField]
	Sprite closeButton;
	[SerializeField]
	Sprite closeButtonBack;
	[SerializeField]
	Sprite closeButtonFront;
	[SerializeField]
	Sprite settingsBackgroundBack;
	[SerializeField]
	Sprite settingsBackgroundFront;
	[SerializeField]
	Sprite settingsSliderBackground;
	[SerializeField]
	Sprite settingsProgressbarBackground;
	[SerializeField]
	Sprite settingsProgressbarForeground;
	[SerializeField]
	Sprite settingsProgressbarMusicIcon;
	[SerializeField]
	Sprite settingsProgressbarSoundIcon;
	[SerializeField]
	Sprite settingsProgressbarThumb;
	[SerializeField]
	Material settingsProgressbarThumbMaterial;
	[SerializeField]
	Material settingsProgressbarMaterial;

	[SerializeField][Header("CloudSave Popup")]
	Sprite cloudSaveBackgroundBack;
	[SerializeField]
	Sprite cloudSaveBackgroundFront;


	[SerializeField][Header("Notifications Popup")]
	Sprite closeButtonOrange;
	[SerializeField]
	Sprite iconNotificationsOn;
	[SerializeField]
	Sprite iconNotificationsOff;
	/// <summary>
	/// Also the notifications headline icon in Start; its aspect ratio changes the icon width used
	/// in that headline's overflow test.
	/// </summary>
	[SerializeField]
	Sprite notificationsIcon;
	[SerializeField]
	Material notificationTextToggled;
	[SerializeField]
	Material notificationTextUntoggled;
	[SerializeField]
	Material notificationTextDescription;

	[SerializeField][Header("Statistics Popup")]
	Sprite closeButtonPurple;
	/// <summary>
	/// Also the statistics headline icon measured in Start.
	/// </summary>
	[SerializeField]
	Sprite statisticsIcon;
	[SerializeField]
	Sprite statisticsScrollbarBack;
	[SerializeField]
	Sprite statisticsScrollbarFront;
	[SerializeField]
	Material statisticsTextLight;
	[SerializeField]
	Material statisticsTextDark;
	[SerializeField]
	Material statisticsNumberLight;
	[SerializeField]
	Material statisticsNumberDark;

	[SerializeField][Header("Info Popup")]
	Material infoText;
	[SerializeField]
	Sprite closeButtonYellow;
	/// <summary>
	/// Also the info headline icon measured in Start.
	/// </summary>
	[SerializeField]
	Sprite infoIcon;

	/// <summary>
	/// Nested params object for PopupUnlockedEnvironment, returned whole by
	/// UnlockedEnvironmentParams.
	/// </summary>
	[SerializeField][Header("Unlocked Environment Popup")]
	PopupUnlockedEnvironment.PopupUnlockedEnvironmentParams popupUnlockedEnvironmentParams;

	[Header("Screenshot Popup")][SerializeField]
	Sprite screenshotPopupBackground;
	[SerializeField]
	Sprite screenshotPopupFrame;
	[SerializeField]
	Sprite screenshotPopupGlow;
	[SerializeField]
	Material screenshotMaterial;
	[SerializeField]
	Sprite screenshotZoomButton;
	[SerializeField]
	Sprite screenshotSaveLocalButton;
	[SerializeField]
	Sprite screenshotSaveSuccessfulButton;
	[SerializeField]
	Sprite screenshotShareButton;

	[SerializeField][Header("Daily Reward Popup")]
	Material dailyRewardOutlineMaterialInner;
	[SerializeField]
	Material dailyRewardOutlineMaterialOuter;
	[SerializeField]
	Material dailyRewardHighlightedMaterial;
	[SerializeField]
	Material dailyRewardLaterMaterial;
	[SerializeField]
	Sprite doubleRewardIcon;
	[SerializeField]
	Sprite doubleRewardButton;
	[SerializeField]
	Sprite doubleRewardSpinner;
	[SerializeField]
	Sprite rewardGem;
	[SerializeField]
	Sprite checkmark;

	[SerializeField][Header("Google Analytics Popup")]
	Material privacyPolicyTextMaterial;
	[SerializeField]
	Sprite privacyPolicyButtonBack;
	[SerializeField]
	Sprite privacyPolicyButtonFront;
	[SerializeField][Header("Press To Continue Popup")]
	Material pressToContinueTextMaterial;

	/// <summary>
	/// Config objects for the social request and gift overview popups, returned by
	/// SocialRequestConfig and GoogleGiftConfig.
	/// </summary>
	[Header("Social Request Popup")][SerializeField]
	PopupSocialRequest.PopupSocialRequestConfig socialRequestConfig;

	[Header("Google Gifts Overview")][SerializeField]
	PopupGoogleGiftOverview.GifOverviewConfig googleGiftConfig;

	[SerializeField][Header("Gem Shop Extension")]
	Sprite removeAdsButton;
	[SerializeField]
	Sprite removedAdsButton;
	[SerializeField]
	Sprite restoreTransactionsButton;
	[SerializeField]
	Material shopExtensionMaterial;

	[SerializeField]
	Sprite shopPriceTag;
	[SerializeField]
	Sprite shopPriceTagBackground;
	[SerializeField]
	Material shopPriceTagMaterial;
	[SerializeField]
	Material shopPriceMaterial;
	[SerializeField]
	Material shopPriceNumberMaterial;

	[SerializeField][Header("CloudStorage Popup")]
	Sprite closeButtonGreen;
	/// <summary>
	/// The Google-side and iCloud-side storage visuals are kept as separate on, off and icon
	/// triples, each with its own accessor.
	/// </summary>
	[SerializeField]
	Sprite iconCloudStorageOn;
	[SerializeField]
	Sprite iconCloudStorageOff;
	/// <summary>
	/// Used twice in Start, for both the normal and the extended cloud storage headline.
	/// </summary>
	[SerializeField]
	Sprite cloudStorageIcon;
	[SerializeField]
	Sprite iconICloudStorageOn;
	[SerializeField]
	Sprite iconICloudStorageOff;
	[SerializeField]
	Sprite iCloudStorageIcon;
	[SerializeField]
	Material cloudStorageButtonMaterial;

	[SerializeField][Header("CloudStorage Resolve Popup")]
	Sprite cloudStorageDateIcon;
	[SerializeField]
	Sprite cloudStorageTimeIcon;
	[SerializeField]
	Sprite cloudStorageSheepIcon;
	[SerializeField]
	Sprite cloudStorageGemIcon;
	[SerializeField]
	Sprite cloudStorageDeviceIcon;
	[SerializeField]
	Sprite cloudStorageSpinner;
	[SerializeField]
	Material cloudStorageToggleMaterial;
	[SerializeField]
	Material cloudStorageMaterial;
	[SerializeField]
	Material cloudStorageButtonTextMaterial;
	[SerializeField]
	Material cloudStorageNotificationMaterial;

	/// <summary>
	/// The field is spelled Conifg. The accessor CloudStorageExtendedConfig returns it.
	/// </summary>
	[SerializeField]
	PopupCloudStorageExtended.PopupCloudStorageExtendedConfig cloudStorageExtendedConifg;


	/// <summary>
	/// Filled only in Start and read only by its measuring loop; null until Start runs.
	/// </summary>
	List<HeadlineStruct> mHeadlines;

	/// <summary>
	/// Pairs a headline's language key with the box it must fit in and the icon drawn beside it.
	/// Private setters keep each entry fixed after construction.
	/// </summary>
	public class HeadlineStruct {
		public HeadlineStruct(string _title, Vector2 _size, Sprite _icon) {
			title = _title;
			size = _size;
			icon = _icon;
		}

		public string title { get; private set; }
		public Vector2 size { get; private set; }
		public Sprite icon { get; private set; }
	}

	/// <summary>
	/// Starting value for the minimum taken in Start: the measured result can only go down from
	/// here, never up. When the component is saved in a scene, the serialized inspector value, not
	/// 0.19, is the real start. Unshrunk headlines report 0.22, so they lower it only when it
	/// starts above 0.22.
	/// </summary>
	[SerializeField][Header("Popup Headlines")]
	float headlineScale = 0.19f;

	/// <summary>
	/// This is a language key, not display text. It is resolved through galrerel.Language.Get when
	/// measured.
	/// </summary>
	[SerializeField]
	string settingsHeadline = "T_SETTINGS_TITLE";
	/// <summary>
	/// Width and height a headline must fit in. In Start, x bounds the scaled text plus icon, and y
	/// sets the icon size.
	/// </summary>
	[SerializeField]
	Vector2 settingsHeadlineSize = new Vector2(1.6875f, 0.15f);

	/// <summary>
	/// The notifications, cloud storage, statistics and info keys follow the same pattern, each
	/// with its box size beside it.
	/// </summary>
	[SerializeField]
	string notificationsHeadline = "T_NOTIFICATION_TITLE";
	[SerializeField]
	Vector2 notificationsHeadlineSize = new Vector2(1.5f, 0.15f);

	[SerializeField]
	string cloudStorageHeadline = "T_CLOUD_SETTINGS_HEADLINE";
	[SerializeField]
	Vector2 cloudStorageHeadlineSize = new Vector2(1.5f, 0.15f);

	/// <summary>
	/// Has no language key of its own. Start pairs it with cloudStorageHeadline, measuring the same
	/// text against a wider box.
	/// </summary>
	[SerializeField]
	Vector2 cloudStorageExtendedHeadlineSize = new Vector2(1.875f, 0.15f);

	[SerializeField]
	string statisticsHeadline = "T_STATISTICS_TITLE";
	[SerializeField]
	Vector2 statisticsHeadlineSize = new Vector2(1.95f, 0.15f);

	[SerializeField]
	string infoHeadline = "T_INFO_TITLE";
	[SerializeField]
	Vector2 infoHeadlineSize = new Vector2(1.95f, 0.15f);








	/// <summary>
	/// Every accessor below reads one field through instance. They do no caching, checking or
	/// copying beyond what the language does, and all throw NullReferenceException when no
	/// PopupConfiguration is in the scene.
	/// </summary>
	public static PopupMissingResources.PopupMissingResourcesConfig PopupMissingResourcesConfig() {
		return instance.popupMissingResourcesConfig;
	}

	public static float StretchBoxBorderSize() {
		return instance.stretchBoxBorderSize;
	}

	public static NewQuestImportantMessage.Data NewQuestImportantMessageData() {
		return instance.newQuestImportantData;
	}

	public static Sprite PopupBackgroundSprite() {
		return instance.popupBackgroundSprite;
	}

	public static Sprite PopupBackgroundOverlaySprite() {
		return instance.popupBackgroundOverlaySprite;
	}

	/// <summary>
	/// Color is a struct, so callers get a copy and cannot alter the stored colour.
	/// </summary>
	public static Color PopupBackgroundOverlayColor() {
		return instance.popupBackgroundOverlayColor;
	}

	/// <summary>
	/// Returns the shared Material asset. Changing properties on it affects every popup that uses
	/// it, and the same holds for each Material accessor here.
	/// </summary>
	public static Material PopupBackgroundMaterial() {
		return instance.popupBackgroundMaterial;
	}

	public static Sprite ButtonAccept() {
		return instance.buttonAccept;
	}

	public static Sprite ButtonIconCancel() {
		return instance.buttonIconCancel;
	}

	public static Sprite ButtonHome() {
		return instance.buttonHome;
	}

	public static Sprite ButtonInfo() {
		return instance.buttonInfo;
	}

	public static Sprite ButtonHelp() {
		return instance.buttonHelp;
	}

	public static Sprite ButtonStats() {
		return instance.buttonStats;
	}

	public static Sprite ButtonNotifications() {
		return instance.buttonNotifications;
	}

	public static Sprite ButtonAppleLeaderboard() {
		return instance.buttonAppleLeaderboard;
	}

	public static Sprite ButtonAppleAchievements() {
		return instance.buttonAppleAchievements;
	}

	public static Sprite ButtonGoogleLeaderboard() {
		return instance.buttonGoogleLeaderboard;
	}

	public static Sprite ButtonGoogleAchievements() {
		return instance.buttonGoogleAchievements;
	}

	public static Sprite ButtonGoogleQuests() {
		return instance.buttonGoogleQuests;
	}

	public static Sprite ButtonGoogleSavedGames() {
		return instance.buttonGoogleSavedGames;
	}

	public static Sprite ButtonICloud() {
		return instance.buttonICloud;
	}

	public static Sprite IconSettingsGear() {
		return instance.iconSettingsGear;
	}

	public static Sprite NotificationsOn() {
		return instance.iconNotificationsOn;
	}

	public static Sprite NotificationsOff() {
		return instance.iconNotificationsOff;
	}

	public static Sprite IconGooglePlayServices() {
		return instance.iconGooglePlayServices;
	}

	public static Sprite CloseStretchBox() {
		return instance.closeStretchBox;
	}

	public static Sprite CloseButton() {
		return instance.closeButton;
	}

	public static Sprite CloseButtonBack() {
		return instance.closeButtonBack;
	}

	public static Sprite CloseButtonFront() {
		return instance.closeButtonFront;
	}

	public static Sprite CloseButtonOrange() {
		return instance.closeButtonOrange;
	}

	public static Sprite SettingsBackgroundBack() {
		return instance.settingsBackgroundBack;
	}

	public static Sprite SettingsBackgroundFront() {
		return instance.settingsBackgroundFront;
	}

	public static Sprite SettingsSliderBackground() {
		return instance.settingsSliderBackground;
	}

	/// <summary>
	/// Plain inspector values; nothing in this class changes them at runtime.
	/// </summary>
	public static float HeadlineHeightPercentage() {
		return instance.headlineHeightPercentage;
	}

	public static float HeadlineWidthPercentage() {
		return instance.headlineWidthPercentage;
	}



	public static Sprite SettingsProgressbarBackground() {
		return instance.settingsProgressbarBackground;
	}

	public static Sprite SettingsProgressbarForeground() {
		return instance.settingsProgressbarForeground;
	}

	public static Sprite SettingsProgressbarMusicIcon() {
		return instance.settingsProgressbarMusicIcon;
	}

	public static Sprite SettingsProgressbarSoundIcon() {
		return instance.settingsProgressbarSoundIcon;
	}

	public static Sprite NotificationsIcon() {
		return instance.notificationsIcon;
	}

	public static Sprite SettingsProgressbarThumb() {
		return instance.settingsProgressbarThumb;
	}

	public static Material SettingsProgressbarMaterial() {
		return instance.settingsProgressbarMaterial;
	}

	public static Material SettingsProgressbarThumbMaterial() {
		return instance.settingsProgressbarThumbMaterial;
	}

	public static Sprite StatisticsIcon() {
		return instance.statisticsIcon;
	}

	/// <summary>
	/// The name is spelled Scollbar; it returns statisticsScrollbarFront.
	/// </summary>
	public static Sprite StatisticsScollbarFront() {
		return instance.statisticsScrollbarFront;
	}

	public static Sprite StatisticsScrollbarBack() {
		return instance.statisticsScrollbarBack;
	}

	public static Sprite CloseButtonPurple() {
		return instance.closeButtonPurple;
	}

	public static Material StatisticsTextLight() {
		return instance.statisticsTextLight;
	}

	public static Material StatisticsTextDark() {
		return instance.statisticsTextDark;
	}

	public static Material StatisticsNumbersLight() {
		return instance.statisticsNumberLight;
	}

	public static Material StatisticsNumbersDark() {
		return instance.statisticsNumberDark;
	}

	public static Material InfoText() {
		return instance.infoText;
	}

	public static Sprite InfoIcon() {
		return instance.infoIcon;
	}

	public static Sprite CloseButtonYellow() {
		return instance.closeButtonYellow;
	}

	public static Sprite IconFlocksize() {
		return instance.iconFlocksize;
	}

	public static Sprite ProgressbarStretchbox() {
		return instance.progressbarStretchbox;
	}


	public static Sprite[] HighlightFrames() {
		return instance.highlightFrames;
	}

	public static Sprite SpeechbubbleStretchbox() {
		return instance.speechbubbleStretchbox;
	}

	public static Sprite SpeechbubbleArrow() {
		return instance.speechbubbleArrow;
	}

	public static Sprite SpeechbubbleArrowTop() {
		return instance.speechbubbleArrowTop;
	}

	public static Sprite TutorialBoard() {
		return instance.tutorialBoard;
	}

	public static Material UnlitColorMaterial() {
		return instance.unlitColorMaterial;
	}



	public static Material LevelTextMaterial() {
		return instance.levelTextMaterial;
	}

	public static Material LevelTextMaterialLocked() {
		return instance.levelTextMaterialLocked;
	}

	public static Material LevelItemMaterialLocked() {
		return instance.levelItemMaterialLocked;
	}

	public static Sprite LevelAdventurePictureLocked() {
		return instance.levelAdventurePictureLocked;
	}

	public static Sprite LevelAdventurePictureUnLocked() {
		return instance.levelAdventurePictureUnLocked;
	}

	public static Material LevelPictureNumber() {
		return instance.levelPictureNumber;
	}

	public static Material LevelTitle() {
		return instance.levelTitle;
	}


	public static Sprite BoardDescriptionBackground() {
		return instance.boardDescriptionBackground;
	}

	public static Sprite BoardArrowLeft() {
		return instance.buttonArrowLeft;
	}

	public static Sprite BoardArrowRight() {
		return instance.buttonArrowRight;
	}

	public static Sprite AdventureArrowLeft() {
		return instance.adventureButtonArrowLeft;
	}

	public static Sprite AdventureStretchbox() {
		return instance.adventureStretchbox;
	}

	public static Material AdventureMaterial() {
		return instance.adventureMaterial;
	}

	public static Material AdventureDescriptionMaterial() {
		return instance.adventureDescriptionTextMaterial;
	}

	public static Material AdventurePageNumberMaterial() {
		return instance.adventurePageNumberMaterial;
	}

	public static Material AdventureRewardNumberMaterial() {
		return instance.adventureRewardNumberMaterial;
	}

	public static GameObject AdventureBookEyesPrefab() {
		return instance.adventureBookEyesPrefab;
	}

	public static GameObject AdventureBookBlobs() {
		return instance.adventureBookBlobs;
	}

	public static Sprite PageCounter() {
		return instance.pageCounter;
	}

	public static Material PageCounterMaterial() {
		return instance.pageCounterMaterial;
	}

	public static Sprite ButtonBoardConfirm() {
		return instance.buttonBoardConfirm;
	}

	public static Sprite ButtonShadowRight() {
		return instance.buttonShadowRight;
	}

	public static GameObject TutorialAnimationPrefab() {
		return instance.tutorialAnimationPrefab;
	}

	public static Sprite ChallengeBackground() {
		return instance.challengeBackground;
	}

	public static Sprite ChallengeDescriptionBackground() {
		return instance.challengeDescriptionBackground;
	}

	public static Sprite ChallengeDescriptionBackgroundOverlay() {
		return instance.challengeDescriptionBackgroundOverlay;
	}

	public static Color ChallengeDescriptionBackgroundOverlayColor() {
		return instance.challengeDescriptionBackgroundOverlayColor;
	}

	public static Sprite ButtonDustBin() {
		return instance.buttonDustBin;
	}

	public static Sprite ChallengeRewardBackground() {
		return instance.challengeRewardBackground;
	}


	public static Sprite RewardBackground() {
		return instance.rewardBackground;
	}

	public static Sprite RewardGlow() {
		return instance.rewardGlow;
	}

	public static Material RewardTextMaterial() {
		return instance.rewardTextMaterial;
	}

	public static Material RewardTitleMaterial() {
		return instance.rewardTitleMaterial;
	}

	/// <summary>
	/// Despite the generic name, returns the notifications popup's toggled text material;
	/// TextToggledOff returns the untoggled one.
	/// </summary>
	public static Material TextToggledOn() {
		return instance.notificationTextToggled;
	}

	public static Material TextToggledOff() {
		return instance.notificationTextUntoggled;
	}

	public static Material NotificationTextDescription() {
		return instance.notificationTextDescription;
	}

	public static Sprite TransparentBubble() {
		return instance.transparentBubble;
	}

	public static Sprite ExperienceBackground() {
		return instance.experienceBackground;
	}

	public static Sprite EnvironmentBackground() {
		return instance.environmentBackground;
	}

	public static Material EnvironmentTitleMaterial() {
		return instance.environmentTitleMaterial;
	}

	public static Material EnvironmentIconTitleMaterial() {
		return instance.environmentIconTitleMaterial;
	}

	public static Sprite EnvironmentStretchboxFront() {
		return instance.environmentStretchboxFront;
	}

	public static Sprite EnvironmentStretchboxBack() {
		return instance.environmentStretchboxBack;
	}

	public static Sprite EnvironmentStretchboxActive() {
		return instance.environmentStretchboxActive;
	}


	public static Material SaturationMaterial() {
		return instance.saturationMaterial;
	}

	public static Material LockedTextMaterial() {
		return instance.lockedTextMaterial;
	}

	public static Sprite LockIcon() {
		return instance.lockIcon;
	}

	public static Sprite ScreenshotPopupBackground() {
		return instance.screenshotPopupBackground;
	}

	public static Sprite ScreenshotPopupFrame() {
		return instance.screenshotPopupFrame;
	}

	public static Sprite ScreenshotPopupGlow() {
		return instance.screenshotPopupGlow;
	}

	public static Material ScreenshotMaterial() {
		return instance.screenshotMaterial;
	}

	public static Sprite ScreenshotZoomButton() {
		return instance.screenshotZoomButton;
	}

	public static Sprite ScreenshotSaveLocalButton() {
		return instance.screenshotSaveLocalButton;
	}

	public static Sprite ScreenshotSaveSuccessfulButton() {
		return instance.screenshotSaveSuccessfulButton;
	}

	public static Sprite ScreenshotShareButton() {
		return instance.screenshotShareButton;
	}

	public static Material DailyRewardOutlineMaterialInner() {
		return instance.dailyRewardOutlineMaterialInner;
	}

	public static Material DailyRewardOutlineMaterialOuter() {
		return instance.dailyRewardOutlineMaterialOuter;
	}

	public static Material DailyRewardHighlightedMaterial() {
		return instance.dailyRewardHighlightedMaterial;
	}

	public static Material DailyRewardLaterMaterial() {
		return instance.dailyRewardLaterMaterial;
	}

	public static Sprite DailyRewardDoubleIcon() {
		return instance.doubleRewardIcon;
	}

	public static Sprite XpBoostIcon() {
		return instance.xpBoostIcon;
	}

	public static Sprite XpBoostCooldown() {
		return instance.xpBoostCooldown;
	}


	public static Sprite DailyRewardDoubleButton() {
		return instance.doubleRewardButton;
	}

	public static Sprite DailyRewardDoubleSpinner() {
		return instance.doubleRewardSpinner;
	}

	public static Sprite RewardGem() {
		return instance.rewardGem;
	}

	public static Sprite Checkmark() {
		return instance.checkmark;
	}

	public static Material TextShadowSmall() {
		return instance.textShadowSmall;
	}

	public static Material PrivacyPolicyTextMaterial() {
		return instance.privacyPolicyTextMaterial;
	}

	public static Sprite PrivacyPolicyButtonBack() {
		return instance.privacyPolicyButtonBack;
	}

	public static Sprite PrivacyPolicyButtonFront() {
		return instance.privacyPolicyButtonFront;
	}

	public static Material PressToContinueTextMaterial() {
		return instance.pressToContinueTextMaterial;
	}

	public static PopupSocialRequest.PopupSocialRequestConfig SocialRequestConfig() {
		return instance.socialRequestConfig;
	}

	public static PopupGoogleGiftOverview.GifOverviewConfig GoogleGiftConfig() {
		return instance.googleGiftConfig;
	}

	public static PopupCloudStorageExtended.PopupCloudStorageExtendedConfig CloudStorageExtendedConfig() {
		return instance.cloudStorageExtendedConifg;
	}

	////cloudstorage
	public static Sprite CloseButtonGreen() {
		return instance.closeButtonGreen;
	}

	public static Sprite CloudStorageOn() {
		return instance.iconCloudStorageOn;
	}

	public static Sprite CloudStorageOff() {
		return instance.iconCloudStorageOff;
	}

	public static Sprite CloudStorageIcon() {
		return instance.cloudStorageIcon;
	}

	public static Sprite ICloudStorageOn() {
		return instance.iconICloudStorageOn;
	}

	public static Sprite ICloudStorageOff() {
		return instance.iconICloudStorageOff;
	}

	public static Sprite ICloudStorageIcon() {
		return instance.iCloudStorageIcon;
	}

	public static Material CloudStorageButtonMaterial() {
		return instance.cloudStorageButtonMaterial;
	}

	public static Material CloudStorageButtonTextMaterial() {
		return instance.cloudStorageButtonTextMaterial;
	}

	public static Material CloudStorageNotificationMaterial() {
		return instance.cloudStorageNotificationMaterial;
	}

	public static Sprite CloudStorageDateIcon() {
		return instance.cloudStorageDateIcon;
	}

	public static Sprite CloudStorageTimeIcon() {
		return instance.cloudStorageTimeIcon;
	}

	public static Sprite CloudStorageSheepIcon() {
		return instance.cloudStorageSheepIcon;
	}

	public static Sprite CloudStorageGemIcon() {
		return instance.cloudStorageGemIcon;
	}

	public static Sprite CloudStorageDeviceIcon() {
		return instance.cloudStorageDeviceIcon;
	}

	public static Sprite CloudStorageSpinner() {
		return instance.cloudStorageSpinner;
	}

	public static Material CloudStorageToggleMaterial() {
		return instance.cloudStorageToggleMaterial;
	}

	public static Material CloudStorageMaterial() {
		return instance.cloudStorageMaterial;
	}

	public static Sprite CloudSaveBackgroundBack() {
		return instance.cloudSaveBackgroundBack;
	}

	public static Sprite CloudSaveBackgroundFront() {
		return instance.cloudSaveBackgroundFront;
	}



	public static Sprite RemoveAdsButton() {
		return instance.removeAdsButton;
	}

	public static Sprite RemovedAdsButton() {
		return instance.removedAdsButton;
	}

	public static Sprite RestoreTransactionsButton() {
		return instance.restoreTransactionsButton;
	}

	public static Material ShopExtensionMaterial() {
		return instance.shopExtensionMaterial;
	}

	public static Sprite ShopPriceTag() {
		return instance.shopPriceTag;
	}

	public static Sprite ShopPriceTagBackground() {
		return instance.shopPriceTagBackground;
	}

	public static Material ShopPriceTagMaterial() {
		return instance.shopPriceTagMaterial;
	}


	public static Material ShopPriceMaterial() {
		return instance.shopPriceMaterial;
	}

	public static Material ShopPriceNumberMaterial() {
		return instance.shopPriceNumberMaterial;
	}

	public static PopupUnlockedEnvironment.PopupUnlockedEnvironmentParams UnlockedEnvironmentParams() {
		return instance.popupUnlockedEnvironmentParams;
	}


	/// <summary>
	/// Return the inspector sizes unchanged: Start measures against them but writes back only
	/// headlineScale. Vector2 is a struct, so callers get copies.
	/// </summary>
	public static Vector2 SettingsHeadlineSize() {
		return instance.settingsHeadlineSize;
	}

	public static Vector2 NotificationsHeadlineSize() {
		return instance.notificationsHeadlineSize;
	}

	public static Vector2 CloudStorageHeadlineSize() {
		return instance.cloudStorageHeadlineSize;
	}

	public static Vector2 CloudStorageExtendedHeadlineSize() {
		return instance.cloudStorageExtendedHeadlineSize;
	}

	public static Vector2 StatisticsHeadlineSize() {
		return instance.statisticsHeadlineSize;
	}

	public static Vector2 InfoHeadlineSize() {
		return instance.infoHeadlineSize;
	}

	/// <summary>
	/// Gives the Start-reduced value once this component's Start has run. Popups built before that
	/// see the unreduced serialized value.
	/// </summary>
	public static float HeadlineScale() {
		return instance.headlineScale;
	}

	void Start () {
		// maxTextWidth is added to the box height to size icons and to pad the fitted height.
		// borderSize is the gap allowed between text and icon in the overflow test.
		float maxTextWidth = 0.1f;
		float borderSize = 0.05f;

		// Six entries. The two cloud storage entries share key and icon but differ in box size, so
		// the text is checked against both widths.
		mHeadlines = new List<HeadlineStruct>();
		mHeadlines.Add(new HeadlineStruct(settingsHeadline, settingsHeadlineSize, iconSettingsGear));
		mHeadlines.Add(new HeadlineStruct(notificationsHeadline, notificationsHeadlineSize, notificationsIcon));
		mHeadlines.Add(new HeadlineStruct(cloudStorageHeadline, cloudStorageHeadlineSize, cloudStorageIcon));
		mHeadlines.Add(new HeadlineStruct(cloudStorageHeadline, cloudStorageExtendedHeadlineSize, cloudStorageIcon));
		mHeadlines.Add(new HeadlineStruct(infoHeadline, infoHeadlineSize, infoIcon));
		mHeadlines.Add(new HeadlineStruct(statisticsHeadline, statisticsHeadlineSize, statisticsIcon));

		// One temporary text object, parented to this component's transform, is reused for every
		// measurement and destroyed after the loop.
		GameObject titleObj = new GameObject("Title");
		titleObj.transform.parent = transform;
		CCText title = titleObj.AddComponent<CCText>();

		for (int i =0; i < mHeadlines.Count; i++) {
			// Reset each pass, because the previous pass narrowed Width to its own text; a wide,
			// unwrapped box lets the text lay out on one line for measuring.
			title.Width = 20.0f;
			title.WordWrap = false;
			string headline = mHeadlines[i].title;
			Vector2 size = mHeadlines[i].size;
			Sprite icon = mHeadlines[i].icon;
			// Scales the icon so its longer side equals size.y + maxTextWidth, keeping its aspect;
			// the Vector3 result drops z on assignment. Settings example: 0.15 + 0.1 = 0.25, so an
			// icon with bounds 2 x 1 gets factor 0.25 / 2 = 0.125 and iconSize 0.25 x 0.125. A
			// null icon throws here and ends Start, leaving later headlines unmeasured and
			// headlineScale only partly reduced.
			Vector2 iconSize = icon.bounds.size * ((size.y + maxTextWidth) / Mathf.Max(icon.bounds.size.x, icon.bounds.size.y));


			// Measures the translated text, so the resulting scale depends on the language active
			// at Start. Nothing in this class remeasures after a later language change.
			title.Text = galrerel.Language.Get(headline);
			// Applies the PopupProvider's challenge-title material before measuring, so the bounds
			// reflect that material's setup.
			BitmapManager.SetupMaterial(title, GlobalGameObjects.PopupProvider.materialChallengeTitle, true);
			title.LineHeight = 1f;
			// Recalculated so the bounds match the text just set rather than the previous
			// headline.
			title.mesh.RecalculateBounds();
			// Width becomes the unscaled text width plus a 0.25 margin.
			title.Width = title.mesh.bounds.size.x + 0.25f;
			// 0.22 is the scale a headline keeps when it fits. Setting it here also undoes any
			// scale the previous FitTextBoxInSpace call left on the shared object.
			title.gameObject.transform.localScale = Constant.Vector3.one * 0.22f;
			// Overflow test in scaled units: text width times 0.22, plus icon width, plus the 0.05
			// border, compared with the box width. Settings example with a text mesh 7 units wide:
			// 7 x 0.22 + 0.25 + 0.05 = 1.84, which exceeds 1.6875, so the text is fitted.
			if (title.mesh.bounds.size.x * title.gameObject.transform.localScale.x + iconSize.x + borderSize > size.x) {
				// Fits into the box width minus 1.25 icon widths and the box height plus a quarter
				// of maxTextWidth. For the example that is 1.6875 - 0.3125 = 1.375 by 0.15 + 0.025
				// = 0.175, with 0.22 passed as the starting scale.
				Popup.FitTextBoxInSpace(title, size.x - (1.25f * iconSize.x), size.y + (0.25f * maxTextWidth), 0.22f);
			}

			// Keeps the smallest scale seen, so all listed headlines end up sharing one scale. A
			// headline that fit unchanged contributes 0.22, and a fitted one contributes whatever
			// scale FitTextBoxInSpace left on the transform.
			headlineScale = Mathf.Min(headlineScale, title.transform.localScale.x);
		}

		// The measuring object is no longer needed. Unity's Destroy removes it at the end of the
		// current frame, while mHeadlines stays alive in the field.
		Destroy (titleObj);
	}

}
