using System;
using System.Collections.Generic;
using System.Linq;
using galrerel;
using InControl;
using UnityEngine;
using Xunit;

// The jobs of the shop and the HUD in the started game: each item class bought in the shop and used on a sheep
// or placed, the highlight while an item is dragged, the pad's cursor, the debug windows and their cheats, the full
// storage's popup, the gift tile and the gift icon.
public class ShopTests : IDisposable
{
	// A player who has been through the introduction, once the message of what entering the pasture unlocked has gone.
	public ShopTests()
	{
		GameStart.Fresh();
		GameStart.Start(1);
		TutorialSystem.GetInstance().savedTutorials = string.Concat(typeof(Tutorial).Assembly.GetTypes()
			.Where(t => t.IsSubclassOf(typeof(Tutorial)) && !t.IsAbstract).Select(t => t.Name + "=" + (int)Tutorial.TutorialState.kStateDone + ",0;"));
		Assert.True(Program.Play(30));
		GameStart.WatchErrors();
		Engine.Run(100);
	}

	// Every test also fails when the game logged an error or an exception on the way.
	public void Dispose()
	{
		GameStart.End();
	}

	#region The player

	internal static Camera UI
	{
		get { return GlobalGameObjects.UICamera; }
	}

	internal static void Tap(Vector2 at, int frames = 30)
	{
		Input.BeginTouch(0, at);
		Engine.Run(2);
		Input.EndTouch(0);
		Engine.Run(frames);
	}

	static void PressBack()
	{
		Input.SetKey(KeyCode.Escape, true);
		Engine.Run(1);
		Input.SetKey(KeyCode.Escape, false);
		Engine.Run(30);
	}

	// Plays on a while the game speaks up (level-ups, new worlds), answering each popup with the back key.
	internal static void AnswerPopups()
	{
		for (int i = 0; i < 20; i++)
		{
			Engine.Run(30);
			if (PopupQueue.GetCurrentPopup() != null)
			{
				PressBack();
			}
		}
		Assert.Null(PopupQueue.GetCurrentPopup());
	}

	// What a player earns in a long game: every level, the shop and the items that the introduction hands out, and plenty
	// of each resource.
	static void PlayALongGame()
	{
		GlobalGameObjects.ShopHud.EnableShop();
		GlobalGameObjects.PlayerStats.Experience += 100000;
		foreach (ItemEnum item in new[] { ItemEnum.ItemBuySheep, ItemEnum.ItemHotWaterBottle, ItemEnum.ItemScissors, ItemEnum.ItemFlowerSeedling })
		{
			GlobalGameObjects.ShopItemHolder.GetItem(item).Unlock(false);
		}
		foreach (Resource resource in new[] { Resource.Wool, Resource.Wood, Resource.Petal, Resource.Gem })
		{
			GlobalGameObjects.ResourceManager.AddResource(resource, 500, false);
		}
		AnswerPopups();
	}

	static int Amount(Resource resource)
	{
		return GlobalGameObjects.ResourceManager.ResourceAmounts[resource];
	}

	// Opens the shop with a tap on the chest if it is closed and taps the item's tab (a sub-tab, such as the hats', is a tile
	// in its parent's tab).
	static void OpenTab(ShopItem.ShopItemCategory tab)
	{
		ShopHud shop = GlobalGameObjects.ShopHud;
		ShopItem.ShopItemCategory parent = ShopItemCategoryRelations.GetParentCategoryFor(tab);
		if (parent != ShopItem.ShopItemCategory.kNone)
		{
			OpenTab(parent);
			Tap(UI.WorldToScreenPoint(shop.GetCurrentItemSelectionInputHandler().GetComponentsInChildren<SubCategoryShopItem>().First(tile => tile.category == tab).transform.position));
		}
		else
		{
			if (!shop.IsShopOnScreen())
			{
				Tap(UI.WorldToScreenPoint(shop.GetChest().GetComponentInChildren<BoxCollider>().transform.position), 40);
			}
			Tap(UI.WorldToScreenPoint(shop.GetCategoryInputHandler().GetCategoryTabForCategory(tab).transform.position));
		}
		Assert.Equal(tab, shop.GetCurrentlyShownCategory());
	}

