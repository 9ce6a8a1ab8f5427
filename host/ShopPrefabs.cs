// The host, continued: the shop's items of each item class of the game and of each placeable prop of the pool, and the parts
// that the shop, the HUD and the popups load: highlight and pad cursors, the storage popup and the rewarded-video balloon.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class Program
{
	// The placeable props of the pool that the shop sells (besides the fence and the parrot), by the item that places them.
	static readonly (ItemEnum item, ObjectPool.ObjectType pool, int variation)[] kPropItems =
	{
		(ItemEnum.ItemTrampoline, ObjectPool.ObjectType.kPropTrampoline, 0), (ItemEnum.ItemSwing, ObjectPool.ObjectType.kPropSwing, 0),
		(ItemEnum.ItemSeeSaw, ObjectPool.ObjectType.kPropSeesaw, 0), (ItemEnum.ItemRamp, ObjectPool.ObjectType.kPropRamp, 0),
		(ItemEnum.ItemCampFire, ObjectPool.ObjectType.kPropCampfire, 0), (ItemEnum.ItemStove, ObjectPool.ObjectType.kPropStove, 0),
		(ItemEnum.ItemWell, ObjectPool.ObjectType.kPropWell, 0), (ItemEnum.ItemFountainOfYouth, ObjectPool.ObjectType.kPropFountainOfYouth, 0),
		(ItemEnum.ItemSledge, ObjectPool.ObjectType.kPropSledge, 0), (ItemEnum.ItemStone001, ObjectPool.ObjectType.kPropStone, 0),
		(ItemEnum.ItemBrokenBarrel, ObjectPool.ObjectType.kPropBrokenBarrel, 0), (ItemEnum.ItemBarrel, ObjectPool.ObjectType.kPropBarrel, 0),
		(ItemEnum.ItemTree001, ObjectPool.ObjectType.kPropTree, 0), (ItemEnum.ItemTree002, ObjectPool.ObjectType.kPropTree, 1),
		(ItemEnum.ItemTree003, ObjectPool.ObjectType.kPropTree, 2), (ItemEnum.ItemTree004, ObjectPool.ObjectType.kPropTree, 3),
		(ItemEnum.ItemTree005, ObjectPool.ObjectType.kPropTree, 4), (ItemEnum.ItemAppleTree, ObjectPool.ObjectType.kPropAppleTree, 0),
		(ItemEnum.ItemBananaTree, ObjectPool.ObjectType.kPropBananaTree, 0), (ItemEnum.ItemBlackberryBush, ObjectPool.ObjectType.kPropBlackberryBush, 0),
		(ItemEnum.ItemConifer, ObjectPool.ObjectType.kPropConifer, 0), (ItemEnum.ItemBarrow, ObjectPool.ObjectType.kPropBarrow, 0),
		(ItemEnum.ItemBirdhouse, ObjectPool.ObjectType.kPropBirdhouse, 0), (ItemEnum.ItemBrokenWheel, ObjectPool.ObjectType.kPropBrokenWheel, 0),
		(ItemEnum.ItemHeylevers, ObjectPool.ObjectType.kPropHeylevers, 0), (ItemEnum.ItemPinwheel, ObjectPool.ObjectType.kPropPinwheel, 0),
		(ItemEnum.ItemScareCrow, ObjectPool.ObjectType.kPropScarecrow, 0), (ItemEnum.ItemBottle, ObjectPool.ObjectType.kPropBottle, 0),
		(ItemEnum.ItemSteeringWheel, ObjectPool.ObjectType.kPropSteeringWheel, 0), (ItemEnum.ItemFigurehead, ObjectPool.ObjectType.kPropFigurehead, 0),
		(ItemEnum.ItemSaber, ObjectPool.ObjectType.kPropSaber, 0), (ItemEnum.ItemAnchor, ObjectPool.ObjectType.kPropAnchor, 0),
		(ItemEnum.ItemTreasure, ObjectPool.ObjectType.kPropTreasure, 0), (ItemEnum.ItemFishTrap, ObjectPool.ObjectType.kPropFishTrap, 0),
		(ItemEnum.ItemBottleShip, ObjectPool.ObjectType.kPropBottleShip, 0), (ItemEnum.ItemReeling, ObjectPool.ObjectType.kPropReeling, 0),
		(ItemEnum.ItemAxe, ObjectPool.ObjectType.kPropAxe, 0), (ItemEnum.ItemGold, ObjectPool.ObjectType.kPropGold, 0),
		(ItemEnum.ItemLamp, ObjectPool.ObjectType.kPropLamp, 0), (ItemEnum.ItemStake, ObjectPool.ObjectType.kPropStake, 0),
		(ItemEnum.ItemSkeleton, ObjectPool.ObjectType.kPropSkeleton, 0), (ItemEnum.ItemSkull, ObjectPool.ObjectType.kPropSkull, 0),
		(ItemEnum.ItemCactus, ObjectPool.ObjectType.kPropCactus, 0), (ItemEnum.ItemLeather, ObjectPool.ObjectType.kPropLeather, 0),
		(ItemEnum.ItemSaddle, ObjectPool.ObjectType.kPropSaddle, 0), (ItemEnum.ItemBottles, ObjectPool.ObjectType.kPropBottles, 0),
		(ItemEnum.ItemIceSculpture, ObjectPool.ObjectType.kPropIceSculpture, 0), (ItemEnum.ItemSki, ObjectPool.ObjectType.kPropSki, 0),
		(ItemEnum.ItemSingingSanta, ObjectPool.ObjectType.kPropSingingSanta, 0), (ItemEnum.ItemStreetLight, ObjectPool.ObjectType.kPropStreetLight, 0),
		(ItemEnum.ItemIlluminatedSheep, ObjectPool.ObjectType.kPropIlluminatedSheep, 0), (ItemEnum.ItemBunnyTree, ObjectPool.ObjectType.kPropBunnyTree, 0),
		(ItemEnum.ItemEasterBasket, ObjectPool.ObjectType.kPropEasterBasket, 0), (ItemEnum.ItemEasterIslandStatue, ObjectPool.ObjectType.kPropEasterIslandStatue, 0),
		(ItemEnum.ItemFabergeEgg, ObjectPool.ObjectType.kPropFabergeEgg, 0)
	};

	// The seedlings: the bag that the player places and what grows around it (how many are choices: a handful of small
	// plants, one tree).
	static readonly (ItemEnum item, ObjectPool.ObjectType bag, ObjectPool.ObjectType seedling, int amount)[] kSeedlingItems =
	{
		(ItemEnum.ItemGrassSeedling, ObjectPool.ObjectType.kPropGrassBag, ObjectPool.ObjectType.kConsumableGrassSeedling, 3),
		(ItemEnum.ItemFlowerSeedling, ObjectPool.ObjectType.kPropFlowerBag, ObjectPool.ObjectType.kConsumableFlowerSeedling, 3),
		(ItemEnum.ItemHerbSeedling, ObjectPool.ObjectType.kPropHerbBag, ObjectPool.ObjectType.kConsumableHerbSeedling, 3),
		(ItemEnum.ItemTreeSeedling, ObjectPool.ObjectType.kPropTreeBag, ObjectPool.ObjectType.kPropTreeSeedling, 1),
		(ItemEnum.ItemAppleTreeSeedling, ObjectPool.ObjectType.kPropAppleTreeBag, ObjectPool.ObjectType.kPropAppleTreeSeedling, 1),
		(ItemEnum.ItemBananaTreeSeedling, ObjectPool.ObjectType.kPropBananaTreeBag, ObjectPool.ObjectType.kPropBananaTreeSeedling, 1),
		(ItemEnum.ItemBlackberryBushSeedling, ObjectPool.ObjectType.kPropBlackberryBushBag, ObjectPool.ObjectType.kPropBlackberryBushSeedling, 1),
		(ItemEnum.ItemConiferSeedling, ObjectPool.ObjectType.kPropConiferBag, ObjectPool.ObjectType.kPropConiferSeedling, 1),
		(ItemEnum.ItemCactusSeedling, ObjectPool.ObjectType.kPropCactusSeedlingBag, ObjectPool.ObjectType.kPropCactusSeedling, 1)
	};

	// The prices by the shop's category, choices: plants cost petals, buildings and trees wood, decorations wool, the
	// cheat tab's items a single wool.
	static ShopItem.CurrencyPrices PriceOf(ShopItem.ShopItemCategory category)
	{
		switch (category)
		{
			case ShopItem.ShopItemCategory.kPlant: return new ShopItem.CurrencyPrices(Resource.Petal, 5);
			case ShopItem.ShopItemCategory.kBuilding: return new ShopItem.CurrencyPrices(Resource.Wood, 20);
			case ShopItem.ShopItemCategory.kTree: return new ShopItem.CurrencyPrices(Resource.Wood, 10);
			case ShopItem.ShopItemCategory.kCheat: return new ShopItem.CurrencyPrices(Resource.Wool, 1);
			default: return new ShopItem.CurrencyPrices(Resource.Wool, 15);
		}
	}

	static void RegisterShopPrefabs()
	{
		// The sheep's new member: placed like a prop, paid in petals (the price grows with the flock).
		SellItem(ItemEnum.ItemBuySheep, typeof(ItemBuySheep), ShopItem.ShopItemType.kTypePlaceableItem, new ShopItem.CurrencyPrices(Resource.Petal, 3)).poolType = ObjectPool.ObjectType.kSheepShop;
		// The fruits feed a sheep (40 of the need's 200, a choice) or whatever eats them.
		foreach (ItemEnum fruit in new[] { ItemEnum.ItemApple, ItemEnum.ItemBanana })
		{
			((ItemFood)SellItem(fruit, typeof(ItemFood), ShopItem.ShopItemType.kTypeConsumableItem)).foodValue = 40f;
		}
		// The goblet's gems follow the flock's size.
		SellItem(ItemEnum.ItemGoblet, typeof(ItemGoblet), ShopItem.ShopItemType.kTypeConsumableItem, new ShopItem.CurrencyPrices(Resource.Gem, 3));
		SellItem(ItemEnum.ItemPuberty, typeof(ItemPuberty), ShopItem.ShopItemType.kTypeConsumableItem);
		SellItem(ItemEnum.ItemAddHappyStar, typeof(ItemAddHappyStar), ShopItem.ShopItemType.kTypeConsumableItem);
		foreach (var seedling in kSeedlingItems)
		{
			ItemSeedling item = (ItemSeedling)SellItem(seedling.item, typeof(ItemSeedling), ShopItem.ShopItemType.kTypePlaceableItem);
			item.poolType = seedling.bag;
			item.targetType = seedling.seedling;
			item.amount = seedling.amount;
		}
		foreach (var prop in kPropItems)
		{
			ShopItem item = SellItem(prop.item, typeof(ItemPlaceable), ShopItem.ShopItemType.kTypePlaceableItem);
			item.poolType = prop.pool;
			item.poolVariation = prop.variation;
			// The stake and the fountain of youth, placed, are what their adventure steps ask to be built.
			string build = prop.item == ItemEnum.ItemStake ? "Stake" : prop.item == ItemEnum.ItemFountainOfYouth ? "Fountain" : null;
			if (build != null)
			{
				item.challengeTypes = new[] { Script("ChallengeAdventureBuild" + build) };
			}
		}
		// The hats and the wool's colours, each the one that its name tells; the hats that cover the ears are helmets (a
		// choice). The pirate hat is what the pirates' adventure waits for.
		foreach (string name in Enum.GetNames(typeof(ItemEnum)))
		{
			ItemEnum identifier = (ItemEnum)Enum.Parse(typeof(ItemEnum), name);
			if (name.StartsWith("ItemHat"))
			{
				ItemHat hat = (ItemHat)SellItem(identifier, typeof(ItemHat), ShopItem.ShopItemType.kTypeConsumableItem);
				hat.hat = (HatSpriteProvider.Hat)Enum.Parse(typeof(HatSpriteProvider.Hat), "kHat" + name.Substring("ItemHat".Length));
				hat.hatType = Array.IndexOf(new[] { "ItemHatViking", "ItemHatFootball", "ItemHatEarMuffs", "ItemHatFur", "ItemHatWoolenCap" }, name) < 0 ? AnimatedSprite.HatType.kHat : AnimatedSprite.HatType.kHelmet;
				if (identifier == ItemEnum.ItemHatPirate)
				{
					hat.challengeTypes = new[] { Script("ChallengeAdventurePirateHat") };
				}
			}
			else if (name.StartsWith("ItemColor"))
			{
				((ItemColor)SellItem(identifier, typeof(ItemColor), ShopItem.ShopItemType.kTypeConsumableItem)).color = (SheepColor)Enum.Parse(typeof(SheepColor), "k" + name.Substring("ItemColor".Length));
			}
		}
		// The hats' looks: a blank sprite for each layer and way that a hat faces.
		HatSpriteProvider hats = ScriptableObject.CreateInstance<HatSpriteProvider>();
		hats.hatData = Array.ConvertAll((HatSpriteProvider.Hat[])Enum.GetValues(typeof(HatSpriteProvider.Hat)), hat => Dressed(new HatSpriteProvider.HatSpriteData { hat = hat }));
		AssetBundle.Register("data", "HatSpriteProvider", hats);

		// The corners that frame what a finger drags an item to, or what the pad's cursor is near, in the order that
		// their code places them: top right, bottom left, bottom right, top left.
		foreach (string name in new[] { "HighlightCursor", "GamepadCursor" })
		{
			GameObject cursor = Prefab(name);
			foreach (string corner in new[] { "top_right", "bottom_left", "bottom_right", "top_left" })
			{
				Make(corner, cursor.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sprite = Art("highlight_" + corner);
			}
			Array.ForEach(cursor.GetComponentsInChildren<Transform>(true), part => part.gameObject.layer = LayerID.UI);
			AssetBundle.Register("prefabs", name, cursor);
		}

		// The popup of a full storage: its layout holds the storage upgrade.
		GameObject storage = Prefab("StorageIncreasePopup", typeof(UpgradeStorageSpaceLayout));
		UpgradeStorageSpaceLayout layout = storage.GetComponent<UpgradeStorageSpaceLayout>();
		storage.layer = LayerID.UI;
		layout.Rows = 1;
		layout.Columns = 1;
		layout.HeightPercentage = 0.5f;
		layout.maxTextHeight = 0.1f;
		layout.Modules = new[] { new FlexGridLayout.ModulePosition { X = 0, Y = 0, ModulePrefab = StorageModule() } };
		AssetBundle.Register("prefabs", storage.name, storage);

		// The balloon that offers gems for a video: its gem icon and the spinner that turns while the video loads.
		GameObject video = Balloon("Rewarded_Video_Balloon", typeof(RewardedVideoBalloon));
		Transform anchor = video.transform.Find("Anchor");
		Set(video.GetComponent<RewardedVideoBalloon>(), "mIcon", Make("Icon", anchor, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>());
		Set(video.GetComponent<RewardedVideoBalloon>(), "mSpinner", Make("Spinner", anchor, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>());
		AssetBundle.Register("prefabs", video.name, video);

		// The bundles' one definition (a choice: all art in one set), which the debug window of the asset bundles lists.
		AssetBundleConfiguration bundles = ScriptableObject.CreateInstance<AssetBundleConfiguration>();
		bundles.definitions.Add(new AssetBundleDefinition { name = "Default" });
		Resources.Register("AssetBundleConfiguration", bundles);
	}

	// A shop item named after its item, in the category that the item's path names, at the category's price unless given.
	static ShopItem SellItem(ItemEnum identifier, Type type, ShopItem.ShopItemType itemType, ShopItem.CurrencyPrices price = null)
	{
		ShopItem item = (ShopItem)Prefab(identifier.ToString(), type).GetComponent(type);
		string path = typeof(ItemEnum).GetField(identifier.ToString()).GetCustomAttribute<PathAttribute>().path;
		item.category = (ShopItem.ShopItemCategory)Enum.Parse(typeof(ShopItem.ShopItemCategory), "k" + path.Split('/')[0]);
		item.itemType = itemType;
		item.itemPrice = new List<ShopItem.CurrencyPrices> { price ?? PriceOf(item.category) };
		// An item of no tab (the None category) is never shown in the shop, so it is never the shop's offer.
		item.allowDiscount = item.category != ShopItem.ShopItemCategory.kNone;
		AssetBundle.Register("shopitems", item.name, item.gameObject);
		return item;
	}

	// The storage upgrade tile of the resource shops and the storage popup.
	static GameObject StorageModule()
	{
		GameObject storage = Prefab("UpgradeStorage", typeof(UpgradeResourceStorageModule));
		UpgradeResourceStorageModule module = storage.GetComponent<UpgradeResourceStorageModule>();
		module.size = new Vector2(0.8f, 0.8f);
		module.buttonSize = new Vector2(0.6f, 0.2f);
		module.barSize = new Vector2(0.6f, 0.1f);
		module.iconSize = 0.2f;
		return storage;
	}
}
