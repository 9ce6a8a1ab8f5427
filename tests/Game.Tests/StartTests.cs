using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The start (issue 10): splash, loading, a new game with its default flock, the menu, play, the pasture, the save; then a second start from that save.
public class StartTests : IDisposable
{
	readonly string mDataDir;

	public StartTests()
	{
		mDataDir = Path.Combine(Path.GetTempPath(), "starttests_" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(mDataDir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", mDataDir);
		Application.ResetDataPaths();
		Reset();
	}

	public void Dispose()
	{
		Reset();
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
		Application.ResetDataPaths();
		Directory.Delete(mDataDir, true);
	}

	// What a new start of the program begins with: an empty engine and a pool that holds nothing.
	static void Reset()
	{
		if (ObjectPool.isInitialized)
		{
			ObjectPool.GetInstance().Reset();
		}
		Engine.Reset();
		GlobalGameObjects.ResetAllGameObjects();
		UnityEngine.Random.InitState(11);
	}

	// Builds the scenes with the host's builders, loads the first and plays until the given frames ran on the pasture.
	static void Start(int frames)
	{
		Program.RegisterScenes();
		UnityEngine.SceneManagement.SceneManager.LoadScene(0);
		Assert.True(Program.Play(frames), "the player never got from the menu into the game");
	}

	static List<FlockSheep> Flock()
	{
		return GlobalGameObjects.FlockManager.mSheeps;
	}

	[Fact]
	public void NewGameRunsThePastureWithItsFlockAndTheSaveIsReadBack()
	{
		Start(30);
		Assert.False(SaveGameManager.loadedFromSavegame);
		Assert.Equal(StateHandler.State.Game, GlobalGameObjects.StateHandler.GetState());
		Assert.NotNull(GlobalGameObjects.WorldGenerator);

		// The default flock walks and plans.
		List<FlockSheep> flock = Flock();
		Assert.Equal(3, flock.Count);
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
		string[] names = flock.ConvertAll(sheep => sheep.Name).ToArray();

		// Quitting saves the game.
		Engine.SendApplicationQuit();
		foreach (string file in new[] { "Manager", "GlobalObjects", "SpecificObjects_kFarm", "Local" })
		{
			Assert.True(File.Exists(Path.Combine(mDataDir, "cns2_" + file + ".xml")), file);
		}

		// A second start finds the save and brings the same flock back.
		Reset();
		Start(30);
		Assert.True(SaveGameManager.loadedFromSavegame);
		Assert.Equal(3, Flock().Count);
		Assert.Equal(new HashSet<string>(names), new HashSet<string>(Flock().ConvertAll(sheep => sheep.Name)));
	}
}
