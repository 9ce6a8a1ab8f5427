/*
 * Keeps local progress for a fixed set of achievements, merges it with save-game data and with
 * what the social gaming service reports, and sends increases back to that service. Awake builds
 * the list and asks the service for its state. OnAchievementsReceived or
 * OnFailedToReceiveAchievements answers that request, and while it is pending every SetProgress
 * and AddProgress call is dropped. Progress goes out through SendAchievementProgress, and a failed
 * submission is put in a resend list that a coroutine drains after a delay. The save system reads
 * and writes savedAchievements and savedPlayerIdentifier, then calls OnLoad, which requests the
 * service state again.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using galrerel;
using miberen;

public class AchievementManager : MonoBehaviour, ISavegameSerializeable
{
    //////////////////
    // Delegate
    ///
    public delegate void AchievementsReloaded();

    //////////////////
    // Public Variables
    ///
    public AchievementsReloaded OnAchievementsReloaded;
    /// <summary>
    /// When true, each accepted change in SetProgress is written to the Unity log as progress over
    /// steps.
    /// </summary>
    public bool                 logStatus = false;

    //////////////////
    // Private Variables
    ///
    private const string                     MODULE_IDENTIFIER = "DefaultModule";

    /// <summary>
    /// Fixed set built in Awake and searched linearly by identifier; save data or service results
    /// with unknown identifiers are ignored rather than added.
    /// </summary>
    private List<Achievement>                mAchievements;
    /// <summary>
    /// Achievements whose submission failed, each with its own countdown; holds at most one entry
    /// per identifier.
    /// </summary>
    private List<ResendAchievement>          mResendList = new List<ResendAchievement>();
    /// <summary>
    /// Handle of the running UpdateResend coroutine, or null when none runs; checked so that only
    /// one drain loop is active at a time.
    /// </summary>
    private IEnumerator                      mResendAction;

    /// <summary>
    /// True from sending a request to the service until its success or failure callback; while set,
    /// local progress updates are discarded so they cannot race the incoming merge.
    /// </summary>
    private bool                             mPendingInformationRequest;


    //////////////////
    // Classes
    ///
    public class Achievement
    {
        public Achievement(string _identifier, int _progress, int _steps)
        {
            identifier = _identifier;
            progress = _progress;
            steps = _steps;
        }

        public string identifier { get; private set; }
        public int progress { get; private set; }
        public int steps { get; private set; }

        /// <summary>
        /// Only ever raises progress: with progress 40, SetProgress(30) keeps 40 and
        /// SetProgress(55) gives 55.
        /// </summary>
        public void SetProgress(int newProgress)
        {
            progress = Mathf.Max(progress, newProgress);
        }

        /// <summary>
        /// Progress is not clamped to steps, so it can overshoot; anything at or above steps counts
        /// as done.
        /// </summary>
        public bool IsDone()
        {
            return (progress >= steps);
        }

        /// <summary>
        /// Overwrites unconditionally, including downward; used when the service reports for a
        /// different player than the saved one.
        /// </summary>
        public void ForceProgress(int newProgress)
        {
            progress = newProgress;
        }
    }

    /// <summary>
    /// A pending resubmission, where time is the seconds left before UpdateResend sends the
    /// achievement again.
    /// </summary>
    private class ResendAchievement
    {
        public Achievement achievement;
        public float time;

        public ResendAchievement(Achievement _achievement)
        {
            achievement = _achievement;
            // Every new entry starts with a 60-second delay; existing entries are never reset.
            time = 60f;
        }
    }





    #region MonoBehaviour methods

    /// <summary>
    /// Steps are target counts: SHEEP_WEEK needs 7 and one-off achievements need 1. Every
    /// achievement starts at 0, and the save-game setter and the service response raise it later.
    /// </summary>
    void Awake()
    {
        // Declaration of Achievements
        mAchievements = new List<Achievement>();

        mAchievements.Add(new Achievement(Achievements.SKY_SCRAPER,                 0, 100));
        mAchievements.Add(new Achievement(Achievements.SHEAR_LEADER,                0, 100));
        mAchievements.Add(new Achievement(Achievements.SHEEP_COUNTER,               0,  10));
        mAchievements.Add(new Achievement(Achievements.WOOLY_JUMPER,                0, 100));
        mAchievements.Add(new Achievement(Achievements.WOOLY_LOOPING,               0,   1));
        mAchievements.Add(new Achievement(Achievements.I_DONT_GIVE_A_LAMB,          0,  10));
        mAchievements.Add(new Achievement(Achievements.SHEEP_IMPACT,                0, 100));
        mAchievements.Add(new Achievement(Achievements.I_LOVE_EWE,                  0,   1));
        mAchievements.Add(new Achievement(Achievements.SHEEP_HAPPENS,               0,   1));
        mAchievements.Add(new Achievement(Achievements.CLOUD_BURST,                 0, 100));
        mAchievements.Add(new Achievement(Achievements.RAIN_MAKER,                  0,   3));
        mAchievements.Add(new Achievement(Achievements.SHEEP_HIT_THE_FAN,           0,   1));
        mAchievements.Add(new Achievement(Achievements.LAWN_MOWER,                  0, 100));
        mAchievements.Add(new Achievement(Achievements.BAAD_HATTER,                 0,  10));
        mAchievements.Add(new Achievement(Achievements.PAINTING_BY_NUMBERS,         0, 100));
        mAchievements.Add(new Achievement(Achievements.CAPTAIN_BLACKBAA,            0,   1));
        mAchievements.Add(new Achievement(Achievements.BILLY_THE_SHEEP,             0,   1));
        mAchievements.Add(new Achievement(Achievements.SHEEP_WEEK,                  0,   7));
        mAchievements.Add(new Achievement(Achievements.GOD_OF_THUNDER,              0,  25));
        mAchievements.Add(new Achievement(Achievements.ART_COLLECTOR,               0,  10));
        mAchievements.Add(new Achievement(Achievements.NOT_A_MOMENT_TOO_SOON,       0,   1));
        mAchievements.Add(new Achievement(Achievements.THE_GOOD_SHEPHERD,           0, 100));
        mAchievements.Add(new Achievement(Achievements.SNOWMAN_SQUAD,               0,  11));
        mAchievements.Add(new Achievement(Achievements.MINI_SNOWMAN,                0,   1));
        mAchievements.Add(new Achievement(Achievements.CONIFERS,                    0, 100));
        mAchievements.Add(new Achievement(Achievements.GREAT_EGG_HUNT,              0, 100));
        mAchievements.Add(new Achievement(Achievements.ADVENTURER,                  0,   1));

        // Request Achievement Informations
        RequestAchievementInformation();
    }

    #endregion


    //////////////////
    // Properties
    ///
    [SaveGameValue]
    public List<Achievement> savedAchievements
    {
        // Returns the live list, so the save system serialises current progress directly.
        get           { return mAchievements; }
        set
        {
            // Merges rather than replaces: each saved entry can only raise the matching local
            // progress, and entries whose identifier is not registered are skipped.
            for (int i = 0; i < value.Count; i++)
            {
                Achievement achievement = GetAchievementByIdentifier(value[i].identifier);
                if (achievement != null)
                {
                    achievement.SetProgress(value[i].progress);
                }
            }
        }
    }

    /// <summary>
    /// Player the saved progress belongs to; OnAchievementsReceived compares it to choose between
    /// merging and overwriting, then sets it to the active player.
    /// </summary>
    [SaveGameValue]
    public string savedPlayerIdentifier { get; set; }



    //////////////////
    // Functions
    ///
    private Achievement GetAchievementByIdentifier(string identifier)
    {
        // Exact, case-sensitive match; returns the first hit or null, which every caller treats as
        // unknown and ignores.
        for (int i = 0; i < mAchievements.Count; i++)
        {
            if (mAchievements[i].identifier.Equals(identifier))
            {
                return mAchievements[i];
            }
        }
        return null;
    }

    public void RequestAchievementInformation()
    {
        // Skips when a request is already outstanding or the service has no module under
        // MODULE_IDENTIFIER; in the second case nothing is scheduled here, so a later call such as
        // OnLoad has to try again.
        if (!mPendingInformationRequest && AbstractManager<SocialGamingManager, SocialGamingConnector, SocialGamingManager.Delegate>.Instance.GetModule(MODULE_IDENTIFIER) != null)
        {
            mPendingInformationRequest = true;
            // Cancels a retry queued by OnFailedToReceiveAchievements, so an explicit call does
            // not cause a second request 30 seconds later.
            CancelInvoke("RequestAchievementInformation");

            AbstractManager<SocialGamingManager, SocialGamingConnector, SocialGamingManager.Delegate>.Instance.RequestAchievements(MODULE_IDENTIFIER);
        }
    }

    public void OnAchievementsReceived(List<SocialGamingManager.Achievement> achievementList)
    {
        SocialGamingManager.PlayerProfile player = AbstractManager<SocialGamingManager, SocialGamingConnector, SocialGamingManager.Delegate>.Instance.GetActivePlayer();

        // With no active player the identifier stays empty; compared with an unset saved
        // identifier the Equals test below fails, and the force branch runs.
        string playerIdentifier = string.Empty;
        if (player != null)
        {
            playerIdentifier = player.PlayerIdentifier;
        }

        for (int i = 0; i < achievementList.Count; i++)
        {
            Achievement achievement = GetAchievementByIdentifier(achievementList[i].AchievementIdentifier);
            if (achievement != null)
            {
                // Any queued resend is dropped because the branches below either send right away
                // or adopt the service value.
                RemoveAchievementFromResendList(achievement);

                // Same player as in the save, so local and remote values are reconciled upward.
                // For example, local 60 and remote 45 sends 60 back, while remote 70 raises local
                // to 70.
                if (playerIdentifier.Equals(savedPlayerIdentifier))
                {
                    if (achievementList[i].Progress < achievement.progress)
                    {
                        SendAchievementProgress(achievement);
                    }
                    else
                    {
                        achievement.SetProgress(achievementList[i].Progress);
                    }
                }
                else
                {
                    // The service value replaces local progress even if it is lower, so one
                    // account's progress does not carry over to another.
                    achievement.ForceProgress(achievementList[i].Progress);
                }
            }
        }

        // Recorded so that the next save ties the progress to this player.
        savedPlayerIdentifier = playerIdentifier;
        
        // Cleared only after the merge, so progress calls made during the request were discarded
        // rather than merged; listeners are notified afterwards.
        mPendingInformationRequest = false;
        if (OnAchievementsReloaded != null) OnAchievementsReloaded();
    }

    public void OnFailedToReceiveAchievements()
    {
        mPendingInformationRequest = false;
        // Accepts local progress again and retries in 30 seconds; an earlier call to
        // RequestAchievementInformation cancels this retry.
        Invoke("RequestAchievementInformation", 30f);
    }

    public void AddProgress(string identifier, int steps = 1)
    {
        if (!mPendingInformationRequest)
        {
            Achievement achievement = GetAchievementByIdentifier(identifier);
            if (achievement != null)
            {
                // The sum uses current local progress, so progress 8 plus 3 steps requests 11;
                // SetProgress then applies its own filters.
                int newProgress = achievement.progress + steps;
                SetProgress(identifier, newProgress);
            }
        }
    }

    public void SetProgress(string identifier, int newProgress)
    {
        if (mPendingInformationRequest)
            return;

        // Only increases are accepted. Zero or negative values, unknown identifiers, achievements
        // already done and values not above current progress are all ignored without sending.
        if (newProgress > 0)
        {
            Achievement achievement = GetAchievementByIdentifier(identifier);

            // Progress is not clamped, so from 98 of 100 a call with 103 stores and sends 103, and
            // IsDone then blocks further updates. A queued resend is dropped first because the
            // fresh send supersedes it.
            if (achievement != null && !achievement.IsDone())
            {
                // Set Progress on Achievement
                if (newProgress > achievement.progress)
                {
                    // Remove Achievement from Resend List
                    RemoveAchievementFromResendList(achievement);

                    // Set Progress Locally
                    achievement.SetProgress(newProgress);

                    // Send Progress to Achievement Services and Log
                    SendAchievementProgress(achievement);

                    if (logStatus)
                    {
                        Debug.Log("Set Achievement Progress: " + identifier + " (" + achievement.progress + "/" + achievement.steps + ")");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sends absolute progress, not a delta, so a retry carries whatever the achievement holds when
    /// it fires.
    /// </summary>
    private void SendAchievementProgress(Achievement achievement)
    {
        AbstractManager<SocialGamingManager, SocialGamingConnector, SocialGamingManager.Delegate>.Instance.SetAchievementProgress(achievement.identifier, achievement.progress, achievement.steps, false, MODULE_IDENTIFIER);
    }

    public void OnAchievementUnlocked(string identifier)
    {
    }

    public void OnAchievementSubmitted(string identifier)
    {
    }

    public void OnFailedToSubmitAchievement(string identifier)
    {
        // Unknown identifiers are ignored; known ones are queued for a delayed resend, once per
        // identifier.
        Achievement achievement = GetAchievementByIdentifier(identifier);
        if (achievement != null)
        {
            AddAchievementToResendList(achievement);
        }
    }


    #region Resend Achievements

    private void AddAchievementToResendList(Achievement achievement)
    {
        // Add To Resend List
        if (GetAchievementIndexInResendList(achievement) < 0)
        {
            mResendList.Add(new ResendAchievement(achievement));

            // Starts the drain coroutine only if none is running; UpdateResend clears the handle
            // itself when the list empties.
            if (mResendAction == null)
            {
                mResendAction = UpdateResend();
                StartCoroutine(mResendAction);
            }
        }
    }

    private void RemoveAchievementFromResendList(Achievement achievement)
    {
        // Removing an entry that is not queued does nothing, and the coroutine ends by itself once
        // the list is empty.
        int index = GetAchievementIndexInResendList(achievement);
        if (index >= 0)
        {
            mResendList.RemoveAt(index);
        }
    }

    private int GetAchievementIndexInResendList(Achievement achievement)
    {
        for (int i = 0; i < mResendList.Count; i++)
        {
            // Matches by identifier rather than by reference.
            if (mResendList[i].achievement.identifier == achievement.identifier)
            {
                return i;
            }
        }

        return -1;
    }

    private IEnumerator UpdateResend()
    {
        // Update Resend Action
        while (mResendList.Count > 0)
        {
            // Walks backwards so that RemoveAt does not shift entries still to be visited; each
            // entry counts down by RealTimesystem.RealDeltaTime.
            for (int i = mResendList.Count - 1; i >= 0; i--)
            {
                mResendList[i].time -= RealTimesystem.RealDeltaTime;

                if (mResendList[i].time <= 0)
                {
                    // Each entry gets one retry here and comes back only if
                    // OnFailedToSubmitAchievement is called for it again.
                    SendAchievementProgress(mResendList[i].achievement);
                    mResendList.RemoveAt(i);
                }
            }

            yield return null;
        }

        // Reached only when the list is empty, so the next failure starts a fresh coroutine.
        mResendAction = null;
    }

    #endregion


    #region Interface Methods

    public void ShowAchievementPopup()
    {
        // Asks the service to show its achievement UI for this module.
        AbstractManager<SocialGamingManager, SocialGamingConnector, SocialGamingManager.Delegate>.Instance.ShowAchievements(MODULE_IDENTIFIER);
    }

    #endregion


    #region Interface Methods

    public void OnLoad(List<Type> attributes)
    {
        // Once save data has been applied, asks the service again so that the loaded progress and
        // player identifier are reconciled with it.
        RequestAchievementInformation();
    }

    #endregion
}
