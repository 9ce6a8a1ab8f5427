using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The jobs of resources, progress and the game's side of the platform services: collecting,
// spending and storing resources, experience, statistics, achievements, rewards, purchases,
// notifications, the cloud save and the save game.
public class ProgressTests : IDisposable
{
	public ProgressTests()
	{
		GameStart.Fresh();
		galrerel.Language.Load("Localization");
	}

	public void Dispose()
	{
		GameStart.End();
	}

	#region Builders

	// The managers that the jobs find in the scene, under the GlobalManager as the loading scene holds them.
	static GameObject Managers(params Type[] components)
	{
		GameObject managers = new GameObject("GlobalManager");
		managers.AddComponent<GlobalManager>();
		foreach (Type type in components)
		{
			GameObject go = new GameObject(type.Name);
			go.transform.SetParent(managers.transform, false);
			go.AddComponent(type);
			go.AddComponent<SaveGameObjectManager>();
		}
		return managers;
	}

	static ShopItem.CurrencyPrices Price(Resource resource, int amount)
	{
		return new ShopItem.CurrencyPrices(resource, amount);
	}

	#endregion

	#region Resources: limits, upgrades, gems for what is missing

	[Fact]
	public void StorageLimitCountsResourcesOnTheirWayButNeverCutsRewards()
	{
		ResourceManager resources = Managers(typeof(ResourceManager)).GetComponentInChildren<ResourceManager>();
		int limit = resources.ResourceMax[Resource.Wood];

		resources.AddResource(Resource.Wood, limit - 1, false);
		Assert.False(resources.IsAtResourceLimit(Resource.Wood));
		resources.AddTemporary(Resource.Wood, 1);
		Assert.True(resources.IsAtResourceLimit(Resource.Wood));

		// A reward above the limit is kept whole; gems have no limit at all.
		resources.AddResource(Resource.Wood, 10, false);
		Assert.Equal(limit + 9, resources.ResourceAmounts[Resource.Wood]);
		resources.AddResource(Resource.Gem, 100000, false);
		Assert.False(resources.IsAtResourceLimit(Resource.Gem));

		resources.UseResource(Resource.Wood, limit * 10);
		Assert.Equal(0, resources.ResourceAmounts[Resource.Wood]);
	}

	[Fact]
	public void StorageUpgradesRaiseTheLimitTierByTierUntilMaxed()
	{
		ResourceManager resources = Managers(typeof(ResourceManager)).GetComponentInChildren<ResourceManager>();
		List<Resource> payers = new List<Resource>();
		int last = resources.ResourceMax[Resource.Wool];

		while (!resources.IsResourceStorageMaxed(Resource.Wool))
		{
			int next = resources.GetNextStorageSize(Resource.Wool);
			Assert.True(resources.GetPriceForStorageUpgrade(Resource.Wool) > 0);
			payers.Add(resources.GetRelatedResource(Resource.Wool));
			resources.IncreaseLimit(Resource.Wool);
			Assert.True(next > last);
			Assert.Equal(next, resources.ResourceMax[Resource.Wool]);
			last = next;
		}

		// Early tiers are paid with wool, the last ones with gems; a maxed storage costs nothing more.
		Assert.Equal(Resource.Wool, payers[0]);
		Assert.Equal(Resource.Gem, payers[payers.Count - 1]);
		Assert.Equal(0, resources.GetPriceForStorageUpgrade(Resource.Wool));
		resources.IncreaseLimit(Resource.Wool);
		Assert.Equal(last, resources.ResourceMax[Resource.Wool]);
		Assert.Equal(last, resources.GetHighestResourceTier());
		Assert.True(resources.IsResourceStorageMaxed(Resource.Gem));
	}

