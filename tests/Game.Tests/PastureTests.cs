using System;
using System.Collections.Generic;
using System.IO;
using Cloud;
using UnityEngine;
using Xunit;

// The jobs of the pasture: day and night, weather and its strikes, puddles, plants,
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

	// The targets of lightning on the pasture that have been struck: each new target is watched from when it shows up.
	static void WatchStrikes(List<ThunderTarget> struck, HashSet<ThunderTarget> watched)
	{
		foreach (ThunderTarget target in UnityEngine.Object.FindObjectsOfType<ThunderTarget>())
		{
			if (watched.Add(target))
			{
				target.lightningHitCallback += () => struck.Add(target);
			}
		}
	}

	[Fact]
	public void ThunderstormStrikesATargetOnThePasture()
	{
		// A new game past the introduction; the sky turns stormy and the lightning strikes now and then.
		LifeTests.StartPastIntroduction();
		GlobalGameObjects.Weathercontroller.SetWeather(WeatherController.WeatherCondition.kStorm);
		List<ThunderTarget> struck = new List<ThunderTarget>();
		HashSet<ThunderTarget> watched = new HashSet<ThunderTarget>();
		for (int i = 0; i < 200 && struck.Count == 0; i++)
		{
			WatchStrikes(struck, watched);
			Engine.Run(30);
		}
		Assert.NotEmpty(struck);
	}

	[Fact]
	public void RainFromADriftingCloudMakesASeedlingGrowUpSooner()
	{
		// The new game's seedlings grow for two minutes each, while the clouds drift in over the pasture with the wind.
		LifeTests.StartPastIntroduction();
		List<GrowingObject> seedlings = new List<GrowingObject>(UnityEngine.Object.FindObjectsOfType<GrowingObject>());
		Assert.Equal(3, seedlings.Count);
		List<float> progress = seedlings.ConvertAll(seedling => seedling.Progress);
		float start = Time.time;
		GrowingObject wet = null;
		while (wet == null && Time.time - start < 120f)
		{
			Engine.Step();
			wet = seedlings.Find(seedling => seedling.GetComponent<PlantRainTarget>().rainAmount > 0f);
		}
		Assert.NotNull(wet);

		// The one rained on stands grown where it was planted before its time is up.
		Vector3 spot = wet.transform.position;
		float time = wet.Duration * (1f - progress[seedlings.IndexOf(wet)]);
		while (wet.transform.position == spot && Time.time - start < time)
		{
			Engine.Step();
		}
		Assert.True(Time.time - start < time);
		Assert.Contains(ObjectPool.GetInstance().GetObjectsInPasture(wet.grownPoolType), grown => grown.transform.position == spot);
	}

	#endregion

	#region puddles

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
	public void SmallPuddleGrowsGrassAndDriesAwayWhileTheBigOnesStay()
	{
		// The new game's pasture holds three big puddles and a small one, whose seedlings stand around it.
		LifeTests.StartPastIntroduction();
		ObjectPool pool = ObjectPool.GetInstance();
		List<GameObject> puddles = new List<GameObject>(pool.GetObjectsInPasture(ObjectPool.ObjectType.kPuddlePuddle));
		GameObject small = puddles.Find(puddle => !puddle.GetComponent<PuddleMeshGenerator>().isBigPuddle);
		Assert.Equal(3, puddles.FindAll(puddle => puddle.GetComponent<PuddleMeshGenerator>().isBigPuddle).Count);
		Assert.True(small.transform.Find("seedlings").childCount >= 2);
		Vector3 spot = small.transform.position;

		// Within 40 s it grows a grass where it lies and dries away; the big ones stay.
		Engine.Run(1200);
		Assert.DoesNotContain(small, pool.GetObjectsInPasture(ObjectPool.ObjectType.kPuddlePuddle));
		Assert.Equal(new Vector3(100f, 100f, 100f), small.transform.position);
		Assert.Contains(pool.GetObjectsInPasture(ObjectPool.ObjectType.kConsumableGrass), blade => Vector3.Distance(blade.transform.position, spot) < 1f);
		Assert.Equal(puddles.FindAll(puddle => puddle != small), pool.GetObjectsInPasture(ObjectPool.ObjectType.kPuddlePuddle));

		// Meanwhile the thirsty sheep drank a big puddle low; after a restart from the save it holds what they left.
		GameObject drunk = puddles.Find(puddle => puddle != small && puddle.GetComponent<Consumable>().consumeValue < 90f);
		float left = drunk.GetComponent<Consumable>().consumeValue;
		Vector3 where = drunk.transform.position;
		Engine.SendApplicationQuit();
		GameStart.Restart();
		GameStart.Start(1);
		GameObject loaded = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPuddlePuddle).Find(puddle => Vector3.Distance(puddle.transform.position, where) < 0.1f);
		Assert.InRange(loaded.GetComponent<Consumable>().consumeValue, left - 1f, left + 1f);
	}

	[Fact]
	public void WateringCanFromTheShopRainsBigPuddlesAroundWhereItIsPlaced()
	{
		// At the level that unlocks it, the plant tab sells the watering can for 5 petals.
		StartGame();
		GlobalGameObjects.PlayerStats.Level = LevelRequirement.GetRequirement(ItemEnum.ItemWateringCan).GetLevel();
		GlobalGameObjects.ShopItemHolder.CheckUnlocks();
		GlobalGameObjects.ResourceManager.AddResource(Resource.Petal, 10, false);
		Engine.Run(5);
		ObjectPool pool = ObjectPool.GetInstance();
		List<GameObject> before = new List<GameObject>(pool.GetObjectsInPasture(ObjectPool.ObjectType.kPuddlePuddle));
		int petals = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Petal];
		TapShopTab(ShopItem.ShopItemCategory.kPlant);
		ShopHudItem can = Array.Find(GlobalGameObjects.ShopHud.GetCurrentItemSelectionInputHandler().GetComponentsInChildren<ShopHudItem>(), tile => tile.GetShopItem() is ItemWateringCan);

		// The finger scrolls the list up until the can's tile shows, drags it onto the pasture and accepts.
		while (OnScreen(can.gameObject, GlobalGameObjects.UICamera).y < 100f)
		{
			Vector2 tile = OnScreen(can.gameObject, GlobalGameObjects.UICamera);
			Drag(new Vector2(tile.x, 60f), 0f, new Vector2(tile.x, 60f + Mathf.Min(500f, 300f - tile.y)));
		}
		Drag(OnScreen(can.gameObject, GlobalGameObjects.UICamera), 0f, new Vector2(700f, 150f));
		Vector3 spot = PlaceablePropInputHandler.currentlyPlaced.transform.position;
		TapButton("Button_Accept");
		Assert.Equal(petals - 5, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Petal]);

		// It rains three puddles within its range, each filled until it is a big one, and goes back to its pool.
		Engine.Run(300);
		List<GameObject> formed = pool.GetObjectsInPasture(ObjectPool.ObjectType.kPuddlePuddle).FindAll(puddle => !before.Contains(puddle));
		Assert.Equal(3, formed.Count);
		Assert.All(formed, puddle => Assert.InRange(Vector2.Distance(new Vector2(puddle.transform.position.x, puddle.transform.position.z), new Vector2(spot.x, spot.z)), 0f, 2.01f));
		Assert.All(formed, puddle => Assert.True(puddle.GetComponent<PuddleMeshGenerator>().isBigPuddle));
		Assert.Empty(pool.GetObjectsInPasture(ObjectPool.ObjectType.kConsumableWateringCan));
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
