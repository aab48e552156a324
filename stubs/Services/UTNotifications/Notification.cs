// Stands in for the UTNotifications push/local notification SDK (namespace UTNotifications): a
// notification made from an id. Nothing is shown: each one made is kept in Created (tests read
// it) and logged.
using System.Collections.Generic;

namespace UTNotifications
{
    public class Notification
    {
        public static readonly List<Notification> Created = new List<Notification>();

        public string Id { get; }

        Notification(string id) { Id = id; }

        /// <summary>Makes the notification with the given id.</summary>
        public static Notification CAKKGLJKNHI(string id)
        {
            var n = new Notification(id);
            lock (Created)
            {
                Created.Add(n);
            }
            UnityEngine.Debug.Log("UTNotifications: notification " + id);
            return n;
        }
    }
}
