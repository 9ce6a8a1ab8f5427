using UnityEngine;

/// <summary>
/// Marks the right hind leg in the sheep rig, so that states and controllers can find it.
/// </summary>
public class SheepPartLegRightBack : MonoBehaviour
{
}
