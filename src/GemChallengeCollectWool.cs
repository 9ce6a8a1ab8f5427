/// <summary>
/// Gem quest: collect wool within the gem quest window; pays gems.
/// </summary>
public class GemChallengeCollectWool : GemChallenge
{
	public GemChallengeCollectWool()
	{
		mDescription = "T_CHALLENGE_GEM_DESC_COLLECT_WOOL";
		mBaseTarget = 20;
		mTargetPerDifficulty = 4;
		targetAmount = mBaseTarget;
		rewardAmount = 3;
		experience = 30;
		mRequiredItem = ItemEnum.ItemScissors;
	}
}
