using UnityEngine;

/// <summary>
/// Sits on the tutorial animation prefab and names the materials its slides are drawn with, so
/// the help board can clip them while it scrolls.
/// </summary>
public class TutorialAnimationData : MonoBehaviour
{
	public Material spriteMaterial;
	public Material textMaterial;
}
