/*
 * Shows a banner with a localized challenge-solved caption and the challenge's icon, and uses it
 * to carry the matching challenge balloon to a spot just under the cloud layer. Initialize builds
 * the banner under mRoot, registers with the save game manager and starts UpdateMessage.
 * UpdateMessage flies the balloon in over 0.5 seconds while the background unfolds, then holds it
 * for 2 seconds. FadeOut then destroys the balloon, folds the background away and calls
 * RemoveObject, which unregisters the observer. mUpdateAction is non-null only while UpdateMessage
 * runs, and OnTapped and PreSaveGame act only then.
 */
using UnityEngine;
using System.Collections;

public class QuestSolvedMessage : IMessageType, ISaveGameObserver
{
	public Challenge challenge;

	private GameObject mRoot = null;
	private ChallengeBalloon mChallengeBalloon = null;
	private GameObject mBackground = null;
	private GameObject mText = null;
	private GameObject mIcon = null;
	private IEnumerator mUpdateAction = null;

	/// <summary>
	/// Width comes from the UI camera's orthographic width and is divided by density and available
	/// height, because Initialize multiplies mRoot's scale by those factors. Example: a 1080x1920
	/// screen with available height 1, orthographic size 5 and density 1 gives 10 * 0.5625 = 5.625.
	/// The height is fixed at 0.3.
	/// </summary>
	protected static Vector2 SIZE
	{
		get
		{
			float availableHeight = Config.GetAvailableScreenHeight(true);

			float screenWidth = Screen.width;
			float modifiedScreenHeight = Screen.height * availableHeight;
			float cameraPercentage = (screenWidth / modifiedScreenHeight);
			float modifiedCameraScale = (GlobalGameObjects.UICamera.orthographicSize * 2.0f) * cameraPercentage;
			float screenScaledWidth = (modifiedCameraScale / ScreenData.densityScale) / availableHeight;
			float screenScaledHeight = 0.3f;

			return new Vector2(screenScaledWidth, screenScaledHeight);
		}
	}

	public override void Initialize()
	{
		// RemoveObject undoes this registration, which is what lets PreSaveGame react to the app
		// entering the background.
		SaveGameManager saveGameManager = GlobalGameObjects.SaveGameManager;
		if (saveGameManager != null)
		{
			GlobalGameObjects.SaveGameManager.AddObserver(this);
		}

		// The balloon is looked up by the challenge's runtime type name, the same key
		// DestroyBalloon uses later. UpdateMessage subscribes to it without a null check.
		mChallengeBalloon = GlobalGameObjects.ChallengeController.GetBalloon<ChallengeBalloon>(challenge.GetType().ToString());

		mRoot = new GameObject("MessageRoot");
		mRoot.transform.parent = this.transform;

		mBackground = CreateBackground(new Vector2(SIZE.x, SIZE.y), 0.2f);
		mBackground.transform.parent = mRoot.transform;
		mBackground.transform.localPosition = Constant.Vector3.zero;

		Vector3 textSize;
		// textSize is measured inside CreateText, before mRoot is scaled below, and later becomes
		// the collider size.
		mText = CreateText(0.19f, out textSize);
		mText.transform.parent = mBackground.transform;
		mIcon = CreateIcon(0.25f);
		mIcon.transform.parent = mBackground.transform;

		mRoot.transform.localScale = Constant.Vector3.one * ScreenData.densityScale;
		mRoot.transform.localScale *= Config.GetAvailableScreenHeight();

		this.SetMessagePosition();

		float separationDistance = 0.06f;
		// Widths come from world bounds after scaling, so the offsets below divide by mRoot's x
		// scale to return to background-local units.
		float iconWidth = mIcon.GetComponent<Renderer>().bounds.size.x;
		float textWidth = mText.transform.FindChild("Main").GetComponent<Renderer>().bounds.size.x;

		// The text moves right by half the icon plus half the gap, and the icon moves left by half
		// the text plus half the gap. Example with icon 0.25, text 1.0 and root scale 1: the text
		// centre at 0.155 spans -0.345 to 0.655, and the icon centre at -0.53 spans -0.655 to
		// -0.405. That leaves a 0.06 gap and a span symmetric about zero.
		mText.transform.localPosition = new Vector3((iconWidth * 0.5f + separationDistance * 0.5f) / mRoot.transform.localScale.x, 0.01f, -0.1f);
		mIcon.transform.localPosition = new Vector3((-textWidth * 0.5f - separationDistance * 0.5f) / mRoot.transform.localScale.x, 0.0f, -0.1f);

		// Passing true also reaches inactive children. The objects created above get no layer one
		// by one, so the whole tree is moved to the UI layer here.
		int layer = LayerID.UI;
		Transform[] transformArray = mRoot.GetComponentsInChildren<Transform>(true);
		foreach (Transform transform in transformArray)
		{
			transform.gameObject.layer = layer;
		}

		mRoot.AddComponent<ModularInputHandler>();

		ButtonInputHandler handler = mRoot.AddComponent<ButtonInputHandler>();
		handler.ShouldBounce(false);
		handler.UseHitAction(true);
		handler.OnInputEnd += OnTapped;

		textSize /= mRoot.transform.localScale.x;
		BoxCollider collider = mRoot.AddComponent<BoxCollider>();
		// The collider is 5% larger than the caption and 0.1 deep, so only the caption area takes
		// taps, not the whole background.
		collider.size = new Vector3(textSize.x * 1.05f, textSize.y * 1.05f, 0.1f);

		// The enumerator is kept so OnTapped and PreSaveGame can stop this exact coroutine.
		mUpdateAction = UpdateMessage();
		StartCoroutine(mUpdateAction);
	}

