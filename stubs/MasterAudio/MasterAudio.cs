// Stand-in for DarkTonic MasterAudio (audio middleware): sound groups, buses and the sounds now playing, without an audio device.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	/// <summary>
	/// Plays sound groups by name. No device is driven: each play is kept as a record (group,
	/// variation, position, transform, volume, pitch, start time, length) until it has run its
	/// length or is stopped. Time is the unscaled game time, as audio ignores Time.timeScale.
	/// </summary>
	public static class MasterAudio
	{
		// Clip length of every variation, as no clips are loaded.
		private const float kClipLength = 1f;
		// Buses of the mixer set-up: music and all other sounds.
		private const string kMusicBus = "Music";
		private const string kSoundBus = "Sfx";

		private static readonly List<GroupBus> mBuses = new List<GroupBus> { new GroupBus(kMusicBus), new GroupBus(kSoundBus) };
		private static readonly List<PlaySoundResult> mPlaying = new List<PlaySoundResult>();
		private static float mPlaylistMasterVolume = 1f;
		private static float mLastTime;

		/// <summary>Names of all buses, in set-up order (a new list each call).</summary>
		public static List<string> RuntimeBusNames
		{
			get
			{
				List<string> names = new List<string>(mBuses.Count);
				for (int i = 0; i < mBuses.Count; i++)
				{
					names.Add(mBuses[i].busName);
				}
				return names;
			}
		}

		/// <summary>Master volume of the playlists (music), 0 to 1.</summary>
		public static float PlaylistMasterVolume
		{
			get { return mPlaylistMasterVolume; }
			set { mPlaylistMasterVolume = Mathf.Clamp01(value); }
		}

		public static GroupBus GrabBusByName(string busName)
		{
			for (int i = 0; i < mBuses.Count; i++)
			{
				if (mBuses[i].busName == busName)
				{
					return mBuses[i];
				}
			}
			return null;
		}

		public static void SetBusVolumeByName(string busName, float newVolume)
		{
			GroupBus bus = GrabBusByName(busName);
			if (bus == null)
			{
				Debug.LogWarning("MasterAudio: no bus named '" + busName + "'.");
				return;
			}
			bus.volume = Mathf.Max(0f, newVolume);
		}

		/// <summary>Pauses the sounds now playing on the bus; their time stands still until unpaused.</summary>
		public static void PauseBus(string busName)
		{
			GroupBus bus = GrabBusByName(busName);
			if (bus == null)
			{
				return;
			}
			Prune();
			float now = Now();
			for (int i = 0; i < mPlaying.Count; i++)
			{
				PlaySoundResult sound = mPlaying[i];
				if (sound.bus == bus && sound.pausedAt < 0f)
				{
					sound.pausedAt = now;
				}
			}
		}

		public static void UnpauseBus(string busName)
		{
			GroupBus bus = GrabBusByName(busName);
			if (bus == null)
			{
				return;
			}
			Prune();
			float now = Now();
			for (int i = 0; i < mPlaying.Count; i++)
			{
				PlaySoundResult sound = mPlaying[i];
				if (sound.bus == bus && sound.pausedAt >= 0f)
				{
					// The paused span is added to the start, so the sound resumes where it stood.
					sound.startTime += now - sound.pausedAt;
					sound.pausedAt = -1f;
				}
			}
		}

		public static PlaySoundResult PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
		{
			return Play(sType, null, false, Vector3.zero, volumePercentage, pitch, delaySoundTime, variationName);
		}

		public static PlaySoundResult PlaySound3DAtVector3(string sType, Vector3 sourcePosition, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
		{
			return Play(sType, null, false, sourcePosition, volumePercentage, pitch, delaySoundTime, variationName);
		}

		/// <summary>As PlaySound3DAtVector3, answering only whether the sound was played.</summary>
		public static bool PlaySound3DAtVector3AndForget(string sType, Vector3 sourcePosition, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
		{
			return Play(sType, null, false, sourcePosition, volumePercentage, pitch, delaySoundTime, variationName) != null;
		}

		/// <summary>Plays at the transform's present position; the sound belongs to the transform but does not follow it.</summary>
		public static PlaySoundResult PlaySound3DAtTransform(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
		{
			if (sourceTrans == null)
			{
				return null;
			}
			return Play(sType, sourceTrans, false, sourceTrans.position, volumePercentage, pitch, delaySoundTime, variationName);
		}

		/// <summary>Plays on the transform and follows it; the sound ends when the transform is destroyed.</summary>
		public static PlaySoundResult PlaySound3DFollowTransform(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
		{
			if (sourceTrans == null)
			{
				return null;
			}
			return Play(sType, sourceTrans, true, sourceTrans.position, volumePercentage, pitch, delaySoundTime, variationName);
		}

		public static void StopAllOfSound(string sType)
		{
			Prune();
			mPlaying.RemoveAll(s => s.groupName == sType);
		}

		public static void StopAllSoundsOfTransform(Transform sourceTrans)
		{
			Prune();
			mPlaying.RemoveAll(s => s.hasTransform && s.transform == sourceTrans);
		}

		public static void StopSoundGroupOfTransform(Transform sourceTrans, string sType)
		{
			Prune();
			mPlaying.RemoveAll(s => s.hasTransform && s.transform == sourceTrans && s.groupName == sType);
		}

		/// <summary>Length in seconds of the variation's clip at normal pitch; -1 without a group or variation name.</summary>
		public static float GetVariationLength(string sType, string variationName)
		{
			if (string.IsNullOrEmpty(sType) || string.IsNullOrEmpty(variationName))
			{
				return -1f;
			}
			return kClipLength;
		}

		private static PlaySoundResult Play(string sType, Transform sourceTrans, bool follow, Vector3 position, float volumePercentage, float? pitch, float delaySoundTime, string variationName)
		{
			if (string.IsNullOrEmpty(sType))
			{
				return null;
			}
			Prune();
			float actualPitch = pitch.HasValue && pitch.Value > 0f ? pitch.Value : 1f;
			// Loops are set up on the group; without the set-up, a group or variation named as a loop loops.
			bool loops = IsLoopName(sType) || IsLoopName(variationName);
			GroupBus bus = GrabBusByName(kSoundBus);
			PlaySoundResult sound = new PlaySoundResult();
			sound.groupName = sType;
			sound.variationName = variationName;
			sound.bus = bus;
			sound.transform = sourceTrans;
			sound.hasTransform = sourceTrans != null;
			sound.follows = follow;
			sound.position = position;
			sound.volume = volumePercentage * bus.volume;
			sound.pitch = actualPitch;
			sound.startTime = Now() + Mathf.Max(0f, delaySoundTime);
			// A higher pitch plays the clip faster.
			sound.length = loops ? float.PositiveInfinity : kClipLength / actualPitch;
			sound.pausedAt = -1f;
			mPlaying.Add(sound);
			return sound;
		}

		private static bool IsLoopName(string name)
		{
			return name != null && name.ToLowerInvariant().EndsWith("loop");
		}

		private static float Now()
		{
			float now = Time.unscaledTime;
			if (now < mLastTime)
			{
				// The clock went back (the engine was reset): nothing from before plays on.
				mPlaying.Clear();
			}
			mLastTime = now;
			return now;
		}

		/// <summary>Drops sounds that have run their length or whose followed transform is gone.</summary>
		private static void Prune()
		{
			float now = Now();
			for (int i = mPlaying.Count - 1; i >= 0; i--)
			{
				PlaySoundResult sound = mPlaying[i];
				float clock = sound.pausedAt >= 0f ? sound.pausedAt : now;
				bool ended = clock - sound.startTime >= sound.length;
				bool lost = sound.follows && sound.transform == null;
				if (ended || lost)
				{
					mPlaying.RemoveAt(i);
				}
				else if (sound.follows)
				{
					sound.position = sound.transform.position;
				}
			}
		}
	}
}
