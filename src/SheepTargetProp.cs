/*
 * A prop that sheep can use only while enabled and not decayed. It names its use action by a text
 * asset whose name is resolved to a type.
 */
using UnityEngine;
using System;

public class SheepTargetProp : Prop
{
	[SerializeField]
	public TextAsset UseActionScript;
	
	public Type UseAction
	{
		get
		{
			// Type.GetType returns null when the asset name matches no loadable type.
			return Type.GetType(UseActionScript.name);
		}
	}
	
	protected DecayHandler mDecayHandler = null;
	
	protected virtual void Start() {
		mDecayHandler = GetComponent<DecayHandler>();
	}

	public virtual bool CanBeUsed(Vector3 position) {
		bool decayed = false;
		if(mDecayHandler != null)
		{
			decayed = mDecayHandler.isDecayed;
		}

		return enabled && !decayed;
	}
}