	[Fact]
	public void MissingResourcesCostOneGemEachAndGemsAreNotPaidWithGems()
	{
		ResourceManager resources = Managers(typeof(ResourceManager)).GetComponentInChildren<ResourceManager>();
		resources.AddResource(Resource.Wood, 30, false);
		resources.AddResource(Resource.Wool, 5, false);
		List<ShopItem.CurrencyPrices> price = new List<ShopItem.CurrencyPrices>
		{
			Price(Resource.Wood, 20), Price(Resource.Wool, 12), Price(Resource.Gem, 3)
		};

		ShopItem.CurrencyPrices[] missing = ResourceManager.GetMissingResources(price);

		Assert.Equal(7, ResourceManager.GetGemCostForMissingResources(price));
		Assert.Equal(10, ResourceManager.GetMissingResourcesAsGemCosts(price));
		Assert.Equal(2, missing.Length);
		Assert.Equal(Resource.Wool, missing[0].resource);
		Assert.Equal(7, missing[0].amount);
		Assert.Equal(Resource.Gem, missing[1].resource);
	}

	#endregion

	#region Experience and statistics

	[Fact]
	public void CollectedResourcesCountInTheStatistics()
	{
		GameObject managers = Managers(typeof(ResourceManager), typeof(StatisticsManager));
		ResourceManager resources = managers.GetComponentInChildren<ResourceManager>();
		StatisticsManager statistics = managers.GetComponentInChildren<StatisticsManager>();

		resources.AddResource(Resource.Petal, 4, true);
		resources.AddResource(Resource.Petal, 3, true);
		resources.AddResource(Resource.Petal, 50, false);
		statistics.UpdateSheepAge("Dolly", 12f);
		statistics.UpdateSheepAge("Shaun", 5f);
		statistics.UpdateSheepAge("Shaun", -5f);

		Assert.Equal("7", statistics.GetStatisticsTokenValue(StatisticsManager.StatisticsTokenIdentifier.CollectedFlowerPetals));
		Assert.Equal("Dolly", statistics.GetStatisticsTokenValue(StatisticsManager.StatisticsTokenIdentifier.OldestSheep));
		Assert.Equal("12", statistics.GetStatisticsTokenValue(StatisticsManager.StatisticsTokenIdentifier.OldestSheepAge));
		Assert.Equal("Shaun", statistics.GetStatisticsTokenValue(StatisticsManager.StatisticsTokenIdentifier.OldestLivingSheep));
	}

	[Fact]
	public void EachLevelNeedsMoreExperienceThanTheOneBefore()
	{
		PlayerStats stats = Managers(typeof(PlayerStats)).GetComponentInChildren<PlayerStats>();
		List<int> needed = new List<int>();
		for (int level = 1; level <= 5; level++)
		{
			stats.Level = level;
			needed.Add(stats.GetExperienceLeftForLevelUp());
		}

		Assert.Equal(new[] { 20, 27, 36, 47, 60 }, needed);
		stats.Level = 0;
		Assert.Equal(1, stats.Level);
	}

	[Fact]
	public void XpBoostDoublesExperienceOnlyAfterAWatchedVideo()
	{
		XpBoostManager boost = Managers(typeof(XpBoostManager)).GetComponentInChildren<XpBoostManager>();
		int succeeded = 0;
		XpBoostManager.OnXpBoostSuccess += () => succeeded++;

		boost.XpBoostInterstitialSucceeded();
		Assert.Equal(10, boost.GetBoostedExperience(10));

		boost.XpBoostInterstitialStarted();
		boost.XpBoostInterstitialSucceeded();
		Assert.True(boost.boostActive);
		Assert.Equal(20, boost.GetBoostedExperience(10));
		Assert.Equal(1, succeeded);
	}

	#endregion

	#region Platform services

