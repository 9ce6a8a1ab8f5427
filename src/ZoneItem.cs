/*
 * Gives an item user a target point at this item's position, shifted by the light mesh's shadow
 * size and anchor when one is set.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Items/ZoneItem")]
public class ZoneItem : Item
{
	[SerializeField]
	private LightMeshGenerator lightMeshGenerator;
	
	public override bool GetTargetPosition(IItemUser itemUser, ref Vector3 targetPosition)
	{
		if(itemUser == null)
		{
			return false;
		}
		
		targetPosition = transform.position;
        if (lightMeshGenerator != null)
        {
            // With shadowSize.x 2.5 and shadowAnchor.x 1, the target moves by (2.5 - 0.5) × 1 ×
            // 0.5 = 1.0 along -x.
            targetPosition.x -= (lightMeshGenerator.shadowSize.x - 0.5f) * lightMeshGenerator.shadowAnchor.x * 0.5f;
            targetPosition.z -= (lightMeshGenerator.shadowSize.y - 0.5f) * lightMeshGenerator.shadowAnchor.y * 0.5f;
        }
		return true;
	}
}
