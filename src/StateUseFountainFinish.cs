/*
 * Plays the fountain result animation on a freshly spawned sheep: a baby gets the baby rejuvenate
 * clip, an adult the grow-up clip. The state ends itself 0.1 s before the clip finishes and
 * reports success then. It cannot be aborted, crashed or bounced off a trampoline, and refreshes
 * the shadow position on entry.
 */
using UnityEngine;

public class StateUseFountainFinish : ISheepState
{
    private float mTimer;

    public override bool CanBeAborted(ISheepState.AbortType abortType)
    {
        return false;
    }

    protected override void BeginState(ISheepState previousState)
    {
        AnimationData anim = Animations.FullSheepFountainGrowUp;

        if (mFlockSheep.IsBaby())
        {
            anim = Animations.BabyFullFountainRejuvenate;
        }

        mSheepAnimationController.ForcePlayAnimation(anim);

        mTimer = mSheepAnimationController.GetAnimationDuration(anim);

        mTimer = mTimer - 0.1f;

        ShadowMeshGenerator mesh = GetComponent<ShadowMeshGenerator>();

        if (mesh != null)
        {
            mesh.UpdatePosition();
        }
    }

    protected override void EndState(ISheepState nextState)
    {
        // An end before the timer ran out reports failure.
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
        mTimer -= Time.deltaTime;
        if (mTimer <= 0.0f)
        {
            mSheepStateMachine.EndState();
        }
    }

    public override bool CanBeCrashed()
    {
        return false;
    }

    public override bool BounceOffTrampoline()
    {
        return false;
    }
}
