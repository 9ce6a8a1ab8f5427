/*
 * Drives the loading sequence and saves game state to XML files. Awake resolves an internal data
 * directory through an Android Java call and an external one from persistentDataPath, then decides
 * whether a save exists. Start runs LoadScene, which chains the load steps, maps each step's
 * progress onto the loading screen and finally sets mGameLoaded. Saves come from the autosave
 * timer, pausing, quitting or direct calls. Each save notifies observers, lets authorizers veto,
 * then writes the manager, global, environment-specific and local files, each through a temporary
 * file and optionally DES-encrypted. The allowSave flag blocks saving while the game is loading,
 * reloading or already writing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class SaveGameManager : MonoBehaviour
{
    #region Save Event Types

    /// <summary>
    /// Passed to each observer's PreSaveGame so it knows what triggered the save.
    /// </summary>
    public enum SaveEventType
    {
        kAutoSave = 0,
        kEnterBackground = 1,
        kTriggeredByUser = 2,
        kEnvironmentChange = 3
    }

    #endregion

    #region Savegame Filenames

    /// <summary>Filename that should be used for manager game objects.</summary>
    public const string FILENAME_MANAGER = "Manager";

    /// <summary>Filename that should be used for global game objects.</summary>
    public const string FILENAME_GLOBAL_OBJECTS = "GlobalObjects";

    /// <summary>
    /// Filename that should be used for local environment specific game
    /// objects. Should be called with <see cref="GetFileNameForSpecificObject"/>.
    /// </summary>
    public const string FILENAME_SPECIFIC_OBJECTS = "SpecificObjects";

    /// <summary>Filename that should be used for local saved data on device.</summary>
    public const string FILENAME_LOCAL_DATA = "Local";

    /// <summary>
    /// This is the path to default savegames that should only be used, when
    /// there is no savegame on a device.
    /// </summary>
    private const string DEFAULT_SAVEGAME_PATH = "Assets/Resources/DefaultSaveGames";

    #endregion

    #region Enums, delegates

    public delegate void SaveGameDelegate();

    #endregion

    #region Types

    /// <summary>
    /// Types that are saved in <see cref="FILENAME_MANAGER"/>. As long as
    /// <see cref="SaveGameObject.SafeObject"/> returns true the
    /// <see cref="SaveGameManager"/> is going to save the game objects in
    /// <see cref="FILENAME_MANAGER"/>.
    /// </summary>
    private readonly Type[] MANAGER_CLASS_TYPES = { typeof(SaveGameObjectManager), typeof(SaveGameObjectItem) };

    /// <summary>
    /// Types that are saved in <see cref="FILENAME_GLOBAL_OBJECTS"/>. As long as
    /// <see cref="SaveGameObject.SafeObject"/> returns true the
    /// <see cref="SaveGameManager"/> is going to save the game objects in
    /// <see cref="FILENAME_GLOBAL_OBJECTS"/>.
    /// </summary>
    private readonly Type[] GLOBAL_CLASS_TYPES = { typeof(SaveGameObjectPoolGlobal) };

    /// <summary>
    /// Types that are saved in <see cref="FILENAME_SPECIFIC_OBJECTS"/>. As long as
    /// <see cref="SaveGameObject.SafeObject"/> returns true the
    /// <see cref="SaveGameManager"/> is going to save the game objects in
    /// <see cref="FILENAME_SPECIFIC_OBJECTS"/>.
    /// </summary>
    private readonly Type[] SPECIFIC_CLASS_TYPES = { typeof(SaveGameObjectOther), typeof(SaveGameObjectPoolSpecific) };

    /// <summary>
    /// Types that are saved in <see cref="FILENAME_LOCAL_DATA"/>. As long as
    /// <see cref="SaveGameObject.SafeObject"/> returns true the
    /// <see cref="SaveGameManager"/> is going to save the game objects in
    /// <see cref="FILENAME_LOCAL_DATA"/>.
    /// </summary>
    private readonly Type[] LOCAL_CLASS_TYPES = { typeof(SaveGameObjectManager) };

    /// <summary>
    /// All types that are registered for saving via the SaveGameManager.
    /// </summary>
    private readonly Type[] ALL_CLASS_TYPES = { typeof(SaveGameObjectManager), typeof(SaveGameObjectItem), typeof(SaveGameObjectOther), typeof(SaveGameObjectPoolGlobal), typeof(SaveGameObjectPoolSpecific) };

    #endregion

    #region Constants

    /// <summary>
    /// Retry delay in seconds after an autosave attempt is refused.
    /// </summary>
    private const float minSaveInterval = 60.0f;

    /// <summary>
    /// Delay in seconds after a successful autosave, and the minimum wait that any save through
    /// Save sets.
    /// </summary>
    private const float maxSaveInterval = 60.0f * 5.0f;

    #endregion

    #region Static Fields

    /// <summary>
    /// Created once by InitializeEncryption and shared by every encryptor and decryptor.
    /// </summary>
    private static byte[] rgbKey;
    private static byte[] rgbIV;
    private static DESCryptoServiceProvider key;

    #endregion

    #region Fields

    /// <summary>
    /// Gate for Save and SaveLocalSavegame, which do nothing while it is false; both set it to
    /// false while writing, so a nested save call returns without writing.
    /// </summary>
    public bool allowSave = true;
    /// <summary>Deactivates the auto save triggered by Unity.</summary>
    public bool shouldAutoSave = true;
    /// <summary>Encrypts the save game file, when a save is triggered.</summary>
    public bool enableEncryption = true;

    /// <summary>
    /// Counts down in Update; it starts at the long interval, so the first autosave comes five
    /// minutes after start.
    /// </summary>
    private float autoSaveTimer = 60.0f * 5.0f;

    public bool logLoadingStatus = true;

    [SerializeField]
    [Tooltip("If set the game is going to start a new game with no savegame.")]
    public bool startNewGame = false;

    [SerializeField]
    [Tooltip("Log that savings are executed. Set by editor script.")]
    public bool logSaving = false;

    /// <summary>
    /// Invoked during loading, one delegate per frame, after the save data is applied; it needs at
    /// least one subscriber by then, because its invocation list is read directly.
    /// </summary>
    public SaveGameDelegate OnFinishedLoading;
    public SaveGameDelegate OnReloadManager;
    /// <summary>
    /// Set once the loading screen is removed, and reported by FinishedLoading.
    /// </summary>
    private bool mFinishedLoading = false;
    private bool mInitialized = false;
    /// <summary>
    /// Real-time mark of the last logged loading phase, used to print each phase's duration.
    /// </summary>
    private float mTimestamp = 0.0f;

    public LoadingScreen mLoadingScreen;

    /// <summary>
    /// Notified before every save attempt, including attempts an authorizer later refuses.
    /// </summary>
    private List<ISaveGameObserver> mObserver = new List<ISaveGameObserver>();

    /// <summary>
    /// Any authorizer can refuse a save; files are written only if all of them agree.
    /// </summary>
    private List<ISaveGameAuthorizer> mAuthorizer = new List<ISaveGameAuthorizer>();

    /// <summary>Indicates, that the game was loaded successfully. No saving is happened until this is true.</summary>
    private bool mGameLoaded = false;

    #endregion

    #region Properties

    /// <summary>
    /// Set in Awake: true when the manager file (or the custom file) exists and startNewGame is
    /// off; it selects restore or new-game setup in LoadScene.
    /// </summary>
    public static bool loadedFromSavegame { get; private set; }

    #endregion

    private static string mInternalDataPath = string.Empty;
    private static string mExternalDataPath = string.Empty;
    /// <summary>
    /// Static, so a path set by LoadCustomSaveGame survives the reload of LoadingScene and is seen
    /// by the next Awake and LoadScene; it is cleared when loading finishes.
    /// </summary>
    private static string mCustomSaveGamePath = string.Empty;

    #region Public Methods

    // Use this for initialization
    private void Awake()
    {
        // The internal path comes from the Java application's getFilesDir, so this setup depends
        // on running on Android.
        AndroidJavaClass cls = new AndroidJavaClass("com.hg.android.cocos2dx.Application");
        AndroidJavaObject obj = cls.CallStatic<AndroidJavaObject>("getInstance");
        AndroidJavaObject fileObj = obj.Call<AndroidJavaObject>("getFilesDir");
        mInternalDataPath = fileObj.Call<string>("getAbsolutePath") + "/";
        mExternalDataPath = Application.persistentDataPath + "/";

        // A custom save path takes the place of the manager file when checking whether a save
        // exists.
        string path = ( string.IsNullOrEmpty(mCustomSaveGamePath) ? GetFilePath(SaveGameManager.FILENAME_MANAGER, false) : mCustomSaveGamePath );

        loadedFromSavegame = !startNewGame && File.Exists(path);

        BitmapManager.LoadResourceData();
    }

    private void Start()
    {
        // Keeps this instance from starting the load sequence twice.
        if ( !mInitialized )
        {
            mInitialized = true;
            GlobalGameObjects.ResetAllGameObjects();
            StartCoroutine(LoadScene());
        }
    }

    private static void InitializeEncryption()
    {
        // One-time setup on first use; later calls reuse the same provider and key bytes.
        if ( key == null )
        {
            key = new DESCryptoServiceProvider();
            // DES needs an 8-byte key and an 8-byte IV, so both strings must encode to exactly 8
            // ASCII bytes, or creating the transform fails.
            rgbKey = Encoding.ASCII.GetBytes("YOUR_KEY");
            rgbIV = Encoding.ASCII.GetBytes("YOUR_IV_");
        }
    }

    /// <summary>
    /// Returns the complete residual path to the default savegame.
    /// </summary>
    /// <param name="fileName">Filename of the to the determined savegame.</param>
    /// <returns>Complete residual path to the default savegame.</returns>
    public static string GetFilePathForDefaultSavegame(string fileName)
    {
        // No separator is added here because GetCompleteFileName already starts with one; e.g.
        // "Manager" gives DEFAULT_SAVEGAME_PATH + "/cns2_Manager.xml".
        return DEFAULT_SAVEGAME_PATH + GetCompleteFileName(fileName);
    }

    /// <summary>
    /// Reads use the internal directory when the file exists there and fall back to external;
    /// forceInternal, used by every write, always picks internal. A file that exists only
    /// externally is read from there until a save writes its internal copy.
    /// </summary>
    public static string GetFilePath(string fileName, bool forceInternal)
    {
        fileName = GetCompleteFileName(fileName);
        string internalPath = mInternalDataPath + fileName;
        string externalPath = mExternalDataPath + fileName;
        if ( forceInternal )
        {
            return internalPath;
        }
        else
        {
            if ( File.Exists(internalPath) )
            {
                return internalPath;
            }
            else
            {
                return externalPath;
            }
        }
    }

    /// <summary>
    /// Returns only the directory, with its trailing slash and no file name.
    /// </summary>
    public static string GetFilePath(bool forceInternal)
    {
        if ( forceInternal)
        {
            return mInternalDataPath;
        }
        
        return mExternalDataPath;
    }

    public static string GetFileNameForSpecificObject(Environments environment)
    {
        // The enum value's name is appended, so each environment gets its own file; e.g.
        // kUndefined gives "SpecificObjects_kUndefined".
        return FILENAME_SPECIFIC_OBJECTS + "_" + environment;
    }

    public static string GetCompleteFileName(string fileName)
    {
        // Adds the leading separator, the fixed prefix and the extension; e.g. "Local" becomes
        // "/cns2_Local.xml".
        return "/cns2_" + fileName + ".xml";
    }

    // Update is called once per frame
    private void Update()
    {
        // Uses scaled frame time, so the countdown stops while Time.timeScale is zero.
        autoSaveTimer -= UnityEngine.Time.deltaTime;
        if ( autoSaveTimer <= 0 )
        {
            // After a save the next autosave waits 300 seconds; after a refusal it retries in 60.
            if ( TryToAutosave() )
            {
                autoSaveTimer = maxSaveInterval;
            }
            else
            {
                autoSaveTimer = minSaveInterval;
            }
        }
    }

    public bool TryToAutosave()
    {
        // When called from Update the timer is at or below zero, so this check passes; called from
        // elsewhere, it saves only once the timer has dropped under 60 seconds. It returns true
        // even if an authorizer then refuses and nothing is written.
        if ( (autoSaveTimer < minSaveInterval) && allowSave && shouldAutoSave && mInitialized && mGameLoaded )
        {
            Save(SaveEventType.kAutoSave, true);
            return true;
        }

        return false;
    }

    private IEnumerator UpdateAsyncOperation(AsyncLoadOperation asyncOperation, float progressEnd)
    {
        // Starts from whatever the screen already shows, so each step fills the band from the
        // previous step's end to progressEnd; e.g. from 0.05 to 0.4, inner progress 0.5 shows
        // 0.225.
        float progressStart = mLoadingScreen.GetProgress();
        float maxOperationProgress = (progressEnd - progressStart);
        while ( !asyncOperation.isDone )
        {
            mLoadingScreen.SetProgress(progressStart + maxOperationProgress * asyncOperation.progress);
            yield return null;
        }

        // Snaps to the end of the band, since the inner operation's last reported progress may
        // stop short of it.
        mLoadingScreen.SetProgress(progressEnd);
    }

    private IEnumerator LoadScene()
    {
        yield return null;
        yield return null;

        // The previous run's flag is read before it is cleared, so a run that never reached the
        // end of LoadScene leaves false for the next start.
        Config.LastLoadSuccessful = DevicePrefs.GetBool("SuccessfullyLoaded");

        DevicePrefs.SetBool("SuccessfullyLoaded", false);
        DevicePrefs.Save();

        // Saving stays off for the whole load, and the earlier setting is restored at the end.
        bool allow = allowSave;
        allowSave = false;

        // We need to copy the default savegame in case there was no savegame on the
        // device.
        CopyDefaultSavegames();

        // Initialize the status log, which returns information, how long specific operations
        // do need.
        InitStatusLog();

        // Starts the fading from white to black screen.
        yield return StartCoroutine(StartFadeIn());

        // Starts the loading animation
        AsyncLoadOperation asyncOperation = new AsyncOperation_StartLoadingAnimation(mLoadingScreen);
        // Screen bands: up to 0.05 animation, 0.4 bundles, 0.425 pool, 0.5 scene, 0.525
        // animations, 0.9 save data, 1.0 delegates.
        yield return StartCoroutine(UpdateAsyncOperation(asyncOperation, 0.05f));

        LogStatus("SceneAnimations");

        // Load animation bundles
        asyncOperation = new AsyncOperation_LoadAssetBundles();
        yield return StartCoroutine(UpdateAsyncOperation(asyncOperation, 0.4f));

        LogStatus("AssetBundles");
        // Runs only after the bundles have loaded, and before the pool step starts.
        BitmapManager.LoadAssetBundleData();
        yield return null;

        // Load the object pool from Unity pasture scene.
        // We need to set the OP, because we iterate over the pasture object hierarchy
        // and reinitialize the pool objects.
        asyncOperation = new AsyncOperation_LoadObjectPool();

        yield return StartCoroutine(UpdateAsyncOperation(asyncOperation, 0.425f));

        LogStatus("ObjectPool");

        // Load environment
        asyncOperation = new AsyncOperation_LoadLevel();

        yield return StartCoroutine(UpdateAsyncOperation(asyncOperation, 0.5f));

        LogStatus("UnityScene");

        // Load animation file for the problem animation
        asyncOperation = new AsyncOperation_LoadAnimationFile();

        yield return StartCoroutine(UpdateAsyncOperation(asyncOperation, 0.525f));
        
        LogStatus("Animations");

        // Create Prefabs and find variables in the scene
        if ( !string.IsNullOrEmpty(mCustomSaveGamePath) )
        {
            // A custom path replaces the whole normal restore with a single file load.
            asyncOperation = new AsyncOperation_LoadCustomSavegame(mCustomSaveGamePath);
        }
        else
        {
            asyncOperation = new AsyncOperation_LoadPrefabsAndSavegame(loadedFromSavegame);
        }
        yield return StartCoroutine(UpdateAsyncOperation(asyncOperation, 0.9f));

        LogStatus("Prefabs and SaveGame");

        // Call all observers to signalize them that the savegame was loaded
        asyncOperation = new AsyncOperation_InvokeDelegates(OnFinishedLoading.GetInvocationList());
        yield return StartCoroutine(UpdateAsyncOperation(asyncOperation, 1.0f));

        LogStatus("Delegates");

        // Fade out loading screen
        yield return StartCoroutine(mLoadingScreen.FadeOutScreen(1.5f));

        // Cleanup loading screen
        mFinishedLoading = true;
        // mFinishedLoading is already true when the screen is removed.
        mLoadingScreen.Remove();
        mLoadingScreen = null;

        FinishStatusLog();

        yield return null;

        // Clearing the static path makes the next LoadingScene load use the normal save files
        // again.
        mCustomSaveGamePath = string.Empty;
        allowSave = allow;
        // Only from this point on can Save and SaveLocalSavegame write.
        mGameLoaded = true;

        // Success is recorded only after every step above has completed.
        DevicePrefs.SetBool("SuccessfullyLoaded", true);
        DevicePrefs.Save();
    }

    private void InitStatusLog()
    {
        if ( logLoadingStatus )
        {
            mTimestamp = Time.realtimeSinceStartup;
            UnityEngine.Debug.Log(string.Format("Started loading {0} at {1:0.00}.", (loadedFromSavegame ? "from savegame" : "new game"), mTimestamp));
        }
    }

    private void LogStatus(string identifier)
    {
        if ( logLoadingStatus )
        {
            float time = Time.realtimeSinceStartup;
            // Prints the time since the previous mark and moves the mark forward, so each phase is
            // timed separately.
            UnityEngine.Debug.Log(string.Format("Loading {0} took {1:0.00} seconds.", identifier, (time - mTimestamp)));
            mTimestamp = time;
        }
    }

    private void FinishStatusLog()
    {
        if ( logLoadingStatus )
        {
            mTimestamp = Time.realtimeSinceStartup;
            UnityEngine.Debug.Log(string.Format("Finished loading at {0:0.00}.", mTimestamp));
            mTimestamp = 0.0f;
        }
    }

    /// <summary>Starts the fade in through the loading screen.</summary>
    private IEnumerator StartFadeIn()
    {
        yield return null;
        yield return null;

        // Waits for the fade length that the loading screen returns before the load steps begin.
        float delay = mLoadingScreen.StartFadeIn();
        yield return StartCoroutine(Helper.WaitForRealSeconds(delay));
    }

    public void CopyDefaultSavegames()
    {
        // For each Environments value with no internal file, seeds that file from the default in
        // Resources; existing files, and environments without a bundled default, are left
        // untouched.
        Environments[] environments = (Environments[])Enum.GetValues(typeof(Environments));
        for ( int i = 0; i < environments.Length; ++i )
        {
            string path = GetFilePath(GetFileNameForSpecificObject(environments[i]), true);
            if ( !File.Exists(path) )
            {
                TextAsset defaultSavegame = Resources.Load<TextAsset>("DefaultSaveGames/cns2_" + GetFileNameForSpecificObject(environments[i]));
                if ( defaultSavegame != null )
                {
                    using ( FileStream fs = File.Create(path) )
                    {
                        // Encrypted with the same key and setting as regular saves.
                        byte[] text = new UTF8Encoding(true).GetBytes(defaultSavegame.text);
                        if ( enableEncryption )
                        {
                            using ( CryptoStream encryptStream = new CryptoStream(fs, GetEncryptionKey(), CryptoStreamMode.Write) )
                            {
                                encryptStream.Write(text, 0, text.Length);
                            }
                        }
                        else
                        {
                            fs.Write(text, 0, text.Length);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes a decrypted copy next to the file, with "_plain" inserted before ".xml", and returns
    /// its path; the source file is left as it is. For an empty path or any error it logs and
    /// returns an empty string.
    /// </summary>
    public string DecryptToFile(string filepath)
    {
        if ( filepath == string.Empty )
        {
            UnityEngine.Debug.LogError("Error during deserialization:\nEmpty filepath");
            return string.Empty;
        }

        try
        {
            // Replace changes every ".xml" in the path, not only the extension.
            string plainXmlFilepath = filepath.Replace(".xml", "_plain.xml");
            using ( FileStream fs = new FileStream(filepath, FileMode.Open) )
            {
                using ( CryptoStream decryptStream = new CryptoStream(fs, GetDecryptionKey(), CryptoStreamMode.Read) )
                {
                    using ( FileStream fileout = File.Create(plainXmlFilepath) )
                    {
                        // Copies byte by byte until ReadByte returns -1 at the end of the stream.
                        int ch = decryptStream.ReadByte();
                        while ( ch != -1 )
                        {
                            fileout.WriteByte((byte)ch);
                            ch = decryptStream.ReadByte();
                        }
                    }
                }
            }

            UnityEngine.Debug.Log("Save decrypted file to: " + plainXmlFilepath);

            return plainXmlFilepath;
        }
        catch ( Exception e )
        {
            UnityEngine.Debug.LogError("Error during deserialization:\n" + e.Message);
        }

        return string.Empty;
    }

    public void ReloadGlobalObjects()
    {
        // allowSave is off during the reload, so any Save triggered while loading returns without
        // writing; afterwards it is set to true, not to its earlier value.
        allowSave = false;
        SaveGameDeserializer saveGameDeserializer = new SaveGameDeserializer();
        saveGameDeserializer.LoadGame(SaveGameManager.GetFilePath(SaveGameManager.FILENAME_GLOBAL_OBJECTS, false));
        allowSave = true;
    }

    public void ReloadSpecificObjectsForEnvironment(Environments currentEnvironment)
    {
        allowSave = false;
        SaveGameDeserializer saveGameDeserializer = new SaveGameDeserializer();
        saveGameDeserializer.LoadGame(SaveGameManager.GetFilePath( SaveGameManager.GetFileNameForSpecificObject(currentEnvironment), false));
        allowSave = true;
    }

    public void ReloadGame()
    {
        StartCoroutine(ReloadGameInternal());
    }

    /// <summary>
    /// Fades to white over 1.5 seconds, resets global objects, pools all SaveGameObjectPool objects
    /// and reloads LoadingScene, which runs the whole load sequence again.
    /// </summary>
    private IEnumerator ReloadGameInternal()
    {
        allowSave = false;

        float fadeDuration = 1.5f;
        GlobalGameObjects.UICamera.GetComponent<CameraEffect>().FadeToColor(Constant.Color.white, fadeDuration, 250, true, true);
        yield return StartCoroutine(Helper.WaitForRealSeconds(fadeDuration));

        GlobalGameObjects.CameraController.HideAdBanner(true);
        GlobalGameObjects.ResetAllGameObjects();
        ObjectPool.GetInstance().PoolAllObjects<SaveGameObjectPool>();
        SceneManager.LoadScene("LoadingScene");

        allowSave = true;
    }

    public bool FinishedLoading()
    {
        return mFinishedLoading;
    }

    private void OnApplicationPause(bool isPaused)
    {
        // Only the pausing transition saves, not resuming; because of allowSave and mGameLoaded, a
        // pause during loading writes nothing.
        if ( isPaused )
        {
            Save(SaveEventType.kEnterBackground, true);

            DevicePrefs.Save();
        }
    }

    private void OnApplicationQuit()
    {
        // Same save as going to the background.
        Save(SaveEventType.kEnterBackground, true);

        DevicePrefs.Save();
    }

    /// <summary>
    /// Writes one unencrypted file of every registered type to a folder below
    /// GetExternalStorageDirectory, adding ".xml" if missing; it skips the observer, authorizer and
    /// mGameLoaded checks of normal saves.
    /// </summary>
    public void SaveCustomFile(string fileName, params Type[] attributes)
    {
        if ( !fileName.EndsWith(".xml") )
        {
            fileName = fileName + ".xml";
        }
        string dir = galrerel.Framework.GetExternalStorageDirectory() + "/TalriTia/";
        if ( !dir.EndsWith("/") )
        {
            dir = dir + '/';
        }

        // CreateDirectory does nothing if the folder already exists.
        Directory.CreateDirectory(dir);
        allowSave = false;
        SaveGameSerializer saveGameSerializer = new SaveGameSerializer();
        CreateSaveFile(saveGameSerializer, dir + fileName, ALL_CLASS_TYPES, false, attributes);
        allowSave = true;
    }

    /// <summary>
    /// Rewrites only the local data file, with the same observer and authorizer checks as Save, but
    /// leaves the autosave timer alone.
    /// </summary>
    public void SaveLocalSavegame(SaveEventType saveType, bool encrypt)
    {
        if ( allowSave && mGameLoaded )
        {
            for ( int i = 0; i < mObserver.Count; i++ )
            {
                mObserver[i].PreSaveGame(saveType);
            }

            for ( int i = 0; i < mAuthorizer.Count; i++ )
            {
                // Any authorizer returning false leaves allowSave false, so no file is written;
                // every authorizer is still asked.
                allowSave &= mAuthorizer[i].AllowSaveGame();
            }

            if ( allowSave )
            {
                allowSave = false;
                SaveGameSerializer saveGameSerializer = new SaveGameSerializer();
                CreateSaveFile(saveGameSerializer, GetFilePath(FILENAME_LOCAL_DATA, true), LOCAL_CLASS_TYPES, enableEncryption && encrypt, new Type[] { typeof(LocalSaveGameValue) });
            }

            // Reset to true whatever the vote was, so one refusal does not block later saves.
            allowSave = true;
        }
    }

    public void Save(SaveEventType saveType, bool encrypt)
    {
        // Regular saves write the values marked with SaveGameValue; the local file is the
        // exception.
        Save(saveType, encrypt, typeof(SaveGameValue));
    }

    private void Save(SaveEventType saveType, bool encrypt, params Type[] attributes)
    {
        // A null or empty attribute list aborts before any observer is notified.
        if ( attributes == null || attributes.Length == 0 )
        {
            UnityEngine.Debug.LogWarning("No attributes specified, that should be saved. Abort saving.");
            return;
        }

        if ( allowSave && mGameLoaded )
        {
            for ( int i = 0; i < mObserver.Count; i++ )
            {
                mObserver[i].PreSaveGame(saveType);
            }

            for ( int i = 0; i < mAuthorizer.Count; i++ )
            {
                allowSave &= mAuthorizer[i].AllowSaveGame();
            }

            if ( allowSave )
            {
                allowSave = false;
                // Every save that gets this far pushes the next autosave to at least 300 seconds
                // away.
                autoSaveTimer = Mathf.Max(autoSaveTimer, maxSaveInterval);

                // Only the current environment's specific file is written; other environments keep
                // their last saved file.
                Environments environment = GlobalGameObjects.EnvironmentsManager.CurrentEnvironment;

                SaveGameSerializer saveGameSerializer = new SaveGameSerializer();
                // One serializer writes all four files in turn, each with its own type list; the
                // local file always uses LocalSaveGameValue instead of the passed attributes.
                CreateSaveFile(saveGameSerializer, GetFilePath(FILENAME_MANAGER, true), MANAGER_CLASS_TYPES, enableEncryption && encrypt, attributes);
                CreateSaveFile(saveGameSerializer, GetFilePath(FILENAME_GLOBAL_OBJECTS, true), GLOBAL_CLASS_TYPES, enableEncryption && encrypt, attributes);
                CreateSaveFile(saveGameSerializer, GetFilePath(GetFileNameForSpecificObject(environment), true), SPECIFIC_CLASS_TYPES, enableEncryption && encrypt, attributes);
                CreateSaveFile(saveGameSerializer, GetFilePath(FILENAME_LOCAL_DATA, true), LOCAL_CLASS_TYPES, enableEncryption && encrypt, new Type[] { typeof(LocalSaveGameValue) });
            }

            allowSave = true;
        }
    }

    /// <summary>
    /// Each call returns a new transform built from the shared key and IV.
    /// </summary>
    public static ICryptoTransform GetEncryptionKey()
    {
        InitializeEncryption();
        ICryptoTransform cryptoTransform = key.CreateEncryptor(rgbKey, rgbIV);
        return cryptoTransform;
    }

    public static ICryptoTransform GetDecryptionKey()
    {
        InitializeEncryption();
        ICryptoTransform cryptoTransform = key.CreateDecryptor(rgbKey, rgbIV);
        return cryptoTransform;
    }

    /// <summary>
    /// Serializes the given types, writes the bytes to a "_tmp" file and only then replaces the
    /// target, so a failure during writing leaves the previous file in place. Errors are logged and
    /// not thrown, so callers cannot tell a failed save from a successful one.
    /// </summary>
    public static void CreateSaveFile(SaveGameSerializer serializer, string filename, Type[] types, bool encrypt, params Type[] attributes)
    {
        try
        {
            string tmpFilename = filename.Replace(".xml", "_tmp.xml");
            // The whole serialized text is held in memory before anything is written.
            byte[] text = new UTF8Encoding(true).GetBytes(serializer.SaveGame(types, attributes));
            using ( FileStream fs = File.Create(tmpFilename) )
            {
                if ( encrypt )
                {
                    using ( CryptoStream encryptStream = new CryptoStream(fs, GetEncryptionKey(), CryptoStreamMode.Write) )
                    {
                        encryptStream.Write(text, 0, text.Length);
                    }
                }
                else
                {
                    fs.Write(text, 0, text.Length);
                }
            }

            // File.Delete does not throw when the file is missing, so the first save of a file
            // works too.
            File.Delete(filename);
            File.Move(tmpFilename, filename);

            // Logs when no manager is registered, or when the registered one has logSaving on.
            if ( GlobalGameObjects.SaveGameManager == null || GlobalGameObjects.SaveGameManager.logSaving )
            {
                UnityEngine.Debug.Log("saved to " + filename);
            }
        }
        catch ( Exception e )
        {
            UnityEngine.Debug.LogError("Error saving game at path: " + filename + "\n" + e.Message);
        }
    }

    public void DeleteSavegame()
    {
        // Removes the manager, global and every environment file from the internal directory; the
        // local data file and any external copies stay.
        File.Delete(GetFilePath(FILENAME_MANAGER, true));
        File.Delete(GetFilePath(FILENAME_GLOBAL_OBJECTS, true));
        Environments[] environments = (Environments[])Enum.GetValues(typeof(Environments));
        for ( int i = 0; i < environments.Length; ++i )
        {
            File.Delete(GetFilePath(GetFileNameForSpecificObject(environments[i]), true));
        }
    }

    public void AddObserver(ISaveGameObserver observer)
    {
        // Duplicates are ignored, so each observer is notified once per save.
        if ( !mObserver.Contains(observer))
        {
            mObserver.Add(observer);
        }
    }

    public void RemoveObserver(ISaveGameObserver observer)
    {
        if ( mObserver.Contains(observer))
        {
            mObserver.Remove(observer);
        }
    }

    public void AddAuthorizer(ISaveGameAuthorizer authorizer)
    {
        // Duplicates are ignored, so each authorizer votes once per save.
        if ( !mAuthorizer.Contains(authorizer))
        {
            mAuthorizer.Add(authorizer);
        }
    }

    public void RemoveAuthorizer(ISaveGameAuthorizer authorizer)
    {
        if ( mAuthorizer.Contains(authorizer) )
        {
            mAuthorizer.Remove(authorizer);
        }
    }

    /// <summary>
    /// Stores the full path in the static field and reloads LoadingScene; the next Awake and
    /// LoadScene pick the path up and load only that file.
    /// </summary>
    public void LoadCustomSaveGame(string fileName)
    {
        if ( !fileName.EndsWith(".xml") )
        {
            fileName = fileName + ".xml";
        }
        string customSavegamePath = galrerel.Framework.GetExternalStorageDirectory() + "/TalriTia/";
        if ( !customSavegamePath.EndsWith("/") )
        {
            customSavegamePath = customSavegamePath + '/';
        }
        mCustomSaveGamePath = customSavegamePath + fileName;

        SceneManager.LoadScene("LoadingScene");
    }

    #endregion
}
