/*
 * Builds and runs the daily reward popup: a headline, a row of gems, an OK button beside a streak
 * bar, and an optional speech-bubble offer to double the reward through an interstitial. Create
 * stacks the blocks downward along one running offset, then sizes the background to the total
 * height. GetMessage, CreateSpinner and the tween methods drive the offer, whose open state lives
 * in mMessageOpened. Tapping OK or the gem display leads to ClosePopupWithMessage, which hides the
 * offer, flies the gems away, advances the streak and removes the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using galrerel;

public class PopupDailyReward : Popup {

	/// <summary>
	/// Filled by GetGemDisplay and emptied of live objects by AnimateGemsToResourceDisplay, which
	/// destroys each original gem.
	/// </summary>
	private List<GameObject> mGems;
	/// <summary>
	/// Set only by GetMessage, so PlayMessageAnimation needs the offer to exist; HideMessage
	/// touches it only while mMessageOpened is true.
	/// </summary>
	private TweenComponent messageTween;
	private GameObject mSpinner;
	private GameObject mPlayButton;
	private SpriteRenderer mMessageIconRenderer;
	/// <summary>
	/// Turns true only after OpenMessage has waited out the opening tween, so a close during the
	/// 0.5 s start delay or the 0.25 s opening finds it false.
	/// </summary>
	private bool mMessageOpened;
	/// <summary>
	/// Max is uniform and Min keeps only x and z, so tweening between them unfolds the message
	/// vertically; both stay zero unless Create computes them.
	/// </summary>
	private Vector3 mMaxMessageScale = Constant.Vector3.zero;
	private Vector3 mMinMessageScale = Constant.Vector3.zero;

	public PopupDailyReward(){}

	/// <summary>
	/// When the game is paused here, every wait and rotation in this class runs on real time so the
	/// popup keeps animating.
	/// </summary>
	public static Popup Create(PopupQueue.PopupDailyRewardParameters param) {
		if(param.ShouldPause) {
			StopTimeScale();
		}

		// The height set here only scales the headline; it is replaced by the stacked content
		// height at the end.
		Vector2 size = DEFAULT_SIZE;
		size.x *= 0.8f;
		size.y *= 0.8f;

		// The offer appears only if the reward is not already doubled, the ad module type is not
		// "dummy" and an ad is ready now.
		bool showDoubleDailyInterstitial = !param.doubledReward
			&& galrerel.InterstitialManager.Instance.GetModuleType("AdColonyDoubleDaily") != "dummy"
			&& GlobalGameObjects.InterstitialManager.IsDoubleDailyInterstitialReady();


		int layer = LayerID.UI;
		const float GAP = 0.08f;
		// Running distance below the root origin: each block sits under it, then the offset grows
		// by that block's height plus GAP.
		float currentOffset = GAP;
		const float OPACITY = 0.4f;

		GameObject root = new GameObject("PopupRoot");
		PopupDailyReward dailyRewardPopup = root.AddComponent<PopupDailyReward>();
		dailyRewardPopup.mPauseGame = param.ShouldPause;

		//headline
		float titleHeight;
		GameObject title = CreateHeadline(size, Language.Get("T_DAILY_REWARD"), out titleHeight);
		title.transform.parent = root.transform;
		// Worked example: titleHeight 0.2 puts the title centre at y = -0.08 - 0.1 = -0.18 and
		// moves the offset to 0.36.
		title.transform.localPosition = new Vector3(0.0f, -currentOffset - titleHeight*0.5f, -1.0f);
		currentOffset += titleHeight + GAP;

		GameObject gems = dailyRewardPopup.GetGemDisplay(param.gemAmount, size.x*0.8f, 0.3f);
		gems.transform.parent = root.transform;
		gems.transform.localPosition = new Vector3(0.0f, -currentOffset - 0.15f, -1.0f);
		// The gem display is 0.3 tall and centred 0.15 below the offset, while the offset advances
		// by 0.25 plus GAP.
		currentOffset += 0.25f + GAP;

		// The OK button and the streak counter share one row; the counter sits at the left and the
		// button 0.375 of the width right of centre.
		GameObject buttons = dailyRewardPopup.GetButtons(size, 0.2f, dailyRewardPopup.ClosePopup, false, 0.0f);
		buttons.transform.parent = root.transform;
		buttons.transform.localPosition = new Vector3(size.x*0.5f-size.x*0.5f, -currentOffset-FONT_SIZE_TEXT, -5.0f);

		//streak successfully x of X
		GameObject counter = dailyRewardPopup.GetCounterObject(param.maxDays,param.consecutiveDay, size.x*0.7f, FONT_SIZE_TEXT);
		counter.transform.parent = root.transform;
		counter.transform.localPosition = new Vector3(size.x*0.075f-size.x*0.5f, -currentOffset-FONT_SIZE_TEXT, -5.0f);

		currentOffset += 0.25f + GAP;
		// The background's origin is its lower-left corner, so it is moved left by half the width
		// and down by the full stacked height.
		GameObject background = dailyRewardPopup.CreateBackground(new Vector2(size.x, currentOffset), OPACITY);
		background.transform.parent = root.transform;
		background.transform.localPosition = new Vector3(-size.x*0.5f, -currentOffset, 0.0f);

		size.y = currentOffset;
		Popup.PlaceInMidOfScreen(root, true);
		// After centring, the popup is raised by two thirds of its height when the offer shows,
		// otherwise by half, leaving room beneath; a 1.0 high popup moves up 0.667 or 0.5.
		root.transform.position = root.transform.position + Constant.Vector3.up * currentOffset * (showDoubleDailyInterstitial ? 2.0f/3.0f : 0.5f);

		if(showDoubleDailyInterstitial) {
			GameObject message = dailyRewardPopup.GetMessage();
			message.transform.parent = root.transform;

			float availableScreenHeightTop = 0.5f * Config.GetAvailableScreenHeight(true);
			// Measured while the message still has scale one, so the icon's bounds are real; at
			// the max scale the icon spans half the available screen height. This must precede the
			// zero scale set below.
			dailyRewardPopup.mMaxMessageScale = Constant.Vector3.one * (availableScreenHeightTop / dailyRewardPopup.mMessageIconRenderer.bounds.size.y);
			dailyRewardPopup.mMinMessageScale = new Vector3(1.0f, 0.0f, 1.0f) * (availableScreenHeightTop / dailyRewardPopup.mMessageIconRenderer.bounds.size.y);

			// Halfway between the background's bottom edge and the screen's lower edge.
			message.transform.position = new Vector3(root.transform.position.x,
				(background.transform.position.y + ScreenHelper.GetScreenLowerLeftCorner(true).y) * 0.5f,
				0f);
			// Starts invisible; the OpenMessage coroutine started in GetMessage grows it after its
			// delay.
			message.transform.localScale = Constant.Vector3.zero;
		}

		// Applies only to objects that exist now; anything created later keeps its own layer.
		foreach(Transform child in root.GetComponentsInChildren<Transform>()) {
			child.gameObject.layer = layer;
		}

		GoogleAnalyticsHandler.LogView("DAILY_REWARD_POPUP");

		return dailyRewardPopup;
	}

	/// <summary>
	/// If no further ad is ready after showing one, the double button is disabled and greyed, and
	/// the spinner is shown until HideMessage hides it.
	/// </summary>
	private void ShowInterstitial() {
		GlobalGameObjects.InterstitialManager.ShowDoubleDailyInterstitial();
		if(!GlobalGameObjects.InterstitialManager.IsDoubleDailyInterstitialReady()) {
			mPlayButton.GetComponent<BoxCollider>().enabled = false;

			// A new material copied from the shared one, so the desaturation affects only this
			// button.
			Material newMat = new Material(GlobalGameObjects.PopupProvider.buttonMaterial);
			newMat.SetFloat(ShaderID.Saturation, 0.0f);
			mPlayButton.GetComponent<SpriteRenderer>().material = newMat;

			mSpinner.SetActive(true);
		}
	}

	/// <summary>
	/// Opening uses elastic easing from the flat to the full scale; closing runs linearly back to
	/// flat.
	/// </summary>
	public void PlayMessageAnimation(float time, bool open) {
		if(open) {
			StartCoroutine(messageTween.Run(
				new Tween[] {
					new TweenValueScale(messageTween.gameObject.transform, mMinMessageScale, mMaxMessageScale, time, Tween.TweenType.kTweenElasticOut),
				}));
		} else {
			StartCoroutine(messageTween.Run(
				new Tween[] {
					new TweenValueScale(
						messageTween.gameObject.transform,
						mMaxMessageScale,
						mMinMessageScale,
						time,
						Tween.TweenType.kTweenLinear),
				}));
		}
	}
	/// <summary>
	/// The optional delay and the final wait use real seconds, and the open flag changes only after
	/// the whole duration.
	/// </summary>
	private IEnumerator OpenMessage(float time, bool open, float invoke = 0.0f) {
		if(invoke > 0.0f) {
			yield return StartCoroutine(Helper.WaitForRealSeconds(invoke));
		}
		PlayMessageAnimation(time, open);
		yield return StartCoroutine(Helper.WaitForRealSeconds(time));
		mMessageOpened = open;
	}

	private GameObject GetMessage() {
		GameObject message = new GameObject("Message");
		messageTween = message.AddComponent<TweenComponent>();
		messageTween.destroyOnFinish = false;

		float screenHeightPercentage = Config.GetAvailableScreenHeight(true);
		float screenWidth = Screen.width;
		float screenHeight = Screen.height * screenHeightPercentage;
		// Width derived from the camera's visible height times the aspect of the available area,
		// divided by the density scale and the height fraction; the background is twice this wide
		// and shifted left by it, so it is centred.
		Vector2 size = new Vector2(GlobalGameObjects.UICamera.orthographicSize * 2.0f * (screenWidth/screenHeight) / ScreenData.densityScale / screenHeightPercentage, 0.15f);
		StretchBox backgroundStretchBox = new StretchBox(size.x*2, size.y, Popup.FONT_SIZE_TEXT, PopupConfiguration.RewardBackground(), PopupConfiguration.PopupBackgroundMaterial(), false);
		backgroundStretchBox.gameObject.transform.parent = message.transform;
		backgroundStretchBox.gameObject.transform.localPosition = new Vector3(-size.x, -0.5f*size.y, -1.0f);

		GameObject headerIcon = new GameObject("Icon");
		headerIcon.transform.parent = message.transform;
		headerIcon.transform.localScale = Constant.Vector3.one*0.25f;
		headerIcon.transform.localPosition = new Vector3(0f,0,-1.1f);
		mMessageIconRenderer = headerIcon.AddComponent<SpriteRenderer>();
		mMessageIconRenderer.sprite = PopupConfiguration.DailyRewardDoubleIcon();

		GameObject speechBubble = new GameObject("SpeechBubble");
		speechBubble.transform.parent = headerIcon.transform;
		StretchBox speechBubbleStretchbox = new StretchBox(Popup.DEFAULT_SIZE.x*0.8f, 2.25f*size.y, 0.365f, PopupConfiguration.SpeechbubbleStretchbox(), PopupConfiguration.PopupBackgroundMaterial(), false);
		speechBubbleStretchbox.gameObject.transform.parent = speechBubble.transform;
		speechBubbleStretchbox.gameObject.transform.localPosition = Constant.Vector3.zero;
		float width = PopupConfiguration.SpeechbubbleStretchbox().textureRect.width;
		float height = PopupConfiguration.SpeechbubbleStretchbox().textureRect.height;
		// Grows with the speech bubble texture's width-to-height ratio.
		float triangleWidth = 0.12166667f * width / height;
		float marginLeft = (0.5f*mMessageIconRenderer.sprite.bounds.size.x)-triangleWidth*speechBubble.transform.localScale.x;
		speechBubble.transform.localPosition = new Vector3(marginLeft, -0.6f, 0.05f);

		GameObject buttonContainer = new GameObject("Button");
		buttonContainer.transform.parent = speechBubble.transform;
		mPlayButton = BasicButton.CreateButton("ButtonDoubleReward", PopupConfiguration.DailyRewardDoubleButton(), () => {
			ShowInterstitial();
		}, buttonContainer.transform, 12000f);
		mPlayButton.transform.parent = buttonContainer.transform;
		mPlayButton.transform.localScale = Constant.Vector3.one * 0.25f;
		mPlayButton.transform.localPosition = Constant.Vector3.zero;
		// Puts the button near the bubble's right edge, pulled in by 0.75 of the button's scaled
		// width.
		buttonContainer.transform.localPosition = new Vector3(speechBubbleStretchbox.width-0.75f*mPlayButton.GetComponent<SpriteRenderer>().sprite.bounds.size.x*mPlayButton.transform.localScale.x, 0.1975f, -1.15f);

		CreateSpinner(buttonContainer);

		GameObject textFieldContainer = new GameObject("Textbox");
		textFieldContainer.transform.parent = speechBubble.transform;
		// Room between the bubble's left edge and the button's left side; the text is fitted into
		// this width and centred in it, nudged right by 0.3 of the button width.
		float xSpace = (buttonContainer.transform.localPosition.x
			- speechBubbleStretchbox.gameObject.transform.localPosition.x
			- mPlayButton.GetComponent<SpriteRenderer>().sprite.bounds.size.x*mPlayButton.transform.localScale.x);
		textFieldContainer.transform.localPosition = new Vector3(
			0.5f*xSpace+0.3f*mPlayButton.GetComponent<SpriteRenderer>().sprite.bounds.size.x*mPlayButton.transform.localScale.x,
			buttonContainer.transform.localPosition.y,
			-1.15f);
		CCText textField = Helper.CreateText(textFieldContainer, GlobalGameObjects.PopupProvider.materialSpeechBubble, Language.Get("T_DOUBLE_REWARD"));
		FitTextBoxInSpace(textField, xSpace, speechBubbleStretchbox.height-0.15f, 1.0f);

		// Shifts the icon, and the bubble parented to it, left so icon and bubble are centred
		// together.
		headerIcon.transform.SetLocalX(-(0.5f*(speechBubbleStretchbox.width-triangleWidth)));
		// Opens after 0.5 s over 0.25 s, so mMessageOpened becomes true about 0.75 s after
		// creation.
		StartCoroutine(OpenMessage(0.25f, true, 0.5f));

		return message;
	}

	/// <summary>
	/// Created hidden; ShowInterstitial shows it and Update spins it.
	/// </summary>
	protected void CreateSpinner(GameObject root) {
		mSpinner = new GameObject("Spinner");
		mSpinner.layer = LayerID.UI;
		mSpinner.transform.parent = root.transform;
		mSpinner.transform.localPosition = new Vector3(0f, -0.005f, -0.3f);
		SpriteRenderer spriteRenderer = mSpinner.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = PopupConfiguration.DailyRewardDoubleSpinner();
		mSpinner.transform.localScale = Constant.Vector3.one * 0.175f;
		mSpinner.SetActive(false);
	}

	/// <summary>
	/// The OK button always starts ClosePopupWithMessage, the same path as ClosePopup.
	/// </summary>
	protected GameObject GetButtons(Vector2 popupSize, float height, Action callback, bool shouldPauseGame, float borderDistance) {
		GameObject buttonRoot = new GameObject("ButtonRoot");

		GameObject okButton = BasicButton.CreateButton("ButtonYes", PopupConfiguration.ButtonAccept(), () => {
			StartCoroutine(ClosePopupWithMessage());
		}, buttonRoot.transform, 12000f);

		okButton.transform.parent = buttonRoot.transform;

		// Scales the button so its rendered height equals height; a 0.5 tall sprite with height
		// 0.2 gets scale 0.4.
		okButton.transform.localScale = Constant.Vector3.one*height/okButton.GetComponent<Renderer>().bounds.size.y ;
		okButton.transform.localPosition = new Vector3(popupSize.x*0.375f, 0.0f, -1.0f);

		defaultInputHandler = okButton.GetComponent<InputHandler>();

		return buttonRoot;
	}

	private void Update() {
		if(mSpinner != null && mSpinner.activeSelf) {
			// Turns 180 degrees clockwise per real second, so it keeps spinning while time is
			// stopped.
			float angle = -180.0f * RealTimesystem.RealDeltaTime;
			mSpinner.transform.Rotate(Constant.Vector3.forward, angle);
		}
	}


	/// <summary>
	/// The whole display is a button: tapping it calls ClosePopup and collects the reward like OK.
	/// </summary>
	protected GameObject GetGemDisplay(int gems, float width, float height) {
		GameObject gemDisplay = new GameObject("GemDisplayCarrier");
		BoxCollider boxcollider = gemDisplay.AddComponent<BoxCollider>();
		boxcollider.size = new Vector2(width, height);
		ModularInputHandler inputhandler = gemDisplay.AddComponent<ModularInputHandler>();
		inputhandler.SetPriority(12000f);
		ButtonInputHandler handler = gemDisplay.AddComponent<ButtonInputHandler>();
		handler.OnInputEnd += this.ClosePopup;
		handler.ShouldBounce(false);

		StretchBox stretchBox = new StretchBox(width, height, 0.04f, PopupConfiguration.EnvironmentStretchboxBack(), PopupConfiguration.PopupBackgroundMaterial(), false);
		stretchBox.gameObject.transform.parent = gemDisplay.transform;
		stretchBox.gameObject.transform.localPosition = new Vector3(-width/2.0f,-height/2.0f, -0.1f);
		float borderOffset = 0.02f;
		StretchBox innerStretchbox = new StretchBox(width-borderOffset, height-borderOffset, 0.04f, PopupConfiguration.EnvironmentStretchboxBack(), PopupConfiguration.PopupBackgroundMaterial(), false);
		innerStretchbox.gameObject.transform.parent = gemDisplay.transform;
		// The inner box is smaller by borderOffset and shifted by half of it, leaving a 0.01 frame
		// on each side.
		innerStretchbox.gameObject.transform.localPosition = new Vector3(-width/2.0f+borderOffset/2.0f,-height/2.0f+borderOffset/2.0f, -0.15f);
		innerStretchbox.SetColor(new Color(224/255.0f, 242/255.0f, 1.0f));

		Sprite gemSprite = PopupConfiguration.RewardGem();
		Vector3 gemCenter = new Vector3(width/2.0f,height/2.0f, -0.1f);
		float horizontalOffset = 0.0f;
		float scale = 1.0f;
		// Three glow sprites stacked at the centre, each turned by its own Rotate coroutine at the
		// same rate.
		for(int i=0;i<3;i++) {
			GameObject glowCarrier = new GameObject("glowCarrier");
			glowCarrier.AddComponent<SpriteRenderer>().sprite = PopupConfiguration.RewardGlow();
			glowCarrier.transform.parent = stretchBox.gameObject.transform;
			glowCarrier.transform.localPosition = new Vector3(width/2.0f,height/2.0f,-0.5f);
			StartCoroutine(Rotate(glowCarrier));
		}

		mGems = new List<GameObject>();
		float increase = 0;
		// Gems alternate right and left of centre, the step being width times min(0.15, 1/gems);
		// for even counts the centre moves half a step right so the pairs straddle it.
		if(gems%2 == 0) {
			gemCenter.x += 0.5f*width*Mathf.Min(0.15f, 1.0f/gems);
			increase = 1f;
		}

		// Trace for 3 gems: gem 0 at centre, scale 1; gem 1 at -0.15 width, gem 2 at +0.15 width,
		// both at scale 0.85. For 2 gems, +0.075 and -0.075 width, both scale 1.
		for(int i=0;i<gems;i++) {
			GameObject gemObject = new GameObject("gem " + i);
			SpriteRenderer spriteRenderer = gemObject.AddComponent<SpriteRenderer>();
			spriteRenderer.sprite = gemSprite;
			gemObject.transform.parent = stretchBox.gameObject.transform;
			gemObject.transform.localPosition = gemCenter + new Vector3((i%2 == 0 ? 1 : -1)*horizontalOffset, 0.0f, -3f);
			// The fit factor is clamped to at most 1, so a gem never grows past its sprite size,
			// then shrinks by the current scale and 0.8.
			gemObject.transform.localScale = Mathf.Clamp01((Mathf.Min(width/spriteRenderer.bounds.size.x, height/spriteRenderer.bounds.size.y)))*scale*Constant.Vector3.one*0.8f;
			mGems.Add(gemObject);
			StartCoroutine(Helper.AnimateSinY(gemObject, i));

			GameObject gemShadow = new GameObject("gemShadow");
			gemShadow.transform.parent = gemObject.transform;
			gemShadow.transform.localPosition = new Vector3(0, -0.1f, Popup.FONT_SIZE_TEXT);
			gemShadow.transform.localScale = Constant.Vector3.one;
			SpriteRenderer shadowSpriteRenderer = gemShadow.AddComponent<SpriteRenderer>();
			shadowSpriteRenderer.sprite = gemSprite;
			// The shadow is the same sprite in 30 percent black, set 0.1 below the gem.
			shadowSpriteRenderer.color = new Color(0,0,0,0.3f);

			if(i%2 == 0) {
				horizontalOffset += width*Mathf.Min(0.15f, 1.0f/gems);
			}
			if(i%2 == increase) {
				scale -= 0.15f;
			}
		}

		return gemDisplay;
	}

	/// <summary>
	/// Runs until stopped: with duration 1 the angle is 50 degrees per real second, set absolutely
	/// each frame.
	/// </summary>
	private IEnumerator Rotate(GameObject go) {
		float duration = 1;
		float timer = 0;
		float angle = 0;
		float angularVelocity = 50f;

		while(true) {
			yield return new WaitForEndOfFrame();
			timer+= RealTimesystem.RealDeltaTime;
			angle = (timer / duration) * angularVelocity;
			go.transform.rotation = Quaternion.Euler(0f, 0f, angle);
		}
	}

	/// <summary>
	/// The fill width is the completed fraction of width less 2 percent; 3 of 5 days at width 1
	/// gives 0.588.
	/// </summary>
	protected GameObject GetCounterObject(int maxAmount, int currentAmount, float width, float height) {
		GameObject counter = new GameObject("counter carrier");

		StretchBox outerStretchbox = new StretchBox(width, height, 0.15f, PopupConfiguration.ChallengeRewardBackground(), PopupConfiguration.PopupBackgroundMaterial(), false);
		outerStretchbox.gameObject.transform.parent = counter.transform;
		outerStretchbox.gameObject.transform.localPosition = new Vector3(0.0f, -height/2.0f, 0.0f);

		const float BORDERSIZE = 0.02f;
		StretchBox innerStrechbox = new StretchBox(width*((float)currentAmount/(float)maxAmount)*(1-BORDERSIZE), height-BORDERSIZE, 0.00f, PopupConfiguration.ChallengeRewardBackground(), PopupConfiguration.PopupBackgroundMaterial(), false);
		innerStrechbox.gameObject.transform.parent = counter.transform;
		innerStrechbox.gameObject.transform.localPosition = new Vector3(width*BORDERSIZE/2.0f, -height/2.0f+BORDERSIZE/2.0f, -0.1f);
		innerStrechbox.SetColor(new Color(115/255.0f, 179/255.0f, 236/255.0f));
		// Each day number is centred in its slot at width*(i-0.5)/maxAmount; past days get two
		// outlined text layers, today a highlighted 1.6 times taller number, later days plain
		// text.
		for(int i = 1; i <= maxAmount; i++) {
			if(i < currentAmount) {
				float fieldWidth = width/maxAmount;
				float fieldHeight = height*1.2f;
				GameObject innerOutline = new GameObject("inner outline "+i);
				CCText innerFieldText = Helper.CreateText(innerOutline, PopupConfiguration.DailyRewardOutlineMaterialInner(), i.ToString());
				FitTextBoxInSpace(innerFieldText, fieldWidth, fieldHeight);
				innerOutline.transform.parent = outerStretchbox.gameObject.transform;
				innerOutline.transform.localPosition = new Vector3(width*(i-0.5f)/maxAmount, height*0.55f, -0.05f);
				GameObject outerOutline = new GameObject("outer outline "+i);
				CCText outerFieldText = Helper.CreateText(outerOutline, PopupConfiguration.DailyRewardOutlineMaterialOuter(), i.ToString());
				FitTextBoxInSpace(outerFieldText, fieldWidth, fieldHeight);
				outerOutline.transform.parent = outerStretchbox.gameObject.transform;
				outerOutline.transform.localPosition = new Vector3(width*(i-0.5f)/maxAmount, height*0.55f, -1f);
			}
			else if(i == currentAmount) {
				float fieldWidth = width/maxAmount;
				float fieldHeight = height*1.6f;
				GameObject innerOutline = new GameObject("inner outline "+i);
				CCText innerFieldText = Helper.CreateText(innerOutline, PopupConfiguration.DailyRewardHighlightedMaterial(), i.ToString());
				FitTextBoxInSpace(innerFieldText, fieldWidth, fieldHeight);
				innerOutline.transform.parent = outerStretchbox.gameObject.transform;
				innerOutline.transform.localPosition = new Vector3(width*(i-0.5f)/maxAmount, height*0.55f, -1f);
			}
			else {
				float fieldWidth = width/maxAmount;
				float fieldHeight = height*1.0f;
				GameObject innerOutline = new GameObject("inner outline "+i);
				CCText innerFieldText = Helper.CreateText(innerOutline, PopupConfiguration.DailyRewardLaterMaterial(), i.ToString());
				FitTextBoxInSpace(innerFieldText, fieldWidth, fieldHeight);
				innerOutline.transform.parent = outerStretchbox.gameObject.transform;
				innerOutline.transform.localPosition = new Vector3(width*(i-0.5f)/maxAmount, height*0.55f, -0.05f);
			}
		}

		return counter;
	}

	/// <summary>
	/// The spinner is hidden in every case; an offer still opening is left as it is.
	/// </summary>
	public void HideMessage(bool instant = false) {
		if(mSpinner != null) {
			mSpinner.SetActive(false);
		}
		if(mMessageOpened) {
			if(instant) {
				messageTween.transform.localScale = Constant.Vector3.zero;
				mMessageOpened = false;
			} else {
				StartCoroutine(OpenMessage(0.125f, false));
			}
		}
	}

	/// <summary>
	/// Waits for the offer to close first, then flies the gems, updates the streak and notifies
	/// listeners before coroutines stop and the popup is removed.
	/// </summary>
	private IEnumerator ClosePopupWithMessage() {
		if(mMessageOpened) {
			StartCoroutine(OpenMessage(0.125f, false));
			yield return StartCoroutine(Helper.WaitForRealSeconds(0.125f));
		}
		AnimateGemsToResourceDisplay();

		GlobalGameObjects.DailyRewardManager.UpdateConsecutiveDays();

		if(GlobalGameObjects.DialogSystem.onDailyRewardEnded != null) {
			GlobalGameObjects.DialogSystem.onDailyRewardEnded();
		}

		// Stops the gem bobbing, glow rotation and tween coroutines so none touch objects after
		// removal.
		StopAllCoroutines();

		GlobalGameObjects.InterstitialManager.AbortDoubleDailyInterstitial();

		Popup.RemovePopup(gameObject);
	}
	public override void ClosePopup() {
		StartCoroutine(ClosePopupWithMessage());
	}
	/// <summary>
	/// Removes the popup with no gem flight, streak update, listener call or interstitial abort.
	/// </summary>
	public void ClosePopupWithoutReward() {
		StopAllCoroutines();
		Popup.RemovePopup(gameObject);
	}

	/// <summary>
	/// Each gem is replaced by a copy at the same world position, scale and rotation that flies to
	/// the gem display, and the original is destroyed.
	/// </summary>
	private void AnimateGemsToResourceDisplay() {
		foreach(GameObject gemObject in mGems) {
			GameObject g = GameObject.Instantiate(gemObject) as GameObject;
			g.transform.position = gemObject.transform.position;
			g.transform.localScale = gemObject.transform.localScale;
			g.transform.rotation = gemObject.transform.rotation;
			FlyTowardsRessourceDisplay flyScript = g.AddComponent<FlyTowardsRessourceDisplay>();
			flyScript.isInHud = true;
			flyScript.resourceType = Resource.Gem;
			flyScript.Init(Resource.Gem);
			GameObject.Destroy(gemObject);
		}
	}

}
