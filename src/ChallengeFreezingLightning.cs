/// <summary>
/// Warm a freezing sheep with lightning; only in winter.
/// </summary>
public class ChallengeFreezingLightning : Challenge
{
	public ChallengeFreezingLightning()
	{
		mDescription = "T_CHALLENGE_DESC_FREEZING_LIGHTNING";
		targetAmount = 1;
		rewardAmount = 15;
		experience = 20;
		mRequiredEnvironment = Environments.kWinter;
	}
}
