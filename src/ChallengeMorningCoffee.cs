/// <summary>
/// Give a sheep its coffee; it has to be done within a quarter of an hour.
/// </summary>
public class ChallengeMorningCoffee : Challenge
{
	public ChallengeMorningCoffee()
	{
		mDescription = "T_CHALLENGE_DESC_MORNING_COFFEE";
		targetAmount = 1;
		rewardAmount = 10;
		experience = 15;
		mRequiredItem = ItemEnum.ItemCoffee;
		mDuration = 15 * 60;
	}
}
