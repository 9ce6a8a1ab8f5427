using System;
using System.Collections;
using System.Collections.Generic;
using galrerel;
using UnityEngine;

/// <summary>
/// The pasture can be enlarged step by step on either side. Each step widens the world bounds of
/// WorldConstraints by increaseWidth, makes room for more sheep, and lets props that stood outside
/// the old fence join the pasture. The steps per side are saved.
/// </summary>
[AddComponentMenu("CloudsAndSheep/World/PastureLimitter")]
public class PastureLimitter : MonoBehaviour, ISavegameSerializeable
{
	public enum PastureSide
	{
		kLeft,
		kRight
	}

	public int maxIncreasesLeft = 3;
	public int maxIncreasesRight = 6;
	// World units the pasture grows per step.
	public float increaseWidth = 3f;
	// Seconds the fence takes to move out.
	public float increaseDuration = 1f;
	// Sheep allowed before the first step and added by each step.
	public int baseMaxSheep = 8;
	public int sheepPerIncrease = 2;
	// The price of the first step; each further step costs this much more again.
	public int basePrice = 100;
	public Resource priceResource = Resource.Wood;

	private int mIncreasesLeft = 0;
	private int mIncreasesRight = 0;
	private float mBaseMinX;
	private float mBaseMaxX;
	private bool mUpdating = false;

	#region savegame
	[SaveGameValue]
	public int _increasesLeft
	{
		get { return mIncreasesLeft; }
		set { mIncreasesLeft = value; }
	}

	[SaveGameValue]
	public int _increasesRight
	{
		get { return mIncreasesRight; }
		set { mIncreasesRight = value; }
	}
	#endregion

	void Awake()
	{
		WorldConstraints constraints = GlobalGameObjects.WorldConstraints;
		mBaseMinX = constraints.worldMin.x;
		mBaseMaxX = constraints.worldMax.x;
	}

	void Start()
	{
		ApplyLimits();
	}

	public void OnLoad(List<Type> attributes)
	{
		mIncreasesLeft = Mathf.Clamp(mIncreasesLeft, 0, maxIncreasesLeft);
		mIncreasesRight = Mathf.Clamp(mIncreasesRight, 0, maxIncreasesRight);
		ApplyLimits();
	}

	/// <summary>
	/// How many steps the pasture has grown to the right.
	/// </summary>
	public int GetCurrentLimitRight()
	{
		return mIncreasesRight;
	}

	public int GetNumberOfMaxSheepForMaxPasture()
	{
		return GetMaxSheep(maxIncreasesLeft + maxIncreasesRight);
	}

	/// <summary>
	/// True while the fence moves out after a step.
	/// </summary>
	public bool PastureGetsUpdated()
	{
		return mUpdating;
	}

	/// <summary>
	/// Offers the next step on the side for its price; on success the pasture grows and
	/// onIncreased is called. Nothing is offered once that side is at its maximum.
	/// </summary>
	public void OpenPastureIncreasePopup(PastureSide side, Action onIncreased)
	{
		if (mUpdating || GetIncreases(side) >= GetMaxIncreases(side))
		{
			return;
		}
		ShopItem.CurrencyPrices[] prices = GetPrices();
		PopupQueue.PopupIncreasePastureParameters parameters = new PopupQueue.PopupIncreasePastureParameters();
		parameters.Title = Language.Get(Strings.T_POPUP_INCREASE_PASTURE);
		parameters.FlockSizeIncrease = sheepPerIncrease;
		parameters.Prices = prices;
		parameters.AddBackgroundPlane = true;
		parameters.ResourceDisplayVisibility = PopupQueue.Visibility.kOpen;
		parameters.CallbackConfirm = delegate()
		{
			Pay(prices, delegate()
			{
				IncreasePasture(side);
				if (onIncreased != null)
				{
					onIncreased();
				}
			});
		};
		PopupQueue.CreatePopup<PopupIncreasePasture>(parameters);
	}

	/// <summary>
	/// Grows the pasture one step on the side, if it may still grow there.
	/// </summary>
	public void IncreasePasture(PastureSide side)
	{
		if (mUpdating || GetIncreases(side) >= GetMaxIncreases(side))
		{
			return;
		}
		if (side == PastureSide.kLeft)
		{
			mIncreasesLeft++;
		}
		else
		{
			mIncreasesRight++;
		}
		StartCoroutine(MoveFence());
	}

