/*
 * Numbers the game's items as an enum in which each member carries a Path attribute of the form
 * Folder/Name. Every value is written out explicitly, so moving a line does not change its number.
 * The numbering has holes: 32 and 65 through 72 are unused. The folders group the items as cheats,
 * sheep items, colors, hats, plants, trees, farm items, buildings, decorations, and Pirate,
 * WildWest and Winter sets.
 */
using UnityEngine;

/// <summary>
/// Values run from 0 (ItemAddHappyStar) to 139 (ItemColorDarkBlue). From ItemApple at 2 through
/// ItemWell at 82 the names are in alphabetical order, so a name placed among them alphabetically
/// would need a number that is already taken.
/// </summary>
public enum ItemEnum
{
	/// <summary>
	/// The first two members, 0 and 1, are both in the Cheat folder and come before the
	/// alphabetical run that starts at ItemApple.
	/// </summary>
	[Path("Cheat/ItemAddHappyStar")]
	ItemAddHappyStar = 0,

	[Path("Cheat/ItemNormelia")]
	ItemNormelia = 1,

	[Path("SheepItem/ItemApple")]
	ItemApple = 2,

	[Path("Tree/ItemAppleTree")]
	ItemAppleTree = 3,

	[Path("Plant/ItemAppleTreeSeedling")]
	ItemAppleTreeSeedling = 4,

	[Path("WildWest/ItemAxe")]
	ItemAxe = 5,

	[Path("SheepItem/ItemBanana")]
	ItemBanana = 6,

	/// <summary>
	/// ItemBananaTree's folder is Cheat, while ItemAppleTree and ItemBlackberryBush use Tree.
	/// </summary>
	[Path("Cheat/ItemBananaTree")]
	ItemBananaTree = 7,

	[Path("Plant/ItemBananaTreeSeedling")]
	ItemBananaTreeSeedling = 8,

	[Path("Farm/ItemBarrow")]
	ItemBarrow = 9,

	[Path("Farm/ItemBirdhouse")]
	ItemBirdhouse = 10,

	[Path("SheepItem/ItemBlackberry")]
	ItemBlackberry = 11,

	[Path("Tree/ItemBlackberryBush")]
	ItemBlackberryBush = 12,

	[Path("Pirate/ItemBottle")]
	ItemBottle = 13,

	[Path("DecoObjects/ItemBrokenBarrel")]
	ItemBrokenBarrel = 14,

	[Path("Farm/ItemBrokenWheel")]
	ItemBrokenWheel = 15,

	[Path("SheepItem/ItemBuySheep")]
	ItemBuySheep = 16,

	[Path("Cheat/ItemCake")]
	ItemCake = 17,

	[Path("Building/ItemCampFire")]
	ItemCampFire = 18,

	[Path("SheepItem/ItemCoffee")]
	ItemCoffee = 19,

	// Tint
	[Path("SheepColor/ItemColorBeige")]
	ItemColorBeige = 20,

	/// <summary>
	/// Values 20 to 30 are eleven SheepColor entries in alphabetical order, and the other six
	/// colors sit at 111, 112, 135, 136, 138 and 139. These numbers differ from SheepColor's own,
	/// where kBlack is 0 but ItemColorBlack is 21.
	/// </summary>
	[Path("SheepColor/ItemColorBlack")]
	ItemColorBlack = 21,

	[Path("SheepColor/ItemColorBlue")]
	ItemColorBlue = 22,

	[Path("SheepColor/ItemColorBrightBlue")]
	ItemColorBrightBlue = 23,

	[Path("SheepColor/ItemColorBrightGreen")]
	ItemColorBrightGreen = 24,

	[Path("SheepColor/ItemColorBrightGrey")]
	ItemColorBrightGrey = 25,

	[Path("SheepColor/ItemColorBrightOrange")]
	ItemColorBrightOrange = 26,

	[Path("SheepColor/ItemColorDarkBrown")]
	ItemColorDarkBrown = 27,

	[Path("SheepColor/ItemColorGrey")]
	ItemColorGrey = 28,

	[Path("SheepColor/ItemColorPink")]
	ItemColorPink = 29,

	[Path("SheepColor/ItemColorWhite")]
	ItemColorWhite = 30,

	[Path("DecoObjects/ItemFence001")]
	ItemFence001 = 31,

	/// <summary>
	/// Numbering skips 32, so ItemFigurehead is 33 even though it directly follows ItemFence001 at
	/// 31.
	/// </summary>
	[Path("Pirate/ItemFigurehead")]
	ItemFigurehead = 33,

	[Path("Plant/ItemFlowerSeedling")]
	ItemFlowerSeedling = 34,

	[Path("WildWest/ItemGold")]
	ItemGold = 35,

	[Path("Plant/ItemGrassSeedling")]
	ItemGrassSeedling = 36,

