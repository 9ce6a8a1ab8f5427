// Stand-in for UnityEngine.SceneManagement (engine stub): scenes are what the host's registered builders make.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene
	{
		internal static readonly HashSet<int> sLoaded = new HashSet<int>();
		static int sNextHandle = 1;

		string mName;
		int mBuildIndex;
		int mHandle;

		internal Scene(string name, int buildIndex)
		{
			mName = name;
			mBuildIndex = buildIndex;
			mHandle = sNextHandle++;
		}

		public string name
		{
			get { return mName; }
		}

		public int buildIndex
		{
			get { return mName == null ? -1 : mBuildIndex; }
		}

		public int handle
		{
			get { return mHandle; }
		}

		public bool isLoaded
		{
			get { return sLoaded.Contains(mHandle); }
		}

		/// <summary>
		/// This stub does not check that the scene is loaded and returns whatever root objects
		/// match the handle; Unity throws for a scene that is not loaded.
		/// </summary>
		public GameObject[] GetRootGameObjects()
		{
			int handle = mHandle;
			return Engine.AllObjects().Where(go => go.transform.parent == null && !go.mIsPrefab && go.mScene.mHandle == handle).ToArray();
		}
	}

	public static class SceneManager
	{
		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static int sceneCountInBuildSettings
		{
			get { return Engine.sSceneBuilders.Count; }
		}

		public static Scene GetActiveScene()
		{
			return Engine.sActiveScene;
		}

		static int IndexOf(string sceneName)
		{
			int index = Engine.sSceneBuilders.FindIndex(pair => pair.Key == sceneName);
			if (index < 0)
			{
				throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
			}
			return index;
		}

		// As in the engine, a load asked for during a frame happens when the next frame begins.
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			LoadScene(IndexOf(sceneName), mode);
		}

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
		{
			AsyncOperation operation = LoadSceneAsync(sceneBuildIndex, mode);
			operation.mFramesLeft = 0;
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			return LoadSceneAsync(IndexOf(sceneName), mode);
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
		{
			AsyncOperation operation = new AsyncOperation();
			// The operation always starts at a fixed count of three frames, whereas in Unity the
			// wait depends on how long the load takes.
			operation.mFramesLeft = 3;
			operation.mAction = () => Engine.LoadScene(sceneBuildIndex, mode);
			Engine.sOperations.Add(operation);
			return operation;
		}

		internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			if (sceneLoaded != null)
			{
				sceneLoaded(scene, mode);
			}
		}
	}
}
