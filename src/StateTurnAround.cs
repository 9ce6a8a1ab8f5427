/*
 * Forces the separated idle body animation and starts a turn via SheepMover, with the flag
 * depending on the sign of localScale.x. It then ends with success on the first frame the current
 * animation's name lacks "turn"; an end before that reports failure.
 */
using UnityEngine;
using System;

public class StateTurnAround : ISheepState
{
    private bool mFinishedTurn;

    protected override void BeginState(ISheepState previousState)
    {
        mSheepAnimationController.ForcePlayAnimation(Animations.BodyIdleSeparated);
        GetComponent<SheepMover>().TurnAround(transform.localScale.x > 0 ? true : false, false, Animations.BodyIdleSeparated);
    }

    protected override void EndState(ISheepState nextState)
    {
        if (mFinishedTurn)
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
        if (!mSheepAnimationController.currentAnim.GetName().Contains("turn"))
        {
            mFinishedTurn = true;
            mSheepStateMachine.EndState();
        }
    }

    public override bool SupportsSmoothFlip()
    {
        return true;
    }
}
