/// <summary>
/// Holds at most one pending upsell event in static state and logs it once when LogPendingUpsell
/// runs. A later SetPendingUpsell overwrites any event not yet logged.
/// </summary>
public static class SubscriptionUpsellTracker
{
    private static AnalyticsEventId pendingUpsellEvent;
    private static bool hasPendingUpsell;

    public static void SetPendingUpsell(AnalyticsEventId eventId)
    {
        pendingUpsellEvent = eventId;
        hasPendingUpsell = true;
    }

    public static void LogPendingUpsell()
    {
        try
        {
            if (!hasPendingUpsell)
            {
                return;
            }

            // The flag is cleared before logging, so if LogEvent throws, the event is dropped
            // rather than retried on the next call.
            hasPendingUpsell = false;

            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.subUpsell.ToString(), ClientEventCode.subYes.ToString(), pendingUpsellEvent.ToString(), false, false);
        }
        catch (System.Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }
}