	[Fact]
	public void AchievementsReachTheSignedInPlayerAndComeBackOnAnotherDevice()
	{
		new GameObject("LibraryDelegate").AddComponent<LibraryDelegate>();
		GameObject device = Managers(typeof(AchievementManager));
		string player = Guid.NewGuid().ToString("N");
		galrerel.SocialGamingManager.Instance.SignInLocalPlayer(player, "Shepherd");
		Engine.Run(3);

		for (int i = 0; i < 7; i++)
		{
			device.GetComponentInChildren<AchievementManager>().AddProgress(Achievements.SHEEP_WEEK);
		}
		Engine.Run(2);
		UnityEngine.Object.DestroyImmediate(device);

		// A fresh installation: its progress comes from the service once it asked for it.
		AchievementManager other = Managers(typeof(AchievementManager)).GetComponentInChildren<AchievementManager>();
		Engine.Run(2);

		Assert.True(other.savedAchievements.Find(a => a.identifier == Achievements.SHEEP_WEEK).IsDone());
		Assert.False(other.savedAchievements.Find(a => a.identifier == Achievements.SHEEP_COUNTER).IsDone());
		Assert.Equal(player, other.savedPlayerIdentifier);
	}

	[Fact]
	public void SigningInSendsTheLevelToTheLeaderboard()
	{
		new GameObject("LibraryDelegate").AddComponent<LibraryDelegate>();
		Managers(typeof(PlayerStats), typeof(LeaderboardManager)).GetComponentInChildren<PlayerStats>().Level = 6;

		galrerel.SocialGamingManager.Instance.SignInLocalPlayer(Guid.NewGuid().ToString("N"), "Shepherd");
		Engine.Run(2);

		Assert.Equal(6, galrerel.SocialGamingManager.Instance.GetScore("grp.com.hg.cloudsandsheep2.lb.level"));
	}

	[Fact]
	public void PausingTheGameSchedulesTheDailyRewardNotification()
	{
		new GameObject("Config").AddComponent<Config>();
		Managers(typeof(NotificationController), typeof(EnvironmentsManager));
		Engine.Run(2);
		Assert.Empty(galrerel.Framework.ScheduledNotifications);

		Engine.SendApplicationPause(true);

		galrerel.Framework.Notification notification = Assert.Single(galrerel.Framework.ScheduledNotifications);
		Assert.Equal(galrerel.Language.Get("T_DAILY_REWARD"), notification.Title);
		Assert.True(notification.FireTime >= DateTime.Now.AddHours(11.9));
		Engine.SendApplicationPause(false);
		Assert.Empty(galrerel.Framework.ScheduledNotifications);
	}

	#endregion

	#region Save game and cloud save

	// Writes the managers' saved values as the save game does, into the manager file.
	static string SaveManagers(bool encrypt)
	{
		string path = SaveGameManager.GetFilePath(SaveGameManager.FILENAME_MANAGER, true);
		SaveGameManager.CreateSaveFile(new SaveGameSerializer(), path, new[] { typeof(SaveGameObjectManager) }, encrypt, typeof(SaveGameValue));
		return path;
	}

	// A save game manager that only knows its folders: the loading it would start is not part of these jobs.
	static void SaveGameFolders()
	{
		new GameObject("SaveGameManager").AddComponent<SaveGameManager>().enabled = false;
	}

	[Fact]
	public void TheSaveGameIsWrittenEncryptedAndReadBack()
	{
		SaveGameFolders();
		GameObject managers = Managers(typeof(ResourceManager), typeof(StatisticsManager), typeof(DailyRewardManager));
		ResourceManager resources = managers.GetComponentInChildren<ResourceManager>();
		resources.AddResource(Resource.Wool, 42, true);
		resources.IncreaseLimit(Resource.Wool);
		managers.GetComponentInChildren<DailyRewardManager>().consecutiveDays = 5;

		string path = SaveManagers(true);
		string raw = File.ReadAllText(path);
		Assert.DoesNotContain("ResourceManager", raw);

		resources.UseResource(Resource.Wool, 42);
		resources.ResourceMax[Resource.Wool] = 1;
		managers.GetComponentInChildren<DailyRewardManager>().consecutiveDays = 0;
		managers.GetComponentInChildren<StatisticsManager>().UpdateStatisticsToken(StatisticsManager.StatisticsTokenIdentifier.CollectedBallsOfWool, 0, false);
		new SaveGameDeserializer().LoadGame(path);

		Assert.Equal(42, resources.ResourceAmounts[Resource.Wool]);
		Assert.Equal(resources.GetNextStorageSize(Resource.Wood), resources.ResourceMax[Resource.Wool]);
		Assert.Equal(5, managers.GetComponentInChildren<DailyRewardManager>().consecutiveDays);
		Assert.Equal("42", managers.GetComponentInChildren<StatisticsManager>().GetStatisticsTokenValue(StatisticsManager.StatisticsTokenIdentifier.CollectedBallsOfWool));
	}

