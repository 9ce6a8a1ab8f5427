/// <summary>
/// Item quest: collect wool; pays the item that ChallengeController chose.
/// </summary>
public class ItemChallengeCollectWool : ItemChallenge
{
	public ItemChallengeCollectWool()
	{
		mDescription = "T_CHALLENGE_DESC_COLLECT_WOOL";
		mBaseTarget = 10;
		mTargetPerDifficulty = 2;
		targetAmount = mBaseTarget;
		rewardAmount = 1;
		experience = 20;
		mRequiredItem = ItemEnum.ItemScissors;
	}
}
