using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Something on the pasture that a sheep can walk to and act on. Items are found through their
/// distance to a searching user (a sheep's plan controller), which also decides where the sheep
/// stands when it uses the item.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Items/Item")]
public class Item : PlanTarget
{
	// The sheep stops moving once it is closer than maxDistance and no closer than minDistance.
	public float maxDistance = 0.5f;
	public float minDistance = 0f;
	// The pool this item belongs to; consumables are told apart by it (e.g. the water bucket).
	public ObjectPool.ObjectType poolType = ObjectPool.ObjectType.kNone;

	/// <summary>
	/// Where the user stands to use this item: beside it at the user's offset, on the side the
	/// user comes from, on the ground. Returns false when the item cannot be used from anywhere.
	/// </summary>
	public virtual bool GetTargetPosition(IItemUser itemUser, ref Vector3 targetPosition)
	{
		if (itemUser == null || !enabled)
		{
			return false;
		}

		Vector3 offset = itemUser.GetOffset(this);
		Vector3 userPosition = itemUser.GetPosition();
		if (userPosition.x < transform.position.x)
		{
			offset.x = -offset.x;
		}

		// The offset's y is the depth distance (PlanTarget offsets are x and z).
		targetPosition = transform.position + new Vector3(offset.x, 0f, offset.y);
		WorldGenerator worldGenerator = GlobalGameObjects.WorldGenerator;
		if (worldGenerator != null)
		{
			targetPosition.y = worldGenerator.GetGroundHeight(targetPosition);
		}
		return true;
	}

	/// <summary>
	/// The usable item of type T closest to position within radius, with the spot the user
	/// stands on; null if there is none.
	/// </summary>
	public static TargetedItem<T> FindClosest<T>(float radius, Vector3 position, IItemUser itemUser) where T : Item
	{
		List<TargetedItem<T>> candidates = FindInRadius<T>(radius, position, itemUser);
		TargetedItem<T> closest = null;
		float closestSqrDistance = float.MaxValue;
		for (int i = 0; i < candidates.Count; i++)
		{
			float sqrDistance = (candidates[i].targetObject.transform.position - position).sqrMagnitude;
			if (sqrDistance < closestSqrDistance)
			{
				closestSqrDistance = sqrDistance;
				closest = candidates[i];
			}
		}
		return closest;
	}

	/// <summary>
	/// Any one usable item of type T within radius, chosen at random; null if there is none.
	/// </summary>
	public static TargetedItem<T> FindRandom<T>(float radius, Vector3 position, IItemUser itemUser) where T : Item
	{
		List<TargetedItem<T>> candidates = FindInRadius<T>(radius, position, itemUser);
		if (candidates.Count == 0)
		{
			return null;
		}
		return candidates[Random.Range(0, candidates.Count)];
	}

	/// <summary>
	/// All enabled items of type T whose centre lies within radius (on the ground plane) and that
	/// give the user a place to stand.
	/// </summary>
	protected static List<TargetedItem<T>> FindInRadius<T>(float radius, Vector3 position, IItemUser itemUser) where T : Item
	{
		List<TargetedItem<T>> result = new List<TargetedItem<T>>();
		T[] items = Object.FindObjectsOfType<T>();
		float sqrRadius = radius * radius;
		for (int i = 0; i < items.Length; i++)
		{
			T item = items[i];
			if (!item.enabled)
			{
				continue;
			}
			Vector3 delta = item.transform.position - position;
			delta.y = 0f;
			if (delta.sqrMagnitude > sqrRadius)
			{
				continue;
			}
			Vector3 targetPosition = Constant.Vector3.zero;
			if (item.GetTargetPosition(itemUser, ref targetPosition))
			{
				result.Add(new TargetedItem<T>(item, targetPosition));
			}
		}
		return result;
	}
}
