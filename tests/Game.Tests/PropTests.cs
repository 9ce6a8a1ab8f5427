using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The props of the pasture in the started game: the fruit tree, the toys, the fire, fountain and well that the
// sheep use, and the signs that enlarge the pasture.
public class PropTests : IDisposable
{
	public PropTests()
	{
		GameStart.Fresh();
	}

	public void Dispose()
	{
		GameStart.End();
	}

	static List<FlockSheep> Flock()
	{
		return GlobalGameObjects.FlockManager.mSheeps;
	}

	// A prop on the pasture, as a loaded save puts it there.
	static GameObject Place(ObjectPool.ObjectType type, float x, float z)
	{
		GameObject prop = ObjectPool.GetInstance().GetObject(type, position: new Vector3(x, GlobalGameObjects.WorldGenerator.GetGroundHeight(x, z), z));
		Engine.Run(5);
		return prop;
	}

	// A finger taps the world point.
	static void Tap(Vector3 at)
	{
		Input.BeginTouch(0, Camera.main.WorldToScreenPoint(at));
		Engine.Step();
		Input.EndTouch(0);
		Engine.Run(15);
	}

	// A tap on a button of a popup once it has come up.
	static void TapButton(string name)
	{
		Engine.Run(15);
		Input.BeginTouch(0, GlobalGameObjects.UICamera.WorldToScreenPoint(GameObject.Find(name).transform.position));
		Engine.Step();
		Input.EndTouch(0);
		Engine.Run(15);
	}

	// Runs frames and gives the kinds of state that the flock went through.
	static HashSet<Type> Watch(int frames)
	{
		HashSet<Type> seen = new HashSet<Type>();
		for (int i = 0; i < frames; i++)
		{
			Engine.Step();
			foreach (FlockSheep sheep in Flock())
			{
				ISheepState state = sheep.GetComponent<SheepStateMachine>().GetCurrentState();
				if (state != null)
				{
					seen.Add(state.GetType());
				}
			}
		}
		return seen;
	}

	// Starts the game as the host does, for a player who has done the introduction, and lets the flock come down
	// onto the pasture.
	static void StartGame()
	{
		GameStart.Start(30);
		GameStart.IntroductionDone();
		Engine.Run(120);
	}

