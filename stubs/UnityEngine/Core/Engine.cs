// Stand-in for UnityEngine (engine stub): the player loop that the host drives, frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		class PendingDestroy
		{
			public Object target;
			public float time;
		}

		class PendingInvoke
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
			public float repeat;
		}

		static readonly List<GameObject> sGameObjects = new List<GameObject>();
		static readonly List<Component> sComponents = new List<Component>();
		static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
		static readonly List<PendingDestroy> sDestroys = new List<PendingDestroy>();
		static readonly List<PendingInvoke> sInvokes = new List<PendingInvoke>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> sMethods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static readonly object sEndOfFrame = new object();

		internal static readonly List<KeyValuePair<string, Action<Scene>>> sSceneBuilders = new List<KeyValuePair<string, Action<Scene>>>();
		internal static readonly List<AsyncOperation> sOperations = new List<AsyncOperation>();
		internal static Scene sActiveScene;
		internal static Scene? sBuildingScene;

		// A template outside every scene, as a prefab asset is: the host makes those that the code instantiates.
		public static GameObject CreatePrefab(string name)
		{
			return GameObject.CreatePrefab(name);
		}

		// Registers the builder of a scene: the first one registered has build index 0.
		public static void RegisterScene(string name, Action<Scene> builder)
		{
			sSceneBuilders.RemoveAll(pair => pair.Key == name);
			sSceneBuilders.Add(new KeyValuePair<string, Action<Scene>>(name, builder));
		}

		public static void Run(int frames)
		{
			for (int i = 0; i < frames && !Application.sQuitRequested; i++)
			{
				Step();
			}
		}

		public static void Step()
		{
			Time.Advance();
			foreach (AsyncOperation operation in sOperations.ToArray())
			{
				operation.Step();
				if (operation.isDone)
				{
					sOperations.Remove(operation);
				}
			}
			foreach (Component c in LiveBehaviours())
			{
				if (!c.mStarted && c.mEnableCalled)
				{
					c.mStarted = true;
					CallMessage(c, "Start");
				}
			}
			// FixedUpdate runs exactly once per Step here, using the frame's scaled step. Unity
			// instead runs it zero, one or several times per frame, on its own fixed timestep.
			CallOnLive("FixedUpdate");
			Physics.SendTriggerMessages();
			CallOnLive("Update");
			RunInvokes();
			RunCoroutines(false);
			Animator.PoseAll();
			CallOnLive("LateUpdate");
			RunCoroutines(true);
			RunDestroys();
			Input.EndFrame();
		}

		public static void SendApplicationPause(bool paused)
		{
			foreach (Component c in LiveBehaviours())
			{
				CallMessage(c, "OnApplicationPause", paused);
			}
		}

		public static void SendApplicationQuit()
		{
			foreach (Component c in LiveBehaviours())
			{
				CallMessage(c, "OnApplicationQuit");
			}
		}

		// Tests start from an empty world with no scenes: everything goes without messages, time and chance start again.
		public static void Reset()
		{
			foreach (GameObject go in sGameObjects.ToArray())
			{
				go.mDestroyed = true;
			}
			foreach (Component c in sComponents)
			{
				c.mDestroyed = true;
			}
			sGameObjects.Clear();
			sComponents.Clear();
			sCoroutines.Clear();
			sDestroys.Clear();
			sInvokes.Clear();
			sOperations.Clear();
			sSceneBuilders.Clear();
			sActiveScene = default(Scene);
			sBuildingScene = null;
			Application.sQuitRequested = false;
			Input.ResetInputState();
			Random.InitState(Random.kDefaultSeed);
			Time.Reset();
		}

		internal static void Register(GameObject go)
		{
			sGameObjects.Add(go);
		}

		internal static void Unregister(GameObject go)
		{
			sGameObjects.Remove(go);
		}

		internal static void Register(Component c)
		{
			sComponents.Add(c);
		}

		internal static void Unregister(Component c)
		{
			sComponents.Remove(c);
		}

		internal static bool IsBuilding(Scene scene)
		{
			return sBuildingScene.HasValue && sBuildingScene.Value.handle == scene.handle;
		}

		internal static Scene SceneForNewObjects()
		{
			return sBuildingScene ?? sActiveScene;
		}

		internal static IEnumerable<GameObject> LiveObjects()
		{
			return sGameObjects.Where(go => go.activeInHierarchy).ToArray();
		}

		internal static IEnumerable<GameObject> AllObjects()
		{
			return sGameObjects.ToArray();
		}

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			return sComponents.Where(c => type.IsInstanceOfType(c) && !c.mDestroyed && c.gameObject.activeInHierarchy).Cast<Object>().ToArray();
		}

		static Component[] LiveBehaviours()
		{
			return sComponents.Where(c => c is MonoBehaviour && !c.mDestroyed && ((Behaviour)c).isActiveAndEnabled).ToArray();
		}

		static void CallOnLive(string message)
		{
			foreach (Component c in LiveBehaviours())
			{
				if (!c.mDestroyed && c.mStarted && ((Behaviour)c).isActiveAndEnabled)
				{
					CallMessage(c, message);
				}
			}
		}

		static MethodInfo FindMethod(Type type, string name)
		{
			Dictionary<string, MethodInfo> methods;
			if (!sMethods.TryGetValue(type, out methods))
			{
				methods = new Dictionary<string, MethodInfo>();
				sMethods[type] = methods;
			}
			MethodInfo method;
			if (!methods.TryGetValue(name, out method))
			{
				for (Type t = type; t != null && method == null; t = t.BaseType)
				{
					method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
				}
				methods[name] = method;
			}
			return method;
		}

		// Calls a message such as Update on a script, if the script has it; returns whether it did.
		internal static bool CallMessage(Component c, string name, object argument = null)
		{
			if (!(c is MonoBehaviour))
			{
				return false;
			}
			MethodInfo method = FindMethod(c.GetType(), name);
			if (method == null)
			{
				return false;
			}
			object result = Invoke(c, method, argument);
			IEnumerator routine = result as IEnumerator;
			if (routine != null && c.gameObject.activeInHierarchy)
			{
				StartCoroutine((MonoBehaviour)c, routine, name);
			}
			return true;
		}

		internal static object CallMethod(Component c, string name, object argument)
		{
			MethodInfo method = FindMethod(c.GetType(), name);
			if (method == null)
			{
				Debug.LogError("Method " + name + " not found on " + c.GetType().Name);
				return null;
			}
			return Invoke(c, method, argument);
		}

		static object Invoke(Component c, MethodInfo method, object argument)
		{
			object[] args = method.GetParameters().Length == 0 ? null : new object[] { argument };
			try
			{
				return method.Invoke(c, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				return null;
			}
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine();
			coroutine.mOwner = owner;
			coroutine.mRoutine = routine;
			coroutine.mMethodName = methodName;
			coroutine.mStack.Push(routine);
			sCoroutines.Add(coroutine);
			// The engine runs a coroutine at once up to its first yield.
			Advance(coroutine);
			return coroutine;
		}

		internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine c in sCoroutines)
			{
				if (c.mOwner == owner && c.mRoutine == routine)
				{
					c.mStopped = true;
				}
			}
		}

		internal static void StopCoroutine(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine c in sCoroutines)
			{
				if (c.mOwner == owner && c.mMethodName == methodName)
				{
					c.mStopped = true;
				}
			}
		}

		internal static void StopCoroutines(Component owner)
		{
			foreach (Coroutine c in sCoroutines)
			{
				if (ReferenceEquals(c.mOwner, owner))
				{
					c.mStopped = true;
				}
			}
		}

		static bool IsWaiting(Coroutine c, bool endOfFrame)
		{
			object wait = c.mWaitFor;
			if (wait == sEndOfFrame)
			{
				return !endOfFrame;
			}
			if (endOfFrame)
			{
				return true;
			}
			if (wait is float)
			{
				return Time.time < (float)wait;
			}
			Coroutine other = wait as Coroutine;
			if (other != null)
			{
				return !other.mDone && !other.mStopped;
			}
			AsyncOperation operation = wait as AsyncOperation;
			if (operation != null)
			{
				return !operation.isDone;
			}
			return false;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in sCoroutines.ToArray())
			{
				if (c.mStopped || c.mDone || c.mOwner.mDestroyed || IsWaiting(c, endOfFrame))
				{
					continue;
				}
				Advance(c);
			}
			sCoroutines.RemoveAll(c => c.mStopped || c.mDone || c.mOwner.mDestroyed);
		}

		// Runs a coroutine to its next yield, descending into nested routines.
		static void Advance(Coroutine c)
		{
			c.mWaitFor = null;
			while (c.mStack.Count > 0 && !c.mStopped)
			{
				IEnumerator top = c.mStack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					c.mDone = true;
					return;
				}
				if (!more)
				{
					c.mStack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator)
				{
					c.mStack.Push((IEnumerator)current);
					continue;
				}
				if (current is WaitForSeconds)
				{
					c.mWaitFor = Time.time + ((WaitForSeconds)current).mSeconds;
				}
				else if (current is WaitForEndOfFrame)
				{
					c.mWaitFor = sEndOfFrame;
				}
				else
				{
					// Any other yielded value, such as null, WaitForFixedUpdate or an unknown
					// object, makes IsWaiting return false. The coroutine then resumes in the next
					// Update pass (RunCoroutines(false)), which comes after Update. Unity resumes
					// WaitForFixedUpdate after FixedUpdate instead.
					c.mWaitFor = current;
				}
				return;
			}
			c.mDone = true;
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			PendingInvoke invoke = new PendingInvoke();
			invoke.owner = owner;
			invoke.method = method;
			invoke.time = Time.time + delay;
			invoke.repeat = repeat;
			sInvokes.Add(invoke);
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			sInvokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return sInvokes.Any(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method));
		}

		static void RunInvokes()
		{
			foreach (PendingInvoke invoke in sInvokes.ToArray())
			{
				if (invoke.owner.mDestroyed)
				{
					sInvokes.Remove(invoke);
					continue;
				}
				if (Time.time < invoke.time || !invoke.owner.gameObject.activeInHierarchy)
				{
					continue;
				}
				if (invoke.repeat > 0.0f)
				{
					invoke.time += invoke.repeat;
				}
				else
				{
					sInvokes.Remove(invoke);
				}
				CallMethod(invoke.owner, invoke.method, null);
			}
		}

		internal static void ScheduleDestroy(Object target, float delay)
		{
			PendingDestroy pending = new PendingDestroy();
			pending.target = target;
			pending.time = Time.time + delay;
			sDestroys.Add(pending);
		}

		static void RunDestroys()
		{
			foreach (PendingDestroy pending in sDestroys.ToArray())
			{
				if (pending.time <= Time.time)
				{
					sDestroys.Remove(pending);
					if (pending.target)
					{
						pending.target.DestroyNow();
					}
				}
			}
		}

		// A scene is what its builder makes; Single mode first destroys every object not kept on load.
		internal static void LoadScene(int buildIndex, LoadSceneMode mode)
		{
			// This call builds the scene, activates it and raises its loaded events before it
			// returns. Unity's SceneManager.LoadScene finishes loading only on the following
			// frame.
			KeyValuePair<string, Action<Scene>> entry = sSceneBuilders[buildIndex];
			Scene scene = new Scene(entry.Key, buildIndex);
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in sGameObjects.ToArray())
				{
					if (go.transform.parent == null && !go.mDontDestroyOnLoad && !go.mIsPrefab)
					{
						go.DestroyNow();
					}
				}
				sActiveScene = scene;
				Time.timeSinceLevelLoad = 0.0f;
			}
			Scene.sLoaded.Add(scene.handle);
			sBuildingScene = scene;
			try
			{
				entry.Value(scene);
			}
			finally
			{
				sBuildingScene = null;
			}
			// Awake and OnEnable come after the scene is complete, so scripts find each other.
			foreach (GameObject root in scene.GetRootGameObjects())
			{
				root.ActivateTree();
			}
			if (mode == LoadSceneMode.Single)
			{
				foreach (Component c in LiveBehaviours())
				{
					CallMessage(c, "OnLevelWasLoaded", buildIndex);
				}
			}
			UnityEngine.SceneManagement.SceneManager.RaiseSceneLoaded(scene, mode);
		}
	}
}
