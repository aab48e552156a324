/*
 * Builds backend requests for the game client and sends them through the shared App42Manager
 * queue. Each entry point first calls SyncLocalState. It then builds a readable JSONObject of
 * parameters and adds an RSA-encrypted, Base64-encoded block of more fields. Several named
 * custom-code calls are chained, and only the last run call receives the success and exception
 * event names. The two coroutines share a per-session cache keyed by a text label. With caching
 * on, a label that is already registered ends the coroutine at once. Without caching, they poll a
 * pending cached response each frame and skip the network call only when it succeeded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using DG.Tweening;
using UnityEngine;
using SimpleJSON;
using Random = UnityEngine.Random;

public partial class BackendOperationsManager : MonoBehaviour
{
    /// <summary>
    /// Reports asset-bundle state to the backend. A non-null wrongNamedFilesObj marks the profile
    /// as having duplicates, and the chain and anthology counts are then left out; otherwise those
    /// counts are added unless onlyAsset is set. With sendSync the request is only passed to
    /// QueueCustomCode, with no event names attached. Otherwise it is run, either after two
    /// parameterless queued calls or on its own, depending on the two record stores.
    /// </summary>
    public void SendAssetBundleReport(bool onlyAsset, JSONObject wrongNamedFilesObj, JSONObject networkAssetbundles, string OnContinueToSendSimpleMessage, string OnExceptionEvenOnn, bool sendSync = false)
    {
        // Runs before any account field is read, so the account is saved and the score baselines
        // are updated before the report is built.
        SyncLocalState();
        // The flag passed here is true exactly when a mismatched-files object was given, the same
        // test the branch below makes.
        PublicProfileThemeQuota.CapturePendingChanges((wrongNamedFilesObj != null));
        JSONObject parameters = new JSONObject();
        if (wrongNamedFilesObj != null)
        {
            parameters.Add("Item animation bundle loaded but its asset is missing or mis-named:", wrongNamedFilesObj);
            if (Account.Instance2.Profile != null)
            {
                Account.Instance2.Profile.HasDuplicates = true;
            }
        }
        else
        {
            GameUtils.LogDebugIfEnabledFlag("aindas1");
            if (!onlyAsset)
            {
                parameters.Add("spark", Account.Instance2.CalculateMaxChain());
                parameters.Add("assetbundlecustomeffects", Account.Instance2.GetFullyAvailableAnthologies().Count);
            }
        }

        //send this without encryption
        if (networkAssetbundles != null)
        {
            parameters.Add("ok", networkAssetbundles);
        }
        //send this with encryption
        JSONObject parameters2 = new JSONObject();
        // parameters2 holds the fields that get encrypted; its first key depends on onlyAsset, and
        // both choices carry the value 1.
        if (onlyAsset)
        {
            parameters2.Add("</i>", 1);
        } else
        {
            parameters2.Add("OnContinueToSendSimpleMessage", 1);
        }
        parameters2.Add("importanttitle", Account.Instance2.ShareText);
        parameters2.Add("", Account.Instance2.CountryCode);
        parameters2.Add("importanttitle", Account.Instance2.DeviceId);
        // This flag is 0 when LobbyStoryData.CachedCutscenes is set and 1 when it is null.
        if (LobbyStoryData.CachedCutscenes != null)
        {
            parameters2.Add("$", 0);
        }
        else
        {
            parameters2.Add("p", 1);
        }
        // The key comes from QuaternaryConfigValue; a failure to load it is only logged, and
        // execution still goes on to the encrypt step.
        RSACryptoServiceProvider rsacryptoServiceProvider = new RSACryptoServiceProvider();
        try
        {
            rsacryptoServiceProvider.FromXmlString(QuaternaryConfigValue);
        }
        catch (Exception ex)
        {
            GameUtils.LogDebugMessageIfEnabled(" " + ex.ToString());
        }
        if (rsacryptoServiceProvider != null)
        {
            try
            {
                // The false argument selects PKCS#1 v1.5 padding, which limits the ASCII JSON text
                // to the key size in bytes minus 11; a longer payload throws and is handled by the
                // catch below.
                byte[] bytes = rsacryptoServiceProvider.Encrypt(Encoding.ASCII.GetBytes(parameters2.ToString()), false);
                rsacryptoServiceProvider.Dispose();
                parameters.Add("", Convert.ToBase64String(bytes));
            }
            catch (Exception ex2)
            {
                // Any encryption failure replaces the whole parameter object with an empty one, so
                // the request below is still sent but carries none of the fields built above.
                parameters = new JSONObject();
                GameUtils.LogException3(ex2);
                rsacryptoServiceProvider.Dispose();
            }
        }

        // Both fields are overwritten only after being copied into parameters2, so the next report
        // reads these replacement values instead.
        Account.Instance2.ShareText = "Asset bundle assets destroyed:";
        Account.Instance2.CountryCode = "no";

        // QueueAchievementsSync runs only when ReferrerUrl has two or more characters; an empty or
        // one-character value skips it.
        if (Account.Instance2.ReferrerUrl.Length > 1)
        {
            QueueAchievementsSync();
        }
        if (sendSync)
        {
	var text = BackendRequestKind.k.ToString();
            App42Manager.Instance.QueueCustomCode(text, parameters);
        }
        else if (!(JsonRecordTable.GetSingletonInstance().HasRecordList() && RecordStore.GetSharedInstance().HasRecords()))
        {
            App42Manager.Instance.QueueCustomCodeSkippingFirst(BackendRequestKind.h.ToString(), null).QueueCustomCode(BackendRequestKind.a.ToString(), null).RunEnvironmentCustomCode(BackendRequestKind.l.ToString(), parameters, 0, AppConfig.ReviewPromptCount, null, OnContinueToSendSimpleMessage, OnExceptionEvenOnn, true, " could not be loaded");
        }
        else
        {
            // Both stores already hold records, so the report runs alone with no queued
            // predecessors.
            var text = BackendRequestKind.e.ToString();
            string onSuccessEvent = "UpdateAutoReadOnOffState";
            App42Manager.Instance.RunCustomCode(text, parameters, 0, AppConfig.ReviewPromptCount, null, OnContinueToSendSimpleMessage, OnExceptionEvenOnn, false, onSuccessEvent);
        }
    }

    private string BackendUrl
    {
        get
        {
            return StringTable.WarningMessage;
        }
    }

    /// <summary>
    /// Saves the account, then passes each score's Value() to the matching baseline's
    /// SetValue. Every request builder here calls it before reading account data, so changing it
    /// affects every payload.
    /// </summary>
    private void SyncLocalState()
    {
        Account.Instance2.SaveAll();
        Account.Instance2.CurrentScoreBaseline.SetValue(Account.Instance2.CurrentScore.Value());
        Account.Instance2.BestScoreBaseline.SetValue(Account.Instance2.BestScore.Value());
    }

    private string ApiVersion()
    {
        return StringTable.ThousandsSeparator;
    }

    /// <summary>
    /// Delegates to the shared App42Manager instance, so the code is whatever that manager last
    /// recorded, whichever caller started the operation.
    /// </summary>
    public OperationResultCode GetLastOperationCode()
    {
        return App42Manager.Instance.GetApp42OperationCode();
    }

    /// <summary>
    /// The coroutine runs on this MonoBehaviour, so Unity stops it if this component's GameObject
    /// is disabled or destroyed before the request is sent.
    /// </summary>
    public void RequestStartPlayChapter(string OnContinueToSendSimpleMessage, string OnExceptionEvenOnn, int storyIndex, int chapterIndex, int anthologyIndex, bool cacheRequest)
    {
        StartCoroutine(RequestStartPlayChapterCoroutine(OnContinueToSendSimpleMessage, OnExceptionEvenOnn, storyIndex, chapterIndex, anthologyIndex, cacheRequest));
    }

    /// <summary>
    /// The cache label joins the request kind with story and chapter: story 2, chapter 5 gives
    /// getStartedChapters_2_5. Each chapter therefore has its own once-per-session entry.
    /// </summary>
    IEnumerator RequestStartPlayChapterCoroutine(string _onSuccessEvent, string _onExceptionEvent, int _storyIndex, int _chapterIndex, int _anthologyIndex, bool _cacheRequest)
    {
        // Reset at the start of every call, including calls that end early below.
        SceneLobbyManager2.startChapterManInTheMiddleAttack = 0;

        //execute only once per session
        string cachedLabel = BackendRequestKind.getStartedChapters.ToString() + "_" + _storyIndex + "_" + _chapterIndex;
        if (_cacheRequest)
        {
            // A registered label means this chapter was already requested this session, so nothing
            // is sent. Otherwise the label is registered before the first yield. StartCoroutine
            // runs synchronously up to that point, so a second call made right after also stops
            // here.
            if (RequestIsCached(cachedLabel))
            {
                //done in this session
                yield break;
            }
            else
            {
                RegisterCachedRequest(cachedLabel);
            }
        }
        else //normal execution, reset status
        {
            // Without caching, a pending cached request for the same label is awaited. The loop
            // checks once per frame until ExecuteCachedRequestResponse reports an outcome other
            // than none, or until the label leaves the cache.
            if (RequestIsCached(cachedLabel))
            {
                OperationOutcome cachedStatus = OperationOutcome.none;
                while (RequestIsCached(cachedLabel))
                {
                    cachedStatus = ExecuteCachedRequestResponse(cachedLabel, isThisAnSuccess: true);
                    if (cachedStatus != OperationOutcome.none) //response has arrived
                    {
                        break;
                    }
                    else
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }

                // Only a successful cached outcome skips the new request; a failure, or a label
                // that left the cache while still none, falls through and sends again.
                if (cachedStatus == OperationOutcome.success)
                {
                    //skip request, go ahead
                    yield break;
                }
            }
        }

        yield return new WaitForEndOfFrame();
        SyncLocalState();

        //backend will store the consumed rewards in the current chapter
        JSONObject paramsPlay = new JSONObject(); ;
        paramsPlay.Add("cst", Account.Instance2.GetCompletedStories());
        paramsPlay.Add("clst", Account.Instance2.GetCleanStories(_anthologyIndex));

        JSONObject playingChapterJsonObject = new JSONObject();
        playingChapterJsonObject.Add("sind", _storyIndex.ToString());
        playingChapterJsonObject.Add("cind", _chapterIndex.ToString());
        playingChapterJsonObject.Add("uid", Account.Instance2.DeviceId);
        // Story index, chapter index and device id are encrypted with the key from
        // CryptoKeyTertiary, while the completed and clean story lists stay readable.
        RSACryptoServiceProvider rsacryptoServiceProvider = new RSACryptoServiceProvider();
        try
        {
            rsacryptoServiceProvider.FromXmlString(CryptoKeyTertiary);
        }
        catch (Exception ex)
        {
            GameUtils.LogDebugIfOn("BackendOperationsManager.RequestStartPlayChapter, exception while initializing RSACryptoServiceProvider:" + ex.ToString());
        }

        if (rsacryptoServiceProvider != null)
        {
            try
            {
                byte[] bytes = rsacryptoServiceProvider.Encrypt(Encoding.ASCII.GetBytes(playingChapterJsonObject.ToString()), false);
                rsacryptoServiceProvider.Dispose();
                paramsPlay.Add("spld", Convert.ToBase64String(bytes));
            }
            catch (Exception ex2)
            {
                // On failure paramsPlay is emptied, so the story lists are dropped as well, and
                // startPlayChapter is still queued with an empty object.
                paramsPlay = new JSONObject();
                GameUtils.LogException3(ex2);
                rsacryptoServiceProvider.Dispose();
            }
        }

        ForceRefreshExpiredSubscriptions();

        var text = BackendRequestKind.basicSync.ToString();
        var text2 = BackendRequestKind.startPlayChapter.ToString();
        var text3 = BackendRequestKind.getStartedChapters.ToString();
        // Three calls go out in order: basicSync, then startPlayChapter with paramsPlay, then
        // getStartedChapters. Only the last one receives the event names, the cache flag and the
        // label that the cache checks above depend on.
        App42Manager.Instance.QueueCustomCode(text, GetBasicSyncCallParamsFlags(false, true)).QueueCustomCode(text2, paramsPlay).RunCustomCode(text3, null, 2, AppConfig.ReviewPromptCount, null, _onSuccessEvent, _onExceptionEvent, _cacheRequest, cachedLabel);
    }

    /// <summary>
    /// Loads the login-time data in one chained batch. It uses the same once-per-session handling
    /// as the chapter request, but under the fixed label getDefaultBundles, so only one such batch
    /// is tracked per session.
    /// </summary>
    IEnumerator RequestGetInitialInfoCoroutine(string _onSuccessEvent, string _onExceptionEvent, bool _cacheRequest)
    {
        //execute only once per session
        string cachedLabel = BackendRequestKind.getDefaultBundles.ToString();
        if (_cacheRequest)
        {
            if (RequestIsCached(cachedLabel))
            {
                //done in this session
                yield break;
            }
            else
            {
                RegisterCachedRequest(cachedLabel);
            }
        }
        else //normal execution, reset status
        {
            if (RequestIsCached(cachedLabel))
            {
                OperationOutcome cachedStatus = OperationOutcome.none;
                while (RequestIsCached(cachedLabel))
                {
                    cachedStatus = ExecuteCachedRequestResponse(cachedLabel, isThisAnSuccess: true);
                    if (cachedStatus != OperationOutcome.none) //response has arrived
                    {
                        break;
                    }
                    else
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }

                if (cachedStatus == OperationOutcome.success)
                {
                    //skip request, go ahead
                    yield break;
                }
            }
        }

        yield return new WaitForEndOfFrame();
        SyncLocalState();

        JSONObject paramsLogin = new JSONObject();
        // amfc carries the AssetsManager fail-state counter and is sent only with the getDepot
        // call.
        paramsLogin.Add("amfc", AssetsManager.Instance2.LastOperationFailStateCounterHit());

        // getOfferwallRewards is queued only when PlatformChecks.IsDisabledDefault() returns true,
        // and it then goes ahead of everything else in the batch.
        if (PlatformChecks.IsDisabledDefault())
        {
            var text = BackendRequestKind.getOfferwallRewards.ToString();
            App42Manager.Instance.QueueCustomCode(text, new JSONObject());
        }
        RefreshSubscriptionsIfNewDay();
        var text2 = BackendRequestKind.getPurchasingBalance.ToString();
        // Most calls take their parameters from OptimizeForCachedResponse for their own request
        // kind. getDepot, basicSync, getDailyRewards and getStartedChapters get other arguments
        // instead.
        var parameters = OptimizeForCachedResponse(BackendRequestKind.getPurchasingBalance);
        var text3 = BackendRequestKind.getDepot.ToString();
        var text4 = BackendRequestKind.checkForUpdates.ToString();
        var parameters2 = OptimizeForCachedResponse(BackendRequestKind.checkForUpdates);
        var text5 = BackendRequestKind.getGeneralBalance.ToString();
        var parameters3 = OptimizeForCachedResponse(BackendRequestKind.getGeneralBalance);
        var text6 = BackendRequestKind.getNpcSkinShopBalance.ToString();
        var parameters4 = OptimizeForCachedResponse(BackendRequestKind.getNpcSkinShopBalance);
        var text7 = BackendRequestKind.getLiveEvents.ToString();
        var parameters5 = OptimizeForCachedResponse(BackendRequestKind.getLiveEvents);
        var text8 = BackendRequestKind.getLiveOffers.ToString();
        var parameters6 = OptimizeForCachedResponse(BackendRequestKind.getLiveOffers);
        var text9 = BackendRequestKind.getStoryRankings.ToString();
        var parameters7 = OptimizeForCachedResponse(BackendRequestKind.getStoryRankings);
        var text10 = BackendRequestKind.basicSync.ToString();
        var text11 = BackendRequestKind.getDailyRewards.ToString();
        var text12 = BackendRequestKind.getStartedChapters.ToString();
        var text13 = BackendRequestKind.getDefaultBundles.ToString();
        // The batch runs in the order written and ends with getDefaultBundles, which alone carries
        // the event names, the cache flag and the label.
        App42Manager.Instance.QueueCustomCode(text2, parameters).QueueCustomCode(text3, paramsLogin).QueueCustomCode(text4, parameters2).QueueCustomCode(text5, parameters3).QueueCustomCode(text6, parameters4).QueueCustomCode(text7, parameters5).QueueCustomCode(text8, parameters6).QueueCustomCode(text9, parameters7).QueueCustomCode(text10, GetBasicSyncCallParamsFlags(true, true)).QueueCustomCode(text11, BuildCurrentDateObject()).QueueCustomCode(text12, null)
            .RunCustomCode(text13, OptimizeForCachedResponse(BackendRequestKind.getDefaultBundles), 3, AppConfig.ReviewPromptCount, null, _onSuccessEvent, _onExceptionEvent, _cacheRequest, cachedLabel);
    }
}
