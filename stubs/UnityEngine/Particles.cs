// Stand-in for UnityEngine (engine stub): ParticleSystem (particles counted and aged with the game clock; nothing drawn) and the legacy ParticleEmitter.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public enum ParticleSystemCurveMode
	{
		Constant = 0,
		Curve = 1,
		TwoCurves = 2,
		TwoConstants = 3
	}

	public enum ParticleSystemStopBehavior
	{
		StopEmittingAndClear = 0,
		StopEmitting = 1
	}

	public partial class ParticleSystem : Component
	{
		public partial struct MinMaxCurve
		{
			public ParticleSystemCurveMode mode;
			public float constantMin;
			public float constantMax;

			public MinMaxCurve(float constant)
			{
				mode = ParticleSystemCurveMode.Constant;
				constantMin = constant;
				constantMax = constant;
			}

			public MinMaxCurve(float min, float max)
			{
				mode = ParticleSystemCurveMode.TwoConstants;
				constantMin = min;
				constantMax = max;
			}

			public float constant
			{
				get { return constantMax; }
				set { constantMin = value; constantMax = value; }
			}

			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		/// <summary>A view on the system's emission settings; writing to it changes the system, as in the engine.</summary>
		public partial struct EmissionModule
		{
			readonly ParticleSystem mSystem;

			internal EmissionModule(ParticleSystem system)
			{
				mSystem = system;
			}

			public bool enabled
			{
				get { return mSystem.mEmissionEnabled; }
				set { mSystem.mEmissionEnabled = value; }
			}

			public MinMaxCurve rateOverTime
			{
				get { return mSystem.mRate; }
				set { mSystem.mRate = value; }
			}

			public MinMaxCurve rate
			{
				get { return mSystem.mRate; }
				set { mSystem.mRate = value; }
			}
		}

		public partial struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float startLifetime { get; set; }
			public float remainingLifetime { get; set; }
			public float startSize { get; set; }
			public Color32 startColor { get; set; }
			public float rotation { get; set; }
		}

		// Settings (copied by Instantiate).
		public bool playOnAwake = true;
		public bool loop = true;
		public float duration = 5f;
		public int maxParticles = 1000;
		public float startLifetime = 5f;
		public float startSpeed = 5f;
		public float startSize = 1f;
		public Color startColor = Color.white;
		internal bool mEmissionEnabled = true;
		internal MinMaxCurve mRate = new MinMaxCurve(10f);

		// Play state and live particles live beside the component, so that an Instantiate copy starts afresh.
		sealed class Runtime
		{
			public bool begun;
			public bool playing;
			public bool paused;
			public float lastTime;
			public float playTime;
			public float emitDebt;
			public readonly List<Particle> particles = new List<Particle>();
		}

		static readonly ConditionalWeakTable<ParticleSystem, Runtime> sRuntimes = new ConditionalWeakTable<ParticleSystem, Runtime>();

		public ParticleSystem()
		{
			// The clock starts when the component is made; playOnAwake is read on first use, after set-up.
			sRuntimes.GetValue(this, s => new Runtime()).lastTime = Time.time;
		}

		Runtime R
		{
			get
			{
				Runtime r = sRuntimes.GetValue(this, s => new Runtime());
				if (!r.begun)
				{
					r.begun = true;
					r.playing = playOnAwake;
				}
				return r;
			}
		}

		public EmissionModule emission { get { return new EmissionModule(this); } }

		public bool isPlaying { get { Advance(); return R.playing; } }
		public bool isPaused { get { return R.paused; } }
		public bool isEmitting { get { Advance(); return R.playing && mEmissionEnabled; } }
		/// <summary>Stopped, and every particle has died.</summary>
		public bool isStopped { get { Advance(); return !R.playing && !R.paused && R.particles.Count == 0; } }
		public int particleCount { get { Advance(); return R.particles.Count; } }
		public float time { get { Advance(); return R.playTime; } set { R.playTime = value; } }

		public bool IsAlive() { return IsAlive(true); }
		/// <summary>
		/// The withChildren argument is ignored, and only this system's own state counts. In Unity,
		/// IsAlive(true) also reports true while any child system is alive.
		/// </summary>
		public bool IsAlive(bool withChildren) { return !isStopped; }

		// Brings the particles up to the game clock: emits at the rate while playing, ages and removes the old ones.
		void Advance()
		{
			Runtime r = R;
			float now = Time.time;
			float dt = now - r.lastTime;
			r.lastTime = now;
			// Nothing moves while the object is inactive (or a prefab template).
			if (mGameObject == null || !gameObject.activeInHierarchy)
				return;
			if (dt > 0f && !r.paused)
				Simulate(r, dt);
		}

		void Simulate(Runtime r, float dt)
		{
			for (int i = r.particles.Count - 1; i >= 0; i--)
			{
				Particle p = r.particles[i];
				p.remainingLifetime -= dt;
				p.position += p.velocity * dt;
				if (p.remainingLifetime <= 0f)
					r.particles.RemoveAt(i);
				else
					r.particles[i] = p;
			}
			if (!r.playing)
				return;
			r.playTime += dt;
			if (!loop && r.playTime >= duration)
			{
				r.playing = false;
				return;
			}
			if (mEmissionEnabled)
			{
				// Only constantMax is read. A TwoConstants rate of (2, 10) therefore emits 10 a
				// second here, and curve modes are not evaluated. Unity picks the rate between its
				// bounds.
				r.emitDebt += mRate.constantMax * dt;
				int count = (int)r.emitDebt;
				r.emitDebt -= count;
				Spawn(r, count);
			}
		}

		void Spawn(Runtime r, int count)
		{
			for (int i = 0; i < count && r.particles.Count < maxParticles; i++)
			{
				Particle p = new Particle();
				// Every particle starts at the object's position and flies straight along
				// transform.forward. No emission shape is applied, whereas Unity's default cone
				// shape spreads the directions.
				p.position = transform.position;
				p.velocity = transform.forward * startSpeed;
				p.startLifetime = startLifetime;
				p.remainingLifetime = startLifetime;
				p.startSize = startSize;
				p.startColor = startColor;
				r.particles.Add(p);
			}
		}

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			ForEach(withChildren, s =>
			{
				s.Advance();
				Runtime r = s.R;
				if (!r.playing && !r.paused)
					r.playTime = 0f;
				r.playing = true;
				r.paused = false;
			});
		}

		public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
		public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
		{
			ForEach(withChildren, s =>
			{
				s.Advance();
				Runtime r = s.R;
				r.playing = false;
				r.paused = false;
				r.emitDebt = 0f;
				if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
					r.particles.Clear();
			});
		}

		public void Pause() { Pause(true); }
		public void Pause(bool withChildren)
		{
			ForEach(withChildren, s =>
			{
				s.Advance();
				s.R.paused = true;
			});
		}

		public void Clear() { Clear(true); }
		public void Clear(bool withChildren)
		{
			ForEach(withChildren, s => s.R.particles.Clear());
		}

		/// <summary>Emits count particles at once.</summary>
		public void Emit(int count)
		{
			Advance();
			Spawn(R, count);
		}

		/// <summary>Runs the system forward by t seconds at once (from the start when restart).</summary>
		public void Simulate(float t) { Simulate(t, true, true); }
		public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }
		public void Simulate(float t, bool withChildren, bool restart)
		{
			ForEach(withChildren, s =>
			{
				Runtime r = s.R;
				if (restart)
				{
					r.particles.Clear();
					r.playTime = 0f;
					r.emitDebt = 0f;
				}
				r.playing = true;
				// The whole span t runs as one step, so particles born in it are spawned at its
				// end, unmoved and with their full lifetime. Unity subdivides the span, so its
				// particles come out spread along it.
				s.Simulate(r, t);
				r.playing = false;
				r.paused = true;
				r.lastTime = Time.time;
			});
		}

		public int GetParticles(Particle[] particles)
		{
			Advance();
			List<Particle> live = R.particles;
			int n = Math.Min(particles.Length, live.Count);
			for (int i = 0; i < n; i++)
				particles[i] = live[i];
			return n;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			List<Particle> live = R.particles;
			live.Clear();
			for (int i = 0; i < size && i < particles.Length; i++)
				live.Add(particles[i]);
		}

		void ForEach(bool withChildren, Action<ParticleSystem> action)
		{
			if (!withChildren)
			{
				action(this);
				return;
			}
			foreach (ParticleSystem s in GetComponentsInChildren<ParticleSystem>(true))
				action(s);
		}
	}

	/// <summary>The legacy particle emitter: its settings as data.</summary>
	public partial class ParticleEmitter : Component
	{
		public bool emit = true;
		public float minEmission = 50f;
		public float maxEmission = 50f;
		public float minEnergy = 3f;
		public float maxEnergy = 3f;
		public float minSize = 0.1f;
		public float maxSize = 0.1f;
		public bool enabled = true;
	}
}
