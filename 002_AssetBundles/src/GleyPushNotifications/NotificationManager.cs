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
