/*
 * Fountain prop that highlights as a toy and, when the pool creates it, caches its DecayHandler in
 * the inherited field; its activation hooks do nothing.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Items/FountainProp")]
public class FountainProp : SheepTargetProp, Highlightable, IPoolable
{
	public int GetHighlightMask()
	{
		return HighlightProperties.HIGHLIGHT_TOYS;
	}
	
	#region Highlightable
	public void OnActivated ()
	{

	}
	
	public void OnDeactivated ()
	{

	}
	#endregion
	
	#region IPoolable	   
	public void OnCreated() 
	{
		mDecayHandler = GetComponent<DecayHandler>();
	}
	
	public int GetPoolPriority() { return 1; }
	#endregion
}
