/*
 * Starts the stake treasure hunt at the ghost. A downward arrow and two speech bubbles come before
 * a ChallengeAdventureMapStake challenge. When that challenge completes, StartHunt opens
 * AdventureTreasureHuntStake and spawns a resurrection beam on the ground under the ghost. It then
 * hides the ghost. Solving this step opens AdventureFindWaterfall.
 */
using UnityEngine;

public class AdventureTreasureHuntStakeStart : Adventure {
    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            // The arrow has a null target and a 1.0 offset, so it points at the Ghost that
            // FindTarget returns.
            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 1f, true, false));
            TutorialElement element1 = new TutorialElementSpeechBubble(this, "T_ADVENTURE_STAKE_MAP_01", true);
            mTutorialElements.Enqueue(element1);
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_STAKE_MAP_02", true));

            TutorialElement element2 = new TutorialElementChallenge(this, typeof(ChallengeAdventureMapStake));
            element2.SetCallback(new TutorialElement.Callback(StartHunt));
            mTutorialElements.Enqueue(element2);

            return true;
        }

        return false;
    }

    void StartHunt() {
        // Passing null lets the hunt take its pooled stake prop as its target and pick a random
        // spot at least 5 units away from it.
        TutorialSystem.GetInstance().ShowTutorial<AdventureTreasureHuntStake>(null);
        
        // The beam keeps the ghost's x and z, but its height is the world ground height there
        // rather than the ghost's own y.
        Vector3 pos = new Vector3(mTarget.transform.position.x, GlobalGameObjects.WorldGenerator.GetGroundHeight(mTarget.transform.position), mTarget.transform.position.z);
        // The pooled beam gets its sound name set before its appear animation is restarted from
        // time 0 on layer 0.
        GameObject obj = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropResurrection, 0, false, true, pos);
        obj.GetComponent<ResurrectionBeam>().soundName = "Beam";
        obj.GetComponent<Animator>().Play("ResurrectionAppear", 0, 0f);
        Ghost ghost = mTarget.GetComponent<Ghost>();
        if (ghost != null) {
            // The ghost is hidden after the beam is placed, so the beam is left at the spot where
            // the ghost vanished.
            ghost.HideGhost();
        }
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
        // Here the chain moves on to the waterfall, whose first bubble is the parrot hunt's
        // closing line.
        TutorialSystem.GetInstance().ShowTutorial<AdventureFindWaterfall>(null);
    }
}
