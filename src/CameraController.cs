using System.Collections;
using UnityEngine;

/// <summary>
/// The game camera. In the game it looks at the pasture from its game position and scrolls
/// sideways when a drag reaches the screen's edge; it can focus on a target, zoom for the change
/// of environment, move between the main menu and the game, and leave room for the ad banner at
/// the top of the screen.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Camera/CameraController")]
[RequireComponent(typeof(Camera))]
public class CameraController : MonoBehaviour
{
	public enum CameraState
	{
		kDefault,
		kBlockUserInputs,
	}

	// Share of the screen width at each side where a drag scrolls the camera.
	public const float SCREEN_RATIO_OF_SCROLLING = 0.1f;

	public Vector3 gamePosition = new Vector3(-3.0f, 5.23f, -12.43f);
	public Vector3 mainMenuPosition = new Vector3(18.0f, 2.9f, -7.55f);
	// World units per second at the very edge of the screen.
	public float scrollSpeed = 6f;
	public float maxScrollUp = 2f;
	public float maxZoomOut = 15f;
	// Share of the field of view kept when zooming in for the change of environment.
	public float zoomInFactor = 0.6f;

	private Camera mCamera;
	private CameraState mState = CameraState.kDefault;
	private float mDefaultFieldOfView;
	private bool mInGame = true;
	private bool mFocused = false;
	private Vector3 mPositionBeforeFocus;
	private Coroutine mMoveRoutine;
	private Coroutine mZoomRoutine;

	void Awake()
	{
		mCamera = GetComponent<Camera>();
		mDefaultFieldOfView = mCamera.fieldOfView;
	}

	public void SetState(CameraState state)
	{
		mState = state;
	}

	public Vector3 GetGamePosition()
	{
		return gamePosition;
	}

	/// <summary>
	/// Keeps the game position inside the sideways bounds of the world (they change when the
	/// pasture is enlarged) and puts the camera there while in the game.
	/// </summary>
	public void UpdateGamePosition()
	{
		gamePosition.x = ClampX(gamePosition.x);
		if (mInGame && mMoveRoutine == null)
		{
			transform.position = gamePosition;
		}
	}

	/// <summary>
	/// Moves the camera over duration seconds to the main menu (toMainMenu) or back into the game.
	/// </summary>
	public void MoveCamera(float duration, bool toMainMenu)
	{
		mInGame = !toMainMenu;
		if (mMoveRoutine != null)
		{
			StopCoroutine(mMoveRoutine);
		}
		mMoveRoutine = StartCoroutine(MoveTo(toMainMenu ? mainMenuPosition : gamePosition, duration));
	}

	private IEnumerator MoveTo(Vector3 target, float duration)
	{
		Vector3 start = transform.position;
		float time = 0f;
		while (time < duration)
		{
			time += RealTimesystem.RealDeltaTime;
			float progress = Mathf.SmoothStep(0f, 1f, time / duration);
			transform.position = Vector3.Lerp(start, target, progress);
			yield return null;
		}
		transform.position = target;
		mMoveRoutine = null;
	}

	/// <summary>
	/// Shows the whole screen (hide) or leaves the ad banner's height free at the top.
	/// </summary>
	public void HideAdBanner(bool hide)
	{
		float visibleHeight = hide ? 1f : Mathf.Clamp01((Screen.height - Config.GetAdHeight()) / (float)Screen.height);
		mCamera.rect = new Rect(0f, 0f, 1f, visibleHeight);
		ScreenHelper.Recalculate();
	}

	public bool PointIsCloseToScreenEdge(Vector3 screenPosition)
	{
		float border = Screen.width * SCREEN_RATIO_OF_SCROLLING;
		return screenPosition.x < border || screenPosition.x > Screen.width - border;
	}

