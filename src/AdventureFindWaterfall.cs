/*
 * Opens the waterfall search right after the parrot hunt. The step is set active at once, and its
 * first book bubble unlocks adventure picture 8. Three more book bubbles follow, then a
 * ChallengeAdventureFindWaterfall challenge whose callback shows AdventureFountain.
 * AdventureFountain then reports progress on that challenge when the waterfall is found.
 */
using UnityEngine;

public class AdventureFindWaterfall : Adventure {
    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            // The step becomes active without waiting for an arrow to reach the book.
            SetState(TutorialState.kStateActive);

            TutorialElement element = new TutorialElementSpeechBubbleBook(this, "T_ADVENTURE_PARROT_HUNT_END");
            // The picture is unlocked as soon as the parrot hunt's closing line has played.
            element.SetCallback(new TutorialElement.Callback(UnlockAdventurePicture));
            mTutorialElements.Enqueue(element);

            mTutorialElements.Enqueue(new TutorialElementSpeechBubbleBook(this, "T_ADVENTURE_WATERFALL_01"));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubbleBook(this, "T_ADVENTURE_WATERFALL_02"));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubbleBook(this, "T_ADVENTURE_WATERFALL_03"));

            TutorialElement element2 = new TutorialElementChallenge(this, typeof(ChallengeAdventureFindWaterfall));
            element2.SetCallback(new TutorialElement.Callback(ActivateHighlights));
            mTutorialElements.Enqueue(element2);

            return true;
        }

        return false;
    }

    void UnlockAdventurePicture() {
        GlobalGameObjects.AdventureDisplay.UnlockAdventurePicture(8);
    }

    void ActivateHighlights() {
        // A null target makes AdventureFountain look up the waterfall object by name.
        TutorialSystem.GetInstance().ShowTutorial<AdventureFountain>(null);
    }

    public override GameObject FindTarget() {
        return GlobalGameObjects.AdventureDisplay.GetBook();
    }

    public override bool GetShowCheckmark() {
        return false;
    }
}
