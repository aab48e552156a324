// Ads, ad consent and local reminders, run through the game's own managers as SceneStart makes them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppsFlyerSDK;
using GleyPushNotifications;
using SimpleJSON;
using Unity.Services.LevelPlay;
using UnityEngine;
using Xunit;

public class AdsTests
{
    /// <summary>Ads are switched off in this build (PlatformChecks.IsNeverAllowed), so AdsManagerLP.Start leaves
    /// the SDK alone; this runs the manager's own start-up routine that Start would run.</summary>
    static AdsManagerLP StartAds()
    {
        AdsManagerLP ads = AdsManagerLP.Instance;
        Assert.False(ads.IsSdkInitialized());
        var init = typeof(AdsManagerLP).GetMethod("InitializeDelayed", BindingFlags.NonPublic | BindingFlags.Instance);
        ads.StartCoroutine((IEnumerator)init.Invoke(ads, null));
        EngineHost.Steps(2);
        return ads;
    }

    /// <summary>The lobby's free-diamonds row, then its popup's watch button.</summary>
    static readonly object[] WatchFromRow = { "tap SceneLobbyManager2.OnFreeDiamondsClick", "tap GenericPopupManager.buttonPositive", "wait 60" };

    [Fact]
    public void LobbyRewardedAdRowGetsTheServersRewardOrRaisesTheFailEvent()
    {
        using var run = new GameRun();
        LevelPlay.Reset();
        using var failed = new SyncTests.Events("OnLobbyStoryManagerAdsProviderAdFailed");
        AdsManagerLP ads = null;
        // no ad ready: the fail event and its popup, which the player closes
        run.Play(SyncTests.Lines(SyncTests.ToLobby(), WatchFromRow, "tap GenericPopupManager.buttonPositive", (Action)(() =>
        {
            Assert.Single(failed.Seen);
            ads = StartAds();
            Assert.True(LevelPlay.IsInitialized);
            Assert.True(ads.IsReadyRewarded());
            // the reward the server hands out for the ad (its getIncentAdReward answer)
            string server = System.IO.Path.Combine(run.DataDir, "server", Account.Instance2.DeviceId + ".json");
            JSONNode stored = JSON.Parse(System.IO.File.ReadAllText(server));
            stored["IncentAdReward"] = JSON.Parse("{\"amt\":5}");
            System.IO.File.WriteAllText(server, stored.ToString());
            AppsFlyer.SentEvents.Clear();
        }), WatchFromRow, "quit"));

        int second = run.Log.FindLastIndex(l => l == "> tap SceneLobbyManager2.OnFreeDiamondsClick");
        Assert.Equal(2, run.Log.Count(l => l.StartsWith("popup: ") && l.Contains("freediamondsbody")));
        Assert.Single(failed.Seen);
        Assert.DoesNotContain(run.Log.Take(second), l => l.Contains("REWARDED rewarded-video shown"));
        Assert.Contains(run.Log.Skip(second), l => l.Contains("REWARDED rewarded-video shown"));
        Assert.Contains(AppsFlyer.SentEvents, e => e.Key == "ad_watch_ironsource");
        Assert.Contains(run.Log.Skip(second), l => l.StartsWith("popup: ") && l.Contains("incentadthanks"));
        Assert.Equal(5, SceneLobbyManager2.incentAdResultAmount);
        Assert.True(ads.IsReadyRewarded()); // loaded again after closing
    }

    [Fact]
    public void DeclinedConsentIsStoredAndHandedToTheAdService()
    {
        using var run = new GameRun();
        LevelPlay.Reset();
        FieldInfo cached = typeof(AdsConsentManager).GetField("cachedConsent", BindingFlags.NonPublic | BindingFlags.Static);
        int from = 0;
        try
        {
            // the lobby's own prompt and the rewards popover's consent strip stay hidden in this build (no platform
            // needs consent: PlatformChecks); the lobby's handler of that strip opens the popup, the player declines
            run.Play(SyncTests.Lines(SyncTests.ToLobby(), (Action)(() => Assert.False(AdsConsentManager.CanShowConsentPrompt())),
                "tap SceneLobbyManager2.OnAdsConsentStripClick", "wait 5", "tap GenericPopupManager.buttonNegative", (Action)(() =>
                {
                    Assert.True(AdsConsentManager.IsConsentAnswered());
                    Assert.False(AdsConsentManager.IsConsentGiven());
                    Assert.Equal(DateTime.UtcNow.ToString("yyyy-MM-dd"), AdsConsentManager.GetConsentDate());
                    Assert.False(LevelPlayPrivacySettings.GdprConsent);
                    cached.SetValue(null, -1); // read again from storage, as a new process does
                    from = run.Log.Count;
                    StartAds();
                }), "quit"));
            string[] sdk = run.Log.Skip(from).Where(l => l.StartsWith("LevelPlay: ")).ToArray();
            Assert.Equal("LevelPlay: GDPR consent False", sdk[0]);
            Assert.StartsWith("LevelPlay: initialized", sdk[1]);
        }
        finally
        {
            cached.SetValue(null, -1);
        }
    }

