/*
 * Explains the scarecrow treasure map with an arrow at the scarecrow, three bubbles and then the
 * scarecrow-map challenge. That challenge's callback opens AdventureTreasureHuntScarecrow on the
 * same scarecrow, and solving opens AdventureTreasureHuntScarecrowFound on it. It follows the same
 * pattern as AdventureTreasureHuntParrotStart, with one bubble fewer.
 */
using UnityEngine;

public class AdventureTreasureHuntScarecrowStart : Adventure
{
	public AdventureTreasureHuntScarecrowStart()
	{
	}

	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			this.mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, this.mTarget, true, 2f, true, false, default(Vector3)));
			this.mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_SCARECROW_MAP_01", true));
			this.mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_SCARECROW_MAP_02", true));
			this.mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_SCARECROW_MAP_03", true));
			TutorialElement item = new TutorialElementChallenge(this, typeof(ChallengeAdventureMapScarecrow));
			item.SetCallback(new TutorialElement.Callback(this.StartHunt));
			this.mTutorialElements.Enqueue(item);
			return true;
		}
		return false;
	}

	private void StartHunt()
	{
		TutorialSystem.GetInstance().ShowTutorial<AdventureTreasureHuntScarecrow>(this.mTarget);
	}

	public override bool GetShowCheckmark()
	{
		return false;
	}

	protected override ObjectPool.ObjectType GetTargetObjectType()
	{
		// Pooled scarecrow props, matching AdventurePaintScarecrow, which opens this tutorial with
		// its own target.
		return ObjectPool.ObjectType.kPropScarecrow;
	}

	public override void OnSolved()
	{
		base.OnSolved();
		TutorialSystem.GetInstance().ShowTutorial<AdventureTreasureHuntScarecrowFound>(this.mTarget);
	}
}
