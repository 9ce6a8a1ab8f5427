/// <summary>
/// Two sheep talk: the first to arrive waits for the other, then both talk. The talk fails for
/// both when one of them is taken away.
/// </summary>
public class TalkToSheepConnector : InteractionConnector
{
	private int mArrived;
	private int mFinished;

	public override void Init(PlanInteraction a, PlanInteraction b)
	{
		base.Init(a, b);
		mArrived = 0;
		mFinished = 0;
		NextTask = OnPartnerArrived;
	}

	private void OnPartnerArrived(PlanInteraction sender)
	{
		mArrived++;
		if (mArrived < 2)
		{
			sender.StartWaiting();
			return;
		}

		NextTask = null;
		mPlanA.StartTask();
		mPlanB.StartTask();
	}

	public override void DestroyConnector()
	{
		// A plan that goes while the other still needs it ends the talk for both.
		mFinished++;
		if (mFinished == 1 && !mAborted && mArrived < 2)
		{
			OnFail();
		}
	}
}
