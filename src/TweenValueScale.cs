/*
 * Tweens a transform's local scale by linear interpolation of each axis from start to end; the
 * constructor also adds ChangeValue to UpdateValue.
 */
using UnityEngine;

public class TweenValueScale : TweenValueTransform
{

    // Use this for initialization
    public TweenValueScale(Transform value, Vector3 start, Vector3 end, float duration, Tween.TweenType type)
        : base(value, start, end, duration, type)
    {
        UpdateValue += ChangeValue; 
    }


    public override void ChangeValue(float progress)
    {
        mValue.localScale = new Vector3(mStart.x + (mEnd.x - mStart.x) * progress, mStart.y + (mEnd.y - mStart.y) * progress, mStart.z + (mEnd.z - mStart.z) * progress);
    }
}
