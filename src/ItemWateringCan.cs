using System;
using UnityEngine;
using ObjectPoolEnum = ObjectPool.ObjectType;

/// <summary>
/// Placed like a seedling bag: once bought, a watering can from the pool rains a number of puddles
/// around the target position.
/// </summary>
public class ItemWateringCan : ItemPlaceable
{
	// Three puddles within 2 units of the target (choices).
	public int amount = 3;
	public float range = 2.0f;

	public override void ActivateItem(InputHandler target, Action successCallback, Action failCallback)
	{
		if (itemType == ShopItemType.kTypePlaceableItem)
		{
			Vector3 position = target.transform.position;

			// The can starts its rain only after the purchase; it returns itself to the pool when done.
			ShopItemSuccess OnWatering = delegate() {
				position.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(position);

				GameObject can = ObjectPool.GetInstance().GetObject(ObjectPoolEnum.kConsumableWateringCan, 0, position: position);
				can.GetComponent<WateringCan>().PlayAnimation(amount, position, range);

				if (successCallback != null)
				{
					successCallback();
				}
				return 1;
			};

			BuyItem(OnWatering, delegate() {if(failCallback != null){failCallback();}}, false, target.gameObject);
		}
	}
}
