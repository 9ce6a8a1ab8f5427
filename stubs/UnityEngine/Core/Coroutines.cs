// Stand-in for UnityEngine (engine stub): coroutines, yield instructions, async operations and Time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour mOwner;
		internal string mMethodName;
		internal IEnumerator mRoutine;
		internal readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		internal object mWaitFor;
		internal bool mStopped;
		internal bool mDone;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float mSeconds;

		public WaitForSeconds(float seconds)
		{
			mSeconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float mEnd;

		public WaitForSecondsRealtime(float time)
		{
			mEnd = Time.realtimeSinceStartup + time;
		}

		public override bool keepWaiting
		{
			get { return Time.realtimeSinceStartup < mEnd; }
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		Func<bool> mPredicate;

		public WaitUntil(Func<bool> predicate)
		{
			mPredicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return !mPredicate(); }
		}
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		Func<bool> mPredicate;

		public WaitWhile(Func<bool> predicate)
		{
			mPredicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return mPredicate(); }
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal Action mAction;
		internal int mFramesLeft;
		float mProgress;
		bool mDone;

		public bool allowSceneActivation = true;
		public int priority;

		/// <summary>
		/// Handlers added after the operation is done are never called in this stub. Unity calls
		/// such a handler at once.
		/// </summary>
		public event Action<AsyncOperation> completed;

		public bool isDone
		{
			get { return mDone; }
		}

		public float progress
		{
			get { return mProgress; }
		}

		// One frame of work: the operation reports 0.9 until it may finish, as the engine does.
		internal void Step()
		{
			if (mDone)
			{
				return;
			}
			if (mFramesLeft > 0)
			{
				mFramesLeft--;
				// Progress climbs by a fixed 0.3 for each counted frame, capped at 0.9. It does
				// not follow real loading work.
				mProgress = Mathf.Min(0.9f, mProgress + 0.3f);
				return;
			}
			if (!allowSceneActivation)
			{
				mProgress = 0.9f;
				return;
			}
			if (mAction != null)
			{
				mAction();
			}
			mProgress = 1.0f;
			mDone = true;
			if (completed != null)
			{
				completed(this);
			}
		}
	}

	public static partial class Time
	{
		internal static float sFrameTime = 1.0f / 30.0f;
		static float sTimeScale = 1.0f;

		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		/// <summary>
		/// This is deltaTime unchanged, whereas Unity smooths it over recent frames.
		/// </summary>
		public static float smoothDeltaTime
		{
			get { return deltaTime; }
		}
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		/// <summary>
		/// Advance moves this by the fixed frame step, not by the wall clock as Unity does.
		/// WaitForSecondsRealtime therefore counts simulated frames.
		/// </summary>
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static int frameCount { get; internal set; }
		/// <summary>
		/// Advance overwrites this each frame with deltaTime. A value set here lasts only until the
		/// next Step, unlike Unity's separate fixed step, which is 0.02 by default.
		/// </summary>
		public static float fixedDeltaTime { get; set; }

		public static float timeScale
		{
			get { return sTimeScale; }
			set { sTimeScale = Mathf.Max(0.0f, value); }
		}

		// The fixed step of one frame, so that runs repeat; the host or a test may set it.
		public static float captureDeltaTime
		{
			get { return sFrameTime; }
			set { sFrameTime = value; }
		}

		internal static void Advance()
		{
			frameCount++;
			unscaledDeltaTime = sFrameTime;
			deltaTime = sFrameTime * sTimeScale;
			fixedDeltaTime = deltaTime;
			time += deltaTime;
			timeSinceLevelLoad += deltaTime;
			unscaledTime += sFrameTime;
			realtimeSinceStartup += sFrameTime;
		}

		internal static void Reset()
		{
			frameCount = 0;
			deltaTime = 0.0f;
			unscaledDeltaTime = 0.0f;
			time = 0.0f;
			unscaledTime = 0.0f;
			realtimeSinceStartup = 0.0f;
			timeSinceLevelLoad = 0.0f;
			sTimeScale = 1.0f;
		}
	}
}
