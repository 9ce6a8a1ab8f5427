/// <summary>
/// Water flowers with rain.
/// </summary>
public class ChallengeWaterFlowers : Challenge
{
	public ChallengeWaterFlowers()
	{
		mDescription = "T_CHALLENGE_DESC_WATER_FLOWERS";
		targetAmount = 3;
		rewardAmount = 10;
		experience = 15;
	}
}
