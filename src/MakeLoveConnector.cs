using UnityEngine;

/// <summary>
/// Two sheep of different gender make love: they meet, flirt (unless skipped), come close, smile,
/// cuddle, and a baby lamb arrives between them. Each step starts when both have finished the
/// one before; the first to finish waits.
/// </summary>
public class MakeLoveConnector : InteractionConnector
{
	private enum Step
	{
		kMeet,
		kFlirt,
		kComeClose,
		kSmile,
		kCuddle,
		kDone
	}

	private Step mStep;
	private int mReady;
	private bool mDestroyed;

	public override void Init(PlanInteraction a, PlanInteraction b)
	{
		base.Init(a, b);
		mStep = Step.kMeet;
		mReady = 0;
		NextTask = OnPartnerReady;
	}

	private void OnPartnerReady(PlanInteraction sender)
	{
		mReady++;
		if (mReady < 2)
		{
			// The last step ends the plans; there is nothing to wait for afterwards.
			if (mStep != Step.kCuddle)
			{
				sender.StartWaiting();
			}
			return;
		}
		mReady = 0;

		PlanMakeLove a = (PlanMakeLove)mPlanA;
		PlanMakeLove b = (PlanMakeLove)mPlanB;

		switch (mStep)
		{
		case Step.kMeet:
			if (a.skipFlirting || b.skipFlirting)
			{
				mStep = Step.kComeClose;
				a.WalkTowardsPartner();
				b.WalkTowardsPartner();
			}
			else
			{
				mStep = Step.kFlirt;
				a.StartFlirting();
				b.StartFlirting();
			}
			break;
		case Step.kFlirt:
			mStep = Step.kComeClose;
			a.WalkTowardsPartner();
			b.WalkTowardsPartner();
			break;
		case Step.kComeClose:
			mStep = Step.kSmile;
			a.StartGrining();
			b.StartGrining();
			break;
		case Step.kSmile:
			mStep = Step.kCuddle;
			a.StartCuddling(target + Vector3.up);
			b.StartCuddling(target + Vector3.up);
			break;
		case Step.kCuddle:
			mStep = Step.kDone;
			NextTask = null;
			SpawnBaby();
			break;
		}
	}

	/// <summary>
	/// A lamb lands between the two parents, if the flock has room for it.
	/// </summary>
	private void SpawnBaby()
	{
		GameObject baby = GlobalGameObjects.SheepSpawner.SpawnBabySheep(target, true);
		if (baby == null)
		{
			return;
		}

		SheepStateMachine stateMachine = baby.GetComponent<SheepStateMachine>();
		if (stateMachine != null)
		{
			stateMachine.ForceState(baby.AddComponent<StateLanding>());
		}
	}

	public override void DestroyConnector()
	{
		// A partner taken away before the cuddling ends it for both.
		if (!mDestroyed && !mAborted && mStep < Step.kCuddle)
		{
			mDestroyed = true;
			OnFail();
		}
	}
}
