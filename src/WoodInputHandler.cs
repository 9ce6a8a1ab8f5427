/*
 * Wood collectable: after base setup, sets its resource type to Wood.
 */
using UnityEngine;

public class WoodInputHandler : ResourceInputHandler {
	
	#region implemented abstract members of ResourceInputHandler
	
	protected override void Start()
	{
		base.Start();
		resourceType = Resource.Wood;
	}
	
	#endregion

}
