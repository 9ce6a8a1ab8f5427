/*
 * Drives a gamepad cursor that works as an input handler. Init binds it to one GamePadDevice,
 * parents it under a container shared by all cursors on the UI camera, spawns the cursor prefab,
 * starts the pulse and wobble coroutines and hides it. Each frame GamePadUpdate stores the stick
 * movement, and LateUpdate adds that to the screen position, snaps it to the hovered or claiming
 * handler, then places the display and its arrow sprites. While a CursorInteractModule is
 * attached, the A, X and back buttons go to it, and replacing it aborts and destroys the old one.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Interact/InputHandler/CursorInputHandler")]
public class CursorInputHandler : InputHandler, IBackButtonReceiver, INullableUnityObject, IHighlightRequester
{
	protected bool mIsVisible = true;

	const float DEFAULT_DISTANCE = 1f;

	protected GamePadDevice mGamePad;
	Vector2 mCursorDirection;
	Vector2 mScreenPosition;
	GameObject mCursorDisplay;
	float mCurrentCursorAlpha;
	Camera mUiCamera;
	protected CursorInteractModule mCursorInteractModule;
	/// <summary>
	/// Static, so every cursor shares the one container that the first Init call creates under the
	/// UI camera.
	/// </summary>
	static GameObject CursorParent;

	float mHighlightedTime;
	float mCursorArrowOffset;

	InputHandler _claimedBy;
	public InputHandler ClaimedBy
	{
		get
		{
			return _claimedBy;
		}
		// Setting a claimant also shows or hides the attached module: it stays active only when
		// unclaimed or claimed by this cursor, so another handler's claim hides it without
		// destroying it.
		set
		{
			_claimedBy = value;
			SetInteractModuleActive(value == null || value == this);
		}
	}

	protected override void OnDestroy()
	{
		if (mGamePad != null)
		{
			mGamePad.becomeActiveCallback -= OnGamePadBecameActive;
			mGamePad.becomeInactiveCallback -= OnGamePadBecameInactive;
		}
		// Unregistering from the global handlers is skipped once the application has quit or while
		// a scene is loading.
		if (!Config.applicationHasQuit && !SceneManager.isLoadingScene)
		{
			if (GlobalGameObjects.InputMaster != null)
			{
				GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(this);
			}
			var objectHighlightHandler = GlobalGameObjects.ObjectHighlightHandler;
			if (objectHighlightHandler != null)
			{
				objectHighlightHandler.RemoveHighlightRequester(this);
			}
			if (GlobalGameObjects.StateHandler != null)
			{
				GlobalGameObjects.StateHandler.OnStateChanged -= OnGameStateChanged;
			}
		}
	}

	public override bool WantsToClaim()
	{
		return true;
	}

	public GameObject GetCursorGameObject()
	{
		return mCursorDisplay;
	}

	public GamePadDevice GetGamePad()
	{
		return mGamePad;
	}

    /// <summary>
    /// Releases inputs, hides the display and stops highlight requests, and drops any module, which
    /// runs its abort callback and destroys it.
    /// </summary>
    protected void OnGamePadBecameInactive()
    {
        ReleaseAllInputs(false);
        mCursorDisplay.SetActive(false);
		GlobalGameObjects.ObjectHighlightHandler.RemoveHighlightRequester(this);
        if (mCursorInteractModule != null)
        {
			SetInteractModule(null);
		}
	}

	protected void OnGamePadBecameActive()
	{
		ClaimControllerInput(mGamePad.GetIndex());
		mCursorDisplay.SetActive(true);
		GlobalGameObjects.ObjectHighlightHandler.AddHighlightRequester(this);
	}

	public void Init(GamePadDevice gamePad)
	{
		mUiCamera = GlobalGameObjects.UICamera;
		mGamePad = gamePad;
		gamePad.becomeActiveCallback += OnGamePadBecameActive;
		gamePad.becomeInactiveCallback += OnGamePadBecameInactive;

        // Starts at the screen centre, for example (960, 540) on a 1920x1080 screen.
        mScreenPosition = new Vector2(Screen.width / 2f, Screen.height / 2f);

		if (CursorParent == null)
		{
			CursorParent = new GameObject("GamePad_Cursors");
			CursorParent.transform.parent = mUiCamera.transform;
		}
		transform.parent = CursorParent.transform;
		// Uses a 1-based, two-digit index, so pad index 0 gives "Cursor_01".
		name = string.Format("Cursor_{0:00}", mGamePad.GetIndex() + 1);

		var cursorPrefab = AssetBundleManager.instance.GetAssetFromBundle<GameObject>("prefabs", "GamepadCursor");
		var cursorDisplay = (GameObject)Instantiate(cursorPrefab, Constant.Vector3.zero, Constant.Quaternion.identity);
		cursorDisplay.transform.parent = transform;
		cursorDisplay.transform.localPosition = Constant.Vector3.zero;

		mCursorDisplay = cursorDisplay;

		StartCoroutine(UpdateCursorAnimation());
		StartCoroutine(Wobble(cursorDisplay.GetComponentsInChildren<SpriteRenderer>(true)));
        
		// The hide below is instant and does take effect, because mIsVisible starts true and
		// SetIsVisible ignores calls that don't change it.
		GlobalGameObjects.StateHandler.OnStateChanged += OnGameStateChanged;
		
		//start hidden
		SetIsVisible(false, true);
	}

	public override Camera GetReferenceCamera()
	{
		return GlobalGameObjects.UICamera;
	}

	protected virtual IEnumerator UpdateCursorAnimation()
	{
		while (true)
		{
			if (mCursorInteractModule != null)
			{
				var highlightedInput = GlobalGameObjects.ObjectHighlightHandler.GetHighlightedObject(this);
				if (highlightedInput != null)
				{
					mHighlightedTime += Time.deltaTime;

					const float pulsesPerSecond = 2f;
					const float distance = 0.5f;

					// Offset swings between 0 and 1 while something is highlighted, for example at
					// 0.25 s: 0.5 + sin(0.5π) * 0.5 = 1.
					mCursorArrowOffset = distance + Mathf.Sin(mHighlightedTime * pulsesPerSecond * Mathf.PI) * distance;
				}
				else
				{
					mCursorArrowOffset = 0f;
					mHighlightedTime = 0f;
				}
			}

			yield return new WaitForEndOfFrame();
    	}
	}

	protected override void GamePadEnd(int index)
	{
		base.GamePadEnd(index);
		GlobalGameObjects.ObjectHighlightHandler.RemoveHighlightRequester(this);
	}

	protected override void GamePadUpdate(GamePadDevice gamePad, Vector3 movement)
	{
		base.GamePadUpdate(gamePad, movement);

		mCursorDirection = movement;

		// A triggers the module only while this pad is claimed.
		if (mCursorInteractModule != null && gamePad.IsClaimed() && mGamePad.GetButtonDown(GamePadButton.kButtonA))
		{
			mCursorInteractModule.OnTriggered();
		}
		if(gamePad.GetButtonDown(GamePadButton.kButtonX))
		{
			if(mCursorInteractModule != null)
			{
				OnBackButtonPressed();
				// After X acts as back, the shop HUD's gamepad handler is told to ignore input for
				// the rest of the frame.
				GlobalGameObjects.ShopHud.GetGamePadInputHandler().IgnoreInputForTheRestOfTheFrame();
			}
		}
	}

	protected override void UpdateTouches()
	{
		//cursor keeps its own screen position
	}

	protected override void UpdateMouse()
	{
		//cursor keeps its own screen position
	}

	protected override void LateUpdate()
	{
		if (mGamePad != null && mGamePad.IsActive())
		{
			// Reclaims its own pad whenever it is active but unclaimed.
			if (!mGamePad.IsClaimed())
			{
				ClaimControllerInput(mGamePad.GetIndex());
			}

			mScreenPosition += mCursorDirection;
			// Keeps the position within 0..Screen.width and 0..Screen.height.
			mScreenPosition = Extensions.Clamp(mScreenPosition, 0, Screen.width, 0, Screen.height);

            var cursorOver = mGamePad.GetCursorOver();
            if (cursorOver == null)
            {
                // With nothing under the pad, a handler other than this cursor that has claimed it
                // becomes the snap target.
                cursorOver = ClaimedBy == this ? null : ClaimedBy;
            }

			if (cursorOver != null)
			{
				// Snaps to the target's screen-projected position plus its averageColliderCenter,
				// replacing any stick movement this frame.
				mScreenPosition = cursorOver.GetReferenceCamera().WorldToScreenPoint(cursorOver.transform.position + cursorOver.averageColliderCenter);
			}

			SetScreenPosition(mScreenPosition);
			// Movement is cleared so each stored stick value moves the cursor only once.
			mCursorDirection = Constant.Vector2.zero;
		}

		UpdateCursorPosition();
	}

	public void SetScreenPosition(Vector2 screenPos, bool instant = false)
	{
		mScreenPosition = screenPos;
		if (mCursorDisplay != null)
		{
			// Projects at depth 0.1 in front of the UI camera, then keeps the result within screen
			// bounds.
			mCursorDisplay.transform.position = ClampInScreenBounds(GetReferenceCamera().ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0.1f)));

			// With instant set, arrows jump to their corner offsets instead of easing there, and
			// only if at least four sprite renderers exist.
			if (instant)
			{
				var cursorArrows = mCursorDisplay.GetComponentsInChildren<SpriteRenderer>();
				Vector3 loc1 = new Vector3(1f + mCursorArrowOffset, 1f + mCursorArrowOffset, 0.005f);
				Vector3 loc2 = new Vector3(-1f - mCursorArrowOffset, -1f - mCursorArrowOffset, 0.005f);
				Vector3 loc3 = new Vector3(1f + mCursorArrowOffset, -1f - mCursorArrowOffset, 0.005f);
				Vector3 loc4 = new Vector3(-1f - mCursorArrowOffset, 1f + mCursorArrowOffset, 0.005f);

				if (cursorArrows.Length > 3)
				{
					cursorArrows[0].transform.localPosition = loc1;
					cursorArrows[1].transform.localPosition = loc2;
					cursorArrows[2].transform.localPosition = loc3;
					cursorArrows[3].transform.localPosition = loc4;
				}
			}
		}
	}

	public Vector2 GetScreenPosition()
	{
		return mScreenPosition;
	}

	public void SetIsVisible(bool visible, bool instant = false)
	{
		if (visible == mIsVisible)
			return;
		mIsVisible = visible;

		// Stopped by name because the fade is started by name, so a reversed fade cancels the one
		// running.
		StopCoroutine("FadeCursor");
		if (instant)
		{
			var cursorArrows = mCursorDisplay.GetComponentsInChildren<SpriteRenderer>();
			Color clr = Constant.Color.white;
			clr.a = mIsVisible ? 1f : 0f;
			// Recording the alpha lets a later fade start from this value.
			mCurrentCursorAlpha = clr.a;
			foreach (SpriteRenderer cursorArrow in cursorArrows)
			{
				cursorArrow.color = clr;
			}
		}
		else
		{
			StartCoroutine("FadeCursor");
		}
	}

	public void SetInteractModule(CursorInteractModule cim)
	{
		// The back-button receiver is removed first and added again only for a non-null module, so
		// this path registers it at most once.
		GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(this);

		var oldCim = mCursorInteractModule;
		mCursorInteractModule = cim;

        // The pad is flagged occupied exactly while a module is attached.
        mGamePad.SetIsOccupied(mCursorInteractModule != null);

        if (oldCim != null)
        {
	        if (oldCim.abortCallback != null)
	        {
		        oldCim.abortCallback();
	        }

			Destroy(oldCim.gameObject);
		}

		if (mCursorInteractModule != null)
		{
			GlobalGameObjects.InputMaster.AddBackButtonReceiver(this);
		}
	}

	void SetInteractModuleActive(bool value)
	{
		if (mCursorInteractModule != null)
		{
			mCursorInteractModule.gameObject.SetActive(value);
		}
	}

	/// <summary>
	/// A claimant on the UI layer hides the cursor at once; any other claimant shows it, except
	/// during Transition or EnvironmentChange.
	/// </summary>
	public void SetIsClaimed(InputHandler ih)
	{
		ClaimedBy = ih;
		if (ih != null)
		{
			if (ih.gameObject.layer == LayerID.UI)
			{
				SetIsVisible(false, true);
			}
			else
			{
				var currentState = GlobalGameObjects.StateHandler.GetState();
				
				if (currentState != StateHandler.State.Transition && currentState != StateHandler.State.EnvironmentChange)
				{
					SetIsVisible(true, true);
				}
			}
		}
        // Another handler took the pad, so this cursor stops requesting highlights and that
        // handler's ActivateOnTap ignores movement on its next input.
        if (ih != null && ih != this)
        {
	        GlobalGameObjects.ObjectHighlightHandler.RemoveHighlightRequester(this);

			var activateOnTap = ih.GetComponent<ActivateOnTap>();
			if (activateOnTap != null)
			{
				activateOnTap.IgnoreMovementForNextInput();
			}
        }
		//else clicked into empty space. Acts like PC mouse
		//if we don't have the minigame controlling the cursor, it should jump back
		else if (mGamePad.IsActive())
        {
	        var currentState = GlobalGameObjects.StateHandler.GetState();
	        if (currentState != StateHandler.State.Transition && currentState != StateHandler.State.EnvironmentChange)
			{
				GlobalGameObjects.ObjectHighlightHandler.AddHighlightRequester(this);
				SetIsVisible(true, true);
			}
        }

        // Makes sure this cursor's claimed controller list holds its own pad index.
        if (ih == this)
        {
            if (mClaimedControllerInput.Count == 0)
            {
                mClaimedControllerInput.Add(mGamePad.GetIndex());
            }
        }
	}

	IEnumerator FadeCursor()
	{
		yield return new WaitForEndOfFrame(); // ATM we need to wait until the cursor is moved for the first time

		float targetCursorAlpha;
		targetCursorAlpha = mIsVisible ? 1f : 0f;
		var cursorArrows = mCursorDisplay.GetComponentsInChildren<SpriteRenderer>();
		while (mCurrentCursorAlpha != targetCursorAlpha)
		{
			if (targetCursorAlpha == 1f)
			{
				// Alpha changes by 2 per real second, so a full fade takes 0.5 s, about 30 frames
				// at 60 fps.
				mCurrentCursorAlpha += RealTimesystem.RealDeltaTime * 2f;
			}
			else
			{
				mCurrentCursorAlpha -= RealTimesystem.RealDeltaTime * 2f;
			}
			// Clamping makes the alpha land exactly on 0 or 1, which is what ends the loop.
			mCurrentCursorAlpha = Mathf.Clamp01(mCurrentCursorAlpha);
			Color clr = Constant.Color.white;
			clr.a = mCurrentCursorAlpha;
			foreach (SpriteRenderer cursorArrow in cursorArrows)
			{
				cursorArrow.color = clr;
			}
			yield return new WaitForEndOfFrame();
		}
		yield return null;
	}

	/// <summary>
	/// Skipped while hidden. Otherwise it indexes arrows 0 to 3 without a length check, so the
	/// prefab must hold at least four sprite renderers.
	/// </summary>
	void UpdateCursorPosition()
	{
		if (!mIsVisible)
		{
			return;
		}

		var cursorArrows = mCursorDisplay.GetComponentsInChildren<SpriteRenderer>();
		Vector3 loc1 = new Vector3(1f + mCursorArrowOffset, 1f + mCursorArrowOffset, 0.005f);
		Vector3 loc2 = new Vector3(-1f - mCursorArrowOffset, -1f - mCursorArrowOffset, 0.005f);
		Vector3 loc3 = new Vector3(1f + mCursorArrowOffset, -1f - mCursorArrowOffset, 0.005f);
		Vector3 loc4 = new Vector3(-1f - mCursorArrowOffset, 1f + mCursorArrowOffset, 0.005f);
		var cursorPosLerpTime = 5f;
		// Eases 5 × real delta of the remaining distance per frame, about 0.083 at 60 fps.
		var t = RealTimesystem.RealDeltaTime * cursorPosLerpTime;

        var cursorOver = mGamePad.GetCursorOver() != null ? mGamePad.GetCursorOver() : ClaimedBy == this ? null : ClaimedBy;
		if (cursorOver != null)
		{
            if (cursorOver.gameObject.layer == LayerID.UI)
            {
                t = 1f;
                // Over a UI-layer target the arrows jump (t = 1) to twice the screen size, well
                // away from the display.
                loc1 = new Vector3(Screen.width, Screen.height) * 2f;
                loc2 = new Vector3(-Screen.width, -Screen.height) * 2f;
                loc3 = new Vector3(Screen.width, -Screen.height) * 2f;
                loc4 = new Vector3(-Screen.width, Screen.height) * 2f;
            }
			else
			{
				// Over a world target the four corners come from Helper, the display sits at their
				// average and the arrows are placed in world space, returning before the easing
				// below.
				var locs = Helper.CalculateCursorWorldPositionForInputHandler(cursorOver, mUiCamera);
				loc4 = locs[1];
				loc1 = locs[0];
				loc2 = locs[3];
				loc3 = locs[2];
				cursorPosLerpTime = 1f;
				mCursorDisplay.transform.position = (loc1 + loc2 + loc3 + loc4) / 4;
				cursorArrows[0].transform.position = loc1;
				cursorArrows[1].transform.position = loc2;
				cursorArrows[2].transform.position = loc3;
				cursorArrows[3].transform.position = loc4;
				return;
			}
		}
		else
		{
			// With no target, the camera scrolls by how far the cursor sits from the screen
			// centre.
			ApplyCameraScrolling(GetScreenPosition(), new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f), true);
		}
		cursorArrows[0].transform.localPosition = Vector3.Lerp(cursorArrows[0].transform.localPosition, loc1, t);
		cursorArrows[1].transform.localPosition = Vector3.Lerp(cursorArrows[1].transform.localPosition, loc2, t);
		cursorArrows[2].transform.localPosition = Vector3.Lerp(cursorArrows[2].transform.localPosition, loc3, t);
		cursorArrows[3].transform.localPosition = Vector3.Lerp(cursorArrows[3].transform.localPosition, loc4, t);
	}

	public HighlightProperties GetHighlightProperties()
	{
		if (mCursorInteractModule != null)
		{
			return new HighlightProperties(mCursorInteractModule.gameObject, mCursorInteractModule.GetHighlightBitmask(), mScreenPosition, true);
		}

		// Without a module the cursor asks for these eight highlight categories on its own
		// GameObject; with one, the module's object and bitmask are used.
		var bitmask = HighlightProperties.HIGHLIGHT_CLOUD | HighlightProperties.HIGHLIGHT_FLOWER | HighlightProperties.HIGHLIGHT_HEART | HighlightProperties.HIGHLIGHT_PROPS | HighlightProperties.HIGHLIGHT_SHEEP_ADULT | HighlightProperties.HIGHLIGHT_RESOURCE | HighlightProperties.HIGHLIGHT_HAPPY_STAR | HighlightProperties.HIGHLIGHT_SHEEP_BABY;
		return new HighlightProperties(gameObject, bitmask, mScreenPosition, true);
	}

	protected override bool AllowResourceShopToBeOpened()
	{
		// Neither shop opens while a module is attached, and the resource shop also needs the Game
		// state.
		return mCursorInteractModule == null && GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game;
	}

	protected override bool AllowShopHudToBeOpened()
	{
		return mCursorInteractModule == null;
	}

	public override bool AllowScreenshot()
	{
		// A claim by another handler defers the screenshot decision to that handler.
		if (ClaimedBy != null && ClaimedBy != this)
		{
			return ClaimedBy.AllowScreenshot();
		}
		return true;
	}

	public bool HasInteractModule()
	{
		return mCursorInteractModule != null;
	}

	public override void ReleaseControllerInput(int number)
	{
		base.ReleaseControllerInput(number);
	}

	private void OnGameStateChanged(StateHandler.State previousState, StateHandler.State currentState)
	{
		// Entering EnvironmentChange drops any attached module.
		if (currentState == StateHandler.State.EnvironmentChange)
		{
			if (HasInteractModule())
			{
				SetInteractModule(null);
			}
		}
	}

	public void OnBackButtonPressed()
	{
		if (mCursorInteractModule != null)
		{
			SetInteractModule(null);
		}
		else
		{
			GlobalGameObjects.InputMaster.OnBackKeyFallback();
		}
	}

	public int GetBackButtonPriority()
	{
		// Raises this receiver's back-button priority to 4 while a module is attached.
		return mCursorInteractModule != null ? 4 : 0;
	}

	/// <summary>
	/// Moves each arrow's parent between zero and a diagonal point 0.025 out, once per second. The
	/// timer starts at 0.75, where sin(1.5π) = -1 gives a factor of 0, so the motion begins at the
	/// centre. The array must hold at most four entries, one per outer position.
	/// </summary>
	public static IEnumerator Wobble(SpriteRenderer[] cursorArrows, bool shouldBeTimeIndependent = false)
	{
		var duration = 1f;
		var timer = duration * 0.75f;
		var amplitude = 0.025f;
		var outerPositions = new[]
		{
			new Vector2(amplitude, amplitude),
			new Vector2(-amplitude, -amplitude),
			new Vector2(amplitude, -amplitude),
			new Vector2(-amplitude, amplitude)
		};
		while (true)
		{
			timer += shouldBeTimeIndependent ? RealTimesystem.RealDeltaTime : Time.deltaTime;
			for (var i = 0; i < cursorArrows.Length; i++)
			{
				// Dividing by the parent's global x scale keeps the world-space wobble the same
				// size however the hierarchy is scaled.
				var scale = Helper.GetGlobalScaleForTransform(cursorArrows[i].transform.parent).x;
				cursorArrows[i].transform.parent.localPosition = (Vector2.Lerp(Constant.Vector3.zero, outerPositions[i], 0.5f + 0.5f * Mathf.Sin(timer / duration * 2f * Mathf.PI)) / scale);
			}
			yield return new WaitForEndOfFrame();
		}
	}
}
