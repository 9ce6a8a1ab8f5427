/*
 * Starts the train search by pointing an upward arrow at the adventure book and showing two book
 * speech bubbles. It then enqueues a ChallengeAdventureFindTrain challenge, whose callback opens
 * the AdventureFindSanta step.
 */
using UnityEngine;

public class AdventureFindTrain : Adventure
{
    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kUp, mTarget, true, 0.525f, true, true));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubbleBook(this, "T_ADVENTURE_FIND_TRAIN_03"));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubbleBook(this, "T_ADVENTURE_FIND_TRAIN_04"));
            TutorialElement element = new TutorialElementChallenge(this, typeof(ChallengeAdventureFindTrain));
            element.SetCallback(new TutorialElement.Callback(ActivateHighlights));
            mTutorialElements.Enqueue(element);

            return true;
        }

        return false;
    }

    public override int GetMinLevel()
    {
        // The base class can compare this value with the player level before it offers the step.
        return 12;
    }

    void ActivateHighlights() {
        // The challenge callback opens the next step, AdventureFindSanta, which freezes the train
        // and reports progress on this step's challenge.
        TutorialSystem.GetInstance().ShowTutorial<AdventureFindSanta>(null);
    }

    public override GameObject FindTarget() {
        return GlobalGameObjects.AdventureDisplay.GetBook();
    }

    public override bool GetShowCheckmark() {
        return false;
    }
}
