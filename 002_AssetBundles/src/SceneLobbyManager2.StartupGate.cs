/*
 * Runs the lobby's startup gate and a set of smaller lobby helpers that share state on this
 * manager. ShowLobbyStartupPopups picks one path: the maintenance popup, a return to onboarding,
 * or bundle clearing. After clearing it shows a suspension, outdated-revision or update popup, or
 * starts the asset download. The other methods decide whether the starter tab is shown, build the
 * offerwall pass confirmation, refresh the new-skins badges and count CDN download retries.
 * Several methods return enumerator objects bound to this manager through owner. Fields such as
 * assetBundlesCleared, blockingPopupOpen, connectingAnimationActive, cdnRetryCount and
 * liveProfileThemeIds are shared across calls and are reset at set points.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System.Collections;
using System;
using TMPro;

/// <summary>
/// Scene Lobby Manager
/// </summary>
public partial class SceneLobbyManager2 : MonoBehaviour {

	/*< snippet136 >*/
	private void ShowLobbyStartupPopups() {
		// The branches are exclusive and IsMuted is tested first, so on this path no cleanup,
		// clearing or download happens; the connecting animation is hidden before the maintenance
		// popup appears.
		if (Account.Instance2.IsMuted) {
			CommonUserInterface.Instance.HideConnectingAnimation();
			ShowMaintenancePopup();
		} else if (!Account.Instance2.HasPendingRewards()) {
			AssetsManager.Instance2.CleanupDownloadQueue();
			CommonUserInterface.Instance.HideConnectingAnimation();

			// startAtStep is reached through the type, so it is shared static state, and it is set
			// to 0 before the fade starts.
			SceneOnboardingManager.startAtStep = 0;

			CommonUserInterface.Instance.GetFader().FadeIn(ReturnToOnboarding);
		} else {
			// profileDataAsset may be null here; invalid profile themes are removed only when it
			// exists.
			if (AssetsManager.Instance2.profileDataAsset != null) {
				AssetsManager.Instance2.profileDataAsset.RemoveInvalidProfileThemes();
			}

			// Two levels of clearing: a manager reset or an earlier assetBundlesCleared flag
			// selects the full path, which destroys every listed kind and also empties the text,
			// sketch, step, card and row caches; otherwise a shorter list is destroyed.
			bool cardsHaveBeenReset = AssetsManager.Instance2.AssetBundleManagerHasBeenReset();
			if (cardsHaveBeenReset || assetBundlesCleared) {
				// These static caches and JsonRowStore's rows are cleared only on the full path;
				// the partial path below leaves them as they are.
				TextTableLoader.ClearSections3();
				SketchRegistry.ClearCache();
				StepLoader.ClearSketchSteps();
				CardImporter.ClearSketchDialogCards();
				JsonRowStore.Instance.DetachRows();
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAnthologyAvatar);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAnthologyLounge);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAnthologyReward);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAvatarExtensionPack);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAvatarPack);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleKeepAlivePack);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleStory);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleStoryAssetPack);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleStorySplash);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleCutsceneView);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleSketchView);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfilePack);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleLiveProfileTheme);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfileData6);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundlePublicProfileThemePreview);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleCustomFader);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleCustomEffects);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleNpcAnimationPack);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleItemAnimationPack);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleFrameContainer);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundlePublicProfileTheme);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleLobbyData2);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfileData);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfileData2);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfileData3);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfileData4);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfileData5);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfileDataLocalized);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAnthologyPreview2);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleLiveEventContent);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleCollectableCard);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleLiveOfferContent);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleSketchThumbnail);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleSketchActors);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleIconsPack);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundlePurchasingView);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleHeadersPack);
				// StoriesSearchBalance is reset only on the full path, between the two headers
				// packs.
				StoriesSearchBalance.Reset();
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleHeadersPack2);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleLobbyData);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleSketchesData);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleTextPack);
			} else {
				// The partial path always keeps ProfileData, PurchasingView, HeadersPack,
				// HeadersPack2, LobbyData, SketchesData and TextPack loaded, because none of those
				// kinds appear in this list.
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAnthologyAvatar);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAnthologyLounge);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAnthologyReward);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAvatarExtensionPack);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAvatarPack);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleKeepAlivePack);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleStory);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleStoryAssetPack);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleStorySplash);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleCutsceneView);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleSketchView);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfilePack);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleLiveProfileTheme);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfileData6);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundlePublicProfileThemePreview);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleCustomFader);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleCustomEffects);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleNpcAnimationPack);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleItemAnimationPack);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleFrameContainer);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundlePublicProfileTheme);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleLobbyData2);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleCollectableCard);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleLiveOfferContent);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleSketchThumbnail);
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleSketchActors);

				// When IsFeatureOn returns true, these eight kinds also stay loaded. So on the
				// partial path ProfileData2–5, the localized profile data, AnthologyPreview2,
				// LiveEventContent and IconsPack are destroyed only when the feature is off.
				if (!PlatformChecks.IsFeatureOn()) {
					AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfileData2);
					AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfileData3);
					AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfileData4);
					AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfileData5);
					AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfileDataLocalized);
					AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAnthologyPreview2);
					AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleLiveEventContent);
					AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleIconsPack);
				}
			}

			// Cleared after either path, so the next call takes the full path again only if the
			// flag is set anew or the manager reports another reset.
			assetBundlesCleared = false;

			// When a story entry was in progress and the start-chapter result is negative, the
			// active anthology index becomes -1 and the download mode becomes stayInLobby before
			// the popup or download choice below.
			if (isLoadingIntoStory && startPlayChapterBackendOperationResult < 0) {
				Account.Instance2.ActiveAnthologyIndex = -1;
				downloadMode = StoryEntryMode.stayInLobby;
			}

			// Only the first matching case runs: suspension, then unsupported revision, then
			// available update, then a plain download. Every suspension popup calls
			// QuitApplication2 from both buttons, so this path never goes on into the lobby.
			if (Account.Instance2.IsTradeEnabled) {
				CommonUserInterface.Instance.HideConnectingAnimation();

				// The suspension text is chosen in order: any pending requests gives
				// accountsuspended4, otherwise a MaxFriendCount of exactly 1 gives
				// accountsuspended5, and anything else gives accountsuspended3.
				if (Account.Instance2.PendingRequestCount > 0) {
					string message = LocalizationManager2.Instance.GetLocalizedText("accountsuspended4");
					// In all three texts, XXX is replaced with the masked DeviceId; only this
					// variant also fills YYY with the elapsed hours.
					message = message.Replace("XXX", Account.Instance2.MaskIdentifier(Account.Instance2.DeviceId));
					message = message.Replace("YYY", Account.Instance2.GetElapsedHours().ToString() ?? "");
					CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), message, LocalizationManager2.Instance.GetLocalizedText("copyuidbtn"), QuitApplication2, QuitApplication2, UiScreenId.popupAccountSuspended);
				} else if (Account.Instance2.MaxFriendCount == 1) {
					string message = LocalizationManager2.Instance.GetLocalizedText("accountsuspended5");
					message = message.Replace("XXX", Account.Instance2.MaskIdentifier(Account.Instance2.DeviceId));
					CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), message, LocalizationManager2.Instance.GetLocalizedText("copyuidbtn"), QuitApplication2, QuitApplication2, UiScreenId.popupAccountSuspended);
				} else {
					string message = LocalizationManager2.Instance.GetLocalizedText("accountsuspended3");
					message = message.Replace("XXX", Account.Instance2.MaskIdentifier(Account.Instance2.DeviceId));
					CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), message, LocalizationManager2.Instance.GetLocalizedText("copyuidbtn"), QuitApplication2, QuitApplication2, UiScreenId.popupAccountSuspended);
				}
			} else if (Account.Instance2.LastPlayedSlot >= 0 && AppManager.Instance.UnsupportedRevision(Account.Instance2.LastPlayedSlot)) {
				CommonUserInterface.Instance.HideConnectingAnimation();
				CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("outdatedrev"), LocalizationManager2.Instance.GetLocalizedText("ok"), QuitApplication5, QuitApplication5, UiScreenId.popupOutdatedRevision);
			} else if (Account.Instance2.PendingSlot >= 0 && Account.Instance2.LastStoryIndex >= 0 && AppManager.Instance.UpdateAvailable(Account.Instance2.PendingSlot)) {
				CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("updateavailable" + Account.Instance2.LastStoryIndex.ToString()), LocalizationManager2.Instance.GetLocalizedText("ok"), LocalizationManager2.Instance.GetLocalizedText("later"), QuitApplication, BeginAssetDownload, UiScreenId.popupStoreUpdateAvailable);
			} else {
				// No blocking condition matched, so the download starts directly.
				BeginAssetDownload();
			}
		}
	}
	/*< -- >*/

	/*< snippet137 >*/
	private bool IsLobbyPopupClear() {
		// The lobby counts as clear only when it is on top of ScreenStack and the semaphore gives
		// a green light for the popups scope.
		if (ScreenStack.PeekScreen() != UiScreenId.screenLobby) {
			return false;
		}
		return SemaphoreManager.GreenLight(UiResetScope.popups);
	}
	/*< -- >*/

	/*< snippet138 >*/
	private bool IsStarterTabAvailable() {
		// The tab is offered only when all of these hold: energy is below the threshold, lobby
		// data is not available, and the lobby data asset's explore-tab text is loaded and ready
		// for the selected language. At least one starter group must also have a non-empty name.
		// Any exception is logged and gives false.
		try {
			if (!IsEnergyBelowThreshold()) {
				return false;
			}

			// The test is inverted: available lobby data hides the starter tab.
			if (IsLobbyDataAvailable()) {
				return false;
			}

			// The null checks come before any lobbyDataAsset call, so a missing manager or asset
			// returns false instead of throwing.
			if (AssetsManager.Instance2 == null || AssetsManager.Instance2.lobbyDataAsset == null) {
				return false;
			}
			if (!AssetsManager.Instance2.lobbyDataAsset.AreExploreTabTextAssetsLoaded()) {
				return false;
			}
			if (!AssetsManager.Instance2.lobbyDataAsset.AreExploreTabTextAssetsReady(LanguageManager.Instance.GetSelectedLanguage())) {
				return false;
			}

			// A null or empty group list hides the tab before the text pack is read.
			System.Collections.Generic.List<LobbyEntry> allowedConcepts = GetStarterGroups();
			if (allowedConcepts == null || allowedConcepts.Count == 0) {
				return false;
			}

			ExploreConceptCatalog textPack = AssetsManager.Instance2.lobbyDataAsset.GetExploreTabTextPack();
			LanguageCode language = LanguageManager.Instance.GetSelectedLanguage();
			// The first non-empty name is enough. For example, three groups whose names read null,
			// "" and "Mystery" return true on the third; if every name is null or empty, the loop
			// falls through to the debug log and false.
			for (int i = 0; i < allowedConcepts.Count; i++) {
				string conceptName = textPack.ReadExplorePartZero(allowedConcepts[i].Label, language);
				if (conceptName != null && conceptName.Length > 0) {
					return true;
				}
			}

			GameUtils.LogDebugIfEnabled("SceneLobbyManager2.ComputeStarterTabAvailable() - no starter concept has a name in the text pack explore tab (older text pack bundle?), tab hidden");
			return false;
		} catch (System.Exception e) {
			GameUtils.LogException3(e);
		}
		return false;
	}
	/*< -- >*/

	/*< snippet139 >*/
	private System.Collections.Generic.List<StoryFilter> GetStarterConcepts(int chapterIndex) {
		// Always returns a list, which is empty when no record matches chapterIndex or an
		// exception is caught. Filters are added in primary, secondary, tertiary order, only where
		// IsHighlightKind is true, and duplicates are not removed.
		var linkedCardSets = new System.Collections.Generic.List<StoryFilter>();
		try {
			AnthologyScore chapterConfiguration = RecordRegistry.FindRecordByIdFromZeroNull(chapterIndex);
			if (chapterConfiguration == null) {
				return linkedCardSets;
			}

			if (ItemRanker.IsHighlightKind(chapterConfiguration.PrimaryFilter)) {
				linkedCardSets.Add(chapterConfiguration.PrimaryFilter);
			}
			if (ItemRanker.IsHighlightKind(chapterConfiguration.SecondaryFilter)) {
				linkedCardSets.Add(chapterConfiguration.SecondaryFilter);
			}
			if (ItemRanker.IsHighlightKind(chapterConfiguration.TertiaryFilter)) {
				linkedCardSets.Add(chapterConfiguration.TertiaryFilter);
			}
		} catch (System.Exception e) {
			GameUtils.LogException3(e);
		}
		return linkedCardSets;
	}
	/*< -- >*/

	/*< snippet140 >*/
	public void OnPopupCardOptionsNextClickLobby() {
		// Starts the card options popup's scale animation, then continues into
		// ShowCardOptionsOrDownload, the same continuation used by OnCardsVolSaleClickContinue.
		LobbyUserInterface.Instance.GetPopupCardOptions().FlipVerticalAnimatedPopupManagerAnimationsScale();
		ShowCardOptionsOrDownload();
	}
	/*< -- >*/

	/*< snippet141 >*/
	private void ShowOfferwallPassConfirm(int tierForConfirm, float startDelay = 0f) {
		// Without GameBalance the points stay 0 and the popup is still shown, reading 0 points.
		int offerwallPoints = 0;
		if (GameBalance.Instance != null) {
			offerwallPoints = GameBalance.Instance.GetOwpgpValue(tierForConfirm);
		}
		// Built from text 1359 with {points} replaced, a blank line, then the pass title after a
		// TextMeshPro center-align tag that is never closed, so the alignment covers the rest of
		// the message. With 500 points the first part reads its text with "500" in place.
		string message = LocalizationManager2.Instance.GetLocalizedTextById(1359).Replace("{points}", offerwallPoints.ToString() ?? "") + "\n\n" + "<align=\"center\">" + BuildPassTitleText(tierForConfirm);
		GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2: offerwall pass confirm popup for tier " + tierForConfirm.ToString() + " (" + offerwallPoints.ToString() + " points)");
		// Confirm routes to OnOfferwallPassConfirmed and Cancel to OnOfferwallPassCancelled;
		// startDelay is passed through to the popup call.
		CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("confirmtitle"), message, LocalizationManager2.Instance.GetLocalizedTextById(1354), LocalizationManager2.Instance.GetLocalizedText("cancel"), OnOfferwallPassConfirmed, OnOfferwallPassCancelled, UiScreenId.popupOfferwallPassConfirm, startDelay);
	}
	/*< -- >*/

	/*< snippet142 >*/
	private void RefreshSkinShopNewSkinsBadge() {
		try {
			// Without the main disc nothing is updated, the footer badge included.
			if (skinShopNewSkinsDisc == null) {
				return;
			}

			int newSkinsCount = 0;
			// The count is read only while the shop button exists and is active; otherwise it
			// stays 0 and both discs are hidden.
			if (skinShopButton != null && skinShopButton.activeSelf) {
				newSkinsCount = NewSkinCounter.GetSkinShopItemNewCount();
			}

			skinShopNewSkinsDisc.SetActive(newSkinsCount > 0);

			if (skinShopNewSkinsText != null) {
				// Capped at 99, so 130 new skins show "99". The text is still set when the count
				// is 0, while its disc is hidden.
				skinShopNewSkinsText.SetText(Mathf.Min(newSkinsCount, 99).ToString() ?? "");
			}

			if (footerSkinShopNewSkinsDisc != null) {
				footerSkinShopNewSkinsDisc.SetActive(newSkinsCount > 0);
			}
			if (footerSkinShopNewSkinsText != null) {
				footerSkinShopNewSkinsText.SetText(Mathf.Min(newSkinsCount, 99).ToString() ?? "");
			}
		} catch (System.Exception e) {
			GameUtils.LogException3(e);
		}
	}
	/*< -- >*/

	/*< snippet160 >*/
	private void StartLoadingLobbyAssets() {
		// LoungeRoutine runs as a Unity coroutine on this MonoBehaviour, so it stops if this
		// object is deactivated or destroyed.
		StartCoroutine(LoungeRoutine());
	}
	/*< -- >*/

	/*< snippet162 >*/
	private void OnLiveProfileThemeCdnSuccess() {
		// Logs the downloaded ids and the resident theme count before the list is replaced below.
		GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2.OnLiveProfileThemeBackgroundCdnSuccess(): live profile themes " + JoinIntList(liveProfileThemeIds) + " resident=" + AssetsManager.Instance2.liveProfileThemesAssets.Count.ToString());

		// A new list is assigned instead of clearing the old one, so any other holder of the
		// previous list keeps its contents. Both download flags are then cleared.
		liveProfileThemeIds = new List<int>();
		isLiveProfileThemeDownloading = false;
		isLiveProfileThemeBackgroundPending = false;
	}
	/*< -- >*/

	/*< snippet163 >*/
	private void CancelConnecting(bool hideConnectingAnimation) {
		// Returns early unless the animation is active, so repeated calls do nothing, even when
		// hideConnectingAnimation is true.
		if (!connectingAnimationActive) {
			return;
		}

		connectingAnimationActive = false;

		// The stored coroutine is stopped and nulled so no stale handle remains. The shared
		// connecting animation is hidden only when the caller asks for it.
		if (connectingAnimationCoroutine != null) {
			StopCoroutine(connectingAnimationCoroutine);
			connectingAnimationCoroutine = null;
		}
		if (hideConnectingAnimation) {
			CommonUserInterface.Instance.HideConnectingAnimation();
		}
	}
	/*< -- >*/

	/*< snippet164 >*/
	private System.Collections.IEnumerator WaitForLobbyAssets() {
		// Returns a SearchBarWaitRoutine that starts in state 0 and is bound to this manager
		// through owner. Nothing runs until a caller iterates it, for example with StartCoroutine.
		return SearchBarWaitRoutine();
	}
	/*< -- >*/

	/*< snippet168 >*/
	private void ReturnToLobbyView() {
		// Returning to the lobby view here consists only of disabling the canvases.
		DisableCanvases();
	}
	/*< -- >*/

	/*< snippet172 >*/
	private System.Collections.IEnumerator RefreshCardOptionsRoutine() {
		// Same pattern: a DailyReturnRewardsCoroutine in state 0 bound to this manager, which does
		// nothing until iterated.
		return CheckBusyLobbyRewards();
	}
	/*< -- >*/

	/*< snippet179 >*/
	public void OnCardsVolSaleClickContinue() {
		// Looks up the cards-volume-sale live offer. If found, the carousel loads with no filter,
		// -1 and the offer's parsed SKU before moving on. If not, the connecting animation is
		// hidden and blockingPopupOpen is cleared.
		cardVolumeSelector = EntryRegistry2.FindEntryOverThreshold(LiveOfferKind.liveOfferCardsVolSale);
		if (cardVolumeSelector != null) {
			CardCarousel.Instance.LoadCards(CardsFilter.cardsFilterNone, -1, cardVolumeSelector.ParseIapSkuCode2());
			ShowCardOptionsOrDownload();
		} else {
			CommonUserInterface.Instance.HideConnectingAnimation();
			blockingPopupOpen = false;
		}
	}
	/*< -- >*/

	/*< snippet188 >*/
	private void RequestRestartClick() {
		// The flag is set before the call, so it is already true while OnRestartClick runs.
		isRestartRequested = true;
		OnRestartClick();
	}
	/*< -- >*/

	/*< snippet190 >*/
	private void OnCdnLobbyLoadComplete() {
		// Logs the lobby CDN completion event, hides the connecting animation, then fades in with
		// StartStorySplash as the completion callback.
		FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.cdnActiv.ToString(), ClientEventCode.dldCompl.ToString(), AnalyticsEventId.cdnLbyLoadPt2.ToString(), false, false);
		CommonUserInterface.Instance.HideConnectingAnimation();
		CommonUserInterface.Instance.GetFader().FadeIn(StartStorySplash);
	}
	/*< -- >*/

	/*< snippet191 >*/
	private bool IsLowPowerLobbyMode() {
		// Precedence: a set Fhva value always returns false. Otherwise a set Flva value or the
		// platform disabled flag returns true. Only when none of these apply does the device tier
		// decide, true for lowEnd.
		if (GameBalance.Instance.IsFhvaSet()) {
			return false;
		}

		if (GameBalance.Instance.IsFlvaSet() || PlatformChecks.IsDisabledFlag()) {
			return true;
		}

		return PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd;
	}
	/*< -- >*/

	/*< snippet192 >*/
	private void EnableWheelCanvases() {
		// Enables every canvas in the WheelItem's lobbyCanvases list, looking the component up
		// again on each pass.
		for (int i = 0; i < wheelItem.GetComponent<WheelItem>().lobbyCanvases.Count; i++) {
			wheelItem.GetComponent<WheelItem>().lobbyCanvases[i].enabled = true;
		}
	}
	/*< -- >*/

	/*< snippet193 >*/
	public void OnPopupNotEnoughEnergyOrHardCurrencyGetMore2() {
		// Canvases are disabled before the purchasing view is shown.
		DisableCanvases();
		CommonUserInterface.Instance.GetPurchasingViewManager().Show(true);
	}
	/*< -- >*/

	/*< snippet194 >*/
	private void HandleCdnRetry() {
		// The counter is incremented before the comparison, so with a PageSize of 3 the first two
		// failures retry directly and the third shows the error popup. The count is then reset to
		// 0, so the popup's Retry starts a fresh run. Both paths end in OnAvatarClickProceed.
		cdnRetryCount++;
		if (cdnRetryCount >= AppConfig.PageSize) {
			CommonUserInterface.Instance.HideConnectingAnimation();
			FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.cdnActiv.ToString(), ClientEventCode.dldFail.ToString(), AnalyticsEventId.cdnLbyToAvt.ToString(), false, false);
			cdnRetryCount = 0;
			CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("cdnerror"), LocalizationManager2.Instance.GetLocalizedText("retry"), OnAvatarClickProceed, UiScreenId.popupCdnDownloadFailed);
			blockingPopupOpen = false;
		} else {
			OnAvatarClickProceed();
		}
	}
	/*< -- >*/

	/*< snippet208 >*/
	private System.Collections.IEnumerator LoadSceneAssetsRoutine() {
		// Returns a UrlPingWaitRoutine in state 0 bound to this manager; it has no effect until
		// iterated.
		return new UrlPingWaitRoutine(0) { owner = this };
	}
	/*< -- >*/

	/*< snippet218 >*/
	private void OnStorySplashLoadComplete() {
		// Logs the splash download completion and hides the connecting animation. Music is killed
		// over the fader's fade-in duration, and the fade to StartRefreshRoutine happens only when
		// splash manager 0 exists; otherwise there is only a debug log and no transition.
		// ResetLoadCounters runs in both cases.
		FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.cdnActiv.ToString(), ClientEventCode.dldCompl.ToString(), AnalyticsEventId.cdnLbyToSpl.ToString(), false, false);
		CommonUserInterface.Instance.HideConnectingAnimation();
		if (AssetsManager.Instance2.GetStorySplashManager(0) != null) {
			AudioManager.SharedInstance.KillMusic(string.Empty, CommonUserInterface.Instance.GetFader().GetFadeInDuration());
			CommonUserInterface.Instance.GetFader().FadeIn(StartRefreshRoutine);
		} else {
			GameUtils.LogDebugIfOn("There are no story splash managers!");
		}
		ResetLoadCounters();
	}
	/*< -- >*/
}
