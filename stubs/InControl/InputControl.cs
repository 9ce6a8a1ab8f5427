// Stand-in for InControl (gamepad library): one control (button, axis or trigger) of a device.
namespace InControl
{
	/// <summary>
	/// Holds the value of a control for the current update and whether it differs from the
	/// previous update. New values are staged and take effect when InputManager.Update commits.
	/// </summary>
	public class InputControl
	{
		private float mNextValue;
		private float mValue;
		private bool mHasChanged;

		public InputControl(InputControlType target)
		{
			Target = target;
		}

		public InputControlType Target { get; private set; }

		/// <summary>Value in this update: 0 or 1 for buttons, -1 to 1 for axes, 0 to 1 for triggers.</summary>
		public float Value
		{
			get { return mValue; }
		}

		/// <summary>True when the value differs from the one of the previous update.</summary>
		public bool HasChanged
		{
			get { return mHasChanged; }
		}

		public static implicit operator float(InputControl control)
		{
			return control.mValue;
		}

		/// <summary>Stages the value that the next commit takes; it stays until staged anew.</summary>
		internal void UpdateWithValue(float value)
		{
			mNextValue = value;
		}

		internal float NextValue
		{
			get { return mNextValue; }
		}

		internal void Commit()
		{
			mHasChanged = mNextValue != mValue;
			mValue = mNextValue;
		}
	}
}
