/*
 * Logs a screen view to Firebase Analytics when enabled. On disable it logs the parent tracker's
 * screen, so the view returns to the enclosing screen. Undefined names are skipped, and nothing is
 * logged on disable once OnApplicationQuit has set the shared quitting flag.
 */
using UnityEngine;

public class AnalyticsScreenTracker : MonoBehaviour
{
    public UiScreenId screeName;
    public AnalyticsScreenTracker parentScreeTracker;

    void OnEnable()
    {
        if (screeName != UiScreenId.Undefined)
        {
            FirebaseAnalyticsManager.Instance.LogScreen(screeName.ToString());
        }
    }

    void OnDisable()
    {
        if (AppManager.isQuitting)
        {
            return;
        }

        if (parentScreeTracker != null && parentScreeTracker.screeName != UiScreenId.Undefined)
        {
            FirebaseAnalyticsManager.Instance.LogScreen(parentScreeTracker.screeName.ToString());
        }
    }

    void OnApplicationQuit()
    {
        AppManager.isQuitting = true;
    }
}
