/*
 * Keeps the local savegame in step with a single cloud snapshot through the galrerel cloud storage
 * module, and shows a small fading status notice under the UI camera while it works. A sync starts
 * in Synchronize, which asks for the snapshot list and then opens or creates the named snapshot.
 * The library callbacks then decide whether to upload, retry or show a conflict popup, and the
 * flags mPendingSync, mIsOpeningSnapshot and mOpenPopup carry that state from one asynchronous
 * callback to the next. Uploads pack the savegame XML files into one encrypted, compressed blob
 * behind a '#'-separated description; downloads cut off the description, unpack the files into the
 * savegame folder and reload the game. Failed requests during a sync are retried on a timer, and
 * an automatic sync runs once the last one is more than 24 hours old.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using galrerel;

using UnityEngine;

/// <summary>
/// Must sit on an active GameObject so that Unity calls Start, Update and OnApplicationPause and so
/// that the retry coroutine can run.
/// </summary>
public class CloudStorageManager : MonoBehaviour, ISavegameSerializeable
{
    // Member
    private const int SNAPSHOT_VERSION = 2;
    /// <summary>
    /// Number of delayed retries RetrySynchronize allows per sync before it reports failure;
    /// counting the first request, that makes up to six requests.
    /// </summary>
    private const int MAX_SYNC_TRIES = 5;

    // Package structure of savegames
    // Each package consists of N + 1 blocks
    // Structure:
    // Block 0:     Size of description (4 bytes)
    // Blocks 1-N:  Description
    // Block N+1:   Savegame as zip
    private const int BLOCK_DESCRIPTION_BYTES = 4;
    /// <summary>
    /// Each count, size and name-length field is one Int32 written by BitConverter.GetBytes, hence
    /// 4 bytes; these three are used only inside the packed savegame that CompressSavegame builds.
    /// </summary>
    private const int BLOCK_COUNT_BYTES = 4;
    /// <summary>
    /// Width of one entry in the size table that follows the file count.
    /// </summary>
    private const int BLOCK_SIZE_BYTES = 4;
    /// <summary>
    /// Width of the path-length field at the start of each packed file entry.
    /// </summary>
    private const int BLOCK_NAME_BYTES = 4;

    /// <summary>
    /// States of the on-screen notice: Pending pulses until it is replaced, Succeeded and Failed
    /// stay for a few seconds and then fade, Interrupted fades out from the current alpha, and None
    /// hides it.
    /// </summary>
    private enum NotificationState
    {
        None,
        Pending,
        Failed,
        Succeeded,
        Interrupted,
    }

    /// <summary>
    /// Kind of popup ShowPopup builds: Remote when the library reported diverging snapshot data,
    /// Local when the cloud copy came from another installation, and None for the plain manual
    /// popup.
    /// </summary>
    public enum ConflictType
    {
        Remote,
        Local,
        None
    }

    /// <summary>
    /// Only stored and returned here; OnCloudStoragePopupClosed resets it to None before it reopens
    /// a popup.
    /// </summary>
    public enum ManualSyncFlag
    {
        Upload,
        Download,
        None,
    }

    // Lenth/order have to match the static method CreateSnapshotMessages in ListElementCloudStorage
    public enum SavegameInfo
    {
        /// <summary>
        /// The values are the indices of the '#'-separated description fields, so Version is 0 and
        /// InstallationID is 6, the same order CreateLocalSnapshot writes them in.
        /// </summary>
        Version,
        Date,
        PlayTime,
        Sheep,
        Gems,
        DeviceName,
        InstallationID,
    }

    /// <summary>
    /// Only a snapshot with exactly this identifier is opened, and CreateSnapshot uses it for a new
    /// one.
    /// </summary>
    private const string SNAPSHOT_NAME = "cloudsandsheep2.sav";

    // Data for loaded snapshot
    SnapshotDataLocal   mLocalSnapshotData;
    /// <summary>
    /// Wraps the opened library snapshot together with its parsed description. It is set when a
    /// snapshot opens or reports a conflict and cleared after each upload or conflict resolution,
    /// so those steps need a fresh open first.
    /// </summary>
    SnapshotDataRemote  mRemoteSnapshotData;

    /// <summary>
    /// True while the social gaming module has an active player; it is part of
    /// IsCloudStorageAvailable, so after a logout the guarded methods do nothing.
    /// </summary>
    bool mLogin;
    /// <summary>
    /// Set during a manual popup flow; OnSnapshotOpened then shows the popup instead of closing it.
    /// </summary>
    bool mOpenPopup;
    /// <summary>
    /// Set when the popup was opened from the settings menu, so that closing it without a conflict
    /// returns to that menu.
    /// </summary>
    bool mReopenSettingsPopup;
    /// <summary>
    /// Set when a conflict popup replaced another cloud popup; closing the conflict popup then
    /// opens the plain popup again.
    /// </summary>
    bool mReopenPopup;

    /// <summary>
    /// True from Synchronize until StopSync. Failure callbacks retry only while it is set, and
    /// CheckForAutosync will not start a second sync while it is set.
    /// </summary>
    bool mPendingSync;
    /// <summary>
    /// Retries used in the current sync; only the start of a new sync resets it.
    /// </summary>
    int mSyncTries;
    /// <summary>
    /// Keeps repeated open-conflict replies from stacking popups until a resolution or a new
    /// RequestSnapshots clears it.
    /// </summary>
    bool mHasUnresolvedConflict;

    /// <summary>
    /// The running retry-delay coroutine, or null; while it is non-null, RetrySynchronize schedules
    /// nothing more.
    /// </summary>
    IEnumerator mRetrySyncCoroutine;

    /// <summary>
    /// Makes the next snapshot list delete every returned snapshot instead of opening one.
    /// </summary>
    bool mDeleteAll;

    /// <summary>
    /// Created in Start, so AddObserver and RemoveObserver can only be used after Start has run.
    /// </summary>
    List<ICloudStorageObserver> mObserver;

    /// <summary>
    /// Set just before each open, create or resolve request. The open callbacks are ignored unless
    /// it is set, which drops late replies after a pause or after the popup closes.
    /// </summary>
    bool mIsOpeningSnapshot;

    ManualSyncFlag mManualSyncFlag = ManualSyncFlag.None;

    private GameObject cloudStorageDisplay;
    private SpriteRenderer cloudStorageRenderer;
    private CCText cloudStorageText;

    /// <summary>
    /// Holds the seconds left to show for Succeeded, Failed and Interrupted, and the sine phase
    /// while Pending.
    /// </summary>
    private float fadeTimer;
    /// <summary>
    /// Tells Update to lay out the notice for currentState on its next frame.
    /// </summary>
    private bool stateChange;
    /// <summary>
    /// True while the Pending notice fades in for the first time, before it starts to pulse.
    /// </summary>
    private bool firstVisualization;

    /// <summary>
    /// Set once a Pending notice has been laid out; until then ChangeNotification drops every other
    /// state, so a result shows only for a sync whose progress was visible.
    /// </summary>
    private bool visualizeSync;
    private NotificationState currentState;

	// Save data
	[LocalSaveGameValue] public long lastAutoSyncTime { get; set;	}
	[LocalSaveGameValue] public long uniqueID         { get ; set   ;}

    /// <summary>
    /// Records the new state for Update to show and builds the notice on first use: a parent under
    /// the UI camera near the bottom of the view, a left-anchored text and an icon. Layout and
    /// alpha are left to UpdateNotification and Update.
    /// </summary>
    private void ChangeNotification( NotificationState state )
    {
        // visualizeSync is set only when Update lays out a Pending state, so a result that arrives
        // before the next frame after Pending is dropped.
        if( state != NotificationState.Pending && !visualizeSync)
        {
            return;
        }
        
        stateChange = true;
        currentState = state;

        if( cloudStorageDisplay == null )
        {
            cloudStorageDisplay = new GameObject( "CloudStorageDisplay" );
            cloudStorageDisplay.transform.parent = GlobalGameObjects.UICamera.transform;
            cloudStorageDisplay.transform.localPosition = new Vector3( 0.0f, -0.975f,-0.5f );
            cloudStorageDisplay.layer = LayerID.UI;
        }

        if( cloudStorageText == null )
        {
            GameObject go = new GameObject("CloudStorageText");
            cloudStorageText = go.AddComponent<CCText>();
            cloudStorageText.transform.parent = cloudStorageDisplay.transform;

            // The parent's scale is set only once, when the text is first created.
            cloudStorageDisplay.transform.localScale = Constant.Vector3.one * 0.1f;
            cloudStorageText.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
            cloudStorageText.VerticalAnchor = CCText.VerticalAnchorMode.Bottom;
            cloudStorageText.Alignment = CCText.AlignmentMode.Left;
            BitmapManager.SetupMaterial(cloudStorageText, PopupConfiguration.CloudStorageNotificationMaterial(), true);
            // Alpha 0 keeps the text hidden until Update fades it in.
            cloudStorageText.Color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            cloudStorageText.LineHeight = 1.0f;
            cloudStorageText.Width = 20.0f;
            cloudStorageText.WordWrap = false;
            cloudStorageText.gameObject.layer = LayerID.UI;
        }

        if( cloudStorageRenderer == null )
        {
            GameObject go = new GameObject("CloudStorageIcon");
            go.transform.parent = cloudStorageDisplay.transform;
            cloudStorageRenderer = go.AddComponent<SpriteRenderer>();
            cloudStorageRenderer.sprite = PopupConfiguration.CloudStorageIcon();
            cloudStorageRenderer.color = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
            cloudStorageRenderer.transform.localScale = Constant.Vector3.one * 1.5f;
            cloudStorageRenderer.gameObject.layer = LayerID.UI;
        }
    }

    /// <summary>
    /// Sets the text for the state, fits it into the screen width and places the icon and the text
    /// side by side. Pending starts the first fade-in and enables later result notices, and each
    /// result state disables them again, so one Pending lets one result through.
    /// </summary>
    private void UpdateNotification( NotificationState state )
    {
        switch( state )
        {
            case NotificationState.Pending:
                firstVisualization = true;
                visualizeSync = true;
                cloudStorageText.Text = Language.Get( "T_CLOUD_CHECK" );
                break;
            case NotificationState.Succeeded:
                visualizeSync = false;            
                cloudStorageText.Text = Language.Get( "T_CLOUD_SUCCESS_SYNC" );
                break;
            case NotificationState.Failed:
                visualizeSync = false;            
                cloudStorageText.Text = Language.Get( "T_CLOUD_ERROR_SYNC" );
                break;
            case NotificationState.Interrupted:
                visualizeSync = false;            
                cloudStorageText.Text = Language.Get( "T_CLOUD_CHECK" );
                break;
        }

        // Visible width in world units is twice the orthographic size times the aspect ratio,
        // minus 1 as a margin; for example size 5 on 1920x1080 gives 10 * 1.778 - 1, about 16.8.
        float available = GlobalGameObjects.UICamera.orthographicSize * 2.0f * Screen.width / Screen.height - 1.0f;
        Popup.FitTextBoxInSpace(cloudStorageText, available, cloudStorageRenderer.sprite.bounds.size.y, 1.0f);

        // Bounds are recalculated so that the width read below matches the new text.
        cloudStorageText.mesh.RecalculateBounds();

        // The icon follows the text's current x scale so that the two stay in proportion.
        float scaleX = cloudStorageText.transform.localScale.x;
        cloudStorageRenderer.transform.localScale = Constant.Vector3.one * 1.5f * scaleX;
        float lenText = cloudStorageText.mesh.bounds.size.x * scaleX;
        float lenSprite = cloudStorageRenderer.sprite.bounds.size.x * scaleX;

        float noticeOffset = 0.2f / scaleX;
        // Moves the text left by half its width and right by half the icon width plus the gap, so
        // the icon and the text form one row around the parent's origin.
        cloudStorageText.transform.localPosition = new Vector3( -0.5f * lenText + 0.5f * lenSprite + noticeOffset, 0.0f, 0.0f );

        // The icon sits left of the text and is raised by three quarters of its scaled height to
        // line up with the bottom-anchored text.
        cloudStorageRenderer.transform.localPosition = new Vector3( -0.5f * lenText - noticeOffset
            , 0.75f * cloudStorageRenderer.sprite.bounds.size.y * scaleX
            , 0.0f );
    }

    /// <summary>
    /// Sets the notice's alpha each frame from fadeTimer; it runs only after ChangeNotification has
    /// built the objects and while a state other than None is active.
    /// </summary>
    public void Update()
    {
        if( cloudStorageDisplay != null && cloudStorageText != null && currentState != NotificationState.None )
        {
            float alpha = 0.0f;
            
            // On a state change the layout is redone and the timer reset, and alpha stays 0 for
            // that one frame.
            if( stateChange )
            {
                UpdateNotification( currentState );
                if( currentState != NotificationState.Interrupted )
                {
                    // Succeeded and Failed start at 3, so Clamp01 holds alpha at 1 for about two
                    // seconds and then fades it over the last second; Pending starts the sine
                    // phase at 0.
                    fadeTimer = (currentState != NotificationState.Pending) ? 3.0f : 0.0f;
                }
                else
                {
                    // Interrupted starts the countdown at the icon's current alpha, so it fades
                    // down from wherever the pulse was, for example from 0.7 to 0 in 0.7 seconds.
                    fadeTimer = cloudStorageRenderer.color.a;
                }
                stateChange = false;
            }
            else if( currentState != NotificationState.Pending )
            {
                // Counts down; once the timer reaches 0 the state becomes None and Update stops
                // changing the notice.
                fadeTimer -= RealTimesystem.RealDeltaTime;
                alpha = Mathf.Clamp01(fadeTimer);
                if( fadeTimer <= 0.0f )
                {
                    currentState = NotificationState.None;
                }
            }
            else
            {
                // The first fade-in follows sin upward from 0, and afterwards the pulse stays
                // between 0.5 and 1. The phase advances at twice the delta, so sin passes 0.98
                // near 1.37 rad, after about 0.69 seconds.
                alpha = ((firstVisualization) ? Mathf.Sin( fadeTimer ) : (0.5f + Mathf.Abs( Mathf.Sin( fadeTimer ) ) * 0.5f));
                fadeTimer += RealTimesystem.RealDeltaTime * 2.0f;

                // Switching near the peak avoids a jump, because the pulse formula gives about
                // 0.99 at the same phase.
                if( alpha >= 0.98f && firstVisualization )
                {
                    firstVisualization = false;
                }
            }

            Color col = new Color(1.0f, 1.0f, 1.0f, alpha );
            cloudStorageText.Color = col;
            cloudStorageRenderer.color = col;
        }
    }

    // Observer functions
    public void AddObserver (ICloudStorageObserver observer)
    {
        // Duplicates are ignored, so each observer is notified once per event.
        if( !mObserver.Contains (observer) )
        {
            mObserver.Add (observer);
        }
    }

    public void RemoveObserver (ICloudStorageObserver observer)
    {
        if( mObserver.Contains( observer ) )
        {
            mObserver.Remove( observer );
        }
    }

    /// <summary>
    /// Takes the first login state from whether the module has an active player; later changes
    /// arrive through OnLogin, OnLoginFailed and OnLogout.
    /// </summary>
    void Start()
    {
        mObserver = new List<ICloudStorageObserver>();
        mLogin = ( galrerel.SocialGamingManager.Instance.GetActivePlayer("DefaultModule") == null ) ? false : true;

        // Do autosync check after the savegame manager finished loading
        // Otherwise the state of the savegame might change due to loading
        if( GlobalGameObjects.SaveGameManager != null )
        {
            GlobalGameObjects.SaveGameManager.OnFinishedLoading += CheckForAutosync;
        }
        else
        {
            // Without a savegame manager there is no load to wait for, so the check runs at once.
            CheckForAutosync();
        }
    }

    // SOCIAL GAMING ECOSYSTEM

    public void OnLogin() {
        mLogin = true;
    }

    public void OnLoginFailed() {
        mLogin = false;
    }

    public void OnLogout() {
        mLogin = false;
    }

    // CLOUD STORAGE ECOSYSTEM

    public void OnReceivedSnapshots( List<CloudStorageSnapshot> snapshots )
    {
        // Each library callback repeats this guard, so replies that arrive after cloud storage was
        // switched off or the player logged out are ignored.
        if (!Config.AllowCloudStorage || !IsCloudStorageAvailable ())
        {
            return;
        }

        // A delete request from DeleteSnapshots uses up this reply: each listed snapshot is
        // deleted and no open or create follows.
        if( mDeleteAll )
        {
            for( int i = 0; i < snapshots.Count; i++ )
            {
                galrerel.CloudStorageManager.Instance.DeleteSnapshot( snapshots[i], null );
            }
            mDeleteAll = false;
        }
        else if( snapshots.Count > 0 )
        {
            // For now we use only one snapshot, identified by the SNAPSHOT_NAME
            CloudStorageSnapshot snapshot = null;
            // The loop does not break, so if several snapshots share the name, the last one wins.
            for( int i = 0; i < snapshots.Count; i++ )
            {
                if( snapshots[i].SnapshotIdentifier == SNAPSHOT_NAME )
                {
                    snapshot = snapshots[i];
                }
            }

            if( snapshot != null )
            {
                OpenSnapshot( snapshot );
            }
            else
            {
                // Other snapshots exist but none has this name, so a new one is created beside
                // them.
                CreateSnapshot();
            }
        }
        else
        {
            // We don't have any, so do create one
            CreateSnapshot();
        }
    }

    /// <summary>
    /// Reports the failure to observers, drops any pending delete-all, and schedules a retry if a
    /// sync is running.
    /// </summary>
    public void OnFailedToReceiveSnapshots()
    {
        if (!Config.AllowCloudStorage || !IsCloudStorageAvailable ())
        {
            return;
        }

        for( int i = 0; i < mObserver.Count; i++ )
        {
            mObserver[i].OnCloudStorageFailure();
        }
        mDeleteAll = false;

        if( mPendingSync )
        {
            RetrySynchronize();
        }
    }

    /// <summary>
    /// Parses the description at the front of a snapshot: a 4-byte length, then that many UTF-8
    /// bytes of '#'-separated fields indexed by SavegameInfo. For example
    /// "2#100#3600#12#40#DevA#X1" gives timestamp 100, 3600 seconds played, 12 sheep, 40 gems,
    /// device DevA and installation X1; the Version field is not read, and fields that fail
    /// TryParse become 0.
    /// </summary>
    private SnapshotData GetSnapshotData( Byte[] data )
    {
        long timestamp = 0;
        long secondsPlayed = 0;
        int sheep = 0;
        int gems = 0;
        string deviceName = string.Empty;
        string installationID = string.Empty;
        
        // The data must be longer than the length field itself; null, empty or 4-byte data yields
        // zeros and empty strings.
        if (data != null && data.Length > BLOCK_DESCRIPTION_BYTES)
        {
            byte[] descLen = new byte[BLOCK_DESCRIPTION_BYTES];
            Buffer.BlockCopy(data, 0, descLen, 0, BLOCK_DESCRIPTION_BYTES);
            int lenDesc = BitConverter.ToInt32(descLen, 0);
            byte[] desc = new byte[lenDesc];
            Buffer.BlockCopy(data, BLOCK_DESCRIPTION_BYTES, desc, 0, lenDesc);
        
            string descStr = Encoding.UTF8.GetString(desc);
            string[] descSplitted = descStr.Split(new Char[] {'#'});
            long.TryParse(descSplitted[(int)CloudStorageManager.SavegameInfo.Date], out timestamp);
            long.TryParse(descSplitted[(int)CloudStorageManager.SavegameInfo.PlayTime], out secondsPlayed);
            int.TryParse(descSplitted[(int)CloudStorageManager.SavegameInfo.Sheep], out sheep);
            int.TryParse(descSplitted[(int)CloudStorageManager.SavegameInfo.Gems], out gems);
            deviceName = descSplitted[(int)CloudStorageManager.SavegameInfo.DeviceName];
            installationID = descSplitted[(int)CloudStorageManager.SavegameInfo.InstallationID];
        }

        return new SnapshotData( timestamp, secondsPlayed, sheep, gems, deviceName, installationID );
    }

    /// <summary>
    /// Pairs the parsed description with the library snapshot so that it can be written back or
    /// resolved later.
    /// </summary>
    private SnapshotDataRemote GetRemoteSnapshotData( CloudStorageSnapshot snapshot )
    {
        SnapshotData data = GetSnapshotData( snapshot.Data );
        return new SnapshotDataRemote( data.timestamp, data.secondsPlayed, data.sheep, data.gems, data.deviceName, data.installationID, snapshot );
    }

    /// <summary>
    /// Handles the reply to an open, create or resolve request. During a sync it compares
    /// installation IDs and then either asks the user or uploads. In a manual flow it shows the
    /// popup, and otherwise, as after the reopen that OnSnapshotSaved starts, it closes a cloud
    /// popup that is still showing.
    /// </summary>
    public void OnSnapshotOpened( CloudStorageSnapshot snapshot, bool isNewSnapshot )
    {
        if (!Config.AllowCloudStorage || !IsCloudStorageAvailable ())
        {
            return;
        }

        // Clearing the flag means only the first reply to a request is used.
        if( !mIsOpeningSnapshot )
        {
            return;
        }
        mIsOpeningSnapshot = false;

        // Get snapshot of remote device for later reference
        mRemoteSnapshotData = GetRemoteSnapshotData( snapshot );

        for( int i = 0; i < mObserver.Count; i++ )
        {
            mObserver[i].OnCloudStorageSuccess();
        }

        // An automatic or started sync asks the user only if the cloud copy came from another
        // installation. lastAutoSyncTime is stamped here already, so a later failure still puts
        // off the next autosync by 24 hours.
        if( mPendingSync )
        {
            // Syncronize - do not display popup
            lastAutoSyncTime = DateTime.Now.Ticks;

            // Create local snapshot
            CreateEmptySnapshot();

            // Check for conflict
            if( HasConflict( snapshot ) )
            {
                // Another installation wrote the cloud copy, so the Local popup lets the user
                // choose which side wins, and the sync stays pending until a choice is made.
                ShowPopup( ConflictType.Local );
            }
            else
            {
                // No conflict, so proceed as we have uploaded the local savegame
                if (Config.IsFirstStart)
                {   // We just download the savegame as there should be nothing to upload
                    ChangeNotification(NotificationState.Succeeded);
                }
                else
                {
                    // Same installation, so the local savegame replaces the cloud copy, and
                    // OnSnapshotSaved finishes the sync.
                    UploadLocalSnapshotToCloud();
                }
                mOpenPopup = false;
            }
        }
        else if( mOpenPopup )
        {
            // Manual synchronization - show popup to have user decide
            ShowPopup( ConflictType.None );
        }
        else if( PopupQueue.GetCurrentPopup() != null && PopupQueue.GetCurrentPopup() is PopupCloudStorageExtended )
        {
            // Outside sync and manual flows, a cloud popup left open is closed.
            PopupQueue.GetCurrentPopup().ClosePopup();
        }
    }

    public void OnFailedToOpenSnapshot( string identifier )
    {
        if (!Config.AllowCloudStorage || !IsCloudStorageAvailable ())
        {
            return;
        }

        if( !mIsOpeningSnapshot )
        {
            return;
        }
        mIsOpeningSnapshot = false;

        for( int i = 0; i < mObserver.Count; i++ )
        {
            mObserver[i].OnCloudStorageFailure();
        }

        // Only a running sync retries; a manual popup flow just reports the failure to observers.
        if( mPendingSync )
        {
            RetrySynchronize();
        }
    }

    /// <summary>
    /// Handles the library reporting two diverging versions of the snapshot. The conflict data is
    /// kept in mRemoteSnapshotData for ResolveCloudConflictWithA and ResolveCloudConflictWithB.
    /// </summary>
    public void OnSnapshotOpenConflict( CloudStorageSnapshot snapshot )
    {
        if (!Config.AllowCloudStorage || !IsCloudStorageAvailable ())
        {
            return;
        }

        if( !mIsOpeningSnapshot )
        {
            return;
        }
        mIsOpeningSnapshot = false;

        // In case our user triggered the insanity by switching the selection, open the popup again to avoid confusion
        if( mPendingSync || PopupQueue.GetCurrentPopup() as PopupCloudStorageExtended != null )
        {
            // Send analytics event:
            GoogleAnalyticsHandler.LogEvent( "CLOUD_STORAGE_CONFLICT", "cloud conflict", 0 );

            // Only the first conflict shows a popup; further conflict replies are ignored until
            // RequestSnapshots or a resolution clears the flag.
            if( !mHasUnresolvedConflict )
            {
                mHasUnresolvedConflict = true;
                mRemoteSnapshotData = GetRemoteSnapshotData( snapshot );
                ShowPopup( ConflictType.Remote );

                for( int i = 0; i < mObserver.Count; i++ )
                {
                    mObserver[i].OnCloudStorageSuccess();
                }
            }
        }
    }

    /// <summary>
    /// Ends the sync after a successful upload and reopens the snapshot. With mPendingSync now
    /// false, the next OnSnapshotOpened refreshes mRemoteSnapshotData and then shows or closes the
    /// popup.
    /// </summary>
    public void OnSnapshotSaved( CloudStorageSnapshot snapshot )
    {
        if (!Config.AllowCloudStorage || !IsCloudStorageAvailable ())
        {
            return;
        }

        ChangeNotification(NotificationState.Succeeded);
        // Stops retries before the reopen so that the open reply is not handled as part of the
        // sync.
        StopSync(true);
        // Finally open the saved snapshot
        OpenSnapshot( snapshot );

        for( int i = 0; i < mObserver.Count; i++ )
        {
            mObserver[i].OnCloudStorageSuccess();
        }
    }

    /// <summary>
    /// During a sync, an upload failure is retried through a fresh RequestSnapshots, which opens
    /// the snapshot and uploads again.
    /// </summary>
    public void OnFailedToSaveSnapshot( string identifier )
    {
        if (!Config.AllowCloudStorage || !IsCloudStorageAvailable ())
        {
            return;
        }

        for( int i = 0; i < mObserver.Count; i++ )
        {
            mObserver[i].OnCloudStorageFailure();
        }

        if( mPendingSync )
        {
            RetrySynchronize();
        }
    }

    public void OnSnapshotDeleted( CloudStorageSnapshot snapshot )
    {
    }

    public void OnFailedToDeleteSnapshot( string identifier )
    {
    }

    public void OnSnapshotSelected( CloudStorageSnapshot snapshot )
    {
    }
    
    public void OnUIClosed()
    {
    }

    // CLOUDSTORAGE HELPER FUNCTIONS

    public bool IsCloudStorageAvailable()
    {
        // Available only with the "googleplay" module type and a logged-in player; most entry
        // points check this together with Config.AllowCloudStorage.
        return (galrerel.CloudStorageManager.Instance.GetModuleType( "DefaultModule" ) == "googleplay") && mLogin;
    }

    /// <summary>
    /// Starts the asynchronous list request whose reply comes to OnReceivedSnapshots or
    /// OnFailedToReceiveSnapshots, and clears the unresolved-conflict flag so that a fresh conflict
    /// can show a popup.
    /// </summary>
    public void RequestSnapshots() {
        if (!Config.AllowCloudStorage || !IsCloudStorageAvailable ())
        {
            return;
        }

        mHasUnresolvedConflict = false;
        galrerel.CloudStorageManager.Instance.LoadSnapshots (showsDialogWhileLoading: true, moduleType: "DefaultModule");
    }

    private void CreateSnapshot()
    {
        if (!Config.AllowCloudStorage || !IsCloudStorageAvailable ())
        {
            return;
        }

        // Must be set before the request so that the create reply passes the check in
        // OnSnapshotOpened.
        mIsOpeningSnapshot = true;
        galrerel.CloudStorageManager.Instance.CreateSnapshot( SNAPSHOT_NAME, null );
    }

    private void OpenSnapshot( CloudStorageSnapshot snapshot )
    {
        if (!Config.AllowCloudStorage || !IsCloudStorageAvailable ())
        {
            return;
        }

        mIsOpeningSnapshot = true;
        galrerel.CloudStorageManager.Instance.OpenSnapshot( snapshot, null );
    }

    /// <summary>
    /// Saves and packs the current game, copies the result into the opened snapshot and hands it to
    /// the library. It needs mRemoteSnapshotData from an earlier open and clears it afterwards;
    /// OnSnapshotSaved reopens the snapshot to set it again.
    /// </summary>
    private void UploadLocalSnapshotToCloud()
    {
        if (!Config.AllowCloudStorage || !IsCloudStorageAvailable ())
        {
            return;
        }

        // update local snapshot data and upload
        CreateLocalSnapshot();
        mRemoteSnapshotData.Update( mLocalSnapshotData.timestamp
            , mLocalSnapshotData.secondsPlayed
            , mLocalSnapshotData.sheep
            , mLocalSnapshotData.gems
            , mLocalSnapshotData.deviceName
            , mLocalSnapshotData.installationID
            , mLocalSnapshotData.data );
        galrerel.CloudStorageManager.Instance.SaveSnapshot( mRemoteSnapshotData.snapshot, null );
        mRemoteSnapshotData = null;
    }

    /// <summary>
    /// The deletion happens in OnReceivedSnapshots once the list arrives; a failed list request
    /// clears the flag without deleting anything.
    /// </summary>
    public void DeleteSnapshots()
    {
        if (!Config.AllowCloudStorage || !IsCloudStorageAvailable ())
        {
            return;
        }

        mDeleteAll = true;
        RequestSnapshots();
    }

    /// <summary>
    /// Sends a snapshot request on every call, but only a new sync sets the pending state, shows
    /// the Pending notice and resets the try count, so calls from the retry coroutine keep the
    /// count.
    /// </summary>
    public void Synchronize()
    {
        if (!Config.AllowCloudStorage || !IsCloudStorageAvailable ())
        {
            return;
        }

        RequestSnapshots();
        if( !mPendingSync )
        {
            ChangeNotification(NotificationState.Pending);
            mPendingSync = true;
            mSyncTries = 0;
        }
    }

    /// <summary>
    /// Schedules one delayed Synchronize per failure while fewer than MAX_SYNC_TRIES retries have
    /// run and none is waiting. For example, the first failure sets mSyncTries to 1; if the fifth
    /// retry also fails, the count is 5, so Failed is shown and the sync stops without stamping the
    /// time. A failure that arrives while a retry is waiting changes nothing.
    /// </summary>
    private void RetrySynchronize()
    {
        if( mPendingSync )
        {
            if( mSyncTries < MAX_SYNC_TRIES && mRetrySyncCoroutine == null )
            {
                mSyncTries++;
                mRetrySyncCoroutine = RetrySynchronizeCoroutine();
                StartCoroutine( mRetrySyncCoroutine );
            }
            else if( mSyncTries >= MAX_SYNC_TRIES && mRetrySyncCoroutine == null )
            {
                ChangeNotification(NotificationState.Failed);
                StopSync(false);
            }
        }
    }

    /// <summary>
    /// Waits five real seconds and then requests again; the field is cleared afterwards so that the
    /// next failure can schedule another retry.
    /// </summary>
    IEnumerator RetrySynchronizeCoroutine()
    {
        yield return StartCoroutine( Helper.WaitForRealSeconds(5.0f) );
        Synchronize();
        mRetrySyncCoroutine = null;
    }

    /// <summary>
    /// Starts the manual flow. A running sync is stopped and stamped as done, the notice fades out,
    /// and the cloud popup shows whatever snapshot data was opened last.
    /// </summary>
    public void OpenPopup( bool fromSettingsPopup, bool reopenWithLocalConflict = false )
    {
        ChangeNotification(NotificationState.Interrupted);
        mOpenPopup = true;
        StopSync(true);
        if( fromSettingsPopup )
        {
            mReopenSettingsPopup = true;
        }

        if( reopenWithLocalConflict )
        {
            ShowPopup( ConflictType.Local );
        }
        else
        {
            ShowPopup( ConflictType.None );
        }
    }

    public void SetManualSynchronizationFlag( ManualSyncFlag flag )
    {
        mManualSyncFlag = flag;
    }

    public ManualSyncFlag GetManualSynchronizationFlag()
    {
        return mManualSyncFlag;
    }

    public bool IsOpeningPopup()
    {
        return mOpenPopup;
    }

    /// <summary>
    /// A request still in flight is dropped, because its reply will fail the mIsOpeningSnapshot
    /// check.
    /// </summary>
    public void OnCloudStoragePopupClosed( PopupCloudStorageExtended popup )
    {
        mIsOpeningSnapshot = false;

        if( popup.GetConflictType() != ConflictType.None && mPendingSync )
        {
            ChangeNotification(NotificationState.Interrupted);
        }

        // We want to wait for this until the first sync (activated by scene start, automatic) finished
        if( popup.GetConflictType() != ConflictType.None && mReopenPopup )
        {
            mReopenPopup = false;

            // Now as an user ended it (sends "ok" to method in the pop-up), set this flag back.
            mManualSyncFlag = ManualSyncFlag.None;

            // It was closed with an conflict in it, so show again
            OpenPopup( false );
        }
        else if( popup.GetConflictType() == ConflictType.None && !mReopenPopup && mReopenSettingsPopup )
        {
            // It was closed without an conflict in it so reopen with the settings popup
            mReopenSettingsPopup = false;
            // Cleared so that a later snapshot reply does not reopen the cloud popup over the
            // settings menu.
            mOpenPopup = false;
            // Reopens the settings, passing whether the game is in the menu state.
            GlobalGameObjects.MainMenuController.OpenSettingsMenu( GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu, true );
        }
    }

    /// <summary>
    /// A conflict means both sides carry a non-empty installation ID and the IDs differ; missing
    /// data on either side counts as no conflict. For example local X1 against remote X2 is a
    /// conflict, while X1 against an empty ID is not.
    /// </summary>
    private bool HasConflict( CloudStorageSnapshot snapshot )
    {
        if( mLocalSnapshotData == null || string.IsNullOrEmpty( mLocalSnapshotData.installationID ) )
        {
            return false;
        }

        if( mRemoteSnapshotData == null || string.IsNullOrEmpty( mRemoteSnapshotData.installationID ) )
        {
            return false;
        }

        // Test using installation id
        return (mLocalSnapshotData.installationID != mRemoteSnapshotData.installationID);
    }

    /// <summary>
    /// Builds the parameters for the extended cloud popup and then updates, replaces or creates it.
    /// For a Remote conflict both sides are parsed from the library's conflict data; otherwise the
    /// local side is a fresh metadata-only snapshot and the remote side is the last opened
    /// snapshot.
    /// </summary>
    private void ShowPopup( ConflictType conflictType )
    {
        // Create popup
        PopupQueue.PopupCloudStorageExtendedParameters p = new PopupQueue.PopupCloudStorageExtendedParameters();
        p.Target = GlobalGameObjects.PauseButtonController.gameObject;
        p.ShouldPause = true;
        p.ResourceDisplayVisibility = PopupQueue.Visibility.kHide;
        p.XpBarVisibility = PopupQueue.Visibility.kHide;
        p.ShopVisibility = PopupQueue.Visibility.kHide;
        p.AddBackgroundPlane = true;

        // Setup specifics
        // Configure the cloud storage popup manager
        p.conflictType = conflictType;
        p.CallbackClose = OnCloudStoragePopupClosed;
        if( conflictType == ConflictType.Remote )
        {
            p.local = GetSnapshotData( mRemoteSnapshotData.snapshot.ConflictData.LocalData );
            p.remote = GetSnapshotData( mRemoteSnapshotData.snapshot.ConflictData.RemoteData );
        }
        else
        {
            CreateEmptySnapshot();
            p.local = mLocalSnapshotData;
            p.remote= mRemoteSnapshotData;
        }

        // A plain popup over a plain popup is refreshed in place; any other combination removes
        // the old popup and creates a new one.
        PopupCloudStorageExtended oldPopup = PopupQueue.GetCurrentPopup() as PopupCloudStorageExtended;
        if( oldPopup != null )
        {
            if( conflictType == ConflictType.None && oldPopup.GetConflictType() == ConflictType.None )
            {
                oldPopup.UpdateSnapshotBox( p );
            }
            else
            {
                oldPopup.RemovePopup();
                if( conflictType == ConflictType.None )
                {
                    // A plain popup that replaces a conflict popup carries whether a conflict is
                    // still open.
                    p.hasUnresolvedConflict = mHasUnresolvedConflict;
                }
                else
                {
                    // The old popup was a "None"-conflict-type popup, but with a conflict, and
                    // we want to create a popup after ending the old one, so set this flag.
                    mReopenPopup = true;
                }
                PopupQueue.CreatePopup<PopupCloudStorageExtended>( p );
            }
        }
        else
        {
            // A newly created popup starts with the unresolved-conflict flag cleared.
            mHasUnresolvedConflict = false;
            PopupQueue.CreatePopup<PopupCloudStorageExtended>( p );
        }
    }

    /// <summary>
    /// Option A keeps the conflict's local data and option B its remote data; both need the
    /// conflict data stored by OnSnapshotOpenConflict.
    /// </summary>
    public void ResolveCloudConflictWithA()
    {
        ResolveCloudConfilct( mRemoteSnapshotData.snapshot.ConflictData.LocalData );
    }

    public void ResolveCloudConflictWithB()
    {
        ResolveCloudConfilct( mRemoteSnapshotData.snapshot.ConflictData.RemoteData );
    }

    /// <summary>
    /// Writes the chosen bytes into the conflicted snapshot and sends the resolution.
    /// mIsOpeningSnapshot is set first so that an open or conflict reply that follows is accepted.
    /// </summary>
    private void ResolveCloudConfilct( Byte[] conflictData )
    {
        if (!Config.AllowCloudStorage || !IsCloudStorageAvailable ())
        {
            return;
        }

        mIsOpeningSnapshot = true;
        mRemoteSnapshotData.snapshot.Data = conflictData;
        galrerel.CloudStorageManager.Instance.ResolveSnapshotConflict( mRemoteSnapshotData.snapshot, null );
        mRemoteSnapshotData = null;
        mHasUnresolvedConflict = false;
    }

    /// <summary>
    /// The local copy wins: it is uploaded as in a normal sync, the sync ends, and success arrives
    /// through OnSnapshotSaved.
    /// </summary>
    public void ResolveLocalConflictWithLocal()
    {
        if (!Config.AllowCloudStorage || !IsCloudStorageAvailable ())
        {
            return;
        }

        UploadLocalSnapshotToCloud();
        StopSync(true);
        mOpenPopup = false;
    }

    /// <summary>
    /// The cloud copy wins: the sync ends and the local savegame is replaced with the opened
    /// snapshot's content.
    /// </summary>
    public void ResolveLocalConflictWithCloud()
    {
        if (!Config.AllowCloudStorage || !IsCloudStorageAvailable ())
        {
            return;
        }

        ChangeNotification(NotificationState.Succeeded);
        StopSync(true);
        mOpenPopup = false;
        DownloadSavegame();
    }

    /// <summary>
    /// Manual upload; mOpenPopup stays set so that the reopen after OnSnapshotSaved shows the popup
    /// with fresh data.
    /// </summary>
    public void UploadSavegame()
    {
        if (!Config.AllowCloudStorage || !IsCloudStorageAvailable ())
        {
            return;
        }

        UploadLocalSnapshotToCloud();
        StopSync(true);
        mOpenPopup = true;
    }

    /// <summary>
    /// Ends the pending sync and cancels any waiting retry. Finished or user-ended syncs pass true
    /// to stamp lastAutoSyncTime, and the give-up path in RetrySynchronize passes false.
    /// </summary>
    private void StopSync( bool updateLastSyncTime )
    {
        mPendingSync = false;
        if( mRetrySyncCoroutine != null )
        {
            StopCoroutine( mRetrySyncCoroutine );
            mRetrySyncCoroutine = null;
        }

        if( updateLastSyncTime )
        {
            lastAutoSyncTime = DateTime.Now.Ticks;
        }
    }

    /// <summary>
    /// Replaces the local savegame with the opened cloud snapshot. It checks the data, saves the
    /// current state, cuts off the description and unpacks the rest, then reloads. Missing or too
    /// short data only notifies observers.
    /// </summary>
    public void DownloadSavegame()
    {
        if (!Config.AllowCloudStorage || !IsCloudStorageAvailable ())
        {
            return;
        }

        if( mRemoteSnapshotData == null || mRemoteSnapshotData.snapshot == null
            || mRemoteSnapshotData.snapshot.Data == null || mRemoteSnapshotData.snapshot.Data.Length < BLOCK_DESCRIPTION_BYTES )
        {
            for( int i = 0; i < mObserver.Count; i++ )
            {
                mObserver[i].OnCloudStorageFailure();
            }
            return;
        }

        StopSync( true );

        // Save before override, as this might overwrite the progress
        GlobalGameObjects.SaveGameManager.SaveLocalSavegame (SaveGameManager.SaveEventType.kTriggeredByUser, encrypt: true);

        // Skips the length field and the description; for example 1000 bytes with a 40-byte
        // description leave 956 bytes starting at offset 44.
        byte[] descLen = new byte[BLOCK_DESCRIPTION_BYTES];
        Buffer.BlockCopy( mRemoteSnapshotData.snapshot.Data, 0, descLen, 0, BLOCK_DESCRIPTION_BYTES );
        int lenDesc = BitConverter.ToInt32( descLen, 0 );

        byte[] tempSavegame = new byte[mRemoteSnapshotData.snapshot.Data.Length - BLOCK_DESCRIPTION_BYTES - lenDesc];
        Buffer.BlockCopy( mRemoteSnapshotData.snapshot.Data, BLOCK_DESCRIPTION_BYTES + lenDesc, tempSavegame, 0, tempSavegame.Length );

        // The files are written into the savegame folder before the reload reads them.
        UncompressSavegame( tempSavegame );

        if( GlobalGameObjects.SaveGameManager != null )
        {
            GlobalGameObjects.SaveGameManager.ReloadGame();
        }
    }

    /// <summary>
    /// Captures the current description values without saving or packing anything and leaves the
    /// data empty; the conflict check and the popup need only this metadata.
    /// </summary>
    private void CreateEmptySnapshot()
    {
        // Create local snapshot, e.g. to compare further versions
        long timestamp = System.DateTime.Now.Ticks;
        long secondsPlayed = Mathf.RoundToInt( GlobalGameObjects.PlayerStats.TimePlayed );
        int sheep = GlobalGameObjects.FlockManager.GetSheepCount();
        int gems = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem];
        string deviceName = galrerel.Framework.GetDeviceName();
        string installationID = galrerel.Framework.GetUniqueInstallationID();

        mLocalSnapshotData = new SnapshotDataLocal( timestamp, secondsPlayed, sheep, gems, deviceName, installationID, new byte[0] );
    }

    /// <summary>
    /// Builds the full upload: it saves first, then writes a 4-byte length and the description
    /// fields in SavegameInfo order, followed by the packed savegame from CompressSavegame.
    /// </summary>
    private void CreateLocalSnapshot()
    {
        // Save savegame first, to not include outdated data
        GlobalGameObjects.SaveGameManager.Save( SaveGameManager.SaveEventType.kAutoSave, encrypt: true );

        // Create local snapshot, e.g. to compare further versions
        long timestamp = System.DateTime.Now.Ticks;
        long secondsPlayed = Mathf.RoundToInt( GlobalGameObjects.PlayerStats.TimePlayed );
        int sheep = GlobalGameObjects.FlockManager.GetSheepCount();
        int gems = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem];
        string deviceName = galrerel.Framework.GetDeviceName();
        string installationID = galrerel.Framework.GetUniqueInstallationID();

        string descriptionStr = CloudStorageManager.SNAPSHOT_VERSION.ToString()         // Version may be used to determine how to read further data
                              + '#' + Convert.ToString( timestamp )                     // Ticks of saving date
                              + '#' + Convert.ToString( secondsPlayed )                 // Play time so far
                              + '#' + Convert.ToString( sheep )                         // Number of owned sheep
                              + '#' + Convert.ToString( gems )                          // Owned gems
                              + '#' + deviceName                                        // Name of used device
                              + '#' + installationID                                    // Installation ID
                              ;
        byte[] savedGame = CompressSavegame();
        byte[] desc = Encoding.UTF8.GetBytes(descriptionStr);
        // Stored with BitConverter, so GetSnapshotData and DownloadSavegame read it back with
        // ToInt32.
        byte[] tDesc = BitConverter.GetBytes(desc.Length);

        // First block of snapshot: Stores length of description
        byte[] data = new byte[BLOCK_DESCRIPTION_BYTES + desc.Length + savedGame.Length];

        Buffer.BlockCopy( tDesc, 0, data, 0, BLOCK_DESCRIPTION_BYTES );
        Buffer.BlockCopy( desc, 0, data, BLOCK_DESCRIPTION_BYTES, desc.Length );
        Buffer.BlockCopy( savedGame, 0, data, BLOCK_DESCRIPTION_BYTES + desc.Length, savedGame.Length );

        mLocalSnapshotData = new SnapshotDataLocal( timestamp, secondsPlayed, sheep, gems, deviceName, installationID, data );
    }

    /// <summary>
    /// Packs the XML savegame files into one blob: a count, a table of entry sizes, then for each
    /// file a path length, its relative path and its separately encrypted content. The whole
    /// package is then compressed and encrypted. For example two files give a 12-byte header, 4
    /// bytes for the count and 4 per size, before the entries; with no files the package is just a
    /// zero count.
    /// </summary>
    public byte[] CompressSavegame()
    {
        // Always compress slot 1:
        string savegamePath = SaveGameManager.GetFilePath( true );
        string[] filesToCompress = Directory.GetFiles( savegamePath, "*.xml", SearchOption.AllDirectories );

        // If the above slot has no manager, do use the migrator savegame:
        bool hasManager = false;
        // Stops at the first file whose name ends with the manager's complete file name.
        for( int i = 0; i < filesToCompress.Length && !hasManager; ++i )
        {
            if( filesToCompress[i].EndsWith( SaveGameManager.GetCompleteFileName( "Manager" ) ) )
            {
                hasManager = true;
            }
        }
        if( !hasManager )
        {
            savegamePath = SaveGameManager.GetFilePath( false );
            filesToCompress = Directory.GetFiles( savegamePath, "*.xml", SearchOption.AllDirectories );
        }

        // There could be no savegame at all, e.g. if the device got only used for downloading the game

        byte[] container = new byte[BLOCK_COUNT_BYTES];          // Byte array containing the file info
        byte[] contents = new byte[0];                     // Byte array containing the data
        int numberOfFiles = 0;

        for( int i = 0; i < filesToCompress.Length; ++i )
        {
            // Any file whose path contains CloudSave.xml is deleted from disk, not packed.
            if( filesToCompress[i].Contains( "CloudSave.xml" ) )
                File.Delete( filesToCompress[i] );
            else if( !filesToCompress[i].Contains( "Config.xml" )           // Do not include device specific files
                  && !filesToCompress[i].Contains( "cns2_Local.xml" )
                  && !filesToCompress[i].Contains( "cns2_DevicePrefs.xml" ) )
            {
                // Only files that pass these filters are counted, so the count matches the entries
                // written.
                ++numberOfFiles;

                // Encrypt the data from the file.
                byte[] originalContents = ReadToByteArray( filesToCompress[i] );
                // An unreadable file yields an empty array from ReadToByteArray and is still
                // packed.
                byte[] encryptedContents = CryptBytes( originalContents, SaveGameManager.GetDecryptionKey() );

                // Package the file size and path and the package of data.
                string filePath = filesToCompress[i].Substring( savegamePath.Length );

                // Paths are stored relative to the chosen folder, so unpacking can place them
                // under slot 1's folder even when the other folder was packed.
                byte[] tPath = Encoding.UTF8.GetBytes( filePath );
                byte[] len = BitConverter.GetBytes( tPath.Length );

                // Appends the entry by copying the whole buffer into a larger one; the entry
                // layout is path length, path, then content.
                byte[] newContents = new byte[contents.Length + BLOCK_NAME_BYTES + tPath.Length + encryptedContents.Length];
                Buffer.BlockCopy( contents, 0, newContents, 0, contents.Length );
                Buffer.BlockCopy( len, 0, newContents, contents.Length, BLOCK_NAME_BYTES );
                Buffer.BlockCopy( tPath, 0, newContents, contents.Length + BLOCK_NAME_BYTES, tPath.Length );
                Buffer.BlockCopy( encryptedContents, 0, newContents, contents.Length + BLOCK_NAME_BYTES + tPath.Length, encryptedContents.Length );
                contents = newContents;

                // Add the file into the info table.
                byte[] tSize = BitConverter.GetBytes( BLOCK_NAME_BYTES + tPath.Length + encryptedContents.Length );
                // The size table grows by one 4-byte slot, and the new slot's size covers the
                // entry's length field, path and content.
                byte[] newContainer = new byte[BLOCK_COUNT_BYTES + (numberOfFiles * BLOCK_SIZE_BYTES)];
                Buffer.BlockCopy( container, 0, newContainer, 0, container.Length );
                Buffer.BlockCopy( tSize, 0, newContainer, BLOCK_COUNT_BYTES + ((numberOfFiles - 1) * BLOCK_SIZE_BYTES), BLOCK_SIZE_BYTES );
                container = newContainer;
            }
        }

        // Add the number of stored files into the beginning of the container.
        byte[] tNum = BitConverter.GetBytes( numberOfFiles );
        // The count fills the first 4 bytes that were reserved when the container was created.
        Buffer.BlockCopy( tNum, 0, container, 0, BLOCK_COUNT_BYTES );

        // Add the container and the file data into the full package.
        byte[] package = new byte[container.Length + contents.Length];
        Buffer.BlockCopy( container, 0, package, 0, container.Length );
        Buffer.BlockCopy( contents, 0, package, container.Length, contents.Length );

        // Compress the package.
        byte[] compressedPackage = Compression.CompressBytes( package );
        byte[] encryptedPackage = CryptBytes( compressedPackage, SaveGameManager.GetEncryptionKey() );

        return encryptedPackage;
    }

    /// <summary>
    /// Reads the layout CompressSavegame writes: after decrypting and decompressing, it reads the
    /// count and the size table, splits each entry into path and content, decrypts the content and
    /// writes it under slot 1's savegame folder. Entries with an empty path, or with a path that
    /// resolves outside that folder, are skipped.
    /// </summary>
    public void UncompressSavegame( byte[] container )
    {
        // Decrypt data.
        if( container.Length < BLOCK_COUNT_BYTES )
        {
            Debug.Log( "CloudStorage: Uncompressing failed: Empty container." );
            return;
        }

        byte[] compressedPackage = CryptBytes( container, SaveGameManager.GetDecryptionKey() );

        // Uncompress package.
        byte[] package = Compression.UncompressBytes( compressedPackage );

        // Read back the package.
        string savegamePath = SaveGameManager.GetFilePath( true );

        // Number of files that are packaged.
        byte[] tNum = new byte[BLOCK_COUNT_BYTES];
        Buffer.BlockCopy( package, 0, tNum, 0, BLOCK_COUNT_BYTES );
        int numberOfFiles = BitConverter.ToInt32( tNum, 0 );

        // Table of file infos.
        int offset = 0;                                             // Offset for the data.
        // Records the files written so that the cleanup below keeps them.
        List<string> writtenFiles = new List<string>();
        for( int i = 0; i < numberOfFiles; ++i )
        {
            byte[] tempSize = new byte[BLOCK_SIZE_BYTES];
            Buffer.BlockCopy( package, BLOCK_COUNT_BYTES + (i * BLOCK_SIZE_BYTES), tempSize, 0, BLOCK_SIZE_BYTES );
            int size = BitConverter.ToInt32( tempSize, 0 );

            byte[] filePackage = new byte[size];
            // Entries start after the count and the size table, at 4 + 4 * numberOfFiles, and
            // offset moves through them by each entry's size; with two files of sizes 30 and 50
            // they start at 12 and 42.
            Buffer.BlockCopy( package, BLOCK_COUNT_BYTES + (BLOCK_SIZE_BYTES * numberOfFiles) + offset, filePackage, 0, filePackage.Length );

            byte[] tempLen = new byte[BLOCK_NAME_BYTES];
            Buffer.BlockCopy( filePackage, 0, tempLen, 0, BLOCK_NAME_BYTES );
            int length = BitConverter.ToInt32( tempLen, 0 );

            byte[] pathBytes = new byte[length];
            Buffer.BlockCopy( filePackage, BLOCK_NAME_BYTES, pathBytes, 0, pathBytes.Length );
            // The content is whatever follows the length field and the path; for example size 30
            // with a 10-byte path leaves 16 content bytes.
            byte[] contentBytes = new byte[size - BLOCK_NAME_BYTES - length];
            Buffer.BlockCopy( filePackage, BLOCK_NAME_BYTES + length, contentBytes, 0, contentBytes.Length );

            offset += size;

            // Get path.
            string path = Encoding.UTF8.GetString( pathBytes );

            // Rejects entries such as ../x.xml that would leave the folder once the path is
            // normalized.
            if( !string.IsNullOrEmpty( path ) && !IsInsideFolder( savegamePath, savegamePath + path ) )
            {
                Debug.LogError( "CloudStorage: Skipping file outside the savegame folder: " + path );
            }
            else if( !string.IsNullOrEmpty( path ) )
            {
                // Decrypt content.
                byte[] content = CryptBytes( contentBytes, SaveGameManager.GetEncryptionKey() );

                // Write file.
                WriteToFile( savegamePath + path, content );
                writtenFiles.Add( savegamePath + path );
            }
        }

        // Delete specific objects, whose ids changed
        string[] fileNames = Directory.GetFiles( savegamePath );
        // Only top-level files are checked, and only those this download did not write are
        // removed.
        for( int i = 0; i < fileNames.Length; ++i )
        {
            if( !writtenFiles.Contains( fileNames[i] ) && fileNames[i].Contains( "cns2_SpecificObjects_" ) )
            {
                File.Delete( fileNames[i] );
            }
        }

        // Also copy the config, if not downloaded
        if( GlobalGameObjects.SaveGameManager != null )
        {
            GlobalGameObjects.SaveGameManager.CopyDefaultSavegames();
        }
    }

    /// <summary>
    /// Normalizes both paths and checks that the file path starts with the base folder plus a
    /// separator, so a sibling folder with the same prefix does not match: /s/save becomes
    /// /s/save/, and /s/save2/a.xml fails. An empty base means the current directory, the
    /// comparison is case-sensitive, and any path error counts as outside.
    /// </summary>
    private static bool IsInsideFolder( string baseFolder, string filePath )
    {
        try
        {
            string baseFull = Path.GetFullPath( string.IsNullOrEmpty( baseFolder ) ? "." : baseFolder )
                .TrimEnd( Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar ) + Path.DirectorySeparatorChar;
            string fileFull = Path.GetFullPath( filePath );
            return fileFull.StartsWith( baseFull, StringComparison.Ordinal );
        }
        catch( Exception )
        {
            return false;
        }
    }

    /// <summary>
    /// Runs the bytes once through the given transform into memory. FlushFinalBlock writes the last
    /// block, including any padding, before the buffer is read; whether this encrypts or decrypts
    /// depends on the transform passed.
    /// </summary>
    private byte[] CryptBytes( byte[] data, ICryptoTransform cryptoKey )
    {
        using( MemoryStream memory = new MemoryStream() )
        using( CryptoStream crypto = new CryptoStream( memory, cryptoKey, CryptoStreamMode.Write ) )
        {
            crypto.Write( data, 0, data.Length );
            crypto.FlushFinalBlock();
            return memory.ToArray();
        }
    }

    /// <summary>
    /// Errors are logged, and an empty array is returned instead of an exception.
    /// </summary>
    static public byte[] ReadToByteArray( String file )
    {
        try
        {
            byte[] contents = File.ReadAllBytes( file );
            return contents;
        }
        catch( Exception e )
        {
            Debug.LogError( "CloudStorage: Reading file failed:" + '\n' + e.Message );
            return new byte[0];
        }
    }

    /// <summary>
    /// Writes to a _tmp.xml file beside the target first and replaces the target only after that
    /// succeeds, so a failed write leaves the old file in place. Errors are logged and not
    /// rethrown.
    /// </summary>
    public void WriteToFile( string fileName, byte[] content )
    {
        try
        {
            // Create / Open temporary file to write to
            string tmpFileName = fileName.Replace( ".xml", "_tmp.xml" );
            if( File.Exists( tmpFileName ) )
            {
                File.Delete( tmpFileName );
            }

            using( FileStream fs = File.Create( tmpFileName ) )
            {
                fs.Write( content, 0, content.Length );
            }

            // Overwrite real file
            File.Delete( fileName );
            // File.Move throws if the target exists, which is why the old file is deleted first.
            File.Move( tmpFileName, fileName );
        }
        catch( Exception e )
        {
            Debug.LogError( "CloudStorage: Error writing file to: " + fileName + '\n' + e.Message );
        }
    }

    // Try to keep the session open in the background, and recheck for autosync when returning to the app
    private void OnApplicationPause( bool paused )
    {
        // On resume outside the Loading and Transition states, the 24-hour autosync check runs
        // again.
        if ( !paused 
            && GlobalGameObjects.StateHandler.GetState() != StateHandler.State.Loading
            && GlobalGameObjects.StateHandler.GetState() != StateHandler.State.Transition )
        {
            CheckForAutosync();
        }

        // If our app goes into the background and a sync is in progress, then we can't
        // wait for that anymore. The Android routines expect the Task-Callbacks to be
        // called in the main thread. With the app going to the background, this does
        // not happen anymore and can cause freezes.
        // Shortly after we return to the main thread and give the Android service
        // another chance to process the server responses.
        if (paused && mIsOpeningSnapshot)
        {
            mIsOpeningSnapshot = false;
            for (int i = 0; i < mObserver.Count; i++)
            {
                mObserver[i].OnCloudStorageFailure();
            }
        }
    }

    /// <summary>
    /// Starts a sync only when cloud storage is allowed and available, the first cloud popup has
    /// been shown, no sync is running, and at least 24 hours have passed since lastAutoSyncTime. A
    /// stored 0 means year 1, so a fresh install syncs at once; a stamp taken at 10:00 yesterday is
    /// due from 10:00 today.
    /// </summary>
    private void CheckForAutosync()
    {
        if( !Config.AllowCloudStorage || !IsCloudStorageAvailable () || !Config.CloudStoragePopupShown || mPendingSync )
        {
            return;
        }

        // Check if we should do a synchronization now
        if( new DateTime( lastAutoSyncTime ).AddHours( 24 ).Ticks <= DateTime.Now.Ticks )
        {
            Synchronize();
        }
    }

    /// <summary>
    /// Shows the introductory cloud popup only when cloud storage is available; in the Game state
    /// the resource display, XP bar and shop are hidden under it.
    /// </summary>
    public void ShowFirstCloudStoragePopup()
    {
        // Just show optional cloud storage popup, if we can use it
        if( !IsCloudStorageAvailable() )
        {
            return;
        }

        PopupQueue.PopupCloudStorageParameters p = new PopupQueue.PopupCloudStorageParameters();
        p.Headline = Language.Get("T_CLOUD_SETTINGS_HEADLINE");
        p.firstStart = true;
        p.Target = GlobalGameObjects.PauseButtonController.gameObject;
        p.ShouldPause = true;
        if( GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game )
        {
            p.ResourceDisplayVisibility = PopupQueue.Visibility.kHide;
            p.XpBarVisibility = PopupQueue.Visibility.kHide;
            p.ShopVisibility = PopupQueue.Visibility.kHide;
        }
        p.AddBackgroundPlane = true;
        PopupQueue.CreatePopup<PopupCloudStorage>( p );
    }

    public void OnLoad( List<Type> attributes )
    {
    }

    /// <summary>
    /// Conditional on DEVELOPMENT_BUILD, so in other builds the compiler removes each call to this
    /// method, including the evaluation of its argument.
    /// </summary>
    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
    void Log(string msg)
    {
        Debug.Log(msg);
    }
}
