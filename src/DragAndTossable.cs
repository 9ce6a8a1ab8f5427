using UnityEngine;

/// <summary>
/// An object that can be picked up and dragged over the pasture, then let go or thrown. A press
/// that does not move is a tap. The drag follows the finger in the plane of the object's depth
/// (or, for the gamepad cursor, at its height) and never below what lies under it; the speed of
/// the last moments of the drag becomes the throw. Derived classes react to grab, drag, toss,
/// release and tap.
/// </summary>
public abstract class DragAndTossable : InputHandler
{
	// Moving the press farther than this (inches) makes it a drag.
	private const float kDragThresholdInches = 0.1f;
	// Slower than this (world units per second) on letting go is a release, not a throw.
	private const float kMinTossSpeed = 1.5f;
	private const float kMaxTossSpeed = 12f;
	// How fast the measured drag speed follows the latest frame.
	private const float kVelocitySmoothing = 0.5f;

	protected Vector3 mInputStart;
	protected bool mDragging = false;

	private Vector3 mGrabOffset;
	private Vector3 mLastPosition;
	private Vector3 mVelocity;

	public override bool WantsToClaim()
	{
		return true;
	}

	/// <summary>
	/// Height at which the object rests over the obstacle's spot; the drag keeps it above.
	/// </summary>
	protected abstract float GetCollisionHeight(Vector3 obstacle);

	protected abstract void OnObjectGrabbed();
	protected abstract void OnObjectDragged();
	protected abstract void OnObjectTossed(Vector3 force);
	protected abstract void OnObjectReleased();
	protected abstract void OnObjectTapped();

	protected virtual bool InputBegin(Vector3 screenPos)
	{
		mInputStart = screenPos;
		mDragging = false;
		mVelocity = Constant.Vector3.zero;
		return false;
	}

	protected virtual bool InputUpdate(Vector3 delta, Vector3 screenPos, InputHandler.InputHeightMode heightMode)
	{
		mHeightMode = heightMode;
		if (!mDragging)
		{
			float threshold = Mathf.Max(Screen.dpi, 96f) * kDragThresholdInches;
			if ((screenPos - mInputStart).sqrMagnitude < threshold * threshold)
			{
				return false;
			}
			mDragging = true;
			Vector3 grabPoint;
			// The object keeps its distance to the finger, so it does not jump under it.
			mGrabOffset = GetDragPoint(screenPos, heightMode, out grabPoint) ? transform.position - grabPoint : Constant.Vector3.zero;
			mLastPosition = transform.position;
			OnObjectGrabbed();
		}

		Vector3 point;
		if (GetDragPoint(screenPos, heightMode, out point))
		{
			Vector3 target = point + mGrabOffset;
			WorldConstraints constraints = GlobalGameObjects.WorldConstraints;
			if (constraints != null)
			{
				target = constraints.ClampToBounds(target);
			}
			target.y = Mathf.Max(target.y, GetCollisionHeight(target));
			transform.position = target;
		}
		OnObjectDragged();

		if (Time.deltaTime > 0f)
		{
			Vector3 frameVelocity = (transform.position - mLastPosition) / Time.deltaTime;
			mVelocity = Vector3.Lerp(mVelocity, frameVelocity, kVelocitySmoothing);
		}
		mLastPosition = transform.position;
		ApplyCameraScrolling(screenPos, mInputStart);
		return true;
	}

	protected virtual bool InputEnd(Vector3 screenPos)
	{
		if (!mDragging)
		{
			OnObjectTapped();
			return false;
		}
		mDragging = false;
		if (mVelocity.magnitude >= kMinTossSpeed)
		{
			OnObjectTossed(Vector3.ClampMagnitude(mVelocity, kMaxTossSpeed));
		}
		else
		{
			OnObjectReleased();
		}
		return true;
	}

	/// <summary>
	/// Where the ray through the screen point meets the drag plane: at the object's height for
	/// kModeFixY, else at its depth.
	/// </summary>
	private bool GetDragPoint(Vector3 screenPos, InputHandler.InputHeightMode heightMode, out Vector3 point)
	{
		Ray ray = GetReferenceCamera().ScreenPointToRay(screenPos);
		bool fixY = heightMode == InputHeightMode.kModeFixY;
		float direction = fixY ? ray.direction.y : ray.direction.z;
		// A ray running along the plane never meets it.
		if (Mathf.Abs(direction) > 0.0001f)
		{
			float distance = fixY ? (transform.position.y - ray.origin.y) / direction : (transform.position.z - ray.origin.z) / direction;
			if (distance >= 0f)
			{
				point = ray.origin + ray.direction * distance;
				return true;
			}
		}
		point = transform.position;
		return false;
	}

	protected override void MouseBegin(int mouseBtn)
	{
		InputBegin(Input.mousePosition);
	}

	protected override void MouseUpdate(int btnId, Vector3 movement)
	{
		InputUpdate(movement, Input.mousePosition, InputHeightMode.kModeDynamic);
	}

	protected override void MouseEnded(int mouseBtn)
	{
		InputEnd(Input.mousePosition);
	}

	protected override void TouchBegin(int fingerId)
	{
		Touch touch;
		if (Helper.GetTouchByFingerId(fingerId, out touch))
		{
			InputBegin(new Vector3(touch.position.x, touch.position.y, 0f));
		}
	}

	protected override void TouchUpdate(int fingerId, Vector3 movement, Touch touch)
	{
		InputUpdate(movement, new Vector3(touch.position.x, touch.position.y, 0f), InputHeightMode.kModeDynamic);
	}

	protected override void TouchEnded(int fingerId, Touch t)
	{
		InputEnd(new Vector3(t.position.x, t.position.y, 0f));
	}

	protected override void GamePadBegin(int index)
	{
		InputBegin(GamePadController.GetGamePad(index).GetCursorScreenPosition());
	}

	/// <summary>
	/// The gamepad drags with A held, moving the object over the ground at its height.
	/// </summary>
	protected override void GamePadUpdate(GamePadDevice gamePad, Vector3 movement)
	{
		if (gamePad.GetButton(GamePadButton.kButtonA))
		{
			InputUpdate(movement, gamePad.GetCursorScreenPosition(), InputHeightMode.kModeFixY);
		}
		if (gamePad.GetButtonUp(GamePadButton.kButtonA))
		{
			InputEnd(gamePad.GetCursorScreenPosition());
			ReleaseControllerInput(gamePad.GetIndex());
		}
	}

	protected override void GamePadEnd(int index)
	{
		// A drag cut short (the pad let go) still ends with the object let go.
		if (mDragging)
		{
			InputEnd(GamePadController.GetGamePad(index).GetCursorScreenPosition());
		}
	}
}
