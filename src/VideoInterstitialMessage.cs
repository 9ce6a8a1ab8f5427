/*
 * Shows a 10-second countdown banner ahead of an interstitial, with a draining progress bar as its
 * background and a skip button offering a one-gem payment. UpdateMessage runs fade-in, countdown
 * and fade-out in sequence, then calls RemoveObject. RemoveObject either fires OnMessageSkipped or
 * asks the interstitial manager to show an interstitial, depending on mSkipped. The countdown and
 * a skip share timeActive: a skip sets it to zero, which ends the countdown.
 */
using System.Collections;
using UnityEngine;
using galrerel;

public class VideoInterstitialMessage : IMessageType
{
	public delegate void MessageSkipped();
	public MessageSkipped OnMessageSkipped;

	public const int GEMS_TO_SKIP_INTERSTITIAL = 1;
	private const float TIME_TO_SKIP = 10.0f;

	private GameObject mBackground;
	private GameObject mRoot;

	private CCText mText;
	private CCText mTextBackground;
	private CCText mTextShadow;

	/// <summary>
	/// mDisplayedTime is the whole second currently shown; the text is rebuilt only when the
	/// rounded time drops below it.
	/// </summary>
	private int mDisplayedTime;
	private ProgressBar mProgressbar;
	/// <summary>
	/// The result is used as a format string with one argument, and "{0:00}" pads seconds to two
	/// digits, so 7 becomes "07".
	/// </summary>
	private string countdownText = Language.GetStringWithParams("T_INTERSTITIAL_COUNTDOWN", "TIME", " 00:{0:00}");

	private bool mSkipped = false;

	protected static Vector2 SIZE
	{
		get
		{
			float availableHeight = Config.GetAvailableScreenHeight();

			float screenWidth = Screen.width;
			float modifiedScreenHeight = Screen.height * availableHeight;
			float cameraPercentage = (screenWidth / modifiedScreenHeight);
			float modifiedCameraScale = (GlobalGameObjects.UICamera.orthographicSize * 2.0f) * cameraPercentage;
			float screenScaledWidth = (modifiedCameraScale / ScreenData.densityScale) / availableHeight;
			float screenScaledHeight = 0.2f;

			return new Vector2(screenScaledWidth, screenScaledHeight);
		}
	}

	public override void Initialize()
	{
		// The countdown starts at 10 seconds. timeActive stays at 10 during the fade-in, and that
		// keeps the skip button inactive then.
		timeActive = TIME_TO_SKIP;
		mDisplayedTime = Mathf.RoundToInt(TIME_TO_SKIP);

		mRoot = new GameObject("MessageRoot");
		mRoot.transform.parent = transform;
		mRoot.transform.localPosition = Constant.Vector3.zero;

		mBackground = CreateBackground(SIZE, 0.15f);
		mBackground.transform.parent = mRoot.transform;
		mBackground.transform.localPosition = new Vector3(0.0f, 0.0f, 0.2f);

		GameObject textObj = CreateText(SIZE.y * 0.75f);
		textObj.transform.parent = mRoot.transform;

		GameObject button = CreateButton(SIZE.y * 1.4f);
		button.transform.parent = mRoot.transform;

		mText.mesh.RecalculateBounds();
		float widthText = mText.GetComponent<Renderer>().bounds.size.x;
		float widthBtn = button.GetComponent<Renderer>().bounds.size.x;
		float separation = 0.1f;

		// The scale is applied only afterwards, so the widths measured here are already local
		// units. Assume the left-anchored text starts at its x and the button is centred on its x.
		// With text width 2, button width 0.3 and gap 0.1, the text spans -0.8 to 1.2 and the
		// button -1.2 to -0.9, so the pair is centred.
		textObj.transform.localPosition = new Vector3((widthBtn - widthText + separation) * 0.5f, 0.01f, -0.05f);
		button.transform.localPosition = new Vector3(-(widthText + separation) * 0.5f, 0.0f, -0.05f);

		transform.localScale = Constant.Vector3.one * ScreenData.densityScale;
		transform.localScale *= Config.GetAvailableScreenHeight();

		SetMessagePosition();
		StartCoroutine(UpdateMessage());
	}

