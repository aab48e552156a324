/*
 * Applies a batched success reply from the App42 custom code to client state. A reply flagged as
 * cached is only parked on the pending request whose graphId matches. Otherwise the method walks
 * the "res" array. For each entry it stores the entry in BackendResponseCache, maps its "rt"
 * string to a BackendRequestKind, and copies fields from the "p" payload into the Account
 * singleton, balance tables and static fields that scenes read later. A few kinds also reload
 * tables, send analytics, or restart the app. After all entries, a single card and badge rebuild
 * runs if any entry delivered a full profile.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using UnityEngine.Networking;
using System.Linq;
using System;
using AppsFlyerSDK;

public partial class BackendOperationsManager : MonoBehaviour
{
	/// <summary>
	/// The cached flag and requestId decide between parking and applying. Applying runs every entry
	/// in array order, so a later entry of the same kind overwrites what an earlier one wrote.
	/// </summary>
	public void ProcessApp42Success(JSONObject response, bool cached, string requestId)
	{
		// A cached reply is stored on the first request whose graphId equals requestId. None of
		// its entries are applied or dispatched here.
		if(cached)
		{
			for (int i = 0; i < cachedRequests.Count; i++)
			{
				if(cachedRequests[i].primaryText.Equals(requestId))
				{
					cachedRequests[i].data = response;
					GameUtils.LogDebugIfEnabledFlag("Cached, app42 reponse received, not dispatched:" + response.ToString());
					// Returning on the first match means that when two cached requests share the
					// same id, only the earlier one in the list receives the response.
					return;
				}
			}
			// If no cached request matches, the reply is dropped without being applied or logged.
			return;
		}

		var responseDataArray = response["res"].AsArray;
		GameUtils.LogDebugIfEnabledFlag("Response custom code: " + responseDataArray.ToString());
		// This is set only by a getUserPublicProfile entry that carries "prof". It is checked once
		// after the loop, so several profile entries in one reply trigger only one rebuild.
		bool anyProfileChanges = false;

		// An empty array is only logged. Because the loop and the post-loop rebuild sit in the
		// else branch, nothing else happens.
		if(responseDataArray.Count == 0)
		{
			GameUtils.LogDebugIfEnabled("Custom code returned an empty response array! This is not possible.");
		}
		else
		{
			for(int responseIndex=0; responseIndex<responseDataArray.Count; responseIndex++)
			{
				JSONObject responseData = responseDataArray[responseIndex].AsObject;
				// Every entry is cached by type before it is applied, including kinds that fall
				// through to the default case and are otherwise ignored.
				BackendResponseCache.CacheByResponseType(responseData);

				BackendRequestKind responseType = StringToBackendRequestType((string)responseData["rt"]);

				switch (responseType)
				{
					case BackendRequestKind.getSocialStatsAvatar:
						// Only some cases wrap their work in try/catch. An exception in an
						// unwrapped case leaves the method, which skips the remaining entries and
						// the profile rebuild.
						try
						{
							if(responseData["p"]["top"] != null)
							{
								int newTopPercent = responseData["p"]["top"].AsInt;
								// A difference is computed only when both the old and new values
								// lie in 1..100 and the stored value belongs to the current story.
								// For example, old 30 and new 20 give a difference of 10. After a
								// story switch the difference is 0.
								if(SceneAvatarManager.topPercent > 0 && SceneAvatarManager.topPercent <= 100 && newTopPercent > 0 && newTopPercent <= 100 &&
									SceneAvatarManager.topPercentActiveStory >= 0 && SceneAvatarManager.topPercentActiveStory == Account.Instance2.CurrentStoryIndex)
								{
									SceneAvatarManager.topPercentDifference = SceneAvatarManager.topPercent - newTopPercent;
								}else{
									SceneAvatarManager.topPercentDifference = 0;
								}
								// The new value and the story index are stored after the
								// comparison, so the next reply compares against this one.
								SceneAvatarManager.topPercent = newTopPercent;
								SceneAvatarManager.topPercentActiveStory = Account.Instance2.CurrentStoryIndex;
							}
						}
						catch(Exception e)
						{
							GameUtils.LogException3(e);
						}
					break;

					case BackendRequestKind.getUserPublicProfile:
						try
						{
							// A "notgenuine" payload clears the own profile, the other profile and
							// the pending-commit flag. It then dispatches both detection events
							// with 0f. None of the profile fields below are read.
							if(responseData["p"]["notgenuine"] != null)
							{
								Account.Instance2.IsPendingCommit = false;
								Account.Instance2.Profile = null;
								Account.Instance2.OtherUserProfile = null;
								EventDispatcher.Instance.Dispatch("OnLobbyManInTheMiddleAttackDetected", 0f);
								EventDispatcher.Instance.Dispatch("OnStoryManInTheMiddleAttackDetected", 0f);
							}
							else
							{
								// Pending theme quota changes are settled on every genuine reply,
								// even one that carries no profile.
								PublicProfileThemeQuota.SettlePendingChanges();
								// Pending reports are cleared only when the server acknowledges
								// them with "syn" and a profile is already loaded. Otherwise they
								// are kept for a later reply.
								if(Account.Instance2.Profile != null && Account.Instance2.PendingReports.Count > 0 && responseData["p"]["syn"] != null)
								{
									GameUtils.LogDebugIfEnabledFlag("RequestGetUserPublicProfile.ProcessApp42Success(): getUserPublicProfile: client cutscenes (" + Account.Instance2.PendingReports.Count + ") synced, clearing data.");
									Account.Instance2.PendingReports.Clear();
								}

								// ProfileData is reset to an empty object first, so a reply
								// without "ops" leaves it empty rather than holding the previous
								// data.
								Account.Instance2.ProfileData = new JSONObject();
								if(responseData["p"]["ops"] != null)
								{
									Account.Instance2.ProfileData = responseData["p"]["ops"].AsObject;
								}

								if(responseData["p"]["gsec"] != null)
								{
									EventDispatcher.Instance.Dispatch("OnUpdateSocialEventsCounter", responseData["p"]["gsec"].AsInt);
								}

								if(responseData["p"]["profRand"] != null)
								{
									// OtherUserProfile is replaced only when "profRand" is
									// present. Otherwise the previous one stays loaded.
									Account.Instance2.OtherUserProfile = new LobbyStoryData();
									Account.Instance2.OtherUserProfile.LoadProfile(responseData["p"]["profRand"].AsObject);
								}

								if(responseData["p"]["prof"] != null)
								{
									Account.Instance2.IsPendingCommit = false;

									// A fresh LobbyStoryData replaces the old profile. Cutscene
									// data is merged into it before BuildUnlockGates runs. Both
									// steps happen only when "cuta" exists, and a failure in
									// BuildUnlockGates is logged without discarding the loaded
									// profile.
									Account.Instance2.Profile = new LobbyStoryData();
									Account.Instance2.Profile.LoadProfile(responseData["p"]["prof"].AsObject);
									if(responseData["p"]["cuta"] != null)
									{
										Account.Instance2.Profile.MergeCutsceneData(responseData["p"]["cuta"].AsArray);

										try
										{
											Account.Instance2.Profile.BuildUnlockGates();
										}
										catch(Exception e)
										{
											GameUtils.LogException3(e);
										}
									}
									// This marks the profile for the post-loop card and badge
									// rebuild.
									anyProfileChanges = true;
								}
								else if(responseData["p"]["modelse"] != null && !Account.Instance2.IsPendingCommit)
								{
									// "modelse" can only raise the flag: it is read only while
									// IsPendingCommit is false. Once true, the flag stays set
									// until a "prof" or "notgenuine" reply clears it.
									Account.Instance2.IsPendingCommit = responseData["p"]["modelse"].AsInt == 1;
								}
							}
						}
						catch(Exception e)
						{
							GameUtils.LogException3(e);
						}
					break;

					case BackendRequestKind.getHallOfFame:
						// Anthologies is emptied before any check. A "notgenuine" reply therefore
						// leaves an empty list, and so does a reply without "hof".
						Account.Instance2.Anthologies = new List<LobbyStoryData>();
						
						if(responseData["p"]["notgenuine"] != null)
						{
							EventDispatcher.Instance.Dispatch("OnLobbyManInTheMiddleAttackDetected", 0f);
							EventDispatcher.Instance.Dispatch("OnStoryManInTheMiddleAttackDetected", 0f);
						}
						else
						{
							if(responseData["p"]["hof"] != null)
							{
								// A negative offset selects LoadUserProfiles, and any offset of 0
								// or more selects ImportStories. The offset changes only when
								// "hofcoff" is present, so a first page without "hofcoff" keeps
								// later pages on LoadUserProfiles too.
								if(ContentHallOfFamePage.hallOfFameCollectionOffsetBackend < 0)
								{
									Account.Instance2.LoadUserProfiles(responseData["p"]["hof"].AsArray);
								}else{
									Account.Instance2.ImportStories(responseData["p"]["hof"].AsArray);
								}
							}
							if(responseData["p"]["hofcoff"] != null)
							{
								ContentHallOfFamePage.hallOfFameCollectionOffsetBackend = responseData["p"]["hofcoff"].AsInt;
							}
						}
						break;

					case BackendRequestKind.updateUserPublicProfileFriends:
						if(responseData["p"]["notgenuine"] != null)
						{
							EventDispatcher.Instance.Dispatch("OnLobbyManInTheMiddleAttackDetected", 0f);
							EventDispatcher.Instance.Dispatch("OnStoryManInTheMiddleAttackDetected", 0f);
						}
						else
						{
							// Friends are applied only when a profile is loaded. With no profile,
							// the "frds" array is discarded.
							if(responseData["p"]["frds"] != null && Account.Instance2.Profile != null)
							{
								Account.Instance2.Profile.Favorites.StagedJson = responseData["p"]["frds"].AsArray;
							}
						}
						break;
					case BackendRequestKind.getMessagingHistory:
						if(responseData["p"]["notgenuine"] != null)
						{
							EventDispatcher.Instance.Dispatch("OnLobbyManInTheMiddleAttackDetected", 0f);
							EventDispatcher.Instance.Dispatch("OnStoryManInTheMiddleAttackDetected", 0f);
						}
						else
						{
							// The messaging history array is stored as received, for ProfileItem2
							// to read later.
							ProfileItem2.backendMessagingHistoryJSONArrayResponse = responseData["p"]["msh"].AsArray;
						}
						break;



					case BackendRequestKind.achievementsSync:
						// Referrer and campaign are cleared on every achievementsSync reply,
						// before the payload is read.
						Account.Instance2.ReferrerUrl = "";
						Account.Instance2.Campaign = "";

						if(responseData["p"]["ach"] != null)
						{
							// Achievements and the sync reward are each overwritten only when
							// their key is present. Otherwise the previous values stay.
							SceneStoryManager.achievements = responseData["p"]["ach"].AsArray;
						}
						if(responseData["p"]["h"] != null)
						{
							SceneStoryManager.achievementSyncReward = responseData["p"]["h"].AsInt;
						}
						break;

					case BackendRequestKind.getStoryRankings:
						try
						{
							// The entry buffer is cleared before loading, so a reply without
							// "votes" leaves the rankings empty.
							EntryLoader.ClearEntryBuffer();
							if(responseData["p"]["votes"] != null)
							{
								EntryLoader.LoadEntriesFromJsonAindValue(responseData["p"]["votes"].AsArray);
							}
						}
						catch(Exception e)
						{
							GameUtils.LogException3(e);
						}
						break;



					case BackendRequestKind.signInOrRegister:
					case BackendRequestKind.registerUser:
						// The registration reply always overwrites DeviceId with "uid". Locale
						// changes only when "psk" is sent.
						Account.Instance2.DeviceId = (string)responseData["p"]["uid"];
						if(responseData["p"]["psk"] != null)
						{
							Account.Instance2.Locale = (string)responseData["p"]["psk"];
						}
						break;
					case BackendRequestKind.storyChapterComplete:
						// This is the only case here that checks "p" itself for null before
						// reading it.
						if(responseData["p"] != null && responseData["p"]["psk"] != null)
						{
							Account.Instance2.Locale = (string)responseData["p"]["psk"];
						}
						break;
					case BackendRequestKind.processTransaction:
						// Only "rsl" equal to 1 counts as success, and the whole entry is passed
						// to listeners. Any other value, including a missing one, dispatches the
						// failure event with 0f.
						if(responseData["p"]["rsl"].AsInt == 1)
						{
							EventDispatcher.Instance.Dispatch(onBackendValidateTransactionSuccess, responseData);
						}else{
							EventDispatcher.Instance.Dispatch(onBackendValidateTransactionFailed, 0f);
						}
						break;
					case BackendRequestKind.changeOwner:
						try
						{
							if(responseData["p"]["acoll"] != null)
							{
								// The collision event is logged only when "acoll" is present. A
								// logging failure is caught so the ownership switch below still
								// runs.
								FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.issueRep.ToString(), ClientEventCode.accCollision.ToString(), App42Manager.GetOsName().ToString(), false, false);
							}
						}
						catch(Exception e)
						{
							GameUtils.LogException3(e);
						}
						Account.Instance2.OpenSnapshots();
						Account.Instance2.OpenCollections();
						
						// -1 means no successful save sync yet. The saveSync case sets it to
						// realtimeSinceStartup once nothing is left unsynced.
						LastSaveSyncMoment = -1f;
						// Event dispatch is suppressed before the new account JSON is applied and
						// before the app restarts.
						App42Manager.doNotDispatchEvents = true;
						Account.Instance2.SetAccountJson(responseData["p"]["sd"].AsObject);
						AppManager.Instance.RestartApp(true, false);
						break;

					case BackendRequestKind.getPurchasingBalance:
						// The purchasing table is imported before the purchase manager
						// initializes, so initialization works with the new entries.
						EntryRanking.Instance.ImportEntriesEta(responseData["p"]["purchasingBalance"].AsArray);
						PurchaseManagerBridge.Instance.GetPurchaseManager().Initialize();
						break;

					case BackendRequestKind.getGeneralBalance:
						// The balance data is set first because the two following calls read from
						// GameBalance, GetMnpd supplying the download parallelism limit.
						GameBalance.Instance.SetBalanceData(responseData["p"]["generalBalance"].AsArray);
						LoadingEnvironmentCache.IsDisabledByBalance();
						AssetsManager.Instance2.SetMaxNumberOfParallelDownloads(GameBalance.Instance.GetMnpd());
						break;

					case BackendRequestKind.getCardsBalance:
						JsonRecordTable.Instance.ReplaceAllRecords(responseData["p"]["cardsBalance"].AsArray);
						break;

					case BackendRequestKind.getCardVolumesBalance:
						RecordStore.Instance.SetRecords(responseData["p"]["cardVolumesBalance"].AsArray);
						break;

					case BackendRequestKind.getSketchesBalance:
						JsonRowStore.Instance.ReplaceRowSet(responseData["p"]["sketchesBalance"].AsArray);
						break;

					case BackendRequestKind.getNpcSkinShopBalance:
						// A missing payload or key leaves the existing shop rows untouched instead
						// of replacing them with an empty array.
						if(
							responseData["p"] == null
							|| responseData["p"]["npcSkinShopBalance"] == null)
						{
							GameUtils.LogDebugIfEnabled("getNpcSkinShopBalance answered without a payload and no cached copy - shop rows unchanged");
							break;
						}
						JsonArrayHolder.Instance.AssignArray(responseData["p"]["npcSkinShopBalance"].AsArray);
						// The lounge hub (which filters by the skin shop rows) is invalidated only when
						// the whole chain from AssetsManager down to it exists. Otherwise only the stored array changes.
						if(null != AssetsManager.Instance2
							&& null != AssetsManager.Instance2.lobbyDataAsset
							&& null != AssetsManager.Instance2.lobbyDataAsset.GetLoveInterestsLoungesHub())
						{
							AssetsManager.Instance2.lobbyDataAsset.GetLoveInterestsLoungesHub().Invalidate();
						}
						break;

					case BackendRequestKind.getUserSketches:
						// "src" is cast straight to SketchesPageId and selects the page that
						// receives the collection, with false as the last argument. The publish
						// case uses the published-editor page and true.
						SketchStore.Instance.ApplyPageCollection((SketchesPageId)responseData["p"]["src"].AsInt, responseData["p"]["sketches"].AsObject, false);
						break;

					case BackendRequestKind.publishUserSketch:
						// Result and error codes are stored separately for SketchesItem to read.
						// Both default to whatever AsInt yields for a missing key.
						SketchesItem.publishSketchBackendResult = responseData["p"]["rsl"].AsInt;
						SketchesItem.publishSketchBackendError = responseData["p"]["err"].AsInt;
						SketchStore.Instance.ApplyPageCollection(SketchesPageId.sketchesPageEditorPublished, responseData["p"]["sketches"].AsObject, true);
						break;

					case BackendRequestKind.getDropChancesBalance:
						SheetTable.Instance.SetRows(responseData["p"]["dropChancesBalance"].AsArray);
						break;
					
					case BackendRequestKind.breakCard:
						ProfileItem2.breakCardsResult = responseData["p"]["rsl"].AsInt;
						// The special-currency reward list changes only on a positive result with
						// "brsl" present. Otherwise the previous list stays.
						if(ProfileItem2.breakCardsResult > 0 && responseData["p"]["brsl"] != null)
						{
							ProfileItem2.breakCardSpecialCurrenciesReward = GameUtils.JsonToIntList(responseData["p"]["brsl"].AsArray);
						}
						break;
					
					case BackendRequestKind.spinWheel:
						// On a positive result, subcategory and value are reset to 0 when absent.
						// Reward, amount and card index keep their previous values when their keys
						// are missing.
						WheelItem.spinWheelResult = responseData["p"]["rsl"].AsInt;
						if(WheelItem.spinWheelResult > 0)
						{
							if(responseData["p"]["it"] != null)
							{
								WheelItem.spinWheelReward = responseData["p"]["it"].AsInt;
								if(responseData["p"]["itsub"] != null)
								{
									WheelItem.spinWheelRewardSubcategory = responseData["p"]["itsub"].AsInt;
								}else{
									WheelItem.spinWheelRewardSubcategory = 0;
								}
								if(responseData["p"]["itsubv"] != null)
								{
									WheelItem.spinWheelRewardSubcategoryValue = responseData["p"]["itsubv"].AsInt;
								}else{
									WheelItem.spinWheelRewardSubcategoryValue = 0;
								}
							}
							if(responseData["p"]["a"] != null)
							{
								WheelItem.spinWheelAmount = responseData["p"]["a"].AsInt;
							}
							if(responseData["p"]["cid"] != null)
							{
								WheelItem.spinWheelCardIndex = responseData["p"]["cid"].AsInt;
							}
						}
						break;

					case BackendRequestKind.unlockCardsVolume:
						ProfileItem2.unlockCardWithSpecialCurrencyResult = responseData["p"]["rsl"].AsInt;
						break;
					
					case BackendRequestKind.unlockNpcSkin:
						SceneLoungeManager.unlockNpcSkinResult = responseData["p"]["rsl"].AsInt;
						// A missing "err" is stored as 0.
						SceneLoungeManager.unlockNpcSkinError = responseData["p"]["err"] != null ? responseData["p"]["err"].AsInt : 0;
						break;
					
					case BackendRequestKind.upgradeToGiftCard:
						ProfileItem2.upgradeToGiftCardResult = responseData["p"]["rsl"].AsInt;
						break;

					case BackendRequestKind.signIn:
						// Snapshots and collections are opened, the account JSON is replaced and
						// the story committed only when "sd" is sent. Server time is applied on
						// every sign-in reply.
						if(responseData["p"]["sd"] != null)
						{
							Account.Instance2.OpenSnapshots();
							Account.Instance2.OpenCollections();
							Account.Instance2.SetAccountJson(responseData["p"]["sd"].AsObject);
							Account.Instance2.CommitCurrentStory();
						}
						ApplyServerTime(responseData["p"]);
						break;

					case BackendRequestKind.getDepot:
						AssetsManager.Instance2.SetDepot((string)responseData["p"]["cdndu"], responseData["p"]["cdnsd"].AsArray);
						break;

					case BackendRequestKind.getLiveEvents:
						// "ched" is read on the entry itself, not inside "p". When it is present,
						// live events and live offers are not reinitialized.
						if(responseData["p"]["le"] != null && responseData["ched"] == null)
						{
							LiveEventsManager.Instance.Initialize(responseData["p"]["le"].AsArray);
						}
						break;
					
					case BackendRequestKind.getLiveOffers:
						if(responseData["p"]["lo"] != null && responseData["ched"] == null)
						{
							EntryRegistry2.LoadEntries(responseData["p"]["lo"].AsArray);
						}
						break;
					
					case BackendRequestKind.checkForUpdates:
						// All three update fields are overwritten unconditionally from "minr",
						// "maxr" and "maxrf".
						Account.Instance2.LastPlayedSlot = responseData["p"]["minr"].AsInt;
						Account.Instance2.PendingSlot = responseData["p"]["maxr"].AsInt;
						Account.Instance2.LastStoryIndex = responseData["p"]["maxrf"].AsInt;
					break;

					case BackendRequestKind.getStartedChapters:
						Account.Instance2.LoadStartedChapters(responseData["p"]["sc"].AsArray);
						break;

					case BackendRequestKind.getIncentAdReward:
						// The current story is committed before the reward values are stored.
						Account.Instance2.CommitCurrentStory();
						SceneLobbyManager2.incentAdResultRewardType = responseData["p"]["rwt"].AsInt;
						// The chained assignment gives the lobby and the reward scene the same
						// amount.
						SceneLobbyManager2.incentAdResultAmount = SceneRewardManager.incentAdResultAmount = responseData["p"]["amt"].AsInt;
						break;

					case BackendRequestKind.prepareOfferwall:
						SceneLobbyManager2.offerwallPrepareResult = responseData["p"]["err"].AsInt;
						SceneLobbyManager2.offerwallPrepareCurrencyIndex = responseData["p"]["c"].AsInt;
						if(responseData["p"]["ibx"] != null)
						{
							Account.Instance2.ShareUrl = (string)responseData["p"]["ibx"];
							OfferwallManagerTJ.NotifyInboxId(Account.Instance2.ShareUrl);
						}
						// The key is built from the currency index: "c" of 2 reads "owt2" into
						// slot 2. A missing key leaves that slot unchanged.
						if(responseData["p"]["owt" + SceneLobbyManager2.offerwallPrepareCurrencyIndex] != null)
						{
							Account.Instance2.SetSlotValue(SceneLobbyManager2.offerwallPrepareCurrencyIndex, responseData["p"]["owt" + SceneLobbyManager2.offerwallPrepareCurrencyIndex].AsInt);
						}
						break;

					case BackendRequestKind.getOfferwallRewards:
						Account.Instance2.CommitCurrentStory();
						SceneLobbyManager2.offerwallRewardsCredited = responseData["p"]["n"].AsInt;
						// Five amounts are read, amt0 to amt4. Missing ones become whatever AsInt
						// returns for an absent node.
						for(int i=0; i<5; i++)
						{
							SceneLobbyManager2.offerwallRewardAmounts[i] = responseData["p"]["amt"+i].AsInt;
						}
						SceneLobbyManager2.offerwallRewardsUnlinked = responseData["p"]["ulk"].AsInt;
						for(int i=0; i<5; i++)
						{
							if(responseData["p"]["owt" + i] != null)
							{
								Account.Instance2.SetSlotValue(i, responseData["p"]["owt" + i].AsInt);
							}
						}
						// The announcement and the revenue log run only when "n" is positive.
						// Revenue is logged from slot 4 alone.
						if(SceneLobbyManager2.offerwallRewardsCredited > 0)
						{
							SceneLobbyManager2.QueueOfferwallAnnouncement(SceneLobbyManager2.offerwallRewardAmounts);
							AdRevenueLogger.LogOfferwallRevenue(SceneLobbyManager2.offerwallRewardAmounts[4]);
						}
						// Each currency counter is replaced with a new SafeCounter only when its
						// key is present. Missing currencies keep their current values.
						if(responseData["p"]["sp0"] != null)
						{
							Account.Instance2.Gems = new SafeCounter(responseData["p"]["sp0"].AsInt);
						}
						if(responseData["p"]["sp1"] != null)
						{
							Account.Instance2.Coins = new SafeCounter(responseData["p"]["sp1"].AsInt);
						}
						if(responseData["p"]["sp2"] != null)
						{
							Account.Instance2.Tokens = new SafeCounter(responseData["p"]["sp2"].AsInt);
						}
						if(responseData["p"]["spns"] != null)
						{
							Account.Instance2.Keys = new SafeCounter(responseData["p"]["spns"].AsInt);
						}
						if(responseData["p"]["owpt"] != null)
						{
							Account.Instance2.Shards = new SafeCounter(responseData["p"]["owpt"].AsInt);
						}
						if(responseData["p"]["owib"] != null)
						{
							Account.Instance2.ShareUrl = (string)responseData["p"]["owib"];
							OfferwallManagerTJ.NotifyInboxId(Account.Instance2.ShareUrl);
						}
						break;

					case BackendRequestKind.convertOfferwallPoints:
						Account.Instance2.CommitCurrentStory();
						// Result, currency index and count are stored for the lobby to read.
						// Counters follow the same present-only rule as in getOfferwallRewards.
						SceneLobbyManager2.offerwallConvertResult = responseData["p"]["err"].AsInt;
						SceneLobbyManager2.offerwallConvertCurrencyIndex = responseData["p"]["c"].AsInt;
						SceneLobbyManager2.offerwallConvertCount = responseData["p"]["n"].AsInt;
						if(responseData["p"]["owpt"] != null)
						{
							Account.Instance2.Shards = new SafeCounter(responseData["p"]["owpt"].AsInt);
						}
						if(responseData["p"]["sp0"] != null)
						{
							Account.Instance2.Gems = new SafeCounter(responseData["p"]["sp0"].AsInt);
						}
						if(responseData["p"]["sp1"] != null)
						{
							Account.Instance2.Coins = new SafeCounter(responseData["p"]["sp1"].AsInt);
						}
						if(responseData["p"]["sp2"] != null)
						{
							Account.Instance2.Tokens = new SafeCounter(responseData["p"]["sp2"].AsInt);
						}
						if(responseData["p"]["spns"] != null)
						{
							Account.Instance2.Keys = new SafeCounter(responseData["p"]["spns"].AsInt);
						}
						break;

					case BackendRequestKind.convertOfferwallPointsPass:
						Account.Instance2.CommitCurrentStory();
						// The pass conversion stores its tier from "t" in place of a currency
						// index. Otherwise it mirrors convertOfferwallPoints.
						SceneLobbyManager2.offerwallConvertPassResult = responseData["p"]["err"].AsInt;
						SceneLobbyManager2.offerwallConvertPassTier = responseData["p"]["t"].AsInt;
						SceneLobbyManager2.offerwallConvertPassCount = responseData["p"]["n"].AsInt;
						if(responseData["p"]["owpt"] != null)
						{
							Account.Instance2.Shards = new SafeCounter(responseData["p"]["owpt"].AsInt);
						}
						if(responseData["p"]["sp0"] != null)
						{
							Account.Instance2.Gems = new SafeCounter(responseData["p"]["sp0"].AsInt);
						}
						if(responseData["p"]["sp1"] != null)
						{
							Account.Instance2.Coins = new SafeCounter(responseData["p"]["sp1"].AsInt);
						}
						if(responseData["p"]["sp2"] != null)
						{
							Account.Instance2.Tokens = new SafeCounter(responseData["p"]["sp2"].AsInt);
						}
						if(responseData["p"]["spns"] != null)
						{
							Account.Instance2.Keys = new SafeCounter(responseData["p"]["spns"].AsInt);
						}
						break;

					case BackendRequestKind.exchangeGems:
						Account.Instance2.CommitCurrentStory();
						// Result code, exchange index and token count are always overwritten.
						// BestScore and tracked ids change only when "h" and "cdtk" are sent.
						SceneLobbyManager2.exchangeResult = responseData["p"]["err"].AsInt;
						SceneLobbyManager2.exchangeResultIndex = responseData["p"]["x"].AsInt;
						SceneLobbyManager2.exchangeResultTokens = responseData["p"]["n"].AsInt;
						if(responseData["p"]["h"] != null)
						{
							Account.Instance2.BestScore = new SafeCounter(responseData["p"]["h"].AsInt);
						}
						if(responseData["p"]["cdtk"] != null)
						{
							Account.Instance2.SetTrackedIds(responseData["p"]["cdtk"].AsArray);
						}
						// Cooldowns ext0 to ext4 are set only when present. Unlike basicSync,
						// absent ones are not reset to -1.
						for(int i=0; i<5; i++)
						{
							if(responseData["p"]["ext" + i] != null)
							{
								Account.Instance2.SetCooldown(i, responseData["p"]["ext" + i].AsInt);
							}
						}
						break;

					case BackendRequestKind.craftCard:
						// Craft results come from "err", "c" and "m". The remaining updates repeat
						// the exchangeGems pattern, plus remote state from "colcds".
						ProfileItem2.craftCardResult = responseData["p"]["err"].AsInt;
						ProfileItem2.craftCardResultId = responseData["p"]["c"].AsInt;
						ProfileItem2.craftCardResultMode = responseData["p"]["m"].AsInt;
						if(responseData["p"]["h"] != null)
						{
							Account.Instance2.BestScore = new SafeCounter(responseData["p"]["h"].AsInt);
						}
						if(responseData["p"]["cdtk"] != null)
						{
							Account.Instance2.SetTrackedIds(responseData["p"]["cdtk"].AsArray);
						}
						for(int i=0; i<5; i++)
						{
							if(responseData["p"]["ext" + i] != null)
							{
								Account.Instance2.SetCooldown(i, responseData["p"]["ext" + i].AsInt);
							}
						}
						if(responseData["p"]["colcds"] != null)
						{
							Account.Instance2.ApplyRemoteState(responseData["p"]["colcds"].AsArray);
						}
						break;

					case BackendRequestKind.getDailyRewards:
						try
						{
							// A failed calendar load is logged and swallowed, leaving the previous
							// snapshot in place.
							if(responseData["p"]["drc"] != null)
							{
								CalendarSnapshot.LoadPrimarySnapshot(responseData["p"]["drc"]);
							}
						}
						catch(Exception e)
						{
							GameUtils.LogDebugIfOn("BackendRequestType.getDailyRewards, exception, failing safe:" + e.ToString());
						}
						break;

					case BackendRequestKind.collectDailyRewardCalendar:
						Account.Instance2.CommitCurrentStory();
						try
						{
							// ActiveIndex is set to 1 and both pending lists are replaced with
							// empty ones before filling. Absent "rw" or "rwp" therefore yields
							// empty lists.
							CalendarSnapshot.ActiveIndex = 1;
							CalendarSnapshot.PendingIds = new List<int>();
							if(responseData["p"]["rw"] != null)
							{
								CalendarSnapshot.PendingIds = GameUtils.JsonToIntList(responseData["p"]["rw"].AsArray);
							}
							CalendarSnapshot.PendingSummaries = new List<int>();
							if(responseData["p"]["rwp"] != null)
							{
								CalendarSnapshot.PendingSummaries = GameUtils.JsonToIntList(responseData["p"]["rwp"].AsArray);
							}
							if(responseData["p"]["h"] != null)
							{
								Account.Instance2.BestScore = new SafeCounter(responseData["p"]["h"].AsInt);
							}
							if(responseData["p"]["e"] != null)
							{
								Account.Instance2.CurrentScore = new SafeCounter(responseData["p"]["e"].AsInt);
							}
							if(responseData["p"]["sp0"] != null)
							{
								Account.Instance2.Gems = new SafeCounter(responseData["p"]["sp0"].AsInt);
							}
							if(responseData["p"]["sp1"] != null)
							{
								Account.Instance2.Coins = new SafeCounter(responseData["p"]["sp1"].AsInt);
							}
							if(responseData["p"]["sp2"] != null)
							{
								Account.Instance2.Tokens = new SafeCounter(responseData["p"]["sp2"].AsInt);
							}
							if(responseData["p"]["spns"] != null)
							{
								Account.Instance2.Keys = new SafeCounter(responseData["p"]["spns"].AsInt);
							}
							if(responseData["p"]["nsktk"] != null)
							{
								Account.Instance2.SetHiddenIds(responseData["p"]["nsktk"].AsArray);
							}
							if(responseData["p"]["cdtk"] != null)
							{
								Account.Instance2.SetTrackedIds(responseData["p"]["cdtk"].AsArray);
							}
							if(responseData["p"]["drc"] != null)
							{
								CalendarSnapshot.LoadPrimarySnapshot(responseData["p"]["drc"]);
							}
						}
						catch(Exception e)
						{
							GameUtils.LogDebugIfOn("BackendRequestType.collectDailyRewardCalendar, exception, failing safe:" + e.ToString());
						}
						break;
					
					case BackendRequestKind.accountSuspended:
						// "ec" is stored first, but the decision uses MaxFriendCount afterwards.
						// If "ec" is absent, the value left from earlier decides between the two
						// branches.
						if(responseData["p"]["ec"] != null)
						{
							Account.Instance2.MaxFriendCount = responseData["p"]["ec"].AsInt;
						}
						if(Account.Instance2.MaxFriendCount == 0)
						{
							// For a zero value, trading is enabled and the count is taken from
							// "time" (0 if absent). The app restarts unless the lobby is still
							// loading.
							Account.Instance2.IsTradeEnabled = true;
							Account.Instance2.PendingRequestCount = 0;
							if(responseData["p"]["time"] != null)
							{
								Account.Instance2.PendingRequestCount = responseData["p"]["time"].AsInt;
							}
							if(!SceneLobbyManager2.lobbyIsLoading)
							{
								AppManager.Instance.RestartApp(true, false);
							}
						}
						else
						{
							FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.coVerif.ToString(), ClientEventCode.coVerfailed.ToString(), "", false, false);
							// For a non-zero value, the count is reset to 0 before ResetAll. The
							// app then signs out of every sign-in service, clears the profile,
							// service level and lite-mode registry, and restarts.
							Account.Instance2.MaxFriendCount = 0;
							CommonUserInterface.Instance.HideConnectingAnimation();
							AppleSignInManager.Instance.LogOut();
							FacebookManager.Instance.LogOut();
							GooglePlayServicesManager.Instance.LogOut();
							SteamSignInManager.Instance.LogOut();
							Account.Instance2.ResetAll();
							LastSaveSyncMoment = -1f;
							SceneRestartManager.clearProfile = true;
							PlatformChecks.CurrentServiceLevel = BuildVariant.full;
							LoadingEnvironmentCache.SetLiteModeFlag(false);
							LoadingEnvironmentCache.ResetRegistry();
							AppManager.Instance.RestartApp(true, false);
						}
					break;
					
					case BackendRequestKind.backendMaintenance:
						// Maintenance always mutes and sets ThemeIndex from "mnth", or 0 if
						// missing. It restarts unless the lobby is loading, in which case the app
						// keeps running.
						Account.Instance2.IsMuted = true;
						Account.Instance2.ThemeIndex = 0;
						if(responseData["p"]["mnth"] != null)
						{
							Account.Instance2.ThemeIndex = responseData["p"]["mnth"].AsInt;
						}
						if(!SceneLobbyManager2.lobbyIsLoading)
						{
							AppManager.Instance.RestartApp(true, false);
						}
					break;

					case BackendRequestKind.forgetAccount:
						// IsSketchEnabled is true only when "rsl" equals 1. The story is committed
						// in every case.
						Account.Instance2.IsSketchEnabled = (responseData["p"]["rsl"].AsInt == 1);
						Account.Instance2.CommitCurrentStory();
						break;

					case BackendRequestKind.consumePromoCode:
						PromoCodesManager.backendOperationResult = responseData["p"]["rsl"].AsInt;
					break;

					case BackendRequestKind.getDefaultBundles:
						// Four bundles are queued in this order. Only the purchasing view passes
						// true as its seventh argument.
						AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleHeadersPack, -1, -1, DownloadAction.startDownloadAndProceed, false, true, false, null, -1, false, "", false, false);
						AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleHeadersPack2, -1, -1, DownloadAction.startDownloadAndProceed, false, true, false, null, -1, false, "", false, false);
						AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleTextPack, -1, -1, DownloadAction.startDownloadAndProceed, false, true, false, null, -1, false, "", false, false);
						AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundlePurchasingView, -1, -1, DownloadAction.startDownloadAndProceed, false, true, true, null, -1, false, "", false, false);
					break;

					case BackendRequestKind.saveSync:
						// LastSaveSyncMoment advances only when "unsynced" is missing or empty, so
						// any story still unsynced keeps the previous moment.
						Account.Instance2.MarkAllStoriesAsSynced(responseData["p"]["unsynced"].AsArray);
						if(responseData["p"]["unsynced"] == null || responseData["p"]["unsynced"].AsArray.Count == 0)
						{
							LastSaveSyncMoment = Time.realtimeSinceStartup;
						}
					break;

					case BackendRequestKind.saveChapterSnapshots:
						if(responseData["p"]["synsnap"] != null)
						{
							// Keys acknowledged in "synsnap" are removed from the blocked set.
							// Without "synsnap", nothing changes.
							Account.Instance2.RemoveBlockedKeys(responseData["p"]["synsnap"].AsArray);
						}
					break;

					case BackendRequestKind.getChapterSnapshots:
						if(responseData["p"]["snap"] != null)
						{
							// Snapshots are exported only when "snap" exists, using the story
							// index "aind" and the slot index "sltind" from the same payload.
							Account.Instance2.ExportSnapshots(responseData["p"]["aind"].AsInt, responseData["p"]["sltind"].AsInt, responseData["p"]["snap"].AsArray);
						}
					break;

					case BackendRequestKind.getPremiumChoicesHistory:
						try
						{
							if(responseData["p"]["chl"] != null)
							{
								JSONArray chl = responseData["p"]["chl"].AsArray;
								for(int i=0; i<chl.Count; i++)
								{
									string entry = (string)chl[i];
									// History entries are appended without duplicates. Null and
									// empty strings are skipped, and existing fallback entries are
									// kept.
									if(entry != null && entry.Length > 0 && !SceneStoryManager.freePremiumChoicesFallback.Contains(entry))
									{
										SceneStoryManager.freePremiumChoicesFallback.Add(entry);
									}
								}
							}
						}
						catch(Exception e)
						{
							GameUtils.LogException3(e);
						}
					break;

					case BackendRequestKind.saveAvatarCollections:
						if(responseData["p"]["syncoll2"] != null)
						{
							Account.Instance2.RemovePendingNames(responseData["p"]["syncoll2"].AsArray);
						}
					break;

					case BackendRequestKind.getAvatarCollections:
						// The collections reach the avatar manager only when the first scene
						// avatar manager exists. Otherwise "coll2" is dropped.
						if(responseData["p"]["coll2"] != null && null != AssetsManager.Instance2.GetSceneAvatarManager(0))
						{
							AssetsManager.Instance2.GetSceneAvatarManager(0).ProcessBackendGetAvatarCollectionsResponse(responseData["p"]["coll2"].AsArray);
						}
					break;

					// basicSync uses three independent try blocks, so a failure in pending
					// deletes, the social counter or the fire time does not stop the rest. The
					// unwrapped statements after them can still throw.
					case BackendRequestKind.basicSync:
						try
						{
							if(responseData["p"]["cfp"] != null)
							{
								Account.Instance2.PendingDeletes = GameUtils.JsonToStringList(responseData["p"]["cfp"].AsArray);
							}else
							{
								// PendingDeletes is always replaced: from "cfp" when present,
								// otherwise, or on failure, with an empty list.
								Account.Instance2.PendingDeletes = new List<string>();
							}
						}
						catch(Exception e)
						{
							GameUtils.LogDebugIfOn("BackendRequestType.basicSync, exception, failing safe:" + e.ToString());
							Account.Instance2.PendingDeletes = new List<string>();
						}

						try
						{
							if(responseData["p"]["gsec"] != null)
							{
								int gsec = responseData["p"]["gsec"].AsInt;
								EventDispatcher.Instance.Dispatch("OnUpdateSocialEventsCounter", responseData["p"]["gsec"].AsInt);
								// A positive "gsec" marks a pending commit unless the profile
								// window is open. The counter event is dispatched either way.
								if(gsec > 0 && !ProfileItem2.profileWindowActive)
								{
									Account.Instance2.IsPendingCommit = true;
								}
							}
						}
						catch(Exception e)
						{
							GameUtils.LogDebugIfOn("BackendRequestType.basicSync, exception, failing safe:" + e.ToString());
						}

						try
						{
							if(responseData["p"]["drft"] != null)
							{
								SceneLobbyManager2.dailyRewardFireTime = responseData["p"]["drft"].AsInt;
							}else{
								// 86400 is the fallback fire time when "drft" is missing or
								// reading it fails.
								SceneLobbyManager2.dailyRewardFireTime = 86400;
							}
						}
						catch(Exception e)
						{
							GameUtils.LogDebugIfOn("BackendRequestType.basicSync, exception, failing safe:" + e.ToString());
							SceneLobbyManager2.dailyRewardFireTime = 86400;
						}

						if(responseData["p"]["eml"] != null)
						{
							// ProfileName becomes an empty string when "eml" is absent.
							// RefreshInterval below likewise falls back to 0.
							Account.Instance2.ProfileName = (string)responseData["p"]["eml"];
						}else{
							Account.Instance2.ProfileName = "";
						}
						if(responseData["p"]["psk"] != null)
						{
							Account.Instance2.Locale = (string)responseData["p"]["psk"];
						}
						if(responseData["p"]["off"] != null)
						{
							Account.Instance2.LoadProfileEntries(responseData["p"]["off"].AsArray);
						}
						if(responseData["p"]["dr"] != null)
						{
							Account.Instance2.LoadEventCounters(responseData["p"]["dr"].AsObject);
						}
						if(responseData["p"]["drqw"] != null)
						{
							Account.Instance2.RefreshInterval = responseData["p"]["drqw"].AsInt;
						}else{
							Account.Instance2.RefreshInterval = 0;
						}
						if(responseData["p"]["rr"] != null)
						{
							Account.Instance2.LoadRangeState(responseData["p"]["rr"].AsObject);
						}

						if(responseData["p"]["iaps"] != null)
						{
							Account.Instance2.BannedNames = GameUtils.JsonToStringList(responseData["p"]["iaps"].AsArray);
						}

						if(responseData["p"]["colcds"] != null)
						{
							Account.Instance2.ApplyRemoteState(responseData["p"]["colcds"].AsArray);
						}
						if(responseData["p"]["gftcds"] != null)
						{
							Account.Instance2.ApplyPrimarySnapshots(responseData["p"]["gftcds"].AsArray);
						}
						if(responseData["p"]["upgcds"] != null)
						{
							Account.Instance2.ApplyJsonArrayState(responseData["p"]["upgcds"].AsArray);
						}
						if(responseData["p"]["ulsk"] != null)
						{
							Account.Instance2.SetClaimedIds(responseData["p"]["ulsk"].AsArray);
						}
						if(responseData["p"]["nsktk"] != null)
						{
							Account.Instance2.SetHiddenIds(responseData["p"]["nsktk"].AsArray);
						}
						if(responseData["p"]["cdtk"] != null)
						{
							Account.Instance2.SetTrackedIds(responseData["p"]["cdtk"].AsArray);
						}
						if(responseData["p"]["collpt"] != null)
						{
							Account.Instance2.SetProgressIds(responseData["p"]["collpt"].AsArray);
						}
						if(responseData["p"]["colskt"] != null)
						{
							Account.Instance2.SetExcludedIds(responseData["p"]["colskt"].AsArray);
						}

						if(responseData["p"]["apb"] != null)
						{
							EntryRegistry.ReplaceEntriesFromJson(responseData["p"]["apb"].AsArray);
						}

						// Card counts are refreshed after all id lists from this payload have been
						// applied.
						CardCarousel.Instance.RefreshAllCounts();
						
						// From here on, these fields are read without presence checks and always
						// overwritten, each with what AsInt or the string cast gives for its key.
						Account.Instance2.BestScore = new SafeCounter(responseData["p"]["h"].AsInt);
						ApplyServerTime(responseData["p"]);
						Account.Instance2.LoginStreak = responseData["p"]["isp"].AsInt;
						Account.Instance2.NextMilestone = responseData["p"]["drs2"].AsInt;
						Account.Instance2.CurrentScore = new SafeCounter(responseData["p"]["e"].AsInt);
						SceneLobbyManager2.energyFireTime = responseData["p"]["eft"].AsInt;
						Account.Instance2.Keys = new SafeCounter(responseData["p"]["spns"].AsInt);
						Account.Instance2.Tickets = new SafeCounter(responseData["p"]["dospns"].AsInt);
						// The chained assignment keeps the lobby's and the wheel's spin fire times
						// equal.
						SceneLobbyManager2.spinsFireTime = WheelItem.spinsFireTime = responseData["p"]["sft"].AsInt;
						Account.Instance2.OwnedSkins = GameUtils.JsonToIntList(responseData["p"]["gcdsch"].AsArray);
						Account.Instance2.SketchCount = responseData["p"]["iat0"].AsInt;
						Account.Instance2.ThumbnailCount = responseData["p"]["iat1"].AsInt;
						Account.Instance2.DuplicateCount = responseData["p"]["iat2"].AsInt;
						Account.Instance2.SlotIndex = responseData["p"]["iat3"].AsInt;
						if(responseData["p"]["owib"] != null)
						{
							Account.Instance2.ShareUrl = (string)responseData["p"]["owib"];
						}else{
							Account.Instance2.ShareUrl = "";
						}
						// Slots without an "owt" key are set to -1. The offerwall cases instead
						// leave missing slots unchanged.
						for(int i=0; i<5; i++)
						{
							if(responseData["p"]["owt" + i] != null)
							{
								Account.Instance2.SetSlotValue(i, responseData["p"]["owt" + i].AsInt);
							}
							else
							{
								Account.Instance2.SetSlotValue(i, -1);
							}
						}
						for(int i=0; i<5; i++)
						{
							if(responseData["p"]["ext" + i] != null)
							{
								Account.Instance2.SetCooldown(i, responseData["p"]["ext" + i].AsInt);
							}
							else
							{
								// Cooldowns without an "ext" key are likewise set to -1.
								Account.Instance2.SetCooldown(i, -1);
							}
						}
						// The inbox id is sent even when ShareUrl was reset to an empty string
						// above.
						OfferwallManagerTJ.NotifyInboxId(Account.Instance2.ShareUrl);
						// The payer segment flag is true only when LoginStreak equals 1.
						OfferwallManagerTJ.NotifyPayerSegment(1 == Account.Instance2.LoginStreak);
						if(responseData["p"]["adsvc"] != null)
						{
							Account.Instance2.CardLimit = responseData["p"]["adsvc"].AsInt;
						}

						if(responseData["p"]["sp0"] != null)
						{
							Account.Instance2.Gems = new SafeCounter(responseData["p"]["sp0"].AsInt);
						}
						if(responseData["p"]["sp1"] != null)
						{
							Account.Instance2.Coins = new SafeCounter(responseData["p"]["sp1"].AsInt);
						}
						if(responseData["p"]["sp2"] != null)
						{
							Account.Instance2.Tokens = new SafeCounter(responseData["p"]["sp2"].AsInt);
						}
						if(responseData["p"]["owpt"] != null)
						{
							Account.Instance2.Shards = new SafeCounter(responseData["p"]["owpt"].AsInt);
						}
						if(responseData["p"]["nfcss"] != null)
						{
							// When "nfcss" is present, invalid stories are cleared and a sync is
							// flagged as pending.
							Account.Instance2.ClearInvalidStories();
							Account.Instance2.IsSyncPending = true;
						}
						if(responseData["p"]["nspsci"] != null)
						{
							Account.Instance2.SyncAttempts = responseData["p"]["nspsci"].AsInt;
						}
						Account.Instance2.PassCode = (string)responseData["p"]["ahash"];
						try
						{
							if(responseData["p"]["wph"] != null)
							{
								JSONArray newWebPurchases = responseData["p"]["wph"].AsArray;
								for(int i=0; i<newWebPurchases.Count; i++)
								{
									string key = (string)newWebPurchases[i];
									// Each web purchase key is looked up in the product table.
									// Unknown keys are skipped without analytics.
									ProductInfo prod = EntryRanking.Instance.FindEntryByNameAlpha(key);
									
									if(prod != null)
									{
										//Analytics - like in app purchases:
										Dictionary<string, object> eventValues = new Dictionary<string, object>();
										// Revenue comes from the product's Suffix in USD with
										// quantity 1, and each event gets a freshly generated
										// order id.
										eventValues.Add(AFInAppEvents.REVENUE, prod.Suffix);
										eventValues.Add(AFInAppEvents.CURRENCY, "USD");
										eventValues.Add(AFInAppEvents.QUANTITY, "1");
										eventValues.Add(AFInAppEvents.CONTENT_ID, prod.ProductId);
										eventValues.Add(AFInAppEvents.ORDER_ID, GameUtils.GenerateRandomId());
										AppsFlyerManagerBridge.Instance.SendEvent(AFInAppEvents.PURCHASE, eventValues);
										
										// Entries are purged under both the product id and the id
										// with "_web" removed. "x_web" purges both "x_web" and
										// "x".
										Account.Instance2.PurgeEntriesByKey(prod.ProductId);
										Account.Instance2.PurgeEntriesByKey(prod.ProductId.Replace("_web", ""));
									}
								}
							}
						}
						catch(Exception e)
						{
							GameUtils.LogDebugIfOn("BackendOperationsManager.ProcessApp42Success() - exception when processing the web purchases history:" + e.ToString());
						}

						try
						{
							if(responseData["p"]["subrnw"] != null)
							{
								JSONArray subrenewals = responseData["p"]["subrnw"].AsArray;
								for(int i=0; i<subrenewals.Count; i++)
								{
									JSONObject subInfo = subrenewals[i].AsObject;
									string productId = (string)subInfo["sku"];
									ProductInfo prod = EntryRanking.Instance.FindEntryByNameAlpha(productId);
									// When a renewal sku is not found directly but contains the
									// base sku, the lookup is retried with only the sku's digits
									// as suffix. A sku holding the base and "12" is looked up as
									// GetGpskuWithSuffix("12").
									if(prod == null && productId.Contains(GameBalance.Instance.GetGpskuWithSuffix("")))
									{
										prod = EntryRanking.Instance.FindEntryByNameAlpha(GameBalance.Instance.GetGpskuWithSuffix(GameUtils.KeepDigitChars(productId)));
									}
									if(prod != null)
									{
										//Analytics - like in app purchases:
										Dictionary<string, object> eventValues = new Dictionary<string, object>();
										// Each matched renewal sends two events: a purchase
										// carrying the server's sku and order id, and a subscribe
										// event marked as a renewal.
										eventValues.Add(AFInAppEvents.REVENUE, prod.Suffix);
										eventValues.Add(AFInAppEvents.CURRENCY, "USD");
										eventValues.Add(AFInAppEvents.QUANTITY, "1");
										eventValues.Add(AFInAppEvents.CONTENT_ID, subInfo["sku"]);
										eventValues.Add(AFInAppEvents.ORDER_ID, subInfo["order"]);
										AppsFlyerManagerBridge.Instance.SendEvent(AFInAppEvents.PURCHASE, eventValues);
										//Analytics - auto renew:
										Dictionary<string, object> evValues = new Dictionary<string, object>();
										evValues.Add(AFInAppEvents.CONTENT_ID, subInfo["sku"]);
										evValues.Add(AFInAppEvents.ORDER_ID, subInfo["order"]);
										evValues.Add("renewal", true);
										AppsFlyerManagerBridge.Instance.SendEvent(AFInAppEvents.SUBSCRIBE, evValues);
									}
								}
							}
						}
						catch(Exception e)
						{
							GameUtils.LogDebugIfOn("BackendOperationsManager.ProcessApp42Success() - exception when processing the subscriptions renewals:" + e.ToString());
						}

						if(responseData["p"]["ishof"] != null)
						{
							Account.Instance2.CoinLimit = responseData["p"]["ishof"].AsInt;
						}

						// The currency-update event fires when either hard currency or energy
						// shows a positive difference after this payload.
						int h = Account.Instance2.GetScoreDifference(CurrencyType2.hardCurrency);
						int e2 = Account.Instance2.GetScoreDifference(CurrencyType2.energy);
						if(h > 0 || e2 > 0)
						{
							EventDispatcher.Instance.Dispatch("OnApplicationFocusNeedToUpdateCurrency", 0f);
						}
						break;

					case BackendRequestKind.consumeEnergy:
						SceneStoryManager.consumeEnergyBackendOperationResult = responseData["p"]["rsl"].AsInt;
						break;

					case BackendRequestKind.startPlayChapter:
						// When ExtractPayload returns null, the case ends without touching any
						// chapter state.
						JSONObject startPlayChapterOrigResponse = ExtractPayload(BackendRequestKind.startPlayChapter, responseData);
						if(startPlayChapterOrigResponse == null)
						{
							break;
						}

						SceneLobbyManager2.startPlayChapterBackendOperationResult = startPlayChapterOrigResponse["rsl"].AsInt;
						// When the server sends no "sk", a random base64 key is generated instead.
						SceneStoryManager.chapterSecurityKey = startPlayChapterOrigResponse["sk"] != null ? (string)startPlayChapterOrigResponse["sk"] : GameUtils.GenerateRandomBase64();
						var ps11 = startPlayChapterOrigResponse["chsf"].AsArray;
						// Both premium-choice lists are cleared before refilling, and the lounge
						// history state is reset to 0. A missing array leaves the list empty.
						SceneStoryManager.freePremiumChoicesFallback.Clear();
						SceneStoryManager.loungePremiumChoicesHistoryState = 0;
						if(null != ps11)
						{
							for(int i=0; i<ps11.Count; i++)
							{
								SceneStoryManager.freePremiumChoicesFallback.Add((string)ps11[i]);
							}
						}
						var ps2 = startPlayChapterOrigResponse["chs"].AsArray;
						SceneStoryManager.freePremiumChoices.Clear();
						if(null != ps2)
						{
							for(int i=0; i<ps2.Count; i++)
							{
								SceneStoryManager.freePremiumChoices.Add((int)ps2[i]);
							}
						}
						if(startPlayChapterOrigResponse["cv"] != null)
						{
							LocalizationTextParser.LoadQualityValues(startPlayChapterOrigResponse["cv"].AsArray);
						}
						if(startPlayChapterOrigResponse["ach"] != null)
						{
							SceneStoryManager.achievements = startPlayChapterOrigResponse["ach"].AsArray;
						}
						break;

					case BackendRequestKind.premiumChoice:
						JSONObject premiumChoiceOrigResponse = ExtractPayload(BackendRequestKind.premiumChoice, responseData);
						if(premiumChoiceOrigResponse == null)
						{
							break;
						}

						SceneStoryManager.premiumChoiceBackendOperationResult = premiumChoiceOrigResponse["rsl"].AsInt;
						SceneStoryManager.premiumChoiceBackendOperationResult2 = premiumChoiceOrigResponse["rsl2"].AsInt;
						SceneStoryManager.premiumChoiceBackendOperationResultKey = (string)premiumChoiceOrigResponse["rsl3"];
						// Without "sk", a random list is generated with one key per entry in
						// choiceSecurityIdList, keeping the two lists the same length.
						SceneStoryManager.choiceSecurityKeyList = premiumChoiceOrigResponse["sk"] != null ?
							GameUtils.JsonToStringList(premiumChoiceOrigResponse["sk"].AsArray) :
							GameUtils.GenerateRandomBase64List(SceneStoryManager.choiceSecurityIdList.Count);
						break;

					case BackendRequestKind.undoPremiumChoice:
						JSONObject undoPremiumChoiceOrigResponse = ExtractPayload(BackendRequestKind.undoPremiumChoice, responseData);
						if(undoPremiumChoiceOrigResponse == null)
						{
							break;
						}

						// Undo only refreshes the result key from "rsl3". The other premium-choice
						// results keep their last values.
						SceneStoryManager.premiumChoiceBackendOperationResultKey = (string)undoPremiumChoiceOrigResponse["rsl3"];
						break;

					default:
						break;
				}
			}


			if(anyProfileChanges)
			{
				try
				{
					// Cards reload with no filter. Badge tracking resumes for the badge and
					// top-match rebuild, and any failure is logged.
					CardCarousel.Instance.LoadCards(CardsFilter.cardsFilterNone, -1, -1);
					
					BadgeUnlockTracker.Instance.ResumeUpdates();
					
					// Badges and top matches are rebuilt only when profileDataAsset2 is loaded.
					// Otherwise only the card reload and the resume take effect.
					if(AssetsManager.Instance2.profileDataAsset2 != null)
					{
						BadgeUnlockTracker.Instance.ReloadBadgesSplitByComma();
						Account.Instance2.Profile.InitTopMatchData2();
						Account.Instance2.Profile.CleanseHiddenTopMatches(false);
						Account.Instance2.Profile.CleanseHiddenTopMatches(true);
					}
				}
				catch(Exception e)
				{
					GameUtils.LogException3(e);
				}
			}
		}
	}
}