	// The item's tile in the open tab, the list dragged up or down by a finger until the tile is in the middle of the screen.
	static Vector2 Tile(ItemEnum identifier)
	{
		ItemSelectionInputHandler items = GlobalGameObjects.ShopHud.GetCurrentItemSelectionInputHandler();
		Transform tile = items.GetShopHudItemForShopItem(GlobalGameObjects.ShopItemHolder.GetItem(identifier)).transform;
		for (int i = 0; i < 60 && Mathf.Abs(UI.WorldToScreenPoint(tile.position).y - Screen.height * 0.5f) > Screen.height * 0.1f; i++)
		{
			float step = Mathf.Clamp(Screen.height * 0.5f - UI.WorldToScreenPoint(tile.position).y, -300f, 300f) / 20f;
			Vector3 finger = UI.WorldToScreenPoint(items.GetComponent<Collider>().bounds.center);
			Input.BeginTouch(0, finger);
			for (int j = 0; j < 20; j++)
			{
				Engine.Step();
				finger.y += step;
				Input.MoveTouch(0, finger);
			}
			Engine.Step();
			Input.EndTouch(0);
			// The list glides on a little after the finger.
			Engine.Run(60);
		}
		return UI.WorldToScreenPoint(tile.position);
	}

	// A finger takes the item out of its tab and lets it go over the target's point (a sheep that may walk on meanwhile).
	internal static void Drag(ShopItem.ShopItemCategory tab, ItemEnum item, Func<Vector2> target, Action whileOver = null, int after = 30, Action atTile = null)
	{
		OpenTab(tab);
		Vector2 from = Tile(item);
		if (atTile != null)
		{
			atTile();
		}
		Input.BeginTouch(0, from);
		Engine.Step();
		for (int i = 1; i <= 20; i++)
		{
			Input.MoveTouch(0, Vector2.Lerp(from, target(), i / 20f));
			Engine.Step();
		}
		if (whileOver != null)
		{
			whileOver();
		}
		Input.EndTouch(0);
		Engine.Run(after);
	}

	internal static Func<Vector2> On(FlockSheep sheep)
	{
		return () => Camera.main.WorldToScreenPoint(sheep.transform.position + Vector3.up * 0.5f);
	}

	// An adult or the lamb (of those that the condition takes), the one that stands farthest from the others (where a
	// finger drops an item on it alone).
	static FlockSheep Sheep(bool baby, Func<FlockSheep, bool> which = null)
	{
		List<FlockSheep> flock = GlobalGameObjects.FlockManager.mSheeps;
		return flock.Where(sheep => sheep.IsBaby() == baby && (which == null || which(sheep)))
			.OrderByDescending(sheep => flock.Where(other => other != sheep).Min(other => Vector3.Distance(other.transform.position, sheep.transform.position))).First();
	}

	#endregion

