using UnityEngine;

/// <summary>
/// Marks the collider by which the tail is grabbed in the sheep rig, so that states and controllers can find it.
/// </summary>
public class SheepPartTailCollider : MonoBehaviour
{
}
