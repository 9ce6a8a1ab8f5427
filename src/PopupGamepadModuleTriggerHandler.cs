/*
 * Passes the gamepad's upper shoulder buttons to the owning popup as left and right trigger
 * events. The popup is cast to IGamepadTriggerHandler once, when the module is built, and each
 * GamePadUpdate then calls the matching handler method.
 */
using UnityEngine;

/// <summary>
/// Module that forwards the shoulder buttons of the gamepad to a Popup implementing IGamepadTriggerHandler
/// </summary>
public class PopupGamepadModuleTriggerHandler : PopupGamePadModule
{
    IGamepadTriggerHandler mTriggerHandler;

    public PopupGamepadModuleTriggerHandler(Popup _popup) : base(_popup) {
        // The "as" cast gives null when the popup lacks the interface, and GamePadUpdate then does
        // nothing for the whole life of the module.
        mTriggerHandler = popup as IGamepadTriggerHandler;
        if(mTriggerHandler == null) {
            Debug.LogWarning("TriggerHandlerModule created on a Popup that doesn't implement the \"IGamepadTriggerHandler\" interface.");
        }
    }


    public override void GamePadUpdate(GamePadDevice gamePad, Vector3 movement) {
        if (mTriggerHandler != null) {
            // Each button is checked on its own, so pressing both in one frame calls both
            // handlers, left first.
            if (gamePad.GetButtonDown(GamePadButton.kButtonLeftShoulderUpper)) {
                mTriggerHandler.OnLeftTriggerPressed();
            }
            if (gamePad.GetButtonDown(GamePadButton.kButtonRightShoulderUpper)) {
                mTriggerHandler.OnRightTriggerPressed();
            }
        }
    }


}
