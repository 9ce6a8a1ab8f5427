/*
 * Makes a UI input module highlightable, always reporting the HIGHLIGHT_CLOUD mask.
 */
using UnityEngine;

public class ShopHighlightable : UIInputModule, Highlightable
{
	public int GetHighlightMask()
	{
		return HighlightProperties.HIGHLIGHT_CLOUD;
	}
}
