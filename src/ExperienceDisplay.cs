/*
 * Shows the player's level and progress toward the next level as a bar with a level bubble at the
 * top centre of the screen. Init builds everything on the first Start or MoveOutOfScreen call: the
 * progress bar, the bubble prefab and its ExperienceDisplayAnimation, an XP-boost cooldown mesh,
 * and a trigger collider with input components whose tap opens the experience popup. PlayerStats
 * reports changes through OnExperienceChanged. On a level-up the bar is held full until the
 * animation's LateUpdate calls SetProgressBarValue, UpdateLevelText and ReleaseProgressbar.
 * MoveOutOfScreen counts hide requests, so nested hides slide the display away once and it returns
 * only when the last one is released.
 */
using UnityEngine;

public class ExperienceDisplay : MonoBehaviour, ISavegameSerializeable
{
	/// <summary>
	/// Level plus fractional progress, recorded each time the experience popup opens, e.g. 5.4 for
	/// level 5 at 40%. The popup receives the previously stored value before it is overwritten.
	/// </summary>
	[SaveGameValue]
	public float lastSeenLevel
	{
		get
		{
			return _lastSeenLevel;
		}
		set
		{
			_lastSeenLevel = value;
		}
	}

	public Sprite ExperienceBarFrontA;
	public Sprite ExperienceBarFrontB;
	public Sprite ExperienceBarBack;
	public Sprite ExperienceBubbleWithShadow;
	public Material Material;

	public GameObject bubblePrefab;

	public Sprite expParticles;

	/// <summary>
	/// Multiplied by ScreenData.densityScale inside Init, so the inspector value is the unscaled
	/// height; the Init guard keeps the scaling from being applied twice.
	/// </summary>
	public float ExperienceBarHeight = 0.1f;
	public float ExperienceBarWidth = 1.0f;


	private ProgressBar mProgressBar;
	[HideInInspector] public ExperienceDisplayAnimation bubbleAnimation;
	private CCText mLevelText;
	/// <summary>
	/// Raised by BubbleWiggle on each experience change, decayed in Update and passed to the
	/// animator as "CollectedTimer".
	/// </summary>
	private float mCollectedTimer = 0.0f;
	/// <summary>
	/// While true, OnExperienceChanged draws the bar full instead of the real progress. It is set
	/// on level-up and cleared by ReleaseProgressbar.
	/// </summary>
	private bool mBlockProgressbar = false;

	private Vector3 mBubbleSize = Constant.Vector3.zero;
	/// <summary>
	/// Set at the start of MoveCoroutine and read whenever the display is repositioned instantly,
	/// so an instant snap honours a move that is still animating.
	/// </summary>
	private bool mIsOutOfScreen = false;

	private bool mInitialized;
	/// <summary>
	/// Number of outstanding hide requests. Taps are ignored while it is above zero.
	/// </summary>
	private int mHideCounter = 0;

	private System.Collections.IEnumerator mMoveAction;
	[HideInInspector]
	public CooldownMeshGenerator xpBoostCooldownDisplay;

	private float _lastSeenLevel;

