/*
 * Pooled target that forwards strikes to its SnowballController, cached in OnCreated rather than
 * Start; pool priority is fixed at 1.
 */
using UnityEngine;

public class SnowballThunderTarget : ThunderTarget, IPoolable {
	
	SnowballController mSnowballController;
	
	protected override void HitByThunder (int identifier)
	{		
		mSnowballController.HitByThunder();
	}
	
	public void OnActivated()
	{

	}

	public void OnDeactivated()
	{
	}

	public void OnCreated()
	{
		mSnowballController = GetComponent<SnowballController>();
	}

	public int GetPoolPriority()
	{
		return 1;
	}
}