	/// <summary>
	/// Scrolls while a drag is near the left or right edge, the faster the closer to the edge.
	/// At the top edge it can also lift the camera, at the bottom edge widen its view.
	/// </summary>
	public void ApplyCameraScrolling(Vector3 screenPosition, Vector3 startPosition, bool scrollUpwards = false, bool zoomOutAtBottomEdge = false)
	{
		if (mState == CameraState.kBlockUserInputs || !mInGame || mMoveRoutine != null)
		{
			return;
		}

		float deltaTime = RealTimesystem.RealDeltaTime;
		float border = Screen.width * SCREEN_RATIO_OF_SCROLLING;
		float verticalBorder = Screen.height * SCREEN_RATIO_OF_SCROLLING;
		Vector3 position = transform.position;
		if (screenPosition.x < border)
		{
			position.x -= scrollSpeed * deltaTime * (1f - screenPosition.x / border);
		}
		else if (screenPosition.x > Screen.width - border)
		{
			position.x += scrollSpeed * deltaTime * (1f - (Screen.width - screenPosition.x) / border);
		}
		position.x = ClampX(position.x);

		if (scrollUpwards && screenPosition.y > Screen.height - verticalBorder)
		{
			position.y = Mathf.Min(position.y + scrollSpeed * deltaTime, gamePosition.y + maxScrollUp);
		}
		if (zoomOutAtBottomEdge && screenPosition.y < verticalBorder)
		{
			mCamera.fieldOfView = Mathf.Min(mCamera.fieldOfView + maxZoomOut * deltaTime, mDefaultFieldOfView + maxZoomOut);
		}

		transform.position = position;
		gamePosition.x = position.x;
	}

	/// <summary>
	/// Brings the area from min to min + size (world units) into view, keeping the earlier
	/// position for ResetFocus.
	/// </summary>
	public void FocusTarget(Vector3 min, Vector3 size)
	{
		if (!mFocused)
		{
			mPositionBeforeFocus = transform.position;
			mFocused = true;
		}
		float left = mCamera.WorldToViewportPoint(min).x;
		float right = mCamera.WorldToViewportPoint(min + size).x;
		float shift = 0f;
		if (left < 0f)
		{
			shift = (min.x - mCamera.ViewportToWorldPoint(new Vector3(0f, 0.5f, mCamera.WorldToViewportPoint(min).z)).x);
		}
		else if (right > 1f)
		{
			Vector3 max = min + size;
			shift = (max.x - mCamera.ViewportToWorldPoint(new Vector3(1f, 0.5f, mCamera.WorldToViewportPoint(max).z)).x);
		}
		if (shift != 0f)
		{
			MoveX(transform.position.x + shift);
		}
	}

	public void ResetFocus()
	{
		if (!mFocused)
		{
			return;
		}
		mFocused = false;
		MoveX(mPositionBeforeFocus.x);
	}

	private void MoveX(float x)
	{
		Vector3 target = transform.position;
		target.x = ClampX(x);
		gamePosition.x = target.x;
		if (mMoveRoutine != null)
		{
			StopCoroutine(mMoveRoutine);
		}
		mMoveRoutine = StartCoroutine(MoveTo(target, 0.5f));
	}

	/// <summary>
	/// Zooms in (narrower view) or back out to the normal view over duration seconds.
	/// </summary>
	public void ZoomFieldOfView(float duration, bool zoomIn)
	{
		if (mZoomRoutine != null)
		{
			StopCoroutine(mZoomRoutine);
		}
		mZoomRoutine = StartCoroutine(Zoom(zoomIn ? mDefaultFieldOfView * zoomInFactor : mDefaultFieldOfView, duration));
	}

	private IEnumerator Zoom(float target, float duration)
	{
		float start = mCamera.fieldOfView;
		float time = 0f;
		while (time < duration)
		{
			time += RealTimesystem.RealDeltaTime;
			mCamera.fieldOfView = Mathf.Lerp(start, target, time / duration);
			yield return null;
		}
		mCamera.fieldOfView = target;
		mZoomRoutine = null;
	}

	private float ClampX(float x)
	{
		WorldConstraints constraints = GlobalGameObjects.WorldConstraints;
		if (constraints == null)
		{
			return x;
		}
		return Mathf.Clamp(x, constraints.worldMin.x, constraints.worldMax.x);
	}
}
