	/*
	 * Builds backend requests and hands them to App42Manager, either queued or sent at once, with
	 * the success and exception event names passed through unchanged. Most request methods call
	 * SyncLocalState first, and several queue a basicSync request ahead of their own call. The
	 * avatar and sketch requests also add an RSA-encrypted, Base64 block holding the device id and
	 * request fields. The Instance2 accessor finds the scene component lazily, and LoadPK builds
	 * one shared RSA public key under a lock after its parts pass a hash check.
	 */
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Text;
	using System.Security.Cryptography;
	using SimpleJSON;
	using UnityEngine;

	public partial class BackendOperationsManager : MonoBehaviour
	{
		#region PUBLIC_METHODS

        /// <summary>
        /// cindl travels as plain JSON, while the device id and the four indices go only into the
        /// encrypted spld field. If encryption throws, the whole body is replaced with an empty
        /// object, so the request still goes out with neither cindl nor spld.
        /// </summary>
        public void RequestGetAvatarCollections(int activeStoryIndex, int activeAnthologyIndex, int activeSketchLocationIndex, int activeWorldIndex, JSONArray cindl, string onSuccessEvent="", string onExceptionEvent="")
        {
            SyncLocalState();
            
            JSONObject requestBody = new JSONObject();
            
            requestBody["cindl"] = cindl;
            
            JSONObject encryptedRequestBody = new JSONObject();
            
            encryptedRequestBody["uid"] = Account.Instance2.DeviceId;
            encryptedRequestBody["ias"] = activeStoryIndex;
            encryptedRequestBody["aind"] = activeAnthologyIndex;
            encryptedRequestBody["sltind"] = activeSketchLocationIndex;
            encryptedRequestBody["wind"] = activeWorldIndex;
            
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            try
            {
                // A failure here is only logged, and execution continues to the encrypt step.
                rsa.FromXmlString(ShopPublicKey);
            }
            catch(Exception _ex)
            {
                GameUtils.LogDebugIfOn("BackendOperationsManager.RequestGetAvatarCollections, exception while initializing RSACryptoServiceProvider:" + _ex.ToString());
            }
            if (rsa != null)
            {
                try
                {
                    // Passing false selects PKCS#1 v1.5 padding, so the ASCII JSON must be at most
                    // the key size in bytes minus 11. A 2048-bit key, for example, allows 256 - 11
                    // = 245 bytes.
                    byte[] ep = rsa.Encrypt(System.Text.Encoding.ASCII.GetBytes(encryptedRequestBody.ToString()), false); 
                    rsa.Dispose();
                    requestBody["spld"] = Convert.ToBase64String(ep);
                }
                catch(Exception _ex){
                    requestBody = new JSONObject();
                    GameUtils.LogException3(_ex);
                }
            }
            // Sends at once rather than queueing. No basicSync request is queued ahead of this
            // call, unlike the offerwall and publish requests.
            App42Manager.Instance.RunCustomCode(BackendRequestKind.getAvatarCollections.ToString(), requestBody, 2, AppConfig.ReviewPromptCount, null, onSuccessEvent, onExceptionEvent, false, "");
        }         
        		
		/// <summary>
		/// Queues nine requests in a fixed order and then calls RequestStartPlayChapter with
		/// cacheRequest set to false. Only getDepot gets a freshly built body. The other eight take
		/// whatever OptimizeForCachedResponse returns for their kind.
		/// </summary>
		public void RequestLoadDefaultBundlesAndStartPlayChapter(int storyIndex, int chapterIndex, int anthologyIndex, string onSuccessEvent, string onExceptionEvent)
		{
            JSONObject localAMO_Data = new JSONObject();

            // amfc carries the current value of AssetsManager's failure counter, so getDepot's
            // body changes with each call.
            localAMO_Data["amfc"] = AssetsManager.Instance2.LastOperationFailStateCounterHit();

			App42Manager.Instance
						.QueueCustomCode(BackendRequestKind.getPurchasingBalance.ToString(), OptimizeForCachedResponse(BackendRequestKind.getPurchasingBalance))
						.QueueCustomCode(BackendRequestKind.getDepot.ToString(), localAMO_Data)
						.QueueCustomCode(BackendRequestKind.checkForUpdates.ToString(), OptimizeForCachedResponse(BackendRequestKind.checkForUpdates))
						.QueueCustomCode(BackendRequestKind.getGeneralBalance.ToString(), OptimizeForCachedResponse(BackendRequestKind.getGeneralBalance))
						.QueueCustomCode(BackendRequestKind.getNpcSkinShopBalance.ToString(), OptimizeForCachedResponse(BackendRequestKind.getNpcSkinShopBalance))
						.QueueCustomCode(BackendRequestKind.getLiveEvents.ToString(), OptimizeForCachedResponse(BackendRequestKind.getLiveEvents))
						.QueueCustomCode(BackendRequestKind.getLiveOffers.ToString(), OptimizeForCachedResponse(BackendRequestKind.getLiveOffers))
						.QueueCustomCode(BackendRequestKind.getStoryRankings.ToString(), OptimizeForCachedResponse(BackendRequestKind.getStoryRankings))
						.QueueCustomCode(BackendRequestKind.getDefaultBundles.ToString(), OptimizeForCachedResponse(BackendRequestKind.getDefaultBundles));
			
			RequestStartPlayChapter(onSuccessEvent, onExceptionEvent, storyIndex, chapterIndex, anthologyIndex, false);
		}


        /// <summary>
        /// Linear scan using string Equals, which is ordinal and case-sensitive. An empty list
        /// returns false. With duplicate ids, the first match returns true.
        /// </summary>
        public bool RequestIsCached(string operationId)
        {
            for(int i = 0; i < cachedRequests.Count; i++)
            {
                if(cachedRequests[i].primaryText.Equals(operationId))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The body is a single field. For example, providerId 3 gives {"c":3}. The basicSync
        /// request built by PrepareBasicSyncRequest(false, true) is queued first, and the chained
        /// RunCustomCode then sends prepareOfferwall.
        /// </summary>
        public void RequestPrepareOfferwall(int providerId, string onSuccessEvent, string onExceptionEvent)
        {
            SyncLocalState();
            
            JSONObject requestBody = new JSONObject();

            // The SimpleJSON indexer returns a placeholder for the missing key, and setting AsInt
            // stores it as a number.
            requestBody["c"].AsInt = providerId;
            
            App42Manager.Instance.QueueCustomCode(BackendRequestKind.basicSync.ToString(), GetBasicSyncCallParamsFlags(false, true)).RunCustomCode(BackendRequestKind.prepareOfferwall.ToString(), requestBody, 2, AppConfig.ReviewPromptCount, null, onSuccessEvent, onExceptionEvent, false, "");
        }        
        
        public void RequestConvertOfferwallPoints(int pointsToConvert, string onSuccessEvent, string onExceptionEvent)
        {
            SyncLocalState();
            
            JSONObject requestBody = new JSONObject();

            // Same layout as the offerwall request, with "c" holding the point count instead of a
            // provider id.
            requestBody["c"].AsInt = pointsToConvert;
            
            App42Manager.Instance.QueueCustomCode(BackendRequestKind.basicSync.ToString(), GetBasicSyncCallParamsFlags(false, true)).RunCustomCode(BackendRequestKind.convertOfferwallPoints.ToString(), requestBody, 2, AppConfig.ReviewPromptCount, null, onSuccessEvent, onExceptionEvent, false, "");
        }

		/// <summary>
		/// The sketch payload from BuildJsonPart10 goes as plain ugsk, while the device id and the
		/// sketch Title are encrypted into spld, here with OfferwallPublicKey. A key load or
		/// encryption failure is logged, no request is sent and onExceptionEvent is dispatched.
		/// </summary>
		public void RequestPublishUserSketch(AnthologySave2 _request, string onSuccessEvent, string onExceptionEvent)
		{		
			SyncLocalState();
            
            JSONObject requestBody = new JSONObject();
            
            requestBody["ugsk"] = _request.BuildJsonPart10();
            
            JSONObject encryptedRequestBody = new JSONObject();
            
            encryptedRequestBody["uid"] = Account.Instance2.DeviceId;
            encryptedRequestBody["suid"] = _request.Title;
            
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            try
            {
                rsa.FromXmlString(OfferwallPublicKey);
            }
            catch(Exception _ex)
            {
                GameUtils.LogDebugIfOn("BackendOperationsManager.RequestGetUserSketches, exception while initializing RSACryptoServiceProvider:" + _ex.ToString());
                rsa.Dispose();
                EventDispatcher.Instance.Dispatch(onExceptionEvent, 0f);
                return;
            }
            if (rsa != null)
            {
                try
                {
                    byte[] ep = rsa.Encrypt(System.Text.Encoding.ASCII.GetBytes(encryptedRequestBody.ToString()), false); 
                    rsa.Dispose();
                    requestBody["spld"] = Convert.ToBase64String(ep);
                }
                catch(Exception _ex){
                    GameUtils.LogException3(_ex);
                    rsa.Dispose();
                    EventDispatcher.Instance.Dispatch(onExceptionEvent, 0f);
                    return;
                }
            }
            
            App42Manager.Instance.QueueCustomCode(BackendRequestKind.basicSync.ToString(), GetBasicSyncCallParamsFlags(false, true)).RunCustomCode(BackendRequestKind.publishUserSketch.ToString(), requestBody, 2, AppConfig.ReviewPromptCount, null, onSuccessEvent, onExceptionEvent, false, "");
		}
        /// <summary>
        /// Returns the StringTable entry each time it is read, with no caching.
        /// </summary>
        private string SecondaryConfigString { get { return StringTable.CurrencySymbol; } }

        /// <summary>
        /// Only raises maxPendingEvents to 100000 and does nothing else.
        /// </summary>
        public void ForceRefreshExpiredSubscriptions()
        {
            maxPendingEvents = 100000;
        }
        private string TertiaryConfigString { get { return StringTable.StatusFailed; } }
        private string DefaultConfigString { get { return StringTable.CopyrightNotice; } }

		#endregion
		
		#region PRIVATE_METHODS
		
		/// <summary>
		/// Coroutine that waits for IsAppReady() to return false and then calls
		/// RequestStartPlayChapter with the same arguments, including cacheRequest.
		/// </summary>
		IEnumerator WaitForUpdateAndLoadBundlesAndStart(string onSuccessEvent, string onExceptionEvent, int storyIndex, int chapterIndex, int anthologyIndex, bool cacheRequest)
		{
			yield return new WaitUntil(() => App42Manager.Instance.IsAppReady() == false);
			
			RequestStartPlayChapter(onSuccessEvent, onExceptionEvent, storyIndex, chapterIndex, anthologyIndex, cacheRequest);
		}
		
		#endregion
		
		#region SINGLETON
		
		/// <summary>
		/// Clears the static reference only when it points at this component, so a different live
		/// instance is left registered.
		/// </summary>
		private void ReleaseInstance()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}		
		
		public static BackendOperationsManager Instance2
		{
			get
			{
				// Unity's overloaded bool conversion treats a destroyed object as false, so a
				// destroyed reference also triggers a fresh search.
				if (!Instance)
				{
					Instance = FindObjectOfType(typeof(BackendOperationsManager)) as BackendOperationsManager;
					if (!Instance)
					{
						// When no instance is found, this only logs, and the getter returns null.
						GameUtils.LogDebugIfOn("There needs to be one active BackendOperationsManager script on a GameObject in your scene.");
					}
				}
				
				return Instance; 
			}
		}

		/// <summary>
		/// Double-checked locking. The unlocked check returns the cached key cheaply, and the
		/// second check inside the lock stops a second thread from building it again.
		/// </summary>
		private static RSA LoadPK()
		{
			if(FallbackRsaKey != null)
			{
				return FallbackRsaKey;
			}
			
			lock(syncLock)
			{
				if(FallbackRsaKey != null)
				{
					return FallbackRsaKey;
				}
				
                // Concatenates five static string parts into the anchor. The order matters, since
                // the hash below covers the exact sequence.
                string _anchor = SketchStore.EncodedBlob + SceneTransitionFromLobbyManager._xfTag + SceneTransitionToLobbyManager._xfBack + NotificationsManager._nmRing + SketchViewManager.encodedBlob;
                // FixedTimeEquals compares the digest with AppConfig.KeyMaterialC. Any change to
                // one of the five parts makes this check fail.
                if (!HkdfSha256.FixedTimeEquals(Sha256Hasher.HashString(_anchor), AppConfig.KeyMaterialC))
                {
                    // Thrown before FallbackRsaKey is set, so nothing is cached and every later
                    // call repeats the check.
                    throw new InvalidOperationException("Tellarel trust-anchor digest mismatch.");
                }
                // The anchor is used directly as the modulus, so the resulting RSA object holds
                // only a public key.
                var xml = "<RSAKeyValue><Exponent>AQAB</Exponent><Modulus>" + _anchor + "</Modulus></RSAKeyValue>";
				
				RSA r = RSA.Create();
				r.FromXmlString(xml);
				// Assigned only after FromXmlString succeeds, so the unlocked check never returns
				// a half-built key.
				FallbackRsaKey = r;
				return FallbackRsaKey;
			}
		}
		#endregion
		
	}
