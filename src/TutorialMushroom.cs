using UnityEngine;

/// <summary>
/// An arrow on a mushroom and the board about lightning on mushrooms; a strike on a mushroom
/// (MushroomThunderTarget) finishes it.
/// </summary>
public class TutorialMushroom : Tutorial
{
	protected override bool OnStart()
	{
		if (mTarget != null && base.OnStart())
		{
			mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_MUSHROOM_03", TutorialElementArrow.Direction.kDown, mTarget, true, 0.5f));
			mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_MUSHROOM_04", TutorialElementArrow.Direction.kDown, mTarget, true, 0.5f));
			mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_LIGHTNING_02", "thundercloud hits mushroom", 15));
			return true;
		}
		return false;
	}

	public override GameObject FindTarget()
	{
		if (!TutorialSystem.GetInstance().IsTutorialFinished<TutorialThunderCloud>())
		{
			return null;
		}
		MushroomThunderTarget mushroom = Object.FindObjectOfType<MushroomThunderTarget>();
		return mushroom != null ? mushroom.gameObject : null;
	}
}
