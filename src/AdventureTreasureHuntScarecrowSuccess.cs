using UnityEngine;

/// <summary>
/// At the scarecrow you get the song about the scarecrow singing the parrott song
/// 
/// This Adventures is super short, as only time for the book flying to the player is implemented.
/// </summary>
public class AdventureTreasureHuntScarecrowSuccess : Adventure
{
    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            // Solves when the queue ends; the arrow points up at the book returned by FindTarget.
            mSolveOnQueueEnd = true;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kUp, mTarget, true, 0.525f, true, true));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubbleBook(this, "T_ADVENTURE_FIND_TRAIN_01"));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubbleBook(this, "T_ADVENTURE_FIND_TRAIN_02"));

            return true;
        }

        return false;
    }

    public override bool GetShowCheckmark() {
        return false;
    }

    public override GameObject FindTarget() {
        return GlobalGameObjects.AdventureDisplay.GetBook();
    }

    /// <summary>
    /// Chains the chain on to the train search after both book bubbles.
    /// </summary>
    public override void OnSolved() {
        base.OnSolved();
        TutorialSystem.GetInstance().ShowTutorial<AdventureFindTrain>(null);
    }
}
