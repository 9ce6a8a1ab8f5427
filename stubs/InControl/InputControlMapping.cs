// Stand-in for InControl (gamepad library): maps a joystick source to a device control.
namespace InControl
{
	public class InputControlMapping
	{
		public string Handle;
		public InputControlSource Source;
		public InputControlType Target;
	}

	/// <summary>
	/// A raw input of a joystick: analog axis or button number Index.
	/// </summary>
	public sealed class InputControlSource
	{
		internal InputControlSource(bool isButton, int index)
		{
			IsButton = isButton;
			Index = index;
		}

		internal bool IsButton { get; private set; }
		internal int Index { get; private set; }
	}
}
