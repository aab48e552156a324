/*
 * Tracks free theme changes per month on the account: LastPlayedStage holds the month key,
 * StoryProgress the count for that month, and DailyRewardCount the changes not yet settled.
 * RecordFreeChangeSpent raises both counts. CapturePendingChanges snapshots the unsettled count
 * when a sync is submitted, and SettlePendingChanges removes that snapshot afterwards.
 * GiveBackUnsettledChanges instead returns unsettled changes to the monthly allowance, once per
 * session. The two popups show either the remaining changes or the time until the monthly reset,
 * with Yes and No callbacks from the caller.
 */
using UnityEngine;
using UnityEngine.Events;

// Monthly allowance of free public profile theme changes. Spent changes are
// counted for the current month and also kept as an unsettled count on the
// account until a successful profile sync settles them.
public static class PublicProfileThemeQuota{
    const string LogPrefix="[PublicProfileTheme] ";

    // Unsettled changes captured for the profile sync in progress.
    static int capturedPendingChanges;

    // The unsettled changes have been given back once this session.
    static bool givenBackThisSession;

    /// <summary>
    /// Captures only when the sync was submitted and an account exists; otherwise the snapshot
    /// stays zero, so a later SettlePendingChanges does nothing.
    /// </summary>
    public static void CapturePendingChanges(bool syncSubmitted) {
        try {
            capturedPendingChanges=0; // nothing owed this round: settled or never any
            if (syncSubmitted && Account.Instance2!=null) {
                capturedPendingChanges=Account.Instance2.DailyRewardCount;
            }
        } catch (System.Exception e) {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// The month key is read as year*100+month, so em/100 is the year and em%100 the month. A key
    /// not later than the current one uses the normal next-month countdown. A later key, from a
    /// clock set forward, counts down to the first of the month after it, clamped at zero.
    /// </summary>
    public static int SecondsUntilMonthReset() {
        int em=Account.Instance2.LastPlayedStage;
        if (em<=LoadingThemeSubscription.GetCurrentMonthKey()) { // current month or freshly reset
            return LoadingThemeSubscription.SecondsUntilNextMonth();
        }
        try {
            int y=em/100;
            int m=em%100;
            double secs=(new System.DateTime(y,m,1).AddMonths(1)-System.DateTime.Now).TotalSeconds;
            if (secs<0d) {
                secs=0d;
            }
            return (int)secs;
        } catch (System.Exception e) {
            GameUtils.LogException3(e);
        }
        // Reached when the key cannot form a date: a month part of 0 or 13 makes the DateTime
        // constructor throw.
        return LoadingThemeSubscription.SecondsUntilNextMonth();
    }

    /// <summary>
    /// Limit minus this month's count, floored at zero: limit 3 with 5 counted gives 0, and a
    /// negative limit always gives 0.
    /// </summary>
    public static int RemainingFreeChanges() {
        int q=MonthlyFreeChangeLimit()-CountedFreeChangesThisMonth();
        if (q<0) {
            q=0;
        }
        return q;
    }

    // Once per session: the unsettled changes are taken back off this
    // month's count and the unsettled count is cleared.
    public static void GiveBackUnsettledChanges() {
        if (givenBackThisSession) {
            return;
        }
        // The flag is set before any work, so an empty account or a failure still uses up this
        // session's one chance.
        givenBackThisSession=true;
        try {
            if (Account.Instance2==null || Account.Instance2.DailyRewardCount<=0) {
                return;
            }
            int g=Account.Instance2.DailyRewardCount;
            // Unsettled changes come off this month's count, floored at zero: a count of 3 with 2
            // unsettled leaves 1.
            int gg=Account.Instance2.StoryProgress-g;
            if (gg<0) {
                gg=0;
            }
            Account.Instance2.StoryProgress=gg;
            Account.Instance2.DailyRewardCount=0;
            Account.Instance2.SaveAll();
            GameUtils.LogDebugIfEnabled(LogPrefix+g.ToString()+" free change(s) given back: their theme choice never reached the server before the game closed ("+gg.ToString()+" counted for "+Account.Instance2.LastPlayedStage.ToString()+")");
        } catch (System.Exception e) {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Subtracts only the captured amount, so changes recorded after the capture stay unsettled:
    /// captured 2 with 3 now unsettled leaves 1.
    /// </summary>
    public static void SettlePendingChanges() {
        try {
            if (capturedPendingChanges<=0 || Account.Instance2==null) {
                return;
            }
            int ma=capturedPendingChanges; // what the successful sync put on the account
            // Cleared before the update, so a repeated call returns early instead of subtracting
            // twice.
            capturedPendingChanges=0;
            int mm=Account.Instance2.DailyRewardCount-ma;
            if (mm<0) {
                mm=0;
            }
            Account.Instance2.DailyRewardCount=mm;
            Account.Instance2.SaveAll();
            GameUtils.LogDebugIfEnabledFlag(LogPrefix+ma.ToString()+" unsettled free change(s) settled by a successful profile sync ("+mm.ToString()+" left)");
        } catch (System.Exception e) {
            GameUtils.LogException3(e);
        }
    }

    public static bool IsOutOfSync() {
        return LoadingThemeSubscription.HasGamePass();
    }

    public static bool IsFreeChangeBlocked() {
        // A limit of zero is not blocked here, but it leaves RemainingFreeChanges at 0.
        return IsOutOfSync()||MonthlyFreeChangeLimit()<0;
    }

    public static int MonthlyFreeChangeLimit() {
        return GameBalance.Instance.GetPptfcm();
    }

    public static void ShowResetConfirmPopup(UnityAction onYes,UnityAction onNo) {
        // The pending upsell is set before the popup shows, whichever button is pressed.
        SubscriptionUpsellTracker.SetPendingUpsell(AnalyticsEventId.subPpTheme);
        string a = LocalizationManager2.Instance.GetLocalizedText("profilethemenochangesbody");
        try {
            // The countdown line is optional: if its text or formatting throws, the popup still
            // shows the body alone.
            string b = LocalizationManager2.Instance.GetLocalizedText("cardoptionsloadingthemereset").Replace("YYY",GameUtils.FormatDurationWithDays(SecondsUntilMonthReset(),true,false));
            a=a+"\n\n"+b;
        } catch (System.Exception e) {
            GameUtils.LogException3(e);
        }
        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), a, LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), onYes, onNo,UiScreenId.popupSignInQuestion, 0f, 28);
    }

    public static bool IsPremiumLocked() {
        return false;
    }

    public static void ShowFreeChangeConfirmPopup(UnityAction onYes,UnityAction onNo) {
        string a = LocalizationManager2.Instance.GetLocalizedText("profilethemefreechangebody");
        try {
            // XXX in the localized line is replaced by the remaining count; if this throws, the
            // body shows without it.
            string b = LocalizationManager2.Instance.GetLocalizedText("cardoptionsloadingthemefree").Replace("XXX",RemainingFreeChanges().ToString());
            a=a+"\n\n"+b;
        } catch (System.Exception e) {
            GameUtils.LogException3(e);
        }
        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("areyousure"), a, LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), onYes,onNo,UiScreenId.popupQuitConfirm, 0f, 28);
    }

    // Count a zero-cost change against this month and add it to the
    // unsettled count, then save.
    public static void RecordFreeChangeSpent() {
        try {
            // A blocked change records nothing: neither count moves and nothing is saved.
            if (IsFreeChangeBlocked()) {
                return;
            }
            int th=LoadingThemeSubscription.GetCurrentMonthKey();
            // A newer month restarts the count at zero before this change adds one; a later,
            // future key is left as it is and keeps counting.
            if (Account.Instance2.LastPlayedStage<th) { // counted for an earlier month
                Account.Instance2.LastPlayedStage=th;
                Account.Instance2.StoryProgress=0;
            }
            // Both counters rise together. StoryProgress counts toward the limit, and
            // DailyRewardCount waits for a sync to settle it or for a later session to give it
            // back.
            Account.Instance2.StoryProgress=Account.Instance2.StoryProgress+1;
            Account.Instance2.DailyRewardCount=Account.Instance2.DailyRewardCount+1;
            Account.Instance2.SaveAll();
            GameUtils.LogDebugIfEnabledFlag("[PublicProfileTheme] free change spent: "+Account.Instance2.StoryProgress.ToString()+" of "+MonthlyFreeChangeLimit().ToString()+" this month ("+th.ToString()+"), unsettled "+Account.Instance2.DailyRewardCount.ToString());
        } catch (System.Exception e) {
            GameUtils.LogException3(e);
        }
    }

    // The free changes counted for the current month; a count kept for an
    // earlier month counts as none.
    public static int CountedFreeChangesThisMonth() {
        if (Account.Instance2.LastPlayedStage<LoadingThemeSubscription.GetCurrentMonthKey()) {
            return 0;
        }
        if (Account.Instance2.LastPlayedStage>LoadingThemeSubscription.GetCurrentMonthKey()) { // account month in the FUTURE (device clock)
            GameUtils.LogDebugIfEnabled("[PublicProfileTheme] the free changes were counted for a later month ("+Account.Instance2.LastPlayedStage.ToString()+", device clock), still counted now");
        }
        // A future key still returns the stored count, so changes made while the clock was set
        // forward keep counting against the limit.
        return Account.Instance2.StoryProgress;
    }
}
