/// <summary>
/// Callbacks for presses of the left and right gamepad triggers.
/// </summary>
public interface IGamepadTriggerHandler {
    void OnLeftTriggerPressed();
    void OnRightTriggerPressed();
}
