/// <summary>
/// Introduction: how sheep give happy stars (board); solved after it.
/// </summary>
public class TutorialHappyStars : SheepTutorial
{
	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			mSolveOnQueueEnd = true;
			EnqueueSpeechBubbles("T_TUTORIAL_DISRUPT_01");
			EnqueueBoard("T_TUTORIAL_DISRUPT_02", "tut_happystar", 10);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Follows the first happy star.
	/// </summary>
	public override UnityEngine.GameObject FindTarget()
	{
		return IsFinished<TutorialFirstHappyStar>() ? base.FindTarget() : null;
	}
}
