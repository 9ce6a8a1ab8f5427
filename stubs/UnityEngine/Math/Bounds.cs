// Stand-in for UnityEngine (engine stub): Bounds (axis-aligned box) and Ray.
using System;

namespace UnityEngine
{
	[Serializable]
	public partial struct Bounds : IEquatable<Bounds>
	{
		Vector3 mCenter;
		Vector3 mExtents;

		public Bounds(Vector3 center, Vector3 size)
		{
			mCenter = center;
			mExtents = size * 0.5f;
		}

		public Vector3 center { get { return mCenter; } set { mCenter = value; } }
		public Vector3 extents { get { return mExtents; } set { mExtents = value; } }
		public Vector3 size { get { return mExtents * 2f; } set { mExtents = value * 0.5f; } }
		public Vector3 min { get { return mCenter - mExtents; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return mCenter + mExtents; } set { SetMinMax(min, value); } }

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			mExtents = (max - min) * 0.5f;
			mCenter = min + mExtents;
		}

		public void Encapsulate(Vector3 point)
		{
			SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
		}

		public void Encapsulate(Bounds bounds)
		{
			Encapsulate(bounds.mCenter - bounds.mExtents);
			Encapsulate(bounds.mCenter + bounds.mExtents);
		}

		public void Expand(float amount)
		{
			amount *= 0.5f;
			mExtents += new Vector3(amount, amount, amount);
		}

		public void Expand(Vector3 amount)
		{
			mExtents += amount * 0.5f;
		}

		// Points on the surface count as inside.
		public bool Contains(Vector3 point)
		{
			Vector3 lo = min;
			Vector3 hi = max;
			return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
		}

		public bool Intersects(Bounds bounds)
		{
			Vector3 lo = min, hi = max, oLo = bounds.min, oHi = bounds.max;
			return lo.x <= oHi.x && hi.x >= oLo.x && lo.y <= oHi.y && hi.y >= oLo.y && lo.z <= oHi.z && hi.z >= oLo.z;
		}

		public Vector3 ClosestPoint(Vector3 point)
		{
			Vector3 lo = min, hi = max;
			return new Vector3(Mathf.Clamp(point.x, lo.x, hi.x), Mathf.Clamp(point.y, lo.y, hi.y), Mathf.Clamp(point.z, lo.z, hi.z));
		}

		public bool IntersectRay(Ray ray)
		{
			float distance;
			return IntersectRay(ray, out distance);
		}

		// Slab test. 'distance' is where the ray enters the box along its (unit) direction; like Unity's, it is
		// negative when the ray starts inside the box. False when the box lies wholly behind the origin.
		public bool IntersectRay(Ray ray, out float distance)
		{
			Vector3 o = ray.origin;
			Vector3 d = ray.direction;
			Vector3 lo = min, hi = max;
			double tMin = double.NegativeInfinity;
			double tMax = double.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-12)
				{
					if (o[i] < lo[i] || o[i] > hi[i])
					{
						distance = 0f;
						return false;
					}
					continue;
				}
				double t1 = (lo[i] - o[i]) / (double)d[i];
				double t2 = (hi[i] - o[i]) / (double)d[i];
				if (t1 > t2)
				{
					double tmp = t1;
					t1 = t2;
					t2 = tmp;
				}
				if (t1 > tMin) tMin = t1;
				if (t2 < tMax) tMax = t2;
			}
			if (tMin > tMax || tMax < 0.0)
			{
				distance = 0f;
				return false;
			}
			distance = (float)tMin;
			return true;
		}

		public static bool operator ==(Bounds lhs, Bounds rhs) { return lhs.mCenter == rhs.mCenter && lhs.mExtents == rhs.mExtents; }
		public static bool operator !=(Bounds lhs, Bounds rhs) { return !(lhs == rhs); }

		public bool Equals(Bounds other) { return mCenter.Equals(other.mCenter) && mExtents.Equals(other.mExtents); }
		public override bool Equals(object other) { return other is Bounds && Equals((Bounds)other); }
		public override int GetHashCode() { return mCenter.GetHashCode() ^ (mExtents.GetHashCode() << 2); }

		public override string ToString()
		{
			return "Center: " + mCenter.ToString() + ", Extents: " + mExtents.ToString();
		}
	}

	public partial struct Ray
	{
		Vector3 mOrigin;
		Vector3 mDirection;

		// The direction is stored normalized.
		public Ray(Vector3 origin, Vector3 direction)
		{
			mOrigin = origin;
			mDirection = direction.normalized;
		}

		public Vector3 origin { get { return mOrigin; } set { mOrigin = value; } }
		public Vector3 direction { get { return mDirection; } set { mDirection = value.normalized; } }

		public override string ToString()
		{
			return "Origin: " + mOrigin.ToString() + ", Dir: " + mDirection.ToString();
		}
	}
}
