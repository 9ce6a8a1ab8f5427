// Stand-in for DarkTonic MasterAudio (audio middleware): marks a string field as naming a sound group.
using System;

namespace DarkTonic.MasterAudio
{
	[AttributeUsage(AttributeTargets.Field)]
	public class SoundGroupAttribute : UnityEngine.PropertyAttribute
	{
	}
}
