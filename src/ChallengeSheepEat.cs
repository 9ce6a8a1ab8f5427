/// <summary>
/// Let every sheep eat (at most eight).
/// </summary>
public class ChallengeSheepEat : Challenge
{
	public ChallengeSheepEat()
	{
		mDescription = "T_CHALLENGE_DESC_SHEEP_EAT";
		targetAmount = 1;
		mTargetFollowsFlock = true;
		rewardAmount = 10;
		experience = 15;
	}
}
