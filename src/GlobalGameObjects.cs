/*
 * Gives the rest of the game one static place to reach scene components, asset-bundle data and two
 * named scene objects, each stored in a private field that starts out null. Each getter does its
 * costly lookup only while its field compares equal to null. The first read pays for the search,
 * and later reads return the stored reference. Most getters search the loaded scene with
 * Object.FindObjectOfType. Three load a named asset from the "data" bundle, and the rest use a
 * tag, an object name or another class's GetInstance. ResetAllGameObjects calls static Reset
 * methods on several other classes and then nulls the stored references, so later reads look
 * things up again.
 */
using UnityEngine;


/**
 * Use this to access game Objects,
 * GameObject.Find, Component.GetComponent and GameObject.FindWithTag are very slow.
 * 
 */
public static class GlobalGameObjects
{
    /// <summary>
    /// Cached WorldConstraints. It is null until the first read, and ResetAllGameObjects sets it
    /// back to null.
    /// </summary>
    private static WorldConstraints _worldConstraints;
    /// <summary>
    /// The null test uses UnityEngine.Object's overloaded equality. A component that has been
    /// destroyed also counts as null, so the getter runs a fresh search instead of returning a dead
    /// reference. If no active WorldConstraints exists, the search returns null and nothing is
    /// cached. Every later read then repeats the full scene search until one appears.
    /// </summary>
    public static WorldConstraints WorldConstraints
    {
        get
        {
            if (_worldConstraints == null)
            {
                // FindObjectOfType called without its include-inactive argument skips inactive
                // GameObjects. The component must be on an active object when this runs.
                _worldConstraints = Object.FindObjectOfType<WorldConstraints>();
            }
            return _worldConstraints;
        }
    }

    private static PauseHandler _pauseHandler;
    /// <summary>
    /// If several PauseHandler components are active, FindObjectOfType returns whichever one Unity
    /// finds first. That one stays cached until it is destroyed or the field is reset.
    /// </summary>
    public static PauseHandler PauseHandler
    {
        get
        {
            if (_pauseHandler == null)
            {
                _pauseHandler = Object.FindObjectOfType<PauseHandler>();
            }
            return _pauseHandler;
        }
    }

    private static InputMaster _inputMaster;
    public static InputMaster InputMaster
    {
        get
        {
            if (_inputMaster == null)
            {
                _inputMaster = Object.FindObjectOfType<InputMaster>();
            }
            return _inputMaster;
        }
    }

    private static CameraController _cameraController;
    public static CameraController CameraController
    {
        get
        {
            if (_cameraController == null)
            {
                _cameraController = Object.FindObjectOfType<CameraController>();
            }
            return _cameraController;
        }
    }

    private static DayController _dayController;
    /// <summary>
    /// There is no setter, so the cached DayController changes only when the stored one is
    /// destroyed or ResetAllGameObjects clears the field.
    /// </summary>
    public static DayController DayController
    {
        get
        {
            if (_dayController == null)
            {
                _dayController = Object.FindObjectOfType<DayController>();
            }
            return _dayController;
        }
    }

    private static FlockManager _flockManager;
    public static FlockManager FlockManager
    {
        get
        {
            if (_flockManager == null)
            {
                _flockManager = Object.FindObjectOfType<FlockManager>();
            }
            return _flockManager;
        }
    }

    private static Cloud.CloudMaster _cloudMaster;
    public static Cloud.CloudMaster CloudMaster
    {
        get
        {
            if (_cloudMaster == null)
            {
                _cloudMaster = Object.FindObjectOfType<Cloud.CloudMaster>();
            }
            return _cloudMaster;
        }
    }

    private static ShopItemHolder _shopitemHolder;
    /// <summary>
    /// This getter calls ShopItemHolder.GetInstance instead of searching the scene. global:: names
    /// the type rather than this property of the same name. Whatever that call returns is stored,
    /// and a null result makes the next read call it again.
    /// </summary>
    public static ShopItemHolder ShopItemHolder
    {
        get
        {
            if (_shopitemHolder == null)
            {
                _shopitemHolder = global::ShopItemHolder.GetInstance();
            }
            return _shopitemHolder;
        }
    }

