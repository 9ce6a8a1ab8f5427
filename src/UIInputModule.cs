/*
 * Defaults for UI modules: full input value, no resource shop, and continuing during pause.
 */
using UnityEngine;

public class UIInputModule : IInputModule
{
	public override float GetInputValue( Vector3 screenPosition )
	{
		return 1.0f;
	}
	
	public override bool AllowResourceShopToBeOpened()
	{
		return false;
	}
	
	public override bool ContinueOnPause()
	{
		return true;
	}
}
