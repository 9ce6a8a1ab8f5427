using System;
using System.Collections.Generic;
using System.IO;
using Cloud;
using UnityEngine;
using Xunit;

// The jobs of the pasture (issue 7): day and night, weather and its strikes, puddles, plants,
// props bought, placed, moved, stored, worn out and rebuilt, the camera and the environment (fruit, toys and the
// pasture's size: PropTests).
public class PastureTests : IDisposable
{
	public PastureTests()
	{
		GameStart.Fresh();
	}

	public void Dispose()
	{
		GameStart.End();
	}

	#region builder

	// The managers that the pasture's jobs call on, with the introduction tutorials done (as a loaded save has them).
	static TutorialSystem BuildPasture(bool introductionDone = true)
	{
		GameObject managers = new GameObject("GlobalManager");
		foreach (Type type in new[] { typeof(Config), typeof(EnvironmentsManager), typeof(TutorialSystem), typeof(StatisticsManager), typeof(PlayerStats), typeof(ResourceManager), typeof(DecayManager), typeof(DiscountManager), typeof(LookupTextureManager) })
		{
			new GameObject(type.Name, type).transform.SetParent(managers.transform, false);
		}
		// The menu and the notifications only take registrations here; their own start stays off.
		GameObject menu = new GameObject("Menu");
		menu.AddComponent<MainMenuController>().enabled = false;
		menu.AddComponent<NotificationController>().enabled = false;
		menu.AddComponent<InputMaster>().enabled = false;
		new GameObject("Services", typeof(StateHandler), typeof(FlockManager), typeof(PopupManager));
		new GameObject("WorldConstraints", typeof(WorldConstraints));
		new GameObject("WorldGenerator", typeof(WorldGenerator));
		new GameObject("ChallengeController", typeof(ChallengeController)).transform.SetParent(managers.transform, false);
		DecayManager decay = GlobalGameObjects.DecayManager;
		decay.decayBarMaterial = new Material(Shader.Find("Standard"));
		decay.decayBarBack = decay.decayBarFrontA = decay.decayBarFrontB = Sprites("decaybar", 1)[0];
		GlobalGameObjects.EnvironmentsManager.environments = new[] { new EnvironmentData("kFarm") { environmentType = Environments.kFarm, skyGradientTop = new Gradient(), skyGradientBottom = new Gradient() } };
		TutorialSystem tutorials = TutorialSystem.GetInstance();
		tutorials.enabled = false;
		if (introductionDone)
		{
			tutorials.savedTutorials = "TutorialCampfire=3,0;TutorialThunderCloud=3,0;TutorialFlower=3,0;TutorialPuddlesSmall=3,0;TutorialPuddlesLarge=3,0;TutorialMushroom=3,0;";
		}
		return tutorials;
	}

	// A prefab in the "prefabs" bundle, with its components, as the bundle file holds it.
	static GameObject Prefab(string name, params Type[] components)
	{
		GameObject prefab = Engine.CreatePrefab(name);
		foreach (Type type in components)
		{
			prefab.AddComponent(type);
		}
		AssetBundle.Register("prefabs", name, prefab);
		return prefab;
	}

	static int Count(ObjectPool.ObjectType type)
	{
		return ObjectPool.GetInstance().GetObjectCount(type);
	}

	#endregion

	#region day and night