	/// <summary>
	/// Hats fill 37 to 47 here, with ItemHatNone at 42 placed alphabetically among them. More hats
	/// sit at 100 to 109, 116 to 119, 129 and 130.
	/// </summary>
	[Path("SheepHat/ItemHatBasecap")]
	ItemHatBasecap = 37,

	[Path("SheepHat/ItemHatBeret")]
	ItemHatBeret = 38,

	[Path("SheepHat/ItemHatChinese")]
	ItemHatChinese = 39,

	[Path("SheepHat/ItemHatCowboy")]
	ItemHatCowboy = 40,

	[Path("SheepHat/ItemHatFootball")]
	ItemHatFootball = 41,

	// Hats
	[Path("SheepHat/ItemHatNone")]
	ItemHatNone = 42,

	[Path("SheepHat/ItemHatPirate")]
	ItemHatPirate = 43,

	[Path("SheepHat/ItemHatScarf")]
	ItemHatScarf = 44,

	[Path("SheepHat/ItemHatSombrero")]
	ItemHatSombrero = 45,

	[Path("SheepHat/ItemHatViking")]
	ItemHatViking = 46,

	[Path("SheepHat/ItemHatZylinder")]
	ItemHatZylinder = 47,

	[Path("Plant/ItemHerbSeedling")]
	ItemHerbSeedling = 48,

	[Path("Farm/ItemHeylevers")]
	ItemHeylevers = 49,

	[Path("SheepItem/ItemHotWaterBottle")]
	ItemHotWaterBottle = 50,

	[Path("SheepItem/ItemInjection")]
	ItemInjection = 51,

	[Path("WildWest/ItemLamp")]
	ItemLamp = 52,

	[Path("SheepItem/ItemMilkBottle")]
	ItemMilkBottle = 53,

	[Path("SheepItem/ItemPerfume")]
	ItemPerfume = 54,

	[Path("Farm/ItemPinwheel")]
	ItemPinwheel = 55,

	[Path("Cheat/ItemPuberty")]
	ItemPuberty = 56,

	[Path("Farm/ItemScareCrow")]
	ItemScareCrow = 57,

	[Path("SheepItem/ItemScissors")]
	ItemScissors = 58,

	[Path("Building/ItemSeeSaw")]
	ItemSeeSaw = 59,

	[Path("WildWest/ItemSkeleton")]
	ItemSkeleton = 60,

	[Path("Cheat/ItemSleepingPill")]
	ItemSleepingPill = 61,

	[Path("WildWest/ItemStake")]
	ItemStake = 62,

	[Path("Pirate/ItemSteeringWheel")]
	ItemSteeringWheel = 63,

	[Path("DecoObjects/ItemStone001")]
	ItemStone001 = 64,

	/// <summary>
	/// Numbers 65 to 72 are unused, so ItemSwing is 73 right after ItemStone001 at 64.
	/// </summary>
	[Path("Building/ItemSwing")]
	ItemSwing = 73,

	[Path("Building/ItemTrampoline")]
	ItemTrampoline = 74,

	[Path("Tree/ItemTree001")]
	ItemTree001 = 75,

	[Path("Tree/ItemTree002")]
	ItemTree002 = 76,

	[Path("Tree/ItemTree003")]
	ItemTree003 = 77,

	[Path("Tree/ItemTree004")]
	ItemTree004 = 78,

	[Path("Tree/ItemTree005")]
	ItemTree005 = 79,

	[Path("Plant/ItemTreeSeedling")]
	ItemTreeSeedling = 80,

	[Path("SheepItem/ItemWater")]
	ItemWater = 81,

	[Path("Building/ItemWell")]
	ItemWell = 82,

	/// <summary>
	/// From here to the end, 83 to 139, the values run without gaps and no longer follow
	/// alphabetical order. PlaceHolder, ItemBarrel, Tombstone and ItemCactusSeedling are the
	/// members in the None folder.
	/// </summary>
	[Path("None/PlaceHolder")]
	PlaceHolder = 83,

	[Path("None/ItemBarrel")]
	ItemBarrel = 84,

	[Path("WildWest/ItemLeather")]
	ItemLeather = 85,

	[Path("Pirate/ItemSaber")]
	ItemSaber = 86,

	[Path("WildWest/ItemSaddle")]
	ItemSaddle = 87,

	[Path("WildWest/ItemSkull")]
	ItemSkull = 88,

	[Path("Plant/ItemBlackberryBushSeedling")]
	ItemBlackberryBushSeedling = 89,

	[Path("WildWest/ItemCactus")]
	ItemCactus = 90,

	[Path("Pirate/ItemAnchor")]
	ItemAnchor = 91,

	[Path("Pirate/ItemTreasure")]
	ItemTreasure = 92,

	[Path("Pirate/ItemFishTrap")]
	ItemFishTrap = 93,

	[Path("Pirate/ItemBottleShip")]
	ItemBottleShip = 94,

	[Path("Pirate/ItemReeling")]
	ItemReeling = 95,

	[Path("Pirate/ItemParrot")]
	ItemParrot = 96,

