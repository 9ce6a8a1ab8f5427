/*
 * Base for objects dragged out of the shop. It maps mouse, touch and gamepad callbacks onto three
 * abstract steps, InputBegin, InputUpdate and InputEnd, which subclasses fill in. Each update
 * passes a screen position, and subclasses turn it into a world position with GetTargetPosition.
 * Init stores the shop item the subclass acts on.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Interact/InputHandler/PlaceableObjectInputHandler")]
public abstract class PlaceableObjectInputHandler : InputHandler
{
	protected bool mCanBeUsed;

	protected ShopItem mItem;

	protected abstract void InputBegin();

	protected abstract void InputEnd();

	protected abstract void InputUpdate(Vector3 screenPosition, Vector3? movement = null);

	/// <summary>
	/// Accepts a claim only while it holds no touch, mouse or controller input, so one drag is
	/// driven by a single source.
	/// </summary>
	public override bool WantsToClaim()
	{
		if (mClaimedTouches.Count > 0 || mClaimedMouseInputs.Count > 0 || mClaimedControllerInput.Count > 0)
		{
			return false;
		}
		return true;
	}

	protected override float GetInputValue(Vector3 screenPosition)
	{
		return 1f;
	}

	protected override void MouseBegin(int button)
	{
		InputBegin();
	}

	protected override void MouseEnded(int button)
	{
		InputEnd();
	}

	protected override void MouseUpdate(int button, Vector3 delta)
	{
		// Mouse updates ignore the delta and use the absolute pointer position.
		InputUpdate(Input.mousePosition);
	}

	protected override void TouchBegin(int fingerId)
	{
		InputBegin();
	}

	protected override void TouchEnded(int fingerId, Touch t)
	{
		InputEnd();
	}

	protected override void TouchUpdate(int fingerId, Vector3 movement, Touch touch)
	{
		// Touch coordinates are 2D, so z is set to 0 to match the mouse path.
		InputUpdate(new Vector3(touch.position.x, touch.position.y, 0f));
	}

	protected override void GamePadBegin(int index)
	{
		InputBegin();
	}

	protected override void GamePadUpdate(GamePadDevice gamePad, Vector3 movement)
	{
		base.GamePadUpdate(gamePad, movement);
		// A gamepad has no pointer, so the object's current screen point is offset by the stick
		// movement. For example, the object at (400, 300, z) with movement (5, -2, 0) gives a
		// target of (405, 298, z).
		Vector3 screenPosition = GetReferenceCamera().WorldToScreenPoint(base.transform.position);
		InputUpdate(screenPosition + movement, movement);
	}

	public virtual void Init(ShopItem item)
	{
		mItem = item;
	}

	public void PlaceAtPastureFront()
	{
		WorldConstraints worldConstraints = GlobalGameObjects.WorldConstraints;
		// Projects a world point 2 units past worldMin.y on the z axis, then centres it
		// horizontally and drops z so InputUpdate gets a plain screen position.
		Vector3 position = Camera.main.WorldToScreenPoint(new Vector3(0f, 0f, worldConstraints.worldMin.y + 2f));
		position.x = (float)Screen.width * 0.5f;
		position.z = 0f;
		InputUpdate(position);
	}

	public void PlaceInPastureCenter()
	{
		WorldConstraints worldConstraints = GlobalGameObjects.WorldConstraints;
		// Same as PlaceAtPastureFront, but at the middle of worldMin.y and worldMax.y. For
		// example, -10 and 30 give a world z of 10.
		Vector3 position = Camera.main.WorldToScreenPoint(new Vector3(0f, 0f, (worldConstraints.worldMin.y + worldConstraints.worldMax.y) * 0.5f));
		position.x = (float)Screen.width * 0.5f;
		position.z = 0f;
		InputUpdate(position);
	}

	public abstract Vector3 GetTargetPosition(Vector3 screenPosition);
}
