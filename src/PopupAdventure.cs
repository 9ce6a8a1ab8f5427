/*
 * Shows a book-style popup that pages through the adventure pictures found so far and, when a
 * current adventure exists, one extra page describing that adventure and its reward. The static
 * Create picks a start index, and the instance Create builds the background, the buttons, the
 * first page and then the arrows, in that order. Only one Page exists at a time: UpdatePage builds
 * the next page, unloads and destroys the old one, then loads the new picture and moves the
 * content under mBackground. Arrows and gamepad triggers move currentIndex with wraparound, but
 * only in kShowAll mode with more than one page. When the fade-out finishes, the last page is
 * released.
 */
using System.Collections.Generic;
using galrerel;
using UnityEngine;

/// <summary>
/// The attribute names PopupGamepadModuleTriggerHandler as its module type, and the trigger
/// callbacks at the end of the class forward to the arrow handlers.
/// </summary>
[PopupHandleGamepadTrigger]
public class PopupAdventure : PopupChallengeBase, IGamepadTriggerHandler
{
	/// <summary>
	/// Only kShowAll turns on the arrows (see HasArrows), and kShowOnlyLatestPicture leaves the
	/// speech bubble off gallery pages.
	/// </summary>
	public enum ShowType
	{
		kShowAll,
		kShowOnlyCurrentAdventure,
		kShowOnlyLatestPicture
	}

	/// <summary>
	/// Holds one page: its content root, its index for the 1-based page label and, for gallery
	/// pages, a picture sprite that is loaded only when needed.
	/// </summary>
	public class Page
	{
		public GameObject content;

		public int index;

		public string pictureName;

		public string description;

		public Sprite sprite;

		public SpriteRenderer spriteRenderer;

		/// <summary>
		/// The renderer is detached first so it no longer points at the sprite. The field is
		/// cleared before unloading, so a second call finds sprite null and skips the unload.
		/// </summary>
		public void UnloadSprite()
		{
			if (spriteRenderer != null)
			{
				spriteRenderer.sprite = null;
			}
			if ((bool)sprite)
			{
				Sprite oldSprite = sprite;
				sprite = null;
				Resources.UnloadAsset(oldSprite.texture);
				Resources.UnloadAsset(oldSprite);
			}
		}

		/// <summary>
		/// Loads from the "AdventurePics/" folder under Resources, and only when a name is set and
		/// nothing is loaded yet. Adventure pages never set pictureName, so they get no sprite.
		/// </summary>
		public void LoadSprite()
		{
			if (!string.IsNullOrEmpty(pictureName) && sprite == null)
			{
				sprite = Resources.Load<Sprite>("AdventurePics/" + pictureName);
				if (spriteRenderer != null)
				{
					spriteRenderer.sprite = sprite;
				}
			}
		}
	}

	/// <summary>
	/// An index equal to adventurePicturesFound selects the adventure page, and any lower index
	/// selects a gallery picture.
	/// </summary>
	private int currentIndex;

	private bool showArrows;

	/// <summary>
	/// Set in the instance Create as pictures found, plus one when a current adventure exists.
	/// </summary>
	private int pageCount;

	private Page currentPage;

	private Page upcomingPage;

	private PopupQueue.PopupAdventureParameters parameters;

	private GameObject mOkButton;

	private GameObject mBackground;

	/// <summary>
	/// Anchors the popup root at the adventure book's world position.
	/// </summary>
	protected override Vector3 GetPositionForRootObject()
	{
		return GlobalGameObjects.AdventureDisplay.GetBook().transform.position;
	}

	/// <summary>
	/// A start index outside 0..adventurePicturesFound falls back to adventurePicturesFound. For
	/// example, with 3 pictures found, a startIndex of -1 or 7 becomes 3, the adventure page, while
	/// a startIndex of 2 stays 2.
	/// </summary>
	public static Popup Create(PopupQueue.PopupAdventureParameters param)
	{
		GameObject popupObject = new GameObject("Popup_Adventure");
		PopupAdventure popupAdventure = popupObject.AddComponent<PopupAdventure>();
		popupAdventure.parameters = param;
		if (param.startIndex < 0 || param.startIndex > GlobalGameObjects.AdventureDisplay.adventurePicturesFound)
		{
			popupAdventure.currentIndex = GlobalGameObjects.AdventureDisplay.adventurePicturesFound;
		}
		else
		{
			popupAdventure.currentIndex = param.startIndex;
		}
		popupAdventure.Create("ADVENTURE_QUEST_POPUP");
		return popupAdventure;
	}

