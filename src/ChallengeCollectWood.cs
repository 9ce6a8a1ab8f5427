/// <summary>
/// Collect wood; more at higher levels.
/// </summary>
public class ChallengeCollectWood : Challenge
{
	public ChallengeCollectWood()
	{
		mDescription = "T_CHALLENGE_DESC_COLLECT_WOOD";
		mBaseTarget = 3;
		mTargetPerDifficulty = 1;
		targetAmount = mBaseTarget;
		rewardAmount = 10;
		experience = 15;
		mMinLevel = 2;
	}
}
