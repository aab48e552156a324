/*
 * Builds player requests and hands them to App42Manager's custom-code calls, applying server time
 * from responses in ApplyServerTime. Most request methods follow one path: call SyncLocalState,
 * build an outer JSONObject for the body, and build an inner req object holding the device id and
 * the sensitive fields. That inner object's JSON text is RSA-encrypted with key XML chosen per
 * request, and the Base64 ciphertext is stored under spld. Many requests first queue a basicSync
 * call ahead of the main call, and the story chapter request is postponed instead of run. Static
 * fields hold RSA key caches, their locks, the save-sync moment and a request counter shared by
 * all instances.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using SimpleJSON;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.customCode;
using System.Security.Cryptography;

public partial class BackendOperationsManager : MonoBehaviour
{

    private static BackendOperationsManager Instance;

    /// <summary>
    /// 1800 seconds is 30 minutes; the name ties this spacing to save-sync moments, whose last time
    /// is kept in LastSaveSyncMoment starting at 0.
    /// </summary>
    public const float SAVE_SYNC_MOMENT_MIN_INTERVAL_SECONDS = 1800f;
    private static float LastSaveSyncMoment = 0f;
    private static RSA CachedRsaKey;
    private static readonly object CachedRsaKeyLock = new object();
    /// <summary>
    /// Filled once by GetPremTrustAnchorKey under PremTrustAnchorLock and returned on every later
    /// call.
    /// </summary>
    private static RSA PremTrustAnchorKey;
    private static readonly object PremTrustAnchorLock = new object();
    private static RSA FallbackRsaKey;
    private static readonly object syncLock = new object();
    private static int PendingRequestCount;

    private void Awake()
    {
        // Keeps this GameObject, and coroutines started on it such as the one in
        // RequestLoadDefaultBundles, alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Builds and caches an RSA public key whose modulus text is assembled from five string fields,
    /// so the concatenation, hash check and XML parse happen once per process.
    /// </summary>
    static RSA GetPremTrustAnchorKey()
    {
        // Lock-free fast path for callers after the key exists; the repeated check inside the lock
        // covers two threads that both passed this one, so only one of them builds the key.
        if (PremTrustAnchorKey != null)
        {
            return PremTrustAnchorKey;
        }

        lock (PremTrustAnchorLock)
        {
            if (PremTrustAnchorKey != null)
            {
                return PremTrustAnchorKey;
            }

            // The pieces are joined in this fixed order; changing the order or any piece changes
            // both the modulus and its hash.
            string m = AnimationButtonFlash._flickerSeed + SketchThumbnail.tplCode + FeatureFlags.ConfigPayload + AvatarNameResolver.nmTag + SceneRestartManager._rsPing;
            // Compares the hash of the assembled text with AppConfig.KeyMaterialB and throws on
            // mismatch, before any key is created, so nothing is cached and the next call repeats
            // the check.
            if (!HkdfSha256.FixedTimeEquals(Sha256Hasher.HashString(m), AppConfig.KeyMaterialB))
            {
                throw new InvalidOperationException("Prem trust-anchor digest mismatch.");
            }
            // The joined text goes in unchanged as the Base64 Modulus, with AQAB as the exponent.
            string key = "<RSAKeyValue><Exponent>AQAB</Exponent><Modulus>" + m + "</Modulus></RSAKeyValue>";

            RSA rsa = RSA.Create();
            rsa.FromXmlString(key);
            // Assigned only after FromXmlString succeeds, so a parse exception leaves the cache
            // null and a later call retries.
            PremTrustAnchorKey = rsa;
            return PremTrustAnchorKey;
        }
    }

    /// <summary>
    /// Wraps the already encrypted private data and the provider name in a second RSA layer. A
    /// device without a DeviceId queues basicSync and getGeneralBalance ahead of signInOrRegister,
    /// while a device with one calls signIn alone.
    /// </summary>
    public void RequestAccountSignIn(string prvatDataEncrypted, LoginProvider platform ,string onSuccess, string onFailed)
    {
        // Runs first, so no response cached before this sign-in can be served after it.
        BackendResponseCache.ClearBackendCache();

        // Called before building the payload, as in every request method here except
        // PostponeRequestStoryChapterComplete.
        SyncLocalState();

        JSONObject obj = new JSONObject();
        JSONObject req = new JSONObject();
        req["sgk"] = prvatDataEncrypted;
        // ToString on the enum sends the member name, not its numeric value.
        req["sgm"] = platform.ToString();

        string uKeyStr = CryptoKeyPrimary;
        var cryptoServiceProvider = new RSACryptoServiceProvider();
        try
        {
            // A key parse failure is only logged; execution continues into the encryption step.
            cryptoServiceProvider.FromXmlString(uKeyStr);
        }
        catch (Exception e)
        {
            GameUtils.LogDebugIfOn("BackendOperationsManager.RequestAccountSignIn, exception while initializing RSACryptoServiceProvider:" + e.ToString());
        }
        if (cryptoServiceProvider != null)
        {
            try
            {
                // The JSON text is ASCII-encoded and encrypted with PKCS#1 v1.5 padding, which
                // false selects over OAEP. It must fit in the key size minus 11 bytes, for example
                // 245 bytes with a 2048-bit key; longer text makes Encrypt throw.
                byte[] EncrBytes = cryptoServiceProvider.Encrypt(System.Text.Encoding.ASCII.GetBytes(req.ToString()), false);
                cryptoServiceProvider.Dispose();
                obj["spld"] = Convert.ToBase64String(EncrBytes);
            }
            catch (Exception ex)
            {
                // On failure the body becomes an empty object, so the request is still sent but
                // carries no spld field.
                obj = new JSONObject();
                GameUtils.LogException3(ex);
                cryptoServiceProvider.Dispose();
            }
        }

        // Both null and an empty string count as having no device id and take the registration
        // path.
        if (Account.Instance2.DeviceId == null || Account.Instance2.DeviceId.Length == 0)
        { 
            //queue another request for account data synchronization
            App42Manager.Instance.QueueCustomCode(BackendRequestKind.basicSync.ToString(), GetBasicSyncCallParamsFlags(false, true))
                                      .QueueCustomCode(BackendRequestKind.getGeneralBalance.ToString(), OptimizeForCachedResponse(BackendRequestKind.getGeneralBalance))
                                      .RunCustomCode(BackendRequestKind.signInOrRegister.ToString(), obj, 3,
                                                     AppConfig.ReviewPromptCount, null, onSuccess, onFailed, false, "");
            return;
        }

        App42Manager.Instance.RunCustomCode(BackendRequestKind.signIn.ToString(), obj, 3,
                                                 AppConfig.ReviewPromptCount, null, onSuccess, onFailed, false, "");

    }

    public void RequestConsumePromoCode(string promo_code, string onSuccess, string onFailed)
    {

        SyncLocalState();

        JSONObject obj = new JSONObject();
        // Invariant upper-casing sends abc12 and ABC12 as the same value on any device culture; a
        // null code throws here before anything is queued.
        obj["cid"] = promo_code.ToUpperInvariant();

        // The basicSync entry is queued first and the promo call is chained after it.
        App42Manager.Instance.QueueCustomCode(BackendRequestKind.basicSync.ToString(), GetBasicSyncCallParamsFlags(false, true))
                                      .RunCustomCode(BackendRequestKind.consumePromoCode.ToString(), obj, 0, AppConfig.ReviewPromptCount,
                                                    null, onSuccess, onFailed, false, "");

    }

    public void RequestEmailUnsubscribe(string onSuccess, string onFailed)
    {

        SyncLocalState();

        // The body stays empty; the call relies only on the queued basicSync and the server's own
        // account context.
        JSONObject obj = new JSONObject();

        //put the operation into the queue to re-sync all data if that hasn't been performed yet
        App42Manager.Instance.QueueCustomCode(BackendRequestKind.basicSync.ToString(), GetBasicSyncCallParamsFlags(false, true))
                                    .RunCustomCode(BackendRequestKind.emailUnsubscribe.ToString(), obj, 0, AppConfig.ReviewPromptCount,
                                                    null, onSuccess, onFailed, false, "");

    }

    /// <summary>
    /// Sends the cloud save array in plain text under sd and the encrypted device id under spld;
    /// both callbacks default to empty strings.
    /// </summary>
    public void RequestSaveSync(string onSuccess = "", string onFailed = "")
    {
        SyncLocalState();

        JSONObject obj = new JSONObject();
        obj["sd"] = Account.Instance2.ToCloudSaveArray();


        JSONObject req = new JSONObject();
        req["uid"] = Account.Instance2.DeviceId;

        //encrypt before sending further
        string uKeyStr = TertiaryConfigString;
        var cryptoServiceProvider = new RSACryptoServiceProvider();
        try
        {
            cryptoServiceProvider.FromXmlString(uKeyStr);
        }
        catch (Exception e)
        {
            GameUtils.LogDebugIfOn("BackendOperationsManager.RequestSaveSync, exception while initializing RSACryptoServiceProvider:" + e.ToString());
        }
        if (cryptoServiceProvider != null)
        {
            try
            {
                byte[] EncrBytes = cryptoServiceProvider.Encrypt(System.Text.Encoding.ASCII.GetBytes(req.ToString()), false);
                cryptoServiceProvider.Dispose();
                obj["spld"] = Convert.ToBase64String(EncrBytes);
            }
            catch (Exception ex)
            {
                // Resetting the body here also drops sd, so a failed encryption sends no save
                // data.
                obj = new JSONObject();
                GameUtils.LogException3(ex);
                cryptoServiceProvider.Dispose();
            }
        }

        // Runs directly, with no basicSync queued ahead of it.
        App42Manager.Instance.RunCustomCode(BackendRequestKind.saveSync.ToString(), obj, 2, AppConfig.ReviewPromptCount, null, onSuccess, onFailed, false, "");
    }

    public void RequestLoadDefaultBundles(string onSuccess, string onFailed, bool ABTestActions)
    {
        // The coroutine runs on this component, so the GameObject must be active when this is
        // called.
        StartCoroutine(RequestGetInitialInfoCoroutine(onSuccess, onFailed, ABTestActions));
    }



    /// <summary>
    /// Encrypts the spin details under a separate key and queues a save-sync moment and basicSync
    /// before the spinWheel call.
    /// </summary>
    public void RequestSpinWheel(OfferRecord item, string onSuccess, string onFailed)
    {
        SyncLocalState();

        JSONObject obj = new JSONObject();
        // Both arrays start empty; an encryption failure below replaces the whole body and drops
        // them too.
        obj["ulptc"] = new JSONArray();
        obj["uccc"] = new JSONArray();

        JSONObject req = new JSONObject();
        req["uid"] = (string)Account.Instance2.DeviceId;

        // Copies the static double-odds flag as 1 or 0; the flag is cleared further down, so one
        // spin consumes one request.
        if(WheelItem.doubleOddsRequested)
        {
            req["dor"] = 1;
        }
        else
        {
            req["dor"] = 0;
        }

        // dceoiv is added only when an item is given and its parsed SKU code equals LastSlotIndex;
        // a null item leaves it out.
        if (item != null && item.ParseIapSkuCode2() == Account.Instance2.LastSlotIndex)
        {
            req["dceoiv"] = Account.Instance2.LastSlotIndex;

        }
        // Runs before PendingProfileUpdates is read, so whatever it removes is left out of wshcds.
        Account.Instance2.RemoveOwnedPendingCards();
        req["wshcds"] = Account.Instance2.PendingProfileUpdates;

        //encrypt before sending further
        int lpTCount = AssetsManager.Instance2.lobbyDataAsset.maxLiveProfileThemeId + 1;
        // One more than the highest live theme id, for example 15 when that id is 14, which counts
        // ids starting at 0.
        req["lptc"] = lpTCount;
        string uKeyStr = CryptoKeySecondary;
        var cryptoServiceProvider = new RSACryptoServiceProvider();
        try
        {
            cryptoServiceProvider.FromXmlString(uKeyStr);
        }
        catch (Exception e)
        {
            GameUtils.LogDebugIfOn("BackendOperationsManager.RequestSpinWheel, exception while initializing RSACryptoServiceProvider:" + e.ToString());
        }
        if (cryptoServiceProvider != null)
        {
            try
            {
                byte[] EncrBytes = cryptoServiceProvider.Encrypt(System.Text.Encoding.ASCII.GetBytes(req.ToString()), false);
                cryptoServiceProvider.Dispose();
                obj["spld"] = Convert.ToBase64String(EncrBytes);
            }
            catch (Exception ex)
            {
                obj = new JSONObject();
                GameUtils.LogException3(ex);
                cryptoServiceProvider.Dispose();
            }
        }

        // Cleared after the payload is built, even when encryption failed.
        WheelItem.doubleOddsRequested = false;
        // Queued before the basicSync and spinWheel calls, tagged spinWheel.
        QueueRequestSaveSyncMoment(null, "spinWheel");
        App42Manager.Instance.QueueCustomCode(BackendRequestKind.basicSync.ToString(), GetBasicSyncCallParamsFlags(false, true))
                                  .RunCustomCode(BackendRequestKind.spinWheel.ToString(), obj, 2, AppConfig.ReviewPromptCount, null, onSuccess, onFailed, false, "");
    }

    public void RequestBasicSync(string onSuccess, string onFailed, bool ABTestActions)
    {

        SyncLocalState();

        // Unlike the chained requests, basic sync passes the caller's ABTestActions value through
        // to the payload builder.
        App42Manager.Instance.RunCustomCode(BackendRequestKind.basicSync.ToString(), GetBasicSyncCallParamsFlags(ABTestActions, true), 2, AppConfig.ReviewPromptCount, null, onSuccess, onFailed, false, "");

    }

    public void RequestBasicSyncAndSaveSync(string onSuccess, string onFailed, bool ABTestActions)
    {

        SyncLocalState();

        //also schedule SendSaveSyncMoment soon afterwards, as we may have to re-run SendSaveSync
        QueueRequestSaveSyncMoment(null, "refocus");

        App42Manager.Instance.RunCustomCode(BackendRequestKind.basicSync.ToString(), GetBasicSyncCallParamsFlags(ABTestActions, true), 2, AppConfig.ReviewPromptCount, null, onSuccess, onFailed, false, "");

    }

    public void RequestSaveAvatarCollections(JSONArray profileThemeIds, string onSuccess, string onFailed)
    {

        SyncLocalState();

        JSONObject obj = new JSONObject();
        // Theme ids travel in plain text; only the device id goes inside spld.
        obj["usyncoll2"] = profileThemeIds;


        JSONObject req = new JSONObject();
        req["uid"] = (string)Account.Instance2.DeviceId;



        //encrypt before sending further
        string uKeyStr = BackendUrl;
        var cryptoServiceProvider = new RSACryptoServiceProvider();
        try
        {
            // The key XML for this request is read from BackendUrl.
            cryptoServiceProvider.FromXmlString(uKeyStr);
        }
        catch (Exception e)
        {
            GameUtils.LogDebugIfOn("BackendOperationsManager.RequestSaveAvatarCollections, exception while initializing RSACryptoServiceProvider:" + e.ToString());
        }
        if (cryptoServiceProvider != null)
        {
            try
            {
                byte[] EncrBytes = cryptoServiceProvider.Encrypt(System.Text.Encoding.ASCII.GetBytes(req.ToString()), false);
                cryptoServiceProvider.Dispose();
                obj["spld"] = Convert.ToBase64String(EncrBytes);
            }
            catch (Exception ex)
            {
                // This reset also drops usyncoll2, so the collections are not sent after a
                // failure.
                obj = new JSONObject();
                GameUtils.LogException3(ex);
                cryptoServiceProvider.Dispose();
            }
        }


        App42Manager.Instance.RunCustomCode(BackendRequestKind.saveAvatarCollections.ToString(), obj, 2, AppConfig.ReviewPromptCount, null, onSuccess, onFailed, false, "");

    }

    public void RequestUnlockCardsVolume(string onSuccess, string onFailed, int volume)
    {
        SyncLocalState();

        JSONObject obj = new JSONObject();
        
        JSONObject req = new JSONObject();
        req["uid"] = (string)Account.Instance2.DeviceId;
        // The volume is sent as a decimal string inside the encrypted part.
        req["vid"] = volume.ToString();

        //encrypt before sending further
        string uKeyStr = AchievementsKey;
        var cryptoServiceProvider = new RSACryptoServiceProvider();
        try
        {
            cryptoServiceProvider.FromXmlString(uKeyStr);
        }
        catch (Exception e)
        {
            GameUtils.LogDebugIfOn("BackendOperationsManager.RequestUnlockCardsVolume, exception while initializing RSACryptoServiceProvider:" + e.ToString());
        }
        if (cryptoServiceProvider != null)
        {
            try
            {
                byte[] EncrBytes = cryptoServiceProvider.Encrypt(System.Text.Encoding.ASCII.GetBytes(req.ToString()), false);
                cryptoServiceProvider.Dispose();
                obj["spld"] = Convert.ToBase64String(EncrBytes);
            }
            catch (Exception ex)
            {
                obj = new JSONObject();
                GameUtils.LogException3(ex);
                cryptoServiceProvider.Dispose();
            }
        }

        App42Manager.Instance.QueueCustomCode(BackendRequestKind.basicSync.ToString(), GetBasicSyncCallParamsFlags(false, true))
                                  .RunCustomCode(BackendRequestKind.unlockCardsVolume.ToString(), obj, 2, AppConfig.ReviewPromptCount, null, onSuccess, onFailed, false, "");
    }



    public void RequestUnlockNpcSkin(string onSuccess, string onFailed, int skinIndex, int purchaseMethod, int amount)
    {

        SyncLocalState();
        JSONObject obj = new JSONObject();

        JSONObject req = new JSONObject();
        req["uid"] = (string)Account.Instance2.DeviceId;
        req["sind"] = skinIndex.ToString();

        // amount is stored under pm only when above zero.
        if (amount > 0)
        {
            req["pm"] = amount.ToString();
        }

        // purchaseMethod is stored under amt only when zero or above, so passing -1 leaves amt
        // out.
        if (purchaseMethod >= 0)
        {
            req["amt"] = purchaseMethod.ToString();
        }


        string uKeyStr = QuinaryConfigValue;
        var cryptoServiceProvider = new RSACryptoServiceProvider();
        try
        {
            cryptoServiceProvider.FromXmlString(uKeyStr);
        }
        catch (Exception e)
        {
            GameUtils.LogDebugIfOn("BackendOperationsManager.RequestUnlockNpcSkin, exception while initializing RSACryptoServiceProvider:" + e.ToString());
        }
        if (cryptoServiceProvider != null)
        {
            try
            {
                byte[] EncrBytes = cryptoServiceProvider.Encrypt(System.Text.Encoding.ASCII.GetBytes(req.ToString()), false);
                cryptoServiceProvider.Dispose();
                obj["spld"] = Convert.ToBase64String(EncrBytes);
            }
            catch (Exception ex)
            {
                obj = new JSONObject();
                GameUtils.LogException3(ex);
                cryptoServiceProvider.Dispose();
            }
        }


        App42Manager.Instance.QueueCustomCode(BackendRequestKind.basicSync.ToString(), GetBasicSyncCallParamsFlags(false, true))
                                  .RunCustomCode(BackendRequestKind.unlockNpcSkin.ToString(), obj, 2, AppConfig.ReviewPromptCount,
                                                 null, onSuccess, onFailed, false, "");
    }


    public void RequestGetSocialStatsAvatar(int aIndex, int aEmotion, string onSuccess, string onFailed)
    {

        SyncLocalState();

        JSONObject obj = new JSONObject();

        JSONObject req = new JSONObject();
        req["aind"] = aIndex.ToString();
        req["aec"] = aEmotion.ToString();
        req["uid"] = (string)Account.Instance2.DeviceId;


        string uKeyStr = SecondaryConfigString;
        var cryptoServiceProvider = new RSACryptoServiceProvider();
        try
        {
            cryptoServiceProvider.FromXmlString(uKeyStr);
        }
        catch (Exception e)
        {
            GameUtils.LogDebugIfOn("BackendOperationsManager.RequestGetSocialStatsAvatar, exception while initializing RSACryptoServiceProvider:" + e.ToString());
        }
        if (cryptoServiceProvider != null)
        {
            try
            {
                byte[] EncrBytes = cryptoServiceProvider.Encrypt(System.Text.Encoding.ASCII.GetBytes(req.ToString()), false);
                cryptoServiceProvider.Dispose();
                obj["spld"] = Convert.ToBase64String(EncrBytes);
            }
            catch (Exception ex)
            {
                obj = new JSONObject();
                GameUtils.LogException3(ex);
                cryptoServiceProvider.Dispose();
            }
        }

        // Records the requested emotion on the avatar record before the request runs, so it is set
        // even if the request later fails.
        Account.Instance2.GetOrCreateRecord(aIndex).EffectCount = aEmotion;

        // Runs without a queued basicSync.
        App42Manager.Instance.RunCustomCode(BackendRequestKind.getSocialStatsAvatar.ToString(), obj, 0, AppConfig.ReviewPromptCount, null, onSuccess, onFailed, false, "");
    }

    /// <summary>
    /// Key XML for the story chapter payload, read from StringTable.ConfirmPrompt.
    /// </summary>
    private string StoryChapterRsaXml
    {
        get
        {
            return StringTable.ConfirmPrompt;
        }
    }

    private string AlternateRsaXml
    {
        get
        {
            return StringTable.ApplicationTitle;
        }
    }

    /// <summary>
    /// Skips SyncLocalState and takes no callbacks; the encrypted payload is handed to
    /// PostponeCustomCode instead of being run now.
    /// </summary>
    public void PostponeRequestStoryChapterComplete(int sIndex, int cIndex)
    {
        JSONObject obj = new JSONObject();

        JSONObject req = new JSONObject();
        req["cind"] = cIndex.ToString();
        req["sind"] = sIndex.ToString();
        req["uid"] = (string)Account.Instance2.DeviceId;



        //encrypt before sending further
        string uKeyStr = StoryChapterRsaXml;
        var cryptoServiceProvider = new RSACryptoServiceProvider();
        try
        {
            cryptoServiceProvider.FromXmlString(uKeyStr);
        }
        catch (Exception e)
        {
            GameUtils.LogDebugIfOn("BackendOperationsManager.RequestGetSocialStatsAvatar, exception while initializing RSACryptoServiceProvider:" + e.ToString());
        }
        if (cryptoServiceProvider != null)
        {
            try
            {
                byte[] EncrBytes = cryptoServiceProvider.Encrypt(System.Text.Encoding.ASCII.GetBytes(req.ToString()), false);
                cryptoServiceProvider.Dispose();
                obj["spld"] = Convert.ToBase64String(EncrBytes);
            }
            catch (Exception ex)
            {
                obj = new JSONObject();
                GameUtils.LogException3(ex);
                cryptoServiceProvider.Dispose();
            }
        }
        App42Manager.Instance.PostponeCustomCode(BackendRequestKind.storyChapterComplete.ToString(), obj);

    }

    /// <summary>
    /// Reads srvt from a response node and passes it to SetServerTimeOffset; any exception is
    /// logged and swallowed so response handling continues.
    /// </summary>
    private void ApplyServerTime(JSONNode node)
    {
        try
        {
            // A null node or a missing srvt returns without touching the offset.
            if (null == node || node["srvt"] == null)
            {
                return;
            }

            Int64 t = 0;
            // For example, 12345 parses and is applied as-is, while non-numeric text fails
            // TryParse and leaves the offset unchanged.
            if (Int64.TryParse(node["srvt"].Value, out t))
            {
                Account.Instance2.SetServerTimeOffset(t);
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }
}
