// The rules the profile, daily-reward and live-event jobs rest on: the monthly free theme changes,
// the daily reward calendar's countdown, the live-event lookups and the social badge unlocks.
using SimpleJSON;
using UnityEngine;
using Xunit;

public class ProfileRuleTests
{
    [Fact]
    public void FreeThemeChangesCountPerMonthAndASyncSettlesThem()
    {
        using var run = new GameRun();
        Account account = Account.Instance2;
        int month = LoadingThemeSubscription.GetCurrentMonthKey();
        account.LastPlayedStage = month - 1;
        account.StoryProgress = 5;
        account.DailyRewardCount = 0;

        // changes counted for an earlier month are not counted now: the month's one free change is there
        Assert.Equal(GameBalance.Instance.GetPptfcm(), PublicProfileThemeQuota.RemainingFreeChanges());
        PublicProfileThemeQuota.RecordFreeChangeSpent();
        Assert.Equal(month, account.LastPlayedStage);
        Assert.Equal(1, account.StoryProgress);
        Assert.Equal(0, PublicProfileThemeQuota.RemainingFreeChanges());
        Assert.Equal(1, account.DailyRewardCount);

        // a profile sync takes the unsettled change along; a change made meanwhile stays unsettled
        PublicProfileThemeQuota.CapturePendingChanges(true);
        PublicProfileThemeQuota.RecordFreeChangeSpent();
        PublicProfileThemeQuota.SettlePendingChanges();
        Assert.Equal(1, account.DailyRewardCount);
        PublicProfileThemeQuota.SettlePendingChanges();
        Assert.Equal(1, account.DailyRewardCount);

        // a sync without the profile settles nothing
        PublicProfileThemeQuota.CapturePendingChanges(false);
        PublicProfileThemeQuota.SettlePendingChanges();
        Assert.Equal(1, account.DailyRewardCount);
        Assert.Equal(0, PublicProfileThemeQuota.RemainingFreeChanges());
    }

    [Fact]
    public void CalendarSnapshotPadsAWeekAndCountsDownFromWhenItArrived()
    {
        using var run = new GameRun();
        CalendarSnapshot.LoadPrimarySnapshot(JSON.Parse("{\"y\":2026,\"m\":12,\"d\":15,\"sy\":2026,\"sm\":12,\"sd\":14,\"nxt\":3,\"ps\":1,"
            + "\"q\":[0,1],\"pqc\":1,\"rows\":[{\"dn\":1,\"dr\":0,\"da\":5},{\"dn\":0,\"dr\":2},{\"dn\":0,\"dr\":0,\"da\":2,\"r0\":4,\"a0\":1}]}"));
        CalendarSnapshot calendar = CalendarSnapshot.Current;

        Assert.Equal(CalendarSnapshot.RowCapacity, calendar.Rows.Count);
        Assert.Equal(5, calendar.GetEntryAmountByKind(0, CalendarSnapshot.KindZero));
        // a row without its amount keeps no reward
        Assert.Equal(CalendarSnapshot.NoValue, calendar.GetEntryRarityByKindFromZero(1, CalendarSnapshot.KindZero));
        Assert.Equal(1, calendar.GetEntryAmountByKind(2, CalendarSnapshot.KindOne));
        Assert.Equal(CalendarSnapshot.NoValue, calendar.GetEntryRarityByKindFromZero(6, CalendarSnapshot.KindZero));
        Assert.Equal(0, calendar.GetEntryAmountByKind(7, CalendarSnapshot.KindZero));
        Assert.Equal(20261214, calendar.PackDateKey());
        Assert.True(calendar.AnyQuotaPositive());
        Assert.True(calendar.NoQuotaPositiveFromSecond() == false);
        Assert.Equal(2, calendar.ResolvePendingOrDefaultC(0));
        Assert.Equal(CalendarSnapshot.NoValue, calendar.ResolvePendingOrDefaultC(1));

        Assert.Equal(3, calendar.GetSecondsUntilNextClamped());
        EngineHost.Steps(45);
        Assert.Equal(2, calendar.GetSecondsUntilNextClamped());
        EngineHost.Steps(120);
        Assert.Equal(0, calendar.GetSecondsUntilNextClamped());
        Assert.Equal(1, calendar.GetRemainingSecondsAtLeastOne());
    }

