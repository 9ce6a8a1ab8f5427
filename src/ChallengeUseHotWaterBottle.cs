/// <summary>
/// Warm sheep with the hot water bottle.
/// </summary>
public class ChallengeUseHotWaterBottle : Challenge
{
	public ChallengeUseHotWaterBottle()
	{
		mDescription = "T_CHALLENGE_DESC_HOT_WATER_BOTTLE";
		targetAmount = 2;
		rewardAmount = 10;
		experience = 15;
		mRequiredItem = ItemEnum.ItemHotWaterBottle;
	}
}
