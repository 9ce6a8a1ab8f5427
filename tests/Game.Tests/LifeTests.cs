using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The living pasture: a new game's pasture holds what its flock lives on.
public class LifeTests : IDisposable
{
	public LifeTests()
	{
		GameStart.Fresh();
	}

	public void Dispose()
	{
		GameStart.End();
	}

	// The plans of the needs that the pasture serves, each with the states in which it reaches its target.
	static readonly (Type plan, Type[] states)[] kPlans =
	{
		(typeof(PlanEatFood), new[] { typeof(StateEating) }),
		(typeof(PlanDrinkWater), new[] { typeof(StateDrinking), typeof(StateDrinkFromWaterbucket) }),
		(typeof(PlanSleep), new[] { typeof(StateSleeping) })
	};

	// A new game through the host's scenes for a player past the introduction (whose sheep no longer wait for the
	// player to read or shear them), played until it runs on the pasture with the day's reward taken.
	internal static void StartPastIntroduction()
	{
		GameStart.Start(1);
		string done = "";
		foreach (Type tutorial in (Type[])typeof(TutorialSystem).GetField("kIntroduction", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))
		{
			done += tutorial.Name + "=3,0;";
		}
		TutorialSystem.GetInstance().savedTutorials = done;
		Program.Play(30);
	}

	// A new game whose player reads the introduction and shears the wool tutorial's sheep, then only reads what the
	// sheep say: the flock lives on, and no sheep is held talking.
	[Fact]
	public void LeftAloneTheNewFlockEatsDrinksAndSleepsAndLivesPast20000Frames()
	{
		GameStart.Start(1);
		Program.Play(30);
		GameStart.WatchErrors();
		QuestTests.ReadTheIntroductionAndShear();
		List<string> names = GlobalGameObjects.FlockManager.mSheeps.ConvertAll(sheep => sheep.Name);
		Assert.Equal(3, names.Count);

		// Each need of each sheep: the lowest it fell to, and how far it rose again from there.
		Dictionary<string, float> lowest = new Dictionary<string, float>();
		Dictionary<string, float> risen = new Dictionary<string, float>();
		HashSet<Type> reached = new HashSet<Type>();
		while (Time.frameCount < 20000)
		{
			Engine.Step();
			if (Time.frameCount % 300 == 0 && PopupQueue.GetCurrentPopup() != null)
			{
				QuestTests.ReadOnByTap();
			}
			foreach (FlockSheep sheep in GlobalGameObjects.FlockManager.mSheeps.FindAll(sheep => names.Contains(sheep.Name)))
			{
				foreach (var need in new[] { ("food", sheep.food.value), ("water", sheep.water.value), ("energy", sheep.energy.value) })
				{
					string key = sheep.Name + need.Item1;
					lowest[key] = Math.Min(lowest.TryGetValue(key, out float low) ? low : need.Item2, need.Item2);
					risen[key] = Math.Max(risen.TryGetValue(key, out float rise) ? rise : 0f, need.Item2 - lowest[key]);
				}
				Plan plan = sheep.GetComponent<PlanController>().GetCurrentPlan();
				ISheepState state = sheep.GetComponent<SheepStateMachine>().GetCurrentState();
				foreach (var target in kPlans)
				{
					if (plan != null && state != null && plan.GetType() == target.plan && target.states.Contains(state.GetType()))
					{
						reached.Add(target.plan);
					}
				}
			}
		}

		// The whole flock lives (the lamb grown up under its name); every need fell and rose again, as each plan reached its target.
		Assert.Subset(new HashSet<string>(GlobalGameObjects.FlockManager.mSheeps.ConvertAll(sheep => sheep.Name)), new HashSet<string>(names));
		Assert.All(lowest.Keys, key => Assert.True(risen[key] > 25f, key + " fell to " + lowest[key] + " and rose by " + risen[key]));
		Assert.Equal(kPlans.Select(target => target.plan), kPlans.Select(target => target.plan).Where(reached.Contains));
		for (int i = 0; i < 6 && PopupQueue.GetCurrentPopup() != null; i++)
		{
			QuestTests.ReadOnByTap();
		}
		Assert.DoesNotContain(GlobalGameObjects.FlockManager.mSheeps, sheep => sheep.GetComponent<SheepStateMachine>().GetCurrentState() is StateTutorialTalk);
	}
}
