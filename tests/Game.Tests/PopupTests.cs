using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The jobs of the popups, shop and messages in the started game: a popup opens through the queue, is tapped or backed out of
// and closes, its callbacks fire once; queued popups follow one another by priority; the settings lead to statistics,
// notifications and help; the shops sell, upgrade and answer the billing; messages come and go.
public class PopupTests : IDisposable
{
	public PopupTests()
	{
		GameStart.Fresh();
		GameStart.Start(1);
		FinishTutorials();
		Assert.True(Program.Play(30));
		GameStart.WatchErrors();
	}

	// Every test also fails when the game logged an error or an exception on the way.
	public void Dispose()
	{
		GameStart.End();
	}

	// A player who has been through the introduction: no tutorial talks in between.
	static void FinishTutorials()
	{
		TutorialSystem.GetInstance().savedTutorials = string.Concat(typeof(Tutorial).Assembly.GetTypes()
			.Where(t => t.IsSubclassOf(typeof(Tutorial)) && !t.IsAbstract).Select(t => t.Name + "=" + (int)Tutorial.TutorialState.kStateDone + ",0;"));
	}

	#region The player

	static T Open<T>(PopupQueue.PopupParameters parameters) where T : Popup
	{
		PopupQueue.CreatePopup<T>(parameters);
		return WaitFor<T>();
	}

	// Waits until a popup of the type has faded in.
	static T WaitFor<T>() where T : Popup
	{
		for (int i = 0; i < 60 && !(PopupQueue.GetCurrentPopup() is T && PopupQueue.GetCurrentPopup().CanProcessInputs()); i++)
		{
			Engine.Run(1);
		}
		T popup = Assert.IsType<T>(PopupQueue.GetCurrentPopup());
		Assert.True(popup.CanProcessInputs());
		return popup;
	}

	// Taps a point of the HUD with the mouse, then lets the frames run.
	static void TapAt(Vector3 world, int frames = 20)
	{
		Input.SetMousePosition(GlobalGameObjects.UICamera.WorldToScreenPoint(world));
		Input.SetMouseButton(0, true);
		Engine.Run(1);
		Input.SetMouseButton(0, false);
		Engine.Run(frames);
	}

	// Taps a part of the open popup (found by name).
	static void Tap(string name)
	{
		TapAt(FindInPopup(name).transform.position);
	}

	static GameObject FindInPopup(string name)
	{
		return Find(PopupQueue.GetCurrentPopup().transform.root, name);
	}

