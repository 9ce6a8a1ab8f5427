using UnityEngine;

/// <summary>
/// Lets mushrooms, flowers, herbs, clovers and grass grow on the pasture over time. Each kind has
/// its own spawn data: a random time between two spawns, a cap on how many may stand at once,
/// and a flock size below which it grows slower. The weather changes these values and resets them
/// to the defaults set up in the scene.
/// </summary>
[AddComponentMenu("CloudsAndSheep/World/ConsumablesSpawnManager")]
public class ConsumablesSpawnManager : MonoBehaviour
{
	[System.Serializable]
	public struct ConsumableSpawnData
	{
		public ObjectPool.ObjectType type;
		public float minTimeBetweenSpawns;
		public float maxTimeBetweenSpawns;
		// With fewer sheep than this the time between spawns grows in proportion; 0 turns it off.
		public int minSheepForSpawnRate;
		public int maxObjects;
		// Seconds until the next spawn.
		[System.NonSerialized]
		public float timer;
	}

	// Plants moved aside are put down within this distance of where they stood.
	private const float kCloseSpawnRadius = 1.5f;
	// Free spots are looked for this many times before the plant is put down anyway.
	private const int kSpawnTries = 8;
	// A spot is free when no prop is within this radius.
	private const float kFreeSpotRadius = 0.3f;

	public ConsumableSpawnData mushrooms = new ConsumableSpawnData { type = ObjectPool.ObjectType.kConsumableMushroom, minTimeBetweenSpawns = 60f, maxTimeBetweenSpawns = 120f, minSheepForSpawnRate = 3, maxObjects = 3 };
	public ConsumableSpawnData flowers = new ConsumableSpawnData { type = ObjectPool.ObjectType.kConsumableFlower, minTimeBetweenSpawns = 30f, maxTimeBetweenSpawns = 60f, minSheepForSpawnRate = 2, maxObjects = 6 };
	public ConsumableSpawnData herbs = new ConsumableSpawnData { type = ObjectPool.ObjectType.kConsumableHerb, minTimeBetweenSpawns = 90f, maxTimeBetweenSpawns = 180f, minSheepForSpawnRate = 3, maxObjects = 2 };
	public ConsumableSpawnData clovers = new ConsumableSpawnData { type = ObjectPool.ObjectType.kConsumableClover, minTimeBetweenSpawns = 60f, maxTimeBetweenSpawns = 120f, minSheepForSpawnRate = 2, maxObjects = 3 };
	public ConsumableSpawnData grass = new ConsumableSpawnData { type = ObjectPool.ObjectType.kConsumableGrass, minTimeBetweenSpawns = 20f, maxTimeBetweenSpawns = 40f, minSheepForSpawnRate = 0, maxObjects = 10 };

	private ConsumableSpawnData[] mDefaults;
	private bool mSpawnAllowed = true;

	void Awake()
	{
		// The values set up in the scene are the defaults the weather starts from.
		mDefaults = new ConsumableSpawnData[] { mushrooms, flowers, herbs, clovers, grass };
		RestartTimer(ref mushrooms);
		RestartTimer(ref flowers);
		RestartTimer(ref herbs);
		RestartTimer(ref clovers);
		RestartTimer(ref grass);
	}

	void Update()
	{
		if (!mSpawnAllowed || !ObjectPool.isInitialized)
		{
			return;
		}
		UpdateSpawn(ref mushrooms);
		UpdateSpawn(ref flowers);
		UpdateSpawn(ref herbs);
		UpdateSpawn(ref clovers);
		UpdateSpawn(ref grass);
	}

	public ConsumableSpawnData GetDefaultSpawnData(ObjectPool.ObjectType type)
	{
		for (int i = 0; i < mDefaults.Length; i++)
		{
			if (mDefaults[i].type == type)
			{
				return mDefaults[i];
			}
		}
		Debug.LogWarning("No consumable spawn data for " + type);
		return new ConsumableSpawnData { type = type };
	}

