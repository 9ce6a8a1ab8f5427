// Stand-in for CCText (bitmap-font text mesh): base of the modifiers that change a text's mesh after it is built.
using UnityEngine;

/// <summary>
/// Set as a CCText's Modifier; Modify runs each time the text's mesh has been rebuilt.
/// </summary>
public abstract class CCTextModifier : ScriptableObject
{
	public abstract void Modify(CCText text);
}
