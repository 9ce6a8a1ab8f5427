/// <summary>
/// Let grass grow out of puddles.
/// </summary>
public class ChallengeGrowGrass : Challenge
{
	public ChallengeGrowGrass()
	{
		mDescription = "T_CHALLENGE_DESC_GROW_GRASS";
		targetAmount = 3;
		rewardAmount = 10;
		experience = 15;
		mRequiredTutorial = typeof(TutorialPuddlesSmall);
	}
}
