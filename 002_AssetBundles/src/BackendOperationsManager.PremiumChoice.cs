/*
 * Builds and sends player requests to the cloud backend through App42Manager, either running one
 * at once, queueing it or postponing it. Request handlers follow one pattern: call SyncLocalState,
 * build a JSON payload, RSA-encrypt the identifying fields into "spld", then hand the payload to
 * App42Manager under a BackendRequestKind name. Some requests queue a basicSync, and for premium
 * choices also a save sync, ahead of the main call, so the backend gets the player's state first.
 * Premium choices share security state with SceneStoryManager. BuildTrustAnchorRsa checks a public
 * key's digest and caches the key once it passes.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine; 
using SimpleJSON;

public partial class BackendOperationsManager : MonoBehaviour { 

    /// <summary>
    /// Maps a request name to its enum value with case-sensitive comparisons, checked in order. A
    /// name not in this list logs a debug message and returns BackendRequestKind.none, so a new
    /// enum member needs its own line here. A null value throws when CompareTo is called on it.
    /// </summary>
    public static BackendRequestKind StringToBackendRequestType(string value) {
        if(value.CompareTo("registerUser") == 0) return BackendRequestKind.registerUser;
        if(value.CompareTo("processTransaction") == 0) return BackendRequestKind.processTransaction;
        if(value.CompareTo("changeOwner") == 0) return BackendRequestKind.changeOwner;
        if(value.CompareTo("signIn") == 0) return BackendRequestKind.signIn;
        if(value.CompareTo("signInOrRegister") == 0) return BackendRequestKind.signInOrRegister;
        if(value.CompareTo("getPurchasingBalance") == 0) return BackendRequestKind.getPurchasingBalance;
        if(value.CompareTo("getDefaultBundles") == 0) return BackendRequestKind.getDefaultBundles;
        if(value.CompareTo("storyChapterComplete") == 0) return BackendRequestKind.storyChapterComplete;
        if(value.CompareTo("basicSync") == 0) return BackendRequestKind.basicSync;
        if(value.CompareTo("saveSync") == 0) return BackendRequestKind.saveSync;
        if(value.CompareTo("startPlayChapter") == 0) return BackendRequestKind.startPlayChapter;
        if(value.CompareTo("restartChapterOrStory") == 0) return BackendRequestKind.restartChapterOrStory;
        if(value.CompareTo("getDepot") == 0) return BackendRequestKind.getDepot;
        if(value.CompareTo("checkForUpdates") == 0) return BackendRequestKind.checkForUpdates;
        if(value.CompareTo("accountSuspended") == 0) return BackendRequestKind.accountSuspended;
        if(value.CompareTo("getIncentAdReward") == 0) return BackendRequestKind.getIncentAdReward;
        if(value.CompareTo("premiumChoice") == 0) return BackendRequestKind.premiumChoice;
        if(value.CompareTo("getGeneralBalance") == 0) return BackendRequestKind.getGeneralBalance;
        if(value.CompareTo("getStartedChapters") == 0) return BackendRequestKind.getStartedChapters;
        if(value.CompareTo("getLiveEvents") == 0) return BackendRequestKind.getLiveEvents;
        if(value.CompareTo("getStoryRankings") == 0) return BackendRequestKind.getStoryRankings;
        if(value.CompareTo("rateChapter") == 0) return BackendRequestKind.rateChapter;
        if(value.CompareTo("forgetAccount") == 0) return BackendRequestKind.forgetAccount;
        if(value.CompareTo("consumePromoCode") == 0) return BackendRequestKind.consumePromoCode;
        if(value.CompareTo("prepareOfferwall") == 0) return BackendRequestKind.prepareOfferwall;
        if(value.CompareTo("getOfferwallRewards") == 0) return BackendRequestKind.getOfferwallRewards;
        if(value.CompareTo("convertOfferwallPoints") == 0) return BackendRequestKind.convertOfferwallPoints;
        if(value.CompareTo("convertOfferwallPointsPass") == 0) return BackendRequestKind.convertOfferwallPointsPass;
        if(value.CompareTo("exchangeGems") == 0) return BackendRequestKind.exchangeGems;
        if(value.CompareTo("craftCard") == 0) return BackendRequestKind.craftCard;
        if(value.CompareTo("getSocialStatsAvatar") == 0) return BackendRequestKind.getSocialStatsAvatar;
        if(value.CompareTo("getUserPublicProfile") == 0) return BackendRequestKind.getUserPublicProfile;
        if(value.CompareTo("achievementsSync") == 0) return BackendRequestKind.achievementsSync;
        if(value.CompareTo("emailSubscribe") == 0) return BackendRequestKind.emailSubscribe;
        if(value.CompareTo("emailUnsubscribe") == 0) return BackendRequestKind.emailUnsubscribe;
        if(value.CompareTo("startFreePass") == 0) return BackendRequestKind.startFreePass;
        if(value.CompareTo("consumeEnergy") == 0) return BackendRequestKind.consumeEnergy;
        if(value.CompareTo("getHallOfFame") == 0) return BackendRequestKind.getHallOfFame;
        if(value.CompareTo("getCardsBalance") == 0) return BackendRequestKind.getCardsBalance;    
        if(value.CompareTo("getCardVolumesBalance") == 0) return BackendRequestKind.getCardVolumesBalance;
        if(value.CompareTo("getDropChancesBalance") == 0) return BackendRequestKind.getDropChancesBalance;
        if(value.CompareTo("breakCard") == 0) return BackendRequestKind.breakCard;
        if(value.CompareTo("spinWheel") == 0) return BackendRequestKind.spinWheel;
        if(value.CompareTo("unlockCardsVolume") == 0) return BackendRequestKind.unlockCardsVolume;
        if(value.CompareTo("unlockNpcSkin") == 0) return BackendRequestKind.unlockNpcSkin;
        if(value.CompareTo("upgradeToGiftCard") == 0) return BackendRequestKind.upgradeToGiftCard;
        if(value.CompareTo("updateUserPublicProfileFriends") == 0) return BackendRequestKind.updateUserPublicProfileFriends;
        if(value.CompareTo("getMessagingHistory") == 0) return BackendRequestKind.getMessagingHistory;
        if(value.CompareTo("getSketchesBalance") == 0) return BackendRequestKind.getSketchesBalance;
        if(value.CompareTo("getNpcSkinShopBalance") == 0) return BackendRequestKind.getNpcSkinShopBalance;
        if(value.CompareTo("getUserSketches") == 0) return BackendRequestKind.getUserSketches;
        if(value.CompareTo("publishUserSketch") == 0) return BackendRequestKind.publishUserSketch;
        if(value.CompareTo("getLiveOffers") == 0) return BackendRequestKind.getLiveOffers;   

        if(value.CompareTo("undoPremiumChoice") == 0) return BackendRequestKind.undoPremiumChoice;
        if(value.CompareTo("saveChapterSnapshots") == 0) return BackendRequestKind.saveChapterSnapshots;        
        if(value.CompareTo("getChapterSnapshots") == 0) return BackendRequestKind.getChapterSnapshots;  
        if(value.CompareTo("saveAvatarCollections") == 0) return BackendRequestKind.saveAvatarCollections;  
        if(value.CompareTo("getAvatarCollections") == 0) return BackendRequestKind.getAvatarCollections;    
        if(value.CompareTo("backendMaintenance") == 0) return BackendRequestKind.backendMaintenance;   
        if(value.CompareTo("getPremiumChoicesHistory") == 0) return BackendRequestKind.getPremiumChoicesHistory;

        if(value.CompareTo("getDailyRewards") == 0) return BackendRequestKind.getDailyRewards;
        if(value.CompareTo("collectDailyRewardCalendar") == 0) return BackendRequestKind.collectDailyRewardCalendar;

        GameUtils.LogDebugIfOn("StringToBackendRequestType() unknown value.");
        return BackendRequestKind.none;
    }
    
    /// <summary>
    /// The response cache is cleared before anything else, so no cached answer outlives the account
    /// deletion. Only the device id is sent, encrypted under the key read from
    /// ForgetAccountRsaKeyXml.
    /// </summary>
    public void RequestForgetAccount(string onSuccess, string onFailed) {
        BackendResponseCache.ClearBackendCache();
        SyncLocalState();

        JSONObject jsonObject = new JSONObject();

        JSONObject jsonObjectRequest = new JSONObject();
        jsonObjectRequest["uid"] = Account.Instance2.DeviceId;

        RSACryptoServiceProvider encKey = new RSACryptoServiceProvider();
        try {
            encKey.FromXmlString(ForgetAccountRsaKeyXml);
        } catch (Exception e) {
            GameUtils.LogDebugIfOn("BackendOperationsManager.RequestForgetAccount, exception while initializing RSACryptoServiceProvider:" + e.ToString());
        }
        if(encKey != null) {
            try {
                // Encrypt with false uses PKCS#1 v1.5 padding, so the serialized JSON must fit
                // within the key's modulus size less 11 bytes or Encrypt throws.
                byte[] bytesPlainTextData = System.Text.Encoding.ASCII.GetBytes(jsonObjectRequest.ToString());
                byte[] bytesCypherText = encKey.Encrypt(bytesPlainTextData, false);           
                //now we're done with the encryption key.
                encKey.Dispose();
                jsonObject["spld"] = Convert.ToBase64String(bytesCypherText);
            } catch (Exception e) {            
                GameUtils.LogException3(e);
                // On any encryption failure the payload is replaced with an empty object, so the
                // request still goes out but without "spld".
                jsonObject = new JSONObject();                
            }
        }

        App42Manager.Instance.RunCustomCode(BackendRequestKind.forgetAccount.ToString(), jsonObject, 0, AppConfig.ReviewPromptCount, null, onSuccess, onFailed, false, "");
    }

    /// <summary>
    /// Sends the emailUnsubscribe request, with flags built by SpentFlagsJson from
    /// fromUnsubscribeLink and true.
    /// </summary>
    public void RequestUndefinedOperation(string onSuccess, string onFailed, bool fromUnsubscribeLink) {
        SyncLocalState();
        App42Manager.Instance.RunCustomCode(BackendRequestKind.emailUnsubscribe.ToString(), GetBasicSyncCallParamsFlags(fromUnsubscribeLink, true), 8, AppConfig.ReviewPromptCount, null, onSuccess, onFailed, false, ", ");
    }

    /// <summary>
    /// Packs the local date into one integer as year*10000 + month*100 + day, so month 11, day 5
    /// adds 1105 to the year term. When that value already matches PendingRequestCount the method
    /// returns, so the refresh runs at most once per stored day value.
    /// </summary>
    private void RefreshSubscriptionsIfNewDay() {
        DateTime timeOfDay = DateTime.Now;
        int today = (timeOfDay.Year*10000) + (timeOfDay.Month*100) + timeOfDay.Day;
        if (today == PendingRequestCount) return;
        PendingRequestCount = today;

        ForceRefreshExpiredSubscriptions();
    }

    /// <summary>
    /// Returns false only for getSocialStatsAvatar; every other request kind returns true.
    /// </summary>
    public static bool ShowKillRequestPrematureTimeoutWarning(BackendRequestKind requestType) {
        switch(requestType) {
            case BackendRequestKind.getSocialStatsAvatar:
                return false;
            default:return true;
        }
    }

    /// <summary>
    /// Calls the median-lifetime check on App42Manager, then returns true for every request kind.
    /// </summary>
    public static bool SafeToKillRequestPremature(BackendRequestKind requestType) {
        App42Manager.Instance.CanKillInfiniteRequestPrematureBasedOnMedianRequestsLifeTime();
        return true;
    }

    /// <summary>
    /// The static Instance is cleared only when it points to this object, so destroying a second
    /// copy leaves the live instance in place.
    /// </summary>
    private void OnDestroy() {
        if(this == Instance) {
            Instance = null;
        }
    }

    private void ClearInstance() {
        if(this == Instance) {
            Instance = null;
        }
    }

    private void Start() {

    }

    /// <summary>
    /// The caller's callback names are stored in fields and not passed to RunCustomCode; the
    /// chained call gets an empty string and traceOrigin in its callback positions.
    /// </summary>
    public void RequestProcessTransaction(string transactionValues, string productId, string onSuccess, string onFailed, string traceOrigin) {
        SyncLocalState();

        onBackendValidateTransactionSuccess = onSuccess;
        onBackendValidateTransactionFailed = onFailed;

        // transactionValues must parse to a JSON object; otherwise the cast or the productId
        // assignment throws before any request is queued.
        JSONObject data = (JSONObject)JSON.Parse(transactionValues);
        data["productId"] = productId;
        
        // The basicSync request is queued first, and the chained call then runs
        // processTransaction, so the backend sees the synced state before validating the purchase.
        App42Manager.Instance.QueueCustomCode(BackendRequestKind.basicSync.ToString(), GetBasicSyncCallParamsFlags(false, true)).RunCustomCode(BackendRequestKind.processTransaction.ToString(), data, 3, AppConfig.ReviewPromptCount, null, "", traceOrigin, false, "");       
    }

    /// <summary>
    /// Each of these properties reads its StringTable entry again on every access; nothing is
    /// cached here.
    /// </summary>
    private string PrimaryConfigValue => StringTable.EmptyListText;
    private string SecondaryConfigValue => StringTable.StatusBusy;
    private string TertiaryConfigValue => StringTable.InfoMessage;
    private string QuaternaryConfigValue => StringTable.OpenLabel;
    private string QuinaryConfigValue => StringTable.DateFormat;

    /// <summary>
    /// Replaces the chapter key with a fresh random value and generates one new random key per
    /// entry in choiceSecurityIdList, so the two lists stay the same length. It also clears the
    /// premium-choice result key. Both lobby and story listeners are then notified through the
    /// event dispatcher.
    /// </summary>
    private void ResetSecurityAfterFailure(BackendRequestKind requestType, string markupH) {
        GameUtils.LogDebugIfOn("BackendRequestType." + requestType.ToString() + ", " + markupH);
        SceneStoryManager.chapterSecurityKey = GameUtils.GenerateRandomBase64();        
        SceneStoryManager.choiceSecurityKeyList = GameUtils.GenerateRandomBase64List(SceneStoryManager.choiceSecurityIdList.Count);
        SceneStoryManager.premiumChoiceBackendOperationResultKey = "";

        EventDispatcher.Instance.Dispatch("OnLobbyManInTheMiddleAttackDetected", 0f);
        EventDispatcher.Instance.Dispatch("OnStoryManInTheMiddleAttackDetected", 0f);
    }

    private string SenaryConfigValue => StringTable.ThousandsSeparator;

    private string GetAuxiliaryConfigValue() {
        return StringTable.DecimalSeparator;
    }

    private string ForgetAccountRsaKeyXml => StringTable.CancelLabel;

    /// <summary>
    /// Uses double-checked locking: the first check avoids the lock once a key is cached, and the
    /// second stops two threads from each building one. The modulus is joined from five static
    /// fields in a fixed order. Its SHA-256 digest must match AppConfig.KeyMaterialA under a
    /// fixed-time comparison, or the method throws. A failed check caches nothing, so every later
    /// call checks again and throws again.
    /// </summary>
    private static System.Security.Cryptography.RSA BuildTrustAnchorRsa() {
        if(CachedRsaKey != null) return CachedRsaKey;
        lock (CachedRsaKeyLock) {
            if(CachedRsaKey != null) return CachedRsaKey;
            string modulus = AssetCustomFader._fadeBias + AudioManager._busDuck + SceneOnboardingManager._obStep + CreatorThumbnail._iconRef + QuietNotificationManager._qnTab;
            if (!HkdfSha256.FixedTimeEquals(Sha256Hasher.HashString(modulus), AppConfig.KeyMaterialA)) {
                throw new InvalidOperationException("Chapter trust-anchor digest mismatch.");
            }
            // The verified modulus is wrapped in RSA key XML with a fixed exponent, and only that
            // public key is cached.
            string _kPub = "<RSAKeyValue><Exponent>AQAB</Exponent><Modulus>" + modulus + "</Modulus></RSAKeyValue>";
            RSA pub = RSA.Create();
            pub.FromXmlString(_kPub);
            CachedRsaKey = pub;
            return CachedRsaKey;
        }
    }

    /// <summary>
    /// Sends the avatar index, the extra-content value and the device id together inside the
    /// encrypted "spld" field, each number as a string. It never calls SyncLocalState and only
    /// queues the request.
    /// </summary>
    public void QueueRequestGetSocialStatsAvatar(int avatarIndex, int avatarExtraContent) {
        JSONObject jsonObject = new JSONObject();
        
        JSONObject jsonObjectRequest = new JSONObject();

        jsonObjectRequest["aind"] = avatarIndex.ToString();
        jsonObjectRequest["aec"] = avatarExtraContent.ToString();
        jsonObjectRequest["uid"] = Account.Instance2.DeviceId;

        RSACryptoServiceProvider encKey = new RSACryptoServiceProvider();
        try {
            encKey.FromXmlString(SecondaryConfigString);
        } catch (Exception e) {
            GameUtils.LogDebugIfOn("BackendOperationsManager.RequestGetSocialStatsAvatar, exception while initializing RSACryptoServiceProvider:" + e.ToString());
        }      
        if(encKey != null) {
            try {
                byte[] bytesPlainTextData = System.Text.Encoding.ASCII.GetBytes(jsonObjectRequest.ToString());
                byte[] bytesCypherText = encKey.Encrypt(bytesPlainTextData, false);           
                //now we're done with the encryption key.
                encKey.Dispose();
                jsonObject["spld"] = Convert.ToBase64String(bytesCypherText);
            } catch (Exception e) {            
                GameUtils.LogException3(e);
                jsonObject = new JSONObject();                
            }
        }

        // The local record is updated whether or not encryption succeeded, and before the request
        // is queued.
        Account.Instance2.GetOrCreateRecord(avatarIndex).EffectCount = avatarExtraContent;

        App42Manager.Instance.QueueCustomCode(BackendRequestKind.getSocialStatsAvatar.ToString(), jsonObject);
    }

    /// <summary>
    /// Uses local time, not UTC, and stores the year, month and day as numbers under "cy", "cm" and
    /// "cd".
    /// </summary>
    private SimpleJSON.JSONObject BuildCurrentDateObject() {
        SimpleJSON.JSONObject dateObject = new SimpleJSON.JSONObject();
        DateTime now = DateTime.Now;
        dateObject["cy"] = now.Year;
        dateObject["cm"] = now.Month;
        dateObject["cd"] = now.Day;
        return dateObject;
    }

    /// <summary>
    /// Sends the chapter index as a string under "sind" and only postpones the request; nothing is
    /// sent at this point.
    /// </summary>
    public void PostponeRequestRestartChapterOrStory(int chapterIndex) {
        JSONObject jsonObject = new JSONObject();
        jsonObject["sind"] = chapterIndex.ToString();
        App42Manager.Instance.PostponeCustomCode(BackendRequestKind.restartChapterOrStory.ToString(), jsonObject);
    }

    /// <summary>
    /// Returns {"ched":1} when a live cached response exists for this request kind, and an empty
    /// object otherwise.
    /// </summary>
    public SimpleJSON.JSONObject OptimizeForCachedResponse(BackendRequestKind requestType) {
        SimpleJSON.JSONObject payload = new SimpleJSON.JSONObject();       

        if(BackendResponseCache.IsCachedRequestAlive(requestType)) {
            payload["ched"] = 1;
        }        
        return payload;
    }

    public void QueueRequestSaveAvatarCollections() {
        // Does nothing unless a gamePass entry can be found.
        if(EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass) == null) return;

        // Asks for at most 16 sorted collections.
        JSONArray jsonArray = Account.Instance2.GetSortedAvatarCollections(16);

        // Returns before SyncLocalState, so an empty collection list triggers no sync at all.
        if( 0 == jsonArray.Count) return; //there's nothing to sync
        
        SyncLocalState();

        JSONObject jsonObject = new JSONObject();

        // The collections go into the payload unencrypted; only the device id is encrypted. An
        // encryption failure below resets the object and drops the collections too.
        jsonObject["usyncoll2"] = jsonArray;

        JSONObject jsonObjectRequest = new JSONObject();
        jsonObjectRequest["uid"] = Account.Instance2.DeviceId;

        RSACryptoServiceProvider encKey = new RSACryptoServiceProvider();
        try {
            encKey.FromXmlString(BackendUrl);
        } catch (Exception e) {
            GameUtils.LogDebugIfOn("BackendOperationsManager.QueueRequestSaveAvatarCollections, exception while initializing RSACryptoServiceProvider:" + e.ToString());
        }      
        if(encKey != null) {
            try {
                byte[] bytesPlainTextData = System.Text.Encoding.ASCII.GetBytes(jsonObjectRequest.ToString());
                byte[] bytesCypherText = encKey.Encrypt(bytesPlainTextData, false);           
                //now we're done with the encryption key.
                encKey.Dispose();
                jsonObject["spld"] = Convert.ToBase64String(bytesCypherText);
            } catch (Exception e) {            
                GameUtils.LogException3(e);
                jsonObject = new JSONObject();                
            }
        }

        App42Manager.Instance.QueueCustomCode(BackendRequestKind.saveAvatarCollections.ToString(), jsonObject);
    }

    public bool IsRequestBusy() {
        return App42Manager.Instance.IsBusy();
    }

    /// <summary>
    /// Sets up shared state in SceneStoryManager first. The man-in-the-middle flag is reset,
    /// choiceSecurityIdList takes the trigger's raw choice texts, and choiceSecurityKeyList gets
    /// one random key per text, matched by index. The choice texts and the device id travel
    /// encrypted under "spld"; the scene, line, choice and file values are sent in plain form.
    /// </summary>
    public void RequestPremiumChoice(ContentNode trigger, int sceneIndex, int choiceIndex, string filename, int lineIndex, bool eosModified, string onSuccess, string onFailed, bool isOneLinerPick = false) {
        SyncLocalState();

        SceneStoryManager.premiumChoiceManInTheMiddleAttack = 0;
        SceneStoryManager.choiceSecurityIdList = trigger.CollectRawTextsAll();
        SceneStoryManager.choiceSecurityKeyList = GameUtils.GenerateRandomBase64List(SceneStoryManager.choiceSecurityIdList.Count);
        
        JSONObject jsonObject = new JSONObject();
        // When eosModified is true, "adb" is "1" and "iain" is "2"; otherwise only "adb" is set,
        // to "0".
        if(eosModified) {
            jsonObject["adb"] = "1";
            jsonObject["iain"] = "2";
        }
        else {
            jsonObject["adb"] = "0";
        }
        jsonObject["sind"] = sceneIndex.ToString();
        jsonObject["slind"] = lineIndex.ToString();
        jsonObject["cind"] = choiceIndex.ToString();
        jsonObject["anm"] = filename;
        if(isOneLinerPick) {
            jsonObject["lng"] = 1;
        }
        if(trigger.IsEnabled) {
            jsonObject["ibd"] = 1;
        }
        else {
            jsonObject["ibd"] = 0;
        }
        jsonObject["igne"] = trigger.Index;

        jsonObject["gpsfhs"] = Account.Instance2.RankPoints;

        JSONObject jsonChoiceList = new JSONObject();
        JSONArray choicesArray = new JSONArray();
        // Each choice text adds to the encrypted plaintext, so a trigger with many or long choices
        // can exceed the RSA size limit, and the payload then ends up empty.
        for (int i = 0; i < SceneStoryManager.choiceSecurityIdList.Count; i++) {
            choicesArray.Add(SceneStoryManager.choiceSecurityIdList[i]);
        }
        jsonChoiceList["cid"] = choicesArray;
        jsonChoiceList["uid"] = Account.Instance2.DeviceId;

        RSACryptoServiceProvider encKey = new RSACryptoServiceProvider();
        try {
            encKey.FromXmlString(DefaultConfigString);
        } catch (Exception e) {
            GameUtils.LogDebugIfOn("BackendOperationsManager.RequestPremiumChoice, exception while initializing RSACryptoServiceProvider:" + e.ToString());
        }
        if(encKey != null) {
            try {
                byte[] bytesPlainTextData = System.Text.Encoding.ASCII.GetBytes(jsonChoiceList.ToString());
                byte[] bytesCypherText = encKey.Encrypt(bytesPlainTextData, false);           
                //now we're done with the encryption key.
                encKey.Dispose();
                jsonObject["spld"] = Convert.ToBase64String(bytesCypherText);
            } catch (Exception e) {            
                GameUtils.LogException3(e);
                // This reset also drops the plain fields set above, such as "sind" and "cind".
                jsonObject = new JSONObject();                
            }         
        }

            StorySaveData chosenSaveMoment;
            // A one-liner pick saves the current story; otherwise the save is looked up by scene
            // and line index.
            if(isOneLinerPick) {
                chosenSaveMoment = Account.Instance2.ResolveCurrentStory();
            }
            else {
                chosenSaveMoment = Account.Instance2.GetStorySaveSafe(sceneIndex, lineIndex);            
            }
            // Three requests are sent in order: the save-sync moment is queued, then basicSync is
            // queued, and premiumChoice runs last, so the saved state reaches the backend before
            // the choice.
            QueueRequestSaveSyncMoment(chosenSaveMoment, BackendRequestKind.premiumChoice.ToString());
        App42Manager.Instance.QueueCustomCode(BackendRequestKind.basicSync.ToString(), GetBasicSyncCallParamsFlags(false, true)).RunCustomCode(BackendRequestKind.premiumChoice.ToString(), jsonObject, 2, AppConfig.ReviewPromptCount, null, onSuccess, onFailed, false, "");
    }

    /// <summary>
    /// Sends no payload; null is passed as the request body.
    /// </summary>
    public void RequestGetSketchesBalance(string onSuccess, string onFailed) {
        SyncLocalState();
        App42Manager.Instance.RunCustomCode(BackendRequestKind.getSketchesBalance.ToString(), null, 2, AppConfig.ReviewPromptCount, null, onSuccess, onFailed, false, "");
    }

    /// <summary>
    /// Sends the device id and the requested scene indexes, as numbers, inside the encrypted
    /// payload. An empty list sends an empty "sinds" array, and a null list throws in the loop. A
    /// long list can exceed the RSA size limit, which leaves the request without "spld".
    /// </summary>
    public void RequestGetPremiumChoicesHistory(List<int> sceneIndexes, string onSuccess = "", string onFailed = "") {
        SyncLocalState();
        JSONObject jsonObject = new JSONObject();
        
        JSONObject jsonObjectRequest = new JSONObject();
        jsonObjectRequest["uid"] = Account.Instance2.DeviceId;
        JSONArray jsonArray = new JSONArray();
        for (int i = 0; i < sceneIndexes.Count; i++) {
            jsonArray.Add(sceneIndexes[i]);
        }
        jsonObjectRequest["sinds"] = jsonArray;


        RSACryptoServiceProvider encKey = new RSACryptoServiceProvider();
        try {
            encKey.FromXmlString(SketchPublicKey);
        } catch (Exception e) {
            GameUtils.LogDebugIfOn("BackendOperationsManager.RequestGetPremiumChoicesHistory, exception while initializing RSACryptoServiceProvider:" + e.ToString());
        }      
        if(encKey != null) {
            try {
                byte[] bytesPlainTextData = System.Text.Encoding.ASCII.GetBytes(jsonObjectRequest.ToString());
                byte[] bytesCypherText = encKey.Encrypt(bytesPlainTextData, false);           
                //now we're done with the encryption key.
                encKey.Dispose();
                jsonObject["spld"] = Convert.ToBase64String(bytesCypherText);
            } catch (Exception e) {            
                GameUtils.LogException3(e);
                jsonObject = new JSONObject();                
            }
        }

        App42Manager.Instance.RunCustomCode(BackendRequestKind.getPremiumChoicesHistory.ToString(), jsonObject, 2, AppConfig.ReviewPromptCount, null, onSuccess, onFailed, false, "");
    }
}
