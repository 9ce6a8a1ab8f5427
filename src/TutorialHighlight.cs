/*
 * Builds and drives one reusable pointer on the UI layer: an arrow sprite plus a stretchable text
 * box, placed under the TutorialDisplay. ShowHighlight lays out the arrow and box for a direction,
 * then starts two coroutines on the TutorialDisplay. One is a fade that scales the highlight
 * between 0 and 0.25 along an eased curve. The other is a follow loop that maps the target into
 * UI-camera space each frame and bobs the arrow. Hiding fades out and deactivates the object,
 * which ends the follow loop.
 */
using System;
using System.Collections;
using UnityEngine;

public class TutorialHighlight
{
	private const float HIGHLIGHT_SCALE = 0.25f;

	private TutorialDisplay mTutorialDisplay;

	private GameObject mHighlight;

	private GameObject mArrow;

	private GameObject mArrowRoot;

	private StretchBox mBackground;

	private CCText mText;

	/// <summary>
	/// Non-null while a fade runs, including while it waits out a pause. The coroutine clears it
	/// itself when it ends.
	/// </summary>
	private IEnumerator mFadeAction;

	private IEnumerator mFollowAction;

	/// <summary>
	/// 0 is fully hidden and 1 is fully shown. Successive fades share this value, so a fade-out
	/// that interrupts a fade-in continues from the same point.
	/// </summary>
	private float mFadeProgress;

	private bool mHideIfOutOfScreen;

	/// <summary>
	/// Set once a removing fade-out starts; it stops the off-screen hide and reshow from starting
	/// new fades.
	/// </summary>
	private bool mWillBeRemoved;

	private ModularInputHandler mInputHandler;

	private RedirectInputModule mRedirectModule;

	public TutorialHighlight(TutorialDisplay tutorialDisplay)
	{
		mTutorialDisplay = tutorialDisplay;
		int uiLayer = LayerID.UI;
		mHighlight = new GameObject("TutorialHighlight");
		mHighlight.layer = uiLayer;
		mHighlight.transform.parent = mTutorialDisplay.transform;
		mArrowRoot = new GameObject("ArrowRoot");
		mArrowRoot.layer = uiLayer;
		mArrowRoot.transform.parent = mHighlight.transform;
		mArrowRoot.transform.localPosition = new Vector3(0.04f, 0f, 0f);
		mArrow = new GameObject("Arrow");
		mArrow.layer = uiLayer;
		SpriteRenderer arrowRenderer = mArrow.AddComponent<SpriteRenderer>();
		arrowRenderer.sprite = mTutorialDisplay.arrowDown;
		mArrow.transform.parent = mArrowRoot.transform;
		mArrow.transform.localPosition = new Vector3(0f, arrowRenderer.bounds.extents.y, 0f);
		Vector2 backgroundSize = new Vector2(1.5f, 0.35f);
		mBackground = new StretchBox(backgroundSize.x, backgroundSize.y, 0.1f, mTutorialDisplay.highlightBackground, mTutorialDisplay.defaultMaterial, false);
		mBackground.gameObject.layer = uiLayer;
		mBackground.gameObject.transform.parent = mHighlight.transform;
		// This initial position centres the box above the arrow; ShowHighlight places it again on
		// every show.
		mBackground.gameObject.transform.localPosition = new Vector3((0f - backgroundSize.x) * 0.5f, arrowRenderer.bounds.size.y + 0.5f - backgroundSize.y * 0.5f, 0f);
		GameObject textObject = new GameObject("TutorialDisplay_Text");
		textObject.layer = uiLayer;
		textObject.transform.parent = mBackground.gameObject.transform;
		textObject.transform.localScale = Constant.Vector3.one * 0.415f;
		textObject.transform.localPosition = new Vector3(backgroundSize.x * 0.5f, backgroundSize.y * 0.5f, -0.005f);
		mText = Helper.CreateText(textObject, mTutorialDisplay.highlightTextMaterial, string.Empty);
		// The arrow gets a collider and input components; ShowHighlight points the redirect module
		// at each new target.
		mArrow.AddComponent<BoxCollider>();
		mInputHandler = mArrow.AddComponent<ModularInputHandler>();
		mRedirectModule = mArrow.AddComponent<RedirectInputModule>();
		mHighlight.transform.localScale = Constant.Vector3.one * HIGHLIGHT_SCALE;
	}

