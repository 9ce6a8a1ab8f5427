using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Offers one shop item at a reduced price for a while, then, after a pause, another. The offer's
/// time runs only while the game runs and the player is not busy with an item (UpdateDiscountTimer).
/// </summary>
public class DiscountManager : MonoBehaviour
{
	private const float kDiscountDuration = 10f * 60f;
	private const float kPauseBetweenDiscounts = 20f * 60f;
	// Share of the price that the offer takes off.
	private const float kDiscountShare = 0.5f;

	/// <summary>
	/// Raised with true when an offer starts and with false when it ends.
	/// </summary>
	public event Action<bool> OnDiscountChanged;

	public ShopItem currentDiscountItem { get; private set; }

	private float mRemainingTime = 0f;
	private float mPauseTime = kPauseBetweenDiscounts;
	private bool mTimerHeld = false;
	// The discounted item's prices before the offer, restored when it ends.
	private List<ShopItem.CurrencyPrices> mOriginalPrice;

	/// <summary>
	/// Holds the offer's time while the player places or drags an item or the environment
	/// changes (false), and lets it run on afterwards (true).
	/// </summary>
	public void UpdateDiscountTimer(bool forceContinue = false)
	{
		mTimerHeld = !forceContinue;
	}

	/// <summary>
	/// True when the offered item sits in this category or below it.
	/// </summary>
	public bool ShouldFocusDiscountItem(ShopItem.ShopItemCategory category)
	{
		if (currentDiscountItem == null)
		{
			return false;
		}
		ShopItem.ShopItemCategory itemCategory = currentDiscountItem.category;
		while (itemCategory != ShopItem.ShopItemCategory.kNone)
		{
			if (itemCategory == category)
			{
				return true;
			}
			itemCategory = ShopItemCategoryRelations.GetParentCategoryFor(itemCategory);
		}
		return false;
	}

	/// <summary>
	/// Share of the offer's time that is left, 1 at its start and 0 when it ends or none runs.
	/// </summary>
	public float GetRemainingDiscountNormalizedTime()
	{
		return currentDiscountItem == null ? 0f : Mathf.Clamp01(mRemainingTime / kDiscountDuration);
	}

	/// <summary>
	/// The offer's badge moves while the offer's time runs.
	/// </summary>
	public bool ShouldPlayDiscountIconAnimation()
	{
		return currentDiscountItem != null && mRemainingTime > 0f && !mTimerHeld;
	}

	private void Update()
	{
		if (mTimerHeld || GlobalGameObjects.StateHandler == null || GlobalGameObjects.StateHandler.GetState() != StateHandler.State.Game)
		{
			return;
		}

		if (currentDiscountItem != null)
		{
			mRemainingTime -= Time.deltaTime;
			if (mRemainingTime <= 0f)
			{
				EndDiscount();
			}
		}
		else
		{
			mPauseTime -= Time.deltaTime;
			if (mPauseTime <= 0f)
			{
				StartDiscount();
			}
		}
	}

	private void StartDiscount()
	{
		mPauseTime = kPauseBetweenDiscounts;
		ShopItemHolder holder = GlobalGameObjects.ShopItemHolder;
		if (holder == null)
		{
			return;
		}

		// Any unlocked item that allows an offer and costs something.
		List<ShopItem> candidates = new List<ShopItem>();
		ShopItem[] items = holder.GetAllShopItems();
		for (int i = 0; i < items.Length; i++)
		{
			if (items[i].allowDiscount && !items[i].IsLocked() && items[i].itemPrice != null && GetPriceTotal(items[i].itemPrice) > 0)
			{
				candidates.Add(items[i]);
			}
		}
		if (candidates.Count == 0)
		{
			return;
		}

		ShopItem item = candidates[UnityEngine.Random.Range(0, candidates.Count)];
		mOriginalPrice = new List<ShopItem.CurrencyPrices>();
		for (int i = 0; i < item.itemPrice.Count; i++)
		{
			mOriginalPrice.Add(new ShopItem.CurrencyPrices(item.itemPrice[i]));
			item.itemPrice[i].amount = Mathf.CeilToInt(item.itemPrice[i].amount * (1f - kDiscountShare));
		}
		currentDiscountItem = item;
		mRemainingTime = kDiscountDuration;
		GoogleAnalyticsHandler.LogEvent("DISCOUNT", item.identifier, (long)(kDiscountShare * 100f));
		NotifyChanged(item, true);
	}

	private void EndDiscount()
	{
		ShopItem item = currentDiscountItem;
		for (int i = 0; i < item.itemPrice.Count && i < mOriginalPrice.Count; i++)
		{
			item.itemPrice[i].amount = mOriginalPrice[i].amount;
		}
		mOriginalPrice = null;
		mRemainingTime = 0f;
		// The tiles rebuild while the item is still the offered one, then it is cleared.
		NotifyChanged(item, false);
		currentDiscountItem = null;
	}

	private void NotifyChanged(ShopItem item, bool active)
	{
		if (item.OnPriceChanged != null)
		{
			item.OnPriceChanged();
		}
		if (OnDiscountChanged != null)
		{
			OnDiscountChanged(active);
		}
	}

	private static int GetPriceTotal(List<ShopItem.CurrencyPrices> prices)
	{
		int total = 0;
		for (int i = 0; i < prices.Count; i++)
		{
			total += prices[i].amount;
		}
		return total;
	}
}
