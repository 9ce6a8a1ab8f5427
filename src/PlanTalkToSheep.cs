using UnityEngine;

/// <summary>
/// Two sheep meet halfway (TalkToSheepConnector), face each other and talk.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/AI/Plans/PlanTalkToSheep")]
public class PlanTalkToSheep : PlanInteraction
{
	// Each sheep stops this far from the meeting point, on its own side.
	private const float kDistanceToMeetingPoint = 0.75f;

	public override void ExecutePlan()
	{
		Vector3 moveTarget = connector.target;
		moveTarget.x += (connector.target.x < transform.position.x) ? kDistanceToMeetingPoint : -kDistanceToMeetingPoint;

		StateMove move = gameObject.AddComponent<StateMove>();
		move.target = moveTarget;
		move.lookTarget = connector.target;
		move.OnStateSucceded = OnMovedToTarget;
		move.OnStateFailed = OnFail;
		mSheepStateMachine.ForceState(move);
		mLastState = move;
	}

	private void OnMovedToTarget()
	{
		if (this == null || connector == null)
		{
			return;
		}

		// Face the partner before telling the connector that this sheep is there.
		float toTarget = connector.target.x - transform.position.x;
		if (Mathf.Sign(toTarget) == Mathf.Sign(transform.localScale.x))
		{
			StateTurnAround turn = gameObject.AddComponent<StateTurnAround>();
			turn.OnStateSucceded += OnArrived;
			turn.OnStateFailed += OnFail;
			mSheepStateMachine.ForceState(turn);
			mLastState = turn;
		}
		else
		{
			OnArrived();
		}
	}

	private void OnArrived()
	{
		connector.AdvancePlan(this);
	}

	/// <summary>
	/// Both sheep are there: talk.
	/// </summary>
	public override void StartTask()
	{
		StateTalk talk = gameObject.AddComponent<StateTalk>();
		talk.OnStateSucceded += OnSuccess;
		talk.OnStateFailed += OnFail;
		mSheepStateMachine.ForceState(talk);
		mLastState = talk;
	}

	public override void DestroyPlan()
	{
		connector.DestroyConnector();
	}
}
