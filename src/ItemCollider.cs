using UnityEngine;

/// <summary>
/// Put on a collider that belongs to an item elsewhere in the hierarchy, so that whoever hits
/// the collider finds the item.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Items/ItemCollider")]
public class ItemCollider : MonoBehaviour
{
	public Item item;

	void Awake()
	{
		// Without an explicit link the item is the closest one up the hierarchy.
		if (item == null)
		{
			item = GetComponentInParent<Item>();
		}
	}
}
