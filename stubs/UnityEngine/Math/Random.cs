// Stand-in for UnityEngine (engine stub): Random, a seedable xorshift128 generator.
namespace UnityEngine
{
	public static partial class Random
	{
		// Fixed start seed so that runs repeat; InitState or seed reseeds.
		internal const int kDefaultSeed = 12345;
		static uint sX, sY, sZ, sW;
		static int sSeed;

		static Random()
		{
			InitState(kDefaultSeed);
		}

		public static void InitState(int seed)
		{
			sSeed = seed;
			sX = (uint)seed;
			sY = sX * 1812433253u + 1u;
			sZ = sY * 1812433253u + 1u;
			sW = sZ * 1812433253u + 1u;
		}

		public static int seed
		{
			get { return sSeed; }
			set { InitState(value); }
		}

		static uint NextUInt()
		{
			uint t = sX ^ (sX << 11);
			sX = sY;
			sY = sZ;
			sZ = sW;
			sW = sW ^ (sW >> 19) ^ t ^ (t >> 8);
			return sW;
		}

		// 0..1, both ends included.
		public static float value
		{
			get { return (NextUInt() & 0x7FFFFFu) * (1f / 8388607f); }
		}

		// min..max, both ends included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// min up to but not including max; min when they are equal; from (max, min] when max < min.
		public static int Range(int min, int max)
		{
			if (min < max) return (int)((long)min + NextUInt() % (uint)((long)max - min));
			if (min > max) return (int)((long)min - NextUInt() % (uint)((long)min - max));
			return min;
		}

		// A point inside the circle of radius 1, evenly spread over its area.
		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = value * 2f * Mathf.PI;
				float radius = Mathf.Sqrt(value);
				return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
			}
		}
	}
}
