// Stand-in for CCText (bitmap-font text mesh): a bitmap font, here a placeholder with fixed metrics.
using UnityEngine;

/// <summary>
/// A bitmap font. No glyph sheets are loaded, so every font has the placeholder metrics: one unit
/// per line, and each character advancing half a line (a space a quarter).
/// </summary>
public class CCFont : ScriptableObject
{
	internal const float kLineHeight = 1f;
	internal const float kCharAdvance = 0.5f;
	internal const float kSpaceAdvance = 0.25f;

	/// <summary>Advance of a character in font units (a line is kLineHeight); control characters take no room.</summary>
	internal static float Advance(char c)
	{
		if (c < ' ')
		{
			return 0f;
		}
		return c == ' ' ? kSpaceAdvance : kCharAdvance;
	}
}