	public void ShowHighlight(GameObject target, string description, TutorialElementArrow.Direction direction = TutorialElementArrow.Direction.kDown, Vector3 objectOffset = default(Vector3), float height = 0.35f, bool hideIfOutOfScreen = false)
	{
		mText.Text = galrerel.Language.Get(description);
		mText.mesh.RecalculateBounds();
		// A null or empty description hides the box but still shows the arrow.
		mBackground.gameObject.SetActive(!string.IsNullOrEmpty(description));
		SpriteRenderer arrowRenderer = mArrow.GetComponent<SpriteRenderer>();
		// The box is sized from the text mesh bounds with 40% horizontal and 60% vertical padding,
		// times the text's 0.415 scale. For example, a 4 by 1 mesh gives about 2.32 by 0.66.
		Vector2 backgroundSize = new Vector2((mText.mesh.bounds.max.x - mText.mesh.bounds.min.x) * 1.4f * mText.transform.localScale.x, (mText.mesh.bounds.max.y - mText.mesh.bounds.min.y) * 1.6f * mText.transform.localScale.y);
		mBackground.SetSize(backgroundSize.x, backgroundSize.y);
		float angle = 0f;
		Vector3 backgroundOffset = Constant.Vector3.zero;
		mRedirectModule.SetTarget(target);
		// The scale is set to one for layout so that the world-space renderer bounds read below
		// are not shrunk by the 0.25 scale or by a fade in progress.
		mHighlight.transform.localScale = Constant.Vector3.one;
		// The text sits at half the box size, so the box origin is its lower-left corner, and an
		// offset of minus half the width centres it. The up-pointing cases also drop the box below
		// the arrow and shorten the follow distance by the arrow's height.
		switch (direction)
		{
		case TutorialElementArrow.Direction.kDown:
			angle = 0f;
			backgroundOffset = new Vector3((0f - backgroundSize.x) * 0.5f, 0f, 0f);
			arrowRenderer.sprite = mTutorialDisplay.arrowDown;
			break;
		case TutorialElementArrow.Direction.kUp:
			angle = 0f;
			arrowRenderer.sprite = mTutorialDisplay.arrowUp;
			backgroundOffset = new Vector3((0f - backgroundSize.x) * 0.5f, (0f - arrowRenderer.bounds.size.y) - backgroundSize.y - 0.4f, 0f);
			height -= arrowRenderer.bounds.size.y;
			break;
		case TutorialElementArrow.Direction.kDownLeft:
			// About 325 degrees, which tilts the down arrow 35 degrees clockwise so it points
			// down-left.
			angle = 5.67232f;
			arrowRenderer.sprite = mTutorialDisplay.arrowDown;
			break;
		case TutorialElementArrow.Direction.kDownRight:
			// 35 degrees counter-clockwise, so the arrow points down-right; the box shifts a full
			// width to the left.
			angle = 0.61086524f;
			arrowRenderer.sprite = mTutorialDisplay.arrowDown;
			backgroundOffset = new Vector3(0f - backgroundSize.x, 0f, 0f);
			break;
		case TutorialElementArrow.Direction.kUpRight:
			angle = 5.67232f;
			arrowRenderer.sprite = mTutorialDisplay.arrowUp;
			backgroundOffset = new Vector3((0f - backgroundSize.x) * 0.5f, (0f - arrowRenderer.bounds.size.y) - backgroundSize.y - 0.4f, 0f);
			height -= arrowRenderer.bounds.size.y;
			break;
		case TutorialElementArrow.Direction.kUpLeft:
			// 45 degrees counter-clockwise, which turns the up arrow toward the upper left.
			angle = 0.7853982f;
			arrowRenderer.sprite = mTutorialDisplay.arrowUp;
			backgroundOffset = new Vector3(backgroundSize.x * 0.5f, (0f - arrowRenderer.bounds.size.y) - backgroundSize.y - 0.4f, 0f);
			height -= arrowRenderer.bounds.size.y;
			break;
		case TutorialElementArrow.Direction.kRight:
			angle = 1.5707964f;
			arrowRenderer.sprite = mTutorialDisplay.arrowDown;
			break;
		}
		// angle is in radians; e.g. 1.5708 gives a 90 degree rotation for kRight.
		mArrowRoot.transform.localRotation = Quaternion.Euler(0f, 0f, angle * Mathf.Rad2Deg);
		// This is the arrow's local up after rotation, pointing from the target toward the box.
		// For example, kRight at 90 degrees gives (-1, 0), which puts the highlight to the left of
		// the target with the arrow pointing right.
		Vector3 arrowDirection = new Vector3(Mathf.Cos(angle + (float)Math.PI / 2f), Mathf.Sin(angle + (float)Math.PI / 2f), 0f);
		// The box sits 0.2 beyond the sprite's local height along that direction, plus the
		// per-direction offset and the caller's offset.
		mBackground.gameObject.transform.localPosition = arrowDirection.normalized * (arrowRenderer.sprite.bounds.size.y + 0.2f) + backgroundOffset + objectOffset;
		mHighlight.transform.localScale = Constant.Vector3.one * HIGHLIGHT_SCALE;
		mText.transform.localPosition = new Vector3(backgroundSize.x * 0.5f, backgroundSize.y * 0.5f, -0.005f);
		mHideIfOutOfScreen = hideIfOutOfScreen;
		mWillBeRemoved = false;
		// Chooses the camera the same way as the follow loop: by whether the target is on the UI
		// layer.
		Camera camera = (target.layer != LayerID.UI) ? Camera.main : GlobalGameObjects.UICamera;
		// If hideIfOutOfScreen is set and the target is off screen, the highlight is made active
		// at zero scale with no fade. The follow loop fades it in once the target is on screen and
		// the progress is 0.
		if (!mHideIfOutOfScreen || Helper.IsPointOnScreen(camera.WorldToScreenPoint(target.transform.position)))
		{
			if (mFadeAction != null)
			{
				mTutorialDisplay.StopCoroutine(mFadeAction);
			}
			mFadeAction = FadeHighlight(true);
			mTutorialDisplay.StartCoroutine(mFadeAction);
		}
		else
		{
			mHighlight.SetActive(true);
			mHighlight.transform.localScale = Constant.Vector3.zero;
		}
		DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("ArrowAppear", target.transform.position);
		// The follow point is the height along the arrow direction plus the object offset. For
		// example, kDown with height 0.35 places it 0.35 above the target.
		mFollowAction = HighlightFollowTarget(target.transform, arrowDirection.normalized * height + objectOffset);
		mTutorialDisplay.StartCoroutine(mFollowAction);
	}

