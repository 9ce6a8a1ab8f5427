using UnityEngine;

/// <summary>
/// A state that acts on an item (food, water, a toy, a fire …).
/// </summary>
public abstract class TargetState : ISheepState
{
	public Item target;

	/// <summary>
	/// The target is gone or no longer usable.
	/// </summary>
	protected bool IsTargetLost()
	{
		return target == null || !target.enabled || !target.gameObject.activeInHierarchy;
	}

	/// <summary>
	/// The sheep takes up to amount of the consumable; its factors turn what was taken into food,
	/// water, love, mood, health and poison. An emptied consumable is removed. Returns what was
	/// taken.
	/// </summary>
	protected float Consume(Consumable consumable, float amount)
	{
		if (consumable == null)
		{
			return 0f;
		}

		float taken = Mathf.Min(amount, consumable.consumeValue);
		if (taken <= 0f)
		{
			return 0f;
		}

		mFlockSheep.food.value += consumable.foodFactor * taken;
		mFlockSheep.water.value += consumable.waterFactor * taken;
		mFlockSheep.love.value += consumable.loveFactor * taken;
		mFlockSheep.health.value += consumable.healthFactor * taken;
		// A poisonous consumable lowers the poison value (poisoned below -50), an antidote (negative factor) raises it.
		mFlockSheep.poison.value -= consumable.poisonFactor * taken;
		mFlockSheep.mood = Mathf.Clamp(mFlockSheep.mood + consumable.moodFactor * taken, FlockSheep.MOOD_MIN, FlockSheep.MOOD_MAX);

		consumable.consumeValue -= taken;
		if (consumable.consumeValue <= 0f)
		{
			consumable.Remove();
		}
		return taken;
	}

	/// <summary>
	/// The sheep no longer walks towards or looks at its target.
	/// </summary>
	protected override void EndState(ISheepState nextState)
	{
		SheepMover mover = GetComponent<SheepMover>();
		if (mover != null)
		{
			mover.ResetTarget();
		}
	}
}
