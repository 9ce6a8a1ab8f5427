/*
 * Sets up a full-screen blocker that claims every input at a fixed high priority, using a flat box
 * collider that gets hit.
 */
using UnityEngine;

public class ModalPlaneInputHandler : InputHandler
{
	public override bool WantsToClaim()
	{
		return true;
	}
	
	protected override float GetInputValue(Vector3 screenPosition)
	{
		return 1.0f;
	}
	
	protected override void Start()
	{
		base.Start();

		// Set after base.Start so that it replaces whatever priority the base class assigned.
		mPriority = 11999.0f;

		BoxCollider collider = gameObject.AddComponent<BoxCollider>();
		collider.size = new Vector3( 1, 1, 0 );
	}
}
