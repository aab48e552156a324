/*
 * Builds cloud-code requests for App42Manager and keeps a small cache of request outcomes plus a
 * set of adaptive request timeouts. Each request method calls SyncLocalState, puts its fields
 * either straight into a JSONObject or into a payload that is RSA-encrypted with a public key read
 * from an XML string and attached as base64, then hands the data to
 * App42Manager.Instance.RunCustomCode, often chained after a queued companion request.
 * FinishRequest records the outcome of a cached request by its id, and
 * ExecuteCachedRequestResponse later replays that outcome once and removes the entry. The two
 * static timeout methods share one grouping of BackendRequestKind values: one raises AppConfig's
 * static timeout fields and the other reads them back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using SimpleJSON;
using System.Linq;

using DG.Tweening;

public partial class BackendOperationsManager : MonoBehaviour
{
    /// <summary>
    /// Reads the StringTable entry on every access; nothing is stored on the instance. The two
    /// properties below follow the same pattern with their own entries.
    /// </summary>
    private string CryptoKeyPrimary
    {
        get
        {
            return StringTable.TimeFormat;
        }
    }

    private string CryptoKeySecondary
    {
        get
        {
            return StringTable.DefaultFolder;
        }
    }

    private string CryptoKeyTertiary
    {
        get
        {
            return StringTable.VersionLabel;
        }
    }

    #region custom cloud code

    /// <summary>
    /// Encrypts the device id and the two hall-of-fame numbers into "spld", adds "bdgsspr" in plain
    /// form, and runs getHallOfFame directly with no queued companion request.
    /// </summary>
    public void RequestGetHallOfFame(int hofcoff, int mdtf, string successEventString, string errorEventString)
    {
        SyncLocalState();

        JSONObject cloudCodeData = new JSONObject();
        JSONObject payLoad = new JSONObject();
        payLoad["uid"] = Account.Instance2.DeviceId;
        payLoad["hofcoff"] = hofcoff;
        payLoad["mdtf"] = mdtf;

        // The provider is created with new, so the null check further down cannot skip the
        // encryption block; a failed key import is only logged and encryption is still attempted.
        RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
        try
        {
            rsa.FromXmlString(MessagingPublicKey);
        }
        catch (Exception e)
        {
            GameUtils.LogDebugIfOn("BackendOperationsManager.RequestGetHallOfFame, exception while initializing RSACryptoServiceProvider:" + e.ToString());
        }
        if (rsa != null)
        {
            try
            {
                // The payload JSON is converted with ASCII, and false selects PKCS#1 v1.5 padding.
                // RSA accepts only a payload shorter than the key size allows, so a long payload
                // throws and falls into the catch.
                Byte[] byteCypherText = rsa.Encrypt(Encoding.ASCII.GetBytes(payLoad.ToString()), false);
                rsa.Dispose();
                cloudCodeData["spld"] = Convert.ToBase64String(byteCypherText);
            }
            catch (Exception e)
            {
                // On any encryption failure the request still goes out, but with a fresh empty
                // object, so the server receives no "spld" field at all rather than a partial one.
                cloudCodeData = new JSONObject();
                GameUtils.LogException3(e);
                rsa.Dispose();
            }
        }

        // Added after encryption, so "bdgsspr" is sent even when the encryption catch has emptied
        // cloudCodeData; it is skipped only when there is no profile.
        if (Account.Instance2.Profile != null)
        {
            cloudCodeData["bdgsspr"] = Account.Instance2.Profile.BadgeSprites;
        }

        // The third argument is 2 for this call; the other request methods pass 0, 2 or 3 in this
        // position, so copy the value from the request being mirrored when adding a new one.
        App42Manager.Instance.RunCustomCode(BackendRequestKind.getHallOfFame.ToString(), cloudCodeData, 2, AppConfig.ReviewPromptCount, null, successEventString, errorEventString, false, "");
    }

    /// <summary>
    /// The card id is sent as a string inside the encrypted payload, and the request is chained
    /// after a basicSync built from GetBasicSyncCallParamsFlags(false, true).
    /// </summary>
    public void RequestUpgradeToGiftCard(string successEventString, string errorEventString, int cid)
    {
        SyncLocalState();

        JSONObject cloudCodeData = new JSONObject();
        JSONObject payLoad = new JSONObject();
        payLoad["uid"] = Account.Instance2.DeviceId;
        payLoad["cid"] = cid.ToString();

        RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
        try
        {
            rsa.FromXmlString(SnapshotPublicKey);
        }
        catch (Exception e)
        {
            GameUtils.LogDebugIfOn("BackendOperationsManager.RequestUpgradeToGiftCard, exception while initializing RSACryptoServiceProvider:" + e.ToString());
        }
        if (rsa != null)
        {
            try
            {
                Byte[] byteCypherText = rsa.Encrypt(Encoding.ASCII.GetBytes(payLoad.ToString()), false);
                rsa.Dispose();
                cloudCodeData["spld"] = Convert.ToBase64String(byteCypherText);
            }
            catch (Exception e)
            {
                cloudCodeData = new JSONObject();
                GameUtils.LogException3(e);
                rsa.Dispose();
            }
        }

        // QueueCustomCode returns the object whose RunCustomCode sends upgradeToGiftCard, so the
        // basicSync call is queued before the main request is issued on the same chain.
        App42Manager.Instance.QueueCustomCode(BackendRequestKind.basicSync.ToString(), GetBasicSyncCallParamsFlags(false, true)).RunCustomCode(BackendRequestKind.upgradeToGiftCard.ToString(), cloudCodeData, 2, AppConfig.ReviewPromptCount, null, successEventString, errorEventString, false, "");
    }

    /// <summary>
    /// Sends the chosen premium choices for one chapter and scene as an encrypted payload, chained
    /// after basicSync in the same way as the gift card upgrade.
    /// </summary>
    public void RequestUndoPremiumChoice(JSONArray choicesList, int chapterIndex, int sceneIndex, string successEventString, string errorEventString)
    {
        SyncLocalState();

        // Resets this shared static counter to 0 before the request is built;
        // RequestSendCardAsGift does the same.
        SceneStoryManager.premiumChoiceManInTheMiddleAttack = 0;

        JSONObject cloudCodeData = new JSONObject();
        JSONObject payLoad = new JSONObject();
        payLoad["sind"] = chapterIndex.ToString();
        payLoad["slind"] = sceneIndex.ToString();
        // The JSONArray is stored as a nested array in the payload, so all the ids become part of
        // the single RSA block and count toward its size limit.
        payLoad["cid"] = choicesList;
        payLoad["uid"] = Account.Instance2.DeviceId;

        RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
        try
        {
            rsa.FromXmlString(EventPublicKey);
        }
        catch (Exception e)
        {
            GameUtils.LogDebugIfOn("BackendOperationsManager.RequestUndoPremiumChoice, exception while initializing RSACryptoServiceProvider:" + e.ToString());
        }
        if (rsa != null)
        {
            try
            {
                Byte[] byteCypherText = rsa.Encrypt(Encoding.ASCII.GetBytes(payLoad.ToString()), false);
                rsa.Dispose();
                cloudCodeData["spld"] = Convert.ToBase64String(byteCypherText);
            }
            catch (Exception e)
            {
                cloudCodeData = new JSONObject();
                GameUtils.LogException3(e);
                rsa.Dispose();
            }
        }

        App42Manager.Instance.QueueCustomCode(BackendRequestKind.basicSync.ToString(), GetBasicSyncCallParamsFlags(false, true)).RunCustomCode(BackendRequestKind.undoPremiumChoice.ToString(), cloudCodeData, 2, AppConfig.ReviewPromptCount, null, successEventString, errorEventString, false, "");
    }

    /// <summary>
    /// The free pass id goes in plain form under "fpi" with no encryption, and the request is
    /// chained after basicSync with 0 as the third argument.
    /// </summary>
    public void RequestStartFreePass(string freepassid, string successEventString, string errorEventString)
    {
        SyncLocalState();

        JSONObject cloudCodeData = new JSONObject();
        cloudCodeData["fpi"] = freepassid;
        App42Manager.Instance.QueueCustomCode(BackendRequestKind.basicSync.ToString(), GetBasicSyncCallParamsFlags(false, true)).RunCustomCode(BackendRequestKind.startFreePass.ToString(), cloudCodeData, 0, AppConfig.ReviewPromptCount, null, successEventString, errorEventString, false, "");
    }

    /// <summary>
    /// The friends array and the device id are encrypted together, so a long friends list can
    /// exceed the RSA size limit and leave the request with empty data.
    /// </summary>
    public void RequestUpdateUserPublicProfileFriends(JSONArray frds, bool lifeBadges, string successEventString, string errorEventString)
    {
        SyncLocalState();

        JSONObject cloudCodeData = new JSONObject();
        JSONObject payLoad = new JSONObject();
        payLoad["frds"] = frds;
        payLoad["uid"] = Account.Instance2.DeviceId;
        // The bool is sent as the integer 1 or 0 under "ilb".
        if (lifeBadges)
        {
            payLoad["ilb"] = 1;
        }
        else
        {
            payLoad["ilb"] = 0;
        }

        RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
        try
        {
            rsa.FromXmlString(ChapterPublicKey);
        }
        catch (Exception e)
        {
            GameUtils.LogDebugIfOn("BackendOperationsManager.RequestUpdateUserPublicProfileFriends, exception while initializing RSACryptoServiceProvider:" + e.ToString());
        }
        if (rsa != null)
        {
            try
            {
                Byte[] byteCypherText = rsa.Encrypt(Encoding.ASCII.GetBytes(payLoad.ToString()), false);
                rsa.Dispose();
                cloudCodeData["spld"] = Convert.ToBase64String(byteCypherText);
            }
            catch (Exception e)
            {
                cloudCodeData = new JSONObject();
                GameUtils.LogException3(e);
                rsa.Dispose();
            }
        }

        App42Manager.Instance.RunCustomCode(BackendRequestKind.updateUserPublicProfileFriends.ToString(), cloudCodeData, 0, AppConfig.ReviewPromptCount, null, successEventString, errorEventString, false, "");
    }

    public void RequestExchangeGems(int gpgp, string successEventString, string errorEventString)
    {
        SyncLocalState();

        JSONObject cloudCodeData = new JSONObject();
        // With SimpleJSON, indexing an absent key returns a placeholder that attaches itself to
        // the object when a value is assigned, so setting AsInt here creates key "x" holding the
        // number.
        cloudCodeData["x"].AsInt = gpgp;

        App42Manager.Instance.QueueCustomCode(BackendRequestKind.basicSync.ToString(), GetBasicSyncCallParamsFlags(false, true)).RunCustomCode(BackendRequestKind.exchangeGems.ToString(), cloudCodeData, 2, AppConfig.ReviewPromptCount, null, successEventString, errorEventString, false, "");
    }

    public void RequestConvertOfferwallPointsPass(int passkindtype, string successEventString, string errorEventString)
    {
        SyncLocalState();

        JSONObject cloudCodeData = new JSONObject();
        // Same pattern as the gem exchange: the pass kind becomes an integer under "t" and the
        // request is chained after basicSync.
        cloudCodeData["t"].AsInt = passkindtype;

        App42Manager.Instance.QueueCustomCode(BackendRequestKind.basicSync.ToString(), GetBasicSyncCallParamsFlags(false, true)).RunCustomCode(BackendRequestKind.convertOfferwallPointsPass.ToString(), cloudCodeData, 2, AppConfig.ReviewPromptCount, null, successEventString, errorEventString, false, "");
    }

    /// <summary>
    /// The event names default to empty strings, so callers may fire this request without listening
    /// for a result. Unlike the other calls, it passes true and "app42error" as the last two
    /// RunCustomCode arguments.
    /// </summary>
    public void RequestUpdateAudioSettings(int lobbyTuneState, int musicVolume, JSONArray settingsList, string successEventString = "", string errorEventString = "")
    {
        SyncLocalState();

        JSONObject cloudCodeData = new JSONObject();
        // The settings list sits in cloudCodeData outside the encrypted block, so it survives only
        // if encryption succeeds; the catch replaces the whole object.
        cloudCodeData[")"] = settingsList;
        JSONObject payLoad = new JSONObject();
        payLoad["OnApplicationRestart"] = Account.Instance2.DeviceId;
        payLoad["UpdateLobbyTuneOnOffState"] = lobbyTuneState;
        payLoad["musvol"] = musicVolume;

        RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
        try
        {
            rsa.FromXmlString(TertiaryConfigValue);
        }
        catch (Exception e)
        {
            GameUtils.LogDebugLineIfEnabled("_" + e.ToString());
        }
        if (rsa != null)
        {
            try
            {
                // true selects OAEP padding here, unlike the PKCS#1 v1.5 used by the methods
                // above. OAEP leaves less room for data in each block, so this payload has a
                // smaller size limit.
                Byte[] byteCypherText = rsa.Encrypt(Encoding.ASCII.GetBytes(payLoad.ToString()), true);
                rsa.Dispose();
                cloudCodeData["AvatarCollectionsItem.OnAvatarCollectionSelect(): index out of range"] = Convert.ToBase64String(byteCypherText);
            }
            catch (Exception e)
            {
                cloudCodeData = new JSONObject();
                GameUtils.LogExceptionWithPrefix(e);
                rsa.Dispose();
            }
        }

        App42Manager.Instance.RunCustomCode(BackendRequestKind.updateAudioSettings.ToString(), cloudCodeData, 3, AppConfig.ReviewPromptCount, null, successEventString, errorEventString, true, "app42error");
    }

    #endregion

    #region chapter completion/start saga

    /// <summary>
    /// Returns the saved outcome of the first entry whose id matches and whose outcome is no longer
    /// none, or none if there is no such entry. The entry is removed, so each saved outcome is
    /// consumed only once.
    /// </summary>
    public OperationOutcome ExecuteCachedRequestResponse(string requestIdString, bool isThisAnSuccess)
    {
        for (int i = 0; i < cachedRequests.Count; i++)
        {
            if (cachedRequests[i].primaryText.Equals(requestIdString))
            {
                // Entries still at none were never completed by FinishRequest. They are passed
                // over and the loop keeps looking, so a later entry with the same id can still
                // match.
                if (cachedRequests[i].outcome != OperationOutcome.none)
                {
                    OperationOutcome savedResponse = cachedRequests[i].outcome;
                    // A saved success is always replayed. A saved exception is replayed only when
                    // the caller passes false. Example: saved exception with isThisAnSuccess true
                    // means no replay, but the entry is still removed and exception is returned.
                    if (savedResponse == OperationOutcome.success || (!isThisAnSuccess && savedResponse == OperationOutcome.exception))
                    {
                        if (null != cachedRequests[i].data)
                        {
                            ProcessApp42Success(cachedRequests[i].data, false, "");
                        }

                        // The event fires only when global dispatching is not turned off and the
                        // stored name is not empty; a null name would throw here.
                        if (!App42Manager.doNotDispatchEvents && cachedRequests[i].secondaryText.Length > 0)
                        {
                            EventDispatcher.Instance.Dispatch(cachedRequests[i].secondaryText, 0.0f);
                        }
                    }

                    GameUtils.LogDebugIfEnabledFlag("ExecuteCachedRequestResponse():" + requestIdString);
                    // Removing and returning at once keeps the loop index valid; the loop never
                    // goes on after a removal.
                    cachedRequests.RemoveAt(i);
                    return savedResponse;
                }
            }
        }

        return OperationOutcome.none;
    }

    /// <summary>
    /// Stores the outcome on the first entry with a matching id, which makes that entry available
    /// to ExecuteCachedRequestResponse. If no id matches, nothing is stored and nothing is added.
    /// </summary>
    public void FinishRequest(bool needToCacheResponse, string requestIdString, OperationOutcome savedResponse)
    {
        if (needToCacheResponse)
        {
            for (int i = 0; i < cachedRequests.Count; i++)
            {
                if (cachedRequests[i].primaryText.Equals(requestIdString))
                {
                    cachedRequests[i].outcome = savedResponse;

                    GameUtils.LogDebugIfEnabledFlag("FinishRequest():" + requestIdString + ", " + savedResponse.ToString());
                    break;
                }
            }
        }

        // This runs whether or not caching was requested, so every request that finishes with an
        // exception clears BackendResponseCache.
        if (savedResponse == OperationOutcome.exception)
        {
            BackendResponseCache.ClearBackendCache();
        }
    }

    #endregion

    /// <summary>
    /// Drops every entry, including outcomes saved by FinishRequest that were never replayed.
    /// </summary>
    public void CleanCachedRequestsData()
    {
        cachedRequests.Clear();
    }

    /// <summary>
    /// Only forwards to App42Manager; this class keeps no busy state of its own.
    /// </summary>
    public bool IsBusy()
    {
        return App42Manager.Instance.IsBusy();
    }

    /// <summary>
    /// Builds the largest request here: plain fields for chapter, scene, option, handler event and
    /// node state; an OAEP-encrypted payload with the node's choice ids and the device id; a
    /// save-sync moment queued first; and then sendCardAsGift chained after a queued forgetAccount
    /// call.
    /// </summary>
    public void RequestSendCardAsGift(ContentNode contentNode, int chapterIndex, int optionIndex, string virtualHandlerEvent, int sceneIndex, bool isADUpdateAfterPurchase, string successEventString, string errorEventString, bool useCurrentSave = false)
    {
        SyncLocalState();

        SceneStoryManager.premiumChoiceManInTheMiddleAttack = 0;
        // The id list and the random key list are set together and have the same count, so index i
        // in one pairs with index i in the other. Both are shared static state that the next call
        // overwrites.
        SceneStoryManager.choiceSecurityIdList = contentNode.CollectRawTextsAll();
        SceneStoryManager.choiceSecurityKeyList = GameUtils.GenerateRandomBase64List(SceneStoryManager.choiceSecurityIdList.Count);

        JSONObject cloudCodeData = new JSONObject();
        // The two branches write different keys, so the server gets either the pair of purchase
        // keys or the single alternative key, never both.
        if (isADUpdateAfterPurchase)
        {
            cloudCodeData["RewardOption.ResolveStringVars() - productBalanceData or productData is null."] = "<space=-0.31em>";
            cloudCodeData["OnGamePassUnlockContinueToPurchasingScreen"] = "achievtitle";
        }
        else
        {
            cloudCodeData[" short='"] = "";
        }
        cloudCodeData["owpt"] = chapterIndex.ToString();
        cloudCodeData["TryRepeatRunCustomCodeOnInfiniteRequest():"] = sceneIndex.ToString();
        cloudCodeData[")"] = optionIndex.ToString();
        cloudCodeData["<space=-0.31em>"] = virtualHandlerEvent;
        // The extra field is added only when useCurrentSave is true. The same flag below chooses
        // which story save is queued.
        if (useCurrentSave)
        {
            cloudCodeData[""] = 1;
        }

        // The node's enabled state picks one of two different keys, holding 1 when enabled and 0
        // when not, so only one of them is present.
        if (contentNode.IsEnabled)
        {
            cloudCodeData["{cost}"] = 1;
        }
        else
        {
            cloudCodeData[") > totalOffloadedCounter ("] = 0;
        }
        cloudCodeData[" "] = contentNode.Index;
        cloudCodeData["spsku"] = Account.Instance2.RankPoints;

        JSONObject payLoad = new JSONObject();
        JSONArray choicesIds = new JSONArray();
        // The ids are copied from the static list just filled above, so the encrypted list always
        // matches choiceSecurityIdList at send time.
        for (int i = 0; i < SceneStoryManager.choiceSecurityIdList.Count; i++)
        {
            choicesIds.Add(SceneStoryManager.choiceSecurityIdList[i]);
        }
        payLoad["cid"] = choicesIds;
        payLoad["commonbundlehint"] = Account.Instance2.DeviceId;

        RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
        try
        {
            rsa.FromXmlString(DefaultConfigString);
        }
        catch (Exception e)
        {
            GameUtils.LogDebugLineIfEnabled("cardoptionssendasgift" + e.ToString());
        }
        if (rsa != null)
        {
            try
            {
                Byte[] byteCypherText = rsa.Encrypt(Encoding.ASCII.GetBytes(payLoad.ToString()), true);
                rsa.Dispose();
                cloudCodeData["OnRewardFreePassPlayStore"] = Convert.ToBase64String(byteCypherText);
            }
            catch (Exception e)
            {
                // Clearing cloudCodeData on failure also drops every plain field set above, so the
                // request is sent with an empty object.
                cloudCodeData = new JSONObject();
                GameUtils.LogException3(e);
                rsa.Dispose();
            }
        }

        // With useCurrentSave the save comes from ResolveCurrentStory; otherwise it is looked up
        // by the chapter and scene indexes passed in.
        StorySaveData storySave = null;
        if (useCurrentSave)
        {
            storySave = Account.Instance2.ResolveCurrentStory();
        }
        else
        {
            storySave = Account.Instance2.GetStorySaveSafe(chapterIndex, sceneIndex);
        }

        // The save-sync moment is queued before the chained call below, ahead of the forgetAccount
        // and sendCardAsGift requests.
        QueueRequestSaveSyncMoment(storySave, "OnApplicationRestart");
        // QueueCustomCodeSkippingFirst is given GetBasicSyncCallParamsFlags(true, false), the reverse of the flags
        // used for basicSync elsewhere, and its result runs sendCardAsGift with 3 as the third
        // argument.
        App42Manager.Instance.QueueCustomCodeSkippingFirst(BackendRequestKind.forgetAccount.ToString(), GetBasicSyncCallParamsFlags(true, false)).RunCustomCode(BackendRequestKind.sendCardAsGift.ToString(), cloudCodeData, 3, AppConfig.ReviewPromptCount, null, successEventString, errorEventString, false, "");
    }

    /// <summary>
    /// Exits without change when the node is null or lacks its check key, because SimpleJSON
    /// reports an absent key as equal to null. Otherwise it parses the text under "YYY" as a long
    /// and updates the account's server time only when parsing succeeds. Any exception is logged
    /// and swallowed.
    /// </summary>
    private void ApplyServerTimestamp(JSONNode serverData)
    {
        try
        {
            if (null == serverData || serverData["OnLobbyLoungeAssetBundleFolderInitializeSuccess"] == null)
            {
                return;
            }
            long serverLastUpdateDateNum = 0;
            if (long.TryParse(serverData["YYY"].Value, out serverLastUpdateDateNum))
            {
                Account.Instance2.SetServerTime(serverLastUpdateDateNum);
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Raises the timeout that GetSafeToKillRequestPrematureTimeout will return for this kind of
    /// request. The AppConfig fields are static and are never reset here, so each call adds to the
    /// value for every later request in the same group.
    /// </summary>
    public static void IncrementSafeToKillRequestPrematureTimeout(BackendRequestKind requestType)
    {
        // The branch depends on App42Manager's check of median request lifetimes, and both methods
        // must branch on it the same way so that the field raised here is the one read back.
        if (App42Manager.Instance.CanKillInfiniteRequestPrematureBasedOnMedianRequestsLifeTime())
        {
            switch (requestType)
            {
                case BackendRequestKind.registerUser:
                case BackendRequestKind.signIn:
                case BackendRequestKind.signInOrRegister:
                case BackendRequestKind.saveSync:
                case BackendRequestKind.saveChapterSnapshots:
                case BackendRequestKind.getChapterSnapshots:
                case BackendRequestKind.saveAvatarCollections:
                case BackendRequestKind.getAvatarCollections:
                    // Account, save-sync, snapshot and avatar-collection requests share
                    // LongTimeoutSeconds in both branches, so they always grow by FadeSeconds.
                    AppConfig.LongTimeoutSeconds += AppConfig.FadeSeconds;
                    break;
                default:
                    // Raises both fields because the getter returns either the average lifetime
                    // plus RetryDelaySeconds or PromptDelaySeconds, depending on whether an
                    // average exists yet.
                    AppConfig.RetryDelaySeconds += AppConfig.ShortDelaySeconds;
                    AppConfig.PromptDelaySeconds += AppConfig.DefaultScale;
                    break;
            }
        }
        else
        {
            switch (requestType)
            {
                case BackendRequestKind.registerUser:
                case BackendRequestKind.signIn:
                case BackendRequestKind.signInOrRegister:
                case BackendRequestKind.saveSync:
                case BackendRequestKind.saveChapterSnapshots:
                case BackendRequestKind.getChapterSnapshots:
                case BackendRequestKind.saveAvatarCollections:
                case BackendRequestKind.getAvatarCollections:
                    AppConfig.LongTimeoutSeconds += AppConfig.FadeSeconds;
                    break;

                // This list must stay identical to the matching list in
                // GetSafeToKillRequestPrematureTimeout. A kind added to only one of them would
                // raise one field but read a different one.
                case BackendRequestKind.processTransaction:

                case BackendRequestKind.getDefaultBundles:

                case BackendRequestKind.storyChapterComplete:
                case BackendRequestKind.checkForUpdates:
                case BackendRequestKind.getIncentAdReward:
                case BackendRequestKind.getStartedChapters:
                case BackendRequestKind.getSocialStatsAvatar:
                case BackendRequestKind.getUserPublicProfile:
                case BackendRequestKind.achievementsSync:

                case BackendRequestKind.startFreePass:

                case BackendRequestKind.breakCard:
                case BackendRequestKind.spinWheel:

                case BackendRequestKind.unlockCardsVolume:
                case BackendRequestKind.unlockNpcSkin:

                case BackendRequestKind.upgradeToGiftCard:

                case BackendRequestKind.updateUserPublicProfileFriends:

                case BackendRequestKind.getMessagingHistory:
                case BackendRequestKind.getUserSketches:
                case BackendRequestKind.publishUserSketch:

                case BackendRequestKind.prepareOfferwall:
                case BackendRequestKind.getOfferwallRewards:
                case BackendRequestKind.convertOfferwallPoints:
                case BackendRequestKind.convertOfferwallPointsPass:

                case BackendRequestKind.getDailyRewards:

                case BackendRequestKind.exchangeGems:
                case BackendRequestKind.craftCard:
                case BackendRequestKind.collectDailyRewardCalendar:
                    // Every listed kind shares TimeoutSeconds, so a timeout on one of them
                    // lengthens the limit for all the others.
                    AppConfig.TimeoutSeconds += AppConfig.ShortTimeoutSeconds;
                    break;
                // Any kind not listed, such as basicSync or sendCardAsGift, falls back to
                // PromptDelaySeconds.
                default:
                    AppConfig.PromptDelaySeconds += AppConfig.DefaultScale;
                    break;
            }
        }
    }

    /// <summary>
    /// Returns the number of seconds after which a request of this kind may be dropped early, using
    /// the same groups as the increment method above.
    /// </summary>
    public static float GetSafeToKillRequestPrematureTimeout(BackendRequestKind requestType)
    {
        if (App42Manager.Instance.CanKillInfiniteRequestPrematureBasedOnMedianRequestsLifeTime())
        {
            switch (requestType)
            {
                case BackendRequestKind.registerUser:
                case BackendRequestKind.signIn:
                case BackendRequestKind.signInOrRegister:
                case BackendRequestKind.saveSync:
                case BackendRequestKind.saveChapterSnapshots:
                case BackendRequestKind.getChapterSnapshots:
                case BackendRequestKind.saveAvatarCollections:
                case BackendRequestKind.getAvatarCollections:
                    return AppConfig.LongTimeoutSeconds;
                default:
                    // Example: with an average lifetime of 4 and RetryDelaySeconds of 6 this
                    // returns 10. Before any lifetime has been recorded the average is 0, and
                    // PromptDelaySeconds is returned instead.
                    if (App42Manager.Instance.GetAverageRequestLifeTime() > 0f)
                    {
                        return App42Manager.Instance.GetAverageRequestLifeTime() + AppConfig.RetryDelaySeconds;
                    }
                    else
                    {
                        return AppConfig.PromptDelaySeconds;
                    }
            }
        }
        else
        {
            // This branch uses fixed per-group values and ignores the average request lifetime.
            switch (requestType)
            {
                case BackendRequestKind.registerUser:
                case BackendRequestKind.signIn:
                case BackendRequestKind.signInOrRegister:
                case BackendRequestKind.saveSync:
                case BackendRequestKind.saveChapterSnapshots:
                case BackendRequestKind.getChapterSnapshots:
                case BackendRequestKind.saveAvatarCollections:
                case BackendRequestKind.getAvatarCollections:
                    return AppConfig.LongTimeoutSeconds;

                case BackendRequestKind.processTransaction:

                case BackendRequestKind.getDefaultBundles:

                case BackendRequestKind.storyChapterComplete:
                case BackendRequestKind.checkForUpdates:
                case BackendRequestKind.getIncentAdReward:
                case BackendRequestKind.getStartedChapters:
                case BackendRequestKind.getSocialStatsAvatar:
                case BackendRequestKind.getUserPublicProfile:
                case BackendRequestKind.achievementsSync:

                case BackendRequestKind.startFreePass:

                case BackendRequestKind.breakCard:
                case BackendRequestKind.spinWheel:

                case BackendRequestKind.unlockCardsVolume:
                case BackendRequestKind.unlockNpcSkin:

                case BackendRequestKind.upgradeToGiftCard:

                case BackendRequestKind.updateUserPublicProfileFriends:

                case BackendRequestKind.getMessagingHistory:
                case BackendRequestKind.getUserSketches:
                case BackendRequestKind.publishUserSketch:

                case BackendRequestKind.prepareOfferwall:
                case BackendRequestKind.getOfferwallRewards:
                case BackendRequestKind.convertOfferwallPoints:
                case BackendRequestKind.convertOfferwallPointsPass:

                case BackendRequestKind.getDailyRewards:

                case BackendRequestKind.exchangeGems:
                case BackendRequestKind.craftCard:
                case BackendRequestKind.collectDailyRewardCalendar:
                    return AppConfig.TimeoutSeconds;
                default:
                    return AppConfig.PromptDelaySeconds;
            }
        }
    }
}
