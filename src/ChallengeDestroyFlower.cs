/// <summary>
/// Let lightning strike flowers (after the flower tutorial).
/// </summary>
public class ChallengeDestroyFlower : Challenge
{
	public ChallengeDestroyFlower()
	{
		mDescription = "T_CHALLENGE_DESC_DESTROY_FLOWERS";
		targetAmount = 2;
		rewardAmount = 10;
		experience = 15;
		mRequiredTutorial = typeof(TutorialFlower);
	}
}
