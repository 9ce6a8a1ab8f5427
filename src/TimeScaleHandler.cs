using UnityEngine;

/// <summary>
/// Counted pause of Time.timeScale: every RequestStop needs its RequestStart, and the game runs
/// again only when the last stop has been released. Popups, menus and the pause all stop the
/// time independently of each other.
/// </summary>
public static class TimeScaleHandler
{
	private static int mStopRequests = 0;
	// The scale in use before the first stop, given back when the last stop is released.
	private static float mScaleBeforeStop = 1f;

	public static void RequestStop()
	{
		if (mStopRequests == 0)
		{
			mScaleBeforeStop = Time.timeScale > 0f ? Time.timeScale : 1f;
		}
		mStopRequests++;
		Time.timeScale = 0f;
	}

	/// <summary>
	/// A start without a matching stop is ignored.
	/// </summary>
	public static void RequestStart()
	{
		if (mStopRequests == 0)
		{
			return;
		}
		mStopRequests--;
		if (mStopRequests == 0)
		{
			Time.timeScale = mScaleBeforeStop;
		}
	}

	public static bool IsPaused()
	{
		return mStopRequests > 0;
	}

	/// <summary>
	/// Drops all requests and lets the time run at normal speed (a new scene starts unpaused).
	/// </summary>
	public static void Reset()
	{
		mStopRequests = 0;
		mScaleBeforeStop = 1f;
		Time.timeScale = 1f;
	}
}
