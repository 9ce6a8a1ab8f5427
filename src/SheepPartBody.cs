using UnityEngine;

/// <summary>
/// Marks the body in the sheep rig, so that states and controllers can find it.
/// </summary>
public class SheepPartBody : MonoBehaviour
{
}