	static GameObject Find(Transform root, string name)
	{
		Transform found = root.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == name);
		Assert.True(found != null, root.name + " has no " + name);
		return found.gameObject;
	}

	static string[] Texts(Component root)
	{
		return root.GetComponentsInChildren<CCText>().Select(t => t.Text).ToArray();
	}

	static void PressBack()
	{
		Input.SetKey(KeyCode.Escape, true);
		Engine.Run(1);
		Input.SetKey(KeyCode.Escape, false);
		Engine.Run(20);
	}

	static void AssertNoPopupOpen()
	{
		Assert.Null(PopupQueue.GetCurrentPopup());
		Assert.False(GlobalGameObjects.PopupManager.IsPopupOpen());
	}

	static int Amount(Resource resource)
	{
		return GlobalGameObjects.ResourceManager.ResourceAmounts[resource];
	}

	#endregion

	[Fact]
	public void OkPopupConfirmsThroughItsButtonAndCloses()
	{
		int confirmed = 0;
		Open<PopupOK>(new PopupQueue.PopupOKParameters { Title = "T_OK", CallbackConfirm = () => confirmed++ });
		Assert.True(GlobalGameObjects.PopupManager.IsPopupOpen());
		Assert.Equal(0f, Time.timeScale);

		Tap("ButtonYes");

		Assert.Equal(1, confirmed);
		AssertNoPopupOpen();
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void YesNoPopupCancelsOnceWhetherTappedOrBackedOutOf()
	{
		int confirmed = 0;
		int cancelled = 0;
		Open<PopupYesNo>(new PopupQueue.PopupYesNoParameters { Title = "T_SURE", CallbackConfirm = () => confirmed++, CallbackCancel = () => cancelled++ });
		Tap("ButtonNo");
		Assert.Equal(1, cancelled);
		AssertNoPopupOpen();

		Open<PopupYesNo>(new PopupQueue.PopupYesNoParameters { Title = "T_SURE", CallbackConfirm = () => confirmed++, CallbackCancel = () => cancelled++ });
		PressBack();
		Assert.Equal(2, cancelled);
		Assert.Equal(0, confirmed);
		AssertNoPopupOpen();
	}

	// One price or two (resources and gems) stand on a tag between the buttons.
	[Fact]
	public void YesNoPriceShowsItsPricesAndConfirms()
	{
		int confirmed = 0;
		PopupYesNoPrice popup = Open<PopupYesNoPrice>(new PopupQueue.PopupYesNoPriceParameters { Title = "T_REBUILD", AddBackgroundPlane = true,
			Prices = new[] { new ShopItem.CurrencyPrices(Resource.Wood, 35) }, CallbackConfirm = () => confirmed++ });
		Assert.Contains("35", Texts(popup));
		// The popup dims the screen: a tap beside it, on the experience bar, reaches nothing under it.
		TapAt(GlobalGameObjects.ExperienceDisplay.transform.position);
		Assert.Same(popup, PopupQueue.GetCurrentPopup());
		Assert.Null(PopupQueue.GetNextPopupParameters());
		Tap("ButtonYes");
		Assert.Equal(1, confirmed);
		AssertNoPopupOpen();

		popup = Open<PopupYesNoPrice>(new PopupQueue.PopupYesNoPriceParameters { Title = "T_UNLOCK",
			Prices = new[] { new ShopItem.CurrencyPrices(Resource.Wool, 120), new ShopItem.CurrencyPrices(Resource.Gem, 7) }, CallbackConfirm = () => confirmed++ });
		Assert.Contains("120", Texts(popup));
		Assert.Contains("7", Texts(popup));
		Tap("ButtonYes");
		Assert.Equal(2, confirmed);
		AssertNoPopupOpen();
	}

	[Fact]
	public void QueuedPopupsOpenOneAfterAnotherByPriority()
	{
		List<string> opened = new List<string>();
		PopupQueue.PopupDelegate onOpened = popup => opened.Add(PopupQueue.currentlyOpenPopupParameters.Title);
		PopupQueue.OnPopupOpened += onOpened;
		try
		{
			PopupQueue.CreatePopup<PopupOK>(new PopupQueue.PopupOKParameters { Title = "first", AddBackgroundPlane = true });
			PopupQueue.CreatePopup<PopupOK>(new PopupQueue.PopupOKParameters { Title = "low" });
			PopupQueue.CreatePopup<PopupYesNo>(new PopupQueue.PopupYesNoParameters { Title = "high", PopupPriority = 5, CallbackConfirm = () => { } });
			Engine.Run(15);

			Assert.Equal(new[] { "first" }, opened);
			Assert.True(PopupQueue.PopupAlreadyInQueue(new PopupQueue.PopupYesNoParameters()));
			Assert.Equal("high", PopupQueue.GetNextPopupParameters().Title);

			Tap("ButtonYes");
			Engine.Run(15);
			Assert.Equal(new[] { "first", "high" }, opened);
			Assert.True(PopupQueue.PopupCurrentlyActive<PopupYesNo>());
			Assert.Equal("first", PopupQueue.GetLastPopupParameters().Title);
			Assert.True(GlobalGameObjects.PopupManager.IsPopupOpen());

			Tap("ButtonYes");
			Engine.Run(15);
			Assert.Equal(new[] { "first", "high", "low" }, opened);
			Assert.Null(PopupQueue.GetNextPopupParameters());

			Tap("ButtonYes");
			AssertNoPopupOpen();
		}
		finally
		{
			PopupQueue.OnPopupOpened -= onOpened;
		}
	}

	[Fact]
	public void PopupManagerCountsOpenPopupsAndRefusesAnUnpairedClose()
	{
		PopupManager manager = GlobalGameObjects.PopupManager;
		Assert.Throws<InvalidOperationException>(() => manager.PopupClosed());

		manager.PopupOpened();
		manager.PopupOpened();
		manager.PopupClosed();
		Assert.True(manager.IsPopupOpen());
		manager.PopupClosed();
		Assert.False(manager.IsPopupOpen());
	}

	// The pause button opens the settings, which give it back when they close; they open statistics, notifications, help and
	// info, each of which goes back to them.
	[Fact]
	public void SettingsLeadToStatisticsNotificationsAndHelpAndBack()
	{
		GameObject pauseButton = GlobalGameObjects.PauseButtonController.gameObject;
		TapAt(pauseButton.transform.position);
		WaitFor<PopupSettings>();
		Assert.False(pauseButton.GetComponent<Collider>().enabled);
		Tap("Back-Button");
		AssertNoPopupOpen();
		Assert.True(pauseButton.GetComponent<Collider>().enabled);

		TapAt(pauseButton.transform.position);
		WaitFor<PopupSettings>();
		Tap("button_stats");
		PopupStatistics statistics = WaitFor<PopupStatistics>();
		Assert.Contains(galrerel.Language.Get("T_STATISTICS_COLLECTED_GEMS"), Texts(statistics));
		Tap("Back-Button");
		WaitFor<PopupSettings>();

		Tap("button_notify");
		WaitFor<PopupNotifications>();
		PressBack();
		WaitFor<PopupSettings>();

		Tap("button_help");
		WaitFor<PopupHelpBoard>();
		Tap("ButtonConfirm");
		WaitFor<PopupSettings>();

		Tap("button_info");
		WaitFor<PopupInfo>();
		PressBack();
		WaitFor<PopupSettings>();
		PressBack();
		AssertNoPopupOpen();
	}

	[Fact]
	public void ExperienceBarOpensTheExperiencePopupAndBackClosesIt()
	{
		TapAt(GlobalGameObjects.ExperienceDisplay.transform.position);
		WaitFor<PopupExperience>();
		PressBack();
		AssertNoPopupOpen();
	}

	// Yesterday's reward continues the streak: the fourth day pays four gems once the popup is taken.
	[Fact]
	public void DailyRewardOfTheNextDayPaysTheStreakAndCloses()
	{
		DailyRewardManager rewards = GlobalGameObjects.DailyRewardManager;
		rewards.lastRewardDay -= 1;
		rewards.consecutiveDays = 3;
		int gems = Amount(Resource.Gem);
		rewards.CheckDailyReward();
		WaitFor<PopupDailyReward>();

		// OK is tapped, and again while the popup fades out: the reward is paid once.
		Vector3 ok = FindInPopup("ButtonYes").transform.position;
		TapAt(ok, 3);
		TapAt(ok);
		Engine.Run(60);

		Assert.Equal(gems + 4, Amount(Resource.Gem));
		Assert.Equal(4, rewards.consecutiveDays);
		AssertNoPopupOpen();
		rewards.CheckDailyReward();
		Engine.Run(15);
		AssertNoPopupOpen();
	}

	// Hears the purchase answers as the shop popups do.
	class PurchaseCounter : IPurchaseObserver
	{
		public int count;
		public void OnPurchaseSuccess() { }
		public void OnPurchaseFailure() { count++; }
		public void OnItemInformationUpdated() { }
	}

	// The gem counter opens the gem shop with its packages; the billing stand-in answers every purchase "not paid": no gems
	// come, the tile waits no more, the shop stays open.
	[Fact]
	public void GemShopOfTheCounterLeavesTheGemsAsTheyWereWhenThePurchaseIsNotPaid()
	{
		int gems = Amount(Resource.Gem);
		PurchaseCounter failures = new PurchaseCounter();
		GlobalGameObjects.InAppPurchaseManager.AddObserver(failures);
		TapAt(GameObject.Find("ResourceAmountDisplay_Gem").GetComponent<Collider>().bounds.center);
		PopupResourceShop shop = WaitFor<PopupResourceShop>();
		BuyGemsModule[] tiles = shop.GetComponentsInChildren<BuyGemsModule>();
		Assert.Equal(2, tiles.Length);
		TapAt(tiles[0].GetComponent<Collider>().bounds.center);

		Assert.Equal(1, failures.count);
		Assert.False(GlobalGameObjects.InAppPurchaseManager.HasPendingPurchaseRequest());
		Assert.False(Find(tiles[0].transform, "Spinner").activeSelf);
		Assert.Equal(gems, Amount(Resource.Gem));
		Assert.Same(shop, PopupQueue.GetCurrentPopup());

		PressBack();
		AssertNoPopupOpen();
	}

	// The first upgrade is paid in wool when there is enough; without, the missing wool is paid in gems.
	[Fact]
	public void ResourceShopUpgradesStoragePaidInResourcesOrInGems()
	{
		ResourceManager resources = GlobalGameObjects.ResourceManager;
		int storage = resources.ResourceMax[Resource.Wool];
		int price = resources.GetPriceForStorageUpgrade(Resource.Wool);
		resources.AddResource(Resource.Wool, price + 3, false);
		resources.RequestStorageIncrease(Resource.Wool, true);
		PopupResourceShop shop = WaitFor<PopupResourceShop>();
		TapAt(shop.GetComponentInChildren<UpgradeResourceStorageModule>().GetComponentInChildren<ButtonInputHandler>().GetComponent<Collider>().bounds.center);

		Assert.Equal(3, Amount(Resource.Wool));
		Assert.True(resources.ResourceMax[Resource.Wool] > storage);
		storage = resources.ResourceMax[Resource.Wool];

		price = resources.GetPriceForStorageUpgrade(Resource.Wool);
		resources.AddResource(Resource.Gem, price, false);
		int gems = Amount(Resource.Gem);
		TapAt(shop.GetComponentInChildren<UpgradeResourceStorageModule>().GetComponentInChildren<ButtonInputHandler>().GetComponent<Collider>().bounds.center);
		WaitFor<PopupMissingResources>();
		Tap("ButtonYes");
		Engine.Run(20);

		Assert.Equal(gems - (price - 3), Amount(Resource.Gem));
		Assert.Equal(0, Amount(Resource.Wool));
		Assert.True(resources.ResourceMax[Resource.Wool] > storage);
		// The resource shop comes back for the next upgrade.
		WaitFor<PopupResourceShop>();
		PressBack();
		AssertNoPopupOpen();
	}

	// The chest opens the shop on the sheep items; a tab switches the category, a drag scrolls, a tap selects an item
	// whose price tag shows its price.
	[Fact]
	public void ShopChoosesACategoryScrollsAndSelectsAnItemShowingItsPrice()
	{
		ShopHud hud = GlobalGameObjects.ShopHud;
		// The introduction's shop tutorial brings the shop in.
		hud.EnableShop();
		Engine.Run(15);
		TapAt(Find(hud.GetChest().transform, "chest_big_lid").transform.position, 40);
		Assert.True(hud.shopVisible);
		Assert.Equal(ShopItem.ShopItemCategory.kSheepItem, hud.GetCurrentlyShownCategory());

		CategorySelectionInputHandler tabs = hud.GetCategoryInputHandler();
		TapAt(tabs.GetCategoryTabForCategory(ShopItem.ShopItemCategory.kPlant).transform.position);
		Assert.Equal(ShopItem.ShopItemCategory.kPlant, hud.GetCurrentlyShownCategory());
		TapAt(tabs.GetCategoryTabForCategory(ShopItem.ShopItemCategory.kSheepItem).transform.position);
		Assert.Equal(ShopItem.ShopItemCategory.kSheepItem, hud.GetCurrentlyShownCategory());

		// The items lie below the sheep's subcategories: a finger drags the list up until the first one is well on screen.
		ItemSelectionInputHandler items = hud.GetCurrentItemSelectionInputHandler();
		ShopItem item = items.CategoryShopItems[0];
		ShopHudItem tile = items.GetShopHudItemForShopItem(item);
		float top = items.itemSelectionWrapper.transform.localPosition.y;
		Camera camera = GlobalGameObjects.UICamera;
		// Left of the tabs, over the items' column.
		float x = ScreenHelper.GetScreenLowerLeftCorner().x + 0.1f;
		Vector3 finger = camera.WorldToScreenPoint(new Vector3(x, items.GetComponent<Collider>().bounds.min.y + 0.1f, 0f));
		Input.SetMousePosition(finger);
		Input.SetMouseButton(0, true);
		for (int i = 0; i < 60 && camera.WorldToScreenPoint(tile.transform.position).y < Screen.height * 0.4f; i++)
		{
			Engine.Run(1);
			finger.y += 10f;
			Input.SetMousePosition(finger);
		}
		Engine.Run(1);
		Input.SetMouseButton(0, false);
		Engine.Run(30);
		Assert.True(items.itemSelectionWrapper.transform.localPosition.y > top, "the list did not scroll");

		TapAt(new Vector3(x, tile.transform.position.y, 0f));
		Assert.Same(tile, hud.GetSelectedShopItem());
		Assert.Contains(item.itemPrice[0].amount.ToString(), Texts(tile));
	}

	// A message shows under the xp bar long enough to be read and goes after its time; an important message goes when tapped.
	[Fact]
	public void MessagesShowAndGoAndImportantMessagesGoWhenTapped()
	{
		// The message of the item that the pasture's size unlocked on the way in goes first.
		Engine.Run(120);
		TextOnlyMessage message = MessageSystem.ShowMessage<TextOnlyMessage>("T_HELLO");
		Assert.Null(MessageSystem.ShowMessage<TextOnlyMessage>("T_HELLO"));
		Engine.Run(32);
		Assert.True(message.gameObject.activeInHierarchy);
		Assert.Contains("T_HELLO", Texts(message));
		Engine.Run(75);
		Assert.True(message == null, "the message did not go");

		ImportantMessageGems important = MessageSystem.ShowImportantMessageGems<ImportantMessageGems>(true, 5, "T_THANKS");
		Engine.Run(20);
		Assert.Contains("T_THANKS", Texts(important));
		TapAt(important.transform.position);
		Engine.Run(20);
		Assert.True(important == null, "the important message did not go");
	}

	// The level that opens a world brings its offer: Cancel declines it (the stars stay, the world waits to be bought), and
	// the next world's offer is bought with Ok.
	[Fact]
	public void NewWorldsOfferIsDeclinedWithCancelAndTheNextIsBoughtWithOk()
	{
		GlobalGameObjects.ResourceManager.AddResource(Resource.HappyStars, 300, false);
		int stars = Amount(Resource.HappyStars);
		EnvironmentData declined = LevelUpToAnOffer();
		Tap("Cancel");
		AssertNoPopupOpen();
		Assert.Equal(EnvironmentData.State.kStateBuyable, declined.GetState());
		Assert.Equal(stars, Amount(Resource.HappyStars));

		EnvironmentData bought = LevelUpToAnOffer();
		Tap("Ok");
		Engine.Run(200);
		Assert.Equal(stars - bought.GetFinalPrice(), Amount(Resource.HappyStars));
		Assert.Equal(bought.environmentType, GlobalGameObjects.EnvironmentsManager.CurrentEnvironment);
	}

	// The player gains experience until a level brings a world's offer; gives the world that it offers.
	static EnvironmentData LevelUpToAnOffer()
	{
		for (int i = 0; i < 100 && !(PopupQueue.GetCurrentPopup() is PopupUnlockedEnvironment); i++)
		{
			GlobalGameObjects.PlayerStats.Experience += 100;
			Engine.Run(30);
		}
		string[] texts = Texts(WaitFor<PopupUnlockedEnvironment>());
		return Array.Find(GlobalGameObjects.EnvironmentsManager.environments, world => texts.Contains(world.GetName()));
	}
}