	protected GameObject CreateBackground(Vector2 size, float borderDistance)
	{
		// The progress bar is the background; UpdateCounter drives its value from 1 down to 0.
		mProgressbar = ProgressBar.Create(Constant.Vector3.zero, (Vector3)SIZE, PopupConfiguration.RewardBackground(), PopupConfiguration.RewardBackground(), 0.0f, 1.0f, 1.0f, PopupConfiguration.PopupBackgroundMaterial(), false, false);
		mProgressbar.SetLayer(LayerID.UI);

		return mProgressbar.gameObject;
	}

	protected GameObject CreateText(float height)
	{
		GameObject textRoot = new GameObject("TextRoot");
		textRoot.layer = LayerID.UI;

		GameObject main = new GameObject("Text");
		main.layer = LayerID.UI;
		main.transform.parent = textRoot.transform;

		mText = Helper.CreateText(main, PopupConfiguration.RewardTextMaterial(), string.Format(countdownText, mDisplayedTime));
		mText.Alignment = CCText.AlignmentMode.Left;
		mText.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
		mText.transform.localScale = Constant.Vector3.one * (height / mText.mesh.bounds.size.y);

		GameObject background = Helper.CreateTextBackground(mText.gameObject, GlobalGameObjects.PopupProvider.materialBackground);
		GameObject shadow = Helper.CreateTextShadow(mText.gameObject, GlobalGameObjects.PopupProvider.materialShadow, new Vector2(0.0f, -0.02f));
		shadow.transform.Translate(0.0f, 0.0f, 0.01f);

		mTextBackground = background.GetComponent<CCText>();
		mTextShadow = shadow.GetComponent<CCText>();

		return textRoot;
	}

	protected GameObject CreateButton(float height)
	{
		// The button is created under this object and then moved under mRoot by Initialize, so
		// pausing hides it too.
		GameObject closeButton = BasicButton.CreateButton("SkipButton", PopupConfiguration.ButtonIconCancel(), OnSkipButtonClicked, transform);
		closeButton.transform.localScale = Constant.Vector3.one * (height / closeButton.GetComponent<Renderer>().bounds.size.y);

		ButtonInputHandler handler = closeButton.GetComponent<ButtonInputHandler>();
		handler.ShouldBounce(false);

		return closeButton;
	}

