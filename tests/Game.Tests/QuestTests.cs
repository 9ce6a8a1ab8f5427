using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The jobs of quests, tutorials and adventures: a quest on a sheep from its balloon to its reward, gem and item
// quests, the introduction, the adventure book's start, and the rules they rest on.
public class QuestTests : IDisposable
{
	readonly List<string> mErrors = new List<string>();
	static readonly List<string[]> sRegistered = new List<string[]>();

	public QuestTests()
	{
		Engine.Reset();
		GlobalGameObjects.ResetAllGameObjects();
		Application.logMessageReceived += OnLog;
	}

	// Every test also fails when the game logged an error or an exception on the way.
	public void Dispose()
	{
		Application.logMessageReceived -= OnLog;
		foreach (string[] asset in sRegistered)
		{
			AssetBundle.Register(asset[0], asset[1], null);
		}
		sRegistered.Clear();
		if (ObjectPool.isInitialized)
		{
			ObjectPool.GetInstance().Reset();
		}
		Engine.Reset();
		GlobalGameObjects.ResetAllGameObjects();
		Assert.True(mErrors.Count == 0, string.Join("\n-----\n", mErrors));
	}

	void OnLog(string text, string trace, LogType type)
	{
		if (type == LogType.Exception || type == LogType.Error)
		{
			mErrors.Add(text + "\n" + trace);
		}
	}

