using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Runs the tutorials: one instance per tutorial type, started on request (at once or after a
/// delay, retried while it cannot start) and, for the introduction, one after another in a fixed
/// order. Keeps the registry of tutorial objects and saves every tutorial's state.
/// </summary>
public class TutorialSystem : MonoBehaviour, ISavegameSerializeable
{
	[Serializable]
	public class GamepadAnimation
	{
		public string animationName;
		public string gamepadAnimationName;
	}

	// The introduction, started in this order while no other tutorial runs.
	private static readonly Type[] kIntroduction = new Type[]
	{
		typeof(TutorialFirstHappyStar),
		typeof(TutorialHappyStars),
		typeof(TutorialSplitClouds),
		typeof(TutorialWool),
		typeof(TutorialShop),
		typeof(TutorialMoreSheep),
		typeof(TutorialRollSheep),
		typeof(TutorialCampfire),
		typeof(TutorialThunderCloud),
		typeof(TutorialFlower),
		typeof(TutorialMushroom),
		typeof(TutorialPlantFlowers),
		typeof(TutorialMoveObjects),
		typeof(TutorialLongpressItem),
		typeof(TutorialLove),
		typeof(TutorialHeart),
		typeof(TutorialPuddlesSmall),
		typeof(TutorialPuddlesLarge),
		typeof(TutorialPoison),
		typeof(TutorialHeat),
		typeof(AdventureChestStart)
	};

	private const float kRetryInterval = 5.0f;
	private const float kIntroductionInterval = 2.0f;
	private const float kRetryAfterFailDelay = 30.0f;

	private class Request
	{
		public Type type;
		public GameObject target;
		public bool hasTarget;
		public float dueTime;
	}

	[SerializeField]
	private GamepadAnimation[] gamepadAnimations = new GamepadAnimation[0];

	private static TutorialSystem mInstance;

	private Dictionary<Type, Tutorial> mTutorials = new Dictionary<Type, Tutorial>();
	private List<Request> mRequests = new List<Request>();
	private List<TutorialObject> mTutorialObjects = new List<TutorialObject>();
	private List<KeyValuePair<Type, int>> mToResume = new List<KeyValuePair<Type, int>>();
	private float mTime;
	private float mIntroductionTimer;

	public static TutorialSystem GetInstance()
	{
		if (mInstance == null)
		{
			mInstance = FindObjectOfType<TutorialSystem>();
		}
		return mInstance;
	}

	private void Awake()
	{
		mInstance = this;
	}

	private void OnDestroy()
	{
		if (mInstance == this)
		{
			mInstance = null;
		}
	}

	private Tutorial GetTutorial(Type type)
	{
		Tutorial tutorial;
		if (!mTutorials.TryGetValue(type, out tutorial))
		{
			tutorial = Activator.CreateInstance(type) as Tutorial;
			tutorial.Initialize();
			mTutorials.Add(type, tutorial);
		}
		return tutorial;
	}

	#region starting

	public void ShowTutorial<T>(GameObject target = null) where T : Tutorial
	{
		ShowTutorial(typeof(T), target);
	}

	/// <summary>
	/// Starts an available tutorial now; if it cannot start yet, it is retried later.
	/// </summary>
	public void ShowTutorial(Type type, GameObject target)
	{
		Tutorial tutorial = GetTutorial(type);
		if (tutorial.GetState() != Tutorial.TutorialState.kStateAvailable)
		{
			return;
		}
		RemoveRequests(type);
		if (!tutorial.Begin(target))
		{
			AddRequest(type, target, kRetryInterval);
		}
	}

	public void EnqueueTutorial<T>(float delay = 0f) where T : Tutorial
	{
		EnqueueTutorial(typeof(T), null, delay);
	}

	public void EnqueueTutorial(Type type, GameObject target, float delay)
	{
		if (GetTutorial(type).GetState() == Tutorial.TutorialState.kStateAvailable)
		{
			RemoveRequests(type);
			AddRequest(type, target, delay);
		}
	}

	private void AddRequest(Type type, GameObject target, float delay)
	{
		mRequests.Add(new Request() { type = type, target = target, hasTarget = target != null, dueTime = mTime + delay });
	}

	private void RemoveRequests(Type type)
	{
		mRequests.RemoveAll(x => x.type == type);
	}

	private void Update()
	{
		mTime += Time.deltaTime;
		if (!CanStartTutorials())
		{
			return;
		}
		ResumeLoadedTutorials();

		// Requests are served in the order they were made.
		for (int i = 0; i < mRequests.Count; i++)
		{
			Request request = mRequests[i];
			if (request.dueTime > mTime)
			{
				continue;
			}
			Tutorial tutorial = GetTutorial(request.type);
			// A request for a given target ends with that target.
			if (tutorial.GetState() != Tutorial.TutorialState.kStateAvailable || (request.hasTarget && request.target == null))
			{
				mRequests.RemoveAt(i--);
				continue;
			}
			if (tutorial.Begin(request.target))
			{
				mRequests.Remove(request);
				break;
			}
			request.dueTime = mTime + kRetryInterval;
		}

		mIntroductionTimer -= Time.deltaTime;
		if (mIntroductionTimer <= 0f)
		{
			mIntroductionTimer = kIntroductionInterval;
			StartNextIntroductionTutorial();
		}
	}

	private bool CanStartTutorials()
	{
		if (GlobalGameObjects.SaveGameManager != null && !GlobalGameObjects.SaveGameManager.FinishedLoading())
		{
			return false;
		}
		// While the player places an object, its preview stands among the pasture's objects: no
		// tutorial starts and takes it as its target.
		if (PlaceablePropInputHandler.currentlyPlaced != null)
		{
			return false;
		}
		return GlobalGameObjects.StateHandler == null || GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game;
	}

	/// <summary>
	/// Once nothing else runs and no popup is open, the introduction tutorials are tried in their
	/// order; the first one that can start now gets its turn.
	/// </summary>
	private void StartNextIntroductionTutorial()
	{
		foreach (Tutorial running in mTutorials.Values)
		{
			if (running.IsRunning())
			{
				return;
			}
		}
		if (GlobalGameObjects.PopupManager != null && GlobalGameObjects.PopupManager.IsPopupOpen())
		{
			return;
		}
		for (int i = 0; i < kIntroduction.Length; i++)
		{
			Tutorial tutorial = GetTutorial(kIntroduction[i]);
			if (tutorial.GetState() == Tutorial.TutorialState.kStateAvailable && tutorial.Begin(null))
			{
				return;
			}
		}
	}

	#endregion

	#region finishing

	public void FinishTutorial<T>(int experience = 0, bool force = false, Vector3? position = null, GameObject target = null) where T : Tutorial
	{
		FinishTutorial(typeof(T), experience, force, position, target);
	}

	/// <summary>
	/// Solves a running tutorial: experience and a checkmark at the position, its balloon pops.
	/// While an element waits for a tap it only counts when forced or allowed by the tutorial; with
	/// a target given it only counts for the tutorial's own target.
	/// </summary>
	public void FinishTutorial(Type type, int experience, bool force, Vector3? position, GameObject target)
	{
		Tutorial tutorial = GetTutorial(type);
		if (!tutorial.IsRunning() || (!force && !tutorial.CanBeSolvedNow()))
		{
			return;
		}
		if (target != null && !ReferenceEquals(target, tutorial.GetTarget()))
		{
			return;
		}
		tutorial.SetState(Tutorial.TutorialState.kStateDone);
		RemoveRequests(type);
		if (position != null)
		{
			if (tutorial.GetShowCheckmark() && GlobalGameObjects.CheckmarkController != null)
			{
				GlobalGameObjects.CheckmarkController.ShowCheckmark(position.Value);
			}
			if (experience > 0)
			{
				ExpBubbles.Spawn(GlobalGameObjects.XpBoostManager.GetBoostedExperience(experience), position.Value);
			}
		}
		if (GlobalGameObjects.ChallengeController != null)
		{
			GlobalGameObjects.ChallengeController.DestroyBalloon(type.ToString(), true);
		}
		GoogleAnalyticsHandler.LogEvent("TUTORIAL_SOLVED", type.ToString());
		tutorial.OnSolved();
	}

	/// <summary>
	/// Ends a running tutorial without solving it. With retry it becomes available again and is
	/// started anew after a while; otherwise it counts as done.
	/// </summary>
	public void FailTutorial<T>(bool retry) where T : Tutorial
	{
		Tutorial tutorial = GetTutorial(typeof(T));
		if (!tutorial.IsRunning())
		{
			return;
		}
		tutorial.OnSkip();
		if (retry)
		{
			tutorial.SetState(Tutorial.TutorialState.kStateAvailable);
			EnqueueTutorial(typeof(T), null, kRetryAfterFailDelay);
		}
		else
		{
			tutorial.SetState(Tutorial.TutorialState.kStateDone);
		}
	}

	#endregion

	#region queries

	public bool IsTutorialFinished<T>() where T : Tutorial
	{
		return IsTutorialFinished(typeof(T));
	}

	public bool IsTutorialFinished(Type type)
	{
		return GetTutorialState(type) == Tutorial.TutorialState.kStateDone;
	}

	public bool IsTutorialActive<T>() where T : Tutorial
	{
		return GetTutorial(typeof(T)).IsRunning();
	}

	public Tutorial.TutorialState GetTutorialState<T>() where T : Tutorial
	{
		return GetTutorialState(typeof(T));
	}

	public Tutorial.TutorialState GetTutorialState(Type type)
	{
		return GetTutorial(type).GetState();
	}

	public float GetTutorialProgress<T>() where T : Tutorial
	{
		return GetTutorial(typeof(T)).GetProgress();
	}

	public bool IsTutorialTarget(GameObject go)
	{
		foreach (Tutorial tutorial in mTutorials.Values)
		{
			if (tutorial.IsRunning() && ReferenceEquals(tutorial.GetTarget(), go))
			{
				return true;
			}
		}
		return false;
	}

	public TutorialDisplay GetTutorialDisplay()
	{
		return GlobalGameObjects.TutorialDisplay;
	}

	/// <summary>
	/// The gamepad version of a tutorial animation, when one is configured.
	/// </summary>
	public string GetAnimationNameForGamepad(string animationName)
	{
		for (int i = 0; i < gamepadAnimations.Length; i++)
		{
			if (gamepadAnimations[i].animationName == animationName && !string.IsNullOrEmpty(gamepadAnimations[i].gamepadAnimationName))
			{
				return gamepadAnimations[i].gamepadAnimationName;
			}
		}
		return animationName;
	}

	#endregion

	#region tutorial objects

	public void AddTutorialObject(TutorialObject tutorialObject)
	{
		if (!mTutorialObjects.Contains(tutorialObject))
		{
			mTutorialObjects.Add(tutorialObject);
		}
	}

	public void RemoveTutorialObject(TutorialObject tutorialObject)
	{
		mTutorialObjects.Remove(tutorialObject);
	}

	public TutorialObject GetTutorialObject(string tutorialName)
	{
		for (int i = 0; i < mTutorialObjects.Count; i++)
		{
			TutorialObject tutorialObject = mTutorialObjects[i];
			if (tutorialObject != null && tutorialObject.tutorialName == tutorialName)
			{
				return tutorialObject;
			}
		}
		return null;
	}

	/// <summary>
	/// An object went away (or turned into newTarget): the tutorials running on it are told.
	/// </summary>
	public void OnObjectRemoved(GameObject removed, GameObject newTarget = null)
	{
		if (ReferenceEquals(removed, null))
		{
			return;
		}
		List<Tutorial> tutorials = new List<Tutorial>(mTutorials.Values);
		for (int i = 0; i < tutorials.Count; i++)
		{
			Tutorial tutorial = tutorials[i];
			if (tutorial.IsRunning() && ReferenceEquals(tutorial.GetTarget(), removed) && tutorial.ReactsToTargetRemoved())
			{
				tutorial.OnTargetRemoved(newTarget);
			}
		}
	}

	#endregion

	#region save game

	/// <summary>
	/// "Type=state,progress" for every tutorial that has left its first state, then
	/// "?Type" for every waiting request; separated by ';'.
	/// </summary>
	[SaveGameValue]
	public string savedTutorials
	{
		get
		{
			StringBuilder builder = new StringBuilder();
			foreach (KeyValuePair<Type, Tutorial> pair in mTutorials)
			{
				if (pair.Value.GetState() != Tutorial.TutorialState.kStateAvailable)
				{
					builder.Append(pair.Key.Name).Append('=').Append((int)pair.Value.GetState()).Append(',').Append(pair.Value.GetElementProgress()).Append(';');
				}
			}
			for (int i = 0; i < mRequests.Count; i++)
			{
				if (!mRequests[i].hasTarget)
				{
					builder.Append('?').Append(mRequests[i].type.Name).Append(';');
				}
			}
			return builder.ToString();
		}
		set
		{
			mRequests.Clear();
			mToResume.Clear();
			string[] entries = (value ?? string.Empty).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < entries.Length; i++)
			{
				string entry = entries[i];
				if (entry.StartsWith("?"))
				{
					Type requested = Type.GetType(entry.Substring(1));
					if (requested != null && requested.IsSubclassOf(typeof(Tutorial)))
					{
						AddRequest(requested, null, kRetryInterval);
					}
					continue;
				}
				string[] parts = entry.Split('=', ',');
				Type type = Type.GetType(parts[0]);
				if (type == null || !type.IsSubclassOf(typeof(Tutorial)) || parts.Length < 3)
				{
					Debug.LogWarning("Unknown tutorial in save game: " + entry);
					continue;
				}
				Tutorial.TutorialState state = (Tutorial.TutorialState)int.Parse(parts[1]);
				int progress = int.Parse(parts[2]);
				GetTutorial(type).RestoreProgress(state, progress);
				if (state == Tutorial.TutorialState.kStateActive || state == Tutorial.TutorialState.kStateHighlight)
				{
					mToResume.Add(new KeyValuePair<Type, int>(type, progress));
				}
			}
		}
	}

	public void OnLoad(List<Type> attributes)
	{
		mIntroductionTimer = kIntroductionInterval;
	}

	/// <summary>
	/// Tutorials that ran when the game was saved go on where they were, once the game runs.
	/// </summary>
	private void ResumeLoadedTutorials()
	{
		for (int i = 0; i < mToResume.Count; i++)
		{
			Tutorial tutorial = GetTutorial(mToResume[i].Key);
			tutorial.OnLoaded();
			if (tutorial.IsRunning() && !tutorial.Resume(mToResume[i].Value))
			{
				AddRequest(mToResume[i].Key, null, kRetryInterval);
			}
		}
		mToResume.Clear();
	}

	#endregion
}
