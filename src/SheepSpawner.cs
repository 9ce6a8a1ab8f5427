using UnityEngine;

/// <summary>
/// Takes sheep from the pool, puts them on the ground and so into the flock (FlockSheep joins
/// the FlockManager when the pool activates it).
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/SheepSpawner")]
public class SheepSpawner : MonoBehaviour
{
	public GameObject SpawnSheep(Vector3 position, bool newSheep)
	{
		return Spawn(ObjectPool.ObjectType.kSheepAdult, position, newSheep);
	}

	public GameObject SpawnBabySheep(Vector3 position, bool newSheep)
	{
		return Spawn(ObjectPool.ObjectType.kSheepBaby, position, newSheep);
	}

	/// <summary>
	/// A new sheep (bought or born) needs room in the flock and gets its own name; a sheep that
	/// replaces another (growing up, fountain) does not.
	/// </summary>
	private GameObject Spawn(ObjectPool.ObjectType type, Vector3 position, bool newSheep)
	{
		if (newSheep && !GlobalGameObjects.FlockManager.IsNewSheepAllowed())
		{
			return null;
		}

		position.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(position);
		GameObject sheep = ObjectPool.GetInstance().GetObject(type, 0, false, true, position);
		if (sheep == null)
		{
			return null;
		}
		sheep.transform.position = position;

		FlockSheep flockSheep = sheep.GetComponent<FlockSheep>();
		if (newSheep && flockSheep != null)
		{
			flockSheep.Name = System.Guid.NewGuid().ToString("N");
		}
		return sheep;
	}
}