    static RemoteConfigRecord Event(LiveEventsManager events, string id) => events.GetLiveEvents().Find(e => e.Label == id);

    [Fact]
    public void LiveEventsAreLookedUpByKindGroupAndLevel()
    {
        using var run = new GameRun();
        var events = new GameObject("LiveEventsManager").AddComponent<LiveEventsManager>();
        events.Initialize((JSONArray)JSON.Parse("["
            + "{\"eventType\":1,\"liveEventId\":\"tea\",\"freePassIndex\":\"fp7\",\"extraData\":\"3,14,5\",\"startsInSeconds\":0,\"endsInSeconds\":3600},"
            + "{\"eventType\":2,\"liveEventId\":\"gems\",\"freePassIndex\":\"fp8\",\"startsInSeconds\":-600,\"endsInSeconds\":-30},"
            + "{\"eventType\":3,\"liveEventId\":\"soon\",\"startsInSeconds\":600,\"endsInSeconds\":1200}]"));

        Assert.Equal(3, events.GetLiveEvents().Count);
        Assert.Equal("tea", events.GetLiveEvent("fp7").Label);
        Assert.Null(events.GetLiveEvent("fp9"));
        Assert.True(events.LiveEventActive("fp8"));
        Assert.True(events.LiveEventActive(LiveEventRewardKind.liveEventFreeTea));
        // the level list names the levels the event is for
        Assert.True(events.LiveEventActive(LiveEventRewardKind.liveEventFreeTea, 14));
        Assert.False(events.LiveEventActive(LiveEventRewardKind.liveEventFreeTea, 4));
        // an event that has ended no longer counts, one that has not started yet neither
        Assert.False(events.LiveEventActive(LiveEventRewardKind.liveEventFreeDiamonds));
        Assert.False(events.LiveEventActive(LiveEventRewardKind.liveEventFreeStory));
        Assert.False(events.LiveEventActive(LiveEventRewardKind.liveEventFreeTea, -1, (int)LiveEventRewardKind.liveEventFreeTea));

        // a new table replaces the old one
        events.Initialize((JSONArray)JSON.Parse("[{\"eventType\":3,\"liveEventId\":\"story\",\"startsInSeconds\":0,\"endsInSeconds\":600}]"));
        Assert.Null(Event(events, "tea"));
        Assert.True(events.LiveEventActive(LiveEventRewardKind.liveEventFreeStory));
    }

    [Fact]
    public void LoveInterestBadgesUnlockWhenEveryBadgeAnthologyReachesItsCount()
    {
        using var run = new GameRun();
        AssetsManager manager = new GameObject("AssetsManager").AddComponent<AssetsManager>();
        manager.lobbyDataAsset = ScriptableObject.CreateInstance<AssetLobbyData>();
        manager.lobbyDataAsset.completedAnthologiesForBadgesEn = "0,1";
        new GameObject("LanguageManager").AddComponent<LanguageManager>();
        Account.Instance2.Profile = new LobbyStoryData();
        BadgeUnlockTracker badges = BadgeUnlockTracker.Instance;
        badges.ResumeUpdates();
        badges.ReloadBadgesSplitByComma();

        badges.OnLoveInterestIncreased(new TextJoiner { FirstNumber = 0, Head = "a", Tail = "1" });
        Assert.Equal(50, badges.GetBadgeValue(5));
        Assert.DoesNotContain(5, badges.UnlockedBadges);
        // the same choice counts once
        badges.OnLoveInterestIncreased(new TextJoiner { FirstNumber = 0, Head = "a", Tail = "1" });
        Assert.Equal(0, badges.GetBadgeValue(6));
        badges.OnLoveInterestIncreased(new TextJoiner { FirstNumber = 1, Head = "b", Tail = "1" });
        Assert.Contains(5, badges.UnlockedBadges);
        Assert.Equal(100, badges.GetBadgeValue(5));
        Assert.True(Account.Instance2.Profile.IsModified);
        badges.OnLoveInterestIncreased(new TextJoiner { FirstNumber = 0, Head = "a", Tail = "2" });
        Assert.Equal(50, badges.GetBadgeValue(6));
        Assert.DoesNotContain(6, badges.UnlockedBadges);
        badges.PauseUpdates();
    }
}
