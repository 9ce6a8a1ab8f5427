using System.Collections;
using UnityEngine;

/// <summary>
/// One step of a loading sequence. A subclass reports its work in Update, a coroutine that sets
/// progress as it goes; the operation starts it by itself and is done when it returns. The caller
/// polls progress and isDone.
/// </summary>
public abstract class AsyncLoadOperation
{
	/// <summary>
	/// Runs the operations' coroutines; lives on a hidden object that survives scene loads.
	/// </summary>
	private class Runner : MonoBehaviour
	{
	}

	private static Runner sRunner;

	public float progress { get; protected set; }

	public bool isDone { get; private set; }

	protected AsyncLoadOperation()
	{
		StartCoroutine(Run());
	}

	public abstract IEnumerator Update();

	/// <summary>
	/// Starts a coroutine on the same runner, for the steps of an operation's Update.
	/// </summary>
	protected Coroutine StartCoroutine(IEnumerator routine)
	{
		if (sRunner == null)
		{
			GameObject runnerObject = new GameObject("AsyncLoadOperations");
			runnerObject.hideFlags = HideFlags.HideAndDontSave;
			Object.DontDestroyOnLoad(runnerObject);
			sRunner = runnerObject.AddComponent<Runner>();
		}
		return sRunner.StartCoroutine(routine);
	}

	private IEnumerator Run()
	{
		// The base constructor runs before the subclass's, so Update waits one frame for the
		// subclass to be set up.
		yield return null;
		yield return StartCoroutine(Update());
		isDone = true;
	}
}
