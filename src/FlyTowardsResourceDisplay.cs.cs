/*
 * Flies a collected resource to its HUD counter. It re-aims every frame at the counter's current
 * screen position, and on arrival it plays a sound, adds one unit of the resource and removes one
 * temporary unit.
 */
using UnityEngine;

public class FlyTowardsRessourceDisplay : FlyTowardsScreenPosition {

	public Resource resourceType = Resource.Gem;
	
	[SaveGameValue]
	public Resource _resourceType
	{
		get { return resourceType; }
		set { resourceType = value; }
	}
	
	public void Init(Resource resource)
	{
		resourceType = resource;
		Init(GlobalGameObjects.UICamera.WorldToScreenPoint(GlobalGameObjects.ResourceDisplay.GetResourceDisplayPosition(resourceType)));
	}

	protected override void Update ()
	{
		if (!isInHud && Time.timeScale <= 0f)
			return;

		// The target is recomputed before base.Update uses it, so a counter that moves on screen
		// is still reached.
		mTargetScreenPosition = GlobalGameObjects.UICamera.WorldToScreenPoint(GlobalGameObjects.ResourceDisplay.GetResourceDisplayPosition(resourceType));
		base.Update();
	}

	protected override void OnArrived()
	{
		base.OnArrived();

		DarkTonic.MasterAudio.MasterAudio.PlaySound("ResourceArrives");
		GlobalGameObjects.ResourceManager.AddResource(resourceType, 1, true);
		GlobalGameObjects.ResourceManager.RemoveTemporary(resourceType, 1);
	}
}
