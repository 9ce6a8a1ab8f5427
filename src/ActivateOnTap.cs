/*
 * Turns touch, mouse and game pad input into tap notifications for a list of IActivatableOnTap
 * listeners. Each begin method stores the press time in mTimer and the start position in mDelta,
 * then offers the press to listeners. Each end method subtracts the end position, so mDelta
 * becomes the movement, and passes control to OnInputEnded, which decides whether the press counts
 * as a tap. The Hit methods skip the begin step and call OnInputEnded at once with a fresh timer.
 * Listeners are kept sorted ascending by priority, and every loop runs backwards, so the highest
 * priority is asked first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActivateOnTap : IInputModule 
{
    public enum ActivatedByInputMethod
    {
        kTouch,
        kMouse,
        kGamePad
    }

	/// <summary>
	/// Start time of the current press. OnInputEnded resets it to 0, so a second end event without
	/// a new begin measures from level load and fails the duration check once Config.TapDuration
	/// has passed in the level.
	/// </summary>
	private float mTimer = 0;
	private bool mIgnoresDeltaForOneInput = false;
	/// <summary>
	/// Holds the start position after a begin and start minus end after an end; OnInputEnded
	/// compares its squared length with 30 squared.
	/// </summary>
	private Vector3 mDelta = Constant.Vector3.zero;
	/// <summary>
	/// Sorted ascending by GetPriority on every registration; removal keeps the remaining order, so
	/// the list stays sorted.
	/// </summary>
	protected List<IActivatableOnTap> mActivatables = new List<IActivatableOnTap>();

	public void RegisterActivatable(IActivatableOnTap instance)
	{
		if(!mActivatables.Contains(instance))
		{
			mActivatables.Add(instance);
			SortActivatables();

			//if I try to activate something with higher priority, I need to remove and register again
			//following the mantra "if I have high priority I need to cry first"
			if(instance.GetPriority() > priority)
			{
				// Priority only ever rises here; unregistering never lowers it again.
				priority = instance.GetPriority();
				RemoveFromInputHandler();
				AddToInputHandler();
			}
		}
	}

	public void UnregisterActivatable(IActivatableOnTap instance)
	{
		mActivatables.Remove(instance);
	}

	/// <summary>
	/// Activates listeners without real input. The OR keeps the flag true once any listener has
	/// returned true, and later (lower priority) listeners are told so through the second argument.
	/// The combined result is discarded.
	/// </summary>
	public void InvokeActivation(Vector3 screenPos, ActivatedByInputMethod inputMethod)
	{
		bool activated = false;
		for (int i = mActivatables.Count-1; i >= 0; --i) 
		{ 
			IActivatableOnTap it = mActivatables[i];
			activated |= it.OnTapSuccess(screenPos, activated, inputMethod);
		}
	}

	void SortActivatables()
	{
		mActivatables.Sort(new ActivatableComparer());
	}

	#region Implemented IInputModule

	/// <summary>
	/// Fires a tap immediately: the timer is set to now so the elapsed time is zero, and isHitEvent
	/// limits delivery to listeners whose ReceiveHitEvents returns true. Unknown finger ids do
	/// nothing.
	/// </summary>
	public override void HitTouch(int fingerId)
	{
		Touch t;
		if(Helper.GetTouchByFingerId( fingerId, out t ))
		{
			mTimer = Time.timeSinceLevelLoad;
			OnInputEnded(t.position, false, ActivatedByInputMethod.kTouch, true);
		}
	}

	public override void HitControllerInput(int number)
	{
		GamePadDevice gamePad = GamePadController.GetGamePad(number);
		mTimer = Time.timeSinceLevelLoad;
		OnInputEnded(gamePad.GetCursorScreenPosition(), false, ActivatedByInputMethod.kGamePad, true);
	}

	public override void HitMouseInput(int buttonNumber)
	{
		mTimer = Time.timeSinceLevelLoad;
		OnInputEnded(Input.mousePosition, false, ActivatedByInputMethod.kMouse, true);
	}

	/// <summary>
	/// The first listener, highest priority first, that returns true from OnTapBegan claims the
	/// press; lower ones never see it.
	/// </summary>
	public override bool GamePadBegin(int index)
	{
		GamePadDevice gamePad = GamePadController.GetGamePad(index);
		mTimer = Time.timeSinceLevelLoad;
		mDelta = gamePad.GetCursorScreenPosition();

		for (int i = mActivatables.Count-1; i >= 0; --i) 
		{
			IActivatableOnTap it = mActivatables[i];
			if(it.OnTapBegan(gamePad.GetCursorScreenPosition(), ActivatedByInputMethod.kGamePad))
			{
				return true;
			}
		}

		return false;
	}

	public override bool MouseBegin(int mouseBtn)
	{
		mTimer = Time.timeSinceLevelLoad;
		mDelta = Input.mousePosition;

		for (int i = mActivatables.Count-1; i >= 0; --i) 
		{
			IActivatableOnTap it = mActivatables[i];
			if(it.OnTapBegan(Input.mousePosition, ActivatedByInputMethod.kMouse))
			{
				return true;
			}
		}

		return false;
	}

	public override bool TouchBegin(int fingerId)
	{
        Touch t;
        if (Helper.GetTouchByFingerId(fingerId, out t))
		{
            mTimer = Time.timeSinceLevelLoad;
            mDelta = t.position;

            for (int i = mActivatables.Count-1; i >= 0; --i)
			{
				IActivatableOnTap it = mActivatables[i];
                if (it.OnTapBegan(t.position, ActivatedByInputMethod.kTouch))
                {
					return true;
				}
			}
		}

		return false;
	}

	public override bool MouseEnded(int mouseBtn, bool justCleanUp)
	{
		// Example: start (100,200) and end (110,220) give (-10,-20), sqrMagnitude 500 < 900, so
		// the press is still inside the 30 unit limit.
		mDelta -= Input.mousePosition;
		return OnInputEnded(Input.mousePosition, justCleanUp, ActivatedByInputMethod.kMouse);
	}

	public override bool GamePadEnd(int index, bool justCleanUp)
	{
		GamePadDevice gamePad = GamePadController.GetGamePad(index);
        // When the cursor is over this object's InputHandler the end position is not subtracted,
        // so mDelta keeps the raw start position for the movement test.
        if (gamePad.GetCursorOver() != GetComponent<InputHandler>())
		    mDelta -= GamePadController.GetGamePad(index).GetCursorScreenPosition();
		return OnInputEnded(gamePad.GetCursorScreenPosition(), justCleanUp, ActivatedByInputMethod.kGamePad);
	}

	public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
	{
		// Touch positions are Vector2; the cast sets z to 0.
		mDelta -= (Vector3)t.position;
        return OnInputEnded(t.position, justCleanUp, ActivatedByInputMethod.kTouch);
	}

	/// <summary>
	/// A tap needs elapsed time &lt;= Config.TapDuration and either the one-shot ignore flag or
	/// movement under 30 units. justCleanUp is OR'ed with each listener's result, so once one
	/// returns true the rest are called in clean-up mode, and the final value goes back to the
	/// caller.
	/// </summary>
	bool OnInputEnded(Vector3 screenPosition, bool justCleanUp, ActivatedByInputMethod inputMethod, bool isHitEvent = false)
	{
		float MOVEMENT_LIMIT = 30.0f;

		if ((Time.timeSinceLevelLoad - mTimer) <= Config.TapDuration) 
		{
			if(mIgnoresDeltaForOneInput || (mDelta.sqrMagnitude < (MOVEMENT_LIMIT * MOVEMENT_LIMIT)))
			{
				//call simple
				for (int i = mActivatables.Count-1; i >= 0; --i) 
				{
					IActivatableOnTap it = mActivatables[i];
					if(!isHitEvent || it.ReceiveHitEvents())
						justCleanUp |= it.OnTapSuccess(screenPosition, justCleanUp, inputMethod);
				}
			}
		}

		// Runs whether or not a tap fired, so IgnoreMovementForNextInput covers exactly one end
		// event.
		mIgnoresDeltaForOneInput = false;
		mDelta = Constant.Vector3.zero;
		mTimer = 0; //prevents more updates=more clicks

		return justCleanUp;
	}

	public void IgnoreMovementForNextInput()
	{
		mIgnoresDeltaForOneInput = true;
	}

	#endregion
}

/// <summary>
/// Orders ascending by priority. List.Sort is unstable, so listeners with equal priority have no
/// fixed order.
/// </summary>
public class ActivatableComparer : IComparer<IActivatableOnTap>
{
	public int Compare(IActivatableOnTap x, IActivatableOnTap y)
	{
		if (x.GetPriority() == y.GetPriority()) 
		{
			return 0; 
		}
		
		return 1 * (x.GetPriority() < y.GetPriority() ? -1 : 1);
	}
}
