/*
 * Targets the pirate ship again with an arrow and two bubbles. The second bubble's callback spawns
 * a map piece at the ship and stops bounce on tap. There is no OnSolved override, so no follow-up
 * tutorial is opened from here.
 */
using UnityEngine;

public class AdventurePiratesMap : Adventure
{
	public AdventurePiratesMap()
	{
	}

	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			this.mSolveOnQueueEnd = true;
			this.mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 2f, true, false, default(Vector3)));
			this.mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_PIRATES_PARROT_01", true));
			TutorialElement item = new TutorialElementSpeechBubble(this, "T_ADVENTURE_PIRATES_PARROT_02", true);
			item.SetCallback(new TutorialElement.Callback(this.ActivateHighlight));
			this.mTutorialElements.Enqueue(item);
			this.ActivateBounceOnTap();
			return true;
		}
		return false;
	}

	private void ActivateHighlight()
	{
		// Uses localPosition, whereas AdventureTreasureHuntParrot spawns its piece at the world
		// position.
		Adventure.SpawnMapPiece(this.mTarget.transform.localPosition);
		this.DeactivateBounceOnTap();
	}

	public override GameObject FindTarget()
	{
		TutorialObject tutorialObject = TutorialSystem.GetInstance().GetTutorialObject("Pirate_Ship");
		if (tutorialObject != null)
		{
			return tutorialObject.gameObject;
		}
		return null;
	}
}
