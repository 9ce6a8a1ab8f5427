using System.Collections.Generic;

/// <summary>
/// Which way a hat sprite looks, and the comparer that the hat dictionaries use for it (no
/// boxing of the enum key).
/// </summary>
public static class HatSpriteAnimationData
{
	public enum HatOrientation
	{
		kDown,
		kUp,
		kFront
	}

	public class HatOrientationComparer : IEqualityComparer<HatOrientation>
	{
		public bool Equals(HatOrientation a, HatOrientation b)
		{
			return a == b;
		}

		public int GetHashCode(HatOrientation orientation)
		{
			return (int)orientation;
		}
	}
}