    private static Camera _uiCamera;
    /// <summary>
    /// Finds the first active object tagged "UI_Camera" and takes its Camera component. The
    /// FindWithTag result is used directly, so such an object must be active in the scene on the
    /// first read.
    /// </summary>
    public static Camera UICamera
    {
        get
        {
            if (_uiCamera == null)
            {
                _uiCamera = GameObject.FindWithTag("UI_Camera").GetComponent<Camera>();
            }
            return _uiCamera;
        }
    }

    private static GameObject _propsParent;
    /// <summary>
    /// Looks up an active GameObject by its exact name "Props". An inactive or differently named
    /// object is not found, so the getter returns null and searches again on every read.
    /// </summary>
    public static GameObject PropsParent
    {
        get
        {
            if (_propsParent == null)
            {
                _propsParent = GameObject.Find("Props");
            }
            return _propsParent;
        }
    }

    private static ShopHud _shopHud;
    public static ShopHud ShopHud
    {
        get
        {
            if (_shopHud == null)
            {
                _shopHud = Object.FindObjectOfType<ShopHud>();
            }
            return _shopHud;
        }
    }

    private static ResourceDisplay _resourceDisplay;
    public static ResourceDisplay ResourceDisplay
    {
        get
        {
            if (_resourceDisplay == null)
            {
                _resourceDisplay = Object.FindObjectOfType<ResourceDisplay>();
            }
            return _resourceDisplay;
        }
    }

    private static PopupProvider _popupProvider;
    public static PopupProvider PopupProvider
    {
        get
        {
            if (_popupProvider == null)
            {
                _popupProvider = Object.FindObjectOfType<PopupProvider>();
            }
            return _popupProvider;
        }
    }

    private static ChallengeController _challengeController;
    public static ChallengeController ChallengeController
    {
        get
        {
            if (_challengeController == null)
            {
                _challengeController = Object.FindObjectOfType<ChallengeController>();
            }
            return _challengeController;
        }
    }

    private static CheckmarkController _checkmarkController;
    public static CheckmarkController CheckmarkController
    {
        get
        {
            if (_checkmarkController == null)
            {
                _checkmarkController = Object.FindObjectOfType<CheckmarkController>();
            }
            return _checkmarkController;
        }
    }

    private static LightningController _lightningController;
    public static LightningController LightningController
    {
        get
        {
            if (_lightningController == null)
            {
                _lightningController = Object.FindObjectOfType<LightningController>();
            }
            return _lightningController;
        }
    }

    private static ResourceManager _resourceManager;
    public static ResourceManager ResourceManager
    {
        get
        {
            if (_resourceManager == null)
            {
                _resourceManager = Object.FindObjectOfType<ResourceManager>();
            }
            return _resourceManager;
        }
    }

    private static ConsumablesSpawnManager _consumablesSpawnManager;
    public static ConsumablesSpawnManager ConsumablesSpawnManager
    {
        get
        {
            if (_consumablesSpawnManager == null)
            {
                _consumablesSpawnManager = Object.FindObjectOfType<ConsumablesSpawnManager>();
            }
            return _consumablesSpawnManager;
        }
    }

    private static WorldGenerator _worldGenerator;
    /// <summary>
    /// MoveToGround reads this each frame its transform has moved. Caching it here keeps that
    /// per-frame path from repeating a scene search.
    /// </summary>
    public static WorldGenerator WorldGenerator
    {
        get
        {
            if (_worldGenerator == null)
            {
                _worldGenerator = Object.FindObjectOfType<WorldGenerator>();
            }
            return _worldGenerator;
        }
    }

    private static Cloud.CloudSpriteProvider _cloudSpriteProvider;
    /// <summary>
    /// Loads the asset named "CloudSpriteProvider" from the "data" bundle through
    /// AssetBundleManager.instance, so it does not depend on any object in the scene. The bundle
    /// must be reachable on the first read.
    /// </summary>
    public static Cloud.CloudSpriteProvider CloudSpriteProvider
    {
        get
        {
            if (_cloudSpriteProvider == null)
            {
                _cloudSpriteProvider = AssetBundleManager.instance.GetAssetFromBundle<Cloud.CloudSpriteProvider>("data", "CloudSpriteProvider");
            }
            return _cloudSpriteProvider;
        }
    }

