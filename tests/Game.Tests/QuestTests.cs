using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The jobs of quests, tutorials and adventures in the game that the host starts: a quest on a sheep of the flock
// from its balloon to its reward, gem and item quests, the introduction told by the sheep, the adventure book's
// chain and its treasure hunt, and the rules they rest on.
public class QuestTests : IDisposable
{
	public QuestTests()
	{
		GameStart.Fresh();
	}

	// Every test also fails when the game logged an error or an exception once it ran on the pasture.
	public void Dispose()
	{
		GameStart.End();
	}

	// A new game through the host's scenes, played until it runs on the pasture; past the introduction if asked (but for
	// the tutorial that is still to come, if one is named).
	void Start(bool pastIntroduction, string comes = null)
	{
		GameStart.Start(1);
		if (pastIntroduction)
		{
			string[] done = { "TutorialFirstHappyStar", "TutorialHappyStars", "TutorialSplitClouds", "TutorialWool", "TutorialShop", "TutorialMoreSheep",
				"TutorialRollSheep", "TutorialCampfire", "TutorialThunderCloud", "TutorialFlower", "TutorialMushroom", "TutorialPlantFlowers", "TutorialMoveObjects",
				"TutorialLongpressItem", "TutorialLove", "TutorialHeart", "TutorialPuddlesSmall", "TutorialPuddlesLarge", "TutorialPoison", "TutorialHeat",
				"AdventureChestStart", "TutorialReadBalloon", "TutorialSpeechbubble" };
			TutorialSystem.GetInstance().savedTutorials = string.Join(";", Array.ConvertAll(Array.FindAll(done, name => name != comes), name => name + "=3,0"));
			// The wool and shop tutorials brought the shop in.
			GlobalGameObjects.ShopHud.EnableShop();
		}
		// The player takes the day's reward.
		Program.Play(30);
		Assert.False(GlobalGameObjects.PopupManager.IsPopupOpen());
		GameStart.WatchErrors();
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

	// The player reads on (answering every popup) until the condition holds.
	static void ReadUntil(Func<bool> condition, int tries = 20)
	{
		for (int i = 0; i < tries && !condition(); i++)
		{
			if (PopupQueue.GetCurrentPopup() != null)
			{
				AnswerPopup();
			}
			else
			{
				Engine.Run(30);
			}
		}
		Assert.True(condition());
	}

	// A finger taps the object where no sheep stands in front of it; a part of the HUD, once no popup hides it.
	static void Tap(GameObject target)
	{
		Engine.Run(15);
		if (target.layer == LayerID.UI)
		{
			ReadUntil(() => PopupQueue.GetCurrentPopup() == null);
			ShopTests.Tap(GlobalGameObjects.UICamera.WorldToScreenPoint(target.GetComponentInChildren<Collider>().bounds.center), 15);
		}
		else
		{
			ShopTests.Tap(Uncovered(target, Camera.main), 15);
		}
	}

	static List<FlockSheep> Flock()
	{
		return GlobalGameObjects.FlockManager.mSheeps;
	}

	// The campfire, the last of the introduction here, waits for the evening, when a sheep asks for it; the player reads
	// its bubbles and plays on until the first quest's exclamation mark shows on a sheep, and taps that sheep.
	SheepChallengeHandler PlayUntilTheFirstQuestIsTapped()
	{
		Start(true, "TutorialCampfire");
		ReadUntil(() => TutorialSystem.GetInstance().IsTutorialFinished<TutorialCampfire>(), 150);
		return TapTheNextQuest();
	}

	// Plays on until a sheep shows a quest's exclamation mark, and taps it.
	static SheepChallengeHandler TapTheNextQuest()
	{
		ReadUntil(() => Flock().Exists(sheep => sheep.GetComponent<SheepChallengeHandler>().hasChallenge), 100);
		SheepChallengeHandler marked = Flock().Find(sheep => sheep.GetComponent<SheepChallengeHandler>().hasChallenge).GetComponent<SheepChallengeHandler>();
		TapOnScreen(marked.GetComponent<Collider>().bounds.center, Camera.main);
		Assert.False(marked.hasChallenge);
		return marked;
	}

	// The player reads on with a finger: a tap on the speech bubble, or on the board's button.
	internal static void ReadOnByTap()
	{
		Engine.Run(30);
		Popup popup = PopupQueue.GetCurrentPopup();
		if (popup is PopupSpeechbubble)
		{
			TapOnScreen(popup.GetComponentInChildren<ButtonInputHandler>().GetComponent<Collider>().bounds.center, GlobalGameObjects.UICamera);
		}
		else
		{
			Assert.True(Program.Tap("ButtonConfirm"));
			Engine.Run(30);
		}
	}

	// A new player reads the introduction's first tutorials with a finger, each told by a grown sheep of the flock once
	// the one before is done. The wool tutorial's sheep is let go once read; the shop came in, and the finger takes the
	// scissors out of it and shears that sheep.
	internal static void ReadTheIntroductionAndShear()
	{
		TutorialSystem tutorials = TutorialSystem.GetInstance();
		Assert.True(ShopItemHolder.GetInstance().GetItem(ItemEnum.ItemScissors).IsLocked());
		Type[] steps = { typeof(TutorialFirstHappyStar), typeof(TutorialHappyStars), typeof(TutorialSplitClouds), typeof(TutorialWool) };
		for (int step = 0; step < steps.Length; step++)
		{
			for (int i = 0; i < 20 && tutorials.GetTutorialState(steps[step]) == Tutorial.TutorialState.kStateAvailable; i++)
			{
				Engine.Run(30);
			}
			Assert.All(steps, later => Assert.True(Array.IndexOf(steps, later) <= step || tutorials.GetTutorialState(later) == Tutorial.TutorialState.kStateAvailable));
			Assert.Contains(Flock(), sheep => !sheep.IsBaby() && tutorials.IsTutorialTarget(sheep.gameObject));
			// Its bubbles and boards are read one after the other.
			for (int i = 0; i < 6 && !tutorials.IsTutorialFinished(steps[step]) && PopupQueue.GetCurrentPopup() != null; i++)
			{
				ReadOnByTap();
			}
		}
		Assert.True(tutorials.IsTutorialFinished<TutorialSplitClouds>());

		FlockSheep teller = Flock().Find(sheep => tutorials.IsTutorialTarget(sheep.gameObject));
		Assert.True(tutorials.IsTutorialActive<TutorialWool>());
		Assert.IsNotType<StateTutorialTalk>(teller.GetComponent<SheepStateMachine>().GetCurrentState());
		ShopTests.Drag(ShopItem.ShopItemCategory.kSheepItem, ItemEnum.ItemScissors, ShopTests.On(teller));
		Assert.True(tutorials.IsTutorialFinished<TutorialWool>());
		Assert.Equal(WoolSizeController.WoolSize.kSizeNaked, teller.GetWoolSize());
	}

	[Fact]
	public void IntroductionLeadsANewPlayerThroughTheSheepToldTutorials()
	{
		Start(false);
		ReadTheIntroductionAndShear();

		// Then an arrow points at the shop's chest.
		Engine.Run(90);
		Assert.True(TutorialSystem.GetInstance().IsTutorialActive<TutorialShop>());
		Assert.True(TutorialSystem.GetInstance().IsTutorialTarget(GlobalGameObjects.ShopHud.GetChest()));
	}

	[Fact]
	public void QuestAppearsOnASheepOnceTheCampfireIsDoneIsAcceptedWithTapsAndPaysItsReward()
	{
		// The day's gem quest comes first; the player takes it.
		PlayUntilTheFirstQuestIsTapped();
		ChallengeController controller = GlobalGameObjects.ChallengeController;
		Assert.True(PopupQueue.GetCurrentPopup() is PopupGemChallenge);
		TapOnScreen(GameObject.Find("ButtonConfirm"), GlobalGameObjects.UICamera);

		// The next one comes after a while, on a tap on its sheep, and is accepted.
		float wait = controller.timeToNextChallenge;
		Assert.InRange(wait, 10f, 60f);
		TapTheNextQuest();
		Assert.True(PopupQueue.GetCurrentPopup() is PopupChallenge);
		TapOnScreen(GameObject.Find("ButtonConfirm"), GlobalGameObjects.UICamera);
		Assert.Null(PopupQueue.GetCurrentPopup());
		Challenge quest = Challenge.CreateChallengeFromSaveString(controller.saveCurrentChallenges.Split(new[] { "||" }, StringSplitOptions.None)[0]);
		quest = controller.GetChallenge(quest.GetType());
		Assert.NotNull(controller.GetBalloon<ChallengeBalloon>(quest.GetType().ToString()));
		Assert.Equal(0f, quest.GetProgress());

		// The flowers that the rain waters count for it (as the watering reports them); solved, it pays its balloon's reward.
		Resource reward = controller.GetRewardType(quest);
		int amount = GlobalGameObjects.ResourceManager.ResourceAmounts[reward];
		controller.OnChallengeProgress(quest.GetType(), quest.targetAmount - 1);
		Assert.Equal((quest.targetAmount - 1f) / quest.targetAmount, quest.GetProgress());
		controller.OnChallengeProgress(quest.GetType());
		Engine.Run(600);
		Assert.Null(controller.GetChallenge(quest.GetType()));
		// (The living pasture may drop one of the same resource meanwhile.)
		Assert.True(GlobalGameObjects.ResourceManager.ResourceAmounts[reward] >= amount + quest.rewardAmount);
	}

	[Fact]
	public void LoneAvailableQuestIsPicked()
	{
		Start(false);
		ChallengeController controller = GlobalGameObjects.ChallengeController;
		// Four of the five quests open to a new player run already; the fifth is the only one left to pick.
		controller.saveCurrentChallenges = "ChallengeCollectHappystarSingle,0,5,5,10,0,0,,0,0,0||ChallengeCollectHappystars,0,6,10,15,0,0,,0,0,0||"
			+ "ChallengeSheepDrink,0,1,10,15,0,0,,0,0,0||ChallengeSheepEat,0,1,10,15,0,0,,0,0,0||";

		controller.ActivateChallengeForSheep(Flock()[0].gameObject);
		Engine.Run(30);

		Assert.NotNull(controller.GetChallenge(typeof(ChallengeWaterFlowers)));
		Assert.True(PopupQueue.GetCurrentPopup() is PopupChallenge);
	}

	[Fact]
	public void GemQuestComesWithTheDayAndPaysGems()
	{
		// The first quest once the campfire is done is the day's gem quest; the player accepts it.
		PlayUntilTheFirstQuestIsTapped();
		ChallengeController controller = GlobalGameObjects.ChallengeController;
		Assert.True(PopupQueue.GetCurrentPopup() is PopupGemChallenge);
		TapOnScreen(GameObject.Find("ButtonConfirm"), GlobalGameObjects.UICamera);
		Assert.Null(PopupQueue.GetCurrentPopup());

		Challenge gemQuest = controller.GetChallenge(Challenge.CreateChallengeFromSaveString(controller.saveCurrentGemQuest).GetType());
		Assert.Equal(Resource.Gem, controller.GetRewardType(gemQuest));
		Assert.NotNull(controller.GetBalloon<ChallengeGemBalloon>(gemQuest.GetType().ToString()));
		Assert.InRange(controller.GetRemainingDurationGemChallenge(), 10 * 3600 - 120, 10 * 3600);
		// The next one is set for nine o'clock two days on.
		DateTime next = controller.gemQuestStartTimes[1];
		Assert.Equal(DateTime.Now.Date.AddDays(2).AddHours(9), next.AddTicks(-(next.Ticks % TimeSpan.TicksPerSecond)));
		Assert.Equal(next.AddHours(10), controller.gemQuestEndTimes[1]);
	}

	[Fact]
	public void ItemQuestPaysTheItemOfItsBalloon()
	{
		Start(true);
		ChallengeController controller = GlobalGameObjects.ChallengeController;
		controller.currentItemQuestReward = ItemEnum.ItemCoffee;
		controller.StartChallenge(typeof(ItemChallengeCollectHappystars), Flock()[0].gameObject);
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
	public void AdventureBookLeadsFromTheChestPastTheHousesAndTheShipThroughTheParrotsTreasureHunt()
	{
		Start(true);
		TutorialSystem tutorials = TutorialSystem.GetInstance();
		tutorials.savedTutorials = "AdventureChestStart=0,0";
		GlobalGameObjects.PlayerStats.Level = 5;
		ChallengeController controller = GlobalGameObjects.ChallengeController;
		// The three houses at the pasture's edge.
		Dictionary<string, GameObject> houses = new Dictionary<string, GameObject>();
		foreach (string house in new[] { "Winter_House", "Winter_House2", "Winter_House3" })
		{
			houses[house] = tutorials.GetTutorialObject(house).gameObject;
		}

		// At the chest a sheep tells of the book (three bubbles), and the quest to find it is accepted.
		tutorials.ShowTutorial<AdventureChestStart>();
		Tap(GlobalGameObjects.ShopHud.GetChest());
		for (int i = 0; i < 4; i++)
		{
			AnswerPopup();
		}
		Assert.True(controller.currentAdventure is ChallengeAdventureFindBook);

		// Two wrong houses, then the right one, each tapped by a finger and its two bubbles read.
		foreach (string house in new[] { "Winter_House3", "Winter_House2", "Winter_House" })
		{
			Assert.True(tutorials.IsTutorialTarget(houses[house]), house);
			TapOnScreen(houses[house], Camera.main);
			AnswerPopup();
			AnswerPopup();
		}
		// The book costs five wood, which the player does not have: refused, an arrow on the house offers it again. With
		// the wood earned, its tap opens the offer and the book is bought; two more bubbles, and the quest pays two coffees.
		ShopItem coffee = ShopItemHolder.GetInstance().GetItem(ItemEnum.ItemCoffee);
		int charges = coffee.charges;
		Assert.True(PopupQueue.GetCurrentPopup() is PopupYesNoPriceText);
		TapOnScreen(GameObject.Find("ButtonYes"), GlobalGameObjects.UICamera);
		Assert.True(PopupQueue.GetCurrentPopup() is PopupMissingResources);
		AnswerPopup();
		ReadUntil(() => tutorials.IsTutorialActive<AdventureBookPurchaseFailed>() && tutorials.IsTutorialTarget(houses["Winter_House"]));
		GlobalGameObjects.ResourceManager.AddResource(Resource.Wood, 5, false);
		Tap(houses["Winter_House"]);
		Assert.True(PopupQueue.GetCurrentPopup() is PopupYesNoPriceText);
		TapOnScreen(GameObject.Find("ButtonYes"), GlobalGameObjects.UICamera);
		Engine.Run(15);
		Assert.Equal(0, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wood]);
		Assert.True(tutorials.IsTutorialFinished<AdventureBookPurchaseFailed>());
		AnswerPopup();
		AnswerPopup();
		Assert.True(tutorials.IsTutorialFinished<AdventureBookPurchaseSuccess>());
		Assert.Equal(charges + 2, coffee.charges);
		Assert.Null(controller.currentAdventure);

		// The book comes to the HUD; tapped, it tells of itself and opens its first page, then sends the player to
		// find the pirates' ship.
		GameObject book = GlobalGameObjects.AdventureDisplay.GetBook();
		ReadUntil(() => tutorials.IsTutorialActive<AdventureBookIntroduction>() && PopupQueue.GetCurrentPopup() == null);
		Assert.True(tutorials.IsTutorialTarget(book));
		Tap(book);
		ReadUntil(() => controller.currentAdventure is ChallengeAdventureFindShip);
		Assert.True(tutorials.IsTutorialFinished<AdventureBookIntroduction>());
		Assert.Equal(1, GlobalGameObjects.AdventureDisplay.adventurePicturesFound);
		// The next step waits for the ship, which lies in the pirates' pasture.
		Assert.Equal(Tutorial.TutorialState.kStateAvailable, tutorials.GetTutorialState<AdventurePiratesHat>());
		Assert.Contains("?AdventurePiratesHat;", tutorials.savedTutorials);

		GoTo(Environments.kPirate);
		// An arrow on the ship: tapped, the ship is found; the parrot talks (the book's second page) and asks for a hat.
		GameObject ship = tutorials.GetTutorialObject("Pirate_Ship").gameObject;
		ReadUntil(() => tutorials.IsTutorialTarget(ship));
		Tap(ship);
		Assert.False(controller.currentAdventure is ChallengeAdventureFindShip);
		ReadUntil(() => controller.currentAdventure is ChallengeAdventurePirateHat && PopupQueue.GetCurrentPopup() == null);
		Assert.Equal(2, GlobalGameObjects.AdventureDisplay.adventurePicturesFound);
		// A pirate's hat from the shop, put on a sheep.
		GlobalGameObjects.ResourceManager.AddResource(Resource.Wool, 15, false);
		ShopTests.Drag(ShopItem.ShopItemCategory.kSheepHat, ItemEnum.ItemHatPirate, ShopTests.On(Flock().Find(sheep => !sheep.IsBaby())));
		Assert.True(tutorials.IsTutorialFinished<AdventurePiratesHat>());

		// Tapped again, the ship's parrot gives the first map piece, which flies to the book; then it asks for a parrot.
		ReadUntil(() => tutorials.IsTutorialTarget(ship));
		Tap(ship);
		ReadUntil(() => tutorials.IsTutorialFinished<AdventurePiratesMap>());
		Assert.Equal(1, GlobalGameObjects.AdventureDisplay.mapPiecesFound);
		ReadUntil(() => tutorials.IsTutorialActive<AdventurePiratesParrot>() && tutorials.IsTutorialTarget(ship));
		Tap(ship);
		ReadUntil(() => controller.currentAdventure is ChallengeAdventureFindParrot && PopupQueue.GetCurrentPopup() == null);
		Assert.Equal(3, GlobalGameObjects.AdventureDisplay.adventurePicturesFound);

		// At level 9 the shop sells parrots and blackberries: a parrot bought and placed is found with a tap, then fed a
		// blackberry from the shop.
		EarnLevel(9);
		ShopTests.AnswerPopups();
		GameObject parrot = Place(ItemEnum.ItemParrot, ObjectPool.ObjectType.kPropParrot);
		ReadUntil(() => tutorials.IsTutorialTarget(parrot) && PopupQueue.GetCurrentPopup() == null);
		Tap(parrot);
		ReadUntil(() => controller.currentAdventure is ChallengeAdventureFeedParrot && PopupQueue.GetCurrentPopup() == null);
		ShopTests.Drag(ShopItem.ShopItemCategory.kSheepItem, ItemEnum.ItemBlackberry, () => Camera.main.WorldToScreenPoint(parrot.GetComponent<Collider>().bounds.center));
		Assert.True(tutorials.IsTutorialFinished<AdventureFeedParrot>());
		CloseShop();

		// Tapped, the parrot tells of the treasure hunt; its compass points to where the treasure lies.
		ReadUntil(() => tutorials.IsTutorialTarget(parrot));
		Tap(parrot);
		ReadUntil(() => tutorials.IsTutorialActive<AdventureTreasureHuntParrot>() && PopupQueue.GetCurrentPopup() == null);
		Hunt(typeof(AdventureTreasureHuntParrot), parrot);
		// Found, the second map piece flies to the book.
		ReadUntil(() => tutorials.IsTutorialFinished<AdventureTreasureHuntParrotStart>());
		Assert.Equal(2, GlobalGameObjects.AdventureDisplay.mapPiecesFound);
		// The parrot is glad (the fourth page), and the book tells of the scarecrow, which waits for level 10.
		ReadUntil(() => tutorials.IsTutorialActive<AdventureTreasureHuntParrotSuccess>() && PopupQueue.GetCurrentPopup() == null);
		Assert.Equal(4, GlobalGameObjects.AdventureDisplay.adventurePicturesFound);
		Tap(book);
		ReadUntil(() => tutorials.IsTutorialFinished<AdventureTreasureHuntParrotSuccess>());
		Assert.True(controller.currentAdventure is ChallengeAdventureLevelUp);

		// With no arrow on it, the book on the HUD opens with a tap.
		ReadUntil(() => PopupQueue.GetCurrentPopup() == null && !tutorials.IsTutorialTarget(book));
		Tap(book);
		Assert.True(PopupQueue.GetCurrentPopup() is PopupAdventure);
	}

	// A treasure hunt: the compass of what the player carries points to the hidden spot. Dragged without a long press
	// and put down, the carried prop tells how far off it is, until it stands on the spot.
	static void Hunt(Type hunt, GameObject carried)
	{
		TutorialSystem tutorials = TutorialSystem.GetInstance();
		Assert.True(carried.GetComponentInChildren<Compass>() != null);
		Vector2 hidden = (Vector2)hunt.GetField("treasurePosition", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
		Vector3 spot = new Vector3(hidden.x, 0f, hidden.y);
		spot.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(spot);
		Camera camera = Camera.main;
		Vector2 aim = camera.WorldToScreenPoint(spot);
		for (int i = 0; i < 4 && !tutorials.IsTutorialFinished(hunt); i++)
		{
			ReadUntil(() => tutorials.GetTutorialState(hunt) == Tutorial.TutorialState.kStateActive && PopupQueue.GetCurrentPopup() == null);
			Drag(Uncovered(carried, camera), aim);
			TapOnScreen(GameObject.Find("Button_Accept"), GlobalGameObjects.UICamera);
			aim += (Vector2)(camera.WorldToScreenPoint(spot) - camera.WorldToScreenPoint(carried.transform.position));
		}
		Assert.True(tutorials.IsTutorialFinished(hunt));
	}

	// The player buys the pasture and goes there (as its popup does), taking in the first change's popup.
	static void GoTo(Environments pasture)
	{
		EnvironmentData data = GlobalGameObjects.EnvironmentsManager.GetEnvironmentData(pasture);
		data.Unlock();
		data.Buy();
		GlobalGameObjects.EnvironmentsManager.SetEnvironment(pasture);
		Engine.Run(300);
		AnswerPopup();
	}

	// The adventure's steps in their order, as a save names them.
	static readonly string[] kAdventure =
	{
		"AdventureChestStart", "AdventureHouseWrong1", "AdventureHouseWrong2", "AdventureHouseCorrect", "AdventureBookPurchaseSuccess",
		"AdventureBookIntroduction", "AdventureFindPirates", "AdventurePiratesHat", "AdventurePiratesMap", "AdventurePiratesParrot",
		"AdventureFeedParrot", "AdventureTreasureHuntParrotStart", "AdventureTreasureHuntParrot", "AdventureTreasureHuntParrotFound", "AdventureTreasureHuntParrotSuccess",
		"AdventureFindScarecrow", "AdventurePaintScarecrow", "AdventureTreasureHuntScarecrowStart", "AdventureTreasureHuntScarecrow", "AdventureTreasureHuntScarecrowFound",
		"AdventureTreasureHuntScarecrowSuccess", "AdventureFindTrain", "AdventureFindSanta", "AdventureShearSheep", "AdventureShearSheepFinish", "AdventureFindTribe",
		"AdventureGhostHunt", "AdventureStake", "AdventureTreasureHuntStakeStart", "AdventureTreasureHuntStake", "AdventureFindWaterfall", "AdventureFountain", "AdventureEnd"
	};

	// A game saved in the given pasture when the adventure had come to the given step: the steps before it are done and
	// the book is owned, with the pictures and map pieces found so far; the player reached the level before the one given
	// and earns that one now, and has earned what the step's shop items are paid with.
	void AdventureSavedAt(Environments pasture, string step, int pictures, int mapPieces, int level, Resource pay)
	{
		Start(true);
		if (pasture != Environments.kFarm)
		{
			GoTo(pasture);
		}
		EarnLevel(level);
		GlobalGameObjects.ResourceManager.AddResource(pay, 40, false);
		TutorialSystem.GetInstance().savedTutorials += string.Concat(kAdventure.TakeWhile(done => done != step).Select(done => done + "=3,0;")) + "?" + step + ";";
		GlobalGameObjects.AdventureDisplay.ShowBook();
		GlobalGameObjects.AdventureDisplay.adventurePicturesFound = pictures;
		GlobalGameObjects.AdventureDisplay.mapPiecesFound = mapPieces;
	}

	// The player has reached the level before the one given and earns that one now.
	static void EarnLevel(int level)
	{
		PlayerStats stats = GlobalGameObjects.PlayerStats;
		stats.Level = level - 1;
		stats.Experience += stats.GetExperienceLeftForLevelUp();
		Assert.Equal(level, stats.Level);
	}

	// A prop bought in the shop (its tab) and placed on the pasture, the player looking at the spot a while before Accept;
	// then the shop is closed.
	static GameObject Place(ItemEnum item, ObjectPool.ObjectType type)
	{
		ShopTests.Drag(GlobalGameObjects.ShopItemHolder.GetItem(item).category, item, () => new Vector2(Screen.width * 0.6f, Screen.height * 0.3f), after: 200);
		ShopTests.Tap(ShopTests.UI.WorldToScreenPoint(GameObject.Find("Button_Accept").transform.position));
		CloseShop();
		return ObjectPool.GetInstance().GetObjectsInPasture(type)[0];
	}

	// The player closes the shop, which covers the book, with a tap on its chest.
	static void CloseShop()
	{
		ReadUntil(() => PopupQueue.GetCurrentPopup() == null && !GlobalGameObjects.ShopHud.IsShopMovedOutOfScreen());
		if (GlobalGameObjects.ShopHud.IsShopOnScreen())
		{
			Tap(GlobalGameObjects.ShopHud.GetChest());
		}
		Assert.False(GlobalGameObjects.ShopHud.IsShopOnScreen());
	}

	static TutorialSystem Tutorials
	{
		get { return TutorialSystem.GetInstance(); }
	}

	static ChallengeController Controller
	{
		get { return GlobalGameObjects.ChallengeController; }
	}

	static GameObject Book
	{
		get { return GlobalGameObjects.AdventureDisplay.GetBook(); }
	}

	// The farm's part: from a save where the parrot's map piece is found, the book sends the player to the scarecrow. One
	// is bought in the shop and placed; tapped and painted with the shop's colour, it starts its treasure hunt, carried after
	// its compass. Its map piece found, the book tells of the winter's train, which waits for level 12.
	[Fact]
	public void AdventureOnTheFarmPaintsTheScarecrowAndFindsItsMapPiece()
	{
		AdventureSavedAt(Environments.kFarm, "AdventureFindScarecrow", 4, 2, 11, Resource.Wool);
		ReadUntil(() => Tutorials.IsTutorialTarget(Book) && PopupQueue.GetCurrentPopup() == null);
		Tap(Book);
		ReadUntil(() => Controller.currentAdventure is ChallengeAdventureFindScarecrow && PopupQueue.GetCurrentPopup() == null);
		GameObject scarecrow = Place(ItemEnum.ItemScareCrow, ObjectPool.ObjectType.kPropScarecrow);
		ReadUntil(() => Tutorials.IsTutorialTarget(scarecrow) && PopupQueue.GetCurrentPopup() == null);
		Tap(scarecrow);
		Assert.True(Tutorials.IsTutorialFinished<AdventureFindScarecrow>());
		ReadUntil(() => Controller.currentAdventure is ChallengeAdventurePaintScarecrow && PopupQueue.GetCurrentPopup() == null);
		ShopTests.Drag(ShopItem.ShopItemCategory.kSheepColor, ItemEnum.ItemColorTurquois, () => Camera.main.WorldToScreenPoint(scarecrow.GetComponent<Collider>().bounds.center));
		Assert.True(Tutorials.IsTutorialFinished<AdventurePaintScarecrow>());
		CloseShop();

		ReadUntil(() => Tutorials.IsTutorialTarget(scarecrow) && PopupQueue.GetCurrentPopup() == null);
		Tap(scarecrow);
		ReadUntil(() => Tutorials.IsTutorialActive<AdventureTreasureHuntScarecrow>() && PopupQueue.GetCurrentPopup() == null);
		Hunt(typeof(AdventureTreasureHuntScarecrow), scarecrow);
		ReadUntil(() => Tutorials.IsTutorialFinished<AdventureTreasureHuntScarecrowStart>());
		Assert.Equal(3, GlobalGameObjects.AdventureDisplay.mapPiecesFound);
		ReadUntil(() => Tutorials.IsTutorialTarget(Book) && PopupQueue.GetCurrentPopup() == null);
		Assert.Equal(5, GlobalGameObjects.AdventureDisplay.adventurePicturesFound);
		Tap(Book);
		ReadUntil(() => Tutorials.IsTutorialFinished<AdventureTreasureHuntScarecrowSuccess>());
		Assert.True(Controller.currentAdventure is ChallengeAdventureLevelUp);
	}

	// The winter's part: from a save where the scarecrow's map piece is found, the book sends the player to the train, which
	// stops when tapped. Then Santa is asked for: a singing Santa is bought in the shop and placed, and tapped, and a sheep
	// shorn with the shop's scissors entertains him: his map piece flies to the book, which tells of the tribe.
	[Fact]
	public void AdventureInTheWinterFindsTheTrainAndGetsSantasMapPieceForAShornSheep()
	{
		AdventureSavedAt(Environments.kWinter, "AdventureFindTrain", 5, 3, 13, Resource.Wool);
		ReadUntil(() => Tutorials.IsTutorialTarget(Book) && PopupQueue.GetCurrentPopup() == null);
		Tap(Book);
		ReadUntil(() => Tutorials.IsTutorialActive<AdventureFindSanta>() && PopupQueue.GetCurrentPopup() == null);
		GameObject train = Tutorials.GetTutorialObject("Winter_Train").gameObject;
		Assert.True(Tutorials.IsTutorialTarget(train));
		Tap(train);
		Assert.Equal(0f, train.GetComponent<Animator>().speed);
		Assert.False(train.transform.Find("smoke_transform").gameObject.activeSelf);
		Assert.True(Tutorials.IsTutorialFinished<AdventureFindTrain>());
		ReadUntil(() => Controller.currentAdventure is ChallengeAdventureFindSanta && PopupQueue.GetCurrentPopup() == null);
		Assert.Equal(1f, train.GetComponent<Animator>().speed);
		Assert.Equal(6, GlobalGameObjects.AdventureDisplay.adventurePicturesFound);

		GameObject santa = Place(ItemEnum.ItemSingingSanta, ObjectPool.ObjectType.kPropSingingSanta);
		ReadUntil(() => Tutorials.IsTutorialTarget(santa));
		Tap(santa);
		ReadUntil(() => Controller.currentAdventure is ChallengeAdventureMapSanta && PopupQueue.GetCurrentPopup() == null);
		Assert.True(Tutorials.IsTutorialFinished<AdventureFindSanta>());
		// The scissors that the wool tutorial handed out.
		GlobalGameObjects.ShopItemHolder.GetItem(ItemEnum.ItemScissors).Unlock(false);
		ShopTests.Drag(ShopItem.ShopItemCategory.kSheepItem, ItemEnum.ItemScissors, ShopTests.On(Flock().Find(sheep => !sheep.IsBaby())));
		Assert.True(Tutorials.IsTutorialFinished<AdventureShearSheep>());
		ReadUntil(() => Tutorials.IsTutorialFinished<AdventureShearSheepFinish>());
		Assert.Equal(4, GlobalGameObjects.AdventureDisplay.mapPiecesFound);
		Assert.Equal(7, GlobalGameObjects.AdventureDisplay.adventurePicturesFound);
		Assert.True(Controller.currentAdventure is ChallengeAdventureLevelUp);
	}

	// The wild west's part: from a save where Santa's map piece is found, at night, the book sends the player to the
	// tribe; tapped, it tells of the ghost, and the photo button turns to its ghost mode. A photo with the ghost in sight
	// finds it; tapped, the ghost asks for a stake, which is bought in the shop and placed. Tapped again, the ghost goes
	// up in its beam, and the stake, carried after its compass, finds the last map piece: the book tells of the waterfall.
	[Fact]
	public void AdventureInTheWildWestPhotographsTheGhostAndFindsTheMapPieceWithItsStake()
	{
		AdventureSavedAt(Environments.kWildWest, "AdventureFindTribe", 7, 4, 18, Resource.Wool);
		GlobalGameObjects.DayController.timeValue = 0.9f;
		ReadUntil(() => Tutorials.IsTutorialTarget(Book) && PopupQueue.GetCurrentPopup() == null);
		Tap(Book);
		GameObject tribe = Tutorials.GetTutorialObject("Adventure_Tribe").gameObject;
		ReadUntil(() => Tutorials.IsTutorialTarget(tribe) && PopupQueue.GetCurrentPopup() == null);
		Tap(tribe);
		Assert.True(Tutorials.IsTutorialFinished<AdventureFindTribe>());
		ReadUntil(() => Controller.currentAdventure is ChallengeAdventureFindGhost && PopupQueue.GetCurrentPopup() == null);
		TapOnScreen(GlobalGameObjects.ScreenshotDisplay.GetButton(), GlobalGameObjects.UICamera);
		Assert.True(Tutorials.IsTutorialFinished<AdventureGhostHunt>());

		GameObject ghost = Tutorials.GetTutorialObject("Ghost").gameObject;
		ReadUntil(() => Tutorials.IsTutorialTarget(ghost));
		Tap(ghost);
		ReadUntil(() => Controller.currentAdventure is ChallengeAdventureBuildStake && PopupQueue.GetCurrentPopup() == null);
		GameObject stake = Place(ItemEnum.ItemStake, ObjectPool.ObjectType.kPropStake);
		Assert.True(Tutorials.IsTutorialFinished<AdventureStake>());
		ReadUntil(() => Tutorials.IsTutorialTarget(ghost));
		Tap(ghost);
		ReadUntil(() => Tutorials.IsTutorialActive<AdventureTreasureHuntStake>() && PopupQueue.GetCurrentPopup() == null);
		Assert.NotEmpty(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropResurrection));
		Hunt(typeof(AdventureTreasureHuntStake), stake);
		ReadUntil(() => Tutorials.IsTutorialFinished<AdventureTreasureHuntStakeStart>());
		Assert.Equal(5, GlobalGameObjects.AdventureDisplay.mapPiecesFound);
		ReadUntil(() => Controller.currentAdventure is ChallengeAdventureFindWaterfall && PopupQueue.GetCurrentPopup() == null);
		Assert.Equal(8, GlobalGameObjects.AdventureDisplay.adventurePicturesFound);
	}

	// The farm's end: from a save where the last map piece is found, the book tells of the waterfall at the farm's edge.
	// Tapped, the waterfall hides the fountain of youth, which is bought in the shop and placed there; the book closes the
	// adventure.
	[Fact]
	public void AdventureEndsWithTheFountainOfYouthBuiltAtTheFarmsWaterfall()
	{
		AdventureSavedAt(Environments.kFarm, "AdventureFindWaterfall", 7, 5, 18, Resource.Wood);
		ReadUntil(() => Controller.currentAdventure is ChallengeAdventureFindWaterfall && PopupQueue.GetCurrentPopup() == null);
		Assert.Equal(8, GlobalGameObjects.AdventureDisplay.adventurePicturesFound);
		GameObject waterfall = Tutorials.GetTutorialObject("Waterfall").gameObject;
		ReadUntil(() => Tutorials.IsTutorialTarget(waterfall));
		Tap(waterfall);
		Assert.True(Tutorials.IsTutorialFinished<AdventureFindWaterfall>());
		ReadUntil(() => Controller.currentAdventure is ChallengeAdventureBuildFountain && PopupQueue.GetCurrentPopup() == null);
		Place(ItemEnum.ItemFountainOfYouth, ObjectPool.ObjectType.kPropFountainOfYouth);
		Assert.True(Tutorials.IsTutorialFinished<AdventureFountain>());
		Assert.Equal(9, GlobalGameObjects.AdventureDisplay.adventurePicturesFound);
		ReadUntil(() => Tutorials.IsTutorialTarget(Book) && PopupQueue.GetCurrentPopup() == null);
		Tap(Book);
		ReadUntil(() => Tutorials.IsTutorialFinished<AdventureEnd>());
	}

	// A finger drags from one screen point to another without waiting, and lifts.
	static void Drag(Vector2 from, Vector2 to)
	{
		Input.BeginTouch(0, from);
		Engine.Step();
		for (int i = 1; i <= 10; i++)
		{
			Input.MoveTouch(0, Vector2.Lerp(from, to, i / 10f));
			Engine.Step();
		}
		Input.EndTouch(0);
		Engine.Run(5);
	}

	// A point of the object on screen where no sheep of the flock stands in front of it or behind, where a finger takes it;
	// where sheep cover it all, the player waits for them to walk on.
	static Vector2 Uncovered(GameObject target, Camera camera)
	{
		for (int wait = 0; ; wait++)
		{
			Bounds bounds = target.GetComponentInChildren<Collider>().bounds;
			// The middle first, then a grid over the object.
			Vector3[] points = new Vector3[26];
			points[0] = bounds.center;
			for (int i = 1; i < points.Length; i++)
			{
				points[i] = bounds.center + new Vector3(bounds.extents.x * ((i - 1) % 5 - 2) * 0.4f, bounds.extents.y * ((i - 1) / 5 - 2) * 0.4f, 0f);
			}
			int free = Array.FindIndex(points, point => !Array.Exists(Physics.RaycastAll(camera.ScreenPointToRay(camera.WorldToScreenPoint(point))),
				hit => hit.collider.GetComponentInParent<FlockSheep>() != null));
			if (free >= 0 || wait == 30)
			{
				return camera.WorldToScreenPoint(points[Math.Max(free, 0)]);
			}
			Engine.Run(10);
		}
	}

	static void TapOnScreen(GameObject target, Camera camera)
	{
		TapOnScreen(target.transform.position, camera);
	}

	static void TapOnScreen(Vector3 target, Camera camera)
	{
		Engine.Run(15);
		ShopTests.Tap(camera.WorldToScreenPoint(target), 15);
	}

	[Fact]
	public void TutorialStatesAreSavedAndLoaded()
	{
		Start(false);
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
		Start(true);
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
