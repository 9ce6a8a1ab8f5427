/*
 * Four offsets, minimum and maximum along X and Y, all set together by the constructor.
 */
using UnityEngine;

public struct MovementLimitation
{
	public float minXOffset;
	public float maxXOffset;
	public float minYOffset;
	public float maxYOffset;


	public MovementLimitation(float minX, float maxX, float minY, float maxY)
	{
		minXOffset = minX;
		maxXOffset = maxX;
		minYOffset = minY;
		maxYOffset = maxY;
	}
}
