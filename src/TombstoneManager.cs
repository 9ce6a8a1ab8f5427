using UnityEngine;

/// <summary>
/// Puts up tombstones where sheep die. A sheep that dies near a tombstone is added to it instead
/// of getting a new one.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Manager/TombstoneManager")]
public class TombstoneManager : MonoBehaviour
{
	// A tombstone within this distance (x and z) takes the next sheep too.
	public float shareDistance = 1.5f;

	/// <summary>
	/// Buries the sheep at position and returns its tombstone.
	/// </summary>
	public Tombstone PlaceTombstone(Vector3 position, string sheepName, FlockSheep.SheepGender gender)
	{
		Tombstone tombstone = FindTombstoneNear(position);
		if (tombstone == null)
		{
			position = GlobalGameObjects.WorldConstraints.ClampToBounds(position);
			position.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(position);
			GameObject stone = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropTombstone, 0, true, true, position);
			if (stone == null)
			{
				return null;
			}
			tombstone = stone.GetComponent<Tombstone>();
			if (tombstone == null)
			{
				tombstone = stone.AddComponent<Tombstone>();
			}
			tombstone.Clear();
		}
		tombstone.AddSheep(sheepName, gender);
		return tombstone;
	}

	private Tombstone FindTombstoneNear(Vector3 position)
	{
		Tombstone closest = null;
		float closestDistance = shareDistance * shareDistance;
		Tombstone[] tombstones = FindObjectsOfType<Tombstone>();
		for (int i = 0; i < tombstones.Length; i++)
		{
			Vector3 delta = tombstones[i].transform.position - position;
			delta.y = 0f;
			if (delta.sqrMagnitude <= closestDistance)
			{
				closestDistance = delta.sqrMagnitude;
				closest = tombstones[i];
			}
		}
		return closest;
	}
}
