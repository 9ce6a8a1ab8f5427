/*
 * Turns a consumable shop item into a temporary icon that follows the pointer on the UI camera's
 * plane and, on release, applies the item to whatever lies under it in the main camera's view.
 * CreateObject builds the object and calls Init, which records the item and caches the UI camera.
 * The base class then routes pointer input to InputBegin, InputUpdate and InputEnd, in that order.
 * InputEnd fires the used or aborted callback and then destroys the icon.
 */
using System;
using UnityEngine;

public class PlaceableConsumableInputHandler : PlaceableObjectInputHandler
{
	public delegate void OnConsumableUsed();

	public delegate void OnConsumableAborted();

	private SpriteRenderer mRenderer;

	private Camera mUiCamera;

	public OnConsumableUsed onConsumableUsed;

	public OnConsumableUsed onConsumableAborted;

	/// <summary>
	/// Returns null for a null item or one that is not a consumable. Without a screen position the
	/// new object stays at the world origin until input moves it.
	/// </summary>
	public static PlaceableConsumableInputHandler CreateObject(ShopItem item, Vector3? screenPosition = null)
	{
		if (item == null || item.itemType != ShopItem.ShopItemType.kTypeConsumableItem)
		{
			return null;
		}
		GameObject gameObject = new GameObject();
		gameObject.layer = LayerID.UI;
		SpriteRenderer spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = item.icon;
		gameObject.AddComponent<BoxCollider>();
		PlaceableConsumableInputHandler placeableConsumableInputHandler = gameObject.AddComponent<PlaceableConsumableInputHandler>();
		// Init has to run before GetTargetPosition, because it sets the UI camera that method
		// projects with.
		placeableConsumableInputHandler.Init(item);
		if (screenPosition.HasValue)
		{
			gameObject.transform.position = placeableConsumableInputHandler.GetTargetPosition(screenPosition.Value);
		}
		return placeableConsumableInputHandler;
	}

	public override void Init(ShopItem item)
	{
		base.Init(item);
		mUiCamera = GlobalGameObjects.UICamera;
	}

	protected override void InputBegin()
	{
		mRenderer = GetComponentInChildren<SpriteRenderer>();
		mRenderer.gameObject.layer = LayerID.UI;
		// Shrinks the icon to 30% and moves it to the same screen point on the UI camera, at depth
		// 0.5, taken from where the main camera shows it.
		base.transform.localScale = Constant.Vector3.one * 0.3f;
		Vector3 position = Camera.main.WorldToScreenPoint(base.transform.position);
		position.z = 0.5f;
		base.transform.position = mUiCamera.ScreenToWorldPoint(position);
	}

	protected override void InputUpdate(Vector3 screenPosition, Vector3? movement = null)
	{
		base.transform.position = GetTargetPosition(screenPosition);
	}

	protected override void InputEnd()
	{
		// Converts the icon's UI position back to a screen point so the main camera can cast a ray
		// through it into the world.
		Vector3 position = mUiCamera.WorldToScreenPoint(base.transform.position);
		Ray ray = Camera.main.ScreenPointToRay(position);
		// The ray reaches at most 100 units and only hits colliders on the two named layers.
		RaycastHit[] hits = Physics.RaycastAll(ray, 100f, LayerMask.GetMask("CollideWithSheep", "Items"));
		// Starting at zero means a handler whose value is zero or less is never chosen. On equal
		// values the earlier hit is kept.
		float highestPriority = 0f;
		InputHandler inputHandler = null;
		foreach (RaycastHit raycastHit in hits)
		{
			InputHandler hitHandler = raycastHit.collider.gameObject.GetComponent<InputHandler>();
			if (hitHandler != null)
			{
				float prioritizedInputValue = hitHandler.GetPrioritizedInputValue(position);
				if (prioritizedInputValue > highestPriority)
				{
					highestPriority = prioritizedInputValue;
					inputHandler = hitHandler;
				}
			}
		}
		if (inputHandler != null)
		{
			mItem.ActivateItem(inputHandler, false);
			if (onConsumableUsed != null)
			{
				onConsumableUsed();
			}
		}
		else if (onConsumableAborted != null)
		{
			onConsumableAborted();
		}
		// The icon is removed whether or not the item was used.
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public override Vector3 GetTargetPosition(Vector3 screenPosition)
	{
		// A fixed depth of 0.5 keeps the icon on one plane in front of the UI camera, whatever z
		// the caller passes.
		screenPosition.z = 0.5f;
		return mUiCamera.ScreenToWorldPoint(screenPosition);
	}
}
