using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// What every test starts from: a new run of the program, and the start of the game as the host plays it.
public static class GameStart
{
	static string sDataDir;

	// What a new run of the program begins with: an empty engine, an empty data folder of its own (GAME_DATA_DIR), and
	// every static of the game and of the outside kits (platform kit, audio, gamepads, text) at the value that a new
	// process gives it. Chance starts from the given seed.
	public static void Fresh(int seed = 11)
	{
		End();
		sDataDir = Path.Combine(Path.GetTempPath(), "gametests_" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(sDataDir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", sDataDir);
		Restart(seed);
	}

	// A new run of the program on the same device: what Fresh gives, but the data folder keeps what the last run saved.
	public static void Restart(int seed = 11)
	{
		Application.ResetDataPaths();
		PlayerPrefs.Reload();
		Engine.Reset();
		ResetStatics();
		UnityEngine.Random.InitState(seed);
	}

	// What the game logged as an error or an exception since WatchErrors.
	static readonly List<string> sErrors = new List<string>();

	// From here on, an error or an exception that the game logs fails the test when it ends (End).
	public static void WatchErrors()
	{
		Application.logMessageReceived += OnLog;
	}

	static void OnLog(string text, string trace, LogType type)
	{
		if (type == LogType.Exception || type == LogType.Error)
		{
			sErrors.Add(text + "\n" + trace);
		}
	}

	// Leaves nothing behind: the engine emptied, the data folder deleted and GAME_DATA_DIR unset; then fails with the
	// first errors that the game logged while watched.
	public static void End()
	{
		Application.logMessageReceived -= OnLog;
		string errors = string.Join("\n-----\n", sErrors.Take(3));
		sErrors.Clear();
		Engine.Reset();
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
		Application.ResetDataPaths();
		PlayerPrefs.Reload();
		if (sDataDir != null && Directory.Exists(sDataDir))
		{
			Directory.Delete(sDataDir, true);
		}
		sDataDir = null;
		Assert.True(errors.Length == 0, errors);
	}

	// Builds the scenes with the host's builders, loads the first and plays until the given frames ran on the pasture.
	public static void Start(int frames)
	{
		Program.RegisterScenes();
		UnityEngine.SceneManagement.SceneManager.LoadScene(0);
		Assert.True(Program.Play(frames), "the player never got from the menu into the game");
	}

	// The player has done the introduction (its tutorials, which hold the sheep while they run), as a save has it.
	public static void IntroductionDone()
	{
		string introduction = "";
		foreach (Type tutorial in (Type[])typeof(TutorialSystem).GetField("kIntroduction", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))
		{
			introduction += tutorial.Name + "=3,0;";
		}
		TutorialSystem.GetInstance().savedTutorials = introduction;
	}

	// Every static field of the program's classes but the engine's own (Engine.Reset empties those), with the value that
	// it had when the tests began, before any game code ran: what a new process starts with. (A generic class's statics
	// are those of the closed types that the program's classes derive from.)
	static readonly Dictionary<FieldInfo, (object value, bool empty)> sStart = new Dictionary<FieldInfo, (object, bool)>();

	[ModuleInitializer]
	internal static void RecordStart()
	{
		Type[] types = typeof(Program).Assembly.GetTypes();
		foreach (Type type in types.Concat(types.SelectMany(Bases)).Distinct())
		{
			if (type.IsGenericTypeDefinition || type.IsDefined(typeof(CompilerGeneratedAttribute), false) || (type.Namespace ?? string.Empty).StartsWith("UnityEngine"))
			{
				continue;
			}
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!field.IsLiteral)
				{
					object value = field.GetValue(null);
					bool empty = !(value is Array) && value?.GetType().GetMethod("Clear", Type.EmptyTypes) != null && value.GetType().GetProperty("Count")?.GetValue(value) is int count && count == 0;
					sStart[field] = (value is Array ? ((Array)value).Clone() : value, empty);
				}
			}
		}
	}

	// Puts every recorded static back: a collection that started empty starts empty again (a new one, or the same one
	// emptied where the field is read-only), an array gets a copy of its start, anything else its start value.
	static void ResetStatics()
	{
		foreach (KeyValuePair<FieldInfo, (object value, bool empty)> start in sStart)
		{
			FieldInfo field = start.Key;
			object value = start.Value.value;
			if (field.IsInitOnly)
			{
				if (start.Value.empty)
				{
					value.GetType().GetMethod("Clear", Type.EmptyTypes).Invoke(value, null);
				}
				continue;
			}
			field.SetValue(null, start.Value.empty ? Activator.CreateInstance(value.GetType()) : value is Array ? ((Array)value).Clone() : value);
		}
	}

	static IEnumerable<Type> Bases(Type type)
	{
		for (Type t = type.BaseType; t != null; t = t.BaseType)
		{
			if (t.IsGenericType && t.Assembly == type.Assembly)
			{
				yield return t;
			}
		}
	}
}
