/*
 * Base for shop items used on sheep, targeting both adult and baby sheep.
 */
using UnityEngine;

public abstract class ShopItemSheep : ShopItem
{
	public override int GetHighlightBitMask() 
	{
		return HighlightProperties.HIGHLIGHT_SHEEP_ADULT | HighlightProperties.HIGHLIGHT_SHEEP_BABY;
	}
}
