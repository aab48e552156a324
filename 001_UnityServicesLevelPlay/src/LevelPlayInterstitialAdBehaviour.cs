/*
 * Wraps one LevelPlayInterstitialAd in a component and forwards its events. The Inspector fields
 * (an ad unit id for each platform, placement, bid floor, load and reload flags) are turned into
 * the ad the first time LoadAd runs, and every SDK ad event is passed on to a matching UnityEvent.
 * Loading on start waits for LevelPlay.OnInitSuccess, or runs at once if the SDK is already
 * initialized, and it happens at most once per component. When AutoReload is on, the same ad
 * instance is loaded again after a close or a display failure. m_Ad is the shared state: it is
 * null until creation succeeds and null again after DestroyAd.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Unity.Services.LevelPlay
{
    /// <summary>
    /// Loads, shows, and auto-reloads an interstitial ad configured in the Inspector.
    /// </summary>
    [AddComponentMenu("Monetization/Interstitial Ad (LevelPlay)")]
    [HelpURL("https://docs.unity.com/grow/levelplay/sdk/unity/")]
    public class LevelPlayInterstitialAdBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Read only in CreateAd, through AdUnitId, which picks one of the two ids for the running
        /// platform. Changing an id after the ad exists has no effect until DestroyAd and another
        /// LoadAd.
        /// </summary>
        [SerializeField] string m_AndroidAdUnitId;
        [SerializeField] string m_IOSAdUnitId;
        /// <summary>
        /// Placement turns an empty value into null before it reaches ShowAd or IsPlacementCapped.
        /// </summary>
        [SerializeField] string m_PlacementName;
        /// <summary>
        /// Like the ad unit ids, this is read only when CreateAd builds the ad, and only if it is
        /// greater than zero.
        /// </summary>
        [SerializeField] double m_BidFloor;
        [SerializeField] bool m_LoadOnStart = true;
        [SerializeField] bool m_AutoReload = true;

        /// <summary>
        /// These events are invoked by the private Handle methods, never by the SDK directly, so
        /// listeners are reached only while this component is alive.
        /// </summary>
        [SerializeField] UnityEvent<LevelPlayAdInfo> m_OnAdLoaded = new UnityEvent<LevelPlayAdInfo>();
        [SerializeField] UnityEvent<LevelPlayAdError> m_OnAdLoadFailed = new UnityEvent<LevelPlayAdError>();
        [SerializeField] UnityEvent<LevelPlayAdInfo> m_OnAdDisplayed = new UnityEvent<LevelPlayAdInfo>();
        [SerializeField] UnityEvent<LevelPlayAdInfo, LevelPlayAdError> m_OnAdDisplayFailed = new UnityEvent<LevelPlayAdInfo, LevelPlayAdError>();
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
        /// The underlying interstitial ad instance once LoadAd has been called.
        /// </summary>
        public LevelPlayInterstitialAd Ad => m_Ad;

        /// <summary>
        /// The ready, show and id methods all check this for null. Before loading they therefore
        /// return false or null, or log a warning, instead of throwing.
        /// </summary>
        LevelPlayInterstitialAd m_Ad;
        /// <summary>
        /// Set when the auto-load actually runs and never cleared. Start can therefore trigger
        /// LoadAd at most once, even if both the event and the direct call arrive, and a later
        /// DestroyAd does not re-arm it.
        /// </summary>
        bool m_AutoLoadStarted;

        void Start()
        {
            // The handler subscribes before IsInitialized is checked, so an initialization that
            // completes between the two steps is still caught.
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
            // Removes the auto-load subscription in case the SDK never initialized while this
            // component lived. DestroyAd then detaches and releases the ad.
            LevelPlay.OnInitSuccess -= HandleSdkInitializedForAutoLoad;
            DestroyAd();
        }

        /// <summary>
        /// Creates the ad from the Inspector configuration and starts loading.
        /// </summary>
        public void LoadAd()
        {
            // The ad is created lazily and then reused, so auto-reloads load again on the same
            // instance. If CreateAd returns null because no ad unit id is set, m_Ad stays null and
            // the ?. skips loading. Each later call then retries creation and logs the warning
            // again.
            if (m_Ad == null)
            {
                m_Ad = CreateAd();
            }

            m_Ad?.LoadAd();
        }

        /// <summary>
        /// Both "" and null become null here, which is what the ad calls receive for the default
        /// placement.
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
            // Logs a warning instead of calling the ad when nothing is loaded. An explicit
            // placementName is passed on as given, without the empty-to-null step that Placement
            // applies.
            if (m_Ad == null || !m_Ad.IsAdReady())
            {
                LevelPlayLogger.LogWarning("Interstitial ad on the '" + name + "' GameObject is not ready to show. "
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
            // This is a static call on LevelPlayInterstitialAd, so it answers even before LoadAd
            // has created an ad.
            return LevelPlayInterstitialAd.IsPlacementCapped(Placement);
        }

        /// <summary>
        /// Whether the specified placement has reached its capping limit.
        /// </summary>
        /// <param name="placementName">The placement name</param>
        /// <returns>True when the placement is capped</returns>
        public bool IsPlacementCapped(string placementName)
        {
            return LevelPlayInterstitialAd.IsPlacementCapped(placementName);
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

            // Handlers are removed before the ad is destroyed, so none of its events reach this
            // component afterwards. Clearing m_Ad makes the next LoadAd build a fresh ad from the
            // current Inspector values.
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
            // Unsubscribes itself first, so the event triggers this at most once. The direct call
            // from Start also removes the subscription.
            LevelPlay.OnInitSuccess -= HandleSdkInitializedForAutoLoad;
            // The destroyed-check and the m_AutoLoadStarted guard are evaluated inside this lambda
            // when it runs. this == null uses Unity's overloaded equality, which is true once the
            // component has been destroyed.
            LevelPlayComponentUtility.RunOnMainThread(() =>
            {
                if (this == null || m_AutoLoadStarted)
                {
                    return;
                }

                m_AutoLoadStarted = true;
                LoadAd();
            });
        }

        LevelPlayInterstitialAd CreateAd()
        {
            string adUnitId = AdUnitId;

            if (string.IsNullOrEmpty(adUnitId))
            {
                LevelPlayLogger.LogWarning("Interstitial ad unit id is not set for this platform on the '"
                    + name + "' GameObject.");
                return null;
            }

            var configBuilder = new LevelPlayInterstitialAd.Config.Builder();

            // A floor of 0 or below is left out of the config. For example, 0.5 is set, while 0 or
            // -1 leaves the builder's default.
            if (m_BidFloor > 0)
            {
                configBuilder.SetBidFloor(m_BidFloor);
            }

            var ad = new LevelPlayInterstitialAd(adUnitId, configBuilder.Build());
            // Every handler added here must also be removed in UnsubscribeAdEvents. One that is
            // left out would keep the ad calling into this component after DestroyAd.
            ad.OnAdLoaded += HandleAdLoaded;
            ad.OnAdLoadFailed += HandleAdLoadFailed;
            ad.OnAdDisplayed += HandleAdDisplayed;
            ad.OnAdDisplayFailed += HandleAdDisplayFailed;
            ad.OnAdClicked += HandleAdClicked;
            ad.OnAdClosed += HandleAdClosed;
            ad.OnAdInfoChanged += HandleAdInfoChanged;
            ad.OnAdImpressionDataReady += HandleAdImpressionDataReady;
            return ad;
        }

        void UnsubscribeAdEvents(LevelPlayInterstitialAd ad)
        {
            ad.OnAdLoaded -= HandleAdLoaded;
            ad.OnAdLoadFailed -= HandleAdLoadFailed;
            ad.OnAdDisplayed -= HandleAdDisplayed;
            ad.OnAdDisplayFailed -= HandleAdDisplayFailed;
            ad.OnAdClicked -= HandleAdClicked;
            ad.OnAdClosed -= HandleAdClosed;
            ad.OnAdInfoChanged -= HandleAdInfoChanged;
            ad.OnAdImpressionDataReady -= HandleAdImpressionDataReady;
        }

        void HandleAdLoaded(LevelPlayAdInfo info)
        {
            // Drops the event once the component has been destroyed, instead of invoking listeners
            // on a dead object.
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

            // Listeners run before the reload. If one of them called DestroyAd, LoadAd builds a
            // new ad instead of reloading the old one.
            if (m_AutoReload)
            {
                LoadAd();
            }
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

            // Reloads the closed ad's instance, so one ad is kept loading for the next ShowAd.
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
            // Unlike the other handlers, this one defers both the destroyed-check and the invoke
            // into the RunOnMainThread lambda.
            LevelPlayComponentUtility.RunOnMainThread(() =>
            {
                if (this == null) { return; }
                m_OnAdImpressionDataReady.Invoke(impressionData);
            });
        }
    }
}
