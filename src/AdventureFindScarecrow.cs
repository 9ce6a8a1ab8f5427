/*
 * Asks the player to find the scarecrow. It shows an up arrow on the book, two book bubbles, and
 * then the find-scarecrow challenge, whose callback opens AdventurePaintScarecrow and highlights
 * the scarecrow item. Unlike the pirate book tutorials, it targets the book whether or not the
 * book's first child is active.
 */
using UnityEngine;

public class AdventureFindScarecrow : Adventure
{
	public AdventureFindScarecrow()
	{
	}

	public override int GetMinLevel()
	{
		// AdventureTreasureHuntParrotSuccess adds a third bubble only for players below this
		// level.
		return 10;
	}

	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			this.mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kUp, this.mTarget, true, 0.525f, true, true, default(Vector3)));
			this.mTutorialElements.Enqueue(new TutorialElementSpeechBubbleBook(this, "T_ADVENTURE_FIND_SCARECROW_04"));
			this.mTutorialElements.Enqueue(new TutorialElementSpeechBubbleBook(this, "T_ADVENTURE_FIND_SCARECROW_05"));
			TutorialElement item = new TutorialElementChallenge(this, typeof(ChallengeAdventureFindScarecrow));
			item.SetCallback(new TutorialElement.Callback(this.ActivateHighlights));
			this.mTutorialElements.Enqueue(item);
			return true;
		}
		return false;
	}

	private void ActivateHighlights()
	{
		TutorialSystem.GetInstance().ShowTutorial<AdventurePaintScarecrow>(null);
		this.HighlightItem(ItemEnum.ItemScareCrow);
	}

	public override GameObject FindTarget()
	{
		return GlobalGameObjects.AdventureDisplay.GetBook();
	}

	public override bool GetShowCheckmark()
	{
		return false;
	}
}
