/// <summary>
/// Gem quest: collect wood within the gem quest window; pays gems.
/// </summary>
public class GemChallengeCollectWood : GemChallenge
{
	public GemChallengeCollectWood()
	{
		mDescription = "T_CHALLENGE_GEM_DESC_COLLECT_WOOD";
		mBaseTarget = 20;
		mTargetPerDifficulty = 4;
		targetAmount = mBaseTarget;
		rewardAmount = 3;
		experience = 30;
	}
}
