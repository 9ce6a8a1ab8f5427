/// <summary>
/// Gem quest: collect happystars within the gem quest window; pays gems.
/// </summary>
public class GemChallengeCollectHappystars : GemChallenge
{
	public GemChallengeCollectHappystars()
	{
		mDescription = "T_CHALLENGE_GEM_DESC_COLLECT_HAPPYSTARS";
		mBaseTarget = 20;
		mTargetPerDifficulty = 4;
		targetAmount = mBaseTarget;
		rewardAmount = 3;
		experience = 30;
	}
}
