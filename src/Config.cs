/*
 * Holds global game settings: save-game values in static properties tagged for the save system,
 * inspector values read through static getters on the GlobalGameObjects.Config instance, ad banner
 * state, audio volume, pausing and the XML ConfigData. Awake records the MasterAudio default bus
 * volumes and decides whether ads exist, and the volume setters depend on it. OnLoad, run by the
 * save system, counts game starts and loads ConfigData from local files, then starts a download
 * that overwrites the primary file for the next load. Ad and layout changes recalculate
 * ScreenHelper before raising the static events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using miberen;
using galrerel;
using DarkTonic.MasterAudio;

public class Config : MonoBehaviour, ISavegameSerializeable
{
    public const float EPSILON = 0.001f;
    public const string PRIVACY_POLICY_URL = "http://play.studio.example/privacy";

	public const string FACEBOOK_CNS_URL			= "https://www.facebook.com/CloudsAndSheep?ref_type=bookmark";
	public const string FACEBOOK_HG_URL				= "https://www.facebook.com/ExampleStudio?ref_type=bookmark";
	public const string GOOGLEPLUS_HG_URL			= "https://plus.google.com/000000000000000000000/posts";
	public const string YOUTUBE_HG_URL				= "https://www.youtube.com/user/ExampleStudio";
	public const string INSTAGRAM_HG_URL			= "https://instagram.com/examplestudio/";
	public const string TWITTER_HG_URL				= "https://twitter.com/example_studio";
	
	//give each module, that provides the necessary functions their own identifier:
	public const string SOCIAL_GAMING_MODULE_IDENTIFIER = "DefaultModule";
	public const string MORE_GAMES_MODULE_IDENTIFIER = "DefaultModule";
		
	public const string VIDEO_INTERSTITIALS_MODULE_IDENTIFIER = "VideoInterstitials";
	public const string REWARDED_INTERSTITIALS_MODULE_IDENTIFIER = "AdColonyRewarded";
	public const string DOUBLE_DAILY_INTERSTITIALS_MODULE_IDENTIFIER = "AdColonyDoubleDaily";
	public const string XP_BOOST_INTERSTITIALS_MODULE_IDENTIFIER = "AdColonyXpBoost";	
	public const string RATE_ME_DIALOG_MODULE_IDENTIFIER = "RateMeDialog";
	public const string FACEBOOK_DIALOG_MODULE_IDENTIFIER = "FacebookDialog";
	public const string SPONSORPAY_OFFERWALL_MODULE_IDENTIFIER = "SponsorPayOfferwall";
	public const string SUPERSONIC_OFFERWALL_MODULE_IDENTIFIER = "SuperSonicOfferwall";
	public const string VIRTUAL_CURRENCY_MANAGER_MODULE_IDENTIFIER = "VirtualCurrencyManager";

    /// <summary>
    /// Subscribers are invoked after ScreenHelper.Recalculate, so they see the updated layout;
    /// Reset drops all of them.
    /// </summary>
    public delegate void ConfigDelegate();
	public static ConfigDelegate OnAdsDisabled;
	public static ConfigDelegate OnAdsEnabled;
	public static ConfigDelegate OnLayoutChanged;


	public const string CLOUD_STORAGE_MODULE_IDENTIFIER = "DefaultModule";

    private static long _uniqueId = 0;

    private static long mNumberOfGameStarts = 0;
    private static bool mAllowGoogleAnalytics = true;
    private static bool mAllowNotifiactions = true;
    private static bool mAllowCloudStorage = false;
    private static bool mCloudStoragePopupShown = false;

    public static bool LastLoadSuccessful = false;

    //local configvalues - won't be saved:
    private static bool mShowShop = false;
    /// <summary>
    /// Set by InitializeAds so its body runs only on the first call; Reset does not clear it.
    /// </summary>
    static bool mAdsInitialized = false;
    /// <summary>
    /// Blocks a second remove-ads popup; cleared by cancel, purchase success or purchase failure.
    /// </summary>
    static bool mRemovePopupOpen = false;
    static bool mCheatsEnabled = false;
    /// <summary>
    /// Lets PauseGame pause sound and time only once for any number of pause requests.
    /// </summary>
    static bool mPausedGame = false;

    #region serializable Config Info
    /// <summary>
    /// Inspector values on the scene instance; the static properties below read them through
    /// GlobalGameObjects.Config.
    /// </summary>
    [SerializeField]
    private float longPressDuration; 
    [SerializeField]
    private int maxResourceInstancesAtOnce;
    [SerializeField]
    private float tapDuration; 
    /// <summary>
    /// Not serialized, so it starts false each session and changes only through ShopItemsForFree.
    /// </summary>
    private bool shopItemsForFree;
    [SerializeField]
    private float paddingUpperBorderInPixel;
    /// <summary>
    /// Static, so it survives Reset, and it changes only through UseTvLayout.
    /// </summary>
    private static bool useTvLayout = false;
    #endregion

    //serializable values through XML
    public ConfigData configData { get; private set; }
    
    /// <summary>
    /// Every read advances the counter and returns the new value, so reads from zero yield 1, 2, 3.
    /// The setter restores the counter, for example from a save, without advancing it.
    /// </summary>
    [SaveGameValue]
    public static long uniqueId
    {
        get { 
            _uniqueId++; 
            return _uniqueId; 
        }
        set {
            _uniqueId = value; 
        }
    }

    [SaveGameValue]
    public static long NumberOfGameStarts
    {
        get { return mNumberOfGameStarts; }
        set { mNumberOfGameStarts = value; }
    }

    /// <summary>
    /// OnLoad increments the count first, so this is true during the session whose loaded count was
    /// zero.
    /// </summary>
    public static bool IsFirstStart
    {
        get { return NumberOfGameStarts == 1; }
    }

    [SaveGameValue]
    public static bool AllowGoogleAnalytics
    {
        get { return mAllowGoogleAnalytics; }
        set { mAllowGoogleAnalytics = value; }
    }

    [SaveGameValue]
    public static bool AllowNotifications {
        get { return mAllowNotifiactions; }
        set { mAllowNotifiactions = value; }
    }

    /// <summary>
    /// Allow cloud storage priovides a setting about whether or not players want to save their game data in the cloud (iCloud and GooglePlay Games)
    /// and will be asked to choose under which circumstances they want to save to the cloud (aka network synchronization)
    /// </summary>
    /// <value><c>true</c> if allow cloud storage; otherwise, <c>false</c>.</value>
    [SaveGameValue]
    public static bool AllowCloudStorage {
        get { return mAllowCloudStorage; }
        set { mAllowCloudStorage = value; }
    }

    [SaveGameValue]
    public static bool CloudStoragePopupShown {
        get { return mCloudStoragePopupShown; }
        set { mCloudStoragePopupShown = value; }
    }

    [LocalSaveGameValue]
    public static string CurrentAssetBundleDefinition { get; set; }

    /// <summary>
    /// Starts true through mHasAds, is decided in Awake, and afterwards changes only through
    /// remove-ads success or ToggleAds.
    /// </summary>
    [LocalSaveGameValue]
    public static bool HasAds { 
		get { return mHasAds; }
		private set{ mHasAds = value; }
	}

    [SaveGameValue]
    public static bool ShowShop
    {
        get { return mShowShop; }
        set { mShowShop = value; }
    }

    /// <summary>
    /// Set in OnApplicationQuit and never cleared.
    /// </summary>
    public static bool applicationHasQuit { get; private set; }


    #region Methods & Properties for serializable Config Info

	/// <summary>
	/// These static accessors need the GlobalGameObjects.Config instance to exist when read.
	/// </summary>
	public static float LongPressDuration
    {
		get{ return GlobalGameObjects.Config.longPressDuration; }
	}

	public static int MaxResourceInstancesAtOnce
    {
		get{ return GlobalGameObjects.Config.maxResourceInstancesAtOnce; }
	}

	public static float TapDuration
    {
		get{ return GlobalGameObjects.Config.tapDuration; }
	}

	public static bool ShopItemsForFree
    {
		get{ return 		GlobalGameObjects.Config.shopItemsForFree; }
		set{ GlobalGameObjects.Config.shopItemsForFree = value; }
	}

    public static float PaddingUpperBorderInPixel {
        get { return GlobalGameObjects.Config.paddingUpperBorderInPixel; }
    }

    /// <summary>
    /// Converts the top padding in pixels into a world-space height at the given depth by
    /// projecting two screen points through the UI camera. Example: Screen.height 1000 and padding
    /// 50 project y 1000 and 950, and the result is the world distance between them.
    /// </summary>
    public static float GetPaddingForZPosition(float zPosition) {
        Vector3 _start = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(0, Screen.height, zPosition));
        Vector3 _end = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(0, (Screen.height - Config.PaddingUpperBorderInPixel), zPosition));

        return (_start - _end).y;
    }
	#endregion
	
	/// <summary>
    /// cheats should be enabled on development builds only!
    /// </summary>
    /// <param name="enable">If set to <c>true</c> enable.</param>
    public static void EnableCheats(bool enable) {
		mCheatsEnabled = enable;
	}
	
    /// <summary>
    /// is cheat mode enabled?
    /// </summary>
    /// <returns><c>true</c>, if cheats enabled was enableded, <c>false</c> otherwise.</returns>
	public static bool CheatsEnabled() {
		return mCheatsEnabled;
	}
	
	public static float AxisPressedRatio {
		get {
			return 0.2f;			
		}
	}
	
    /// <summary>
    /// The volume setters scale by these captured default volumes, so a user volume of 1 restores
    /// the authored mix; they need this method to have run first.
    /// </summary>
    void Awake() {		
        configData = new ConfigData();
	
		ScreenHelper.Initialize();
		
		mDefaultBusVolumes = new Dictionary<string, float>();
		List<string> busNames = MasterAudio.RuntimeBusNames;
		for (var i=0;i<busNames.Count;i++)
		{
			mDefaultBusVolumes.Add(busNames[i], MasterAudio.GrabBusByName(busNames[i]).volume);
		}

		string adType = miberen.AbstractManager<galrerel.AdManager, miberen.AdConnector, galrerel.AdManager.Delegate>.Instance.GetModuleType("AdmobDFP");
		// Ads exist only when the module type is a non-empty string other than dummy.
		HasAds = adType != "dummy" && !string.IsNullOrEmpty(adType);
	}	
	
    /// <summary>
    /// Without ads it hides the banner and raises OnAdsDisabled; with ads it requests a banner,
    /// shows it if asked and raises OnAdsEnabled. In both cases ScreenHelper recalculates before
    /// the event.
    /// </summary>
    public static void InitializeAds(bool showIfAvailable) {
        if (!mAdsInitialized) {
						
            if (HasAds) {
                miberen.AbstractManager<galrerel.AdManager, miberen.AdConnector, galrerel.AdManager.Delegate>.Instance.RequestAd();

                SetAdVisibility(showIfAvailable);
				
				ScreenHelper.Recalculate();
				
				if (OnAdsEnabled != null) {
					OnAdsEnabled();	
				}
            } else {
                SetAdVisibility(false);
				
				ScreenHelper.Recalculate();
				
				if (OnAdsDisabled != null) {
					OnAdsDisabled();	
				}
            }
            mAdsInitialized = true;
        }
    }

	private static void SetAdVisibility(bool visible)
	{
		miberen.AbstractManager<galrerel.AdManager, miberen.AdConnector, galrerel.AdManager.Delegate>.Instance.SetAdVisibility(visible);
	}
	
	public static bool GetAdVisibility()
	{
		return miberen.AbstractManager<galrerel.AdManager, miberen.AdConnector, galrerel.AdManager.Delegate>.Instance.GetAdVisibility();
	}

    /// <summary>
    /// Config, PopupMenus can call this function (only when an ad is available it will be visible)
    /// </summary>
    /// <param name="hide">If set to <c>true</c> hide.</param>
    public static void HideAds(bool hide) {
        // Before initialization this initializes ads with the opposite visibility; afterwards it
        // changes visibility only when ads exist.
        if (mAdsInitialized) {
            if (HasAds) {
                if (hide) {
                    SetAdVisibility(false);
                } else {
                    SetAdVisibility(true);
                }
            }
        } else {
            InitializeAds(!hide);
        }
    }

    /// <summary>
    /// returns height of current ad if exists and visible
    /// </summary>
    /// <returns>ad height of actual ad banner type, or zero if ad is not visible</returns>
    public static float GetAdHeight(bool checkAdVisibility = true) 
    {
        // mAdHeight starts at -1 to mark an unread height. The first qualifying call caches the ad
        // dimension's y and later calls reuse it. Passing false skips the visibility check and
        // reports the height of a hidden banner.
        if (HasAds && (!checkAdVisibility || GetAdVisibility())) {
			if( mAdHeight < 0){
				mAdHeight = miberen.AbstractManager<galrerel.AdManager, miberen.AdConnector, galrerel.AdManager.Delegate>.Instance.GetAdDimension().y;
            }
            return mAdHeight;
        }
        return 0;   
    }
    /// <summary>
    /// Gets height of area, without ad
    /// </summary>
    /// <returns>The available screen height.</returns>
    public static float GetAvailableScreenHeight(bool checkAdVisibility = true)
    {
        // Returns a fraction of the screen, not pixels. Example: Screen.height 1920 with a 120
        // pixel banner gives 1800 / 1920 = 0.9375.
        return (Screen.height - GetAdHeight(checkAdVisibility)) /  (float)Screen.height;
    }

    /// <summary>
    /// Opens the remove-ads yes/no popup only in the Game state, when no popup is showing and none
    /// is already open from this method.
    /// </summary>
    public static void RemoveAdsRequest() {

        if (GlobalGameObjects.StateHandler.GetState() != StateHandler.State.Game) {
            return;
        }

        if (PopupQueue.GetCurrentPopup() != null) {
            return;
        }

        if (!mRemovePopupOpen) {
            mRemovePopupOpen = true;
            PopupQueue.CreatePopup<PopupYesNo>(new PopupQueue.PopupYesNoParameters() {
				Title = Language.Get("T_REMOVE_ADS_HEADER"),
				CallbackCancel = OnRemoveAdsCanceled,
				CallbackConfirm = OnRemoveAdsConfirmed,
				AddBackgroundPlane = true,
                ResourceDisplayVisibility = PopupQueue.Visibility.kHide
            });

            GoogleAnalyticsHandler.LogView("REMOVE_ADS_POPUP");
        }
    }
	
	
	/// <summary>
	/// Clears the popup flag and turns ads off: HasAds false, banner hidden, layout recalculated,
	/// then OnAdsDisabled.
	/// </summary>
	public static void OnRemoveAdsSucceeded()
    {
		mRemovePopupOpen = false;
		HasAds = false;

        miberen.AbstractManager<galrerel.AdManager, miberen.AdConnector, galrerel.AdManager.Delegate>.Instance.StopRemoveAdButtonAnimation(true);
        SetAdVisibility(false);
		
		ScreenHelper.Recalculate();
		
		if (OnAdsDisabled != null) {
			OnAdsDisabled();
		}
    }
	
	/// <summary>
	/// Flips ads on or off whether or not ads were initialized; the off case matches the success
	/// path, and the on case reverses it.
	/// </summary>
	public static void ToggleAds() {
		if (HasAds) {
			HasAds = false;
			SetAdVisibility(false);
			
			ScreenHelper.Recalculate();
			
			if (OnAdsDisabled != null) {
				OnAdsDisabled();
			}
		} else {
			HasAds = true;
			SetAdVisibility(true);
			
			ScreenHelper.Recalculate();
			
			if (OnAdsEnabled != null) {
				OnAdsEnabled();
			}
		}
	}
	
    public static void OnRemoveAdsFailed()
    {
		mRemovePopupOpen = false;
        miberen.AbstractManager<galrerel.AdManager, miberen.AdConnector, galrerel.AdManager.Delegate>.Instance.StopRemoveAdButtonAnimation(true);
    }
	
    /// <summary>
    /// Only requests the purchase; the popup flag stays set until OnRemoveAdsSucceeded or
    /// OnRemoveAdsFailed clears it.
    /// </summary>
    public static void OnRemoveAdsConfirmed()
	{
        GlobalGameObjects.InAppPurchaseManager.RequestPurchase(InAppPurchaseData.Identifier.kRemoveAds);
	}
	
    private static void OnRemoveAdsCanceled()
    {
		mRemovePopupOpen = false;
        miberen.AbstractManager<galrerel.AdManager, miberen.AdConnector, galrerel.AdManager.Delegate>.Instance.StopRemoveAdButtonAnimation(true);
    }
	
	/// <summary>
	/// Acts only on a real change, so repeated calls with the same value neither recalculate nor
	/// raise OnLayoutChanged.
	/// </summary>
	public static void UseTvLayout(bool use) {
		if (use != useTvLayout) {
			useTvLayout = use;
			ScreenHelper.Recalculate();
			if (OnLayoutChanged != null) {
				OnLayoutChanged();
			}
		}
	}
	
	public static bool IsTvLayout() {
		return useTvLayout;
	}
	
	/// <summary>
	/// Sets the Music bus to the user volume times its default. Example: default 0.8 and value 0.5
	/// set the bus to 0.4.
	/// </summary>
	[SaveGameValue]
	public static float musicVolume
	{
		get{ return mMusicVolume; }
		set{
            mMusicVolume = value;
			MasterAudio.SetBusVolumeByName("Music", mMusicVolume * mDefaultBusVolumes["Music"]);
		}
	}
	
	static Dictionary<string, float> mDefaultBusVolumes;
	
	/// <summary>
	/// Scales every bus except Music the same way; each bus name needs an entry captured in Awake,
	/// or the dictionary lookup throws.
	/// </summary>
	[SaveGameValue]
	public static float soundVolume
	{
		get{ return mSoundVolume;}
		set
        {
			mSoundVolume = value;

			// Sets the volume for all audiosources in game.
			// the music bus has a publicly set volume, that's why we need to exclude it.
			List<string> busNames = MasterAudio.RuntimeBusNames;
			for (var i=0;i<busNames.Count;i++)
			{
				if (!busNames[i].Equals("Music"))
				{
					MasterAudio.SetBusVolumeByName(busNames[i], mSoundVolume * mDefaultBusVolumes[busNames[i]]);
				}
			}
		}
	}
	
	/// <summary>
	/// Pauses or resumes every runtime bus, music included, with no counting, so one resume undoes
	/// any number of pauses.
	/// </summary>
	public static void PauseSoundAndMusic(bool pause){
        var busNames = MasterAudio.RuntimeBusNames;

		//pauses / unpauses all sounds (including music)
		for (var i=0;i<busNames.Count;i++)
		{
            if (pause) {
                MasterAudio.PauseBus(busNames[i]);
            } else {
                MasterAudio.UnpauseBus(busNames[i]);
            }
		}
	}
	
	/// <summary>
	/// Pause the game, send to background mode, hide ads etc
	/// </summary>
	/// <param name="pause">if set to <c>true</c> pause.</param>
    private static int mPausePriority = 0;

    /// <summary>
    /// mPausePriority keeps the highest priority among pending pause requests. Only the first pause
    /// while running stops sound and time; later pauses only raise the priority. A resume works
    /// only with at least that priority and then resets it to 0. Example: pause with 2, then resume
    /// with 0 is ignored, and resume with 2 resumes.
    /// </summary>
    public static void PauseGame(bool pause, int priority = 0)
    {
        if (pause)
        {
            //this is a workaround to avoid win/loss overwriting after window hide
            mPausePriority = Mathf.Max(mPausePriority, priority);

            if (!mPausedGame)
            {
                mPausedGame = true;

                PauseSoundAndMusic(true);

                TimeScaleHandler.RequestStop();
            }

        }
        else
        {
            if (mPausedGame && priority >= mPausePriority)
            {
                mPausedGame = false;

                PauseSoundAndMusic(false);

                TimeScaleHandler.RequestStart();

                mPausePriority = 0;
            }
        }
    }

	//localvalues - won't be saved:
	static float mAdHeight = -1;
    static float mMusicVolume = 1;
    static float mSoundVolume = 1;
	/// <summary>
	/// Default used until Awake decides from the ad module type.
	/// </summary>
	static bool mHasAds = true;

	#region ISavegameSerializeable implementation


    /// <summary>
    /// Acts only when the save system loads SaveGameValue members. On the first start it defers the
    /// leaderboard update until the save manager finishes loading; InitLeaderboard unsubscribes
    /// itself, so it runs once.
    /// </summary>
    public void OnLoad(List<System.Type> attributes)
    {
        if (attributes.Contains(typeof(SaveGameValue)))
        {
            NumberOfGameStarts++;

            LoadConfigFile();

            //If ShopItems Are Deactivated By The Store, Prevent From Displaying Them
            if (!ShowShop)
            {
                GlobalGameObjects.ShopHud.MoveShopIntoScreen(false);
            }

            if (NumberOfGameStarts == 1 && GlobalGameObjects.SaveGameManager != null)
            {
                GlobalGameObjects.SaveGameManager.OnFinishedLoading += InitLeaderboard;
            }
        }
    }

    private void InitLeaderboard()
    {
        GlobalGameObjects.LeaderboardManager.UpdateLeaderboard();
        GlobalGameObjects.SaveGameManager.OnFinishedLoading -= InitLeaderboard;
    }

    /// <summary>
    /// Uses the primary storage path if its file exists, else the save-game path if that file
    /// exists. If neither exists, it copies the bundled Config/Config text asset to the primary
    /// path. A file that fails to parse leaves configData unchanged, so the defaults created in
    /// Awake remain.
    /// </summary>
    private void LoadConfigFile()
    {
        string searchPath = string.Empty;
		string curStoragePath = SaveGameManager.GetFilePath(true) + "Config.xml";
        if (File.Exists(curStoragePath))
        {
            searchPath = curStoragePath;
        }
        else
        {
			string saveGameStorage = SaveGameManager.GetFilePath(false) + "Config.xml";
			if (File.Exists(saveGameStorage)) {
				searchPath = saveGameStorage;
			} else {
			// == apply base configuration ==
	            searchPath = curStoragePath;
	
	            TextAsset configAsset = Resources.Load<TextAsset>("Config/Config");
	
	            using (FileStream fStream = System.IO.File.Create( searchPath))
	            {
	                fStream.Write(configAsset.bytes, 0, configAsset.bytes.Length);
	            }
				
			}
        }

        if (File.Exists(searchPath))
        {
            ConfigData configData = ReadConfigData(searchPath);
            if (configData != null)
            {
                this.configData = configData;
            }
        }
        // The download only rewrites the primary file, so the server copy takes effect on the next
        // load; this session uses the data read above.
        StartCoroutine(LoadConfigFileFromServer("https://play.studio.example/cs2/android/Config.xml", curStoragePath));
    }
    #endregion
	
	/// <summary>
	/// Volumes are logged as 0 to 100 percentages. Both pause and resume use priority 0, so
	/// returning to the app does not resume a game paused with a higher priority.
	/// </summary>
	void OnApplicationPause(bool paused){
		if (paused)
		{
            var intMusic = Mathf.RoundToInt(musicVolume*100);
            var intSound = Mathf.RoundToInt(soundVolume*100);
			//note that these analytics values can be samples as well, due to the fact, that we cannot predict, if the 
			//user will close the app or send it to background mode (if noone can / wants) to answer the popup.

            GoogleAnalyticsHandler.LogEvent("MUSIC_SETTINGS", intMusic > 0 ? "music on" : "music off", intMusic);
            GoogleAnalyticsHandler.LogEvent("SOUND_SETTINGS", intSound > 0 ? "sound on" : "sound off", intSound);

            GoogleAnalyticsHandler.LogEvent("CLOUD_STORAGE_SETTINGS", Config.AllowCloudStorage ? "cloudsave on" : "cloudsave off", 0);
			
			PauseGame(true);
		}
        else
        {
		    PauseGame(false);
        }
	}

    void OnApplicationQuit() {
        applicationHasQuit = true;
    }

    /// <summary>
    /// Returns null on any exception, logging its message. The reader has no XmlResolver, so it
    /// does not fetch external resources the document refers to.
    /// </summary>
    private ConfigData ReadConfigData(string filepath){
        ConfigData data = null;
        try
        {
            XmlSerializer newSerializer = new XmlSerializer(typeof(ConfigData));
            using (FileStream fileStream = new FileStream(filepath, FileMode.Open))
            {
                XmlReaderSettings readerSettings = new XmlReaderSettings();
                readerSettings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(fileStream, readerSettings))
                {
                    data = newSerializer.Deserialize(reader) as ConfigData;
                }
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogWarning("Unable to deserialize file at: " + filepath + ".\n" + ex.Message);
        }
        return data;

    }

    /// <summary>
    /// sample function to get a configuration file from the server
    /// </summary>
    /// <returns>The config file from server.</returns>
    private IEnumerator LoadConfigFileFromServer(string url, string filePath)
    {
        // On success the response bytes replace the file at filePath; errors and a null request
        // are only logged.
        WWW request = new WWW(url);
        yield return request;
        if (request != null)
        {
            if (request.error == null)
            {
                if (!File.Exists(filePath))
                {
                    FileStream fileStream = System.IO.File.Create(filePath);
                    fileStream.Close();
                }

                File.WriteAllBytes(filePath, request.bytes);
            }
            else
            {
                Debug.LogWarning("Loading file from \"" + url + "\" failed with error:\n" + request.error);
            }
        }
        else
        {
            Debug.LogWarning("Loading file from \"" + url + "\" failed. The requested object is null.");
        }
    }

    /// <summary>
    /// Clears the static events and the popup and pause flags; ad initialization, volumes, counters
    /// and the pause priority are kept.
    /// </summary>
    public static void Reset() {
        OnAdsEnabled = null;
        OnAdsDisabled = null;
        OnLayoutChanged = null;

        mRemovePopupOpen = false;
		mPausedGame = false;
    }
}
