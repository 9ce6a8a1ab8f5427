/// <summary>
/// Collect petals; more at higher levels.
/// </summary>
public class ChallengeCollectPetals : Challenge
{
	public ChallengeCollectPetals()
	{
		mDescription = "T_CHALLENGE_DESC_COLLECT_PETALS";
		mBaseTarget = 3;
		mTargetPerDifficulty = 1;
		targetAmount = mBaseTarget;
		rewardAmount = 10;
		experience = 15;
		mMinLevel = 3;
	}
}
