/*
 * Base for a sheep's need levels. It holds a level in -100..100, the per-tick mood, wool and
 * health changes that subclasses derive in setValue, and a drift rate valueChangeOverTime. Update
 * applies the drift rate each tick while easing it toward valueChangeOverTimeTarget. Writes
 * through value, Reset, CopyValuesTo and the + and - operators all go through the virtual
 * setValue, so subclass clamps and states are applied each time. The default fields feed Reset.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class SheepValue {
	
	public enum State {
		Satisfied,
		Normal,
		Low,
		VeryLow,
		Lethal
	}
	
	public const float LIMIT_MIN = -100;
	public const float LIMIT_LETHAL = -80;
	public const float LIMIT_VERY_LOW = -60;
	public const float LIMIT_LOW = -50;
	public const float LIMIT_SATISFIED = 50;
	public const float LIMIT_MAX = 100;
	
	private const float VALUE_CHANGE_OVER_TIME_TARGET_DELAY = 5; // sek bis valueChangeOverTime von null o. valChngTimeTarget aus auf valChngTimeTarget ansteigt
	private const float VALUE_CHANGE_OVER_TIME_MIN = -100;
	private const float VALUE_CHANGE_OVER_TIME_MAX =	0;
	
	/// <summary>
	/// When true, setValue turns any stored level at or below -49 into -49.
	/// </summary>
	public bool constrainValue = false;
	
	[SerializeField]
	protected float _value = 0;
		
	public float valueInLastFrame;
	
	public float moodChange = 0;
	public float woolChange = 0;
	public float healthChange = 0;
	
	public float valueChangeOverTime = 0;
	public float valueChangeOverTimeTarget = 0;

	public float speed = 1;
		
	public bool hasAttentionSlot = false;
	
	public FlockSheep.Needs need;
	
	private Type _tutorialType;

	[HideInInspector]
	public float defaultMoodChange;
	[HideInInspector]
	public float defaultWoolChange;
	[HideInInspector]
	public float defaultHealthChange;
	[HideInInspector]
	public float defaultValueChangeOverTime;
	[HideInInspector]
	public float defaultValueChangeOverTimeTarget;
	[HideInInspector]
	public float defaultSpeed;

	public float defaultValue;

	public float value {
		get {
			return _value;
		}
		set {
			setValue(value);
		}
	}
	
	public virtual Type tutorialType {
		get {
			return _tutorialType;
		}
	}

	public virtual bool IsImportant() {
		return value < LIMIT_LOW;
	}

	public virtual void setValue(float newValue)
	{
		_value = Mathf.Clamp(newValue, LIMIT_MIN, LIMIT_MAX);

		//lock final value at -49
		if(constrainValue && _value <= -49) {
			_value = -49;
		}
	}
	
	//greift auch wenn value konstant (=durch Schafaktion ausgeglichen) verändert wird
	public void Update(float dt, bool decreaseValues = true)
	{	
		//Wachstum
		if(valueChangeOverTime > 0f && value < 0) {
			value = Mathf.Min (value + valueChangeOverTime * dt, 0);
		}
		//Abbau
		else if(valueChangeOverTime < 0f && value > LIMIT_MIN && decreaseValues) {
			value = Mathf.Max(value + valueChangeOverTime * dt, LIMIT_MIN);
		}
		
		//optimiere valueChangeOverTimeTarget
		if(valueChangeOverTime < valueChangeOverTimeTarget) {
			valueChangeOverTime = Mathf.Min(valueChangeOverTime + dt * Mathf.Abs(valueChangeOverTimeTarget) / VALUE_CHANGE_OVER_TIME_TARGET_DELAY, valueChangeOverTimeTarget);
		}
		else if(valueChangeOverTime > valueChangeOverTimeTarget) {
			valueChangeOverTime = Mathf.Max(valueChangeOverTime - dt * Mathf.Abs(valueChangeOverTimeTarget) / VALUE_CHANGE_OVER_TIME_TARGET_DELAY, valueChangeOverTimeTarget);
		}
	}

	public override string ToString()
	{
		return String.Format ("[SheepValue: value={0}]", value);
	}

	public virtual void Reset() {
		// Goes through setValue, so the change fields that call computes are then replaced by the
		// defaults below.
		value = defaultValue;
		
		moodChange = defaultMoodChange;
		woolChange = defaultWoolChange;
		healthChange = defaultHealthChange;

		valueChangeOverTime = defaultValueChangeOverTime;
		valueChangeOverTimeTarget = defaultValueChangeOverTimeTarget;

		speed = defaultSpeed;
		
		hasAttentionSlot = false;
	}

	/// <summary>
	/// Creates other when it is null. The level is written through other's own setValue, and then
	/// this instance's rates and changes overwrite whatever that call computed.
	/// </summary>
	public void CopyValuesTo<T>(ref T other) where T:SheepValue, new() {
		if(other == null) {
			other = new T();
		}

		other.setValue(value);
		other.valueChangeOverTime = valueChangeOverTime;
		other.valueChangeOverTimeTarget = valueChangeOverTimeTarget;

		other.healthChange = healthChange;
		other.moodChange = moodChange;
		other.woolChange = woolChange;
	}

	/// <summary>
	/// Returns the unclamped sum, not the stored value. With value 90, adding 20 stores 100 but
	/// returns 110.
	/// </summary>
	public static float operator +(SheepValue a, float b)
	{   
		float oldValue = a.value;
		float newValue = oldValue + b;
		
		a.setValue(newValue);
		
		return newValue;
	}
	
	public static float operator -(SheepValue a, float b)
	{   
		float oldValue = a.value;
		float newValue = oldValue - b;
		
		a.setValue(newValue);
		
		return newValue;
	}

	public virtual float ReduceValueLossDuringTutorial() {
		return 0;
	}
}
