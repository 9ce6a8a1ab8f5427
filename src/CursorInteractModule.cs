/*
 * Hangs an item icon on a cursor object and, when triggered, runs a callback on whatever object
 * the highlight handler reports under that cursor. Create builds the icon GameObject under the
 * cursor, fits the sprite into a small box, and adds an overlay when a shop item has one. For shop
 * items it also appends a step that detaches and destroys the module after use. When nothing is
 * highlighted, OnTriggered instead starts a coroutine on InputMaster that fades and grows a copy
 * of the icon. GetHighlightBitmask forwards the shop item's mask.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

public class CursorInteractModule : MonoBehaviour {
	/// <summary>
	/// OnTriggered passes only the handler, so isForFree stays false on that path.
	/// </summary>
	public delegate void InteractCallback(InputHandler ih, bool isForFree = false);
	public InteractCallback interactCallback;
	protected SpriteRenderer mSpriteRenderer;
	protected SpriteRenderer mOverlaySpriteRenderer;
	protected GameObject mIconCarrier;
	protected CursorInputHandler mCursorInputHandler;
	protected ShopItem mShopItem;
	public delegate void AbortCallback();
	public AbortCallback abortCallback;
	
	public CursorInteractModule()
	{
		
	}
	
	public void OnTriggered()
	{
		// Without a callback, triggering does nothing at all, including no failure animation.
		if (interactCallback != null)
		{
			InputHandler desiredIH = GlobalGameObjects.ObjectHighlightHandler.GetHighlightedObject(mCursorInputHandler);
			if (desiredIH != null)
			{
				interactCallback(desiredIH);
			}
			else
			{
				// The coroutine runs on InputMaster, so its lifetime follows that object rather
				// than this component, which a shop item's callback may destroy.
				GlobalGameObjects.InputMaster.StartCoroutine(ItemNotUsed(mIconCarrier));
			}
		}
	}

	IEnumerator ItemNotUsed(GameObject animatee)
	{
		GameObject copy = (GameObject)Instantiate(animatee);
		// The copy loses its module so the animated clone carries no interaction logic.
		Destroy(copy.GetComponent<CursorInteractModule>());
		float timer = 0.0f;
		float duration = 0.5f;
		
		SpriteRenderer[] spriteRenderers = copy.GetComponentsInChildren<SpriteRenderer>();
		Color destinationColor = Constant.Color.red;
		destinationColor.a = 0.0f;
		copy.transform.parent = GlobalGameObjects.UICamera.transform;
		copy.transform.position = animatee.transform.position - Constant.Vector3.forward; // Global transform
		// Parent scales are multiplied in so the copy, reparented under the UI camera, starts at
		// the original's apparent size; e.g. local scale 0.05 under a cursor scaled 2 gives 0.1.
		Vector3 origScale = copy.transform.localScale;
		Transform animateeParent = animatee.transform.parent;
		while (animateeParent != null)
		{
			origScale.x *= animateeParent.localScale.x;
			origScale.y *= animateeParent.localScale.y;
			origScale.z *= animateeParent.localScale.z;
			animateeParent = animateeParent.parent;
		}
		Color overlayOrigColor = Constant.Color.black;
		if (mOverlaySpriteRenderer != null)
		{
			overlayOrigColor = mOverlaySpriteRenderer.color;	
		}

		// The copy's overlay is its child "overlayCarrier" (GetComponentInChildren would find the icon's own renderer).
		Transform overlayCopy = copy.transform.Find("overlayCarrier");
		SpriteRenderer overlaySpriteRenderer = overlayCopy != null ? overlayCopy.GetComponent<SpriteRenderer>() : null;

		while (timer < duration)
		{
			// Colour goes from white to transparent red over 0.5 s; at timer 0.25 it is (1, 0.5,
			// 0.5, 0.5).
			Color newColor = Color.Lerp(Constant.Color.white, destinationColor, timer / duration);
			if (spriteRenderers != null)
			{
				foreach (SpriteRenderer s in spriteRenderers)
				{
					s.color = newColor;
				}
			}

			if (overlaySpriteRenderer != null)
			{
				// The loop above also tints the overlay, so this overwrites it to fade from the
				// overlay's own colour instead of white.
				overlaySpriteRenderer.color = Color.Lerp(overlayOrigColor, destinationColor, timer / duration);
			}


			// Scale grows linearly from 1x to 3x; at timer 0.25 it is 2x.
			copy.transform.localScale = origScale + (origScale * (timer/duration) * 2.0f);
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		Destroy(copy);
		yield return null;
	}
	
	public static CursorInteractModule Create(Sprite sprite, InteractCallback onExecution, CursorInputHandler cursorInputHandler, ShopItem item = null, AbortCallback ac = null)
	{
		GameObject go = new GameObject("interact_module_icon_carrier");
		CursorInteractModule cim = go.AddComponent<CursorInteractModule>();
		cim.mCursorInputHandler = cursorInputHandler;
		
		cim.mIconCarrier = go;
		cim.mIconCarrier.transform.parent = cursorInputHandler.GetCursorGameObject().transform;
		cim.mSpriteRenderer = cim.mIconCarrier.AddComponent<SpriteRenderer>();
		cim.mSpriteRenderer.sprite = sprite;
		cim.mIconCarrier.transform.localScale = Constant.Vector3.one;
		cim.mIconCarrier.layer = LayerID.UI;
		cim.abortCallback = ac;
		
		// The sprite is fitted inside a 0.2 by 0.2 box keeping its aspect; bounds 1 by 0.5 give
		// scaleX 0.2 and scaleY 0.4, so factor 0.2 and a 0.2 by 0.1 icon.
		Vector2 overlaySize = new Vector2(0.2f, 0.2f);
		float scaleX = overlaySize.x / cim.mSpriteRenderer.bounds.size.x;
		float scaleY = overlaySize.y / cim.mSpriteRenderer.bounds.size.y;
		float scaleFactor = Mathf.Min(scaleX, scaleY);
		
		cim.mIconCarrier.transform.localPosition = new Vector3(2.5f, 2.5f, 0.0f);
		cim.mIconCarrier.transform.localScale = new Vector3(scaleFactor, scaleFactor, 1.0f);
		
		cim.mShopItem = item;
		if (item != null && item.hasOverlay)
		{
			GameObject overlay = new GameObject("overlayCarrier");
			overlay.transform.parent = cim.mIconCarrier.transform;
			// A 1/10000 offset along negative z keeps the overlay apart from the icon at nearly
			// the same depth.
			overlay.transform.localPosition = -Constant.Vector3.forward / 10000;
			overlay.transform.localScale = Constant.Vector3.one;
			overlay.layer = cim.mIconCarrier.layer;
			cim.mOverlaySpriteRenderer = overlay.AddComponent<SpriteRenderer>();
			cim.mOverlaySpriteRenderer.sprite = item.overlayImage;
			cim.mOverlaySpriteRenderer.color = item.overlayColor;
		}
		
		if (item != null)
		{
			// Appended after the given callback, so it runs last: it clears the cursor's module
			// and destroys this component, not the icon GameObject.
			onExecution += delegate(InputHandler ih, bool isForFree)
			{
				cim.mCursorInputHandler.SetInteractModule(null);
				GameObject.Destroy(cim);
			};
		}

		cim.interactCallback = onExecution;

		return cim;
	}
	
	public Int32 GetHighlightBitmask()
	{
		// Without a shop item the mask is 0.
		if (mShopItem == null)
		{
			return 0;
		}
		return mShopItem.GetHighlightBitMask();
	}
}
