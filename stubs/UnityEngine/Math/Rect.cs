// Stand-in for UnityEngine (engine stub): Rect.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public partial struct Rect : IEquatable<Rect>
	{
		float mXMin;
		float mYMin;
		float mWidth;
		float mHeight;

		public Rect(float x, float y, float width, float height)
		{
			mXMin = x;
			mYMin = y;
			mWidth = width;
			mHeight = height;
		}

		public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }

		public Rect(Rect source) : this(source.mXMin, source.mYMin, source.mWidth, source.mHeight) { }

		public static Rect zero { get { return new Rect(0f, 0f, 0f, 0f); } }

		public void Set(float x, float y, float width, float height)
		{
			mXMin = x;
			mYMin = y;
			mWidth = width;
			mHeight = height;
		}

		public float x { get { return mXMin; } set { mXMin = value; } }
		public float y { get { return mYMin; } set { mYMin = value; } }
		public float width { get { return mWidth; } set { mWidth = value; } }
		public float height { get { return mHeight; } set { mHeight = value; } }

		public Vector2 position
		{
			get { return new Vector2(mXMin, mYMin); }
			set { mXMin = value.x; mYMin = value.y; }
		}

		public Vector2 size
		{
			get { return new Vector2(mWidth, mHeight); }
			set { mWidth = value.x; mHeight = value.y; }
		}

		public Vector2 center
		{
			get { return new Vector2(mXMin + mWidth / 2f, mYMin + mHeight / 2f); }
			set { mXMin = value.x - mWidth / 2f; mYMin = value.y - mHeight / 2f; }
		}

		public Vector2 min
		{
			get { return new Vector2(xMin, yMin); }
			set { xMin = value.x; yMin = value.y; }
		}

		public Vector2 max
		{
			get { return new Vector2(xMax, yMax); }
			set { xMax = value.x; yMax = value.y; }
		}

		// Setting an edge keeps the opposite edge in place.
		public float xMin
		{
			// A negative width makes this return the lower edge: x 10 and width -4 give xMin 6 and
			// xMax 10, where Unity's xMin returns x as stored and xMax returns x + width, giving
			// 10 and 6.
			get { return Mathf.Min(mXMin, mXMin + mWidth); }
			set { float oldXMax = xMax; mXMin = value; mWidth = oldXMax - mXMin; }
		}

		public float yMin
		{
			get { return Mathf.Min(mYMin, mYMin + mHeight); }
			set { float oldYMax = yMax; mYMin = value; mHeight = oldYMax - mYMin; }
		}

		public float xMax
		{
			get { return Mathf.Max(mXMin, mXMin + mWidth); }
			set { mWidth = value - mXMin; }
		}

		public float yMax
		{
			get { return Mathf.Max(mYMin, mYMin + mHeight); }
			set { mHeight = value - mYMin; }
		}

		// Min edges inclusive, max edges exclusive.
		public bool Contains(Vector2 point)
		{
			// With the sorted edges, a rect of negative size still contains points here, unlike
			// Unity, where it contains none.
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}

		public bool Contains(Vector3 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}

		public static bool operator ==(Rect lhs, Rect rhs)
		{
			return lhs.mXMin == rhs.mXMin && lhs.mYMin == rhs.mYMin && lhs.mWidth == rhs.mWidth && lhs.mHeight == rhs.mHeight;
		}
		public static bool operator !=(Rect lhs, Rect rhs) { return !(lhs == rhs); }

		public bool Equals(Rect other) { return this == other; }
		public override bool Equals(object other) { return other is Rect && Equals((Rect)other); }
		public override int GetHashCode()
		{
			return mXMin.GetHashCode() ^ (mWidth.GetHashCode() << 2) ^ (mYMin.GetHashCode() >> 2) ^ (mHeight.GetHashCode() >> 1);
		}

		public override string ToString()
		{
			CultureInfo ci = CultureInfo.InvariantCulture;
			return "(x:" + mXMin.ToString("F2", ci) + ", y:" + mYMin.ToString("F2", ci) + ", width:" + mWidth.ToString("F2", ci)
				+ ", height:" + mHeight.ToString("F2", ci) + ")";
		}
	}
}
