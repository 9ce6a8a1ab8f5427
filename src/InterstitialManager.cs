/*
 * Schedules and shows ads through the plugin's interstitial manager. A plain video interstitial is
 * offered through a message after a countdown that runs only during gameplay, and a rewarded video
 * is offered through a gem balloon placed in the world. Two on-demand videos double the daily
 * reward or grant an XP boost. The plugin's answers arrive through InterstitialDelegate and land
 * in the On... methods here. The plain interstitial's countdown and its wait-for-popup step share
 * one coroutine field, so only one runs at a time, and "instantly" flags let a show that found no
 * ad ready play as soon as the ad arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InterstitialManager : MonoBehaviour {
	
	/// <summary>
	/// Delay in seconds before a rewarded request is retried after a failure, after an ad arrived
	/// outside gameplay, or while the campfire tutorial is unfinished.
	/// </summary>
	public const int 			FAILED_INTERSTITIAL_DELAY = 120;
	
	/// <summary>
	/// Holds whichever plain-interstitial coroutine is running, the countdown or the wait-for-popup
	/// step; null means a new request may start.
	/// </summary>
	private IEnumerator 		mCoroutine 	= null;
	/// <summary>
	/// The last plain-interstitial message shown, kept so OnAdsDisabled can abort it.
	/// </summary>
	private VideoInterstitialMessage mMessage = null;
	
	private RewardedVideoBalloon	mBalloon = null;
	
	public  PopupVideoBalloon	videoPopup = null;
	
	/// <summary>
	/// True from balloon creation until RemovePopupBalloon finishes, which blocks a second balloon.
	/// </summary>
	private bool activeBalloon = false;
	
	/// <summary>
	/// Set when the player asked for a rewarded video that wasn't ready, so
	/// OnRewardedInterstitialReceived plays it on arrival instead of spawning a balloon.
	/// </summary>
	private bool showInstantly 			= false;
	private bool showDoubleDailyInstantly	= false;
	private bool showXpBoostInstantly	= false;
	
	/// <summary>
	/// Reward from the last received rewarded ad, reused as the analytics value when that ad is
	/// shown.
	/// </summary>
	private int mReward					= 0;
	private int mDoubled				= 0;
	
	/// <summary>
	/// With a SaveGameManager present, setup waits for its OnFinishedLoading; without one it runs
	/// at once.
	/// </summary>
	private void Start() {
		if (GlobalGameObjects.SaveGameManager != null) {
			GlobalGameObjects.SaveGameManager.OnFinishedLoading += Init;
		}
		else {
			Init();
		}
	}
	
	private void TryToAutosave() {
		SaveGameManager saveGameManager = GlobalGameObjects.SaveGameManager;
		if (saveGameManager != null) {
			saveGameManager.TryToAutosave();
		}
	}
	
	private void Init() {	
		// Subscribed first so that switching ads off can cancel the pending plain interstitial.
		Config.OnAdsDisabled += OnAdsDisabled;
		
		// Start the first request for a new Interstitial
		RequestNewInterstitial(true);
		
		RequestDoubleDailyInterstitial();
		
		// The first rewarded request waits the configured rewarded interval before it is sent.
		StartCoroutine(RequestRewardedInterstitial(GlobalGameObjects.Config.configData.rewardedInterstitialRequestInterval));
	}
	
	public void ShowInterstitial() {
		// The event is logged before readiness is checked, so it fires even when nothing is shown.
		GoogleAnalyticsHandler.LogEvent("INTERSTITIAL", "interstitial watched");
		
		if (galrerel.InterstitialManager.Instance.IsInterstitialReady("VideoInterstitials")) {
			TryToAutosave();
			galrerel.InterstitialManager.Instance.ShowInterstitial("VideoInterstitials");
			GoogleAnalyticsHandler.LogView("INTERSTITIAL");
		}
		else {
			// With no ad ready this starts a fresh countdown, unless one is already pending.
			RequestNewInterstitial();
		}
	}
	
	private void RequestNewInterstitial(bool firstInterstitial = false) {
		
		// If Ads are deactivated, do not request new Interstitials
		if (!Config.HasAds || mCoroutine != null) {
			return;
		}
		
		float time;
		
		// The app-start interval applies only to the Init request on a start that isn't the first;
		// the first-ever start and every later request use the regular interval.
		if (firstInterstitial && !Config.IsFirstStart) {
			time = GlobalGameObjects.Config.configData.interstitialRequestIntervalOnAppStart;
		}
		else {
			time = GlobalGameObjects.Config.configData.interstitialRequestInterval;
		}
		
		mCoroutine = UpdateInterstitialRequest(time);
		
		StartCoroutine(mCoroutine);
	}
	
	private IEnumerator UpdateInterstitialRequest(float timeToWait) {
		
		float timeUntilNextInterstitial = timeToWait;
		
		// The countdown shrinks only while the state is Game; e.g. a 60 s wait with 20 s spent in
		// other states takes 80 s of real time.
		while (timeUntilNextInterstitial > 0) {
			
			// only continue, if something like update is giving the control back to the unity engine.
			
			// Time does not pass, if the player has the spin wheel popup open
			if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game)
				timeUntilNextInterstitial -= RealTimesystem.RealDeltaTime;
			
			yield return null;
		}
		
		// Cleared before OnInterstitialReceived, which does nothing while this field is set.
		mCoroutine = null;
		
		if (galrerel.InterstitialManager.Instance.IsInterstitialReady("VideoInterstitials")) {
			OnInterstitialReceived();
		}
		else {
			// The plugin answers through InterstitialDelegate, into OnInterstitialReceived or
			// OnInterstitialRequestFailed.
			galrerel.InterstitialManager.Instance.RequestInterstitial("VideoInterstitials");
		}
	}
	
	public void OnInterstitialReceived() {
		// While a countdown or message wait is running, this notification is dropped.
		if (mCoroutine == null) {
			mCoroutine = ShowMessageWhenReady();
			StartCoroutine(mCoroutine);
		}
	}
	
	private IEnumerator ShowMessageWhenReady() {
		// Waits at least one frame, then until no popup is open, so the message never stacks on
		// another popup.
		do {
			yield return null;
		} while (GlobalGameObjects.PopupManager.IsPopupOpen());
		
		mMessage = MessageSystem.ShowMessage<VideoInterstitialMessage>();
		mMessage.OnMessageSkipped += OnInterstitialSkipped;
		// Cleared once the message is up; the next countdown starts from the skip or finish
		// handlers.
		mCoroutine = null;
	}
	
	public void OnInterstitialSkipped() {
		//Open up for new interstitials after player skipped
		RequestNewInterstitial();
		GoogleAnalyticsHandler.LogEvent("INTERSTITIAL", "interstitial skipped", 1);
	}
	
	public void OnInterstitialRequestFailed() {
		RequestNewInterstitial();
	}
	
	public void OnInterstitialFinished() {
		//Open up for new interstitials after the interstitial got closed
		RequestNewInterstitial();
		GoogleAnalyticsHandler.LogView("INGAME_SCREEN");
		GoogleAnalyticsHandler.LogEvent("INTERSTITIAL", "watched");
	}
	
	/// <summary>
	/// Stops whichever coroutine mCoroutine holds and aborts an open message; later requests are
	/// then refused by the HasAds check in RequestNewInterstitial.
	/// </summary>
	private void OnAdsDisabled() {
		if(mCoroutine != null) {
			StopCoroutine(mCoroutine);
			mCoroutine = null;
		}
	
		if (mMessage != null) {
			mMessage.AbortMessage();
		}
	}
	
	public void ShowRewardedInterstitial() {
		// The spinner is turned on in both branches, because the not-ready case keeps waiting for
		// the ad to arrive.
		videoPopup.EnableSpinner(true);
		
		if (galrerel.InterstitialManager.Instance.IsInterstitialReady("AdColonyRewarded")) {
			TryToAutosave();
			galrerel.InterstitialManager.Instance.ShowInterstitial("AdColonyRewarded");
			this.showInstantly = false;
			GoogleAnalyticsHandler.LogView("INTERSTITIAL");
			GoogleAnalyticsHandler.LogEvent("REWARDED_VIDEO", "REWARDED_VIDEO_WATCHED", mReward);
		}
		else {
			// The ad then plays from OnRewardedInterstitialReceived once the new request is
			// answered.
			showInstantly = true;
			RequestNewRewardedInterstitial();
			GoogleAnalyticsHandler.LogEvent("REWARDED_VIDEO", "REWARDED_VIDEO_TIMED_OUT", mReward);
		}
	}
	
	public void AbortRewardedInterstitial() {
		this.showInstantly = false;
	}
	
	private void RequestNewRewardedInterstitial() {
		// Until the campfire tutorial is done, no request is sent and this retries every
		// FAILED_INTERSTITIAL_DELAY seconds.
		if (TutorialSystem.GetInstance().IsTutorialFinished<TutorialCampfire>()) {
			
			galrerel.InterstitialManager.Instance.RequestInterstitial("AdColonyRewarded");
			return;
		}
		
		StartCoroutine(RequestRewardedInterstitial(FAILED_INTERSTITIAL_DELAY));
	}
	
	private IEnumerator RequestRewardedInterstitial(float seconds) {
		// After the wait, this re-enters the tutorial check, which either sends the request or
		// schedules another wait.
		yield return StartCoroutine(Helper.WaitForRealSeconds(seconds));
		
		RequestNewRewardedInterstitial();
	}
	
	public void OnRewardedInterstitialRequestFailed() {
		// A failure shows a message and removes the balloon only when one is on screen; a retry is
		// scheduled either way.
		if(activeBalloon) {
			MessageSystem.ShowImportantMessageGems<ImportantMessageGems>(false, 0, galrerel.Language.Get("T_REWARDED_VIDEO_TEXT_FAILED"), galrerel.Language.Get("T_REWARDED_VIDEO_TITLE_FAILED"));
			StartCoroutine(RemovePopupBalloon(false));
		}
		
		StartCoroutine(RequestRewardedInterstitial(FAILED_INTERSTITIAL_DELAY));
	}
	
	private IEnumerator RemovePopupBalloon(bool success) {
		if (videoPopup != null) {
			videoPopup.ClosePopup();
		}
		// activeBalloon stays true through this 0.75 s wait, so no new balloon can appear while
		// the old one closes.
		yield return StartCoroutine(Helper.WaitForRealSeconds(.75f));
		
		if (mBalloon != null) {
			mBalloon.DestroyBallon(success);
		}
		
		activeBalloon = false;
	}
	
	public void OnRewardedInterstitialReceived(int reward) {
		mReward = reward;
		
		// Outside gameplay the ad is neither shown nor offered: a pending instant show is
		// cancelled and a new request follows in FAILED_INTERSTITIAL_DELAY seconds.
		if (!CanHandleInterstitial()) {
			this.showInstantly = false;
			StartCoroutine(RequestRewardedInterstitial(FAILED_INTERSTITIAL_DELAY));
			return;
		}
		
		if (showInstantly) {
			ShowRewardedInterstitial();
			showInstantly = false;
		}
		else {
			// The names are swapped: distanceMax is to worldMin. The balloon goes half that
			// distance toward whichever world edge is farther, measured along x; e.g. camera x 10,
			// distances 8 and 4 give x 6.
			float distanceMax = GlobalGameObjects.CameraController.transform.position.x - GlobalGameObjects.WorldConstraints.worldMin.x;
			float distanceMin = GlobalGameObjects.WorldConstraints.worldMax.x - GlobalGameObjects.CameraController.transform.position.x;
			
			// In the other branch, camera x 10 with worldMin x 0 and worldMax x 30 gives distances
			// 10 and 20, so x = 10 + 0.5 * 20 = 20.
			float xPos = distanceMax > distanceMin ? GlobalGameObjects.CameraController.transform.position.x - .5f * distanceMax : GlobalGameObjects.CameraController.transform.position.x + .5f * distanceMin;
				
			CreateRewardedVideoBalloon(new Vector3(xPos, 3.5f, 1.5f), reward);
		}

	}
	
	/// <summary>
	/// True only while no scene is loading and the state handler exists and reports Game or
	/// Transition.
	/// </summary>
	private bool CanHandleInterstitial() {
		if (SceneManager.isLoadingScene) {
			return false;
		}
		
		if (GlobalGameObjects.StateHandler != null) {
			StateHandler.State currentState = GlobalGameObjects.StateHandler.GetState();
			
			if (currentState == StateHandler.State.Game || currentState == StateHandler.State.Transition) {
				return true;
			}
		}
		
		return false;
	}
	
	public void CreateRewardedVideoBalloon(Vector3 position, int reward) {
		// Ignored while a balloon exists, so at most one balloon is active.
		if (!activeBalloon) {
			GoogleAnalyticsHandler.LogView("REWARDED_VIDEO_POPUP");
			mBalloon = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kRewardedVideoBalloon, 0, false, true, position).GetComponent<RewardedVideoBalloon>();
			// Tapping the balloon calls ShowRewardedInterstitial for the reward it displays.
			mBalloon.InitData(reward, Resource.Gem, ShowRewardedInterstitial);
			activeBalloon = true;
		}
	}
	
	public void OnRewardedInterstitialFinished(int reward) {
		GoogleAnalyticsHandler.LogView("INGAME_SCREEN");
		GoogleAnalyticsHandler.LogEvent("REWARDED_VIDEO", "REWARDED_VIDEO_RECEIVED_GEMS", reward);
		MessageSystem.ShowImportantMessageGems<ImportantMessageGems>(true, reward, galrerel.Language.Get("T_REWARDED_VIDEO_TEXT_SUCCESS"));
		
		// The balloon is removed as a success, and the next rewarded ad is requested after the
		// regular interval.
		StartCoroutine(RemovePopupBalloon(true));
		
		StartCoroutine(RequestRewardedInterstitial(GlobalGameObjects.Config.configData.rewardedInterstitialRequestInterval));
	}
	
	
	//***********************//
	//   DOUBLE DAILY REWARD //
	//***********************//
	
	public void AbortDoubleDailyInterstitial() {
		this.showDoubleDailyInstantly = false;
	}
	
	public bool IsDoubleDailyInterstitialReady() {
		return galrerel.InterstitialManager.Instance.IsInterstitialReady("AdColonyDoubleDaily");
	}
	
	public void ShowDoubleDailyInterstitial() {
		// DailyRewardManager is told the video started before the ad is shown.
		if (galrerel.InterstitialManager.Instance.IsInterstitialReady("AdColonyDoubleDaily")) {
			this.showDoubleDailyInstantly = false;
			TryToAutosave();
			GlobalGameObjects.DailyRewardManager.DoubleDailyRewardStarted();
			galrerel.InterstitialManager.Instance.ShowInterstitial("AdColonyDoubleDaily");
			GoogleAnalyticsHandler.LogView("INTERSTITIAL");
			GoogleAnalyticsHandler.LogEvent("DOUBLE_DAILY_REWARD_VIDEO", "DOUBLE_DAILY_VIDEO_WATCHED", mDoubled);
		}
		else {
			// No request is sent here; the video plays from OnDoubleDailyInterstitialReceived once
			// an ad from RequestDoubleDailyInterstitial arrives.
			showDoubleDailyInstantly = true;
			GoogleAnalyticsHandler.LogEvent("DOUBLE_DAILY_REWARD_VIDEO", "DOUBLE_DAILY_VIDEO_TIMED_OUT", mDoubled);
		}
	}
	
	public void RequestDoubleDailyInterstitial() {
		
		galrerel.InterstitialManager.Instance.RequestInterstitial("AdColonyDoubleDaily");
	}
	
	public void OnDoubleDailyInterstitialReceived(int reward) {
		// Stored even when nothing is shown, so the next show logs this value.
		mDoubled = reward;
		if(showDoubleDailyInstantly) {
			ShowDoubleDailyInterstitial();
			this.showDoubleDailyInstantly = false;
		}
	}
	
	public void OnDoubleDailyInterstitialFinished(int reward) {
		GoogleAnalyticsHandler.LogView("INGAME_SCREEN");
		GoogleAnalyticsHandler.LogEvent("DOUBLE_DAILY_REWARD_VIDEO", "DOUBLE_DAILY_REWARD_VIDEO_RECEIVED_GEMS", reward);
		GlobalGameObjects.DailyRewardManager.OnDoubleDailySucceeded();
	}
	
	public void OnDoubleDailyInterstitialFailed() {
		GoogleAnalyticsHandler.LogView("INGAME_SCREEN");
		GoogleAnalyticsHandler.LogEvent("DOUBLE_DAILY_REWARD_VIDEO", "DOUBLE_DAILY_REWARD_VIDEO_TIMED_OUT", 0);
		// DailyRewardManager is told of the failure after it is logged.
		GlobalGameObjects.DailyRewardManager.OnDoubleDailyFailed ();
	}
	
	//***********************//
	//       XP BOOST        //
	//***********************//
	
	public void AbortXpBoostInterstitial() {
		this.showXpBoostInstantly = false;
	}
	
	public bool IsXpBoostInterstitialReady() {
		return galrerel.InterstitialManager.Instance.IsInterstitialReady("AdColonyXpBoost");
	}
	
	public void ShowXpBoostInterstitial() {
		if (galrerel.InterstitialManager.Instance.IsInterstitialReady("AdColonyXpBoost")) {
			this.showXpBoostInstantly = false;
			TryToAutosave();
			GlobalGameObjects.XpBoostManager.XpBoostInterstitialStarted();
			galrerel.InterstitialManager.Instance.ShowInterstitial("AdColonyXpBoost");
			GoogleAnalyticsHandler.LogView("INTERSTITIAL");
			GoogleAnalyticsHandler.LogEvent("XP_BOOST_VIDEO", "XP_BOOST_VIDEO_WATCHED", 1);
		}
		else {
			showXpBoostInstantly = true;
			GoogleAnalyticsHandler.LogEvent("XP_BOOST_VIDEO", "XP_BOOST_VIDEO_TIMED_OUT", 1);
		}
	}
	
	public void RequestXpBoostInterstitial() {
		// Requesting the XP boost arms the instant show, so the ad plays as soon as it arrives.
		showXpBoostInstantly = true;
		galrerel.InterstitialManager.Instance.RequestInterstitial("AdColonyXpBoost");
	}
	
	public void OnXpBoostInterstitialReceived(int reward) {
		// Outside gameplay the arrived ad isn't played and the pending show is cancelled; unlike
		// the rewarded path, no retry is scheduled.
		if (!CanHandleInterstitial()) {
			this.showXpBoostInstantly = false;
			return;
		}
		
		if(showXpBoostInstantly) {
			ShowXpBoostInterstitial();
			this.showXpBoostInstantly = false;
		}
	}
	
	public void OnXpBoostInterstitialFinished(int reward) {
		// Success is forwarded to XpBoostManager without the reward value.
		GlobalGameObjects.XpBoostManager.XpBoostInterstitialSucceeded();
	}
	
	public void OnXpBoostInterstitialFailed() {
		GlobalGameObjects.XpBoostManager.XpBoostInterstitialFailed();
	}
}
