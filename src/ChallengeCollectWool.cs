/// <summary>
/// Collect wool; more at higher levels. Needs the scissors.
/// </summary>
public class ChallengeCollectWool : Challenge
{
	public ChallengeCollectWool()
	{
		mDescription = "T_CHALLENGE_DESC_COLLECT_WOOL";
		mBaseTarget = 3;
		mTargetPerDifficulty = 1;
		targetAmount = mBaseTarget;
		rewardAmount = 10;
		experience = 15;
		mRequiredItem = ItemEnum.ItemScissors;
	}
}
