/*
 * Explains the parrot treasure map with an arrow at the parrot, four bubbles and then the
 * parrot-map challenge. That challenge's callback opens AdventureTreasureHuntParrot on the same
 * parrot. Solving this tutorial opens AdventureTreasureHuntParrotFound.
 */
using UnityEngine;

public class AdventureTreasureHuntParrotStart : Adventure
{
	public AdventureTreasureHuntParrotStart()
	{
	}

	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			// Unlike AdventureFeedParrot, the arrow is given mTarget explicitly.
			this.mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, this.mTarget, true, 2f, true, false, default(Vector3)));
			this.mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_PARROT_HUNT_START_01", true));
			this.mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_PARROT_HUNT_START_02", true));
			this.mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_PARROT_HUNT_START_03", true));
			this.mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_PARROT_HUNT_START_04", true));
			TutorialElement item = new TutorialElementChallenge(this, typeof(ChallengeAdventureMapParrot));
			item.SetCallback(new TutorialElement.Callback(this.StartHunt));
			this.mTutorialElements.Enqueue(item);
			return true;
		}
		return false;
	}

	private void StartHunt()
	{
		// The hunt receives this parrot as its target, and its compass and distance checks are
		// measured from it.
		TutorialSystem.GetInstance().ShowTutorial<AdventureTreasureHuntParrot>(this.mTarget);
	}

	public override bool GetShowCheckmark()
	{
		return false;
	}

	protected override ObjectPool.ObjectType GetTargetObjectType()
	{
		return ObjectPool.ObjectType.kPropParrot;
	}

	public override void OnSolved()
	{
		base.OnSolved();
		TutorialSystem.GetInstance().ShowTutorial<AdventureTreasureHuntParrotFound>(this.mTarget);
	}
}
