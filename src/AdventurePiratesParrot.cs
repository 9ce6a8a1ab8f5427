/*
 * Introduces the parrot on the pirate ship with an arrow and two bubbles, the second of which
 * unlocks adventure picture 3. It then waits on the find-parrot challenge.
 */
using UnityEngine;

public class AdventurePiratesParrot : Adventure
{
	public AdventurePiratesParrot()
	{
	}

	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			// mStepCount is 2 here, while AdventureHouseCorrect uses 3.
			this.mStepCount = 2;
			this.mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 2f, true, false, default(Vector3)));
			this.mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_PIRATES_PARROT_03", true));
			TutorialElement item = new TutorialElementSpeechBubble(this, "T_ADVENTURE_PIRATES_PARROT_04", true);
			item.SetCallback(new TutorialElement.Callback(this.UnlockAdventurePicture));
			this.mTutorialElements.Enqueue(item);
			item = new TutorialElementChallenge(this, typeof(ChallengeAdventureFindParrot));
			item.SetCallback(new TutorialElement.Callback(this.ActivateHighlight));
			this.mTutorialElements.Enqueue(item);
			this.ActivateBounceOnTap();
			return true;
		}
		return false;
	}

	private void UnlockAdventurePicture()
	{
		GlobalGameObjects.AdventureDisplay.UnlockAdventurePicture(3);
	}

	/// <summary>
	/// This is the callback of the find-parrot challenge element. It registers the parrot item
	/// unlock and opens AdventureFeedParrot, whose OnStart then finishes this tutorial. It also
	/// ends bounce on tap.
	/// </summary>
	private void ActivateHighlight()
	{
		base.RegisterForUnlockItem(ItemEnum.ItemParrot);
		TutorialSystem.GetInstance().ShowTutorial<AdventureFeedParrot>(null);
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
