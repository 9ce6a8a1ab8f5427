using UnityEngine;

/// <summary>
/// A wool sprite that is shown only at one wool size.
/// </summary>
public class SheepWoolSprite : MonoBehaviour
{
	public WoolSizeController.WoolSize woolSize;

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
