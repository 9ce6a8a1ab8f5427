/// <summary>
/// Gem quest: collect petals within the gem quest window; pays gems.
/// </summary>
public class GemChallengeCollectPetals : GemChallenge
{
	public GemChallengeCollectPetals()
	{
		mDescription = "T_CHALLENGE_GEM_DESC_COLLECT_PETALS";
		mBaseTarget = 20;
		mTargetPerDifficulty = 4;
		targetAmount = mBaseTarget;
		rewardAmount = 3;
		experience = 30;
	}
}
