using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hands out the attention slots: only a few sheep at a time show a need in a thought bubble.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/SheepNeedManager")]
public class SheepNeedManager : MonoBehaviour
{
	public int maxAttentionSlots = 2;

	private readonly List<SheepNeedHandler> mHolders = new List<SheepNeedHandler>();

	public bool RequestAttentionSlot(SheepNeedHandler handler)
	{
		// Slots of sheep that are gone are free again.
		mHolders.RemoveAll(h => h == null || !h.isActiveAndEnabled);

		if (mHolders.Contains(handler))
		{
			return true;
		}
		if (mHolders.Count >= maxAttentionSlots)
		{
			return false;
		}
		mHolders.Add(handler);
		return true;
	}

	public void ReleaseAttentionSlot(SheepNeedHandler handler)
	{
		mHolders.Remove(handler);
	}
}