    private static Cloud.CloudDensityController _cloudDensityController;
    public static Cloud.CloudDensityController CloudDensityController
    {
        get
        {
            if (_cloudDensityController == null)
            {
                _cloudDensityController = Object.FindObjectOfType<Cloud.CloudDensityController>();
            }
            return _cloudDensityController;
        }
    }

    private static ObjectHighlightHandler _objectHighlightHandler;
    public static ObjectHighlightHandler ObjectHighlightHandler
    {
        get
        {
            if (_objectHighlightHandler == null)
            {
                _objectHighlightHandler = Object.FindObjectOfType<ObjectHighlightHandler>();
            }
            return _objectHighlightHandler;
        }
    }

    private static GamePadHints _gamePadHints;
    public static GamePadHints GamePadHints
    {
        get
        {
            if (_gamePadHints == null)
            {
                _gamePadHints = Object.FindObjectOfType<GamePadHints>();
            }
            return _gamePadHints;
        }
    }

    private static PopupManager _popupManager;
    public static PopupManager PopupManager
    {
        get
        {
            if (_popupManager == null)
            {
                _popupManager = Object.FindObjectOfType<PopupManager>();
            }
            return _popupManager;
        }
    }

    private static ExperienceDisplay _experienceDisplay;
    public static ExperienceDisplay ExperienceDisplay
    {
        get
        {
            if (_experienceDisplay == null)
            {
                _experienceDisplay = Object.FindObjectOfType<ExperienceDisplay>();
            }
            return _experienceDisplay;
        }
    }

    private static Cheats _cheats;
    public static Cheats Cheats
    {
        get
        {
            if (_cheats == null)
            {
                _cheats = Object.FindObjectOfType<Cheats>();
            }
            return _cheats;
        }
    }

    private static MessageSystem _messageSystem;
    public static MessageSystem MessageSystem
    {
        get
        {
            if (_messageSystem == null)
            {
                _messageSystem = Object.FindObjectOfType<MessageSystem>();
            }
            return _messageSystem;
        }
    }

    private static PlayerStats _playerStats;
    public static PlayerStats PlayerStats
    {
        get
        {
            if (_playerStats == null)
            {
                _playerStats = Object.FindObjectOfType<PlayerStats>();
            }
            return _playerStats;
        }
    }

    private static PastureLimitter _pastureLimitter;
    /// <summary>
    /// PastureIncreaseHandler reads this in Start and again when a tap opens its popup.
    /// </summary>
    public static PastureLimitter PastureLimitter
    {
        get
        {
            if (_pastureLimitter == null)
            {
                _pastureLimitter = Object.FindObjectOfType<PastureLimitter>();
            }
            return _pastureLimitter;
        }
    }

    private static SheepSpawner _sheepSpawner;
    public static SheepSpawner SheepSpawner
    {
        get
        {
            if (_sheepSpawner == null)
            {
                _sheepSpawner = Object.FindObjectOfType<SheepSpawner>();
            }
            return _sheepSpawner;
        }
    }

    private static WoolSpriteProvider _woolSpriteProvider;
    /// <summary>
    /// Loaded from the "data" bundle the same way as the cloud sprites. It stays held until
    /// ResetAllGameObjects nulls the field.
    /// </summary>
    public static WoolSpriteProvider WoolSpriteProvider
    {
        get
        {
            if (_woolSpriteProvider == null)
            {
                _woolSpriteProvider = AssetBundleManager.instance.GetAssetFromBundle<WoolSpriteProvider>("data", "WoolSpriteProvider");
            }
            return _woolSpriteProvider;
        }
    }

