/*
 * Plays the body tumble animation and replays it once from a coroutine, then ends the state after
 * the second play runs out, while Update keeps the head animation going. Any end, including an
 * abort, reports success.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("CloudsAndSheep/Sheep/States/StateTumble")]
public class StateTumble : ISheepState
{
    private AnimationData animData;
    private float         mAnimationTimer;
    private int           mPlayTimes;

    protected override void BeginState(ISheepState previousState)
    {
        animData = Animations.BodyTumble;
        mSheepAnimationController.PlayAnimation(animData);

        mAnimationTimer = animData.GetDuration(100f);
        // One extra play after the first, so two plays in total.
        mPlayTimes = 1;

        StartCoroutine(ReplayAnimation());
    }

    protected override void EndState(ISheepState nextState)
    {
        StopAllCoroutines();

        if (OnStateSucceded != null)
        {
            OnStateSucceded();
        }
    }

    public override bool CanBeAborted(ISheepState.AbortType abortType)
    {
        if (abortType == ISheepState.AbortType.kAbortForced)
        {
            return true;        
        }


        if (abortType == ISheepState.AbortType.kAbortByInput || abortType == ISheepState.AbortType.kAbortByShopItem)
        {
            return true;
        }

        return false;
    }

    private void Update()
    {
        UpdateHeadAnimation();
    }

    private IEnumerator ReplayAnimation()
    {
        // The loop runs while a replay is pending or the current play still has time; the first
        // expiry spends the replay and resets the timer, and the second lets the loop exit.
        while (!mEnded && (mPlayTimes > 0 || mAnimationTimer >= 0.0f))
        {
            mAnimationTimer -= Time.deltaTime;
            if (mAnimationTimer < 0.0f && mPlayTimes > 0)
            {
                mPlayTimes--;
                mSheepAnimationController.PlayAnimation(animData);
                mAnimationTimer = animData.GetDuration(100f);
            }

            yield return new WaitForEndOfFrame();
        }

        // Ends the state only when the coroutine ran out on its own; mEnded already set means the
        // state was ended elsewhere.
        if (!mEnded && mPlayTimes == 0)
        {
            mSheepStateMachine.EndState();
            yield break;
        }

        yield return null;
    }
}
