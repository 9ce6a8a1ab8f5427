/// <summary>
/// Put out the campfire with rain.
/// </summary>
public class ChallengeExtinguishCampfire : Challenge
{
	public ChallengeExtinguishCampfire()
	{
		mDescription = "T_CHALLENGE_DESC_EXTINGUISH_CAMPFIRE";
		targetAmount = 1;
		rewardAmount = 10;
		experience = 15;
		mRequiredTutorial = typeof(TutorialCampfire);
	}
}