    private static HatSpriteProvider _hatSpriteProvider;
    public static HatSpriteProvider HatSpriteProvider
    {
        get
        {
            if (_hatSpriteProvider == null)
            {
                _hatSpriteProvider = AssetBundleManager.instance.GetAssetFromBundle<HatSpriteProvider>("data", "HatSpriteProvider");
                // Initialize sits inside the null branch, so it runs once per load and not on
                // cached reads. After each reset, the next read reloads the asset and initializes
                // it again.
                _hatSpriteProvider.Initialize();
            }
            return _hatSpriteProvider;
        }
    }

    private static TutorialDisplay _tutorialDisplay;
    public static TutorialDisplay TutorialDisplay
    {
        get
        {
            if (_tutorialDisplay == null)
            {
                _tutorialDisplay = Object.FindObjectOfType<TutorialDisplay>();
            }
            return _tutorialDisplay;
        }
    }

    private static Config _config;
    /// <summary>
    /// Separate from the static Config.Reset that ResetAllGameObjects calls. That call and nulling
    /// this field are two distinct steps.
    /// </summary>
    public static Config Config
    {
        get
        {
            if (_config == null)
            {
                _config = Object.FindObjectOfType<Config>();
            }
            return _config;
        }
    }

    private static FlockSizeDisplay _flockSizeDisplay;
    public static FlockSizeDisplay FlockSizeDisplay
    {
        get
        {
            if (_flockSizeDisplay == null)
            {
                _flockSizeDisplay = Object.FindObjectOfType<FlockSizeDisplay>();
            }
            return _flockSizeDisplay;
        }
    }

    private static PauseButtonController _pauseButtonController;
    public static PauseButtonController PauseButtonController
    {
        get
        {
            if (_pauseButtonController == null)
            {
                _pauseButtonController = Object.FindObjectOfType<PauseButtonController>();
            }
            return _pauseButtonController;
        }
    }

    private static SheepNeedManager _sheepNeedManager;
    public static SheepNeedManager SheepNeedManager
    {
        get
        {
            if (_sheepNeedManager == null)
            {
                _sheepNeedManager = Object.FindObjectOfType<SheepNeedManager>();
            }
            return _sheepNeedManager;
        }
    }

    private static StateHandler _stateHandler;
    public static StateHandler StateHandler
    {
        get
        {
            if (_stateHandler == null)
            {
                _stateHandler = Object.FindObjectOfType<StateHandler>();
            }
            return _stateHandler;
        }
    }

    private static MainMenuController _mainMenuController;
    public static MainMenuController MainMenuController
    {
        get
        {
            if (_mainMenuController == null)
            {
                _mainMenuController = Object.FindObjectOfType<MainMenuController>();
            }
            return _mainMenuController;
        }
    }

    private static EnvironmentsManager _environmentsManager;
    public static EnvironmentsManager EnvironmentsManager
    {
        get
        {
            if (_environmentsManager == null)
            {
                _environmentsManager = Object.FindObjectOfType<EnvironmentsManager>();
            }
            return _environmentsManager;
        }
    }

    private static SaveGameManager _saveGameManager;
    public static SaveGameManager SaveGameManager
    {
        get
        {
            if (_saveGameManager == null)
            {
                _saveGameManager = Object.FindObjectOfType<SaveGameManager>();
            }
            return _saveGameManager;
        }
    }

    private static AmbientMusicController _ambientMusicController;
    public static AmbientMusicController AmbientMusicController
    {
        get
        {
            if (_ambientMusicController == null)
            {
                _ambientMusicController = Object.FindObjectOfType<AmbientMusicController>();
            }
            return _ambientMusicController;
        }
    }

    private static WeatherController _weatherController;
    public static WeatherController Weathercontroller
    {
        get
        {
            if (_weatherController == null)
            {
                _weatherController = Object.FindObjectOfType<WeatherController>();
            }
            return _weatherController;
        }
    }

    private static NotificationController _notificationController;
    public static NotificationController NotificationController
    {
        get
        {
            if (_notificationController == null)
            {
                _notificationController = Object.FindObjectOfType<NotificationController>();
            }
            return _notificationController;
        }
    }

