/// <summary>
/// Bring a sheep back to life.
/// </summary>
public class ChallengeReviveSheep : Challenge
{
	public ChallengeReviveSheep()
	{
		mDescription = "T_CHALLENGE_DESC_REVIVE_SHEEP";
		targetAmount = 1;
		rewardAmount = 15;
		experience = 20;
		mMinLevel = 6;
		mPriority = PRIORITY_LOW;
	}
}
