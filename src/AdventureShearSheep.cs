/*
 * Holds two steps. AdventureShearSheep uses a pooled singing Santa prop as its target. Its arrow
 * reports progress on ChallengeAdventureFindSanta, and after three speech bubbles a
 * ChallengeAdventureMapSanta challenge must be completed. Solving it spawns a map piece at Santa.
 * AdventureShearSheepFinish activates at once and solves itself after one or two book bubbles. A
 * player below level 16 hears the second bubble. The Finish step then opens AdventureFindTribe.
 */
using UnityEngine;

public class AdventureShearSheep : Adventure
{
    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            TutorialElement element1 = new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 1.5f, true, false);
            element1.SetCallback(new TutorialElement.Callback(FoundSanta));
            mTutorialElements.Enqueue(element1);

            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_ENTERTAIN_SANTA_01", true));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_ENTERTAIN_SANTA_02", true));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_ADVENTURE_ENTERTAIN_SANTA_03", true));
            mTutorialElements.Enqueue(new TutorialElementChallenge(this, typeof(ChallengeAdventureMapSanta)));

            return true;
        }

        return false;
    }

    protected override ObjectPool.ObjectType GetTargetObjectType()
    {
        // Rather than looking up a named tutorial object, this step takes its target by object
        // pool type.
        return ObjectPool.ObjectType.kPropSingingSanta;
    }

    void FoundSanta() {
        // The arrow reaching Santa completes the earlier AdventureFindSanta step's challenge and
        // uses Santa's position as the progress position.
        GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeAdventureFindSanta>(1, true, ItemEnum.PlaceHolder, mTarget.transform.position);
    }

    /// <summary>
    /// A sheep shorn for Santa solves the step, and Santa gives the map piece that he keeps.
    /// </summary>
    public override void OnSolved() {
        base.OnSolved();
        Adventure.SpawnMapPiece(mTarget.transform.position);
    }
}

public class AdventureShearSheepFinish : Adventure
{
    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            // Solving at queue end is needed because this step has no challenge to complete.
            mSolveOnQueueEnd = true;
            SetState(TutorialState.kStateActive);

            mTutorialElements.Enqueue(new TutorialElementSpeechBubbleBook(this, "T_ADVENTURE_FIND_TRIBE_01"));
            // Level 16 is AdventureFindTribe's minimum level. Players below it get the extra
            // bubble, while a level 16 player hears only the first.
            if (GlobalGameObjects.PlayerStats.Level < 16) {
                mTutorialElements.Enqueue(new TutorialElementSpeechBubbleBook(this, "T_ADVENTURE_FIND_TRIBE_02"));
            }

            return true;
        }

        return false;
    }

    public override GameObject FindTarget() {
        return GlobalGameObjects.AdventureDisplay.GetBook();
    }

    public override void OnSolved() {
        base.OnSolved();
        // A null target lets AdventureFindTribe point at the adventure book itself.
        TutorialSystem.GetInstance().ShowTutorial<AdventureFindTribe>(null);
    }
}
