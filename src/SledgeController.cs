using UnityEngine;

/// <summary>
/// A sledge that carries one sheep down the pasture. Taps push it; it slows down by friction and
/// throws its rider off when it comes to a stop or reaches the edge of the world.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Items/Toys/SledgeController")]
public class SledgeController : Toy
{
	public float pushSpeed = 2.5f;
	public float maxSpeed = 6f;
	// Speed lost per second.
	public float friction = 1.2f;
	// Below this speed a ride that has started is over.
	public float stopSpeed = 0.2f;
	// Where the rider sits, relative to the sledge.
	public Vector3 seatOffset = new Vector3(0f, 0.2f, 0f);

	private StateUseSledge mUser;
	private float mSpeed = 0f;
	private bool mRideStarted = false;

	public void SetUser(StateUseSledge user)
	{
		bool wasUsed = mUser != null;
		mUser = user;
		mSpeed = 0f;
		mRideStarted = false;
		if (user == null && wasUsed)
		{
			LogAnalyticsEvents("TOY_SLEDGE", false);
			ReleaseToy();
		}
	}

	public override bool CanBeUsed(Vector3 position)
	{
		return base.CanBeUsed(position) && mUser == null;
	}

	/// <summary>
	/// A tap pushes the sledge on in the direction it faces (the sign of its x scale).
	/// </summary>
	public void OnTapped()
	{
		if (mUser == null)
		{
			return;
		}
		mSpeed = Mathf.Min(mSpeed + pushSpeed, maxSpeed);
		mRideStarted = true;
		SetTapState(TapState.kSuccess);
	}

	void Update()
	{
		if (mUser == null)
		{
			return;
		}

		float direction = transform.localScale.x < 0f ? -1f : 1f;
		Vector3 position = transform.position + new Vector3(direction * mSpeed * Time.deltaTime, 0f, 0f);
		WorldGenerator worldGenerator = GlobalGameObjects.WorldGenerator;
		if (worldGenerator != null)
		{
			position.y = worldGenerator.GetGroundHeight(position);
		}

		WorldConstraints constraints = GlobalGameObjects.WorldConstraints;
		bool atEdge = constraints != null && !constraints.IsInWorldBounds(position);
		if (!atEdge)
		{
			transform.position = position;
		}
		mUser.transform.position = transform.position + seatOffset;
		mUser.SetAnimationBlending(mSpeed / maxSpeed);

		mSpeed = Mathf.Max(0f, mSpeed - friction * Time.deltaTime);
		if (mRideStarted && (mSpeed < stopSpeed || atEdge))
		{
			// The rider flies off with the sledge's last speed, slightly upwards.
			Vector3 force = new Vector3(direction * Mathf.Max(mSpeed, stopSpeed), 1f, 0f);
			CaptureAnalyticsState();
			StateUseSledge user = mUser;
			mSpeed = 0f;
			user.StopState(force);
		}
	}
}
