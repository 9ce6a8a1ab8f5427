/*
 * Models poisoning. Below -80 it applies the full losses of mood -3, health -1 and wool -1. From
 * -80 to -50 the losses scale linearly from the -40 mark. Between -50 and -40 the same scaling
 * applies only while the isPoisoned latch is on. The level is clamped to -100..100, and Reset also
 * clears the latch.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class PoisonSheepValue : SheepValue {
	private const float MAX_MOOD_CHANGE = -3f;
	private const float MAX_HEALTH_CHANGE = -1f;
	private const float MAX_WOOL_CHANGE = -1f;
	public const float LIMIT_LITTLE = -40;
	
	private bool _isPoisoned;
	
	public State state = State.Normal;

	public override Type tutorialType {
		get {
			return typeof(TutorialPoison);
		}
	}

	/// <summary>
	/// The latch turns on once the stored level is below -50 and turns off only above -40, so
	/// between those limits it keeps its last value. It updates only when read.
	/// </summary>
	public bool isPoisoned {
		get {
			if(_isPoisoned && _value > LIMIT_LITTLE) {
				_isPoisoned = false;
			}
			else if(!_isPoisoned && _value < -50) {
				_isPoisoned = true;
			}
			
			return _isPoisoned;
		}
	}
	
	public override void setValue(float newValue)
	{
		State newState = State.Normal;
		
		moodChange = 0;
		healthChange = 0;
		woolChange = 0;
		
		if(newValue < -80) {
			newState = State.Lethal;
			
			moodChange = MAX_MOOD_CHANGE;
			healthChange = MAX_HEALTH_CHANGE;
			woolChange = MAX_WOOL_CHANGE;
		}
		else if(newValue < -50) {
			newState = State.Low;
			
			// f grows from 0 at -40 to 1 at -80. At -60, f is 0.5, which gives mood -1.5, health
			// -0.5 and wool -0.5.
			float f = (newValue - LIMIT_LITTLE) / LIMIT_LITTLE;
			
			moodChange = Mathf.Lerp(0, MAX_MOOD_CHANGE, f);
			healthChange = Mathf.Lerp(0, MAX_HEALTH_CHANGE, f);
			woolChange = Mathf.Lerp(0, MAX_WOOL_CHANGE, f);
		}
		else if(newValue < LIMIT_LITTLE)
		{
			// This reads the previous stored level, since _value is assigned only later. After a
			// stored -55, a call with -45 finds the latch on and gives f = 0.125, so mood is
			// -0.375.
			if(isPoisoned) {
				float f = (newValue - LIMIT_LITTLE) / LIMIT_LITTLE;
				
				moodChange = Mathf.Lerp(0, MAX_MOOD_CHANGE, f);
				healthChange = Mathf.Lerp(0, MAX_HEALTH_CHANGE, f);
				woolChange = Mathf.Lerp(0, MAX_WOOL_CHANGE, f);
			}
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

	public override void Reset() {
		base.Reset ();
		_isPoisoned = false;
	}

	public override float ReduceValueLossDuringTutorial() {
		return 1;
	}
}
