/*
 * Wraps one LevelPlay rewarded ad unit in a MonoBehaviour that persists across scenes and is
 * reached through a static instance. Startup runs a coroutine that waits for App Tracking
 * Transparency to allow it. It then registers the init callbacks, applies GDPR consent and starts
 * the SDK. On success it creates the ad unit, subscribes its events and loads an ad. A show call
 * stores event names and resets the reward status. A reward callback marks success, and a close or
 * display failure runs one finishing coroutine that dispatches the success or failure event,
 * restores focus, reloads and clears the stored state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

// Unity assets generally do not use namespaces.

public class AdsManagerLP : MonoBehaviour
{
	// Variables
	private Unity.Services.LevelPlay.LevelPlayRewardedAd rewardedVideo;
	/// <summary>
	/// Set only in the init-success callback; every show and readiness check requires it.
	/// </summary>
	private bool sdkInitialized = false;
    /// <summary>
    /// Cached instance, filled lazily by GetSingleton and Instance and cleared in OnDestroy.
    /// </summary>
    private static AdsManagerLP psample;
    /// <summary>
    /// 0 means no reward has arrived for the current show; the rewarded callback sets 1, and the
    /// finishing coroutine reads it to pick which event to dispatch.
    /// </summary>
    private int onAdFinishStatus = 0;
    private string eventName = "";
    private string eventNameAdWatch = "";
    private string eventNameAdFail = "";
    public void Start()
    {
        // Startup proceeds only when PlatformChecks.IsNeverAllowed() returns true, the same
        // condition InitializeIfEnabled uses.
        if (PlatformChecks.IsNeverAllowed())
        {
            StartCoroutine(InitializeDelayed());
        }
    }

    public void InitializeIfEnabled()
    {
        if (PlatformChecks.IsNeverAllowed())
        {
            StartCoroutine(InitializeDelayed());
        }
    }

    void OnBackendPublicProfileHallOfFameMoreOk(Unity.Services.LevelPlay.LevelPlayConfiguration apm)
    {
        GameUtils.LogDebugIfEnabledFlag("AdsManagerLP: Received SdkInitializationCompletedEvent");
        // The flag is set before the ad unit exists, so show methods also check rewardedVideo for
        // null.
        sdkInitialized = true;
        ConfiguringAdsProvider();
    }

    void onAccountDeleteResult(Unity.Services.LevelPlay.LevelPlayInitError jnf)
    {
        GameUtils.LogDebugIfOn("AdsManagerLP: Received SdkInitializationFailedEvent");
    }

    private void ConfiguringAdsProvider()
    {
        GameUtils.LogDebugIfEnabledFlag("AdsManagerLP: EnableAds() called");
        // Handlers are attached before the first LoadAd in RefreshAdUnits, so load failures and
        // later events reach them.
        rewardedVideo = new Unity.Services.LevelPlay.LevelPlayRewardedAd(AdsConfig.RewardedAdUnitId);
        // Add Ad Events
        rewardedVideo.OnAdLoadFailed += RewardedVideoOnAdLoadFailedEvent;
        rewardedVideo.OnAdDisplayed += RewardedVideoOnAdDisplayedEvent;
        rewardedVideo.OnAdDisplayFailed += RewardedVideoOnAdDisplayedFailedEvent;
        rewardedVideo.OnAdRewarded += RewardedVideoOnAdRewardedEvent;
        rewardedVideo.OnAdClosed += RewardedVideoOnAdClosedEvent;
        rewardedVideo.OnAdImpressionDataReady += RewardedVideoOnAdImpressionDataReadyEvent;

        RefreshAdUnits();
    }

    IEnumerator InitializeDelayed()
    {
        // Polls at each frame end until tracking-dependent SDKs may start, so the SDK is never
        // initialized before that.
        while (!AppTrackingTransparency.CanStartIDFADependantSDKs())
        {
            yield return new WaitForEndOfFrame();
        }
        GameUtils.LogDebugIfEnabledFlag("AdsManagerLP: InitializeDelayed() called");
        // Callbacks are subscribed before Init so the completion result cannot be missed.
        Unity.Services.LevelPlay.LevelPlay.OnInitSuccess += OnBackendPublicProfileHallOfFameMoreOk;
        Unity.Services.LevelPlay.LevelPlay.OnInitFailed += onAccountDeleteResult;
        // Consent is applied before Init so the SDK starts with the current consent state.
        Unity.Services.LevelPlay.LevelPlayPrivacySettings.SetGDPRConsent(AdsConsentManager.IsConsentGiven());
        Unity.Services.LevelPlay.LevelPlay.Init(AdsConfig.AppKey);
    }

    /// <summary>
    /// SetGdprConsent, UpdateGdprConsent and ApplyConsent all make the same single call.
    /// </summary>
    public void SetGdprConsent(bool isConsent)
    {
        Unity.Services.LevelPlay.LevelPlayPrivacySettings.SetGDPRConsent(isConsent);
    }

    public void UpdateGdprConsent(bool isConsent)
    {
        Unity.Services.LevelPlay.LevelPlayPrivacySettings.SetGDPRConsent(isConsent);
    }

    public void ApplyConsent(bool isConsent)
    {
        Unity.Services.LevelPlay.LevelPlayPrivacySettings.SetGDPRConsent(isConsent);
    }

    public void ShowAdRewarded(string evName, string evNameAdWatch, string evNameAdFail)
    {
        if (sdkInitialized && rewardedVideo != null)
        {
            GameUtils.LogDebugIfEnabledFlag("AdsManagerLP: ShowAdRewarded() called");
            // Resetting here keeps a reward from an earlier show from counting for this one.
            this.onAdFinishStatus = 0;
            this.eventName = evName;
            this.eventNameAdWatch = evNameAdWatch;
            this.eventNameAdFail = evNameAdFail;
            // make sure audio is not paused
            if (!IsInAppOfferwallVisible())
            {
                AudioListener.pause = false;
            }
            // This path calls Deactivate, while ShowRewardedAdFromUi calls
            // QueueEnableRequestDeferred; both are followed by Restore in
            // DispatchEventsOnAdFinish.
            ApplicationFocusManager.Deactivate();
            rewardedVideo.ShowAd();
        }
    }

    public void ShowRewardedAdFromUi(string evName, string evNameAdWatch, string evNameAdFail)
    {
        if (sdkInitialized && rewardedVideo != null)
        {
            GameUtils.LogDebugIfActive("<align=\"center\"><alpha=#88>");
            this.onAdFinishStatus = 0;
            this.eventName = evName;
            this.eventNameAdWatch = evNameAdWatch;
            this.eventNameAdFail = evNameAdFail;
            // make sure audio is not paused
            if (!IsInAppOfferwallVisible())
            {
                AudioListener.pause = false;
            }
            ApplicationFocusManager.QueueEnableRequestDeferred();
            rewardedVideo.ShowAd();
        }
    }

    /// <summary>
    /// Has no body; IsReadyNonRewarded always returns false.
    /// </summary>
    public void ShowAdNonRewarded(string evName, string evNameAdWatch, string evNameAdFail)
    {
    }

    void RewardedVideoOnAdDisplayedEvent(Unity.Services.LevelPlay.LevelPlayAdInfo apm)
    {
        GameUtils.LogDebugIfEnabledFlag("AdsManagerLP: Received RewardedVideoOnAdDisplayedEvent");
        // While true, OnApplicationFocus leaves the paused audio alone.
        isAdShowing = true;
        // mute audio
        AudioListener.pause = true;

    }

    void RewardedVideoOnAdDisplayedFailedEvent(Unity.Services.LevelPlay.LevelPlayAdInfo apm, Unity.Services.LevelPlay.LevelPlayAdError jnf)
    {
        GameUtils.LogDebugIfOn("AdsManagerLP: Received RewardedVideoOnAdDisplayedFailedEvent");
        // A failed display takes the same finishing path as a close; with no reward recorded, the
        // failure event is dispatched.
        StartCoroutine(DispatchEventsOnAdFinish(apm));
    }
    void RewardedVideoOnAdRewardedEvent(Unity.Services.LevelPlay.LevelPlayAdInfo apm, Unity.Services.LevelPlay.LevelPlayReward apo)
    {
        GameUtils.LogDebugIfEnabledFlag("AdsManagerLP: Received RewardedVideoOnAdRewardedEvent");
        // Only records success; dispatch waits for the close callback, so reward followed by close
        // yields one success event.
        onAdFinishStatus = 1;
    }

    void RewardedVideoOnAdLoadFailedEvent(Unity.Services.LevelPlay.LevelPlayAdError jnf)
    {
        GameUtils.LogDebugIfOn("AdsManagerLP: Received RewardedVideoOnAdLoadFailedEvent");
    }

    void RewardedVideoOnAdClosedEvent(Unity.Services.LevelPlay.LevelPlayAdInfo apm)
    {
        GameUtils.LogDebugIfEnabledFlag("AdsManagerLP: Received RewardedVideoOnAdClosedEvent");
        StartCoroutine(DispatchEventsOnAdFinish(apm));
    }

    /// <summary>
    /// Example: rewarded then closed gives status 1 and the success branch; closed early gives
    /// status 0 and eventNameAdFail.
    /// </summary>
    IEnumerator DispatchEventsOnAdFinish(Unity.Services.LevelPlay.LevelPlayAdInfo adInfo = null)
    {
        isAdShowing = false;
        // reset audio
        AudioListener.pause = false;
        // Dispatch is deferred by three frame ends after audio resumes and isAdShowing is cleared.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        if (onAdFinishStatus == 1)
        {
            GameUtils.LogDebugIfEnabledFlag("AdsManagerLP: DispatchEventsOnAdFinish(): onAdsProviderAdSuccess");

            // Send Events
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // The network name is lowercased and substring-matched, so "UnityAds" becomes
            // "unityads" and sends ad_watch_unity. Other networks send no attribution event, but
            // eventName is still dispatched.
            if (adInfo.AdNetwork.ToLowerInvariant().Contains("unity"))
            {
                AppsFlyerManagerBridge.Instance.SendEvent("ad_watch_unity", parameters);
            }
            else if (adInfo.AdNetwork.ToLowerInvariant().Contains("ironsource"))
            {
                AppsFlyerManagerBridge.Instance.SendEvent("ad_watch_ironsource", parameters);
            }
            EventDispatcher.Instance.Dispatch(eventName, 0f);
        }
        else
        {
            GameUtils.LogDebugIfEnabledFlag("AdsManagerLP: DispatchEventsOnAdFinish(): onAdsProviderAdFailed");
            EventDispatcher.Instance.Dispatch(eventNameAdFail, 0f);
        }

        // unlock
        ApplicationFocusManager.Restore();

        // reload ad
        RefreshAdUnits();

        // clear
        this.eventName = "";
        // State is cleared only after dispatch, because the dispatch above reads these fields.
        this.eventNameAdWatch = "";
        this.eventNameAdFail = "";
        this.onAdFinishStatus = 0;
    }

    bool isAdShowing = false;

    /// <summary>
    /// Loads only when no ad is ready; before the ad unit is created this does nothing.
    /// </summary>
    public void RefreshAdUnits()
    {
        if (rewardedVideo != null)
        {
            if (!rewardedVideo.IsAdReady())
            {
                GameUtils.LogDebugIfEnabledFlag("AdsManagerLP: RefreshAdUnits() called");
                rewardedVideo.LoadAd();
            }
        }
    }

    /// <summary>
    /// Same guard and load as RefreshAdUnits.
    /// </summary>
    public void TryLoadAd()
    {
        if (rewardedVideo != null && !rewardedVideo.IsAdReady())
        {
            GameUtils.LogDebugIfEnabledFlag("</i>");
            rewardedVideo.LoadAd();
        }
    }

    void RewardedVideoOnAdImpressionDataReadyEvent(Unity.Services.LevelPlay.LevelPlayImpressionData apn)
    {
        GameUtils.LogDebugIfEnabledFlag("AdsManagerLP: Received RewardedVideoOnAdImpressionDataReadyEvent");
        // Impression data is passed on for revenue logging.
        AdRevenueLogger.LogLevelPlayImpression(apn);
    }

    public bool IsSdkInitialized()
    {
        return sdkInitialized;
    }

    /// <summary>
    /// Returns the same flag as IsSdkInitialized; neither checks whether an ad is loaded.
    /// </summary>
    public bool IsSdkReady()
    {
        return sdkInitialized;
    }

    public bool IsReadyRewarded()
    {
        // All three must hold: the SDK is initialized, the unit exists and an ad is loaded.
        return sdkInitialized && rewardedVideo != null && rewardedVideo.IsAdReady();
    }
    public bool IsReadyNonRewarded()
    {
        return false;
    }

    public bool IsAdShowing()
    {
        return isAdShowing;
    }

    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus == true)
        {
            // When focus returns, audio is unpaused only if no ad is showing and no offerwall
            // content is visible.
            if (!isAdShowing && AudioListener.pause == true && !IsInAppOfferwallVisible())
            {
                GameUtils.LogDebugIfEnabledFlag("AdsManagerLP: OnApplicationFocus() restoring paused audio");
                AudioListener.pause = false;
            }
        }
    }

    private bool IsInAppOfferwallVisible()
    {
        // Exists is checked first so that no offerwall manager counts as not visible.
        if (!OfferwallManagerTJ.Exists())
        {
            return false;
        }

        return OfferwallManagerTJ.Instance.IsContentShowing();
    }

    public static AdsManagerLP GetSingleton()
    {
        // Unity's object-to-bool conversion treats a destroyed instance as missing, so a destroyed
        // cache triggers a new search.
        if (!psample)
        {
            psample = FindObjectOfType(typeof(AdsManagerLP)) as AdsManagerLP;

            if (!psample)
            {
                GameUtils.LogDebugLineIfEnabled("{time}");
            }
        }

        return psample;
    }

    // Static instance to allow it to be easily referenced
    public static AdsManagerLP Instance
    {
        get
        {
            if (!psample)
            {
                // Scene search; if nothing is found, the getter logs and returns null.
                psample = FindObjectOfType(typeof(AdsManagerLP)) as AdsManagerLP;

                if (!psample)
                {
                    GameUtils.LogDebugIfOn("AdsManagerLP: There needs to be one active AdsManagerLP script on a GameObject in your scene.");
                }
            }

            return psample;
        }
    }

    // Initialize the game
    void Awake()
    {
        // Keeps this object, its ad unit and its subscriptions alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    // Destroy ad
    void OnDestroy()
    {
        // Only the cached instance destroys the ad and clears the cache, so destroying a duplicate
        // leaves the singleton intact.
        if (psample == this)
        {
            if (rewardedVideo != null)
            {
                rewardedVideo.DestroyAd();
            }
            psample = null;
        }
    }
}
