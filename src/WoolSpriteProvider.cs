using UnityEngine;

/// <summary>
/// The main wool sprite of an adult sheep per wool size, awake and asleep (indexed by
/// WoolSizeController.WoolSize).
/// </summary>
public class WoolSpriteProvider : ScriptableObject
{
	public Sprite[] woolSprites = new Sprite[0];
	public Sprite[] sleepingWoolSprites = new Sprite[0];

	public Sprite GetSpriteForWoolSize(WoolSizeController.WoolSize woolSize)
	{
		return GetSprite(woolSprites, woolSize);
	}

	public Sprite GetSleepingSpriteForWoolSize(WoolSizeController.WoolSize woolSize)
	{
		return GetSprite(sleepingWoolSprites, woolSize);
	}

	private static Sprite GetSprite(Sprite[] sprites, WoolSizeController.WoolSize woolSize)
	{
		int index = (int)woolSize;
		if (sprites == null || index < 0 || index >= sprites.Length)
		{
			return null;
		}
		return sprites[index];
	}
}
