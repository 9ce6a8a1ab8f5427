using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handling Resources bar input.
/// 
/// As the resource bar is always visible, we get the available InputHandler directly.
/// This has the advantage that we don't need to create a new InputHandler.
/// It also has the advantage that the resource bar doesn't need to know about the existing popup classes
/// </summary>
public class PopupGamePadModuleResourceBar : PopupGamePadModule
{
    /// <summary>
    /// Analog trigger state from the previous update, used so a held trigger counts as one press
    /// instead of one per frame.
    /// </summary>
    private bool mLeftTriggerWasPressed = false;
    private bool mRightTriggerWasPressed = false;

    /// <summary>
    /// Neighbours of the current popup's element, with wrap-around; they stay null when no active
    /// element belongs to the current popup.
    /// </summary>
    private IResourceBarElement mPreviousElement = null;
    private IResourceBarElement mNextElement = null;

    private float mTimeSinceLevelLoadAtStart = float.MaxValue;

    public PopupGamePadModuleResourceBar(Popup _popup) : base(_popup){
    }

    /// <summary>
    /// Appends the input handler of every active resource bar element to the popup's handlers,
    /// highlights the current popup's element and records its left and right neighbours.
    /// </summary>
    public override void FindInputHandler(ref InputHandler[] currHandler) {

        List<IResourceBarElement> allElements = new List<IResourceBarElement>(ResourceBarManager.GetList());
        List<InputHandler> currentHandlerList = new List<InputHandler>(currHandler);

        int IndexOfCurrentPopup = -1;

        // Add all visible InputHandle of the ResourceBars to the inputhandler-list
        for (int i = 0; i < allElements.Count; i++) {
            // Only Active ResourceBars are valid for input
            if (allElements[i].IsActive()) {
                currentHandlerList.Add(allElements[i].GetInputHandler());

                // Get the ResourceBar-Element belonging to the current Popup so we know which ResourceBar element to highlight and which ones to toggle
                if (allElements[i].BelongsToCurrentPopup()) {
                    IndexOfCurrentPopup = i;

                    // Highlight the current ResourceBar Element
                    if (popup.GetDefaultInputHandler() != null) {
                        // Only highlights when the popup has a default input handler.
                        popup.GetComponent<PopupInputhandler>().HighlightInputHandler(allElements[i].GetInputHandler());
                    }
                }
            } else {
                // Inactive elements are removed so that indices, and the wrap-around below, refer
                // only to active elements. Stepping i back keeps the element that shifts into this
                // slot from being skipped.
                allElements.RemoveAt(i);
                i--;
            }
        }

        // Wraps at both ends. With 3 active elements, index 2 gives next 0 and previous 1, and
        // index 0 gives previous 2. With a single element, both neighbours are the element itself.
        if(IndexOfCurrentPopup >= 0) {
            int next =     IndexOfCurrentPopup == (allElements.Count - 1) ? 0 : IndexOfCurrentPopup + 1;
            int previous = IndexOfCurrentPopup == 0 ? allElements.Count - 1 : IndexOfCurrentPopup - 1;

            mNextElement     = allElements[next];
            mPreviousElement = allElements[previous];
        }

        // update the inputhandler-array
        currHandler = currentHandlerList.ToArray();
    }

    /// <summary>
    /// Left/right shoulder buttons or analog triggers switch to the neighbouring resource bar
    /// element, and Y triggers the popup's back action.
    /// </summary>
    public override void GamePadUpdate(GamePadDevice gamePad, Vector3 movement) {
        // if the popup can't react to inputs right now, return.
        if(popup != null && !popup.CanProcessInputs()) {
            return;
        }

        // A trigger counts as pressed only on the update where its axis first goes past
        // Config.AxisPressedRatio. The digital shoulder button counts on its own button-down.
        bool buttonPressed_Left =  gamePad.GetButtonDown(GamePadButton.kButtonLeftShoulderUpper)  || (!mLeftTriggerWasPressed  && Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderLeft))  > Config.AxisPressedRatio);
        bool buttonPressed_Right = gamePad.GetButtonDown(GamePadButton.kButtonRightShoulderUpper) || (!mRightTriggerWasPressed && Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderRight)) > Config.AxisPressedRatio);

        // Toggle the ResourceBar if needed
        if (buttonPressed_Left && mPreviousElement != null) {
            mPreviousElement.ActivateElement();

        }else if (buttonPressed_Right && mNextElement != null) {
            mNextElement.ActivateElement();
        }

        // If the back-button is pressed, we close the popup.
        if (gamePad.GetButtonDown(GamePadButton.kButtonY) && mTimeSinceLevelLoadAtStart - 0.1f > Time.timeSinceLevelLoad) {
            popup.OnBackButtonPressed();
        }

        // Stored after the checks above so the next update compares against this update's trigger
        // state.
        mLeftTriggerWasPressed = Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderLeft)) > Config.AxisPressedRatio;
        mRightTriggerWasPressed = Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderRight)) > Config.AxisPressedRatio;

        mTimeSinceLevelLoadAtStart += RealTimesystem.RealDeltaTime;
    }
}
