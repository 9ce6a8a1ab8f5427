using System.Collections;
using UnityEngine;

/// <summary>
/// Plays one sequence of tweens at a time on its object. Run gives the sequence as a coroutine for
/// the caller to start; RunInternally starts it here. A new run takes over from a running one
/// where it stands; Skip ends the running one at its end state.
/// </summary>
public class TweenComponent : MonoBehaviour
{
	/// <summary>
	/// Removes this component once a sequence has ended (normally or by Skip).
	/// </summary>
	public bool destroyOnFinish = true;

	private Tween[] mTweens;
	private int mIndex;
	// Counts the runs; a sequence stops as soon as it is no longer the latest one.
	private int mRunId;

	public IEnumerator Run(params Tween[] tweens)
	{
		int runId = ++mRunId;
		mTweens = tweens;
		mIndex = 0;

		for (; mIndex < tweens.Length; mIndex++)
		{
			IEnumerator step = tweens[mIndex].Run();
			while (runId == mRunId && step.MoveNext())
			{
				yield return step.Current;
			}
			if (runId != mRunId)
			{
				yield break;
			}
		}
		End();
	}

	public void RunInternally(params Tween[] tweens)
	{
		StartCoroutine(Run(tweens));
	}

	/// <summary>
	/// Ends the running sequence at once: the current tween and every one after it jump to their
	/// end, actions are called.
	/// </summary>
	public void Skip()
	{
		if (!IsRunning())
		{
			return;
		}
		mRunId++;
		Tween[] tweens = mTweens;
		for (int i = mIndex; i < tweens.Length; i++)
		{
			tweens[i].Finish();
		}
		End();
	}

	public bool IsRunning()
	{
		return mTweens != null;
	}

	/// <summary>
	/// Linear time progress (0..1) of the tween that is playing; 1 when nothing plays.
	/// </summary>
	public float GetProgress()
	{
		if (!IsRunning() || mIndex >= mTweens.Length)
		{
			return 1.0f;
		}
		return mTweens[mIndex].progress;
	}

	private void End()
	{
		mTweens = null;
		if (destroyOnFinish)
		{
			Destroy(this);
		}
	}
}
