/*
 * Runs the title screen: it fades a full-screen overlay away, shows the menu buttons, logo and
 * wandering background props, and plays timed sequences that move the camera into the game and
 * back. Start calls Init once to build the play, settings and social buttons, their tweens and a
 * gamepad input handler. It then waits for the save-game manager, when one exists, to finish
 * loading before StartGame adds the right-hand buttons and spawns sheep, grass and clouds. Update
 * animates the mascot and runs the fade; once the fade ends it may reveal the logo and play button
 * and unblock input. Each animation helper raises mActiveTweenCount until its duration has
 * elapsed, and mButtonPressed is set while the settings or quit popup is open; every press handler
 * ignores input while either is set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

/// <summary>
/// Acts as a purchase observer so the restore button can be hidden after a purchase, and as a
/// back-button receiver so the back button opens a quit confirmation while the menu is up.
/// </summary>
public class MainMenuController : MonoBehaviour, IPurchaseObserver, IBackButtonReceiver, INullableUnityObject {
	
	public Sprite pauseButtonSprite;
	public Sprite playButtonSprite;
	public Sprite restoreButtonSprite;
	public Sprite environmentButtonSprite;
	public Sprite newsButtonSprite;
	public Sprite fbButtonSprite;
	public Sprite ytButtonSprite;
	public Sprite instaButtonSprite;
	public Sprite twitterButtonSprite;
	public Sprite gpButtonSprite;
	public Sprite spinnerSprite;
	public Sprite badgeSprite;
	public Material badgeTextMaterial;
	/// <summary>
	/// Both materials are copies of the popup button material and exist only when restore is
	/// available; the desaturated one has saturation 0 and is swapped onto the restore button while
	/// its spinner shows.
	/// </summary>
	private Material mSaturated;
	private Material mDesaturated;
	/// <summary>
	/// Closures returned by CreateBadge; passing a count updates the badge text and hides the badge
	/// at zero. They are assigned in CreateButtonsRight, which runs from StartGame, so they stay
	/// null until then.
	/// </summary>
	private Action<int> mEnvironmentBadgeUpdate;
	private Action<int> mNewsBadgeUpdate;

	/// <summary>
	/// Collected once in Init, so input handlers under objects created later, such as the
	/// right-hand button container, are not in this array and are not blocked by ActivateButtons.
	/// </summary>
	private ModularInputHandler[] mInputHandlers;

	/// <summary>
	/// Gamepad navigation handler added in Init with the play button's handler as its default; it
	/// is disabled for the whole time the menu is closed.
	/// </summary>
	private GamepadUIBaseInputHandler mInputHandler;

	private InputHandler mClaimee;

	//ButtonsRight
	private GameObject buttonsRight;
	private GameObject mBtnRT;
	private GameObject mSpinner;
	private GameObject mBtnEnvironments;
	private GameObject mBtnNews;

	private GameObject mPlayButton;
	private GameObject mPauseButton;

	public GameObject Logo;
	public GameObject Sheep;
	public GameObject Ground;
	[SerializeField]
	private GameObject mButtonBackground;
	[SerializeField]
	private GameObject mOverlay;

	private Renderer mOverlayRenderer;
	private Animator mLogoAnimator;

	//Fade
	private float mAlpha = 1.0f;
	/// <summary>
	/// The overlay holds full opacity for mOpaqueTime seconds and then fades linearly over
	/// mFadeTime seconds; Update shows the arithmetic.
	/// </summary>
	private float mOpaqueTime = 0.01f;
	private float mFadeTime = 0.74f;
	/// <summary>
	/// Becomes true once the fade has finished and never returns to false; every press handler
	/// requires it, so nothing reacts before the menu is fully visible.
	/// </summary>
	private bool  mFaded;
	private float mFadeTimer;
	/// <summary>
	/// Makes Update re-apply the ground colors once, on the first frame of the fade.
	/// </summary>
	private bool  mColorized;

	//Button animation
	private float buttonHeight = 1f;

	private TweenComponent buttonsRightTween;
	private TweenComponent socialTween;
	private TweenComponent playTween;
	private TweenComponent logoTween;
	private TweenComponent groundTween;
	/// <summary>
	/// Raised by each animation helper and lowered again by DecreaseTweenCount after the same
	/// duration; presses are ignored while it is above zero.
	/// </summary>
	private int mActiveTweenCount;
	/// <summary>
	/// Set while the settings popup or the quit confirmation is open; CloseSettingsMenu, cancelling
	/// the quit popup and OpenMainMenu clear it.
	/// </summary>
	private bool mButtonPressed;

	/// <summary>
	/// Number of popups currently open as seen by HideButtons; the buttons hide when it rises from
	/// 0 and return only when it drops back to 0.
	/// </summary>
	private int requestHiding;

	//Ground animation
	private float percentGroundTime;
	/// <summary>
	/// Ground offset computed by CalculateForegroundPosition; GroundAnimation tweens the ground
	/// parent between this point and the origin.
	/// </summary>
	private Vector3 groundPosition;

	private enum PlayButtonAnimations
	{
		kAnimateIn, 
		kAnimateOut,
		kNoAnimation
	}

	//Sheep blinking & smiling
	private float mBlinkTimer = 1.0f;
	private float mSmileTimer = 2.0f;
	private bool mSmiling = true;
	/// <summary>
	/// Blinks left before a quick follow-up blink; see Update for how it cycles.
	/// </summary>
	private int mBlinkCounter = 1;


	//Scales
	private Vector3 mScale;
	/// <summary>
	/// Full-size scale of the play button, computed in Init; the open tween grows the button to
	/// this scale.
	/// </summary>
	private Vector3 mButtonScale;

	//Ground
	public Camera bannerCamera;
	[SerializeField]
	private SpriteRenderer[] GroundSprites;
	[SerializeField]
	private GameObject[] GroundQuads;
	[Serializable]
	public class ForegroundData {
		public Environments environment;
		public Material material;
		public GameObject[] gameObjects;
	}
	public ForegroundData[] decoObjects;
	/// <summary>
	/// Ground quads get the ground color scaled by 193/255, about 0.757, so a ground color of (1,
	/// 0.5, 0) becomes roughly (0.757, 0.378, 0).
	/// </summary>
	private float mQuadColorMultiplier = 193.0f/255.0f;

	//Objects
	private bool mIsPaused;
	private bool mInitialized;

	private Animator SheepAnimator;

	//Background objects
	[Header("Background Objects")]
	public ObjectBounds bounds;

	public int menuSheepAmount = 1;
	public int menuGrassAmount = 1;
	public int menuCloudAmount = 1;

	/// <summary>
	/// Background props spawned by SpawnBackgroundObjects; each spawn destroys and replaces the
	/// previous set.
	/// </summary>
	private List<IMenuBackgroundObject> mBackgroundObjects = new List<IMenuBackgroundObject>();

	private GameObject mBackgroundObjectContainer;

	//CameraShot bounds
	private struct CameraBounds
	{
		/// <summary>
		/// Horizontal limits for clouds at the front (bounds.minZ) and back (bounds.maxZ) depth,
		/// each pushed 2 units further out; clouds interpolate between front and back by their
		/// depth.
		/// </summary>
		public float boundLeftFront;
		public float boundLeftBack;
		public float boundRightFront;
		public float boundRightBack;
	}
	private CameraBounds mMainMenuCameraBounds;

	/// <summary>
	/// Invoked at the end of each camera transition, with true after OpenMainmenu and false after
	/// CloseMainmenu.
	/// </summary>
	public delegate void OnCamerashotEnded(bool intoMainmenu);
	public OnCamerashotEnded onCamerashotEnded;

	/// <summary>
	/// Cached in Start; when false, StartGame runs at once and Update treats loading as finished.
	/// </summary>
	private bool mSaveGameManagerAvailable;

	/// <summary>
	/// Runs once from Start. The play and social buttons must exist before PositionMenuElements
	/// places them, and the tweens must be added before the input handler takes the play button's
	/// handler as its default.
	/// </summary>
	private void Init()
	{
		//Set position
		transform.position = GlobalGameObjects.UICamera.ScreenToWorldPoint(Constant.Vector3.zero);
		mScale = Constant.Vector3.one * 0.35f;

		SheepAnimator = Sheep.GetComponent<Animator>();

		//Overlay
		mOverlay.transform.position = new Vector3(GlobalGameObjects.UICamera.transform.position.x, GlobalGameObjects.UICamera.transform.position.y, -5.0f);
		mOverlay.GetComponent<Renderer>().material.color = new Color(0,0,0,1.0f);
		// Scales the overlay to the UI camera's full view: height is twice the orthographic size
		// and width is that times the aspect ratio, so size 5 on a 1920x1080 screen gives about
		// 17.78 by 10 units.
		mOverlay.transform.localScale = new Vector3(GlobalGameObjects.UICamera.orthographicSize * 2.0f * Screen.width/Screen.height, GlobalGameObjects.UICamera.orthographicSize * 2.0f, 1.0f);

		//Colorize
		ColorizeGround();
		ColorizeButtonBar();

		//Turn off the Hud
		DisableHud();

		//Check for resize
		GlobalGameObjects.CameraController.GetComponent<ScreenSizeController>().CheckForResize(true);

		GlobalGameObjects.StateHandler.SetState(StateHandler.State.Menu);

		PopupQueue.OnPopupOpened += PopupQueue_OnPopupOpened;
		PopupQueue.OnPopupClosed += PopupQueue_OnPopupClosed;

		//Create Play Button
		mPlayButton = BasicButton.CreateButton("PlayButton", playButtonSprite, OnPlayButtonPressed, this.transform, 10000.0f, true, 0.1f);
		// Divides the target height by the button's rendered height at its creation scale; a
		// rendered height of 2 gives 0.35 × 1.3 / 2 = 0.2275 on each axis.
		mButtonScale = 1.3f * mScale * buttonHeight / mPlayButton.GetComponent<Renderer>().bounds.size.y;
		mPlayButton.transform.localScale = mButtonScale;
		mPlayButton.transform.localPosition = new Vector3(Logo.transform.position.x, Logo.transform.position.y, -1.0f);
		// The default scale is registered before the scale is zeroed, so the button starts
		// invisible and grows to its real size when the open tween runs.
		mPlayButton.GetComponent<ButtonInputHandler>().SetDefaultScale(mButtonScale);
		mPlayButton.transform.localScale = Constant.Vector3.zero;

		// Settings and social buttons share this parent, which socialTween slides as a single
		// unit.
		Transform mButtonBackgroundParent = mButtonBackground.transform.parent;

		//Create Settings Button
		mPauseButton = BasicButton.CreateButton("SettingsButton", pauseButtonSprite, OnSettingsButtonPressed, mButtonBackgroundParent, 10000.0f, true, 0.1f);
		mPauseButton.transform.localScale = Constant.Vector3.one * 0.2f;
		mPauseButton.transform.localPosition = new Vector3(0.23f, 1.78f, 0.9f);

		//Create Facebook Button
		GameObject fbButton = BasicButton.CreateButton("FacebookButton", fbButtonSprite, OnFacebookButtonPressed, mButtonBackgroundParent, 10000.0f, true, 0.1f);
		fbButton.transform.localScale = Constant.Vector3.one * 0.2f;
		fbButton.transform.localPosition = new Vector3(0.23f, 1.2f, -2.5f);

		//Create Youtube Button
		GameObject ytButton = BasicButton.CreateButton("YoutubeButton", ytButtonSprite, OnYoutubeButtonPressed, mButtonBackgroundParent, 10000.0f, true, 0.1f);
		ytButton.transform.localScale = Constant.Vector3.one * 0.2f;
		ytButton.transform.localPosition = new Vector3(0.23f, 0.875f, -2.5f);

		//Create Twitter Button
		GameObject twitterButton = BasicButton.CreateButton("TwitterButton", twitterButtonSprite, OnTwitterButtonPressed, mButtonBackgroundParent, 10000.0f, true, 0.1f);
		twitterButton.transform.localScale = Constant.Vector3.one * 0.2f;
		twitterButton.transform.localPosition = new Vector3(0.23f, 0.55f, -2.5f);

		//Create Instagram Button
		GameObject instaButton = BasicButton.CreateButton("InstagramButton", instaButtonSprite, OnInstagramButtonPressed, mButtonBackgroundParent, 10000.0f, true, 0.1f);
		instaButton.transform.localScale = Constant.Vector3.one * 0.2f;
		instaButton.transform.localPosition = new Vector3(0.23f, 0.225f, -2.5f);

		//Update the Element positions
		PositionMenuElements();

		//Create Tween Components
		socialTween = mButtonBackground.transform.parent.gameObject.AddComponent<TweenComponent>();
		// Each tween component is kept after it finishes so the same component can be reused for
		// every open and close.
		socialTween.destroyOnFinish = false;

		playTween = mPlayButton.AddComponent<TweenComponent>();
		playTween.destroyOnFinish = false;

		logoTween = Logo.AddComponent<TweenComponent>();
		logoTween.destroyOnFinish = false;

		groundTween = Ground.transform.parent.gameObject.AddComponent<TweenComponent>();
		groundTween.destroyOnFinish = false;

		//Add an Inputhandler
		mInputHandler = this.transform.gameObject.AddComponent<GamepadUIBaseInputHandler>();
		mInputHandler.defaultInputHandler = playTween.GetComponent<InputHandler>();
		mInputHandler.Activate();
		mInputHandlers = GetComponentsInChildren<ModularInputHandler>();

		mLogoAnimator = Logo.GetComponent<Animator>();
		// The logo stays hidden until the fade finishes or the menu is reopened.
		Logo.SetActive(false);
		
		//Calculate MainMenu CameraBounds
		CalculateMainMenuCameraBounds();

		//Fade
		if (mOverlayRenderer == null)
		{
			mOverlayRenderer = mOverlay.GetComponent<Renderer>();
		}
		// A high sorting order keeps the overlay drawn over the rest of the scene while it fades.
		mOverlayRenderer.sortingOrder = 20000;
		OverlayTransparancy(new Color(1,1,1,1));
		mFaded = false;

		//Finished initialize
		mInitialized = true;

		GlobalGameObjects.EnvironmentsManager.OnEnvironmentChanged += OnEnvironmentChanged;

		GlobalGameObjects.MessageSystem.Pause();

		GlobalGameObjects.InputMaster.AddBackButtonReceiver(this);
		// Input stays blocked until the fade ends in Update, unless a startup popup unblocks it
		// first.
		GlobalGameObjects.InputMaster.BlockAllInputs(true);

		TimeScaleHandler.RequestStop();
	}

	/// <summary>
	/// Needs the inspector bounds; the results are read by SpawnBackgroundObjects to set cloud
	/// limits.
	/// </summary>
	private void CalculateMainMenuCameraBounds()
	{
		float boundsResize = 2.0f;

		mMainMenuCameraBounds.boundLeftFront = GlobalGameObjects.CloudMaster.GetLeftBoundForDepth(bounds.minZ) - boundsResize;
		mMainMenuCameraBounds.boundLeftBack = GlobalGameObjects.CloudMaster.GetLeftBoundForDepth(bounds.maxZ) - boundsResize;
		mMainMenuCameraBounds.boundRightFront = GlobalGameObjects.CloudMaster.GetRightBoundForDepth(bounds.minZ) + boundsResize;
		mMainMenuCameraBounds.boundRightBack = GlobalGameObjects.CloudMaster.GetRightBoundForDepth(bounds.maxZ) + boundsResize;
	}

	/// <summary>
	/// Called from StartGame. Both badges start at 0 and are therefore hidden, and the restore
	/// button, its materials and its spinner exist only when the purchase manager reports restore
	/// as available.
	/// </summary>
	private void CreateButtonsRight()
	{
		//Create Mainmenu buttons right
		buttonsRight = new GameObject("ButtonsRightContainer");
		buttonsRight.transform.parent = transform;
		buttonsRight.transform.localPosition = Constant.Vector3.zero;

		Vector3 lowerLeft = ScreenHelper.GetScreenLowerLeftCorner(true);
		Vector3 upperRight = ScreenHelper.GetScreenUpperRightCorner(true, true);
		
		//Eviroment
		mBtnEnvironments = BasicButton.CreateButton("EnvironmentsButton", environmentButtonSprite, OnEnvironmentsButtonClicked, buttonsRight.transform, 10000.0f, true, 0.1f);
		mBtnEnvironments.transform.localScale = Constant.Vector3.one * 0.2f;
		mEnvironmentBadgeUpdate = CreateBadge(mBtnEnvironments.transform, new Vector2(0.1f, -0.1f), 0);

		//News
		mBtnNews = BasicButton.CreateButton("NewsButton", newsButtonSprite, OnNewsButtonClicked, buttonsRight.transform, 10000.0f, true, 0.1f);
		mBtnNews.transform.localScale = Constant.Vector3.one * 0.2f;
		mNewsBadgeUpdate = CreateBadge(mBtnNews.transform, new Vector2(0.1f, -0.1f), 0);
		// Runs after mNewsBadgeUpdate is assigned, because the news callback calls it.
		CheckNews();

		//Restore
		if (GlobalGameObjects.InAppPurchaseManager.IsRestoreTransactionAvailable())
		{
			mBtnRT = BasicButton.CreateButton("RestoreTransactionsButton", restoreButtonSprite, OnRestoreTransactionsPressed, buttonsRight.transform, 10000.0f, true, 0.1f);
			mBtnRT.transform.localScale = Constant.Vector3.one * 0.2f;

			mSaturated = new Material(GlobalGameObjects.PopupProvider.buttonMaterial);
			mDesaturated = new Material(GlobalGameObjects.PopupProvider.buttonMaterial);
			mDesaturated.SetFloat(ShaderID.Saturation, 0);

			// The spinner sits on the restore button, slightly in front of it, and stays inactive
			// until EnableSpinner(true).
			mSpinner = CreateSpinner();
			mSpinner.transform.parent = mBtnRT.transform;
			mSpinner.transform.localPosition = new Vector3(0,0, -0.3f);
			mSpinner.transform.localScale = Constant.Vector3.one;

		}

		//Add tween component
		buttonsRightTween = this.buttonsRight.AddComponent<TweenComponent>();
		buttonsRightTween.destroyOnFinish = false;

		UpdateButtonRightPositions();
	}

	/// <summary>
	/// Stacks the right-hand buttons upward from 0.225 above the bottom edge, each at 0.225 from
	/// the right edge, adding each shown button's height plus a 0.025 gap. With the environments
	/// button shown at 0.3 tall, the news button lands at 0.225 + 0.325 = 0.55.
	/// </summary>
	private void UpdateButtonRightPositions()
	{
		Vector3 lowerLeft = ScreenHelper.GetScreenLowerLeftCorner(true);
		Vector3 upperRight = ScreenHelper.GetScreenUpperRightCorner(true, true);

		//Set position to Zero, to get correct Bounds
		Vector3 oldPosition = buttonsRight.transform.localPosition;
		// The container may be slid off screen by SocialButtons; zeroing it first makes the world
		// positions below match its resting place, and the old offset is put back afterwards.
		buttonsRight.transform.localPosition = Constant.Vector3.zero;

		float buttonYPosition = 0.225f;

		if (mBtnEnvironments != null)
		{
			// The environments button shows only when more than one environment is unlocked, and a
			// hidden button takes up no space in the stack.
			if (GlobalGameObjects.EnvironmentsManager.GetAmountOfUnlockedEnvironments() > 1)
			{
				mBtnEnvironments.SetActive(true);
				mBtnEnvironments.transform.position = new Vector3(upperRight.x - 0.225f, lowerLeft.y + buttonYPosition, 1.0f);
				buttonYPosition += mBtnEnvironments.GetComponent<Renderer>().bounds.size.y + 0.025f;
			}
			else 
			{
				mBtnEnvironments.SetActive(false);
			}
		}

		if (mBtnNews != null)
		{
			mBtnNews.transform.position = new Vector3(upperRight.x - 0.225f, lowerLeft.y + buttonYPosition, 1.0f);
			buttonYPosition += mBtnNews.GetComponent<Renderer>().bounds.size.y + 0.025f;
		}
		if (mBtnRT != null)
		{
			mBtnRT.transform.position = new Vector3(upperRight.x - 0.225f, lowerLeft.y + buttonYPosition, 1.0f);
			buttonYPosition += mBtnRT.GetComponent<Renderer>().bounds.size.y + 0.025f;
		}

		//Reset position
		buttonsRight.transform.localPosition = oldPosition;
	}

	/// <summary>
	/// Unregisters from each global manager only if that manager still exists.
	/// </summary>
	void OnDestroy()
	{
		InAppPurchaseManager iam = GlobalGameObjects.InAppPurchaseManager;
		if (iam != null)
		{
			iam.RemoveObserver(this);
		}
		if (GlobalGameObjects.InputMaster != null)
		{
			GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(this);
		}
		PopupQueue.OnPopupOpened -= PopupQueue_OnPopupOpened;
		PopupQueue.OnPopupClosed -= PopupQueue_OnPopupClosed;
		if (GlobalGameObjects.EnvironmentsManager != null)
		{
			GlobalGameObjects.EnvironmentsManager.OnEnvironmentChanged -= OnEnvironmentChanged;
		}
	}

	/// <summary>
	/// When a save-game manager exists, StartGame waits for its OnFinishedLoading event; otherwise
	/// it runs at once.
	/// </summary>
	private void Start()
	{
		if (!mInitialized)
		{
			Init();
		}

		InAppPurchaseManager iam = GlobalGameObjects.InAppPurchaseManager;
		if (iam != null)
		{
			iam.AddObserver(this);
		}

		mSaveGameManagerAvailable = GlobalGameObjects.SaveGameManager != null;
		if (mSaveGameManagerAvailable)
		{
			GlobalGameObjects.SaveGameManager.OnFinishedLoading += StartGame;
		} else
		{
			StartGame();
		}
	}

	void CheckNews()
	{
		string secret = String.Empty;
		// The counts arrive later through OnNewsReceived.
		galrerel.Framework.CheckNewsItems(OnNewsReceived, secret, String.Empty);
	}
	void OnNewsReceived(int newsItems, int updateItems)
	{
		// The badge shows news and update items combined, for example 4 + 7 = 11, which
		// CreateBadge displays as "9+".
		mNewsBadgeUpdate(newsItems + updateItems);
	}

	void OnNewsButtonClicked()
	{
		string placeholder = String.Empty;
		galrerel.Framework.ShowNewsPage(OnNewsPageClosed, placeholder, String.Empty);

		// Input is blocked and the game paused until OnNewsPageClosed undoes both.
		GlobalGameObjects.InputMaster.BlockAllInputs(true);
		Config.PauseGame(true, 100);
	}

	void OnNewsPageClosed()
	{
		Config.PauseGame(false, 100);
		GlobalGameObjects.InputMaster.BlockAllInputs(false);
		// Opening the news page counts as reading it, so the badge is cleared.
		mNewsBadgeUpdate(0);
	}

	void OnApplicationPause(bool paused)
	{
		// Rechecks news when the app resumes in the menu; the null check skips the case where
		// StartGame has not yet created the badges.
		if (paused == false && GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu && mNewsBadgeUpdate != null)
			CheckNews();
	}

	/// <summary>
	/// Builds a badge sprite with a count text and returns a closure that updates both; 0 hides the
	/// badge, 3 shows "3", and 12 shows "9+".
	/// </summary>
	Action<int> CreateBadge(Transform parent, Vector2 offset, int initialAmount)
	{

		//Create Badge
		GameObject badge = new GameObject("Badge");
		badge.layer = LayerID.UI;
		badge.transform.localScale = Constant.Vector3.one * 0.35f;
		// The badge is placed in world space before it is parented, and assigning Transform.parent
		// keeps that world position, so the offset is measured in world units.
		badge.transform.position = new Vector3(parent.position.x + offset.x, parent.position.y + offset.y, -0.025f);
		
		badge.transform.parent = parent;
		SpriteRenderer renderer = badge.AddComponent<SpriteRenderer>();
		renderer.sprite = badgeSprite;
		
		GameObject badgeTextContainer = new GameObject("BadgeText");
		
		// The text starts as "9" so its mesh bounds can be measured; the scale makes the glyph 45%
		// of the badge height, so a 0.2-tall badge with a 1-tall mesh gives a scale of 0.09.
		CCText badgeText = Helper.CreateText(badgeTextContainer, badgeTextMaterial, "9");
		badgeText.gameObject.layer = LayerID.UI;
		badgeText.Offset = new Vector3(0.025f, 0, 0);
		badgeText.mesh.RecalculateBounds();
		badgeText.transform.localScale = Constant.Vector3.one * (renderer.bounds.size.y * 0.45f/badgeText.mesh.bounds.size.y);
		badgeText.transform.position = new Vector3(badge.transform.position.x, badge.transform.position.y, badge.transform.position.z - 0.025f);
		badgeTextContainer.transform.parent = badge.transform;

		Action<int> update =delegate(int amount){
			badgeText.Text = amount < 10 ? amount.ToString() : "9+";
				if (amount == 0)
			{
					badge.SetActive(false);
				}
				else
				{
					badge.SetActive(true);
				}
		};

		update(initialAmount);
		return update;
	}

	/// <summary>
	/// The right-hand buttons are created before FindInputHandlers so gamepad navigation includes
	/// them.
	/// </summary>
	void StartGame()
	{
		CreateButtonsRight();
		SpawnBackgroundObjects();
		mInputHandler.FindInputHandlers();



		GlobalGameObjects.AmbientMusicController.FadeMusic(AmbientMusicController.SoundState.kMenu);

		//check if analytics popup should be shown
		if (Config.IsFirstStart && mSaveGameManagerAvailable && GoogleAnalyticsHandler.IsAnalyticsAvailable())
		{
			// On first start with analytics available, the analytics popup is shown instead of the
			// environment unlock check.
			ShowAnalyticsPopup();
		} else
		{
			if (GlobalGameObjects.PlayerStats.CheckEnvironmentUnlocks(OnPopupClosed, OnPopupClosed))
			{
				// When the unlock check returns true, input is unblocked at once rather than
				// waiting for the fade; OnPopupClosed may block it again.
				GlobalGameObjects.InputMaster.BlockAllInputs(false);
			}
		}

		if (mSaveGameManagerAvailable && !Config.CloudStoragePopupShown && GlobalGameObjects.CloudStorageManager.IsCloudStorageAvailable())
		{
			GlobalGameObjects.CloudStorageManager.ShowFirstCloudStoragePopup();
		}

		mEnvironmentBadgeUpdate(GlobalGameObjects.EnvironmentsManager.GetAmountOfNewUnlockedEnvironments());

		// Lets the menu respawn its props after an environment change; see OnGameStateChanged.
		GlobalGameObjects.StateHandler.OnStateChanged += OnGameStateChanged;
	}

	/// <summary>
	/// Destroys any earlier props, then spawns the configured counts inside bounds and activates
	/// them only after every prop has been spawned.
	/// </summary>
	void SpawnBackgroundObjects()
	{
		for (int i = 0; i < mBackgroundObjects.Count; ++i)
		{
			if (!mBackgroundObjects[i].IsNull())
			{
				Destroy(mBackgroundObjects[i].GetGameObject());
			}
		}
		mBackgroundObjects.Clear();

		if (mBackgroundObjectContainer == null)
		{
			mBackgroundObjectContainer = new GameObject("MainMenuBackground");
			mBackgroundObjectContainer.transform.position = Constant.Vector3.zero;		
		}

		//Sheep
		for (int i = 0; i < menuSheepAmount; ++i)
		{
			// Sheep are placed uniformly over the bounds in X and Z and set on the ground height
			// at that point.
			Vector3 spawnPosition = new Vector3(bounds.minX + (bounds.maxX - bounds.minX) * UnityEngine.Random.value, 0, bounds.minZ + (bounds.maxZ - bounds.minZ) * UnityEngine.Random.value);
			// set height by ground height
			spawnPosition.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(spawnPosition);

			GameObject sheep = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropMenuSheep, 0, false, true, spawnPosition);
			sheep.GetComponent<SaveGameObjectPool>().save = false;
			sheep.transform.parent = mBackgroundObjectContainer.transform;

			mBackgroundObjects.Add(sheep.GetComponent<MainMenuSheep>());
		}

		//Grass
		for (int i = 0; i < menuGrassAmount; ++i)
		{
			// Grass uses only 33% to 99% of the width, so with minX 0 and maxX 30 its x falls
			// between 9.9 and 29.7.
			Vector3 spawnPosition = new Vector3(bounds.minX + (bounds.maxX - bounds.minX) * (0.33f + UnityEngine.Random.value*0.66f), 0, bounds.minZ + (bounds.maxZ - bounds.minZ) * UnityEngine.Random.value);
			// set height by ground height
			spawnPosition.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(spawnPosition);

			GameObject grass = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropMenuGrass, 0, false, true, spawnPosition);
			grass.GetComponent<SaveGameObjectPool>().save = false;
			grass.transform.parent = mBackgroundObjectContainer.transform;

			mBackgroundObjects.Add(grass.GetComponent<MainMenuGrass>());
		}

		//Clouds
		float offsetToNegativeX = 10.0f;
		float cloudHeightOffsetMin;
		float cloudHeightOffsetMax;
		
		for (int i = 0; i < menuCloudAmount; ++i)
		{
			// The first 60% of clouds float 0 to 3 units above the cloud layer and the rest float
			// 3 to 6; with 5 clouds, indices 0 to 2 are low and 3 and 4 are high.
			cloudHeightOffsetMin = i < menuCloudAmount * 0.6f ? 0.0f : 3.0f;
			cloudHeightOffsetMax = i < menuCloudAmount * 0.6f ? 3.0f : 6.0f;

			// The width is widened by 10 units and cut into three columns filled in turn, each
			// cloud at a random point within its column; with minX 0 and maxX 20, the columns
			// start at -5, 5 and 15.
			float gridX = (bounds.maxX - bounds.minX + offsetToNegativeX) / 3.0f;
			int gridIndexX = i % 3;
			
			Vector3 spawnPosition = new Vector3(
				bounds.minX - offsetToNegativeX * 0.5f + gridIndexX * gridX + gridX * UnityEngine.Random.value, 
				0,
				bounds.minZ + (bounds.maxZ - bounds.minZ) * UnityEngine.Random.value);
			
			// set height by cloud layer height
			spawnPosition.y = GlobalGameObjects.WorldConstraints.GetCloudLayerHeight(spawnPosition.z) + UnityEngine.Random.Range(cloudHeightOffsetMin, cloudHeightOffsetMax);
			
			GameObject cloud = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropMenuCloud, 0, false, true, spawnPosition);
			cloud.transform.parent = mBackgroundObjectContainer.transform;
			
			// set bounds of cloud --> teleport to other side when outside bounds
			float cloudPercentX = (spawnPosition.z - bounds.minZ) / (bounds.maxZ - bounds.minZ);

			float boundLeft = Mathf.Lerp(mMainMenuCameraBounds.boundLeftFront, mMainMenuCameraBounds.boundLeftBack, cloudPercentX);
			float boundRight = Mathf.Lerp(mMainMenuCameraBounds.boundRightFront, mMainMenuCameraBounds.boundRightBack, cloudPercentX);

			//Set bounds
			MainMenuCloud clComponent = cloud.GetComponent<MainMenuCloud>();
			clComponent.SetBounds(boundLeft, boundRight);

			mBackgroundObjects.Add(clComponent);
		}

		for (int i = 0; i < mBackgroundObjects.Count; ++i)
		{
			mBackgroundObjects[i].CreatedBackgroundObject();
			mBackgroundObjects[i].ActivateBackgroundObject();
		}
	}

	/// <summary>
	/// Does nothing until Init has run. The mascot animations and the spinner run every frame, and
	/// the fade waits until save loading has finished.
	/// </summary>
	private void Update()
	{
		if (!mInitialized)
		{
			return;
		}

		//Blink!
		mBlinkTimer -= RealTimesystem.RealDeltaTime;
		mSmileTimer -= RealTimesystem.RealDeltaTime;

		// A blink that finds mBlinkCounter at 0 schedules the next one 1.25 s later and draws a
		// new count of 5 to 9. Other blinks wait 2 to 4 s, so a starting count of 1 gives a blink
		// at 1 s, another after 2 to 4 s, and then a quick repeat.
		if (mBlinkTimer <= 0)
		{
			SheepAnimator.Play("main_blinking", 2);
			if (mBlinkCounter == 0)
			{
				mBlinkTimer = 1.25f;
				mBlinkCounter = UnityEngine.Random.Range(5, 10);
			}
			else
			{
				mBlinkTimer = UnityEngine.Random.Range(2.0f, 4.0f);
			}
			mBlinkCounter--;
		}

		// The snout stays open for 5 to 8 s and closed for 3 to 5 s, alternating; it starts open
		// with a first change after 2 s.
		if (mSmileTimer <= 0)
		{
			if (mSmiling)
			{
				mSmiling = false;
				SheepAnimator.Play("main_close_snout", 1);
				mSmileTimer = UnityEngine.Random.Range(3.0f, 5.0f);
			}
			else
			{
				mSmiling = true;
				SheepAnimator.Play("main_open_snout", 1);
				mSmileTimer = UnityEngine.Random.Range(5.0f, 8.0f);
			}
		}

		//Update spinner
		if (GlobalGameObjects.InAppPurchaseManager.IsRestoreTransactionAvailable() && mSpinner != null && mSpinner.activeSelf)
		{
			// Spins at 180 degrees per second; the negative angle about the forward axis makes it
			// clockwise.
			float angle = -180.0f * RealTimesystem.RealDeltaTime;
			mSpinner.transform.Rotate(Constant.Vector3.forward, angle);
		}

		bool loggedIn = mSaveGameManagerAvailable ? GlobalGameObjects.SaveGameManager.FinishedLoading() : true;
		//Fader
		if (mFaded || !loggedIn)
		{
			return;
		}

		// Remaining time is 0.75 minus mFadeTimer and alpha is that divided by 0.74, clamped to
		// 0..1: at 0 s it clamps to 1, at 0.38 s it is 0.5, and at 0.75 s the else branch clears
		// the overlay.
		if (mFadeTime + mOpaqueTime - mFadeTimer >0)
		{
			mAlpha = Mathf.Clamp((mFadeTime + mOpaqueTime - mFadeTimer)/mFadeTime, 0, 1);
			OverlayTransparancy(new Color(1,1,1,mAlpha));

			if (!mColorized)
			{
				ColorizeGround();
				mColorized = true;
			}

			mFadeTimer += RealTimesystem.RealDeltaTime;
		}
		else
		{
			mAlpha = 0;
			OverlayTransparancy(new Color(1,1,1,mAlpha));
			mOverlay.SetActive(false);
			// Uses the inverse of StartGame's analytics test, so while the analytics popup is up
			// the logo and input are left to that popup; the play button waits while the first
			// cloud-storage popup is pending.
			if (!Config.IsFirstStart || !mSaveGameManagerAvailable || !GoogleAnalyticsHandler.IsAnalyticsAvailable())
			{
				if (Config.CloudStoragePopupShown || !GlobalGameObjects.CloudStorageManager.IsCloudStorageAvailable())
				{
					StartCoroutine(StartPlayButtonAnimation(true, .5f, .5f));
				}
				GlobalGameObjects.InputMaster.BlockAllInputs(false);
				Logo.SetActive(true);

				PlayLogoSound();
			}
			// Set in every case, so the fade never runs again and the press handlers start to
			// work.
			mFaded = true;
		}
	}

	private void OnEnvironmentChanged(bool savegameReload)
	{
		ColorizeGround();
	}

	// Spinner

	protected GameObject CreateSpinner()
	{
		// Starts inactive; EnableSpinner shows it.
		GameObject container = new GameObject("Spinner");
		container.layer = LayerID.UI;

		SpriteRenderer renderer = container.AddComponent<SpriteRenderer>();
		renderer.sprite = spinnerSprite;

		container.SetActive(false);

		return container;
	}

	/// <summary>
	/// While the spinner runs, the restore button's collider is off and it shows the desaturated
	/// material, so it can't be pressed again; passing false restores both.
	/// </summary>
	public void EnableSpinner(bool enable)
	{
		if (GlobalGameObjects.InAppPurchaseManager.IsRestoreTransactionAvailable() && mSpinner != null)
		{
			mSpinner.SetActive(enable);

			BoxCollider col = mBtnRT.GetComponent<BoxCollider>();
			col.enabled = !enable;

			SpriteRenderer spr = mBtnRT.GetComponent<SpriteRenderer>();
			spr.material = (enable) ? mDesaturated : mSaturated;
		}

	}


	//Play Button Animation
	private IEnumerator StartPlayButtonAnimation(bool open, float time, float delay = 0) {
		// Opening activates the button and re-enables its collider, which OnPlayButtonPressed
		// turns off, before growing it; closing shrinks it first and deactivates it only after the
		// tween time.
		yield return StartCoroutine(Helper.WaitForRealSeconds(delay));
		if (open) {
			mPlayButton.SetActive(open);
			mPlayButton.GetComponent<BoxCollider>().enabled = true;
			PlayButtonAnimation(open, time);
			yield return StartCoroutine(Helper.WaitForRealSeconds(time));
		}
		else {
			PlayButtonAnimation(open, time);
			yield return StartCoroutine(Helper.WaitForRealSeconds(time));
			mPlayButton.SetActive(open);
		}
	}
	/// <summary>
	/// Reads the running tween's progress before Skip and scales the new duration by it, starting
	/// from the current scale. A value of 1 gives the full time; 0.4 with a time of 0.5 gives 0.2
	/// s. The count is raised even when the component is inactive and no tween runs.
	/// </summary>
	private void PlayButtonAnimation(bool open, float time) {
		mActiveTweenCount++;
		StartCoroutine("DecreaseTweenCount", time);
		float progress = playTween.GetProgress();
		playTween.Skip();

		if (playTween.isActiveAndEnabled) {
			if (open) {
				playTween.RunInternally(new Tween[] {
					new TweenValueScale(playTween.transform, playTween.transform.localScale, mButtonScale, progress * time, Tween.TweenType.kTweenElasticOut)
				});
			} 
			else {
				playTween.RunInternally(new Tween[] {
					new TweenValueScale(playTween.transform, playTween.transform.localScale, Constant.Vector3.zero, progress * time, Tween.TweenType.kTweenLinear)
				});
			}
		}
	}
	/// <summary>
	/// Undoes the increment made by each animation helper once its duration has passed.
	/// </summary>
	private IEnumerator DecreaseTweenCount(float invoke) {
		yield return StartCoroutine(Helper.WaitForRealSeconds(invoke));
		mActiveTweenCount--;
	}

	/// <summary>
	/// Public entry point for returning from the game; it clears any leftover pressed flag before
	/// the open sequence starts.
	/// </summary>
	public void OpenMainMenu()
	{
		GoogleAnalyticsHandler.LogView("MAIN_MENU_SCREEN");

		mButtonPressed = false;

		StartCoroutine(OpenMainmenu());
	}

	/// <summary>
	/// Opening moves the ground parent from groundPosition to the origin and closing moves it back
	/// out, so CalculateForegroundPosition must run first.
	/// </summary>
	private void GroundAnimation(float time, bool open)
	{
		mActiveTweenCount++;
		StartCoroutine("DecreaseTweenCount", time);

		if (open)
		{
			StartCoroutine(groundTween.Run(new Tween[]{
				new TweenValueMove(groundTween.transform, groundPosition, Constant.Vector3.zero, time, Tween.TweenType.kTweenSineInOut),
			}));
		}
		else 
		{
			StartCoroutine(groundTween.Run(new Tween[]{
				new TweenValueMove(groundTween.transform, Constant.Vector3.zero, groundPosition, time, Tween.TweenType.kTweenSineInOut),
			}));
		}
	}

	/// <summary>
	/// Slides the left panel and the right-hand container together, using socialTween's progress
	/// for both. Closing moves them 0.65 units outward and deactivates them in a final tween
	/// action; opening reactivates them first.
	/// </summary>
	private void SocialButtons(float time, bool open)
	{
		mActiveTweenCount++;
		StartCoroutine("DecreaseTweenCount", time);

		Vector3 localPos = socialTween.transform.localPosition;
		Vector3 localPosRight = buttonsRightTween.transform.localPosition;
		float progress = socialTween.GetProgress();

		socialTween.Skip();
		buttonsRightTween.Skip();
		if (open)
		{
			socialTween.gameObject.SetActive(true);
			buttonsRightTween.gameObject.SetActive(true);
			socialTween.RunInternally(new Tween[]{
				new TweenValueMove(socialTween.transform, localPos, Constant.Vector3.zero, progress * time, Tween.TweenType.kTweenElasticOut),
			});
			buttonsRightTween.RunInternally(new Tween[]{
				new TweenValueMove(buttonsRightTween.transform, localPosRight, Constant.Vector3.zero, progress * time, Tween.TweenType.kTweenElasticOut),
			});
		}
		else 
		{
			socialTween.RunInternally(new Tween[]{
				new TweenValueMove(socialTween.transform, localPos, new Vector3(-0.65f,0.0f,0.0f), progress * time, Tween.TweenType.kTweenElasticIn),
				new TweenAction(delegate () {
					socialTween.gameObject.SetActive(false);
				})
			});
			buttonsRightTween.RunInternally(new Tween[]{
				new TweenValueMove(buttonsRightTween.transform, localPosRight, new Vector3(0.65f,0.0f,0.0f), progress * time, Tween.TweenType.kTweenElasticIn),
				new TweenAction(delegate () {
					buttonsRightTween.gameObject.SetActive(false);
				})
			});
		}
	}

	/// <summary>
	/// Opening returns the logo to its rest position and closing lifts it 1.25 units. OpenMainmenu
	/// passes a time of 0, which makes the opening move instant.
	/// </summary>
	private void LogoAnimation(float time, bool open)
	{
		mActiveTweenCount++;
		StartCoroutine("DecreaseTweenCount", time);
		if (open)
		{
			PlayLogoSound(0f);
		}
		Vector3 localPos = logoTween.transform.localPosition;
		float progress = logoTween.GetProgress();
		logoTween.Skip();
		if (open)
		{
			logoTween.RunInternally(new Tween[]{
				new TweenValueMove(logoTween.transform, localPos, Constant.Vector3.zero, progress * time, Tween.TweenType.kTweenSineIn)
			});
		}
		else 
		{
			logoTween.RunInternally(new Tween[]{
				new TweenValueMove(logoTween.transform, Constant.Vector3.zero, new Vector3(0,1.25f,0) , progress * time, Tween.TweenType.kTweenSineOut)
			});
		}
	}

	private void PlayLogoSound(float delay = 0.0f)
	{
		MasterAudio.PlaySound("LogoPopup");
	}

	/// <summary>
	/// Timeline: input blocked and state set to Transition at once; at 0.15 s the play button and
	/// panels leave; at 0.35 s the logo leaves; at 0.45 s the camera and ground start moving; at
	/// about 2.2 s the state becomes Game and input unblocks.
	/// </summary>
	public IEnumerator CloseMainmenu()
	{
		GlobalGameObjects.InputMaster.BlockAllInputs(true);
		mInputHandler.enabled = false;
		GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(this);
		ActivateButtons(false);

		//Change state
		GlobalGameObjects.StateHandler.SetState(StateHandler.State.Transition);

		//Calculate position of foreground
		CalculateForegroundPosition();

		//Stop listening for PopupEvents
		PopupQueue.OnPopupOpened -= PopupQueue_OnPopupOpened;
		PopupQueue.OnPopupClosed -= PopupQueue_OnPopupClosed;

		// The waits below use WaitForSeconds, which counts scaled time, so the time-scale request
		// is made before the first of them.
		TimeScaleHandler.RequestStart();

		//Wait a short time
		yield return new WaitForSeconds(0.15f);

		//Close the button containers
		StartCoroutine(StartPlayButtonAnimation(false, 0.25f));

		//Out
		SocialButtons(0.4f, false);

		yield return new WaitForSeconds(0.2f);

		mLogoAnimator.Play("main_logo_sunscale");

		//Out
		LogoAnimation(0.5f, false);
		MasterAudio.StopAllOfSound("LogoPopup");
		MasterAudio.StopAllOfSound("SheepPullTailDefault");
		MasterAudio.StopAllOfSound("Popup");

		GlobalGameObjects.AmbientMusicController.FadeMusic(AmbientMusicController.SoundState.kGame);

		yield return new WaitForSeconds(0.1f);

		GlobalGameObjects.CameraController.MoveCamera(1.75f, false);
		GroundAnimation(1.5f, false);

		yield return new WaitForSeconds(1.75f);
		EnableSpinner(false);
		GlobalGameObjects.CameraController.HideAdBanner(false);

		//Deactivate Background Objects
		for (int i = 0; i < mBackgroundObjects.Count; ++i)
		{
			mBackgroundObjects[i].DeactivateBackgroundObject();
		}

		List<GamePadDevice> gamepads = GamePadController.GetActiveGamePads();
		foreach (GamePadDevice gamepad in gamepads)
		{
			gamepad.GetCursorInputHandler().SetIsVisible(true, true);
		}

		GlobalGameObjects.StateHandler.SetState(StateHandler.State.Game);
		
		GlobalGameObjects.MessageSystem.Unpause();

		//Move Huds
		EnableHud();		

		//UnPause all things (for this component)
		GlobalGameObjects.InputMaster.BlockAllInputs(false);

		if (onCamerashotEnded != null)
		{
			onCamerashotEnded(false);
		}
	}

	/// <summary>
	/// Only a transition out of EnvironmentChange respawns the props, so they match the new
	/// environment.
	/// </summary>
	void OnGameStateChanged(StateHandler.State previous, StateHandler.State current)
	{
		if (previous == StateHandler.State.EnvironmentChange)
		{
			SpawnBackgroundObjects();
		}
	}

	/// <summary>
	/// Timeline: the scene is reset at once; at 0.15 s the camera and ground move in; at 1.65 s the
	/// badge updates and the panels slide in; at 1.85 s the logo appears; at 1.95 s it snaps into
	/// place; at 2.45 s the play button grows; at 2.95 s the menu accepts input.
	/// </summary>
	private IEnumerator OpenMainmenu()
	{
		GlobalGameObjects.InputMaster.BlockAllInputs(true);
		GlobalGameObjects.InputMaster.AddBackButtonReceiver(this);

		// spawn background objects
		for (int i = 0; i < mBackgroundObjects.Count; ++i)
		{
			mBackgroundObjects[i].ActivateBackgroundObject();
		}

		ColorizeGround();
		UpdateButtonRightPositions();

		GlobalGameObjects.CameraController.UpdateGamePosition();
		CalculateForegroundPosition();

		DisableHud();

		CheckNews();
		
		GlobalGameObjects.MessageSystem.Pause();
		GlobalGameObjects.StateHandler.SetState(StateHandler.State.Transition);		
		
		yield return new WaitForSeconds(0.15f);
		
		GlobalGameObjects.CameraController.HideAdBanner(true);
		GlobalGameObjects.CameraController.MoveCamera(1.75f, true);
		GroundAnimation(1.75f, true);
		GlobalGameObjects.AmbientMusicController.FadeMusic(AmbientMusicController.SoundState.kMenu);


		yield return new WaitForSeconds(1.5f);

		mEnvironmentBadgeUpdate(GlobalGameObjects.EnvironmentsManager.GetAmountOfNewUnlockedEnvironments());

		//In
		SocialButtons(0.4f, true);
		yield return new WaitForSeconds(0.2f);
		Logo.SetActive(true);
		
		//- start logo animation
		mLogoAnimator.Play("main_logo_approach");

		
		//In
		yield return new WaitForSeconds(0.1f);
		LogoAnimation(0f, true);
		
		yield return new WaitForSeconds(0.5f);
		StartCoroutine(StartPlayButtonAnimation(true, 0.5f));
		yield return new WaitForSeconds(0.5f);

		//Start listening for PopupEvents
		PopupQueue.OnPopupOpened += PopupQueue_OnPopupOpened;
		PopupQueue.OnPopupClosed += PopupQueue_OnPopupClosed;
		
		mInputHandler.enabled = true;
		mInputHandler.Activate();
		mPlayButton.GetComponent<ModularInputHandler>().BlockInput(false);
		TimeScaleHandler.RequestStop();

		ActivateButtons(true);

		// Change game state and ..
		GlobalGameObjects.StateHandler.SetState(StateHandler.State.Menu);
		
		GlobalGameObjects.InputMaster.BlockAllInputs(false);

		if (onCamerashotEnded != null)
		{
			onCamerashotEnded(true);
		}


	}

	/// <summary>
	/// Returns at once if a settings popup is already open. When called from outside the main menu,
	/// closing the popup re-enables the pause button.
	/// </summary>
	public void OpenSettingsMenu(bool isMainmenu = true, bool reopened = false)
	{
		if (PopupQueue.currentlyOpenPopupParameters != null && PopupQueue.currentlyOpenPopupParameters is PopupQueue.PopupSettingsParameters)
		{
			return;
		}

		PopupQueue.PopupSettingsParameters p = new PopupQueue.PopupSettingsParameters();
		p.Headline = galrerel.Language.Get("T_SETTINGS_TITLE");
		p.Target = mPauseButton;
		p.ShouldPause = true;
		p.AddBackgroundPlane = true;
		p.isMainmenu = isMainmenu;
		p.ResourceDisplayVisibility = PopupQueue.Visibility.kHide;
		p.XpBarVisibility = PopupQueue.Visibility.kHide;
		p.ShopVisibility = PopupQueue.Visibility.kHide;
		if (!isMainmenu)
		{
			p.CallbackClose += delegate {
				GlobalGameObjects.PauseButtonController.EnablePauseButton();
			};
		}

		PopupQueue.CreatePopup<PopupSettings>(p);

		if (isMainmenu)
		{
			mButtonPressed = true;
		}
	}

	public void CloseSettingsMenu()
	{
		mButtonPressed = false;
	}

	public InputHandler GetDefaultHandler()
	{
		return mInputHandler;
	}

	/// <summary>
	/// Blocks or unblocks every handler collected in Init.
	/// </summary>
	public void ActivateButtons(bool active)
	{
		foreach (ModularInputHandler inputHandler in mInputHandlers)
		{
			inputHandler.BlockInput(!active);
		}
	}

	private void PopupQueue_OnPopupOpened(Popup popup)
	{
		HideButtons(true, popup);
	}

	private void PopupQueue_OnPopupClosed(Popup popup)
	{
		HideButtons(false, popup);
	}

	/// <summary>
	/// With two popups open, the count goes 0, 1, 2 and the buttons hide only on the first opening;
	/// closing one leaves 1 and nothing changes. Closing the last returns the buttons, takes back
	/// the inputs of the popup that closed and hides resources. A close at count 0 is ignored.
	/// </summary>
	public void HideButtons(bool hide, Popup popup = null)
	{
		if (hide)
		{
			if (requestHiding == 0)
			{
				DoHideButtons(true);

				mInputHandler.ReleaseInputs();
			}

			requestHiding++;
		}
		else
		{
			if (requestHiding > 0)
			{
				requestHiding--;

				if (requestHiding == 0)
				{
					DoHideButtons(false);

					if (popup != null)
					{
						popup.GetComponent<PopupInputhandler>().GiveInputsToHandler(mInputHandler);
					}

					GlobalGameObjects.ResourceDisplay.HideAllResources();
				}
			}
		}
	}

	public void DoHideButtons(bool hide)
	{
		// Showing brings the play button back in 0.4 s and the logo in 0.2 s after resetting its
		// animator; hiding takes them out in 0.1 s and 0.25 s.
		SocialButtons(0.2f, !hide);

		if (!hide)
		{
			StartCoroutine(StartPlayButtonAnimation(true, 0.4f));
			mLogoAnimator.SetTrigger("Reset");
			LogoAnimation(0.2f, true);
		}
		else 
		{
			StartCoroutine(StartPlayButtonAnimation(false, 0.1f));
			Logo.SetActive(true);
			LogoAnimation(0.25f, false);
		}

		ActivateButtons(!hide);
	}

	/// <summary>
	/// Any state other than Menu counts as closed, including both directions of Transition.
	/// </summary>
	public bool IsClosed()
	{
		if (GlobalGameObjects.StateHandler.GetState() != StateHandler.State.Menu)
		{
			return true;
		}
		return false;
	}

	public void DisableHud()
	{	
		GlobalGameObjects.FlockSizeDisplay.DisableFlocksizeDisplay();
		GlobalGameObjects.ShopHud.MoveShopIntoScreen(false);
		GlobalGameObjects.PauseButtonController.DisablePauseButton();
		GlobalGameObjects.ScreenshotDisplay.DisableButton();
		GlobalGameObjects.ExperienceDisplay.MoveOutOfScreen(true);
		GlobalGameObjects.AdventureDisplay.DisableAdventureDisplay();
	}

	public void EnableHud()
	{
		GlobalGameObjects.ShopHud.MoveShopIntoScreen(true);
		GlobalGameObjects.PauseButtonController.EnablePauseButton();
		GlobalGameObjects.ScreenshotDisplay.EnableButton();
		GlobalGameObjects.ExperienceDisplay.MoveOutOfScreen(false);
		GlobalGameObjects.ResourceDisplay.ShowAllResources(false);
		GlobalGameObjects.FlockSizeDisplay.EnableFlocksizeDisplay();
		GlobalGameObjects.AdventureDisplay.EnableAdventureDisplay();
	}

	public int GetBackButtonPriority()
	{
		return 0;
	}

	/// <summary>
	/// Outlines the prop spawn area as a box 5 units tall resting on y = 0.
	/// </summary>
	private void OnDrawGizmosSelected()
	{
		Vector3 center = new Vector3((bounds.minX + bounds.maxX) * 0.5f, 2.5f, (bounds.minZ + bounds.maxZ) * 0.5f);
		Vector3 size = new Vector3((bounds.maxX - bounds.minX), 5f, (bounds.maxZ - bounds.minZ));

		Gizmos.DrawWireCube(center, size);
	}

	/// <summary>
	/// Shows only the deco objects whose environment is current and takes that entry's material.
	/// The material stays null when no entry matches or the matching entry has no objects, and null
	/// is then assigned below.
	/// </summary>
	private void ColorizeGround()
	{
		Color groundColor = GlobalGameObjects.EnvironmentsManager.GetCurrentEnvironmentData().menuGroundColor;

		// activate the deco objects of the current environment (others inactive) and take their material
		Material foregroundMat = null;
		for (int j = 0; j < decoObjects.Length; ++j)
		{
			bool isActive = (decoObjects[j].environment == GlobalGameObjects.EnvironmentsManager.CurrentEnvironment);
			for (int k = 0; k < decoObjects[j].gameObjects.Length; ++k)
			{
				decoObjects[j].gameObjects[k].SetActive(isActive);

				if (isActive)
				{
					foregroundMat = decoObjects[j].material;
				}
			}
		}

		// groundsprites are set to groundcolor and the active material
		foreach (SpriteRenderer groundSprite in GroundSprites)
		{
			groundSprite.color = groundColor;
			groundSprite.sharedMaterial = foregroundMat;
		}

		// groundquads are set to groundcolor and sharedmaterial active
		Color quadColor = new Color(groundColor.r * mQuadColorMultiplier, groundColor.g * mQuadColorMultiplier, groundColor.b * mQuadColorMultiplier);
		// Holds one color per vertex for four-vertex quads; Mesh.colors needs exactly as many
		// entries as the mesh has vertices.
		Color[] colors = new Color[]{quadColor, quadColor, quadColor, quadColor};

		for (int i = 0; i < GroundQuads.Length; ++i)
		{
			GroundQuads[i].GetComponent<Renderer>().sharedMaterial = foregroundMat;
			// Reading MeshFilter.mesh gives each quad its own mesh instance, so each quad's colors
			// change without touching a shared asset.
			GroundQuads[i].GetComponent<MeshFilter>().mesh.colors = colors;
		}
	}

	private void ColorizeButtonBar()
	{
		mButtonBackground.GetComponent<Renderer>().material.color = new Color(1,1,1,0.3f);
	}

	/// <summary>
	/// Reactivates the overlay if needed, so any call makes it visible again. It relies on
	/// mOverlayRenderer, which Init caches.
	/// </summary>
	public void OverlayTransparancy(Color color)
	{
		if (!mOverlay.activeSelf)
		{
			mOverlay.SetActive(true);
		}
		mOverlayRenderer.material.color = color;
	}

	/// <summary>
	/// Finds where the camera sits between two reference positions, 0 at gamePosition and 1 at
	/// mainMenuPosition, and places the ground to match. A camera x of 7.5 gives (7.5 + 3) / 21 =
	/// 0.5 and a ground x of -12.5; Mathf.Lerp clamps both factors to 0..1.
	/// </summary>
	private void CalculateForegroundPosition()
	{
		Vector3 camPos = GlobalGameObjects.CameraController.GetGamePosition();
		Vector3 gamePosition= new Vector3(-3.0f, 5.23f,-12.43f);
		Vector3 mainMenuPosition = new Vector3(18.0f, 2.9f, -7.55f);

		Vector2 groundXPosition = new Vector2(-10.0f, -15.0f);
		Vector2 groundYPosition = new Vector2(-0.25f, 0.6f);

		float percentX = (camPos.x - gamePosition.x) / (mainMenuPosition.x - gamePosition.x);
		float percentY = (camPos.y - gamePosition.y) / (mainMenuPosition.y - gamePosition.y);

		groundPosition = new Vector3(Mathf.Lerp(groundXPosition.x, groundXPosition.y, percentX), Mathf.Lerp(groundYPosition.x, groundYPosition.y, percentY), 0.0f);
	}

	private void PositionMenuElements()
	{
		Vector3 lowerLeft = ScreenHelper.GetScreenLowerLeftCorner(true);
		lowerLeft.z = 3.0f;
		
		Logo.transform.localScale = mScale * 0.9f;
		Sheep.transform.localScale = mScale;
		Ground.transform.localScale = mScale;
		
		//ground parents on left screen border
		Ground.transform.parent.parent.transform.position = ScreenHelper.GetScreenLowerLeftCorner(!Config.IsTvLayout()) + Constant.Vector3.forward;

		//button background fills properly screen height and is positioned on left screen border
		mButtonBackground.transform.localScale = new Vector3(mButtonBackground.transform.localScale.x, GlobalGameObjects.UICamera.orthographicSize * 2.5f, 1);
		// After stretching the bar, this lifts it by half its height so its bottom edge sits at
		// its parent, which the next line moves to the screen's lower-left corner.
		mButtonBackground.transform.localPosition = new Vector3(mButtonBackground.transform.localPosition.x, mButtonBackground.GetComponent<Renderer>().bounds.size.y * 0.5f, mButtonBackground.transform.localPosition.z);
		mButtonBackground.transform.parent.parent.transform.position = lowerLeft;

		//place logo above center --> x = 25% of button background
		float offset = (GlobalGameObjects.UICamera.transform.position.y-lowerLeft.y) - Logo.transform.FindChild("sun_1_transform/sun_1_sprite").GetComponent<SpriteRenderer>().sprite.bounds.size.y * 0.5f * mScale.y;

		Logo.transform.parent.position = new Vector3(GlobalGameObjects.UICamera.transform.position.x + 0.25f * mButtonBackground.GetComponent<Renderer>().bounds.size.x, GlobalGameObjects.UICamera.transform.position.y + offset, Logo.transform.position.z);

		//place 'Play' button below logo
		float buttonOffset = lowerLeft.y + (Logo.transform.position.y - lowerLeft.y) * 0.55f;
		mPlayButton.transform.position = new Vector3(Logo.transform.position.x - 0.2f * mScale.x * mPlayButton.transform.GetComponent<SpriteRenderer>().sprite.bounds.size.x, buttonOffset, mPlayButton.transform.position.z);
	}

	//Google Analytics

	private void ShowAnalyticsPopup()
	{
		PopupQueue.CreatePopup<PopupGoogleAnalytics>(new PopupQueue.PopupGoogleAnalyticsParameters(){ 
			Title = galrerel.Language.Get("T_GOOGLE_ANALYTICS_TITLE"),
			Text = galrerel.Language.Get("T_GOOGLE_ANALYTICS_TEXT"),
			CallbackConfirm = OnGoogleAnalyticsAccepted,
			CallbackCancel = OnGoogleAnalyticsRejected,
			AddBackgroundPlane = true,
			ShopVisibility = PopupQueue.Visibility.kHide,
		});

		// Unblocks input while the fade still holds it blocked, so the popup can be answered.
		GlobalGameObjects.InputMaster.BlockAllInputs(false);
	}

	private void OnPopupClosed()
	{
		// Re-blocks input only when no popup is queued and the fade has not finished, leaving the
		// unblock to the end of the fade.
		if (PopupQueue.GetNextPopupParameters() == null && !mFaded)
		{
			GlobalGameObjects.InputMaster.BlockAllInputs(true);
		}
	}
	private void OnGoogleAnalyticsAccepted()
	{
		Config.AllowGoogleAnalytics = true;
	}

	private void OnGoogleAnalyticsRejected()
	{
		Config.AllowGoogleAnalytics = false;
	}

	//Button methods
	private void OnPlayButtonPressed()
	{
		// Every press handler starts with this guard against running tweens and open popups.
		if (mActiveTweenCount > 0 || mButtonPressed)
		{
			return;
		}
		
		// The collider is disabled so a second tap can't start the close sequence twice;
		// StartPlayButtonAnimation re-enables it when the button opens again.
		if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu && mFaded && PopupQueue.GetCurrentPopup() == null)
		{
			mPlayButton.GetComponent<BoxCollider>().enabled = false;
			StartCoroutine(CloseMainmenu());
			mInputHandler.ReleaseInputs();
			
			GoogleAnalyticsHandler.LogView("INGAME_SCREEN");
		}
	}

	private void OnFacebookButtonPressed()
	{
		if (mActiveTweenCount > 0 || mButtonPressed)
		{
			return;
		}
		
		// Links open only in the Menu state after the fade, so they can't be followed during a
		// transition.
		if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu && mFaded)
		{
			galrerel.Framework.OpenURL("https://www.facebook.com/example-game");
		}
	}

	private void OnYoutubeButtonPressed()
	{
		if (mActiveTweenCount > 0 || mButtonPressed)
		{
			return;
		}
		
		if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu && mFaded)
		{
			galrerel.Framework.OpenURL("https://www.youtube.com/user/example-studio");
		}
	}

	private void OnTwitterButtonPressed()
	{
		if (mActiveTweenCount > 0 || mButtonPressed)
		{
			return;
		}
		
		if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu && mFaded)
		{
			galrerel.Framework.OpenURL("https://twitter.com/example_studio");
		}
	}

	private void OnInstagramButtonPressed()
	{
		if (mActiveTweenCount > 0 || mButtonPressed)
		{
			return;
		}
		
		if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu && mFaded)
		{
			galrerel.Framework.OpenURL("https://instagram.com/example-studio/");
		}
	}

	private void OnGooglePlusButtonPressed()
	{
		if (mActiveTweenCount > 0 || mButtonPressed)
		{
			return;
		}
		
		if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu && mFaded)
		{
			galrerel.Framework.OpenURL("https://plus.google.com/000000000000000000000/posts");
		}
	}

	/// <summary>
	/// Called when a purchase is successful.
	/// </summary>
	public void OnPurchaseSuccess()
	{
		// Once a purchase makes restore unavailable, the restore button is hidden; it stays hidden
		// for the rest of the scene.
		if (!GlobalGameObjects.InAppPurchaseManager.IsRestoreTransactionAvailable() && mBtnRT != null)
		{
			mBtnRT.SetActive(false);
		}
	}

	/// <summary>
	/// Called when a purchase is unsuccessful.
	/// </summary>
	public void OnPurchaseFailure()
	{
	}

	/// <summary>
	/// Called when the item information was updated.
	/// </summary>
	public void OnItemInformationUpdated()
	{
	}

	/// <summary>Called when "Restore Transactions" button is pressed.</summary>
	void OnRestoreTransactionsPressed()
	{
		// The check is repeated at press time because availability can change after the button was
		// created.
		if (GlobalGameObjects.InAppPurchaseManager.IsRestoreTransactionAvailable())
		{
			GlobalGameObjects.InAppPurchaseManager.RestoreTransactions();
		}
	}

	void OnEnvironmentsButtonClicked()
	{
		GlobalGameObjects.EnvironmentsManager.ShowEnvironmentSelectionPopup(null);
		// Refreshes the badge right after opening the selection popup.
		mEnvironmentBadgeUpdate(GlobalGameObjects.EnvironmentsManager.GetAmountOfNewUnlockedEnvironments());
	}

	private void OnSettingsButtonPressed()
	{
		if (mActiveTweenCount > 0 || mButtonPressed)
		{
			return;
		}
		
		if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu && mFaded)
		{
			OpenSettingsMenu();
			// Repeats the flag OpenSettingsMenu already set in the main-menu case.
			mButtonPressed = true;
		}
	}

	/// <summary>
	/// Ignored during animations, while a popup holds mButtonPressed, or while save data is
	/// loading. Confirming quits the application and cancelling clears the flag.
	/// </summary>
	public void OnBackButtonPressed()
	{
		if (mActiveTweenCount > 0 || mButtonPressed)
		{
			return;
		}

		if (GlobalGameObjects.SaveGameManager != null && !GlobalGameObjects.SaveGameManager.FinishedLoading())
		{
			return;
		}

		PopupQueue.CreatePopup<PopupYesNoText>(new PopupQueue.PopupYesNoTextParameters(){
			CallbackConfirm = delegate() {
				Application.Quit();
			},
			CallbackCancel = delegate() {
				mButtonPressed = false;
			},
			Title = galrerel.Language.Get("T_LEAVE_GAME_POPUP_TITLE"),
			Text = galrerel.Language.Get("T_LEAVE_GAME_POPUP_CONTENT"),
			XpBarVisibility = PopupQueue.Visibility.kHide,
			ShopVisibility = PopupQueue.Visibility.kHide,
			ResourceDisplayVisibility = PopupQueue.Visibility.kHide,
			AddBackgroundPlane = true,
		});

		mButtonPressed = true;
		GoogleAnalyticsHandler.LogView("QUIT_GAME_POPUP");
	}
}
