/// <summary>
/// Large puddles (board); PuddleMeshGenerator finishes it.
/// </summary>
public class TutorialPuddlesLarge : SheepTutorial
{
	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			EnqueueSpeechBubbles("T_TUTORIAL_PUDDLE_LARGE_01", "T_TUTORIAL_PUDDLE_LARGE_02");
			EnqueueBoard("T_TUTORIAL_PUDDLE_LARGE_03", "tut_big_waterpuddle", 10);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Follows the small puddles.
	/// </summary>
	public override UnityEngine.GameObject FindTarget()
	{
		return IsFinished<TutorialPuddlesSmall>() ? base.FindTarget() : null;
	}
}