	protected void SetMessagePosition()
	{
		float screenX = Screen.width * 0.5f;
		float availableHeight = Config.GetAvailableScreenHeight(true);
		// The height is a fraction of the screen above the ad area: 0.8 when available height is 1
		// and 0.79 when it is 0.9. The point is taken 0.75 in front of the UI camera.
		float screenY = (Screen.height - Config.GetAdHeight(true)) * (0.8f - 0.1f * (1 - availableHeight));
		this.transform.position = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(screenX, screenY, 0.75f));
	}

	protected GameObject CreateBackground(Vector2 size, float borderDistance)
	{
		GameObject root = new GameObject("Background");
		StretchBox stretchBox = new StretchBox(size.x, size.y, borderDistance, PopupConfiguration.RewardBackground(), PopupConfiguration.PopupBackgroundMaterial(), false);
		stretchBox.gameObject.transform.parent = root.transform;
		stretchBox.gameObject.transform.localPosition = new Vector3(-size.x * 0.5f, -size.y * 0.5f, 0.0f);

		return root;
	}

	protected GameObject CreateText(float height, out Vector3 textSize)
	{
		float textShadowDepth = 0.02f;
		GameObject root = new GameObject("Text");
		GameObject text = new GameObject("Main");

		CCText ccText = text.AddComponent<CCText>();
		LocalizedCCText localizedCCText = text.AddComponent<LocalizedCCText>();
		ccText.transform.parent = root.transform;

		ccText.Text = galrerel.Language.Get("T_CHALLENGE_SOLVED");
		ccText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		ccText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		ccText.Alignment = CCText.AlignmentMode.Center;
		BitmapManager.SetupMaterial(ccText, PopupConfiguration.RewardTitleMaterial());
		ccText.Color = Constant.Color.white;
		ccText.mesh.RecalculateBounds();
		// Bounds are recalculated just before this, so the caption ends up exactly height (0.19)
		// units tall. textSize is read before the background and shadow copies are added.
		ccText.transform.localScale = Constant.Vector3.one * (height / ccText.mesh.bounds.size.y);
		ccText.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -0.05f);
		textSize = ccText.GetComponent<Renderer>().bounds.size;

		Helper.CreateTextBackground(ccText.gameObject, GlobalGameObjects.PopupProvider.materialBackground);
		GameObject shadow = Helper.CreateTextShadow(ccText.gameObject, GlobalGameObjects.PopupProvider.materialShadow, new Vector2(0.0f, -textShadowDepth));
		shadow.transform.Translate(0.0f, 0.0f, 0.01f);

		return root;
	}

	protected GameObject CreateIcon(float height)
	{
		ChallengeController.ChallengeIcon originalIcon = challenge.GetChallengeIcon();
		ChallengeController.ChallengeIcon challengeIcon = new ChallengeController.ChallengeIcon()
		{
			Icon = originalIcon.Icon,
			OverlayColor = originalIcon.OverlayColor,
			OverlayIcon = originalIcon.OverlayIcon
		};
		GameObject root = new GameObject("Icon");

		SpriteRenderer iconRenderer = root.AddComponent<SpriteRenderer>();
		iconRenderer.sprite = challengeIcon.Icon;

		// Check if we have an overlay
		if (challengeIcon.OverlayIcon != null)
		{
			GameObject overlay = new GameObject("Overlay");
			overlay.transform.parent = root.transform;
			overlay.transform.localPosition = new Vector3(0.0f, 0.0f, -0.125f);

			SpriteRenderer overlayRenderer = overlay.AddComponent<SpriteRenderer>();
			overlayRenderer.sprite = challengeIcon.OverlayIcon;
			overlayRenderer.color = challengeIcon.OverlayColor;
		}

		// Scale is set from the base sprite alone, so the icon is 0.25 units tall and the overlay
		// child scales with it.
		root.transform.localScale = Constant.Vector3.one * (height / iconRenderer.bounds.size.y);

		return root;
	}

	private void OnBalloonTapped()
	{
		// Tapping the balloon destroys it early and drops the reference. The animation loops check
		// for null and keep running the banner without it.
		GlobalGameObjects.ChallengeController.DestroyBalloon(challenge.GetType().ToString(), true);
		mChallengeBalloon.OnBalloonTapped -= OnBalloonTapped;
		mChallengeBalloon = null;
	}

	private IEnumerator UpdateMessage()
	{
		mChallengeBalloon.OnBalloonTapped += OnBalloonTapped;
		// UnscaledTime keeps the balloon's animator running when Time.timeScale is zero, matching
		// the real-time steps below.
		mChallengeBalloon.GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;
		mChallengeBalloon.GetComponent<SaveGameObjectPool>().save = false;

		ShadowMeshGenerator balloonShadow = mChallengeBalloon.GetComponent<ShadowMeshGenerator>();

		Vector3 start = mChallengeBalloon.transform.position;

		float t = 0.0f;
		float duration = 0.5f;

		while (t < duration)
		{
			if (!mPaused)
			{
				// t is clamped so the last frame lands exactly at percentage 1, and paused frames
				// do not advance t. The target is recomputed every frame.
				t = Mathf.Min(t + RealTimesystem.RealDeltaTime, duration);
				float percentage = t / duration;

				if (mChallengeBalloon != null)
				{
					Vector3 target = GetBalloonTargetPosition();
					mChallengeBalloon.transform.position = Vector3.Lerp(start, target, percentage);
				}

				// Background height follows sin(p·π/2), easing from 0 to 1; at p = 0.5 it is about
				// 0.707.
				mBackground.transform.localScale = new Vector3(1.0f, Mathf.Sin(percentage * Mathf.PI * 0.5f), 1.0f);

				if (balloonShadow != null)
				{
					balloonShadow.SetDirty();
				}
			}

			yield return null;
		}

		t = 0.0f;
		duration = 2.0f;

		while (t < duration)
		{
			if (!mPaused)
			{
				t = t + RealTimesystem.RealDeltaTime;

				if (mChallengeBalloon != null)
				{
					mChallengeBalloon.transform.position = GetBalloonTargetPosition();
				}

				if (balloonShadow != null)
				{
					balloonShadow.SetDirty();
				}
			}

			yield return null;
		}

		if (mChallengeBalloon != null)
		{
			mChallengeBalloon.transform.position = GetBalloonTargetPosition();
		}

		// mUpdateAction is cleared before FadeOut starts, so a tap or a background save during the
		// fade does nothing.
		mUpdateAction = null;
		StartCoroutine(FadeOut());
	}

	private IEnumerator FadeOut()
	{
		if (mChallengeBalloon != null)
		{
			mChallengeBalloon.OnBalloonTapped -= OnBalloonTapped;
		}
		GlobalGameObjects.ChallengeController.DestroyBalloon(challenge.GetType().ToString(), true);

		float t = 0.0f;
		float duration = 0.3f;

		while (t < duration)
		{
			// The fade ignores mPaused. Height is 1 + sin(π + p·π/2) = 1 − sin(p·π/2), which falls
			// from 1 to exactly 0.
			t = Mathf.Min(t + RealTimesystem.RealDeltaTime, duration);
			float percentage = t / duration;

			mBackground.transform.localScale = new Vector3(1.0f, 1.0f + Mathf.Sin(Mathf.PI + percentage * Mathf.PI * 0.5f), 1.0f);

			yield return null;
		}

		RemoveObject();
	}

	private Vector3 GetBalloonTargetPosition()
	{
		// x comes from the bottom centre of the main camera's screen. z is set from the world's
		// minimum y, and y to 0.15 below the cloud layer height at that z.
		Vector3 screenPos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, 0.0f, 0.0f));
		screenPos.z = GlobalGameObjects.WorldConstraints.worldMin.y;
		screenPos.y = GlobalGameObjects.WorldConstraints.GetCloudLayerHeight(screenPos.z) - 0.15f;

		return screenPos;
	}

	protected override void OnTapped()
	{
		if (mUpdateAction != null)
		{
			StopCoroutine(mUpdateAction);
			mUpdateAction = null;
			StartCoroutine(FadeOut());
		}
	}

	protected override void RemoveObject()
	{
		SaveGameManager saveGameManager = GlobalGameObjects.SaveGameManager;
		if (saveGameManager != null)
		{
			GlobalGameObjects.SaveGameManager.RemoveObserver(this);
		}

		base.RemoveObject();
	}

	#region ISaveGameObserver implementation
	public void PreSaveGame(SaveGameManager.SaveEventType saveType)
	{
		// Only while the main animation still runs does this grant the balloon's rewards at once
		// and remove the message without fading. By the time of the fade, FadeOut has already
		// destroyed the balloon.
		if (saveType == SaveGameManager.SaveEventType.kEnterBackground)
		{
			if (mUpdateAction != null)
			{
				StopCoroutine(mUpdateAction);
				mUpdateAction = null;

				if (mChallengeBalloon != null)
				{
					mChallengeBalloon.GrantRewardsInstantly();
				}

				RemoveObject();
			}
		}
	}
	#endregion

	#region implemented abstract members of IMessageType
	protected override void Update() { }

	public override void PauseMessage()
	{
		base.PauseMessage();
		// Hides the whole banner, while the animation loops freeze on mPaused.
		mRoot.SetActive(false);
	}

	public override void UnpauseMessage()
	{
		base.UnpauseMessage();
		mRoot.SetActive(true);
	}
	#endregion
}
