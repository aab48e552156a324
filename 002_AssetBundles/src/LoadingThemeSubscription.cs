/*
 * Keeps a per-player quota of loading-theme changes on the Account singleton. It uses a monthly
 * counter that is valid only while its stored key matches the current year*100+month key, plus a
 * bonus pool that never resets. Spending takes from the monthly stock first and then from the
 * bonus pool. The bonus pool grows through an update giveaway limited to a revision window and
 * through at most one removal compensation per month. A pass, or a negative monthly limit, makes
 * changes unlimited and skips all counting, and the popup text helpers read these same totals.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public static class LoadingThemeSubscription {
    private const string LogPrefix = "[LoadingTheme] ";

    public const string SubscribeRequestedEventName = "onLoadingThemeSubscribeRequested";

    public static bool PopupPending;

    public const int MinRevision = 59500;

    public const int MaxRevision = 59600;

    /// <summary>
    /// Uses local time. The first day of this month plus one month is the next month's start, so
    /// noon on the 15th of a 31-day month gives 16.5 days, which is 1425600 seconds.
    /// </summary>
    public static int SecondsUntilNextMonth() {
        System.DateTime now = System.DateTime.Now;
        double seconds = (new System.DateTime(now.Year, now.Month, 1).AddMonths(1) - now).TotalSeconds;

        if (seconds < 0.0) {
            seconds = 0.0;
        }

        return (int)seconds;
    }

    /// <summary>
    /// Marks the subscription upsell as pending before the popup opens, so RaiseSubscribeRequested
    /// can log it if the player goes on to subscribe.
    /// </summary>
    public static void ShowLoadingThemeSubscribePopup(UnityAction onYes, UnityAction onNo) {
        SubscriptionUpsellTracker.SetPendingUpsell(AnalyticsEventId.subLdgTheme);
        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("cardoptionsloadingthemesubonly"), LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), onYes, onNo, UiScreenId.popupSignInQuestion, 0.15f, 28);
    }

    // Body copy for the pre-change confirmation popup.
    public static string GetLoadingThemeBody() {
        string body = LocalizationManager2.Instance.GetLocalizedText("cardoptionsloadingthemebody");

        try {
            // The free-count line is added only for players with a limited quota, and the reset
            // countdown only when nothing is left at all. If anything throws, the plain localized
            // body is still returned.
            if (!IsUnlimitedChanges()) {
                int total = GetTotalFreeChanges();
                string freeLine = LocalizationManager2.Instance.GetLocalizedText("cardoptionsloadingthemefree").Replace("XXX", total.ToString());
                body = body + "\n\n" + freeLine;

                if (total == 0) {
                    string resetLine = LocalizationManager2.Instance.GetLocalizedText("cardoptionsloadingthemereset").Replace("YYY", GameUtils.FormatDurationWithDays(SecondsUntilNextMonth(), true, false));
                    body = body + "\n" + resetLine;
                }
            }
        } catch (Exception ex) {
            GameUtils.LogException3(ex);
        }

        return body;
    }

    public static string GetSubscribeButtonLabel() {
        string yesText = LocalizationManager2.Instance.GetLocalizedText("yes");

        try {
            // The status prefix is added for pass holders and for limited players with zero
            // changes left. Everyone else gets a bare "yes".
            if (HasGamePass() || !IsUnlimitedChanges() && GetTotalFreeChanges() == 0) {
                return GetOwnershipStatusText() + yesText;
            }
        } catch (Exception ex) {
            GameUtils.LogException3(ex);
        }

        return yesText;
    }

    public static string GetOwnershipStatusText() {
        try {
            PassProductInfo passInfo = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
            // Only an active pass whose GetPassKindTwo() returns 0 gets the first asset. No pass,
            // any other kind, or an exception gives the second.
            if (passInfo != null && passInfo.GetPassKindTwo() == 0) {
                return AppConfig.Asset4EmojiIndex9;
            }
        } catch (Exception ex) {
            GameUtils.LogException3(ex);
        }

        return AppConfig.Asset4EmojiIndex8;
    }

    // Free changes left this month.
    public static int GetRemainingFreeChanges() {
        int remaining = GetMonthlyFreeChangeLimit() - GetMonthlyChangesUsed();

        // Clamped so that overspending, or a negative (unlimited) limit, never shows a negative
        // count: with a limit of 3 and 5 used, this returns 0 rather than -2.
        if (remaining < 0) {
            remaining = 0;
        }

        return remaining;
    }

    public static int GetMonthlyChangesUsed() {
        // DeckSlotCount belongs to the month stored in CurrentDeckIndex. A count left over from an
        // earlier month reads as 0 here without being cleared, and ConsumeFreeChange does the
        // actual reset.
        if (Account.Instance2.CurrentDeckIndex != GetCurrentMonthKey()) {
            return 0;
        }

        return Account.Instance2.DeckSlotCount;
    }

    public static int GetBonusFreeChanges() {
        int bonus = Account.Instance2.CardBackIndex;

        if (bonus < 0) {
            bonus = 0;
        }

        return bonus;
    }

    public static bool HasGamePass() {
        try {
            return EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true) != null;
        } catch (Exception ex) {
            GameUtils.LogException3(ex);
        }

        return false;
    }

    // Spend one change: monthly stock first, bonus last - and reset the monthly counter on a month change.
    public static void ConsumeFreeChange() {
        try {
            if (IsUnlimitedChanges()) {
                return;
            }

            // The month must be rolled over before GetRemainingFreeChanges runs. Otherwise a stale
            // count from last month would use up this month's stock.
            int monthKey = GetCurrentMonthKey();

            if (Account.Instance2.CurrentDeckIndex != monthKey) {
                Account.Instance2.CurrentDeckIndex = monthKey;
                Account.Instance2.DeckSlotCount = 0;
            }

            if (GetRemainingFreeChanges() > 0) {
                Account.Instance2.DeckSlotCount++;
                GameUtils.LogDebugIfEnabledFlag(LogPrefix + "free change spent: " + Account.Instance2.DeckSlotCount.ToString() + "/" + GetMonthlyFreeChangeLimit().ToString() + " for month " + monthKey.ToString());
            } else if (GetBonusFreeChanges() > 0) {
                Account.Instance2.CardBackIndex--;
                GameUtils.LogDebugIfEnabledFlag(LogPrefix + "bonus free change spent, " + Account.Instance2.CardBackIndex.ToString() + " left");
            } else {
                // With nothing left, the counter still grows past the limit. Remaining stays at 0
                // because of the clamp.
                Account.Instance2.DeckSlotCount++;
                GameUtils.LogDebugIfEnabled(LogPrefix + "free change spent with none left: " + Account.Instance2.DeckSlotCount.ToString() + "/" + GetMonthlyFreeChangeLimit().ToString() + " for month " + monthKey.ToString());
            }
        } catch (Exception ex) {
            GameUtils.LogException3(ex);
        }
    }

    public static int GetCurrentMonthKey() {
        System.DateTime now = System.DateTime.Now;
        // Month 7 of year Y gives Y*100+7, so every month has its own key and keys rise over time.
        return now.Year * 100 + now.Month;
    }

    public static int GetMonthlyFreeChangeLimit() {
        return GameBalance.Instance.GetLtfcm();
    }

    public static void RaiseSubscribeRequested() {
        SubscriptionUpsellTracker.LogPendingUpsell();
        EventDispatcher.Instance.Dispatch(SubscribeRequestedEventName, 0f);
    }

    // changes the player has right now
    public static int GetTotalFreeChanges() {
        return GetRemainingFreeChanges() + GetBonusFreeChanges();
    }

    public static bool IsUnlimitedChanges() {
        // A negative limit from GameBalance turns off counting for every player, not only for pass
        // holders.
        return HasGamePass() || GetMonthlyFreeChangeLimit() < 0;
    }

    public static bool TryGrantUpdateBonus() {
        try {
            int revision = AppManager.Instance.GetRevision();

            // Both ends of the window are inclusive.
            if (revision < MinRevision || revision > MaxRevision) {
                return false;
            }

            int grantedRevision = Account.Instance2.AvatarIndex;
            // AvatarIndex stores the revision that received the giveaway. Any stored revision
            // inside the window blocks a second grant, so the bonus is given once per window, not
            // once per revision.
            if (grantedRevision >= MinRevision && grantedRevision <= MaxRevision) {
                return false;
            }

            Account.Instance2.AvatarIndex = revision;
            Account.Instance2.CardBackIndex++;
            GameUtils.LogDebugIfEnabledFlag(LogPrefix + "update giveaway: +1 free change granted for revision " + revision.ToString() + " (bonus now " + Account.Instance2.CardBackIndex.ToString() + ")");

            return true;
        }
        catch (Exception ex) {
            GameUtils.LogException3(ex);
            return false;
        }
    }

    public static bool CanChangeTheme(TextRecord record) {
        try {
            // A record that matches the cached entry is allowed without checking the quota.
            if (LoadingEnvironmentCache.MatchesRegistryEntry(record)) {
                return true;
            }

            return IsUnlimitedChanges() || GetTotalFreeChanges() > 0;
        } catch (Exception ex) {
            GameUtils.LogException3(ex);
        }

        // Reached only after an exception, so a failure never stops the player from changing the
        // theme.
        return true;
    }

    // True only when a compensation was actually granted.
    public static bool TryGrantRemovalCompensation() {
        try {
            if (IsUnlimitedChanges()) {
                GameUtils.LogDebugIfEnabledFlag(LogPrefix + "theme removed against the player's will, changes unlimited - no compensation");
                return false;
            }

            int monthKey = GetCurrentMonthKey();

            // FriendCount holds the month key of the last compensation, which allows at most one
            // per calendar month. The grant goes to the bonus pool, so it does not expire when the
            // month ends.
            if (Account.Instance2.FriendCount == monthKey) {
                GameUtils.LogDebugIfEnabledFlag(LogPrefix + "theme removed against the player's will, compensation already granted this month");
                return false;
            }

            Account.Instance2.FriendCount = monthKey;

            Account.Instance2.CardBackIndex++;
            GameUtils.LogDebugIfEnabledFlag(LogPrefix + "theme removed against the player's will: +1 free change (bonus now " + Account.Instance2.CardBackIndex.ToString() + ")");

            return true;
        } catch (Exception ex) {
            GameUtils.LogException3(ex);
            return false;
        }
    }
}
