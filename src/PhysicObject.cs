using UnityEngine;

/// <summary>
/// Simple physics for items on the pasture: the object falls to the ground of the WorldGenerator,
/// bounces, slides to a halt and then sleeps until a force or WakeUp moves it again.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Physics/PhysicObject")]
public class PhysicObject : MonoBehaviour
{
	public float gravity = 9.81f;
	// Share of the falling speed kept when bouncing off the ground.
	public float bounciness = 0.4f;
	// Share of the sideways speed kept on each ground contact.
	public float groundFriction = 0.8f;
	// Below this speed on the ground the object goes to sleep.
	public float sleepVelocity = 0.1f;
	// Distance from the object's pivot down to its bottom.
	public float bottomOffset = 0f;

	private Vector3 mVelocity = Constant.Vector3.zero;
	private bool mSleeping = false;
	// Whether the object is moved by this component at all (off while it is being dragged).
	private bool mPerformUpdate = true;

	public bool isSleeping
	{
		get { return mSleeping; }
	}

	/// <summary>
	/// Adds the force to the velocity (unit mass) and wakes the object.
	/// </summary>
	public void AddForce(Vector3 force)
	{
		mVelocity += force;
		mSleeping = false;
	}

	public Vector3 GetVelocity()
	{
		return mVelocity;
	}

	public void Sleep()
	{
		mSleeping = true;
		mVelocity = Constant.Vector3.zero;
	}

	public void WakeUp()
	{
		mSleeping = false;
	}

	public void PerformUpdate(bool performUpdate)
	{
		mPerformUpdate = performUpdate;
	}

	/// <summary>
	/// The height at which this object rests when put onto the obstacle's spot: the ground there
	/// plus the object's bottom offset, or on top of the obstacle's collider if one is there.
	/// </summary>
	public float GetCollisionHeight(Vector3 obstacle)
	{
		float height = GetGroundHeight(obstacle);
		RaycastHit hit;
		if (Physics.Raycast(new Vector3(obstacle.x, obstacle.y + 10f, obstacle.z), Constant.Vector3.down, out hit, 10f, LayerMask.GetMask("CollisionObject3D")))
		{
			height = Mathf.Max(height, hit.point.y);
		}
		return height + bottomOffset;
	}

	void Update()
	{
		if (!mPerformUpdate || mSleeping)
		{
			return;
		}

		float deltaTime = Time.deltaTime;
		mVelocity.y -= gravity * deltaTime;
		Vector3 position = transform.position + mVelocity * deltaTime;

		// No walls: items keep inside the world by their own targets (clamped where they are thrown),
		// and tumbleweeds roll in from outside it and out again.
		float ground = GetGroundHeight(position) + bottomOffset;
		if (position.y <= ground)
		{
			position.y = ground;
			mVelocity.y = -mVelocity.y * bounciness;
			mVelocity.x *= groundFriction;
			mVelocity.z *= groundFriction;
			if (mVelocity.sqrMagnitude < sleepVelocity * sleepVelocity)
			{
				transform.position = position;
				Sleep();
				return;
			}
		}
		transform.position = position;
	}

	private float GetGroundHeight(Vector3 position)
	{
		WorldGenerator worldGenerator = GlobalGameObjects.WorldGenerator;
		return worldGenerator != null ? worldGenerator.GetGroundHeight(position) : 0f;
	}
}
