using System.Collections.Generic;
using Unity.Services.LevelPlay;
using UnityEngine;
using Xunit;

public class LevelPlayComponentTests
{
    static (LevelPlaySdkBehaviour sdk, List<string> events) Sdk(GameObject go, string appKey)
    {
        var events = new List<string>();
        var sdk = go.AddComponent<LevelPlaySdkBehaviour>();
        sdk.AndroidAppKey = appKey;
        sdk.OnInitSuccess.AddListener(config => events.Add("init"));
        sdk.OnInitFailed.AddListener(error => events.Add("init failed"));
        return (sdk, events);
    }

    [Fact]
    public void RewardedAdLoadsOnceSdkIsUpShowsRewardsAndReloads()
    {
        using var run = new GameRun();
        LevelPlay.Reset();
        var go = new GameObject("Ads");
        var (sdk, events) = Sdk(go, "app-key");
        var ad = go.AddComponent<LevelPlayRewardedAdBehaviour>();
        ad.AndroidAdUnitId = "rewarded-unit";
        ad.OnAdLoaded.AddListener(info => events.Add("loaded"));
        ad.OnAdDisplayed.AddListener(info => events.Add("displayed"));
        ad.OnAdRewarded.AddListener((info, reward) => events.Add("rewarded " + reward.Name + " " + reward.Amount));
        ad.OnAdClosed.AddListener(info => events.Add("closed"));

        EngineHost.Steps(3);
        Assert.True(ad.IsAdReady(), string.Join(",", events));
        ad.ShowAd();
        EngineHost.Steps(3);

        Assert.Equal("init", events[0]);
        Assert.Equal("loaded", events[1]);
        Assert.Equal("displayed", events[2]);
        Assert.StartsWith("rewarded ", events[3]);
        Assert.Equal("closed", events[4]);
        Assert.Equal("loaded", events[5]); // AutoReload
    }

    [Fact]
    public void InterstitialWithoutAutoReloadIsNotReadyAfterClosing()
    {
        using var run = new GameRun();
        LevelPlay.Reset();
        var go = new GameObject("Ads");
        var (sdk, events) = Sdk(go, "app-key");
        var ad = go.AddComponent<LevelPlayInterstitialAdBehaviour>();
        ad.AndroidAdUnitId = "interstitial-unit";
        ad.AutoReload = false;
        ad.OnAdClosed.AddListener(info => events.Add("closed"));

        EngineHost.Steps(3);
        ad.ShowAd();
        EngineHost.Steps(3);

        Assert.Contains("closed", events);
        Assert.False(ad.IsAdReady());
    }

    [Fact]
    public void NoAppKeyMeansNoInitAndNoAd()
    {
        using var run = new GameRun();
        LevelPlay.Reset();
        var go = new GameObject("Ads");
        var (sdk, events) = Sdk(go, "");
        var ad = go.AddComponent<LevelPlayRewardedAdBehaviour>();
        ad.AndroidAdUnitId = "rewarded-unit";

        EngineHost.Steps(3);
        ad.ShowAd();

        Assert.Empty(events);
        Assert.False(LevelPlay.IsInitialized);
        Assert.False(ad.IsAdReady());
        LevelPlay.Init(""); // an init started elsewhere fails: the component relays it
        Assert.Equal(new[] { "init failed" }, events);
    }
}
