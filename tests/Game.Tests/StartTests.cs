using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The start (issue 10): splash, loading, a new game with its default flock, the menu, play, the pasture, the save; then a second start from that save.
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
}
