using System.Collections.Generic;
using galrerel;
using UnityEngine;

/// <summary>
/// The attribute marks this popup as needing the gamepad trigger module, so the triggers reach
/// OnLeftTriggerPressed and OnRightTriggerPressed.
/// </summary>
[PopupHandleGamepadTrigger]
public class PopupAdventure : PopupChallengeBase, IGamepadTriggerHandler
{
	/// <summary>
	/// Only kShowAll enables the arrows; kShowOnlyLatestPicture also hides the description bubble
	/// on gallery pages.
	/// </summary>
	public enum ShowType
	{
		kShowAll,
		kShowOnlyCurrentAdventure,
		kShowOnlyLatestPicture
	}

	/// <summary>
	/// One page of the book; content owns its GameObjects and the sprite is loaded only while the
	/// page is shown.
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
		/// The renderer is cleared before the unload so it never points at a freed asset; the field
		/// is nulled first so a second call does nothing.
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
				// The texture is unloaded separately because unloading the Sprite alone would
				// leave its texture in memory.
				Resources.UnloadAsset(oldSprite.texture);
				Resources.UnloadAsset(oldSprite);
			}
		}

		/// <summary>
		/// Empty pictureName means an adventure page with nothing to load; a sprite already loaded
		/// is not loaded again.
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

	private int currentIndex;

	private bool showArrows;

	private int pageCount;

	private Page currentPage;

	private Page upcomingPage;

	private PopupQueue.PopupAdventureParameters parameters;

	private GameObject mOkButton;

	private GameObject mBackground;

	protected override Vector3 GetPositionForRootObject()
	{
		return GlobalGameObjects.AdventureDisplay.GetBook().transform.position;
	}

	public static Popup Create(PopupQueue.PopupAdventureParameters param)
	{
		GameObject gameObject = new GameObject("Popup_Adventure");
		PopupAdventure popupAdventure = gameObject.AddComponent<PopupAdventure>();
		popupAdventure.parameters = param;
		// Any start index outside 0..picturesFound falls back to picturesFound, the slot just
		// after the last collected picture.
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
	/// Order matters: pageCount must exist before UpdatePage, and AddButtons must run before
	/// UpdatePage because the adventure page is placed relative to mOkButton.
	/// </summary>
	protected void Create(string analyticsHandler, System.Action callbackRemove = null)
	{
		if (parameters.ShouldPause)
		{
			Popup.StopTimeScale();
		}
		// Pages 0..found-1 are collected pictures; one extra page at index found shows the running
		// adventure. With 3 pictures and an adventure, pageCount is 4.
		pageCount = GlobalGameObjects.AdventureDisplay.adventurePicturesFound;
		if (GlobalGameObjects.ChallengeController.currentAdventure != null)
		{
			pageCount++;
		}
		mLayer = LayerID.UI;
		mPopupBorder = 0.5f;
		mPopupSize = new Vector2(1.5f, 0.9f);
		mHeadLineHeight = mPopupSize.y * 0.1375f;
		mOffset = mPopupSize.y * 0.075f;
		base.gameObject.layer = mLayer;
		PopupAdventure component = GetComponent<PopupAdventure>();
		component.mPauseGame = parameters.ShouldPause;
		component.mSoundAppear = "sfx_popup_challenge_appears";
		component.mSoundDisappear = "sfx_popup_challenge_disappears";
		component.backbuttonCallback += parameters.CallbackConfirm;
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
		GameObject gameObject = new GameObject("NumberCarrier");
		CCText cCText = gameObject.AddComponent<CCText>();
		cCText.transform.parent = carrier.transform;
		cCText.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
		cCText.VerticalAnchor = CCText.VerticalAnchorMode.Bottom;
		Popup.SetUpTextBox(cCText, (index + 1).ToString(), PopupConfiguration.AdventurePageNumberMaterial());
		cCText.Font = BitmapManager.smallNumberFont;
		Popup.FitTextBoxInSpace(cCText, FONT_SIZE_TEXT, 0.2f, FONT_SIZE_TEXT);
		cCText.gameObject.transform.localPosition = new Vector3(0.15f, 0.125f, -0.05f);
	}

	private void CreateEyes(GameObject carrier)
	{
		Vector3 position = new Vector3(mPopupSize.x * 0.5f, mPopupSize.y - 0.0365f, -0.05f);
		GameObject gameObject = (GameObject)Object.Instantiate(PopupConfiguration.AdventureBookEyesPrefab(), position, Quaternion.identity);
		gameObject.transform.parent = carrier.transform;
	}

	protected GameObject CreateBackgroundWithEyes(Vector2 size, float border)
	{
		GameObject gameObject = new GameObject("Background");
		GameObject gameObject2 = CreateBackground(size, border);
		gameObject2.transform.parent = gameObject.transform;
		gameObject.transform.parent = base.transform;
		CreateEyes(gameObject);
		// Centres on the screen area above the ad, slightly above middle (0.525), then shifts by
		// half the popup size because the background is anchored at its lower-left corner.
		Vector3 vector = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3((float)Screen.width * 0.5f, (float)(Screen.height - Config.GetAdHeight(true)) * 0.525f, 1f));
		vector.x -= mPopupSize.x * 0.5f;
		vector.y -= mPopupSize.y * 0.5f;
		gameObject.transform.position = vector;
		return gameObject;
	}

	protected GameObject CreateBackgroundWithPageCount(Vector2 size, int index, float border)
	{
		GameObject gameObject = new GameObject("Background");
		GameObject gameObject2 = CreateBackground(size, border);
		gameObject2.transform.parent = gameObject.transform;
		gameObject.transform.parent = base.transform;
		CreatePageCount(index, gameObject);
		// Same placement as the eyes background but vertically centred (0.5).
		Vector3 vector = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3((float)Screen.width * 0.5f, (float)(Screen.height - Config.GetAdHeight(true)) * 0.5f, 1f));
		vector.x -= mPopupSize.x * 0.5f;
		vector.y -= mPopupSize.y * 0.5f;
		gameObject.transform.position = vector;
		return gameObject;
	}

	/// <summary>
	/// With resourceAmount of zero or less only an empty "Rewards" node is returned, so callers can
	/// always position it.
	/// </summary>
	protected GameObject CreateFreeItemBox(Vector2 size, Transform parentTransform, Sprite rewardIcon, Sprite rewardOverlayIcon, Color rewardOverlayColor, int resourceAmount, float border)
	{
		GameObject gameObject = new GameObject("Rewards");
		if (resourceAmount > 0)
		{
			StretchBox stretchBox = new StretchBox(size.x, size.y, border, PopupConfiguration.PopupBackgroundOverlaySprite(), PopupConfiguration.PopupBackgroundMaterial(), true);
			stretchBox.gameObject.transform.parent = gameObject.transform;
			Vector2 vector = new Vector2(size.x * 0.25f, size.y * 0.925f);
			float num = 0.02f;
			GameObject gameObject2 = null;
			gameObject2 = new GameObject("ResourceRoot");
			gameObject2.transform.parent = gameObject.transform;
			SpriteRenderer spriteRenderer = gameObject2.AddComponent<SpriteRenderer>();
			spriteRenderer.sprite = rewardIcon;
			// Scales the icon to 1.4 times the box height; bounds are read before scaling, so the
			// following position uses the unscaled width.
			gameObject2.transform.localScale = Vector3.one * (size.y / spriteRenderer.bounds.size.y) * 1.4f;
			gameObject2.transform.localPosition = new Vector3(size.x * 0.5f - spriteRenderer.bounds.size.x * 0.5f - num, size.y * 0.5f, -0.05f);
			if (rewardOverlayIcon != null)
			{
				GameObject gameObject3 = new GameObject("Overlay");
				gameObject3.transform.parent = gameObject2.transform;
				gameObject3.transform.localScale = Vector3.one;
				gameObject3.transform.localPosition = new Vector3(0f, 0f, -0.001f);
				SpriteRenderer spriteRenderer2 = gameObject3.AddComponent<SpriteRenderer>();
				spriteRenderer2.sprite = rewardOverlayIcon;
				spriteRenderer2.color = rewardOverlayColor;
			}
			GameObject gameObject4 = new GameObject("ResourceAmount");
			CCText cCText = gameObject4.AddComponent<CCText>();
			cCText.transform.parent = gameObject.transform;
			cCText.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
			cCText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
			Popup.SetUpTextBox(cCText, resourceAmount.ToString(), PopupConfiguration.AdventureRewardNumberMaterial());
			cCText.Alignment = CCText.AlignmentMode.Left;
			Popup.FitTextBoxInSpace(cCText, vector.x, vector.y, 0.15f);
			cCText.gameObject.transform.localPosition = new Vector3(size.x * 0.5f + 0.05f, gameObject2.transform.localPosition.y + 0.01f, gameObject2.transform.localPosition.z);
		}
		gameObject.transform.parent = parentTransform;
		return gameObject;
	}

	protected GameObject CreateAdventureDescriptionBox(Vector2 size, float border)
	{
		GameObject gameObject = new GameObject("Description");
		gameObject.layer = mLayer;
		StretchBox stretchBox = new StretchBox(size.x, size.y, border, PopupConfiguration.ChallengeDescriptionBackgroundOverlay(), PopupConfiguration.PopupBackgroundMaterial());
		stretchBox.SetColor(new Color32(228, 216, 175, byte.MaxValue));
		stretchBox.gameObject.transform.parent = gameObject.transform;
		stretchBox.gameObject.layer = mLayer;
		GameObject gameObject2 = (GameObject)Object.Instantiate(PopupConfiguration.AdventureBookBlobs(), Vector3.zero, Quaternion.identity);
		gameObject2.transform.SetParent(stretchBox.gameObject.transform, false);
		GameObject gameObject3 = new GameObject("Icon");
		gameObject3.layer = mLayer;
		gameObject3.transform.parent = gameObject.transform;
		gameObject3.transform.localPosition = new Vector3(size.y * 0.5f, size.y * 0.5f, -0.05f);
		SpriteRenderer spriteRenderer = gameObject3.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = parameters.TargetIcon;
		// Fits the icon's larger side into 80% of the box height, keeping the aspect ratio.
		gameObject3.transform.localScale = Vector3.one * (size.y * 0.8f / Mathf.Max(spriteRenderer.bounds.size.x, spriteRenderer.bounds.size.y));
		if (parameters.OverlayIcon != null)
		{
			GameObject gameObject4 = new GameObject("overlay");
			gameObject4.transform.parent = gameObject3.transform;
			gameObject4.layer = LayerID.UI;
			gameObject4.transform.localPosition = Vector3.back * FONT_SIZE_TEXT;
			gameObject4.transform.localScale = Vector3.one;
			SpriteRenderer spriteRenderer2 = gameObject4.AddComponent<SpriteRenderer>();
			spriteRenderer2.sprite = parameters.OverlayIcon;
			spriteRenderer2.color = parameters.OverlayColor;
		}
		if (parameters.TargetAmount > 0)
		{
			GameObject amountObject = new GameObject("TextAmount");
			amountObject.layer = mLayer;
			CCText cCText = amountObject.AddComponent<CCText>();
			cCText.transform.parent = gameObject.transform;
			cCText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
			cCText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
			Popup.SetUpTextBox(cCText, $"x {parameters.TargetAmount}", GlobalGameObjects.PopupProvider.materialChallengeAmount);
			Vector2 vector = new Vector2(size.x * 0.25f, size.y * 0.35f);
			Popup.FitTextBoxInSpace(cCText, vector.x, vector.y, 0.15f);
			cCText.gameObject.transform.localPosition = new Vector3(vector.x * 0.25f, size.y, -0.075f);
			cCText.gameObject.transform.localRotation = Quaternion.Euler(0f, 0f, 8f);
		}
		GameObject descriptionObject = new GameObject("TextDescription");
		descriptionObject.layer = mLayer;
		CCText cCText2 = descriptionObject.AddComponent<CCText>();
		cCText2.transform.parent = gameObject.transform;
		cCText2.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		cCText2.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		Popup.SetUpTextBox(cCText2, parameters.Description, PopupConfiguration.AdventureDescriptionMaterial());
		// The description is set first by SetUpTextBox and then replaced with the localized text,
		// where {number} becomes TargetAmount.
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("number", parameters.TargetAmount.ToString());
		cCText2.Text = Language.GetStringWithParams(parameters.Description, dictionary);
		// The text fills the area right of the square icon slot (width minus height), using 90% of
		// it.
		Vector2 vector2 = new Vector2((size.x - size.y) * 0.9f, size.y * 0.75f);
		Popup.FitTextBoxInSpace(cCText2, vector2.x, vector2.y, FONT_SIZE_TEXT);
		cCText2.gameObject.transform.localPosition = new Vector3(size.y + (size.x - size.y) * 0.5f, size.y * 0.55f, -0.075f);
		return gameObject;
	}

	private Page CreateAdventurePage()
	{
		Page page = new Page();
		// The adventure page always sits at index picturesFound, matching the check in CreatePage.
		page.index = GlobalGameObjects.AdventureDisplay.adventurePicturesFound;
		GameObject gameObject = new GameObject("AdventurePage");
		page.content = gameObject;
		float border = FONT_SIZE_TEXT;
		Vector2 vector = new Vector2(mPopupSize.x * 0.75f, mPopupSize.y * 0.4f);
		float num = mPopupSize.y * 0.175f;
		GameObject gameObject2 = CreateAdventureDescriptionBox(vector, border);
		gameObject2.transform.parent = gameObject.transform;
		gameObject2.transform.localPosition = new Vector3((mPopupSize.x - vector.x) * 0.5f, mPopupSize.y - vector.y - num, -0.01f);
		CreatePageCount(page.index, gameObject);
		Vector2 size = new Vector2(mPopupSize.x * 0.35f, 0.15f);
		GameObject gameObject3 = CreateFreeItemBox(size, gameObject.transform, parameters.rewardIcon, parameters.rewardOverlayIcon, parameters.rewardOverlayColor, parameters.SolvedResourceAmount, FONT_SIZE_TEXT);
		// Aligns the reward box with the first child of the OK button, so mOkButton must already
		// exist.
		gameObject3.transform.localPosition = new Vector3(mPopupSize.x * 0.5f - size.x * 0.667f, mOkButton.transform.GetChild(0).localPosition.y - size.y * 0.5f, -0.075f);
		SetUILayerForChildren(gameObject);
		return page;
	}

	private void AddButtons(GameObject root)
	{
		float num = 0.275f;
		mOkButton = GetButtons(mPopupSize, num, parameters.CallbackConfirm, parameters.ShouldPause, mPopupBorder);
		mOkButton.transform.SetParent(root.transform, false);
	}

	private Page CreateGalleryPage(int index)
	{
		Page page = new Page();
		GameObject gameObject = new GameObject("GalleryPage");
		page.content = gameObject;
		page.index = index;
		page.description = GlobalGameObjects.AdventureDisplay.GetAdventurePictureDescription(index);
		page.pictureName = GlobalGameObjects.AdventureDisplay.GetAdventurePictureSpriteName(index);
		GameObject gameObject2 = new GameObject("Picture");
		gameObject2.transform.parent = gameObject.transform;
		page.spriteRenderer = gameObject2.AddComponent<SpriteRenderer>();
		gameObject2.transform.localPosition = new Vector3(mPopupSize.x * 0.5f, mPopupSize.y * 0.5f, -0.01f);
		gameObject2.transform.localScale = Vector3.one * 0.18f;
		CreatePageCount(index, gameObject);
		if (parameters.showType != ShowType.kShowOnlyLatestPicture)
		{
			Vector2 size = new Vector2(mPopupSize.x * 1.5f, mPopupSize.y * 0.5f);
			GameObject txtCarrier;
			GameObject _;
			string txtBoxContent = page.description;
			GameObject gameObject3 = PopupSpeechbubble.CreateBackgroundWithText(ref size, txtBoxContent, size.x * 0.025f, false, out txtCarrier, out _);
			gameObject3.transform.parent = gameObject.transform;
			// The bubble aims at a point 20% up the page, centred horizontally, converted to
			// screen space.
			Vector3 screenTarget = GlobalGameObjects.UICamera.WorldToScreenPoint(gameObject.transform.position + new Vector3(mPopupSize.x * 0.5f, mPopupSize.y * 0.2f, 0f));
			PopupSpeechbubble.PlaceOnTarget(gameObject3, size, screenTarget, 0.0f, true, true);
		}
		SetUILayerForChildren(gameObject);
		return page;
	}

	/// <summary>
	/// Every new object needs the UI layer so the UI camera renders it; call this after all
	/// children are attached.
	/// </summary>
	private void SetUILayerForChildren(GameObject root)
	{
		Transform[] componentsInChildren = root.GetComponentsInChildren<Transform>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			componentsInChildren[i].gameObject.layer = mLayer;
		}
	}

	/// <summary>
	/// The index equal to picturesFound is the adventure page; every lower index is a gallery
	/// picture.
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
	/// Arrows appear only in kShowAll with at least two pages; ArrowLeft and ArrowRight also check
	/// this, so triggers do nothing otherwise.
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
			GameObject gameObject = new GameObject("ArrowCarrier");
			gameObject.transform.SetParent(root.transform, false);
			GameObject gameObject2 = BasicButton.CreateButton("ButtonLeftArrow", PopupConfiguration.AdventureArrowLeft(), ArrowLeft, gameObject.transform, 13000f);
			gameObject2.transform.localPosition = new Vector3(-0.99f + mPopupSize.x * 0.5f, mPopupSize.y * 0.525f, -1.7f);
			gameObject2.transform.localScale = Vector3.one * 0.3f;
			// The left arrow sprite is reused and turned 180 degrees about Y to point right.
			GameObject gameObject3 = BasicButton.CreateButton("ButtonRightArrow", PopupConfiguration.AdventureArrowLeft(), ArrowRight, gameObject.transform, 13000f);
			gameObject3.transform.localPosition = new Vector3(0.99f + mPopupSize.x * 0.5f, mPopupSize.y * 0.525f, -1.7f);
			gameObject3.transform.eulerAngles = new Vector3(0f, 180f, 0f);
			gameObject3.transform.localScale = Vector3.one * 0.3f;
			SetUILayerForChildren(gameObject);
		}
	}

	/// <summary>
	/// Frees the shown picture's texture when the popup closes so it does not stay loaded.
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
	/// The new page is built before the old one is destroyed; the old sprite is unloaded first, so
	/// at most one picture stays loaded.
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

	public void ArrowLeft()
	{
		if (HasArrows())
		{
			// Wraps around: going left from page 0 jumps to the last page.
			currentIndex--;
			if (currentIndex < 0)
			{
				currentIndex = pageCount - 1;
			}
			UpdatePage();
		}
	}

	public void ArrowRight()
	{
		if (HasArrows())
		{
			// Wraps around: going right from the last page returns to 0.
			currentIndex++;
			if (currentIndex > pageCount - 1)
			{
				currentIndex = 0;
			}
			UpdatePage();
		}
	}

	public void OnLeftTriggerPressed()
	{
		ArrowLeft();
	}

	public void OnRightTriggerPressed()
	{
		ArrowRight();
	}
}
