/*
 * Raises OnEvent for each accepted strike; nothing happens without subscribers.
 */
using System;
using UnityEngine;

public class EventDispatcherThunderTarget : ThunderTarget {

	public event Action OnEvent;

	protected override void HitByThunder (int identifier)
	{
		if (OnEvent != null)
			OnEvent();
	}
}
