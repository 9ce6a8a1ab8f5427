/*
 * Lets a pointer drag the PopupHelpBoard two levels up by the world-space distance from the press
 * point, and turns quick horizontal swipes into page changes. Mouse and touch shut each other out:
 * whichever began first owns startPosition and currentPosition until its end clears its flag.
 * Times are read from Time.realtimeSinceStartup. Together with ContinueOnPause this lets swipes
 * keep working while the game is paused.
 */
using UnityEngine;

public class SwipeAreaModule : IInputModule
{
    private ModularInputHandler mInputHandler;
    private float time;
    private bool touchUpdate = false;
    private bool mouseUpdate = false;
    private Vector3 startPosition = Constant.Vector3.zero;
    private Vector3 currentPosition = Constant.Vector3.zero;

    protected override void Start()
    {
        base.Start();
        mInputHandler = GetComponent<ModularInputHandler>();
        // Priority 12000 is set on the shared ModularInputHandler in Start.
        mInputHandler.SetPriority(12000.0f);
    }

    public override bool WantsToClaim()
    {
        return true;
    }

    public override bool ContinueOnPause()
    {
        return true;
    }

    public override float GetInputValue(Vector3 screenPosition)
    {
        return 1.0f;
    }

    public override bool MouseBegin(int mouseBtn)
    {
        InputBegin();
        // Skipped while a touch drag is active, so a mouse event cannot move the start point of
        // that drag.
        if (!touchUpdate)
        {
            startPosition = Input.mousePosition;
            currentPosition = startPosition;
            mouseUpdate = true;
        }

        return base.MouseBegin(mouseBtn);
    }

    public override bool MouseUpdate(int btnId, Vector3 movement)
    {
        InputUpdate(movement);
        if (!touchUpdate)
        {
            currentPosition = Input.mousePosition;
        }

        return base.MouseUpdate(btnId, movement);
    }

    public override bool MouseEnded(int mouseBtn, bool justCleanUp)
    {
        InputEnd();
        mouseUpdate = false;
        return base.MouseEnded(mouseBtn, justCleanUp);
    }

    public override bool TouchBegin(int fingerId)
    {
        InputBegin();
        Touch t;
        if (!mouseUpdate && Helper.GetTouchByFingerId(fingerId, out t))
        {
            startPosition = t.position;
            currentPosition = startPosition;
            touchUpdate = true;
        }
        return base.TouchBegin(fingerId);
    }

    public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
    {      
        InputUpdate(movement);
        if (!mouseUpdate)
        {
            currentPosition = touch.position;
        }
        return base.TouchUpdate(fingerId, movement, touch);
    }

    public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
    {
        InputEnd();
        touchUpdate = false;
        return base.TouchEnded(fingerId, t, justCleanUp);
    }

    private void InputBegin()
    {
        time = Time.realtimeSinceStartup;
    }    

    private void InputUpdate(Vector3 movement)
    {
        // The board is shifted by the world-space vector from the press point to the last stored
        // pointer position, which is converted through the UI camera.
        transform.parent.parent.GetComponent<PopupHelpBoard>().UpdatePosition(GlobalGameObjects.UICamera.ScreenToWorldPoint(currentPosition) - GlobalGameObjects.UICamera.ScreenToWorldPoint(startPosition));
    }

    private void InputEnd()
    {
        // Positive when the pointer moved left; e.g. from x 400 to 300 within 0.3 s, the distance
        // is 100, which passes the 50 px and 0.75 s limits and calls ArrowRight.
        float distance = startPosition.x-currentPosition.x;
        float time1 = Time.realtimeSinceStartup-time;
        if (time1 < 0.75f && Mathf.Abs(distance) > 50)
        {
            if (distance > 0)
            {
                transform.parent.parent.GetComponent<PopupHelpBoard>().ArrowRight();
            }
            else
            {
                transform.parent.parent.GetComponent<PopupHelpBoard>().ArrowLeft();
            }
        }
        else if(Mathf.Abs(distance) > 0)
        {
            transform.parent.parent.GetComponent<PopupHelpBoard>().ResetPosition();
        }
    }
}
