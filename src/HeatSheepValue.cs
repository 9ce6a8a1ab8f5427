/*
 * Models warmth. Below -50 the sheep loses mood, health and wool in proportion to the level, and
 * from -80 down the losses are the full -3, -1 and -1. The level is capped at 25 instead of 100.
 * isFreezing reads healthChange, so it is true only after setValue has produced a health loss.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class HeatSheepValue : SheepValue {
	[NonSerialized]
	public static readonly float[] heatByWoolsize = new float[] {0, 3 / 4f, 3 / 2f, 1.75f, 2, 2.25f};
	
	private const float MAX_MOOD_CHANGE = -3f;
	private const float MAX_HEALTH_CHANGE = -1f;
	private const float MAX_WOOL_CHANGE = -1f;
	private const float MAX_HEAT = 25f;
	
	private bool _isFreezing;
	
	public State state = State.Normal;
	
	public bool isFreezing {
		get {
			if(healthChange < 0) {
				_isFreezing = true;
			}
			else {
				_isFreezing = false;
			}
			
			return _isFreezing;
		}
	}

	public override Type tutorialType {
		get {
			return typeof(TutorialHeat);
		}
	}

	public override bool IsImportant() {
		return value < -25f;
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
			
			// f runs from 0 at -50 to 1 at -80. At -65, f is 0.5, which gives mood -1.5, health
			// -0.5 and wool -0.5.
			float f = (newValue - -50) / -30f;
			
			moodChange = MAX_MOOD_CHANGE * f;
			healthChange = MAX_HEALTH_CHANGE * f;
			woolChange = MAX_WOOL_CHANGE * f;
		}
		else if(Mathf.Sign(newValue - _value) != Mathf.Sign(valueChangeOverTime)) {
			valueChangeOverTime = 0;
		}
		
		// Compares against the unclamped newValue, so any rise cancels the health loss while the
		// mood and wool losses stay.
		if(newValue - _value > 0 && healthChange < 0) {
			healthChange = 0;
		}
		
		_value = Mathf.Clamp(newValue, -100, MAX_HEAT);
		state = newState;
		
		//lock final value at -49
		if(constrainValue && _value <= -49) {
			_value = -49;
			state = State.Normal;
		}
	}

	public override float ReduceValueLossDuringTutorial() {
		return 1;
	}
}
