using System;
using UnityEngine;

/// <summary>
/// Lets the player switch the environment: one card per environment in a row, each with its icon
/// and name. A tap on an available environment moves there, a buyable one asks to buy it for happy
/// stars first, a locked one shows what unlocks it and cannot be chosen. The back button (and a tap
/// outside) closes the popup.
/// </summary>
public class PopupEnvironmentSelection : Popup
{
	// Layout in popup units (the popup is scaled to the screen afterwards).
	private const float kCardWidth = 0.5f;
	private const float kCardHeight = 0.75f;
	private const float kCardGap = 0.08f;
	private const float kBorder = 0.15f;
	private const float kHeadlineHeight = 0.35f;
	private const float kBackButtonSize = 0.3f;

	// Called whenever the popup closes, e.g. to bring the shop highlight back.
	private Action mCallback;

	public static Popup Create(PopupQueue.PopupEnvironmentSelectionParameters param)
	{
		if (param.ShouldPause)
		{
			StopTimeScale();
		}

		EnvironmentData[] environments = GlobalGameObjects.EnvironmentsManager.environments;
		int count = environments.Length;
		Vector2 size = new Vector2(2f * kBorder + count * kCardWidth + Mathf.Max(count - 1, 0) * kCardGap,
			kBorder + kCardHeight + kHeadlineHeight + kBorder * 0.5f);

		GameObject popupRoot = new GameObject("Popup_EnvironmentSelection");
		PopupEnvironmentSelection popup = popupRoot.AddComponent<PopupEnvironmentSelection>();
		popup.mPauseGame = param.ShouldPause;
		popup.mCallback = param.Callback;
		popup.mCancelCallback = param.CallbackClose;

		// Background, placed from its lower left corner like the popup itself.
		StretchBox background = new StretchBox(size.x, size.y, kBorder, PopupConfiguration.EnvironmentBackground(), PopupConfiguration.PopupBackgroundMaterial(), false);
		background.gameObject.transform.parent = popupRoot.transform;
		background.gameObject.transform.localPosition = Constant.Vector3.zero;

		// Headline with the category icon of the shop's environment tab.
		Vector2 headlineSize = new Vector2(size.x * 0.6f, kHeadlineHeight * 0.8f);
		GameObject headline = CreateHeadline(headlineSize, "T_SCENARIO_TITLE", param.CategoryIcon, new Vector4(1f, 0.7058824f, 0f, 1f), FONT_SIZE_TEXT);
		headline.transform.parent = popupRoot.transform;
		headline.transform.localPosition = new Vector3(size.x * 0.5f, size.y - headlineSize.y - kBorder * 0.15f, -0.075f);

		CreateBackButton(popup, param.BackButton, param.ButtonBackground, new Vector3(kBackButtonSize * 0.5f + kBorder * 0.25f, size.y - kBackButtonSize * 0.5f - kBorder * 0.25f, -0.05f));

		for (int i = 0; i < count; i++)
		{
			Vector3 center = new Vector3(kBorder + i * (kCardWidth + kCardGap) + kCardWidth * 0.5f, kBorder + kCardHeight * 0.5f, -0.02f);
			CreateCard(popup, environments[i], center);
		}

		// In the menu only the density counts; in game the popup also follows the screen height
		// that the ad leaves free.
		bool isMainMenu = GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu;
		float scale = isMainMenu ? ScreenData.densityScale : Config.GetAvailableScreenHeight(true) * ScreenData.densityScale;

		Vector3 position = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f,
			isMainMenu ? Screen.height * 0.5f : (Screen.height - Config.GetAdHeight(true)) * 0.5f, 1f));
		position.x -= size.x * 0.5f * scale;
		position.y -= size.y * 0.5f * scale;
		popupRoot.transform.position = position;
		popupRoot.transform.localScale = Constant.Vector3.one * scale;

		foreach (Transform child in popupRoot.GetComponentsInChildren<Transform>(true))
		{
			child.gameObject.layer = LayerID.UI;
		}

		return popup;
	}

	private static void CreateBackButton(PopupEnvironmentSelection popup, Sprite icon, Sprite buttonBackground, Vector3 position)
	{
		GameObject holder = new GameObject("Back Button");
		holder.transform.parent = popup.transform;
		holder.transform.localPosition = position;

		if (buttonBackground != null)
		{
			GameObject backgroundObj = new GameObject("Background");
			backgroundObj.transform.parent = holder.transform;
			backgroundObj.transform.localPosition = new Vector3(0f, 0f, 0.01f);
			SpriteRenderer backgroundRenderer = backgroundObj.AddComponent<SpriteRenderer>();
			backgroundRenderer.sprite = buttonBackground;
			backgroundObj.transform.localScale = Constant.Vector3.one * FitScale(buttonBackground, kBackButtonSize);
		}

		GameObject button = BasicButton.CreateButton("Back-Button", icon, popup.ClosePopup, holder.transform, 12000f, true, FONT_SIZE_TEXT);
		button.transform.localPosition = Constant.Vector3.zero;
		button.transform.localScale = Constant.Vector3.one * FitScale(icon, kBackButtonSize * 0.8f);
	}

	/// <summary>
	/// One card: frame in the environment's colour (the active one with its own frame), the icon as
	/// button, the name, and below it the price (buyable) or what unlocks it (locked).
	/// </summary>
	private static void CreateCard(PopupEnvironmentSelection popup, EnvironmentData environment, Vector3 center)
	{
		EnvironmentData.State state = environment.GetState();

		GameObject card = new GameObject("Card_" + environment.environmentType);
		card.transform.parent = popup.transform;
		card.transform.localPosition = center;

		Sprite frameSprite = state == EnvironmentData.State.kStateActive ? PopupConfiguration.EnvironmentStretchboxActive() : PopupConfiguration.EnvironmentStretchboxBack();
		StretchBox frame = new StretchBox(kCardWidth, kCardHeight, kCardWidth * 0.15f, frameSprite, PopupConfiguration.PopupBackgroundMaterial(), true);
		frame.gameObject.transform.parent = card.transform;
		frame.gameObject.transform.localPosition = new Vector3(-kCardWidth * 0.5f, -kCardHeight * 0.5f, 0f);
		frame.SetColor(environment.iconBackgroundColor);

		StretchBox front = new StretchBox(kCardWidth, kCardHeight, kCardWidth * 0.15f, PopupConfiguration.EnvironmentStretchboxFront(), PopupConfiguration.PopupBackgroundMaterial(), false);
		front.gameObject.transform.parent = card.transform;
		front.gameObject.transform.localPosition = new Vector3(-kCardWidth * 0.5f, -kCardHeight * 0.5f, -0.005f);

		ButtonInputHandler.InputEndDelegate onTap = null;
		switch (state)
		{
			case EnvironmentData.State.kStateActive:
				onTap = popup.ClosePopup;
				break;
			case EnvironmentData.State.kStateAvailable:
				onTap = () => popup.MoveToEnvironment(environment);
				break;
			case EnvironmentData.State.kStateBuyable:
				onTap = () => popup.OfferEnvironment(environment);
				break;
			default:
				// Locked: the button gets no callback and is shown desaturated.
				break;
		}

		float iconSize = kCardWidth * 0.8f;
		GameObject iconButton = BasicButton.CreateButton(environment.GetEnumIdentifier(), environment.icon, onTap, card.transform, 12000f, true, FONT_SIZE_TEXT);
		iconButton.transform.localPosition = new Vector3(0f, kCardHeight * 0.12f, -0.01f);
		iconButton.transform.localScale = Constant.Vector3.one * FitScale(environment.icon, iconSize);

		GameObject nameObj = new GameObject("Name");
		nameObj.transform.parent = card.transform;
		CCText nameText = Helper.CreateText(nameObj, PopupConfiguration.EnvironmentIconTitleMaterial(), environment.GetName());
		FitTextBoxInSpace(nameText, kCardWidth * 0.85f, kCardHeight * 0.1f, FONT_SIZE_TEXT);
		nameObj.transform.localPosition = new Vector3(0f, -kCardHeight * 0.24f, -0.01f);

		if (state == EnvironmentData.State.kStateBuyable)
		{
			CreatePrice(card.transform, environment.GetFinalPrice(), new Vector3(0f, -kCardHeight * 0.38f, -0.01f));
		}
		else if (state == EnvironmentData.State.kStateLocked)
		{
			GameObject lockedObj = new GameObject("Unlock");
			lockedObj.transform.parent = card.transform;
			CCText lockedText = Helper.CreateText(lockedObj, PopupConfiguration.LockedTextMaterial(), environment.GetUnlockText());
			FitTextBoxInSpace(lockedText, kCardWidth * 0.85f, kCardHeight * 0.12f, FONT_SIZE_TEXT);
			lockedObj.transform.localPosition = new Vector3(0f, -kCardHeight * 0.38f, -0.01f);
		}
	}

	/// <summary>
	/// Happy star icon with the amount right of it.
	/// </summary>
	private static void CreatePrice(Transform parent, int price, Vector3 position)
	{
		ResourceDisplay.ResourceGraphics graphics = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(Resource.HappyStars);
		float height = kCardHeight * 0.1f;

		GameObject priceObj = new GameObject("Price");
		priceObj.transform.parent = parent;
		priceObj.transform.localPosition = position;

		GameObject iconObj = new GameObject("Icon");
		iconObj.transform.parent = priceObj.transform;
		SpriteRenderer iconRenderer = iconObj.AddComponent<SpriteRenderer>();
		iconRenderer.sprite = graphics.simpleIcon;
		iconObj.transform.localScale = Constant.Vector3.one * FitScale(graphics.simpleIcon, height);
		iconObj.transform.localPosition = new Vector3(-kCardWidth * 0.2f, 0f, 0f);

		GameObject amountObj = new GameObject("Amount");
		amountObj.transform.parent = priceObj.transform;
		CCText amountText = Helper.CreateText(amountObj, graphics.amountMaterial, price.ToString());
		FitTextBoxInSpace(amountText, kCardWidth * 0.5f, height, FONT_SIZE_TEXT);
		amountObj.transform.localPosition = new Vector3(kCardWidth * 0.1f, 0f, 0f);
	}

	// Scale that makes the longer side of the sprite as long as length (1 without a sprite).
	private static float FitScale(Sprite sprite, float length)
	{
		if (sprite == null)
		{
			return 1f;
		}
		Vector3 spriteSize = sprite.bounds.size;
		float longest = Mathf.Max(spriteSize.x, spriteSize.y);
		return longest > 0f ? length / longest : 1f;
	}

	private void MoveToEnvironment(EnvironmentData environment)
	{
		if (!CanProcessInputs())
		{
			return;
		}
		ClosePopup();
		GlobalGameObjects.EnvironmentsManager.SetEnvironment(environment.environmentType);
	}

	/// <summary>
	/// Closes the selection and asks whether to buy the environment for its price; the question
	/// opens when this popup is gone.
	/// </summary>
	private void OfferEnvironment(EnvironmentData environment)
	{
		if (!CanProcessInputs())
		{
			return;
		}
		ClosePopup();

		PopupQueue.PopupYesNoPriceParameters parameters = new PopupQueue.PopupYesNoPriceParameters();
		parameters.Title = environment.GetName();
		parameters.Prices = new ShopItem.CurrencyPrices[] { new ShopItem.CurrencyPrices(Resource.HappyStars, environment.GetFinalPrice()) };
		parameters.AddBackgroundPlane = true;
		parameters.ResourceDisplayVisibility = PopupQueue.Visibility.kOpen;
		parameters.CallbackConfirm = () => BuyEnvironment(environment);
		PopupQueue.CreatePopup<PopupYesNoPrice>(parameters);
	}

	/// <summary>
	/// Pays the environment with happy stars (missing stars with gems) and moves there.
	/// </summary>
	private static void BuyEnvironment(EnvironmentData environment)
	{
		ResourceManager manager = GlobalGameObjects.ResourceManager;
		int price = environment.GetFinalPrice();
		if (manager.HasResource(Resource.HappyStars, price))
		{
			manager.UseResource(Resource.HappyStars, price, true);
			environment.Buy();
			GlobalGameObjects.EnvironmentsManager.SetEnvironment(environment.environmentType);
			return;
		}

		int held = manager.ResourceAmounts[Resource.HappyStars];
		ResourceManager.CreatePayWithGemsPopup(() =>
			{
				// The gems cover the shortfall, so all stars held are spent.
				manager.UseResource(Resource.HappyStars, manager.ResourceAmounts[Resource.HappyStars], true);
				environment.Buy();
				GlobalGameObjects.EnvironmentsManager.SetEnvironment(environment.environmentType);
			},
			null,
			ResourceManager.GetGemCostForMissingResource(Resource.HappyStars, price),
			new ShopItem.CurrencyPrices[] { new ShopItem.CurrencyPrices(Resource.HappyStars, price - held) });
	}

	public override void ClosePopup()
	{
		if (mClosed)
		{
			return;
		}

		if (mCancelCallback != null)
		{
			mCancelCallback();
		}
		if (mCallback != null)
		{
			mCallback();
		}
		RemovePopup(gameObject);
	}
}