	/// <summary>
	/// The fence moves out over increaseDuration; afterwards the props now inside join the pasture.
	/// </summary>
	private IEnumerator MoveFence()
	{
		mUpdating = true;
		WorldConstraints constraints = GlobalGameObjects.WorldConstraints;
		float startMin = constraints.worldMin.x;
		float startMax = constraints.worldMax.x;
		float timer = 0f;
		while (timer < increaseDuration)
		{
			timer += Time.deltaTime;
			float t = Mathf.Clamp01(timer / increaseDuration);
			constraints.worldMin.x = Mathf.Lerp(startMin, GetMinX(), t);
			constraints.worldMax.x = Mathf.Lerp(startMax, GetMaxX(), t);
			PlaceIncreaseHandlers();
			yield return null;
		}
		ApplyLimits();
		mUpdating = false;
	}

	/// <summary>
	/// Sets the world bounds, the flock size and the edge signs to the present steps, and checks
	/// every prop that waits outside the pasture.
	/// </summary>
	private void ApplyLimits()
	{
		WorldConstraints constraints = GlobalGameObjects.WorldConstraints;
		constraints.worldMin.x = GetMinX();
		constraints.worldMax.x = GetMaxX();
		GlobalGameObjects.FlockManager.maxSheep = GetMaxSheep(mIncreasesLeft + mIncreasesRight);
		PlaceIncreaseHandlers();

		PastureLimitCheck[] checks = FindObjectsOfType<PastureLimitCheck>();
		for (int i = 0; i < checks.Length; i++)
		{
			if (checks[i].isOutsidePasture)
			{
				checks[i].CheckInsideLimits();
			}
		}
	}

	/// <summary>
	/// The tappable signs stand on their side's edge and are hidden once that side is fully grown.
	/// </summary>
	private void PlaceIncreaseHandlers()
	{
		WorldConstraints constraints = GlobalGameObjects.WorldConstraints;
		PastureIncreaseHandler[] handlers = FindObjectsOfType<PastureIncreaseHandler>();
		for (int i = 0; i < handlers.Length; i++)
		{
			Vector3 position = handlers[i].transform.position;
			position.x = handlers[i].side == PastureSide.kLeft ? constraints.worldMin.x : constraints.worldMax.x;
			handlers[i].transform.position = position;
			handlers[i].gameObject.SetActive(GetIncreases(handlers[i].side) < GetMaxIncreases(handlers[i].side));
		}
	}

	/// <summary>
	/// Pays the prices from the storage; resources that are missing are offered for gems.
	/// </summary>
	private void Pay(ShopItem.CurrencyPrices[] prices, Action onPaid)
	{
		ResourceManager resources = GlobalGameObjects.ResourceManager;
		ShopItem.CurrencyPrices[] missing = ResourceManager.GetMissingResources(prices);
		if (missing == null || missing.Length == 0)
		{
			for (int i = 0; i < prices.Length; i++)
			{
				resources.UseResource(prices[i].resource, prices[i].amount, true);
			}
			onPaid();
			return;
		}
		ResourceManager.CreatePayWithGemsPopup(delegate()
		{
			// The gems cover what is missing; the rest comes from the storage.
			for (int i = 0; i < prices.Length; i++)
			{
				int amount = prices[i].amount;
				for (int j = 0; j < missing.Length; j++)
				{
					if (missing[j].resource == prices[i].resource)
					{
						amount -= missing[j].amount;
					}
				}
				if (amount > 0)
				{
					resources.UseResource(prices[i].resource, amount, true);
				}
			}
			onPaid();
		}, null, ResourceManager.GetGemCostForMissingResources(missing), missing);
	}

	private ShopItem.CurrencyPrices[] GetPrices()
	{
		int step = mIncreasesLeft + mIncreasesRight + 1;
		return new ShopItem.CurrencyPrices[] { new ShopItem.CurrencyPrices(priceResource, basePrice * step) };
	}

	private int GetIncreases(PastureSide side)
	{
		return side == PastureSide.kLeft ? mIncreasesLeft : mIncreasesRight;
	}

	private int GetMaxIncreases(PastureSide side)
	{
		return side == PastureSide.kLeft ? maxIncreasesLeft : maxIncreasesRight;
	}

	private int GetMaxSheep(int increases)
	{
		return baseMaxSheep + increases * sheepPerIncrease;
	}

	private float GetMinX()
	{
		return mBaseMinX - mIncreasesLeft * increaseWidth;
	}

	private float GetMaxX()
	{
		return mBaseMaxX + mIncreasesRight * increaseWidth;
	}
}
