using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

// The jobs of the sheep: it lives, plans, walks and acts; the player handles it; it grows, is shorn and dies; fountain, goblet, fires and clouds act on it.
public class SheepTests : IDisposable
{
	public SheepTests()
	{
		GameStart.Fresh(7);
	}

	public void Dispose()
	{
		GameStart.End();
	}

	#region builder

	// What the loading scene and the pasture hold that a sheep calls on, then the pool loaded as the loading screen does.
	static void BuildPasture()
	{
		GameObject managers = new GameObject("GlobalManager");
		foreach (Type type in new[] { typeof(Config), typeof(EnvironmentsManager), typeof(AchievementManager), typeof(ChallengeController), typeof(TutorialSystem), typeof(StatisticsManager), typeof(PlayerStats), typeof(ResourceManager), typeof(LookupTextureManager), typeof(DecayManager), typeof(TombstoneManager) })
		{
			new GameObject(type.Name, type).transform.SetParent(managers.transform, false);
		}
		// The wear bars of the pool's props, with the art that the scene gives them.
		Program.Dress(GlobalGameObjects.DecayManager);
		EnvironmentData farm = new EnvironmentData("kFarm");
		farm.environmentType = Environments.kFarm;
		managers.GetComponentInChildren<EnvironmentsManager>().environments = new[] { farm };
		new GameObject("Services", typeof(StateHandler), typeof(PauseHandler), typeof(FlockManager), typeof(SheepSpawner), typeof(SheepNeedManager));
		new GameObject("WorldConstraints", typeof(WorldConstraints));
		new GameObject("WorldGenerator", typeof(WorldGenerator));
		// The sheep and prop prefabs as the host registers them.
		Program.RegisterScenes();
		ObjectPool.GetInstance().Initialize(true);
	}

	static FlockSheep Spawn(float x, float z, bool baby = false)
	{
		Vector3 position = new Vector3(x, 0f, z);
		GameObject sheep = baby ? GlobalGameObjects.SheepSpawner.SpawnBabySheep(position, true) : GlobalGameObjects.SheepSpawner.SpawnSheep(position, true);
		return sheep.GetComponent<FlockSheep>();
	}

	#endregion


	// The world camera over the pasture, the HUD camera beside it, and the input master with its fallback handler.
	static void BuildInput()
	{
		Camera world = new GameObject("CameraController", typeof(Camera)).GetComponent<Camera>();
		world.tag = "MainCamera";
		world.orthographic = true;
		world.orthographicSize = 3f;
		world.transform.position = new Vector3(0f, 1f, -10f);
		Camera hud = new GameObject("UI_Camera", typeof(Camera)).GetComponent<Camera>();
		hud.tag = "UI_Camera";
		hud.orthographic = true;
		hud.transform.position = new Vector3(1000f, 1000f, -10f);
		new GameObject("OnScreenWindowManager", typeof(OnScreenWindowManager));
		GameObject background = new GameObject("Background", typeof(ModularInputHandler));
		new GameObject("InputMaster", typeof(InputMaster)).GetComponent<InputMaster>().defaultGameObject = background;
	}

	static Vector3 ScreenPoint(FlockSheep sheep, float x, float y)
	{
		return Camera.main.WorldToScreenPoint(sheep.transform.position + new Vector3(x, y, 0f));
	}

	// The pointer goes to each screen point in turn, one frame each.
	static void Drag(Vector3 from, Vector3 to, int frames)
	{
		for (int i = 1; i <= frames; i++)
		{
			Input.SetMousePosition(Vector3.Lerp(from, to, i / (float)frames));
			Engine.Step();
		}
	}

	static ISheepState State(FlockSheep sheep)
	{
		return sheep.GetComponent<SheepStateMachine>().GetCurrentState();
	}

