/*
 * Builds requests for the App42 cloud backend and hands them to App42Manager, either queued or run
 * at once with success and failure event names passed through. Most request methods follow one
 * pattern: call SyncLocalState, build a plain request body plus a small JSON payload with the
 * device id and request values, then encrypt that payload with an RSA key loaded from XML. The
 * encrypted payload goes into the body as base64. Many requests are chained behind a basicSync
 * request built by BuildSyncPayload so it is queued ahead of them. BroadcastEvent either
 * dispatches an event at once or parks it on a cached record found by transaction id.
 * ParseRequestType turns a request name into a BackendRequestKind through an ordered chain of
 * exact comparisons.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using DG.Tweening;
using TMPro;

public partial class BackendOperationsManager : MonoBehaviour {
	public string onBackendValidateTransactionSuccess = "";
	public string onBackendValidateTransactionFailed = "";
	/// <summary>
	/// Records that BroadcastEvent searches by TransactionId to attach a deferred event name.
	/// </summary>
	private List<ProfileRecord> cachedRequests = new List<ProfileRecord>();
	private int maxPendingEvents = 100000;
	
	/// <summary>
	/// Dispatches at once, with 0f, when deferral is off or the transaction id is empty. Otherwise
	/// it stores the event name on the first cached record with an equal TransactionId and
	/// dispatches nothing. If no record matches, the event is neither dispatched nor stored.
	/// Short-circuit evaluation lets transactionId be null when deferUntilValidated is false; when
	/// it is true, a null id throws at Length.
	/// </summary>
	public void BroadcastEvent(
		string eventName,
		bool deferUntilValidated,
		string transactionId) {
		if (deferUntilValidated == false || transactionId.Length == 0) {
			EventDispatcher.Instance.Dispatch(eventName, 0f);
			return;
		}
		// Linear search where only the first match is updated, and any PendingEvent already on it
		// is overwritten.
		for (int a = 0; a < cachedRequests.Count; a++) {
			if (cachedRequests[a].primaryText.Equals(transactionId)) {
				cachedRequests[a].secondaryText = eventName;
				return;
			}
		}
	}

	/// <summary>
	/// Checks only that the two values can be serialized into a JSON object. It does not judge what
	/// the key or provider contain. Any exception from serialization is logged and mapped to false.
	/// The provider is stored under its enum name via ToString.
	/// </summary>
	public bool IsAccountSignInDataValid(
		string signInKey,
		LoginProvider provider) {
		JSONObject jSONObject = new JSONObject();
	    jSONObject["sgk"]=signInKey;
	    jSONObject["sgm"]=provider.ToString();
		try{
			jSONObject.ToString();
			return true;
		}catch(Exception e){
			GameUtils.LogException3(e);
			return false;
		}
	}

	/// <summary>
	/// Does nothing unless an event pass entry is active and the sorted collection for -122 has at
	/// least one item. Otherwise it sends that collection in plain form alongside the device id in
	/// encrypted form.
	/// </summary>
	public void SendEncryptedProfile() {
		if (EntryRegistry.GetActiveEntryByKey(PassCategory.eventPass) == null) {
			return;
		}
		JSONArray collectedParams = Account.Instance2.GetSortedAvatarCollections(-122);
		if (collectedParams.Count == 0) {
			return;
		}
		SyncLocalState();
		JSONObject requestBody = new JSONObject();
		requestBody["OnPopupProfileMessageInputEndEdit"] = collectedParams;
		JSONObject payload = new JSONObject();
		payload["owpt"] = Account.Instance2.DeviceId;
		RSACryptoServiceProvider lpEncryptionProvider = new RSACryptoServiceProvider();
		try {
			// If the XML key cannot be loaded, the error is logged and the method carries on to
			// the encryption step.
			lpEncryptionProvider.FromXmlString(BackendUrl);
		} catch(Exception e) {
			GameUtils.LogDebugTextIfEnabled("socialbadgetitle" + e.ToString());
		}
		if (lpEncryptionProvider != null) {
			try {
				// The true argument selects OAEP padding, unlike the false (PKCS#1 v1.5) used by
				// most other methods here. The JSON is encoded as ASCII, so any non-ASCII
				// character becomes '?'. RSA limits plaintext length: with a 2048-bit key, OAEP
				// allows 214 bytes and PKCS#1 v1.5 allows 245. A longer payload throws and is
				// caught below.
				byte[] encryptedBytes = lpEncryptionProvider.Encrypt(Encoding.ASCII.GetBytes(payload.ToString()), true);
				lpEncryptionProvider.Dispose();
				requestBody["OnAssetsManagerDownloadSuccess"] = Convert.ToBase64String(encryptedBytes);
			}
			catch(Exception e) {
				// On any encryption failure the body is replaced with an empty object, so the
				// request below is still queued, just without the collection or encrypted field.
				requestBody = new JSONObject();
				GameUtils.LogException3(e);
				lpEncryptionProvider.Dispose();
			}
		}
		App42Manager.Instance.QueueCustomCodeSkippingFirst(BackendRequestKind.enableTapVideo.ToString(), requestBody);
	}

	/// <summary>
	/// Picks a key builder for three request kinds. Every other kind yields null, so callers must
	/// handle a null RSA.
	/// </summary>
	RSA GetRsaForRequest(
		BackendRequestKind requestKind) {
		switch(requestKind) {
		case BackendRequestKind.startPlayChapter:
			return BuildTrustAnchorRsa();
		case BackendRequestKind.premiumChoice:
			return GetPremTrustAnchorKey();
		case BackendRequestKind.undoPremiumChoice:
			return LoadPK();
		}
		return null;
	}

	/// <summary>
	/// The requestKind argument is not consulted; every response is read from its p member.
	/// </summary>
	JSONObject ExtractPayload(
		BackendRequestKind requestKind,
		JSONNode response) {
		return response["p"].AsObject;
	}

	/// <summary>
	/// Each key accessor returns a fixed StringTable entry. EnergyPublicKey feeds
	/// RequestConsumeEnergy's FromXmlString, and AchievementsKey and GetRegistrationKey return the
	/// same entry.
	/// </summary>
	string EnergyPublicKey {
		get {
			return StringTable.StatusDone;
		}
	}

	string MessagingPublicKey {
	    get {
	        return StringTable.StatusReady;
	    }
	}
	string ShopPublicKey {
	    get {
	        return StringTable.CloseLabel;
	    }
	}
	string GetSaveSyncKey() {
	    return StringTable.EmptyListText;
	}
	string AchievementsKey {
	    get {
	        return StringTable.DecimalSeparator;
	    }
	}
	string GetSignatureKey() {
	    return StringTable.StatusFailed;
	}
	string GetRegistrationKey() {
	    return StringTable.DecimalSeparator;
	}

	/// <summary>
	/// Syncs local state, queues claimTutorialRewards with BuildSyncPayload(true, true), and chains
	/// a run of appearCharacter whose body carries the variable name under a single key. Success
	/// and failure event names are passed through to that run call.
	/// </summary>
	public void ReportMissingImportVariable(string variableName, string successEvent, string failureEvent) {
		SyncLocalState();
		JSONObject collectedParams = new JSONObject();
		collectedParams["Warning. Import variable not found in ink file:"] = variableName;
		App42Manager.Instance.QueueCustomCodeSkippingFirst(BackendRequestKind.claimTutorialRewards.ToString(), GetBasicSyncCallParamsFlags(true, true))
			.RunCustomCode(BackendRequestKind.appearCharacter.ToString(), collectedParams, 1, AppConfig.ReviewPromptCount, null, successEvent, failureEvent, true, "$SETWARDROBE");
	}
	/// <summary>
	/// Queue-only basic sync with no event names. Unlike most methods here, it does not call
	/// SyncLocalState first.
	/// </summary>
	public void QueueBasicSync() {
		App42Manager.Instance.QueueCustomCode(BackendRequestKind.basicSync.ToString(), GetBasicSyncCallParamsFlags(false, true));
	}
	/// <summary>
	/// Encrypts the device id and the image ids, in list order, into one payload. A null imageIds
	/// list throws at Count before anything is sent. Event names default to empty.
	/// </summary>
	public void RequestLayerImages(List<int> imageIds, string successEvent = "", string failureEvent = "") {
		SyncLocalState();
		JSONObject requestBody = new JSONObject();
		JSONObject payload = new JSONObject();
		payload["img"] = Account.Instance2.DeviceId;
		JSONArray imageArray = new JSONArray();
		for (int a = 0; a < imageIds.Count; a++) {
			imageArray.Add(imageIds[a]);
		}
		payload["$LAYERUTIL"] = imageArray;
		RSACryptoServiceProvider lpEncryptionProvider = new RSACryptoServiceProvider();
		try {
			lpEncryptionProvider.FromXmlString(SketchPublicKey);
}
catch(Exception e) {
            GameUtils.LogDebugIfOn("StorySaveBody.GetAvatarIndex(), unsupported wardrobe index:" + e.ToString());
}
		if (lpEncryptionProvider != null) {
			try {
				// PKCS#1 v1.5 padding (false). The size limit from the OAEP case applies with an
				// 11-byte overhead, so many ids can push the payload past the key's capacity and
				// into the catch.
				byte[] encryptedBytes = lpEncryptionProvider.Encrypt(Encoding.ASCII.GetBytes(payload.ToString()), false);
				lpEncryptionProvider.Dispose();
				requestBody["Critical error, could not load asset bundle:"] = Convert.ToBase64String(encryptedBytes);
			}
			catch(Exception e) {
				requestBody = new JSONObject();
				GameUtils.LogException3(e);
				lpEncryptionProvider.Dispose();
			}
		}
		App42Manager.Instance.RunCustomCode(BackendRequestKind.checkForCards.ToString(), requestBody, 2, AppConfig.ReviewPromptCount, null, successEvent, failureEvent, false, "gamepassdurationtitle");
	}
	/// <summary>
	/// Sends story and chapter indices as strings together with the device id. For example,
	/// storyIndex 3 and chapterIndex 7 encrypt {"sind":"3","cind":"7","uid":&lt;device id&gt;}. A
	/// basicSync is queued ahead of the consumeEnergy run.
	/// </summary>
	public void RequestConsumeEnergy(string successEvent, string failureEvent, int storyIndex, int chapterIndex, int energyAmount) {
		SyncLocalState();
		JSONObject requestBody = new JSONObject();
		JSONObject payload = new JSONObject();
		payload["sind"] = storyIndex.ToString();
		payload["cind"] = chapterIndex.ToString();
		payload["uid"] = Account.Instance2.DeviceId;
		RSACryptoServiceProvider lpEncryptionProvider = new RSACryptoServiceProvider();
		try {
			lpEncryptionProvider.FromXmlString(EnergyPublicKey);
		} catch(Exception e) {
            GameUtils.LogDebugIfOn("BackendOperationsManager.RequestConsumeEnergy, exception while initializing RSACryptoServiceProvider:" + e.ToString());
		}
		if (lpEncryptionProvider != null) {
			try {
				byte[] encryptedBytes = lpEncryptionProvider.Encrypt(Encoding.ASCII.GetBytes(payload.ToString()), false);
				lpEncryptionProvider.Dispose();
				requestBody["spld"] = Convert.ToBase64String(encryptedBytes);
			}
			catch(Exception e) {
				requestBody = new JSONObject();
				GameUtils.LogException3(e);
				lpEncryptionProvider.Dispose();
			}
		}
		App42Manager.Instance.QueueCustomCode(BackendRequestKind.basicSync.ToString(), GetBasicSyncCallParamsFlags(false, true))
			.RunCustomCode(BackendRequestKind.consumeEnergy.ToString(), requestBody, 2, AppConfig.ReviewPromptCount, null, successEvent, failureEvent, false, "");
	}
	/// <summary>
	/// Same flow as RequestConsumeEnergy, but the card id is sent as a string and the key comes
	/// from AlternateRsaXml. The breakCard run is chained after a queued basicSync.
	/// </summary>
	public void RequestBreakCard(string successEvent, string failureEvent, int cardId) {
		SyncLocalState();
		JSONObject requestBody = new JSONObject();
		JSONObject payload = new JSONObject();
		payload["cid"] = cardId.ToString();
		payload["uid"] = Account.Instance2.DeviceId;
		RSACryptoServiceProvider lpEncryptionProvider = new RSACryptoServiceProvider();
		try {
			lpEncryptionProvider.FromXmlString(AlternateRsaXml);
		} catch(Exception e) {
            GameUtils.LogDebugIfOn("BackendOperationsManager.RequestBreakCard, exception while initializing RSACryptoServiceProvider:" + e.ToString());
		}
		if (lpEncryptionProvider != null) {
			try {
				byte[] encryptedBytes = lpEncryptionProvider.Encrypt(Encoding.ASCII.GetBytes(payload.ToString()), false);
				lpEncryptionProvider.Dispose();
				requestBody["spld"] = Convert.ToBase64String(encryptedBytes);
			}
			catch(Exception e) {
				requestBody = new JSONObject();
				GameUtils.LogException3(e);
				lpEncryptionProvider.Dispose();
			}
		}
		App42Manager.Instance.QueueCustomCode(BackendRequestKind.basicSync.ToString(), GetBasicSyncCallParamsFlags(false, true))
			.RunCustomCode(BackendRequestKind.breakCard.ToString(), requestBody, 2, AppConfig.ReviewPromptCount, null, successEvent, failureEvent, false, "");
	}
	/// <summary>
	/// Sends the referrer URL and campaign in the plain body, without encryption. The call is run
	/// directly with 0 where the encrypted requests pass 2, and no basicSync is chained.
	/// </summary>
	public void RequestAchievementsSync(string successEvent, string failureEvent) {
		SyncLocalState();
		JSONObject requestBody = new JSONObject();
		requestBody["ach"] = Account.Instance2.ReferrerUrl;
		requestBody["tk"] = Account.Instance2.Campaign;
		App42Manager.Instance.RunCustomCode(BackendRequestKind.achievementsSync.ToString(), requestBody, 0, AppConfig.ReviewPromptCount, null, successEvent, failureEvent, false, "");
	}
	/// <summary>
	/// Tests the name against each literal in order, and the first exact match wins. A name listed
	/// twice therefore resolves to its earlier branch. String.CompareTo is culture-sensitive, so
	/// matching follows current-culture rules rather than ordinal ones. A null requestName throws
	/// on the first comparison.
	/// </summary>
	public static BackendRequestKind ParseRequestType(string requestName) {
		if (requestName.CompareTo("sft") == 0) {
			return BackendRequestKind.none;
		}
		else if (requestName.CompareTo("sind") == 0) {
			return BackendRequestKind.processTransaction;
		}
		else if (requestName.CompareTo("passpremiumlockeddescX") == 0) {
			return BackendRequestKind.none;
		}
		else if (requestName.CompareTo("woftutorial1") == 0) {
			return BackendRequestKind.getDepot;
		}
		else if (requestName.CompareTo("OnChoiceExtendedPanelSlideHidden") == 0) {
			return BackendRequestKind.none;
		}
		else if (requestName.CompareTo("Asset bundle assets destroyed:") == 0) {
			return BackendRequestKind.signInOrRegister;
		}
		else if (requestName.CompareTo("ssid") == 0) {
			return BackendRequestKind.getDepot;
		}
		else if (requestName.CompareTo(" ") == 0) {
			return BackendRequestKind.unlockCard;
		}
		else if (requestName.CompareTo("$SETVAR") == 0) {
			return BackendRequestKind.signInWithFacebook;
		}
		else if (requestName.CompareTo(" has been unloaded successfully") == 0) {
			return BackendRequestKind.sendHighscore;
		}
		else if (requestName.CompareTo("Starting parallel download:") == 0) {
			return BackendRequestKind.prepareOfferwall;
		}
		else if (requestName.CompareTo("timeoutwarning") == 0) {
			return BackendRequestKind.getCardVolumesBalance;
		}
		else if (requestName.CompareTo("yes") == 0) {
			return BackendRequestKind.processTransaction;
		}
		else if (requestName.CompareTo("tdgcds") == 0) {
			return BackendRequestKind.appearCharacterFullScreen;
		}
		else if (requestName.CompareTo("msg64") == 0) {
			return BackendRequestKind.collectDailyReturnRewards;
		}
		else if (requestName.CompareTo("DDD") == 0) {
			return BackendRequestKind.spinWheel;
		}
		else if (requestName.CompareTo("") == 0) {
			return BackendRequestKind.collectOfferwallPointsPass;
		}
		else if (requestName.CompareTo("secondsshort") == 0) {
			return BackendRequestKind.setUserAvatarPublic;
		}
		else if (requestName.CompareTo("wind") == 0) {
			return BackendRequestKind.replaceCharacterNoAnim;
		}
		else if (requestName.CompareTo("bdid") == 0) {
			return BackendRequestKind.breakCard;
		}
		else if (requestName.CompareTo("hd") == 0) {
			return BackendRequestKind.transferAllToPublicOwner;
		}
		else if (requestName.CompareTo("selectableStoryCards") == 0) {
			return BackendRequestKind.checkChallengeProcedureSync;
		}
		else if (requestName.CompareTo("$USEEMOTIONSV2") == 0) {
			return BackendRequestKind.getPurchasingBalance;
		}
		else if (requestName.CompareTo("selectedLanguage") == 0) {
			return BackendRequestKind.getUserSketches;
		}
		else if (requestName.CompareTo("OnStoryInterfaceFastForwardActivate") == 0) {
			return BackendRequestKind.requestOfferwallPointConversion;
		}
		else if (requestName.CompareTo("retry") == 0) {
			return BackendRequestKind.none;
		}
		else if (requestName.CompareTo(" of ") == 0) {
			return BackendRequestKind.getChapterSnapshots;
		}
		else if (requestName.CompareTo("ok") == 0) {
			return BackendRequestKind.notifyBarelyNotLoosingChoice;
		}
		else if (requestName.CompareTo("importanttitle") == 0) {
			return BackendRequestKind.requestReceivedOfferables;
		}
		else if (requestName.CompareTo("socialjoinyes") == 0) {
			return BackendRequestKind.getStoryRankings;
		}
		else if (requestName.CompareTo("OnBackendRequestCustomProfileException") == 0) {
			return BackendRequestKind.pushPass;
		}
		else if (requestName.CompareTo("FlagMesh") == 0) {
			return BackendRequestKind.checkForCards;
		}
		else if (requestName.CompareTo("find2") == 0) {
			return BackendRequestKind.updateUserPublicProfile;
		}
		else if (requestName.CompareTo("continue") == 0) {
			return BackendRequestKind.appearCharacterFullScreen;
		}
		else if (requestName.CompareTo("yes") == 0) {
			return BackendRequestKind.moveToBackground;
		}
		else if (requestName.CompareTo("coverContinue") == 0) {
			return BackendRequestKind.prepareOfferwall;
		}
		else if (requestName.CompareTo("itemused") == 0) {
			return BackendRequestKind.getUserPublicProfileFriends;
		}
		else if (requestName.CompareTo("") == 0) {
			return BackendRequestKind.prepareOfferwall;
		}
		else if (requestName.CompareTo("acli20") == 0) {
			return BackendRequestKind.updateUserPublicProfileFriends;
		}
		else if (requestName.CompareTo(" ") == 0) {
			return BackendRequestKind.collectOfferwallPointsVideo;
		}
		else if (requestName.CompareTo("[Lounge] $REMOVESUPERMAPPING with an empty id() - ignored") == 0) {
			return BackendRequestKind.submitMessage;
		}
		else if (requestName.CompareTo("saveslotstitle") == 0) {
			return BackendRequestKind.getCredentialProvider;
		}
		else if (requestName.CompareTo("ok") == 0) {
			return BackendRequestKind.dismissLessThanExpectedLoss;
		}
		else if (requestName.CompareTo("[LoadingTheme] bonus free change spent, ") == 0) {
			return BackendRequestKind.getDepenetratorPassBalance;
		}
		else if (requestName.CompareTo("%") == 0) {
			return BackendRequestKind.requestCheckin;
		}
		else if (requestName.CompareTo("OnChapterSnapshotsBackendFetchSuccess") == 0) {
			return BackendRequestKind.skipElement;
		}
		else if (requestName.CompareTo("Error. FadeSrc(), layer ") == 0) {
			return BackendRequestKind.finishExperience;
		}
		else if (requestName.CompareTo("I need to update my game!") == 0) {
			return BackendRequestKind.getLiveEvents;
		}
		else if (requestName.CompareTo("epos") == 0) {
			return BackendRequestKind.promptToSetSketchName;
		}
		else if (requestName.CompareTo("OnSettingsPopupCloseAndNeedToRestartGame") == 0) {
			return BackendRequestKind.saveSync;
		}
		else if (requestName.CompareTo("im") == 0) {
			return BackendRequestKind.convertOfferwallPoints;
		}
		else if (requestName.CompareTo("Error. MoveEnvironmentVertical(), environment ") == 0) {
			return BackendRequestKind.queueBasicSync;
		}
		else if (requestName.CompareTo("epi") == 0) {
			return BackendRequestKind.storyChapterComplete;
		}
		else if (requestName.CompareTo("unb") == 0) {
			return BackendRequestKind.challengeProcedureStage;
		}
		else if (requestName.CompareTo("\n") == 0) {
			return BackendRequestKind.notifyLooseGameStarted;
		}
		else if (requestName.CompareTo("Error. MoveEnvironment(), environment ") == 0) {
			return BackendRequestKind.consumeItem;
		}
		else if (requestName.CompareTo("anthologiestitle") == 0) {
			return BackendRequestKind.checkForCards;
		}
		else if (requestName.CompareTo("cleancache") == 0) {
			return BackendRequestKind.enableTapVideo;
		}
		else if (requestName.CompareTo("abs") == 0) {
			return BackendRequestKind.addIntegerItemQuantity;
		}
		else if (requestName.CompareTo("excgp") == 0) {
			return BackendRequestKind.convertOfferwallPointsPass;
		}
		else if (requestName.CompareTo("socialjoinno") == 0) {
			return BackendRequestKind.transferDepenetratorToPublicOwner;
		}
		else if (requestName.CompareTo("energyhinttitle") == 0) {
			return BackendRequestKind.useStoryItem;
		}
		else {
			GameUtils.LogDebugTextIfEnabled("OnBackendRequestConsumeMessageException");
			return BackendRequestKind.registerUser;
		}
	}

	/// <summary>
	/// Encrypts the profile id with the device id and runs getMessagingHistory directly, without a
	/// basicSync ahead of it.
	/// </summary>
	public void RequestGetMessagingHistory(string profileId, string successEvent, string failureEvent) {
		SyncLocalState();
		JSONObject requestBody = new JSONObject();
		JSONObject payload = new JSONObject();
		payload["pid"] = profileId;
		payload["uid"] = Account.Instance2.DeviceId;
		RSACryptoServiceProvider lpEncryptionProvider = new RSACryptoServiceProvider();
		try {
			lpEncryptionProvider.FromXmlString(SenaryConfigValue);
} catch(Exception e) {
            GameUtils.LogDebugIfOn("BackendOperationsManager.RequestGetMessagingHistory, exception while initializing RSACryptoServiceProvider:" + e.ToString());
}
		if (lpEncryptionProvider != null) {
			try {
				byte[] encryptedBytes = lpEncryptionProvider.Encrypt(Encoding.ASCII.GetBytes(payload.ToString()), false);
				lpEncryptionProvider.Dispose();
				requestBody["spld"] = Convert.ToBase64String(encryptedBytes);
			}
			catch(Exception e) {
				requestBody = new JSONObject();
				GameUtils.LogException3(e);
				lpEncryptionProvider.Dispose();
			}
		}
		App42Manager.Instance.RunCustomCode(BackendRequestKind.getMessagingHistory.ToString(), requestBody, 2, AppConfig.ReviewPromptCount, null, successEvent, failureEvent, false, "");
	}
	/// <summary>
	/// Puts the whole cloud save array in the body as plain data and encrypts only the device id.
	/// It does not call SyncLocalState, so it sends whatever the account holds at call time.
	/// </summary>
	public void QueueRequestSaveSync() {
		JSONObject requestBody = new JSONObject();
		requestBody["sd"] = Account.Instance2.ToCloudSaveArray();
		JSONObject payload = new JSONObject();
		payload["uid"] = Account.Instance2.DeviceId;
		RSACryptoServiceProvider lpEncryptionProvider = new RSACryptoServiceProvider();
		try {
			lpEncryptionProvider.FromXmlString(TertiaryConfigString);
} catch(Exception e) {
            GameUtils.LogDebugIfOn("BackendOperationsManager.QueueRequestSaveSync, exception while initializing RSACryptoServiceProvider:" + e.ToString());
}
		if (lpEncryptionProvider != null) {
			try {
				byte[] encryptedBytes = lpEncryptionProvider.Encrypt(Encoding.ASCII.GetBytes(payload.ToString()), false);
				lpEncryptionProvider.Dispose();
				requestBody["spld"] = Convert.ToBase64String(encryptedBytes);
			}
			catch(Exception e) {
				// Resetting the body here leaves no spld key, so the check below stops the request
				// from being queued at all.
				requestBody = new JSONObject();
				GameUtils.LogException3(e);
				lpEncryptionProvider.Dispose();
			}
		}
		// In SimpleJSON a missing key compares equal to null, so this catches both a failed
		// encryption and a body that never got spld.
		if (requestBody["spld"] == null) {
            GameUtils.LogDebugIfOn("BackendOperationsManager.QueueRequestSaveSync, no spld - not queueing");
			return;
		}
		App42Manager.Instance.QueueCustomCode(BackendRequestKind.saveSync.ToString(), requestBody);
	}
	/// <summary>
	/// Queued counterpart of RequestAchievementsSync, sending the same two plain fields. No event
	/// names are passed, so no success or failure event is tied to it.
	/// </summary>
	public void QueueAchievementsSync() {
		SyncLocalState();
		JSONObject requestBody = new JSONObject();
		requestBody["ach"] = Account.Instance2.ReferrerUrl;
		requestBody["tk"] = Account.Instance2.Campaign;
		App42Manager.Instance.QueueCustomCode(BackendRequestKind.achievementsSync.ToString(), requestBody);
	}
	/// <summary>
	/// Builds an encrypted payload with optional fields. passCount is added only when above 1, and
	/// avatarIndex only when 1 or more. For example, type 2, avatar 0 and passCount 1 give just
	/// aind2 and owt. The encryption uses OAEP padding.
	/// </summary>
	public void QueueOfferwallSync(string successEvent, string failureEvent, int offerwallType, int avatarIndex, int passCount) {
		SyncLocalState();
		JSONObject requestBody = new JSONObject();
		JSONObject payload = new JSONObject();
		payload["aind2"] = Account.Instance2.DeviceId;
		payload["owt"] = offerwallType.ToString();
		if (passCount > 1) {
			payload["OpenPasses"] = passCount.ToString();
		}
		if (avatarIndex >= 1) {
			payload["CLIENT.SCREEN.AVATAR."] = avatarIndex.ToString();
		}
		RSACryptoServiceProvider lpEncryptionProvider = new RSACryptoServiceProvider();
		try {
			lpEncryptionProvider.FromXmlString(QuinaryConfigValue);
} catch(Exception e) {
            GameUtils.LogDebugTextIfEnabled("wshcds" + e.ToString());
}
		if (lpEncryptionProvider != null) {
			try {
				byte[] encryptedBytes = lpEncryptionProvider.Encrypt(Encoding.ASCII.GetBytes(payload.ToString()), true);
				lpEncryptionProvider.Dispose();
				requestBody["FilterAnimationScrollMoveSmooth"] = Convert.ToBase64String(encryptedBytes);
			}
			catch(Exception e) {
				requestBody = new JSONObject();
				GameUtils.LogException3(e);
				lpEncryptionProvider.Dispose();
			}
		}
		// A partialSync built with BuildSyncPayload(false, false) is queued first. keepTutorialPad
		// is then run through RunEnvironmentCustomCode with 8 in place of the 2 used elsewhere.
		App42Manager.Instance.QueueCustomCode(BackendRequestKind.partialSync.ToString(), GetBasicSyncCallParamsFlags(false, false))
			.RunEnvironmentCustomCode(BackendRequestKind.keepTutorialPad.ToString(), requestBody, 8, AppConfig.ReviewPromptCount, null, successEvent, failureEvent, false, "x");
	}
	/// <summary>
	/// The daily reward calendar request carries only the current-date object from
	/// BuildCurrentDateObject, with a basicSync queued ahead of it.
	/// </summary>
	public void RequestCollectDailyReturnRewards(string successEvent, string failureEvent) {
		SyncLocalState();
		App42Manager.Instance.QueueCustomCode(BackendRequestKind.basicSync.ToString(), GetBasicSyncCallParamsFlags(false, true)).
			RunCustomCode(BackendRequestKind.collectDailyRewardCalendar.ToString(), BuildCurrentDateObject(), 2, AppConfig.ReviewPromptCount, null, successEvent, failureEvent, false, "");
	}

	/// <summary>
	/// When both record tables already hold data, only a basicSync precedes getDropChancesBalance.
	/// Otherwise card balances and card volume balances are queued first, each with a null body,
	/// and then basicSync. The drop chances request always comes last and carries the event names.
	/// </summary>
	public void RequestGetDropChancesBalance(string successEvent, string failureEvent) {
		SyncLocalState();
		if (JsonRecordTable.Instance.HasRecords() == true && RecordStore.Instance.HasLoadedRecords() == true) {
			App42Manager.Instance.QueueCustomCode(BackendRequestKind.basicSync.ToString(), GetBasicSyncCallParamsFlags(false, true))
				.RunCustomCode(BackendRequestKind.getDropChancesBalance.ToString(), null, 2, AppConfig.ReviewPromptCount, null, successEvent, failureEvent, false, "");
		} else {
			App42Manager.Instance.QueueCustomCode(BackendRequestKind.getCardsBalance.ToString(), null)
				.QueueCustomCode(BackendRequestKind.getCardVolumesBalance.ToString(), null)
				.QueueCustomCode(BackendRequestKind.basicSync.ToString(), GetBasicSyncCallParamsFlags(false, true))
				.RunCustomCode(BackendRequestKind.getDropChancesBalance.ToString(), null, 2, AppConfig.ReviewPromptCount, null, successEvent, failureEvent, false, "");
		}
	}
}
