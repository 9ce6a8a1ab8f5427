using UnityEngine;

/// <summary>
/// Moves a transform's world position only along the axes on which start and end differ; the
/// other axes keep whatever the transform has, so something else may move it along them.
/// </summary>
public class TweenValueMoveAxis : TweenValueTransform
{
	private bool mMoveX;
	private bool mMoveY;
	private bool mMoveZ;

	public TweenValueMoveAxis(Transform value, Vector3 start, Vector3 end, float duration, Tween.TweenType type) : base(value, start, end, duration, type)
	{
		mMoveX = start.x != end.x;
		mMoveY = start.y != end.y;
		mMoveZ = start.z != end.z;
	}

	public override void ChangeValue(float progress)
	{
		Vector3 position = mValue.position;
		if (mMoveX)
		{
			position.x = Mathf.LerpUnclamped(mStart.x, mEnd.x, progress);
		}
		if (mMoveY)
		{
			position.y = Mathf.LerpUnclamped(mStart.y, mEnd.y, progress);
		}
		if (mMoveZ)
		{
			position.z = Mathf.LerpUnclamped(mStart.z, mEnd.z, progress);
		}
		mValue.position = position;
	}
}