    private static DailyRewardManager _dailyRewardManager;
    public static DailyRewardManager DailyRewardManager
    {
        get
        {
            if (_dailyRewardManager == null)
            {
                _dailyRewardManager = Object.FindObjectOfType<DailyRewardManager>();
            }
            return _dailyRewardManager;
        }
    }

    private static ScreenshotDisplay _screenshotDisplay;
    public static ScreenshotDisplay ScreenshotDisplay
    {
        get
        {
            if (_screenshotDisplay == null)
            {
                _screenshotDisplay = Object.FindObjectOfType<ScreenshotDisplay>();
            }
            return _screenshotDisplay;
        }
    }

    private static ScreenshotManager _screenshotManager;
    public static ScreenshotManager ScreenshotManager
    {
        get
        {
            if (_screenshotManager == null)
            {
                _screenshotManager = Object.FindObjectOfType<ScreenshotManager>();
            }
            return _screenshotManager;
        }
    }

    private static ColorizeManager _colorizeManager;
    public static ColorizeManager ColorizeManager
    {
        get
        {
            if (_colorizeManager == null)
            {
                _colorizeManager = Object.FindObjectOfType<ColorizeManager>();
            }
            return _colorizeManager;
        }
    }

    private static InterstitialManager _interstitialManager;
    public static InterstitialManager InterstitialManager
    {
        get
        {
            if (_interstitialManager == null)
            {
                _interstitialManager = Object.FindObjectOfType<InterstitialManager>();
            }
            return _interstitialManager;
        }
    }

    private static TombstoneManager _tombstoneManager;
    public static TombstoneManager TombstoneManager
    {
        get
        {
            if (_tombstoneManager == null)
            {
                _tombstoneManager = Object.FindObjectOfType<TombstoneManager>();
            }
            return _tombstoneManager;
        }
    }

    private static InAppPurchaseManager _inAppPurchaseManager;
    public static InAppPurchaseManager InAppPurchaseManager
    {
        get
        {
            if (_inAppPurchaseManager == null)
            {
                _inAppPurchaseManager = Object.FindObjectOfType<InAppPurchaseManager>();
            }
            return _inAppPurchaseManager;
        }
    }

    private static AchievementManager _achievementManager;
    public static AchievementManager AchievementManager
    {
        get
        {
            if (_achievementManager == null)
            {
                _achievementManager = Object.FindObjectOfType<AchievementManager>();
            }
            return _achievementManager;
        }
    }

    private static LeaderboardManager _leaderboardManager;
    public static LeaderboardManager LeaderboardManager
    {
        get
        {
            if (_leaderboardManager == null)
            {
                _leaderboardManager = Object.FindObjectOfType<LeaderboardManager>();
            }
            return _leaderboardManager;
        }
    }

    private static StatisticsManager _statisticsManager;
    public static StatisticsManager StatisticsManager
    {
        get
        {
            if (_statisticsManager == null)
            {
                _statisticsManager = Object.FindObjectOfType<StatisticsManager>();
            }
            return _statisticsManager;
        }
    }

    private static VirtualCurrencySystem _virtualCurrencySystem;
    public static VirtualCurrencySystem VirtualCurrencySystem
    {
        get
        {
            if (_virtualCurrencySystem == null)
            {
                _virtualCurrencySystem = Object.FindObjectOfType<VirtualCurrencySystem>();
            }
            return _virtualCurrencySystem;
        }
    }

    private static DialogSystem _dialogSystem;
    public static DialogSystem DialogSystem
    {
        get
        {
            if (_dialogSystem == null)
            {
                _dialogSystem = Object.FindObjectOfType<DialogSystem>();
            }
            return _dialogSystem;
        }
    }

    private static CloudStorageManager _cloudStorageManager;
    public static CloudStorageManager CloudStorageManager
    {
        get
        {
            if (_cloudStorageManager == null)
            {
                _cloudStorageManager = Object.FindObjectOfType<CloudStorageManager>();
            }
            return _cloudStorageManager;
        }
    }

    private static DecayManager _decayManager;
    public static DecayManager DecayManager
    {
        get
        {
            if (_decayManager == null)
            {
                _decayManager = Object.FindObjectOfType<DecayManager>();
            }
            return _decayManager;
        }
    }

