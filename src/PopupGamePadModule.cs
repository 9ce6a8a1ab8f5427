using UnityEngine;


/// <summary>
/// Parent class for all Modules for gamepads on the Popups
/// </summary>
public class PopupGamePadModule
{
    /// <summary>
    /// The popup this module serves; subclasses read it to query input state and to forward
    /// actions.
    /// </summary>
    protected Popup popup;


    public PopupGamePadModule(Popup _popup) {
        popup = _popup;
    }

    /// <summary>
    /// Hook for a module to add its own input handlers to the popup's handler array; the base
    /// version adds nothing.
    /// </summary>
    public virtual void FindInputHandler(ref InputHandler[] inputHandler) {
        
    }

    /// <summary>
    /// Called with the gamepad and its movement vector; the base version ignores both.
    /// </summary>
    public virtual void GamePadUpdate(GamePadDevice gamePad, Vector3 movement) {
    }

}
