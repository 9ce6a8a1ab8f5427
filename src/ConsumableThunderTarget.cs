/*
 * Removes the Consumable on the same GameObject, cached in Start, for each new lightning strike.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConsumableThunderTarget : ThunderTarget {

    protected Consumable mConsumable;

    protected override void HitByThunder (int identifier)
	{
		mConsumable.Remove();
	}

	public override void Start ()
	{
		base.Start();
		mConsumable = GetComponent<Consumable>();
	}
}
