using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One tutorial: a queue of elements (arrows, speech bubbles, boards, challenges) shown one after
/// another on a target. TutorialSystem keeps one instance per type, starts it, finishes it and
/// saves its state.
/// </summary>
public abstract class Tutorial
{
	public enum TutorialState
	{
		kStateAvailable,
		kStateActive,
		kStateHighlight,
		kStateDone
	}

	protected GameObject mTarget;

	protected Queue<TutorialElement> mTutorialElements = new Queue<TutorialElement>();

	protected TutorialState mState = TutorialState.kStateAvailable;

	// Solve as soon as the last element has been confirmed.
	protected bool mSolveOnQueueEnd;

	// Start again (on a new target) when the target goes away while the tutorial runs.
	protected bool enqueueOnTargetRemoved = true;

	// A FinishTutorial call is ignored while an element waits for a tap, unless this is set.
	protected bool canBeSolvedDuringHighlight;

	// React to the target going away even after all elements have been shown.
	protected bool alsoReactToTargetRemovedIfOutOfElements;

	// Number of elements that count for the progress; 0 counts every queued element.
	protected int mStepCount;

	// Number of elements shown in the current run.
	protected int mElementProgress;

	// Shop items that this tutorial hands out (unlocked when it starts).
	protected List<ItemEnum> mTutorialItems = new List<ItemEnum>();

	private TutorialElement mCurrentElement;

	private int mElementCount;

	private const float kRestartDelay = 1.0f;

	public void SetState(TutorialState state)
	{
		mState = state;
	}

	public TutorialState GetState()
	{
		return mState;
	}

	public GameObject GetTarget()
	{
		return mTarget;
	}

	/// <summary>
	/// The element that the next ShowNextElement will show, or null at the end of the queue.
	/// </summary>
	public TutorialElement GetNextElement()
	{
		return mTutorialElements.Count > 0 ? mTutorialElements.Peek() : null;
	}

	/// <summary>
	/// Hides the element on display and shows the next one. At the end of the queue the tutorial
	/// solves itself if mSolveOnQueueEnd is set.
	/// </summary>
	public void ShowNextElement()
	{
		HideCurrentElement();
		if (mTutorialElements.Count > 0)
		{
			mCurrentElement = mTutorialElements.Dequeue();
			mElementProgress++;
			mCurrentElement.Show();
		}
		else if (mSolveOnQueueEnd && IsRunning())
		{
			TutorialSystem.GetInstance().FinishTutorial(GetType(), 0, true, null, null);
		}
	}

	/// <summary>
	/// 0 before the start, 1 when done; in between the share of the counted steps shown so far.
	/// </summary>
	public float GetProgress()
	{
		if (mState == TutorialState.kStateDone)
		{
			return 1f;
		}
		if (mState == TutorialState.kStateAvailable)
		{
			return 0f;
		}
		int steps = mStepCount > 0 ? mStepCount : mElementCount;
		return steps > 0 ? Mathf.Clamp01((float)mElementProgress / steps) : 0f;
	}

	public bool IsRunning()
	{
		return mState == TutorialState.kStateActive || mState == TutorialState.kStateHighlight;
	}

	public bool CanBeSolvedNow()
	{
		return mState == TutorialState.kStateActive || (mState == TutorialState.kStateHighlight && canBeSolvedDuringHighlight);
	}

	/// <summary>
	/// True while there is an element on display or still queued, or the tutorial asks to hear of
	/// its target going away anyway.
	/// </summary>
	public bool ReactsToTargetRemoved()
	{
		return mCurrentElement != null || mTutorialElements.Count > 0 || alsoReactToTargetRemovedIfOutOfElements;
	}

	public int GetElementProgress()
	{
		return mElementProgress;
	}

