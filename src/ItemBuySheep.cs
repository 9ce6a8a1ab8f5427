/*
 * Shop item that buys and spawns a sheep at the tapped position. OnRefresh recalculates the petal
 * price from the current flock size before the base refresh and the OnPriceChanged listeners run.
 * ActivateItem first checks CanBeBought, which can show the too-many-sheep popup. It then calls
 * BuyItem with a success delegate that spawns a rolling baby sheep once TutorialRollSheep is
 * finished, or otherwise a sheep from SpawnSheep. A successful spawn completes the shop tutorials
 * and raises the sheep-purchase quest event.
 */
using UnityEngine;
using System;

public class ItemBuySheep : ItemPlaceable
{	
	public override void OnRefresh()
	{	
		//hacky way to inreasingly icnrease the price
		for(int i = 0; i < itemPrice.Count; ++i)
		{
			if( itemPrice[i].resource == Resource.Petal )
			{
				int numSheep = GlobalGameObjects.FlockManager.GetSheepCount();
				// The price is (sheep − 1) × 5, kept at least the sheep count and at most
				// GetHighestResourceTier(). With 4 sheep: 15, clamped to [4, tier]. With 1 sheep:
				// 0 becomes 1.
				itemPrice[i].amount = Mathf.Clamp( (numSheep-1)*5, (int)numSheep, (int)GlobalGameObjects.ResourceManager.GetHighestResourceTier() );
				// Only the first petal entry in the price list is updated.
				break;
			}
		}
		base.OnRefresh();
		if(OnPriceChanged != null)
			OnPriceChanged();
	}

	/// <summary>
	/// Buys a sheep.
	/// </summary>
	/// <param name='target'>
	/// Target.
	/// </param>
	public override void ActivateItem( InputHandler target, System.Action successCallback, System.Action failCallback )
	{
		if( itemType == ShopItem.ShopItemType.kTypePlaceableItem)
		{	
			if( CanBeBought() == true )
			{
				Vector3 targetPosition = target.transform.position;
				ShopItemSuccess OnSuccess = delegate{
					
					TutorialSystem tutorials = TutorialSystem.GetInstance();
					// Once the roll tutorial is done, a baby sheep spawns and is forced into
					// StateLanding. Otherwise SpawnSheep is used.
					if( tutorials.IsTutorialFinished< TutorialRollSheep >() )
					{
						GameObject rollingSheep = GlobalGameObjects.SheepSpawner.SpawnBabySheep( targetPosition, true );
						if( rollingSheep != null )
						{
							SheepStateMachine stateMachine = rollingSheep.GetComponent< SheepStateMachine > ();
							if( stateMachine != null )
							{
								stateMachine.ForceState( rollingSheep.AddComponent< StateLanding > () );
							}
							
							tutorials.FinishTutorial<TutorialShop>(0, false, targetPosition + Checkmark.OFFSET_SHEEP);
							tutorials.FinishTutorial<TutorialMoreSheep>(0, false, targetPosition + Checkmark.OFFSET_SHEEP);
							SocialQuestManager.CallEvent(new SocialQuestManager.PurchaseASheepEvent());

							return 1;
						}
					}
					else
					{
						GameObject newSheep = GlobalGameObjects.SheepSpawner.SpawnSheep( targetPosition, true );
						if( newSheep != null )
						{
							tutorials.FinishTutorial<TutorialShop>(0, false, targetPosition + Checkmark.OFFSET_SHEEP);	
							tutorials.FinishTutorial<TutorialMoreSheep>(0, false, targetPosition + Checkmark.OFFSET_SHEEP);
							SocialQuestManager.CallEvent(new SocialQuestManager.PurchaseASheepEvent());
							return 1;
						}
					}
					
					// Reached when the spawner returns null: no tutorial or quest events fire and
					// the purchase reports 0.
					return 0;	
				};
				BuyItem(
					// success
					delegate{
						// OnSuccess runs first, but successCallback and the analytics event still
						// run when it returns 0.
						int result = OnSuccess();					
						if (successCallback != null)
						{
							successCallback();
						}
						
						GoogleAnalyticsHandler.LogEvent("NEW_SHEEP", "purchased in shop", 0);
						return result;
					},
					delegate{
						if( failCallback != null )
						{
							failCallback();
						}
					},
					false,
					target.gameObject
				);
			}else
			{
				// Not purchasable: only failCallback runs and BuyItem is never called.
				if( failCallback != null )
				{
					failCallback();
				}
			}
		}
	}
	
	public override bool ShowGreyscaledInShop()
	{
		if(base.ShowGreyscaledInShop()) return true;
		
		// Greyscaled once the flock reaches the maximum sheep count for the largest pasture.
		return (GlobalGameObjects.FlockManager.GetSheepCount() >= GlobalGameObjects.PastureLimitter.GetNumberOfMaxSheepForMaxPasture());
	}
	
	public override bool CanBeBought()
	{
		if(!base.CanBeBought())
				return(false);
		if(GlobalGameObjects.FlockManager.IsNewSheepAllowed())
			return(true);
		else
		{
			// This runs on every CanBeBought call while new sheep aren't allowed, so a greyed
			// check can also show the popup.
			GlobalGameObjects.FlockManager.ShowTooManySheepPopup();
			return(false);
		}
	}
}
