using UnityEngine;

/// <summary>
/// At the scarecrow you get the song about the scarecrow singing the parrott song
/// 
/// This Adventures is super short, as only time for the book flying to the player is implemented.
/// </summary>
public class AdventureTreasureHuntScarecrowFound : Adventure
{
	protected override bool OnStart()
	{
		if (base.OnStart())
		{
            // Solves by itself once its only speech bubble has been shown.
            mSolveOnQueueEnd = true;
            SetState(TutorialState.kStateActive);

            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_PARROT_HUNT_END", true));

			return true;
		}

		return false;
	}

    public override bool GetShowCheckmark() {
        return false;
    }

    protected override ObjectPool.ObjectType GetTargetObjectType()
	{
        return ObjectPool.ObjectType.kPropScarecrow;
    }

    /// <summary>
    /// Starts the next step and unlocks adventure picture 5.
    /// </summary>
    public override void OnSolved() {
        base.OnSolved();
        TutorialSystem.GetInstance().ShowTutorial<AdventureTreasureHuntScarecrowSuccess>(null);
        GlobalGameObjects.AdventureDisplay.UnlockAdventurePicture(5);
    }
}