	[Fact]
	public void TheCloudPackageCarriesTheSaveFilesBackIntoTheFolder()
	{
		SaveGameFolders();
		GameObject managers = Managers(typeof(ResourceManager), typeof(CloudStorageManager));
		managers.GetComponentInChildren<ResourceManager>().AddResource(Resource.Gem, 9, false);
		string path = SaveManagers(true);
		byte[] saved = File.ReadAllBytes(path);
		CloudStorageManager cloud = managers.GetComponentInChildren<CloudStorageManager>();

		byte[] package = cloud.CompressSavegame();
		File.Delete(path);
		string stray = SaveGameManager.GetFilePath(SaveGameManager.GetFileNameForSpecificObject(Environments.kWinter), true);
		File.WriteAllText(stray, "<old/>");
		cloud.UncompressSavegame(package);

		Assert.Equal(saved, File.ReadAllBytes(path));
		Assert.False(File.Exists(stray));
	}

	#endregion

	#region The started game

	// A finger on the object for a tenth of a second, as the input layer reads it from the screen.
	static void Tap(GameObject go)
	{
		Input.BeginTouch(0, Camera.main.WorldToScreenPoint(go.transform.position));
		Engine.Run(3);
		Input.EndTouch(0);
		Engine.Run(2);
	}

	static string Displayed(Resource resource)
	{
		return GameObject.Find("ResourceAmountDisplay_" + resource).GetComponentInChildren<CCText>().Text;
	}

	[Fact]
	public void TappedCollectablesFlyIntoTheResourceDisplay()
	{
		GameStart.Start(30);
		ResourceManager resources = GlobalGameObjects.ResourceManager;
		// The star that rises from a happy sheep; wool, wood and petals drop as rewards do.
		ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kDefaultResourceStarFlying, 0, false, true, new Vector3(-1f, 1.5f, 0f));
		Resource[] kinds = { Resource.Wool, Resource.Wood, Resource.Petal };
		for (int i = 0; i < kinds.Length; i++)
		{
			ResourceManager.SpawnResources(kinds[i], 1, new Vector3(-5.5f + 1.5f * i, 0.5f, 0f), 1000f);
		}
		Engine.Run(90);
		foreach (ResourceInputHandler collectable in UnityEngine.Object.FindObjectsOfType<ResourceInputHandler>())
		{
			Tap(collectable.gameObject);
		}
		Engine.Run(90);

