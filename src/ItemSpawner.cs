using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lets items of one type appear around the object now and then (e.g. fruit under a tree), up to
/// a number at a time. Paused, it waits.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Items/ItemSpawner")]
public class ItemSpawner : MonoBehaviour
{
	public ObjectPool.ObjectType itemType = ObjectPool.ObjectType.kNone;
	public float spawnInterval = 60f;
	public int maxItems = 3;
	public float spawnRadius = 1f;
	public bool paused = false;

	protected float mTimer = 0f;
	protected List<GameObject> mSpawnedItems = new List<GameObject>();

	protected virtual void Update()
	{
		if (paused || itemType == ObjectPool.ObjectType.kNone)
		{
			return;
		}
		mTimer += Time.deltaTime;
		if (mTimer < spawnInterval)
		{
			return;
		}
		mTimer = 0f;
		// Items that were eaten or collected no longer count.
		mSpawnedItems.RemoveAll(item => item == null || !item.activeInHierarchy);
		if (mSpawnedItems.Count < maxItems)
		{
			Vector2 offset = Random.insideUnitCircle * spawnRadius;
			SpawnItem(transform.position + new Vector3(offset.x, 0f, offset.y), 0f);
		}
	}

	/// <summary>
	/// Starts the waiting anew and forgets the items spawned so far.
	/// </summary>
	public virtual void Reset()
	{
		mTimer = 0f;
		mSpawnedItems.Clear();
	}

	/// <summary>
	/// One item at the world position; with a force it is thrown up and away from the spawner.
	/// </summary>
	protected GameObject SpawnItem(Vector3 position, float force)
	{
		GameObject item = ObjectPool.GetInstance().GetObject(itemType, 0, true, true, position);
		if (item == null)
		{
			return null;
		}
		mSpawnedItems.Add(item);
		PhysicObject physicObject = item.GetComponent<PhysicObject>();
		if (physicObject != null && force > 0f)
		{
			Vector2 direction = Random.insideUnitCircle.normalized;
			physicObject.WakeUp();
			physicObject.AddForce(new Vector3(direction.x, 1f, direction.y * 0.5f) * force);
		}
		else if (GlobalGameObjects.WorldGenerator != null)
		{
			position.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(position);
			item.transform.position = position;
		}
		return item;
	}
}
