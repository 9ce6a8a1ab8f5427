/*
 * Lets a button sit inside a scroll area. A mouse press or touch that starts on it is passed to
 * the referenced ScrollAreaModule, which claims it, and the claim is released when the press ends.
 * Without a scroll area assigned, every callback just returns false.
 */
using UnityEngine;

public class ScrollableButton : IInputModule
{
    public ScrollAreaModule scrollArea;

    protected override void Init ()
    {
        base.Init();
        // Raises priority to at least 350 while keeping any higher value set by base.Init.
        priority = Mathf.Max(priority, 350);
    }

    public override bool WantsToClaim()
    {
        return true;
    }

    public override bool MouseBegin(int mouseBtn)
    {
        if (scrollArea != null)
        {
            // A press outside the area's visible screen rectangle returns true without being
            // handed to the area.
            if (!scrollArea.IsValidInputPosition(Input.mousePosition))
            {
                return true;
            }

            scrollArea.ClaimMouse(mouseBtn);
        }

        return false;
    }

    public override bool MouseEnded(int mouseBtn, bool justCleanUp)
    {
        if (scrollArea != null)
        {
            scrollArea.ReleaseMouse(mouseBtn);
        }

        return false;
    }

    public override bool TouchBegin(int fingerId)
    {
        Touch touch;
        if (scrollArea != null && Helper.GetTouchByFingerId(fingerId, out touch))
        {
            if (!scrollArea.IsValidInputPosition(touch.position))
            {
                return true;
            }

            scrollArea.ClaimTouch(touch);
        }

        return false;
    }

    public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
    {
        if (scrollArea != null)
        {
            scrollArea.ReleaseTouch(fingerId);
        }

        return false;
    }
}
