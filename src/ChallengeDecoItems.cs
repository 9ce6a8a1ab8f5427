/// <summary>
/// Place decoration items on the pasture; more at higher levels.
/// </summary>
public class ChallengeDecoItems : Challenge
{
	public ChallengeDecoItems()
	{
		mDescription = "T_CHALLENGE_DESC_DECO_ITEMS";
		mBaseTarget = 2;
		mTargetPerDifficulty = 1;
		targetAmount = mBaseTarget;
		rewardAmount = 10;
		experience = 15;
		mMinLevel = 2;
	}
}
