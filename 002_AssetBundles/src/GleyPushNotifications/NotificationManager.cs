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

        public void Initialize(bool isEnabled)
        {
        }

        public string AppWasOpenFromNotification()
        {
            return null;
        }

        /// <summary>
        /// Schedules one notification after timeDelay; a repeatInterval makes it repeat. Nothing is
        /// shown on this platform: each one is logged.
        /// </summary>
        public void ScheduleNotificationSixteen(string title, string text, System.TimeSpan timeDelay, string smallIcon, string largeIcon, string customData, System.TimeSpan? repeatInterval)
        {
            Debug.Log("NotificationManager: scheduled \"" + title + "\" icon " + smallIcon + " at " + (System.DateTime.UtcNow + timeDelay).ToString("u") + (repeatInterval.HasValue ? ", every " + repeatInterval.Value : ""));
        }

        public void CancelAllNotifications()
        {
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
