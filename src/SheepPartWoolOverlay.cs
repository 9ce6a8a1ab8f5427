using UnityEngine;

/// <summary>
/// Marks a wool overlay (hidden while the sheep sleeps) in the sheep rig, so that states and controllers can find it.
/// </summary>
public class SheepPartWoolOverlay : MonoBehaviour
{
}
