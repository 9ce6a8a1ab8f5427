/// <summary>
/// Get a black sheep into the flock (counted when a new sheep turns out black).
/// </summary>
public class ChallengeBlackSheep : Challenge
{
	public ChallengeBlackSheep()
	{
		mDescription = "T_CHALLENGE_DESC_BLACK_SHEEP";
		targetAmount = 1;
		rewardAmount = 15;
		experience = 20;
		mRequiredItem = ItemEnum.ItemBuySheep;
		mPriority = PRIORITY_LOW;
	}
}