	[Path("None/Tombstone")]
	Tombstone = 97,

	/// <summary>
	/// ItemWateringCan is filed under Plant, the folder most seedlings use.
	/// </summary>
	[Path("Plant/ItemWateringCan")]
	ItemWateringCan = 98,

	/// <summary>
	/// ItemBottles (WildWest, 99) and ItemBottle (Pirate, 13) are separate members with different
	/// folders.
	/// </summary>
	[Path("WildWest/ItemBottles")]
	ItemBottles = 99,

	[Path("SheepHat/ItemHatFloppy")]
	ItemHatFloppy = 100,

	[Path("SheepHat/ItemHatShepherd")]
	ItemHatShepherd = 101,

	[Path("SheepHat/ItemHatFeather")]
	ItemHatFeather = 102,

	[Path("SheepHat/ItemHatSoldier")]
	ItemHatSoldier = 103,

	[Path("SheepHat/ItemHatFemale01")]
	ItemHatFemale01 = 104,

	[Path("SheepHat/ItemHatFemale02")]
	ItemHatFemale02 = 105,

	[Path("SheepHat/ItemHatFemale03")]
	ItemHatFemale03 = 106,

	[Path("SheepHat/ItemHatFemale04")]
	ItemHatFemale04 = 107,

	[Path("SheepHat/ItemHatFemale05")]
	ItemHatFemale05 = 108,

	[Path("SheepHat/ItemHatFemale06")]
	ItemHatFemale06 = 109,

	/// <summary>
	/// Unlike the other seedlings, which are in Plant, ItemCactusSeedling's folder is None.
	/// </summary>
	[Path("None/ItemCactusSeedling")]
	ItemCactusSeedling = 110,

	[Path("SheepColor/ItemColorPurple")]
	ItemColorPurple = 111,

	[Path("SheepColor/ItemColorBrightBrown")]
	ItemColorBrightBrown = 112,

	[Path("Plant/ItemConiferSeedling")]
	ItemConiferSeedling = 113,

	[Path("Tree/ItemConifer")]
	ItemConifer = 114,

	[Path("Building/ItemRamp")]
	ItemRamp = 115,

	// Hats
	[Path("SheepHat/ItemHatChristmas")]
	ItemHatChristmas = 116,

	[Path("SheepHat/ItemHatEarMuffs")]
	ItemHatEarMuffs = 117,

	[Path("SheepHat/ItemHatFur")]
	ItemHatFur = 118,

	[Path("SheepHat/ItemHatWoolenCap")]
	ItemHatWoolenCap = 119,

	// Buildings
	[Path("Building/ItemStove")]
	ItemStove = 120,

	// Decos
	[Path("Winter/ItemIceSculpture")]
	ItemIceSculpture = 121,

	/// <summary>
	/// The Winter folder covers exactly the values 121 to 125.
	/// </summary>
	[Path("Winter/ItemIlluminatedSheep")]
	ItemIlluminatedSheep = 122,

	[Path("Winter/ItemSki")]
	ItemSki = 123,

	[Path("Winter/ItemSingingSanta")]
	ItemSingingSanta = 124,

	[Path("Winter/ItemStreetLight")]
	ItemStreetLight = 125,

	// Misc
	[Path("Building/ItemSledge")]
	ItemSledge = 126,

	[Path("SheepItem/ItemSexChange")]
	ItemSexChange = 127,

	[Path("SheepItem/ItemGoblet")]
	ItemGoblet = 128,

	[Path("SheepHat/ItemHatBunny")]
	ItemHatBunny = 129,

	[Path("SheepHat/ItemHatEasterBasket")]
	ItemHatEasterBasket = 130,

	/// <summary>
	/// Values 131 to 134 share the DecoObjects folder with ItemBrokenBarrel (14), ItemFence001 (31)
	/// and ItemStone001 (64).
	/// </summary>
	[Path("DecoObjects/ItemBunnyTree")]
	ItemBunnyTree = 131,

	[Path("DecoObjects/ItemEasterBasket")]
	ItemEasterBasket = 132,

	[Path("DecoObjects/ItemEasterIslandStatue")]
	ItemEasterIslandStatue = 133,

	[Path("DecoObjects/ItemFabergeEgg")]
	ItemFabergeEgg = 134,

	[Path("SheepColor/ItemColorYellow")]
	ItemColorYellow = 135,

	[Path("SheepColor/ItemColorTurquois")]
	ItemColorTurquois = 136,

	/// <summary>
	/// Building items are spread across 18, 59, 73, 74, 82, 115, 120, 126 and 137.
	/// </summary>
	[Path("Building/ItemFountainOfYouth")]
	ItemFountainOfYouth = 137,

	[Path("SheepColor/ItemColorDarkRed")]
	ItemColorDarkRed = 138,

	/// <summary>
	/// ItemColorDarkBlue, at 139, is the highest value.
	/// </summary>
	[Path("SheepColor/ItemColorDarkBlue")]
	ItemColorDarkBlue = 139
}
