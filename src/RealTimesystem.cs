using UnityEngine;

/// <summary>
/// Frame time that ignores Time.timeScale, for animations that run on while the game is paused
/// (popups, menus, the loading screen).
/// </summary>
public static class RealTimesystem
{
	/// <summary>
	/// Seconds of real time that the last frame took.
	/// </summary>
	public static float RealDeltaTime
	{
		get { return Time.unscaledDeltaTime; }
	}
}
