/*
 * Lobby logic for choosing what the player sees and can press. Screen-refresh code re-arms the
 * timers, particles and canvases, then shows at most one pending popup per call.
 * InitStoryChapterInformation2 resolves the current story and chapter from the account's records
 * and sets the play button, cost badge and description from that state; RestartStory and the
 * energy and restart popups build on it. GetStarterGroups builds the starter lists once and caches
 * them in cachedEntries. Restart paths clear the story indices and saved filter preferences before
 * AppManager restarts the app.
 */
using System;
using System.Collections; using DG.Tweening;
using System.Collections.Generic; using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public partial class SceneLobbyManager2 : MonoBehaviour {
	private void QuitApplication2() {
		 // The device id is only relayed when it is non-null and non-empty; the app quits either
		 // way.
		 if (null!=Account.Instance2.DeviceId&&Account.Instance2.DeviceId.Length>0) { MessageRelay.WriteMessage(Account.Instance2.DeviceId); }; Application.Quit(); 


	}
	private void ShowPendingPopups() {
		 // Persistent bundles are unloaded before anything else. Then only one item is shown per
		 // call, in priority order: the new-season popup, then the anthology-complete popup
		 // (special-episode text when that flag is set), then a lobby live offer. Each popup flag
		 // is cleared when shown, so it appears once.
		 AssetsManager.Instance2.UnloadPersistentAssetBundles(); if (showNewSeasonUnlocked) { showNewSeasonUnlocked = false; CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("newseasontitle"), LocalizationManager2.Instance.GetLocalizedText("newseasonawaits"), LocalizationManager2.Instance.GetLocalizedText("ok"), ShowPendingPopups, UiScreenId.popupSeasonComplete, 1f, 28); return; }; if (showAnthologyComplete) { if (showAnthologyCompleteSpecialEpisode) { CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("anthologycompletetitle"), LocalizationManager2.Instance.GetLocalizedText("anthologycompletespecialepisode"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupSeasonComplete, 1f, 28); } else { CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("anthologycompletetitle"), LocalizationManager2.Instance.GetLocalizedText("anthologycomplete"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupSeasonComplete, 1f, 28); }; showAnthologyComplete = false; showAnthologyCompleteSpecialEpisode = false; return; }; OfferRecord offer = EntryRegistry2.SelectAvailableEntry("lobby", true); if (null!=offer) { CommonUserInterface.Instance.GetFullscreenLiveOffer().Show(offer); }; 


	}
	private bool IsStoryGateOpen(int index, string label) {
		 // A null entry list or label gives false. Otherwise the first label that matches ignoring
		 // case returns its IsNew flag, and a label with no match returns true.
		 List<FilterCandidate> entries = GetFilterEntries(index); if (null==entries||null==label) { return false; }; for (int i = 0; i<entries.Count; i++) { if (string.Equals(entries[i].Label, label, StringComparison.OrdinalIgnoreCase)) { return entries[i].IsNew; } }; return true; 


	}
	private void CancelConnecting() {
		 // Clearing blockingPopupOpen also changes what GetBlockDownloadMissingLowPreview2Assets
		 // reports, and the CDN retry count starts again from zero.
		 CommonUserInterface.Instance.HideConnectingAnimation(); cdnRetryCount4 = 0; blockingPopupOpen = false; CommonUserInterface.Instance.ShowSkinShop(-1); 


	}
	private void DisableLobbyCameras() {
		 // Each camera is disabled through its Behaviour base; the WheelItem component is looked
		 // up again on every pass.
		 for (int i = 0; i<wheelItem.GetComponent<WheelItem>().lobbyCameras.Count; i++) { ((Behaviour)wheelItem.GetComponent<WheelItem>().lobbyCameras[i]).enabled = false; }; 


	}
	private void ShowRestartRequiredPopup2() {
		 // The story and anthology indices are set to -1 and the saved filter keys are deleted and
		 // saved before the popup opens. Both popup buttons call RestartApplication, so the popup
		 // can only end in a restart.
		 Account.Instance2.CurrentStoryIndex = -1; Account.Instance2.ActiveAnthologyIndex = -1; ResetLobbyState3(); PlayerPrefs.DeleteKey("lastFilter"); PlayerPrefs.DeleteKey("lastFilterTapped"); PlayerPrefs.Save(); CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("needtorestartgeneric"), LocalizationManager2.Instance.GetLocalizedText("ok"), RestartApplication, RestartApplication, UiScreenId.popupSignInSuccess, 0.2f, 28); 


	}
	private bool IsLanguageSupported(AssetStoryHeader storyHeader, int chapterIndex, int inkRevision, LanguageCode language) {
		 // Scans revisions from the last one down and checks only the first that matches
		 // inkRevision. An inkRevision of 0 or less picks the last entry, for example revisions
		 // [3,5] with inkRevision 0 checks revision 5's languages. A chapter index past the packs
		 // returns false, and an exception is logged and treated as supported.
		 try { if (chapterIndex>=storyHeader.chapterAssetPacks.Count) { return false; } for (int i = storyHeader.chapterAssetPacks[chapterIndex].inkRevisions.Count-1; i>=0; i--) { if (storyHeader.chapterAssetPacks[chapterIndex].inkRevisions[i].revision==inkRevision||inkRevision<=0) { for (int j = 0; j<storyHeader.chapterAssetPacks[chapterIndex].inkRevisions[i].supportedLanguages.Count; j++) { if (language == storyHeader.chapterAssetPacks[chapterIndex].inkRevisions[i].supportedLanguages[j]) { return true; } }; break; } }; return false; } catch(Exception ex) { GameUtils.LogException3(ex); return true; } 


	}
	private void ResetStorySelection() {
		 // Passes -1 for both currency counters, the same call RefreshLobbyView makes.
		 SetCurrencyCounters(-1, -1); 


	}
	private static string ComposeKey() {
		 // Joins the texts built for tiers 2, 3 and 4, in that order.
		 string key = ""; for (int i = 2; i<5; i++) { key += BuildTierStarsText(i); }; return key; 


	}
	private void ClearSearchBarSelection() {
		 // Deselects the search input only when it currently holds focus, so focus on any other
		 // object is left as it is.
		 if (null==lobbySearchBar||null==lobbySearchBar.inputField) { return; }; EventSystem current = EventSystem.current; if (null!=current&&current.currentSelectedGameObject==lobbySearchBar.inputField.gameObject) { current.SetSelectedGameObject(null); }; 


	}
	private void CancelDownloadWait() {
		 // Ends the daily-return wait and replaces the connecting animation with the backend error
		 // popup.
		 CommonUserInterface.Instance.HideConnectingAnimation(); isDailyReturnLoading = false; ShowBackendErrorPopup5(); 


	}
	public bool GetBlockDownloadMissingLowPreview2Assets() {
		 return blockingPopupOpen; 


	}
	private void PlayFireworks() {
		 fireworksParticles.Play(); 


	}
	private void RestartApplication() {
		 // The offerwall amounts are zeroed and the announce flag cleared before the restart, so
		 // no reward popup is left pending.
		 ResetLobbyState3(); offerwallAnnouncePending = false; for (int i = 0; i<offerwallAnnounceAmounts.Length; i++) { offerwallAnnounceAmounts[i] = 0; }; AppManager.Instance.RestartApp(true, false); 


	}
	private void RefreshLobbyView() {
		 // Does nothing unless the lobby is the top screen. Otherwise it re-arms the spins and
		 // energy timers, reactivates and replays every non-null lobby particle system, and
		 // re-runs the notification, promotion, gem and daily-reward checks. The passes screen
		 // reopens when PassesItem asked for it.
		 if (ScreenStack.PeekScreen()!=UiScreenId.screenLobby) { return; }; spinsTimer.ResetWithDelay(spinsFireTime); energyTimer.ResetWithDelay(energyFireTime); for (int i = 0; i<lobbyParticles.Count; i++) { if (null!=lobbyParticles[i]) { lobbyParticles[i].gameObject.SetActive(true); lobbyParticles[i].Play(); } }; EnableCanvases(); SetCurrencyCounters(-1, -1); EventDispatcher.Instance.Dispatch("OnNeedToActivateFocusItemCloseButton", 0f); ConsumeLobbyPromotion(); if (PassesItem.reopenOnPurchasingScreenLeft) { ShowGamePassesScreen(); }; UpdateFreeDiamondsNotification(); RefreshGemPillText(); CheckDailyReturnReward(); OnPopupCardOptionsReopen(); 


	}
	private bool IsEnergyBelowThreshold() {
		 // focusedTileIndex caches the result: once it is 0 or 1, it alone decides the answer. A
		 // missing account returns false without caching. An install age under AppConfig.WeekDays
		 // stores 1 and returns true, and any other age stores 0.
		 try { if (focusedTileIndex>=0) { return 1==focusedTileIndex; }; if (null==Account.Instance2) { return false; }; bool isBelow = Account.Instance2.GetDaysSinceInstall()<AppConfig.WeekDays; if (isBelow) { focusedTileIndex = 1; } else { focusedTileIndex = 0; }; return isBelow; } catch(Exception ex) { GameUtils.LogException3(ex); return false; } 


	}
	/// <summary>
	/// Finds the current story's position i in the anthology. Owned stories after i, up to the
	/// record's GetProgress(-1) value, get ResetState(true) on their saves, and the record then
	/// gets SetProgress(i, -1). Clearable ids are cleared and focus is updated before play starts
	/// again.
	/// </summary>
	public void RestartStory() { HideStoryRestartPopup(); anthologyData.ResetState(true); if (null!=currentAnthology) { for (int i = 0; i<currentAnthology.header.availableStories.Count; i++) { if (currentAnthology.header.availableStories[i]==Account.Instance2.CurrentStoryIndex) { for (int j = Account.Instance2.GetOrCreateRecord(currentAnthology.header.index).GetProgress(-1), k = i+1; k<=j; k++) { if (k<currentAnthology.header.availableStories.Count&&Account.Instance2.OwnsAsset(currentAnthology.header.availableStories[k])) Account.Instance2.GetStorySaveSafe(currentAnthology.header.availableStories[k], -1).ResetState(true); }; Account.Instance2.GetOrCreateRecord(currentAnthology.header.index).SetProgress(i, -1); break; } } } Account.Instance2.ClearClearableIds(); UpdateAnthologyFocus(anthologyPreview2); OnPlayClickStart(); } 


	private void StopFireworks() {
		 fireworksParticles.Stop(); 


	}
	private void UnregisterLoungeListeners() {
		 // Detaches seven lounge and lobby handlers, each keyed by its event name or constant,
		 // from the dispatcher.
		 EventDispatcher.Instance.UnsubscribeC(onLobbyLoungeOpenRequested, OnLoungeOpenRequested); EventDispatcher.Instance.UnsubscribeC(onLobbyLoungeAssetBundleFolderInitializeSuccess, StartLoadingLobbyAssets); EventDispatcher.Instance.UnsubscribeC(onLobbyLoungeAssetsDownloadSuccess, StopLobbyAndFadeIn); EventDispatcher.Instance.UnsubscribeC(onLobbyLoungeAssetsDownloadFailed, HandleLoungeDownloadFailed); EventDispatcher.Instance.UnsubscribeC("OnLoungePremiumChoicesHistorySuccess", TryFinishPendingLoad); EventDispatcher.Instance.UnsubscribeC("OnLoungePremiumChoicesHistoryException", OnLoungeLoadFailed); EventDispatcher.Instance.UnsubscribeC(SceneLoungeManager.onLoungeScreenLeft, OnLobbyShown); 


	}
	public void ShowHideSocialFeatures() {
		 // Three button states: when IsFdsmSet is true only the hidden button is shown. Otherwise
		 // the available button is shown if the account has parts, and the offline button if it
		 // has none.
		 if (!GameBalance.Instance.IsFdsmSet()) { profileButtonHidden.gameObject.SetActive(false); if (!Account.Instance2.HasNoParts()) { profileButtonAvailable.gameObject.SetActive(true); profileButtonOffline.gameObject.SetActive(false); return; }; profileButtonAvailable.gameObject.SetActive(false); profileButtonOffline.gameObject.SetActive(true); return; }; profileButtonAvailable.gameObject.SetActive(false); profileButtonOffline.gameObject.SetActive(false); profileButtonHidden.gameObject.SetActive(true); 


	}
	private List<LobbyEntry> GetStarterGroups() {
		 // A non-null cachedEntries is returned at once. A missing lobby asset returns null
		 // uncached, so a later call tries again. Concepts that are ready and visible are kept
		 // when there is no active player state or the concept is disabled. They are then put in a
		 // stable insertion sort that moves an item left while IsGreaterPriority(earlier, item)
		 // holds. Each group keeps unique playable story indices in descending area order: areas
		 // 5, 9, 7 become 9, 7, 5, with ties kept in first-seen order. The list is cut to three,
		 // and groups left empty are dropped.
		 try { if (null!=cachedEntries) { return cachedEntries; }; if (null==AssetsManager.Instance2||null==AssetsManager.Instance2.lobbyDataAsset) { return null; }; List<Options2> concepts = FilterLocalizedItems(AssetsManager.Instance2.lobbyDataAsset.LoadExploreHub().GetExploreConcepts()); AvatarPartData playerState = BuildPlayerLobbyState(); List<Options2> starters = new List<Options2>(); for (int i = 0; i<concepts.Count; i++) { Options2 concept = concepts[i]; if (null!=concept&&concept.IsReady&&concept.IsVisible) { if (null==playerState||!playerState.IsActive||!concept.IsEnabled) { starters.Add(concept); } } }; for (int i = 1; i<starters.Count; i++) { Options2 current = starters[i]; int j = i-1; for (; j>=0&&IsGreaterPriority(starters[j], current); j--) { starters[j+1] = starters[j]; }; starters[j+1] = current; }; List<LobbyEntry> groups = new List<LobbyEntry>(); for (int i = 0; i<starters.Count; i++) { Options2 starter = starters[i]; List<int> indices = new List<int>(); List<float> areas = new List<float>(); for (int j = 0; j<starter.Values.Count; j++) { int index = starter.Values[j]; if (!indices.Contains(index)&&IsStoryPlayable(index)) { float area = GetAnthologyArea(index); int position = indices.Count; for (; position>0&&areas[position-1]<area; position--) { }; indices.Insert(position, index); areas.Insert(position, area); } }; if (indices.Count>=1) { if (indices.Count>3) { indices.RemoveRange(3, indices.Count-3); }; LobbyEntry group = new LobbyEntry(); group.Label = starter.Title; group.Tags = indices; groups.Add(group); } }; cachedEntries = groups; GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2.GetStarterGroups() - " + groups.Count.ToString() + " group(s) from " + starters.Count.ToString() + " starter concept(s)"); return cachedEntries; } catch(Exception ex) { GameUtils.LogException3(ex); return null; } 


	}
	private void SelectLiteGameMode() {
		 // The lite build variant is stored and the selection logged to analytics before the
		 // restart popup, so the choice is kept through the restart.
		 Account.Instance2.SetSyncState(BuildVariant.lite); FirebaseAnalyticsManager.Instance.LogEvent(true, TelemetryEventCode.gmSelect.ToString(), ClientEventCode.gmLite.ToString(), AnalyticsEventId.gmLocSett.ToString(), false, false); ShowRestartRequiredPopup(); 


	}
	private void ShowOfferwallRewardPopup(int amount) {
		 // The body is localized text, a blank line, then the pass title for amount, centered with
		 // a TextMeshPro align tag.
		 string message = LocalizationManager2.Instance.GetLocalizedTextById(1355) + "\n\n<align=\"center\">" + BuildPassTitleText(amount); CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("rewardtitle"), message, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupOfferwallPassDone, 0f, 28); 


	}
	private void FadeInTransition() {
		 // UX is frozen first so no input lands during the fade, and CloseFocusAndHideThumbnail
		 // runs when the fade-in completes.
		 CommonUserInterface.Instance.FreezeUX(); CommonUserInterface.Instance.GetFader().FadeIn(CloseFocusAndHideThumbnail); 


	}
	private bool IsProfilePackMissing(int index) {
		 // Counts a pack as missing when there is no profile data asset or no loaded non-null pack
		 // has this index.
		 if (null==AssetsManager.Instance2.profileDataAsset) { return true; }; for (int i = 0; i<AssetsManager.Instance2.profilePackAssets.Count; i++) { if (null!=AssetsManager.Instance2.profilePackAssets[i]&&AssetsManager.Instance2.profilePackAssets[i].index==index) { return false; } }; return true; 


	}
	private void ShowGamePassesScreen() {
		 CommonUserInterface.Instance.ShowGamePasses(); 


	}
	private bool IsPageIndicatorActive() {
		 // Tall screens (height/width at least 2.16) always return true. Otherwise the first
		 // indicator with an active first child decides: interior or middle positions return true,
		 // and the ends return false. With 5 indicators an active 0 or 4 gives false and 1 to 3
		 // gives true; with 2 indicators the middle index is 0, so only index 1 gives false. No
		 // active indicator, or an exception, gives true.
		 try { if (null==pageIndicatorsParent||pageIndicatorsParent.childCount==0) { return false; }; if (DisplayTuning.AspectRatioHeightOverWidthI()>=2.16) { return true; }; int lastIndex = pageIndicatorsParent.childCount-1; int middleIndex = lastIndex/2; foreach (Transform indicator in pageIndicatorsParent) { if (indicator.GetChild(0).gameObject.activeSelf) { int siblingIndex = indicator.GetSiblingIndex(); if (siblingIndex==middleIndex) { return true; }; if (siblingIndex>0&&siblingIndex<lastIndex) { return true; }; return false; } }; return true; } catch(Exception) { return true; } 


	}
	private void StartSecondaryCoroutine() {
		 base.StartCoroutine(RunLobbyRoutine3()); 


	}
	private void MarkRefreshPending() {
		 // Only sets isOfferwallOpen; nothing else is changed.
		 isOfferwallOpen = true; 


	}
	public void OnNeedToShowNoMoreEnergyPopup() {
		 // The purchasing filter is set to energy before the two-button popup opens. The popup
		 // then shows the energy state from the last start-chapter backend result.
		 CommonUserInterface.Instance.GetPurchasingViewManager().SetResourcesFilter(CurrencyType2.energy); CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("holdontitle"), LocalizationManager2.Instance.GetLocalizedText("nomoreenergy"), LocalizationManager2.Instance.GetLocalizedText("yes"), OnPopupNotEnoughEnergyOrHardCurrencyGetMore, OnPopupNotEnoughEnergyOrHardCurrencyDecline, UiScreenId.popupNotEnoughEnergy, 0f, 28).ShowEnergy(startPlayChapterBackendOperationResult); 


	}
	private void InitStoryChapterInformation2(AssetAnthologyPreview2 preview) {
		 // Picks the story: with no record it takes the first story and chapter 0. A record value
		 // below the story count selects that story, and anything larger is clamped to the last,
		 // so 3 stories with value 5 give index 2. The restart button applies when the last listed
		 // story is also the anthology's final one, or the story sits before the record value. A
		 // story just started at focus 0 skips the language check. The button is reset to enabled,
		 // alpha 1 and padding 15/27, then adjusted. A finished chapter either opens the filter or
		 // disables the button at alpha 0.3. The one-tea cost badge (padding 12/30) shows unless a
		 // stored key or a free-tea or free-story event applies. AdvanceViewIndex runs only when the
		 // filter stays closed.
		 currentAnthology = AssetLookup.FindAnthology(preview.index); collectionData = Account.Instance2.FindAnthologyEntry(preview.index); if (null==collectionData) { Account.Instance2.CurrentStoryIndex = currentAnthology.header.availableStories[0]; currentChapterIndex = 0; } else if (collectionData.GetProgress(-1)<currentAnthology.header.availableStories.Count) { Account.Instance2.CurrentStoryIndex = currentAnthology.header.availableStories[collectionData.GetProgress(-1)]; currentChapterIndex = collectionData.GetProgress(-1); } else { Account.Instance2.CurrentStoryIndex = currentAnthology.header.availableStories[currentAnthology.header.availableStories.Count-1]; currentChapterIndex = currentAnthology.header.availableStories.Count-1; }; collectionData = Account.Instance2.GetOrCreateRecord(preview.index); anthologyData = Account.Instance2.GetStorySaveSafe(Account.Instance2.CurrentStoryIndex, -1); currentStory = AssetLookup.FindStoryHeaderByIndex(Account.Instance2.CurrentStoryIndex); currentFocusIndex = anthologyData.Header.GetCurrentProgressIndex(); anthologyIsComplete = false; bool isCurrentChapterCompletedAndNeedShowRestartButton = false; bool isStoryJustStarted = false; if (null!=currentAnthology) { for (int i = 0; i<currentAnthology.header.availableStories.Count; i++) { if (currentAnthology.header.availableStories[i]==Account.Instance2.CurrentStoryIndex) { if (i==currentAnthology.header.availableStories.Count-1) { if (i==currentAnthology.header.maxStories-1) isCurrentChapterCompletedAndNeedShowRestartButton = true; else isCurrentChapterCompletedAndNeedShowRestartButton = false; } else if (i<Account.Instance2.GetOrCreateRecord(currentAnthology.header.index).GetProgress(-1)) { isCurrentChapterCompletedAndNeedShowRestartButton = true; } else { isCurrentChapterCompletedAndNeedShowRestartButton = false; }; if (i==0&&currentFocusIndex==0) { isStoryJustStarted = true; }; break; } } } else { GameUtils.LogDebugIfOn("InitStoryChapterInformation() - currentAnthology is null."); }; if (!anthologyData.Header.IsProgressDiverged() && currentFocusIndex<currentStory.chapterAssetPacks.Count) { anthologyData.Header.IncrementValue = currentStory.GetLatestInkRevision(currentFocusIndex); }; PopupSettingsManager.inkRevision = anthologyData.Header.IncrementValue; bool isStoryAvailableForSelectedLanguage = IsLanguageSupported(currentStory, currentFocusIndex, anthologyData.Header.IncrementValue, LanguageManager.Instance.GetSelectedLanguage()); if (isStoryJustStarted) { PopupStoryRestartManager.currentChapterAvailableForSelectedLanguage = true; } else { PopupStoryRestartManager.currentChapterAvailableForSelectedLanguage = isStoryAvailableForSelectedLanguage; }; teaTextCost.gameObject.SetActive(false); teaCostSpacing.SetActive(false); teaImageCost.SetActive(false); playButton.interactable = true; playButton.gameObject.GetComponent<CanvasGroup>().alpha = 1.0f; playButton.gameObject.GetComponent<HorizontalLayoutGroup>().padding.left = 15; playButton.gameObject.GetComponent<HorizontalLayoutGroup>().padding.right = 27; isFilterOpen = false; PurchasingViewManager.activeAnthology = currentAnthology.header.index; PurchasingViewManager.activeStory = currentStory.index; if (currentStory.IsChapterOverTotalStrict(currentFocusIndex)) { if (!isCurrentChapterCompletedAndNeedShowRestartButton) { isFilterOpen = true; playButton.gameObject.GetComponent<AnimationButtonFlash>().StopFlashAnimation(); } else { anthologyIsComplete = true; isFilterOpen = false; playButton.interactable = false; playButton.gameObject.GetComponent<CanvasGroup>().alpha = 0.3f; playButton.gameObject.GetComponent<AnimationButtonFlash>().StopFlashAnimation(); }; if (currentAnthology.header.maxStories == 1) { textDescription.text = LocalizationManager2.Instance.GetLocalizedText("volcompletedesc"); textDescription.SetText(LocalizationManager2.Instance.GetLocalizedText("volcompletedesc"), true); } else { textDescription.text = LocalizationManager2.Instance.GetLocalizedText("seasoncompletedesc"); textDescription.SetText(LocalizationManager2.Instance.GetLocalizedText("seasoncompletedesc"), true); }; textEpisode.text = LocalizationManager2.Instance.GetLocalizedText("seasoncomplete"); textEpisode.SetText(LocalizationManager2.Instance.GetLocalizedText("seasoncomplete"), true); } else { if (currentStory.IsChapterLockedTrue(currentFocusIndex)||!isStoryAvailableForSelectedLanguage) { isFilterOpen = true; playButton.gameObject.GetComponent<AnimationButtonFlash>().StopFlashAnimation(); } else { playButton.gameObject.GetComponent<AnimationButtonFlash>().RestartFlashAnimation(); }; if (!Account.Instance2.IsSpecialKeyStored(Account.ComposeId2(anthologyData.Header.Index, Account.Instance2.GetSaveSlotForStory(anthologyData.Header.Index)), currentFocusIndex)&&!LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeTea, -1, -1)&&!LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeStory, currentStory.index, -1)) { teaTextCost.gameObject.SetActive(true); teaImageCost.SetActive(true); teaTextCost.text = "1"; teaTextCost.SetText("1", true); teaCostSpacing.SetActive(true); playButton.gameObject.GetComponent<HorizontalLayoutGroup>().padding.left = 12; playButton.gameObject.GetComponent<HorizontalLayoutGroup>().padding.right = 30; }; }; if (!isFilterOpen&&null!=collectionData) { collectionData.AdvanceViewIndex(); }; 


	}
}
