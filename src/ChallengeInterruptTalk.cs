/// <summary>
/// Interrupt talking or flirting sheep with lightning.
/// </summary>
public class ChallengeInterruptTalk : Challenge
{
	public ChallengeInterruptTalk()
	{
		mDescription = "T_CHALLENGE_DESC_INTERRUPT_TALK";
		targetAmount = 2;
		rewardAmount = 10;
		experience = 15;
		mRequiredTutorial = typeof(TutorialThunderCloud);
	}
}
