/// <summary>
/// Build a snowman; only in winter.
/// </summary>
public class ChallengeSnowman : Challenge
{
	public ChallengeSnowman()
	{
		mDescription = "T_CHALLENGE_DESC_SNOWMAN";
		targetAmount = 1;
		rewardAmount = 15;
		experience = 20;
		mRequiredEnvironment = Environments.kWinter;
	}
}
