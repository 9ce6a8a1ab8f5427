using UnityEngine;

/// <summary>
/// Where a speech bubble of a tutorial points to on this object (instead of the object itself).
/// </summary>
public class SpeechBubbleAnchor : MonoBehaviour
{
	public GameObject anchor;
}
