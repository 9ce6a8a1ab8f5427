/*
 * Has the player build a stake against the ghost. The step reveals the Ghost on its target and
 * then shows a downward arrow and three speech bubbles. Then comes a ChallengeAdventureBuildStake
 * challenge whose callback registers the stake item for unlocking. Removing the target re-enqueues
 * the elements. Solving the step opens AdventureTreasureHuntStakeStart, which aims at the same
 * Ghost object.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class AdventureStake : Adventure {
    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            // mTarget comes from FindTarget's Ghost lookup, and ShowGhost runs only when that
            // object carries a Ghost component.
            Ghost ghost = mTarget.GetComponent<Ghost>();
            if (ghost != null) {
                ghost.ShowGhost();
            }

            enqueueOnTargetRemoved = true;

            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 1f, true, false));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_GHOST_STAKE_01", true));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_GHOST_STAKE_02", true));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_GHOST_STAKE_03", true));

            TutorialElement element2 = new TutorialElementChallenge(this, typeof(ChallengeAdventureBuildStake));
            // The stake is registered only once its build challenge completes, not when the step
            // starts.
            element2.SetCallback(new TutorialElement.Callback(RegisterForUnlockStake));
            mTutorialElements.Enqueue(element2);

            return true;
        }

        return false;
    }

    void RegisterForUnlockStake() {
        RegisterForUnlockItem(ItemEnum.ItemStake);
    }

    public override bool GetShowCheckmark() {
        return false;
    }

    public override GameObject FindTarget() {
        TutorialObject itemObject = TutorialSystem.GetInstance().GetTutorialObject("Ghost");
        if (itemObject != null) {
            return itemObject.gameObject;
        }
        return null;
    }

    public override void OnSolved() {
        base.OnSolved();
        // Both steps find the Ghost object by name, so the next step's arrow and beam appear at
        // this ghost.
        TutorialSystem.GetInstance().ShowTutorial<AdventureTreasureHuntStakeStart>(null);
    }
}
