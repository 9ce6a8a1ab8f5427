/// <summary>
/// Collect one happy star: each star counts 5 of the target 5.
/// </summary>
public class ChallengeCollectHappystarSingle : Challenge
{
	public ChallengeCollectHappystarSingle()
	{
		mDescription = "T_CHALLENGE_DESC_HAPPY_STARS";
		targetAmount = 5;
		rewardAmount = 5;
		experience = 10;
	}
}
