// Stand-in for InControl (gamepad library): a joystick read through a device profile.
namespace InControl
{
	/// <summary>
	/// A joystick with raw analogs and buttons (set with SetAnalog/SetButton, as the joystick
	/// reports them) that its profile maps to the device's controls at each update.
	/// </summary>
	public class UnityInputDevice : InputDevice
	{
		private const int kMaxInputs = 20;

		private readonly UnityInputDeviceProfile mProfile;
		private readonly float[] mAnalogs = new float[kMaxInputs];
		private readonly bool[] mButtons = new bool[kMaxInputs];

		public UnityInputDevice(UnityInputDeviceProfile profile) : base(profile.Name)
		{
			mProfile = profile;
		}

		public override bool IsKnown
		{
			get { return mProfile.IsKnown; }
		}

		public void SetAnalog(int index, float value)
		{
			mAnalogs[index] = value;
		}

		public void SetButton(int index, bool pressed)
		{
			mButtons[index] = pressed;
		}

		/// <summary>Stages every mapped control from the joystick's raw inputs.</summary>
		internal void ReadSources()
		{
			for (int i = 0; i < mProfile.AnalogMappings.Length; i++)
			{
				Stage(mProfile.AnalogMappings[i]);
			}
			for (int i = 0; i < mProfile.ButtonMappings.Length; i++)
			{
				Stage(mProfile.ButtonMappings[i]);
			}
		}

		private void Stage(InputControlMapping mapping)
		{
			InputControlSource source = mapping.Source;
			float value = source.IsButton ? (mButtons[source.Index] ? 1f : 0f) : mProfile.MapAnalog(mAnalogs[source.Index]);
			UpdateWithValue(mapping.Target, value);
		}
	}
}
