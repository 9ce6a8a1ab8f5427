using UnityEngine;

/// <summary>
/// Runs one ISheepState of the sheep at a time. A state that ends without a successor is
/// followed by StateIdle.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/AI/SheepStateMachine")]
public class SheepStateMachine : MonoBehaviour, IPoolable
{
	private ISheepState mCurrentState;
	private FlockSheep mFlockSheep;
	private bool mActive = true;

	private void Awake()
	{
		mFlockSheep = GetComponent<FlockSheep>();
	}

	private void Update()
	{
		// A sheep always does something: without a state it idles.
		if (mActive && mCurrentState == null && !IsSheepDying())
		{
			ForceState(gameObject.AddComponent<StateIdle>());
		}
	}

	public ISheepState GetCurrentState()
	{
		return mCurrentState;
	}

	public bool IsSheepDying()
	{
		return mFlockSheep != null && mFlockSheep.isDying;
	}

	/// <summary>
	/// Ends the current state (whatever it allows) and begins the given one.
	/// </summary>
	public void ForceState(ISheepState newState)
	{
		if (newState == null)
		{
			return;
		}

		ISheepState oldState = mCurrentState;
		if (oldState == newState)
		{
			return;
		}

		mCurrentState = newState;

		if (oldState != null)
		{
			oldState.End(newState);
			RemoveState(oldState);
		}

		// The old state's callbacks may already have forced yet another state; then this one
		// never begins.
		if (mCurrentState != newState)
		{
			RemoveState(newState);
			return;
		}

		newState.Begin(this, oldState);
	}

	/// <summary>
	/// Ends the current state; if nobody starts a new one in its callbacks, the sheep idles.
	/// </summary>
	public void EndState()
	{
		ISheepState oldState = mCurrentState;
		if (oldState == null || oldState.HasEnded())
		{
			return;
		}

		// The state stays current while it ends: the plan it ends looks it up (and asks to end it again).
		oldState.End(null);
		if (mCurrentState == oldState)
		{
			mCurrentState = null;
		}
		RemoveState(oldState);

		if (mCurrentState == null && mActive && !IsSheepDying() && gameObject.activeInHierarchy)
		{
			ForceState(gameObject.AddComponent<StateIdle>());
		}
	}

	private void RemoveState(ISheepState state)
	{
		if (state != null && state != mCurrentState)
		{
			Destroy(state);
		}
	}

	#region IPoolable implementation
	public void OnActivated()
	{
		mActive = true;
	}

	public void OnDeactivated()
	{
		mActive = false;
		ISheepState oldState = mCurrentState;
		mCurrentState = null;
		if (oldState != null)
		{
			// Callbacks into plans are dropped: the plans are stopped by their controller.
			oldState.OnStateSucceded = null;
			oldState.OnStateFailed = null;
			oldState.End(null);
			RemoveState(oldState);
		}
	}

	public void OnCreated()
	{
		mFlockSheep = GetComponent<FlockSheep>();
	}

	public int GetPoolPriority()
	{
		return (int)PoolController.ePoolPersistence.kSceneObjectsHighPriority;
	}
	#endregion
}
