/// <summary>
/// Give baby sheep the milk bottle (counted by ItemMilkBottle).
/// </summary>
public class ChallengeBabyMilk : Challenge
{
	public ChallengeBabyMilk()
	{
		mDescription = "T_CHALLENGE_DESC_BABY_MILK";
		targetAmount = 2;
		rewardAmount = 10;
		experience = 15;
		mRequiredItem = ItemEnum.ItemMilkBottle;
	}
}
