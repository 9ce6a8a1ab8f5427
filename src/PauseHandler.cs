using UnityEngine;

/// <summary>
/// Pauses the game (e.g. while an ad or the settings are shown): game time stops, and input
/// handlers that do not continue on pause are left alone.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Game/PauseHandler")]
public class PauseHandler : MonoBehaviour
{
	private bool mPaused = false;

	public void Pause()
	{
		if (mPaused)
		{
			return;
		}
		mPaused = true;
		TimeScaleHandler.RequestStop();
	}

	public void UnPause()
	{
		if (!mPaused)
		{
			return;
		}
		mPaused = false;
		TimeScaleHandler.RequestStart();
	}

	public bool IsPaused()
	{
		return mPaused;
	}
}
