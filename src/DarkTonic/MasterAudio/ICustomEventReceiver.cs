using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio {
    public interface ICustomEventReceiver {
        /// <summary>
        /// This method is to tell the event receiver to validate its subscriptions to events. This is necessary due to the scripts
        /// persisting between scene loads and that is why the Unity UI Inspector error message does not present itself in those
        /// scenes.
        /// </summary>
        void CheckForIllegalCustomEvents();

        /// <summary>
        /// This method attempts to receive an event, if it can/wants to (follows back-off strategy).
        /// </summary>
        /// <param name="customEventName"></param>
        /// <param name="originPoint"></param>
        void ReceiveEvent(string customEventName, Vector3 originPoint);

        /// <summary>
        /// This method checks to see if the subscriber wants to receive the event.
        /// </summary>
        /// <param name="customEventName"></param>
        /// <returns></returns>
        bool SubscribesToEvent(string customEventName);

        /// <summary>
        /// This method asks the receiver to register itself. This exists in case a receiver is disabled then enabled, it will lose
        /// its connection to the central Custom Event Controller. This gets around it by getting around the [4.x] Unity Script Init structure.
        /// </summary>
        void RegisterReceiver();

        /// <summary>
        /// Counterpart to RegisterReceiver, for when the receiver is disabled.
        /// </summary>
        void UnregisterReceiver();

        /// <summary>
        /// Returns every audio event group the receiver handles.
        /// </summary>
        IList<AudioEventGroup> GetAllEvents();
    }
}
