using System.Collections;

/// <summary>
/// One step of a tween sequence: either a value eased over time (TweenValue) or an instant action
/// (TweenAction). Run plays it as a coroutine; Finish jumps it to its end.
/// </summary>
public abstract class Tween
{
	public enum TweenType
	{
		kTweenLinear,
		kTweenSineIn,
		kTweenSineOut,
		kTweenSineInOut,
		kTweenQuartic,
		kTweenElasticIn,
		kTweenElasticOut
	}

	/// <summary>
	/// Linear time progress from 0 to 1; 1 once the tween has ended or was finished.
	/// </summary>
	public float progress { get; protected set; }

	public bool isFinished { get; protected set; }

	public abstract IEnumerator Run();

	/// <summary>
	/// Ends the tween at once in its end state. Does nothing if it has already ended.
	/// </summary>
	public abstract void Finish();
}