	static DayController MakeDay(float time)
	{
		DayController day = new GameObject("Day").AddComponent<DayController>();
		// Dark at 0 and 1, full light from 0.4 to 0.6: half light at 0.2 and 0.8.
		day.sunPosition = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.4f, 1f), new Keyframe(0.6f, 1f), new Keyframe(1f, 0f));
		day.dayDuration = 6f;
		day.timeValue = time;
		day.starsAmount = 5;
		day.starMaterial = new Material(Shader.Find("Standard")) { color = new Color(1f, 1f, 0.5f, 0.8f) };
		day.skyMaterial = new Material(Shader.Find("Standard"));
		return day;
	}

	[Fact]
	public void DayTurnsToNightWithStarsAndCountsTheDay()
	{
		BuildPasture();
		DayController day = MakeDay(0.5f);
		Engine.Step();
		Assert.False(day.IsNight());
		Assert.True(day.starMaterial.color.a <= 0f);

		Engine.Run(81);
		Assert.True(day.IsNight());
		GameObject stars = GameObject.Find("Stars");
		Assert.True(stars.activeSelf);
		Assert.InRange(day.starMaterial.color.a, 0.5f, 1f);

		Engine.Run(15);
		Assert.InRange(day.timeValue, 0f, 0.1f);
		Assert.Equal("1", GlobalGameObjects.StatisticsManager.GetStatisticsTokenValue(StatisticsManager.StatisticsTokenIdentifier.GameDays));
		Engine.Run(90);
		Assert.False(stars.activeSelf);

		// The star material is a shared asset: its own colour comes back when the day ends.
		UnityEngine.Object.Destroy(day.gameObject);
		Engine.Step();
		Assert.Equal(new Color(1f, 1f, 0.5f, 0.8f), day.starMaterial.color);
	}

	[Fact]
	public void SunriseAndSunsetLieAtHalfLightAndDuskWaitsForTheCampfireTutorial()
	{
		BuildPasture(introductionDone: false);
		DayController day = MakeDay(0.7f);
		Engine.Step();

		Assert.InRange(day.sunRise, 0.19f, 0.21f);
		Assert.InRange(day.sunSet, 0.79f, 0.81f);

		Engine.Run(60);
		Assert.Equal(day.maxTutorialDayTime, day.timeValue);
		Assert.False(DayController.dayTimeUpdated);
	}

	[Fact]
	public void CloudLayerRunsFromFrontToBackHeightWhenTheWorldStartsInFrontOfZero()
	{
		WorldConstraints constraints = new GameObject("World").AddComponent<WorldConstraints>();
		constraints.worldMin = new Vector2(-10f, -5f);
		constraints.worldMax = new Vector2(10f, 5f);

		Assert.Equal(constraints.cloudFrontHeight, constraints.GetCloudLayerHeight(-5f), 4);
		Assert.Equal(constraints.cloudBackHeight, constraints.GetCloudLayerHeight(5f), 4);
		Assert.Equal(4f, constraints.GetCloudLayerBase(), 4);
	}

	#endregion

	#region weather

	static WeatherController MakeWeather()
	{
		new GameObject("Sky", typeof(CloudMaster), typeof(CloudDensityController), typeof(ConsumablesSpawnManager));
		WeatherController weather = new GameObject("Weather").AddComponent<WeatherController>();
		weather.weatherSettings = new WeatherSettings[5];
		for (int i = 0; i < 5; i++)
		{
			// The storm doubles the clouds and the mushrooms, halves the flowers and blows hard.
			float storm = i == (int)WeatherController.WeatherCondition.kStorm ? 2f : 1f;
			weather.weatherSettings[i] = new WeatherSettings { cloudFactor = storm, minWindSpeed = storm - 0.5f, maxWindSpeed = storm + 0.5f, canSpawnConsumables = true, mushroomSpawnRate = storm, flowerSpawnRate = 1f / storm, minDuration = 60f, maxDuration = 120f, probability = 1f };
		}
		return weather;
	}

	[Fact]
	public void StormBringsCloudsWindAndMushroomsThenTheWeatherMovesOn()
	{
		TutorialSystem tutorials = BuildPasture(introductionDone: false);
		WeatherController weather = MakeWeather();
		ConsumablesSpawnManager spawns = GlobalGameObjects.ConsumablesSpawnManager;
		CloudMaster sky = GlobalGameObjects.CloudMaster;
		sky.windChangeInterval = 1f;
		sky.windChangeSpeed = 10f;
		Engine.Step();

		weather.SetWeather(WeatherController.WeatherCondition.kStorm);
		Assert.Equal(2 * CloudDensityController.DEFAULT_CLOUD_AMOUNT, GlobalGameObjects.CloudDensityController.cloudTargetAmount);
		Assert.Equal(spawns.GetDefaultSpawnData(ObjectPool.ObjectType.kConsumableMushroom).maxTimeBetweenSpawns / 2f, spawns.mushrooms.maxTimeBetweenSpawns);
		Assert.Equal(spawns.GetDefaultSpawnData(ObjectPool.ObjectType.kConsumableMushroom).maxObjects * 2, spawns.mushrooms.maxObjects);
		Assert.Equal(spawns.GetDefaultSpawnData(ObjectPool.ObjectType.kConsumableFlower).maxTimeBetweenSpawns * 2f, spawns.flowers.maxTimeBetweenSpawns);

		// The wind turns to the storm's strength within its next change.
		Engine.Run(60);
		Assert.InRange(Mathf.Abs(sky.windForce), 1.5f, 2.5f);

		// Before the thunder cloud tutorial the weather stays, only its timer starts anew.
		weather._timeToWeatherChange = 0.01f;
		Engine.Step();
		Assert.Equal(WeatherController.WeatherCondition.kStorm, weather._currentWeatherCondition);
		Assert.InRange(weather._timeToWeatherChange, 59f, 120f);

		tutorials.savedTutorials = "TutorialThunderCloud=3,0;";
		weather._timeToWeatherChange = 0.01f;
		Engine.Step();
		Assert.NotEqual(WeatherController.WeatherCondition.kStorm, weather._currentWeatherCondition);
		Assert.Equal(CloudDensityController.DEFAULT_CLOUD_AMOUNT, GlobalGameObjects.CloudDensityController.cloudTargetAmount);
	}

	[Fact]
	public void LightningRemovesTheMushroomItHitsAndChainsFromTargetToTarget()
	{
		BuildPasture();
		Prefab("prefMushroom_01", typeof(BoxCollider), typeof(Consumable), typeof(MushroomThunderTarget));
		Prefab("prefMushroom_02", typeof(BoxCollider), typeof(Consumable), typeof(MushroomThunderTarget));
		ObjectPool.GetInstance().Initialize(true);
		LightningController lightning = new GameObject("Lightning").AddComponent<LightningController>();
		ObjectPool pool = ObjectPool.GetInstance();
		pool.GetObject(ObjectPool.ObjectType.kConsumableMushroom, 0, false, true, new Vector3(0f, 0f, 2f));
		GameObject far = pool.GetObject(ObjectPool.ObjectType.kConsumableMushroom, 0, false, true, new Vector3(3f, 0f, 2f));
		List<string> struck = new List<string>();
		foreach (float x in new[] { 6f, 7.4f, 10f })
		{
			GameObject target = new GameObject("Target" + x, typeof(BoxCollider));
			target.transform.position = new Vector3(x, 0f, 2f);
			EventDispatcherThunderTarget dispatcher = target.AddComponent<EventDispatcherThunderTarget>();
			dispatcher.startChainLightning = true;
			dispatcher.OnEvent += () => struck.Add(target.name);
		}
		Engine.Step();

		Assert.Equal(1, lightning.Strike(new Vector3(0f, 0f, 2f)));
		Assert.Equal(new[] { far }, pool.GetObjectsInPasture(ObjectPool.ObjectType.kConsumableMushroom));
		Assert.Equal(0, lightning.Strike(new Vector3(0f, 0f, 2f)));

		// A strike jumps after a short delay to the targets within reach, once each, and no further.
		Assert.Equal(1, lightning.Strike(new Vector3(6f, 0f, 2f)));
		Assert.Equal(new[] { "Target6" }, struck);
		Engine.Run(10);
		Assert.Equal(new[] { "Target6", "Target7.4" }, struck);
	}

	[Fact]
	public void RainFromACloudMakesASeedlingGrowFasterIntoAFlower()
	{
		BuildPasture();
		foreach (string name in new[] { "prefFlowerSeedling", "prefFlowerSeedlingBig" })
		{
			GrowingObject seedling = Prefab(name, typeof(GrowingObject), typeof(PlantRainTarget)).GetComponent<GrowingObject>();
			seedling.grownPoolType = ObjectPool.ObjectType.kConsumableFlower;
			Program.Set(seedling, "mDuration", 20f);
		}
		Prefab("prefFlower_01", typeof(Consumable));
		Prefab("prefFlower_02", typeof(Consumable));
		ObjectPool.GetInstance().Initialize(true);
		ObjectPool pool = ObjectPool.GetInstance();
		GameObject wet = pool.GetObject(ObjectPool.ObjectType.kConsumableFlowerSeedling, 0, false, true, new Vector3(0f, 0f, 2f));
		GameObject dry = pool.GetObject(ObjectPool.ObjectType.kConsumableFlowerSeedling, 0, false, true, new Vector3(6f, 0f, 2f));
		GameObject cloud = new GameObject("Cloud");
		cloud.transform.position = new Vector3(0f, 4f, 2f);
		cloud.AddComponent<RainController>();

		Engine.Run(150);
		Assert.True(wet.GetComponent<PlantRainTarget>().isDrenched);
		Assert.True(wet.GetComponent<GrowingObject>().Progress > dry.GetComponent<GrowingObject>().Progress + 0.2f);
		Assert.True(wet.transform.localScale.y > dry.transform.localScale.y);

		// The watered seedling has turned into a flower, the dry one still grows.
		Engine.Run(300);
		Assert.Equal(1, Count(ObjectPool.ObjectType.kConsumableFlower));
		Assert.Equal(new[] { dry }, pool.GetObjectsInPasture(ObjectPool.ObjectType.kConsumableFlowerSeedling));
	}

	#endregion

	#region puddles

	static void PuddlePrefabs()
	{
		GameObject puddle = Prefab("prefPuddle", typeof(BoxCollider), typeof(WaterConsumable), typeof(PuddleMeshGenerator), typeof(PuddleWaterController), typeof(PuddleController));
		PuddleMeshGenerator mesh = puddle.GetComponent<PuddleMeshGenerator>();
		mesh.shadowMaterial = mesh.seedlingMaterial = new Material(Shader.Find("Standard"));
		mesh.normalPuddleSprites = Sprites("puddle", 6);
		mesh.transparentPuddleSprites = Sprites("puddle_transparent", 6);
		mesh.grassSprites = Sprites("seedling", 2);
		mesh.minSeedlings = 2;
		mesh.maxSeedlings = 3;
		// Grass after 3 s; each puddle starts with 40 of 200 water.
		puddle.GetComponent<PuddleController>().minTimeToSpawnObject = puddle.GetComponent<PuddleController>().maxTimeToSpawnObject = 3f;
		puddle.GetComponent<PuddleWaterController>().minStartWater = puddle.GetComponent<PuddleWaterController>().maxStartWater = 40f;
		puddle.GetComponent<WaterConsumable>().waterFactor = 1f;
		puddle.GetComponent<WaterConsumable>().maxConsumeValue = 10f;
		for (int i = 1; i <= 4; i++)
		{
			Prefab("prefGrass_0" + i, typeof(Consumable));
		}
	}

	static Sprite[] Sprites(string name, int count)
	{
		Sprite[] sprites = new Sprite[count];
		for (int i = 0; i < count; i++)
		{
			sprites[i] = AssetBundleManager.instance.GetAssetFromBundle<Sprite>("spritesheets", name + "_" + i);
		}
		return sprites;
	}

	[Fact]
	public void SmallPuddleGrowsGrassAndDriesAwayWhileARainedOnOneStays()
	{
		BuildPasture();
		PuddlePrefabs();
		ObjectPool.GetInstance().Initialize(true);
		WorldGenerator world = GlobalGameObjects.WorldGenerator;
		GameObject small = world.SpawnPuddle(new Vector3(0f, 0f, 2f));
		GameObject big = world.SpawnPuddle(new Vector3(5f, 0f, 2f));

		// The puddle opens up to the share of water it holds, its seedlings rising with it.
		Engine.Run(20);
		Transform seedlings = small.transform.Find("seedlings");
		Assert.True(seedlings.childCount >= 2);
		Assert.InRange(seedlings.GetChild(0).localScale.y, 0.2f, 0.9f);
		Assert.Equal(Vector3.one, seedlings.localScale);
		Engine.Run(20);
		Assert.InRange(small.GetComponent<PuddleMeshGenerator>().shadowSize.x, 0.15f, 0.25f);
		Assert.Equal(Vector3.one, seedlings.GetChild(0).localScale);

		// Rain fills the other one to a big puddle, which grows no grass.
		for (int i = 0; i < 6; i++)
		{
			big.GetComponent<PuddleWaterController>().HitByRain(25f);
			Engine.Run(15);
		}
		Assert.True(big.GetComponent<PuddleMeshGenerator>().isBigPuddle);
		Assert.True(big.GetComponent<WaterConsumable>().waterValue > small.GetComponent<WaterConsumable>().waterValue);

		Engine.Run(90);
		Assert.Equal(1, Count(ObjectPool.ObjectType.kConsumableGrass));
		Assert.Equal(new[] { big }, ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPuddlePuddle));
		Assert.Equal(new Vector3(100f, 100f, 100f), small.transform.position);
	}

	#endregion

	#region camera

	static CameraController MakeCamera()
	{
		GameObject go = new GameObject("Main Camera");
		go.tag = "MainCamera";
		go.AddComponent<Camera>().fieldOfView = 40f;
		CameraController camera = go.AddComponent<CameraController>();
		camera.gamePosition = new Vector3(0f, 5f, -12f);
		camera.UpdateGamePosition();
		return camera;
	}

	[Fact]
	public void CameraScrollsAtTheScreenEdgesWithinThePastureAndZooms()
	{
		BuildPasture();
		CameraController camera = MakeCamera();
		Camera view = camera.GetComponent<Camera>();
		Engine.Step();

		// Nothing happens in the middle; at the edge it scrolls, the faster the closer.
		camera.ApplyCameraScrolling(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f), Vector3.zero);
		Assert.Equal(0f, camera.transform.position.x);
		camera.ApplyCameraScrolling(new Vector3(Screen.width * 0.95f, Screen.height * 0.5f, 0f), Vector3.zero);
		float half = camera.transform.position.x;
		camera.ApplyCameraScrolling(new Vector3(Screen.width - 1f, Screen.height * 0.5f, 0f), Vector3.zero);
		Assert.True(half > 0f);
		Assert.True(camera.transform.position.x - half > half);
		for (int i = 0; i < 200; i++)
		{
			camera.ApplyCameraScrolling(new Vector3(Screen.width - 1f, Screen.height * 0.5f, 0f), Vector3.zero);
		}
		Assert.Equal(GlobalGameObjects.WorldConstraints.worldMax.x, camera.transform.position.x);
		Assert.Equal(camera.transform.position.x, camera.GetGamePosition().x);

		camera.ZoomFieldOfView(0.5f, true);
		Engine.Run(20);
		Assert.Equal(40f * camera.zoomInFactor, view.fieldOfView, 3);
		camera.ZoomFieldOfView(0.5f, false);
		Engine.Run(20);
		Assert.Equal(40f, view.fieldOfView, 3);
	}
	#endregion

	#region the started game: props bought, moved, stored and rebuilt; the environment switched

	// Starts the game from the splash as the host does, for a player who has done the introduction
	// (the shop is shown then) and holds 25 wool. The shop sells a fence for 10 wool.
	static void StartGame()
	{
		GameStart.Start(1);
		GameStart.IntroductionDone();
		GlobalGameObjects.ShopHud.EnableShop();
		GlobalGameObjects.ResourceManager.AddResource(Resource.Wool, 25, false);
		Engine.Run(30);
	}

	static Vector2 OnScreen(GameObject go, Camera camera)
	{
		return camera.WorldToScreenPoint(go.transform.position);
	}

	static void Tap(Vector2 at)
	{
		Input.BeginTouch(0, at);
		Engine.Step();
		Input.EndTouch(0);
		Engine.Run(15);
	}

	// A tap on a button of the HUD, of a popup or of a prop being placed, once it has come up.
	static void TapButton(string name)
	{
		Engine.Run(15);
		Tap(OnScreen(GameObject.Find(name), GlobalGameObjects.UICamera));
	}

	// Opens the shop with a tap on the chest and chooses a tab.
	static void TapShopTab(ShopItem.ShopItemCategory tab)
	{
		ShopHud shop = GlobalGameObjects.ShopHud;
		if (!shop.IsShopOnScreen())
		{
			Tap(OnScreen(shop.GetChest().GetComponentInChildren<BoxCollider>().gameObject, GlobalGameObjects.UICamera));
		}
		TapButton(tab.ToString());
	}

	// The finger goes down on a screen point, stays there for the given seconds, moves in steps to
	// another point and lifts.
	static void Drag(Vector2 from, float hold, Vector2 to)
	{
		Input.BeginTouch(0, from);
		Engine.Run(1 + (int)(hold * 30f));
		for (int i = 1; i <= 10; i++)
		{
			Input.MoveTouch(0, Vector2.Lerp(from, to, i / 10f));
			Engine.Step();
		}
		Input.EndTouch(0);
		Engine.Run(5);
	}

	static int Wool()
	{
		return GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wool];
	}

	static List<GameObject> Fences()
	{
		return ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropFence);
	}

	// A fence on the pasture, as a loaded save puts it there.
	static GameObject PlaceFence(float x, float z)
	{
		GameObject fence = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropFence, position: new Vector3(x, GlobalGameObjects.WorldGenerator.GetGroundHeight(x, z), z));
		Engine.Run(5);
		return fence;
	}

	[Fact]
	public void PropDraggedOutOfTheShopIsBoughtWhereTheFingerLeavesItAndCancelledCostsNothing()
	{
		StartGame();
		TapShopTab(ShopItem.ShopItemCategory.kBuilding);
		ShopHud shop = GlobalGameObjects.ShopHud;
		Assert.Equal(ShopItem.ShopItemCategory.kBuilding, shop.GetCurrentlyShownCategory());
		Vector2 item = OnScreen(shop.GetCurrentItemSelectionInputHandler().GetComponentInChildren<ShopHudItem>().gameObject, GlobalGameObjects.UICamera);
		Vector2 spot = new Vector2(700f, 150f);

		// Out of the shop the fence follows the finger, the shop moves away; cancelled, it goes back unpaid.
		Drag(item, 0f, spot);
		Assert.True(shop.IsShopMovedOutOfScreen());
		Assert.NotNull(PlaceablePropInputHandler.currentlyPlaced);
		TapButton("Button_Cancel");
		Assert.Null(PlaceablePropInputHandler.currentlyPlaced);
		Assert.Empty(Fences());
		Assert.Equal(25, Wool());
		Assert.True(shop.IsShopOnScreen());

		// Accepted, it is paid and stands on the ground where the finger left it.
		Drag(item, 0f, spot);
		TapButton("Button_Accept");
		Assert.Equal(15, Wool());
		GameObject fence = Assert.Single(Fences());
		Vector3 position = fence.transform.position;
		Assert.Equal(GlobalGameObjects.WorldGenerator.GetGroundHeight(position), position.y, 3);
		Assert.InRange(Vector2.Distance(OnScreen(fence, Camera.main), spot), 0f, 10f);
		Assert.True(shop.IsShopOnScreen());
	}

	[Fact]
	public void PlacedPropIsMovedByALongPressPutBackByCancelAndThrownAwayThroughTheDustBin()
	{
		StartGame();
		GameObject fence = PlaceFence(0f, 2f);
		Vector2 start = OnScreen(fence, Camera.main);

		// Held, it comes up with accept, cancel and dust bin and follows the finger; accepted, it stays there.
		Drag(start, Config.LongPressDuration + 0.2f, start + new Vector2(200f, -40f));
		Assert.NotNull(fence.GetComponent<PlaceablePropInputHandler>());
		Assert.NotNull(GameObject.Find("Button_DustBin"));
		TapButton("Button_Accept");
		Vector3 moved = fence.transform.position;
		Assert.True(moved.x > 1f && moved.z < 2f);
		Assert.Null(fence.GetComponent<PlaceablePropInputHandler>());
		Assert.Equal(new[] { fence }, Fences());

		// Moved again and cancelled, it goes back to where it stood.
		Drag(OnScreen(fence, Camera.main), Config.LongPressDuration + 0.2f, start);
		TapButton("Button_Cancel");
		Assert.InRange(Vector3.Distance(moved, fence.transform.position), 0f, 0.001f);

		// The dust bin asks first; yes takes it off the pasture.
		Drag(OnScreen(fence, Camera.main), Config.LongPressDuration + 0.2f, start);
		TapButton("Button_DustBin");
		Assert.IsType<PopupYesNo>(PopupQueue.GetCurrentPopup());
		TapButton("ButtonYes");
		Assert.Empty(Fences());
		Assert.Null(PlaceablePropInputHandler.currentlyPlaced);
	}

	[Fact]
	public void WornOutPropIsRebuiltForItsPriceWithATap()
	{
		StartGame();
		// The save brings the fence back worn out: it shows its broken look.
		DefaultDecayHandler decay = PlaceFence(0f, 2f).GetComponent<DefaultDecayHandler>();
		decay.decayValue = 0f;
		Engine.Run(45);
		Assert.True(decay.brokenObject.activeSelf);

		// A tap asks for the fence's price; yes pays it and the tools put it back together.
		Tap(OnScreen(decay.gameObject, Camera.main));
		Assert.IsType<PopupYesNoPrice>(PopupQueue.GetCurrentPopup());
		TapButton("ButtonYes");
		Assert.Equal(15, Wool());
		Engine.Run(100);
		Assert.False(decay.isDecayed);
		Assert.True(decay.completeObject.activeSelf);
		Assert.False(decay.brokenObject.activeSelf);
	}

	[Fact]
	public void PlayerBuysTheWildWestInTheShopWhereTumbleweedsRollWithTheWindAndFindsTheFarmsPropsOnReturn()
	{
		StartGame();
		PlaceFence(-4f, 2f);
		EnvironmentsManager environments = GlobalGameObjects.EnvironmentsManager;
		GlobalGameObjects.ResourceManager.AddResource(Resource.HappyStars, 400, false);
		// Level 11 makes the Wild West buyable.
		GlobalGameObjects.PlayerStats.Level = 11;
		environments.CheckUnlocks();

		// The background tab lists the worlds; bought for its stars, the Wild West brings its ground and its things.
		TapShopTab(ShopItem.ShopItemCategory.kBackground);
		Assert.IsType<PopupEnvironmentSelection>(PopupQueue.GetCurrentPopup());
		TapButton("kWildWest");
		Assert.IsType<PopupYesNoPrice>(PopupQueue.GetCurrentPopup());
		TapButton("ButtonYes");
		Engine.Run(300);
		Assert.Equal(Environments.kWildWest, environments.CurrentEnvironment);
		Assert.Equal(400 - environments.GetEnvironmentData(Environments.kWildWest).GetFinalPrice(), GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.HappyStars]);
		Assert.Equal("kWildWest", GlobalGameObjects.WorldGenerator.GetComponent<MeshRenderer>().sharedMaterial.name);
		Assert.Empty(Fences());
		Assert.NotNull(environments.GetComponent<TumbleweedController>());
		Assert.Equal(StateHandler.State.Game, GlobalGameObjects.StateHandler.GetState());
		// The first switch explains itself.
		Assert.IsType<PopupOKText>(PopupQueue.GetCurrentPopup());
		TapButton("ButtonYes");

		// A tumbleweed comes in from the side the wind blows from and rolls downwind.
		CloudMaster sky = GlobalGameObjects.CloudMaster;
		sky.windForce = -1.5f;
		sky.windChangeInterval = 1000f;
		List<GameObject> weeds = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropTumbleweed);
		Engine.Run(160);
		GameObject rolling = Assert.Single(weeds, w => w.activeSelf);
		float start = rolling.transform.position.x;
		Assert.True(start > GlobalGameObjects.WorldConstraints.worldMax.x);
		Engine.Run(90);
		Assert.True(rolling.transform.position.x < start - 0.5f);

		// Back on the farm, free now, the tumbleweeds are gone and the fence stands where it stood.
		TapShopTab(ShopItem.ShopItemCategory.kBackground);
		TapButton("kFarm");
		Engine.Run(300);
		Assert.Equal(Environments.kFarm, environments.CurrentEnvironment);
		Assert.Null(environments.GetComponent<TumbleweedController>());
		Vector3 back = Assert.Single(Fences()).transform.position;
		Assert.Equal(new Vector2(-4f, 2f), new Vector2(back.x, back.z));
	}

	#endregion
}
