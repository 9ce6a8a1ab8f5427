/*
 * Starts every plugin manager once per app run and keeps its object alive across scenes. The first
 * Awake starts the plugin registry and analytics, then runs a pre-load phase: localization, ads,
 * billing, notification permission, and social gaming by default. A post-load phase follows once
 * the savegame finishes loading and sets up rate-me dialogs, interstitials, virtual currencies and
 * cloud storage. Each Setup method registers one of the delegate fields with its manager and then
 * calls that manager's Init. The post-load setups read tuning values from Config.
 */
using UnityEngine;

public class LibraryDelegate : MonoBehaviour {
	private AdDelegate 				mAdDelegate 			= new AdDelegate();
	private InterstitialDelegate	mInterstitialDelegate	= new InterstitialDelegate();
	private InAppPurchaseDelegate	mIapDelegate			= new InAppPurchaseDelegate();
	private SocialGamingDelegate	mSocialGamingDelegate	= new SocialGamingDelegate();
	private CloudStorageDelegate	mCloudStorageDelegate	= new CloudStorageDelegate();
	private VirtualCurrencyDelegate mVirtualCurrencyDelegate = new VirtualCurrencyDelegate();

	private bool preLoadSocialGaming	= true;		
	
	
	/// <summary>
	/// Static, so it stays set across scene loads and marks that an instance has already run setup.
	/// </summary>
	private static bool initialized = false;
	private void Awake() {
		// Only the first instance sets up the plugins and persists; any later copy, such as one in
		// a reloaded scene, destroys itself.
		if(!initialized) {
			initialized = true;
			DontDestroyOnLoad(this.gameObject);		
			// Keeps the device screen from dimming while the game runs.
			Screen.sleepTimeout = (int)SleepTimeout.NeverSleep; 		
			
			galrerel.PluginRegistry.Startup();
			galrerel.PluginRegistry.DumpRegistry();
			
			miberen.AnalyticsManager.Instance.Init();
			
			InitBackendPreLoad();
			
			SaveGameManager saveGameManager = FindObjectOfType(typeof(SaveGameManager)) as SaveGameManager;
			// Post-load setup waits for this manager's OnFinishedLoading; with no such manager in
			// the scene it runs immediately.
			if (saveGameManager != null) {
				saveGameManager.OnFinishedLoading += InitBackendPostLoad;
			}
			else {
				InitBackendPostLoad();
			}
		}
		else {
			Destroy(this.gameObject);
		}
	}
	
	private void InitBackendPreLoad() {
		galrerel.Language.Load("Localization");
		
		SetupAds();
		SetupInAppPurchases();
		galrerel.Framework.RequestNotificationPermission();
		
		// preLoadSocialGaming chooses whether social gaming starts before or after the savegame
		// loads; exactly one of the two phases runs it.
		if (preLoadSocialGaming) {
			SetupSocialGaming();
		}
	}
	
	private void InitBackendPostLoad() {
		SetupDialogs();
		SetupInterstitials();
		SetupVirtualCurrencies();
		
		if (!preLoadSocialGaming) {
			SetupSocialGaming();
		}
		
		SetupCloudStorage();
	}
	
	private void SetupDialogs() {
		//         			 module name, key,              value
		miberen.DialogManager.Instance.SetBackendData("RateMeDialog", "rateme.timeout.0", GlobalGameObjects.Config.configData.rateMeTimeout0.ToString());
		// Each timeout is passed as text under its own key before Init, so the dialog manager
		// starts with these values.
		miberen.DialogManager.Instance.SetBackendData("RateMeDialog", "rateme.timeout.1", GlobalGameObjects.Config.configData.rateMeTimeout1.ToString());
		miberen.DialogManager.Instance.SetBackendData("RateMeDialog", "rateme.timeout.2", GlobalGameObjects.Config.configData.rateMeTimeout2.ToString());
		miberen.DialogManager.Instance.SetBackendData("RateMeDialog", "rateme.timeout.3", GlobalGameObjects.Config.configData.rateMeTimeout3.ToString());
		
		miberen.DialogManager.Instance.Init();
	}
	
	private void SetupAds() {
		galrerel.AdManager.Instance.AddDelegate(mAdDelegate);
		galrerel.AdManager.Instance.Init();
	}
	
	private void SetupInterstitials() {
		// Three weights for the same video module, passed as strings before Init.
		galrerel.InterstitialManager.Instance.SetBackendData("VideoInterstitials", "AdColonyInterstitials", GlobalGameObjects.Config.configData.interstitialWeightAdColony.ToString());
		galrerel.InterstitialManager.Instance.SetBackendData("VideoInterstitials", "AdmobInterstitials", GlobalGameObjects.Config.configData.interstitialWeightAdMob.ToString());
		galrerel.InterstitialManager.Instance.SetBackendData("VideoInterstitials", "ChartboostInterstitials", GlobalGameObjects.Config.configData.interstitialWeightChartboost.ToString());
		
		// The delegate is added before Init, so any callback from Init already has a receiver.
		galrerel.InterstitialManager.Instance.AddDelegate(mInterstitialDelegate);
		galrerel.InterstitialManager.Instance.Init();
	}
	
	private void SetupVirtualCurrencies() {
		miberen.VirtualCurrencyManager.Instance.SetBackendData("VirtualCurrencyManager", "SponsorPayOfferwall.weight", GlobalGameObjects.Config.configData.offerWallWeightSponsorPay.ToString());
		miberen.VirtualCurrencyManager.Instance.SetBackendData("VirtualCurrencyManager", "SuperSonicOfferwall.weight", GlobalGameObjects.Config.configData.offerWallWeightSuperSonic.ToString());
		
		miberen.VirtualCurrencyManager.Instance.AddDelegate(mVirtualCurrencyDelegate);
		miberen.VirtualCurrencyManager.Instance.Init();
	}
	
	private void SetupInAppPurchases() {
		miberen.BillingManager.Instance.AddDelegate(mIapDelegate);
		miberen.BillingManager.Instance.Init();
	}
	
	private void SetupSocialGaming() {
		galrerel.SocialGamingManager.Instance.AddDelegate(mSocialGamingDelegate);
		galrerel.SocialGamingManager.Instance.Init();
	}
	
	private void SetupCloudStorage() {
		galrerel.CloudStorageManager.Instance.AddDelegate(mCloudStorageDelegate);
		galrerel.CloudStorageManager.Instance.Init();
	}
}
