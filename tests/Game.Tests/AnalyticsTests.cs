// Game events reaching the analytics stand-ins, and the batching rules of the notification queues.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppsFlyerSDK;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class AnalyticsTests
{
    /// <summary>A first start, as in a new process: no account or user-name sign-in kept in memory by
    /// an earlier test of this process.</summary>
    internal static GameRun NewPlayer()
    {
        const BindingFlags statics = BindingFlags.NonPublic | BindingFlags.Static;
        typeof(Account).GetField("Instance", statics).SetValue(null, null);
        typeof(UserpassSignInManager).GetField("userpassLogin", statics).SetValue(null, "");
        typeof(UserpassSignInManager).GetField("userpassPassword", statics).SetValue(null, "");
        UnityIAPServices.Reset(); // a new process's store: no handlers of earlier runs
        typeof(EventDispatcher).GetField("instance", statics).SetValue(null, null); // no listeners of earlier runs
        return new GameRun();
    }

    /// <summary>A new player's first start through onboarding to the lobby with its packs.</summary>
    internal static void ToLobby(GameRun run)
    {
        run.Play("wait 300");
        Assert.NotNull(Object.FindObjectOfType<SceneOnboardingManager>());
        Player.Execute("tap SceneOnboardingManager.OnGenreClick 1");
        Player.Execute("tap SceneOnboardingManager.OnStep3Continue");
        EngineHost.Steps(30);
        Player.Execute("tap GenericPopupManager.buttonPositive");
        for (int i = 0; i < 90 && AssetsManager.Instance2.purchasingViewManager == null; i++) EngineHost.Steps(10);
    }

    [Fact]
    public void StartEventsReachFirebaseAndAppsFlyerOnceForANewPlayer()
    {
        using var run = NewPlayer();
        FirebaseAnalytics.LoggedEvents.Clear();
        AppsFlyer.SentEvents.Clear();
        run.Play("wait 300");
        Assert.Contains("d1Ret_d1Board_d1NewUsr", FirebaseAnalytics.LoggedEvents);
        Assert.Contains("techDef_tier_highEnd", FirebaseAnalytics.LoggedEvents);
        var newUser = Assert.Single(AppsFlyer.SentEvents, e => e.Key == "d1Ret_d1Board_d1NewUsr");
        Assert.Empty(newUser.Value);
        Assert.DoesNotContain(AppsFlyer.SentEvents, e => e.Key.StartsWith("techDef")); // Firebase only

        FirebaseAnalytics.LoggedEvents.Clear();
        AppsFlyer.SentEvents.Clear();
        run.Restart("wait 300"); // the same player again: one-time events stay sent
        Assert.DoesNotContain("d1Ret_d1Board_d1NewUsr", FirebaseAnalytics.LoggedEvents);
        Assert.DoesNotContain("techDef_tier_highEnd", FirebaseAnalytics.LoggedEvents);
        Assert.DoesNotContain(AppsFlyer.SentEvents, e => e.Key == "d1Ret_d1Board_d1NewUsr");
    }

    [Fact]
    public void APaidPurchaseReachesAppsFlyerWithItsPriceAndOrder()
    {
        using var run = NewPlayer();
        ToLobby(run);
        Player.Execute("tap SceneLobbyManager2.OnCurrencyClick");
        EngineHost.Steps(60);
        AppsFlyer.SentEvents.Clear();

        Player.Execute("tap PurchasingViewManager.PurchaseProduct diamonds_large"); // declined: unpaid
        EngineHost.Steps(45);
        Assert.DoesNotContain(AppsFlyer.SentEvents, e => e.Key == AFInAppEvents.PURCHASE);
        StoreTestHook.AnswerPaid = true;
        try
        {
            Player.Execute("tap PurchasingViewManager.PurchaseProduct diamonds_large");
            Player.Execute("wait 120"); // the receipt check is a server request
        }
        finally { StoreTestHook.AnswerPaid = false; }
        var purchase = Assert.Single(AppsFlyer.SentEvents, e => e.Key == AFInAppEvents.PURCHASE).Value;
        Assert.Equal("diamonds_large", purchase["af_content_id"]);
        Assert.Equal("1", purchase["af_quantity"]);
        Assert.Contains("af_revenue", purchase.Keys); // the store's price and currency of the product
        Assert.Contains("af_currency", purchase.Keys);
        Assert.NotEmpty(purchase["af_order_id"]);
    }

    [Fact]
    public void AFirstDaysChapterStartAndEndReachFirebaseAndAppsFlyer()
    {
        using var run = new GameRun();
        FirebaseAnalytics.LoggedEvents.Clear();
        AppsFlyer.SentEvents.Clear();
        StoryTests.OpenChapter(run);
        Assert.Contains("d1Ret_d1Board_d1ChaptSt", FirebaseAnalytics.LoggedEvents);
        Assert.DoesNotContain("d1Ret_d1Board_d1ChaptEnd", FirebaseAnalytics.LoggedEvents);
        const string Tap = "tap SceneStoryManager.OnScreenTap"; // the sample chapter read to its end
        foreach (string line in new[] { Tap, Tap, Tap, Tap, "tap DialogPlayerCharacterManager.OnChoice0Click", Tap, Tap,
            "tap DialogPlayerCharacterManager.OnChoice0Click", Tap, "tap DialogPlayerCharacterManager.OnChoice1Click", Tap })
        {
            Player.Execute(line);
            EngineHost.Steps(40);
        }
        Assert.Contains("d1Ret_d1Board_d1ChaptEnd", FirebaseAnalytics.LoggedEvents);
        Assert.Equal(new[] { "d1Ret_d1Board_d1ChaptSt", "d1Ret_d1Board_d1ChaptEnd" },
            AppsFlyer.SentEvents.Select(e => e.Key).Where(k => k.Contains("Chapt")));
    }

    static void Postpone(string title, string sprite) =>
        NotificationQueue.PendingNotifications.Add(new NotificationEntry { Title = title, SpriteName = sprite });

    [Fact]
    public void StoryNoticesBatchGenericTogetherAndOnePerStory()
    {
        using var run = new GameRun();
        run.Play("wait 2");
        NotificationQueue.PendingNotifications.Clear();
        Postpone("a12", "story12");
        Postpone("g1", "");
        Postpone("b12", "story12_alt");
        Postpone("c3", "story3");
        Postpone("g2", "");

        List<NotificationEntry> batch = NotificationQueue.PopAllNotifications();
        // round one takes story 12 (one notice of the two), round two every generic one, then story 3
        Assert.Equal(new[] { "a12", "g1", "g2", "c3" }, batch.Select(n => n.Title));
        Assert.Empty(NotificationQueue.PendingNotifications);
        Assert.Empty(NotificationQueue.PopAllNotifications());
    }

    [Fact]
    public void ProfileMessagesQueueInOrderAndDropRepeats()
    {
        using var run = new GameRun();
        run.Play("wait 2");
        var queue = new NotificationQueue2();
        string Name(string s) => System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(s));
        queue.EnqueueSocialBadgeMessage(ProfileMessageType.profileMessageUserAccept, -1, Name("ann"));
        queue.EnqueueSocialBadgeMessage(ProfileMessageType.profileMessageUserReject, -1, Name("bob"));
        queue.EnqueueSocialBadgeMessage(ProfileMessageType.profileMessageUserAccept, -1, Name("ann"));
        queue.EnqueueSocialBadgeMessage(ProfileMessageType.profileMessageUserDelete, -1, "");
        queue.EnqueueSocialBadgeMessage(ProfileMessageType.profileMessageUserDelete, -1, ""); // same placeholder name
        Assert.Equal(3, queue.CountPending());

        SpriteHolder first = queue.PopMessage();
        Assert.Equal(ProfileMessageType.profileMessageUserAccept, first.Owner);
        Assert.Equal("ann", first.DescriptionText);
        Assert.Equal("bob", queue.PopMessage().DescriptionText);
        Assert.Equal(ProfileMessageType.profileMessageUserDelete, queue.PopMessage().Owner);
        Assert.Null(queue.PopMessage());
    }
}
