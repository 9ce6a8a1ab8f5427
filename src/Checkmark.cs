using UnityEngine;

/// <summary>
/// Where the checkmark of a quest's progress appears, relative to the object that made the
/// progress: above a sheep's head, or just above a plant or other low object.
/// </summary>
public static class Checkmark
{
	public static readonly Vector3 OFFSET_SHEEP = new Vector3(0f, 1.1f, -0.5f);
	public static readonly Vector3 OFFSET_PLANT = new Vector3(0f, 0.6f, -0.5f);
}
