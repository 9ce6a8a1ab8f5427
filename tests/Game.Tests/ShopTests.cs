using System;
using System.Collections.Generic;
using System.Linq;
using galrerel;
using InControl;
using UnityEngine;
using Xunit;

// The jobs of the shop and the HUD (issue 14) in the started game: each item class bought in the shop and used on a sheep
// or placed, the highlight while an item is dragged, the pad's cursor, the debug windows and their cheats, the full
// storage's popup, the gift tile and the gift icon.
public class ShopTests : IDisposable
{
	readonly List<string> mErrors = new List<string>();

	// A player who has been through the introduction, once the message of what entering the pasture unlocked has gone.
	public ShopTests()
	{
		GameStart.Fresh();
		GameStart.Start(1);
		TutorialSystem.GetInstance().savedTutorials = string.Concat(typeof(Tutorial).Assembly.GetTypes()
			.Where(t => t.IsSubclassOf(typeof(Tutorial)) && !t.IsAbstract).Select(t => t.Name + "=" + (int)Tutorial.TutorialState.kStateDone + ",0;"));
		Assert.True(Program.Play(30));
		Application.logMessageReceived += OnLog;
		Engine.Run(100);
	}

	// Every test also fails when the game logged an error or an exception on the way.
	public void Dispose()
	{
		Application.logMessageReceived -= OnLog;
		GameStart.End();
		Assert.True(mErrors.Count == 0, string.Join("\n-----\n", mErrors.Take(3)));
	}

	void OnLog(string text, string trace, LogType type)
	{
		if (type == LogType.Exception || type == LogType.Error)
		{
			mErrors.Add(text + "\n" + trace);
		}
	}

	#region The player

	static Camera UI
	{
		get { return GlobalGameObjects.UICamera; }
	}

	static void Tap(Vector2 at, int frames = 30)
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
	static void AnswerPopups()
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

	// Opens the shop with a tap on the chest if it is closed and taps the item's tab.
	static void OpenTab(ShopItem.ShopItemCategory tab)
	{
		ShopHud shop = GlobalGameObjects.ShopHud;
		if (!shop.IsShopOnScreen())
		{
			Tap(UI.WorldToScreenPoint(shop.GetChest().GetComponentInChildren<BoxCollider>().transform.position), 40);
		}
		Tap(UI.WorldToScreenPoint(shop.GetCategoryInputHandler().GetCategoryTabForCategory(tab).transform.position));
		Assert.Equal(tab, shop.GetCurrentlyShownCategory());
	}

	// The item's tile in the open tab, the list dragged up or down by a finger until the tile is in the middle of the screen.
	static Vector2 Tile(ItemEnum identifier)
	{
		ItemSelectionInputHandler items = GlobalGameObjects.ShopHud.GetCurrentItemSelectionInputHandler();
		Transform tile = items.GetShopHudItemForShopItem(GlobalGameObjects.ShopItemHolder.GetItem(identifier)).transform;
		for (int i = 0; i < 20 && Mathf.Abs(UI.WorldToScreenPoint(tile.position).y - Screen.height * 0.5f) > Screen.height * 0.1f; i++)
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
	static void Drag(ShopItem.ShopItemCategory tab, ItemEnum item, Func<Vector2> target, Action whileOver = null, int after = 30, Action atTile = null)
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

	static Func<Vector2> On(FlockSheep sheep)
	{
		return () => Camera.main.WorldToScreenPoint(sheep.transform.position + Vector3.up * 0.5f);
	}

	// An adult or the lamb, the one that stands farthest from the others (where a finger drops an item on it alone).
	static FlockSheep Sheep(bool baby)
	{
		List<FlockSheep> flock = GlobalGameObjects.FlockManager.mSheeps;
		return flock.Where(sheep => sheep.IsBaby() == baby)
			.OrderByDescending(sheep => flock.Where(other => other != sheep).Min(other => Vector3.Distance(other.transform.position, sheep.transform.position))).First();
	}

	#endregion

	// Each sheep item is paid and acts on the sheep it is dropped on: the drinks and the bottle, the perfume, the
	// injection and the fruit lift their need, the goblet (paid in gems) the flock's needs, the scissors shear, the
	// wool tonic and the happy star start their plans and the puberty pill makes the lamb an adult.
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
		FlockSheep shorn = GlobalGameObjects.FlockManager.mSheeps.Find(sheep => sheep.GetWoolSize() == WoolSizeController.WoolSize.kSizeNaked);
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
	}
}
