using UnityEngine;


/// <summary>
/// Any object that will get dripping wet when it is rained on, should have this script.
/// </summary>
[AddComponentMenu("")]
public abstract class RainTarget : MonoBehaviour {

	/// <summary>
	/// The rain amount the object has.
	/// </summary>
	[HideInInspector]
	public float rainAmount = 0.0f;

	/// <summary>
	/// Max rain amount.
	/// </summary>
	[HideInInspector]
	public float maxRainAmount = 100.0f;

	/// <summary>
	/// How much will be reduced per second.
	/// </summary>
	[HideInInspector]
	public float rainLostPerSecond = 20.0f;

	/// <summary>
	/// Will be true after rainAmount has reached at least 50% of maxRainAmount and false when rainAmount reaches 25% or lower
	/// </summary>
	[HideInInspector]
	public bool isDrenched = false;

	/// <summary>
	/// This will be called when rainAmount reaches maxRainAmount.
	/// </summary>
	public abstract void OnMaxRainAmountReached();
	/// <summary>
	/// This will be called when enough rain amount has been added so that the raintarget will be drenched
	/// </summary>
	public abstract void OnDrench();

	/// <summary>
	/// This is called when something is raining onto the RainTarget.
	/// </summary>
	/// <returns>The amount that was actually added to the raintarget, e.g. if the raintarget was already full at 80 and 50 should be added the function will return 20</returns>
	/// <param name="amount">Amount of rain that hit the target.</param>
	public virtual float HitByRain(float amount) {
		// Rain is only added while below max; at or above max nothing changes and the return is 0.
		float oldRainAmount = rainAmount;
		if (rainAmount < maxRainAmount) {
			rainAmount += amount;
			// Drench fires once on crossing above half of max (50 with the default 100); it stays
			// set until drying to a quarter, so the flag cannot flicker around one threshold.
			if (!isDrenched && rainAmount > maxRainAmount*0.5f) {
				isDrenched = true;
				OnDrench();
			}
			// OnMaxRainAmountReached runs before the clamp, so an override still sees the
			// overshoot; it fires only when strictly above max, and exactly 100 does not trigger
			// it.
			if (rainAmount > maxRainAmount) {
				OnMaxRainAmountReached();
				rainAmount = maxRainAmount;
			}
		}
		// Measured after the clamp: at 80 of 100, a hit of 50 returns 20.
		return rainAmount - oldRainAmount;
	}

	protected virtual void ReduceRainAmount(float dt) {
		if (rainAmount > 0.0f) {
			rainAmount -= dt * rainLostPerSecond;
			// Checked before clamping at zero; 25 with the default max clears the flag.
			if (isDrenched && rainAmount <= maxRainAmount * 0.25f) {
				isDrenched = false;
			}
			if (rainAmount < 0.0f) {
				rainAmount = 0.0f;
			}
		}
	}
}
