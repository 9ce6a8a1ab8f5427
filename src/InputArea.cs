/*
 * A polygon input area in local x/y that gives its object a kinematic rigidbody and a box collider
 * when they are missing. IsAreaHit refines collider hits with an even-odd point-in-polygon test,
 * and RecalculateBounds stores the polygon's bounding box for the collider and gizmos.
 */
using UnityEngine;
using System.Collections.Generic;

public class InputArea : MonoBehaviour
{
	public List<Vector2> points = new List<Vector2>();
	public bool enableGizmos = true;

	[SerializeField] Vector3 mCenter = Constant.Vector3.zero;
	[SerializeField] Vector3 mSize = Constant.Vector3.zero;

	void Awake()
	{
		if (gameObject.GetComponent<Rigidbody>() == null)
		{
			Rigidbody rb = gameObject.AddComponent<Rigidbody>();
			rb.useGravity = false;
			rb.isKinematic = true;
		}

		if (gameObject.GetComponent<Collider>() == null)
		{
			// The collider uses the stored center and size, so RecalculateBounds must run before
			// Awake; later calls do not touch an existing collider.
			BoxCollider bc = gameObject.AddComponent<BoxCollider>();
			bc.center = mCenter;
			bc.size = mSize;
		}
	}

	/// <summary>
	/// Check if the world position is inside the defined polygon.
	/// </summary>
	public bool IsAreaHit(Vector3 worldPoint)
	{
		// Fewer than three points define no polygon, so every point counts as a hit.
		if (points.Count > 2)
		{
			// The point is taken into local space, and its z is ignored.
			Vector3 point = transform.InverseTransformPoint(worldPoint);
			int i;
			int j;
			int result = 0;

			for (i = 0, j = points.Count-1; i < points.Count; j = i++)
			{
				// Counts edges that straddle the point's y and cross to its right; an odd count
				// means inside.
				if ( ((points[i].y > point.y) != (points[j].y > point.y)) &&
					 (point.x < (points[j].x - points[i].x) * (point.y - points[i].y) / (points[j].y-points[i].y) + points[i].x))
				{
					result += 1;
				}
			}

			return (result % 2) != 0;
		}

		return true;
	}

	/// <summary>
	/// Recalculates the AABB for the collider.
	/// </summary>
	public void RecalculateBounds()
	{
		float minX = float.MaxValue;
		float maxX = float.MinValue;
		float minY = float.MaxValue;
		float maxY = float.MinValue;

		for (int i = 0; i < points.Count; ++i)
		{
			minX = Mathf.Min(minX, points[i].x);
			maxX = Mathf.Max(maxX, points[i].x);
			minY = Mathf.Min(minY, points[i].y);
			maxY = Mathf.Max(maxY, points[i].y);
		}
		
		// Set size
		float sizeX = maxX - minX;
		float sizeY = maxY - minY;
		// Fixed thin depth, as the polygon is flat.
		float sizeZ = 0.025f;

		mSize = new Vector3(sizeX, sizeY, sizeZ);
		
		// Set center
		float centerX = minX + sizeX * 0.5f;
		float centerY = minY + sizeY * 0.5f;

		mCenter = new Vector3(centerX, centerY, 0);
	}

	void OnDrawGizmosSelected()
	{
		if (enableGizmos && points != null && points.Count > 0)
		{
			for (int i = 0; i < points.Count; ++i)
			{
				int nextIndex = i == (points.Count - 1) ? 0 : i + 1;
				Vector3 start = transform.TransformPoint(points[i]);
				Vector3 end = transform.TransformPoint(points[nextIndex]);
				Gizmos.DrawLine(start, end);
			}

			Gizmos.color = new Color(0.88f, 0.78f, 0.50f, 1f);
			Vector3 worldCenter = transform.TransformPoint(mCenter);
			Vector3 globalSize = transform.TransformVector(mSize);
			Gizmos.DrawWireCube(worldCenter, globalSize);
			Gizmos.color = Constant.Color.white;
		}
	}

	public Vector3 GetSize()
	{
		Vector3 result = transform.TransformVector(mSize);
		// Components are made positive, since TransformVector turns negative under negative scale
		// or rotation.
		return new Vector3(Mathf.Abs(result.x), Mathf.Abs(result.y), Mathf.Abs(result.z));
	}

	public Vector3 GetCenter()
	{
		return transform.TransformPoint(mCenter);
	}
}
