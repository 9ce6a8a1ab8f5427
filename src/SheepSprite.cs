using UnityEngine;

/// <summary>
/// Marks a sprite of the sheep rig: body sprites take the skin colour, all others the wool colour
/// (ColorizableSheep).
/// </summary>
public class SheepSprite : MonoBehaviour
{
	public enum SpriteType
	{
		kBody,
		kWool
	}

	public SpriteType spriteType = SpriteType.kWool;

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