	public void HideHighlight()
	{
		if (mFadeAction != null)
		{
			mTutorialDisplay.StopCoroutine(mFadeAction);
		}
		// Replaces any running fade; this fade-out ends by deactivating the highlight.
		mFadeAction = FadeHighlight(false);
		mTutorialDisplay.StartCoroutine(mFadeAction);
	}

	private void DisableHighlight()
	{
		// Used for off-screen targets: shrinks to zero but leaves the object active, so the follow
		// loop keeps running and can call EnableHighlight.
		if (!mWillBeRemoved)
		{
			if (mFadeAction != null)
			{
				mTutorialDisplay.StopCoroutine(mFadeAction);
			}
			mFadeAction = FadeHighlight(false, false);
			mTutorialDisplay.StartCoroutine(mFadeAction);
		}
	}

	private void EnableHighlight()
	{
		if (!mWillBeRemoved)
		{
			if (mFadeAction != null)
			{
				mTutorialDisplay.StopCoroutine(mFadeAction);
			}
			mFadeAction = FadeHighlight(true);
			mTutorialDisplay.StartCoroutine(mFadeAction);
		}
	}

	private IEnumerator FadeHighlight(bool fadeIn, bool removeOnFadeOut = true)
	{
		if (fadeIn)
		{
			mHighlight.SetActive(true);
		}
		else if (removeOnFadeOut)
		{
			mWillBeRemoved = true;
		}
		float duration = 0.35f;
		// The outer loop keeps re-running the inner one while TimeScaleHandler reports a pause, so
		// mFadeAction, and with it IsAvailable, stays busy until the pause ends.
		do
		{
			do
			{
				// Each frame moves the progress by the frame delta divided by 0.35, so a full fade
				// takes 0.35 seconds.
				mFadeProgress = Mathf.Clamp01((!fadeIn) ? (mFadeProgress - RealTimesystem.RealDeltaTime / duration) : (mFadeProgress + RealTimesystem.RealDeltaTime / duration));
				// Eased scale: sin(3π/2 + π·p)·0.5 + 0.5 maps progress 0, 0.5 and 1 to 0, 0.5 and
				// 1 times 0.25.
				mHighlight.transform.localScale = Constant.Vector3.one * HIGHLIGHT_SCALE * (Mathf.Sin(4.712389f + (float)Math.PI * mFadeProgress) * 0.5f + 0.5f);
				yield return null;
			}
			while (mFadeProgress > 0f && mFadeProgress < 1f);
		}
		while (TimeScaleHandler.IsPaused());
		// Only a removing fade-out deactivates the highlight; a fade-out from DisableHighlight
		// stays active at zero scale.
		if (!fadeIn && removeOnFadeOut)
		{
			mHighlight.SetActive(false);
		}
		mFadeAction = null;
	}

