// The host, continued: the props of the pool (toys, fires, trees and bushes, well, fountain, the environments' things,
// tombstones, the pasture's stones and signs), the fruit that the trees drop and the sheep that the toys hand out.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Program
{
	// The props that only stand and wear out (their look, the shop item that rebuilds them): name, item.
	static readonly (string name, ItemEnum item)[] kPlainProps =
	{
		("prefRamp", ItemEnum.ItemRamp), ("prefStoneComplete", ItemEnum.ItemStone001), ("prefBrokenBarrelComplete", ItemEnum.ItemBrokenBarrel),
		// the farm's
		("pref_barrow", ItemEnum.ItemBarrow), ("pref_birdhouse", ItemEnum.ItemBirdhouse), ("pref_brokenwheel", ItemEnum.ItemBrokenWheel),
		("pref_heylevers", ItemEnum.ItemHeylevers), ("pref_pinwheel", ItemEnum.ItemPinwheel),
		// the pirates'
		("bottle", ItemEnum.ItemBottle), ("steering wheel", ItemEnum.ItemSteeringWheel), ("figurehead", ItemEnum.ItemFigurehead),
		("BarrelComplete", ItemEnum.ItemBarrel), ("SaberComplete", ItemEnum.ItemSaber), ("anker", ItemEnum.ItemAnchor), ("pref_treasure", ItemEnum.ItemTreasure),
		("pref_fishtrap", ItemEnum.ItemFishTrap), ("pref_bottleship", ItemEnum.ItemBottleShip), ("pref_reeling_complete", ItemEnum.ItemReeling), ("pref_parrot", ItemEnum.ItemParrot),
		// the Wild West's
		("pref_axe", ItemEnum.ItemAxe), ("pref_gold", ItemEnum.ItemGold), ("pref_stake", ItemEnum.ItemStake), ("prefSkeletonComplete", ItemEnum.ItemSkeleton),
		("prefSkullComplete", ItemEnum.ItemSkull), ("cacti", ItemEnum.ItemCactus), ("prefLeatherComplete", ItemEnum.ItemLeather), ("pref_saddle", ItemEnum.ItemSaddle),
		("pref_bottles", ItemEnum.ItemBottles),
		// the winter's
		("pref_ice_sculptures", ItemEnum.ItemIceSculpture), ("pref_ski", ItemEnum.ItemSki), ("pref_santa", ItemEnum.ItemSingingSanta),
		// Easter's
		("pref_tree_bunny", ItemEnum.ItemBunnyTree), ("pref_basket_complete", ItemEnum.ItemEasterBasket), ("pref_statue_easter_island", ItemEnum.ItemEasterIslandStatue),
		("pref_faberge", ItemEnum.ItemFabergeEgg)
	};

	// The lights that come on at night: the Wild West's lamp and the winter's street lights and shining sheep.
	static readonly (string name, ItemEnum item)[] kNightLights =
	{
		("pref_lamp", ItemEnum.ItemLamp), ("pref_streetlights", ItemEnum.ItemStreetLight), ("pref_lightdeko", ItemEnum.ItemIlluminatedSheep)
	};

	// The trees that give wood: name, item, the seedling that replants them.
	static readonly (string name, ItemEnum item, ItemEnum seedling)[] kTrees =
	{
		("prefTreeDecay_001", ItemEnum.ItemTree001, ItemEnum.ItemTreeSeedling), ("prefTreeDecay_002", ItemEnum.ItemTree002, ItemEnum.ItemTreeSeedling),
		("prefTreeDecay_003", ItemEnum.ItemTree003, ItemEnum.ItemTreeSeedling), ("prefTreeDecay_004", ItemEnum.ItemTree004, ItemEnum.ItemTreeSeedling),
		("prefTreeDecay_005", ItemEnum.ItemTree005, ItemEnum.ItemTreeSeedling), ("pref_conifer_01", ItemEnum.ItemConifer, ItemEnum.ItemConiferSeedling)
	};

	// The seedlings and what they grow into.
	static readonly (string name, ObjectPool.ObjectType grown)[] kTreeSeedlings =
	{
		("prefTreeSeedling", ObjectPool.ObjectType.kPropTree), ("prefAppleTreeSeedling", ObjectPool.ObjectType.kPropAppleTree),
		("prefBananaTreeSeedling", ObjectPool.ObjectType.kPropBananaTree), ("prefBlackberryBushSeedling", ObjectPool.ObjectType.kPropBlackberryBush),
		("prefConiferSeedling", ObjectPool.ObjectType.kPropConifer), ("prefCactusSeedling", ObjectPool.ObjectType.kPropCactus)
	};

	// The bags that a seedling is carried in while the player places it: name, the seedling item.
	static readonly (string name, ItemEnum item)[] kBags =
	{
		("prefTreeBag", ItemEnum.ItemTreeSeedling), ("prefAppleTreeBag", ItemEnum.ItemAppleTreeSeedling), ("prefBananaTreeBag", ItemEnum.ItemBananaTreeSeedling),
		("prefBlackberryBushBag", ItemEnum.ItemBlackberryBushSeedling), ("prefConiferBag", ItemEnum.ItemConiferSeedling), ("prefCactusBag", ItemEnum.ItemCactusSeedling),
		("prefGrassBag", ItemEnum.ItemGrassSeedling), ("prefFlowerBag", ItemEnum.ItemFlowerSeedling), ("prefHerbBag", ItemEnum.ItemHerbSeedling)
	};

	// The fruit trees: name, item, seedling, the fruit, how many fruits hang on it (a choice), whether the fruit grows back.
	static readonly (string name, ItemEnum item, ItemEnum seedling, ObjectPool.ObjectType fruit, int fruits, bool regrow)[] kFruitTrees =
	{
		("prefTreeDecay_appletree", ItemEnum.ItemAppleTree, ItemEnum.ItemAppleTreeSeedling, ObjectPool.ObjectType.kFruitApple, 3, false),
		("prefTreeDecay_bananatree", ItemEnum.ItemBananaTree, ItemEnum.ItemBananaTreeSeedling, ObjectPool.ObjectType.kFruitBanana, 3, false),
		("prefBlackberryBush", ItemEnum.ItemBlackberryBush, ItemEnum.ItemBlackberryBushSeedling, ObjectPool.ObjectType.kFruitBlackberry, 4, true)
	};

	// The fruits: name, item; each feeds a sheep (the food value is a choice).
	static readonly (string name, ItemEnum item)[] kFruits =
	{
		("prefApple", ItemEnum.ItemApple), ("prefBanana", ItemEnum.ItemBanana), ("prefBlackBerry", ItemEnum.ItemBlackberry)
	};

	static void RegisterPropPrefabs()
	{
		foreach (var prop in kPlainProps)
		{
			GameObject go = Placeable(prop.name, prop.item, typeof(Prop), typeof(DefaultDecayHandler));
			if (prop.item == ItemEnum.ItemStake)
			{
				TreasureHuntProp(go, ObjectPool.ObjectType.kPropStake);
			}
			Register(go);
		}
		// The scarecrow takes the colour that is dropped on it (its sprite painted through its ColorizableObject, white at
		// first), which the adventure of its painting waits for.
		GameObject scarecrow = Placeable("pref_scarecrow", ItemEnum.ItemScareCrow, typeof(Prop), typeof(DefaultDecayHandler), typeof(ColorizableObject), typeof(ColorTarget), typeof(ItemEffectController));
		ColorTarget paint = scarecrow.GetComponent<ColorTarget>();
		Set(paint, "targetRenderer", new[] { Make("Sprite", scarecrow.GetComponent<DecayHandler>().completeObject.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>() });
		Set(paint, "_targetColor", SheepColor.kWhite);
		Set(paint, "solvesChallenges", new[] { Script("ChallengeAdventurePaintScarecrow") });
		TreasureHuntProp(scarecrow, ObjectPool.ObjectType.kPropScarecrow);
		Register(scarecrow);
		foreach (var light in kNightLights)
		{
			GameObject go = Placeable(light.name, light.item, typeof(Prop), typeof(DefaultDecayHandler), typeof(ActivateByDaytime));
			ActivateByDaytime.Activatable shine = new ActivateByDaytime.Activatable();
			shine.gameObjects.Add(Make("light", go.GetComponent<DefaultDecayHandler>().completeObject.transform, typeof(SpriteRenderer)));
			// A choice: on from 0.85 of the day to 0.15, the night of the pasture's sun.
			shine.times.Add(new ActivateByDaytime.TimeSpan { min = 0.15f, max = 0.15f, active = false });
			shine.times.Add(new ActivateByDaytime.TimeSpan { min = 0.85f, max = 0.85f, active = true });
			go.GetComponent<ActivateByDaytime>().elements.Add(shine);
			Register(go);
		}

		// The toys: each is played with by one sheep at a time in the state that its script names.
		GameObject trampoline = Placeable("prefTrampolineDecay", ItemEnum.ItemTrampoline, typeof(TrampolineController), typeof(DefaultDecayHandler), typeof(LongPressable));
		Ellipse surface = Paint(Make("Surface", trampoline.transform, typeof(MeshFilter), typeof(MeshRenderer))).AddComponent<Ellipse>();
		Dress(surface);
		surface.transform.localPosition = new Vector3(0f, 0.3f, 0f);
		surface.radiusX = 1.2f;
		surface.radiusY = 0.6f;
		foreach (float x in new[] { -1f, 1f })
		{
			GameObject pole = Make("Pole", trampoline.transform);
			pole.transform.localPosition = new Vector3(x, 0f, 0f);
			pole.tag = "AnimatedObject"; // the legs that the surface's bounce tilts
		}
		TrampolineController jumps = trampoline.GetComponent<TrampolineController>();
		jumps.UseActionScript = Script("StateUseTrampoline");
		// Choices: a timed tap lifts the jump by a quarter, a bad one lowers it as much, each jump alone a tenth.
		jumps.bonusOnTimedTap = 0.25f;
		jumps.lossOnBadTap = -0.25f;
		jumps.defaultLoss = -0.1f;
		Register(trampoline);
		GameObject swing = Placeable("prefSwingDecay", ItemEnum.ItemSwing, typeof(SwingController), typeof(DefaultDecayHandler), typeof(LongPressable), typeof(SwingInputModule));
		SwingController swinging = swing.GetComponent<SwingController>();
		swinging.seat = Make("Seat", swing.transform).transform;
		swinging.seat.localPosition = new Vector3(0f, 2f, 0f);
		swinging.UseActionScript = Script("StateUseSwing");
		Register(swing);
		GameObject seesaw = Placeable("prefSeeSawDecay", ItemEnum.ItemSeeSaw, typeof(SeeSawController), typeof(DefaultDecayHandler), typeof(SeeSawInputModule));
		seesaw.GetComponent<SeeSawController>().board = Make("Board", seesaw.transform).transform;
		Register(seesaw);
		GameObject sledge = Placeable("pref_sledge", ItemEnum.ItemSledge, typeof(SledgeController), typeof(DefaultDecayHandler), typeof(SledgeInputModule));
		sledge.GetComponent<SledgeController>().UseActionScript = Script("StateUseSledge");
		Register(sledge);

		// The stove warms like the campfire (its fire in the pool's campfire prefab, prefFireDecay).
		Register(Fire(Placeable("pref_stove", ItemEnum.ItemStove, typeof(Prop), typeof(FireDecayHandler), typeof(FireController))));

		// The trees that give wood when lightning strikes them, the fruit trees and the bush, and their seedlings and bags.
		foreach (var tree in kTrees)
		{
			GameObject go = Tree(tree.name, tree.item, tree.seedling);
			if (tree.item == ItemEnum.ItemConifer)
			{
				// Its look: one of the stage's sprites and one of the sway animations (their names are choices).
				Add(go, new[] { typeof(Animator), typeof(RollTarget), typeof(ConiferRandomizer) });
				ConiferRandomizer.Stage stage = new ConiferRandomizer.Stage();
				stage.renderer = go.GetComponentInChildren<SpriteRenderer>(true);
				stage.variations = new List<Sprite> { Art("conifer_01"), Art("conifer_02") };
				Set(go.GetComponent<ConiferRandomizer>(), "mStages", new List<ConiferRandomizer.Stage> { stage });
				Set(go.GetComponent<ConiferRandomizer>(), "mAnimations", new List<string> { "conifer_sway_01", "conifer_sway_02" });
			}
			Register(go);
		}
		foreach (var tree in kFruitTrees)
		{
			GameObject go = Tree(tree.name, tree.item, tree.seedling);
			FruitTree fruitTree = go.AddComponent<FruitTree>();
			Dress(fruitTree);
			fruitTree.poolType = tree.fruit;
			fruitTree.regrowFruit = tree.regrow;
			// Choices: a fruit ripens in a minute and falls with a push to the side and up.
			fruitTree.timeToGrowFruit = 60f;
			fruitTree.randomSpawnForceMin = new Vector3(-1f, 2f, 0f);
			fruitTree.randomSpawnForceMax = new Vector3(1f, 3f, 0f);
			fruitTree.fruits = new Fruit[tree.fruits];
			for (int i = 0; i < tree.fruits; i++)
			{
				GameObject sprite = Make("Fruit" + i, go.GetComponent<TreeDecayHandler>().completeObject.transform, typeof(SpriteRenderer));
				sprite.transform.localPosition = new Vector3(i - (tree.fruits - 1) * 0.5f, 1.5f, 0f);
				Fruit fruit = new Fruit();
				Set(fruit, "spriteRenderer", sprite.GetComponent<SpriteRenderer>());
				Set(fruit, "growing", Art(go.name + "_fruit_growing"));
				Set(fruit, "final", Art(go.name + "_fruit"));
				fruitTree.fruits[i] = fruit;
			}
			Register(go);
		}
		foreach (var seedling in kTreeSeedlings)
		{
			GameObject go = Prefab(seedling.name, typeof(SpriteRenderer), typeof(BoxCollider), typeof(GrowingObject), typeof(ResourceSpawner), typeof(PlantRainTarget));
			go.GetComponent<GrowingObject>().grownPoolType = seedling.grown;
			Register(go);
		}
		foreach (var bag in kBags)
		{
			GameObject go = Prefab(bag.name, typeof(SpriteRenderer), typeof(BoxCollider), typeof(ModularInputHandler), typeof(ActivateOnTap), typeof(Dragable), typeof(PlaceableObjectData), typeof(PlaceableObject));
			go.layer = LayerMask.NameToLayer("RaycastOnly");
			go.GetComponent<PlaceableObjectData>().item = bag.item;
			Register(go);
		}
		foreach (var fruit in kFruits)
		{
			GameObject go = Prefab(fruit.name, typeof(SpriteRenderer), typeof(BoxCollider), typeof(PhysicObject), typeof(Consumable), typeof(TossableItem), typeof(ShadowMeshGenerator));
			go.layer = LayerMask.NameToLayer("RaycastOnly");
			go.GetComponent<Consumable>().foodFactor = 0.5f;
			go.GetComponent<TossableItem>().itemType = fruit.item;
			Register(go);
		}

		// The well puts out a bucket of water now and then (a choice: one a minute, at most two) for the sheep to drink.
		GameObject well = Placeable("prefWellDecay", ItemEnum.ItemWell, typeof(WellController), typeof(DefaultDecayHandler), typeof(MeshCollider), typeof(ItemSpawner));
		well.GetComponent<WellController>().colliderSize = new Vector3(1.5f, 1.5f, 1.5f);
		ItemSpawner buckets = well.GetComponent<ItemSpawner>();
		buckets.itemType = ObjectPool.ObjectType.kDefaultWaterBucket;
		buckets.maxItems = 2;
		buckets.spawnRadius = 1.5f;
		Register(well);

		// The fountain of youth: a tap sends the closest sheep to drink from it; its water is clipped at its "rotation".
		GameObject fountain = Placeable("pref_fountain", ItemEnum.ItemFountainOfYouth, typeof(FountainProp), typeof(FountainDecayHandler), typeof(Fountain), typeof(TweenComponent), typeof(BounceOnTap));
		fountain.GetComponent<FountainProp>().defaultState = Script("StateUseFountainStart");
		Make("rotation", fountain.transform);
		Register(fountain);

		// The tombstones of dead sheep (their names written on them) and the beam that brings one back.
		for (int i = 1; i <= 9; i++)
		{
			string name = i <= 4 ? "pref_tombstone_normal_0" + i : "pref_tombstone_special_0" + (i - 4);
			GameObject stone = Prefab(name, typeof(SpriteRenderer), typeof(BoxCollider), typeof(ModularInputHandler), typeof(ActivateOnTap), typeof(Tombstone));
			stone.layer = LayerMask.NameToLayer("RaycastOnly");
			Make("Inscription", stone.transform, typeof(MeshFilter), typeof(MeshRenderer), typeof(CCText)).GetComponent<Renderer>().sharedMaterial = Text("textMaterial");
			Register(stone);
		}
		GameObject beam = Prefab("pref_ResurrectionBeam", typeof(SphereCollider), typeof(LightZone), typeof(LightMeshGenerator), typeof(ResurrectionBeam), typeof(Animator));
		beam.GetComponent<SphereCollider>().isTrigger = true;
		Register(beam);

		// The stones along the pasture's edge, and the sign that enlarges the pasture on a tap.
		Register(Prefab("prefStoneLimitter", typeof(SpriteRenderer), typeof(BoxCollider)));
		Register(PastureSign(Prefab("IncreasePastureSign"), PastureLimitter.PastureSide.kRight));

		// The Easter egg hidden on the pasture and the piece of the treasure map that the adventure asks for.
		GameObject egg = Prefab("prefEasterEgg", typeof(SpriteRenderer), typeof(BoxCollider), typeof(PhysicObject), typeof(Prop), typeof(TossableItem));
		egg.layer = LayerMask.NameToLayer("RaycastOnly");
		Register(egg);
		GameObject mapPiece = Prefab("prefMapPiece", typeof(SpriteRenderer), typeof(BoxCollider), typeof(ModularInputHandler), typeof(ActivateOnTap), typeof(MapPieceInputHandler));
		mapPiece.layer = LayerMask.NameToLayer("RaycastOnly");
		Register(mapPiece);

		// The sheep in the air over the trampoline: a sheep's body that the jump animates.
		foreach (string name in new[] { "prefab_sheep_man_salto", "prefab_sheep_baby_salto" })
		{
			GameObject jumper = Sheep(name);
			Add(jumper, new[] { name.Contains("baby") ? typeof(BabyTrampolineAnimationController) : typeof(SheepTrampolineAnimationController), typeof(SheepSoundController), typeof(ColorizableSheep), typeof(PoisonHandler), typeof(WoolSizeController) });
			BabyTrampolineAnimationController baby = jumper.GetComponent<BabyTrampolineAnimationController>();
			if (baby != null)
			{
				baby.isBaby = true;
				baby.earFront = jumper.transform.Find("Head/EarFront").gameObject;
				baby.earBack = jumper.transform.Find("Head/EarBack").gameObject;
			}
			Register(jumper);
		}

		// The winter's snowballs that a sheep rolls into, and their snow.
		foreach (string name in new[] { "prefab_snowball_big", "prefab_snowball_small" })
		{
			GameObject snowball = Prefab(name, typeof(SpriteRenderer), typeof(BoxCollider), typeof(PhysicObject), typeof(ShadowMeshGenerator), typeof(SnowballController), typeof(SnowballInputModule), typeof(SnowballThunderTarget));
			snowball.layer = LayerMask.NameToLayer("RaycastOnly");
			Register(snowball);
		}
		foreach (string name in new[] { "Snow_fx_01", "snow_roll_particle" })
		{
			AssetBundle.Register("particles", name, Prefab(name, typeof(ParticleSystem)));
		}
	}

	static void Register(GameObject prefab)
	{
		AssetBundle.Register("prefabs", prefab.name, prefab);
	}

	// The state that a prop's script file names.
	static TextAsset Script(string state)
	{
		return new TextAsset(string.Empty) { name = state };
	}

	// A prop that the player places, moves (long press) and rebuilds once worn out (the shop item's price), tapped on
	// the RaycastOnly layer, with its complete and broken look.
	static GameObject Placeable(string name, ItemEnum item, Type prop, Type decay, params Type[] components)
	{
		GameObject go = Prefab(name, typeof(BoxCollider), typeof(ModularInputHandler), typeof(ActivateOnTap), typeof(Dragable), typeof(PlaceableObjectData), typeof(PlaceableObject), prop, decay);
		Add(go, components);
		go.layer = LayerMask.NameToLayer("RaycastOnly");
		go.GetComponent<PlaceableObjectData>().item = item;
		DecayLooks(go.GetComponent<DecayHandler>());
		return go;
	}

	// A tree that gives wood (its charges come back in time), strikes of lightning wear it, a seedling replants it.
	static GameObject Tree(string name, ItemEnum item, ItemEnum seedling)
	{
		GameObject go = Placeable(name, item, typeof(Prop), typeof(TreeDecayHandler), typeof(ResourceSpawner), typeof(TreeThunderTarget));
		go.GetComponent<ResourceSpawner>().itemType = ObjectPool.ObjectType.kDefaultResourceWood;
		TreeDecayHandler decay = go.GetComponent<TreeDecayHandler>();
		decay.seedlingItem = seedling;
		decay.durabilityLossPerLightning = 0.25f; // a choice: four strikes fell it
		Make("Sprite", decay.completeObject.transform, typeof(SpriteRenderer));
		return go;
	}

	// A fire (the campfire's or the stove's): its warmth, its light and flames, lightning lights it and rain puts it out.
	static GameObject Fire(GameObject go)
	{
		LightZone warmth = go.GetComponent<LightZone>() ?? go.AddComponent<LightZone>();
		warmth.heat = FireController.FIRE_HEAT;
		Add(go, new[] { typeof(SphereCollider), typeof(LightMeshGenerator) });
		SphereCollider zone = go.GetComponent<SphereCollider>();
		zone.isTrigger = true;
		zone.radius = 2f;
		FireController fire = go.GetComponent<FireController>();
		fire.fireRenderer = new[] { Make("Flames", go.GetComponent<DecayHandler>().completeObject.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>() };
		Make("ThunderTarget", go.transform, typeof(FireThunderTarget), typeof(FireRainTarget));
		return go;
	}

	// A sign at the pasture's edge that offers to move the fence out on that side.
	static GameObject PastureSign(GameObject sign, PastureLimitter.PastureSide side)
	{
		Add(sign, new[] { typeof(SpriteRenderer), typeof(BoxCollider), typeof(ModularInputHandler), typeof(ActivateOnTap), typeof(PastureIncreaseHandler) });
		sign.layer = LayerMask.NameToLayer("RaycastOnly");
		sign.GetComponent<BoxCollider>().size = new Vector3(1f, 1.5f, 0.5f);
		sign.GetComponent<PastureIncreaseHandler>().side = side;
		return sign;
	}
}
