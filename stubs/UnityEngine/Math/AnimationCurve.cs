// Stand-in for UnityEngine (engine stub): AnimationCurve and Keyframe.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public partial struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
			inTangent = 0f;
			outTangent = 0f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	[Serializable]
	public partial class AnimationCurve
	{
		List<Keyframe> mKeys = new List<Keyframe>();

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public AnimationCurve() { }

		// A copy of the keys, sorted by time.
		public Keyframe[] keys
		{
			get { return mKeys.ToArray(); }
			set
			{
				mKeys = new List<Keyframe>(value ?? new Keyframe[0]);
				mKeys.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}

		public int length { get { return mKeys.Count; } }

		public Keyframe this[int index] { get { return mKeys[index]; } }

		// Index of the new key, or -1 when a key already sits at that time.
		public int AddKey(Keyframe key)
		{
			int index = 0;
			while (index < mKeys.Count && mKeys[index].time < key.time) index++;
			if (index < mKeys.Count && mKeys[index].time == key.time) return -1;
			mKeys.Insert(index, key);
			return index;
		}

		public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }

		public float Evaluate(float time)
		{
			int count = mKeys.Count;
			if (count == 0) return 0f;
			if (count == 1) return mKeys[0].value;
			// Held at the end keys' values outside them (Unity's default clamping).
			if (time <= mKeys[0].time) return mKeys[0].value;
			if (time >= mKeys[count - 1].time) return mKeys[count - 1].value;
			int i = 1;
			while (mKeys[i].time < time) i++;
			return Interpolate(mKeys[i - 1], mKeys[i], time);
		}

		// Cubic Hermite between two keys, with the tangents scaled by the segment length;
		// an infinite tangent makes the segment a step that holds the first key's value.
		static float Interpolate(Keyframe k0, Keyframe k1, float time)
		{
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float t = (time - k0.time) / dt;
			float t2 = t * t;
			float t3 = t2 * t;
			float m0 = k0.outTangent * dt;
			float m1 = k1.inTangent * dt;
			float h00 = 2f * t3 - 3f * t2 + 1f;
			float h10 = t3 - 2f * t2 + t;
			float h01 = -2f * t3 + 3f * t2;
			float h11 = t3 - t2;
			return h00 * k0.value + h10 * m0 + h01 * k1.value + h11 * m1;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
			float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}

		public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
		{
			return Linear(timeStart, value, timeEnd, value);
		}
	}
}
