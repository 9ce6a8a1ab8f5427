/*
 * A flying handler for hearts, with priority 100 and the heart highlight mask.
 */
using UnityEngine;


public class HeartInputHandler : FlyingInputHandler, Highlightable
{
	protected override void Start()
	{
		base.Start();
		mPriority = 100;
	}
	
	public int GetHighlightMask()
	{
		return HighlightProperties.HIGHLIGHT_HEART;
	}
}
