/*
 * Stores the level in -60..100, or -49 when constrained. Mood rises by 3 only on a rise that
 * starts below -50, and every other call leaves moodChange at zero.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class PlaySheepValue : SheepValue {
	public static float MAX_MOOD_CHANGE = 3f;

	public override bool IsImportant() {
		return value < 0;
	}
	
	public override void setValue(float newValue)
	{		
		float oldValue = _value;
		_value = Mathf.Clamp(newValue, -60, 100);

		//lock final value at -49
		if(constrainValue && _value <= -49) {
			_value = -49;
		}

		moodChange = 0;
		
		if(oldValue < newValue && oldValue < -50) {
			moodChange = MAX_MOOD_CHANGE;
		}
	}

	public override float ReduceValueLossDuringTutorial() {
		return 0.5f;
	}
}
