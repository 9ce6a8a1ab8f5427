/*
 * Fallback input profile for a joystick that no known profile matches. It names the device, maps
 * 20 analog axes and 20 buttons one-to-one by index, and reports IsKnown as false.
 */
using System;

namespace InControl
{
    [AutoDiscover]
    public class UnityUnknownDeviceProfile : UnityInputDeviceProfile
    {
        public UnityUnknownDeviceProfile(string joystickName)
        {
            Name = "Unknown Device";
            // A joystick named "Pad" yields "Unknown Device (Pad)".
            if (joystickName != string.Empty)
            {
                Name += " (" + joystickName + ")";
            }

            Meta = string.Empty;

            Sensitivity = 1.0f;
            LowerDeadZone = 0.2f;

            SupportedPlatforms = null;

            JoystickNames = new string[] { joystickName };

            AnalogMappings = new InputControlMapping[20];
            for (int i = 0; i < 20; i++)
            {
                // Index 3 yields handle "Analog 3" and target InputControlType.Analog3; Enum.Parse
                // throws if that member does not exist.
                AnalogMappings[i] = new InputControlMapping
                {
                    Handle = "Analog " + i,
                    Source = Analog(i),
                    Target = (InputControlType) Enum.Parse(typeof(InputControlType), "Analog" + i)
                };
            }

            ButtonMappings = new InputControlMapping[20];
            for (int i = 0; i < 20; i++)
            {
                // Buttons follow the same pattern, so index 0 targets InputControlType.Button0.
                ButtonMappings[i] = new InputControlMapping
                {
                    Handle = "Button " + i,
                    Source = Button(i),
                    Target = (InputControlType) Enum.Parse(typeof(InputControlType), "Button" + i)
                };
            }
        }


        public override bool IsKnown { get { return false; } }
    }
}
