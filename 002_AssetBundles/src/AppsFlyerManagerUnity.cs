/*
 * Starts the attribution SDK once the tracking-permission check allows it, and keeps this
 * component alive across scene loads. Awake marks the object persistent, and Start then launches a
 * coroutine that checks every frame until the SDK may start. After that, the SDK calls the
 * IAppsFlyerConversionData callbacks, which log their payloads. The public Log and Send helpers
 * can be called in any order, but events sent before startSDK runs are sent before the SDK has
 * been started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AppsFlyerSDK;

/// <summary>
/// Implementing IAppsFlyerConversionData supplies the four callbacks the SDK uses to report
/// conversion data and app-open attribution, along with their failures.
/// </summary>
public class AppsFlyerManagerUnity : MonoBehaviour, IAppsFlyerConversionData
{

	/// <summary>
	/// Each one-line Log helper passes a fixed tag and the caller's message to AppsFlyer.AFLog, and
	/// does nothing else.
	/// </summary>
	public void LogTutorialAdded(string message) { AppsFlyer.AFLog("newtutorialaddtorading", message); }

	public void LogOkStatus(string message) { AppsFlyer.AFLog("ok", message); }

    /// <summary>
    /// Polls until AppTrackingTransparency reports that IDFA-dependent SDKs may start, then starts
    /// the SDK once and ends. If permission never arrives, the loop keeps running and the SDK is
    /// never started.
    /// </summary>
    IEnumerator StartSdkWhenAllowed()
    {
        while (true)
        {
            if (AppTrackingTransparency.CanStartIDFADependantSDKs())
            {
                // Debug logging is switched off before startSDK is called, so the setting is
                // already in place when the SDK starts.
                AppsFlyer.setIsDebug(false);
                AppsFlyer.startSDK();
                // Ending here means startSDK is reached at most once per coroutine run.
                yield break;
            }
            // The check runs again after each rendered frame, with no limit on the number of
            // attempts.
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Receives conversion data as a single string, logs it under the callback's name, and converts
    /// it into a dictionary.
    /// </summary>
    public void onConversionDataSuccess(string conversionData)
    {
        AppsFlyer.AFLog("onConversionDataSuccess", conversionData);
        Dictionary<string, object> conversionDataDictionary = AppsFlyer.CallbackStringToDictionary(conversionData);
    }

    public void onAppOpenAttribution(string validateResult)
    {
        AppsFlyer.AFLog("onAppOpenAttribution", validateResult);
        // The converted result is held only in a local variable and is not passed on.
        Dictionary<string, object> deepLinkResult = AppsFlyer.CallbackStringToDictionary(validateResult);
    }

    public void onAppOpenAttributionFailure(string error)
    {
        // An attribution failure is only logged; nothing here retries it.
        AppsFlyer.AFLog("onAppOpenAttributionFailure", error);
    }

    /// <summary>
    /// The LogAndParse helpers log the data under a fixed tag, then run the same string through
    /// CallbackStringToDictionary.
    /// </summary>
    public void LogContinueAndParse(string data) { AppsFlyer.AFLog("continue", data);
        Dictionary<string, object> conversionDataDictionary = AppsFlyer.CallbackStringToDictionary(data); }

	public void LogPingStatus(string message) { AppsFlyer.AFLog("p", message); }

	/// <summary>
	/// All the Send helpers do the same thing. They turn every event value into a string with
	/// GameUtils.ConvertDictionaryToStrings, because sendEvent takes string values, and then send
	/// the event under the caller's name.
	/// </summary>
	public void SendTrackedEvent(string eventName, Dictionary<string, object> eventValues)
    {
		AppsFlyer.sendEvent(eventName, GameUtils.ConvertDictionaryToStrings(eventValues));
    }

	public void ForwardTrackedEvent(string eventName, Dictionary<string, object> eventValues)
    {
		AppsFlyer.sendEvent(eventName, GameUtils.ConvertDictionaryToStrings(eventValues));
    }

	public void LogEmptyAndParse(string data) { AppsFlyer.AFLog("", data);
        Dictionary<string, object> conversionDataDictionary = AppsFlyer.CallbackStringToDictionary(data); }

	public void LogSpaceAndParse(string data) { AppsFlyer.AFLog(" ", data);
        Dictionary<string, object> conversionDataDictionary = AppsFlyer.CallbackStringToDictionary(data); }

	public void LogAlignedMarkup(string message) { AppsFlyer.AFLog("\n\n<align=\"center\">", message); }

	public void SendGameEvent(string eventName, Dictionary<string, object> eventValues)
    {
		AppsFlyer.sendEvent(eventName, GameUtils.ConvertDictionaryToStrings(eventValues));
    }

	public void LogAnthologyAndParse(string data) { AppsFlyer.AFLog("anthology", data);
        Dictionary<string, object> conversionDataDictionary = AppsFlyer.CallbackStringToDictionary(data); }

	public void LogVolumeCompleteAndParse(string data) { AppsFlyer.AFLog("volcompletedesc", data);
        Dictionary<string, object> conversionDataDictionary = AppsFlyer.CallbackStringToDictionary(data); }

	public void LogLoungeProgress(string message) { AppsFlyer.AFLog("loungeplayfirstprogress", message); }

    // Conversion Data Callbacks
    public void onConversionDataFail(string error)
    {
        // Conversion-data failures are logged under the callback's name and are not retried.
        AppsFlyer.AFLog("onConversionDataFail", error);
    }

	public void LogBlankStatus(string message) { AppsFlyer.AFLog("", message); }

	public void LogBackendValidationFailure(string data) { AppsFlyer.AFLog("OnBackendValidateTransactionException", data);
        Dictionary<string, object> conversionDataDictionary = AppsFlyer.CallbackStringToDictionary(data);}

	public void LogPurchaseProductsFailure(string data) { AppsFlyer.AFLog("PurchaseManagerSteam.OnProductsFetchedFailed(): ", data);
        Dictionary<string, object> conversionDataDictionary = AppsFlyer.CallbackStringToDictionary(data); }

	public void SendPurchaseEvent(string eventName, Dictionary<string, object> eventValues)
    {
		AppsFlyer.sendEvent(eventName, GameUtils.ConvertDictionaryToStrings(eventValues));
    }

    void Start()
    {
        // Start runs after Awake, so the object is already persistent when the coroutine begins.
        StartCoroutine(StartSdkWhenAllowed());
    }

    public void SendEvent(string eventName, Dictionary<string, object> eventValues)
    {
        AppsFlyer.sendEvent(eventName, GameUtils.ConvertDictionaryToStrings(eventValues));
    }

	public void LogReadyStatus(string message) { AppsFlyer.AFLog("ok", message); }

	public void LogUnresolvableLink(string data) { AppsFlyer.AFLog(" not resolvable", data);
        Dictionary<string, object> conversionDataDictionary = AppsFlyer.CallbackStringToDictionary(data); }

    public void SendPlayerEvent(string eventName, Dictionary<string, object> eventValues)
    {
		AppsFlyer.sendEvent(eventName, GameUtils.ConvertDictionaryToStrings(eventValues));
    }

    void Awake()
    {
        // Keeping the object across scene loads keeps the polling coroutine and the SDK callbacks
        // alive. Without this, loading a new scene would destroy the component before the SDK
        // started.
        DontDestroyOnLoad(gameObject);
    }

	public void LogWStatus(string message) { AppsFlyer.AFLog("W", message); }

    public void LogBlankConversion(string data) { AppsFlyer.AFLog("", data);
        Dictionary<string, object> conversionDataDictionary = AppsFlyer.CallbackStringToDictionary(data); }

	public void LogXxxAndParse(string data) { AppsFlyer.AFLog("XXX", data);
        Dictionary<string, object> conversionDataDictionary = AppsFlyer.CallbackStringToDictionary(data); }

	public void LogBoldAndParse(string data) { AppsFlyer.AFLog("<b>", data);
        Dictionary<string, object> conversionDataDictionary = AppsFlyer.CallbackStringToDictionary(data); }

	public void LogZoomEnvironmentError(string message) { AppsFlyer.AFLog("Error. ZoomDst(), environment ", message); }

    public void SendSessionEvent(string eventName, Dictionary<string, object> eventValues)
    {
		AppsFlyer.sendEvent(eventName, GameUtils.ConvertDictionaryToStrings(eventValues));
    }

	public void LogEnvironmentLoaded(string message) { AppsFlyer.AFLog("envlhav", message); }

	public void LogCurrencyTitle(string message) { AppsFlyer.AFLog("specialcurrencytitle", message); }

	public void LogCarriageReturnAndParse(string data) { AppsFlyer.AFLog("\r", data);
        Dictionary<string, object> conversionDataDictionary = AppsFlyer.CallbackStringToDictionary(data); }

	public void LogFacebookLoginSuccess(string message) { AppsFlyer.AFLog("OnFacebookLoginSuccess", message); }

	public void LogBundleCardLoaded(string message) { AppsFlyer.AFLog("assetbundlecollectablecard", message); }

    public void SendSocialEvent(string eventName, Dictionary<string, object> eventValues)
    {
		AppsFlyer.sendEvent(eventName, GameUtils.ConvertDictionaryToStrings(eventValues));
    }

	public void LogSocialFriendEvents(string message) { AppsFlyer.AFLog("socialfriendevents", message); }

	public void LogPAndParse(string data) { AppsFlyer.AFLog("p", data);
        Dictionary<string, object> conversionDataDictionary = AppsFlyer.CallbackStringToDictionary(data); }

	public void LogPStatusAndParse(string data) { AppsFlyer.AFLog("p", data);
        Dictionary<string, object> conversionDataDictionary = AppsFlyer.CallbackStringToDictionary(data); }

	public void LogFsvStatus(string message) { AppsFlyer.AFLog("fsv", message); }

	public void LogOkAndParse(string data) { AppsFlyer.AFLog("ok", data);
        Dictionary<string, object> conversionDataDictionary = AppsFlyer.CallbackStringToDictionary(data); }
}
