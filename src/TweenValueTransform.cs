/*
 * Base for tweens that drive a Transform: it stores the target and the start and end vectors, and
 * leaves ChangeValue to subclasses.
 */
using UnityEngine;

public abstract class TweenValueTransform : TweenValue
{
    protected Transform mValue;
    protected Vector3 mStart;
    protected Vector3 mEnd;

    public TweenValueTransform(Transform value, Vector3 start, Vector3 end, float duration, Tween.TweenType type) : base(duration, type)
    {
        mValue = value;
        mStart = start;
        mEnd = end;
    }

    public abstract override void ChangeValue(float progress);
}
