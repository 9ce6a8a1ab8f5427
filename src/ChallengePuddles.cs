/// <summary>
/// Make large puddles with rain.
/// </summary>
public class ChallengePuddles : Challenge
{
	public ChallengePuddles()
	{
		mDescription = "T_CHALLENGE_DESC_PUDDLES";
		targetAmount = 2;
		rewardAmount = 10;
		experience = 15;
		mRequiredTutorial = typeof(TutorialPuddlesLarge);
	}
}
