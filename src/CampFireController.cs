/*
 * Animates a campfire on top of the base fire controller. While the fire burns, the log shadows
 * wobble and the sparks follow the day controller's night check. When the fire is out, the log
 * light fades over half a second. Init hooks the activate and deactivate callbacks, and each one
 * starts a coroutine that scales the fire up or down over stateChangeDuration. mScaleAction keeps
 * at most one scaling coroutine running.
 */
using UnityEngine;

public class CampFireController : FireController {
	public SpriteRenderer			logLightRenderer;
	public GameObject				logShadows;
	public GameObject[]				sparks;

	private float					mAnimationTimer;
	protected Transform				mScalingHelper;
	private Vector3					mLogShadowOffset;
	private bool					mSparksActive;
	private System.Collections.IEnumerator	mScaleAction = null;

	override protected void Init () {
		base.Init();
		// ScaleFire writes to this helper, so it must be found before any activation callback
		// fires.
		mScalingHelper = transform.FindChild("Complete_Root/ScalingHelper");

		// The shadow's rest position is captured once, so the wobble is added to a fixed base
		// instead of piling up frame after frame.
		mLogShadowOffset = logShadows.transform.localPosition;

		activateFireCallback += OnFireActivated;
		deactivateFireCallback += OnFireDeactivated;
	}

	protected void  Update () {
		if (fireIsActive) {
			// A small random jitter added to the timer keeps the wobble from looking perfectly
			// periodic.
			mAnimationTimer += Time.deltaTime + UnityEngine.Random.Range(0.0f, 0.005f);
			// Example: at timer 0.5, x = sin(0.5π)·0.005 = 0.005 and y = cos(0.375π)·0.01 ≈
			// 0.0038.
			Vector3 delta = new Vector3(Mathf.Sin(mAnimationTimer * Mathf.PI) * 0.005f, Mathf.Cos(mAnimationTimer * Mathf.PI * 0.75f) * 0.01f, 0.0f);
			logShadows.transform.localPosition = mLogShadowOffset + delta;

			// Sparks are switched only when the night flag changes, not on every frame.
			bool wasActive = mSparksActive;
			mSparksActive = GlobalGameObjects.DayController.IsNight();

			if (wasActive != mSparksActive) {
				if (mSparksActive) {
					ActivateSparks();
				} else {
					DeactivateSparks();
				}
			}
		} else {
			logShadows.transform.localPosition = mLogShadowOffset;

			if (logLightRenderer.enabled) {
				Color color = logLightRenderer.color;
				// Alpha drops by deltaTime/0.5, so a light at full alpha reaches 0 in half a
				// second; the renderer is then disabled and this block stops running.
				color.a -= Time.deltaTime / 0.5f;
				color.a = Mathf.Max(color.a, 0);
				logLightRenderer.color = color;

				if (color.a <= 0) {
					logLightRenderer.enabled = false;
				}
			}
		}
	}

	void OnFireActivated() {
		// After a deactivation mSparksActive is false, so the sparks return through Update's night
		// check on the next frame instead.
		if (mSparksActive) {
			ActivateSparks();
		}
		logLightRenderer.enabled = true;
		logLightRenderer.color = Constant.Color.white;

		// Stopping the running scale first keeps two coroutines from writing the scale at once;
		// the new one starts again from 0 or 1.
		if (mScaleAction != null) {
			StopCoroutine(mScaleAction);
		}
		mScaleAction = ScaleFire(true);
		StartCoroutine(mScaleAction);
	}

	void OnFireDeactivated() {
		DeactivateSparks();

		if (mScaleAction != null) {
			StopCoroutine(mScaleAction);
		}
		mScaleAction = ScaleFire(false);
		StartCoroutine(mScaleAction);
	}

	void ActivateSparks() {
		mSparksActive = true;
		foreach (var spark in sparks) {
			spark.SetActive(true);
		}
	}

	void DeactivateSparks() {
		mSparksActive = false;
		foreach (var spark in sparks) {
			spark.SetActive(false);
		}
	}

	System.Collections.IEnumerator ScaleFire(bool fadeIn) {
		float timer = 0.0f;
		while (timer < stateChangeDuration) {
			yield return new WaitForEndOfFrame();
			timer += Time.deltaTime;
			float percentage = timer / stateChangeDuration;
			// Example: with a duration of 2 and timer 0.5, the scale is 0.25 when fading in and
			// 0.75 when fading out.
			mScalingHelper.transform.localScale = Constant.Vector3.one * (fadeIn ? percentage : (1 - percentage));
		}

		// The timer can overshoot the duration, so the final scale is snapped to exactly 1 or 0.
		mScalingHelper.transform.localScale = Constant.Vector3.one * (fadeIn ? 1 : 0);
		// Clearing the handle lets later callbacks skip StopCoroutine once this run has finished.
		mScaleAction = null;
	}
}
