/// <summary>
/// Scare sheep off with lightning (counted by BabyThunderTarget).
/// </summary>
public class ChallengeBabyLightning : Challenge
{
	public ChallengeBabyLightning()
	{
		mDescription = "T_CHALLENGE_DESC_HIT_BABY_SHEEP";
		targetAmount = 3;
		rewardAmount = 10;
		experience = 15;
		mMinLevel = 3;
	}
}
