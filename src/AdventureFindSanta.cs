/*
 * Guides the player to a winter train and to Santa. The first element is a downward arrow with no
 * fixed target. When it completes, StopTrain reports progress on ChallengeAdventureFindTrain and
 * freezes the train by stopping its Animator and hiding its smoke child. Four speech bubbles
 * follow, then a ChallengeAdventureFindSanta challenge. That challenge's callback, StartTrain,
 * restarts the train, shows the AdventureShearSheep step, registers the singing Santa item for
 * unlocking and unlocks adventure picture 6. mArrow is shared between OnStart, StopTrain and
 * OnTargetRemoved, so the freeze can happen only once.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class AdventureFindSanta : Adventure {
    protected override bool OnStart() {
        if (base.OnStart()) {
            // With this set, removing the train target re-enqueues the elements through the base
            // class instead of leaving the step stuck.
            enqueueOnTargetRemoved = true;

            mArrow = new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 1f, true, false);
            mArrow.SetCallback(new TutorialElement.Callback(StopTrain));
            mTutorialElements.Enqueue(mArrow);

            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_FIND_TRAIN_06", true));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_FIND_TRAIN_07", true));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_FIND_TRAIN_08", true));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_FIND_TRAIN_09", true));

            TutorialElement element = new TutorialElementChallenge(this, typeof(ChallengeAdventureFindSanta));
            element.SetCallback(new TutorialElement.Callback(StartTrain));
            mTutorialElements.Enqueue(element);

            // Bouncing on tap stays on from the start until StartTrain or OnTargetRemoved turns it
            // off.
            ActivateBounceOnTap();

            return true;
        }

        return false;
    }

    public override void OnTargetRemoved(GameObject newTarget = null) {
        DeactivateBounceOnTap();
        // Detaching StopTrain here means a removed or replaced train is not frozen by a stale
        // arrow. After StopTrain has cleared mArrow, this step is skipped.
        if (mArrow != null) {
            mArrow.SetCallback(null);
        }
        base.OnTargetRemoved(newTarget);
    }

    void StopTrain() {
        GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeAdventureFindTrain>(1, true, ItemEnum.PlaceHolder, mTarget.transform.position);
        if (mArrow != null) {
            // Clearing mArrow makes the freeze below run only on the first arrow callback.
            mArrow = null;

            if (mTarget != null) {
                Animator anim = mTarget.GetComponentInParent<Animator>();
                if (anim != null) {
                    // Speed 0 pauses the train animation; StartTrain sets it back to 1.
                    anim.speed = 0.0f;
                }

                Transform smoke = mTarget.transform.FindChild("smoke_transform");
                if (smoke != null) {
                    smoke.gameObject.SetActive(false);
                }
            }
        }
    }

    void StartTrain() {
        DeactivateBounceOnTap();

        if (mTarget != null) {
            Animator anim = mTarget.GetComponentInParent<Animator>();
            if (anim != null) {
                anim.speed = 1.0f;
            }

            Transform smoke = mTarget.transform.FindChild("smoke_transform");
            if (smoke != null) {
                smoke.gameObject.SetActive(true);
            }
        }

        // Passing null lets the next step look up its own target, a pooled singing Santa prop.
        TutorialSystem.GetInstance().ShowTutorial<AdventureShearSheep>(null);

        // register for unlocking screenshot item        
        RegisterForUnlockItem(ItemEnum.ItemSingingSanta);

        GlobalGameObjects.AdventureDisplay.UnlockAdventurePicture(6);
    }

    public override bool GetShowCheckmark() {
        return false;
    }

    public override void OnLoaded() {
        base.OnLoaded();
        // When a save is loaded and element progress is below 7, the adventure fails through
        // FailTutorial(true) instead of resuming partway.
        if (mElementProgress < 7) {
            TutorialSystem.GetInstance().FailTutorial<AdventureFindSanta>(true);
        }
    }

    public override GameObject FindTarget() {
        // The train is looked up by its tutorial object name. The method returns null when no such
        // object is registered.
        TutorialObject itemObject = TutorialSystem.GetInstance().GetTutorialObject("Winter_Train");
        if (itemObject != null) {
            return itemObject.gameObject;
        }
        return null;
    }

    /// <summary>
    /// This field holds the opening arrow so that StopTrain and OnTargetRemoved can tell whether
    /// its callback is still pending.
    /// </summary>
    private TutorialElement mArrow = null;
}
