/*
 * Keeps the level between -100 and 0, and with constrainValue any level at or below -49 becomes
 * -49.
 */
using System;
using UnityEngine;

[Serializable]
public class HealthSheepValue : SheepValue {
	override public void setValue(float newValue)
	{
		_value = Mathf.Clamp(newValue, -100, 0);

		//lock final value at -49
		if(constrainValue && _value <= -49) {
			_value = -49;
		}
    }
}
