using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tells the sheep's states what it bumps into: every frame in which the sheep touches other
/// sheep or solid objects, OnCollisionUpdate gets the list of them.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/SheepEventController")]
public class SheepEventController : MonoBehaviour
{
	public delegate void CollisionUpdate(List<CollisionInformation> collisions);

	public event CollisionUpdate OnCollisionUpdate;

	/// <summary>
	/// Radius around the sheep's feet in which others count as touching.
	/// </summary>
	public float collisionRadius = 0.4f;

	private readonly List<CollisionInformation> mCollisions = new List<CollisionInformation>();

	private void Update()
	{
		if (OnCollisionUpdate == null)
		{
			return;
		}

		mCollisions.Clear();
		Vector3 position = transform.position;

		// Other sheep of the flock.
		List<FlockSheep> sheep = GlobalGameObjects.FlockManager.mSheeps;
		for (int i = 0; i < sheep.Count; i++)
		{
			if (sheep[i] == null || sheep[i].gameObject == gameObject)
			{
				continue;
			}
			Vector3 d = sheep[i].transform.position - position;
			d.y = 0f;
			if (d.sqrMagnitude < (2f * collisionRadius) * (2f * collisionRadius))
			{
				mCollisions.Add(new CollisionInformation(sheep[i].gameObject, position + d * 0.5f));
			}
		}

		// Solid objects of the pasture.
		Collider[] hits = Physics.OverlapSphere(position, collisionRadius, LayerMask.GetMask("CollideWithSheep", "CollisionObject3D"));
		for (int i = 0; i < hits.Length; i++)
		{
			if (hits[i].transform.IsChildOf(transform))
			{
				continue;
			}
			mCollisions.Add(new CollisionInformation(hits[i].gameObject, hits[i].transform.position));
		}

		if (mCollisions.Count > 0)
		{
			OnCollisionUpdate(mCollisions);
		}
	}
}
