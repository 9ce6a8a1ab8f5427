using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;


/// <summary>
/// A Scene manager is needed to make sure not to load a scene wherehile another scene is loading and to suppress unity failure warnings
/// when loading multiple scenes at one player session. (reloading the same scene multiple times will results in a communication error)
/// </summary>
public class SceneManager : MonoBehaviour
{
    //LoadSceneErrorType. To make it more readable, when using them. Otherwise, you might always have to look to backup the
    //correct identifier of a type
    private enum LoadSceneError
    {
        kSceneAlreadyLoading,
        kSceneLoadedWithoutRequest,
        kWrongSceneLoaded
    }


    //Holds the SceneManager instance
    private static SceneManager mInstance = null;

    /// <summary>
    /// This methods keeps track, which scene is currently loading (needed for comparison with the currently loaded scene to
    /// see if it was the right one)
    /// </summary>
    private static string currentlyLoadingScene = string.Empty;

    /// <summary>
    /// Symbolizes, if the scenemanager is currently loading a scene.
    /// </summary>
    public static bool isLoadingScene { get; private set; }

    /// <summary>
    /// Gets the name of the current scene.
    /// </summary>
    /// <value>The name of the current scene.</value>
    public static string currentSceneName
    {
        get
        {
            return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        }
    }

    /// <summary>
    /// Loads the new scene. This will destroy all objects of the initial scene and load the new scene scene afterwards.
    /// </summary>
    /// <param name="sceneName">Name of the scene.</param>
    public static void LoadScene(string sceneName)
    {
        InternalLoadScene(sceneName, UnityEngine.SceneManagement.LoadSceneMode.Single);
    }

    /// <summary>
    /// Loads the new scene async. This will destroy all objects of the initial scene and load the new scene scene afterwards.
    /// </summary>
    /// <param name="sceneName">Name of the scene.</param>
    public static AsyncOperation LoadSceneAsync(string sceneName)
    {
        return InternalLoadSceneAsync(sceneName, UnityEngine.SceneManagement.LoadSceneMode.Single);
    }

    /// <summary>
    /// Loads a new scene additionally. The run objects of the initial scene won't be destroyed.
    /// </summary>
    /// <param name="sceneName">Name of the scene.</param>
    public static void LoadSceneAdditiv(string sceneName)
    {
        InternalLoadScene(sceneName, UnityEngine.SceneManagement.LoadSceneMode.Additive);
    }

    /// <summary>
    /// Loads a new scene additionally async. The run objects of the initial scene won't be destroyed.
    /// </summary>
    /// <param name="sceneName">Name of the scene.</param>
    public static AsyncOperation LoadSceneAdditiveAsync(string sceneName)
    {
        return InternalLoadSceneAsync(sceneName, UnityEngine.SceneManagement.LoadSceneMode.Additive);
    }

    
    private static AsyncOperation InternalLoadSceneAsync(string sceneName, LoadSceneMode loadSceneMode)
    {
        CreateInstance();

        if (!isLoadingScene)
        {
            isLoadingScene = true;
            currentlyLoadingScene = sceneName;
            AsyncOperation loading = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName, loadSceneMode);
            mInstance.StartCoroutine(mInstance.UpdateLevelLoad(loading, sceneName));

            return loading;
        }
        else
        {
            LogLoadSceneError(sceneName, LoadSceneError.kSceneAlreadyLoading);
        }

        return null;
    }

    private static void InternalLoadScene(string sceneName, LoadSceneMode loadSceneMode)
    {
        CreateInstance();

        if (!isLoadingScene)
        {
            isLoadingScene = true;
            currentlyLoadingScene = sceneName;
            UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName, loadSceneMode);
        }
        else
        {
            LogLoadSceneError(sceneName, LoadSceneError.kSceneAlreadyLoading);
        }
    }

    /// <summary>
    /// Creates a SceneManager instance
    /// </summary>
    private static void CreateInstance()
    {
        //If the instance hasn't been initialized yet, create a global game object with the SceneManager component on it
        if (mInstance == null)
        {
            GameObject sceneManagerObj = new GameObject("SceneManager");
            mInstance = sceneManagerObj.AddComponent<SceneManager>();

            //Scene objects will be destroyed at scene load, so control objects must be marked as "DontDestroyOnLoad" to stay alive
            DontDestroyOnLoad(sceneManagerObj);
        }
    }

    /// <summary>
    /// Logs load scene error as LogError, Log or LogWarning, depending on the error type
    /// </summary>
    /// <param name="sceneName">Scene name.</param>
    /// <param name="errorType">Error type.</param>
    private static void LogLoadSceneError(string sceneName, LoadSceneError errorType)
    {
        switch (errorType)
        {
            case LoadSceneError.kSceneAlreadyLoading:
                Debug.LogError("Scene \"" + sceneName + "\" can't be loaded. The scene \"" + currentlyLoadingScene + "\" is currently loading.");
                break;
            case LoadSceneError.kSceneLoadedWithoutRequest:
                Debug.LogWarning("Scene \"" + sceneName + "\" loaded, but loading wasn't started in the SceneManager.\nPlease use the load methods of our custom SceneManager to load new Scenes.");
                break;
            case LoadSceneError.kWrongSceneLoaded:
                Debug.LogWarning("Scene \"" + sceneName + "\" loaded, but the load scene doesn't match the last requested scene: \"" + currentlyLoadingScene + "\".\nPlease use the load methods of our custom SceneManager to load new Scenes.");
                break;
        }
    }

    private IEnumerator UpdateLevelLoad(AsyncOperation levelLoadOperation, string sceneName)
    {
        while (!levelLoadOperation.isDone)
        {
            yield return null;
        }

        LevelWasLoaded(sceneName);
    }

    private void OnLevelWasLoaded(int sceneIndex)
    {
        LevelWasLoaded(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    private void LevelWasLoaded(string sceneName)
    {
        //If kIsLoading is false, the scene was loaded without a SceneManager loading request. This means, that the scene reloading process
        //is normally failing. For this reason we give some warning, that the user should use the SceneManger loading methods
        if (!isLoadingScene)
        {
            LogLoadSceneError(sceneName, LoadSceneError.kSceneLoadedWithoutRequest);
        }
        else if (sceneName != currentlyLoadingScene)
        {
            LogLoadSceneError(sceneName, LoadSceneError.kWrongSceneLoaded);
        }

        isLoadingScene = false;
        currentlyLoadingScene = string.Empty;
    }
}
