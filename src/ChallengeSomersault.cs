/// <summary>
/// Make a sheep do a somersault on the trampoline.
/// </summary>
public class ChallengeSomersault : Challenge
{
	public ChallengeSomersault()
	{
		mDescription = "T_CHALLENGE_DESC_SOMERSAULT";
		targetAmount = 1;
		rewardAmount = 15;
		experience = 20;
		mRequiredItem = ItemEnum.ItemTrampoline;
		mRequiredTutorial = typeof(TutorialTrampoline);
	}
}
