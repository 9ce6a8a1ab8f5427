/// <summary>
/// Small puddles grow grass and flowers (board); PuddleController finishes it.
/// </summary>
public class TutorialPuddlesSmall : SheepTutorial
{
	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			EnqueueSpeechBubbles("T_TUTORIAL_PUDDLE_SMALL_01");
			EnqueueBoard("T_TUTORIAL_PUDDLE_SMALL_02", "tut_small_waterpuddle", 10);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Shown once a puddle lies on the pasture.
	/// </summary>
	public override UnityEngine.GameObject FindTarget()
	{
		return UnityEngine.Object.FindObjectOfType<PuddleController>() != null ? base.FindTarget() : null;
	}
}
