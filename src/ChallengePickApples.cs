/// <summary>
/// Pick apples from the apple tree.
/// </summary>
public class ChallengePickApples : Challenge
{
	public ChallengePickApples()
	{
		mDescription = "T_CHALLENGE_DESC_PICK_APPLES";
		targetAmount = 3;
		rewardAmount = 10;
		experience = 15;
		mRequiredItem = ItemEnum.ItemAppleTree;
	}
}