	protected void SetMessagePosition()
	{
		float screenX = Screen.width * 0.5f;
		float availableHeight = Config.GetAvailableScreenHeight(true);
		float screenY = (Screen.height - Config.GetAdHeight(true)) * (0.8f - 0.1f * (1 - availableHeight));
		transform.position = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(screenX, screenY, 0.75f));
	}

	private void OnSkipButtonClicked()
	{
		// The popup is offered only while the countdown is strictly between 0 and 10 seconds, so
		// taps during fade-in or after time runs out are ignored. Confirming leads to
		// OnSkipConfirmed.
		if (timeActive < TIME_TO_SKIP && timeActive > 0)
		{
			PopupQueue.PopupYesNoPriceParameters parameters = new PopupQueue.PopupYesNoPriceParameters();
			parameters.Title = "T_POPUP_PAY_WITH_GEMS";
			parameters.Prices = new ShopItem.CurrencyPrices[] { new ShopItem.CurrencyPrices(Resource.Gem, GEMS_TO_SKIP_INTERSTITIAL) };
			parameters.CallbackConfirm = OnSkipConfirmed;
			parameters.ResourceDisplayVisibility = PopupQueue.Visibility.kShow;
			parameters.ShopVisibility = PopupQueue.Visibility.kHide;
			parameters.XpBarVisibility = PopupQueue.Visibility.kHide;
			PopupQueue.CreatePopup<PopupYesNoPrice>(parameters);

			GoogleAnalyticsHandler.LogView("SKIP_INTERSTITIAL_POPUP");
		}
	}

	private void OnSkipConfirmed()
	{

		// With enough gems, one gem is spent and the skip happens. Otherwise a gem popup opens,
		// and both its success and cancel paths return to OnSkipButtonClicked, which offers the
		// price again if the countdown still runs.
		if (GlobalGameObjects.ResourceManager.HasResource(Resource.Gem, GEMS_TO_SKIP_INTERSTITIAL))
		{
			GlobalGameObjects.ResourceManager.UseResource(Resource.Gem, GEMS_TO_SKIP_INTERSTITIAL, true);
			GoogleAnalyticsHandler.LogEvent("SPENT_RESOURCE_" + Resource.Gem.ToString().ToUpper(), "skip interstitial", 1);
			SkipInterstitial();
		}
		else
		{
			PopupQueue.PopupGemsParameters parameters = new PopupQueue.PopupGemsParameters();
			parameters.CallbackSuccess = OnSkipButtonClicked;
			parameters.CallbackCancel = OnSkipButtonClicked;
			parameters.ResourceDisplayVisibility = PopupQueue.Visibility.kOpen;
			parameters.AddBackgroundPlane = true;
			PopupQueue.CreatePopup<PopupGems>(parameters);
		}
	}

	private void SkipInterstitial()
	{
		// Zeroing timeActive ends UpdateCounter on its next check, but the fade-out still plays.
		// mSkipped switches RemoveObject to the skip callback.
		timeActive = 0;
		mSkipped = true;
	}

	private IEnumerator UpdateMessage()
	{
		float targetScale = transform.localScale.x;

		// The banner starts collapsed vertically and keeps its x and z scale.
		transform.localScale = new Vector3(targetScale, 0.0f, targetScale);

		yield return StartCoroutine(FadeIn(0.25f, targetScale));

		yield return StartCoroutine(UpdateCounter());

		yield return StartCoroutine(FadeOut(0.25f, targetScale));

		RemoveObject();
	}

	private IEnumerator FadeIn(float duration, float targetScale)
	{
		float t = 0.0f;
		while (t < 1.0f)
		{
			if (!mPaused)
			{
				// Dividing by duration normalises t to 0..1; at t = 0.5 the height is sin(π/4),
				// about 0.707 of full. Paused frames do not advance.
				t = Mathf.Min(t + RealTimesystem.RealDeltaTime / duration, 1.0f);
				transform.localScale = new Vector3(targetScale, Mathf.Sin(t * Mathf.PI * 0.5f) * targetScale, targetScale);
			}
			yield return null;
		}
	}

	private IEnumerator UpdateCounter()
	{
		while (timeActive > 0)
		{
			if (!mPaused)
			{
				timeActive = Mathf.Max(timeActive - RealTimesystem.RealDeltaTime, 0.0f);

				// The progress value is remaining time over 10, so 6.4 seconds left gives 0.64,
				// shown as 6.
				mProgressbar.SetValue((float)timeActive / (float)TIME_TO_SKIP);

				int time = Mathf.RoundToInt(timeActive);

				// Rounding shows 10 until 9.5 seconds remain. The main, background and shadow
				// texts are all updated together so they stay identical.
				if (time < mDisplayedTime)
				{
					mDisplayedTime = time;

					string newText = string.Format(countdownText, mDisplayedTime);
					mText.Text = newText;
					mTextBackground.Text = newText;
					mTextShadow.Text = newText;
				}
			}
			yield return null;
		}
	}

	private IEnumerator FadeOut(float duration, float targetScale)
	{
		float t = 0.0f;
		while (t < 1.0f)
		{
			t = Mathf.Min(t + RealTimesystem.RealDeltaTime / duration, 1.0f);
			// The fade-out ignores mPaused, and cos takes the height from full to 0.
			transform.localScale = new Vector3(targetScale, Mathf.Cos(t * Mathf.PI * 0.5f) * targetScale, targetScale);
			yield return null;
		}
	}

	public void AbortMessage()
	{
		// Marking the message skipped makes removal fire the skip callback rather than showing an
		// interstitial.
		mSkipped = true;
		RemoveObject();
	}

	protected override void RemoveObject()
	{
		if (mSkipped)
		{
			if (OnMessageSkipped != null)
				OnMessageSkipped.Invoke();
		}
		else
		{
			GlobalGameObjects.InterstitialManager.ShowInterstitial();
		}
		base.RemoveObject();
	}

	#region implemented abstract members of IMessageType

	public override void PauseMessage()
	{
		base.PauseMessage();
		mRoot.SetActive(false);
	}

	public override void UnpauseMessage()
	{
		base.UnpauseMessage();
		mRoot.SetActive(true);
	}
	#endregion

	protected override void Update()
	{

	}

	/// <summary>
	/// Taps on the banner itself do nothing; skipping goes only through the button.
	/// </summary>
	protected override void OnTapped()
	{

	}
}
