/// <summary>
/// Buy the item that is on discount; offered while DiscountManager has one.
/// </summary>
public class ChallengeDiscount : Challenge
{
	public ChallengeDiscount()
	{
		mDescription = "T_CHALLENGE_DISCOUNT";
		targetAmount = 1;
		rewardAmount = 10;
		experience = 15;
		mPriority = PRIORITY_HIGH;
	}

	public override bool IsAvailable()
	{
		DiscountManager discounts = GlobalGameObjects.DiscountManager;
		return base.IsAvailable() && discounts != null && discounts.currentDiscountItem != null;
	}
}
