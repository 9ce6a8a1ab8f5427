/// <summary>
/// Light the campfire again with lightning.
/// </summary>
public class ChallengeReigniteCampfire : Challenge
{
	public ChallengeReigniteCampfire()
	{
		mDescription = "T_CHALLENGE_DESC_REIGNITE_CAMPFIRE";
		targetAmount = 1;
		rewardAmount = 10;
		experience = 15;
		mRequiredTutorial = typeof(TutorialReignite);
	}
}
