/*
 * Plays a short or long bleat at random and ends itself 0.1 s before the clip finishes. On end it
 * always reports the talk need as solved, and reports success only if the timer ran out.
 */
using UnityEngine;
using System;

[AddComponentMenu("CloudsAndSheep/Sheep/States/StateTalk")]
public class StateTalk : ISheepState
{
    private float mTimer;

    protected override void BeginState(ISheepState previousState)
    {
        AnimationData anim = Animations.FullBahShort;

        if (UnityEngine.Random.value > 0.5f)
        {
            anim = Animations.FullBahLong;
        }

        mSheepAnimationController.PlayAnimation(anim);
        mTimer = mSheepAnimationController.GetAnimationDuration(anim) - 0.1f;
    }

    protected override void EndState(ISheepState nextState)
    {
        base.GetComponent<SheepNeedHandler>().OnNeedSolved(SheepNeedSolution.Solution.kTalk);
        StopAllCoroutines();

        // mTimer still above zero means the state was ended from elsewhere before the bleat
        // finished, which counts as failure.
        if (mTimer <= 0.0f)
        {
            if (OnStateSucceded != null)
                OnStateSucceded();
        }
        else
        {
            if (OnStateFailed != null)
                OnStateFailed();
        }
    }

    private void Update()
    {
        if (HasEnded())
            return;

        mTimer -= Time.deltaTime;
        if (mTimer <= 0.0f)
        {
            mSheepStateMachine.EndState();
        }
    }
}
