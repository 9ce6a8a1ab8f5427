// Stand-in for UnityEngine (engine stub): Animator with its current states and parameters, AnimationClip (whose curves pose transforms), RuntimeAnimatorController.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
	public partial class AnimationClip : Object
	{
		public float length = 1f;
		public float frameRate = 60f;
		public WrapMode wrapMode = WrapMode.Default;

		public AnimationClip()
		{
			name = string.Empty;
		}

		public bool isLooping { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong; } }

		// What the clip moves: a transform's local position or scale on one axis ("localScale.x"), below the animator by path.
		internal readonly List<(string path, string property, AnimationCurve curve)> mCurves = new List<(string, string, AnimationCurve)>();

		public void SetCurve(string relativePath, System.Type type, string propertyName, AnimationCurve curve)
		{
			// The type argument is ignored in this stub: a curve is applied as the local position
			// or scale of a transform, whereas Unity uses the type to choose which component's
			// property the curve drives.
			mCurves.Add((relativePath, propertyName, curve));
		}
	}

	public enum AnimatorUpdateMode
	{
		Normal = 0,
		AnimatePhysics = 1,
		UnscaledTime = 2
	}

	public enum WrapMode
	{
		Once = 1,
		Loop = 2,
		PingPong = 4,
		Default = 0,
		ClampForever = 8,
		Clamp = 1
	}

	/// <summary>
	/// The state machine of an Animator, reduced to data: its clips (a state plays the clip of its name).
	/// </summary>
	public partial class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips = new AnimationClip[0];
		/// <summary>Default state of each layer, by layer index (missing: none).</summary>
		public string[] defaultStates = new string[0];

		internal AnimationClip FindClip(string stateName)
		{
			foreach (AnimationClip clip in animationClips)
			{
				if (clip != null && clip.name == stateName)
					return clip;
			}
			return null;
		}
	}

	public partial struct AnimatorStateInfo
	{
		internal string mName;
		internal int mHash;
		internal int mLayer;
		internal float mNormalizedTime;
		internal float mLength;
		internal float mSpeed;
		internal bool mLoop;

		public int shortNameHash { get { return mHash; } }
		public int fullPathHash { get { return mName == null ? mHash : Animator.StringToHash(Animator.LayerName(mLayer) + "." + mName); } }
		public int nameHash { get { return fullPathHash; } }
		public float normalizedTime { get { return mNormalizedTime; } }
		public float length { get { return mLength; } }
		public float speed { get { return mSpeed; } }
		/// <summary>
		/// Fixed at 1 in this stub, whereas Unity gives the value of the state's speed multiplier
		/// parameter.
		/// </summary>
		public float speedMultiplier { get { return 1f; } }
		public bool loop { get { return mLoop; } }

		/// <summary>Matches the state's short name or its full path ("Base Layer.Name").</summary>
		public bool IsName(string name)
		{
			if (mName == null && mHash == 0)
				return false;
			int hash = Animator.StringToHash(name);
			return hash == mHash || hash == fullPathHash;
		}
	}

	public partial struct AnimatorClipInfo
	{
		public AnimationClip clip { get; internal set; }
		public float weight { get; internal set; }
	}

	/// <summary>
	/// Keeps, per layer, the state that plays and when it started; its normalised time follows the game clock.
	/// States change through Play/CrossFade and through the controller's trigger transitions.
	/// </summary>
	public partial class Animator : Behaviour
	{
		sealed class LayerState
		{
			public bool hasState;
			public string name;
			public int hash;
			public float normalizedAtSync;
			public float syncTime;
			public float weight;
		}

		// Play state and parameters live beside the component, so that a copy made by Instantiate starts afresh
		// (the engine does not carry them over either).
		sealed class Runtime
		{
			public readonly Dictionary<int, LayerState> layers = new Dictionary<int, LayerState>();
			public readonly Dictionary<int, float> floats = new Dictionary<int, float>();
			public readonly Dictionary<int, int> ints = new Dictionary<int, int>();
			public readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
			public readonly HashSet<int> triggers = new HashSet<int>();
			public readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();
			public float speed = 1f;
		}

		static readonly ConditionalWeakTable<Animator, Runtime> sRuntimes = new ConditionalWeakTable<Animator, Runtime>();

		Runtime R { get { return sRuntimes.GetValue(this, a => new Runtime()); } }
		Dictionary<int, LayerState> mLayers { get { return R.layers; } }
		Dictionary<int, float> mFloats { get { return R.floats; } }
		Dictionary<int, int> mInts { get { return R.ints; } }
		Dictionary<int, bool> mBools { get { return R.bools; } }
		HashSet<int> mTriggers { get { return R.triggers; } }
		Dictionary<int, string> mHashNames { get { return R.hashNames; } }
		float mSpeed { get { return R.speed; } set { R.speed = value; } }

		public RuntimeAnimatorController runtimeAnimatorController;
		public bool applyRootMotion;
		AnimatorUpdateMode mUpdateMode = AnimatorUpdateMode.Normal;

		/// <summary>UnscaledTime: the states follow the unscaled clock (they go on while the game is paused).</summary>
		public AnimatorUpdateMode updateMode
		{
			get { return mUpdateMode; }
			set
			{
				foreach (LayerState state in mLayers.Values)
					Sync(state);
				mUpdateMode = value;
				foreach (LayerState state in mLayers.Values)
					state.syncTime = Now;
			}
		}

		float Now { get { return mUpdateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time; } }

		// ---- hashing (CRC-32 of the name, as the engine does) ----

		static uint[] sCrcTable;

		public static int StringToHash(string name)
		{
			if (sCrcTable == null)
			{
				uint[] table = new uint[256];
				for (uint i = 0; i < 256; i++)
				{
					uint c = i;
					for (int k = 0; k < 8; k++)
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					table[i] = c;
				}
				sCrcTable = table;
			}
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? string.Empty))
				crc = sCrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return unchecked((int)(crc ^ 0xFFFFFFFFu));
		}

		internal static string LayerName(int layer)
		{
			// Layers other than the base one are named "Layer n" here; Unity uses the layer names
			// set in the controller.
			return layer == 0 ? "Base Layer" : "Layer " + layer;
		}

		// ---- playback ----

		public float speed
		{
			get { return mSpeed; }
			set
			{
				foreach (LayerState state in mLayers.Values)
					Sync(state);
				mSpeed = value;
			}
		}

		/// <summary>
		/// Counts only the layers this stub has already touched, with a minimum of one, not the
		/// layers the controller defines as in Unity.
		/// </summary>
		public int layerCount { get { return Mathf.Max(1, mLayers.Count); } }

		LayerState Layer(int layer)
		{
			if (layer < 0)
				layer = 0;
			LayerState state;
			if (!mLayers.TryGetValue(layer, out state))
			{
				state = new LayerState();
				state.weight = layer == 0 ? 1f : 0f;
				state.syncTime = Now;
				string defaultState = runtimeAnimatorController != null && layer < runtimeAnimatorController.defaultStates.Length ? runtimeAnimatorController.defaultStates[layer] : null;
				if (!string.IsNullOrEmpty(defaultState))
				{
					state.hasState = true;
					state.name = defaultState;
					state.hash = StringToHash(defaultState);
				}
				mLayers[layer] = state;
			}
			return state;
		}

		float StateLength(string stateName)
		{
			if (runtimeAnimatorController != null && stateName != null)
			{
				AnimationClip clip = runtimeAnimatorController.FindClip(stateName);
				if (clip != null && clip.length > 0f)
					return clip.length;
			}
			return 1f;
		}

		void Sync(LayerState state)
		{
			state.normalizedAtSync = NormalizedTime(state);
			state.syncTime = Now;
		}

		float NormalizedTime(LayerState state)
		{
			return state.normalizedAtSync + (Now - state.syncTime) * mSpeed / StateLength(state.name);
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			int hash = StringToHash(stateName);
			mHashNames[hash] = stateName;
			Play(hash, layer, normalizedTime);
		}

		// The animators whose states move something: the engine poses them every frame, after Update.
		static readonly List<Animator> sPosed = new List<Animator>();

		internal static void PoseAll()
		{
			sPosed.RemoveAll(animator => animator == null);
			foreach (Animator animator in sPosed)
			{
				LayerState state = animator.Layer(0);
				AnimationClip clip = animator.runtimeAnimatorController.FindClip(state.name);
				if (!animator.isActiveAndEnabled || clip == null)
					continue;
				float normalized = animator.NormalizedTime(state);
				float time = (clip.isLooping ? Mathf.Repeat(normalized, 1f) : Mathf.Min(normalized, 1f)) * clip.length;
				foreach ((string path, string property, AnimationCurve curve) in clip.mCurves)
				{
					Transform target = animator.transform.Find(path);
					bool scale = property.StartsWith("localScale");
					Vector3 value = scale ? target.localScale : target.localPosition;
					value["xyz".IndexOf(property[property.Length - 1])] = curve.Evaluate(time);
					if (scale)
						target.localScale = value;
					else
						target.localPosition = value;
				}
			}
		}

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			if (runtimeAnimatorController != null && runtimeAnimatorController.animationClips.Any(clip => clip.mCurves.Count > 0) && !sPosed.Contains(this))
				sPosed.Add(this);
			LayerState state = Layer(layer);
			string name;
			if (!mHashNames.TryGetValue(stateNameHash, out name))
				name = FindNameOfHash(stateNameHash);
			bool same = state.hasState && state.hash == stateNameHash;
			state.hasState = true;
			state.hash = stateNameHash;
			state.name = name;
			if (!float.IsNegativeInfinity(normalizedTime))
				state.normalizedAtSync = normalizedTime;
			else if (!same)
				state.normalizedAtSync = 0f;
			else
				state.normalizedAtSync = NormalizedTime(state);
			state.syncTime = Now;
		}

		// A hash played before its name was seen: look it up among the controller's clips.
		string FindNameOfHash(int hash)
		{
			if (runtimeAnimatorController != null)
			{
				foreach (AnimationClip clip in runtimeAnimatorController.animationClips)
				{
					if (clip != null && StringToHash(clip.name) == hash)
					{
						mHashNames[hash] = clip.name;
						return clip.name;
					}
				}
			}
			return null;
		}

		/// <summary>No blending here: the new state starts at once.</summary>
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
		{
			Play(stateName, layer, normalizedTimeOffset);
		}

		public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
		{
			Play(stateHashName, layer, normalizedTimeOffset);
		}

		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1)
		{
			// The transition duration is ignored here as well; Unity blends into the new state
			// over that many seconds.
			Play(stateName, layer);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			LayerState state = Layer(layerIndex);
			AnimatorStateInfo info = new AnimatorStateInfo();
			info.mName = state.name;
			info.mHash = state.hash;
			info.mLayer = layerIndex < 0 ? 0 : layerIndex;
			info.mLength = StateLength(state.name);
			info.mNormalizedTime = state.hasState ? NormalizedTime(state) : 0f;
			info.mSpeed = mSpeed;
			AnimationClip clip = runtimeAnimatorController != null && state.name != null ? runtimeAnimatorController.FindClip(state.name) : null;
			info.mLoop = clip != null && clip.isLooping;
			return info;
		}

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			LayerState state = Layer(layerIndex);
			if (!state.hasState)
				return new AnimatorClipInfo[0];
			AnimationClip clip = runtimeAnimatorController != null ? runtimeAnimatorController.FindClip(state.name) : null;
			if (clip == null)
			{
				clip = new AnimationClip();
				clip.name = state.name ?? string.Empty;
				clip.length = StateLength(state.name);
			}
			AnimatorClipInfo info = new AnimatorClipInfo();
			info.clip = clip;
			info.weight = 1f;
			return new AnimatorClipInfo[] { info };
		}

		public float GetLayerWeight(int layerIndex) { return Layer(layerIndex).weight; }
		public void SetLayerWeight(int layerIndex, float weight) { Layer(layerIndex).weight = weight; }

		// ---- parameters ----

		public void SetTrigger(string name)
		{
			SetTrigger(StringToHash(name));
		}

		/// <summary>Sets the trigger until a state reads or resets it.</summary>
		public void SetTrigger(int id)
		{
			mTriggers.Add(id);
		}

		public void ResetTrigger(string name) { mTriggers.Remove(StringToHash(name)); }
		public void ResetTrigger(int id) { mTriggers.Remove(id); }

		public void SetBool(string name, bool value) { mBools[StringToHash(name)] = value; }
		public void SetBool(int id, bool value) { mBools[id] = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id)
		{
			bool v;
			return mBools.TryGetValue(id, out v) && v;
		}

		public void SetFloat(string name, float value) { mFloats[StringToHash(name)] = value; }
		public void SetFloat(int id, float value) { mFloats[id] = value; }
		/// <summary>
		/// Damping is skipped in this stub: the value is set at once, whereas Unity moves it toward
		/// the target over dampTime.
		/// </summary>
		public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id)
		{
			float v;
			return mFloats.TryGetValue(id, out v) ? v : 0f;
		}

		public void SetInteger(string name, int value) { mInts[StringToHash(name)] = value; }
		public void SetInteger(int id, int value) { mInts[id] = value; }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public int GetInteger(int id)
		{
			int v;
			return mInts.TryGetValue(id, out v) ? v : 0;
		}
	}
}
