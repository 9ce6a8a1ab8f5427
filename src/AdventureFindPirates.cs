/*
 * Follows the book introduction. It activates at once, shows one book speech bubble and then waits
 * on the find-ship challenge. That challenge's callback opens AdventurePiratesHat and registers
 * the pirate environment unlock. The target is the book, but only while its first child is active.
 */
using UnityEngine;

public class AdventureFindPirates : Adventure
{
	public AdventureFindPirates()
	{
	}

	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			this.SetState(Tutorial.TutorialState.kStateActive);
			this.mTutorialElements.Enqueue(new TutorialElementSpeechBubbleBook(this, "T_ADVENTURE_BOOK_04"));
			TutorialElement item = new TutorialElementChallenge(this, typeof(ChallengeAdventureFindShip));
			item.SetCallback(new TutorialElement.Callback(this.ActivateHighlights));
			this.mTutorialElements.Enqueue(item);
			return true;
		}
		return false;
	}

	private void ActivateHighlights()
	{
		TutorialSystem.GetInstance().ShowTutorial<AdventurePiratesHat>(null);
		base.RegisterForUnlockEnvironment(Environments.kPirate);
	}

	public override GameObject FindTarget()
	{
		GameObject book = GlobalGameObjects.AdventureDisplay.GetBook();
		if (book.transform.GetChild(0).gameObject.activeSelf)
		{
			return book;
		}
		return null;
	}

	public override bool GetShowCheckmark()
	{
		return false;
	}
}
