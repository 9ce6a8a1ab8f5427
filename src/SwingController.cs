using UnityEngine;

/// <summary>
/// A swing: its seat hangs from a pivot and swings as a damped pendulum. Taps push it; a push
/// near the lowest point counts as a well timed one and lengthens the sheep's ride.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Items/Toys/SwingController")]
public class SwingController : Toy
{
	// The part that swings; it turns about its own position, which is the pivot.
	public Transform seat;
	public float ropeLength = 1.5f;
	public float maxAngle = 60f;
	public float pushStrength = 90f;
	// Fraction of the swing speed lost per second.
	public float damping = 0.15f;
	// A push within this angle of the lowest point is well timed.
	public float pushWindow = 15f;
	// The rider sits this far below the pivot along the rope.
	public Vector3 seatOffset = new Vector3(0f, -1.5f, 0f);

	private const float kGravity = 9.81f;
	private StateUseSwing mUser;
	// Angle in degrees from hanging straight down, and its speed in degrees per second.
	private float mAngle = 0f;
	private float mAngularVelocity = 0f;

	void Awake()
	{
		if (seat == null)
		{
			seat = transform;
		}
	}

	public void SetUser(StateUseSwing user)
	{
		bool wasUsed = mUser != null;
		mUser = user;
		if (user == null && wasUsed)
		{
			ReleaseToy();
		}
	}

	public override bool CanBeUsed(Vector3 position)
	{
		return base.CanBeUsed(position) && mUser == null;
	}

	/// <summary>
	/// A push in the direction the swing moves; the rider hears whether it was well timed.
	/// </summary>
	public void OnTapped(bool push)
	{
		if (!push)
		{
			return;
		}
		float direction = mAngularVelocity >= 0f ? 1f : -1f;
		bool success = Mathf.Abs(mAngle) < pushWindow;
		mAngularVelocity += direction * pushStrength * (success ? 1f : 0.5f);
		if (mUser != null)
		{
			SetTapState(success ? TapState.kSuccess : TapState.kFail);
			mUser.OnTapped(success);
		}
	}

	public void StateEnded(bool success)
	{
		LogAnalyticsEvents("TOY_SWING", !success);
	}

	/// <summary>
	/// The seat's speed along its path, which a rider leaving the swing takes along.
	/// </summary>
	public Vector3 GetForce()
	{
		float radians = mAngle * Mathf.Deg2Rad;
		float speed = mAngularVelocity * Mathf.Deg2Rad * ropeLength;
		return new Vector3(Mathf.Cos(radians) * speed, Mathf.Sin(radians) * speed, 0f);
	}

	void Update()
	{
		// Pendulum: the angular acceleration pulls the seat back to the lowest point.
		float radians = mAngle * Mathf.Deg2Rad;
		float acceleration = -(kGravity / ropeLength) * Mathf.Sin(radians) * Mathf.Rad2Deg;
		mAngularVelocity += acceleration * Time.deltaTime;
		mAngularVelocity -= mAngularVelocity * damping * Time.deltaTime;
		mAngle += mAngularVelocity * Time.deltaTime;
		if (Mathf.Abs(mAngle) > maxAngle)
		{
			mAngle = Mathf.Sign(mAngle) * maxAngle;
			mAngularVelocity = 0f;
		}
		seat.localRotation = Quaternion.Euler(0f, 0f, mAngle);

		if (mUser != null)
		{
			mUser.transform.position = seat.position + seat.rotation * seatOffset;
			mUser.SetAnimationBlending((mAngle / maxAngle + 1f) * 0.5f);
			if (Mathf.Abs(mAngle) < 1f && Mathf.Abs(mAngularVelocity) > 1f)
			{
				// Each pass through the lowest point is one round of the ride.
				CaptureAnalyticsState();
			}
		}
	}
}
