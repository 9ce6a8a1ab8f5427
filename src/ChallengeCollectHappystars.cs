/// <summary>
/// Collect happy stars; more at higher levels.
/// </summary>
public class ChallengeCollectHappystars : Challenge
{
	public ChallengeCollectHappystars()
	{
		mDescription = "T_CHALLENGE_DESC_COLLECT_HAPPYSTARS";
		mBaseTarget = 5;
		mTargetPerDifficulty = 1;
		targetAmount = mBaseTarget;
		rewardAmount = 10;
		experience = 15;
	}
}
