using UnityEngine;

/// <summary>
/// Layer indices are looked up by name once; NameToLayer returns -1 if a layer name is not defined.
/// </summary>
public class LayerID {
	
	/// <summary>
	/// The default layer.
	/// </summary>
	public static readonly int Default	= LayerMask.NameToLayer("Default");
	
	/// <summary>
	/// Every object except the LoadingScreen is on this layer.
	/// </summary>
	public static readonly int UI		= LayerMask.NameToLayer("UI");
	
	/// <summary>
	/// IMPORTANT! Instead of RayCastAll on every gameObject, we use this layer for collision checking to improve the game performance.
	/// </summary>
	public static readonly int RaycastOnly = LayerMask.NameToLayer("RaycastOnly");
	
	/// <summary>
	/// This layer is used while taking screenshots, to disable some layers to get better snapshots.
	/// </summary>
	public static readonly int ExcludeFromScreenshot = LayerMask.NameToLayer("ExcludeFromScreenshot");
	
	/// <summary>
	/// This layer is used for object, that interact with a ball of wool.
	/// </summary>
	public static readonly int ColorZone = LayerMask.NameToLayer("ColorZone");
	
	/// <summary>
	/// This layer is used for grass and object on top of tiles.
	/// </summary>
	public static readonly int Terrain = LayerMask.NameToLayer("Terrain");
	
	/// <summary>
	/// Used for collision checks with 3D objects.
	/// </summary>
	public static readonly int CollisionObject3D = LayerMask.NameToLayer("CollisionObject3D");
}
