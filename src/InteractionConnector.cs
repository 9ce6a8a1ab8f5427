using UnityEngine;

/// <summary>
/// base class for available plan pairs
/// </summary>
public abstract class InteractionConnector
{
	protected PlanInteraction mPlanA;
	protected PlanInteraction mPlanB;

	public Vector3 target { get; private set; }

    protected delegate void NextAction(PlanInteraction sender);
    protected NextAction NextTask;

	protected int mCounter { get; private set; }
    protected bool mAborted { get; private set; }

	//no instantiation of base class
	protected InteractionConnector()
	{
	}

	/// <summary>
	/// init the connector and the two invelved plans. Focuspoint is half as distance to each plan
	/// </summary>
	/// <param name="a">The plan of the first sheep.</param>
	/// <param name="b">The plan of the second sheep.</param>
	public virtual void Init(PlanInteraction a, PlanInteraction b)
	{
		mPlanA = a;
		mPlanB = b;

		mPlanA.connector = this;
		mPlanB.connector = this;

		mCounter = 0;
		mAborted = false;

		//calculate target
		Vector3 d = mPlanA.transform.position - mPlanB.transform.position;
		// The target is the midpoint between both sheep, e.g. sheep at x=0 and x=4 meet at x=2.
		target = mPlanB.transform.position + d * 0.5f;
	}

	/// <summary>
	/// advances the current part in the interaction sequence
	/// </summary>
	/// <param name="sender">The Plan which sent this signal.</param>
	public void AdvancePlan(PlanInteraction sender)
	{
		// Once aborted, further advance signals from either plan are ignored.
		if (mAborted)
		{
			return;
		}

		FinishIdleStates();

		if (NextTask != null)
		{
			NextTask(sender);
		}

		// The counter alternates between 0 and 1 on each advance, after the next task has run.
		mCounter = (mCounter == 0) ? 1 : 0;
	}

	/// <summary>
	/// finish the StateWaiting for both participants in the PlanInteraction
	/// </summary>
	void FinishIdleStates()
	{
		if (mPlanA != null)
		{
			StateWaiting sw = (mPlanA.GetStateMachine().GetCurrentState() as StateWaiting);
			if (sw != null)
			{
				sw.SetSuccessful();
			}
		}
		
		if (mPlanB != null)
		{
			StateWaiting sw = (mPlanB.GetStateMachine().GetCurrentState() as StateWaiting);
			if (sw != null)
			{
				sw.SetSuccessful();
			}
		}
	}


	/// <summary>
	/// A plan failed to progress
	/// </summary>
	public virtual void OnFail()
	{
		mAborted = true;
		// Both partners abort together so neither waits forever.
		mPlanA.AbortPlan();
		mPlanB.AbortPlan();
    }

	public GameObject GetOtherPartner(PlanInteraction current)
	{
		// Any plan that is not plan A gets plan A as its partner.
		if (current == mPlanA)
		{
			if (mPlanB != null)
			{
				return mPlanB.gameObject;
			}
		} else
		{
			if (mPlanA != null) 
			{
				return mPlanA.gameObject;
			}    
		}
		return null;
    }

	/// <summary>
	/// called when one of the interacted plans got destroyed (objects become inactive, cleanup, etc.)
	/// </summary>
	public virtual void DestroyConnector() { }
}
