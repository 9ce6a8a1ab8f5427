using System;
using System.Collections;

/// <summary>
/// An instant step of a sequence: calls its action once, when the sequence reaches it (or when
/// the sequence is skipped past it).
/// </summary>
public class TweenAction : Tween
{
	private Action mAction;

	public TweenAction(Action action)
	{
		mAction = action;
	}

	public override IEnumerator Run()
	{
		Finish();
		yield break;
	}

	public override void Finish()
	{
		if (!isFinished)
		{
			isFinished = true;
			progress = 1.0f;
			mAction();
		}
	}
}
