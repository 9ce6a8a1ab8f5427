/// <summary>
/// Item quest: collect petals; pays the item that ChallengeController chose.
/// </summary>
public class ItemChallengeCollectPetals : ItemChallenge
{
	public ItemChallengeCollectPetals()
	{
		mDescription = "T_CHALLENGE_DESC_COLLECT_PETALS";
		mBaseTarget = 10;
		mTargetPerDifficulty = 2;
		targetAmount = mBaseTarget;
		rewardAmount = 1;
		experience = 20;
	}
}
