/*
 * Keeps one analytics component alive across scene loads, turns on Firebase collection once in
 * Start, and logs events named from three strings. Instance finds the component lazily and
 * OnDestroy clears it. LogEvent checks PlayerPrefs one-time flags, logs to Firebase once
 * initialized, can forward to AppsFlyer, then stores the flag, catching every exception so callers
 * never see one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FirebaseAnalyticsManager : MonoBehaviour
{
    /// <summary>
    /// Set only by Initialize; until then LogEvent skips Firebase but still forwards to AppsFlyer
    /// and still stores one-time flags.
    /// </summary>
    private bool isInitialized;
    private static FirebaseAnalyticsManager instance;

    public bool IsInitialized()
    {
        return isInitialized;
    }

    /// <summary>
    /// onceForLabel wins over onceForAction. Flag keys join the strings with no separator, e.g.
    /// "Shop", "Buy", "Gem" gives "ShopBuyGem".
    /// </summary>
    public void LogEvent(bool sendToAppsFlyer, string category, string action, string label, bool onceForLabel = false, bool onceForAction = false)
    {
        try
        {
            try
            {
                // If logging is gated/one-time, check if this event has already been recorded.
                if (onceForLabel)
                {
                    if (PlayerPrefs.HasKey(category + action + label))
                        return;
                }
                else if (onceForAction && PlayerPrefs.HasKey(category + action))
                {
                    return;
                }

                // Log as a Firebase Analytics event named "<A>_<B>_<C>" if initialized.
                if (isInitialized)
                    Firebase.Analytics.FirebaseAnalytics.LogEvent(category + "_" + action + "_" + label);

                // AppsFlyer errors are caught here so the one-time flag below is still stored.
                try
                {
                    if (sendToAppsFlyer)
                    {
                        Dictionary<string, object> eventValues = new Dictionary<string, object>();
                        AppsFlyerManagerBridge.Instance.SendEvent(category + "_" + action + "_" + label, eventValues);
                    }
                }
                catch (Exception ex)
                {
                    GameUtils.LogException3(ex);
                }

                if (onceForLabel)
                {
                    // Only the key's presence is checked, so the value "1" is never read.
                    PlayerPrefs.SetString(category + action + label, "1");
                    PlayerPrefs.Save();
                }
                else if (onceForAction)
                {
                    PlayerPrefs.SetString(category + action, "1");
                    PlayerPrefs.Save();
                }
            }
            catch (Exception ex)
            {
                GameUtils.LogException3(ex);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("FirebaseAnalyticsManager.LogEventInternal() exception:" + ex.ToString());
        }
    }

    private void OnDestroy()
    {
        // Only the registered instance clears the static field, so destroying some other copy
        // leaves it in place.
        if ((UnityEngine.Object)instance == (UnityEngine.Object)this)
            instance = null;
    }

    private void Start()
    {
        try
        {
            Initialize();
        }
        catch (Exception ex)
        {
            Debug.LogError("FirebaseAnalyticsManager.Start() exception:" + ex.ToString());
        }
    }

    public static FirebaseAnalyticsManager Instance
    {
        get
        {
            // Unity's overloaded == treats a destroyed object as null, which starts a new search.
            if ((UnityEngine.Object)instance == (UnityEngine.Object)null)
            {
                instance = UnityEngine.Object.FindObjectOfType(typeof(FirebaseAnalyticsManager)) as FirebaseAnalyticsManager;
                if ((UnityEngine.Object)instance == (UnityEngine.Object)null)
                    GameUtils.LogDebugIfOn("There needs to be one active FirebaseAnalyticsManager script on a GameObject in your scene.");
            }
            // May be null when no component exists, so callers must check.
            return instance;
        }
    }

    private void Initialize()
    {
        try
        {
            if (isInitialized)
                return;
            Firebase.Analytics.FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
            // Set only after the Firebase call returns, so a throw leaves it false.
            isInitialized = true;
        }
        catch (Exception ex)
        {
            Debug.LogError("FirebaseAnalyticsManager.Initialize() exception:" + ex.ToString());
        }
    }

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void LogScreen(string screenName)
    {
        if (isInitialized)
        {
        }
    }

    // Other names the callers use for Instance, LogEvent and LogScreen.
    public static FirebaseAnalyticsManager GetInstance() { return Instance; }
    public static FirebaseAnalyticsManager GetManager() { return Instance; }
    public static FirebaseAnalyticsManager FindInstance() { return Instance; }
    public static FirebaseAnalyticsManager LocateInstance() { return Instance; }
    public static FirebaseAnalyticsManager LookupInstance() { return Instance; }
    public static FirebaseAnalyticsManager ResolveInstance() { return Instance; }
    public static FirebaseAnalyticsManager RetrieveInstance() { return Instance; }
    public static FirebaseAnalyticsManager FetchInstance() { return Instance; }
    public static FirebaseAnalyticsManager AcquireInstance() { return Instance; }

    public void LogEventExt(bool sendToAppsFlyer, string category, string action, string label, bool onceForLabel = false, bool onceForAction = false) { LogEvent(sendToAppsFlyer, category, action, label, onceForLabel, onceForAction); }
    public void LogPromoEvent(bool sendToAppsFlyer, string category, string action, string label, bool onceForLabel = false, bool onceForAction = false) { LogEvent(sendToAppsFlyer, category, action, label, onceForLabel, onceForAction); }
    public void LogParallelEvent(bool sendToAppsFlyer, string category, string action, string label, bool onceForLabel = false, bool onceForAction = false) { LogEvent(sendToAppsFlyer, category, action, label, onceForLabel, onceForAction); }
    public void LogLayerEvent(bool sendToAppsFlyer, string category, string action, string label, bool onceForLabel = false, bool onceForAction = false) { LogEvent(sendToAppsFlyer, category, action, label, onceForLabel, onceForAction); }
    public void LogSettingsEvent(bool sendToAppsFlyer, string category, string action, string label, bool onceForLabel = false, bool onceForAction = false) { LogEvent(sendToAppsFlyer, category, action, label, onceForLabel, onceForAction); }
    public void LogFlagEvent(bool sendToAppsFlyer, string category, string action, string label, bool onceForLabel = false, bool onceForAction = false) { LogEvent(sendToAppsFlyer, category, action, label, onceForLabel, onceForAction); }
    public void LogSceneEvent(bool sendToAppsFlyer, string category, string action, string label, bool onceForLabel = false, bool onceForAction = false) { LogEvent(sendToAppsFlyer, category, action, label, onceForLabel, onceForAction); }

    public void SetScreenName(string screenName) { LogScreen(screenName); }
    public void SetUserName(string screenName) { LogScreen(screenName); }
    public void SetSessionId(string screenName) { LogScreen(screenName); }
}
