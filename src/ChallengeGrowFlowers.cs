/// <summary>
/// Let flowers grow out of small puddles.
/// </summary>
public class ChallengeGrowFlowers : Challenge
{
	public ChallengeGrowFlowers()
	{
		mDescription = "T_CHALLENGE_DESC_GROW_FLOWERS";
		targetAmount = 2;
		rewardAmount = 10;
		experience = 15;
		mRequiredTutorial = typeof(TutorialPuddlesSmall);
	}
}
