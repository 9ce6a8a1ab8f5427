/// <summary>
/// Item quest: collect happystars; pays the item that ChallengeController chose.
/// </summary>
public class ItemChallengeCollectHappystars : ItemChallenge
{
	public ItemChallengeCollectHappystars()
	{
		mDescription = "T_CHALLENGE_DESC_COLLECT_HAPPYSTARS";
		mBaseTarget = 10;
		mTargetPerDifficulty = 2;
		targetAmount = mBaseTarget;
		rewardAmount = 1;
		experience = 20;
	}
}