	[Fact]
	public void GrownFruitFallsFromTheTreeWhenTapped()
	{
		GameStart.Start(30);
		GameObject tree = Place(ObjectPool.ObjectType.kPropAppleTree, -6f, 6f);
		FruitTree fruitTree = tree.GetComponent<FruitTree>();
		Assert.All(fruitTree.fruits, fruit => Assert.Equal(Fruit.FruitState.kGrowing, fruit.GetState()));

		// One fruit ripens a minute; tapped, the tree drops a ripe one onto the pasture.
		Engine.Run(1830);
		Assert.Single(fruitTree.fruits, fruit => fruit.GetState() == Fruit.FruitState.kGrown);
		Tap(tree.transform.position + Vector3.up * 0.5f);
		Assert.Single(fruitTree.fruits, fruit => fruit.GetState() == Fruit.FruitState.kHarvested);
		GameObject apple = Assert.Single(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kFruitApple));
		Engine.Run(150);
		Assert.True(apple.GetComponent<PhysicObject>().isSleeping);
		Assert.InRange(apple.transform.position.y, -0.5f, 0.5f);
	}

	// A prop beside the sheep, on the pasture.
	static GameObject PlaceBeside(ObjectPool.ObjectType type, FlockSheep sheep, float dx, float dz)
	{
		WorldConstraints world = GlobalGameObjects.WorldConstraints;
		Vector3 at = sheep.transform.position;
		return Place(type, Mathf.Clamp(at.x + dx, world.worldMin.x + 1f, world.worldMax.x - 1f), Mathf.Clamp(at.z + dz, world.worldMin.y + 1f, world.worldMax.y - 1f));
	}

	[Fact]
	public void BoredSheepPlayOnTheTrampolineAndTheSwingAndATapTiltsTheSeesaw()
	{
		StartGame();
		foreach (FlockSheep sheep in Flock())
		{
			sheep.playValue.value = -55f;
		}
		PlaceBeside(ObjectPool.ObjectType.kPropTrampoline, Flock()[0], -2.5f, 0f);
		PlaceBeside(ObjectPool.ObjectType.kPropSwing, Flock()[1], -0.5f, -3.5f);

		// The bored sheep find the toys and play; playing lifts their mood for play.
		HashSet<Type> states = Watch(1500);
		Assert.Contains(typeof(StateUseTrampoline), states);
		Assert.Contains(typeof(StateUseSwing), states);
		Assert.True(Flock()[0].playValue.value > -30f);

		// The seesaw is the player's: a tap tilts its board.
		GameObject seesaw = Place(ObjectPool.ObjectType.kPropSeesaw, -6f, 3f);
		Tap(seesaw.transform.position + Vector3.up * 0.5f);
		Engine.Run(30);
		Assert.Equal(15f, Mathf.Abs(Mathf.DeltaAngle(0f, seesaw.GetComponent<SeeSawController>().board.localEulerAngles.z)), 2);
	}

	[Fact]
	public void ColdSheepWarmsAtTheCampfireATappedFountainCallsASheepAndTheWellPutsOutWater()
	{
		StartGame();
		FlockSheep cold = Flock()[0];
		cold.heat.value = -70f;
		PlaceBeside(ObjectPool.ObjectType.kPropCampfire, cold, -2.5f, -1f);
		Assert.Contains(typeof(StateWarmUp), Watch(900));
		Assert.True(cold.heat.value > -70f);

		// Tapped, the fountain calls the closest sheep to drink from it.
		GameObject fountain = PlaceBeside(ObjectPool.ObjectType.kPropFountainOfYouth, Flock()[1], 1.5f, -0.5f);
		Tap(fountain.transform.position + Vector3.up * 0.5f);
		Assert.Contains(typeof(StateUseFountainStart), Watch(600));

		// The well fills a bucket of water beside it once a minute.
		GameObject well = Place(ObjectPool.ObjectType.kPropWell, -5f, 5f);
		Engine.Run(1830);
		// (A new game's pasture has its own bucket, away from the well.)
		Assert.Single(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kDefaultWaterBucket), bucket => Vector3.Distance(bucket.transform.position, well.transform.position) < 1.6f);
	}

	[Fact]
	public void TappedSignEnlargesThePastureForWoodAndIsRefusedWithoutIt()
	{
		StartGame();
		// The shop's chest is on screen, closed: its tabs, rolled in, leave the sign at the pasture's left edge free.
		GlobalGameObjects.ShopHud.EnableShop();
		Engine.Run(15);
		WorldConstraints world = GlobalGameObjects.WorldConstraints;
		float left = world.worldMin.x;
		int sheep = GlobalGameObjects.FlockManager.maxSheep;
		PastureIncreaseHandler sign = Array.Find(UnityEngine.Object.FindObjectsOfType<PastureIncreaseHandler>(), s => s.side == PastureLimitter.PastureSide.kLeft);
		// The finger taps the sign near its left end, the side of the chest.
		Bounds board = sign.GetComponentInChildren<Collider>().bounds;
		Vector3 onSign = board.center + Vector3.left * board.extents.x * 0.8f;

		// Without the wood the player is asked to pay the rest in gems, and says no: the pasture stays.
		Tap(onSign);
		Assert.IsType<PopupIncreasePasture>(PopupQueue.GetCurrentPopup());
		TapButton("ButtonYes");
		Assert.IsType<PopupMissingResources>(PopupQueue.GetCurrentPopup());
		TapButton("ButtonNo");
		Engine.Run(60);
		Assert.Equal(left, world.worldMin.x);

		// With the wood it moves out one step on that side and holds more sheep; the sign moves along.
		GlobalGameObjects.ResourceManager.AddResource(Resource.Wood, 100, false);
		Tap(onSign);
		TapButton("ButtonYes");
		Engine.Run(60);
		Assert.Equal(left - 3f, world.worldMin.x);
		Assert.Equal(sheep + 2, GlobalGameObjects.FlockManager.maxSheep);
		Assert.Equal(0, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wood]);
		Assert.Equal(world.worldMin.x, sign.transform.position.x);
	}
}
