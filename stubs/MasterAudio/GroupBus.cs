// Stand-in for DarkTonic MasterAudio (audio middleware): a mixer bus.
namespace DarkTonic.MasterAudio
{
	/// <summary>
	/// A bus that groups are routed through; its volume scales their sounds.
	/// </summary>
	public class GroupBus
	{
		internal readonly string busName;
		public float volume = 1f;

		internal GroupBus(string name)
		{
			busName = name;
		}
	}
}
