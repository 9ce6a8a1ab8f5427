using UnityEngine;

/// <summary>
/// Marks the left hind leg in the sheep rig, so that states and controllers can find it.
/// </summary>
public class SheepPartLegLeftBack : MonoBehaviour
{
}
