/*
 * Only levels below -50 have an effect. Below -60 the state is Lethal and mood falls linearly to
 * -3 at -100, while health and wool changes stay zero. The drift rate is cleared only at -50 or
 * above, when the move runs against it.
 */
using System;
using UnityEngine;

[Serializable]
public class EnergySheepValue : SheepValue {
	private const float MAX_MOOD_CHANGE = -3f;
	
	private bool _isSleepy;
	
	public State state = State.Normal;
	
	public bool isSleepy {
		get {
			if(_value < -50f) {
				_isSleepy = true;
			}
			else {
				_isSleepy = false;
			}
			
			return _isSleepy;
		}
	}

	public override void setValue(float newValue)
	{
		State newState = State.Normal;
		moodChange = 0;
		healthChange = 0;
		woolChange = 0;
		
		if(newValue < -60)
		{
			newState = State.Lethal;
			
			// At -80, f is 0.5 and mood is -1.5. Levels under -100 count as -100, so f never
			// exceeds 1.
			float f = (Mathf.Max(newValue, -100f) - -60) / -40f;
			moodChange = MAX_MOOD_CHANGE * f;
		}
		else if(newValue < -50) {
			newState = State.Low;
		}
		else if(Mathf.Sign(newValue - _value) != Mathf.Sign(valueChangeOverTime)) {
			valueChangeOverTime = 0;
		}
		
		_value = Mathf.Clamp(newValue, -100, 100);
		state = newState;
		
		//lock final value at -49
		if(constrainValue && _value <= -49) {
			_value = -49;
			state = State.Normal;
		}
	}
}
