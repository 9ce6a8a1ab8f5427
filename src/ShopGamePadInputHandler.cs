/*
 * Drives the shop HUD with gamepad 0: it moves between category tabs and the item list, highlights
 * the current entry, handles the back and close buttons, and passes input to a prop that is being
 * placed. Start hooks gamepad activity and the shop's open and move events. GamePadUpdate handles
 * each controller update and calls NavigateInShop, which turns stick or d-pad input into
 * HandleItemSelection or HandleCategorySelection. The shared cursor state is itemSelection and
 * _mCurrentlySelectedShopItemIndex; negative indices point at subcategory buttons and indices from
 * zero up point at items. An index is stored per category when leaving the item list and loaded
 * again on return.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShopGamePadInputHandler : InputHandler, IBackButtonReceiver, INullableUnityObject
{
	protected ShopHud mShopHud;

	/// <summary>
	/// Frame in which all gamepad handling is skipped. The value -1 matches no frame.
	/// </summary>
	private int mIgnoredFrame = -1;

	protected CategorySelectionInputHandler mCategorySelectionInputHandler;

	protected bool shopOpened;

	protected bool itemSelection;

	/// <summary>
	/// Signed cursor index within the current category. From -GetSubCategoryAmount() to -1 it
	/// selects a subcategory button; from 0 up it selects an entry of CategoryShopItems.
	/// </summary>
	private int _mCurrentlySelectedShopItemIndex;

	/// <summary>
	/// Real time used with mFirstInput to space out the steps of a held stick.
	/// </summary>
	private float mLastInputTime;

	private bool mFirstInput;

	/// <summary>
	/// Last category HandleCategorySelection landed on. isCursorOnBackButton treats kNone as the
	/// back button.
	/// </summary>
	private ShopItem.ShopItemCategory mPreviousCategory;

	/// <summary>
	/// Filled on first use by RemoveAllHighlights. ResetHighlights clears it so the next call
	/// searches the HUD again.
	/// </summary>
	private HighlightableShopObject[] mHighlightableObjects;

	/// <summary>
	/// Trigger state from the previous update. An analog trigger then counts as one press when it
	/// crosses Config.AxisPressedRatio, not one press for every frame it stays down.
	/// </summary>
	private bool mLeftTriggerWasPressed;

	private bool mRightTriggerWasPressed;

	/// <summary>
	/// Remembered cursor index per category, keyed with the category comparer.
	/// </summary>
	private Dictionary<ShopItem.ShopItemCategory, int> mItemIndexForCategory = new Dictionary<ShopItem.ShopItemCategory, int>(new ShopItem.ShopItemCategoryComparer());

	protected override void Start()
	{
		base.Start();
		mShopHud = GlobalGameObjects.ShopHud;
		mPriority = PRIORITY_HUD_SHOP;
		mCategorySelectionInputHandler = mShopHud.GetCategoryInputHandler();
		// Only gamepad index 0 is visited here, as in every single-pad loop below.
		for (int i = 0; i < 1; i++)
		{
			GamePadDevice gamePad = GamePadController.GetGamePad(i);
			gamePad.becomeActiveCallback += OnGamePadBecameActive;
			gamePad.becomeInactiveCallback += OnGamePadBecameInactive;
		}
		mShopHud.shopOpenStateChangedCallback += OnShopOpenStateChanged;
		mShopHud.shopMoved += OnShopMoved;
	}

	private void OnShopOpenStateChanged()
	{
		// When the shop closes, input is released, cursors return to where they were before
		// opening, and all highlights are cleared.
		if (!mShopHud.shopVisible)
		{
			ReleaseAllInputs(false);
			ResetCursorPositions();
			RemoveAllHighlights();
			return;
		}
		bool anyGamePadActive = false;
		for (int i = 0; i < 1; i++)
		{
			anyGamePadActive |= GamePadController.GetGamePad(i).IsActive();
		}
		// Without an active gamepad no highlight is placed.
		if (!anyGamePadActive)
		{
			return;
		}
		if (itemSelection)
		{
			HighlightableShopObject highlightableShopObjectByIndex = GetHighlightableShopObjectByIndex(_mCurrentlySelectedShopItemIndex);
			if (highlightableShopObjectByIndex != null)
			{
				highlightableShopObjectByIndex.AddHighlight();
			}
		}
		else
		{
			// Direction 0 yields the current category, so its tab is the one highlighted.
			mCategorySelectionInputHandler.GetCategoryTabForCategory(mCategorySelectionInputHandler.GetCategoryInDirection(0)).AddHighlight();
		}
	}

	private void OnShopMoved()
	{
		// Cursors are reset even when the shop is hidden. Highlights are rebuilt only while it is
		// shown and a gamepad is active.
		ResetCursorPositions();
		if (!mShopHud.shopVisible || GamePadController.GetActiveGamePads().Count <= 0)
		{
			return;
		}
		RemoveAllHighlights();
		if (itemSelection)
		{
			HighlightableShopObject highlightableShopObjectByIndex = GetHighlightableShopObjectByIndex(_mCurrentlySelectedShopItemIndex);
			if (highlightableShopObjectByIndex != null)
			{
				highlightableShopObjectByIndex.AddHighlight();
			}
		}
		else
		{
			mCategorySelectionInputHandler.AddHighlightToCategory(mShopHud.GetCurrentlyShownCategory());
		}
	}

	private void ResetCursorPositions()
	{
		for (int i = 0; i < 1; i++)
		{
			GamePadDevice gamePad = GamePadController.GetGamePad(i);
			if (mShopHud.cursorScreenPositionBeforeOpeningShop.ContainsKey(gamePad.GetIndex()))
			{
				Vector3 cursorPosition = mShopHud.cursorScreenPositionBeforeOpeningShop[gamePad.GetIndex()];
				// A stored position off screen is replaced by the centre. Integer division gives
				// (960, 540) on a 1921 by 1081 screen.
				if (cursorPosition.x < 0f || cursorPosition.x > (float)Screen.width || cursorPosition.y < 0f || cursorPosition.y > (float)Screen.height)
				{
					cursorPosition.x = Screen.width / 2;
					cursorPosition.y = Screen.height / 2;
				}
				gamePad.SetCursorScreenPosition(cursorPosition, true);
			}
		}
	}

	/// <summary>
	/// Maps the signed cursor index to a HUD object. With 3 subcategories, -3 gives subcategory 0
	/// and -1 gives subcategory 2. From 0 up it gives the item's HUD entry, and past the last item
	/// it gives null.
	/// </summary>
	private HighlightableShopObject GetHighlightableShopObjectByIndex(int index)
	{
		ItemSelectionInputHandler currentItemSelectionInputHandler = mShopHud.GetCurrentItemSelectionInputHandler();
		if (index < 0)
		{
			return currentItemSelectionInputHandler.GetSubCategory(index + currentItemSelectionInputHandler.GetSubCategoryAmount());
		}
		if (index < currentItemSelectionInputHandler.CategoryShopItems.Length)
		{
			return currentItemSelectionInputHandler.GetShopHudItemForShopItem(currentItemSelectionInputHandler.CategoryShopItems[index]);
		}
		return null;
	}

	public void SetSelectedItem(int index)
	{
		// Only moves the cursor into the list; no highlight is changed here.
		itemSelection = true;
		_mCurrentlySelectedShopItemIndex = index;
	}

	public void RemoveAllHighlights()
	{
		if (mHighlightableObjects == null)
		{
			mHighlightableObjects = mShopHud.GetComponentsInChildren<HighlightableShopObject>(includeInactive: true);
		}
		for (int i = 0; i < mHighlightableObjects.Length; i++)
		{
			if (mHighlightableObjects[i] != null)
			{
				mHighlightableObjects[i].RemoveHighlight();
			}
		}
	}

	public void ResetHighlights()
	{
		mHighlightableObjects = null;
	}

	public void IgnoreInputForTheRestOfTheFrame()
	{
		// GamePadUpdate and OnBackButtonPressed compare against this frame, so input already
		// handled elsewhere in the same frame is not acted on again.
		mIgnoredFrame = Time.frameCount;
	}

	protected override void GamePadUpdate(GamePadDevice gamePad, Vector3 movement)
	{
		base.GamePadUpdate(gamePad, movement);
		// While a prop is being placed and the gamepad gives any input, the buttons go to the prop
		// rather than the shop.
		if (mShopHud.GetCurrentItemSelectionInputHandler().GetIsPlacingProp() && HasGamePadInput() && mIgnoredFrame != Time.frameCount)
		{
			InputHandler placedPropHandler = mShopHud.GetCurrentItemSelectionInputHandler().GetPlacedProp().GetComponent<InputHandler>();
			if (placedPropHandler != null)
			{
				// X or B cancels placement through the prop's back-button handler and brings the
				// shop back into view.
				if (gamePad.GetButtonDown(GamePadButton.kButtonX) || gamePad.GetButtonDown(GamePadButton.kButtonB))
				{
					(placedPropHandler as IBackButtonReceiver).OnBackButtonPressed();
					mShopHud.MoveShopIntoScreen(true);
					return;
				}
				else if (gamePad.GetButtonDown(GamePadButton.kButtonY))
				{
					if (AllowResourceShopToBeOpened())
					{
						OpenResourceShop();
					}
					return;
				}
				else
				{
					// Any other input hands the gamepad to the prop handler, and execution goes on
					// to the shop checks below.
					GiveInputsToHandler(placedPropHandler);
					if (mShopHud.IsShopOnScreen())
					{
						mShopHud.MoveShopIntoScreen(false);
					}
				}
			}
		}
		// A first X clears a selected item and stops there; only a later X reaches the close
		// logic.
		if (gamePad.GetButtonDown(GamePadButton.kButtonX) && mShopHud.GetSelectedShopItem() != null)
		{
			mShopHud.SetSelectedShopItem(null);
			return;
		}
		// Everything below needs the shop on screen and input not yet consumed in this frame.
		if (mIgnoredFrame == Time.frameCount || !mShopHud.IsShopOnScreen())
		{
			return;
		}
		if (gamePad.GetButtonDown(GamePadButton.kButtonX))
		{
			// CloseShop runs only while the shop is not moved out; in both cases the shop is
			// brought back into the screen.
			if (!mShopHud.IsShopMovedOutOfScreen())
			{
				mShopHud.CloseShop();
			}
			mShopHud.MoveShopIntoScreen(true);
		}
		NavigateInShop(gamePad);
		// A shoulder button or a fresh trigger press steps categories by -1 or +1 and puts the
		// cursor on the tabs.
		if (gamePad.GetButtonDown(GamePadButton.kButtonLeftShoulderUpper) || (!mLeftTriggerWasPressed && Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderLeft)) > Config.AxisPressedRatio))
		{
			itemSelection = false;
			HandleCategorySelection(-1);
		}
		if (gamePad.GetButtonDown(GamePadButton.kButtonRightShoulderUpper) || (!mRightTriggerWasPressed && Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderRight)) > Config.AxisPressedRatio))
		{
			itemSelection = false;
			HandleCategorySelection(1);
		}
		// Stored after the checks above, so they compare against the previous update's state.
		mLeftTriggerWasPressed = Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderLeft)) > Config.AxisPressedRatio;
		mRightTriggerWasPressed = Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderRight)) > Config.AxisPressedRatio;
	}

	private bool HasGamePadInput()
	{
		bool hasInput = false;
		for (int i = 0; i < 1; i++)
		{
			GamePadDevice gamePad = GamePadController.GetGamePad(i);
			if (gamePad.IsActive())
			{
				// True when gamepad 0 is active and has moved any axis or pressed any button.
				hasInput |= gamePad.GetAnyAxisMoved() || gamePad.GetAnyButtonPressed();
			}
		}
		return hasInput;
	}

	/// <summary>
	/// Screen point of the highlighted item, subcategory or tab on the UI camera. Returns zero when
	/// nothing matches.
	/// </summary>
	public Vector2 GetHighlightedScreenPosition()
	{
		if (itemSelection)
		{
			HighlightableShopObject highlightableShopObjectByIndex = GetHighlightableShopObjectByIndex(_mCurrentlySelectedShopItemIndex);
			if (highlightableShopObjectByIndex != null)
			{
				return GlobalGameObjects.UICamera.WorldToScreenPoint(highlightableShopObjectByIndex.transform.position);
			}
		}
		else
		{
			HighlightableShopObject currentCategoryTab = mShopHud.GetCategoryInputHandler().GetCurrentCategoryTab();
			if (currentCategoryTab != null)
			{
				return GlobalGameObjects.UICamera.WorldToScreenPoint(currentCategoryTab.transform.position);
			}
		}
		return Constant.Vector2.zero;
	}

	public void OnCategoryChanged()
	{
		// Rebuilds the highlight after a category switch, keeping the cursor mode.
		RemoveAllHighlights();
		ItemSelectionInputHandler currentItemSelectionInputHandler = mShopHud.GetCurrentItemSelectionInputHandler();
		if (itemSelection)
		{
			if (currentItemSelectionInputHandler == null)
			{
				return;
			}
			// Cursor on a subcategory: a placeholder is shown for it when the category has items,
			// and its button is highlighted only while no non-gamepad input is present.
			if (currentItemSelectionInputHandler.GetSubCategoryAmount() > 0 && _mCurrentlySelectedShopItemIndex < 0)
			{
				if (currentItemSelectionInputHandler.CategoryShopItems.Length > 0 && GetClaimedGamepadIndex() >= 0)
				{
					currentItemSelectionInputHandler.ShowItem(ItemEnum.PlaceHolder, GetClaimedGamepadIndex() > 0, _mCurrentlySelectedShopItemIndex + currentItemSelectionInputHandler.GetSubCategoryAmount());
				}
				if (!mShopHud.NonGamePadInputsPresent())
				{
					HighlightableShopObject subCategory = currentItemSelectionInputHandler.GetSubCategory(_mCurrentlySelectedShopItemIndex + currentItemSelectionInputHandler.GetSubCategoryAmount());
					if (subCategory != null)
					{
						subCategory.AddHighlight();
					}
				}
			}
			else if (GetClaimedGamepadIndex() >= 0 && currentItemSelectionInputHandler.CategoryShopItems.Length > 0)
			{
				// The new category may have fewer items; clamp so the old index stays valid. A
				// category without items has nothing to highlight here.
				_mCurrentlySelectedShopItemIndex = Mathf.Clamp(_mCurrentlySelectedShopItemIndex, 0, currentItemSelectionInputHandler.CategoryShopItems.Length - 1);
				// When other input types are present, the item is shown instead of highlighted.
				if (!mShopHud.NonGamePadInputsPresent())
				{
					currentItemSelectionInputHandler.GetShopHudItemForShopItem(currentItemSelectionInputHandler.CategoryShopItems[_mCurrentlySelectedShopItemIndex]).AddHighlight();
				}
				else
				{
					currentItemSelectionInputHandler.ShowItem(currentItemSelectionInputHandler.CategoryShopItems[_mCurrentlySelectedShopItemIndex].itemIdentifier, GetClaimedGamepadIndex() > 0);
				}
			}
		}
		else
		{
			// In tab mode, direction 0 refreshes the current tab without changing category.
			HandleCategorySelection(0);
		}
		if (GetClaimedGamepadIndex() >= 0)
		{
			GamePadController.GetGamePad(GetClaimedGamepadIndex()).UpdateGamePadHints();
		}
	}

	protected virtual void OnGamePadBecameActive()
	{
		// Acts only while the shop is on screen, a prop is placed, or an item is selected.
		if (!mShopHud.IsShopOnScreen() && ((mShopHud.GetCurrentItemSelectionInputHandler() == null || !(mShopHud.GetCurrentItemSelectionInputHandler().GetPlacedProp() != null)) && mShopHud.GetSelectedShopItem() == null))
		{
			return;
		}
		for (int i = 0; i < 1; i++)
		{
			GamePadDevice gamePad = GamePadController.GetGamePad(i);
			// An active pad not already held here is taken over, either from its current claimee
			// or by claiming it directly.
			if (!(!gamePad.IsActive() || gamePad.IsClaimedBy(this)))
			{
				if (gamePad.GetClaimee() != null)
				{
					gamePad.GetClaimee().GiveInputsToHandler(this);
				}
				else
				{
					ClaimControllerInput(gamePad.GetIndex());
				}
			}
		}
	}

	protected virtual void OnGamePadBecameInactive()
	{
		mShopHud.GetGamePadInputHandler().RemoveAllHighlights();
	}

	private void NavigateInShop(GamePadDevice gamePad)
	{
		// Stick and d-pad values are summed, so either one steers.
		Vector2 stickInput = new Vector2(gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogX) + gamePad.GetAxis(GamePadAxis.kAxisDPadX), gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogY) + gamePad.GetAxis(GamePadAxis.kAxisDPadY));
		// A length under 0.5 counts as released. The repeat timer resets, so the next push acts at
		// once.
		if (stickInput.sqrMagnitude < 0.25f)
		{
			mFirstInput = true;
			mLastInputTime = 0f;
			return;
		}
		Vector2 switchDirection = Constant.Vector2.zero;
		if (itemSelection)
		{
			// The category tabs stand right of the items: pushing right goes from the items to the
			// tabs; pushing left goes back.
			switchDirection = new Vector2(1f, 0f);
		}
		else
		{
			switchDirection = new Vector2(-1f, 0f);
		}
		// Negated so that stick up (positive y) steps to a lower index. For example, y = 0.8 gives
		// -1.
		int verticalDirection = Mathf.RoundToInt(Math.Sign(stickInput.y));
		verticalDirection *= -1;
		// A push within about 41 degrees of switchDirection (cosine above 0.75) toggles between
		// the list and the tabs.
		float switchAlignment = Vector2.Dot(stickInput.normalized, switchDirection);
		if (switchAlignment > 0.75f)
		{
			if (itemSelection)
			{
				// The item index is saved for the current category before leaving the list and
				// loaded again on the way back.
				StoreItemIndexForCategory(mCategorySelectionInputHandler.GetCategoryInDirection(0));
			}
			itemSelection = !itemSelection;
			RemoveAllHighlights();
			verticalDirection = 0;
			mLastInputTime = 0f;
			if (itemSelection)
			{
				LoadStoredItemIndexForCategory(mCategorySelectionInputHandler.GetCategoryInDirection(0));
			}
			if (GetClaimedGamepadIndex() >= 0)
			{
				GamePadController.GetGamePad(GetClaimedGamepadIndex()).UpdateGamePadHints();
			}
		}
		// After a switch, mLastInputTime is 0, so this passes at once; the step then has direction
		// 0 and only refreshes the highlight.
		if (!(Time.realtimeSinceStartup - mLastInputTime > 0.4f))
		{
			return;
		}
		if (itemSelection)
		{
			HandleItemSelection(verticalDirection);
		}
		else
		{
			HandleCategorySelection(verticalDirection);
		}
		// After the first step of a push, the next one waits 0.4 s. Later steps set the time 0.3 s
		// back, so a held stick repeats every 0.1 s.
		mLastInputTime = Time.realtimeSinceStartup - (mFirstInput ? 0f : 0.3f);
		mFirstInput = false;
		if (GetClaimedGamepadIndex() >= 0)
		{
			GamePadController.GetGamePad(GetClaimedGamepadIndex()).UpdateGamePadHints();
		}
	}

	private void HandleCategorySelection(int verticalDirection)
	{
		// Direction 0 keeps the category and only refreshes its tab highlight.
		RemoveAllHighlights();
		ShopItem.ShopItemCategory categoryInDirection = mCategorySelectionInputHandler.GetCategoryInDirection(verticalDirection);
		if (categoryInDirection != ShopItem.ShopItemCategory.kBackground)
		{
			mPreviousCategory = categoryInDirection;
			if (verticalDirection != 0)
			{
				mShopHud.ChangeCategory(categoryInDirection);
			}
			// Tabs are highlighted only while a controller is claimed here and no other input type
			// is present.
			if (mClaimedControllerInput.Count > 0 && !mShopHud.NonGamePadInputsPresent())
			{
				mCategorySelectionInputHandler.AddHighlightToCategory(categoryInDirection);
			}
		}
		else
		{
			// kBackground opens the environment popup, with AddHighlightToCurrentCategory as its
			// callback, instead of changing category.
			GlobalGameObjects.EnvironmentsManager.ShowEnvironmentSelectionPopup(mCategorySelectionInputHandler.AddHighlightToCurrentCategory);
		}
	}

	public void StoreItemIndexForCategory(ShopItem.ShopItemCategory category)
	{
		StoreItemIndexForCategory(category, _mCurrentlySelectedShopItemIndex);
	}

	public void StoreItemIndexForCategory(ShopItem.ShopItemCategory category, int index)
	{
		// Adds or overwrites, so each category keeps exactly one index.
		if (!mItemIndexForCategory.ContainsKey(category))
		{
			mItemIndexForCategory.Add(category, index);
		}
		else
		{
			mItemIndexForCategory[category] = index;
		}
	}

	public void LoadStoredItemIndexForCategory(ShopItem.ShopItemCategory category)
	{
		if (mItemIndexForCategory.ContainsKey(category))
		{
			_mCurrentlySelectedShopItemIndex = mItemIndexForCategory[category];
		}
		else
		{
			// A category with no stored index starts on its first subcategory. With no
			// subcategories, -0 gives the first item.
			_mCurrentlySelectedShopItemIndex = -mShopHud.GetCurrentItemSelectionInputHandler().GetSubCategoryAmount();
		}
	}

	public ShopHud GetShopHud()
	{
		return mShopHud;
	}

	public bool IsInItemSelection()
	{
		return itemSelection;
	}

	public void SetIsItemSelection(bool scrollUp)
	{
		// Already in the list, nothing changes. Entering with scrollUp puts the cursor on the
		// first subcategory, or on the first item when there are none, scrolls to the top and
		// highlights it.
		if (!itemSelection)
		{
			itemSelection = true;
			if (scrollUp)
			{
				RemoveAllHighlights();
				HighlightableShopObject highlightableShopObject = null;
				ItemSelectionInputHandler currentItemSelectionInputHandler = mShopHud.GetCurrentItemSelectionInputHandler();
				if (currentItemSelectionInputHandler.GetSubCategoryAmount() > 0)
				{
					highlightableShopObject = currentItemSelectionInputHandler.GetSubCategory(0);
					_mCurrentlySelectedShopItemIndex = -currentItemSelectionInputHandler.GetSubCategoryAmount();
				}
				else if (currentItemSelectionInputHandler.CategoryShopItems.Length > 0)
				{
					highlightableShopObject = currentItemSelectionInputHandler.GetShopHudItemForShopItem(currentItemSelectionInputHandler.CategoryShopItems[0]);
					_mCurrentlySelectedShopItemIndex = 0;
				}
				if (highlightableShopObject != null)
				{
					currentItemSelectionInputHandler.MoveToTop();
					highlightableShopObject.AddHighlight();
				}
			}
		}
	}

	public override void ClaimControllerInput(int number)
	{
		base.ClaimControllerInput(number);
		// Registers for the back button and with InputMaster as the claiming handler. Release
		// removes only the back-button registration.
		GlobalGameObjects.InputMaster.AddBackButtonReceiver(this);
		GlobalGameObjects.InputMaster.ClaimInputHandler(this);
	}

	public override void ReleaseControllerInput(int number)
	{
		base.ReleaseControllerInput(number);
		GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(this);
	}

	private void HandleItemSelection(int verticalDirection)
	{
		int previousIndex = _mCurrentlySelectedShopItemIndex;
		ItemSelectionInputHandler currentItemSelectionInputHandler = mShopHud.GetCurrentItemSelectionInputHandler();
		// Moves by the direction and clamps to the range -GetSubCategoryAmount() to
		// CategoryShopItems.Length - 1. With 2 subcategories and 5 items, -2 minus 1 stays -2 and
		// 4 plus 1 stays 4.
		_mCurrentlySelectedShopItemIndex += verticalDirection;
		if (_mCurrentlySelectedShopItemIndex < -currentItemSelectionInputHandler.GetSubCategoryAmount())
		{
			_mCurrentlySelectedShopItemIndex = -currentItemSelectionInputHandler.GetSubCategoryAmount();
		}
		if (_mCurrentlySelectedShopItemIndex >= currentItemSelectionInputHandler.CategoryShopItems.Length)
		{
			_mCurrentlySelectedShopItemIndex = currentItemSelectionInputHandler.CategoryShopItems.Length - 1;
		}
		// The old highlight is removed before the new one is set.
		if (previousIndex < 0)
		{
			HighlightableShopObject subCategory = currentItemSelectionInputHandler.GetSubCategory(previousIndex + currentItemSelectionInputHandler.GetSubCategoryAmount());
			if (subCategory != null)
			{
				subCategory.RemoveHighlight();
			}
		}
		else if (previousIndex < currentItemSelectionInputHandler.CategoryShopItems.Length)
		{
			currentItemSelectionInputHandler.GetShopHudItemForShopItem(currentItemSelectionInputHandler.CategoryShopItems[previousIndex]).RemoveHighlight();
		}
		// An empty category has an upper bound of -1, so the cursor lands on a subcategory. A
		// placeholder is shown for it only when items exist.
		if (_mCurrentlySelectedShopItemIndex < 0 || currentItemSelectionInputHandler.CategoryShopItems.Length == 0)
		{
			currentItemSelectionInputHandler.GetSubCategory(_mCurrentlySelectedShopItemIndex + currentItemSelectionInputHandler.GetSubCategoryAmount()).AddHighlight();
			if (currentItemSelectionInputHandler.CategoryShopItems.Length > 0)
			{
				currentItemSelectionInputHandler.ShowItem(ItemEnum.PlaceHolder, showHighlight: false, currentItemSelectionInputHandler.GetSubCategoryAmount() + _mCurrentlySelectedShopItemIndex);
			}
		}
		else
		{
			// An item cursor highlights its HUD entry and shows that item.
			currentItemSelectionInputHandler.GetShopHudItemForShopItem(currentItemSelectionInputHandler.CategoryShopItems[_mCurrentlySelectedShopItemIndex]).AddHighlight();
			currentItemSelectionInputHandler.ShowItem(currentItemSelectionInputHandler.CategoryShopItems[_mCurrentlySelectedShopItemIndex].itemIdentifier, GetClaimedGamepadIndex() > 0);
		}
	}

	private bool ShouldUseGamePad(GamePadDevice gamePad)
	{
		bool inUse = gamePad.IsClaimed();
		if (!inUse)
		{
			InputHandler claimee = gamePad.GetClaimee();
			inUse = claimee != null && claimee is PlaceablePropInputHandler;
		}
		return inUse;
	}

	public override Camera GetReferenceCamera()
	{
		return GlobalGameObjects.UICamera;
	}

	public override bool WantsToClaim()
	{
		return true;
	}

	/// <summary>
	/// Refused while the shop is moved out of the screen.
	/// </summary>
	protected override bool AllowResourceShopToBeOpened()
	{
		if (mShopHud.IsShopMovedOutOfScreen())
		{
			return false;
		}
		return true;
	}

	public void ActivateWithGamepad(GamePadDevice gamePad)
	{
		// Fires the shop chest's ActivateOnTap as a gamepad activation at a zero position. Does
		// nothing if the chest has no such component.
		ActivateOnTap activateOnTap = mShopHud.GetChest().GetComponent<ActivateOnTap>();
		if (activateOnTap != null)
		{
			activateOnTap.InvokeActivation(Constant.Vector3.zero, ActivateOnTap.ActivatedByInputMethod.kGamePad);
		}
	}

	public override void GiveInputsToHandler(InputHandler handler)
	{
		// A popup taking over the input also receives the cursor positions stored before the shop
		// opened, so its cursors start from there.
		base.GiveInputsToHandler(handler);
		PopupInputhandler popupInputhandler = handler as PopupInputhandler;
		if (popupInputhandler != null)
		{
			foreach (int key in mShopHud.cursorScreenPositionBeforeOpeningShop.Keys)
			{
				popupInputhandler.cursorScreenPositions[key] = mShopHud.cursorScreenPositionBeforeOpeningShop[key];
			}
		}
	}

	public void OnBackButtonPressed()
	{
		// Skipped in a frame marked by IgnoreInputForTheRestOfTheFrame.
		if (mIgnoredFrame == Time.frameCount)
		{
			return;
		}
		ItemSelectionInputHandler currentItemSelectionInputHandler = mShopHud.GetCurrentItemSelectionInputHandler();
		// Inside a subcategory, back returns to the parent category with the cursor in its item
		// list.
		if (ShopItemCategoryRelations.GetParentCategoryFor(currentItemSelectionInputHandler.category) != ShopItem.ShopItemCategory.kNone)
		{
			mShopHud.ChangeCategory(ShopItemCategoryRelations.GetParentCategoryFor(currentItemSelectionInputHandler.category));
			RemoveAllHighlights();
			currentItemSelectionInputHandler = mShopHud.GetCurrentItemSelectionInputHandler();
			itemSelection = true;
			// ChangeCategory has loaded the index stored for the parent, so it fits the parent's
			// layout.
			if (currentItemSelectionInputHandler.GetSubCategoryAmount() > 0 && _mCurrentlySelectedShopItemIndex < 0)
			{
				currentItemSelectionInputHandler.GetSubCategory(_mCurrentlySelectedShopItemIndex + currentItemSelectionInputHandler.GetSubCategoryAmount()).AddHighlight();
			}
			else
			{
				currentItemSelectionInputHandler.GetShopHudItemForShopItem(currentItemSelectionInputHandler.CategoryShopItems[_mCurrentlySelectedShopItemIndex]).AddHighlight();
			}
		}
		else
		{
			// At top level, back first clears a selected item. Otherwise it closes the shop,
			// restores the cursors and gives up all input, including the claim held with
			// InputMaster.
			if (mShopHud.GetSelectedShopItem() != null)
			{
				mShopHud.SetSelectedShopItem(null);
			}
			else
			{
				mShopHud.CloseShop();
				mShopHud.ResetCursorPositions();
				ReleaseAllInputs(false);
				GlobalGameObjects.InputMaster.ReleaseClaimedInput(this);
			}
			RemoveAllHighlights();
		}
	}

	public int GetBackButtonPriority()
	{
		return 4;
	}

	private bool isCursorInSubcategory()
	{
		// These cursor predicates read only itemSelection and the signed index. An index at or
		// past the item count is neither a consumable nor a prop.
		return _mCurrentlySelectedShopItemIndex < 0 && itemSelection;
	}

	private bool isCursorOnCategoryTab()
	{
		return !itemSelection && !isCursorOnBackButton();
	}

	private bool isCursorOnSheepItem()
	{
		bool onSheepItem = itemSelection;
		if (onSheepItem)
		{
			onSheepItem &= _mCurrentlySelectedShopItemIndex >= 0;
		}
		if (onSheepItem)
		{
			onSheepItem &= mShopHud.GetCurrentItemSelectionInputHandler().CategoryShopItems.Length > _mCurrentlySelectedShopItemIndex && mShopHud.GetCurrentItemSelectionInputHandler().CategoryShopItems[_mCurrentlySelectedShopItemIndex].itemType == ShopItem.ShopItemType.kTypeConsumableItem;
		}
		return onSheepItem;
	}

	private bool isCursorOnProp()
	{
		bool onProp = itemSelection;
		if (onProp)
		{
			onProp &= _mCurrentlySelectedShopItemIndex >= 0;
		}
		if (onProp)
		{
			onProp &= mShopHud.GetCurrentItemSelectionInputHandler().CategoryShopItems.Length > _mCurrentlySelectedShopItemIndex && mShopHud.GetCurrentItemSelectionInputHandler().CategoryShopItems[_mCurrentlySelectedShopItemIndex].itemType == ShopItem.ShopItemType.kTypePlaceableItem;
		}
		return onProp;
	}

	private bool isCursorOnBackButton()
	{
		// The cursor is on the back button only in tab mode while the last visited category is
		// kNone.
		bool onBackButton = !itemSelection;
		if (onBackButton)
		{
			onBackButton &= mPreviousCategory == ShopItem.ShopItemCategory.kNone;
		}
		return onBackButton;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// The null check lets destruction proceed when no InputMaster is present.
		if (GlobalGameObjects.InputMaster != null)
		{
			GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(this);
		}
	}
}
