// Stands in for the LevelPlay ads SDK (namespace Unity.Services.LevelPlay): SDK init, privacy
// settings, rewarded and interstitial ads with their events, ad info, errors, rewards and
// impression data. Nothing is fetched or shown: Init succeeds, an ad loads at once, and ShowAd
// raises displayed, impression, rewarded (rewarded ads) and closed in that order, then the ad
// must be loaded again. Each step is logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Services.LevelPlay
{
    public class LevelPlayConfiguration
    {
        public string AppKey { get; }
        public string UserId { get; }
        public LevelPlayConfiguration(string appKey, string userId) { AppKey = appKey; UserId = userId; }
    }

    public class LevelPlayInitError
    {
        public int ErrorCode { get; }
        public string ErrorMessage { get; }
        public LevelPlayInitError(int errorCode, string errorMessage) { ErrorCode = errorCode; ErrorMessage = errorMessage; }
        public override string ToString() => ErrorCode + ": " + ErrorMessage;
    }

    public class LevelPlayAdInfo
    {
        public string AdId { get; }
        public string AdUnitId { get; }
        public string AdFormat { get; }
        public string PlacementName { get; }
        public string AdNetwork { get; }
        public LevelPlayAdInfo(string adId, string adUnitId, string adFormat, string placementName, string adNetwork)
        {
            AdId = adId; AdUnitId = adUnitId; AdFormat = adFormat; PlacementName = placementName; AdNetwork = adNetwork;
        }
        public override string ToString() => AdFormat + " " + AdUnitId + " (" + AdNetwork + ")";
    }

    public class LevelPlayAdError
    {
        public string AdUnitId { get; }
        public int ErrorCode { get; }
        public string ErrorMessage { get; }
        public LevelPlayAdError(string adUnitId, int errorCode, string errorMessage) { AdUnitId = adUnitId; ErrorCode = errorCode; ErrorMessage = errorMessage; }
        public override string ToString() => ErrorCode + ": " + ErrorMessage;
    }

    public class LevelPlayReward
    {
        public string Name { get; }
        public int Amount { get; }
        public LevelPlayReward(string name, int amount) { Name = name; Amount = amount; }
        public override string ToString() => Name + " x" + Amount;
    }

    public class LevelPlayImpressionData
    {
        public string AdUnitId { get; }
        public string MediationAdUnitName { get; }
        public string AdFormat { get; }
        public string Placement { get; }
        public string AdNetwork { get; }
        public string Country { get; }
        /// <summary>No revenue is earned here, so this stays null.</summary>
        public double? Revenue { get; }
        public LevelPlayImpressionData(LevelPlayAdInfo info)
        {
            AdUnitId = info.AdUnitId; MediationAdUnitName = info.AdUnitId; AdFormat = info.AdFormat;
            Placement = info.PlacementName; AdNetwork = info.AdNetwork; Country = ""; Revenue = null;
        }
    }

    public static class LevelPlayLogger
    {
        public static void Log(string message) { Debug.Log("LevelPlay: " + message); }
        public static void LogWarning(string message) { Debug.LogWarning("LevelPlay: " + message); }
    }

    public static class LevelPlayPrivacySettings
    {
        public static bool? GdprConsent { get; private set; }
        public static void SetGDPRConsent(bool consent)
        {
            GdprConsent = consent;
            LevelPlayLogger.Log("GDPR consent " + consent);
        }
    }

    public static class LevelPlay
    {
        public static event Action<LevelPlayConfiguration> OnInitSuccess;
        public static event Action<LevelPlayInitError> OnInitFailed;
        public static bool IsInitialized { get; private set; }
        public static bool PauseGame { get; private set; }

        public static void Init(string appKey, string userId = null)
        {
            if (string.IsNullOrEmpty(appKey))
            {
                LevelPlayLogger.Log("init failed: no app key");
                OnInitFailed?.Invoke(new LevelPlayInitError(508, "Missing app key"));
                return;
            }
            IsInitialized = true;
            LevelPlayLogger.Log("initialized with app key " + appKey);
            OnInitSuccess?.Invoke(new LevelPlayConfiguration(appKey, userId));
        }

        public static void SetPauseGame(bool pause) { PauseGame = pause; }

        /// <summary>Tests: back to the uninitialized SDK.</summary>
        public static void Reset()
        {
            IsInitialized = false;
            OnInitSuccess = null;
            OnInitFailed = null;
        }
    }

    /// <summary>One full-screen ad unit; shared by the rewarded and interstitial ads.</summary>
    public abstract class LevelPlayFullscreenAd
    {
        static int s_NextId;
        readonly string m_AdId = (++s_NextId).ToString();
        protected readonly string m_AdUnitId;
        protected readonly string m_Format;
        protected readonly double m_BidFloor;
        bool m_Loaded;
        bool m_Destroyed;

        public event Action<LevelPlayAdInfo> OnAdLoaded;
        public event Action<LevelPlayAdError> OnAdLoadFailed;
        public event Action<LevelPlayAdInfo> OnAdDisplayed;
        public event Action<LevelPlayAdInfo, LevelPlayAdError> OnAdDisplayFailed;
        public event Action<LevelPlayAdInfo> OnAdClicked;
        public event Action<LevelPlayAdInfo> OnAdClosed;
        public event Action<LevelPlayAdInfo> OnAdInfoChanged;
        public event Action<LevelPlayImpressionData> OnAdImpressionDataReady;

        protected LevelPlayFullscreenAd(string adUnitId, string format, double bidFloor)
        {
            m_AdUnitId = adUnitId;
            m_Format = format;
            m_BidFloor = bidFloor;
        }

        public string GetAdId() => m_AdId;

        public bool IsAdReady() => m_Loaded && !m_Destroyed;

        LevelPlayAdInfo Info(string placement) => new LevelPlayAdInfo(m_AdId, m_AdUnitId, m_Format, placement, "ironsource");

        public void LoadAd()
        {
            if (m_Destroyed)
            {
                return;
            }
            if (!LevelPlay.IsInitialized)
            {
                LevelPlayLogger.Log(m_Format + " " + m_AdUnitId + " load failed: SDK not initialized");
                OnAdLoadFailed?.Invoke(new LevelPlayAdError(m_AdUnitId, 626, "SDK not initialized"));
                return;
            }
            m_Loaded = true;
            LevelPlayLogger.Log(m_Format + " " + m_AdUnitId + " loaded");
            OnAdLoaded?.Invoke(Info(null));
        }

        public void ShowAd(string placementName = null)
        {
            LevelPlayAdInfo info = Info(placementName);
            if (!IsAdReady())
            {
                LevelPlayLogger.Log(m_Format + " " + m_AdUnitId + " show failed: no ad loaded");
                OnAdDisplayFailed?.Invoke(info, new LevelPlayAdError(m_AdUnitId, 509, "No ads to show"));
                return;
            }
            m_Loaded = false;
            LevelPlayLogger.Log(m_Format + " " + m_AdUnitId + " shown at placement " + (placementName ?? "default"));
            OnAdDisplayed?.Invoke(info);
            OnAdImpressionDataReady?.Invoke(new LevelPlayImpressionData(info));
            OnShown(info, placementName);
            OnAdClosed?.Invoke(info);
        }

        protected virtual void OnShown(LevelPlayAdInfo info, string placementName)
        {
        }

        public void DestroyAd()
        {
            m_Destroyed = true;
            m_Loaded = false;
        }
    }

    public class LevelPlayRewardedAd : LevelPlayFullscreenAd
    {
        public event Action<LevelPlayAdInfo, LevelPlayReward> OnAdRewarded;

        public LevelPlayRewardedAd(string adUnitId, Config config = null)
            : base(adUnitId, "REWARDED", config != null ? config.BidFloor : 0) { }

        public static bool IsPlacementCapped(string placementName) => false;

        /// <summary>The reward of a placement: one unit named after the placement.</summary>
        public LevelPlayReward GetReward(string placementName = null) => new LevelPlayReward(placementName ?? "DefaultRewardedVideo", 1);

        protected override void OnShown(LevelPlayAdInfo info, string placementName)
        {
            LevelPlayReward reward = GetReward(placementName);
            LevelPlayLogger.Log("rewarded " + reward);
            OnAdRewarded?.Invoke(info, reward);
        }

        public class Config
        {
            public double BidFloor { get; private set; }
            public class Builder
            {
                readonly Config m_Config = new Config();
                public Builder SetBidFloor(double bidFloor) { m_Config.BidFloor = bidFloor; return this; }
                public Config Build() => m_Config;
            }
        }
    }

    public class LevelPlayInterstitialAd : LevelPlayFullscreenAd
    {
        public LevelPlayInterstitialAd(string adUnitId, Config config = null)
            : base(adUnitId, "INTERSTITIAL", config != null ? config.BidFloor : 0) { }

        public static bool IsPlacementCapped(string placementName) => false;

        public class Config
        {
            public double BidFloor { get; private set; }
            public class Builder
            {
                readonly Config m_Config = new Config();
                public Builder SetBidFloor(double bidFloor) { m_Config.BidFloor = bidFloor; return this; }
                public Config Build() => m_Config;
            }
        }
    }
}
