using UnityEngine;

/// <summary>
/// Marks the left ear in the sheep rig, so that states and controllers can find it.
/// </summary>
public class SheepPartEarLeft : MonoBehaviour
{
}
