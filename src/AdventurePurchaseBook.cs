/*
 * Base for the Winter_House book purchase tutorials. ShowWoodPopup offers a price popup, and any
 * cancel goes to OnFailed. On confirm, the stored price is checked against the player's resources:
 * either it is paid directly, or the player is offered to cover the shortfall with gems. A payment
 * ends in OnSuccess, which finishes the running subclass and opens AdventureBookPurchaseSuccess.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class AdventurePurchaseBook : Adventure
{
	protected AdventurePurchaseBook()
	{
	}

	protected void ShowWoodPopup()
	{
		// The list is filled only once, so reopening the popup adds no second 5 wood entry.
		if (this.price.Count == 0)
		{
			this.price.Add(new ShopItem.CurrencyPrices(Resource.Wood, 5));
		}
		PopupQueue.CreatePopup<PopupYesNoPriceText>(new PopupQueue.PopupYesNoPriceTextParameters
		{
			Title = "T_ADVENTURE_BOOK",
			Text = "T_ADVENTURE_WATERMILL_03",
			Prices = this.price.ToArray(),
			CallbackConfirm = new Action(this.OnPopupAccepted),
			CallbackCancel = new Action(this.OnFailed),
			ResourceDisplayVisibility = PopupQueue.Visibility.kOpen,
			AddBackgroundPlane = true
		});
	}

	private bool HasEnoughResources()
	{
		if (this.price == null)
		{
			return false;
		}
		// Every entry must be affordable. For example, a price of 5 wood with 3 wood held returns
		// false.
		for (int i = 0; i < this.price.Count; i++)
		{
			if (!GlobalGameObjects.ResourceManager.HasResource(this.price[i].resource, this.price[i].amount))
			{
				return false;
			}
		}
		return true;
	}

	private void OnPopupAccepted()
	{
		if (this.price == null)
		{
			this.OnSuccess();
			return;
		}
		if (this.HasEnoughResources())
		{
			this.Pay();
			return;
		}
		// Reached only when resources fall short. Confirming the gem popup pays the whole price
		// list, and cancelling it fails.
		int gemCostForMissingResources = ResourceManager.GetGemCostForMissingResources(this.price);
		ShopItem.CurrencyPrices[] missingResources = ResourceManager.GetMissingResources(this.price);
		ResourceManager.CreatePayWithGemsPopup(delegate ()
		{
			this.Pay();
		}, delegate ()
		{
			this.OnFailed();
		}, gemCostForMissingResources, missingResources, true);
	}

	private void Pay()
	{
		ResourceManager resourceManager = GlobalGameObjects.ResourceManager;
		// Without a ResourceManager, nothing is deducted and OnSuccess is not called.
		if (resourceManager != null)
		{
			for (int i = 0; i < this.price.Count; i++)
			{
				resourceManager.UseResource(this.price[i].resource, this.price[i].amount, true);
			}
			this.OnSuccess();
		}
	}

	public override GameObject FindTarget()
	{
		TutorialObject tutorialObject = TutorialSystem.GetInstance().GetTutorialObject("Winter_House");
		if (tutorialObject != null)
		{
			return tutorialObject.gameObject;
		}
		return null;
	}

	protected virtual void OnSuccess()
	{
		// GetType() gives the concrete subclass, such as AdventureHouseCorrect, so that tutorial
		// is the one finished.
		TutorialSystem.GetInstance().FinishTutorial(base.GetType(), 0, false, null, null);
		TutorialSystem.GetInstance().ShowTutorial<AdventureBookPurchaseSuccess>(null);
	}

	protected virtual void OnFailed()
	{
		TutorialSystem.GetInstance().ShowTutorial<AdventureBookPurchaseFailed>(null);
	}

	private List<ShopItem.CurrencyPrices> price = new List<ShopItem.CurrencyPrices>(1);
}