	void Init()
	{
		// Init is reached from both Start and MoveOutOfScreen; the flag makes later calls no-ops
		// so components and event subscriptions are not added twice.
		if (mInitialized) // Wait until the first Start to take any actions.
			return;

		mInitialized = true;

		Vector3 left = ScreenHelper.GetScreenLowerLeftCorner();
		Vector3 upper = ScreenHelper.GetScreenUpperRightCorner(true);

		transform.position = new Vector3((left.x + upper.x) * 0.5f, upper.y, 0.0f);
		
		ExperienceBarHeight *= ScreenData.densityScale;
		
		Vector3 size = new Vector3(ExperienceBarWidth, ExperienceBarHeight, 0.0f);
		mProgressBar = ProgressBar.Create(Constant.Vector3.zero,
		                                 size,
		                                 ExperienceBarBack, ExperienceBarFrontA, ExperienceBarFrontB, 0.0f, 1.0f, 0.0f, Material, false, false, new Vector3(0.0f, 0.005f, 0.0f)); // +0.005 for crossplatform/graphics card differences
		mProgressBar.transform.parent = this.transform;
		mProgressBar.SetDepth(0.0f, 0.1f, 0.05f);
		var layer = LayerID.UI;
		mProgressBar.SetLayer(layer);
		gameObject.layer = layer;
		
		GameObject bubble = Object.Instantiate(bubblePrefab) as GameObject;
		bubble.transform.parent = transform;
		
		bubbleAnimation = bubble.GetComponent<ExperienceDisplayAnimation>();
		mLevelText = bubbleAnimation.GetComponentInChildren<CCText>();
		BitmapManager.SetupMaterial(mLevelText, mLevelText.GetComponent<Renderer>().sharedMaterial);
		bubbleAnimation.Init(this);
		
		// Measured from the front sprite's world bounds. The collider, the bar offset and
		// GetTargetPosition's vertical margins all depend on it, so it must be set before the
		// final positioning below.
		mBubbleSize = ((Transform)bubble.transform.FindChild("ExpBubbleFront")).GetComponent<SpriteRenderer>().bounds.size;


	
		GameObject meshForeGround = new GameObject ("meshForeground");
		meshForeGround.layer = layer;
		xpBoostCooldownDisplay = meshForeGround.AddComponent <CooldownMeshGenerator>();
		xpBoostCooldownDisplay.sprite = PopupConfiguration.XpBoostCooldown ();
		xpBoostCooldownDisplay.radius = 0.39f;
		xpBoostCooldownDisplay.Init (null);
		xpBoostCooldownDisplay.UpdateMesh (1.0f, 1.0f);
		
		meshForeGround.transform.SetParent (bubbleAnimation.bubbleBack, false);
		meshForeGround.transform.localPosition = new Vector3 (0f, 0.033f, -0.01f);
		meshForeGround.transform.localScale = new Vector3 (0.898f, 0.815f, 1f);
		// Matches the boost state at creation time only; later changes must go through SetXpBoost.
		SetXpBoost (GlobalGameObjects.XpBoostManager.boostActive);

		BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
		
		Vector3 barSize = mProgressBar.GetSize();
		
		boxCollider.isTrigger = true;
		// Covers the bar plus the bubble width, at 80% of the bubble height. For example, a 1.0
		// bar with a 0.5×0.5 bubble gives a 1.5×0.4 trigger.
		boxCollider.size = new Vector3(barSize.x + mBubbleSize.x, mBubbleSize.y * 0.8f, 0.1f);
		boxCollider.center = new Vector3(0.0f, 0.02f, 0.0f); // +0.005 for crossplatform/graphics card differences (previously 0.015f) but prevents shop clicks
		
		gameObject.AddComponent<ModularInputHandler>();
		ButtonInputHandler buttonInputHandler = gameObject.AddComponent<ButtonInputHandler>();
		gameObject.AddComponent<ActivateOnTap>();
		gameObject.AddComponent<MoveCamera>();
		
		// A completed tap opens the experience popup through OnClicked.
		buttonInputHandler.OnInputEnd += OnClicked;
		buttonInputHandler.bounciness = 0.1f; // Adjusting this doesn't seem to help tap spacing issues
		
		// The bubble sits at the bar's left end, and the bar is shifted right by a quarter of the
		// bubble width.
		bubble.transform.localPosition = new Vector3(-(size.x * 0.5f), 0.0f, -1.25f);
		mProgressBar.transform.localPosition = new Vector3(mBubbleSize.x * 0.25f, 0.0f, -0.75f);


		// Repositions using the measured bubble size, then fills the bar from the current stats.
		this.transform.position = GetTargetPosition(mIsOutOfScreen);
		OnExperienceChanged();

		// Toggling ads changes the usable screen top, so the display snaps to a recomputed target.
		Config.OnAdsDisabled += OnAdsVisibilityChanged;
		Config.OnAdsEnabled += OnAdsVisibilityChanged;
	}

	void OnClicked()
	{
		// Opens only when no hide request is outstanding and no popup is showing.
		if (mHideCounter <= 0 && PopupQueue.GetCurrentPopup() == null)
		{
			PopupQueue.PopupExperienceParameters p = new PopupQueue.PopupExperienceParameters();
			p.ShopVisibility = PopupQueue.Visibility.kHide;
			p.ResourceDisplayVisibility = PopupQueue.Visibility.kHide;
			p.XpBarVisibility = GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu ? PopupQueue.Visibility.kShow : PopupQueue.Visibility.kHide;
			p.Callback = (() => { });
			p.AddBackgroundPlane = true;
			p.lastSeenLevel = lastSeenLevel;
			// The new snapshot is taken after the old one is handed over, e.g. level 7 at 25%
			// progress stores 7.25.
			lastSeenLevel = GlobalGameObjects.PlayerStats.Level + GlobalGameObjects.PlayerStats.GetLevelProgress ();
			PopupQueue.CreatePopup<PopupExperience>(p);
		}
	}

	public void SetXpBoost(bool active)
	{
		bubbleAnimation.boostBubbles.SetActive (active);
		bubbleAnimation.bubbleFront.localPosition = new Vector3 (0f, 0f, active ? -0.05f : -0.2f);
		xpBoostCooldownDisplay.gameObject.SetActive(active);
	}

	void Start()
	{
		Init();
	}
	
	void OnAdsVisibilityChanged()
	{
		if (mMoveAction != null)
		{
			StopCoroutine(mMoveAction);
			mMoveAction = null;
		}

		transform.position = GetTargetPosition(mIsOutOfScreen);
	}

	/// <summary>
	/// Each change bumps the wiggle timer. A level-up with the bubble present pins the bar at 1.0
	/// until the animation releases it, so the bar does not jump straight to the new level's
	/// smaller value.
	/// </summary>
	public void OnExperienceChanged(bool levelUp = false)
	{
		BubbleWiggle();

		if (bubbleAnimation != null && levelUp)
			mBlockProgressbar = true;	//still loading from animation (value jump to increase bug)
		
		if (mBlockProgressbar)
			mProgressBar.SetValue(1.0f);
		else
			mProgressBar.SetValue(GlobalGameObjects.PlayerStats.GetLevelProgress());
	}

