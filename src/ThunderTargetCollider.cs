using UnityEngine;

/// <summary>
/// Carrier for a thunder target.
/// 
/// Should be attached to a gameobject with a Collider, 
/// which can then be forwarded to the target.
/// </summary>
public class ThunderTargetCollider : MonoBehaviour {

	public ThunderTarget target;
}
