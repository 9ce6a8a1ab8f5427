using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The start: splash, loading, a new game with its default flock, the menu, play, the pasture, the save; then a second start from that save,
// at the level at which the winter comes, leading through its offer to the gem shop, and a third to the menu's worlds.
public class StartTests : IDisposable
{
	public StartTests()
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

	[Fact]
	public void NewGameRunsThePastureWithItsFlockAndTheSaveIsReadBack()
	{
		GameStart.Start(30);
		Assert.False(SaveGameManager.loadedFromSavegame);
		// The new game's world is the farm, active from the start.
		Assert.Equal(EnvironmentData.State.kStateActive, GlobalGameObjects.EnvironmentsManager.GetCurrentEnvironmentData().GetState());
		Assert.Equal(StateHandler.State.Game, GlobalGameObjects.StateHandler.GetState());
		Assert.NotNull(GlobalGameObjects.WorldGenerator);

		// The default flock stands apart on the pasture, on the ground, and walks and plans.
		List<FlockSheep> flock = Flock();
		Assert.Equal(3, flock.Count);
		WorldConstraints pasture = GlobalGameObjects.WorldConstraints;
		foreach (FlockSheep sheep in flock)
		{
			Vector3 at = sheep.transform.position;
			Assert.InRange(at.x, pasture.worldMin.x + 1f, pasture.worldMax.x - 1f);
			Assert.InRange(at.z, pasture.worldMin.y + 1f, pasture.worldMax.y - 1f);
			Assert.True(sheep.GetComponent<SheepMover>().isGrounded, sheep.Name);
			Assert.All(flock, other => Assert.True(other == sheep || Vector3.Distance(other.transform.position, at) > 1f));
		}
		Dictionary<FlockSheep, Vector3> start = new Dictionary<FlockSheep, Vector3>();
		HashSet<Type> plans = new HashSet<Type>();
		foreach (FlockSheep sheep in flock)
		{
			start[sheep] = sheep.transform.position;
		}
		for (int i = 0; i < 600; i++)
		{
			Engine.Step();
			foreach (FlockSheep sheep in flock)
			{
				Plan plan = sheep.GetComponent<PlanController>().GetCurrentPlan();
				if (plan != null)
				{
					plans.Add(plan.GetType());
				}
			}
		}
		Assert.NotEmpty(plans);
		Assert.Contains(flock, sheep => Vector3.Distance(sheep.transform.position, start[sheep]) > 0.5f);
		Dictionary<string, Vector3> saved = new Dictionary<string, Vector3>();
		foreach (FlockSheep sheep in flock)
		{
			saved[sheep.Name] = sheep.transform.position;
		}

		// Quitting saves the game.
		Engine.SendApplicationQuit();
		foreach (string file in new[] { "Manager", "GlobalObjects", "SpecificObjects_kFarm", "Local" })
		{
			Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "cns2_" + file + ".xml")), file);
		}

		// A second start finds the save and brings the same flock back, each sheep where it stood.
		GameStart.Restart();
		GameStart.Start(1);
		Assert.True(SaveGameManager.loadedFromSavegame);
		Assert.Equal(3, Flock().Count);
		Assert.Equal(new HashSet<string>(saved.Keys), new HashSet<string>(Flock().ConvertAll(sheep => sheep.Name)));
		Assert.All(Flock(), sheep => Assert.InRange(Vector3.Distance(sheep.transform.position, saved[sheep.Name]), 0f, 0.5f));
	}

	// The player taps the button (as the host's player does) until the popup of the type has faded in.
	static T TapUntil<T>(string button) where T : Popup
	{
		for (int i = 0; i < 600 && !(PopupQueue.GetCurrentPopup() is T && PopupQueue.GetCurrentPopup().CanProcessInputs()); i++)
		{
			Engine.Run(1);
			if (button != null && Program.Tap(button))
			{
				Engine.Run(Program.kTapWait);
			}
		}
		return Assert.IsType<T>(PopupQueue.GetCurrentPopup());
	}

	[Fact]
	public void SavedGameAtTheWintersLevelOffersTheWinterAFailedPurchaseOfItsGemsIsShownAndTheMenuLeadsToTheWorlds()
	{
		GameStart.WatchErrors();
		// The player reaches level 4 (the winter's) and leaves the game before the level-up is shown.
		GameStart.Start(30);
		PlayerStats stats = GlobalGameObjects.PlayerStats;
		while (stats.Level < 4)
		{
			stats.Experience += 100;
			Engine.Step();
		}
		EnvironmentData winter = GlobalGameObjects.EnvironmentsManager.GetEnvironmentData(Environments.kWinter);
		Assert.Equal(EnvironmentData.State.kStateLocked, winter.GetState());
		Engine.SendApplicationQuit();

		// The next start loads that save, and the menu offers the winter (at half price in December and January).
		GameStart.Restart();
		Program.RegisterScenes();
		UnityEngine.SceneManagement.SceneManager.LoadScene(0);
		PopupUnlockedEnvironment offer = TapUntil<PopupUnlockedEnvironment>(null);
		Assert.Equal(4, GlobalGameObjects.PlayerStats.Level);
		winter = GlobalGameObjects.EnvironmentsManager.GetEnvironmentData(Environments.kWinter);
		Assert.Equal(EnvironmentData.State.kStateBuyable, winter.GetState());
		string[] texts = Array.ConvertAll(offer.transform.root.GetComponentsInChildren<CCText>(), text => text.Text);
		Assert.Contains(winter.GetFinalPrice().ToString(), texts);
		// Every text that the offer and the menu show is English, no key of the text table.
		Assert.DoesNotContain(Array.ConvertAll(UnityEngine.Object.FindObjectsOfType<CCText>(), text => text.Text), text => text.StartsWith("T_"));
		Assert.Equal(EnvironmentsManager.GetHighlightedEnvironment() == Environments.kWinter, Array.IndexOf(texts, "-50%") >= 0);

		// The player answers the offer only once the menu has faded in (about 3 s): the taps still reach what follows.
		Engine.Run(100);

		// Too few happy stars: the missing ones cost gems, which the player has not, so the gem shop opens. The billing
		// answers the purchase unpaid, and a message says that it failed.
		TapUntil<PopupMissingResources>("Ok");
		PopupGems shop = TapUntil<PopupGems>("ButtonYes");
		Collider tile = shop.GetComponentInChildren<BuyGemsModule>().GetComponent<Collider>();
		Input.BeginTouch(0, GlobalGameObjects.UICamera.WorldToScreenPoint(tile.bounds.center));
		Engine.Step();
		Input.EndTouch(0);
		Engine.Run(30);
		ImportantMessageGems message = UnityEngine.Object.FindObjectOfType<ImportantMessageGems>();
		Assert.NotNull(message);
		Assert.Same(GlobalGameObjects.MessageSystem.iapFailMessageData, message.data);
		Assert.Equal("Purchase failed", message.title);

		// The menu shows the button of the worlds from its next opening on, now that two are open: at the next start it
		// takes the finger's tap once the menu has faded in (the menu blocks the taps before).
		Engine.SendApplicationQuit();
		GameStart.Restart();
		Program.RegisterScenes();
		UnityEngine.SceneManagement.SceneManager.LoadScene(0);
		TapUntil<PopupEnvironmentSelection>("EnvironmentsButton");
	}
}
