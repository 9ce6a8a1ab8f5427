using System.Collections.Generic;

/// <summary>
/// Place a decoration item of one category. ChallengeController may name the item (the parrot of
/// the pirate adventure); otherwise an unlocked decoration item is drawn when the quest starts.
/// </summary>
public class ChallengeDecoCategory : Challenge
{
	public ChallengeDecoCategory()
	{
		mDescription = "T_CHALLENGE_DESC_DECO_CATEGORY";
		targetAmount = 1;
		rewardAmount = 10;
		experience = 15;
		mMinLevel = 3;
	}

	public override bool IsAvailable()
	{
		return base.IsAvailable() && ShopItemHolder.GetInstance().GetNumberOfAvailableItemsForCategory(ShopItem.ShopItemCategory.kDecoObjects) > 0;
	}

	public override void StartChallenge()
	{
		base.StartChallenge();
		if (mItem == ItemEnum.PlaceHolder)
		{
			List<ShopItem> items = ShopItemHolder.GetInstance().GetAvailableItemsForCategory(ShopItem.ShopItemCategory.kDecoObjects);
			if (items != null && items.Count > 0)
			{
				mItem = items[UnityEngine.Random.Range(0, items.Count)].itemIdentifier;
			}
		}
	}

	/// <summary>
	/// Any item of the chosen item's category counts.
	/// </summary>
	protected override bool CountsItem(ItemEnum item)
	{
		if (mItem == ItemEnum.PlaceHolder || item == mItem)
		{
			return true;
		}
		ShopItemHolder holder = ShopItemHolder.GetInstance();
		ShopItem wanted = holder.GetItem(mItem);
		ShopItem placed = holder.GetItem(item);
		return wanted != null && placed != null && wanted.category == placed.category;
	}
}
