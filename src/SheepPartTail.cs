using UnityEngine;

/// <summary>
/// Marks the tail in the sheep rig, so that states and controllers can find it.
/// </summary>
public class SheepPartTail : MonoBehaviour
{
}
