using System.Collections;
using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// Takes a picture of what a camera sees at the end of the frame, with a short white flash and the
/// shutter sound. One picture at a time; the last one is kept.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Manager/ScreenshotManager")]
public class ScreenshotManager : MonoBehaviour
{
	[SoundGroup]
	public string shutterSound = "Screenshot";
	// Seconds the flash takes to come and to go.
	public float flashDuration = 0.15f;

	private bool mTakingScreenshot = false;

	public void TakeScreenshot(int width, int height, Camera sourceCamera)
	{
		if (mTakingScreenshot || sourceCamera == null || width <= 0 || height <= 0)
		{
			return;
		}
		StartCoroutine(Capture(width, height, sourceCamera));
	}

	private IEnumerator Capture(int width, int height, Camera sourceCamera)
	{
		mTakingScreenshot = true;
		// The frame is complete only at its end.
		yield return new WaitForEndOfFrame();
		Texture2D picture = new Texture2D(width, height, TextureFormat.RGB24, false);
		picture.name = "Screenshot_" + System.DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + sourceCamera.name;
		GoogleAnalyticsHandler.LogEvent("SCREENSHOT", sourceCamera.name, 1);
		// The adventure's ghost shows only while it haunts (at night in its hunt): a picture with it in sight finds it.
		TutorialObject ghost = TutorialSystem.GetInstance().GetTutorialObject("Ghost");
		Renderer shown = ghost != null ? ghost.GetComponentInChildren<Renderer>() : null;
		Vector3 sight = shown != null ? sourceCamera.WorldToViewportPoint(shown.transform.position) : Constant.Vector3.zero;
		if (sight.z > 0f && new Rect(0f, 0f, 1f, 1f).Contains(sight))
		{
			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeAdventureFindGhost>(1, true, ItemEnum.PlaceHolder, ghost.transform.position);
		}

		MasterAudio.PlaySound(shutterSound);
		Camera uiCamera = GlobalGameObjects.UICamera;
		CameraEffect effect = uiCamera != null ? uiCamera.GetComponent<CameraEffect>() : null;
		if (effect != null)
		{
			effect.FadeToColor(Constant.Color.white, flashDuration);
			yield return StartCoroutine(Helper.WaitForRealSeconds(flashDuration));
			effect.FadeToNormal(flashDuration);
		}
		mTakingScreenshot = false;
	}
}
