/*
 * Creates a notification component on first use and keeps it across scene loads; its setup call
 * does nothing and its notification query always returns null.
 */
using UnityEngine;
namespace GleyPushNotifications
{
    public class NotificationManager : MonoBehaviour
    {
        private const string channel_id = "channel_id";
        private static NotificationManager instance;

        public void Initialize(bool HFOCEAIDFMH)
        {
        }

        public string AppWasOpenFromNotification()
        {
            return null;
        }

        /// <summary>
        /// Local notifications scheduled and not cancelled, in scheduling order. Nothing is shown on
        /// this platform; each one is logged when scheduled.
        /// </summary>
        public static readonly System.Collections.Generic.List<ScheduledNotification> Scheduled = new System.Collections.Generic.List<ScheduledNotification>();

        public class ScheduledNotification
        {
            public string Title;
            public string Text;
            public System.DateTime FireTime;
            public System.TimeSpan? RepeatInterval;
            public string SmallIcon;
            public string LargeIcon;
            public string CustomData;
        }

        /// <summary>
        /// Schedules one notification after timeDelay; a repeatInterval makes it repeat.
        /// </summary>
        public void ScheduleNotificationSixteen(string title, string text, System.TimeSpan timeDelay, string smallIcon, string largeIcon, string customData, System.TimeSpan? repeatInterval)
        {
            ScheduledNotification n = new ScheduledNotification { Title = title, Text = text, FireTime = System.DateTime.Now + timeDelay, RepeatInterval = repeatInterval, SmallIcon = smallIcon, LargeIcon = largeIcon, CustomData = customData };
            Scheduled.Add(n);
            Debug.Log("NotificationManager: scheduled \"" + title + "\" at " + n.FireTime.ToString("u") + (repeatInterval.HasValue ? ", every " + repeatInterval.Value : ""));
        }

        public void CancelAllNotifications()
        {
            Scheduled.Clear();
            Debug.Log("NotificationManager: all scheduled notifications cancelled");
        }

        public static NotificationManager Instance
        {
            get
            {
                if (instance == null)
                {
                    // On first access a new GameObject is built and kept across scene loads, so
                    // later calls return this same component.
                    GameObject go = new GameObject("NotificationManager");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<NotificationManager>();
                }
                return instance;
            }
        }
    }
}
