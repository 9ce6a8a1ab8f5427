/// <summary>
/// Let every sheep drink (at most eight).
/// </summary>
public class ChallengeSheepDrink : Challenge
{
	public ChallengeSheepDrink()
	{
		mDescription = "T_CHALLENGE_DESC_SHEEP_DRINK";
		targetAmount = 1;
		mTargetFollowsFlock = true;
		rewardAmount = 10;
		experience = 15;
	}
}
