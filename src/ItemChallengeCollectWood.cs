/// <summary>
/// Item quest: collect wood; pays the item that ChallengeController chose.
/// </summary>
public class ItemChallengeCollectWood : ItemChallenge
{
	public ItemChallengeCollectWood()
	{
		mDescription = "T_CHALLENGE_DESC_COLLECT_WOOD";
		mBaseTarget = 10;
		mTargetPerDifficulty = 2;
		targetAmount = mBaseTarget;
		rewardAmount = 1;
		experience = 20;
	}
}
