// Stand-in for the studio's platform kit (callback delivery): the services answer on the next frame, as the real ones answer asynchronously.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace galrerel
{
	/// <summary>
	/// Runs the answers that the kit's stand-ins post, one frame after they were posted, so a caller
	/// always finishes its own call before the answer reaches it.
	/// </summary>
	internal class PlatformCallbacks : MonoBehaviour
	{
		private static PlatformCallbacks sRunner;
		private static readonly Queue<Action> sPending = new Queue<Action>();

		public static void Post(Action answer)
		{
			if (sRunner == null)
			{
				// A new runner means the old world was torn down: its pending answers go with it.
				sPending.Clear();
				GameObject go = new GameObject("PlatformCallbacks");
				go.hideFlags = HideFlags.HideInHierarchy;
				DontDestroyOnLoad(go);
				sRunner = go.AddComponent<PlatformCallbacks>();
			}
			sPending.Enqueue(answer);
		}

		private void Update()
		{
			// Answers posted while these run wait for the next frame.
			int count = sPending.Count;
			for (int i = 0; i < count; i++)
			{
				sPending.Dequeue()();
			}
		}
	}
}
