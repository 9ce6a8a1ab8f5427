// Stand-in for InControl (gamepad library): the description of a joystick type and how its inputs map to controls.
namespace InControl
{
	/// <summary>
	/// Names the joysticks it fits and maps their analogs and buttons to controls. Analog values
	/// under LowerDeadZone count as 0; the rest is rescaled to reach 1 and scaled by Sensitivity.
	/// </summary>
	public abstract class UnityInputDeviceProfile
	{
		public string Name;
		public string Meta;
		public float Sensitivity = 1f;
		public float LowerDeadZone = 0.2f;
		// Platforms the profile applies to; null for all.
		public string[] SupportedPlatforms;
		public string[] JoystickNames;
		public InputControlMapping[] AnalogMappings = new InputControlMapping[0];
		public InputControlMapping[] ButtonMappings = new InputControlMapping[0];

		/// <summary>True when the profile maps a known gamepad layout.</summary>
		public virtual bool IsKnown
		{
			get { return true; }
		}

		protected static InputControlSource Analog(int index)
		{
			return new InputControlSource(false, index);
		}

		protected static InputControlSource Button(int index)
		{
			return new InputControlSource(true, index);
		}

		internal bool FitsJoystick(string joystickName)
		{
			if (JoystickNames == null)
			{
				return false;
			}
			for (int i = 0; i < JoystickNames.Length; i++)
			{
				if (JoystickNames[i] == joystickName)
				{
					return true;
				}
			}
			return false;
		}

		internal float MapAnalog(float raw)
		{
			float magnitude = System.Math.Abs(raw);
			if (magnitude < LowerDeadZone)
			{
				return 0f;
			}
			float scaled = (magnitude - LowerDeadZone) / (1f - LowerDeadZone) * Sensitivity;
			return System.Math.Sign(raw) * System.Math.Min(1f, scaled);
		}
	}
}
