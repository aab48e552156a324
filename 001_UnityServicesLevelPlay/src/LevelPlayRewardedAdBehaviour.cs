/*
 * Wraps one LevelPlayRewardedAd in a component and exposes its loading, showing, capping and
 * reward queries. The Inspector configuration is turned into the ad lazily on the first LoadAd,
 * and every SDK ad event, including the reward, is relayed to a matching UnityEvent. An auto-load
 * on start is started either by LevelPlay.OnInitSuccess or by a direct call when the SDK is
 * already initialized, and a flag keeps it to a single run. With AutoReload on, the same instance
 * is loaded again after a close or a display failure. m_Ad is null before creation and after
 * DestroyAd, which unsubscribes every handler before releasing the ad.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Unity.Services.LevelPlay
{
    /// <summary>
    /// Loads, shows, and auto-reloads a rewarded ad configured in the Inspector.
    /// </summary>
    [AddComponentMenu("Monetization/Rewarded Ad (LevelPlay)")]
    [HelpURL("https://docs.unity.com/grow/levelplay/sdk/unity/")]
    public class LevelPlayRewardedAdBehaviour : MonoBehaviour
    {
        /// <summary>
        /// The two ids are read only by CreateAd, through AdUnitId, which selects the one for the
        /// running platform. An empty selection means no ad is created and a warning is logged.
        /// </summary>
        [SerializeField] string m_AndroidAdUnitId;
        [SerializeField] string m_IOSAdUnitId;
        /// <summary>
        /// An empty value is turned into null by Placement before it is used for showing, capping
        /// checks and reward lookup.
        /// </summary>
        [SerializeField] string m_PlacementName;
        /// <summary>
        /// Passed to the config only when greater than zero. Because the ad is built once and then
        /// reused, a new value takes effect only after DestroyAd followed by LoadAd.
        /// </summary>
        [SerializeField] double m_BidFloor;
        [SerializeField] bool m_LoadOnStart = true;
        [SerializeField] bool m_AutoReload = true;

        [SerializeField] UnityEvent<LevelPlayAdInfo> m_OnAdLoaded = new UnityEvent<LevelPlayAdInfo>();
        [SerializeField] UnityEvent<LevelPlayAdError> m_OnAdLoadFailed = new UnityEvent<LevelPlayAdError>();
        [SerializeField] UnityEvent<LevelPlayAdInfo> m_OnAdDisplayed = new UnityEvent<LevelPlayAdInfo>();
        [SerializeField] UnityEvent<LevelPlayAdInfo, LevelPlayAdError> m_OnAdDisplayFailed = new UnityEvent<LevelPlayAdInfo, LevelPlayAdError>();
        /// <summary>
        /// Invoked from HandleAdRewarded. Unlike the close and display-failure events, it never
        /// triggers a reload.
        /// </summary>
        [SerializeField] UnityEvent<LevelPlayAdInfo, LevelPlayReward> m_OnAdRewarded = new UnityEvent<LevelPlayAdInfo, LevelPlayReward>();
        [SerializeField] UnityEvent<LevelPlayAdInfo> m_OnAdClicked = new UnityEvent<LevelPlayAdInfo>();
        [SerializeField] UnityEvent<LevelPlayAdInfo> m_OnAdClosed = new UnityEvent<LevelPlayAdInfo>();
        [SerializeField] UnityEvent<LevelPlayAdInfo> m_OnAdInfoChanged = new UnityEvent<LevelPlayAdInfo>();
        [SerializeField] UnityEvent<LevelPlayImpressionData> m_OnAdImpressionDataReady = new UnityEvent<LevelPlayImpressionData>();

        /// <summary>
        /// Sets or gets an Android ad unit id.
        /// </summary>
        public string AndroidAdUnitId
        {
            get { return m_AndroidAdUnitId; }
            set { m_AndroidAdUnitId = value; }
        }

        /// <summary>
        /// Sets or gets an iOS ad unit id.
        /// </summary>
        public string IOSAdUnitId
        {
            get { return m_IOSAdUnitId; }
            set { m_IOSAdUnitId = value; }
        }

        /// <summary>
        /// The platform-specific ad unit id.
        /// </summary>
        public string AdUnitId => LevelPlayComponentUtility.SelectByPlatform(m_AndroidAdUnitId, m_IOSAdUnitId);

        /// <summary>
        /// Gets whether LoadAd is automatically called when the GameObject starts.
        /// </summary>
        public bool LoadOnStart
        {
            get { return m_LoadOnStart; }
            set { m_LoadOnStart = value; }
        }

        /// <summary>
        /// Gets whether a new ad is automatically loaded after the ad is closed or fails to display.
        /// </summary>
        public bool AutoReload
        {
            get { return m_AutoReload; }
            set { m_AutoReload = value; }
        }

        /// <summary>
        /// Gets the placement name to show. If empty, the default placement
        /// from the LevelPlay dashboard is used.
        /// </summary>
        public string PlacementName
        {
            get { return m_PlacementName; }
            set { m_PlacementName = value; }
        }

        /// <summary>
        /// Gets the bid floor. When 0 or negative, it is ignored.
        /// </summary>
        public double BidFloor
        {
            get { return m_BidFloor; }
            set { m_BidFloor = value; }
        }

        /// <summary>
        /// Gets the event triggered when the ad has been loaded.
        /// </summary>
        public UnityEvent<LevelPlayAdInfo> OnAdLoaded => m_OnAdLoaded;

        /// <summary>
        /// Gets the event triggered when the ad failed to load.
        /// </summary>
        public UnityEvent<LevelPlayAdError> OnAdLoadFailed => m_OnAdLoadFailed;

        /// <summary>
        /// Gets the event triggered when the ad has been displayed.
        /// </summary>
        public UnityEvent<LevelPlayAdInfo> OnAdDisplayed => m_OnAdDisplayed;

        /// <summary>
        /// Gets the event triggered when the ad failed to display.
        /// </summary>
        public UnityEvent<LevelPlayAdInfo, LevelPlayAdError> OnAdDisplayFailed => m_OnAdDisplayFailed;

        /// <summary>
        /// Gets the event triggered when the ad has been rewarded.
        /// </summary>
        public UnityEvent<LevelPlayAdInfo, LevelPlayReward> OnAdRewarded => m_OnAdRewarded;

        /// <summary>
        /// Gets the event triggered when the ad has been clicked.
        /// </summary>
        public UnityEvent<LevelPlayAdInfo> OnAdClicked => m_OnAdClicked;

        /// <summary>
        /// Gets the event triggered when the ad has been closed.
        /// A new ad is automatically loaded when AutoReload is enabled.
        /// </summary>
        public UnityEvent<LevelPlayAdInfo> OnAdClosed => m_OnAdClosed;

        /// <summary>
        /// Gets the event triggered when the loaded ad info has changed.
        /// </summary>
        public UnityEvent<LevelPlayAdInfo> OnAdInfoChanged => m_OnAdInfoChanged;

        /// <summary>
        /// Gets the event triggered when impression data is available.
        /// </summary>
        public UnityEvent<LevelPlayImpressionData> OnAdImpressionDataReady => m_OnAdImpressionDataReady;

        /// <summary>
        /// The underlying rewarded ad instance once LoadAd has been called.
        /// </summary>
        public LevelPlayRewardedAd Ad => m_Ad;

        /// <summary>
        /// The ready, show, reward and id methods check this for null, so before loading they
        /// return false or null, or log a warning.
        /// </summary>
        LevelPlayRewardedAd m_Ad;
        /// <summary>
        /// Becomes true on the first auto-load and is never reset. A duplicate trigger from Start
        /// is therefore ignored, and DestroyAd does not allow a second auto-load.
        /// </summary>
        bool m_AutoLoadStarted;

        void Start()
        {
            // The handler subscribes before IsInitialized is read, so an initialization that
            // finishes between the two is not missed. If both paths fire, the flag lets only the
            // first one load.
            if (m_LoadOnStart)
            {
                LevelPlay.OnInitSuccess += HandleSdkInitializedForAutoLoad;

                if (LevelPlay.IsInitialized)
                {
                    HandleSdkInitializedForAutoLoad(null);
                }
            }
        }

        void OnDestroy()
        {
            // Clears the subscription left behind if the SDK never initialized, then detaches and
            // destroys the ad.
            LevelPlay.OnInitSuccess -= HandleSdkInitializedForAutoLoad;
            DestroyAd();
        }

        /// <summary>
        /// Creates the ad from the Inspector configuration and starts loading.
        /// </summary>
        public void LoadAd()
        {
            // Creation happens only once, and later calls reload the existing instance. When no ad
            // unit id is set for the platform, CreateAd returns null, the ?. skips the load, and
            // the next call tries again and warns again.
            if (m_Ad == null)
            {
                m_Ad = CreateAd();
            }

            m_Ad?.LoadAd();
        }

        /// <summary>
        /// Maps both "" and null to null, so the ad calls receive null for the default placement.
        /// </summary>
        string Placement
            => string.IsNullOrEmpty(m_PlacementName) ? null : m_PlacementName;

        /// <summary>
        /// Shows the loaded ad using the configured placement name.
        /// </summary>
        public void ShowAd()
        {
            ShowAd(Placement);
        }

        /// <summary>
        /// Shows the loaded ad using the specified placement name.
        /// </summary>
        /// <param name="placementName">The placement name, or null/empty for the default placement</param>
        public void ShowAd(string placementName)
        {
            // Without a loaded ad this only warns and returns. The given placementName is
            // forwarded unchanged, without being normalized.
            if (m_Ad == null || !m_Ad.IsAdReady())
            {
                LevelPlayLogger.LogWarning("Rewarded ad on the '" + name + "' GameObject is not ready to show. "
                    + "Call LoadAd and wait for OnAdLoaded.");
                return;
            }

            m_Ad.ShowAd(placementName);
        }

        /// <summary>
        /// Whether an ad is loaded and ready to be shown.
        /// </summary>
        /// <returns>True if the ad is loaded and ready to be shown</returns>
        public bool IsAdReady()
        {
            return m_Ad != null && m_Ad.IsAdReady();
        }

        /// <summary>
        /// Whether the configured placement has reached its capping limit.
        /// </summary>
        /// <returns>True when the configured placement is capped</returns>
        public bool IsPlacementCapped()
        {
            // Calls a static method on LevelPlayRewardedAd, so it works before any ad exists.
            return LevelPlayRewardedAd.IsPlacementCapped(Placement);
        }

        /// <summary>
        /// Whether the specified placement has reached its capping limit.
        /// </summary>
        /// <param name="placementName">The placement name</param>
        /// <returns>True when the placement is capped</returns>
        public bool IsPlacementCapped(string placementName)
        {
            return LevelPlayRewardedAd.IsPlacementCapped(placementName);
        }

        /// <summary>
        /// The reward for the configured placement.
        /// </summary>
        /// <returns>The reward</returns>
        public LevelPlayReward GetReward()
        {
            // Returns null until an ad has been created. The configured name goes through
            // Placement, so an empty name asks for the default placement's reward.
            return m_Ad?.GetReward(Placement);
        }

        /// <summary>
        /// The reward for the specified placement.
        /// </summary>
        /// <param name="placement">The placement name</param>
        /// <returns>The reward</returns>
        public LevelPlayReward GetReward(string placement)
        {
            // Unlike the overload above, the name is passed through unchanged.
            return m_Ad?.GetReward(placement);
        }

        /// <summary>
        /// Destroys the underlying ad and unsubscribes its events.
        /// </summary>
        public void DestroyAd()
        {
            if (m_Ad == null)
            {
                return;
            }

            // Unsubscribing before DestroyAd stops any later event from the old ad reaching this
            // component. Setting m_Ad to null makes the next LoadAd create a new ad from the
            // current fields.
            UnsubscribeAdEvents(m_Ad);
            m_Ad.DestroyAd();
            m_Ad = null;
        }

        /// <summary>
        /// The unique identifier for this ad instance.
        /// </summary>
        /// <returns>The ad instance id, or null if no ad has been created</returns>
        public string GetAdId()
        {
            return m_Ad?.GetAdId();
        }

        void HandleSdkInitializedForAutoLoad(LevelPlayConfiguration configuration)
        {
            // Removes its own subscription first, so a repeated OnInitSuccess cannot start a
            // second load.
            LevelPlay.OnInitSuccess -= HandleSdkInitializedForAutoLoad;
            LevelPlayComponentUtility.RunOnMainThread(() =>
            {
                // Evaluated when the RunOnMainThread lambda runs. Unity's overloaded == reports a
                // destroyed component as null, so a component destroyed in between does nothing.
                if (this == null || m_AutoLoadStarted)
                {
                    return;
                }

                m_AutoLoadStarted = true;
                LoadAd();
            });
        }

        LevelPlayRewardedAd CreateAd()
        {
            string adUnitId = AdUnitId;

            if (string.IsNullOrEmpty(adUnitId))
            {
                LevelPlayLogger.LogWarning("Rewarded ad unit id is not set for this platform on the '"
                    + name + "' GameObject.");
                return null;
            }

            var configBuilder = new LevelPlayRewardedAd.Config.Builder();

            // A bid floor of 0 or less is ignored. For example, 1.25 is set on the builder, while
            // 0 leaves its default.
            if (m_BidFloor > 0)
            {
                configBuilder.SetBidFloor(m_BidFloor);
            }

            var ad = new LevelPlayRewardedAd(adUnitId, configBuilder.Build());
            // This subscription list must stay in step with UnsubscribeAdEvents, or a handler
            // would outlive DestroyAd.
            ad.OnAdLoaded += HandleAdLoaded;
            ad.OnAdLoadFailed += HandleAdLoadFailed;
            ad.OnAdDisplayed += HandleAdDisplayed;
            ad.OnAdDisplayFailed += HandleAdDisplayFailed;
            ad.OnAdRewarded += HandleAdRewarded;
            ad.OnAdClicked += HandleAdClicked;
            ad.OnAdClosed += HandleAdClosed;
            ad.OnAdInfoChanged += HandleAdInfoChanged;
            ad.OnAdImpressionDataReady += HandleAdImpressionDataReady;
            return ad;
        }

        void UnsubscribeAdEvents(LevelPlayRewardedAd ad)
        {
            ad.OnAdLoaded -= HandleAdLoaded;
            ad.OnAdLoadFailed -= HandleAdLoadFailed;
            ad.OnAdDisplayed -= HandleAdDisplayed;
            ad.OnAdDisplayFailed -= HandleAdDisplayFailed;
            ad.OnAdRewarded -= HandleAdRewarded;
            ad.OnAdClicked -= HandleAdClicked;
            ad.OnAdClosed -= HandleAdClosed;
            ad.OnAdInfoChanged -= HandleAdInfoChanged;
            ad.OnAdImpressionDataReady -= HandleAdImpressionDataReady;
        }

        void HandleAdLoaded(LevelPlayAdInfo info)
        {
            // Skips the invoke when the component has already been destroyed but the ad still
            // raises an event.
            if (this == null) { return; }
            m_OnAdLoaded.Invoke(info);
        }

        void HandleAdLoadFailed(LevelPlayAdError error)
        {
            if (this == null) { return; }
            m_OnAdLoadFailed.Invoke(error);
        }

        void HandleAdDisplayed(LevelPlayAdInfo info)
        {
            if (this == null) { return; }
            m_OnAdDisplayed.Invoke(info);
        }

        void HandleAdDisplayFailed(LevelPlayAdInfo info, LevelPlayAdError error)
        {
            if (this == null) { return; }
            m_OnAdDisplayFailed.Invoke(info, error);

            // The listeners run first. If a listener destroyed the ad, the LoadAd below creates a
            // fresh one rather than reloading.
            if (m_AutoReload)
            {
                LoadAd();
            }
        }

        void HandleAdRewarded(LevelPlayAdInfo info, LevelPlayReward reward)
        {
            // Passes the SDK's reward straight through. Any reward bookkeeping is up to the
            // listeners.
            if (this == null) { return; }
            m_OnAdRewarded.Invoke(info, reward);
        }

        void HandleAdClicked(LevelPlayAdInfo info)
        {
            if (this == null) { return; }
            m_OnAdClicked.Invoke(info);
        }

        void HandleAdClosed(LevelPlayAdInfo info)
        {
            if (this == null) { return; }
            m_OnAdClosed.Invoke(info);

            // When AutoReload is on, the closed ad's instance is loaded again, so a new one is on
            // the way before the next ShowAd.
            if (m_AutoReload)
            {
                LoadAd();
            }
        }

        void HandleAdInfoChanged(LevelPlayAdInfo info)
        {
            if (this == null) { return; }
            m_OnAdInfoChanged.Invoke(info);
        }

        void HandleAdImpressionDataReady(LevelPlayImpressionData impressionData)
        {
            // This is the only ad handler that defers its destroyed-check and invoke into a
            // RunOnMainThread lambda.
            LevelPlayComponentUtility.RunOnMainThread(() =>
            {
                if (this == null) { return; }
                m_OnAdImpressionDataReady.Invoke(impressionData);
            });
        }
    }
}
