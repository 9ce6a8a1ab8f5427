/// <summary>
/// Let lightning strike mushrooms (after the mushroom tutorial).
/// </summary>
public class ChallengeDestroyMushrooms : Challenge
{
	public ChallengeDestroyMushrooms()
	{
		mDescription = "T_CHALLENGE_DESC_DESTROY_MUSHROOMS";
		targetAmount = 2;
		rewardAmount = 10;
		experience = 15;
		mRequiredTutorial = typeof(TutorialMushroom);
	}
}
