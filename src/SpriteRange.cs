/*
 * A serializable set of sprites, each with a mesh, plus a minimum and maximum value.
 */
using System;

[Serializable]
public class SpriteRange
{
	public SpriteWithColliderMesh[] availiableSprites;

	public float					minValue;
	public float					maxValue;
}
