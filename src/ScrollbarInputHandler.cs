using UnityEngine;

/// <summary>
/// Lets a finger or the mouse drag the thumb of the Scrollbar on the same object. The thumb keeps
/// the point where it was grabbed; a press beside the thumb makes it jump there.
/// </summary>
public class ScrollbarInputHandler : IInputModule
{
	private Scrollbar mScrollbar;
	private BoxCollider mCollider;
	// Screen distance from the thumb's lower edge to where it was grabbed.
	private float mGrabOffset;

	protected override void Init()
	{
		base.Init();
		mScrollbar = GetComponent<Scrollbar>();
		mCollider = GetComponent<BoxCollider>();
		priority = (int)InputPriorities.kPriorityPopup;
	}

	public override bool TouchBegin(int fingerId)
	{
		Touch touch;
		if (Helper.GetTouchByFingerId(fingerId, out touch))
		{
			Grab(touch.position.y);
			return true;
		}
		return false;
	}

	public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
	{
		Drag(touch.position.y);
		return true;
	}

	public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
	{
		return true;
	}

	public override bool MouseBegin(int mouseBtn)
	{
		if (mouseBtn != (int)MouseButton.kButton0)
		{
			return false;
		}
		Grab(Input.mousePosition.y);
		return true;
	}

	public override bool MouseUpdate(int btnId, Vector3 movement)
	{
		if (btnId != (int)MouseButton.kButton0)
		{
			return false;
		}
		Drag(Input.mousePosition.y);
		return true;
	}

	public override bool MouseEnded(int mouseBtn, bool justCleanUp)
	{
		return mouseBtn == (int)MouseButton.kButton0;
	}

	private void Grab(float screenY)
	{
		float thumbBottom;
		float thumbTop;
		GetThumbScreenSpan(out thumbBottom, out thumbTop);

		if (screenY >= thumbBottom && screenY <= thumbTop)
		{
			mGrabOffset = screenY - thumbBottom;
		}
		else
		{
			// Beside the thumb: its middle jumps under the pointer.
			mGrabOffset = (thumbTop - thumbBottom) * 0.5f;
		}
		Drag(screenY);
	}

	private void Drag(float screenY)
	{
		float trackBottom = ToScreenY(mCollider.bounds.min);
		float trackTop = ToScreenY(mCollider.bounds.max);

		float thumbBottom;
		float thumbTop;
		GetThumbScreenSpan(out thumbBottom, out thumbTop);

		// The thumb's lower edge travels from the bottom of the track to its top minus the thumb.
		float range = (trackTop - trackBottom) - (thumbTop - thumbBottom);
		if (range <= Mathf.Epsilon)
		{
			return;
		}
		mScrollbar.SetValue((screenY - mGrabOffset - trackBottom) / range);
	}

	private void GetThumbScreenSpan(out float bottom, out float top)
	{
		Bounds thumb = mScrollbar.GetThumbColliderBounds();
		bottom = ToScreenY(thumb.min);
		top = ToScreenY(thumb.max);
	}

	private static float ToScreenY(Vector3 worldPosition)
	{
		return GlobalGameObjects.UICamera.WorldToScreenPoint(worldPosition).y;
	}
}
