/// <summary>
/// Drag an object off the pasture.
/// </summary>
public class ChallengeRemoveObject : Challenge
{
	public ChallengeRemoveObject()
	{
		mDescription = "T_CHALLENGE_DESC_REMOVE_DECO_OBJECT";
		targetAmount = 1;
		rewardAmount = 10;
		experience = 10;
		mRequiredTutorial = typeof(TutorialMoveObjects);
	}
}
