/*
 * Keeps the set of selectable game worlds, their lock and unlock state and which one is current,
 * and runs the staged change from one world to another. EnvironmentsManager looks up
 * EnvironmentData entries by Environments key through a lazily built dictionary. It saves their
 * state through text-valued properties. SetEnvironment starts a single coroutine that fades the
 * screen, swaps the active world, reloads asset bundles and pooled objects, and fades back. OnLoad
 * runs that coroutine in forced mode to restore the saved world without the visible transition.
 * EnvironmentData holds each world's settings and moves through the locked, buyable, available and
 * active states.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using galrerel;

public class EnvironmentsManager : MonoBehaviour, ISaveGameAuthorizer, ISavegameSerializeable
{
    /// <summary>
    /// The current world key, stored by the save system; OnLoad passes it back to SetEnvironment to
    /// rebuild the scene.
    /// </summary>
    [SaveGameValue]
    public Environments CurrentEnvironment
    {
        get
        {
            return mCurrentEnvironment;
        }
        set
        {
            mCurrentEnvironment = value;
        }
    }

    /// <summary>
    /// Writes one "key,state" line per dictionary entry using enum names, for example
    /// "kFarm,kStateActive\n".
    /// </summary>
    [SaveGameValue]
    public string EnvironmentStates
    {
        get
        {
            InitDictionary();

            string environmentStates = string.Empty;
            foreach (KeyValuePair<Environments, EnvironmentData> pair in mDict)
            {
                environmentStates += pair.Key + "," + pair.Value.GetState() + "\n";
            }

            return environmentStates;
        }
        set
        {
            // Built here too, because the setter writes into dictionary entries that may not exist
            // yet.
            InitDictionary();

            // Both parts of each line are parsed as enum names, so an unknown name makes
            // Enum.Parse throw. Keys with no dictionary entry are skipped, and entries absent from
            // the text keep their state.
            string[] environmentsStates = value.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < environmentsStates.Length; i++)
            {
                string[] parameter = environmentsStates[i].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                Environments env = (Environments)Enum.Parse(typeof(Environments), parameter[0]);
                if (mDict.ContainsKey(env))
                {
                    EnvironmentData.State state = (EnvironmentData.State)Enum.Parse(typeof(EnvironmentData.State), parameter[1]);
                    mDict[env].SetState(state);
                }
            }
        }
    }

    /// <summary>
    /// Same line format as EnvironmentStates, but the second field is the unseen-unlock flag as
    /// written by bool.ToString, "True" or "False".
    /// </summary>
    [SaveGameValue]
    public string EnvironmentUnseenUnlocks
    {
        get
        {
            InitDictionary();

            string environmentUnseenUnlocks = string.Empty;
            foreach (KeyValuePair<Environments, EnvironmentData> pair in mDict)
            {
                environmentUnseenUnlocks += pair.Key + "," + pair.Value.HasUnseenUnlock() + "\n";
            }

            return environmentUnseenUnlocks;
        }
        set
        {
            InitDictionary();

            string[] environmentsStates = value.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < environmentsStates.Length; i++)
            {
                string[] parameter = environmentsStates[i].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                Environments env = (Environments)Enum.Parse(typeof(Environments), parameter[0]);
                if (mDict.ContainsKey(env))
                {
                    bool unseenUnlock = bool.Parse(parameter[1]);
                    // Only a true flag is applied; a false line leaves the entry's current flag
                    // untouched, since nothing here clears it.
                    if (unseenUnlock)
                    {
                        mDict[env].SetUnseenUnlock();
                    }
                }
            }
        }
    }

    /// <summary>
    /// The getter adds the minutes since mEnvironmentStartTime to the stored count, with
    /// Convert.ToInt32 rounding to nearest: a stored 10 plus 2.6 elapsed minutes gives 13. The
    /// setter replaces only the stored part.
    /// </summary>
    [SaveGameValue]
    public int MinutesInEnvironment
    {
        get
        {
            return _minutesInEnvironment + Convert.ToInt32((DateTime.Now - mEnvironmentStartTime).TotalMinutes);
        }
        set
        {
            _minutesInEnvironment = value;
        }
    }

    /// <summary>
    /// Counts non-forced world changes; EnvironmentChangeAnimation raises it and shows a popup when
    /// it equals 1.
    /// </summary>
    [SaveGameValue]
    public int TimesEnvironmentWasChanged
    {
        get
        {
            return mTimesEnvironmentWasChanged;
        }
        set
        {
            mTimesEnvironmentWasChanged = value;
        }
    }

    /// <summary>
    /// Returns kWinter in December and January and kUndefined otherwise;
    /// EnvironmentData.GetFinalPrice halves the price of the returned world.
    /// </summary>
    public static Environments GetHighlightedEnvironment(){
        int month = DateTime.Today.Month;
        if((month == 12) || (month == 1)){
            return Environments.kWinter;
        }
        return Environments.kUndefined;
    }
        
    private Environments mCurrentEnvironment;
    private int _minutesInEnvironment;
    private int mTimesEnvironmentWasChanged;
    /// <summary>
    /// Start of the span that MinutesInEnvironment adds on; reset at each non-forced change.
    /// </summary>
    private DateTime mEnvironmentStartTime = DateTime.Now;

    // For internal use.
    public Environments startEnvironment = Environments.kFarm;
    /// <summary>
    /// Each entry's environmentType must be unique, because InitDictionary adds them with
    /// Dictionary.Add, which throws on a duplicate key.
    /// </summary>
    public EnvironmentData[] environments;
    /// <summary>
    /// Holds the same EnvironmentData objects as the environments array, so state changed through
    /// either one is seen by both.
    /// </summary>
    private Dictionary<Environments, EnvironmentData> mDict;
    public Action<bool> OnEnvironmentChanged;
    public Action OnEnvironmentUnlocked;

    /// <summary>
    /// Fills mDict only once; later calls do nothing, so entries added to environments afterwards
    /// are not picked up.
    /// </summary>
    private void InitDictionary()
    {
        if (mDict == null)
        {
            mDict = new Dictionary<Environments, EnvironmentData>(new EnvironmentsComparer());
            for (int i = 0; i < environments.Length; i++)
            {
                mDict.Add(environments[i].environmentType, environments[i]);
            }
        }
    }

    /// <summary>
    /// Indexes mDict directly, so a key with no entry throws KeyNotFoundException instead of
    /// returning null.
    /// </summary>
    public EnvironmentData GetEnvironmentData(Environments environment)
    {
        InitDictionary();

        return mDict[environment];
    }

    public EnvironmentData GetCurrentEnvironmentData()
    {
        InitDictionary();

        return mDict[CurrentEnvironment];
    }

    /// <summary>
    /// Holds the running change coroutine; while it is non-null, SetEnvironment refuses new
    /// requests.
    /// </summary>
    private IEnumerator mEnvironmentChangeAction = null;

    /// <summary>
    /// Background instance from SpawnBackground, destroyed at the next swap.
    /// </summary>
    private GameObject mBackground;
    private Material mGroundMaterial;

    public delegate void AnimationDelegate();
    /// <summary>
    /// Multicast callbacks from RegisterToFadeAnimations. FadeInFinished runs before the worlds
    /// swap, and FadeOutFinished runs after the fade back. Both are cleared when each change ends.
    /// </summary>
    private AnimationDelegate FadeInFinished;
    private AnimationDelegate FadeOutFinished;

    /// <summary>
    /// Registers as a save authorizer so the save manager can query AllowSaveGame; OnDestroy
    /// removes it again.
    /// </summary>
    void Start()
    {
        SaveGameManager sm = GlobalGameObjects.SaveGameManager;
        if (sm != null)
        {
            sm.AddAuthorizer(this);
        }
    }

    void OnDestroy()
    {
        SaveGameManager sm = GlobalGameObjects.SaveGameManager;
        if (sm != null)
        {
            sm.RemoveAuthorizer(this);
        }
    }

    /// <summary>
    /// Forced skips the same-world and kUndefined checks and the menu-button hiding.
    /// EnvironmentChangeAnimation then also skips the fades, bundle reloads and input blocking.
    /// </summary>
    public void SetEnvironment(Environments environment, bool forced = false)
    {
        if (mEnvironmentChangeAction != null)
        {
            // there is already an action queued or running. Don't execute
            return;
        }

        // For example, asking for kFarm while kFarm is current does nothing unless forced.
        if (!forced && (CurrentEnvironment == environment || environment == Environments.kUndefined))
        {
            return;
        }

        InitDictionary();

        // The cleanup at the end of EnvironmentChangeAnimation shows these buttons again.
        if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu && !forced)
        {
            GlobalGameObjects.MainMenuController.HideButtons(true);
        }

        mEnvironmentChangeAction = EnvironmentChangeAnimation(environment, forced);
        StartCoroutine(mEnvironmentChangeAction);
    }

    /// <summary>
    /// Runs the change as one coroutine in this order: leave animation and fade-out, world swap,
    /// resource reload, world-specific components, ground and background, then fade-in and cleanup.
    /// Only the non-forced path sets CurrentEnvironment here. In the forced path, previous and
    /// CurrentEnvironment therefore name the same key.
    /// </summary>
    private IEnumerator EnvironmentChangeAnimation(Environments environment, bool forced = false)
    {
        // Captured first so the old world can later be deactivated and its components removed.
        Environments previous = CurrentEnvironment;

        float fadeDuration = 1.5f;
        float textFadeDuration = 0.5f;

        // Restored after a non-forced change; it also decides whether the sheep animation and
        // camera zoom run.
        StateHandler.State previousState = GlobalGameObjects.StateHandler.GetState();
        // The discount timer stays paused for the whole change and is resumed in the cleanup.
        GlobalGameObjects.DiscountManager.UpdateDiscountTimer(false);
        if (!forced)
        {
            GlobalGameObjects.StateHandler.SetState(StateHandler.State.EnvironmentChange);
            if(GlobalGameObjects.SaveGameManager != null){
                // This save runs before allowSaveGame goes false, so it is permitted and records
                // the state before the change.
                GlobalGameObjects.SaveGameManager.Save(SaveGameManager.SaveEventType.kEnvironmentChange, true);
            }
            allowSaveGame = false;

            GlobalGameObjects.MessageSystem.Pause();
            GlobalGameObjects.ShopHud.MoveShopIntoScreen(false);

            TimesEnvironmentWasChanged++;

            GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeChangeEnvironment>(1, true, ItemEnum.PlaceHolder);
            // MinutesInEnvironment is read before mEnvironmentStartTime is reset, so the event
            // carries the time spent in the world being left.
            GoogleAnalyticsHandler.LogEvent("ENVIRONMENT", "" + environment.ToString(), MinutesInEnvironment);

            mEnvironmentStartTime = DateTime.Now;

            // Switching the key here, before the fade, is what makes previous and
            // CurrentEnvironment differ for the swap below.
            CurrentEnvironment = environment;
            mDict[CurrentEnvironment].UnlockSeen();

            GlobalGameObjects.InputMaster.BlockAllInputs(true);

            yield return StartCoroutine(Helper.WaitForRealSeconds(0.5f));

            // Sheep play their leave animation only when the change starts from gameplay.
            if (previousState == StateHandler.State.Game)
            {
                yield return StartCoroutine(AnimateSheepOnEnvironmentChange());
            }

            GlobalGameObjects.UICamera.GetComponent<CameraEffect>().FadeToColor(Constant.Color.white, fadeDuration);
            if (previousState == StateHandler.State.Game)
            {
                GlobalGameObjects.CameraController.ZoomFieldOfView(fadeDuration + 0.2f, true);
            }
            yield return StartCoroutine(Helper.WaitForRealSeconds(fadeDuration));

            GlobalGameObjects.UICamera.GetComponent<CameraEffect>().ShowLoadingText(textFadeDuration);
            yield return StartCoroutine(Helper.WaitForRealSeconds(textFadeDuration));
        }
        else
        {
            allowSaveGame = false;   
        }

        // With the screen covered, or at once when forced, and before the old world is
        // deactivated.
        if (FadeInFinished != null)
        {
            FadeInFinished();
        }

        DayController dayController = GlobalGameObjects.DayController;
        if (dayController != null)
        {
            dayController.ForceSkyColorUpdate();
        }

        // Deactivate runs before Activate. When previous equals CurrentEnvironment, the entry goes
        // from Active to Available and back to Active; the reverse order would leave it Available.
        if (previous != Environments.kUndefined)
        {
            mDict[previous].Deactivate();

            if (mBackground != null)
            {
                DestroyImmediate(mBackground);
            }
        }
        mDict[CurrentEnvironment].Activate();

        // Each name in the old world's list is looked up as a component on this object, told
        // OnChanged, then destroyed; names with no matching component are skipped. The condition
        // skips the loop entirely when there was no previous world.
        for (int i = 0; previous != Environments.kUndefined && i < mDict[previous].environmentSpecificObjects.Count; i++)
        {
            EnvironmentSpecificObject specific = GetComponent(mDict[previous].environmentSpecificObjects[i]) as EnvironmentSpecificObject;
            if (specific)
            {
                specific.OnChanged();
                Destroy(specific);
            }
        }

        if (!forced)
        {
            GlobalGameObjects.ShopHud.ResetItemSelection();

            // Objects are pooled first, then the bundle type is set, so RemovedUnusedObjects,
            // ReloadBundles and ReloadObjectPool all work against the new world's bundle type.
            ObjectPool.GetInstance().PoolAllObjects<SaveGameObjectPoolSpecific>();
            AssetBundleManager.instance.SetBundleType(GetAssetBundleTypeForEnvironment(mCurrentEnvironment));
            yield return StartCoroutine(ObjectPool.GetInstance().RemovedUnusedObjects());
            yield return StartCoroutine(AssetBundleManager.instance.ReloadBundles());
            AsyncLoadOperation asyncOperation = ObjectPool.GetInstance().ReloadObjectPool();
            // Polled once per frame until the pool reload finishes.
            while (!asyncOperation.isDone)
            {
                yield return null;
            }

            if (OnEnvironmentChanged != null)
            {
                OnEnvironmentChanged(forced);
            }
            if (GlobalGameObjects.SaveGameManager != null)
            {
                GlobalGameObjects.SaveGameManager.ReloadSpecificObjectsForEnvironment(CurrentEnvironment);
            }
        }
        else
        {
            if (OnEnvironmentChanged != null)
            {
                OnEnvironmentChanged(forced);
            }
        }

        // Adds one component per type name listed for the new world, resolved with Type.GetType
        // and initialised with the forced flag.
        for (int i = 0; i < mDict[CurrentEnvironment].environmentSpecificObjects.Count; i++)
        {
            Type t = Type.GetType(mDict[CurrentEnvironment].environmentSpecificObjects[i] as string);
            EnvironmentSpecificObject specificObject = this.gameObject.AddComponent(t) as EnvironmentSpecificObject;
            specificObject.Initialze(forced);
        }

        ColorizableObject[] colorizableObjects = GameObject.FindObjectsOfType<ColorizableObject>();

        for (int i = 0; i < colorizableObjects.Length; i++)
        {
            colorizableObjects[i].UpdateColorTypes(false);
        }

        WorldGenerator worldGenerator = GlobalGameObjects.WorldGenerator;
        if (worldGenerator != null)
        {
            // Taken from the "materials" bundle, which the non-forced path has just reloaded for
            // this world.
            mGroundMaterial = AssetBundleManager.instance.GetAssetFromBundle<Material>("materials", mDict[CurrentEnvironment].materialName);
            worldGenerator.SetGroundMaterial(mGroundMaterial);
        }

        Resources.UnloadUnusedAssets();

        // While a save is still loading, the background spawns once loading finishes, even when
        // forced. Otherwise it spawns now, but only for a non-forced change.
        if (GlobalGameObjects.SaveGameManager != null && !GlobalGameObjects.SaveGameManager.FinishedLoading())
        {
            GlobalGameObjects.SaveGameManager.OnFinishedLoading += SpawnBackground;
        }
        else if (!forced)
        {
            SpawnBackground();
        }

        if (!forced)
        {
            yield return StartCoroutine(Helper.WaitForRealSeconds(0.4f));

            // The popup appears only while the counter equals 1, that is, on the first recorded
            // non-forced change.
            if (TimesEnvironmentWasChanged == 1)
            {
                PopupQueue.CreatePopup<PopupOKText>(new PopupQueue.PopupOKTextParameters
                    {
                        Title = Language.Get("T_ENVIRONMENT_CHANGED_TITLE"),
                        Text = Language.Get("T_ENVIRONMENT_CHANGED_TEXT"),
                        ResourceDisplayVisibility = PopupQueue.Visibility.kHide,
                        ShopVisibility = PopupQueue.Visibility.kHide,
                        XpBarVisibility = PopupQueue.Visibility.kHide,
                        TextBoxHeight = 0.8f,
                        size = new Vector2(2.5f, 1),
                        align = CCText.AlignmentMode.Center
                    });
            }
        
            GlobalGameObjects.StateHandler.SetState(previousState);

            GlobalGameObjects.UICamera.GetComponent<CameraEffect>().HideLoadingText(textFadeDuration);
            yield return StartCoroutine(Helper.WaitForRealSeconds(textFadeDuration));

            GlobalGameObjects.UICamera.GetComponent<CameraEffect>().FadeToNormal(fadeDuration);
            if (previousState == StateHandler.State.Game)
            {
                GlobalGameObjects.CameraController.ZoomFieldOfView(fadeDuration + 0.2f, false);
            }
            GlobalGameObjects.MessageSystem.Unpause();
            GlobalGameObjects.ShopHud.MoveShopIntoScreen(true);

            yield return StartCoroutine(Helper.WaitForRealSeconds(0.5f));

            // The loop runs once, for gamepad 0 only.
            for (int i = 0; i < 1; ++i)
            {
                // show cursor for gamepad i if last input came from gamepad i
                GamePadController.GetGamePad(i).ShowCursorIfActive();
            }

            if (FadeOutFinished != null)
            {
                FadeOutFinished();
            }

            GlobalGameObjects.InputMaster.BlockAllInputs(false);
        }

        // Dropping the callbacks means each registration covers a single change.
        FadeInFinished = null;
        FadeOutFinished = null;

        // Clearing this lets SetEnvironment start the next change.
        mEnvironmentChangeAction = null;

        GlobalGameObjects.DiscountManager.UpdateDiscountTimer(true);

        // Saving resumes only after the whole change, forced or not, has finished.
        allowSaveGame = true;

        if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu)
        {
            GlobalGameObjects.MainMenuController.HideButtons(false);
        }
    }


    /// <summary>
    /// Loads the current world's prefab by resourceName from the "prefabs" bundle and places it at
    /// the origin. It keeps the instance in mBackground so the next swap can destroy it. A missing
    /// prefab only logs a warning.
    /// </summary>
    public void SpawnBackground()
    {
        // spawn new background
        GameObject environmentBackgroundSpecificPart = AssetBundleManager.instance.GetAssetFromBundle<GameObject>("prefabs", mDict[mCurrentEnvironment].resourceName);
        if (environmentBackgroundSpecificPart != null)
        {
            mBackground = Instantiate(environmentBackgroundSpecificPart, Constant.Vector3.zero, Constant.Quaternion.identity) as GameObject;
        }
        if (environmentBackgroundSpecificPart == null)
        {
            Debug.LogWarning("Couldn't load environment background: " + mDict[mCurrentEnvironment].resourceName);
        }
    }

    /// <summary>
    /// Reads the array rather than mDict, so it works before the dictionary exists.
    /// </summary>
    public int GetAmountOfNewUnlockedEnvironments()
    {
        int newAmount = 0;
        for (int i = 0; i < environments.Length; i++)
        {
            if (environments[i].HasUnseenUnlock())
            {
                newAmount++;
            }
        }

        return newAmount;
    }

    /// <summary>
    /// Every state except locked counts, so buyable, available and active worlds are all included.
    /// </summary>
    public int GetAmountOfUnlockedEnvironments()
    {
        int newAmount = 0;
        for (int i = 0; i < environments.Length; i++)
        {
            if (environments[i].GetState() != EnvironmentData.State.kStateLocked)
            {
                newAmount++;
            }
        }

        return newAmount;
    }

    /// <summary>
    /// Clears every unseen flag before opening the popup, and each cleared flag notifies the shop
    /// HUD once. The XP bar is hidden when the popup opens from the menu.
    /// </summary>
    public void ShowEnvironmentSelectionPopup(Action callback = null)
    {
        for (int i = 0; i < environments.Length; i++)
        {
            environments[i].UnlockSeen();
        }

        PopupQueue.CreatePopup<PopupEnvironmentSelection>(new PopupQueue.PopupEnvironmentSelectionParameters
            {
                CategoryIcon = ShopItemHolder.GetInstance().GetCategoryIcon(ShopItem.ShopItemCategory.kBackground),
                BackButton = ShopItemHolder.GetInstance().GetBackIcon(ShopItem.ShopItemCategory.kBackground),
                ButtonBackground = GlobalGameObjects.ShopHud.categoryBackgroundBig,
                ShopVisibility = PopupQueue.Visibility.kHide,
                ResourceDisplayVisibility = PopupQueue.Visibility.kHide,
                XpBarVisibility = GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu ? PopupQueue.Visibility.kHide : PopupQueue.Visibility.kShow,
                Callback = callback,
                AddBackgroundPlane = true
            });
    }

    /// <summary>
    /// Gives each sheep a StateChangeEnvironment state with staggered timings, then waits for the
    /// last sheep's delay. The step is min(0.8 / count, 0.125): with 4 sheep, 0.2 is capped to
    /// 0.125; with 10 sheep it is 0.08. With no sheep, the float division gives infinity, the cap
    /// gives 0.125, the loop never runs and the wait is zero.
    /// </summary>
    private IEnumerator AnimateSheepOnEnvironmentChange()
    {
        List<FlockSheep> sheep = GlobalGameObjects.FlockManager.mSheeps;

        float defaultDelay = Mathf.Min(0.8f / sheep.Count, 0.125f);
        float delay = 0f;

        for (int i = 0; i < sheep.Count; i++)
        {
            // Cumulative, with up to 0.05 of jitter per sheep, so the move-up times rise along the
            // list.
            delay += defaultDelay + UnityEngine.Random.Range(-0.05f, 0.05f);

            StateChangeEnvironment state = sheep[i].gameObject.AddComponent<StateChangeEnvironment>();
            // Grows with the index; for example, sheep 3 falls after 0.75 to 1.5.
            state.timeUntilFalling = i * UnityEngine.Random.Range(0.25f, 0.5f);
            state.timeToMoveUp = delay;
            SheepStateMachine stateMachine = sheep[i].GetComponent<SheepStateMachine>();
            stateMachine.ForceState(state);
        }

        yield return StartCoroutine(Helper.WaitForRealSeconds(delay));
    }

    /// <summary>
    /// Callbacks are cleared when the next change ends, so they must be registered again for every
    /// change.
    /// </summary>
    public void RegisterToFadeAnimations(AnimationDelegate fadeInFinished, AnimationDelegate fadeOutFinished)
    {
        FadeInFinished += fadeInFinished;
        FadeOutFinished += fadeOutFinished;
    }

    public void UnRegisterFromFadeAnimations(AnimationDelegate fadeInFinished, AnimationDelegate fadeOutFinished)
    {
        FadeInFinished -= fadeInFinished;
        FadeOutFinished -= fadeOutFinished;
    }

    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            GoogleAnalyticsHandler.LogEvent("ENVIRONMENT", "" + CurrentEnvironment.ToString(), MinutesInEnvironment);
        }
    }

    /// <summary>
    /// Only kWinter has its own bundle type; every other key, kUndefined included, maps to
    /// "default".
    /// </summary>
    public static string GetAssetBundleTypeForEnvironment(Environments environment)
    {
        switch (environment)
        {
            case Environments.kWinter:
            {
                return "winter";
            }
            default:
            {
                return "default";
            }
        }
    }

    /// <summary>
    /// Returns the worlds newly unlocked by this call and fires OnEnvironmentUnlocked once for
    /// each. Worlds with unlockedFromStart still change state but are not returned, because Unlock
    /// returns false for them.
    /// </summary>
    public List<IIconSupplier> CheckUnlocks()
    {
        List<IIconSupplier> newlyUnlocked = new List<IIconSupplier>();

        for (int i = 0; i < environments.Length; ++i)
        {
            if (environments[i].CheckUnlock())
            {
                newlyUnlocked.Add(environments[i]);

                if(OnEnvironmentUnlocked != null){
                    OnEnvironmentUnlocked();
                }
            }
        }

        return newlyUnlocked;
    }

    /// <summary>
    /// The forced SetEnvironment skips the fade and the reloads, but it still swaps activation and
    /// adds the world-specific components.
    /// </summary>
    public void OnLoad(List<Type> attributes)
    {
        // A new game has no saved world states: its start world is unlocked to be made active below.
        if (!SaveGameManager.loadedFromSavegame)
        {
            CurrentEnvironment = startEnvironment;
            GetEnvironmentData(startEnvironment).Unlock();
        }
        SetEnvironment(CurrentEnvironment, true);
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// False from the pre-change save until the change's cleanup; the save manager reads it through
    /// AllowSaveGame.
    /// </summary>
    private bool allowSaveGame = true;

    public bool AllowSaveGame()
    {
        return allowSaveGame;
    }
}

/// <summary>
/// Holds one world's settings and its runtime state. Unlock moves it from Locked to Buyable or
/// Available, Buy moves it from Buyable to Available, and Activate and Deactivate switch between
/// Available and Active.
/// </summary>
[Serializable]
public class EnvironmentData : IIconSupplier
{
    public Environments environmentType;
    public Gradient skyGradientTop;
    public Gradient skyGradientBottom;
    public Sprite icon;
    public Sprite iconSmall;
    public int priceToBuy;
    public bool unlockedFromStart;
    /// <summary>
    /// Not serialized, so it starts at kStateLocked, the enum's first value, until Unlock or a
    /// loaded EnvironmentStates sets it.
    /// </summary>
    [NonSerialized]
    private State mState;
    [SerializeField]
    private string mEnumIdentifier = string.Empty;
    private string mName = string.Empty;
    public string materialName = string.Empty;
    public Color grassColor = Constant.Color.white, stoneColor = Constant.Color.white, menuGroundColor = Constant.Color.white;
    public string resourceName = string.Empty;
    public List<string> environmentSpecificObjects = new List<string>();
    public Color iconBackgroundColor = Constant.Color.white;
    private bool mHasUnseenUnlock;

    public EnvironmentData(string enumIdentifier)
    {
        mEnumIdentifier = enumIdentifier;
    }

    public enum State
    {
        kStateLocked,
        kStateBuyable,
        kStateAvailable,
        kStateActive
    }

    /// <summary>
    /// Localisation keys per world, shared by all entries and filled on the first GetName call.
    /// </summary>
    private static Dictionary<Environments, string> sNameMap = null;

    /// <summary>
    /// Integer arithmetic that multiplies before dividing: a price of 75 on the highlighted world
    /// gives 75 * 50 / 100 = 37, while other worlds keep priceToBuy.
    /// </summary>
    public int GetFinalPrice()
    {
        int discountPercentage = 0;
        if(environmentType == EnvironmentsManager.GetHighlightedEnvironment()){
            discountPercentage = 50;
        }
        return priceToBuy * (100 - discountPercentage) / 100;
    }

    public string GetEnumIdentifier()
    {
        return mEnumIdentifier;
    }

    public State GetState()
    {
        return mState;
    }

    public void SetState(State state)
    {
        mState = state;
    }

    private LevelRequirement levelRequirement;
    /// <summary>
    /// A separate flag lets a null requirement be cached, so the lookup runs only once even for
    /// worlds that have none.
    /// </summary>
    private bool mIsLevelRequirementInitialized = false;

    /// <summary>
    /// A world with no level requirement unlocks on its first check. The result comes from Unlock,
    /// so it is true only for a first unlock.
    /// </summary>
    public bool CheckUnlock()
    {
        InitializeLevelRequirements();
        if (levelRequirement == null || levelRequirement.IsFulfilled())
        {
            return Unlock();
        }
        return false;
    }

    /// <summary>
    /// Any state other than locked is left unchanged and returns false. From locked, the world
    /// becomes buyable if its current final price is above 0, else available, so the month's
    /// discount at that moment decides. Start worlds return false and get no unseen flag.
    /// </summary>
    public bool Unlock()
    {
        if (mState == State.kStateLocked)
        {
            if(GetFinalPrice() > 0){
                mState = State.kStateBuyable;
            } else {
                mState = State.kStateAvailable;
            }

            if(unlockedFromStart){
                return false;
            }
            SetUnseenUnlock();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only a buyable world can be bought; shop items this unlocks are shown together in one
    /// message.
    /// </summary>
    public void Buy()
    {
        if (mState == State.kStateBuyable)
        {
            mState = State.kStateAvailable;
            GoogleAnalyticsHandler.LogEvent("ENVIRONMENT_PURCHASED", mName, GetFinalPrice());

            List<IIconSupplier> unlocked = new List<IIconSupplier>();
            unlocked.AddRange(GlobalGameObjects.ShopItemHolder.CheckUnlocks());

            if (unlocked.Count > 0)
            {
                List<GameObject> icons = new List<GameObject>();
                for (int i = 0; i < unlocked.Count; i++)
                {
                    icons.Add(unlocked[i].SupplyIcon(LayerID.UI));
                }
                MessageSystem.ShowMessage<ItemUnlockMessage>(icons);
            }
        }
    }

    /// <summary>
    /// Only available becomes active and only active becomes available, so locked or buyable worlds
    /// never change here.
    /// </summary>
    public void Activate()
    {
        if (mState == State.kStateAvailable)
        {
            mState = State.kStateActive;
        }
    }

    public void Deactivate()
    {
        if (mState == State.kStateActive)
        {
            mState = State.kStateAvailable;
        }
    }

    public void InitializeLevelRequirements()
    {
        if (!mIsLevelRequirementInitialized)
        {
            mIsLevelRequirementInitialized = true;
            levelRequirement = LevelRequirement.GetLevelRequirement(environmentType);
        }
    }

    public string GetUnlockText()
    {
        InitializeLevelRequirements();
        if(levelRequirement != null){
            return levelRequirement.GetEnvironmentUnlockMessage();
        }
        return string.Empty;
    }

    /// <summary>
    /// Creates a new object showing iconSmall on the given layer; the caller owns it.
    /// </summary>
    public GameObject SupplyIcon(int layer)
    {
        GameObject element = new GameObject("icon");
        SpriteRenderer iconRenderer = element.AddComponent<SpriteRenderer>();
        iconRenderer.sprite = iconSmall;


        element.layer = layer;
        return element;
    }

    /// <summary>
    /// A key missing from sNameMap leaves name null, since TryGetValue sets its out value to the
    /// default.
    /// </summary>
    public static string GetName(Environments environment)
    {
        string name = string.Empty;
        if (sNameMap == null)
        {
            sNameMap = new Dictionary<Environments, string>(new EnvironmentsComparer());
            sNameMap.Add(Environments.kFarm, "T_SCENARIO_FARM");
            sNameMap.Add(Environments.kPirate, "T_SCENARIO_PIRATE");
            sNameMap.Add(Environments.kWildWest, "T_SCENARIO_COWBOY");
            sNameMap.Add(Environments.kWinter, "T_SCENARIO_WINTER");
        }
        sNameMap.TryGetValue(environment, out name);
        return Language.Get(name);
    }

    /// <summary>
    /// An empty lookup result is not cached, so it is looked up again on the next call.
    /// </summary>
    public string GetName()
    {
        if (string.IsNullOrEmpty(mName))
        {
            mName = GetName(environmentType);
        }
        return mName;
    }

    public bool HasUnseenUnlock()
    {
        return mHasUnseenUnlock;
    }

    /// <summary>
    /// Only a flag that was set triggers the HUD notification, so repeated calls notify once.
    /// </summary>
    public void UnlockSeen()
    {
        if (mHasUnseenUnlock)
        {
            mHasUnseenUnlock = false;
            GlobalGameObjects.ShopHud.OnUnlockedEnvironmentSeen();
        }
    }

    public void SetUnseenUnlock()
    {
        mHasUnseenUnlock = true;
    }
}
