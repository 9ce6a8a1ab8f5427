/// <summary>
/// Ends the parrot hunt. AdventureTreasureHuntParrotStart opens it on solve. It activates at once
/// with one bubble, and on solve it opens AdventureTreasureHuntParrotSuccess and unlocks adventure
/// picture 4.
/// </summary>
public class AdventureTreasureHuntParrotFound : Adventure
{
	public AdventureTreasureHuntParrotFound()
	{
	}

	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			this.mSolveOnQueueEnd = true;
			this.SetState(Tutorial.TutorialState.kStateActive);
			this.mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_PARROT_HUNT_END", true));
			return true;
		}
		return false;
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
		TutorialSystem.GetInstance().ShowTutorial<AdventureTreasureHuntParrotSuccess>(null);
		GlobalGameObjects.AdventureDisplay.UnlockAdventurePicture(4);
	}
}
