/*
 * A serializable group of candidate objects with a minimum and maximum value, for editing in the
 * inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class ObjectRange
{
	public GameObject[] availiableObjects;

	public float		minValue;
	public float		maxValue;
}
