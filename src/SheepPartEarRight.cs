using UnityEngine;

/// <summary>
/// Marks the right ear in the sheep rig, so that states and controllers can find it.
/// </summary>
public class SheepPartEarRight : MonoBehaviour
{
}