	static T Place<T>(string name, float x, float z) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.position = new Vector3(x, GlobalGameObjects.WorldGenerator.GetGroundHeight(new Vector3(x, 0f, z)), z);
		return go.AddComponent<T>();
	}

	// Runs frames and gives the kinds of state that the sheep went through.
	static List<Type> Watch(FlockSheep sheep, int frames)
	{
		List<Type> seen = new List<Type>();
		SheepStateMachine machine = sheep.GetComponent<SheepStateMachine>();
		for (int i = 0; i < frames; i++)
		{
			Engine.Step();
			ISheepState state = machine.GetCurrentState();
			if (state != null && !seen.Contains(state.GetType()))
			{
				seen.Add(state.GetType());
			}
		}
		return seen;
	}

	#region a sheep lives

	[Fact]
	public void NeedsFallAsTheSheepLivesAndItIdlesMeanwhile()
	{
		BuildPasture();
		FlockSheep sheep = Spawn(0f, 5f);
		Assert.Equal(1, GlobalGameObjects.FlockManager.GetSheepCount());

		List<Type> states = Watch(sheep, 60);

		Assert.Contains(typeof(StateIdle), states);
		Engine.Run(240);
		Assert.True(sheep.water.value < sheep.food.value && sheep.food.value < sheep.energy.value && sheep.energy.value < 0f);
		Assert.InRange(sheep.GetLifeTime(), 9.9f, 10.1f);
		Assert.True(sheep.wool > 0f);
	}

	[Fact]
	public void HungrySheepWalksToFoodAndEatsIt()
	{
		BuildPasture();
		FlockSheep sheep = Spawn(0f, 5f);
		Consumable grass = Place<Consumable>("Grass", 2f, 5f);
		grass.foodFactor = 0.5f;
		sheep.food.value = -40f;

		List<Type> states = Watch(sheep, 600);

		Assert.True(states.IndexOf(typeof(StateMove)) < states.IndexOf(typeof(StateEating)));
		Assert.True(sheep.food.value > -30f);
		Assert.True(grass.consumeValue < 100f);
	}

	[Fact]
	public void ThirstySheepWalksToWaterAndDrinks()
	{
		BuildPasture();
		FlockSheep sheep = Spawn(0f, 5f);
		Consumable puddle = Place<Consumable>("Puddle", -2f, 5f);
		puddle.waterFactor = 0.5f;
		sheep.water.value = -70f;

		List<Type> states = Watch(sheep, 600);

		Assert.Contains(typeof(StateDrinking), states);
		Assert.True(sheep.water.value > -60f);
	}

	[Fact]
	public void ColdSheepWarmsUpAtTheFire()
	{
		BuildPasture();
		FlockSheep sheep = Spawn(0f, 5f);
		ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropCampfire, 0, false, true, new Vector3(2f, 0f, 5f));
		sheep.heat.value = -70f;

		List<Type> states = Watch(sheep, 900);

		Assert.Contains(typeof(StateWarmUp), states);
		Assert.True(sheep.heat.value > -70f);
	}

	[Fact]
	public void TiredSheepSleepsAndWakesUpRested()
	{
		BuildPasture();
		FlockSheep sheep = Spawn(0f, 5f);
		sheep.energy.value = -70f;

		List<Type> states = Watch(sheep, 2400);

		Assert.True(states.IndexOf(typeof(StateSleeping)) < states.IndexOf(typeof(StateWakeUp)));
		Assert.True(sheep.energy.value > 0f);
	}

	// A freezing sheep with no fire to go to tumbles: the clip (1 s, 30 frames) plays twice, then the state ends.
	[Fact]
	public void FreezingSheepWithNoFireTumblesTwice()
	{
		BuildPasture();
		FlockSheep sheep = Spawn(0f, 5f);
		sheep.heat.value = -70f;

		for (int i = 0; i < 900 && !(State(sheep) is StateTumble); i++)
		{
			Engine.Step();
		}
		ISheepState tumble = State(sheep);
		Assert.IsType<StateTumble>(tumble);
		Engine.Run(45);
		Assert.Same(tumble, State(sheep));
		Engine.Run(45);
		Assert.IsNotType<StateTumble>(State(sheep));
	}

	[Fact]
	public void BoredSheepPlaysOnTheSwing()
	{
		BuildPasture();
		FlockSheep sheep = Spawn(0f, 5f);
		SwingController swing = Place<SwingController>("Swing", 2f, 5f);
		swing.UseActionScript = new TextAsset(string.Empty) { name = "StateUseSwing" };
		sheep.playValue.value = -55f;

		List<Type> states = Watch(sheep, 900);

		Assert.Contains(typeof(StateUseSwing), states);
		Assert.True(sheep.playValue.value > -30f);
	}

	[Fact]
	public void TwoSheepMeetAndTalk()
	{
		BuildPasture();
		FlockSheep a = Spawn(0f, 5f);
		FlockSheep b = Spawn(2f, 5f);

		Assert.True(a.GetComponent<PlanController>().StartNewInteractionPlan<PlanTalkToSheep, TalkToSheepConnector>());
		List<Type> states = Watch(a, 600);

		Assert.Contains(typeof(StateTalk), states);
		Assert.InRange(Mathf.Abs(a.transform.position.x - b.transform.position.x), 0.5f, 2f);
	}

	[Fact]
	public void LonelySheepOfBothGendersMakeLoveAndALambArrives()
	{
		BuildPasture();
		FlockSheep a = Spawn(0f, 5f);
		FlockSheep b = Spawn(2f, 5f);
		a.gender = FlockSheep.SheepGender.Male;
		b.gender = FlockSheep.SheepGender.Female;
		a.love.value = -70f;
		b.love.value = -70f;

		List<Type> states = Watch(a, 1200);

		Assert.Contains(typeof(StateCuddling), states);
		Assert.Equal(3, GlobalGameObjects.FlockManager.GetSheepCount());
		Assert.True(GlobalGameObjects.FlockManager.mSheeps[2].IsBaby());
	}

	[Fact]
	public void CuriousSheepInvestigatesAProp()
	{
		BuildPasture();
		FlockSheep sheep = Spawn(0f, 5f);
		Place<Prop>("Stone", 2f, 5f);

		sheep.GetComponent<PlanController>().StartNewPlan<PlanInvestigateObject>();
		List<Type> states = Watch(sheep, 600);

		Assert.Contains(typeof(StateInvestigateObject), states);
	}

	#endregion

	#region the player handles it

	[Fact]
	public void PlayerPicksUpCarriesAndDropsTheSheep()
	{
		// A new game, past the introduction; the finger comes down on a grown sheep of the flock.
		LifeTests.StartPastIntroduction();
		List<string> errors = new List<string>();
		Application.LogCallback onLog = (text, trace, type) => { if (type == LogType.Exception || type == LogType.Error) errors.Add(text + "\n" + trace); };
		Application.logMessageReceived += onLog;
		FlockSheep sheep = GlobalGameObjects.FlockManager.mSheeps.Find(s => !s.IsBaby());
		Vector2 grab = ScreenPoint(sheep, 0f, 0.5f);
		Input.BeginTouch(0, grab);
		Engine.Step();
		Assert.IsType<StateUserInputLook>(State(sheep));

		// Dragged up, it hangs in the air under the finger, its legs swinging.
		for (int i = 1; i <= 10; i++)
		{
			Input.MoveTouch(0, grab + new Vector2(10f, 20f) * i);
			Engine.Step();
		}
		Assert.IsType<StateUserInputMove>(State(sheep));
		Engine.Run(30);
		Assert.True(sheep.GetComponent<SheepMover>().groundDistance > 1f);
		Assert.InRange(((Vector2)Camera.main.WorldToScreenPoint(sheep.transform.position) - (grab + new Vector2(100f, 200f))).magnitude, 0f, 60f);

		// Let go, it falls and lands on its feet.
		Input.EndTouch(0);
		Engine.Step();
		Assert.IsType<StateFalling>(State(sheep));
		List<Type> states = Watch(sheep, 90);
		Assert.Contains(typeof(StateLanding), states);
		Assert.True(sheep.GetComponent<SheepMover>().isGrounded);
		Application.logMessageReceived -= onLog;
		Assert.Empty(errors);
	}

	[Fact]
	public void PulledByTheTailTheSheepRollsAwayWhicheverWayItFaces()
	{
		BuildPasture();
		BuildInput();
		FlockSheep sheep = Spawn(0f, 5f);
		Engine.Run(2);
		foreach (bool turned in new[] { false, true })
		{
			// A sheep that walks the other way is mirrored: its tail is on its other side and is pulled that way.
			sheep.GetComponent<SheepMover>().TurnAround(turned, true);
			Engine.Step();
			float side = turned ? -1f : 1f;
			float start = sheep.transform.position.x;
			Vector3 tail = ScreenPoint(sheep, 0.7f * side, 0.5f);

			Input.SetMousePosition(tail);
			Input.SetMouseButton(0, true);
			Engine.Step();
			Assert.IsType<StateUserInputRoll>(State(sheep));
			// The tail held where it was grabbed is not pulled yet; a few pixels pull it a little.
			Assert.InRange(sheep.GetComponent<StateUserInputRoll>().GetPullValue().magnitude, 0f, 0.05f);
			Drag(tail, tail + new Vector3(4f * side, 0f, 0f), 1);
			Assert.InRange(sheep.GetComponent<StateUserInputRoll>().GetPullValue().x * side, 0f, 0.1f);
			Drag(tail, tail + new Vector3(150f * side, 0f, 0f), 6);
			Input.SetMouseButton(0, false);
			Engine.Step();

			Assert.IsType<StateRoll>(State(sheep));
			Engine.Run(60);
			Assert.True((sheep.transform.position.x - start) * side < -0.5f);
			Engine.Run(120);
		}
	}

	#endregion

	#region it grows and dies

	[Fact]
	public void BabyGrowsUpIntoAnAdultOfTheSameName()
	{
		BuildPasture();
		FlockSheep baby = Spawn(0f, 5f, true);
		string name = baby.Name;
		baby.SetLifeTime(300f); // the age at which PlanController grows a lamb up

		Watch(baby, 300);

		Assert.Equal(1, GlobalGameObjects.FlockManager.GetSheepCount());
		FlockSheep adult = GlobalGameObjects.FlockManager.mSheeps[0];
		Assert.False(adult.IsBaby());
		Assert.Equal(name, adult.Name);
	}

	[Fact]
	public void WoolGrowsUntilItIsShornIntoWoolResources()
	{
		BuildPasture();
		FlockSheep sheep = Spawn(0f, 5f);
		WoolSizeController woolSize = sheep.GetComponent<WoolSizeController>();
		WoolSizeController.WoolSize start = woolSize.GetWoolSize();
		sheep.wool = 15f;
		// Wool grows once the player has learnt to split clouds (as a save game tells).
		TutorialSystem.GetInstance().savedTutorials = "TutorialSplitClouds=" + (int)Tutorial.TutorialState.kStateDone + ",0;";

		List<Type> states = Watch(sheep, 300);
		Assert.Contains(typeof(StateGrowWool), states);
		Assert.Equal(start + 1, woolSize.GetWoolSize());
		Assert.True(sheep.wool < 15f);

		new GameObject("Scissor").AddComponent<ItemScissor>().ActivateItem(sheep.GetComponent<InputHandler>(), true);
		Assert.IsType<StateShearWool>(State(sheep));
		Assert.Equal(WoolSizeController.WoolSize.kSizeNaked, woolSize.GetWoolSize());
		Assert.Equal((int)start + 1, ObjectPool.GetInstance().GetObjectCount(ObjectPool.ObjectType.kDefaultResourceWool));
	}

	[Fact]
	public void SheepDiesWhenItsHealthRunsOut()
	{
		BuildPasture();
		FlockSheep sheep = Spawn(0f, 5f);
		sheep.health.value = -95f;
		sheep.food.value = -90f;
		sheep.water.value = -90f;

		Engine.Run(150);

		Assert.True(sheep.isDying);
		Assert.Equal(0, GlobalGameObjects.FlockManager.GetSheepCount());
		Assert.Equal(1, ObjectPool.GetInstance().GetObjectCount(ObjectPool.ObjectType.kSheepDying));
		Tombstone tombstone = UnityEngine.Object.FindObjectOfType<Tombstone>();
		Assert.Equal(sheep.Name, tombstone._names);
	}

	#endregion

	#region what the pasture and the shop do to it

	// The sounds of a group that the MasterAudio stand-in keeps while they play.
	static List<object> Playing(string group)
	{
		FieldInfo name = typeof(PlaySoundResult).GetField("groupName", BindingFlags.NonPublic | BindingFlags.Instance);
		List<object> sounds = new List<object>();
		foreach (object sound in (IList)typeof(MasterAudio).GetField("mPlaying", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
		{
			if ((string)name.GetValue(sound) == group)
			{
				sounds.Add(sound);
			}
		}
		return sounds;
	}

	[Fact]
	public void TappedFountainOfYouthTurnsTheSheepIntoALambWithOneFountainSound()
	{
		BuildPasture();
		FlockSheep sheep = Spawn(0f, 5f);
		sheep.Name = "Dolly";
		sheep.mood = 0f;
		FountainProp fountain = Place<FountainProp>("Fountain", 1.5f, 5f);
		fountain.defaultState = new TextAsset(string.Empty) { name = "StateUseFountainStart" };
		Engine.Run(2);

		// The player taps the fountain: the closest sheep goes to use it.
		fountain.gameObject.AddComponent<BounceOnTap>().TriggerBounce(true);
		HashSet<object> sounds = new HashSet<object>();
		for (int i = 0; i < 600 && !GlobalGameObjects.FlockManager.mSheeps[0].IsBaby(); i++)
		{
			Engine.Step();
			sounds.UnionWith(Playing(SheepSoundController.GetSoundGroup(SheepSoundController.SheepSoundType.kFountainShrink)));
		}

		Assert.Single(sounds);
		Assert.Equal(1, GlobalGameObjects.FlockManager.GetSheepCount());
		FlockSheep lamb = GlobalGameObjects.FlockManager.mSheeps[0];
		Assert.True(lamb.IsBaby());
		Assert.Equal("Dolly", lamb.Name);
		Assert.IsType<StateUseFountainFinish>(State(lamb));
	}

	[Fact]
	public void GobletLiftsTheFlocksNeedsAndSparesASheepGivingAHappyStar()
	{
		BuildPasture();
		BuildInput();
		FlockSheep giver = Spawn(0f, 5f);
		FlockSheep other = Spawn(3f, 5f);
		foreach (FlockSheep sheep in new[] { giver, other })
		{
			sheep.food.value = -80f;
			sheep.mood = 0f;
		}
		Engine.Run(2);

		new GameObject("ItemGoblet").AddComponent<ItemGoblet>().ActivateItem(other.GetComponent<InputHandler>(), true);
		// The goblet heals after 0.5 s and stirs each sheep within another 0.5 s: the star is under way by then.
		Engine.Run(12);
		giver.GetComponent<PlanController>().InterruptPlan(typeof(StateHappyStarGain));
		List<Type> giverStates = new List<Type>();
		List<Type> otherStates = new List<Type>();
		for (int i = 0; i < 45; i++)
		{
			Engine.Step();
			giverStates.Add(State(giver)?.GetType());
			otherStates.Add(State(other)?.GetType());
		}

		// Lifted to the default, then falling again as needs do.
		Assert.True(giver.food.value > giver.food.defaultValue - 1f && other.food.value > other.food.defaultValue - 1f);
		Assert.Contains(typeof(StateLookIntoCamera), otherStates);
		// The star runs its whole clip (27 frames) and no look follows it.
		Assert.True(giverStates.LastIndexOf(typeof(StateHappyStarGain)) > 20);
		Assert.DoesNotContain(typeof(StateLookIntoCamera), giverStates);
	}

	// A sphere that tints what comes into it, with the kinematic body that trigger zones carry.
	static T Zone<T>(string name, float x) where T : ColorZone
	{
		GameObject zone = new GameObject(name, typeof(Rigidbody));
		zone.transform.position = new Vector3(x, 0.5f, 5f);
		SphereCollider sphere = zone.AddComponent<SphereCollider>();
		sphere.isTrigger = true;
		sphere.radius = 3f;
		return zone.AddComponent<T>();
	}

	[Fact]
	public void UnderADriftingCloudTheSheepKeepsTheGlowOfTheFireStillBurning()
	{
		BuildPasture();
		FlockSheep sheep = Spawn(0f, 5f);
		// The sheep stands still, so only a zone that changes recolours it; the cloud's zone, made first, tints first each frame.
		StateIdleForSeconds still = sheep.gameObject.AddComponent<StateIdleForSeconds>();
		still.duration = 60f;
		sheep.GetComponent<SheepStateMachine>().ForceState(still);
		ShadowZone cloud = Zone<ShadowZone>("CloudShadow", -1f);
		cloud.shadowColor = Color.gray;
		LightZone blueFire = Zone<LightZone>("BlueFire", 0.5f);
		blueFire.lightColor = Color.blue;
		Zone<LightZone>("RedFire", -0.5f).lightColor = Color.red;
		SpriteRenderer body = sheep.transform.Find("Body").GetComponent<SpriteRenderer>();

		Engine.Run(5);
		Assert.True(body.color.r > body.color.g && body.color.b > body.color.g && body.color.a < 0.5f);

		// One fire goes out (as FireController does it) while the cloud's shadow moves on.
		blueFire.SetEnabled(false);
		for (int i = 0; i < 10; i++)
		{
			cloud.transform.position += new Vector3(0.02f, 0f, 0f);
			Engine.Step();
		}
		Assert.True(body.color.r > body.color.b && body.color.a < 0.5f);
	}

	#endregion

	#region the rules beneath

	[Fact]
	public void ValueChangeRampsTowardsItsTargetFromEitherSide()
	{
		SheepValue falling = new SheepValue();
		falling.valueChangeOverTimeTarget = -10f;
		falling.Update(2.5f);
		Assert.Equal(-5f, falling.valueChangeOverTime, 3);
		falling.Update(5f);
		Assert.Equal(-10f, falling.valueChangeOverTime, 3);
		Assert.True(falling.value < 0f);

		// Above a negative target the ramp steps down to it, not away from it.
		SheepValue easing = new SheepValue();
		easing.valueChangeOverTime = -20f;
		easing.valueChangeOverTimeTarget = -10f;
		easing.Update(2.5f);
		Assert.Equal(-15f, easing.valueChangeOverTime, 3);
		easing.valueChangeOverTime = 4f;
		easing.Update(1f);
		Assert.Equal(2f, easing.valueChangeOverTime, 3);
	}

	[Fact]
	public void PlayLiftedFromBoredomGivesAMoodBonus()
	{
		PlaySheepValue play = new PlaySheepValue();
		play.value = -55f;
		play.value += 10f;
		Assert.Equal(PlaySheepValue.MAX_MOOD_CHANGE, play.moodChange);

		play.value += 10f;
		Assert.Equal(0f, play.moodChange);
		play.value = -70f;
		Assert.Equal(-60f, play.value);
		Assert.Equal(0f, play.moodChange);
	}

	[Fact]
	public void StateMachineFallsBackToIdleUnlessACallbackGoesOn()
	{
		BuildPasture();
		FlockSheep sheep = Spawn(0f, 5f);
		SheepStateMachine machine = sheep.GetComponent<SheepStateMachine>();
		StateIdleForSeconds wait = sheep.gameObject.AddComponent<StateIdleForSeconds>();
		machine.ForceState(wait);

		machine.EndState();
		Assert.IsType<StateIdle>(machine.GetCurrentState());
		Assert.True(wait.HasEnded());

		StateWaiting next = null;
		StateIdleForSeconds chained = sheep.gameObject.AddComponent<StateIdleForSeconds>();
		chained.OnStateSucceded += () => machine.ForceState(next = sheep.gameObject.AddComponent<StateWaiting>());
		chained.OnStateFailed += () => machine.ForceState(next = sheep.gameObject.AddComponent<StateWaiting>());
		machine.ForceState(chained);
		machine.EndState();
		Assert.Same(next, machine.GetCurrentState());
	}

	[Fact]
	public void MoveWalksAtThePlansSpeedAndStepsBackIntoThePasture()
	{
		BuildPasture();
		FlockSheep sheep = Spawn(0f, 5f);
		SheepMover mover = sheep.GetComponent<SheepMover>();
		Engine.Run(2);
		StateMove move = sheep.gameObject.AddComponent<StateMove>();
		move.target = new Vector3(-8f, 0f, 5f);
		move.SetWalkSpeed(SheepMover.MOVEMENT_SPEED_FAST);
		sheep.GetComponent<SheepStateMachine>().ForceState(move);

		Assert.Equal(SheepMover.MOVEMENT_SPEED_FAST, mover.speed);
		float x = sheep.transform.position.x;
		Engine.Run(30);
		Assert.InRange(x - sheep.transform.position.x, 0.9f * SheepMover.MOVEMENT_SPEED_FAST, 1.01f * SheepMover.MOVEMENT_SPEED_FAST);
		sheep.GetComponent<SheepStateMachine>().EndState();
		Assert.Equal(SheepMover.MOVEMENT_SPEED_DEFAULT, mover.speed);

		// A target outside the pasture is replaced by a step of one unit back in.
		StateMove outside = sheep.gameObject.AddComponent<StateMove>();
		outside.target = new Vector3(30f, 0f, 5f);
		Assert.True(outside.ClampTarget(3f));
		Assert.Equal(1f, (outside.target - sheep.transform.position).magnitude, 3);
	}

	#endregion
}
