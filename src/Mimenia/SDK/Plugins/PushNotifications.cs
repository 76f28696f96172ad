using UnityEngine;

namespace Mimenia.SDK.Plugins
{
    /// <summary>
    /// Local push notifications: when the game goes to the background or quits, every live
    /// behaviour that is an ISender is asked for its messages, and each is scheduled on the device.
    /// </summary>
    public class PushNotifications : MonoBehaviour
    {
        public interface ISender
        {
            /// <summary>
            /// Null or empty when there is nothing to announce.
            /// </summary>
            Message[] PushMessage();
        }

        public class Message
        {
            public readonly string Id;
            public readonly int DelaySeconds;
            public readonly string LocaleKey;

            public Message(string _id, int _delaySeconds, string _localeKey)
            {
                Id = _id;
                DelaySeconds = _delaySeconds;
                LocaleKey = _localeKey;
            }
        }

        private void OnApplicationPause(bool _paused)
        {
            if (_paused)
            {
                ScheduleAll();
            }
        }

        private void OnApplicationQuit()
        {
            ScheduleAll();
        }

        public static void ScheduleAll()
        {
            foreach (MonoBehaviour behaviour in FindObjectsOfType<MonoBehaviour>())
            {
                ISender sender = behaviour as ISender;
                Message[] messages = sender != null ? sender.PushMessage() : null;
                if (messages == null)
                {
                    continue;
                }
                foreach (Message message in messages)
                {
                    // A message without a delay would arrive while the player is still in the game.
                    if (message != null && message.DelaySeconds > 0)
                    {
                        Services.Push.Schedule(message.Id, message.DelaySeconds, Language.Get(message.LocaleKey));
                    }
                }
            }
        }
    }
}
