/*
 * Tweens a transform's local Euler angles with LerpAngle on each axis, so it turns the short way
 * round; for example, 350 to 10 passes through 0, not 180.
 */
using UnityEngine;

public class TweenValueRotate : TweenValueTransform {


   
	// Use this for initialization
	public TweenValueRotate(Transform value, Vector3 start, Vector3 end, float duration, Tween.TweenType type) : base(value,start,end,duration,type)
    {
		
		
	}
	
	public override void ChangeValue (float progress) {
        mValue.localEulerAngles = new Vector3(Mathf.LerpAngle(mStart.x, mEnd.x, progress), Mathf.LerpAngle(mStart.y, mEnd.y, progress), Mathf.LerpAngle(mStart.z, mEnd.z, progress));
	}
}
