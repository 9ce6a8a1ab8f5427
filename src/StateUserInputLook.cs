/*
 * Shows a sheep that has just been touched or set down: a 0.85 s touch clip, or 2 to 5 s of
 * watching when coming from StateUserInputMove. It then alternates a 2 s blink with 2 to 5 s of
 * watching until another state takes over. Only a forced abort can end it from outside, and it
 * refuses flashing, crashes, trampoline bounces and thought bubbles.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Sheep/States/StateUserInputRoll")]
public class StateUserInputLook : ISheepState
{
    private const float TOUCHED_DURATION = 0.85f;
    private const float BLINKING_DURATION = 2.0f;

    private float mTimer;
    private bool mBlinking;

    /// <summary>
    /// State, input and shop-item aborts are refused, and any other type also falls through to
    /// false, so kAbortForced is the only one accepted.
    /// </summary>
    public override bool CanBeAborted(ISheepState.AbortType abortType)
    {
        switch (abortType)
        {
            case ISheepState.AbortType.kAbortByState:
            case ISheepState.AbortType.kAbortByInput:
            case ISheepState.AbortType.kAbortByShopItem:
                return false;

            case ISheepState.AbortType.kAbortForced:
                return true;

            default:
                return false;
        }
    }

    public override bool CanBeFlashed()
    {
        return false;
    }

    public override bool CanBeCrashed()
    {
        return false;
    }

    public override bool BounceOffTrampoline()
    {
        return false;
    }

    protected override void BeginState(ISheepState previousState)
    {
        if (previousState != null && previousState is StateUserInputMove)
        {
            mTimer = UnityEngine.Random.Range(2.0f, 5.0f);
            mSheepAnimationController.ForcePlayAnimation(Animations.FullSelectedWatching);
        }
        else
        {
            mTimer = TOUCHED_DURATION;
            mSheepAnimationController.ForcePlayAnimation(Animations.FullSelectedTouch);
        }
    }

    protected override void EndState(ISheepState nextState)
    {
        if (OnStateSucceded != null)
        {
            OnStateSucceded();
        }
    }

    private void Update()
    {
        if (HasEnded())
            return;

        mTimer -= Time.deltaTime;

        // mBlinking starts false, so the first expiry always leads to a blink; Update never ends
        // the state itself.
        if (mTimer <= 0.0f)
        {
            if (mBlinking)
            {
                mBlinking = false;
                mSheepAnimationController.PlayAnimation(Animations.FullSelectedWatching);
                mTimer = UnityEngine.Random.Range(2.0f, 5.0f);
            }
            else
            {
                mBlinking = true;
                mSheepAnimationController.PlayAnimation(Animations.FullSelectedBlinking);
                mTimer = BLINKING_DURATION;
            }
        }
    }

    public override bool AllowThoughtBubble()
    {
        return false;
    }
}
