// Stand-in for DarkTonic MasterAudio (audio middleware): a group of audio events that a custom event receiver handles.
namespace DarkTonic.MasterAudio
{
	/// <summary>
	/// The events of one trigger on a receiver, as listed by ICustomEventReceiver.GetAllEvents.
	/// </summary>
	public class AudioEventGroup
	{
	}
}
