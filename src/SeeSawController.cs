using UnityEngine;

/// <summary>
/// A seesaw: a tap on one side presses that side down. While its board moves it is busy; once it
/// rests again it is free for the next tap.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Items/Toys/SeeSawController")]
public class SeeSawController : Toy
{
	// The board that tilts; it turns about its own position.
	public Transform board;
	public float maxTilt = 15f;
	// Degrees per second.
	public float tiltSpeed = 60f;

	private float mTilt = 0f;
	private float mTargetTilt = 0f;
	private bool mMoving = false;

	void Awake()
	{
		if (board == null)
		{
			board = transform;
		}
	}

	public override bool CanBeUsed(Vector3 position)
	{
		return base.CanBeUsed(position) && !mMoving;
	}

	/// <summary>
	/// Presses down the side that was tapped: left of the seesaw's centre on screen tilts it to
	/// the left.
	/// </summary>
	public void OnTapped(Vector3 screenPosition)
	{
		Camera camera = Camera.main;
		float centre = camera != null ? camera.WorldToScreenPoint(transform.position).x : Screen.width * 0.5f;
		mTargetTilt = screenPosition.x < centre ? maxTilt : -maxTilt;
		mMoving = true;
		SetTapState(TapState.kSuccess);
	}

	void Update()
	{
		if (!mMoving)
		{
			return;
		}
		mTilt = Mathf.MoveTowards(mTilt, mTargetTilt, tiltSpeed * Time.deltaTime);
		board.localRotation = Quaternion.Euler(0f, 0f, mTilt);
		if (Mathf.Approximately(mTilt, mTargetTilt))
		{
			mMoving = false;
			CaptureAnalyticsState();
			ReleaseToy();
		}
	}
}
