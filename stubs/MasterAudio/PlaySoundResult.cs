// Stand-in for DarkTonic MasterAudio (audio middleware): the handle of one played sound.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	/// <summary>
	/// One sound that MasterAudio played, kept while it plays.
	/// </summary>
	public class PlaySoundResult
	{
		internal string groupName;
		internal string variationName;
		internal GroupBus bus;
		internal Transform transform;
		// Set when played on a transform, so a destroyed transform (== null) is told from none.
		internal bool hasTransform;
		internal bool follows;
		internal Vector3 position;
		internal float volume;
		internal float pitch;
		internal float startTime;
		internal float length;
		// Time at which its bus was paused, or -1 while it plays.
		internal float pausedAt;
	}
}
