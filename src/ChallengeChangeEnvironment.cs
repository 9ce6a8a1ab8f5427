/// <summary>
/// Move the flock to another environment (counted by EnvironmentsManager).
/// </summary>
public class ChallengeChangeEnvironment : Challenge
{
	public ChallengeChangeEnvironment()
	{
		mDescription = "T_CHALLENGE_DESC_ENVIRONMENT";
		targetAmount = 1;
		rewardAmount = 15;
		experience = 20;
		mMinLevel = 8;
		mPriority = PRIORITY_LOW;
	}
}
