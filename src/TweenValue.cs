using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A tween that moves a value from its start to its end over a duration. Each step raises
/// UpdateValue with the eased progress; ChangeValue, which writes the value, is subscribed to it
/// once by this base class.
/// </summary>
public abstract class TweenValue : Tween
{
	private const float kElasticPeriod = 0.3f;

	protected float mDuration;
	protected TweenType mType;

	private Action<float> mUpdateValue;

	/// <summary>
	/// Raised once per step with the eased progress. Subscribing the same handler twice keeps one
	/// subscription, so a subclass that adds ChangeValue again still applies its value once.
	/// </summary>
	public event Action<float> UpdateValue
	{
		add
		{
			mUpdateValue -= value;
			mUpdateValue += value;
		}
		remove
		{
			mUpdateValue -= value;
		}
	}

	public TweenValue(float duration, TweenType type)
	{
		mDuration = duration;
		mType = type;
		UpdateValue += ChangeValue;
	}

	/// <summary>
	/// Writes the value for the eased progress (0 at the start, 1 at the end, beyond for the
	/// elastic overshoot).
	/// </summary>
	public abstract void ChangeValue(float progress);

	/// <summary>
	/// Applies the start value at once, then one step per frame in unscaled time (tweens also run
	/// while the game is paused behind a popup), ending exactly on the end value.
	/// </summary>
	public override IEnumerator Run()
	{
		isFinished = false;
		float timer = 0.0f;
		while (timer < mDuration)
		{
			Step(timer / mDuration);
			yield return null;
			if (isFinished)
			{
				yield break;
			}
			timer += Time.unscaledDeltaTime;
		}
		Finish();
	}

	public override void Finish()
	{
		if (!isFinished)
		{
			Step(1.0f);
			isFinished = true;
		}
	}

	private void Step(float linearProgress)
	{
		progress = linearProgress;
		if (mUpdateValue != null)
		{
			mUpdateValue(CalculateProgress(linearProgress, mType));
		}
	}

	/// <summary>
	/// Eases a linear progress in 0..1. Every type maps 0 to 0 and 1 to 1; the elastic types
	/// overshoot in between.
	/// </summary>
	public static float CalculateProgress(float progress, TweenType type)
	{
		switch (type)
		{
			case TweenType.kTweenSineIn:
				return 1.0f - Mathf.Cos(progress * Mathf.PI * 0.5f);
			case TweenType.kTweenSineOut:
				return Mathf.Sin(progress * Mathf.PI * 0.5f);
			case TweenType.kTweenSineInOut:
				return 0.5f * (1.0f - Mathf.Cos(progress * Mathf.PI));
			case TweenType.kTweenQuartic:
				return progress * progress * progress * progress;
			case TweenType.kTweenElasticIn:
				return 1.0f - ElasticOut(1.0f - progress);
			case TweenType.kTweenElasticOut:
				return ElasticOut(progress);
			default:
				return progress;
		}
	}

	/// <summary>
	/// Springs past the end and settles on it: 1 - 2^(-10t) * cos(2 pi t / period).
	/// </summary>
	private static float ElasticOut(float progress)
	{
		if (progress <= 0.0f)
		{
			return 0.0f;
		}
		if (progress >= 1.0f)
		{
			return 1.0f;
		}
		return 1.0f - Mathf.Pow(2.0f, -10.0f * progress) * Mathf.Cos(progress * 2.0f * Mathf.PI / kElasticPeriod);
	}
}
