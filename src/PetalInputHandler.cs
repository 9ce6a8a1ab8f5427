/*
 * Petal collectable: after base setup, sets its resource type to Petal.
 */
using UnityEngine;

public class PetalInputHandler : ResourceInputHandler {
	
	#region implemented abstract members of ResourceInputHandler

	protected override void Start()
	{
		base.Start();
		resourceType = Resource.Petal;
	}

    #endregion
}
