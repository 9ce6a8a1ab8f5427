using UnityEngine;

/// <summary>
/// Gives resources (e.g. wood or petals) when used: it holds a number of charges, each emitted
/// item uses one, and used charges come back one at a time.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Items/ResourceSpawner")]
public class ResourceSpawner : ItemSpawner
{
	public delegate void ItemSpawnedDelegate();
	public ItemSpawnedDelegate OnItemSpawned;

	public int initialAmount = 3;
	public int usedCharges = 0;
	// Seconds for one used charge to come back; the count down runs in timeUntilAvailable.
	public float rechargeTime = 120f;
	public float timeUntilAvailable = 0f;

	protected override void Update()
	{
		if (paused || usedCharges <= 0)
		{
			return;
		}
		timeUntilAvailable -= Time.deltaTime;
		if (timeUntilAvailable <= 0f)
		{
			usedCharges--;
			timeUntilAvailable = usedCharges > 0 ? rechargeTime : 0f;
		}
	}

	/// <summary>
	/// Throws one resource from the world position with the force, if a charge is left.
	/// </summary>
	public GameObject EmitItem(Vector3 position, float force)
	{
		if (usedCharges >= initialAmount)
		{
			return null;
		}
		GameObject item = SpawnItem(position, force);
		if (item == null)
		{
			return null;
		}
		if (usedCharges == 0)
		{
			timeUntilAvailable = rechargeTime;
		}
		usedCharges++;
		if (OnItemSpawned != null)
		{
			OnItemSpawned();
		}
		return item;
	}

	/// <summary>
	/// All charges are back.
	/// </summary>
	public override void Reset()
	{
		base.Reset();
		usedCharges = 0;
		timeUntilAvailable = 0f;
	}
}
