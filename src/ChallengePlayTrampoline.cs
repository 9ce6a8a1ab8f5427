/// <summary>
/// Let sheep jump on the trampoline.
/// </summary>
public class ChallengePlayTrampoline : Challenge
{
	public ChallengePlayTrampoline()
	{
		mDescription = "T_CHALLENGE_DESC_TRAMPOLINE";
		targetAmount = 3;
		rewardAmount = 10;
		experience = 15;
		mRequiredItem = ItemEnum.ItemTrampoline;
	}
}
