/*
 * Gives each registered requester a highlight cursor. Each frame in the Game state it finds the
 * closest eligible input handler for every requester and puts that cursor's four corner sprites
 * around it. Requester i drives cursor i. Cursors are created only when needed and are never
 * destroyed, so there can be more cursors than requesters. The search runs either in screen space,
 * inside a density-scaled pixel radius, or in world space, inside two units. A candidate qualifies
 * only when one of its Highlightable children shares a bit with the request mask. The latest pick
 * is stored for each requester and can be queried.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ObjectHighlightHandler : MonoBehaviour
{
	private List<IHighlightRequester>	mHighlightRequesters;
	private List<GameObject>			mHighlightCursors;
	private bool						mIsInitialized = false;
	private Camera						mUiCamera;

	/// <summary>
	/// Holds the last chosen handler for each requester, or null when nothing was in range.
	/// </summary>
	private Dictionary<IHighlightRequester, InputHandler> mHighlightedObjects;

	public float maxDistanceToObject
	{
		get
		{
			// Example: a densityScale of 2 gives a 500-pixel radius.
			return ScreenData.densityScale * 250.0f;
		}
	}

	public void AddHighlightRequester(IHighlightRequester hr)
	{
		// Init is lazy, so requesters can register before Start has run.
		Init();
		if (mHighlightRequesters.Contains(hr))
			return;
		
		mHighlightRequesters.Add(hr);
		// A cursor is created only when requesters outnumber cursors, so cursors left over from
		// removed requesters are reused.
		if (mHighlightRequesters.Count > mHighlightCursors.Count) {
			mHighlightCursors.Add(CreateHighlightCursor());
		}

		// The Contains check above keeps this Add from throwing on a duplicate key.
		mHighlightedObjects.Add(hr, null);
	}

	public void RemoveHighlightRequester(IHighlightRequester hr)
	{
		Init();
		if (mHighlightRequesters.Remove(hr))
		{
			// Removing a requester shifts the indices, so every cursor is hidden and Update turns
			// back on the ones still in use.
			for (int i = 0 ; i < mHighlightCursors.Count ; i++)
				mHighlightCursors[i].SetActive(false);
		}
		mHighlightedObjects.Remove(hr);
	}

	void Start()
	{
		Init();
	}

	void Init()
	{
		if (!mIsInitialized)
		{
			mIsInitialized = true;
			mUiCamera = GlobalGameObjects.UICamera;

			mHighlightRequesters = new List<IHighlightRequester>();
			mHighlightCursors = new List<GameObject>();
			mHighlightedObjects = new Dictionary<IHighlightRequester, InputHandler>();
		}
	}

	void Update()
	{
		if (mHighlightRequesters.Count == 0 || (GlobalGameObjects.StateHandler != null && GlobalGameObjects.StateHandler.GetState() != StateHandler.State.Game))
			return;

		for (int i = 0 ; i < mHighlightRequesters.Count ; i ++)
		{
			// A dead requester is dropped and the cursors from i onward are hidden because the
			// indices shift; stepping i back keeps the next requester, now at i, from being
			// skipped.
			if (mHighlightRequesters[i].IsNull())
			{
				IHighlightRequester deadRequester = mHighlightRequesters[i];
				mHighlightRequesters.RemoveAt(i);
				mHighlightedObjects.Remove(deadRequester);
				for (int c = i ; c < mHighlightCursors.Count ; c++)
					mHighlightCursors[c].SetActive(false);
				i--;
				continue;
			}

			HighlightProperties hp = mHighlightRequesters[i].GetHighlightProperties();
			InputHandler closestInputHandler = null;

			if (hp.useScreenSpace)
			{
				closestInputHandler = FindClosestInputHandlerScreenSpace(GlobalGameObjects.InputMaster.CurrentlyActiveInputHandlers, hp);
			}
			else
			{
				closestInputHandler = FindClosestInputHandlerWorldSpace(GlobalGameObjects.InputMaster.CurrentlyActiveInputHandlers, hp);
			}


			// The indexer throws for a requester that did not come through AddHighlightRequester,
			// which seeds a null entry.
			InputHandler previousCandidate = mHighlightedObjects[mHighlightRequesters[i]];
			mHighlightedObjects[mHighlightRequesters[i]] = closestInputHandler;

			CursorInputHandler cih = mHighlightRequesters[i] as CursorInputHandler;
			// Gamepad hints refresh only when the pick changes, not on every frame.
			if (cih != null && previousCandidate != closestInputHandler)
				cih.GetGamePad().UpdateGamePadHints();

			if (closestInputHandler == null)
			{
				mHighlightCursors[i].SetActive(false);
				continue;
			}
			
			mHighlightCursors[i].SetActive(true);

			SetCursorPositions(closestInputHandler, i);
		}
	}

	InputHandler FindClosestInputHandlerScreenSpace(List<InputHandler> currentlyActiveInputHandlers, HighlightProperties properties)
	{
		float closestInputHandlerDistance = float.MaxValue;
		InputHandler closestInputHandler = null;
		float maxDistance = this.maxDistanceToObject;

		Camera uiCamera = mUiCamera;
		Camera worldCamera = Camera.main;

		int uiLayer = LayerID.UI;

		for (int j = 0; j < currentlyActiveInputHandlers.Count; j++)
		{
			InputHandler inputHandler = currentlyActiveInputHandlers[j];

			if (inputHandler == null)
				continue;
			if (!inputHandler.isActiveAndEnabled)
				continue;

			// Reject highlight requester's gameObject
			if (properties.highlightRequester == inputHandler.gameObject)
				continue;

			Camera currentCamera = inputHandler.gameObject.layer == uiLayer ? uiCamera : worldCamera;

			// Check if candidates screen position is in range
			Vector3 delta = properties.position - currentCamera.WorldToScreenPoint(inputHandler.transform.position + inputHandler.averageColliderCenter);
			// Squared distances are compared against the squared radius, which avoids a square
			// root: a radius of 250 gives 62500.
			float distance = delta.sqrMagnitude;
			if (distance > maxDistance * maxDistance)
				continue;

			// Check if its closer than current candidate
			if (distance >= closestInputHandlerDistance)
				continue;

			// Check if candidate has a Highlightable that should be highlighted
			if(!ColliderIsValidForRequest(inputHandler, properties))
				continue;

			// At last check if input handler is enabled
			if(!inputHandler.enabled)
				continue;

			// Found new closest handler
			closestInputHandler = inputHandler;
			closestInputHandlerDistance = distance;
		}

		return closestInputHandler;
	}

	InputHandler FindClosestInputHandlerWorldSpace(List<InputHandler> currentlyActiveInputHandlers, HighlightProperties properties)
	{
		float smallestDistance = float.MaxValue;
		InputHandler closestInputHandler = null;
		// This is measured in world units and compared squared, so the limit is 4.
		const float maxDistance = 2.0f;

		for (int j = 0; j < currentlyActiveInputHandlers.Count; j++)
		{
			InputHandler inputHandler = currentlyActiveInputHandlers[j];

			if (inputHandler == null || !inputHandler.WantsToClaim())
				continue;

			// Reject highlight requester's gameObject
			if (properties.highlightRequester == inputHandler.gameObject)
				continue;

			float distance = (properties.position - inputHandler.transform.position).sqrMagnitude;
			if (distance > maxDistance * maxDistance)
				continue;

			if (distance >= smallestDistance)
				continue;

			if (!ColliderIsValidForRequest(inputHandler, properties))
				continue;

			closestInputHandler = inputHandler;
			smallestDistance = distance;
		}

		return closestInputHandler;
	}

	bool ColliderIsValidForRequest(InputHandler handler, HighlightProperties properties) 
	{
		 // Check if candidate has a Highlightable child that should be highlighted
		var highlightables = handler.GetComponentsInChildren<MonoBehaviour>().Where(x => x is Highlightable).Select (x => x as Highlightable).ToArray();
		foreach (Highlightable h in highlightables) 
		{
			if ((h.GetHighlightMask() & properties.bitmask) > 0)
			{
				return true;
			}
		}

		return false;
	}

	void SetCursorPositions(InputHandler closestInputHandler, int cursorIndex)
	{
		Color color 		  = Constant.Color.white;
		// The corner sprites take positions 0, 3, 2, 1 in that order, and the prefab needs at
		// least four SpriteRenderers.
		Vector3[] position 	  = Helper.CalculateCursorWorldPositionForInputHandler(closestInputHandler, mUiCamera);
		SpriteRenderer[] cornerSprites = mHighlightCursors[cursorIndex].GetComponentsInChildren<SpriteRenderer>();

		cornerSprites[0].transform.position = position[0];
		cornerSprites[0].color = color; 

		cornerSprites[1].transform.position = position[3];
		cornerSprites[1].color = color ;

		cornerSprites[2].transform.position = position[2];
		cornerSprites[2].color = color; 

		cornerSprites[3].transform.position = position[1];
		cornerSprites[3].color = color;
	}

	GameObject CreateHighlightCursor()
	{
		// Each cursor gets its own container parented to the UI camera, so it moves with that
		// camera.
		GameObject container = new GameObject("Highlighting");
		container.transform.parent = mUiCamera.transform;
		container.transform.localPosition = Constant.Vector3.zero;

		GameObject cursorPrefab = AssetBundleManager.instance.GetAssetFromBundle<GameObject>("prefabs", "HighlightCursor");
		GameObject go = (GameObject)Instantiate(cursorPrefab, Constant.Vector3.zero, Constant.Quaternion.identity);
		go.transform.parent = container.transform;
		go.transform.localPosition = Constant.Vector3.zero;
		// The name suffix is the number of requesters at the moment the cursor is created.
		go.transform.name = "HighlightingCursor_" + mHighlightRequesters.Count.ToString();
		
		return go;
	}

	public InputHandler GetHighlightedObject(IHighlightRequester requester)
	{
		// An unknown requester gets null here instead of an exception.
		if (mHighlightedObjects.Keys.Contains(requester))
			return mHighlightedObjects[requester];

		return null;
	}
}
