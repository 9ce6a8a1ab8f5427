/*
 * Lets a gamepad drive a UI panel. Activate claims each active gamepad, or takes it over from the
 * handler holding it and remembers that handler; it then collects the usable child handlers and
 * draws a four-corner frame around the default one. Each GamePadUpdate turns D-pad or left-stick
 * input into a step toward the child lying most in that direction, and button A triggers the
 * highlighted child. A coroutine re-places the frame at every frame end and starts the corner
 * wobble once a gamepad is claimed. ReleaseInputs gives each gamepad back to its remembered
 * handler, unsubscribes the device callbacks and restores the saved cursor position, while mouse
 * or touch input drops the gamepad claim and rebuilds the frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GamepadUIBaseInputHandler : InputHandler
{
	/// <summary>
	/// Navigation candidates filled by FindInputHandlers; null until then, and OnDirectionalInput
	/// reads its Length directly, so it must be filled before directional input arrives.
	/// </summary>
	protected InputHandler[] mInputHandlers;
	
	/// <summary>
	/// Last handler the frame was placed on; it is the origin of the directional search and the
	/// target of button A, and passing null to HighlightInputHandler hides the frame without
	/// clearing it.
	/// </summary>
	protected InputHandler mHighlightedInputHandler;
	
	/// <summary>
	/// True after a step; blocks further steps until the input returns to neutral or 0.3 s of real
	/// time have passed.
	/// </summary>
	protected bool mAlreadyMoved;
	
	/// <summary>
	/// Held input repeats a step about every 0.3 s, because this counter resets and clears
	/// mAlreadyMoved each time it exceeds 0.3.
	/// </summary>
	protected float mTimeSinceLastMove;
	
    /// <summary>
    /// Gamepad cursor position per gamepad index, captured on first activation and restored by
    /// ReleaseInputs.
    /// </summary>
    public Dictionary<int, Vector2> cursorScreenPositions;
    /// <summary>
    /// Gamepad index to the handler that held that gamepad before this panel took it, so
    /// ReleaseInputs can hand it back.
    /// </summary>
    protected Dictionary<int, InputHandler> mGamePadIndexToInitialClaimee = new Dictionary<int, InputHandler>();

    /// <summary>
    /// Frame root under the UI camera; replacing or destroying it also ends the
    /// UpdateCursorHighlight loop that was started for it.
    /// </summary>
    protected GameObject mHighLightCursorCarrier;
    /// <summary>
    /// Corner sprites: 0 top-left, 1 top-right, 2 bottom-left, 3 bottom-right, as
    /// AdjustHighlightingForSize places them.
    /// </summary>
    private SpriteRenderer[] mHighlightCursorParts;

    public InputHandler defaultInputHandler;
    private Coroutine mCursorWobbleCoroutine;
    /// <summary>
    /// Makes the next GamePadUpdate swallow its input so a freshly connected pad does not step away
    /// from the default at once.
    /// </summary>
    private bool mBecameActiveRecently;
    protected enum Direction
    {
        left,
        right,
        up,
        down
    }

    //called from enclosing tutorialpopup
    //other gui panels as well
    public void Activate()
    {
        GlobalGameObjects.InputMaster.ClaimInputHandler(this);
        SetupHighlighting();
        // Captured only on the first activation, so ReleaseInputs restores the position from
        // before the panel first opened.
        if (cursorScreenPositions == null)
        {
            cursorScreenPositions = new Dictionary<int, Vector2>();
            // Only gamepad index 0 is visited.
            for (int i = 0; i < 1; i++)
            {
                GamePadDevice gp = GamePadController.GetGamePad(i);
                InputHandler claimee = gp.GetClaimee();
                // While a shop handler holds the pad and the shop HUD saved a pre-shop position,
                // that position is kept instead of the shop's current cursor.
                if (claimee != null && claimee is ShopGamePadInputHandler && GlobalGameObjects.ShopHud.cursorScreenPositionBeforeOpeningShop.ContainsKey(gp.GetIndex()))//critter shop
                    cursorScreenPositions.Add(gp.GetIndex(), (Vector3)GlobalGameObjects.ShopHud.cursorScreenPositionBeforeOpeningShop[gp.GetIndex()]);
                else
                    cursorScreenPositions.Add(gp.GetIndex(), gp.GetCursorScreenPosition(true));
            }
        }

        for (int i = 0; i < 1; i++)
        {
            GamePadDevice gp = GamePadController.GetGamePad(i);
            // ReleaseInputs removes both subscriptions with -=.
            gp.becomeActiveCallback += OnGamePadBecameActive;
            gp.becomeInactiveCallback += OnGamePadBecameInactive;
        }

        foreach (GamePadDevice gamepad in GamePadController.GetActiveGamePads()) //"starter icon" causes an error if nobody has claimed it. when trying to give inputs the second time relative to "starting the gamepad ui" (test: open second world, see error)
        {
            if (gamepad.IsClaimed()) //this can happen if we previously quit this ii and the "game" forgot to give back the inputs to the previous owner or the previous input handler didn't release the input when it was destroyed
            {
                InputHandler claimee = gamepad.GetClaimee();
                // When the holder is another panel of this kind, look up the handler that panel
                // remembered, so a chain of panels returns the pad to its first owner; if
                // TryGetValue finds nothing, claimee becomes null and nothing is recorded.
                if (claimee != null && claimee is GamepadUIBaseInputHandler) //if it were some other input handler nothing should have changed in the meantime
                    (gamepad.GetClaimee() as GamepadUIBaseInputHandler).mGamePadIndexToInitialClaimee.TryGetValue(gamepad.GetIndex(), out claimee); //initial claimee because new claimee should only ever be another input handler of the popup where this was first called

                if (claimee != null)
                    mGamePadIndexToInitialClaimee.Add(gamepad.GetIndex(), claimee);
                gamepad.GetClaimee().GiveInputsToHandler(this);
            } else {
                ClaimControllerInput(gamepad.GetIndex());
            }
        }
        // With no claimed pad, handlers are not collected here; OnGamePadBecameActive collects
        // them later.
        if (mClaimedControllerInput.Count > 0)
        {
            FindInputHandlers();
            if (defaultInputHandler == null && mInputHandlers.Length > 0)
            {
                defaultInputHandler = mInputHandlers[0];
            }

            // If no handler was found, defaultInputHandler stays null and this call hides the
            // frame.
            HighlightInputHandler(defaultInputHandler);
        }
    }

    /// <summary>
    /// Includes inactive children, then keeps only those active and enabled with a UIInputModule on
    /// the same object; walking backwards lets RemoveAt run without skipping entries.
    /// </summary>
    public virtual void FindInputHandlers()
    {

		List<ModularInputHandler> mInputHandlerList = new List<ModularInputHandler>(GetComponentsInChildren<ModularInputHandler>(true));
		
		for(int i=mInputHandlerList.Count-1; i>=0; --i)
		{
			if(mInputHandlerList[i].isActiveAndEnabled && mInputHandlerList[i].GetComponent<UIInputModule>() != null)
				continue;
			
			mInputHandlerList.RemoveAt(i);
		}

        mInputHandlers = mInputHandlerList.ToArray();
    }

    protected override void Start()
    {
        base.Start();

        //by default, UIInputhandler causes problems for some UI's, set UIInputhandlers to Layer UI (the UIModule thus functions thereby even without a gameobject.Find etc)
        gameObject.layer = LayerID.UI;
    }

	/// <summary>
	/// Mouse input takes over: the gamepad claim is dropped, the wobble stops and a fresh, unplaced
	/// frame replaces the old one, which also ends the old refresh loop.
	/// </summary>
	protected override void MouseBegin (int mouseBtn)
	{
		base.MouseBegin (mouseBtn);

		int gamePadIndex = GetClaimedGamepadIndex();
		if (gamePadIndex >= 0)
			ReleaseControllerInput(gamePadIndex);

        if(mCursorWobbleCoroutine != null)
            StopCoroutine(mCursorWobbleCoroutine);
        
        Destroy(mHighLightCursorCarrier);
        SetupHighlighting();

    }
    
    protected override void TouchBegin(int fingerId)
    {
        base.TouchBegin(fingerId);

        int gamePadIndex = GetClaimedGamepadIndex();
        if (gamePadIndex >= 0)
            ReleaseControllerInput(gamePadIndex);

        if (mCursorWobbleCoroutine != null)
            StopCoroutine(mCursorWobbleCoroutine);

        Destroy(mHighLightCursorCarrier);
        SetupHighlighting();
    }

    public override void ClaimControllerInput(int number)
    {
        base.ClaimControllerInput(number);
        // Re-places the frame on the default as soon as a pad is claimed.
        HighlightInputHandler(defaultInputHandler);
    }

    protected virtual void OnGamePadBecameActive()
    {
        for(int i = 0; i < 1; i++)
        {
            GamePadDevice gp = GamePadController.GetGamePad(i);
            if (gp.IsActive() && !gp.IsClaimedBy(this)) {
            if (gp.GetClaimee() != null)
            {
                // Overwrites any earlier record, so the latest holder is the one the pad is
                // returned to.
                if (mGamePadIndexToInitialClaimee.ContainsKey(i))
                    mGamePadIndexToInitialClaimee[i] = gp.GetClaimee();
                else
                    mGamePadIndexToInitialClaimee.Add(i, gp.GetClaimee());
                gp.GetClaimee().GiveInputsToHandler(this);
            }
            else
                ClaimControllerInput(gp.GetIndex());
            }
        }
        // Collects handlers only if Activate could not; here a Popup on the same object may supply
        // the default before falling back to the first handler.
        if(mInputHandlers == null)
        {
            FindInputHandlers();
            Popup popup = GetComponent<Popup>();
            if(popup != null)
            {
                defaultInputHandler = popup.GetDefaultInputHandler();
            }

            if(defaultInputHandler == null && mInputHandlers.Length > 0)
            {
                defaultInputHandler = mInputHandlers[0];
            }
        }
        
        HighlightInputHandler(defaultInputHandler);
        mBecameActiveRecently = true;
    }

    protected virtual void OnGamePadBecameInactive()
    {
        // mHighlightedInputHandler is kept, so the per-frame refresh shows the frame again only
        // while some gamepad is active.
        HighlightInputHandler(null);
    }


    protected override void OnDestroy()
    {
        // Skipped while the application quits or a scene loads.
        if (!Config.applicationHasQuit && !SceneManager.isLoadingScene)
            ReleaseInputs();
    }

    public void ReleaseInputs()
    {
        // Stopping coroutines and destroying the frame first ends the refresh loop and the wobble
        // before the claims change.
        StopAllCoroutines();
        Destroy(mHighLightCursorCarrier);
        mCursorWobbleCoroutine = null;

        foreach (GamePadDevice idx in GamePadController.GetActiveGamePads())
        {
            // Pads go back to their remembered holders before ReleaseAllInputs and the map clear
            // below, which would otherwise lose the record.
            if (mGamePadIndexToInitialClaimee.Keys.Contains(idx.GetIndex()) && idx.GetCursorInputHandler() != null)//needed in clan GUI ;_; because for some reason even though we GiveInputstoHandler from ourselves to this clanoverview : gameobject does not become active
                GiveInputsToHandler(mGamePadIndexToInitialClaimee[idx.GetIndex()]);
        }
        ReleaseAllInputs(false);
        mGamePadIndexToInitialClaimee.Clear();
        if (GlobalGameObjects.InputMaster != null)
            GlobalGameObjects.InputMaster.ReleaseClaimedInput(this);

        for (int i = 0; i < 1; i++)
        {
            GamePadDevice gp = GamePadController.GetGamePad(i);
            if (gp == null)
                continue;
            gp.becomeActiveCallback -= OnGamePadBecameActive;
            gp.becomeInactiveCallback -= OnGamePadBecameInactive;
            // If Activate never ran there is nothing to restore, but the callbacks above are still
            // removed.
            if (cursorScreenPositions == null)
                continue;
            if (cursorScreenPositions.Keys.Contains(gp.GetIndex()))
                gp.SetCursorScreenPosition(cursorScreenPositions[gp.GetIndex()], true);
            else
                gp.SetCursorScreenPosition(new Vector2(Screen.width / 2, Screen.height / 2), true);
        }
    }

    public override void GiveInputsToHandler(InputHandler handler)
    {
        base.GiveInputsToHandler(handler);
        // Handing the pad to a shop copies the saved positions into its HUD, overwriting per
        // index; Activate reads them back when the shop holds the pad, and cursorScreenPositions
        // must already be set.
        ShopGamePadInputHandler shopHandler = handler as ShopGamePadInputHandler;
        if (shopHandler != null)
        {
            foreach (int gamePadIndex in cursorScreenPositions.Keys)
            {
                shopHandler.GetShopHud().cursorScreenPositionBeforeOpeningShop[gamePadIndex] = cursorScreenPositions[gamePadIndex];
            }
        }
    }

    /// <summary>
    /// Builds a new frame root under the UI camera with four arrow carriers, each holding one
    /// corner sprite from HighlightFrames by index.
    /// </summary>
    protected void SetupHighlighting()
    {
        mHighLightCursorCarrier = new GameObject("cursorCarrier");
        mHighLightCursorCarrier.transform.parent = GlobalGameObjects.UICamera.transform;
        mHighLightCursorCarrier.layer = LayerID.UI;
        mHighLightCursorCarrier.transform.localPosition = Constant.Vector3.zero;
        mHighLightCursorCarrier.transform.localScale = Constant.Vector3.one;
                    
        mHighlightCursorParts = new SpriteRenderer[4];

        // Started before the sprites exist; its first step yields until frame end, so the loop
        // below fills the array before it is read.
        StartCoroutine(UpdateCursorHighlight());

        for (int i = 0; i < 4; i++)
        {               
            GameObject arrowCarrier = new GameObject("arrowCarrier");
            SpriteRenderer arrow = mHighlightCursorParts[i] = new GameObject(i.ToString()).AddComponent<SpriteRenderer>();
            // High sorting order draws the corners above other UI sprites.
            arrow.sortingOrder = 15000;

            mHighlightCursorParts[i].sprite = PopupConfiguration.HighlightFrames()[i];
            mHighlightCursorParts[i].gameObject.layer = LayerID.UI;
            mHighlightCursorParts[i].gameObject.transform.parent = arrowCarrier.transform;
            mHighlightCursorParts[i].transform.localScale = Constant.Vector3.one * 0.2f;

            // Placeholder offset until AdjustHighlightingForSize positions the corners.
            mHighlightCursorParts[i].transform.localPosition = Constant.Vector3.one * 100;

            arrowCarrier.transform.parent = mHighLightCursorCarrier.transform;
            arrowCarrier.transform.localPosition = Constant.Vector3.zero;
        }
    }

    protected void AdjustHighlightingForSize(Vector2 size)
    {
        // Sizes below 0.1 are clamped: size (0, 0) puts corners at (±0.05, ±0.05); size (2, 1) at
        // (±1, ±0.5), with z -0.1 in front.
        var minSize = 0.1f;
        size.x = Mathf.Max(size.x, minSize);
        size.y = Mathf.Max(size.y, minSize);

        mHighlightCursorParts[0].transform.localPosition = new Vector3(-size.x / 2, size.y / 2, -0.1f);
        mHighlightCursorParts[1].transform.localPosition = new Vector3(size.x / 2, size.y / 2, -0.1f);
        mHighlightCursorParts[2].transform.localPosition = new Vector3(-size.x / 2, -size.y / 2, -0.1f);
        mHighlightCursorParts[3].transform.localPosition = new Vector3(size.x / 2, -size.y / 2, -0.1f);
    }

    protected virtual void OnDirectionalInput(float x, float y)
    {
        if((x == 0 && y == 0) || mAlreadyMoved || mInputHandlers.Length == 0)
            return;
        
        InputHandler ih = GetInputHandlerWithGamepadInput(x, y);
        if(ih != null)
        {
            HighlightInputHandler(ih);
            mAlreadyMoved = true;
        }
    }

    /// <summary>
    /// Score is cos² of the angle between input and offset, divided by distance. Input (1,0) from
    /// (0,0): a candidate at (2,0) scores 1/2 = 0.5; one at (1,1) scores 0.5/1.414 ≈ 0.35; one at
    /// (0,3) is skipped. Every candidate needs a Collider.
    /// </summary>
    protected InputHandler GetInputHandlerWithGamepadInput(float x, float y)
    {
        float maxScalar = 0.0f;
        InputHandler ih = null;

        // Without a highlighted handler the search starts from world zero.
        Vector3 center = mHighlightedInputHandler != null ? mHighlightedInputHandler.GetComponent<Collider>().bounds.center : Constant.Vector3.zero;
        
        foreach (InputHandler iInputHandler in mInputHandlers)
        {
            if (iInputHandler == null)
                continue;

            Collider col = iInputHandler.GetComponent<Collider>();
            if (!iInputHandler.isActiveAndEnabled || !iInputHandler.offerToGamepad || !col.enabled)
                continue;

            // Only x and y count; z is dropped by the Vector2 conversion.
            Vector2 directionVector = col.bounds.center - center;

            float scalar = Vector2.Dot(new Vector2(x, y).normalized, directionVector.normalized);
            // Cosines of 0.1 or less are rejected, and a zero offset excludes the current handler
            // itself.
            if (scalar <= 0.1f || directionVector.sqrMagnitude == 0)
                continue;

            scalar *= scalar;

            scalar /= directionVector.magnitude;
            if (scalar > maxScalar)
            {
                maxScalar = scalar;
                ih = iInputHandler;
            }
        }
        return ih;
    }

    public virtual void HighlightInputHandler(InputHandler ih)
    {
        if (mHighLightCursorCarrier == null)
            SetupHighlighting();
            
        // An inactive non-null handler leaves the frame as it was.
        if (ih != null && ih.isActiveAndEnabled && GamePadController.GetActiveGamePads().Count > 0)
        {
            var size = ih.GetHighlightedSize();
			var position = ih.GetHighlightedPosition();
			
			AdjustHighlightingForSize(size);
            mHighLightCursorCarrier.SetActive(true);
			mHighLightCursorCarrier.transform.position = position;
			mHighLightCursorCarrier.transform.localScale = Constant.Vector3.one;
            mHighLightCursorCarrier.transform.rotation = ih.transform.rotation;
            
            mHighlightedInputHandler = ih;
        }
        else if(ih == null)
        {
            mHighLightCursorCarrier.SetActive(false);
        }
    }

    public IEnumerator UpdateCursorHighlight()
    {
        GameObject carrier = mHighLightCursorCarrier;
        // Destroyed Unity objects compare equal to null, so the loop ends once its carrier is
        // destroyed or replaced.
        while (carrier != null && carrier == mHighLightCursorCarrier)
        {
            yield return new WaitForEndOfFrame();
            if (mHighlightedInputHandler != null)
                HighlightInputHandler(mHighlightedInputHandler);

            if (mCursorWobbleCoroutine == null && GetClaimedGamepadIndex() >= 0)
            {
                // Corners are passed to Wobble in the order 1, 2, 3, 0.
                SpriteRenderer[] arrows = new SpriteRenderer[] { mHighlightCursorParts[1], mHighlightCursorParts[2], mHighlightCursorParts[3], mHighlightCursorParts[0] };
                mCursorWobbleCoroutine = StartCoroutine(CursorInputHandler.Wobble(arrows, true));
            }
        }
    }

    public InputHandler GetHighlightedInputHandler()
    {
        return mHighlightedInputHandler;
    }

	protected override void GamePadUpdate(GamePadDevice gamePad, Vector3 movement)
	{
		base.GamePadUpdate (gamePad, movement);

        if(mBecameActiveRecently)
        {
            mBecameActiveRecently = false;
            mTimeSinceLastMove = 0;
            mAlreadyMoved = true;
            return;
        }
        
        mTimeSinceLastMove += RealTimesystem.RealDeltaTime;

        float dirX;
		float dirY;

		float dpadX = gamePad.GetAxis(GamePadAxis.kAxisDPadX);
		float dpadY = gamePad.GetAxis(GamePadAxis.kAxisDPadY);

		float analogX = gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogX);
		float analogY = gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogY);

		// The source with the larger magnitude wins per axis, ties going to the D-pad: dpadX 0 and
		// analogX -0.6 give dirX 0.6, so -0.6 from the stick is passed on.
		dirX = Mathf.Max(Mathf.Abs(dpadX), Mathf.Abs(analogX));
		dirY = Mathf.Max(Mathf.Abs(dpadY), Mathf.Abs(analogY));

		// Neutral input or more than 0.3 s held re-enables a step.
		if ((dirX == 0 && dirY == 0) || mTimeSinceLastMove > 0.3f)
		{
			mAlreadyMoved = false;
			mTimeSinceLastMove = 0;
		}

		if (!mAlreadyMoved)
		{
			 OnDirectionalInput(dirX == Mathf.Abs(dpadX) ? dpadX : analogX, dirY == Mathf.Abs(dpadY) ? dpadY : analogY);
		}

		if(gamePad.GetButtonDown(GamePadButton.kButtonA) && mHighlightedInputHandler != null)
			mHighlightedInputHandler.HitControllerInput(gamePad.GetIndex());

	}
	
	/// <summary>
	/// Screenshots are refused while this handler is in use.
	/// </summary>
	public override bool AllowScreenshot ()
	{
		return false;
	}
	
	public override bool WantsToClaim ()
	{
		return true;
	}
}
