/*
 * Walks the player through finding the pirate ship and the pirate hat. The arrow's callback
 * reports ship progress at the ship's position, and the first bubble unlocks adventure picture 2.
 * Two more bubbles follow, then the pirate-hat challenge, whose callback highlights the hat item.
 * Bounce on tap runs from start until that callback. Solving opens AdventurePiratesMap.
 */
using UnityEngine;

public class AdventurePiratesHat : Adventure
{
	public AdventurePiratesHat()
	{
	}

	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			TutorialElement item = new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 2f, true, false, default(Vector3));
			item.SetCallback(new TutorialElement.Callback(this.FoundShip));
			this.mTutorialElements.Enqueue(item);
			// One local variable is reused for each element that needs a callback, and each
			// element is enqueued before the variable is reassigned.
			item = new TutorialElementSpeechBubble(this, "T_ADVENTURE_PIRATES_HAT_01", true);
			item.SetCallback(new TutorialElement.Callback(this.UnlockAdventurePicture));
			this.mTutorialElements.Enqueue(item);
			this.mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_PIRATES_HAT_02", true));
			this.mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_PIRATES_HAT_03", true));
			item = new TutorialElementChallenge(this, typeof(ChallengeAdventurePirateHat));
			item.SetCallback(new TutorialElement.Callback(this.ActivateHighlight));
			this.mTutorialElements.Enqueue(item);
			this.ActivateBounceOnTap();
			return true;
		}
		return false;
	}

	private void ActivateHighlight()
	{
		this.HighlightItem(ItemEnum.ItemHatPirate);
		this.DeactivateBounceOnTap();
	}

	private void UnlockAdventurePicture()
	{
		GlobalGameObjects.AdventureDisplay.UnlockAdventurePicture(2);
	}

	private void FoundShip()
	{
		ChallengeController challengeController = GlobalGameObjects.ChallengeController;
		Vector3? value = new Vector3?(this.mTarget.transform.position);
		challengeController.OnChallengeProgress<ChallengeAdventureFindShip>(1, true, ItemEnum.PlaceHolder, value);
	}

	public override GameObject FindTarget()
	{
		// The target is the tutorial object registered as Pirate_Ship, or null when there is none.
		TutorialObject tutorialObject = TutorialSystem.GetInstance().GetTutorialObject("Pirate_Ship");
		if (tutorialObject != null)
		{
			return tutorialObject.gameObject;
		}
		return null;
	}

	public override void OnSolved()
	{
		base.OnSolved();
		TutorialSystem.GetInstance().ShowTutorial<AdventurePiratesMap>(null);
	}
}
