/// <summary>
/// Gamepad buttons as single-bit values in bits 0 to 10.
/// </summary>
public enum GamePadButton{
    kButtonA                    = 1 << 0,    
    kButtonB                    = 1 << 1,
    kButtonX                    = 1 << 2, 
    kButtonY                    = 1 << 3, 
    kButtonLeftShoulderUpper    = 1 << 4, 
    kButtonRightShoulderUpper   = 1 << 5,
    kButtonStart                = 1 << 6, 
    kButtonSelect               = 1 << 7,
    kButtonPushAnalogRight      = 1 << 8, 
    kButtonPushAnalogLeft       = 1 << 9,
    /// <summary>
    /// kNone is 1 &lt;&lt; 10 (1024), not zero, so it has a bit of its own.
    /// </summary>
    kNone                       = 1 << 10
}
