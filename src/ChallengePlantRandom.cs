/// <summary>
/// Plant seedlings.
/// </summary>
public class ChallengePlantRandom : Challenge
{
	public ChallengePlantRandom()
	{
		mDescription = "T_CHALLENGE_DESC_PLANT_RANDOM";
		targetAmount = 2;
		rewardAmount = 10;
		experience = 15;
		// Ties the challenge to the flower seedling item, as the trampoline and apple tree
		// challenges do with theirs.
		mRequiredItem = ItemEnum.ItemFlowerSeedling;
	}
}
