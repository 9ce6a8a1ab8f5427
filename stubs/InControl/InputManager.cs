// Stand-in for InControl (gamepad library): the device list and its per-frame update.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace InControl
{
	/// <summary>
	/// Keeps the attached devices and commits their controls once per Update. No joystick is
	/// found by itself: devices come only through AttachDevice or AttachJoystick.
	/// </summary>
	public static class InputManager
	{
		private static readonly List<InputDevice> mDevices = new List<InputDevice>();
		private static readonly ReadOnlyCollection<InputDevice> mReadOnlyDevices = mDevices.AsReadOnly();
		private static List<UnityInputDeviceProfile> mProfiles;

		public static event Action<InputDevice> OnDeviceAttached;
		public static event Action<InputDevice> OnDeviceDetached;

		public static ReadOnlyCollection<InputDevice> Devices
		{
			get { return mReadOnlyDevices; }
		}

		/// <summary>Finds the device profiles marked [AutoDiscover] that can be made without a joystick name.</summary>
		public static void Setup()
		{
			if (mProfiles != null)
			{
				return;
			}
			mProfiles = new List<UnityInputDeviceProfile>();
			foreach (Type type in typeof(InputManager).Assembly.GetTypes())
			{
				if (type.IsAbstract || !typeof(UnityInputDeviceProfile).IsAssignableFrom(type)
					|| !type.IsDefined(typeof(AutoDiscover), false) || type.GetConstructor(Type.EmptyTypes) == null)
				{
					continue;
				}
				mProfiles.Add((UnityInputDeviceProfile)Activator.CreateInstance(type));
			}
		}

		/// <summary>Reads joystick devices and commits every device's staged values for this frame.</summary>
		public static void Update()
		{
			for (int i = 0; i < mDevices.Count; i++)
			{
				UnityInputDevice joystick = mDevices[i] as UnityInputDevice;
				if (joystick != null)
				{
					joystick.ReadSources();
				}
				mDevices[i].Commit();
			}
		}

		public static void AttachDevice(InputDevice device)
		{
			if (device == null || mDevices.Contains(device))
			{
				return;
			}
			mDevices.Add(device);
			if (OnDeviceAttached != null)
			{
				OnDeviceAttached(device);
			}
		}

		public static void DetachDevice(InputDevice device)
		{
			if (!mDevices.Remove(device))
			{
				return;
			}
			if (OnDeviceDetached != null)
			{
				OnDeviceDetached(device);
			}
		}

		/// <summary>
		/// Attaches a joystick by name, through the discovered profile that lists the name or else
		/// the unknown-device profile, and returns its device.
		/// </summary>
		public static UnityInputDevice AttachJoystick(string joystickName)
		{
			Setup();
			UnityInputDeviceProfile profile = mProfiles.Find(p => p.FitsJoystick(joystickName));
			if (profile == null)
			{
				profile = new UnityUnknownDeviceProfile(joystickName);
			}
			UnityInputDevice device = new UnityInputDevice(profile);
			AttachDevice(device);
			return device;
		}
	}
}
