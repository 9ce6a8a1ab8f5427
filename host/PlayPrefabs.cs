// The host, continued: the prefabs, shop items and tables that the game instantiates or reads once it is played, as the bundle files and the scene hold them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Program
{
	// The sheep items of the shop in their order; each costs 10 wool and one more than the one before.
	static readonly Type[] kSheepItems = { typeof(ItemCoffee), typeof(ItemMilkBottle), typeof(ItemPerfume), typeof(ItemHotWaterBottle), typeof(ItemInjection), typeof(ItemNormelia) };

	// The collectables: the star that rises from a happy sheep, and what drops as rewards.
	static readonly (string name, Type handler, Resource resource)[] kCollectables =
	{
		("prefabHappyStar", typeof(HappyStarInputHandler), Resource.HappyStars), ("StarResource", typeof(ResourceInputHandler), Resource.HappyStars),
		("GemResource", typeof(ResourceInputHandler), Resource.Gem), ("WoolResource", typeof(WoolInputHandler), Resource.Wool),
		("WoodResource", typeof(WoodInputHandler), Resource.Wood), ("PetalResource", typeof(PetalInputHandler), Resource.Petal)
	};

	// The text materials that popups, messages, the shop and the HUD name besides those of the start, by the field that
	// holds them (their letters' size left to the text).
	static readonly string[] kPlayTextMaterials =
	{
		"materialText", "materialStretchbox", "materialBackground", "materialShadow", "materialTutorialBoard", "materialChallengeAmount", "materialChallengeReward", "materialUpgradePasture", "buttonMaterial",
		"textMaterial", "defaultStretchboxMaterial", "loadingTextMaterial", "textShadowMaterial",
		"lockedTextMaterial", "textShadowSmall", "levelTextMaterialLocked", "levelItemMaterialLocked", "levelPictureNumber", "levelTitle", "pageCounterMaterial",
		"adventureMaterial", "adventureDescriptionTextMaterial", "adventurePageNumberMaterial", "adventureRewardNumberMaterial", "rewardTextMaterial", "rewardTitleMaterial",
		"environmentTitleMaterial", "environmentIconTitleMaterial", "notificationTextToggled", "notificationTextUntoggled", "notificationTextDescription",
		"statisticsTextLight", "statisticsTextDark", "statisticsNumberLight", "statisticsNumberDark", "infoText", "pressToContinueTextMaterial",
		"shopPriceTagMaterial", "shopPriceMaterial", "shopPriceNumberMaterial", "cloudStorageButtonMaterial", "cloudStorageToggleMaterial", "cloudStorageMaterial",
		"cloudStorageButtonTextMaterial", "cloudStorageNotificationMaterial", "chargesTextMaterial", "shopDescriptionMaterial", "materialChestUnlockedItems",
		"materialGrayscaleText", "materialButtonTitle", "textMaterialBig", "amountMaterial", "priceMaterial", "gemsTextMaterial", "stateTextMaterial", "defaultMaterial", "Material",
		"TitleMaterial", "titleMaterial", "displayMaterial", "HeaderMaterial", "NameMaterial", "ButtonTextMaterial"
	};

	static void RegisterPlayPrefabs()
	{
		ShopItem[] sheepItems = new ShopItem[kSheepItems.Length];
		for (int i = 0; i < kSheepItems.Length; i++)
		{
			ShopItem item = sheepItems[i] = (ShopItem)Prefab(kSheepItems[i].Name, kSheepItems[i]).GetComponent(kSheepItems[i]);
			item.category = ShopItem.ShopItemCategory.kSheepItem;
			item.itemType = ShopItem.ShopItemType.kTypeConsumableItem;
			item.sortingOrder = i;
			item.itemPrice = new List<ShopItem.CurrencyPrices> { new ShopItem.CurrencyPrices(Resource.Wool, 10 + i) };
			AssetBundle.Register("shopitems", item.name, item.gameObject);
		}
		// What the sheep items give, of a need's 200 (choices): coffee wakes and warms a little, milk quenches, the
		// bottle warms, the perfume kindles love (the injection keeps its own values).
		ItemCoffee coffee = (ItemCoffee)sheepItems[0];
		coffee.caffeinValue = 40f;
		coffee.waterValue = 10f;
		coffee.heatValue = 10f;
		((ItemMilkBottle)sheepItems[1]).waterValue = 40f;
		((ItemPerfume)sheepItems[2]).loveValue = 50f;
		((ItemHotWaterBottle)sheepItems[3]).heatValue = 50f;
		// The scissors that the wool tutorial hands out; shearing costs a single wool (a choice: the wool is the pay), but
		// for a charge that a new game's scissors carry, since the first wool comes of the first shearing. A sheep shorn
		// is what entertains the adventure's Santa.
		ShopItem scissors = SellItem(ItemEnum.ItemScissors, typeof(ItemScissor), ShopItem.ShopItemType.kTypeConsumableItem, new ShopItem.CurrencyPrices(Resource.Wool, 1));
		scissors.challengeTypes = new[] { Script("ChallengeAdventureMapSanta") };
		Set(scissors, "_charges", 1);
		// The fence of the building tab, 10 wool: it can be moved, keeps its spot in the save, wears out and then shows its broken look.
		ItemPlaceable fenceItem = Prefab("ItemFence001", typeof(ItemPlaceable)).GetComponent<ItemPlaceable>();
		fenceItem.itemType = ShopItem.ShopItemType.kTypePlaceableItem;
		fenceItem.category = ShopItem.ShopItemCategory.kBuilding;
		fenceItem.poolType = ObjectPool.ObjectType.kPropFence;
		fenceItem.itemPrice = new List<ShopItem.CurrencyPrices> { new ShopItem.CurrencyPrices(Resource.Wool, 10) };
		AssetBundle.Register("shopitems", fenceItem.name, fenceItem.gameObject);
		GameObject fence = Prefab("prefFenceComplete", typeof(BoxCollider), typeof(ModularInputHandler), typeof(ActivateOnTap), typeof(Dragable), typeof(PlaceableObjectData), typeof(PlaceableObject), typeof(DefaultDecayHandler));
		fence.layer = LayerMask.NameToLayer("RaycastOnly");
		fence.GetComponent<PlaceableObjectData>().item = ItemEnum.ItemFence001;
		DecayLooks(fence.GetComponent<DefaultDecayHandler>());
		AssetBundle.Register("prefabs", fence.name, fence);

		// The campfire (its warmth), the tumbleweed of the Wild West, and the tools and sparkle that rebuild a worn-out prop.
		GameObject fire = Placeable("prefFireDecay", ItemEnum.ItemCampFire, typeof(Item), typeof(FireDecayHandler), typeof(LightZone), typeof(CampFireController));
		fire.GetComponent<DecayHandler>().completeObject.name = "Complete_Root";
		CampFireController campfire = Fire(fire).GetComponent<CampFireController>();
		Transform logs = Make("ScalingHelper", campfire.GetComponent<DecayHandler>().completeObject.transform).transform;
		campfire.logLightRenderer = Make("LogLight", logs, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		campfire.logShadows = Make("LogShadows", logs);
		campfire.sparks = new[] { Make("Sparks", logs, typeof(ParticleSystem)) };
		campfire.sparks[0].SetActive(false);
		AssetBundle.Register("prefabs", fire.name, fire);
		AssetBundle.Register("prefabs", "pref_tumbleweed", Prefab("pref_tumbleweed", typeof(BoxCollider), typeof(PhysicObject), typeof(ShadowMeshGenerator), typeof(Tumbleweed)));
		GameObject tools = Prefab("prefBuildFX", typeof(Animator), typeof(MeshFilter), typeof(ParticleEmitter));
		Make("saw_transform", Make("tools", tools.transform).transform);
		Make("hammer_transform", tools.transform.GetChild(0));
		AssetBundle.Register("prefabs", tools.name, tools);
		AssetBundle.Register("particles", "prefBuildFXBling", Prefab("prefBuildFXBling", typeof(MeshFilter), typeof(ParticleEmitter)));
		// The sparkle of a sheep that the fountain turns into a lamb (or back), and the range under a prop being placed.
		AssetBundle.Register("particles", "prefabGrowUpParticle", Prefab("prefabGrowUpParticle", typeof(ParticleSystem)));
		AssetBundle.Register("particles", "prefPlaceObjectParticle", Prefab("prefPlaceObjectParticle", typeof(MeshFilter), typeof(ParticleSystem)));

		foreach (var collectable in kCollectables)
		{
			GameObject go = Prefab(collectable.name, typeof(SpriteRenderer), typeof(Animator), typeof(BoxCollider), typeof(ModularInputHandler), typeof(ActivateOnTap), collectable.handler);
			go.GetComponent<ResourceInputHandler>().resourceType = collectable.resource;
			go.layer = LayerMask.NameToLayer("RaycastOnly");
			AssetBundle.Register("prefabs", go.name, go);
		}
		AssetBundle.Register("prefabs", "prefExpBubble", Prefab("prefExpBubble", typeof(ExpBubbles)));
		AssetBundle.Register("prefabs", "Tutorial_Balloon", Balloon("Tutorial_Balloon", typeof(TutorialBalloon)));
		AssetBundle.Register("prefabs", "Challenge_Balloon_01", Balloon("Challenge_Balloon_01", typeof(ChallengeBalloon)));
		AssetBundle.Register("prefabs", "Gem_Challenge_Balloon", Balloon("Gem_Challenge_Balloon", typeof(ChallengeGemBalloon)));
		AssetBundle.Register("prefabs", "Item_Challenge_Balloon", Balloon("Item_Challenge_Balloon", typeof(ChallengeItemBalloon)));

		// The gem shops, from the popup and from the gem counter (a tile per gem package), and the resource shops (the
		// storage upgrade), without and with gifts: the gift tile below the upgrade, at cell (0,2).
		GameObject gems = Prefab("BuyGems", typeof(BuyGemsModule));
		AssetBundle.Register("prefabs", "GemShop", ShopPrefab("GemShop", gems, gems));
		AssetBundle.Register("prefabs", "ResourceShopGem", ShopPrefab("ResourceShopGem", gems, gems));
		AssetBundle.Register("prefabs", "ResourceShop_NoGifts", ShopPrefab("ResourceShop_NoGifts", StorageModule()));
		GameObject shop = ShopPrefab("ResourceShop", StorageModule(), Prefab("Gift", typeof(GiftModule)));
		ResourceShopLayout shopLayout = shop.GetComponent<ResourceShopLayout>();
		shopLayout.Rows = 3;
		shopLayout.Columns = 1;
		shopLayout.Modules[0].ModulePrefab.GetComponent<FlexGridModule>().GridHeight = 2f;
		shopLayout.Modules[1].X = 0;
		shopLayout.Modules[1].Y = 2;
		AssetBundle.Register("prefabs", shop.name, shop);

		// The farm's own part of the pasture: the three houses at its edge where the adventure book is looked for, and
		// the waterfall where the fountain of youth is built (the farm's: unlike the ship's and the tribe's steps, the
		// waterfall's ask for no pasture to be bought, and the farm is the one every player has).
		GameObject farm = Prefab("kFarm");
		string[] houses = { "Winter_House", "Winter_House2", "Winter_House3" };
		for (int i = 0; i < houses.Length; i++)
		{
			// Choices: a house's size, and the three side by side behind the pasture's back edge.
			AdventureTarget(houses[i], farm.transform, new Vector3((i - 1) * 6f, 1.5f, 12f)).GetComponent<BoxCollider>().size = new Vector3(3f, 3f, 1f);
		}
		AdventureTarget("Waterfall", farm.transform, new Vector3(10f, 2f, 12f));
		AssetBundle.Register("prefabs", farm.name, farm);
		// The winter's train, which stops (its animation and smoke) when found; the wild west's tribe and its ghost,
		// shown at night by the ghost's child.
		GameObject winter = Prefab("kWinter");
		GameObject train = AdventureTarget("Winter_Train", winter.transform, new Vector3(-8f, 1f, 10f));
		train.AddComponent<Animator>();
		Make("smoke_transform", train.transform);
		AssetBundle.Register("prefabs", winter.name, winter);
		GameObject wildWest = Prefab("kWildWest");
		AdventureTarget("Adventure_Tribe", wildWest.transform, new Vector3(-6f, 1f, 10f));
		GameObject ghost = AdventureTarget("Ghost", wildWest.transform, new Vector3(2f, 1f, 2f), typeof(Ghost));
		Add(ghost, new[] { typeof(Animator), typeof(ShadowMeshGenerator) });
		GameObject shown = Make("GhostObject", ghost.transform, typeof(SpriteRenderer));
		shown.SetActive(false);
		Set(ghost.GetComponent<Ghost>(), "mGhostObject", shown);
		AssetBundle.Register("prefabs", wildWest.name, wildWest);
		RegisterPropPrefabs();
	}

	// The rewards of the quests that name one: the others pay what the controller picks.
	static ChallengeController.ChallengeRewardType[] ChallengeRewards()
	{
		// Every other adventure step pays nothing but its experience.
		string[] adventures = { "FindShip", "PirateHat", "FindParrot", "FeedParrot", "MapParrot", "LevelUp", "FindScarecrow", "PaintScarecrow", "MapScarecrow",
			"FindTrain", "FindSanta", "MapSanta", "FindTribe", "FindGhost", "BuildStake", "MapStake", "FindWaterfall", "BuildFountain" };
		return new[]
		{
			new ChallengeController.ChallengeRewardType { typeName = "ChallengeCollectHappystars", resource = Resource.Wool },
			new ChallengeController.ChallengeRewardType { typeName = "ChallengeAdventureFindBook", itemType = ItemEnum.ItemCoffee, itemCount = 2 }
		}.Concat(adventures.Select(step => new ChallengeController.ChallengeRewardType { typeName = "ChallengeAdventure" + step })).ToArray();
	}

	// A prop's complete and broken look.
	static void DecayLooks(DecayHandler decay)
	{
		decay.completeObject = Make("complete", decay.transform);
		decay.brokenObject = Make("broken", decay.transform);
		decay.brokenObject.SetActive(false);
	}

	// A balloon over a sheep: its anchor with the progress text, the balloon and the check mark.
	static GameObject Balloon(string name, Type balloon)
	{
		GameObject go = Prefab(name, typeof(ModularInputHandler), typeof(ActivateOnTap), typeof(Animator), typeof(BoxCollider), typeof(ShadowMeshGenerator));
		Transform anchor = Make("Anchor", go.transform).transform;
		anchor.tag = "AnimatedObject";
		Make("Progress", anchor, typeof(CCText));
		GameObject sprite = Make("BalloonSprite", anchor, typeof(SpriteRenderer));
		GameObject check = Make("CheckMark", anchor, typeof(SpriteRenderer));
		check.SetActive(false);
		Component module = go.AddComponent(balloon);
		Dress(module);
		if (module is ChallengeBalloon)
		{
			((ChallengeBalloon)module).checkMark = check;
		}
		if (module is ChallengeItemBalloon)
		{
			Set(module, "mBalloon", sprite);
		}
		return go;
	}

	// A shop popup's content: its modules side by side in one row.
	static GameObject ShopPrefab(string name, params GameObject[] modules)
	{
		GameObject shop = Prefab(name, typeof(ResourceShopLayout));
		shop.layer = LayerID.UI;
		ResourceShopLayout layout = shop.GetComponent<ResourceShopLayout>();
		layout.Rows = 1;
		layout.Columns = modules.Length;
		layout.HeightPercentage = 0.6f;
		layout.maxTextHeight = 0.1f;
		layout.Modules = modules.Select((m, i) => new FlexGridLayout.ModulePosition { X = i, Y = 0, ModulePrefab = m }).ToArray();
		foreach (GameObject m in modules)
		{
			m.GetComponent<FlexGridModule>().GridWidth = 1f;
			m.GetComponent<FlexGridModule>().GridHeight = 1f;
		}
		return shop;
	}
}
