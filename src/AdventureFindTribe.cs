/*
 * Opens the tribe search, using the same flow: an upward arrow at the adventure book, two book
 * bubbles, and a ChallengeAdventureFindTribe challenge. That challenge's callback opens
 * AdventureGhostHunt and registers the Wild West environment for unlocking.
 */
using UnityEngine;

public class AdventureFindTribe : Adventure {
    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kUp, mTarget, true, 0.525f, true, true));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubbleBook(this, "T_ADVENTURE_FIND_TRIBE_03"));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubbleBook(this, "T_ADVENTURE_FIND_TRIBE_04"));

            TutorialElement element = new TutorialElementChallenge(this, typeof(ChallengeAdventureFindTribe));
            element.SetCallback(new TutorialElement.Callback(ActivateHighlight));
            mTutorialElements.Enqueue(element);

            return true;
        }

        return false;
    }

    void ActivateHighlight() {
        TutorialSystem.GetInstance().ShowTutorial<AdventureGhostHunt>(null);
        // The environment is registered here, when the hunt begins, rather than when the tribe is
        // reached.
        RegisterForUnlockEnvironment(Environments.kWildWest);
    }

    public override int GetMinLevel() {
        // This matches the level 16 check in AdventureShearSheepFinish, which adds an extra bubble
        // for players below it.
        return 16;
    }

    public override GameObject FindTarget() {
        return GlobalGameObjects.AdventureDisplay.GetBook();
    }
}
