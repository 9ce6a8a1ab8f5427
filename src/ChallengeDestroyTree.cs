/// <summary>
/// Let lightning strike a tree (after the thunder cloud tutorial).
/// </summary>
public class ChallengeDestroyTree : Challenge
{
	public ChallengeDestroyTree()
	{
		mDescription = "T_CHALLENGE_DESC_DESTROY_TREE";
		targetAmount = 1;
		rewardAmount = 10;
		experience = 15;
		mRequiredTutorial = typeof(TutorialThunderCloud);
	}
}
