/*
 * Runs every test one after another, collections and cases sorted by display name, then checks
 * three pieces of the game: the save serializer, the scene guard and the state handler. Each test
 * starts from GameStart.Fresh and ends with GameStart.End, which empties the engine and deletes
 * the test's data folder. The serializer test shows that only properties marked with SaveGameValue
 * are written, and only on objects that carry the marker component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("ByNameOrderer", "Game.Tests")]
[assembly: TestCaseOrderer("ByNameOrderer", "Game.Tests")]

// The game keeps state in statics for the whole run, as a Unity player does: the tests run in one fixed order.
public class ByNameOrderer : ITestCollectionOrderer, ITestCaseOrderer
{
	public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
	{
		// Ordinal comparison keeps the order independent of the machine's culture, so the same
		// names always sort the same way.
		return collections.OrderBy(c => c.DisplayName, StringComparer.Ordinal);
	}

	public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> cases) where T : ITestCase
	{
		return cases.OrderBy(c => c.DisplayName, StringComparer.Ordinal);
	}
}

// The jobs that the first commit's ground files carry: saving values, the scene guard, the game state.
public class GroundTests : IDisposable
{
	public GroundTests()
	{
		GameStart.Fresh();
	}

	public void Dispose()
	{
		GameStart.End();
	}

	class SavedCounter : MonoBehaviour, ISavegameSerializeable
	{
		[SaveGameValue]
		public int count { get; set; }

		/// <summary>
		/// Unmarked, so the serializer must leave it out; the last assertion checks that.
		/// </summary>
		public int notSaved { get; set; }

		public void OnLoad(List<Type> attributes)
		{
		}
	}

	[Fact]
	public void SerializerWritesTheSaveGameValuePropertiesAsXml()
	{
		GameObject go = new GameObject("Big Sheep(Clone)");
		go.AddComponent<SaveGameObjectOther>();
		go.AddComponent<SavedCounter>().count = 7;

		string xml = new SaveGameSerializer().SaveGame(new[] { typeof(SaveGameObjectOther) }, new[] { typeof(SaveGameValue) });

		Assert.Contains("<kOther>", xml);
		Assert.Contains("<BigSheep_GameObject>", xml);
		// The element name drops the space and "(Clone)", while ObjectIdentifier keeps the full
		// object name.
		Assert.Contains("<ObjectIdentifier>Big Sheep(Clone)</ObjectIdentifier>", xml);
		Assert.Contains("<SavedCounter_Component>\r\n<count>7</count>", xml);
		Assert.DoesNotContain("notSaved", xml);
	}

	[Fact]
	public void SceneManagerRefusesASecondLoadWhileOneRuns()
	{
		int built = 0;
		Engine.RegisterScene("First", scene => built++);
		Engine.RegisterScene("Second", scene => built += 10);

		global::SceneManager.LoadScene("First");
		// This call comes while First is still loading, so it is dropped: built ends at 1, where a
		// built Second would have made it 11.
		global::SceneManager.LoadScene("Second");
		Assert.True(global::SceneManager.isLoadingScene);
		Engine.Run(3);

		Assert.Equal(1, built);
		Assert.False(global::SceneManager.isLoadingScene);
	}

	[Fact]
	public void StateHandlerRaisesOldAndNewStateOnlyOnChange()
	{
		StateHandler handler = new GameObject("State").AddComponent<StateHandler>();
		List<string> changes = new List<string>();
		handler.OnStateChanged += (from, to) => changes.Add(from + ">" + to);

		handler.SetState(StateHandler.State.Game);
		// Setting the same state again is no change, so it raises no event.
		handler.SetState(StateHandler.State.Game);
		handler.SetState(StateHandler.State.Pause);

		Assert.Equal(new[] { "Loading>Game", "Game>Pause" }, changes);
		// GetLastState gives the state before the current one: after Loading, Game, Pause it is
		// Game.
		Assert.Equal(StateHandler.State.Game, handler.GetLastState());
	}
}
