/// <summary>
/// Ride the sledge; only in winter.
/// </summary>
public class ChallengeSled : Challenge
{
	public ChallengeSled()
	{
		mDescription = "T_CHALLENGE_DESC_SLED";
		targetAmount = 2;
		rewardAmount = 15;
		experience = 20;
		mRequiredItem = ItemEnum.ItemSledge;
		mRequiredEnvironment = Environments.kWinter;
	}
}
