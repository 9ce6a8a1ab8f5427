// The host, continued: the prefabs of the living pasture as the bundle files hold them (what the sheep eat and drink,
// the seedlings, puddle, clouds and sky, the sheep's other bodies, the hearts, balloons and particles). What lies on
// the ground keeps its spot in the save through its PlaceableObject.
using System;
using UnityEngine;

public static partial class Program
{
	// The consumables of the pool by name, variations and what a full one gives a sheep per unit taken, told apart by
	// their factors as PlaceablePropInputHandler tells them (the figures are choices): grass feeds, clover also cheers
	// up, a flower also brings love, a mushroom poisons, a herb heals and is the antidote.
	static readonly (string name, int variations, ObjectPool.ObjectType type, float food, float love, float mood, float health, float poison, Type[] parts)[] kConsumables =
	{
		("prefGrass_0", 4, ObjectPool.ObjectType.kConsumableGrass, 1.5f, 0f, 0f, 0f, 0f, new Type[0]),
		("prefClover_0", 4, ObjectPool.ObjectType.kConsumableClover, 1.5f, 0f, 0.5f, 0f, 0f, new Type[0]),
		("prefFlower_0", 2, ObjectPool.ObjectType.kConsumableFlower, 1f, 1f, 0f, 0f, 0f, new[] { typeof(ResourceSpawner), typeof(FlowerThunderTarget) }),
		("prefMushroom_0", 3, ObjectPool.ObjectType.kConsumableMushroom, 1f, 0f, 0f, 0f, 1f, new[] { typeof(MushroomThunderTarget) }),
		("prefHerb_0", 4, ObjectPool.ObjectType.kConsumableHerb, 1f, 0f, 0f, 0.5f, -2f, new Type[0])
	};

	// The seedlings that grow into consumables, and the seconds that they take (a choice).
	static readonly (string name, ObjectPool.ObjectType grown)[] kPlantSeedlings =
	{
		("prefGrassSeedling", ObjectPool.ObjectType.kConsumableGrass), ("prefFlowerSeedling", ObjectPool.ObjectType.kConsumableFlower),
		("prefFlowerSeedlingBig", ObjectPool.ObjectType.kConsumableFlower), ("prefHerbSeedling", ObjectPool.ObjectType.kConsumableHerb)
	};
	const float kSeedlingDuration = 120f;

	// The particles of the pool: each plays once and goes back to its pool.
	static readonly (string bundle, string name, ObjectPool.ObjectType type, int variant)[] kParticles =
	{
		("particles", "prefabFeedbackParticle", ObjectPool.ObjectType.kParticleHitFeedback, 0),
		("particles", "prefabFeedbackNegativeParticle", ObjectPool.ObjectType.kParticleHitFeedbackNegative, 0),
		("particles", "EggBreakParticle", ObjectPool.ObjectType.kEggBreakParticle, 0),
		("particles_variants", "prefCloudParticle", ObjectPool.ObjectType.kCloudParticle, 0),
		("particles", "dustParticle_sheep", ObjectPool.ObjectType.kSheepDustParticle, 0),
		("particles", "dustParticle_baby", ObjectPool.ObjectType.kSheepDustParticle, 1)
	};

