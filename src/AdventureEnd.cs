/*
 * Runs the closing adventure step, which points at the adventure book and then plays four book
 * speech bubbles. An upward arrow is aimed at mTarget, which FindTarget sets to the book.
 * Finishing the queue solves the step, and OnSolved then adds one unit of progress to the
 * adventurer achievement.
 */
using UnityEngine;

public class AdventureEnd : Adventure {
    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            // No challenge is enqueued here, so the step is marked to solve itself once the last
            // speech bubble has been shown.
            mSolveOnQueueEnd = true;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kUp, mTarget, true, 0.525f, true, true));

            mTutorialElements.Enqueue(new TutorialElementSpeechBubbleBook(this, "T_ADVENTURE_END_01"));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubbleBook(this, "T_ADVENTURE_END_02"));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubbleBook(this, "T_ADVENTURE_END_03"));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubbleBook(this, "T_ADVENTURE_END_04"));

            return true;
        }

        return false;
    }

    public override GameObject FindTarget() {
        return GlobalGameObjects.AdventureDisplay.GetBook();
    }

    public override void OnSolved() {
        base.OnSolved();
        GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.adventurer", 1);
    }
}
