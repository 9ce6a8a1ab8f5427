/*
 * Schedules local notifications when the app pauses or quits and removes them when it resumes. Two
 * seconds after Start, the launch time of day is tallied into 144 ten-minute slots saved with the
 * game. CalculateBestTimeForNotification finds the busiest window among slots 12 to 24 hours ahead
 * and aims 30 minutes before it. Notifications from all registered providers, including this one,
 * are merged in ascending time order before scheduling.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class NotificationController : MonoBehaviour, INotificationProvider, ISavegameSerializeable
{
    /// <summary>
    /// 24 * 60 / 10 = 144 slots per day.
    /// </summary>
    private const int PRECISION_IN_MINUTES = 10;
    private const int MINUTES_EARLIER = 30;
    /// <summary>
    /// A computed delay below this has this amount added to it, so the notification is at least 12
    /// hours out.
    /// </summary>
    private const int MINIMUM_TIME_BETWEEN_NOTIFICATIONS = 43200; // 12 hours
    private const int NOTIFICATION_DAYS = 1;


    DateTime _lastGameEnd = DateTime.Now;
    int[] _numberOfGameStarts;

    List<INotificationProvider> mNotificationProviders = new List<INotificationProvider>();


    public void RegisterNotificationProvider(INotificationProvider notificationProvider) {
        if(!mNotificationProviders.Contains(notificationProvider) && notificationProvider != null) {
            mNotificationProviders.Add(notificationProvider);
        }
    }



    /// <summary>
    /// The getter always reports the current time, while the setter writes _lastGameEnd, which is
    /// what GetLastGameEnd returns.
    /// </summary>
    [SaveGameValue]
    public DateTime SAVEGAME_ONLY_lastGameEnd {
        get { return DateTime.Now; }
        set { _lastGameEnd = value; }
    }

    [SaveGameValue]
    public int[] numberOfGameStarts {
        get {
            if (_numberOfGameStarts == null) {
                _numberOfGameStarts = new int[24 * 60 / PRECISION_IN_MINUTES];
                for (int i = 0; i < _numberOfGameStarts.Length; i++) {
                    _numberOfGameStarts[i] = 0;
                }
            }

            return _numberOfGameStarts;
        }
        set { _numberOfGameStarts = value; }
    }

    public DateTime GetLastGameEnd()
    {
        return _lastGameEnd;
    }


    public struct Notification {
        public string title;
        public string message;
        public int time;

        public Notification(string title, string message, int time) {
            this.title = title;
            this.message = message;
            this.time = time;
        }
    }


    public void Start()
    {
        galrerel.Framework.RequestNotificationPermission();
        galrerel.Framework.RemoveAllNotifications();

        StartCoroutine(LogStartingTime());

        RegisterNotificationProvider(this);
    }

    IEnumerator LogStartingTime() {
        yield return new WaitForSeconds(2);

        DateTime now = DateTime.Now;
        // Example: 14:37 gives (14 * 60 + 37) / 10 = 87 by integer division, so slot 87 is
        // incremented.
        numberOfGameStarts[Mathf.FloorToInt((now.Hour * 60 + now.Minute) / PRECISION_IN_MINUTES)]++;
    }

    public void OnLoad(List<Type> attributes) { }

    void OnApplicationQuit()
    {
        OnApplicationPause(true);
    }

    /// <summary>
    /// Pause and quit collect every provider's notifications, and resuming removes all pending
    /// ones, so they can only fire while the app is away.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus) {
            if (Config.AllowNotifications) {
				LinkedList<Notification> notifications = new LinkedList<Notification>();
				for( int i = 0; i < mNotificationProviders.Count; i++ ) {
                    List<Notification> tmpNotifications = mNotificationProviders[i].CreateNotifications();
                    for(int j = 0; j < tmpNotifications.Count; j++ ) {
						Notification cur = tmpNotifications[j];
						// Insertion from the back. Example: with [10, 30], adding 20 passes 30,
						// stops at 10 and gives [10, 20, 30]. Because the comparison is strict, a
						// new entry goes before existing entries with the same time.
						LinkedListNode<Notification> node = notifications.Last;
						while (node != null) {
							if(cur.time > node.Value.time) {
								notifications.AddAfter(node, cur);
								break;
							}
							node = node.Previous;
						}
						
						if (node == null)
						{
							notifications.AddFirst(cur);
						}
					}
                }

                for(LinkedListNode<Notification> node = notifications.First; node != null; node = node.Next) {
					Notification cur = node.Value;
                    // Title and message are localization keys translated here; cur.time is the
                    // delay in seconds built by CreateNotifications.
                    galrerel.Framework.ScheduleNotification(Language.Get(cur.title), Language.Get(cur.message), "notification", "notification_icon", true, cur.time);
                }
            }
        } else {
            galrerel.Framework.RemoveAllNotifications();
        }
    }


    /// <summary>
    /// Scores each window slot by its own count plus the two slots on each side, wrapping past
    /// midnight, and keeps the first strictly highest. An all-zero table picks nothing and falls
    /// back to 24 hours.
    /// </summary>
    int CalculateBestTimeForNotification()
    {
        const int range = 2;
        int maxCount = 0;
        int recommendedTime = -1;
        
        float prepareListenToMovement = 1f;
        
        int currentTimePart = (DateTime.Now.Hour * 60 + DateTime.Now.Minute) / PRECISION_IN_MINUTES;
        // Starting 72 slots ahead and looping around to the current slot covers the times of day
        // 12 to 24 hours from now.
        int auxStartIndex = currentTimePart + (12 * 60 / PRECISION_IN_MINUTES);
        if (auxStartIndex > numberOfGameStarts.Length) {
            auxStartIndex -= numberOfGameStarts.Length;
        }
        
        for (int i = auxStartIndex; i != currentTimePart; i = (i + 1) % numberOfGameStarts.Length) {
            if (i >= numberOfGameStarts.Length) {
                i = 0;
            }
            
            float count = numberOfGameStarts[i] * prepareListenToMovement;
            for (int j = range; j > 0; j--) {
                int auxI = j;
                if (auxI + i >= numberOfGameStarts.Length) {
                    auxI -= numberOfGameStarts.Length;
                }
                count += numberOfGameStarts[auxI + i];
                
                int auxII = j;
                if (i - auxII < 0) {
                    auxII -= numberOfGameStarts.Length;
                }
                count += numberOfGameStarts[i - auxII];
            }            
            
            if (count > maxCount) {
                maxCount = Mathf.RoundToInt(count);
                recommendedTime = i;
            }
        }
        
        int seconds;
        if (recommendedTime < 0) {
            seconds = 24 * 60 * 60;
        } else {
            // Example: slot 50 (08:20) at 14:37 gives 30000 - 52620 = -22620. That wraps to 63780
            // and becomes 61980 after the 30-minute shift.
            seconds = (recommendedTime * 60 * PRECISION_IN_MINUTES) - ((DateTime.Now.Hour * 60 + DateTime.Now.Minute) * 60);
            if (seconds < 0) {
                seconds += 24 * 60 * 60;
            }
        }
        
        // The 24-hour fallback becomes 86400 - 1800 = 84600, which is already above the 12-hour
        // minimum.
        seconds = seconds - (MINUTES_EARLIER * 60);
        if (seconds < MINIMUM_TIME_BETWEEN_NOTIFICATIONS) {
            seconds += MINIMUM_TIME_BETWEEN_NOTIFICATIONS;
        }
        
        return seconds;
    }


    /// <summary>
    /// Builds NOTIFICATION_DAYS daily-reward notifications one day apart, starting at the computed
    /// time. The winter environment uses its own message keys.
    /// </summary>
    public List<Notification> CreateNotifications() {
        List<Notification> list = new List<Notification>(NOTIFICATION_DAYS);

        int time = CalculateBestTimeForNotification();
        for( int i = 0; i < NOTIFICATION_DAYS; i++ ) {
            string key = string.Empty;
            if(EnvironmentsManager.GetHighlightedEnvironment() == Environments.kWinter) {
                key = Helper.Choose<string>(new string[]{"T_NOTIFICATION_DAILY_REWARD_WINTER_01", "T_NOTIFICATION_DAILY_REWARD_WINTER_02", "T_NOTIFICATION_DAILY_REWARD_WINTER_03"});
            } else {
                key = Helper.Choose<string>(new string[]{"T_NOTIFICATION_DAILY_REWARD_01", "T_NOTIFICATION_DAILY_REWARD_02", "T_NOTIFICATION_DAILY_REWARD_03"});
            }
            list.Add(new Notification("T_DAILY_REWARD", key, (time + (24 * 60 * 60) * i)));
        }

        return list;
    }

}
