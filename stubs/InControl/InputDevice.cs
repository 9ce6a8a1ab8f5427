// Stand-in for InControl (gamepad library): an attached input device and its controls.
using System;
using UnityEngine;

namespace InControl
{
	/// <summary>
	/// A device with one control per InputControlType. A test (or a joystick source) stages
	/// values with UpdateWithValue; InputManager.Update commits them once per frame. DPadX and
	/// DPadY follow from the four D-pad directions.
	/// </summary>
	public class InputDevice
	{
		private readonly InputControl[] mControls;

		public InputDevice(string name)
		{
			Name = name;
			Array types = Enum.GetValues(typeof(InputControlType));
			mControls = new InputControl[types.Length];
			foreach (InputControlType type in types)
			{
				mControls[(int)type] = new InputControl(type);
			}
		}

		public string Name { get; protected set; }

		/// <summary>A device whose controls are mapped to the gamepad layout; an unknown joystick is not.</summary>
		public virtual bool IsKnown
		{
			get { return true; }
		}

		public InputControl GetControl(InputControlType type)
		{
			return mControls[(int)type];
		}

		/// <summary>Sets the control's value from the next update on (buttons 0 or 1, axes -1 to 1).</summary>
		public void UpdateWithValue(InputControlType type, float value)
		{
			GetControl(type).UpdateWithValue(value);
		}

		public InputControl LeftStickX { get { return GetControl(InputControlType.LeftStickX); } }
		public InputControl LeftStickY { get { return GetControl(InputControlType.LeftStickY); } }
		public InputControl RightStickX { get { return GetControl(InputControlType.RightStickX); } }
		public InputControl RightStickY { get { return GetControl(InputControlType.RightStickY); } }
		public InputControl LeftStickButton { get { return GetControl(InputControlType.LeftStickButton); } }
		public InputControl RightStickButton { get { return GetControl(InputControlType.RightStickButton); } }
		public InputControl DPadX { get { return GetControl(InputControlType.DPadX); } }
		public InputControl DPadY { get { return GetControl(InputControlType.DPadY); } }
		public InputControl LeftTrigger { get { return GetControl(InputControlType.LeftTrigger); } }
		public InputControl RightTrigger { get { return GetControl(InputControlType.RightTrigger); } }
		public InputControl LeftBumper { get { return GetControl(InputControlType.LeftBumper); } }
		public InputControl RightBumper { get { return GetControl(InputControlType.RightBumper); } }
		public InputControl Action1 { get { return GetControl(InputControlType.Action1); } }
		public InputControl Action2 { get { return GetControl(InputControlType.Action2); } }
		public InputControl Action3 { get { return GetControl(InputControlType.Action3); } }
		public InputControl Action4 { get { return GetControl(InputControlType.Action4); } }

		public Vector2 LeftStickVector
		{
			get { return new Vector2(LeftStickX.Value, LeftStickY.Value); }
		}

		public Vector2 RightStickVector
		{
			get { return new Vector2(RightStickX.Value, RightStickY.Value); }
		}

		public Vector2 DPadVector
		{
			get { return new Vector2(DPadX.Value, DPadY.Value); }
		}

		internal void Commit()
		{
			// Right and up count positive.
			UpdateWithValue(InputControlType.DPadX, GetControl(InputControlType.DPadRight).NextValue - GetControl(InputControlType.DPadLeft).NextValue);
			UpdateWithValue(InputControlType.DPadY, GetControl(InputControlType.DPadUp).NextValue - GetControl(InputControlType.DPadDown).NextValue);
			for (int i = 0; i < mControls.Length; i++)
			{
				mControls[i].Commit();
			}
		}
	}
}
