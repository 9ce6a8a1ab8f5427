using UnityEngine;

/// <summary>
/// Marks the left foreleg in the sheep rig, so that states and controllers can find it.
/// </summary>
public class SheepPartLegLeftFront : MonoBehaviour
{
}
