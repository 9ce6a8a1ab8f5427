using UnityEngine;

/// <summary>
/// Sits on the collider object of a shadow, so that what touches the shadow (e.g. AbsorbShadow)
/// finds the shadow's generator.
/// </summary>
[AddComponentMenu("CloudsAndSheep/World/ShadowObject")]
public class ShadowObject : MonoBehaviour
{
	public ShadowMeshGenerator shadowCaster;
}