	// Each sheep item is paid and acts on the sheep it is dropped on: the drinks and the bottle, the perfume, the
	// injection and the fruit lift their need, the goblet (paid in gems) the flock's needs, the scissors shear, the
	// wool tonic grows the fleece, the happy star pill brings a star and the puberty pill makes the lamb an adult.
	[Fact]
	public void SheepItemsBoughtInTheShopActOnTheSheepTheyAreDroppedOn()
	{
		PlayALongGame();
		foreach (var use in new (ItemEnum item, Func<FlockSheep, float> need, float rise)[]
		{
			(ItemEnum.ItemCoffee, sheep => sheep.energy.value, 15f), (ItemEnum.ItemMilkBottle, sheep => sheep.water.value, 15f),
			(ItemEnum.ItemPerfume, sheep => sheep.love.value, 15f), (ItemEnum.ItemApple, sheep => sheep.food.value, 15f),
			// Warmth is full at 25; health is full already, so the injection's cure shows against poison.
			(ItemEnum.ItemHotWaterBottle, sheep => sheep.heat.value - 25f, 0f), (ItemEnum.ItemInjection, sheep => sheep.poison.value, 15f)
		})
		{
			ShopItem item = GlobalGameObjects.ShopItemHolder.GetItem(use.item);
			List<FlockSheep> flock = GlobalGameObjects.FlockManager.mSheeps;
			Dictionary<FlockSheep, float> before = null;
			int wool = Amount(Resource.Wool);
			// The needs as they are when the finger takes the item (they fall while the player looks for it).
			Drag(ShopItem.ShopItemCategory.kSheepItem, use.item, On(Sheep(false)), atTile: () => before = flock.ToDictionary(sheep => sheep, sheep => Math.Min(use.need(sheep), 0f)));
			Assert.Equal(wool - item.itemPrice[0].amount, Amount(Resource.Wool));
			Assert.True(flock.Any(sheep => !sheep.IsBaby() && use.need(sheep) >= before[sheep] + use.rise), use.item + ": " + string.Join(",", flock.Select(sheep => before[sheep] + "->" + use.need(sheep))));
		}

		int gems = Amount(Resource.Gem);
		int price = GlobalGameObjects.ShopItemHolder.GetItem(ItemEnum.ItemGoblet).itemPrice[0].amount;
		Drag(ShopItem.ShopItemCategory.kSheepItem, ItemEnum.ItemGoblet, On(Sheep(false)));
		Assert.Equal(gems - price, Amount(Resource.Gem));
		Assert.All(GlobalGameObjects.FlockManager.mSheeps, sheep => Assert.True(sheep.water.value >= sheep.water.defaultValue - 1f && sheep.mood > 9f, sheep.water.value + " " + sheep.water.defaultValue + " " + sheep.mood));

		// The scissors shear the fleece off; once the sheep has grown back what its wool allows, the wool tonic grows it one
		// size more.
		Drag(ShopItem.ShopItemCategory.kSheepItem, ItemEnum.ItemScissors, On(Sheep(false)), after: 2);
		// A sleeping sheep wakes up before it is shorn.
		FlockSheep shorn = null;
		for (int i = 0; i < 150 && (shorn = GlobalGameObjects.FlockManager.mSheeps.Find(sheep => sheep.GetWoolSize() == WoolSizeController.WoolSize.kSizeNaked)) == null; i++)
		{
			Engine.Step();
		}
		Assert.NotNull(shorn);
		WoolSizeController woolSize = shorn.GetComponent<WoolSizeController>();
		Engine.Run(150);
		WoolSizeController.WoolSize size = woolSize.GetWoolSize();
		Drag(ShopItem.ShopItemCategory.kSheepItem, ItemEnum.ItemNormelia, On(shorn));
		Engine.Run(60);
		Assert.True(woolSize.GetWoolSize() > size);
		List<GameObject> stars = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kDefaultResourceStarFlying);
		int starCount = stars.Count;
		Drag(ShopItem.ShopItemCategory.kCheat, ItemEnum.ItemAddHappyStar, On(Sheep(false)));
		Engine.Run(60);
		Assert.True(stars.Count > starCount);

