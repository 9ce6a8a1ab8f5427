/*
 * Defines the steps of the loading sequence as AsyncLoadOperation subclasses, each with an
 * IEnumerator Update that moves progress from 0 to 1 as it works. A caller creates one step, polls
 * its isDone and progress, and maps that progress onto its own range. Some constructors already do
 * work, so creating a step starts it. Steps do not pass data to each other. They share global
 * state instead: the asset bundle manager, the object pool, the save files and the current
 * environment. For that reason they must run in the order the caller uses.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// This async operation start the loading animation.
/// </summary>
public class AsyncOperation_StartLoadingAnimation : AsyncLoadOperation
{
    /// <summary>
    /// Length in seconds that the loading screen reports when the animation starts.
    /// </summary>
    private float mDuration;
    private float mTimer;

    public AsyncOperation_StartLoadingAnimation(LoadingScreen loadingScreen)
    {
        // The animation starts here at construction, not when Update first runs.
        mDuration = loadingScreen.StartAnimation();
        mTimer = 0.0f;
    }

    public override IEnumerator Update()
    {
        while ( progress < 1.0f )
        {
            // Clamping the timer to the duration makes progress land on exactly 1.0, which ends
            // the loop; e.g. 0.9 + 0.2 against a 1.0 duration gives 1.0, not 1.1.
            mTimer = Mathf.Min(mTimer + RealTimesystem.RealDeltaTime, mDuration);
            progress = mTimer / mDuration;
            yield return null;
        }
    }
}

/// <summary>
/// This async operation loads all asset bundles and checks for the correct file
/// in the resource folder (e.g. Resource_1140.data).
/// </summary>
public class AsyncOperation_LoadAssetBundles : AsyncLoadOperation
{
    /// <summary>
    /// Bundle names are loaded in this order, and their count sets each bundle's equal share of the
    /// 0.2 to 1.0 progress band.
    /// </summary>
    private string[] mBundlesToLoad;

    public AsyncOperation_LoadAssetBundles()
    {
        SaveGameDeserializer deserializer = new SaveGameDeserializer();
        // The definition and the environment are read from the saved local and manager files
        // before any save is applied, with string.Empty and kUndefined passed as defaults.
        string assetBundleDefinition = deserializer.TryGetValue(SaveGameManager.GetFilePath(SaveGameManager.FILENAME_LOCAL_DATA, false), "CurrentAssetBundleDefinition", string.Empty);
        Environments lastEnvironment = deserializer.TryGetValue(SaveGameManager.GetFilePath(SaveGameManager.FILENAME_MANAGER, false), "CurrentEnvironment", Environments.kUndefined);

        AssetBundleManager.instance.AutoDetectDefinition(assetBundleDefinition);
        // The bundle type follows the last saved environment, so the bundles match the environment
        // that the save will restore.
        AssetBundleManager.instance.SetBundleType(EnvironmentsManager.GetAssetBundleTypeForEnvironment(lastEnvironment));
        mBundlesToLoad = new string[] { "scenes", "data", "shopitems", "prefabs", "particles", "particles_variants", "lookuptexturedata" };
    }

    public override IEnumerator Update()
    {
        // Progress marks: 0.1 after initialization, 0.2 after unloading, and the remaining 0.8
        // spread over the bundle loads.
        yield return AssetBundleManager.instance.Initialze();
        progress = 0.1f;

        // Unload all previous loaded data bundles. Assets are reloaded and refreshed
        // because we want to refresh them after language changes and in the past
        // frequently there were material and texture differences, which could be
        // only removed by reloading the game.
        yield return AssetBundleManager.instance.UnloadBundles();
        progress = 0.2f;

        for ( int i = 0; i < mBundlesToLoad.Length; ++i )
        {
            AsyncLoadOperation asyncOperation = AssetBundleManager.instance.LoadBundle(mBundlesToLoad[i]);

            // Continue with loading, when the async operation is done
            while ( !asyncOperation.isDone )
            {
                // Each bundle gets an equal slice of 0.8, offset by the bundles already finished;
                // e.g. with 7 bundles, i = 2 and the bundle half done gives 0.2 + 0.8 * (2/7 +
                // 0.5/7) ≈ 0.486.
                progress = 0.2f + 0.8f * ( (float)i / (float)mBundlesToLoad.Length + asyncOperation.progress * ( 1.0f / mBundlesToLoad.Length ) );
                yield return null;
            }
        }

        // Set after the loop because progress inside it changes only while a bundle is still
        // loading, so the last value there stays below 1.
        progress = 1.0f;

        // Set shared static materials
        AssetBundleManager.instance.SetupMaterialReference("materials", "matCloud", "spritesheets", "clouds");
        AssetBundleManager.instance.SetupMaterialReference("materials", "matShadowAtlas", "spritesheets", "shadows");
        AssetBundleManager.instance.SetupMaterialReference("materials", "PuddleMaterial", "spritesheets", "puddles");
    }
}

/// <summary>
/// This async operation instantiate all pool objects in scene.
/// </summary>
public class AsyncOperation_LoadObjectPool : AsyncLoadOperation
{
    public AsyncOperation_LoadObjectPool()
    {
        // On a repeated load, the existing pool is reset before it is initialized again.
        if ( ObjectPool.isInitialized )
        {
            ObjectPool.GetInstance().Reset();
        }
    }

    public override IEnumerator Update()
    {
        while ( progress < 1.0f )
        {
            // Initialize is called once per frame and returns its completion fraction; the loop
            // ends once it reports 1.0 or more.
            progress = ObjectPool.GetInstance().Initialize(false);
            yield return null;
        }
    }
}

/// <summary>
/// This async operation loads the Pasture unity game scene.
/// </summary>
public class AsyncOperation_LoadLevel : AsyncLoadOperation
{
    public AsyncOperation_LoadLevel()
    {
    }

    public override IEnumerator Update()
    {
        // The Pasture scene is added next to the loading scene instead of replacing it.
        UnityEngine.AsyncOperation asyncLevelLoad = SceneManager.LoadSceneAdditiveAsync("Pasture");

        while ( !asyncLevelLoad.isDone )
        {
            progress = asyncLevelLoad.progress;
            yield return null;
        }
        
        // The scene operation's progress is not guaranteed to read 1.0 when isDone turns true, so
        // the final value is set here.
        progress = 1.0f;
    }
}

/// <summary>
/// This async operation loads the animations.
/// </summary>
public class AsyncOperation_LoadAnimationFile : AsyncLoadOperation
{
    public AsyncOperation_LoadAnimationFile()
    {
    }

    public override IEnumerator Update()
    {
        // Runs in one go within a single frame; the yield lets that frame end before the step
        // reports completion.
        Animations.Init();
        yield return null;

        progress = 1.0f;
    }
}

/// <summary>
/// This async operation creates all prefabs and assigns variables from the current
/// loaded savegame.
/// </summary>
public class AsyncOperation_LoadPrefabsAndSavegame : AsyncLoadOperation
{
    /// <summary>
    /// Chooses between restoring the save files and setting up a new game.
    /// </summary>
    private bool mLoadedFromSavegame;

    public AsyncOperation_LoadPrefabsAndSavegame(bool loadedFromSavegame)
    {
        mLoadedFromSavegame = loadedFromSavegame;
    }

    public override IEnumerator Update()
    {
        SaveGameDeserializer deserializer = new SaveGameDeserializer();
        // Restore order: local data, then manager data, then the pool is rebuilt, then global
        // objects are applied to the rebuilt pool.
        if ( mLoadedFromSavegame )
        {
            deserializer.LoadGame(SaveGameManager.GetFilePath(SaveGameManager.FILENAME_LOCAL_DATA, false));
            yield return null;

            progress = 0.1f;

            deserializer.LoadGame(SaveGameManager.GetFilePath(SaveGameManager.FILENAME_MANAGER, false));
            yield return null;

            progress = 0.2f;

            AsyncLoadOperation asyncOperation = ObjectPool.GetInstance().ReloadObjectPool();
            // Maps the pool reload onto the band from the current 0.2 up to 0.8.
            yield return StartCoroutine(UpdateAsyncOperation(asyncOperation, 0.8f));

            deserializer.LoadGame(SaveGameManager.GetFilePath(SaveGameManager.FILENAME_GLOBAL_OBJECTS, false));
            yield return null;
    
            progress = 0.9f;
        }
        else
        {
            AsyncLoadOperation asyncOperation = ObjectPool.GetInstance().ReloadObjectPool();
            yield return StartCoroutine(UpdateAsyncOperation(asyncOperation, 0.8f));

            // New game: every type in this assembly derived, directly or indirectly, from
            // SaveGameValueBase is collected (the base itself is excluded) and handed to each
            // scene component that implements ISavegameSerializeable.
            List<Type> attributes = new List<Type>();
            Type[] types = this.GetType().Assembly.GetTypes();
            for ( int i = 0; i < types.Length; ++i )
            {
                if ( types[i].IsSubclassOf(typeof(SaveGameValueBase)) )
                {
                    attributes.Add(types[i]);
                }
            }

            // FindObjectsOfType returns only active objects, so components on inactive objects get
            // no OnLoad call.
            MonoBehaviour[] monobehaviours = GameObject.FindObjectsOfType<MonoBehaviour>();
            for ( int i = 0; i < monobehaviours.Length; ++i )
            {
                ISavegameSerializeable iss = monobehaviours[i] as ISavegameSerializeable;
                if ( iss != null )
                {
                    iss.OnLoad(attributes);
                }
            }

            yield return null;
    
            progress = 0.9f;
        }

        // Both branches end here; the environment-specific file is loaded for whatever environment
        // is current after the steps above, e.g. "SpecificObjects_kUndefined" for kUndefined.
        Environments environment = GlobalGameObjects.EnvironmentsManager.CurrentEnvironment;
        deserializer.LoadGame(SaveGameManager.GetFilePath(SaveGameManager.GetFileNameForSpecificObject(environment), false));
        yield return null;

        progress = 1.0f;
    }

    /// <summary>
    /// Rescales the inner operation's 0..1 progress into the range from the current progress to
    /// progressEnd; e.g. from 0.2 to 0.8, inner progress 0.5 gives 0.5. When isDone turns true it
    /// stops without setting progressEnd, so the next assignment moves progress on.
    /// </summary>
    private IEnumerator UpdateAsyncOperation(AsyncLoadOperation asyncOperation, float progressEnd)
    {
        float progressStart = progress;
        float maxOperationProgress = (progressEnd - progressStart);
        while ( !asyncOperation.isDone )
        {
            progress = progressStart + maxOperationProgress * asyncOperation.progress;
            yield return null;
        }
    }
}

/// <summary>
/// This async operation loads from a specific customized savegame.
/// </summary>
public class AsyncOperation_LoadCustomSavegame : AsyncLoadOperation
{
    /// <summary>
    /// Full path of the one file this step loads; no other save file is read.
    /// </summary>
    private string mCustomSavegamePath = string.Empty;

    public AsyncOperation_LoadCustomSavegame(string customSavegamePath)
    {
        mCustomSavegamePath = customSavegamePath;
    }

    public override IEnumerator Update()
    {
        SaveGameDeserializer deserializer = new SaveGameDeserializer();
        deserializer.LoadGame(mCustomSavegamePath);
        yield return null;

        progress = 1.0f;
    }
}

/// <summary>
/// This async operation invokes all subscribed delegates over time.
/// </summary>
public class AsyncOperation_InvokeDelegates : AsyncLoadOperation
{
    private Delegate[] mDelegates;
    private int mIteratorIndex;

    /// <summary>
    /// The array is kept as passed, and invocation follows its order.
    /// </summary>
    public AsyncOperation_InvokeDelegates(Delegate[] delegates)
    {
        mDelegates = delegates;
        mIteratorIndex = 0;
    }

    public override IEnumerator Update()
    {
        // One delegate runs per frame, so the handlers are spread over frames; an empty array
        // skips the loop and progress goes straight to 1. E.g. with 4 delegates, progress reads
        // 0.25, 0.5, 0.75 and then 1.0.
        while ( mIteratorIndex < mDelegates.Length )
        {
            // DynamicInvoke passes no arguments, so each delegate must take none; an exception
            // from one propagates out of Update and the remaining delegates are not run.
            mDelegates[mIteratorIndex].DynamicInvoke();
            
            ++mIteratorIndex;
            progress = (float)mIteratorIndex / (float)mDelegates.Length;

            yield return null;
        }

        progress = 1.0f;
    }
}