	/// <summary>
	/// The order matters. mBackground and mOkButton must exist before UpdatePage, because the
	/// adventure page reads the OK button's child position and each page is parented to
	/// mBackground. The arrows come last, after pageCount is known.
	/// </summary>
	protected void Create(string analyticsHandler, System.Action callbackRemove = null)
	{
		if (parameters.ShouldPause)
		{
			Popup.StopTimeScale();
		}
		// Example: 4 pictures plus a current adventure give 5 pages, indices 0 to 4, and index 4
		// is the adventure page.
		pageCount = GlobalGameObjects.AdventureDisplay.adventurePicturesFound;
		if (GlobalGameObjects.ChallengeController.currentAdventure != null)
		{
			pageCount++;
		}
		mLayer = LayerID.UI;
		mPopupBorder = 0.5f;
		mPopupSize = new Vector2(1.5f, 0.9f);
		// With a height of 0.9, the headline height is 0.12375 and the offset is 0.0675.
		mHeadLineHeight = mPopupSize.y * 0.1375f;
		mOffset = mPopupSize.y * 0.075f;
		base.gameObject.layer = mLayer;
		PopupAdventure popupAdventure = GetComponent<PopupAdventure>();
		popupAdventure.mPauseGame = parameters.ShouldPause;
		popupAdventure.mSoundAppear = "sfx_popup_challenge_appears";
		popupAdventure.mSoundDisappear = "sfx_popup_challenge_disappears";
		// The back button runs the same confirm callback that is handed to the OK button.
		popupAdventure.backbuttonCallback += parameters.CallbackConfirm;
		mBackground = CreateBackgroundWithEyes(mPopupSize, mPopupBorder);
		AddButtons(mBackground);
		SetUILayerForChildren(mBackground);
		UpdatePage();
		CreateArrows(mBackground);
		GoogleAnalyticsHandler.LogView(analyticsHandler);
	}

	protected override GameObject CreateBackground(Vector2 size, float borderDistance)
	{
		StretchBox stretchBox = new StretchBox(size.x, size.y, borderDistance, PopupConfiguration.AdventureStretchbox(), PopupConfiguration.AdventureMaterial(), false);
		return stretchBox.gameObject;
	}

	private void CreatePageCount(int index, GameObject carrier)
	{
		GameObject numberCarrier = new GameObject("NumberCarrier");
		CCText numberText = numberCarrier.AddComponent<CCText>();
		numberText.transform.parent = carrier.transform;
		numberText.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
		numberText.VerticalAnchor = CCText.VerticalAnchorMode.Bottom;
		// The label is 1-based, so index 0 shows "1".
		Popup.SetUpTextBox(numberText, (index + 1).ToString(), PopupConfiguration.AdventurePageNumberMaterial());
		numberText.Font = BitmapManager.smallNumberFont;
		Popup.FitTextBoxInSpace(numberText, FONT_SIZE_TEXT, 0.2f, FONT_SIZE_TEXT);
		numberText.gameObject.transform.localPosition = new Vector3(0.15f, 0.125f, -0.05f);
	}

	private void CreateEyes(GameObject carrier)
	{
		// Centers the eyes horizontally just below the top edge, at y = 0.9 - 0.0365 = 0.8635.
		Vector3 position = new Vector3(mPopupSize.x * 0.5f, mPopupSize.y - 0.0365f, -0.05f);
		GameObject eyes = Object.Instantiate(PopupConfiguration.AdventureBookEyesPrefab(), position, Quaternion.identity);
		eyes.transform.parent = carrier.transform;
	}