		FlockSheep lamb = Sheep(true);
		Drag(ShopItem.ShopItemCategory.kCheat, ItemEnum.ItemPuberty, On(lamb));
		Engine.Run(30);
		Assert.DoesNotContain(GlobalGameObjects.FlockManager.mSheeps, sheep => sheep.IsBaby());
		// On an adult the puberty pill does nothing, and so it costs nothing.
		int woolLeft = Amount(Resource.Wool);
		Drag(ShopItem.ShopItemCategory.kCheat, ItemEnum.ItemPuberty, On(Sheep(false)));
		Assert.Equal(woolLeft, Amount(Resource.Wool));
	}

	// The hats' and the colours' tabs list what the levels unlocked: a hat dropped on a sheep is paid and worn, a colour
	// paints its wool, and both are still on the sheep after a restart.
	[Fact]
	public void HatAndColourBoughtInTheShopAreWornAndKeptAfterARestart()
	{
		PlayALongGame();
		FlockSheep sheep = Sheep(false);
		int wool = Amount(Resource.Wool);
		Drag(ShopItem.ShopItemCategory.kSheepHat, ItemEnum.ItemHatSombrero, On(sheep));
		Drag(ShopItem.ShopItemCategory.kSheepColor, ItemEnum.ItemColorPink, On(sheep));
		Assert.Equal(wool - 30, Amount(Resource.Wool));
		BaseAnimationController looks = sheep.GetComponent<BaseAnimationController>();
		Assert.Equal(HatSpriteProvider.Hat.kHatSombrero, looks.GetHatSprite());
		Assert.Equal(SheepColor.kPink, looks.GetWoolColorType());

		string name = sheep.Name;
		Engine.SendApplicationQuit();
		GameStart.Restart();
		GameStart.Start(1);
		looks = GlobalGameObjects.FlockManager.mSheeps.Find(other => other.Name == name).GetComponent<BaseAnimationController>();
		Assert.Equal(HatSpriteProvider.Hat.kHatSombrero, looks.GetHatSprite());
		Assert.Equal(SheepColor.kPink, looks.GetWoolColorType());
	}

	// A colour dropped on the scarecrow paints it: the scarecrow fades to the colour. (Its painting adventure, which the
	// scarecrow's colour reports to, is played in the adventure's own test.)
	[Fact]
	public void ColourDroppedOnTheScarecrowPaintsIt()
	{
		PlayALongGame();
		GameObject scarecrow = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropScarecrow, position: new Vector3(4f, GlobalGameObjects.WorldGenerator.GetGroundHeight(4f, 4f), 4f));
		Drag(ShopItem.ShopItemCategory.kSheepColor, ItemEnum.ItemColorPink, () => Camera.main.WorldToScreenPoint(scarecrow.transform.position + Vector3.up * 0.5f), after: 90);
		Assert.Equal(SheepColor.kPink, scarecrow.GetComponent<ColorTarget>().targetColor);
		Assert.Equal(CustomColor.GetColor(SheepColor.kPink), scarecrow.GetComponentInChildren<SpriteRenderer>().color);
	}

	// In the pirates' pasture the pirate hat on a male white sheep gives its achievement; without the wool (and the gems)
	// of its price the hat is refused.
	[Fact]
	public void PirateHatOnAMaleWhiteSheepInThePiratesPastureGivesItsAchievement()
	{
		PlayALongGame();
		// The pirates' pasture, open at the player's level, is bought and gone to.
		EnvironmentData pirates = GlobalGameObjects.EnvironmentsManager.GetEnvironmentData(Environments.kPirate);
		pirates.Buy();
		Assert.Equal(EnvironmentData.State.kStateAvailable, pirates.GetState());
		GlobalGameObjects.EnvironmentsManager.SetEnvironment(Environments.kPirate);
		Engine.Run(300);
		AnswerPopups();
		// The player carries the ram out from under the shop's side.
		FlockSheep sheep = Sheep(false, other => other.gender == FlockSheep.SheepGender.Male);
		Vector2 grab = On(sheep)();
		Input.BeginTouch(0, grab);
		for (int i = 1; i <= 20; i++)
		{
			Engine.Step();
			Input.MoveTouch(0, Vector2.Lerp(grab, new Vector2(Screen.width * 0.6f, Screen.height * 0.3f), i / 20f));
		}
		Engine.Step();
		Input.EndTouch(0);
		Engine.Run(90);
		BaseAnimationController looks = sheep.GetComponent<BaseAnimationController>();
		Assert.Equal(SheepColor.kWhite, looks.GetWoolColorType());

		ResourceManager resources = GlobalGameObjects.ResourceManager;
		resources.UseResource(Resource.Wool, Amount(Resource.Wool) - 10);
		resources.UseResource(Resource.Gem, Amount(Resource.Gem));
		Drag(ShopItem.ShopItemCategory.kSheepHat, ItemEnum.ItemHatPirate, On(sheep));
		Assert.IsType<PopupMissingResources>(PopupQueue.GetCurrentPopup());
		PressBack();
		Assert.Equal(10, Amount(Resource.Wool));
		Assert.Equal(HatSpriteProvider.Hat.kHatNone, looks.GetHatSprite());

		resources.AddResource(Resource.Wool, 20, false);
		Drag(ShopItem.ShopItemCategory.kSheepHat, ItemEnum.ItemHatPirate, On(sheep));
		Assert.Equal(HatSpriteProvider.Hat.kHatPirate, looks.GetHatSprite());
		Assert.True(GlobalGameObjects.AchievementManager.savedAchievements.Find(achievement => achievement.identifier == Achievements.CAPTAIN_BLACKBAA).IsDone());
	}

	// The placed items are paid once they are accepted where the finger left them: the shop's sheep joins the flock, the
	// flower seedlings' bag sows flowers around it and the trampoline stands on the pasture.
	[Fact]
	public void PlacedItemsBoughtInTheShopJoinThePasture()
	{
		PlayALongGame();
		// The trampoline comes with the pasture's first widening.
		GlobalGameObjects.ShopItemHolder.GetItem(ItemEnum.ItemTrampoline).Unlock(false);
		ObjectPool pool = ObjectPool.GetInstance();
		foreach (var place in new (ShopItem.ShopItemCategory tab, ItemEnum item, Func<int> count)[]
		{
			(ShopItem.ShopItemCategory.kSheepItem, ItemEnum.ItemBuySheep, () => GlobalGameObjects.FlockManager.GetSheepCount()),
			(ShopItem.ShopItemCategory.kPlant, ItemEnum.ItemFlowerSeedling, () => pool.GetObjectsInPasture(ObjectPool.ObjectType.kConsumableFlowerSeedling).Count),
			(ShopItem.ShopItemCategory.kBuilding, ItemEnum.ItemTrampoline, () => pool.GetObjectsInPasture(ObjectPool.ObjectType.kPropTrampoline).Count)
		})
		{
			ShopItem.CurrencyPrices price = GlobalGameObjects.ShopItemHolder.GetItem(place.item).itemPrice[0];
			int paid = Amount(price.resource), count = place.count(), amount = price.amount;
			Drag(place.tab, place.item, () => new Vector2(Screen.width * 0.6f, Screen.height * 0.3f), () => amount = price.amount);
			Engine.Run(15);
			Tap(UI.WorldToScreenPoint(GameObject.Find("Button_Accept").transform.position));
			Assert.Equal(paid - amount, Amount(price.resource));
			Assert.True(place.count() > count, place.item + ": " + count + "->" + place.count());
		}
	}

	// While an item is dragged over a sheep, the four corners of the highlight frame the sheep that it would go to.
	[Fact]
	public void DraggedItemIsFramedByTheHighlightOverTheSheep()
	{
		PlayALongGame();
		ItemSelectionInputHandler items = null;
		InputHandler framed = null;
		Vector3[] corners = null;
		Drag(ShopItem.ShopItemCategory.kSheepItem, ItemEnum.ItemInjection, On(Sheep(false)), () =>
		{
			items = GlobalGameObjects.ShopHud.GetCurrentItemSelectionInputHandler();
			framed = GlobalGameObjects.ObjectHighlightHandler.GetHighlightedObject(items);
			Transform cursor = UI.GetComponentsInChildren<Transform>().First(part => part.name.StartsWith("HighlightingCursor_") && part.gameObject.activeInHierarchy);
			corners = cursor.GetComponentsInChildren<SpriteRenderer>().Select(corner => UI.WorldToScreenPoint(corner.transform.position)).ToArray();
		});
		Assert.NotNull(framed.GetComponent<FlockSheep>());
		Assert.Equal(4, corners.Length);
		Vector3 center = Camera.main.WorldToScreenPoint(framed.transform.position + framed.averageColliderCenter);
		Assert.InRange(center.x, corners.Min(corner => corner.x), corners.Max(corner => corner.x));
		Assert.InRange(center.y, corners.Min(corner => corner.y), corners.Max(corner => corner.y));
	}

	#region The pad

	static void Press(InputDevice pad, InputControlType control, int frames = 2, float value = 1f)
	{
		pad.UpdateWithValue(control, value);
		Engine.Run(frames);
		pad.UpdateWithValue(control, 0f);
		Engine.Run(2);
	}

	// A pad attached to the game moves the cursor with its stick; its D-pad steers the cursor to a sheep, which the highlight
	// then frames.
	[Fact]
	public void PadMovesTheCursorAndItsDPadBringsTheHighlightOntoASheep()
	{
		InputDevice pad = new InputDevice("Pad");
		InputManager.AttachDevice(pad);
		Engine.Run(10);
		CursorInputHandler cursor = GamePadController.GetGamePad(0).GetCursorInputHandler();
		Vector2 start = cursor.GetScreenPosition();
		Press(pad, InputControlType.LeftStickX, 10);
		Assert.True(cursor.GetScreenPosition().x > start.x + 100f);

		FlockSheep sheep = Sheep(false);
		for (int i = 0; i < 150 && GlobalGameObjects.ObjectHighlightHandler.GetHighlightedObject(cursor) == null; i++)
		{
			Vector2 toSheep = (Vector2)Camera.main.WorldToScreenPoint(sheep.transform.position) - cursor.GetScreenPosition();
			pad.UpdateWithValue(InputControlType.DPadRight, toSheep.x > 20f ? 1f : 0f);
			pad.UpdateWithValue(InputControlType.DPadLeft, toSheep.x < -20f ? 1f : 0f);
			pad.UpdateWithValue(InputControlType.DPadUp, toSheep.y > 20f ? 1f : 0f);
			pad.UpdateWithValue(InputControlType.DPadDown, toSheep.y < -20f ? 1f : 0f);
			Engine.Step();
		}
		InputHandler framed = GlobalGameObjects.ObjectHighlightHandler.GetHighlightedObject(cursor);
		Assert.NotNull(framed);
		Assert.NotNull(framed.GetComponent<FlockSheep>());
		Assert.Contains(UI.GetComponentsInChildren<Transform>(), part => part.name.StartsWith("HighlightingCursor_") && part.gameObject.activeInHierarchy);
	}

	// The pad's cheat key (the right stick pressed) opens the debug windows; the third, the cheats, opens with A, and A on
	// its first cheat spawns a sheep.
	[Fact]
	public void PadOpensTheDebugWindowsAndTheCheatWindowSpawnsASheep()
	{
		InputDevice pad = new InputDevice("Pad");
		InputManager.AttachDevice(pad);
		Engine.Run(10);
		Assert.Equal(6, UnityEngine.Object.FindObjectsOfType<OnScreenWindow>().Length);
		Press(pad, InputControlType.RightStickButton);
		Assert.True(OnScreenWindowManager.instance.showWindowManager);
		Press(pad, InputControlType.LeftStickY, value: -1f);
		Press(pad, InputControlType.LeftStickY, value: -1f);
		Press(pad, InputControlType.Action1);
		Assert.True(UnityEngine.Object.FindObjectOfType<OnScreenCheatWindow>().show);

		int flock = GlobalGameObjects.FlockManager.GetSheepCount();
		Press(pad, InputControlType.Action1);
		Engine.Run(30);
		Assert.Equal(flock + 1, GlobalGameObjects.FlockManager.GetSheepCount());
	}

	#endregion

	// With the wool storage full, a tapped wool drop stays on the pasture and the storage popup opens beside it, holding the
	// storage's upgrade.
	[Fact]
	public void TappedWoolOfAFullStorageOpensTheStoragePopup()
	{
		ResourceManager resources = GlobalGameObjects.ResourceManager;
		resources.AddResource(Resource.Wool, resources.ResourceMax[Resource.Wool] - Amount(Resource.Wool), false);
		ResourceManager.SpawnResources(Resource.Wool, 1, new Vector3(-2f, 0.5f, 0f), 1000f);
		Engine.Run(90);
		ResourceInputHandler wool = UnityEngine.Object.FindObjectOfType<ResourceInputHandler>();
		Tap(Camera.main.WorldToScreenPoint(wool.transform.position));

		PopupStorageIncrease popup = Assert.IsType<PopupStorageIncrease>(PopupQueue.GetCurrentPopup());
		Assert.NotNull(popup.GetComponentInChildren<UpgradeResourceStorageModule>());
		Assert.Equal(resources.ResourceMax[Resource.Wool], Amount(Resource.Wool));
	}

	// The gift tile of the wool's shop asks friends for wool; the gift icon, shown while a friend's wish waits, opens the
	// overview of the requests.
	[Fact]
	public void GiftTileAsksFriendsForWoolAndTheGiftIconOpensTheOverview()
	{
		// The wool's counter shows once the player has some.
		GlobalGameObjects.ResourceManager.AddResource(Resource.Wool, 5, false);
		Engine.Run(30);
		Tap(UI.WorldToScreenPoint(GameObject.Find("ResourceAmountDisplay_Wool").GetComponent<Collider>().bounds.center), 40);
		GiftModule tile = Assert.IsType<PopupResourceShop>(PopupQueue.GetCurrentPopup()).GetComponentInChildren<GiftModule>();
		Tap(UI.WorldToScreenPoint(tile.GetComponent<Collider>().bounds.center), 40);
		Assert.IsType<PopupSocialRequest>(PopupQueue.GetCurrentPopup());
		PressBack();
		Assert.Null(PopupQueue.GetCurrentPopup());

		// A friend wishes for wool; the platform hands the player's requests to the game.
		SocialGamingManager.Instance.SignInLocalPlayer("friend", "Friend");
		SocialGamingManager.Instance.SendRequest(SocialGamingManager.RequestType.WISH, new Request(0, 2, 0, 0).Bytes, new List<string> { "Shepherd" });
		SocialGamingManager.Instance.SignInLocalPlayer("shepherd", "Shepherd");
		SocialGamingManager.Instance.LoadRequests(null);
		Engine.Run(30);
		Assert.True(RequestDisplay.instance.displayRoot.activeSelf);
		Tap(UI.WorldToScreenPoint(RequestDisplay.instance.transform.position), 40);
		Assert.IsType<PopupGoogleGiftOverview>(PopupQueue.GetCurrentPopup());
	}
}
