/*
 * Queues messages and shows them one at a time. The static ShowMessage and ShowImportantMessage
 * helpers create inactive GameObjects with the message component, queue them and return them so
 * callers can fill in fields. Update activates and initializes the head of each queue once its
 * slot is empty. Regular and important messages use separate slots, so one of each can be visible,
 * and only regular messages wait while paused. The queues are static and created in Awake, so that
 * instance must have woken before any helper runs.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// shows temporary messages
/// </summary>
public class MessageSystem : MonoBehaviour {
    public Material textMaterial;
    public Sprite defaultBackground;
    public Material defaultStretchboxMaterial;
    /// <summary>
    /// Seconds each regular message stays before fading; it is copied into timeActive.
    /// </summary>
    public float displayDuration;
    public float fadeDuration;

    public ImportantMessageGemsData iapSuccessMessageData;
    public ImportantMessageGemsData iapFailMessageData;
    public ImportantMessageGemsData iapSucceededMessageData;
    public ImportantMessageGemsData iapFailedMessageData;
    public ImportantMessageGemsData screenshotSaveSucceededMessageData;
    public ImportantMessageGemsData screenshotSaveFailedMessageData;

    /// <summary>
    /// Nesting count of Pause calls; regular messages are dequeued only while it is zero.
    /// </summary>
    private int mPauseCounter = 0;

    void Awake() {
        mMessageQueue = new List<IMessageType>();
        mImportantMessageQueue = new List<ImportantMessage>();
    }
    
    void Update() {
       // A destroyed message compares equal to null in Unity, so the next one starts the frame
       // after the current one is removed.
       if (mPauseCounter == 0 && mMessageQueue.Count > 0 && mCurrentMessage == null) {
           mCurrentMessage = mMessageQueue[0];
           
           if (mCurrentMessage != null) {
               mCurrentMessage.gameObject.SetActive(true);
               mCurrentMessage.Initialize();
           }
           
           mMessageQueue.RemoveAt(0);
         }
         
         if (mImportantMessageQueue.Count > 0 && mCurrentImportantMessage == null) {
             mCurrentImportantMessage = mImportantMessageQueue[0];
             
             if (mCurrentImportantMessage != null) {
                 mCurrentImportantMessage.gameObject.SetActive(true);
                 // Important messages get the system passed in, unlike regular ones, and ignore
                 // the pause count.
                 mCurrentImportantMessage.Initialize(this);
             }
             
             mImportantMessageQueue.RemoveAt(0);
         }
      }

    #region statics
    static List<IMessageType> mMessageQueue;
    IMessageType mCurrentMessage;

    static List<ImportantMessage> mImportantMessageQueue;
    ImportantMessage mCurrentImportantMessage;

    public static void Clear(){
    }

    public static T ShowMessage<T>() where T : IMessageType {
        System.Type messageType = typeof(T);

        GameObject goMessage = new GameObject("Message");
        goMessage.SetActive(false);

        T result = goMessage.AddComponent(messageType) as T;
        // timeActive is set while the object is still inactive; Initialize runs later from Update.
        result.timeActive = GlobalGameObjects.MessageSystem.displayDuration;
        mMessageQueue.Add(result);

        return result;
    }

    public static T ShowMessage<T>(string text) where T : TextOnlyMessage {
        //check if in queue
        for (int i = 0; i < mMessageQueue.Count; i++) {
            // If the same text is already queued or on screen, the call returns null instead of
            // queuing a duplicate, so callers must handle null.
            T message = mMessageQueue[i].GetComponent<T>();
            if (message != null && message.MessageText.Equals(text)) {
                return null;
            }
        }
        
        //check if same message is currently displayed
        T currentMessage = GlobalGameObjects.MessageSystem.mCurrentMessage as T;
             
        if (currentMessage != null && currentMessage.MessageText.Equals(text)) {
            return null;
        }

        T goMessage = ShowMessage<T>();
        goMessage.MessageText = text;
        return goMessage;
    }

    public static T ShowMessage<T> (List<GameObject> icons) where T : ItemMessage {
        T result = ShowMessage<T>();
        result.mIcons = icons;
        return result;
    }

    public static T ShowMessage<T>(Challenge challenge) where T : QuestSolvedMessage {
        T result = ShowMessage<T>();
        result.challenge = challenge;
        return result;
    }

    public static T ShowMessage<T>(string text, Sprite sprite) where T : TextWithIconMessage {
        //check if in queue
        for (int i = 0; i < mMessageQueue.Count; i++) {
            T message = mMessageQueue[i] as T;
            // A duplicate here needs both the same text and the same sprite.
            if (message != null && message.MessageText.Equals(text) && message.sprite == sprite) {
                return null;
            }
        }
        
        //check if same message is currently displayed
        T currentMessage = GlobalGameObjects.MessageSystem.mCurrentMessage as T;
             
        if (currentMessage != null && currentMessage.MessageText.Equals(text) && currentMessage.sprite == sprite) {
            return null;
        }
       
        T goMessage = ShowMessage<T>();
        goMessage.MessageText = text;
        goMessage.sprite = sprite;
        return goMessage;
    }

    public static T ShowMessage<T>(string text, Sprite sprite, bool unUsed) where T : SelectedShopItemMessage {
        // Walks backwards so RemoveAt does not skip entries. Every queued message that is not a T
        // is dropped from the queue.
        for (int i = mMessageQueue.Count - 1; i >= 0; i--) {
            T message = mMessageQueue[i] as T;

            bool deleteMessage = false;
            if (message == null) {
                deleteMessage = true;
            }
            
            if (deleteMessage) {
                mMessageQueue.RemoveAt(i);
            }
        }
        
        //check if same message is currently displayed
        T currentMessage = GlobalGameObjects.MessageSystem.mCurrentMessage as T;
        
        if (currentMessage != null && currentMessage.MessageText.Equals(text)) {
            return null;
        }

        System.Type messageType = typeof(T);
        
        GameObject goMessage = new GameObject("Message");
        
        T result = goMessage.AddComponent(messageType) as T;
        result.timeActive = GlobalGameObjects.MessageSystem.displayDuration;
        result.MessageText = text;
        result.sprite = sprite;
        // Inserting at the front makes this message the next one shown.
        mMessageQueue.Insert(0, result);

        // Unlike ShowMessage<T>(), the object stays active while the component is added and
        // filled, and is deactivated only after queueing.
        goMessage.SetActive(false);

        return result;
    }

    public static T ShowImportantMessage<T> () where T : ImportantMessage {
        GameObject goMessage = new GameObject("ImportantMessage");

        T result = goMessage.AddComponent(typeof(T)) as T;
        goMessage.SetActive(false);
        mImportantMessageQueue.Add(result);

        return result;
    }

    public static T ShowImportantMessageGems<T>(bool success, int amount, string text, string title = null, ImportantMessageGemsData data = null) where T : ImportantMessageGems {
        T result = ShowImportantMessage<T>();

        // Title precedence is the explicit title, then the singular text for one gem, else the
        // plural with the number. For example, amount 5 yields T_MESSAGE_GEMS with number 5.
        if (title != null) {
            result.title = title;
        } else if (amount == 1) {
            result.title = galrerel.Language.Get("T_MESSAGE_GEM");
        } else {
            result.title = galrerel.Language.GetStringWithParams("T_MESSAGE_GEMS", "number", amount.ToString());
        }
        
        result.text = text;
        MessageSystem ms = GlobalGameObjects.MessageSystem;
        if (data != null) {
            result.data = data;
        } else {
            // Without explicit data, success selects the IAP success or fail variant.
            result.data = success ? ms.iapSuccessMessageData : ms.iapFailMessageData;
        }

        return result;
    }

    /// <summary>
    /// use this method to pause the automatic messages, or resume it 
    /// </summary>
    public void Pause() {
        mPauseCounter++;

        // Only the first Pause pauses the current message; nested calls just raise the count.
        if (mPauseCounter == 1 && mCurrentMessage != null) {
            mCurrentMessage.GetComponent<IMessageType>().PauseMessage();
        }
    }

    public void Unpause() {
        // Clamped at zero so extra Unpause calls cannot push the count negative. The current
        // message resumes when the count returns to zero.
        mPauseCounter = Mathf.Max(mPauseCounter-1, 0);

        if (mPauseCounter == 0 && mCurrentMessage != null) {
            mCurrentMessage.GetComponent<IMessageType>().UnpauseMessage();
        }
    }
    #endregion
}