	protected GameObject CreateBackgroundWithEyes(Vector2 size, float border)
	{
		GameObject background = new GameObject("Background");
		GameObject box = CreateBackground(size, border);
		box.transform.parent = background.transform;
		background.transform.parent = base.transform;
		CreateEyes(background);
		// The anchor point is the screen's horizontal center and 52.5% of the screen height left
		// after the ad height, one unit in front of the UI camera. Children are laid out in local
		// coordinates from 0 to mPopupSize, so subtracting half the size centers the popup on that
		// point.
		Vector3 position = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3((float)Screen.width * 0.5f, (float)(Screen.height - Config.GetAdHeight(true)) * 0.525f, 1f));
		position.x -= mPopupSize.x * 0.5f;
		position.y -= mPopupSize.y * 0.5f;
		background.transform.position = position;
		return background;
	}

	/// <summary>
	/// Works like CreateBackgroundWithEyes, but adds a page number instead of the eyes and centers
	/// the popup at 50% height.
	/// </summary>
	protected GameObject CreateBackgroundWithPageCount(Vector2 size, int index, float border)
	{
		GameObject background = new GameObject("Background");
		GameObject box = CreateBackground(size, border);
		box.transform.parent = background.transform;
		background.transform.parent = base.transform;
		CreatePageCount(index, background);
		Vector3 position = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3((float)Screen.width * 0.5f, (float)(Screen.height - Config.GetAdHeight(true)) * 0.5f, 1f));
		position.x -= mPopupSize.x * 0.5f;
		position.y -= mPopupSize.y * 0.5f;
		background.transform.position = position;
		return background;
	}

	/// <summary>
	/// When resourceAmount is 0 or less, the method returns an empty "Rewards" object, still
	/// parented to parentTransform.
	/// </summary>
	protected GameObject CreateFreeItemBox(Vector2 size, Transform parentTransform, Sprite rewardIcon, Sprite rewardOverlayIcon, Color rewardOverlayColor, int resourceAmount, float border)
	{
		GameObject rewards = new GameObject("Rewards");
		if (resourceAmount > 0)
		{
			StretchBox stretchBox = new StretchBox(size.x, size.y, border, PopupConfiguration.PopupBackgroundOverlaySprite(), PopupConfiguration.PopupBackgroundMaterial(), true);
			stretchBox.gameObject.transform.parent = rewards.transform;
			Vector2 amountSpace = new Vector2(size.x * 0.25f, size.y * 0.925f);
			float iconGap = 0.02f;
			GameObject resourceRoot = null;
			resourceRoot = new GameObject("ResourceRoot");
			resourceRoot.transform.parent = rewards.transform;
			SpriteRenderer iconRenderer = resourceRoot.AddComponent<SpriteRenderer>();
			iconRenderer.sprite = rewardIcon;
			// Scales the icon so that it stands 1.4 times the box height.
			resourceRoot.transform.localScale = Vector3.one * (size.y / iconRenderer.bounds.size.y) * 1.4f;
			resourceRoot.transform.localPosition = new Vector3(size.x * 0.5f - iconRenderer.bounds.size.x * 0.5f - iconGap, size.y * 0.5f, -0.05f);
			if (rewardOverlayIcon != null)
			{
				GameObject overlay = new GameObject("Overlay");
				overlay.transform.parent = resourceRoot.transform;
				overlay.transform.localScale = Vector3.one;
				overlay.transform.localPosition = new Vector3(0f, 0f, -0.001f);
				SpriteRenderer overlayRenderer = overlay.AddComponent<SpriteRenderer>();
				overlayRenderer.sprite = rewardOverlayIcon;
				overlayRenderer.color = rewardOverlayColor;
			}
			GameObject amountObject = new GameObject("ResourceAmount");
			CCText amountText = amountObject.AddComponent<CCText>();
			amountText.transform.parent = rewards.transform;
			amountText.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
			amountText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
			Popup.SetUpTextBox(amountText, resourceAmount.ToString(), PopupConfiguration.AdventureRewardNumberMaterial());
			amountText.Alignment = CCText.AlignmentMode.Left;
			Popup.FitTextBoxInSpace(amountText, amountSpace.x, amountSpace.y, 0.15f);
			// The amount sits just right of the box center, left-anchored, 0.01 above the icon's
			// center.
			amountText.gameObject.transform.localPosition = new Vector3(size.x * 0.5f + 0.05f, resourceRoot.transform.localPosition.y + 0.01f, resourceRoot.transform.localPosition.z);
		}
		rewards.transform.parent = parentTransform;
		return rewards;
	}

	protected GameObject CreateAdventureDescriptionBox(Vector2 size, float border)
	{
		GameObject descriptionBox = new GameObject("Description");
		descriptionBox.layer = mLayer;
		StretchBox stretchBox = new StretchBox(size.x, size.y, border, PopupConfiguration.ChallengeDescriptionBackgroundOverlay(), PopupConfiguration.PopupBackgroundMaterial());
		stretchBox.SetColor(new Color32(228, 216, 175, byte.MaxValue));
		stretchBox.gameObject.transform.parent = descriptionBox.transform;
		stretchBox.gameObject.layer = mLayer;
		GameObject blobs = Object.Instantiate(PopupConfiguration.AdventureBookBlobs(), Vector3.zero, Quaternion.identity);
		blobs.transform.SetParent(stretchBox.gameObject.transform, false);
		GameObject icon = new GameObject("Icon");
		icon.layer = mLayer;
		icon.transform.parent = descriptionBox.transform;
		icon.transform.localPosition = new Vector3(size.y * 0.5f, size.y * 0.5f, -0.05f);
		SpriteRenderer iconRenderer = icon.AddComponent<SpriteRenderer>();
		iconRenderer.sprite = parameters.TargetIcon;
		// Scales the icon so that its longer side fills 80% of the box height.
		icon.transform.localScale = Vector3.one * (size.y * 0.8f / Mathf.Max(iconRenderer.bounds.size.x, iconRenderer.bounds.size.y));
		if (parameters.OverlayIcon != null)
		{
			GameObject overlay = new GameObject("overlay");
			overlay.transform.parent = icon.transform;
			overlay.layer = LayerID.UI;
			overlay.transform.localPosition = Vector3.back * FONT_SIZE_TEXT;
			overlay.transform.localScale = Vector3.one;
			SpriteRenderer overlayRenderer = overlay.AddComponent<SpriteRenderer>();
			overlayRenderer.sprite = parameters.OverlayIcon;
			overlayRenderer.color = parameters.OverlayColor;
		}
		if (parameters.TargetAmount > 0)
		{
			GameObject amountObject = new GameObject("TextAmount");
			amountObject.layer = mLayer;
			CCText amountText = amountObject.AddComponent<CCText>();
			amountText.transform.parent = descriptionBox.transform;
			amountText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
			amountText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
			// The target amount shows as "x N" near the top edge, tilted by 8 degrees.
			Popup.SetUpTextBox(amountText, $"x {parameters.TargetAmount}", GlobalGameObjects.PopupProvider.materialChallengeAmount);
			Vector2 amountSpace = new Vector2(size.x * 0.25f, size.y * 0.35f);
			Popup.FitTextBoxInSpace(amountText, amountSpace.x, amountSpace.y, 0.15f);
			amountText.gameObject.transform.localPosition = new Vector3(amountSpace.x * 0.25f, size.y, -0.075f);
			amountText.gameObject.transform.localRotation = Quaternion.Euler(0f, 0f, 8f);
		}
		GameObject descriptionObject = new GameObject("TextDescription");
		descriptionObject.layer = mLayer;
		CCText descriptionText = descriptionObject.AddComponent<CCText>();
		descriptionText.transform.parent = descriptionBox.transform;
		descriptionText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		descriptionText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		Popup.SetUpTextBox(descriptionText, parameters.Description, PopupConfiguration.AdventureDescriptionMaterial());
		Dictionary<string, string> textParams = new Dictionary<string, string>();
		// The "number" parameter passes the target amount into the localized description.
		textParams.Add("number", parameters.TargetAmount.ToString());
		descriptionText.Text = Language.GetStringWithParams(parameters.Description, textParams);
		// The text gets the width left after a square icon area of size.y, at 90%. With the
		// adventure page's size (1.125, 0.36), that is 0.6885 by 0.27, centered at x = 0.7425.
		Vector2 descriptionSpace = new Vector2((size.x - size.y) * 0.9f, size.y * 0.75f);
		Popup.FitTextBoxInSpace(descriptionText, descriptionSpace.x, descriptionSpace.y, FONT_SIZE_TEXT);
		descriptionText.gameObject.transform.localPosition = new Vector3(size.y + (size.x - size.y) * 0.5f, size.y * 0.55f, -0.075f);
		return descriptionBox;
	}

	private Page CreateAdventurePage()
	{
		Page page = new Page();
		// The adventure page always takes the index after the last picture, so its label shows
		// picturesFound + 1.
		page.index = GlobalGameObjects.AdventureDisplay.adventurePicturesFound;
		GameObject pageContent = new GameObject("AdventurePage");
		page.content = pageContent;
		float border = FONT_SIZE_TEXT;
		Vector2 descriptionSize = new Vector2(mPopupSize.x * 0.75f, mPopupSize.y * 0.4f);
		float topMargin = mPopupSize.y * 0.175f;
		GameObject descriptionBox = CreateAdventureDescriptionBox(descriptionSize, border);
		descriptionBox.transform.parent = pageContent.transform;
		// With a popup of 1.5 by 0.9, this puts the box at x = 0.1875 (centered) and y = 0.9 -
		// 0.36 - 0.1575 = 0.3825.
		descriptionBox.transform.localPosition = new Vector3((mPopupSize.x - descriptionSize.x) * 0.5f, mPopupSize.y - descriptionSize.y - topMargin, -0.01f);
		CreatePageCount(page.index, pageContent);
		Vector2 size = new Vector2(mPopupSize.x * 0.35f, 0.15f);
		GameObject rewards = CreateFreeItemBox(size, pageContent.transform, parameters.rewardIcon, parameters.rewardOverlayIcon, parameters.rewardOverlayColor, parameters.SolvedResourceAmount, FONT_SIZE_TEXT);
		// The vertical position comes from the OK button's first child, so AddButtons must have
		// run first.
		rewards.transform.localPosition = new Vector3(mPopupSize.x * 0.5f - size.x * 0.667f, mOkButton.transform.GetChild(0).localPosition.y - size.y * 0.5f, -0.075f);
		SetUILayerForChildren(pageContent);
		return page;
	}

	private void AddButtons(GameObject root)
	{
		float buttonScale = 0.275f;
		mOkButton = GetButtons(mPopupSize, buttonScale, parameters.CallbackConfirm, parameters.ShouldPause, mPopupBorder);
		mOkButton.transform.SetParent(root.transform, false);
	}

	private Page CreateGalleryPage(int index)
	{
		Page page = new Page();
		GameObject pageContent = new GameObject("GalleryPage");
		page.content = pageContent;
		page.index = index;
		// The picture name is only stored here; LoadSprite in UpdatePage loads the sprite after
		// the old page is unloaded.
		page.description = GlobalGameObjects.AdventureDisplay.GetAdventurePictureDescription(index);
		page.pictureName = GlobalGameObjects.AdventureDisplay.GetAdventurePictureSpriteName(index);
		GameObject picture = new GameObject("Picture");
		picture.transform.parent = pageContent.transform;
		page.spriteRenderer = picture.AddComponent<SpriteRenderer>();
		picture.transform.localPosition = new Vector3(mPopupSize.x * 0.5f, mPopupSize.y * 0.5f, -0.01f);
		picture.transform.localScale = Vector3.one * 0.18f;
		CreatePageCount(index, pageContent);
		// kShowOnlyLatestPicture shows the picture without the speech bubble.
		if (parameters.showType != ShowType.kShowOnlyLatestPicture)
		{
			Vector2 size = new Vector2(mPopupSize.x * 1.5f, mPopupSize.y * 0.5f);
			GameObject txtCarrier;
			GameObject _;
			GameObject bubble = PopupSpeechbubble.CreateBackgroundWithText(ref size, page.description, size.x * 0.025f, false, out txtCarrier, out _);
			bubble.transform.parent = pageContent.transform;
			// The bubble points at a screen point taken from the page's horizontal center, 20% up
			// its height.
			Vector3 screenTarget = GlobalGameObjects.UICamera.WorldToScreenPoint(pageContent.transform.position + new Vector3(mPopupSize.x * 0.5f, mPopupSize.y * 0.2f, 0f));
			PopupSpeechbubble.PlaceOnTarget(bubble, size, screenTarget, 0.0f, true, true);
		}
		SetUILayerForChildren(pageContent);
		return page;
	}

	/// <summary>
	/// Includes the root itself. By default, GetComponentsInChildren skips inactive children.
	/// </summary>
	private void SetUILayerForChildren(GameObject root)
	{
		Transform[] transforms = root.GetComponentsInChildren<Transform>();
		for (int i = 0; i < transforms.Length; i++)
		{
			transforms[i].gameObject.layer = mLayer;
		}
	}

	/// <summary>
	/// Example: with 3 pictures found, index 3 builds the adventure page, and indices 0 to 2 build
	/// gallery pages.
	/// </summary>
	private Page CreatePage(int index)
	{
		if (index == GlobalGameObjects.AdventureDisplay.adventurePicturesFound)
		{
			return CreateAdventurePage();
		}
		return CreateGalleryPage(index);
	}

	/// <summary>
	/// The arrows work only in kShowAll mode, and only when there are at least two pages to move
	/// between.
	/// </summary>
	private bool HasArrows()
	{
		if (parameters.showType == ShowType.kShowAll && pageCount > 1)
		{
			return true;
		}
		return false;
	}

	private void CreateArrows(GameObject root)
	{
		if (HasArrows())
		{
			GameObject arrowCarrier = new GameObject("ArrowCarrier");
			arrowCarrier.transform.SetParent(root.transform, false);
			// Both arrows use the left-arrow sprite. The right one is mirrored by a 180-degree
			// turn about Y, and they sit 0.99 either side of the center.
			GameObject leftArrow = BasicButton.CreateButton("ButtonLeftArrow", PopupConfiguration.AdventureArrowLeft(), ArrowLeft, arrowCarrier.transform, 13000f);
			leftArrow.transform.localPosition = new Vector3(-0.99f + mPopupSize.x * 0.5f, mPopupSize.y * 0.525f, -1.7f);
			leftArrow.transform.localScale = Vector3.one * 0.3f;
			GameObject rightArrow = BasicButton.CreateButton("ButtonRightArrow", PopupConfiguration.AdventureArrowLeft(), ArrowRight, arrowCarrier.transform, 13000f);
			rightArrow.transform.localPosition = new Vector3(0.99f + mPopupSize.x * 0.5f, mPopupSize.y * 0.525f, -1.7f);
			rightArrow.transform.eulerAngles = new Vector3(0f, 180f, 0f);
			rightArrow.transform.localScale = Vector3.one * 0.3f;
			SetUILayerForChildren(arrowCarrier);
		}
	}

	/// <summary>
	/// Releases the sprite and content of the page still shown, so that no picture stays loaded
	/// after the popup closes.
	/// </summary>
	protected override void OnFadeOutFinished()
	{
		if (currentPage != null)
		{
			currentPage.UnloadSprite();
			Object.Destroy(currentPage.content);
		}
		currentPage = null;
	}

	/// <summary>
	/// The new page is built before the old one is destroyed, and its sprite is loaded only after
	/// the old sprite is unloaded, so at most one picture is loaded at a time. SetParent with
	/// worldPositionStays false keeps the page's local layout relative to mBackground.
	/// </summary>
	private void UpdatePage()
	{
		upcomingPage = CreatePage(currentIndex);
		if (currentPage != null)
		{
			currentPage.UnloadSprite();
			Object.Destroy(currentPage.content);
		}
		currentPage = upcomingPage;
		upcomingPage.LoadSprite();
		currentPage.content.transform.SetParent(mBackground.transform, false);
	}

	/// <summary>
	/// Wraps to the last page. With pageCount 5, moving left from index 0 goes to index 4.
	/// </summary>
	public void ArrowLeft()
	{
		if (HasArrows())
		{
			currentIndex--;
			if (currentIndex < 0)
			{
				currentIndex = pageCount - 1;
			}
			UpdatePage();
		}
	}

	/// <summary>
	/// Wraps to the first page. With pageCount 5, moving right from index 4 goes to index 0.
	/// </summary>
	public void ArrowRight()
	{
		if (HasArrows())
		{
			currentIndex++;
			if (currentIndex > pageCount - 1)
			{
				currentIndex = 0;
			}
			UpdatePage();
		}
	}

	/// <summary>
	/// The gamepad triggers share the arrows' HasArrows guard, so they do nothing when the arrows
	/// are hidden.
	/// </summary>
	public void OnLeftTriggerPressed()
	{
		ArrowLeft();
	}

	public void OnRightTriggerPressed()
	{
		ArrowRight();
	}
}
