/*
 * Leads the player to the tribe and starts the ghost hunt. A downward arrow finds the tribe
 * object, and its callback reports progress on ChallengeAdventureFindTribe and turns on the
 * screenshot display's ghost camera mode. Four speech bubbles follow. Then comes a
 * ChallengeAdventureFindGhost challenge whose callback stops the tap bounce and initialises the
 * Ghost component of the object named Ghost. Solving the step opens AdventureStake.
 */
using UnityEngine;

public class AdventureGhostHunt : Adventure {
    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            // Losing the tribe target re-enqueues the elements, so the arrow can lead there again.
            enqueueOnTargetRemoved = true;

            TutorialElement element1 = new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 2f, true, false);
            element1.SetCallback(new TutorialElement.Callback(FoundTribe));
            mTutorialElements.Enqueue(element1);

            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_GHOST_HUNT_01", true));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_GHOST_HUNT_02", true));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_GHOST_HUNT_03", true));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_GHOST_HUNT_04", true));

            TutorialElement element2 = new TutorialElementChallenge(this, typeof(ChallengeAdventureFindGhost));
            element2.SetCallback(new TutorialElement.Callback(OnGhostHuntStart));
            mTutorialElements.Enqueue(element2);

            ActivateBounceOnTap();

            return true;
        }

        return false;
    }

    void OnGhostHuntStart() {
        DeactivateBounceOnTap();
        // The ghost is found by its tutorial object name. Init is skipped quietly when either the
        // object or its Ghost component is missing.
        TutorialObject ghostObject = TutorialSystem.GetInstance().GetTutorialObject("Ghost");
        if (ghostObject != null) {
            Ghost ghost = ghostObject.GetComponent<Ghost>();
            if (ghost != null) {
                ghost.Init();
            }
        }
    }

    void FoundTribe() {
        GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeAdventureFindTribe>(1, true, ItemEnum.PlaceHolder, mTarget.transform.position);
        // Ghost camera mode is switched on here, before the ghost challenge starts, so the ghost
        // can be photographed during the hunt.
        GlobalGameObjects.ScreenshotDisplay.SetGhostCameraMode(true);
    }

    public override bool GetShowCheckmark() {
        return false;
    }

    public override GameObject FindTarget() {
        TutorialObject itemObject = TutorialSystem.GetInstance().GetTutorialObject("Adventure_Tribe");
        if (itemObject != null) {
            return itemObject.gameObject;
        }
        return null;
    }

    public override void OnSolved() {
        base.OnSolved();
        // AdventureStake targets the same Ghost object that was initialised above.
        TutorialSystem.GetInstance().ShowTutorial<AdventureStake>(null);
    }
}
