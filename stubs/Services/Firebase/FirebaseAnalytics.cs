// Stands in for Firebase Analytics (namespaces Firebase and Firebase.Analytics). Nothing is sent:
// each event is kept in LoggedEvents (tests read it) and logged.
using System.Collections.Generic;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static readonly List<string> LoggedEvents = new List<string>();
        public static bool CollectionEnabled { get; private set; }

        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
            CollectionEnabled = enabled;
        }

        public static void LogEvent(string name)
        {
            if (!CollectionEnabled)
            {
                return;
            }
            lock (LoggedEvents)
            {
                LoggedEvents.Add(name);
            }
            UnityEngine.Debug.Log("FirebaseAnalytics: " + name);
        }
    }
}
