// Stand-in for UnityEngine (engine stub): Gradient with its colour and alpha keys.
using System;

namespace UnityEngine
{
	public enum GradientMode
	{
		Blend = 0,
		Fixed = 1
	}

	[Serializable]
	public partial struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time)
		{
			color = col;
			this.time = time;
		}
	}

	[Serializable]
	public partial struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time)
		{
			this.alpha = alpha;
			this.time = time;
		}
	}

	[Serializable]
	public partial class Gradient
	{
		GradientColorKey[] mColorKeys;
		GradientAlphaKey[] mAlphaKeys;

		public GradientMode mode = GradientMode.Blend;

		// A new gradient runs from opaque white to opaque white, as in Unity.
		public Gradient()
		{
			mColorKeys = new GradientColorKey[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
			mAlphaKeys = new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
		}

		public GradientColorKey[] colorKeys
		{
			get { return (GradientColorKey[])mColorKeys.Clone(); }
			set { mColorKeys = SortedColorKeys(value); }
		}

		public GradientAlphaKey[] alphaKeys
		{
			get { return (GradientAlphaKey[])mAlphaKeys.Clone(); }
			set { mAlphaKeys = SortedAlphaKeys(value); }
		}

		static GradientColorKey[] SortedColorKeys(GradientColorKey[] keys)
		{
			GradientColorKey[] copy = keys == null ? new GradientColorKey[0] : (GradientColorKey[])keys.Clone();
			Array.Sort(copy, (a, b) => a.time.CompareTo(b.time));
			return copy;
		}

		static GradientAlphaKey[] SortedAlphaKeys(GradientAlphaKey[] keys)
		{
			GradientAlphaKey[] copy = keys == null ? new GradientAlphaKey[0] : (GradientAlphaKey[])keys.Clone();
			Array.Sort(copy, (a, b) => a.time.CompareTo(b.time));
			return copy;
		}

		// Colour from the colour keys and alpha from the alpha keys, each held flat outside its first and last key.
		public Color Evaluate(float time)
		{
			Color c = Color.white;
			int n = mColorKeys.Length;
			if (n > 0)
			{
				int i = NextKey(n, k => mColorKeys[k].time, time);
				if (i == 0) c = mColorKeys[0].color;
				else if (i == n) c = mColorKeys[n - 1].color;
				else if (mode == GradientMode.Fixed) c = mColorKeys[i].color;
				else
				{
					GradientColorKey k0 = mColorKeys[i - 1], k1 = mColorKeys[i];
					c = Color.LerpUnclamped(k0.color, k1.color, Fraction(k0.time, k1.time, time));
				}
			}
			float alpha = 1f;
			int m = mAlphaKeys.Length;
			if (m > 0)
			{
				int i = NextKey(m, k => mAlphaKeys[k].time, time);
				if (i == 0) alpha = mAlphaKeys[0].alpha;
				else if (i == m) alpha = mAlphaKeys[m - 1].alpha;
				else if (mode == GradientMode.Fixed) alpha = mAlphaKeys[i].alpha;
				else
				{
					GradientAlphaKey k0 = mAlphaKeys[i - 1], k1 = mAlphaKeys[i];
					alpha = Mathf.LerpUnclamped(k0.alpha, k1.alpha, Fraction(k0.time, k1.time, time));
				}
			}
			c.a = alpha;
			return c;
		}

		// Index of the first key at or after 'time' (count when none is).
		static int NextKey(int count, Func<int, float> timeOf, float time)
		{
			int i = 0;
			while (i < count && timeOf(i) < time) i++;
			return i;
		}

		static float Fraction(float t0, float t1, float time)
		{
			return t1 > t0 ? (time - t0) / (t1 - t0) : 1f;
		}
	}
}
