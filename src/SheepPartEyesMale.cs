using UnityEngine;

/// <summary>
/// Marks the eyes of a ram in the sheep rig, so that states and controllers can find it.
/// </summary>
public class SheepPartEyesMale : MonoBehaviour
{
}
