using System;

/// <summary>
/// Hands the eased progress to a callback of the caller's, which writes whatever value it tweens.
/// </summary>
public class TweenValueCustom : TweenValue
{
	private Action<float> mCallback;

	public TweenValueCustom(Action<float> callback, float duration, TweenType type) : base(duration, type)
	{
		mCallback = callback;
	}

	public override void ChangeValue(float progress)
	{
		mCallback(progress);
	}
}
