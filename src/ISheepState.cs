using UnityEngine;

/// <summary>
/// Base of every sheep state. A state is a component that the SheepStateMachine begins and ends;
/// it plays its animation, changes the sheep's values and reports how it ended through
/// OnStateSucceded / OnStateFailed.
/// </summary>
public abstract class ISheepState : MonoBehaviour
{
	/// <summary>
	/// Who wants to end the current state.
	/// </summary>
	public enum AbortType
	{
		kAbortByState,
		kAbortByInput,
		kAbortByShopItem,
		kAbortForced
	}

	public delegate void StateCallback();

	public StateCallback OnStateSucceded;
	public StateCallback OnStateFailed;

	/// <summary>
	/// When false, a new state from a plan may not replace this one.
	/// </summary>
	public bool abortableByOtherState = true;

	protected SheepStateMachine mSheepStateMachine;
	protected BaseAnimationController mSheepAnimationController;
	protected FlockSheep mFlockSheep;
	protected SheepEventController mSheepEventController;
	protected bool mEnded;

	private bool mBegun;

	/// <summary>
	/// Called by the state machine when this state becomes the current one.
	/// </summary>
	public void Begin(SheepStateMachine stateMachine, ISheepState previousState)
	{
		mSheepStateMachine = stateMachine;
		mSheepAnimationController = GetComponent<BaseAnimationController>();
		mFlockSheep = GetComponent<FlockSheep>();
		mSheepEventController = GetComponent<SheepEventController>();
		mEnded = false;
		mBegun = true;

		SetEnergyFactor();
		BeginState(previousState);
	}

	/// <summary>
	/// Called by the state machine when this state is left. Runs only once per state.
	/// </summary>
	public void End(ISheepState nextState)
	{
		if (mEnded)
		{
			return;
		}
		mEnded = true;

		if (mBegun)
		{
			EndState(nextState);
		}

		// The next state sets its own factor; without one the sheep spends energy normally.
		if (mFlockSheep != null)
		{
			mFlockSheep.energyFactor = 1f;
		}
	}

	protected abstract void BeginState(ISheepState previousState);

	protected abstract void EndState(ISheepState nextState);

	/// <summary>
	/// How fast the sheep uses energy during this state (1 = normal).
	/// </summary>
	protected virtual void SetEnergyFactor()
	{
		mFlockSheep.energyFactor = 1f;
	}

	public bool HasEnded()
	{
		return mEnded;
	}

	/// <summary>
	/// States whose body clip leaves the head free let the head show the sheep's mood.
	/// </summary>
	protected void UpdateHeadAnimation()
	{
		if (mSheepAnimationController == null || mFlockSheep == null)
		{
			return;
		}

		AnimationData current = mSheepAnimationController.currentAnim;
		if (current == null || !current.separateHeadAnimation)
		{
			return;
		}

		AnimationData head = mSheepAnimationController.isBaby ? Animations.BabyHeadIdle : Animations.HeadIdle;
		if (mFlockSheep.energy.isSleepy)
		{
			head = mSheepAnimationController.isBaby ? Animations.BabyHeadTiredYawn : Animations.HeadTired;
		}

		// Only a change of clip (or of the mood variant) is sent to the animator.
		int hash = mSheepAnimationController.GetAnimationHash(head);
		if (hash != mLastHeadHash)
		{
			mLastHeadHash = hash;
			mSheepAnimationController.PlayHeadAnimation(head);
		}
	}

	private int mLastHeadHash;

	/// <summary>
	/// The game object of the sheep's body part marked with T (null if the sheep has none).
	/// </summary>
	public GameObject GetSheepPart<T>() where T : Component
	{
		T part = GetComponentInChildren<T>(true);
		return part != null ? part.gameObject : null;
	}

	public virtual bool CanBeAborted(AbortType abortType)
	{
		if (abortType == AbortType.kAbortByState)
		{
			return abortableByOtherState;
		}
		return true;
	}

	public virtual bool AllowThoughtBubble()
	{
		return true;
	}

	public virtual bool CanBeFlashed()
	{
		return true;
	}

	public virtual bool CanBeCrashed()
	{
		return true;
	}

	public virtual bool BounceOffTrampoline()
	{
		return true;
	}

	public virtual bool SupportsSmoothFlip()
	{
		return false;
	}
}
