/*
 * Turns a new need level into a State and the mood, health and wool changes. Positive levels add
 * health, and above 50 they also add mood and wool. Below -50 they take these away in three steps.
 * The level is stored clamped to -100..100, and with constrainValue it is held at -49.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class CriticalSheepValue : SheepValue {
	private const float MAX_MOOD_CHANGE = -3f;
	private const float MAX_HEALTH_CHANGE = -1f;
	private const float MAX_WOOL_CHANGE = -3f;
	
	public State state = State.Normal;

	public override bool IsImportant() {
		return value < -25f;
	}
	
	public override void setValue(float newValue)
	{
		State newState = State.Normal;
		
		moodChange = 0;
		healthChange = 0;
		woolChange = 0;
		
		if(newValue > 0) {
			healthChange = 0.25f * newValue / 100f;
			
			if(newValue > 50) {
				newState = State.Satisfied;
				
				moodChange = 1;
				woolChange = 0.05f;
			}
		}
		else if(newValue < -80) {
			newState = State.Lethal;
			
			moodChange = MAX_MOOD_CHANGE;
			healthChange = MAX_HEALTH_CHANGE;
			woolChange = MAX_WOOL_CHANGE;
		}
		else if(newValue < -60) {
			newState = State.VeryLow;
			
			// f runs from 0 at -60 to 1 at -80. For -70, f is 0.5, which gives mood -4, health
			// -0.5 and wool -2.
			float f = (newValue - -60) / -20f;
			
			moodChange = Mathf.Lerp(-5, MAX_MOOD_CHANGE, f);
			healthChange = MAX_HEALTH_CHANGE * f;
			woolChange = Mathf.Lerp(-1, MAX_WOOL_CHANGE, f);
		}
		else if(newValue < -50) {
			newState = State.Low;
			
			moodChange = -1.5f;
			woolChange = -1;
		}
		
		// Math.Sign gives 0 for an unchanged level, so repeating the same value while a drift rate
		// is set also clears that rate. A rising level cancels any health loss.
		int sign1 = Math.Sign(newValue - _value);
		if(sign1 != Math.Sign(valueChangeOverTime)) {
			valueChangeOverTime = 0;
		}
		if(sign1 > 0 && healthChange < 0) {
			healthChange = 0;
		}

		_value = Mathf.Clamp(newValue, -100, 100);
		state = newState;
		
		//lock final value at -49
		if(constrainValue && _value <= -49) {
			_value = -49;
			state = State.Normal;
		}
	}

	public override void Reset() {
		base.Reset ();
		state = State.Normal;
	}

	public override float ReduceValueLossDuringTutorial() {
		return 1;
	}
}
