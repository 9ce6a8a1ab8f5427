using UnityEngine;

/// <summary>
/// Lets an object sparkle while an adventure points at it: the glitter is a child made from the prefab.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Effects/GlitterEffect")]
public class GlitterEffect : MonoBehaviour
{
	public GameObject glitterPrefab;
	public Vector3 offset = Constant.Vector3.zero;

	GameObject mGlitter;

	public void AddGlitterEffect()
	{
		if (mGlitter != null || glitterPrefab == null)
		{
			return;
		}
		mGlitter = (GameObject)Instantiate(glitterPrefab, transform.position + offset, Constant.Quaternion.identity);
		mGlitter.transform.parent = transform;
	}

	public void RemoveGlitterEffect()
	{
		if (mGlitter != null)
		{
			Destroy(mGlitter);
			mGlitter = null;
		}
	}
}
