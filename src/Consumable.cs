using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An item that sheep eat or drink from. It holds an amount (consumeValue, up to maxConsumeValue)
/// and factors that say how much each unit consumed gives to the sheep's needs; the need values
/// it offers are the factors times the amount left.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Items/Consumable")]
public class Consumable : Item, IPoolable
{
	public float foodFactor = 0f;
	public float waterFactor = 0f;
	public float loveFactor = 0f;
	public float moodFactor = 0f;
	public float healthFactor = 0f;
	// Negative poison is an antidote.
	public float poisonFactor = 0f;
	public float maxConsumeValue = 100f;
	// When set, sheep only investigate the item instead of eating or drinking it.
	public bool forceInvestigate = false;

	[SerializeField]
	private float mConsumeValue = 100f;

	/// <summary>
	/// The amount left, kept between 0 and maxConsumeValue; the look follows every change.
	/// </summary>
	public float consumeValue
	{
		get { return mConsumeValue; }
		set
		{
			mConsumeValue = Mathf.Clamp(value, 0f, maxConsumeValue);
			UpdateVisual();
		}
	}

	public float foodValue
	{
		get { return foodFactor * mConsumeValue; }
	}

	public float waterValue
	{
		get { return waterFactor * mConsumeValue; }
	}

	public float loveValue
	{
		get { return loveFactor * mConsumeValue; }
	}

	// The scale of the full consumable, taken the first time the look is updated.
	private Vector3 mFullScale;
	private bool mHasFullScale = false;

	/// <summary>
	/// Shows how much is left: the consumable shrinks to half its size as it is used up.
	/// </summary>
	public virtual void UpdateVisual()
	{
		if (!mHasFullScale)
		{
			mFullScale = transform.localScale;
			mHasFullScale = true;
		}
		float fill = maxConsumeValue > 0f ? mConsumeValue / maxConsumeValue : 0f;
		transform.localScale = mFullScale * Mathf.Lerp(0.5f, 1f, fill);
	}

	/// <summary>
	/// Takes the consumable off the pasture: back into its pool, or destroyed if it has none.
	/// </summary>
	public virtual void Remove()
	{
		enabled = false;
		ObjectPool.GetInstance().TryToPoolObject(gameObject);
	}

	/// <summary>
	/// Food sources within radius, closest first.
	/// </summary>
	public static TargetedItem<Consumable>[] FindFood(float radius, Vector3 position, IItemUser itemUser)
	{
		return FindSorted(radius, position, itemUser, consumable => consumable.foodValue > 0f);
	}

	/// <summary>
	/// Water sources within radius, closest first.
	/// </summary>
	public static TargetedItem<Consumable>[] FindWater(float radius, Vector3 position, IItemUser itemUser)
	{
		return FindSorted(radius, position, itemUser, consumable => consumable.waterValue > 0f);
	}

	private static TargetedItem<Consumable>[] FindSorted(float radius, Vector3 position, IItemUser itemUser, Predicate<Consumable> match)
	{
		List<TargetedItem<Consumable>> found = FindInRadius<Consumable>(radius, position, itemUser);
		found.RemoveAll(targeted => targeted.targetObject.forceInvestigate || !match(targeted.targetObject));
		found.Sort((a, b) => (a.targetObject.transform.position - position).sqrMagnitude.CompareTo((b.targetObject.transform.position - position).sqrMagnitude));
		return found.ToArray();
	}

	#region IPoolable
	public virtual void OnCreated()
	{
		mConsumeValue = maxConsumeValue;
	}

	public virtual void OnActivated()
	{
		enabled = true;
		UpdateVisual();
	}

	/// <summary>
	/// A pooled consumable comes back full the next time it is used.
	/// </summary>
	public virtual void OnDeactivated()
	{
		mConsumeValue = maxConsumeValue;
	}

	public int GetPoolPriority()
	{
		return (int)PoolController.ePoolPersistence.kSceneObjectsLowPriority;
	}
	#endregion

	/// <summary>
	/// The loaded amount is shown at once (used by SaveableConsumable).
	/// </summary>
	public virtual void OnLoad(List<Type> attributes)
	{
		UpdateVisual();
	}
}