    [Fact]
    public void ConsentIsNeededInGdprCountriesAndUnansweredDefaultsToGiven()
    {
        using var run = new GameRun();
        run.Play("wait 300");
        // the country as a geo lookup stores it (no lookup reaches a server in tests)
        FieldInfo geo = typeof(GeoLocationManager).GetField("resolvedGeo", BindingFlags.NonPublic | BindingFlags.Static);
        try
        {
            Assert.Equal("xx", GeoLocationManager.GetCountryCode());
            Assert.False(AdsConsentManager.IsInEeaCountry());
            Assert.False(AdsConsentManager.IsConsentAnswered());
            Assert.True(AdsConsentManager.IsConsentGiven()); // default until the player answers
            foreach (var (country, eea) in new[] { ("DE", true), ("fr", true), ("gb", true), ("US", false), ("ru", false) })
            {
                geo.SetValue(null, (JSONObject)JSON.Parse("{\"countryCode\":\"" + country + "\"}"));
                Assert.True(eea == AdsConsentManager.IsInEeaCountry(), country);
            }
        }
        finally
        {
            geo.SetValue(null, null);
        }
    }

    [Fact]
    public void PauseSchedulesDaytimeRemindersAndResumeClearsThem()
    {
        // a device whose clock runs nine hours ahead of UTC (the zone the process reads; set back at the end)
        string zone = Environment.GetEnvironmentVariable("TZ");
        Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
        TimeZoneInfo.ClearCachedData();
        try
        {
            using var run = AnalyticsTests.NewPlayer();
            run.Play("wait 300"); // quitting pauses the app first
            // the reminders the notification manager logged since it last cancelled them all: icon and the UTC moment each fires
            List<(string Icon, DateTime FireTime)> Reminders()
            {
                int from = run.Log.FindLastIndex(l => l.Contains("NotificationManager: all scheduled notifications cancelled")) + 1;
                return run.Log.Skip(from).Select(l => System.Text.RegularExpressions.Regex.Match(l, "NotificationManager: scheduled \".*\" icon (\\S+) at (\\S+ \\S+)"))
                    .Where(m => m.Success).Select(m => (m.Groups[1].Value, DateTime.ParseExact(m.Groups[2].Value, "u", null,
                        System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal))).ToList();
            }
            var reminders = Reminders();
            // a new player: the energy reminder (no energy), the daily gem one and four heart ones
            Assert.Equal(new[] { "notiftea", "notifgem", "notifheart", "notifheart", "notifheart", "notifheart" },
                reminders.Select(n => n.Icon.Replace("small", "")));
            // in the daytime of the player's own clock
            Assert.All(reminders, n => Assert.InRange(n.FireTime.ToLocalTime().Hour, 9, 20));
            int[] heartDays = { 5, 7, 14, 28 };
            for (int i = 0; i < 4; i++)
            {
                double seconds = (reminders[i + 2].FireTime - DateTime.UtcNow).TotalSeconds;
                Assert.InRange(seconds, heartDays[i] * 86400 - 60, heartDays[i] * 86400 + 15 * 3600 + 60);
            }

            Player.Execute("resume 1");
            Assert.Empty(Reminders());
            Player.Execute("pause");
            Assert.Equal(6, Reminders().Count);
        }
        finally
        {
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
        }
    }

    [Fact]
    public void NightHoursPushARemindersDelayIntoTheDay()
    {
        using var run = new GameRun();
        run.Play("wait 2");
        var manager = UnityEngine.Object.FindObjectOfType<NotificationsManager>();
        MethodInfo avoid = typeof(NotificationsManager).GetMethod("AvoidNightHours", BindingFlags.NonPublic | BindingFlags.Instance);
        int Until(int hour)
        {
            DateTime now = DateTime.Now, at = now.Date.AddHours(hour).AddMinutes(30);
            return (int)((at > now ? at : at.AddDays(1)) - now).TotalSeconds;
        }
        // 22:30 moves 15 hours on (13:30), 03:30 and 08:30 nine hours (12:30, 17:30); 09:30 and 20:30 stay
        foreach (var (hour, added) in new[] { (22, 54000), (3, 32400), (8, 32400), (9, 0), (20, 0) })
        {
            int delay = Until(hour);
            Assert.Equal(delay + added, (int)avoid.Invoke(manager, new object[] { delay }));
        }
    }
}
