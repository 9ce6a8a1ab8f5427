/*
 * Wool collectable: sets its resource type to Wool before base Start runs, so the type is already
 * set while base setup runs.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Interact/InputHandler/CollectableObjects/WoolInputHandler")]
public class WoolInputHandler : ResourceInputHandler {

	#region implemented abstract members of ResourceInputHandler
	
	protected override void Start()
	{
        resourceType = Resource.Wool;
		base.Start();
	}
	
	#endregion

}