	/// <summary>
	/// Puts all kinds back to their defaults; running timers are kept.
	/// </summary>
	public void ResetConsumableSpawnData()
	{
		ResetToDefault(ref mushrooms);
		ResetToDefault(ref flowers);
		ResetToDefault(ref herbs);
		ResetToDefault(ref clovers);
		ResetToDefault(ref grass);
	}

	public void PreventSpawnOfConsumables()
	{
		mSpawnAllowed = false;
	}

	public void EnableSpawnOfConsumables()
	{
		mSpawnAllowed = true;
	}

	/// <summary>
	/// Puts a consumable of the data's kind on a free spot near position. restartTimer counts it
	/// as the kind's next spawn; otherwise (a plant only moved aside) the timer runs on.
	/// </summary>
	public GameObject SpawnAtClosePosition(ref ConsumableSpawnData data, Vector3 position, bool restartTimer)
	{
		Vector3 spot = FindFreeSpot(position, kCloseSpawnRadius);
		GameObject spawned = Spawn(data.type, spot);
		if (restartTimer)
		{
			RestartTimer(ref data);
		}
		return spawned;
	}

	private void UpdateSpawn(ref ConsumableSpawnData data)
	{
		data.timer -= Time.deltaTime;
		if (data.timer > 0f)
		{
			return;
		}
		RestartTimer(ref data);
		if (ObjectPool.GetInstance().GetObjectCount(data.type) >= data.maxObjects)
		{
			return;
		}
		WorldConstraints constraints = GlobalGameObjects.WorldConstraints;
		Vector3 center = new Vector3((constraints.worldMin.x + constraints.worldMax.x) * 0.5f, 0f, (constraints.worldMin.y + constraints.worldMax.y) * 0.5f);
		float radius = Mathf.Max(constraints.worldMax.x - constraints.worldMin.x, constraints.worldMax.y - constraints.worldMin.y) * 0.5f;
		Spawn(data.type, FindFreeSpot(center, radius));
	}

	/// <summary>
	/// A random time between the data's bounds, stretched while the flock is smaller than its
	/// minimum, e.g. 2 sheep of 4 double it.
	/// </summary>
	private void RestartTimer(ref ConsumableSpawnData data)
	{
		float time = Random.Range(data.minTimeBetweenSpawns, data.maxTimeBetweenSpawns);
		FlockManager flock = GlobalGameObjects.FlockManager;
		if (data.minSheepForSpawnRate > 0 && flock != null)
		{
			int sheep = Mathf.Max(flock.GetSheepCount(), 1);
			if (sheep < data.minSheepForSpawnRate)
			{
				time *= (float)data.minSheepForSpawnRate / sheep;
			}
		}
		data.timer = time;
	}

	private void ResetToDefault(ref ConsumableSpawnData data)
	{
		float timer = data.timer;
		data = GetDefaultSpawnData(data.type);
		data.timer = timer;
	}

	/// <summary>
	/// A random spot within radius of center (x and z) inside the world, where no prop stands;
	/// after a few tries the last one is taken.
	/// </summary>
	private Vector3 FindFreeSpot(Vector3 center, float radius)
	{
		WorldConstraints constraints = GlobalGameObjects.WorldConstraints;
		Vector3 spot = center;
		for (int i = 0; i < kSpawnTries; i++)
		{
			Vector2 offset = Random.insideUnitCircle * radius;
			spot = constraints.ClampToBounds(new Vector3(center.x + offset.x, 0f, center.z + offset.y));
			spot.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(spot);
			if (!Physics.CheckSphere(spot, kFreeSpotRadius, LayerMask.GetMask("CollisionObject3D")))
			{
				break;
			}
		}
		return spot;
	}

	private GameObject Spawn(ObjectPool.ObjectType type, Vector3 position)
	{
		position.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(position);
		return ObjectPool.GetInstance().GetObject(type, 0, true, true, position);
	}
}
