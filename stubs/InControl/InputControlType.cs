// Stand-in for InControl (gamepad library): the kinds of control on a device.
namespace InControl
{
	/// <summary>
	/// The named gamepad controls, then the raw analogs and buttons of an unmapped joystick
	/// (Analog0–19 and Button0–19, which UnityUnknownDeviceProfile looks up by name).
	/// </summary>
	public enum InputControlType
	{
		LeftStickX,
		LeftStickY,
		RightStickX,
		RightStickY,
		LeftStickButton,
		RightStickButton,
		DPadUp,
		DPadDown,
		DPadLeft,
		DPadRight,
		DPadX,
		DPadY,
		LeftTrigger,
		RightTrigger,
		LeftBumper,
		RightBumper,
		Action1,
		Action2,
		Action3,
		Action4,
		Analog0, Analog1, Analog2, Analog3, Analog4, Analog5, Analog6, Analog7, Analog8, Analog9,
		Analog10, Analog11, Analog12, Analog13, Analog14, Analog15, Analog16, Analog17, Analog18, Analog19,
		Button0, Button1, Button2, Button3, Button4, Button5, Button6, Button7, Button8, Button9,
		Button10, Button11, Button12, Button13, Button14, Button15, Button16, Button17, Button18, Button19
	}
}