	static GameObject Make(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.SetParent(parent, false);
		}
		foreach (Type type in components)
		{
			go.AddComponent(type);
		}
		return go;
	}

	// The managers, cameras and HUD that quests and tutorials use, set up as the scene file would before they wake.
	static void BuildPasture()
	{
		GameObject root = new GameObject("Scene");
		root.SetActive(false);
		Transform scene = root.transform;
		Config config = Make("Config", scene).AddComponent<Config>();
		Set(config, "maxResourceInstancesAtOnce", 10);
		Set(config, "tapDuration", 0.3f);
		Set(config, "longPressDuration", 0.5f);
		// The menu is there but idle: the game has been entered.
		Make("MainMenu", scene, typeof(MainMenuController)).GetComponent<MainMenuController>().enabled = false;
		Make("Managers", scene, typeof(PlayerStats), typeof(AchievementManager), typeof(NotificationController), typeof(XpBoostManager), typeof(StateHandler), typeof(PauseHandler), typeof(Cheats), typeof(LookupTextureManager), typeof(StatisticsManager));
		EnvironmentsManager environments = Make("EnvironmentsManager", scene).AddComponent<EnvironmentsManager>();
		EnvironmentData farm = Dress(new EnvironmentData("kFarm"));
		farm.environmentType = Environments.kFarm;
		farm.unlockedFromStart = true;
		environments.environments = new[] { farm };
		GameObject background = Make("Background", scene, typeof(ModularInputHandler));
		Make("InputMaster", scene, typeof(InputMaster)).GetComponent<InputMaster>().defaultGameObject = background;
		Make("OnScreenWindowManager", scene, typeof(OnScreenWindowManager), typeof(OnScreenInputModule));
		GameObject services = Make("Services", scene, typeof(PopupManager), typeof(MessageSystem), typeof(CheckmarkController), typeof(DiscountManager));
		Dress(services.AddComponent<PopupProvider>());
		Set(Dress(services.AddComponent<PopupConfiguration>()), "adventureBookBlobs", Prefab("Blobs"));
		ChallengeController challenges = Dress(Make("ChallengeController", scene).AddComponent<ChallengeController>());
		challenges.Rewards = new[]
		{
			new ChallengeController.ChallengeRewardType { typeName = "ChallengeCollectHappystars", resource = Resource.Wool },
			new ChallengeController.ChallengeRewardType { typeName = "ChallengeAdventureFindBook", itemType = ItemEnum.ItemCoffee, itemCount = 2 }
		};
		challenges.ChallengeIcons = new ChallengeController.ChallengeIcon[0];
		Make("TutorialSystem", scene, typeof(TutorialSystem));
		ShopItemHolder shopItems = Prefab("prefabShopItemHolder").AddComponent<ShopItemHolder>();
		Register("prefabs", "prefabShopItemHolder", shopItems.gameObject);
		shopItems.categoryIcons = new List<ShopItemHolder.CategoryIcon>();
		foreach (ShopItem.ShopItemCategory category in Enum.GetValues(typeof(ShopItem.ShopItemCategory)))
		{
			shopItems.categoryIcons.Add(new ShopItemHolder.CategoryIcon(category, Art("category"), Art("category_back"), "T_SHOP_" + category, "T_SHOP_" + category + "_TEXT", Environments.kUndefined));
		}
		GameObject worldCamera = Make("CameraController", scene, typeof(Camera), typeof(CameraController));
		worldCamera.tag = "MainCamera";
		Camera uiCamera = Make("UI_Camera", scene, typeof(Camera)).GetComponent<Camera>();
		uiCamera.tag = "UI_Camera";
		uiCamera.orthographic = true;
		uiCamera.orthographicSize = 1f;
		uiCamera.transform.position = new Vector3(0f, 0f, -10f);
		Transform hud = Make("Hud", uiCamera.transform).transform;
		GameObject resources = Make("Resources", hud, typeof(ResourceManager));
		ResourceDisplay display = resources.AddComponent<ResourceDisplay>();
		display.resourceGraphics = Array.ConvertAll(new[] { Resource.Gem, Resource.HappyStars, Resource.Wool, Resource.Wood, Resource.Petal },
			resource => Dress(new ResourceDisplay.ResourceGraphics { type = resource, resourceDisplayPrefab = Prefab("display", typeof(Animator)) }));
		ExperienceDisplay experience = Dress(Make("ExperienceDisplay", hud).AddComponent<ExperienceDisplay>());
		experience.bubblePrefab = ExperienceBubblePrefab();
		Dress(Make("TutorialDisplay", hud).AddComponent<TutorialDisplay>());
		GameObject book = Prefab("Book", typeof(Animator), typeof(BoxCollider), typeof(ModularInputHandler), typeof(ButtonInputHandler));
		Part("Cover", book.transform);
		Dress(Make("AdventureDisplay", hud).AddComponent<AdventureDisplay>()).displayPrefab = book;
		Dress(Make("FlockSizeDisplay", hud).AddComponent<FlockSizeDisplay>());
		Dress(Make("PauseButtonController", hud).AddComponent<PauseButtonController>());
		Dress(Make("ScreenshotDisplay", hud).AddComponent<ScreenshotDisplay>());
		GameObject highlights = Make("ObjectHighlightHandler", scene);
		Dress(highlights.AddComponent<ObjectHighlightHandler>());
		GamePadHints hints = Dress(highlights.AddComponent<GamePadHints>());
		hints.spriteDatabase = new List<GamePadHints.DeviceTypesToInputSprites>();
		foreach (GamePadHints.deviceTypesGamePad device in Enum.GetValues(typeof(GamePadHints.deviceTypesGamePad)))
		{
			hints.spriteDatabase.Add(new GamePadHints.DeviceTypesToInputSprites { deviceType = device, inputSprites = new List<GamePadHints.InputToSprite>(
				Array.ConvertAll((GamePadHints.inputTypesGamePad[])Enum.GetValues(typeof(GamePadHints.inputTypesGamePad)), input => new GamePadHints.InputToSprite { inputType = input, sprite = Art("pad") })) });
		}
		Make("GamePadHintCarrier", uiCamera.transform);
		ShopHud shopHud = Dress(Make("ShopHud", hud).AddComponent<ShopHud>());
		shopHud.chestPrefab = ChestPrefab();
		Make("WorldConstraints", scene, typeof(WorldConstraints));
		Dress(Make("WorldGenerator", scene).AddComponent<WorldGenerator>());
		Make("Flock", scene, typeof(FlockManager), typeof(SheepSpawner), typeof(SheepNeedManager));
		Register("prefabs", "Challenge_Balloon_01", BalloonPrefab("Challenge_Balloon_01", typeof(ChallengeBalloon)));
		Register("prefabs", "Gem_Challenge_Balloon", BalloonPrefab("Gem_Challenge_Balloon", typeof(ChallengeGemBalloon)));
		Register("prefabs", "Item_Challenge_Balloon", BalloonPrefab("Item_Challenge_Balloon", typeof(ChallengeItemBalloon)));
		Register("shopitems", "ItemCoffee", Prefab("ItemCoffee", typeof(ItemCoffee)));
		Register("prefabs", "prefExpBubble", Prefab("prefExpBubble", typeof(ExpBubbles)));
		foreach (string resource in new[] { "StarResource", "WoolResource", "GemResource", "PetalResource", "WoodResource" })
		{
			Register("prefabs", resource, Prefab(resource, typeof(ModularInputHandler), typeof(ResourceInputHandler)));
		}
		root.SetActive(true);
		ObjectPool.GetInstance().Initialize(true);
		GlobalGameObjects.StateHandler.SetState(StateHandler.State.Game);
		Engine.Run(2);
	}

	static GameObject ChestPrefab()
	{
		GameObject chest = Prefab("Chest", typeof(Animator));
		Transform big = Part("chest_big_transform", chest.transform);
		big.gameObject.AddComponent<BoxCollider>();
		Part("chest_front_transform", big).gameObject.AddComponent<BoxCollider>();
		Transform band = Part("band_big", big);
		Part("band_front_sprite", band);
		Part("band_back_sprite", band).gameObject.AddComponent<ShopPartBandBack>();
		Part("newitem_sprite", big);
		return chest;
	}

	// Puts a prefab into a bundle for this test only.
	static void Register(string bundle, string name, GameObject prefab)
	{
		AssetBundle.Register(bundle, name, prefab);
		sRegistered.Add(new[] { bundle, name });
	}

	static Transform Part(string name, Transform parent)
	{
		GameObject part = new GameObject(name);
		part.AddComponent<SpriteRenderer>().sprite = Art(name);
		part.transform.SetParent(parent, false);
		return part.transform;
	}

	static void Set(object target, string field, object value)
	{
		FieldInfo info = null;
		for (Type t = target.GetType(); info == null; t = t.BaseType)
		{
			info = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
		}
		info.SetValue(target, value);
	}

	static Sprite Art(string name)
	{
		return Resources.Load<Sprite>("Art/" + name);
	}

	static GameObject Prefab(string name, params Type[] components)
	{
		GameObject go = Engine.CreatePrefab(name);
		foreach (Type type in components)
		{
			go.AddComponent(type);
		}
		return go;
	}

	// Gives the art fields of a component (and of its nested settings) blank art, as its scene file would.
	static T Dress<T>(T target) where T : class
	{
		DressObject(target, 0);
		return target;
	}

	static void DressObject(object target, int depth)
	{
		for (Type t = target.GetType(); t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
		{
			foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				Type type = field.FieldType;
				object value = field.GetValue(target);
				if (value == null && type == typeof(Sprite))
					field.SetValue(target, Art(field.Name));
				else if (value == null && type == typeof(Material))
					field.SetValue(target, new Material(Shader.Find("Sprites/Default")));
				else if (value == null && type == typeof(GameObject) && field.Name.ToLower().Contains("prefab"))
					field.SetValue(target, Prefab(field.Name, typeof(Animator)));
				else if (type == typeof(Sprite[]) && (value == null || ((Sprite[])value).Length == 0))
					field.SetValue(target, new[] { Art("a"), Art("b"), Art("c"), Art("d") });
				else if (type.IsClass && type.IsSerializable && type.Assembly == typeof(Config).Assembly && !typeof(UnityEngine.Object).IsAssignableFrom(type) && depth < 2 && type.GetConstructor(Type.EmptyTypes) != null)
				{
					value = value ?? Activator.CreateInstance(type);
					field.SetValue(target, value);
					DressObject(value, depth + 1);
				}
			}
		}
	}

	static GameObject ExperienceBubblePrefab()
	{
		GameObject bubble = Prefab("ExpBubble", typeof(Animator));
		ExperienceDisplayAnimation animation = bubble.AddComponent<ExperienceDisplayAnimation>();
		animation.bubbleFront = Part("ExpBubbleFront", bubble.transform);
		animation.bubbleBack = Part("ExpBubbleBack", bubble.transform);
		animation.boostBubbles = Part("BoostBubbles", bubble.transform).gameObject;
		Part("Level", animation.bubbleFront).gameObject.AddComponent<CCText>();
		return bubble;
	}

	static GameObject BalloonPrefab(string name, Type balloon)
	{
		GameObject go = Prefab(name, typeof(ModularInputHandler), typeof(ActivateOnTap), typeof(Animator), typeof(BoxCollider));
		Dress(go.AddComponent<ShadowMeshGenerator>());
		Transform anchor = Part("Anchor", go.transform);
		anchor.tag = "AnimatedObject";
		Part("Progress", anchor).gameObject.AddComponent<CCText>();
		GameObject sprite = Part("BalloonSprite", anchor).gameObject;
		GameObject check = Part("CheckMark", anchor).gameObject;
		check.SetActive(false);
		ChallengeBalloon module = (ChallengeBalloon)go.AddComponent(balloon);
		module.checkMark = check;
		if (module is ChallengeItemBalloon)
		{
			Set(module, "mBalloon", sprite);
		}
		return go;
	}

	// A player past the introduction, as the save holds it.
	static void LoadFinishedIntroduction()
	{
		string[] done = { "TutorialFirstHappyStar", "TutorialHappyStars", "TutorialSplitClouds", "TutorialWool", "TutorialShop", "TutorialMoreSheep",
			"TutorialRollSheep", "TutorialCampfire", "TutorialThunderCloud", "TutorialFlower", "TutorialMushroom", "TutorialPlantFlowers", "TutorialMoveObjects",
			"TutorialLongpressItem", "TutorialLove", "TutorialHeart", "TutorialPuddlesSmall", "TutorialPuddlesLarge", "TutorialPoison", "TutorialHeat", "AdventureChestStart", "TutorialReadBalloon" };
		TutorialSystem.GetInstance().savedTutorials = string.Join(";", Array.ConvertAll(done, name => name + "=3,0"));
	}

	// The player answers the open popup with the back button, which accepts a quest and reads on a speech bubble.
	static void AnswerPopup()
	{
		Engine.Run(30);
		Assert.NotNull(PopupQueue.GetCurrentPopup());
		Input.SetKey(KeyCode.Escape, true);
		Engine.Run(1);
		Input.SetKey(KeyCode.Escape, false);
		Engine.Run(30);
	}

	static GameObject Sheep()
	{
		GameObject sheep = new GameObject("Sheep");
		sheep.AddComponent<ModularInputHandler>();
		sheep.AddComponent<SheepChallengeHandler>();
		return sheep;
	}

	[Fact]
	public void QuestAppearsOnASheepIsAcceptedCountsStarsAndPaysItsReward()
	{
		BuildPasture();
		LoadFinishedIntroduction();
		ChallengeController controller = GlobalGameObjects.ChallengeController;
		controller.testChallenge = new TextAsset(string.Empty) { name = "ChallengeCollectHappystars" };
		SheepChallengeHandler sheep = Sheep().GetComponent<SheepChallengeHandler>();
		controller.timeToNextChallenge = 0f;
		Engine.Run(3);
		Assert.True(sheep.hasChallenge);

		sheep.MouseBegin(0);
		sheep.MouseEnded(0, false);
		Assert.False(sheep.hasChallenge);
		AnswerPopup();
		Challenge quest = controller.GetChallenge(typeof(ChallengeCollectHappystars));
		ChallengeBalloon balloon = controller.GetBalloon<ChallengeBalloon>("ChallengeCollectHappystars");
		Assert.NotNull(balloon);
		Assert.Equal(6, quest.targetAmount);

		ResourceManager.SpawnResources(Resource.HappyStars, 3, Vector3.zero, 0.1f);
		Engine.Run(30);
		Assert.Equal(0.5f, quest.GetProgress());
		ResourceManager.SpawnResources(Resource.HappyStars, 3, Vector3.zero, 0.1f);
		Engine.Run(30);
		Assert.Null(controller.GetChallenge(typeof(ChallengeCollectHappystars)));

		int wool = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wool];
		Engine.Run(600);
		Assert.Null(controller.GetBalloon<ChallengeBalloon>("ChallengeCollectHappystars"));
		Assert.Equal(wool + quest.rewardAmount, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wool]);
	}

	[Fact]
	public void LoneAvailableQuestIsPicked()
	{
		BuildPasture();
		ChallengeController controller = GlobalGameObjects.ChallengeController;
		// Four of the five quests open to a new player run already; the fifth is the only one left to pick.
		controller.saveCurrentChallenges = "ChallengeCollectHappystarSingle,0,5,5,10,0,0,,0,0,0||ChallengeCollectHappystars,0,6,10,15,0,0,,0,0,0||"
			+ "ChallengeSheepDrink,0,1,10,15,0,0,,0,0,0||ChallengeSheepEat,0,1,10,15,0,0,,0,0,0||";

		controller.ActivateChallengeForSheep(Sheep());
		Engine.Run(30);

		Assert.NotNull(controller.GetChallenge(typeof(ChallengeWaterFlowers)));
		Assert.True(PopupQueue.GetCurrentPopup() is PopupChallenge);
	}

	[Fact]
	public void GemQuestComesWithTheDayAndPaysGems()
	{
		BuildPasture();
		LoadFinishedIntroduction();
		ChallengeController controller = GlobalGameObjects.ChallengeController;
		controller.AllowGemQuests();
		GlobalGameObjects.MainMenuController.onCamerashotEnded(false);
		Assert.True(PopupQueue.GetCurrentPopup() is PopupGemChallenge);
		AnswerPopup();

		Challenge gemQuest = controller.GetChallenge(Challenge.CreateChallengeFromSaveString(controller.saveCurrentGemQuest).GetType());
		Assert.Equal(Resource.Gem, controller.GetRewardType(gemQuest));
		Assert.NotNull(controller.GetBalloon<ChallengeGemBalloon>(gemQuest.GetType().ToString()));
		Assert.InRange(controller.GetRemainingDurationGemChallenge(), 10 * 3600 - 60, 10 * 3600);
		// The next one is set for nine o'clock two days on.
		DateTime next = controller.gemQuestStartTimes[1];
		Assert.Equal(DateTime.Now.Date.AddDays(2).AddHours(9), next.AddTicks(-(next.Ticks % TimeSpan.TicksPerSecond)));
		Assert.Equal(next.AddHours(10), controller.gemQuestEndTimes[1]);
	}

	[Fact]
	public void ItemQuestPaysTheItemOfItsBalloon()
	{
		BuildPasture();
		LoadFinishedIntroduction();
		ChallengeController controller = GlobalGameObjects.ChallengeController;
		controller.currentItemQuestReward = ItemEnum.ItemCoffee;
		controller.StartChallenge(typeof(ItemChallengeCollectHappystars), Sheep());
		AnswerPopup();
		Assert.NotNull(controller.GetBalloon<ChallengeItemBalloon>("ItemChallengeCollectHappystars"));
		ShopItem coffee = ShopItemHolder.GetInstance().GetItem(ItemEnum.ItemCoffee);
		int charges = coffee.charges;

		ResourceManager.SpawnResources(Resource.HappyStars, 10, Vector3.zero, 0.1f);
		Engine.Run(30);
		ResourceManager.SpawnResources(Resource.HappyStars, 2, Vector3.zero, 0.1f);
		Engine.Run(600);

		Assert.Null(controller.GetChallenge(typeof(ItemChallengeCollectHappystars)));
		Assert.Equal(charges + 1, coffee.charges);
	}

	[Fact]
	public void IntroductionPointsAtTheShopFirst()
	{
		BuildPasture();
		TutorialSystem tutorials = TutorialSystem.GetInstance();
		Engine.Run(90);

		Assert.True(tutorials.IsTutorialActive<TutorialShop>());
		Assert.True(tutorials.IsTutorialTarget(GlobalGameObjects.ShopHud.GetChest()));
		Assert.False(tutorials.IsTutorialActive<TutorialCampfire>());
		// Buying the first sheep finishes it; the next step of the introduction waits for a sheep.
		tutorials.FinishTutorial<TutorialShop>(0, false, Vector3.zero);
		Assert.True(tutorials.IsTutorialFinished<TutorialShop>());
		Engine.Run(90);
		Assert.False(tutorials.IsTutorialActive<TutorialMoreSheep>());
	}

	[Fact]
	public void AdventureBookStartsAtTheChestAndItsFirstQuestPaysItsItem()
	{
		BuildPasture();
		LoadFinishedIntroduction();
		GlobalGameObjects.PlayerStats.Level = 5;
		TutorialSystem tutorials = TutorialSystem.GetInstance();
		tutorials.savedTutorials = "AdventureChestStart=0,0";
		ChallengeController controller = GlobalGameObjects.ChallengeController;
		GameObject chest = GlobalGameObjects.ShopHud.GetChest();
		foreach (string house in new[] { "Winter_House", "Winter_House2", "Winter_House3" })
		{
			GameObject building = new GameObject(house);
			building.AddComponent<ModularInputHandler>();
			building.AddComponent<ActivateOnTap>();
			building.AddComponent<TutorialObject>().tutorialName = house;
		}
		Engine.Run(1);

		tutorials.ShowTutorial<AdventureChestStart>();
		Assert.True(tutorials.IsTutorialTarget(chest));
		chest.GetComponent<ActivateOnTap>().InvokeActivation(Vector3.zero, ActivateOnTap.ActivatedByInputMethod.kGamePad);
		AnswerPopup();
		AnswerPopup();
		AnswerPopup();
		Assert.True(controller.currentAdventure is ChallengeAdventureFindBook);
		AnswerPopup();

		ShopItem coffee = ShopItemHolder.GetInstance().GetItem(ItemEnum.ItemCoffee);
		int charges = coffee.charges;
		tutorials.ShowTutorial<AdventureBookPurchaseSuccess>();
		AnswerPopup();
		AnswerPopup();

		Assert.Null(controller.currentAdventure);
		Assert.Equal(charges + 2, coffee.charges);
		Assert.True(tutorials.IsTutorialFinished<AdventureChestStart>());
		Assert.True(tutorials.IsTutorialActive<AdventureHouseWrong1>());
	}

	[Fact]
	public void TutorialStatesAreSavedAndLoaded()
	{
		BuildPasture();
		TutorialSystem tutorials = TutorialSystem.GetInstance();
		tutorials.savedTutorials = "TutorialCampfire=3,2;TutorialShop=1,1;?TutorialHeat;NoSuchTutorial=3,0";

		Assert.True(tutorials.IsTutorialFinished<TutorialCampfire>());
		Assert.Equal(Tutorial.TutorialState.kStateActive, tutorials.GetTutorialState<TutorialShop>());
		Assert.Equal(Tutorial.TutorialState.kStateAvailable, tutorials.GetTutorialState<TutorialHeat>());
		string saved = tutorials.savedTutorials;
		Assert.Contains("TutorialCampfire=3,2;", saved);
		Assert.Contains("?TutorialHeat;", saved);
		Assert.DoesNotContain("NoSuch", saved);

		// A tutorial that ran when saved goes on at its step once the game runs.
		Engine.Run(3);
		Assert.True(tutorials.IsTutorialActive<TutorialShop>());
		Assert.True(tutorials.IsTutorialTarget(GlobalGameObjects.ShopHud.GetChest()));
	}

	[Fact]
	public void FinishAndFailTutorialFollowTheirBranches()
	{
		BuildPasture();
		LoadFinishedIntroduction();
		TutorialSystem tutorials = TutorialSystem.GetInstance();
		tutorials.savedTutorials = "TutorialShop=0,0;AdventureChestStart=0,0";
		GameObject chest = GlobalGameObjects.ShopHud.GetChest();

		// Not running: nothing happens. Running: a call for another target is ignored.
		tutorials.FinishTutorial<TutorialShop>(0, true);
		Assert.False(tutorials.IsTutorialFinished<TutorialShop>());
		tutorials.ShowTutorial<TutorialShop>();
		tutorials.FinishTutorial<TutorialShop>(0, true, null, new GameObject("Other"));
		Assert.True(tutorials.IsTutorialActive<TutorialShop>());

		// Failed with a retry it waits and starts again; without one it is over.
		tutorials.FailTutorial<TutorialShop>(true);
		Assert.Equal(Tutorial.TutorialState.kStateAvailable, tutorials.GetTutorialState<TutorialShop>());
		Engine.Run(30 * 31);
		Assert.True(tutorials.IsTutorialActive<TutorialShop>());
		tutorials.FailTutorial<TutorialShop>(false);
		Assert.True(tutorials.IsTutorialFinished<TutorialShop>());

		// While a step waits for a tap only a forced call solves it.
		GlobalGameObjects.PlayerStats.Level = 5;
		tutorials.ShowTutorial<AdventureChestStart>();
		Assert.Equal(Tutorial.TutorialState.kStateHighlight, tutorials.GetTutorialState<AdventureChestStart>());
		tutorials.FinishTutorial<AdventureChestStart>(0, false, null, chest);
		Assert.True(tutorials.IsTutorialActive<AdventureChestStart>());
		tutorials.FinishTutorial<AdventureChestStart>(0, true, null, chest);
		Assert.True(tutorials.IsTutorialFinished<AdventureChestStart>());
		Assert.Equal(1f, tutorials.GetTutorialProgress<AdventureChestStart>());
	}

	[Fact]
	public void QuestProgressCountsOnlyItsItemUpToItsTargetAndSurvivesTheSave()
	{
		Challenge quest = new ChallengeCollectWool();
		quest.SetItem(ItemEnum.ItemCoffee);
		quest.targetAmount = 2;
		Assert.False(quest.OnProgress(1, true, ItemEnum.ItemTrampoline));
		Assert.True(quest.OnProgress(5, true, ItemEnum.ItemCoffee));
		Assert.True(quest.IsSolved());
		Assert.False(quest.OnProgress(1, true, ItemEnum.ItemCoffee));

		Challenge running = new ChallengeCollectWool();
		running.targetAmount = 4;
		running.tutorialType = typeof(TutorialWool);
		running.OnProgress(3, false, ItemEnum.PlaceHolder);
		Challenge loaded = Challenge.CreateChallengeFromSaveString(running.SaveToString(new Vector3(1f, 2f, 3f)));
		Assert.IsType<ChallengeCollectWool>(loaded);
		Assert.Equal(0.75f, loaded.GetProgress());
		Assert.Equal(typeof(TutorialWool), loaded.tutorialType);
		Assert.Null(Challenge.CreateChallengeFromSaveString("NoSuchQuest,1,2"));
	}
}