	private IEnumerator HighlightFollowTarget(Transform target, Vector3 offset)
	{
		Camera uiCamera = GlobalGameObjects.UICamera;
		Camera usedCamera = ((target.gameObject.layer == LayerID.UI) ? uiCamera : Camera.main);
		float timer = 0f;
		float posY = mArrow.transform.localPosition.y;
		Camera camera = (target.gameObject.layer != LayerID.UI) ? Camera.main : GlobalGameObjects.UICamera;
		// Runs until the highlight is deactivated or the target is destroyed; Unity's null check
		// also catches a destroyed Transform.
		while (mHighlight.activeSelf && target != null)
		{
			if (mHideIfOutOfScreen)
			{
				Vector3 targetScreenPosition = camera.WorldToScreenPoint(target.position);
				bool isOnScreen = Helper.IsPointOnScreen(targetScreenPosition);
				// Fades switch only at the fully shown or fully hidden ends, so a fade already
				// under way is not restarted every frame.
				if (!isOnScreen && mFadeProgress >= 1f)
				{
					DisableHighlight();
				}
				else if (isOnScreen && mFadeProgress <= 0f)
				{
					EnableHighlight();
				}
			}
			Vector3 screenPosition = usedCamera.WorldToScreenPoint(target.position + offset);
			// Projects the offset target into screen space with its own camera, then back into the
			// UI camera's world at depth 5.
			mHighlight.transform.position = uiCamera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, 5f));
			// Advancing by Time.deltaTime / 0.33 with sin(timer·π) bobs the arrow ±0.05 units
			// every 0.66 seconds of scaled time.
			timer += Time.deltaTime / 0.33f;
			Vector3 position = mArrow.transform.localPosition;
			position.y = posY + Mathf.Sin(timer * (float)Math.PI) * 0.05f;
			mArrow.transform.localPosition = position;
			yield return null;
		}
		// Puts the arrow back at its resting height and clears the field; once the fade field is
		// also cleared, the slot is free.
		Vector3 restPosition = mArrow.transform.localPosition;
		restPosition.y = posY;
		mArrow.transform.localPosition = restPosition;
		mFollowAction = null;
	}

	/// <summary>
	/// Both coroutines must have ended, so a highlight that is still fading out is never handed out
	/// again.
	/// </summary>
	public bool IsAvailable()
	{
		return mFadeAction == null && mFollowAction == null;
	}
}
