/*
 * Builds cloud-code requests and sends them through App42Manager.Instance, each as a JSONObject
 * payload named by a BackendRequestKind value. Most requests call SyncLocalState first. They then
 * either run at once with RunCustomCode, passing the names of the success and exception events, or
 * queue with QueueCustomCode to travel in a later batch. Many chains put a basicSync sub-request,
 * built by GetBasicSyncCallParamsFlags, ahead of the main one. Device-bound parameters are written
 * to JSON, RSA-encrypted with a key read from one of the config values, and sent Base64-encoded
 * under "spld". QueueRequestSaveSyncMoment throttles progress saves, and RegisterCachedRequest
 * records request types in cachedRequests.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using SimpleJSON;

public partial class BackendOperationsManager : MonoBehaviour
{
	//  Profile requests
	public void RequestGetUserSketches(int sourceUIDFilter, string onSuccessEvent, string onExceptionEvent){
		// Called before the payload is built, as in most requests below.
		SyncLocalState();
		JSONObject cloudCodeData = new JSONObject ();
		// These values are never sent in clear; only their encrypted form goes out, under "spld".
		JSONObject securedParams = new JSONObject ();
		securedParams ["src"] = sourceUIDFilter;
		securedParams ["uid"] = Account.Instance2.DeviceId;
		System.Security.Cryptography.RSACryptoServiceProvider RSA = new System.Security.Cryptography.RSACryptoServiceProvider ();
		try 
		{
			// A key string that fails to parse is only logged, and the encryption step below still
			// runs on this provider.
			RSA.FromXmlString (SecondaryConfigValue);
		}
		catch (System.Exception e) 
		{
			GameUtils.LogDebugIfOn ("BackendOperationsManager.RequestGetUserSketches, exception while initializing RSACryptoServiceProvider:" + e.ToString ());
		}
		if (RSA != null) {
			try
			{
				// The JSON is encoded as ASCII, so any non-ASCII character becomes '?'. With
				// PKCS#1 v1.5 padding (false), the plaintext may be at most the key size in bytes
				// minus 11. For a 1024-bit key that is 117 bytes; a longer securedParams string
				// throws and lands in the catch.
				byte[] encrypted = RSA.Encrypt(System.Text.Encoding.ASCII.GetBytes(securedParams.ToString()), false);
				cloudCodeData["spld"] = Convert.ToBase64String(encrypted);
			}
			catch (System.Exception e)
			{
				// Encryption failure replaces the whole payload with an empty object, and the
				// request below is still sent.
				cloudCodeData = new JSONObject(); // no additional params
				GameUtils.LogException3(e);
			}
			finally
			{
				RSA.Dispose();
			}
		}
		// Runs immediately; the outcome is reported through the two event names given by the
		// caller.
		App42Manager.Instance.RunCustomCode (BackendRequestKind.getUserSketches.ToString (), cloudCodeData , 2, AppConfig.ReviewPromptCount, null, onSuccessEvent, onExceptionEvent, false);
	}

    /// <summary>
    /// Queues a saveSync, rate-limited by the moment the last saveSync was ack'ed:
    /// skipped if a request is in flight, if the minimum interval has not elapsed yet
    /// or if a saveSync is already queued.
    /// </summary>
    /// <param name="pSerializedSyncMoment">story progress to apply before saving, may be null</param>
    /// <param name="pReason">short log label for the saving reason</param>
    /// <returns>true if the saveSync was queued</returns>
    public bool QueueRequestSaveSyncMoment(StorySaveData pSerializedSyncMoment, string pReason)
    {
        if (App42Manager.Instance.IsBusy ())
        {
            GameUtils.LogDebugIfEnabledFlag ("BackendOperationsManager.QueueRequestSaveSyncMoment(" + pReason + "), skipped: a request is in flight");
            return false;
        }
        // A negative LastSaveSyncMoment skips the interval check, so the only limits left are the
        // busy check and the queued check.
        if (LastSaveSyncMoment >= 0)
        {
            // realtimeSinceStartup keeps advancing while Time.timeScale is 0. For example, an ack
            // at 100 s, a call at 130 s and a 60 s interval give 30 < 60, so the save is skipped.
            float lSecondsSinceAck = Time.realtimeSinceStartup - LastSaveSyncMoment;
            float lMinInterval = SAVE_SYNC_MOMENT_MIN_INTERVAL_SECONDS;
            if (GameBalance.Instance != null)
            {
                // When GameBalance is present, its interval replaces the built-in constant.
                lMinInterval = GameBalance.Instance.GetSsmInterval ();
            }
            if (lSecondsSinceAck < lMinInterval)
            {
                GameUtils.LogDebugIfEnabledFlag ("BackendOperationsManager.QueueRequestSaveSyncMoment(" + pReason + "), skipped: last saveSync ack was " + lSecondsSinceAck.ToString ("F0") + " s ago, min interval " + lMinInterval.ToString ("F0") + " s");
                return false;
            }
        }
        //at most one saveSync may be pending
        if (App42Manager.Instance.HasQueuedCustomCode (BackendRequestKind.saveSync.ToString ()))
        {
            GameUtils.LogDebugIfEnabledFlag ("BackendOperationsManager.QueueRequestSaveSyncMoment(" + pReason + "), skipped: a saveSync is already queued");
            return false;
        }
        // The progress is applied only after every skip check has passed, so a skipped call leaves
        // Account.Instance2 unchanged.
        if (pSerializedSyncMoment != null)
        {
            Account.Instance2.ApplyStoryProgress (pSerializedSyncMoment, 0);
        }
        QueueRequestSaveSync ();
        // The result is read back from the queue rather than assumed, so the method returns false
        // if QueueRequestSaveSync queued nothing.
        bool lQueued = App42Manager.Instance.HasQueuedCustomCode (BackendRequestKind.saveSync.ToString ());
        GameUtils.LogDebugIfEnabledFlag ("BackendOperationsManager.QueueRequestSaveSyncMoment(" + pReason + "), saveSync queued: " + lQueued.ToString ());
        return lQueued;
    }

    /// <summary>
    /// Postpones a rateChapter request carrying the rating, section and chapter as strings. It has
    /// no callbacks and does not call SyncLocalState.
    /// </summary>
    public void PostponeRequestRateChapter (int sectionIndex, int chapterIndex, int rating)
	{
		JSONObject cloudCodeData = new JSONObject ();
		cloudCodeData ["rtng"] = rating.ToString (); 
		cloudCodeData ["sind"] = sectionIndex.ToString ();
		cloudCodeData ["cind"] = chapterIndex.ToString ();
		App42Manager.Instance.PostponeCustomCode (BackendRequestKind.rateChapter.ToString (), cloudCodeData);
	}

	/// <summary>
	/// Requests either the player's own public profile or a random one (randomUserProfile). It can
	/// send a profile update and update operations in the same call. With deffer true it only
	/// queues the request.
	/// </summary>
	public void RequestGetUserPublicProfile (bool randomUserProfile, JSONObject userProfileToUpdate, JSONObject updateOperations, string onSuccessEvent, string onExceptionEvent, bool deffer = false)
    {
		SyncLocalState();
		// The argument is true only when a profile update is sent with this request.
		PublicProfileThemeQuota.CapturePendingChanges (null != userProfileToUpdate);
        JSONObject cloudCodeData = new JSONObject ();
		if (null != userProfileToUpdate) {
			cloudCodeData ["prof"] = userProfileToUpdate; 
            // The HasDuplicates flag is cleared as soon as an update is sent, before any reply
            // arrives.
            if (Account.Instance2.Profile != null) {
                Account.Instance2.Profile.HasDuplicates = false;
            }
        }
        else
        {
            GameUtils.LogDebugIfEnabledFlag("RequestGetUserPublicProfile(): No profile to update is sent to cloud!");
            // The slot and anthology counts are sent only when the player asks for their own
            // profile without an update.
            if (!randomUserProfile) {
    			cloudCodeData ["comcc2"] = Account.Instance2.CountActiveSlots ();
    			cloudCodeData ["comsc2"] = Account.Instance2.GetFullyAvailableAnthologies ().Count;
            }
		}
        if (null != updateOperations)
        {
			cloudCodeData ["ops"] = updateOperations; 
		}
        JSONObject securedParams = new JSONObject ();
        if (randomUserProfile) 
        {
            securedParams["rand"] = 1;
        }
        else 
        {
        	securedParams["rand"] = 0;
        }
        securedParams["lksuid"] = Account.Instance2.ShareText;
        securedParams["repsuid"] = Account.Instance2.CountryCode;
        securedParams ["uid"] = Account.Instance2.DeviceId; 
		// skpcut is 1 when LobbyStoryData already holds cached cutscenes, and 0 otherwise.
		if (LobbyStoryData.CachedCutscenes != null) {
			securedParams ["skpcut"] = 1;
		} else {
			securedParams ["skpcut"] = 0;
		}

        System.Security.Cryptography.RSACryptoServiceProvider RSA = new System.Security.Cryptography.RSACryptoServiceProvider ();
		try 
		{
			RSA.FromXmlString (QuaternaryConfigValue);
		}
		catch (System.Exception e) 
		{
			GameUtils.LogDebugIfOn ("BackendOperationsManager.RequestGetUserPublicProfile, exception while initializing RSACryptoServiceProvider:" + e.ToString ());
		}
		if (RSA != null) {
			try
			{
				byte[] encrypted = RSA.Encrypt(System.Text.Encoding.ASCII.GetBytes(securedParams.ToString()), false);
				cloudCodeData["spld"] = Convert.ToBase64String(encrypted);
			}
			catch (System.Exception e)
			{
				cloudCodeData = new JSONObject(); // no additional params
				GameUtils.LogException3(e);
			}
			finally
			{
				RSA.Dispose();
			}
		}

		// Both values are cleared whether or not encryption succeeded, so each is sent at most
		// once.
		Account.Instance2.ShareText = "";
		Account.Instance2.CountryCode = "";
		// A non-empty ReferrerUrl also queues an achievements sync.
		if (Account.Instance2.ReferrerUrl.Length > 0)
		{
			QueueAchievementsSync();
		}

        // Deferred requests are only queued, so onSuccessEvent and onExceptionEvent are not used
        // on this path.
        if (deffer)
        {
			App42Manager.Instance.QueueCustomCode (BackendRequestKind.getUserPublicProfile.ToString (), cloudCodeData);
		}
		else
        {
            // If either record store is empty, both balance requests are queued first so they go
            // in the same batch as the profile request. Both branches run the same profile call.
            if (!JsonRecordTable.Instance.HasRecords() || !RecordStore.Instance.HasLoadedRecords())
            {
				App42Manager.Instance.QueueCustomCode (BackendRequestKind.getCardsBalance.ToString (), null);
				App42Manager.Instance.QueueCustomCode (BackendRequestKind.getCardVolumesBalance.ToString (), null);
                App42Manager.Instance.RunCustomCode (BackendRequestKind.getUserPublicProfile.ToString (), cloudCodeData , 0, AppConfig.ReviewPromptCount, null, onSuccessEvent, onExceptionEvent, false);
            }
            else
            {
				App42Manager.Instance.RunCustomCode (BackendRequestKind.getUserPublicProfile.ToString (), cloudCodeData , 0, AppConfig.ReviewPromptCount, null, onSuccessEvent, onExceptionEvent, false);
            }
        }
	}
		
	/// <summary>
	/// Coroutine. Suspends the game until the NetworkManager resumes it.
	/// </summary>
	/// <returns>The game stalling.</returns>
	private IEnumerator GameStalling(string onSuccessEvent, string onExceptionEvent, bool pCacheRequest)
	{		
		// Setting timeScale to 0 freezes scaled game time. The coroutine then yields one frame
		// before showing the stalling view.
		Time.timeScale = 0f;
		yield return null;

		GameUtils.LogDebugIfEnabledFlag ("GameStalling(); We are stalling until network is available...");

		// This requires a NetworkManager component on the same GameObject; the method dereferences
		// it without a check.
		NetworkManager pNetworkManager = (NetworkManager)gameObject.GetComponent(typeof(NetworkManager));

		pNetworkManager.UpdateStallingViewVisibility (true, string.Empty, new string[] { ((int)NetworkManager.PConnectionErrors.NETWORK_ERROR_NO_NETWORK).ToString () }, false, onSuccessEvent, onExceptionEvent, pCacheRequest);
	}

	/// <summary>
	/// Claims an incentivized ad reward, sending the reward type and index as strings.
	/// QueueCustomCode returns an object that accepts RunCustomCode, so the basicSync is queued
	/// ahead of the reward request and sent with it.
	/// </summary>
	public void RequestGetIncentAdReward(int iaRewardType, int iaIndex, string onSuccessEvent, string onExceptionEvent){
		SyncLocalState();
		JSONObject cloudCodeData = new JSONObject ();
		cloudCodeData ["rwt"] = iaRewardType.ToString (); 
		cloudCodeData ["iain"] = iaIndex.ToString ();
		App42Manager.Instance.QueueCustomCode (BackendRequestKind.basicSync.ToString (), GetBasicSyncCallParamsFlags (false, true)).RunCustomCode (BackendRequestKind.getIncentAdReward.ToString (), cloudCodeData , 2, AppConfig.ReviewPromptCount, null, onSuccessEvent, onExceptionEvent, false);
	}

	// Caching/Resending requests

	// Registering the request with the cache.
	public void RegisterCachedRequest(string cachedRequestType)
	{
		// Adds a request type to cachedRequests unless that type is already there. An empty type
		// is ignored.
		ProfileRecord request;

		if( cachedRequestType.Length == 0){
			return;
		}
		//
		for( int i = 0 ; i < cachedRequests.Count ; i++ ){
			if( cachedRequests [i].primaryText.Equals(cachedRequestType) ){
				// Avoiding duplicates.
				return;
			}
		}
		//
		request = new ProfileRecord ();
		request.primaryText = cachedRequestType;
		cachedRequests.Add( request );

		GameUtils.LogDebugIfEnabledFlag ("RegisterCachedRequest():" + cachedRequestType);
	}

	private string SketchPublicKey
	{
		get { return StringTable.ErrorMessage; }
	}

    /// <summary>
    /// Queues a saveChapterSnapshots sub-request of pending snapshots, to be sent along the
    /// next batch hitting the backend.
    /// </summary>
    /// <returns>true, if snapshots were queued; false otherwise</returns>
    public bool QueueRequestSaveChapterSnapshots()
    {
		// Without a gamePass entry, nothing is queued and the method returns false.
		if (EntryRegistry.GetEntryByKeyWithFallback (PassCategory.gamePass) == null)
        {
			return false;
		}
		// An empty array means there are no pending snapshots, so there is nothing to queue.
		JSONArray pSyncedSnapshots = Account.Instance2.BuildSnapshots (16);
		if (pSyncedSnapshots.Count == 0)
        {
            return false;
        }
		// SyncLocalState runs only after both early returns, so a call that does nothing has no
		// side effects.
		SyncLocalState();

		JSONObject cloudCodeData = new JSONObject ();
		cloudCodeData ["usynsnap"] = pSyncedSnapshots;

		JSONObject securedParams = new JSONObject ();
		securedParams ["uid"] = Account.Instance2.DeviceId;
		System.Security.Cryptography.RSACryptoServiceProvider RSA = new System.Security.Cryptography.RSACryptoServiceProvider ();
		try 
		{
			RSA.FromXmlString (PrimaryConfigValue);
		}
		catch (System.Exception e) 
		{
			GameUtils.LogDebugIfOn ("BackendOperationsManager.QueueRequestSaveChapterSnapshots, exception while initializing RSACryptoServiceProvider:" + e.ToString ());
		}
		if (RSA != null) {
			try
			{
				byte[] encrypted = RSA.Encrypt(System.Text.Encoding.ASCII.GetBytes(securedParams.ToString()), false);
				cloudCodeData["spld"] = Convert.ToBase64String(encrypted);
			}
			catch (System.Exception e)
			{
				// This also drops the usynsnap array. The method still queues a
				// saveChapterSnapshots request with the empty payload and returns true.
				cloudCodeData = new JSONObject(); // no additional params
				GameUtils.LogException3(e);
			}
			finally
			{
				RSA.Dispose();
			}
		}

		// The request is queued without callbacks and goes out with the next batch that reaches
		// the backend.
		App42Manager.Instance.QueueCustomCode (BackendRequestKind.saveChapterSnapshots.ToString (), cloudCodeData);
		return true;
	}

    public void RequestGetOfferwallRewards (string onSuccessEvent, string onExceptionEvent)
	{
		SyncLocalState();
		JSONObject cloudCodeData = new JSONObject ();
		App42Manager.Instance.QueueCustomCode (BackendRequestKind.basicSync.ToString (), GetBasicSyncCallParamsFlags (false, true)).RunCustomCode (BackendRequestKind.getOfferwallRewards.ToString (), cloudCodeData , 2, AppConfig.ReviewPromptCount, null, onSuccessEvent, onExceptionEvent, false);
	}

	private string SnapshotPublicKey
	{
		get { return StringTable.NoneText; }
	}

	/// <summary>
	/// Sends a saveChapterSnapshots request right away, if there are pending snapshots to store.
	/// </summary>
	/// <returns>true, if sent a request; false otherwise</returns>
	/// <param name="onSuccessEvent">Success event to send to NetworkManager</param>
	/// <param name="onExceptionEvent">Exception event to send to NetworkManager</param>
	public bool RequestSaveChapterSnapshots(string onSuccessEvent = "", string onExceptionEvent = "")
	{
		// This follows the same gate and payload as QueueRequestSaveChapterSnapshots, but the
		// request runs immediately.
		if (EntryRegistry.GetEntryByKeyWithFallback (PassCategory.gamePass) == null)
		{
			return false;
		}
		JSONArray pSyncedSnapshots = Account.Instance2.BuildSnapshots (16);
		if (pSyncedSnapshots.Count == 0)
		{
			return false;
		}
		SyncLocalState();

		JSONObject cloudCodeData = new JSONObject ();
		cloudCodeData ["usynsnap"] = pSyncedSnapshots;

		JSONObject securedParams = new JSONObject ();
		securedParams ["uid"] = Account.Instance2.DeviceId;
		System.Security.Cryptography.RSACryptoServiceProvider RSA = new System.Security.Cryptography.RSACryptoServiceProvider ();
		try 
		{
			RSA.FromXmlString (PrimaryConfigValue);
		}
		catch (System.Exception e) 
		{
			GameUtils.LogDebugIfOn ("BackendOperationsManager.RequestSaveChapterSnapshots, exception while initializing RSACryptoServiceProvider:" + e.ToString ());
		}
		if (RSA != null) {
			try
			{
				byte[] encrypted = RSA.Encrypt(System.Text.Encoding.ASCII.GetBytes(securedParams.ToString()), false);
				cloudCodeData["spld"] = Convert.ToBase64String(encrypted);
			}
			catch (System.Exception e)
			{
				cloudCodeData = new JSONObject (); // no additional params
				GameUtils.LogException3(e);
			}
			finally
			{
				RSA.Dispose();
			}
		}

		// This request uses 1 and 1 for the two numeric arguments, where the other immediate
		// requests here pass 0 or 2 and AppConfig.ReviewPromptCount.
		App42Manager.Instance.RunCustomCode (BackendRequestKind.saveChapterSnapshots.ToString (), cloudCodeData , 1, 1, null, onSuccessEvent, onExceptionEvent, false);
		return true;
    }

    /// <summary>
    /// Fetches chapter snapshots. The fixed-level list goes in clear, while the sync and selection
    /// indices are encrypted with the device id.
    /// </summary>
    public void RequestGetChapterSnapshots(int lastSyncIndex, int lastSelLvlIndex, JSONArray fixedLvls, string onSuccessEvent = "", string onExceptionEvent = "")
    {
		SyncLocalState();
        JSONObject cloudCodeData = new JSONObject();
        cloudCodeData["cindl"] = fixedLvls;

        JSONObject securedParams = new JSONObject();
        securedParams["uid"] = Account.Instance2.DeviceId;
        securedParams["aind"] = lastSyncIndex;
        securedParams["sltind"] = lastSelLvlIndex;

        System.Security.Cryptography.RSACryptoServiceProvider RSA = new System.Security.Cryptography.RSACryptoServiceProvider();
        try
        {
            // Chapter snapshot reads use TertiaryConfigValue, while snapshot saves use
            // PrimaryConfigValue.
            RSA.FromXmlString(TertiaryConfigValue);
        }
        catch (System.Exception e)
        {
            GameUtils.LogDebugIfOn("BackendOperationsManager.RequestGetChapterSnapshots, exception while initializing RSACryptoServiceProvider:" + e.ToString());
        }
        if (RSA != null)
        {
            try
            {
                byte[] encrypted = RSA.Encrypt(System.Text.Encoding.ASCII.GetBytes(securedParams.ToString()), false);
                cloudCodeData["spld"] = Convert.ToBase64String(encrypted);
            }
            catch (System.Exception e)
            {
                cloudCodeData = new JSONObject(); // no additional params
                GameUtils.LogException3(e);
			}
            finally
            {
                RSA.Dispose();
            }
		}

		App42Manager.Instance.RunCustomCode (BackendRequestKind.getChapterSnapshots.ToString (), cloudCodeData , 2, AppConfig.ReviewPromptCount, null, onSuccessEvent, onExceptionEvent, false);
    }

    public void RequestCheckForUpdates(string onSuccessEvent, string onExceptionEvent)
    {
		SyncLocalState();
		// One chain queues basicSync, getLiveEvents and getLiveOffers, then runs checkForUpdates.
		// The caller's events are attached to that last call. OptimizeForCachedResponse builds the
		// payload for each of the last three.
		App42Manager.Instance.QueueCustomCode (BackendRequestKind.basicSync.ToString (), GetBasicSyncCallParamsFlags (false, true)).QueueCustomCode (BackendRequestKind.getLiveEvents.ToString (), OptimizeForCachedResponse(BackendRequestKind.getLiveEvents)).QueueCustomCode (BackendRequestKind.getLiveOffers.ToString (), OptimizeForCachedResponse(BackendRequestKind.getLiveOffers)).RunCustomCode (BackendRequestKind.checkForUpdates.ToString (), OptimizeForCachedResponse(BackendRequestKind.checkForUpdates) , 2, AppConfig.ReviewPromptCount, null, onSuccessEvent, onExceptionEvent, false);
	}

    /// <summary>
    /// The e-mail address is sent unencrypted under "eml", after a basicSync in the same batch.
    /// </summary>
    public void RequestEmailSubscribe(string pEmail, string onSuccessEvent, string onExceptionEvent)
	{
		SyncLocalState();
		JSONObject cloudCodeData = new JSONObject ();
		cloudCodeData ["eml"] = pEmail;
		App42Manager.Instance.QueueCustomCode (BackendRequestKind.basicSync.ToString (), GetBasicSyncCallParamsFlags (false, true)).RunCustomCode (BackendRequestKind.emailSubscribe.ToString (), cloudCodeData , 0, AppConfig.ReviewPromptCount, null, onSuccessEvent, onExceptionEvent, false);
	}

    public void RequestDailyReturnRewards(string onSuccessEvent, string onExceptionEvent)
	{
		SyncLocalState();
		// RefreshSubscriptionsIfNewDay runs before the daily reward request, and the payload comes
		// from BuildCurrentDateObject.
		RefreshSubscriptionsIfNewDay();
		App42Manager.Instance.QueueCustomCode (BackendRequestKind.basicSync.ToString (), GetBasicSyncCallParamsFlags (false, true)).RunCustomCode (BackendRequestKind.getDailyRewards.ToString (), BuildCurrentDateObject() , 2, AppConfig.ReviewPromptCount, null, onSuccessEvent, onExceptionEvent, false);
	}

    public void RequestCraftCard(int targetCardType, int cardsToSacrifice, string onSuccessEvent, string onExceptionEvent)
    {
		SyncLocalState();
		JSONObject cloudCodeData = new JSONObject ();
		// Unlike most requests in this class, the target card type and the sacrifice count are
		// stored as JSON numbers through AsInt, not as strings.
		cloudCodeData["c"].AsInt = targetCardType;
		cloudCodeData["m"].AsInt = cardsToSacrifice;
		App42Manager.Instance.QueueCustomCode (BackendRequestKind.basicSync.ToString (), GetBasicSyncCallParamsFlags (false, true)).RunCustomCode (BackendRequestKind.craftCard.ToString (), cloudCodeData, 2, AppConfig.ReviewPromptCount, null, onSuccessEvent, onExceptionEvent, false);
    }

    /// <summary>
    /// Builds the basicSync payload. drq is always set to 1. Every caller in this class passes
    /// (false, true), so rsec is never set from here.
    /// </summary>
    private JSONObject GetBasicSyncCallParamsFlags(bool requestSecure, bool includePassProgress)
    {
        JSONObject callParams = new JSONObject();
        // rsec is set only when requestSecure is true and Account.Instance2.HasNoParts() returns
        // false.
        if (requestSecure && !Account.Instance2.HasNoParts())
        {
            callParams["rsec"] = 1;
        }
        // maxPendingEvents counts calls across requests. Starting from 0, calls 1 to 9 add
        // nothing, and the 10th call takes it to 10 > 9. That call sets rexps and resets the
        // counter to 0, so every tenth basicSync carries the flag.
        maxPendingEvents++;
        if (maxPendingEvents > 9)
        {
            callParams["rexps"] = 1;
            maxPendingEvents = 0;
        }
        if (includePassProgress)
        {
            JSONArray passProgress = EntryRegistry.CreateEmptyRewardArray();
            // apc is added only when the array from CreateEmptyRewardArray is non-null and
            // non-empty.
            if (null != passProgress && passProgress.Count > 0)
            {
                callParams["apc"] = passProgress;
            }
        }
        callParams["drq"] = 1;
        return callParams;
    }

    private string EventPublicKey
	{
		get { return StringTable.SupportEmail; }
	}

    private string ChapterPublicKey
    {
        get { return StringTable.HelpLink; }
    }

    private string OfferwallPublicKey
    {
        get
        {
            return StringTable.SaveLabel;
        }
    }
}
