/*
 * Sizes a puddle mesh to the fraction of water left. On deactivation it refills the water to 10%
 * of capacity and clears forced investigation.
 */
using UnityEngine;

public class WaterConsumable : Consumable
{
	private PuddleMeshGenerator mPmg;

	protected void Start()
	{
		mPmg = GetComponent<PuddleMeshGenerator>();
	}

	public override void UpdateVisual()
	{
		if(mPmg != null)
		{
			mPmg.SetSize(consumeValue / maxConsumeValue);
		}
	}

	public override void OnDeactivated()
	{
		base.OnDeactivated();
		consumeValue = (maxConsumeValue * 0.1f);
		forceInvestigate = false;
	}
}
