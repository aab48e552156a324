/*
 * Schedules a fixed set of local reminders whenever the app pauses or quits. Every batch starts
 * with the same DebugStep83 call that also runs on resume. The game-state checks decide whether
 * anything is queued. AvoidNightHours pushes each delay out of late-evening and early-morning
 * hours, using device-local time.
 */
using UnityEngine;


public class NotificationsManager : MonoBehaviour
{
    public static readonly string _nmRing = "/+jVhMLzmano2AvRk6h1adUIeT8VQWTb+qaXW6VKIR+L6TNeVMP6+DBNzvy0X1yXk2g0R";

    private void Start()
    {
    }

    private void OnApplicationQuit()
    {
        ScheduleNotifications();
    }

    private void Awake()
    {
        DebugActionStubs.DebugStep58();
        FeatureFlags.HideLoadingOverlay();
        // Keeps this object alive across scene loads so the pause and quit callbacks keep firing
        // after the first scene is unloaded.
        DontDestroyOnLoad(gameObject);
    }

    private void OnApplicationPause(bool isPaused)
    {
        if (isPaused)
        {
            ScheduleNotifications();
            return;
        }
        // The same call opens ScheduleNotifications, so it runs both on every resume and before
        // every new batch.
        DebugActionStubs.DebugStep83();
    }

    /// <summary>
    /// Checks the local hour at which a delay would fire. Hours 21–23 get 15 hours added: 22:00
    /// becomes 13:00 the next day. Hours 0–8 get 9 hours added: 03:00 becomes 12:00. Hour 20 is
    /// left unchanged.
    /// </summary>
    private int AvoidNightHours(int delaySeconds)
    {
        System.DateTime fireTime = System.DateTime.Now.AddSeconds(delaySeconds);
        if (fireTime.Hour > 20)
        {
            delaySeconds += 54000;
        }
        else if (fireTime.Hour < 9)
        {
            delaySeconds += 32400;
        }
        return delaySeconds;
    }

    private void ScheduleNotifications()
    {
        try
        {
            DebugActionStubs.DebugStep83();
            // No reminders are queued when Level is 0 or NextMilestone is above 28.
            if (Account.Instance2.Level == 0 || Account.Instance2.NextMilestone > 28)
            {
                return;
            }

            if (Account.Instance2.CurrentScore.Value() == 0)
            {
                // The energy reminder is queued only when Value returns 0. It fires 2000
                // seconds after energyFireTime.
                DebugActionStubs.DebugRecord70(AvoidNightHours(SceneLobbyManager2.energyFireTime + 2000), LocalizationManager2.Instance.GetLocalizedText(NotificationIcon.notiftea.ToString() + "title"), "🍵 " + LocalizationManager2.Instance.GetLocalizedText(NotificationIcon.notiftea.ToString() + "body"), NotificationIcon.notiftea.ToString() + "small", NotificationIcon.notiftea.ToString() + "large");
            }
            // The delay is hours until midnight plus 12, in seconds. With 5 hours left, that gives
            // 17 × 3600 = 61200. This delay is not passed through AvoidNightHours.
            DebugActionStubs.DebugRecord70((GameUtils.HoursUntilMidnight() + 12) * 3600, LocalizationManager2.Instance.GetLocalizedText(NotificationIcon.notifgem.ToString() + "title"), "💎 " + LocalizationManager2.Instance.GetLocalizedText(NotificationIcon.notifgem.ToString() + "body"), NotificationIcon.notifgem.ToString() + "small", NotificationIcon.notifgem.ToString() + "large");
            // The heart delays are 5, 7, 14 and 28 days in seconds, and each is night-shifted.
            DebugActionStubs.DebugRecord70(AvoidNightHours(432000), LocalizationManager2.Instance.GetLocalizedText(NotificationIcon.notifheart.ToString() + "title"), "❤\uFE0F " + LocalizationManager2.Instance.GetLocalizedText(NotificationIcon.notifheart.ToString() + "body"), NotificationIcon.notifheart.ToString() + "small", NotificationIcon.notifheart.ToString() + "large");
            DebugActionStubs.DebugRecord70(AvoidNightHours(604800), LocalizationManager2.Instance.GetLocalizedText(NotificationIcon.notifheart.ToString() + "title"), "❤\uFE0F " + LocalizationManager2.Instance.GetLocalizedText(NotificationIcon.notifheart.ToString() + "body"), NotificationIcon.notifheart.ToString() + "small", NotificationIcon.notifheart.ToString() + "large");
            DebugActionStubs.DebugRecord70(AvoidNightHours(1209600), LocalizationManager2.Instance.GetLocalizedText(NotificationIcon.notifheart.ToString() + "title"), "❤\uFE0F " + LocalizationManager2.Instance.GetLocalizedText(NotificationIcon.notifheart.ToString() + "body"), NotificationIcon.notifheart.ToString() + "small", NotificationIcon.notifheart.ToString() + "large");
            DebugActionStubs.DebugRecord70(AvoidNightHours(2419200), LocalizationManager2.Instance.GetLocalizedText(NotificationIcon.notifheart.ToString() + "title"), "❤\uFE0F " + LocalizationManager2.Instance.GetLocalizedText(NotificationIcon.notifheart.ToString() + "body"), NotificationIcon.notifheart.ToString() + "small", NotificationIcon.notifheart.ToString() + "large");
        }
        catch (System.Exception ex)
        {
            // An exception at any step skips every reminder after it and is only logged.
            GameUtils.LogException3(ex);
        }
    }
}