		kinds = new[] { Resource.HappyStars, Resource.Wool, Resource.Wood, Resource.Petal };
		Assert.Equal(new[] { 1, 1, 1, 1 }, Array.ConvertAll(kinds, kind => resources.ResourceAmounts[kind]));
		Assert.Equal(new[] { "1", "1", "1", "1" }, Array.ConvertAll(kinds, Displayed));
	}

	// The player comes back to the pasture (from a pause) the given days after the last reward and takes what the popup offers.
	static void ComeBackAfterDays(int days)
	{
		GlobalGameObjects.DailyRewardManager.lastRewardDay -= days;
		GlobalGameObjects.StateHandler.SetState(StateHandler.State.Pause);
		GlobalGameObjects.StateHandler.SetState(StateHandler.State.Game);
		Engine.Run(30);
		// It waits behind what the sheep of the introduction say; the player reads that first.
		for (int i = 0; i < 10 && PopupQueue.GetCurrentPopup() is PopupSpeechbubble; i++)
		{
			PopupQueue.GetCurrentPopup().ClosePopup();
			Engine.Run(30);
		}
		Assert.IsType<PopupDailyReward>(PopupQueue.GetCurrentPopup());
		// The player taps its OK once the popup has come up.
		int frames = 0;
		while (!Program.Tap("ButtonYes") && frames++ < 60)
		{
			Engine.Step();
		}
		Engine.Run(90);
	}

	// (The next day's reward continuing the streak is PopupTests' case.)
	[Fact]
	public void DailyStreakStartsOverAfterAMissedDayAndAfterAFullWeek()
	{
		GameStart.Start(30);
		DailyRewardManager daily = GlobalGameObjects.DailyRewardManager;
		Dictionary<Resource, int> amounts = GlobalGameObjects.ResourceManager.ResourceAmounts;
		// The first start took day 1.
		Assert.Equal(1, daily.consecutiveDays);
		Assert.Equal(1, amounts[Resource.Gem]);

		daily.consecutiveDays = 5;
		ComeBackAfterDays(2);
		Assert.Equal(1, daily.consecutiveDays);
		Assert.Equal(2, amounts[Resource.Gem]);

		daily.consecutiveDays = 7;
		ComeBackAfterDays(1);
		Assert.Equal(1, daily.consecutiveDays);
		Assert.Equal(3, amounts[Resource.Gem]);
		Assert.Equal("3", Displayed(Resource.Gem));
	}

	#endregion

	#region Experience, unlocks and discounts in the started game

	// Where an experience bubble flies to: the display's bubble, seen from the world camera 13 units away.
	static Vector3 ExperienceTarget()
	{
		Vector3 screen = GlobalGameObjects.UICamera.WorldToScreenPoint(GlobalGameObjects.ExperienceDisplay.GetBubblePosition());
		return Camera.main.ScreenToWorldPoint(screen + new Vector3(0f, 0f, 13f));
	}

	// The game started for a player who has been through the introduction: no sheep talks in between.
	static void StartAfterIntroduction()
	{
		GameStart.Start(1);
		string done = string.Empty;
		foreach (Type tutorial in typeof(Tutorial).Assembly.GetTypes())
		{
			if (tutorial.IsSubclassOf(typeof(Tutorial)) && !tutorial.IsAbstract)
			{
				done += tutorial.Name + "=" + (int)Tutorial.TutorialState.kStateDone + ",0;";
			}
		}
		TutorialSystem.GetInstance().savedTutorials = done;
		Assert.True(Program.Play(30));
	}

	// Levels 1, 2 and 3 need 20 + 27 + 36 points: 101 points, the last in a bubble sent a little later, lift the player
	// to level 4 in one go, but only once that bubble arrived; levels 2 to 4 unlock the injection, the goblet, the barrow, the
	// scarecrow and the yellow colour, shown with the level-up.
	[Fact]
	public void ExperienceBubblesFlyToTheDisplayAndLevelUpOnceAllArrivedUnlockingTheLevelsItems()
	{
		StartAfterIntroduction();
		PlayerStats stats = GlobalGameObjects.PlayerStats;
		ShopItem injection = GlobalGameObjects.ShopItemHolder.GetItem(ItemEnum.ItemInjection);
		List<GameObject> inFlight = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kDefaultExpBubble);
		Assert.Equal(1, stats.Level);
		Assert.True(injection.IsLocked());
		int experience = stats.Experience;

		ExpBubbles.Spawn(100, new Vector3(-3f, 1f, 2f));
		Assert.Equal(10, inFlight.Count);
		Engine.Run(18);
		ExpBubbles.Spawn(1, new Vector3(3f, 1f, 2f));
		GameObject late = inFlight[inFlight.Count - 1];
		float distance = Vector3.Distance(late.transform.position, ExperienceTarget());
		Vector3 last = late.transform.position;
		int heldWithAll = 0;
		for (int i = 0; i < 90 && inFlight.Count > 0; i++)
		{
			last = late.transform.position;
			heldWithAll += stats.Experience == experience + 100 ? 1 : 0;
			Assert.Equal(1, stats.Level);
			Engine.Step();
		}

		Assert.Empty(inFlight);
		Assert.True(heldWithAll > 0, "the first 100 points never all arrived before the last bubble");
		Assert.InRange(Vector3.Distance(last, ExperienceTarget()), 0f, distance * 0.1f);
		Assert.Equal(4, stats.Level);
		Assert.Equal(experience + 101 - 83, stats.Experience);
		Assert.False(injection.IsLocked());
		Engine.Run(30);
		Assert.Equal("4", GlobalGameObjects.ExperienceDisplay.bubbleAnimation.GetComponentInChildren<CCText>().Text);
		LevelUpMessage message = UnityEngine.Object.FindObjectOfType<LevelUpMessage>();
		Assert.NotNull(message);
		Assert.Equal(5, message.mIcons.Count);
	}

	// 20 minutes into the game (a frame here is 10 s of game time) an unlocked item is offered at half its price, rounded
	// up, with a badge on the chest, for 10 minutes of play; while the player has an item of the shop selected, its time stands.
	[Fact]
	public void AnItemIsOfferedAtHalfPriceAfterTwentyMinutesForTenMinutesNotCountingWhileAnItemIsSelected()
	{
		StartAfterIntroduction();
		DiscountManager discounts = GlobalGameObjects.DiscountManager;
		ShopHud hud = GlobalGameObjects.ShopHud;
		hud.EnableShop();
		Dictionary<ShopItem, int> prices = new Dictionary<ShopItem, int>();
		foreach (ShopItem shopItem in GlobalGameObjects.ShopItemHolder.GetAllShopItems())
		{
			prices[shopItem] = shopItem.itemPrice == null || shopItem.itemPrice.Count == 0 ? 0 : shopItem.itemPrice[0].amount;
		}
		float frame = Time.captureDeltaTime;
		try
		{
			Time.captureDeltaTime = 10f;
			Engine.Run(118);
			Assert.Null(discounts.currentDiscountItem);
			Engine.Run(3);
			ShopItem item = discounts.currentDiscountItem;
			Assert.NotNull(item);
			Assert.False(item.IsLocked());
			Assert.Equal((prices[item] + 1) / 2, item.itemPrice[0].amount);
			Assert.NotNull(GameObject.Find("_discount"));

			// A tap on the chest opens the shop; an item is selected as a tap on its tile does.
			Time.captureDeltaTime = frame;
			Input.SetMousePosition(GlobalGameObjects.UICamera.WorldToScreenPoint(hud.GetChest().GetComponentInChildren<BoxCollider>().transform.position));
			Input.SetMouseButton(0, true);
			Engine.Run(1);
			Input.SetMouseButton(0, false);
			Engine.Run(40);
			Assert.True(hud.shopVisible);
			ItemSelectionInputHandler items = hud.GetCurrentItemSelectionInputHandler();
			hud.SetSelectedShopItem(items.GetShopHudItemForShopItem(items.CategoryShopItems[0]));
			Time.captureDeltaTime = 10f;
			Engine.Run(70);
			Assert.Same(item, discounts.currentDiscountItem);
			hud.SetSelectedShopItem(null);
			Engine.Run(55);
			Assert.Equal((prices[item] + 1) / 2, item.itemPrice[0].amount);
			Engine.Run(6);
			Assert.Null(discounts.currentDiscountItem);
			Assert.Equal(prices[item], item.itemPrice[0].amount);
			Assert.Null(GameObject.Find("_discount"));
		}
		finally
		{
			Time.captureDeltaTime = frame;
		}
	}

	#endregion
}
