/*
 * A sheep state that lifts the sheep 10 units above groundPosition with gravity off and a tiny
 * upward direction, then restores gravity and reports success when it ends. StopState instead
 * drops the sheep to 5 units up and forces a new StateFalling. The state refuses thought bubbles,
 * aborts, flashes, crashes and trampoline bounces.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Sheep/States/StateRevive")]
public class StateRevive : ISheepState
{
    private SheepMover mSheepMover;

    public Vector3 groundPosition = Constant.Vector3.zero;

    protected override void BeginState(ISheepState previousState)
    {
        mSheepMover = GetComponent<SheepMover>();
        mSheepMover.SetDirection(new Vector3(0f, 0.01f, 0f));
        mSheepMover.useGravity = false;

        transform.position = groundPosition + Constant.Vector3.up * 10f;
        mSheepAnimationController.PlayAnimation(Animations.BodyIdleSeparated);
    }

    protected override void EndState(ISheepState nextState)
    {
        mSheepMover.useGravity = true;
        if (OnStateSucceded != null)
        {
            OnStateSucceded();
        }
    }

    public void StopState()
    {
        transform.position = groundPosition + Constant.Vector3.up * 5f;

        // A fresh StateFalling component is added on each call and handed straight to the state
        // machine.
        StateFalling stateFalling = gameObject.AddComponent<StateFalling>();
        mSheepStateMachine.ForceState(stateFalling);
    }

    public override bool AllowThoughtBubble()
    {
        return false;
    }

    public override bool CanBeAborted(AbortType abortType)
    {
        return false;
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
}