	public void TriggerLevelUpAnimation()
	{
		bubbleAnimation.SetTrigger("LevelUp");
		DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3("LevelUp", Camera.main.transform.position);
	}

	public void SetProgressBarValue(float value)
	{
		mProgressBar.SetValue(value);
	}

	public void UpdateLevelText()
	{
		mLevelText.Text = GlobalGameObjects.PlayerStats.Level.ToString();
	}
	
	public void ReleaseProgressbar()
	{
		mBlockProgressbar = false;
	}

	void BubbleWiggle()
	{
		// Adds 0.66 per change, capped at 2: three quick changes give 1.98 and a fourth gives 2.0.
		mCollectedTimer += 0.66f;
		mCollectedTimer = Mathf.Min(mCollectedTimer, 2.0f);
	}

	public Vector3 GetBubblePosition()
	{
		return bubbleAnimation != null ?bubbleAnimation.transform.position : Constant.Vector3.zero;
	}

	public Vector3 GetBubbleSize()
	{
		return mBubbleSize;
	}

	public Vector3 GetCompleteSize()
	{
		return new Vector3(ExperienceBarWidth + mBubbleSize.x, mBubbleSize.y, mBubbleSize.z);
	}
	
	void Update()
	{
		if (bubbleAnimation != null)
		{
			// Uses unscaled real time and stops at -0.01, so the timer settles just below zero.
			mCollectedTimer = Mathf.Max(mCollectedTimer - RealTimesystem.RealDeltaTime, -0.01f);
			bubbleAnimation.SetFloat("CollectedTimer", mCollectedTimer);
		}
	}

	/// <summary>
	/// A hide starts the slide only on the 0→1 transition; a show slides back only on 1→0, and
	/// extra shows clamp at 0. For example, hide, hide, show leaves the display hidden with a count
	/// of 1, and the second show brings it back.
	/// </summary>
	public void MoveOutOfScreen(bool outOfScreen)
	{
		// Ensures the bubble size exists before any target is computed.
		Init();

		if (outOfScreen)
		{
			if (mHideCounter == 0)
			{
				if (mMoveAction != null)
					StopCoroutine(mMoveAction);
				
				mMoveAction = MoveCoroutine(outOfScreen);
				StartCoroutine(mMoveAction);
			}
			++mHideCounter;
		}
		else
		{
			if (mHideCounter == 1)
			{
				if (mMoveAction != null)
					StopCoroutine(mMoveAction);
				
				mMoveAction = MoveCoroutine(outOfScreen);
				StartCoroutine(mMoveAction);
			}
			mHideCounter = Mathf.Max(mHideCounter - 1, 0);
		}

	}

	/// <summary>
	/// Both targets keep x centred. Hidden y lies above the ad-free top edge by half the bubble
	/// height plus 0.0875; shown y lies below the current top edge by the same amount. For example,
	/// with a top of 5 and a bubble height of 0.6: 5 − 0.3 − 0.0875 = 4.6125.
	/// </summary>
	public Vector3 GetTargetPosition(bool isOutOfScreen)
	{
		float padding = 0.0875f;
		Vector3 left = ScreenHelper.GetScreenLowerLeftCorner();
		Vector3 upper = ScreenHelper.GetScreenUpperRightCorner();
		Vector3 upperWithoutAds = ScreenHelper.GetScreenUpperRightCornerWithoutAds();

		if (isOutOfScreen)
		{
			return new Vector3((left.x + upper.x) * 0.5f, upperWithoutAds.y + mBubbleSize.y * 0.5f + padding, -0.75f);
		}
		else
		{
			return new Vector3((left.x + upper.x) * 0.5f, upper.y - mBubbleSize.y * 0.5f - padding, -0.75f);
		}
	}
	


	/// <summary>
	/// Records the new state immediately, then tweens for 0.25 s of real time with an elastic-out
	/// curve. Only time is clamped, so LerpUnclamped lets the position overshoot. It ends by
	/// snapping to the target and clears the handle one frame later.
	/// </summary>
	private System.Collections.IEnumerator MoveCoroutine(bool outOfScreen)
	{
		float timer = 0.0f;
		float duration = 0.25f;
		Vector3 currentPos = transform.position;
		mIsOutOfScreen = outOfScreen;
		Vector3 target = GetTargetPosition(mIsOutOfScreen);
		while (timer < duration)
		{
			timer += RealTimesystem.RealDeltaTime;
			transform.position = Vector3.LerpUnclamped(currentPos,
			                                           target,
			                                           TweenValue.CalculateProgress(Mathf.Clamp01(timer/duration), Tween.TweenType.kTweenElasticOut));
			yield return new WaitForEndOfFrame();
		}
		transform.position = target;

		yield return null;

		mMoveAction = null;
	}

	#region ISavegameSerializeable implementation
	public void OnLoad(System.Collections.Generic.List<System.Type> attributes)
	{
	}
	#endregion
}
