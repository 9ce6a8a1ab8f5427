using UnityEngine;

/// <summary>
/// Marks a wool sprite of the sheep rig with the part of the body it covers.
/// </summary>
public class SheepWoolPart : MonoBehaviour
{
	public WoolSizeController.WoolPart woolPart;

	private SpriteRenderer mSpriteRenderer;

	public SpriteRenderer spriteRenderer
	{
		get
		{
			if (mSpriteRenderer == null)
			{
				mSpriteRenderer = GetComponent<SpriteRenderer>();
			}
			return mSpriteRenderer;
		}
	}
}
