using UnityEngine;

/// <summary>
/// Moves a transform's local position from start to end; the elastic types overshoot.
/// </summary>
public class TweenValueMove : TweenValueTransform
{
	public TweenValueMove(Transform value, Vector3 start, Vector3 end, float duration, Tween.TweenType type) : base(value, start, end, duration, type)
	{
	}

	public override void ChangeValue(float progress)
	{
		mValue.localPosition = Vector3.LerpUnclamped(mStart, mEnd, progress);
	}
}
