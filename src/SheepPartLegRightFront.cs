using UnityEngine;

/// <summary>
/// Marks the right foreleg in the sheep rig, so that states and controllers can find it.
/// </summary>
public class SheepPartLegRightFront : MonoBehaviour
{
}
