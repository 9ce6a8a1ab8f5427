using UnityEngine;

/// <summary>
/// One object that a sheep touches in this frame.
/// </summary>
public class CollisionInformation
{
	public GameObject gameObject { get; private set; }
	public Vector3 point { get; private set; }

	public CollisionInformation(GameObject other, Vector3 contactPoint)
	{
		gameObject = other;
		point = contactPoint;
	}
}
