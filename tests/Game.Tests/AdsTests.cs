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
    [Fact]
    public void RewardedAdDispatchesSuccessOrFailEventAndReloads()
    {
        using var run = new GameRun();
        LevelPlay.Reset();
        run.Play("wait 300");
        AdsManagerLP ads = AdsManagerLP.Instance;
        // Ads are switched off in this build (PlatformChecks.IsNeverAllowed), so Start leaves the SDK
        // alone; the test runs the manager's own start-up routine that Start would run.
        Assert.False(ads.IsSdkInitialized());
        var init = typeof(AdsManagerLP).GetMethod("InitializeDelayed", BindingFlags.NonPublic | BindingFlags.Instance);
        ads.StartCoroutine((IEnumerator)init.Invoke(ads, null));
        EngineHost.Steps(2);
        Assert.True(LevelPlay.IsInitialized);
        Assert.True(ads.IsReadyRewarded());

        var got = new List<string>();
        EventDispatcher.Instance.Subscribe("AdOk", () => got.Add("AdOk"));
        EventDispatcher.Instance.Subscribe("AdFail", () => got.Add("AdFail"));
        AppsFlyer.SentEvents.Clear();
        ads.ShowAdRewarded("AdOk", "AdWatch", "AdFail");
        EngineHost.Steps(5);
        Assert.Equal(new[] { "AdOk" }, got);
        Assert.Contains(AppsFlyer.SentEvents, e => e.Key == "ad_watch_ironsource");
        Assert.True(ads.IsReadyRewarded()); // loaded again after closing

        LevelPlay.Reset(); // the SDK is gone: the ad shown next can't be reloaded
        ads.ShowAdRewarded("AdOk", "AdWatch", "AdFail");
        EngineHost.Steps(5);
        Assert.False(ads.IsReadyRewarded());
        got.Clear();
        ads.ShowAdRewarded("AdOk", "AdWatch", "AdFail");
        EngineHost.Steps(5);
        Assert.Equal(new[] { "AdFail" }, got);
    }

    [Fact]
    public void InterstitialShowsRaisesItsEventAndReloads()
    {
        using var run = new GameRun();
        LevelPlay.Reset();
        run.Play("wait 300");
        AdsManagerLP ads = AdsManagerLP.Instance;
        Assert.False(ads.IsReadyNonRewarded());
        var init = typeof(AdsManagerLP).GetMethod("InitializeDelayed", BindingFlags.NonPublic | BindingFlags.Instance);
        ads.StartCoroutine((IEnumerator)init.Invoke(ads, null));
        EngineHost.Steps(2);
        Assert.True(ads.IsReadyNonRewarded());

        var got = new List<string>();
        EventDispatcher.Instance.Subscribe("AdDone", () => got.Add("AdDone"));
        EventDispatcher.Instance.Subscribe("AdFail", () => got.Add("AdFail"));
        ads.ShowAdNonRewarded("AdDone", "AdDone", "AdFail");
        EngineHost.Steps(5);
        Assert.Equal(new[] { "AdDone" }, got);
        Assert.Contains(run.Log, l => l.Contains("INTERSTITIAL interstitial shown"));
        Assert.False(ads.IsAdShowing());
        Assert.True(ads.IsReadyNonRewarded()); // loaded again after closing
        Assert.True(ads.IsReadyRewarded());    // the rewarded ad was left alone
    }

    [Fact]
    public void ConsentFollowsCountryAndStoredAnswerReachesAdService()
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

            AdsConsentManager.SaveConsentChoice(false);
            Assert.True(AdsConsentManager.IsConsentAnswered());
            Assert.False(AdsConsentManager.IsConsentGiven());
            Assert.Equal(DateTime.UtcNow.ToString("yyyy-MM-dd"), AdsConsentManager.GetConsentDate());
            Assert.False(LevelPlayPrivacySettings.GdprConsent);
            AdsConsentManager.SaveConsentChoice(true);
            Assert.True(LevelPlayPrivacySettings.GdprConsent);
        }
        finally
        {
            geo.SetValue(null, null);
        }
    }

    [Fact]
    public void PauseSchedulesDaytimeRemindersAndResumeClearsThem()
    {
        using var run = new GameRun();
        run.Play("wait 300"); // quitting pauses the app first
        List<NotificationManager.ScheduledNotification> reminders = NotificationManager.Scheduled;
        // a new player: the energy reminder (no energy), the daily gem one and four heart ones
        Assert.Equal(new[] { "notiftea", "notifgem", "notifheart", "notifheart", "notifheart", "notifheart" },
            reminders.Select(n => n.SmallIcon.Replace("small", "")));
        Assert.All(reminders, n => Assert.InRange(n.FireTime.Hour, 9, 20));
        int[] heartDays = { 5, 7, 14, 28 };
        for (int i = 0; i < 4; i++)
        {
            double seconds = (reminders[i + 2].FireTime - DateTime.Now).TotalSeconds;
            Assert.InRange(seconds, heartDays[i] * 86400 - 60, heartDays[i] * 86400 + 15 * 3600 + 60);
        }

        EngineHost.Pause(false);
        Assert.Empty(reminders);
        EngineHost.Pause(true);
        Assert.Equal(6, reminders.Count);
    }
}
