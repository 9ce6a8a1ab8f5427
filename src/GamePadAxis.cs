/// <summary>
/// Gamepad axes as single-bit values in bits 11 to 18, just above the bits GamePadButton uses.
/// </summary>
public enum GamePadAxis {
    kAxisRightAnalogX   = 1 << 11,
    kAxisRightAnalogY   = 1 << 12,
    kAxisDPadX          = 1 << 13,
    kAxisDPadY          = 1 << 14,
    kAxisLeftAnalogX    = 1 << 15,
    kAxisLeftAnalogY    = 1 << 16,
    kAxisShoulderLeft   = 1 << 17,
    kAxisShoulderRight  = 1 << 18
}
