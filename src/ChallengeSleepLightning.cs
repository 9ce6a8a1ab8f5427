/// <summary>
/// Wake a sleeping sheep with lightning.
/// </summary>
public class ChallengeSleepLightning : Challenge
{
	public ChallengeSleepLightning()
	{
		mDescription = "T_CHALLENGE_DESC_SLEEP_LIGHTNING";
		targetAmount = 1;
		rewardAmount = 10;
		experience = 15;
		mRequiredTutorial = typeof(TutorialThunderCloud);
	}
}
