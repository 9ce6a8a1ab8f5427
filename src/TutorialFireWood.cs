/// <summary>
/// The campfire burnt down (FireDecayHandler shows this on it): arrows tell where wood comes from;
/// rebuilding the fire finishes it.
/// </summary>
public class TutorialFireWood : Tutorial
{
	protected override bool OnStart()
	{
		if (mTarget != null && base.OnStart())
		{
			mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_TREE_01", TutorialElementArrow.Direction.kDown, mTarget, true, 0.75f));
			mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_TREE_02", TutorialElementArrow.Direction.kDown, mTarget, true, 0.75f));
			mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_TREE_03", TutorialElementArrow.Direction.kDown, mTarget, false, 0.75f, false));
			return true;
		}
		return false;
	}
}
