using UnityEngine;

/// <summary>
/// The screen's corners in the world of the UI camera, cached until the layout changes (ads
/// shown or removed, TV layout, camera resized: the callers then call Recalculate).
/// The "safe" corners keep to the part of the screen that the UI uses: in the TV layout the UI
/// camera shows a border around the requested area of orthographic size 1 (see
/// ScreenSizeController), and the safe corners leave that border out. The ad banner sits at the
/// top of the screen; the upper corner can stop below it.
/// </summary>
public static class ScreenHelper
{
	private static Camera mCamera = null;
	// True while a scene without a UI camera lends its main camera; the UI camera is looked for
	// again on every use then.
	private static bool mUsingMainCamera = false;
	private static bool mCalculated = false;

	private static Vector3 mLowerLeft;
	private static Vector3 mUpperRight;
	private static Vector3 mLowerLeftSafe;
	private static Vector3 mUpperRightSafe;
	// World y of the lower edge of the ad banner (the top of the screen when no ad is shown).
	private static float mAdBorderY;

	/// <summary>
	/// Called when the game starts.
	/// </summary>
	public static void Initialize()
	{
		Recalculate();
	}

	public static void Recalculate()
	{
		mCalculated = false;
		Calculate();
	}

	/// <summary>
	/// Lower left corner of the screen, or of the UI's safe area.
	/// </summary>
	public static Vector3 GetScreenLowerLeftCorner(bool safeArea = true)
	{
		EnsureCalculated();
		return safeArea ? mLowerLeftSafe : mLowerLeft;
	}

	/// <summary>
	/// Upper right corner of the screen or of the UI's safe area; with belowAd the top stops at the
	/// ad banner when one is shown.
	/// </summary>
	public static Vector3 GetScreenUpperRightCorner(bool safeArea = true, bool belowAd = true)
	{
		EnsureCalculated();
		Vector3 corner = safeArea ? mUpperRightSafe : mUpperRight;
		if (belowAd)
		{
			corner.y = Mathf.Min(corner.y, mAdBorderY);
		}
		return corner;
	}

	/// <summary>
	/// Upper right corner of the safe area, as if no ad were shown.
	/// </summary>
	public static Vector3 GetScreenUpperRightCornerWithoutAds()
	{
		return GetScreenUpperRightCorner(true, false);
	}

	/// <summary>
	/// The absolute corner (the whole screen, ad or not) and the current one (safe area, below the
	/// ad).
	/// </summary>
	public static void GetUpperRightScreenCorner(out Vector3 absolute, out Vector3 current)
	{
		absolute = GetScreenUpperRightCorner(false, false);
		current = GetScreenUpperRightCorner(true, true);
	}

	/// <summary>
	/// Width of the whole screen in world units.
	/// </summary>
	public static float GetScreenWorldWidth()
	{
		EnsureCalculated();
		return mUpperRight.x - mLowerLeft.x;
	}

	/// <summary>
	/// Height of the whole screen in world units, or of the part below the ad banner.
	/// </summary>
	public static float GetScreenWorldHeight(bool belowAd = false)
	{
		EnsureCalculated();
		float top = belowAd ? Mathf.Min(mUpperRight.y, mAdBorderY) : mUpperRight.y;
		return top - mLowerLeft.y;
	}

	private static void EnsureCalculated()
	{
		if (!mCalculated || mCamera == null || mUsingMainCamera)
		{
			Calculate();
		}
	}

	private static void Calculate()
	{
		mCamera = FindCamera();
		if (mCamera == null)
		{
			return;
		}

		mLowerLeft = ToWorld(0f, 0f);
		mUpperRight = ToWorld(Screen.width, Screen.height);
		mAdBorderY = ToWorld(0f, Screen.height - Config.GetAdHeight()).y;

		mLowerLeftSafe = mLowerLeft;
		mUpperRightSafe = mUpperRight;
		if (Config.IsTvLayout() && mCamera.orthographic && mCamera.orthographicSize > 1f)
		{
			// The requested area has orthographic size 1; the rest is the TV border.
			Vector3 center = (mLowerLeft + mUpperRight) * 0.5f;
			float shrink = 1f / mCamera.orthographicSize;
			mLowerLeftSafe = center + (mLowerLeft - center) * shrink;
			mUpperRightSafe = center + (mUpperRight - center) * shrink;
		}
		mCalculated = true;
	}

	private static Vector3 ToWorld(float screenX, float screenY)
	{
		Vector3 world = mCamera.ScreenToWorldPoint(new Vector3(screenX, screenY, 0f));
		world.z = 0f;
		return world;
	}

	/// <summary>
	/// The UI camera (tagged UI_Camera); the main camera in a scene that has none.
	/// </summary>
	private static Camera FindCamera()
	{
		GameObject uiCamera = GameObject.FindWithTag("UI_Camera");
		Camera camera = uiCamera != null ? uiCamera.GetComponent<Camera>() : null;
		mUsingMainCamera = camera == null;
		return camera != null ? camera : Camera.main;
	}
}
