using UnityEngine;

/// <summary>
/// Marks the head (its first child carries the head sprites and effects) in the sheep rig, so that states and controllers can find it.
/// </summary>
public class SheepPartHead : MonoBehaviour
{
}