	/// <summary>
	/// Called by TutorialSystem: finds the target, lets the subclass fill its queue and shows the
	/// first element. Returns false (and stays available) without a target or when the subclass
	/// refuses to start.
	/// </summary>
	public bool Begin(GameObject target)
	{
		mTutorialElements.Clear();
		mCurrentElement = null;
		mElementProgress = 0;
		mTarget = target != null ? target : FindTarget();
		// Every tutorial shows on a target: without one (not in this pasture yet) it waits.
		if (mTarget == null || !OnStart())
		{
			mTutorialElements.Clear();
			mTarget = null;
			mState = TutorialState.kStateAvailable;
			return false;
		}
		// Without a state of its own choosing the tutorial waits for the player's tap.
		if (mState == TutorialState.kStateAvailable)
		{
			mState = TutorialState.kStateHighlight;
		}
		mElementCount = mTutorialElements.Count;
		ShowNextElement();
		return true;
	}

	/// <summary>
	/// Called by TutorialSystem after a load: the run starts again and skips the elements that were
	/// already shown before the save.
	/// </summary>
	public bool Resume(int elementProgress)
	{
		mTutorialElements.Clear();
		mCurrentElement = null;
		mTarget = FindTarget();
		if (mTarget == null || !OnStart())
		{
			mTutorialElements.Clear();
			mState = TutorialState.kStateAvailable;
			return false;
		}
		mElementCount = mTutorialElements.Count;
		mElementProgress = 0;
		while (mElementProgress < elementProgress && mTutorialElements.Count > 0)
		{
			mTutorialElements.Dequeue();
			mElementProgress++;
		}
		mState = TutorialState.kStateActive;
		ShowNextElement();
		return true;
	}

	public void RestoreProgress(TutorialState state, int elementProgress)
	{
		mState = state;
		mElementProgress = elementProgress;
	}

	/// <summary>
	/// Called once when TutorialSystem creates the instance.
	/// </summary>
	public void Initialize()
	{
		Init();
	}

	/// <summary>
	/// Hook for subclasses that set up lasting data, such as their tutorial items.
	/// </summary>
	protected virtual void Init()
	{
	}

	/// <summary>
	/// Fills mTutorialElements; returns false when the tutorial cannot start now. The base hands
	/// out the tutorial's items.
	/// </summary>
	protected virtual bool OnStart()
	{
		ShopItemHolder holder = ShopItemHolder.GetInstance();
		for (int i = 0; i < mTutorialItems.Count; i++)
		{
			ShopItem item = holder != null ? holder.GetItem(mTutorialItems[i]) : null;
			if (item != null && item.IsLocked())
			{
				item.Unlock(true);
			}
		}
		return true;
	}

	public virtual GameObject FindTarget()
	{
		return null;
	}

	public virtual bool GetShowCheckmark()
	{
		return true;
	}

	/// <summary>
	/// Called after the state has been set to done; whatever is still on display goes away.
	/// </summary>
	public virtual void OnSolved()
	{
		HideCurrentElement();
		mTutorialElements.Clear();
	}

	public virtual void OnSkip()
	{
		HideCurrentElement();
		mTutorialElements.Clear();
	}

	/// <summary>
	/// The target went away: the run ends, and with enqueueOnTargetRemoved it starts again on the
	/// new target (or one that FindTarget finds).
	/// </summary>
	public virtual void OnTargetRemoved(GameObject newTarget = null)
	{
		HideCurrentElement();
		mTutorialElements.Clear();
		mTarget = null;
		mState = TutorialState.kStateAvailable;
		if (enqueueOnTargetRemoved)
		{
			TutorialSystem.GetInstance().EnqueueTutorial(GetType(), newTarget, kRestartDelay);
		}
	}

	/// <summary>
	/// Called after a load for a tutorial that was running when the game was saved.
	/// </summary>
	public virtual void OnLoaded()
	{
		mTarget = null;
	}

	protected void HideCurrentElement()
	{
		TutorialElement element = mCurrentElement;
		mCurrentElement = null;
		if (element != null)
		{
			element.Hide();
			// Hidden, the element no longer waits for a tap: the tutorial can be solved.
			if (mState == TutorialState.kStateHighlight)
			{
				mState = TutorialState.kStateActive;
			}
		}
	}

	#region helpers for the tutorials

	protected void EnqueueSpeechBubbles(params string[] descriptions)
	{
		for (int i = 0; i < descriptions.Length; i++)
		{
			mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, descriptions[i], true));
		}
	}

	#endregion
}