	static void RegisterPasturePrefabs()
	{
		foreach (var kind in kConsumables)
		{
			for (int i = 1; i <= kind.variations; i++)
			{
				GameObject go = Prefab(kind.name + i, typeof(SpriteRenderer), typeof(BoxCollider), typeof(Consumable), typeof(PlaceableObject));
				go.layer = LayerMask.NameToLayer("Items");
				Consumable consumable = go.GetComponent<Consumable>();
				consumable.poolType = kind.type;
				consumable.maxConsumeValue = 40f;
				consumable.foodFactor = kind.food;
				consumable.loveFactor = kind.love;
				consumable.moodFactor = kind.mood;
				consumable.healthFactor = kind.health;
				consumable.poisonFactor = kind.poison;
				Add(go, kind.parts);
				if (go.GetComponent<ResourceSpawner>() != null)
				{
					go.GetComponent<ResourceSpawner>().itemType = ObjectPool.ObjectType.kDefaultResourcePetal;
				}
				AssetBundle.Register("prefabs", go.name, go);
			}
		}
		foreach (var seedling in kPlantSeedlings)
		{
			GameObject go = Prefab(seedling.name, typeof(SpriteRenderer), typeof(BoxCollider), typeof(GrowingObject), typeof(PlantRainTarget), typeof(PlaceableObject));
			go.GetComponent<GrowingObject>().grownPoolType = seedling.grown;
			Set(go.GetComponent<GrowingObject>(), "mDuration", kSeedlingDuration);
			AssetBundle.Register("prefabs", go.name, go);
		}

		// The puddle: water that sheep drink and rain fills; a small one grows grass (after 20 to 40 s, a choice) and dries.
		GameObject puddle = Prefab("prefPuddle", typeof(BoxCollider), typeof(ModularInputHandler), typeof(BounceMeshOnTap), typeof(WaterConsumable), typeof(PuddleMeshGenerator), typeof(PuddleWaterController), typeof(PuddleController), typeof(ColorizableMesh), typeof(PlaceableObject));
		puddle.layer = LayerMask.NameToLayer("Items");
		PuddleMeshGenerator mesh = puddle.GetComponent<PuddleMeshGenerator>();
		mesh.shadowMaterial = Blank();
		mesh.seedlingMaterial = Blank();
		mesh.normalPuddleSprites = Sprites("puddle_", 6);
		mesh.transparentPuddleSprites = Sprites("puddle_transparent_", 6);
		mesh.grassSprites = Sprites("puddle_seedling_", 2);
		mesh.minSeedlings = 2;
		mesh.maxSeedlings = 4;
		PuddleController grows = puddle.GetComponent<PuddleController>();
		grows.minTimeToSpawnObject = 20f;
		grows.maxTimeToSpawnObject = 40f;
		grows.flowerSpawnProbability = 0.3f;
		PuddleWaterController water = puddle.GetComponent<PuddleWaterController>();
		water.minStartWater = 40f;
		water.maxStartWater = 80f;
		WaterConsumable drink = puddle.GetComponent<WaterConsumable>();
		drink.poolType = ObjectPool.ObjectType.kPuddlePuddle;
		drink.waterFactor = 2f;
		drink.maxConsumeValue = 100f;
		AssetBundle.Register("prefabs", puddle.name, puddle);

		// The water bucket (from the well): water for a few draughts.
		GameObject bucket = Prefab("prefBucket", typeof(SpriteRenderer), typeof(BoxCollider), typeof(Consumable), typeof(PlaceableObject));
		bucket.layer = LayerMask.NameToLayer("Items");
		Consumable bucketWater = bucket.GetComponent<Consumable>();
		bucketWater.poolType = ObjectPool.ObjectType.kDefaultWaterBucket;
		bucketWater.waterFactor = 2f;
		bucketWater.maxConsumeValue = 50f;
		AssetBundle.Register("prefabs", bucket.name, bucket);

		// The watering can that pours puddles, and the clouds that drift over the pasture and rain on what lies below.
		GameObject can = Prefab("prefab_watercan_fx", typeof(WateringCan), typeof(Animator), typeof(ParticleSystem), typeof(PlaceableObjectData));
		can.GetComponent<PlaceableObjectData>().item = ItemEnum.ItemWateringCan;
		AssetBundle.Register("particles", can.name, can);
		// Its shop item: the player places the can, and once it is paid the can rains its puddles there.
		SellItem(ItemEnum.ItemWateringCan, typeof(ItemWateringCan), ShopItem.ShopItemType.kTypePlaceableItem).poolType = ObjectPool.ObjectType.kConsumableWateringCan;
		GameObject cloud = Prefab("Cloud", typeof(CloudShadowMeshGenerator), typeof(Cloud.RainController));
		Make("Sprite", cloud.transform, typeof(SpriteRenderer));
		// Its rain reaches 1.5 to each side and brings 20 with each hit (choices).
		cloud.GetComponent<Cloud.RainController>().rainWidth = 1.5f;
		cloud.GetComponent<Cloud.RainController>().rainAmountPerHit = 20f;
		AssetBundle.Register("prefabs", cloud.name, cloud);
		AssetBundle.Register("data", "CloudSpriteProvider", Prefab("CloudSpriteProvider", typeof(Cloud.CloudSpriteProvider)).GetComponent<Cloud.CloudSpriteProvider>());
		// The sun and the moon on opposite ends of the arm that the day turns.
		GameObject sky = Prefab("SunAndMoon");
		Make("Sun", sky.transform, typeof(SpriteRenderer)).transform.localPosition = new Vector3(0f, 10f, 0f);
		Make("Moon", sky.transform, typeof(SpriteRenderer)).transform.localPosition = new Vector3(0f, -10f, 0f);
		AssetBundle.Register("prefabs", sky.name, sky);

		// The sheep's other bodies: struck by lightning, dying and a lamb's birth.
		GameObject flashed = Prefab("prefab_sheep_man_flashed", typeof(Animator), typeof(ShadowMeshGenerator));
		Make("Sprite", flashed.transform, typeof(SpriteRenderer));
		AssetBundle.Register("prefabs", flashed.name, flashed);
		GameObject dying = Prefab("prefab_sheep_man_die", typeof(Animator), typeof(ShadowMeshGenerator));
		Make("Sprite", dying.transform, typeof(SpriteRenderer));
		AssetBundle.Register("prefabs", dying.name, dying);
		GameObject birth = Prefab("prefab_sheep_baby_birth", typeof(Animator), typeof(ShadowMeshGenerator));
		Make("Sprite", birth.transform, typeof(SpriteRenderer));
		AssetBundle.Register("prefabs", birth.name, birth);
		// The sheep of the shop as the player drags it onto the pasture, where it is bought.
		GameObject buy = Prefab("prefBuySheep", typeof(BoxCollider), typeof(ModularInputHandler), typeof(PlaceableObjectData), typeof(ShadowMeshGenerator));
		buy.layer = LayerMask.NameToLayer("RaycastOnly");
		buy.GetComponent<PlaceableObjectData>().item = ItemEnum.ItemBuySheep;
		Make("Sprite", buy.transform, typeof(SpriteRenderer));
		AssetBundle.Register("prefabs", buy.name, buy);
		// The heart that rises from cuddling sheep and flies where the finger throws it.
		GameObject heart = Prefab("prefab_heart_love", typeof(SpriteRenderer), typeof(BoxCollider), typeof(ShadowMeshGenerator), typeof(HeartInputHandler), typeof(HeartInputModule));
		heart.layer = LayerMask.NameToLayer("RaycastOnly");
		AssetBundle.Register("prefabs", heart.name, heart);
		AssetBundle.Register("prefabs", "Social_Quest_Balloon", Balloon("Social_Quest_Balloon", typeof(SocialQuestBalloon)));
		// The goblet that rises over the flock (its item takes it away again).
		AssetBundle.Register("prefabs", "pref_goblet", Prefab("pref_goblet", typeof(SpriteRenderer), typeof(Animator), typeof(ParticleSystem)));

		// What a sheep shows while it sleeps (the zzz on the side it faces), while an item acts on it (the brush tints its
		// paint, fx7_sprite), is poisoned or in love.
		foreach (string effect in new[] { "fx_zzz_left", "fx_zzz_right", "item_coffee", "item_injection", "item_milkbottle_baby", "item_milkbottle_man", "item_perfume 1", "item_waterbottle_baby", "item_waterbottle_man", "item_brush_man" })
		{
			GameObject go = Prefab(effect, typeof(Animator), typeof(SpriteRenderer));
			if (effect == "item_brush_man")
			{
				Make("fx7_sprite", go.transform, typeof(SpriteRenderer));
			}
			AssetBundle.Register(ItemEffectController.kBundle, effect, go);
		}
		foreach (string bubbles in new[] { "poisonBubbleParticle", "heartParticle" })
		{
			AssetBundle.Register("particles", bubbles, Prefab(bubbles, typeof(ParticleSystem)));
		}
		foreach (var particle in kParticles)
		{
			GameObject go = Prefab(particle.name, typeof(ParticleSystem), typeof(ParticleSystemHandler));
			ParticleSystemHandler handler = go.GetComponent<ParticleSystemHandler>();
			handler.destroyOnFinish = true;
			handler.type = particle.type;
			handler.variant = particle.variant;
			AssetBundle.Register(particle.bundle, go.name, go);
		}
	}

	// Numbered sprites of a sheet.
	static Sprite[] Sprites(string name, int count)
	{
		Sprite[] sprites = new Sprite[count];
		for (int i = 0; i < count; i++)
		{
			sprites[i] = Art(name + i);
		}
		return sprites;
	}
}
