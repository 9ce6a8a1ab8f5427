/*
 * Highlights as a prop only while enabled, and logs each mask query.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Interact/InputHandler/HighlightableBounceOnTap")]
public class HighlightableBounceOnTap : BounceOnTap, Highlightable
{
    public int GetHighlightMask()
    {
        Debug.Log("highlight mask is " + enabled);
        return enabled ? HighlightProperties.HIGHLIGHT_PROPS : 0;
    }
}