    private static DiscountManager _discountManager;
    public static DiscountManager DiscountManager
    {
        get
        {
            if (_discountManager == null)
            {
                _discountManager = Object.FindObjectOfType<DiscountManager>();
            }
            return _discountManager;
        }
    }

    private static AdventureDisplay _adventureDisplay;
    public static AdventureDisplay AdventureDisplay
    {
        get
        {
            if (_adventureDisplay == null)
            {
                _adventureDisplay = Object.FindObjectOfType<AdventureDisplay>();
            }
            return _adventureDisplay;
        }
    }
    private static EasterEggManager _easterEggManager;
    /// <summary>
    /// Besides this cached instance, the EasterEggManager class has a static Reset that
    /// ResetAllGameObjects calls before it clears the fields.
    /// </summary>
    public static EasterEggManager EasterEggManager
    {
        get
        {
            if (_easterEggManager == null)
            {
                _easterEggManager = Object.FindObjectOfType<EasterEggManager>();
            }
            return _easterEggManager;
        }
    }

    private static XpBoostManager _xpBoostManager;
    /// <summary>
    /// Like EasterEggManager, this class's static Reset is called by ResetAllGameObjects ahead of
    /// nulling this field.
    /// </summary>
    public static XpBoostManager XpBoostManager
    {
        get
        {
            if (_xpBoostManager == null)
            {
                _xpBoostManager = Object.FindObjectOfType<XpBoostManager>();
            }
            return _xpBoostManager;
        }
    }

    /**
     * This has to manually updated to include all _ members above
     */
    public static void ResetAllGameObjects()
    {
        // Static state held by other classes is reset first. global:: selects the Config type, not
        // this class's Config property.
        global::Config.Reset();

        TimeScaleHandler.Reset();
        GamePadController.Reset();
        PopupQueue.Reset();
        SnowballController.Reset();
        ResourceBarManager.Reset();
        global::EasterEggManager.Reset();
        // Drops LookupTextureManager's static instance. Its next GetInstance searches the scene
        // again and reloads its data from the bundle.
        LookupTextureManager.Reset();
        global::XpBoostManager.Reset();

        // After these assignments, each cleared getter searches or loads again on its next read.
        // Clearing a field that is already null does nothing, so repeated calls are harmless.
        _worldConstraints = null;
        _inputMaster = null;
        _cameraController = null;
        _dayController = null;
        _flockManager = null;
        _cloudMaster = null;
        _shopHud = null;
        _pauseHandler = null;
        _shopHud = null;
        _resourceDisplay = null;
        _popupProvider = null;
        _challengeController = null;
        _resourceManager = null;
        _consumablesSpawnManager = null;
        _worldGenerator = null;
        _cloudSpriteProvider = null;
        _cloudDensityController = null;
        _objectHighlightHandler = null;
        _gamePadHints = null;
        _popupManager = null;
        _experienceDisplay = null;
        _cheats = null;
        _messageSystem = null;
        _playerStats = null;
        _pastureLimitter = null;
        _sheepSpawner = null;
        _woolSpriteProvider = null;
        // Clearing this means the next HatSpriteProvider read loads the asset again and calls
        // Initialize on the new copy.
        _hatSpriteProvider = null;
        _tutorialDisplay = null;
        _config = null;
        _flockSizeDisplay = null;
        _pauseButtonController = null;
        _sheepNeedManager = null;
        _stateHandler = null;
        _environmentsManager = null;
        _mainMenuController = null;
        _weatherController = null;
        _notificationController = null;
        _dailyRewardManager = null;
        _screenshotDisplay = null;
        _screenshotManager = null;
        _colorizeManager = null;
        _tombstoneManager = null;
        _inAppPurchaseManager = null;
        _achievementManager = null;
        _leaderboardManager = null;
        _statisticsManager = null;
        _virtualCurrencySystem = null;
        _cloudStorageManager = null;
        _decayManager = null;
        _discountManager = null;
        _adventureDisplay = null;
        _easterEggManager = null;
        _xpBoostManager = null;
    }
}
