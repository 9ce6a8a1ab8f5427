/*
 * Guides feeding the parrot. Starting it finishes AdventurePiratesParrot, whose challenge callback
 * opened this tutorial. An arrow's callback reports the parrot as found, a bubble follows, and the
 * feed challenge's callback registers the blackberry unlock. On solve,
 * AdventureTreasureHuntParrotStart is shown on the same parrot.
 */
using UnityEngine;

public class AdventureFeedParrot : Adventure
{
	public AdventureFeedParrot()
	{
	}

	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			TutorialSystem.GetInstance().FinishTutorial<AdventurePiratesParrot>(0, false, null, null);
			TutorialElement item = new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 2f, true, false, default(Vector3));
			item.SetCallback(new TutorialElement.Callback(this.FoundParrot));
			this.mTutorialElements.Enqueue(item);
			this.mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_PARROT_FEED_01", true));
			TutorialElement item2 = new TutorialElementChallenge(this, typeof(ChallengeAdventureFeedParrot));
			item2.SetCallback(new TutorialElement.Callback(this.RegisterForUnlockBlackberry));
			this.mTutorialElements.Enqueue(item2);
			return true;
		}
		return false;
	}

	private void RegisterForUnlockBlackberry()
	{
		base.RegisterForUnlockItem(ItemEnum.ItemBlackberry);
	}

	private void FoundParrot()
	{
		ChallengeController challengeController = GlobalGameObjects.ChallengeController;
		// Progress is reported at the parrot's world position offset by Constant.Vector3.up.
		Vector3? value = new Vector3?(this.mTarget.transform.position + Constant.Vector3.up);
		challengeController.OnChallengeProgress<ChallengeAdventureFindParrot>(1, true, ItemEnum.PlaceHolder, value);
	}

	protected override ObjectPool.ObjectType GetTargetObjectType()
	{
		// The target is taken from the pooled parrot props.
		return ObjectPool.ObjectType.kPropParrot;
	}

	public override void OnSolved()
	{
		base.OnSolved();
		TutorialSystem.GetInstance().ShowTutorial<AdventureTreasureHuntParrotStart>(this.mTarget);
	}
}
