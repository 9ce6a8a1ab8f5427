/// <summary>
/// The four gamepad directions, numbered 0 (Up) through 3 (Right).
/// </summary>
public enum GamePadDirection {
	Up,
	Down,
	Left,
	Right
}
