/*
 * Drives the quest loop of the game. On a countdown it puts an exclamation mark on a sheep, and
 * when that sheep is activated it picks an adventure, a gem quest or a weighted-random regular
 * challenge, then opens a start popup. Once the player accepts, it usually spawns a balloon keyed
 * by the challenge type's name. Progress reports arrive through OnChallengeProgress, which finds
 * the matching active challenge, updates its balloon and, on completion, rewards and removes it
 * through RemoveCurrentChallenge. Gem quests run in time windows kept in parallel start and end
 * arrays, which HandleGemQuestTimings expires, shifts and refills, and a coroutine drops the
 * active gem quest once its window closes. State is saved and restored through the properties
 * marked SaveGameValue, and the same windows feed local notifications.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using galrerel;

public class ChallengeController : MonoBehaviour, INotificationProvider, ISavegameSerializeable
{

    #region entry and exit functions

    /// <summary>
    /// Unity calls this when the component loads. Initialize guards itself, so the later calls from
    /// handler registration or saving do not repeat setup.
    /// </summary>
    void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// Runs on resume (pauseStatus false) once gem quests are allowed. In the Game state it
    /// schedules or starts a gem quest at once; otherwise it defers the same work to
    /// OnGameStateChanged until the state handler reports Game.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            if (allowGemQuests)
            {
                if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game)
                {
                    HandleNewGemQuest();
                    HandleGemQuestTimings();
                }
                else
                {
                    // no gem quests during loading
                    GlobalGameObjects.StateHandler.OnStateChanged += OnGameStateChanged;
                }
            }
        }
    }

    /// <summary>
    /// Fires on every state change while subscribed. Only a switch into Game does the gem quest
    /// work, and the handler then unsubscribes, so later changes are ignored.
    /// </summary>
    private void OnGameStateChanged(StateHandler.State previous, StateHandler.State current)
    {
        if (allowGemQuests && current == StateHandler.State.Game)
        {
            HandleNewGemQuest();
            HandleGemQuestTimings();
            GlobalGameObjects.StateHandler.OnStateChanged -= OnGameStateChanged;
        }
    }

    #endregion

    /// <summary>
    /// Generic shortcut that passes typeof(T); T must derive from Challenge.
    /// </summary>
    public void OnChallengeProgress<T>(int numberOfSolves = 1, bool increment = true, ItemEnum item = ItemEnum.PlaceHolder, Vector3? position = null) where T:Challenge
    {
        OnChallengeProgress(typeof(T), numberOfSolves, increment, item, position);
    }

    /// <summary>
    /// Forwards flock size changes to the active regular challenges, but while a savegame is still
    /// loading it waits for OnFinishedLoading instead. The mRegisteredToSavegameCallback flag keeps
    /// repeated calls during loading from subscribing more than once.
    /// </summary>
    public void OnFlockSizeChange()
    {
        if (GlobalGameObjects.SaveGameManager == null || GlobalGameObjects.SaveGameManager.FinishedLoading())
        {
            UpdateOnFlockSizeChange();
        }
        else
        {
            if (!mRegisteredToSavegameCallback)
            {
                mRegisteredToSavegameCallback = true;
                GlobalGameObjects.SaveGameManager.OnFinishedLoading += UpdateOnFlockSizeChange;
            }
        }
    }

    /// <summary>
    /// Serves both as the direct path and as the OnFinishedLoading handler. It unsubscribes first
    /// when it was registered, so one load completion triggers it once.
    /// </summary>
    private void UpdateOnFlockSizeChange()
    {
        if (mRegisteredToSavegameCallback)
        {
            mRegisteredToSavegameCallback = false;
            GlobalGameObjects.SaveGameManager.OnFinishedLoading -= UpdateOnFlockSizeChange;
        }

        for (int i = 0; i < mCurrentChallenges.Count; i++)
        {
            mCurrentChallenges[i].OnFlockSizeChange();
        }
    }

    /// <summary>
    /// Linear search of the regular active list by exact runtime type, so a subclass does not match
    /// its base type. Returns null when none is active, which callers use as the test for "not
    /// running".
    /// </summary>
    private Challenge GetCurrentChallenge(Type type)
    {
        for (int i = 0; i < mCurrentChallenges.Count; i++)
        {
            if (mCurrentChallenges[i].GetType() == type)
            {
                return mCurrentChallenges[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Routes a progress report to the active challenge of the given type, looked up first in the
    /// regular list and then in the gem quest, adventure and item quest slots. Reports arriving
    /// while a start popup is open are dropped, since mStartPopupIsOpen is only cleared by the
    /// popup's accept or refuse action.
    /// </summary>
    public void OnChallengeProgress(Type type, int numberOfSolves = 1, bool increment = true, ItemEnum item = ItemEnum.PlaceHolder, Vector3? position = null)
    {
        if (!mStartPopupIsOpen)
        {
            Challenge currentChallenge = GetCurrentChallenge(type);
            if (currentChallenge == null)
            {
                if (currentGemQuest != null && currentGemQuest.GetType() == type)
                {
                    currentChallenge = currentGemQuest;
                }
                else if (currentAdventure != null && currentAdventure.GetType() == type)
                {
                    currentChallenge = currentAdventure;
                }
                else if (currentItemQuest != null && currentItemQuest.GetType() == type)
                {
                    currentChallenge = currentItemQuest;
                }
            }

            // return if not found in current challenges
            if (currentChallenge == null)
            {
                return;
            }
            // Captured before OnProgress so that the checkmark below appears only when progress
            // actually rose, not on a decrement or an unchanged report.
            float startProgress = currentChallenge.GetProgress();
            // OnProgress returns whether the report applied to this challenge; when it returns
            // false nothing else happens.
            if (currentChallenge.OnProgress(numberOfSolves, increment, item))
            {
                // Balloons are keyed by the challenge type's full name, the same key that
                // OnChallengeInitiated passes to CreateChallengeBalloon.
                ChallengeBalloon balloon = GetBalloon<ChallengeBalloon>(type.ToString());
                if (balloon != null)
                {
                    balloon.OnProgress(currentChallenge.GetProgress());
                }
                if (currentChallenge.GetProgress() > startProgress)
                {
                    // An explicit world position wins. Without one, the checkmark goes 0.45 units
                    // to the right of the balloon, and with neither no checkmark is shown.
                    if (position != null)
                    {
                        GlobalGameObjects.CheckmarkController.ShowCheckmark((Vector3)position);
                    }
                    else if (balloon != null)
                    {
                        Vector3 offset = new Vector3(0.45f, 0, 0f);
                        GlobalGameObjects.CheckmarkController.ShowCheckmark(balloon.transform.position + offset);
                    }
                }
                if (currentChallenge.IsSolved())
                {
                    if (currentChallenge.GetChallengeType() == Challenge.ChallengeType.GemQuest)
                    {
                        GoogleAnalyticsHandler.LogEvent("SPECIAL_CHALLENGE_SOLVED", currentChallenge.GetTypeOfChallenge().ToString(), currentChallenge.rewardAmount);
                        // True when the quest is solved within the last hour of the first window.
                        // With an end of 19:00, a solve at 18:30 counts and one at 17:30 does not.
                        if (DateTime.Now > _gemQuestEndTimes[0].AddHours(-1))
                        {
                            GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.notamomenttoosoon", 1);
                        }
                    }
                    else
                    {
                        GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.thegoodshepherd", 1);
                    }
                    // Counts down toward the next item quest; ActivateChallengeForSheep sets it
                    // back to QUESTS_BETWEEN_ITEM_QUESTS whenever an item quest exists.
                    challengesToSolveUntilNextItemQuest--;
                    // Removal comes after the achievement checks because RemoveCurrentChallenge
                    // clears the gem quest and resets the first window, which the time check above
                    // reads.
                    RemoveCurrentChallenge(type, true);
                    SocialQuestManager.CallEvent(new SocialQuestManager.SolveAQuestEvent());
                }
            }
        }
    }

    public Sprite GetExclamationMark()
    {
        return exclamationMark;
    }

    #region challenge setup

    /// <summary>
    /// Uses reflection to build one template instance of every concrete Challenge subclass in the
    /// assembly that declares Challenge, then sorts them by ChallengeType: gem quests and item
    /// quests go into their own lists, and every other type goes into mAllChallenges. The templates
    /// are only asked for availability and priority; active challenges are fresh instances created
    /// later. Each subclass needs a public parameterless constructor, because
    /// Activator.CreateInstance throws otherwise.
    /// </summary>
    private void SetupAllChallenges()
    {
        Type[] allTypes = Assembly.GetAssembly(typeof(Challenge)).GetTypes();
        allTypes = allTypes.Where(x => x.IsSubclassOf(typeof(Challenge)) && !x.IsAbstract).ToArray();

        if (mAllChallenges == null)
        {
            mAllChallenges = new List<Challenge>();
        }
        if (mGemQuests == null)
        {
            mGemQuests = new List<Challenge>();
        }
        if (mItemQuests == null)
        {
            mItemQuests = new List<Challenge>();
        }
        // Clearing means a second call rebuilds the lists rather than adding duplicates.
        mAllChallenges.Clear();
        mGemQuests.Clear();
        mItemQuests.Clear();

        for (int i = 0; i < allTypes.Length; i++)
        {
            Type t = allTypes[i];
            Challenge challenge = Activator.CreateInstance(t) as Challenge;

            switch (challenge.GetChallengeType())
            {
                case Challenge.ChallengeType.GemQuest:
                    mGemQuests.Add(challenge);
                    break;
                case Challenge.ChallengeType.Item:
                    mItemQuests.Add(challenge);
                    break;
                default:
                    mAllChallenges.Add(challenge);
                    break;
            }
        }
    }

	/// <summary>
    /// Allows the gem quests. Should be called after the tutorial.
    /// </summary>
	public void AllowGemQuests()
	{
        allowGemQuests = true;
        // The start is set one minute in the past so that IsGemQuestCurrentlyActive, which needs
        // start earlier than now, is true immediately. The window lasts HOURS_FOR_GEM_QUEST hours,
        // and HandleGemQuestTimings then fills the later slots from this start.
        _gemQuestStartTimes[0] = DateTime.Now.AddMinutes(-1);
        _gemQuestEndTimes[0] = DateTime.Now.AddHours(HOURS_FOR_GEM_QUEST);
        HandleGemQuestTimings();
	}

    /// <summary>
    /// Same window setup as AllowGemQuests, then HandleNewGemQuest picks and shows a gem quest
    /// unless one is already current.
    /// </summary>
    public void StartGemQuest()
    {
        allowGemQuests = true;
        _gemQuestStartTimes[0] = DateTime.Now.AddMinutes(-1);
        _gemQuestEndTimes[0] = DateTime.Now.AddHours(HOURS_FOR_GEM_QUEST);
        HandleGemQuestTimings();

        HandleNewGemQuest();
    }

    /// <summary>
    /// Player level capped at 10 and returned as a float: level 4 gives 4, level 14 gives 10.
    /// </summary>
    public float GetDifficulty()
    {
        return Mathf.Min(GlobalGameObjects.PlayerStats.Level, 10);
    }

    /// <summary>
    /// Ends the active challenge of the given type, checked in the order gem quest, regular list,
    /// adventure, item quest; only the first match is handled. With success it shows the solved
    /// message and calls Solved. Without success the balloon is destroyed and, for regular and item
    /// quests, a skip is logged. A type that matches nothing does nothing.
    /// </summary>
    private void RemoveCurrentChallenge(Type type, bool success)
    {
        if (currentGemQuest != null && type == currentGemQuest.GetType())
        {
            if (success)
            {
                MessageSystem.ShowMessage<QuestSolvedMessage>(currentGemQuest);
                currentGemQuest.Solved();
                // Clearing the first window lets HandleGemQuestTimings shift the next scheduled
                // window into slot 0.
                _gemQuestStartTimes[0] = DateTime.MinValue;
                _gemQuestEndTimes[0] = DateTime.MinValue;
                HandleGemQuestTimings();
            }
            else
            {
                DestroyBalloon(type.ToString(), false);
            }
            currentGemQuest = null;
            return;
        }

        Challenge existingChallenge = GetCurrentChallenge(type);
        if (existingChallenge != null)
        {
            if (success)
            {
                MessageSystem.ShowMessage<QuestSolvedMessage>(existingChallenge);
                existingChallenge.Solved();
            }
            else
            {
                GoogleAnalyticsHandler.LogEvent("CHALLENGE_SKIPPED", type.ToString(), existingChallenge.activeSeconds);

                DestroyBalloon(type.ToString(), false);
            }
            // Removing a regular challenge restarts the countdown to the next exclamation mark,
            // based on how many challenges remain.
            mCurrentChallenges.Remove(existingChallenge);

            ResetTimeToNextChallenge();
            return;
        }

        if (currentAdventure != null && currentAdventure.GetType() == type)
        {
            //Give reward
            ChallengeRewardType reward = GetChallengeRewardType(currentAdventure);
            // Adventures give their item reward here regardless of the success flag. The item is
            // added only when a real item type and a positive count are configured for the
            // adventure in Rewards.
            if (reward.itemType != ItemEnum.PlaceHolder && reward.itemCount > 0)
            {
                ShopItemHolder.GetInstance().GetItem(reward.itemType).AddCharges(reward.itemCount, true);
            }
            currentAdventure.Solved();
            currentAdventure = null;
            return;
        }

        if (currentItemQuest != null && currentItemQuest.GetType() == type)
        {
            if (success)
            {
                MessageSystem.ShowMessage<QuestSolvedMessage>(currentItemQuest);
                currentItemQuest.Solved();
            }
            else
            {
                GoogleAnalyticsHandler.LogEvent("CHALLENGE_SKIPPED", type.ToString(), currentItemQuest.activeSeconds);
                DestroyBalloon(type.ToString(), false);
            }
            currentItemQuest = null;
            // The reward item belongs to the item quest, so it is reset to the placeholder
            // together with it.
            currentItemQuestReward = ItemEnum.PlaceHolder;
            return;
        }
    }

    /// <summary>
    /// True if any scheduled window contains the current time, with both bounds exclusive. Slots
    /// cleared to DateTime.MinValue never qualify, because their end lies in the past.
    /// </summary>
    private bool IsGemQuestCurrentlyActive()
    {
        for (int i = 0; i < _gemQuestEndTimes.Length; i++)
        {
            if (_gemQuestEndTimes[i] > DateTime.Now && _gemQuestStartTimes[i] < DateTime.Now)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Chooses the next gem quest.
    /// There is the chance that no gem quest is available - in that case null is returned.
    /// </summary>
    private Challenge ChooseNextGemQuest()
    {
        // Only picks when no gem quest is current and some window is open now. The choice is
        // uniform among the templates whose IsAvailable is true.
        if (currentGemQuest == null && IsGemQuestCurrentlyActive())
        {
            Type typeToStart = null;
            List<Type> availableQuests = new List<Type>(mGemQuests.Count);

            for (int i = 0, max = mGemQuests.Count; i < max; ++i)
            {
                Challenge challenge = mGemQuests[i];
                if (challenge.IsAvailable())
                {
                    availableQuests.Add(mGemQuests[i].GetType());
                }
            }

            int count = availableQuests.Count;
            if (count > 0)
            {
                int index = UnityEngine.Random.Range(0, count);
                typeToStart = availableQuests[index];
            }

            if (typeToStart != null)
            {
                // A new instance becomes currentGemQuest, and a monitoring coroutine starts that
                // drops it when its window closes. StartChallenge and the popup are left to the
                // caller.
                Challenge gemQuest = Activator.CreateInstance(typeToStart) as Challenge;
                currentGemQuest = gemQuest;

                StartCoroutine(CheckTimedQuest());

                return gemQuest;
            }
        }

        return null;
    }

    /// <summary>
    /// Picks a regular challenge by weighted chance. sortedChallenges holds challenge types ordered
    /// by how recently each was started, most recent first, and types never seen before are
    /// appended at the end. Each available template that is not already active enters a list
    /// ordered by ascending priority. Types in the first MAX_NUMBER_OF_CHALLENGES positions of the
    /// recency list get PRIORITY_LOW in place of their own priority.
    /// </summary>
    private Challenge ChooseNextChallenge()
    {
        for (int i = 0; i < mAllChallenges.Count; i++)
        {
            Type t = mAllChallenges[i].GetType();
            if (!sortedChallenges.Contains(t))
            {
                sortedChallenges.Add(t);
            }
        }

        List<KeyValuePair<Type, int>> availableQuests = new List<KeyValuePair<Type, int>>();

        for (int i = 0; i < sortedChallenges.Count; i++)
        {
            Type t = sortedChallenges[i];
            for (int j = 0; j < mAllChallenges.Count; j++)
            {
                Challenge existingChallenge = mAllChallenges[j];
                if (t == existingChallenge.GetType())
                {
                    if (existingChallenge.IsAvailable() && GetCurrentChallenge(t) == null)
                    {
                        int priority = existingChallenge.GetPriority();
                        if (i < MAX_NUMBER_OF_CHALLENGES)
                        {
                            priority = Challenge.PRIORITY_LOW;
                        }
                        bool challengeInserted = false;
                        // Inserting before the first strictly greater priority keeps the list
                        // sorted ascending, and keeps equal priorities in recency order.
                        for (int k = 0; k < availableQuests.Count; k++)
                        {
                            if (availableQuests[k].Value > priority)
                            {
                                availableQuests.Insert(k, new KeyValuePair<Type, int>(t, priority));
                                challengeInserted = true;
                                break;
                            }
                        }
                        if (!challengeInserted)
                        {
                            availableQuests.Add(new KeyValuePair<Type, int>(t, priority));
                        }
                    }
                    // Each type appears once among the templates, so the inner search stops at the
                    // template of type t.
                    break;
                }
            }
        }
        int totalWeight = 0;
        for (int i = 0, max = availableQuests.Count; i < max; ++i)
        {
            int weight = availableQuests[i].Value;
            // Priorities below 1 count as 1, so no available entry gets zero weight.
            if (weight < 1)
            {
                weight = 1;
            }
            // The weight grows with the square of the list position counted from 1, so every
            // entry can be picked. With three entries of priority 1, 1, 2 the weights are 1, 4 and
            // 18, the total is 23, and rand falls in 1..23. The last entry wins 18 times in 23.
            totalWeight += (i + 1) * (i + 1) * weight;
        }
        // Random.Range with ints excludes the upper bound, so rand lies in 1..totalWeight. If
        // totalWeight is 0, when no quest is available, no entry reaches rand and the method falls
        // through to the warning and returns null.
        int rand = 1 + UnityEngine.Random.Range(0, totalWeight);
        int currentWeight = 0;
        for (int i = 0, max = availableQuests.Count; i < max; ++i)
        {
            int weight = availableQuests[i].Value;
            if (weight < 1)
            {
                weight = 1;
            }
            currentWeight += (i + 1) * (i + 1) * weight;
            // The running total picks the first entry whose sum reaches rand. In the 1, 4, 18
            // example, a rand of 5 picks the second entry.
            if (currentWeight >= rand)
            {
                Type typeToStart = availableQuests[i].Key;

                // When a test asset is assigned, its name is resolved as a type name and replaces
                // the weighted choice. This happens only after some entry was selected, so at
                // least one challenge must be available.
                if (testChallenge != null)
                {
                    typeToStart = Type.GetType(testChallenge.name);
                }

                Challenge challenge = Activator.CreateInstance(typeToStart) as Challenge;
                mCurrentChallenges.Add(challenge);

                // Moving the started type to the front marks it as most recent, which gives it
                // PRIORITY_LOW in later choices while it stays among the first
                // MAX_NUMBER_OF_CHALLENGES positions.
                sortedChallenges.Remove(typeToStart);
                sortedChallenges.Insert(0, typeToStart);

                return challenge;
            }
        }
        Debug.LogWarning("Couldn't find challenge!");
        return null;
    }


    #endregion

    /// <summary>
    /// Zeroes the countdown. The next Update with no popup open, no exclamation mark and room for
    /// another challenge then places a mark.
    /// </summary>
    public void SkipWaitTime()
    {
        mTimeToNextChallenge = 0;
    }


    /// <summary>
    /// Runs once; later calls return at once. It resets allowGemQuests, builds the challenge
    /// templates, starts the gem quest monitor (which ends at once if no gem quest exists), and
    /// registers for camera shot and notification callbacks.
    /// </summary>
    private void Initialize()
    {
        if (mInitialized)
            return;

        mInitialized = true;
        allowGemQuests = false;
        mSheepChallengeHandlers = new List<SheepChallengeHandler>();
        SetupAllChallenges();
        StartCoroutine(CheckTimedQuest());
        GlobalGameObjects.MainMenuController.onCamerashotEnded += OnCameraShotEnded;
        GlobalGameObjects.NotificationController.RegisterNotificationProvider(this);
    }

    /// <summary>
    /// Checks once per second while a gem quest is current. When the quest's window is no longer
    /// active, it logs the miss and removes the quest as failed, which clears currentGemQuest and
    /// ends the loop.
    /// </summary>
    private IEnumerator CheckTimedQuest()
    {
        while (currentGemQuest != null)
        {
            if (!IsGemQuestCurrentlyActive())
            {
                GoogleAnalyticsHandler.LogEvent("SPECIAL_CHALLENGE_MISSED", "special " + currentGemQuest.GetType().ToString(), 1);
                RemoveCurrentChallenge(currentGemQuest.GetType(), false);
            }
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Sets the countdown to the next exclamation mark. Before the campfire tutorial finishes, the
    /// wait is the float maximum. With active challenges the wait scales with their number: with
    /// DEFAULT 60, MAX 180 and a cap of 3, one active challenge gives 60 to 120 seconds and two
    /// give 120 to 180, with the random value choosing within the band. With none, it waits the
    /// default minus the time already spent since the last start, but at least MIN.
    /// </summary>
    private void ResetTimeToNextChallenge()
    {
        if (!TutorialSystem.GetInstance().IsTutorialFinished<TutorialCampfire>())
        {
            mTimeToNextChallenge = Single.MaxValue;
        }
        else if (mCurrentChallenges.Count > 0 && MAX_NUMBER_OF_CHALLENGES > 1)
        {
            mTimeToNextChallenge = DEFAULT_TIME_BETWEEN_CHALLENGES + (MAX_TIME_BETWEEN_CHALLENGES - DEFAULT_TIME_BETWEEN_CHALLENGES) * (UnityEngine.Random.value + mCurrentChallenges.Count - 1.0f) / (MAX_NUMBER_OF_CHALLENGES - 1.0f);
        }
        else
        {
            mTimeToNextChallenge = Mathf.Max(MIN_TIME_BETWEEN_CHALLENGES, DEFAULT_TIME_BETWEEN_CHALLENGES - timeSinceLastChallengeStart);
        }
    }

    /// <summary>
    /// Registers a sheep as a candidate for exclamation marks; duplicates are ignored. Initialize
    /// runs first so the handler list exists.
    /// </summary>
    public void AddSheepChallengeHandler(SheepChallengeHandler instance)
    {
        Initialize();
        if (!mSheepChallengeHandlers.Contains(instance))
        {
            mSheepChallengeHandlers.Add(instance);
        }
    }

    /// <summary>
    /// Only the handler holding the mark clears it, and the countdown is then restarted so a new
    /// mark appears later.
    /// </summary>
    public void RemoveExclamationMarkFromSheep(SheepChallengeHandler instance)
    {
        if (instance == mHandlerWithExclamationMark)
        {
            mHandlerWithExclamationMark = null;
            mExistingExclamationMark = false;
            ResetTimeToNextChallenge();
        }
    }

    /// <summary>
    /// Unregisters the handler and, only if it was registered, releases its mark.
    /// </summary>
    public void RemoveSheepChallengeHandler(SheepChallengeHandler instance)
    {
        Initialize();
        if (mSheepChallengeHandlers.Remove(instance))
        {
            RemoveExclamationMarkFromSheep(instance);
        }
    }

    /// <summary>
    /// Gem quests reward gems. Other challenges use the resource configured for their type in
    /// Rewards, falling back to HappyStars when the type has no entry.
    /// </summary>
    public Resource GetRewardType(Challenge challenge)
    {
        Resource rewardType = Resource.HappyStars;
        if (challenge.GetChallengeType() == Challenge.ChallengeType.GemQuest)
        {
            return Resource.Gem;
        }
        UpdateRewardMap();

        if (challenge != null)
        {
            ChallengeRewardType rewardResource = null;
            RewardMap.TryGetValue(challenge.GetType(), out rewardResource);
            if (rewardResource != null)
            {
                rewardType = rewardResource.resource;
            }
        }
        return rewardType;
    }

    /// <summary>
    /// Builds the type-to-reward lookup once, on first use. Each typeName must resolve through
    /// Type.GetType and appear only once, since Dictionary.Add throws on a null or repeated key.
    /// </summary>
    private void UpdateRewardMap()
    {
        if (RewardMap == null)
        {
            RewardMap = new Dictionary<Type, ChallengeRewardType>();
            for (int i = 0; i < Rewards.Length; i++)
            {
                RewardMap.Add(Type.GetType(Rewards[i].typeName), Rewards[i]);
            }
        }
    }

    /// <summary>
    /// Returns the configured reward entry for the challenge's runtime type, or null if there is
    /// none.
    /// </summary>
    public ChallengeRewardType GetChallengeRewardType(Challenge challenge)
    {
        ChallengeRewardType rewardResource = null;
        UpdateRewardMap();
        RewardMap.TryGetValue(challenge.GetType(), out rewardResource);
        return rewardResource;
    }

    /// <summary>
    /// Unused function.
    /// </summary>
    private Challenge ChooseItemQuest()
    {
        return null;
    }

    /// <summary>
    /// Offers a parrot decoration challenge only when the find-parrot adventure is running, the
    /// parrot item is unlocked, the pirate parrot tutorial has not begun and the pool holds no
    /// parrot prop. It returns null when any condition fails or a decoration category challenge is
    /// already active, so the caller moves on to the next chooser.
    /// </summary>
    private Challenge ChooseAdventureChallenge()
    {
        Challenge challenge = null;

        if (currentAdventure != null && currentAdventure is ChallengeAdventureFindParrot)
        {
            if (!ShopItemHolder.GetInstance().IsItemLocked(ItemEnum.ItemParrot) && TutorialSystem.GetInstance().GetTutorialProgress<AdventurePiratesParrot>() == 0.0f)
            {
                if (ObjectPool.GetInstance().GetObjectCount(ObjectPool.ObjectType.kPropParrot) == 0)
                {
                    for (int i = 0; i < mCurrentChallenges.Count; i++)
                    {
                        if (mCurrentChallenges[i] is ChallengeDecoCategory)
                        {
                            return null;
                        }
                    }
                    Type typeParrotChallenge = typeof(ChallengeDecoCategory);
                    challenge = Activator.CreateInstance(typeParrotChallenge) as Challenge;
                    challenge.SetItem(ItemEnum.ItemParrot);
                    mCurrentChallenges.Add(challenge);
                    sortedChallenges.Remove(typeParrotChallenge);
                    sortedChallenges.Insert(0, typeParrotChallenge);
                }
            }
        }
        return challenge;
    }

    /// <summary>
    /// Called when a marked sheep is activated. It clears the mark state, then asks the choosers in
    /// the order adventure, gem quest, regular challenge, and takes the first non-null result. The
    /// countdown is reset after choosing, so a regular challenge the chooser just added to the list
    /// is already counted in the new wait.
    /// </summary>
    public void ActivateChallengeForSheep(GameObject sheep)
    {
        mHandlerWithExclamationMark = null;
        mExistingExclamationMark = false;
        List<Func<Challenge>> sequence = new List<Func<Challenge>>();

        sequence.Add(ChooseAdventureChallenge);
        sequence.Add(ChooseNextGemQuest);
        sequence.Add(ChooseNextChallenge);

        Challenge challenge = null;
        for (int i = 0, max = sequence.Count; i < max; ++i)
        {
            challenge = sequence[i]();
            if (challenge != null)
            {
                break;
            }
        }

        if (challenge != null)
        {
            ResetTimeToNextChallenge();
            challenge.StartChallenge();
            switch (challenge.GetChallengeType())
            {
                case Challenge.ChallengeType.GemQuest:
                    ShowGemPopup(sheep);
                    break;
                case Challenge.ChallengeType.Challenge:
                    ShowChallengePopup(challenge, sheep);
                    timeSinceLastChallengeStart = 0;
                    break;
                case Challenge.ChallengeType.Item:
                    ShowItemPopup(sheep);
                    timeSinceLastChallengeStart = 0;
                    break;
            }

            // An existing item quest restarts the count of challenges to solve before the next
            // one.
            if (currentItemQuest != null)
            {
                challengesToSolveUntilNextItemQuest = QUESTS_BETWEEN_ITEM_QUESTS;
            }
        }
    }

    /// <summary>
    /// Starts the level-up adventure unless an adventure is already running. If the running
    /// adventure is itself the level-up adventure, the call returns without a warning.
    /// </summary>
    public void StartLevelUpAdventure()
    {
        if (currentAdventure != null)
        {
            if (currentAdventure.GetType() != typeof(ChallengeAdventureLevelUp))
            {
                Debug.LogWarning("Failed to start LevelUpAdventure. There is already a current adventure challenge!");
            }
            return;
        }

        currentAdventure = Activator.CreateInstance<ChallengeAdventureLevelUp>();
        if (currentAdventure != null)
        {
            currentAdventure.StartChallenge();
        }
    }

    /// <summary>
    /// Starts a specific challenge type on request and returns the new instance, or null.
    /// Duplicates are rejected only against the regular active list. Gem quests and adventures take
    /// their dedicated slots, other types join the regular list, and each path opens a popup, so
    /// mStartPopupIsOpen blocks progress reports until the popup's action clears it.
    /// </summary>
    public Challenge StartChallenge(Type challengeType, GameObject target, TutorialElementChallenge tutorialElement = null)
    {
        if (!challengeType.IsSubclassOf(typeof(Challenge)))
        {
            Debug.LogError("Tried to start a challenge, that is not a Subclass of the \"Challenge\" class.");
            return null;
        }

        if (GetCurrentChallenge(challengeType) != null)
        {
            Debug.LogWarning("Tried to start a challenge, that is already started.");
            return null;
        }

        Challenge challenge = Activator.CreateInstance(challengeType) as Challenge;
        if (challenge != null)
        {
            challenge.tutorialElement = tutorialElement;
            challenge.StartChallenge();
            if (challenge.GetChallengeType() == Challenge.ChallengeType.GemQuest)
            {
                // The requested quest is the current gem quest, so StartGemQuest chooses no other.
                currentGemQuest = challenge;
                StartGemQuest();
                StartCoroutine(CheckTimedQuest());
                ShowGemPopup(target);
            }
            else if (challenge.GetChallengeType() == Challenge.ChallengeType.Adventure)
            {
                currentAdventure = challenge;
                // The adventure popup's confirm runs the accepted action as for a new challenge;
                // this call passes no refuse action.
                GlobalGameObjects.AdventureDisplay.ShowPopup(delegate() { GetChallengeAcceptedCallback(challenge, target, true)(); }, PopupAdventure.ShowType.kShowOnlyCurrentAdventure, -1);
            }
            else
            {
                mCurrentChallenges.Add(challenge);
                ShowChallengePopup(challenge, target);
            }
            mStartPopupIsOpen = true;

            return challenge;
        }

        return null;
    }

    /// <summary>
    /// Builds the refuse action for a start popup. Challenges tied to a tutorial get null, so the
    /// popup receives no refuse action. Otherwise, refusing removes the challenge as failed, ends
    /// the sheep's current state after a short delay and clears the popup flag.
    /// </summary>
    public Action GetChallengeRefusedCallback(Challenge challenge, GameObject sheep)
    {
        if (challenge.tutorialType != null || challenge.tutorialElement != null)
        {
            return null;
        }

        return delegate ()
        {
            RemoveCurrentChallenge(challenge.GetType(), false);
            if (sheep != null)
            {
                StartCoroutine(ResetSheepState(sheep));
            }
            mStartPopupIsOpen = false;
        };
    }

    /// <summary>
    /// Builds the accept action. It clears the popup flag, activates the challenge when it is new,
    /// confirms a tutorial element, and creates the balloon only for new challenges whose tutorial
    /// is absent or unfinished. Balloons reuse this with newChallenge false, so confirming on a
    /// balloon repeats neither the activation nor the balloon creation.
    /// </summary>
    public Action GetChallengeAcceptedCallback(Challenge challenge, GameObject sheep, bool newChallenge)
    {
        return delegate ()
        {
            mStartPopupIsOpen = false;

            if (newChallenge)
            {
                challenge.ActivateChallenge();
            }

            if (challenge.tutorialElement != null)
            {
                challenge.tutorialElement.OnConfirm();
            }

            if (challenge.tutorialType == null || !TutorialSystem.GetInstance().IsTutorialFinished(challenge.tutorialType))
            {
                if (newChallenge)
                {
                    OnChallengeInitiated(sheep, challenge);
                }
            }

            if (sheep != null)
            {
                StartCoroutine(ResetSheepState(sheep));
            }
        };
    }

    private void OnChallengeInitiated(GameObject sheep, Challenge challenge, bool playSound = true)
    {
        // The balloon goes two units above the sheep, or at (0, 3, 0) when there is no sheep.
        Vector3 position = sheep != null ? sheep.transform.position + Vector3.up * 2.0f : Vector3.up * 3.0f; 

        OnChallengeInitiated(position, challenge, playSound);
    }

    /// <summary>
    /// Adventures get no balloon. Every other type gets one keyed by its type name and wired to the
    /// accept and refuse actions without a sheep. OnChallengeStarted then runs, and an existing
    /// balloon is told the current progress.
    /// </summary>
    private void OnChallengeInitiated(Vector3 position, Challenge challenge, bool playSound = true)
    {
        if (challenge.GetChallengeType() != Challenge.ChallengeType.Adventure)
        {
            CreateChallengeBalloon(
                challenge.GetType().ToString(),
                position,
                challenge.GetChallengeDescription(),
                challenge.GetChallengeIcon().Icon,
                challenge.GetChallengeIcon().OverlayIcon,
                challenge.GetChallengeIcon().OverlayColor,
                GetRewardType(challenge),
                challenge.rewardAmount,
                challenge.targetAmount,
                challenge.experience,
                GetChallengeAcceptedCallback(challenge, null, false),
                GetChallengeRefusedCallback(challenge, null),
                challenge.GetChallengeType(),
                playSound
            );
        }
        challenge.OnChallengeStarted();

        ChallengeBalloon balloon = GetBalloon<ChallengeBalloon>(challenge.ToString());
        if (balloon != null)
        {
            balloon.OnProgress(challenge.GetProgress());
        }
    }

    /// <summary>
    /// Each frame, while no popup is open, it advances timeSinceLastChallengeStart. If no mark is
    /// shown and fewer than MAX_NUMBER_OF_CHALLENGES regular challenges run, it counts the wait
    /// down and places a mark once the wait reaches zero. Expired timed challenges in the regular
    /// list are removed as failed every frame, whether or not a popup is open.
    /// </summary>
    private void Update()
    {
        if (!GlobalGameObjects.PopupManager.IsPopupOpen())
        {
            timeSinceLastChallengeStart += Time.deltaTime;
            if (!mExistingExclamationMark && mCurrentChallenges.Count < MAX_NUMBER_OF_CHALLENGES)
            {
                if (mTimeToNextChallenge > 0)
                {
                    mTimeToNextChallenge -= Time.deltaTime;
                }
                else
                {
                    ActivateSheepChallengeHandler();
                }
            }
        }

        for (int i = 0; i < mCurrentChallenges.Count; i++)
        {
            if (mCurrentChallenges[i].IsTimedChallenge() && mCurrentChallenges[i].GetSecondsLeft() <= 0)
            {
                RemoveCurrentChallenge(mCurrentChallenges[i].GetType(), false);
            }
        }
    }

    /// <summary>
    /// Restores a mark loaded with a sheep, which stops Update from placing another.
    /// </summary>
    public void OnSheepLoadedWithExclamationMark(SheepChallengeHandler s)
    {
        mHandlerWithExclamationMark = s;
        mExistingExclamationMark = true;
    }

    /// <summary>
    /// Picks a sheep for the exclamation mark. Handlers are scanned from a random start with
    /// wrap-around, so with five handlers and a start of 3 the order is 3, 4, 0, 1, 2. Handlers
    /// that already have a tutorial or challenge are skipped. The first awake adult wins at once;
    /// otherwise a random sleeping sheep is used, and otherwise a random baby. The mark counts as
    /// placed only when AddExclamationMark succeeds, so a failure leaves the flag clear and a later
    /// frame tries again.
    /// </summary>
    private void ActivateSheepChallengeHandler()
    {
        if (!mExistingExclamationMark)
        {
            List<SheepChallengeHandler> sleepingSheeps = new List<SheepChallengeHandler>();
            List<SheepChallengeHandler> babySheeps = new List<SheepChallengeHandler>();
            if (mSheepChallengeHandlers.Count > 0)
            {
                int index = UnityEngine.Random.Range(0, mSheepChallengeHandlers.Count);
                for (int i = 0; i < mSheepChallengeHandlers.Count && !mExistingExclamationMark; ++i)
                {
                    int newIndex = index + i < mSheepChallengeHandlers.Count ? index + i : index + i - mSheepChallengeHandlers.Count;
                    SheepChallengeHandler h = mSheepChallengeHandlers[newIndex];
                    if (!h.hasTutorial && !h.hasChallenge)
                    {
                        var sheep = h.GetComponent<FlockSheep>();

                        if (sheep != null && sheep.IsBaby())
                        {
                            babySheeps.Add(h);
                        }
                        else
                        {
                            if (h.GetComponent<StateSleeping>() != null)
                            {
                                sleepingSheeps.Add(h);
                            }
                            else
                            {
                                mHandlerWithExclamationMark = h;
                                break;
                            }
                        }
                    }
                }
            }
            if (mHandlerWithExclamationMark == null && sleepingSheeps.Count > 0)
            {
                mHandlerWithExclamationMark = sleepingSheeps[UnityEngine.Random.Range(0, sleepingSheeps.Count)];
            }

            // If there is really no sheep available then we use a baby sheep.
            if (mHandlerWithExclamationMark == null && babySheeps.Count > 0)
            {
                mHandlerWithExclamationMark = babySheeps[UnityEngine.Random.Range(0, babySheeps.Count)];
            }

            if (mHandlerWithExclamationMark != null)
            {
                bool success = mHandlerWithExclamationMark.AddExclamationMark();
                if (success)
                {
                    mExistingExclamationMark = true;
                }
            }
        }
    }

    /// <summary>
    /// Waits 0.05 seconds, then ends whatever state the sheep's state machine is in. A sheep
    /// without a state machine is left alone.
    /// </summary>
    private IEnumerator ResetSheepState(GameObject sheep)
    {
        yield return new WaitForSeconds(0.05f);
        var stateMachine = sheep.GetComponent<SheepStateMachine>();
        if (stateMachine != null)
        {
            stateMachine.EndState();
        }
    }

    /// <summary>
    /// Shuffles in place by moving a randomly chosen element to the end three times per element,
    /// and returns the same list. Remove takes the first equal element, so with duplicates the
    /// element moved is the first match.
    /// </summary>
    private List<T> Shuffle<T>(List<T> list)
    {
        for (int i = list.Count() * 3; i > 0; --i)
        {
            T temp = list[UnityEngine.Random.Range(0, list.Count)];
            list.Remove(temp);
            list.Add(temp);
        }
        return list;
    }

    #region Challenge Balloons

    /// <summary>
    /// Spawns a pooled tutorial balloon and registers it under identifier. If the identifier is
    /// already registered, the call does nothing, including the sound.
    /// </summary>
    public void CreateTutorialBalloon(string identifier, Vector3 position, string description, string animation, int xp, bool playSound = true)
    {
        if (!mBalloons.ContainsKey(identifier))
        {
            GameObject go = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kBalloonTutorial, 0, false, true, position);
            TutorialBalloon batteryBalloon = go.GetComponent<TutorialBalloon>();
            batteryBalloon.InitData(identifier, description, animation, xp);
            if (playSound)
            {
                DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("BalloonSpawn", position);
            }
            mBalloons.Add(identifier, go);
        }
    }

    /// <summary>
    /// Spawns a pooled balloon of the kind matching the challenge type and registers it under
    /// identifier; a repeated identifier does nothing. Item balloons show currentItemQuestReward in
    /// place of resourceType. The init delegate is chosen together with the pool type, so each
    /// pooled object is set up through the balloon component that matches it.
    /// </summary>
    public void CreateChallengeBalloon(string identifier, Vector3 position, string description, Sprite icon, Sprite overlayIcon, Color overlayColor, Resource resourceType, int resourceAmount, int targetAmount, int expAmount, Action callbackConfirm, Action callbackRemove, Challenge.ChallengeType challengeType, bool playSound = true)
    {
        if (!mBalloons.ContainsKey(identifier))
        {
            ObjectPool.ObjectType objecttype;
            Action<GameObject> func;
            switch (challengeType)
            {
                case Challenge.ChallengeType.Item:
                    objecttype = ObjectPool.ObjectType.kBalloonChallengeItem;
                    func = delegate (GameObject go)
                    {
                        ChallengeItemBalloon chalBalloon = go.GetComponent<ChallengeItemBalloon>();
                        chalBalloon.InitData(identifier, description, icon, overlayIcon, overlayColor, currentItemQuestReward, targetAmount, resourceAmount, expAmount, callbackConfirm, callbackRemove);
                    };
                    break;
                case Challenge.ChallengeType.GemQuest:
                    objecttype = ObjectPool.ObjectType.kBalloonChallengeGem;
                    func = delegate (GameObject go)
                    {
                        ChallengeGemBalloon chalBalloon = go.GetComponent<ChallengeGemBalloon>();
                        chalBalloon.InitData(identifier, description, icon, overlayIcon, overlayColor, resourceType, targetAmount, resourceAmount, expAmount, callbackConfirm, callbackRemove);
                    };
                    break;
                default:
                    objecttype = ObjectPool.ObjectType.kBalloonChallenge;
                    func = delegate (GameObject go)
                    {
                        ChallengeBalloon chalBalloon = go.GetComponent<ChallengeBalloon>();
                        chalBalloon.InitData(identifier, description, icon, overlayIcon, overlayColor, resourceType, targetAmount, resourceAmount, expAmount, callbackConfirm, callbackRemove);
                    };
                    break;
            }
            GameObject balloonObject = ObjectPool.GetInstance().GetObject(objecttype, 0, false, true, position);
            func(balloonObject);
            if (playSound)
            {
                DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("BalloonSpawn", position);
            }
            mBalloons.Add(identifier, balloonObject);
        }
    }

    /// <summary>
    /// Window length in seconds: 10 hours times 3600 gives 36000.
    /// </summary>
    public int GetGemChallengeDuration()
    {
        return HOURS_FOR_GEM_QUEST * 60 * 60;
    }

    /// <summary>
    /// Seconds left in the first window while a gem quest is current, truncated toward zero. After
    /// the window ends, the value is negative.
    /// </summary>
    public int GetRemainingDurationGemChallenge()
    {
        if (currentGemQuest == null)
        {
            return 0;
        }

        return (int)(_gemQuestEndTimes[0] - DateTime.Now).TotalSeconds;
    }

    /// <summary>
    /// Tells the balloon to destroy itself with the given outcome and unregisters the identifier;
    /// unknown identifiers are ignored. An entry whose GameObject is already destroyed is still
    /// unregistered.
    /// </summary>
    public void DestroyBalloon(string identifier, bool success)
    {
        if (mBalloons.ContainsKey(identifier))
        {
            GameObject go = mBalloons[identifier];
            if (go != null)
            {
                BalloonModule balloonModule = go.GetComponent<BalloonModule>();
                if (balloonModule != null)
                {
                    balloonModule.DestroyBallon(success);
                }
            }
            mBalloons.Remove(identifier);
        }
    }

    /// <summary>
    /// Returns the balloon's component of type T, or null. Entries whose GameObject has been
    /// destroyed compare equal to null in Unity and are pruned here.
    /// </summary>
    public T GetBalloon<T>(string identifier) where T : BalloonModule
    {
        GameObject go = null;
        if (mBalloons.TryGetValue(identifier, out go))
        {
            if (go != null)
            {
                return go.GetComponent<T>();
            }
            else
            {
                mBalloons.Remove(identifier);
            }
        }

        return null;
    }

    /// <summary>
    /// Registers a balloon created elsewhere, which must carry a BalloonModule. A second
    /// registration under the same identifier replaces the first with a warning, unlike the Create
    /// methods, which keep the existing balloon.
    /// </summary>
    public void AddBalloon(string identifier, GameObject balloon)
    {
        if (balloon == null || string.IsNullOrEmpty(identifier))
            return;

        BalloonModule balloonModule = balloon.GetComponent<BalloonModule>();

        if (balloonModule != null)
        {
            if (!mBalloons.ContainsKey(identifier))
            {
                mBalloons.Add(identifier, balloon);
            }
            else
            {
                Debug.LogWarning("GameObject with identifier " + identifier + " was already registered, replaced with " + balloon.name);
                mBalloons[identifier] = balloon;
            }
        }
        else
        {
            Debug.LogError("Trying to add a GameObject, that has no BalloonModule Component. (" + balloon.name + ")");
        }
    }
    #endregion // Challenge Balloons

    /// <summary>
    /// Looks in the gem quest slot, then the adventure slot, then the regular list.
    /// </summary>
    public Challenge GetChallenge(Type challengeType)
    {
        if (currentGemQuest != null && currentGemQuest.GetType() == challengeType)
        {
            return currentGemQuest;
        }
        if (currentAdventure != null && currentAdventure.GetType() == challengeType)
        {
            return currentAdventure;
        }
        return GetCurrentChallenge(challengeType);
    }

    [Serializable]
    public class ChallengeIcon
    {
        public string TypeName;
        public Sprite Icon;
        public Sprite OverlayIcon;
        public Color OverlayColor;
    }

    /// <summary>
    /// One entry of Rewards. UpdateRewardMap keys it by the type resolved from typeName,
    /// GetRewardType reads resource, and completing an adventure adds itemCount charges of itemType
    /// when itemType is not the placeholder.
    /// </summary>
    [Serializable]
    public class ChallengeRewardType
    {
        public string typeName;
        public Resource resource;
        public int itemCount;

        [EnumHierarchy]
        public ItemEnum itemType = ItemEnum.PlaceHolder;
    }

    #region Configuration:
    [Header("Configuration:")]
    [SerializeField]
    private float MIN_TIME_BETWEEN_CHALLENGES;
    [SerializeField]
    private float DEFAULT_TIME_BETWEEN_CHALLENGES;
    [SerializeField]
    private float MAX_TIME_BETWEEN_CHALLENGES;
    /// <summary>
    /// Cap on concurrently active regular challenges, checked in Update. It also sets how many
    /// recently started types get low priority and is the divisor in the countdown formula, whose
    /// scaling branch runs only when the cap is above 1.
    /// </summary>
    [SerializeField]
    private float MAX_NUMBER_OF_CHALLENGES = 3;

    [SerializeField]
    private Sprite exclamationMark;
    #endregion  // Configuration

    [HideInInspector]
    public ChallengeIcon[] ChallengeIcons;
    [HideInInspector]
    public ChallengeRewardType[] Rewards;


    /// <summary>
    /// When assigned, its name is resolved as a type name that overrides the weighted choice in
    /// ChooseNextChallenge.
    /// </summary>
    public TextAsset testChallenge;

    /// <summary>
    /// Set while UpdateOnFlockSizeChange is subscribed to OnFinishedLoading.
    /// </summary>
    private bool mRegisteredToSavegameCallback = false;

    /// <summary>
    /// Built lazily from Rewards by UpdateRewardMap; null until first use.
    /// </summary>
    [HideInInspector]
    public Dictionary<Type, ChallengeRewardType> RewardMap;

    /// <summary>
    /// True while a sheep shows the exclamation mark. While it is set, Update neither counts down
    /// nor places a new mark.
    /// </summary>
    private bool mExistingExclamationMark;
    private List<SheepChallengeHandler> mSheepChallengeHandlers;

    /// <summary>
    /// Templates from SetupAllChallenges for every type that is neither a gem quest nor an item
    /// quest; they are only queried, and new instances are what get started.
    /// </summary>
    private List<Challenge> mAllChallenges;
    /// <summary>
    /// Started regular challenges; the count is compared with MAX_NUMBER_OF_CHALLENGES.
    /// </summary>
    private List<Challenge> mCurrentChallenges = new List<Challenge>();
    /// <summary>
    /// Challenge types ordered by last start, most recent first; saved through
    /// saveSortedChallenges.
    /// </summary>
    private List<Type> sortedChallenges = new List<Type>();
    
    private bool mInitialized = false;
    /// <summary>
    /// Seconds until the next exclamation mark. It starts at the float maximum, so no mark appears
    /// until a reset or a loaded value.
    /// </summary>
    private float mTimeToNextChallenge = Single.MaxValue;
    /// <summary>
    /// Sheep handler holding the current mark, or null.
    /// </summary>
    private SheepChallengeHandler mHandlerWithExclamationMark;

    // Popus have to appear one after another, especially when player is controlling sheep.
    // We can not guarantee certain behavior otherwise.
    private bool mStartPopupIsOpen = false;

    /// <summary>
    /// Gem quest templates, used only for availability checks before a fresh instance is created.
    /// </summary>
    private List<Challenge> mGemQuests;
    private Challenge currentGemQuest;
    public Challenge currentAdventure;
    private List<Challenge> mItemQuests;
    public Challenge currentItemQuest;

    /// <summary>
    /// Value the item quest counter is reset to.
    /// </summary>
    private const int QUESTS_BETWEEN_ITEM_QUESTS = 10;

    /// <summary>
    /// Live balloons by identifier; for challenges the identifier is the type's full name.
    /// </summary>
    private Dictionary<string, GameObject> mBalloons = new Dictionary<string, GameObject>();

    #region Gem quest time things
    private const int HOURS_FOR_GEM_QUEST = 10; // Total duration of the gem quest
    private const int DAYS_BETWEEN_GEM_CHALLENGES = 2; // At this interval there will be a new gem challenge - could be changed.

    private const int HOUR_OF_DAY_FOR_GEM_QUESTS = 9; // At these hours a gem quest can start - takes into account that the campfire get's reset at 8 am and only players that rebuilt their town will get this.

    private const int GEM_QUESTS_IN_ADVANCE = 2; // The number of gem quests there should be in advance - should be a number of at least current gem quest + 1 

    /// <summary>
    /// Parallel arrays: slot i is one gem quest window from start to end, and slot 0 is the current
    /// or next window. DateTime.MinValue marks an empty slot.
    /// </summary>
    private DateTime[] _gemQuestStartTimes = new DateTime[GEM_QUESTS_IN_ADVANCE];
    private DateTime[] _gemQuestEndTimes = new DateTime[GEM_QUESTS_IN_ADVANCE];

    /// <summary>
    /// The getter normalizes the windows before returning, so with gem quests allowed the saved
    /// windows are free of expired entries and shifted up. The setter stores the loaded array as
    /// given.
    /// </summary>
    [SaveGameValue]
    public DateTime[] gemQuestStartTimes
    {
        get
        {
            HandleGemQuestTimings();
            return _gemQuestStartTimes;
        }
        set
        {
            _gemQuestStartTimes = value;
        }
    }

    [SaveGameValue]
    public DateTime[] gemQuestEndTimes
    {
        get
        {
            HandleGemQuestTimings();
            return _gemQuestEndTimes;
        }
        set
        {
            _gemQuestEndTimes = value;
        }
    }
    #endregion

    #region save values

    [SaveGameValue]
    public float timeToNextChallenge
    {
        get { return mTimeToNextChallenge; }
        set { mTimeToNextChallenge = value; }
    }

    /// <summary>
    /// Seconds of popup-free time since the last regular or item challenge started;
    /// ResetTimeToNextChallenge subtracts it from the default wait when no challenge is active.
    /// </summary>
    [SaveGameValue]
    public float timeSinceLastChallengeStart
    {
        get;
        set;
    }

    /// <summary>
    /// Counter to check how many challenges passed since the last item quest.
    /// </summary>
    [SaveGameValue]
    public int challengesToSolveUntilNextItemQuest
    {
        get;
        set;
    }

    /// <summary>
    /// Saves the recency list as simple type names joined by "; ". Loading resolves each name with
    /// Type.GetType, logs and drops names that fail, and replaces the whole list.
    /// </summary>
    [SaveGameValue]
    public string saveSortedChallenges
    {
        get
        {
            Initialize();
            return string.Join("; ", sortedChallenges.Select(y => y.Name).ToArray());
        }
        set
        {
            string[] challengeTypeNames = value.Split(new string[] { "; " }, StringSplitOptions.RemoveEmptyEntries);
            List<Type> loadedTypes = new List<Type>();
            for (int i = 0; i < challengeTypeNames.Length; ++i)
            {
                Type t = Type.GetType(challengeTypeNames[i]);
                if (t != null)
                {
                    loadedTypes.Add(t);
                }
                else
                {
                    Debug.Log("Challenge with name " + challengeTypeNames[i] + " does not exist!");
                }
            }
            if (sortedChallenges == null)
            {
                Initialize();
            }
            sortedChallenges = loadedTypes;
        }
    }

    [SaveGameValue]
    public string saveCurrentChallenges
    {
        // Each regular challenge is saved with its balloon's position and a trailing "||", and a
        // challenge without a balloon is left out. Two challenges give "A||B||", which the setter
        // splits back into two entries, since empty parts are dropped.
        get
        {
            if (mCurrentChallenges == null || mCurrentChallenges.Count == 0)
            {
                return string.Empty;
            }
            string saveString = string.Empty;
            foreach (var item in mCurrentChallenges)
            {
                ChallengeBalloon balloon = GetBalloon<ChallengeBalloon>(item.GetType().ToString());
                if (balloon != null)
                {
                    Vector3 position = balloon.transform.position;
                    saveString += item.SaveToString(position) + "||";
                }
                else
                {
                    Debug.LogWarning("Balloon for challenge " + item.ToString() + " could not be found!");
                }
            }
            return saveString;
        }
        set
        {
            // Loaded challenges are appended to whatever the list already holds.
            if (!string.IsNullOrEmpty(value))
            {
                string[] allChallenges = value.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < allChallenges.Length; i++)
                {
                    Challenge c = Challenge.CreateChallengeFromSaveString(allChallenges[i]);
                    mCurrentChallenges.Add(c);
                }
            }
        }
    }

    [SaveGameValue]
    public string saveCurrentGemQuest
    {
        get
        {
            if (currentGemQuest == null)
            {
                return string.Empty;
            }
            ChallengeBalloon gemChallBalloon = GetBalloon<ChallengeBalloon>(currentGemQuest.GetType().ToString());
            // A gem quest without a balloon is saved with a zero position.
            Vector3 position = Constant.Vector3.zero;
            if (gemChallBalloon != null)
            {
                position = gemChallBalloon.transform.position;
            }
            return currentGemQuest.SaveToString(position);
        }
        set
        {
            // A restored gem quest gets its own monitor coroutine, so a quest whose window has
            // closed is removed within about a second.
            if (!string.IsNullOrEmpty(value))
            {
                currentGemQuest = Challenge.CreateChallengeFromSaveString(value);
                StartCoroutine(CheckTimedQuest());
            }
        }
    }

    private bool _allowGemQuests;
    [SaveGameValue]
    public bool allowGemQuests
    {
        get
        {
            return _allowGemQuests;
        }
        set
        {
            _allowGemQuests = value;
        }
    }

    [SaveGameValue]
    public string saveCurrentAdventure
    {
        get
        {
            if (currentAdventure == null)
            {
                return string.Empty;
            }
            // Adventures have no location
            return currentAdventure.SaveToString(Constant.Vector3.zero);
        }
        set
        {
            if (!string.IsNullOrEmpty(value))
            {
                currentAdventure = Challenge.CreateChallengeFromSaveString(value);
            }
        }
    }

    /// <summary>
    /// We need this to have pictures on the ChallengeHandler.
    /// </summary>
    [SaveGameValue]
    public ItemEnum currentItemQuestReward
    {
        get;
        set;
    }

    [SaveGameValue]
    public string saveCurrentItemQuest
    {
        get
        {
            if (currentItemQuest == null)
            {
                return string.Empty;
            }
            ChallengeBalloon itemChallBalloon = GetBalloon<ChallengeBalloon>(currentItemQuest.GetType().ToString());
            Vector3 position = Constant.Vector3.zero;
            if (itemChallBalloon != null)
            {
                position = itemChallBalloon.transform.position;
            }
            return currentItemQuest.SaveToString(position);
        }
        set
        {
            if (!string.IsNullOrEmpty(value))
            {
                currentItemQuest = Challenge.CreateChallengeFromSaveString(value);
            }
        }
    }
    #endregion

    /// <summary>
    /// After loading, a gem quest whose first window has already ended is removed as failed, and
    /// the windows are then normalized.
    /// </summary>
    public void OnLoad(List<Type> attributes)
    {
        if (currentGemQuest != null && _gemQuestEndTimes[0] < DateTime.Now)
        { 
            RemoveCurrentChallenge(currentGemQuest.GetType(), false);
        }
        HandleGemQuestTimings();
    }

    /// <summary>
    /// Ending a camera shot into gameplay, rather than into the menu, checks for a new gem quest.
    /// </summary>
    public void OnCameraShotEnded(bool intoMenu)
    {
        if (!intoMenu)
        {
            HandleNewGemQuest();
        }
    }

    /// <summary>
    /// Builds local notifications for each window: one at the start if it lies ahead, and one an
    /// hour before the end. A window ending in five hours yields an end notice after 14400 seconds,
    /// and the times in the text use the H:mm format.
    /// </summary>
    public List<NotificationController.Notification> CreateNotifications()
    {
        List<NotificationController.Notification> notifications = new List<NotificationController.Notification>(_gemQuestEndTimes.Length * 2);

        for (int i = 0; i < _gemQuestEndTimes.Length; i++)
        {
            double startWait = (_gemQuestStartTimes[i] - DateTime.Now).TotalSeconds;
            if (startWait > 0)
            {
                notifications.Add(new NotificationController.Notification(Language.Get("T_NOTIFICATION_BONUS_QUEST_START_TITLE"), Language.GetStringWithParams("T_NOTIFICATION_BONUS_QUEST_START_DESC", "time", _gemQuestStartTimes[i].ToString("H:mm")), Convert.ToInt32(startWait)));
            }

            double endWait = (_gemQuestEndTimes[i] - DateTime.Now).TotalSeconds - 3600;
            if (endWait > 0)
            {
                notifications.Add(new NotificationController.Notification(Language.Get("T_NOTIFICATION_BONUS_QUEST_END_TITLE"), Language.GetStringWithParams("T_NOTIFICATION_BONUS_QUEST_END_DESC", "time", _gemQuestEndTimes[i].ToString("H:mm")), Convert.ToInt32(endWait)));
            }
        }

        return notifications;
    }

    #region new gem quest logic
    /// <summary>
    /// Prepare the new gemQuest if necessary(only if there is no current quest).
    /// </summary>
    private void HandleNewGemQuest()
    {
        // If no scheduled gem quest ends in the future, a new one has to be scheduled.
        bool requiresSchedulingOfNewGemQuests = true;
        // A slot counts as scheduled only when it is set and ends in the future.
        for (int i = 0; i < _gemQuestEndTimes.Length; i++)
        {
            if (_gemQuestEndTimes[i] != DateTime.MinValue && _gemQuestEndTimes[i] > DateTime.Now)
            {
                requiresSchedulingOfNewGemQuests = false;
            }
        }

        // Runs only when no gem quest is current, and only when a window is open or none is
        // scheduled.
        if (currentGemQuest == null && (IsGemQuestCurrentlyActive() || requiresSchedulingOfNewGemQuests))
        {
            if (allowGemQuests)
            {
                // If no gem quest is in the schedule we make sure that the next gem quest gets the full duration to be completed.
                if (requiresSchedulingOfNewGemQuests)
                {
                    _gemQuestStartTimes[0] = DateTime.Now.AddMinutes(-1);
                    _gemQuestEndTimes[0] = DateTime.Now.AddHours(HOURS_FOR_GEM_QUEST);
                }
                // ChooseNextGemQuest sets currentGemQuest itself, so its return value is not
                // needed here.
                ChooseNextGemQuest();

                // There is the chance that there is no quest that is currently suitable for this player.
                if (currentGemQuest != null)
                {
                    currentGemQuest.StartChallenge();
                    ShowGemPopup(null);
                }
            }
        }
    }

    #endregion

    #region popup functions

    /// <summary>
    /// Queues the gem quest popup for currentGemQuest, which must be set. Its confirm treats the
    /// quest as new, and there is no refuse action. Setting mStartPopupIsOpen pauses progress
    /// reports until the player confirms.
    /// </summary>
    private void ShowGemPopup(GameObject sheep)
    {
        PopupQueue.CreatePopup<PopupGemChallenge>(new PopupQueue.PopupGemChallengeParameters()
        {
            Description = currentGemQuest.GetChallengeDescription(),
            TargetIcon = currentGemQuest.GetChallengeIcon().Icon,
            OverlayIcon = currentGemQuest.GetChallengeIcon().OverlayIcon,
            OverlayColor = currentGemQuest.GetChallengeIcon().OverlayColor,
            TargetAmount = currentGemQuest.targetAmount,
            SolvedExpAmount = currentGemQuest.experience,
            SolvedResourceAmount = currentGemQuest.rewardAmount,
            rewardIcon = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(Resource.Gem).IconWithshadow,
            CallbackConfirm = GetChallengeAcceptedCallback(currentGemQuest, sheep, true),
            ShopVisibility = PopupQueue.Visibility.kHide,
            ResourceDisplayVisibility = PopupQueue.Visibility.kHide,
            secondsLeft = GetRemainingDurationGemChallenge(),
            secondsTotal = GetGemChallengeDuration(),
            AddBackgroundPlane = true,
            Headline = "T_GEM_POPUP_HEADLINE"
        });

        mStartPopupIsOpen = true;
    }

    /// <summary>
    /// Queues the start popup for a regular challenge, with its reward icon, remaining and total
    /// seconds, and accept and refuse actions bound to the sheep.
    /// </summary>
    private void ShowChallengePopup(Challenge challenge, GameObject sheep)
    {
        PopupQueue.PopupChallengeParameters popupParameters = new PopupQueue.PopupChallengeParameters();
        popupParameters.Description = challenge.GetChallengeDescription();
        popupParameters.TargetIcon = challenge.GetChallengeIcon().Icon;
        popupParameters.OverlayIcon = challenge.GetChallengeIcon().OverlayIcon;
        popupParameters.OverlayColor = challenge.GetChallengeIcon().OverlayColor;
        popupParameters.TargetAmount = challenge.targetAmount;
        popupParameters.SolvedExpAmount = challenge.experience;
        popupParameters.SolvedResourceAmount = challenge.rewardAmount;

        ResourceDisplay.ResourceGraphics graphic = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(GetRewardType(challenge));
        popupParameters.rewardIcon = graphic.IconWithshadow;

        popupParameters.CallbackConfirm = GetChallengeAcceptedCallback(challenge, sheep, true);
        popupParameters.CallbackRemove = GetChallengeRefusedCallback(challenge, sheep);
        popupParameters.ShopVisibility = PopupQueue.Visibility.kHide;
        popupParameters.ResourceDisplayVisibility = PopupQueue.Visibility.kHide;
        popupParameters.AddBackgroundPlane = true;
        popupParameters.secondsLeft = challenge.GetSecondsLeft();
        popupParameters.secondsTotal = challenge.GetDuration();

        PopupQueue.CreatePopup<PopupChallenge>(popupParameters);

        mStartPopupIsOpen = true;
    }

    /// <summary>
    /// Works like the challenge popup but for currentItemQuest, which must be set. The reward icon
    /// comes from the shop item for currentItemQuestReward when one exists.
    /// </summary>
    private void ShowItemPopup(GameObject sheep)
    {
        PopupQueue.PopupChallengeParameters popupParameters = new PopupQueue.PopupChallengeParameters();
        popupParameters.Description = currentItemQuest.GetChallengeDescription();
        popupParameters.TargetIcon = currentItemQuest.GetChallengeIcon().Icon;
        popupParameters.OverlayIcon = currentItemQuest.GetChallengeIcon().OverlayIcon;
        popupParameters.OverlayColor = currentItemQuest.GetChallengeIcon().OverlayColor;
        popupParameters.TargetAmount = currentItemQuest.targetAmount;
        popupParameters.SolvedExpAmount = currentItemQuest.experience;
        popupParameters.SolvedResourceAmount = currentItemQuest.rewardAmount;

        ShopItem item = ShopItemHolder.GetInstance().GetItem(currentItemQuestReward);
        if (item != null)
        {
            popupParameters.rewardIcon = item.icon;
            popupParameters.rewardOverlayIcon = item.overlayImage;
            popupParameters.rewardOverlayColor = item.overlayColor;
        }

        popupParameters.CallbackConfirm = GetChallengeAcceptedCallback(currentItemQuest, sheep, true);
        popupParameters.CallbackRemove = GetChallengeRefusedCallback(currentItemQuest, sheep);
        popupParameters.ShopVisibility = PopupQueue.Visibility.kHide;
        popupParameters.ResourceDisplayVisibility = PopupQueue.Visibility.kHide;
        popupParameters.AddBackgroundPlane = true;
        popupParameters.secondsLeft = currentItemQuest.GetSecondsLeft();
        popupParameters.secondsTotal = currentItemQuest.GetDuration();

        PopupQueue.CreatePopup<PopupChallenge>(popupParameters);

        mStartPopupIsOpen = true;
    }

    #endregion

    /// <summary>
    /// Shifts gem quest times for next quests to make sure a set number of gem quests 
    /// exist at the top of the stack above the expired quests.
    /// </summary>
    private void HandleGemQuestTimings()
    {
        // Nothing is scheduled while gem quests are not allowed.
        if (!allowGemQuests)
        {
            return;
        }

        // Any slot whose end has passed is cleared. Empty slots hold DateTime.MinValue, which is
        // also in the past, so they are cleared again, but only slots that were set count as
        // missed.
        int expiredQuests = 0;
        // Delete old unfinished gem quests
        for (int i = 0; i < _gemQuestEndTimes.Length; i++)
        {
            if (_gemQuestEndTimes[i] < DateTime.Now)
            {
                if (_gemQuestEndTimes[i] != DateTime.MinValue)
                {
                    expiredQuests++;
                }
                _gemQuestEndTimes[i] = DateTime.MinValue;
                _gemQuestStartTimes[i] = DateTime.MinValue;
            }
        }
        if (expiredQuests > 0)
        {
            GoogleAnalyticsHandler.LogEvent("SPECIAL_CHALLENGE_MISSED", "ignored challenges", expiredQuests);
        }

        // Shift values up
        for (int i = 0; i < _gemQuestEndTimes.Length; i++)
        {
            // A single pass moves each slot into an empty slot just above it. With two slots, this
            // brings a scheduled second window into slot 0.
            if (_gemQuestEndTimes[i] == DateTime.MinValue && i < _gemQuestEndTimes.Length - 1)
            {
                _gemQuestEndTimes[i] = _gemQuestEndTimes[i + 1];
                _gemQuestStartTimes[i] = _gemQuestStartTimes[i + 1];

                _gemQuestEndTimes[i + 1] = DateTime.MinValue;
                _gemQuestStartTimes[i + 1] = DateTime.MinValue;
            }
        }
        

        // Handle empty gem quest timing - races set this to time 0.
        if (_gemQuestStartTimes[0] == DateTime.MinValue)
        {
            _gemQuestStartTimes[0] = DateTime.Now;
            _gemQuestEndTimes[0] = DateTime.Now.AddHours(HOURS_FOR_GEM_QUEST);
        }

        // Fill empty spots in time
        for (int i = 0; i < _gemQuestEndTimes.Length; i++)
        {
            if (_gemQuestStartTimes[i] == DateTime.MinValue)
            {
                // Set the start time to 9 and the sub minutes and seconds, so that we always have the same
                // hour and same quests for different users.
                _gemQuestStartTimes[i] = _gemQuestStartTimes[0].AddHours( HOUR_OF_DAY_FOR_GEM_QUESTS - _gemQuestStartTimes[0].Hour);
                _gemQuestStartTimes[i] = _gemQuestStartTimes[i].AddMinutes(-_gemQuestStartTimes[i].Minute);
                _gemQuestStartTimes[i] = _gemQuestStartTimes[i].AddSeconds(-_gemQuestStartTimes[i].Second);
                // Later slots are spaced DAYS_BETWEEN_GEM_CHALLENGES days apart, counted from the
                // day of slot 0. With slot 0 starting at 14:35:20 on day D, slot 1 starts on D+2
                // at 9:00:00 and ends at 19:00:00.
                _gemQuestStartTimes[i] = _gemQuestStartTimes[i].AddDays(DAYS_BETWEEN_GEM_CHALLENGES * i);

                _gemQuestEndTimes[i] = _gemQuestStartTimes[i].AddHours(HOURS_FOR_GEM_QUEST);
            }
        }
    }
}
