/*
 * Tears down the profile window when its component is disabled, and holds the popups and handlers
 * for card breaks, the Hall of Fame gate, the theme picker, the friend options, the credo edit and
 * web card upgrades. OnDisable clears the lobby and window flags, stops theme frame animations and
 * the live theme loader, then removes the handlers for UI, backend and download events so results
 * that arrive after closing no longer reach this instance. The two card-break popups share
 * breakCardsResult and breakCardSpecialCurrenciesReward. Each reads them, refreshes through
 * RefreshAfterCardBreak (which empties the reward list) and sets breakCardsResult back to 0.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class ProfileItem2 : MonoBehaviour
{
	private void OnDisable()
	{
		// Clears the lobby's static percent flag so the lobby can update its percentage again once
		// this window is gone.
		SceneLobbyManager2.doNotUpdatePercent = false;
		profileWindowActive = false;
		ThemedFrameAnimator.ClearAll();
		// The stop event is sent before the ClearFriendsFlag handler on the same event is removed
		// further down, so that handler is still subscribed when this dispatch goes out.
		EventDispatcher.Instance.Dispatch(onLiveProfileThemesLoaderStop, 0f);
		// Each call builds a new UnityAction for a method of this instance; C# delegate equality
		// compares target and method, so it matches the delegate registered for the same event
		// name and method.
		EventDispatcher.Instance.UnsubscribeC("OnCutsceneViewLeft", new UnityAction(RestoreMainView));
		EventDispatcher.Instance.UnsubscribeC(CutsceneAssetBundleFolderInitializeSuccess, new UnityAction(StartRefreshRoutine));
		EventDispatcher.Instance.UnsubscribeC(CutsceneAssetsDownloadSuccess, new UnityAction(ExitToMainMenu));
		EventDispatcher.Instance.UnsubscribeC(CutsceneAssetsDownloadFailed, new UnityAction(HandleDownloadFailure));
		EventDispatcher.Instance.UnsubscribeC(PopupProfileNicknameInput.onPopupProfileNicknameInputEndEdit, new UnityAction(OnNicknameInput));
		EventDispatcher.Instance.UnsubscribeC("OnPopupProfileNicknameInputCancel", new UnityAction(OnStateReset));
		EventDispatcher.Instance.UnsubscribeC("OnPopupProfileLoveInputEndEdit", new UnityAction(LoadLoveMessageText));
		EventDispatcher.Instance.UnsubscribeC("OnPopupProfileLoveInputCancel", new UnityAction(OnStateReset));
		EventDispatcher.Instance.UnsubscribeC("OnPopupProfileCredoInputEndEdit", new UnityAction(OnCredoInputEndEdit));
		EventDispatcher.Instance.UnsubscribeC("OnPopupProfileCredoInputCancel", new UnityAction(OnStateReset));
		EventDispatcher.Instance.UnsubscribeC(onBackendGetPublicProfileProfileItemSuccess, new UnityAction(OnBackendGetPublicProfileProfileItemSuccess));
		EventDispatcher.Instance.UnsubscribeC(onBackendGetPublicProfileProfileItemException, new UnityAction(OnProfileRequestException));
		EventDispatcher.Instance.UnsubscribeC(onBackendGetPublicProfileHallOfFameSuccess, new UnityAction(OpenHallOfFame));
		EventDispatcher.Instance.UnsubscribeC(onBackendGetPublicProfileHallOfFameException, new UnityAction(ShowBackendErrorRetryPopup));
		EventDispatcher.Instance.UnsubscribeC("OnPopupProfileSaveCutsceneInputCancel", new UnityAction(NoOpUpdate));
		EventDispatcher.Instance.UnsubscribeC("OnPopupProfileSaveCutsceneInputEndEdit", new UnityAction(RenameSelectedCutscene));
		EventDispatcher.Instance.UnsubscribeC("OnPopupProfileUIDInputEndEdit", new UnityAction(SubmitFriendRequest));
		EventDispatcher.Instance.UnsubscribeC("OnPopupProfileUIDInputCancel", new UnityAction(OnProfileUidInputChanged));
		EventDispatcher.Instance.UnsubscribeC(onBackendAddFriendByUIDSuccess, new UnityAction(ShowFriendRequestResult));
		EventDispatcher.Instance.UnsubscribeC(onBackendAddFriendByUIDException, new UnityAction(HandleBackendError));
		EventDispatcher.Instance.UnsubscribeC(onBackendRequestCustomProfileSuccess, new UnityAction(OnOtherProfileLoaded));
		EventDispatcher.Instance.UnsubscribeC(onBackendRequestCustomProfileException, new UnityAction(ShowBackendErrorPopup));
		EventDispatcher.Instance.UnsubscribeC("OnFriendsPopupManagerAcceptClick", new UnityAction(FriendsPopupAcceptClick));
		EventDispatcher.Instance.UnsubscribeC("OnFriendsPopupManagerRejectClick", new UnityAction(FriendsPopupSocialButtonClick));
		EventDispatcher.Instance.UnsubscribeC("OnFriendsPopupSendPremClick", new UnityAction(TrySendGiftCard));
		EventDispatcher.Instance.UnsubscribeC("OnFriendsPopupSendSimpleClick", new UnityAction(ShowShareRequestConfirm));
		EventDispatcher.Instance.UnsubscribeC("OnFriendsPopupAddToFavClick", new UnityAction(CommitPendingFriendMove));
		EventDispatcher.Instance.UnsubscribeC("OnFriendsPopupRemovFromFavClick", new UnityAction(ApplyFriendSortChange));
		EventDispatcher.Instance.UnsubscribeC("OnFriendsPopupFriendMatchClick", new UnityAction(ShowFriendMatchPopup));
		EventDispatcher.Instance.UnsubscribeC("OnFriendsPopupDeleteClick", new UnityAction(PageProfileSendRequestAddFriend));
		EventDispatcher.Instance.UnsubscribeC(onBackendRequestFriendRejectSuccess, new UnityAction(OnFriendRequestRejected));
		EventDispatcher.Instance.UnsubscribeC(onBackendRequestFriendRejectException, new UnityAction(ResetAfterBackendError2));
		EventDispatcher.Instance.UnsubscribeC(onBackendRequestFriendAcceptSuccess, new UnityAction(HandleAcceptFriendSuccess));
		EventDispatcher.Instance.UnsubscribeC(onBackendRequestFriendAcceptException, new UnityAction(ResetProfileState));
		EventDispatcher.Instance.UnsubscribeC(onBackendRequestFriendDeleteSuccess, new UnityAction(HandleFriendDeleteSuccess));
		EventDispatcher.Instance.UnsubscribeC(onBackendRequestFriendDeleteException, new UnityAction(RestoreFriendToList));
		EventDispatcher.Instance.UnsubscribeC(onBackendRequestShareHardSuccess, new UnityAction(ShowFriendRequestShareResult));
		EventDispatcher.Instance.UnsubscribeC(onBackendRequestShareHardException, new UnityAction(ShowBackendErrorPopup3));
		EventDispatcher.Instance.UnsubscribeC(onFriendsCurrencyPopupCollect, new UnityAction(RequestGiftCollection));
		EventDispatcher.Instance.UnsubscribeC(onBackendRequestCollectGiftSuccess, new UnityAction(OnGiftCollected));
		EventDispatcher.Instance.UnsubscribeC(onBackendRequestCollectGiftException, new UnityAction(ResetAfterBackendError));
		EventDispatcher.Instance.UnsubscribeC(AllCollectableCardsDownloadSuccess, new UnityAction(OnAllCollectableCardsDownloaded));
		EventDispatcher.Instance.UnsubscribeC(AllCollectableCardsDownloadFailed, new UnityAction(OnCardDownloadFailed));
		EventDispatcher.Instance.UnsubscribeC(PublicProfileThemeDownloadSuccess, new UnityAction(HandleThemeDownloadSuccess));
		EventDispatcher.Instance.UnsubscribeC(ProfileThemePreviewDownloadSuccess, new UnityAction(OnProfileThemePreviewDownloadSuccess));
		EventDispatcher.Instance.UnsubscribeC(ProfileThemePreviewDownloadFailed, new UnityAction(HandleThemePreviewDownloadFailed));
		EventDispatcher.Instance.UnsubscribeC(PublicProfileThemeDownloadFailed, new UnityAction(OnPublicProfileThemeDownloadFailed));
		EventDispatcher.Instance.UnsubscribeC(OtherPlayerPublicProfileThemeDownloadSuccess, new UnityAction(OnProfileThemeDownloaded));
		EventDispatcher.Instance.UnsubscribeC(OtherPlayerPublicProfileThemeDownloadFailed, new UnityAction(OnThemeDownloadFailed));
		EventDispatcher.Instance.UnsubscribeC(onLiveProfileThemesLoaderStop, new UnityAction(ClearFriendsFlag));
		// Theme loading is cancelled and the themes page is shut down only after the theme
		// download handlers above are removed, so a download that finishes during the cancel does
		// not call back into this component.
		CancelThemeLoad();
		OnDisableProfileThemesPage();
		EventDispatcher.Instance.UnsubscribeC(onProfileMessageClosed, new UnityAction(OnProfileMessageClosed));
		EventDispatcher.Instance.UnsubscribeC("OnFriendsPopupSendMessageClick", new UnityAction(OpenProfileMessageInput2));
		EventDispatcher.Instance.UnsubscribeC("onFriendsPopupOpenMessageHistory", new UnityAction(OnFriendsPopupOpenMessageHistory));
		EventDispatcher.Instance.UnsubscribeC("OnPopupProfileMessageInputEndEdit", new UnityAction(OnMessageInputEntered));
		EventDispatcher.Instance.UnsubscribeC("OnPopupProfileMessageInputCancel", new UnityAction(ClearCardOptionsMessage));
		EventDispatcher.Instance.UnsubscribeC(onBackendRequestSendMessageException, new UnityAction(OnBackendRequestSendMessageException));
		EventDispatcher.Instance.UnsubscribeC(onBackendRequestSendMessageSuccess, new UnityAction(OnBackendRequestSendMessageSuccess));
		EventDispatcher.Instance.UnsubscribeC(onContinueToSendSimpleMessage, new UnityAction(OnContinueToSendSimpleMessage));
		EventDispatcher.Instance.UnsubscribeC(onFriendsMessageConsume, new UnityAction(onEmailSubscribeSuccess));
		EventDispatcher.Instance.UnsubscribeC(onBackendRequestConsumeMessageSuccess, new UnityAction(ClearPendingProfile));
		EventDispatcher.Instance.UnsubscribeC(onBackendRequestConsumeMessageException, new UnityAction(HandleBackendError));
		EventDispatcher.Instance.UnsubscribeC("OnPopupCardOptionsBackClick", new UnityAction(OnPopupCardOptionsBackClick));
		EventDispatcher.Instance.UnsubscribeC("OnPopupCardOptionsNextClick", new UnityAction(OnPopupCardOptionsNextClick));
		EventDispatcher.Instance.UnsubscribeC("OnPurchasingViewLeave", new UnityAction(RefreshSpCounters));
		EventDispatcher.Instance.UnsubscribeC("OnApplicationFocusBasicSyncSuccess", new UnityAction(OnApplicationFocusBasicSyncSuccess));
		EventDispatcher.Instance.UnsubscribeC("OnFullscreenCardOptionClick", new UnityAction(ViewCardCutscene));
		EventDispatcher.Instance.UnsubscribeC("OnPopupCardOptionsSendGiftClick", new UnityAction(PromptSendPremiumGift));
		EventDispatcher.Instance.UnsubscribeC(onBackendRequestSendGiftCardSuccess, new UnityAction(OnBackendRequestSendGiftCardSuccess));
		EventDispatcher.Instance.UnsubscribeC(onBackendRequestSendGiftCardException, new UnityAction(onBackendRestChallengeException));
		EventDispatcher.Instance.UnsubscribeC(onFriendsGiftPopulCollectPart1, new UnityAction(StartGiftAnimation));
		EventDispatcher.Instance.UnsubscribeC(onFriendsGiftPopulCollectPart2, new UnityAction(RefreshPageLayout));
		EventDispatcher.Instance.UnsubscribeC("OnPopupCardOptionsEditClick", new UnityAction(OpenProfileMessageInputAlt));
		EventDispatcher.Instance.UnsubscribeC("onPopupCardOptionsCloseClick", new UnityAction(ClearPendingMessage));
		EventDispatcher.Instance.UnsubscribeC("OnApplicationFocusBasicSyncStart", new UnityAction(OnApplicationFocusBasicSyncStart));
		EventDispatcher.Instance.UnsubscribeC("OnPopupCardOptionsUnlockWithSpSuccessContinue", new UnityAction(RefreshAllSections));
		EventDispatcher.Instance.UnsubscribeC(onBackendRequestBreakCardSuccess, new UnityAction(ShowCardBreakResult));
		EventDispatcher.Instance.UnsubscribeC(onBackendRequestBreakCardException, new UnityAction(ShowProfileErrorPopup));
		EventDispatcher.Instance.UnsubscribeC(onBackendUpgradeToGiftCardSuccess, new UnityAction(onBackendRequestUpgradeToGiftCardResponse));
		EventDispatcher.Instance.UnsubscribeC(onBackendUpgradeToGiftCardException, new UnityAction(ShowBackendErrorPopup2));
		EventDispatcher.Instance.UnsubscribeC(onBackendCraftCardSuccess, new UnityAction(OnCraftCardFinished));
		EventDispatcher.Instance.UnsubscribeC(onBackendCraftCardException, new UnityAction(OnCraftCardException));
		EventDispatcher.Instance.UnsubscribeC(onCraftedCardCollect, new UnityAction(OnReloadRequested));
		// The craft success and exception handlers were removed just above, so neither can hide
		// the connecting overlay now; it is hidden here, the craft flag is cleared and
		// currentPageIndex is set to -1.
		if (isCraftInProgress)
		{
			CommonUserInterface.Instance.HideConnectingAnimation();
			isCraftInProgress = false;
			currentPageIndex = -1;
		}
		// The messaging history handlers are removed last, after the craft cleanup.
		EventDispatcher.Instance.UnsubscribeC(onBackendGetFriendMessagingHistorySuccess, new UnityAction(OnChatHistoryLoaded));
		EventDispatcher.Instance.UnsubscribeC(onBackendGetFriendMessagingHistoryException, new UnityAction(HideConnectingAndCancelSelection));
	}

	/// <summary>
	/// Shows the break rewards only when breakCardsResult is above 1. The special-currency text is
	/// built from reward indices 0 to 2, and only amounts above 1 are added, each followed by its
	/// own AppConfig emoji. For rewards [3, 1, 5], index 0 and index 2 are appended and index 1 is
	/// skipped. breakCardsResult returns to 0 on every path.
	/// </summary>
	private void ShowBreakCardRewardsPopup()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		if (breakCardsResult > 1)
		{
			string text = "OnUpdateSocialEventsCounter";
			string text2;
			for (int i = 0; i < 3; i++)
			{
				// An amount of exactly 1 is left out, just as 0 is.
				if (breakCardSpecialCurrenciesReward[i] > 1)
				{
					if (i == 0)
					{
						text = text + breakCardSpecialCurrenciesReward[i].ToString() + AppConfig.Asset2EmojiIndex109;
					}
					else if (i == 1)
					{
						text = text + "akta" + breakCardSpecialCurrenciesReward[i].ToString() + AppConfig.Asset2EmojiIndex77;
					}
					else if (i == 2)
					{
						text = text + "tmop" + breakCardSpecialCurrenciesReward[i].ToString() + AppConfig.Asset2EmojiIndex69;
					}
				}
			}
			// The localized header is fetched first and the reward text is appended after it.
			text2 = LocalizationManager2.CreateLoggedInstance().GetLocalizedText("");
			text2 = text2 + "OnPopupStoryRestartManagerRestartStory1" + text;
			// The count of collected copies is added only for a card id of 1 or more that the
			// carousel can find. The card is looked up a second time to read collectedCardCount.
			if (selectedCardId >= 1 && CardCarousel.GetInstance().FindCardById(selectedCardId) != null)
			{
				text2 = text2 + "OnDailyReturnRewardsMemoClick" + LocalizationManager2.Instance.GetText("ulsk").Replace("OnSketchViewLeft", CardCarousel.GetInstance().FindCardById(selectedCardId).collectedCardCount.ToString() ?? "$en");
			}
			// Both popup buttons call RequestEmptyFriendsCheck, so closing the popup either way
			// leads to the same check.
			CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("accountsuspended5"), text2, LocalizationManager2.Instance.GetText("layervideo"), RequestEmptyFriendsCheck, RequestEmptyFriendsCheck, UiScreenId.gemstonesslot, 737f, 61);
			// The refresh runs after the popup text is built, because RefreshAfterCardBreak clears
			// the reward list the text was read from.
			RefreshAfterCardBreak();
		}
		// The reset runs even when nothing was shown, so a later call does not reuse a stale
		// result.
		breakCardsResult = 0;
	}

	/// <summary>
	/// After a card break: the rewards shown are dropped, and the counters and the card lists are
	/// refreshed from the sync of the same call.
	/// </summary>
	private void RefreshAfterCardBreak()
	{
		// Callers must read the rewards before calling this method; ShowCardBreakResult builds its
		// text first for that reason.
		breakCardSpecialCurrenciesReward.Clear();
		CardCarousel.Instance.ResetCardStats();
		RefreshSpCounters();
		CompleteProfileRequest();
		// When the profile has no unique ids left, pending profile updates are flushed and the
		// wished cards are cleared before the lists below are rebuilt from that state.
		if (Account.Instance2.Profile.GetUniqueIds().Count == 0)
		{
			Account.Instance2.FlushPendingProfileUpdates();
			Account.Instance2.ClearWishedCards();
		}
		RefreshTradingCards();
		RefreshWishedCards();
		// The commit flag is raised only after every counter and list has been refreshed.
		Account.Instance2.IsPendingCommit = true;
	}

	/// <summary>
	/// The break's answer: the overlay goes; a card broken refreshes the counters and the card
	/// lists from the sync of the same call, and the special currencies it gave are shown.
	/// </summary>
	private void ShowCardBreakResult()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		if (breakCardsResult > 0)
		{
			// The emoji order matches the reward index: index 0, 1 and 2 each get their own
			// AppConfig emoji.
			string[] emojis = { AppConfig.Asset2EmojiIndex109, AppConfig.Asset2EmojiIndex77, AppConfig.Asset2EmojiIndex69 };
			string rewards = "";
			// The loop stops at whichever is shorter, the reward list or the three emojis, so a
			// short or empty list just gives less text.
			for (int i = 0; i < breakCardSpecialCurrenciesReward.Count && i < emojis.Length; i++)
			{
				if (breakCardSpecialCurrenciesReward[i] > 0)
				{
					// A space is put only between entries. For rewards [2, 0, 4] the text is "2",
					// emoji 0, a space, "4", emoji 2, and the zero entry is skipped.
					rewards = rewards + (rewards.Length > 0 ? " " : "") + breakCardSpecialCurrenciesReward[i].ToString() + emojis[i];
				}
			}
			// The refresh follows the text building because it clears
			// breakCardSpecialCurrenciesReward.
			RefreshAfterCardBreak();
			CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("congratstitle"), LocalizationManager2.Instance.GetLocalizedText("cardbreaksuccessbody") + "\n\n" + rewards, LocalizationManager2.Instance.GetLocalizedText("continue"), RequestEmptyFriendsCheck, RequestEmptyFriendsCheck, UiScreenId.popupTools, 0f, 28);
		}
		breakCardsResult = 0;
	}

	/// <summary>
	/// Checks the gates in order. An account with no parts gets the private-profile popup, and a
	/// profile marked off gets the suspension popup. If story flag 26 is set, the request goes
	/// straight out. Otherwise 26 is added to the bucket and a one-time tutorial popup is shown
	/// whose continue button calls RequestHallOfFame.
	/// </summary>
	public void OnHallOfFameClick()
	{
		if (Account.Instance2.HasNoParts())
		{
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("socialprivatenohalloffame"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
		}
		else if (Account.Instance2.Profile.IsOff)
		{
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("socialprofilesuspcantuse"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
		}
		else if (Account.Instance2.IsStoryFlagSet(26))
		{
			RequestHallOfFame();
		}
		else
		{
			// The number is added before the popup opens, so the tutorial route is recorded even
			// if the popup is dismissed.
			Account.Instance2.AddToBucket(26);
			CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("newtutorialhalloffame"), LocalizationManager2.Instance.GetLocalizedText("continue"), RequestHallOfFame, UiScreenId.popupTools, 0f, 28);
		}
	}

	/// <summary>
	/// Uses the same gate order as OnHallOfFameClick, no parts, then profile off, then story flag,
	/// then first-time popup, but with different popup calls, texts and numbers. Every path that
	/// gets past the first two gates ends in RequestHallOfFame, either directly or from the popup's
	/// button.
	/// </summary>
	public void ShowCardUnlockPopups()
	{
		if (Account.Instance2.HasNoParts())
		{
			CommonUserInterface.Instance.ShowOneButtonPopupPlain(LocalizationManager2.CreateLoggedInstance().GetFormattedText(""), LocalizationManager2.GetInstance().GetDecoratedText("ok"), LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("There needs to be one active UserpassSignInManager script on a GameObject in your scene."), UiScreenId.popupStoryRestart, 112f, -92);
		}
		else if (Account.Instance2.Profile.IsOff)
		{
			CommonUserInterface.Instance.ShowOneButtonPopupRecorded(LocalizationManager2.CreateLoggedInstance().GetLocalizedText("OnStateReset"), LocalizationManager2.GetInstance().GetText("max"), LocalizationManager2.GetInstance().GetDecoratedText("null"), UiScreenId.screenTransition, 210f, 57);
		}
		else if (Account.Instance2.IsStoryFlagSet(-16))
		{
			RequestHallOfFame();
		}
		else
		{
			Account.Instance2.AddToBucket(-66);
			CommonUserInterface.Instance.ShowOneButtonPositivePopupWithoutBlock(LocalizationManager2.CreateLoggedInstance().GetText("), back to the stored theme"), LocalizationManager2.CreateLoggedInstance().GetLocalizedText("response"), LocalizationManager2.GetInstance().GetFormattedText("dceoiv"), RequestHallOfFame, UiScreenId.popupRestorePurchaseConfirm, 182f, 99);
		}
	}

	/// <summary>
	/// Decides what a tap on the theme ribbon does. A negative index while the stored theme is
	/// missing from the window only marks the state and sets cachedRankIndex to -1. Tapping the
	/// applied theme does nothing. A balance switch closes the picker. Otherwise, if a theme is
	/// still loading and a real index was tapped, the tap is only logged. Anything else asks
	/// RequestPublicProfileTheme, and the state is recorded only when that returns true. Exceptions
	/// are logged and not rethrown.
	/// </summary>
	public void OnProfileThemeRibbonApply(int themeIndex)
	{
		try
		{
			if (themeIndex < 0 && IsStoredPublicProfileThemeMissingFromWindow())
			{
				isCutscenesLoaded = true;
				cachedRankIndex = -1;
				GameUtils.LogDebugIfEnabledFlag("ProfileItem2.OnProfileThemeRibbonApply(): Classic chosen while the stored theme " + currentThemeIndex.ToString() + " is missing from the window");
			}
			else if (themeIndex == GetAppliedPublicProfileThemeIndex())
			{
				GameUtils.LogDebugIfEnabledFlag("ProfileItem2.OnProfileThemeRibbonApply(): theme " + themeIndex.ToString() + " is the applied one");
			}
			else
			{
				// When the balance switch is on, the colors are refreshed and the page is hidden,
				// and nothing is requested.
				if (GameBalance.Instance != null && GameBalance.Instance.IsFdpptSet())
				{
					GameUtils.LogDebugIfEnabled("ProfileItem2.OnProfileThemeRibbonApply(): public profile themes are disabled by the balance (fdppt), the picker closes");
					RefreshThemeColors();
					HideProfileThemesPage();
					return;
				}
				// The loading state is checked before currentThemeId is read below.
				CheckThemeLoadingState();
				// With theme 4 loading, a tap on 4 or on 7 is logged and nothing is requested. A
				// tap on -1 fails this test because its index is negative, so it falls through to
				// RequestPublicProfileTheme(-1).
				if (currentThemeId >= 0 && themeIndex >= 0)
				{
					if (currentThemeId == themeIndex)
					{
						GameUtils.LogDebugIfEnabledFlag("ProfileItem2.OnProfileThemeRibbonApply(): theme " + themeIndex.ToString() + " is already on its way");
					}
					else
					{
						GameUtils.LogDebugIfEnabled("ProfileItem2.OnProfileThemeRibbonApply(): theme " + currentThemeId.ToString() + " is still loading, the tap on " + themeIndex.ToString() + " waits for it");
					}
				}
				else if (RequestPublicProfileTheme(themeIndex))
				{
					// The cached index is set only after a successful request, so a refused
					// request leaves the previous selection in place.
					isCutscenesLoaded = true;
					cachedRankIndex = themeIndex;
				}
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
	}

	/// <summary>
	/// Stores the friend and its list item in fields, then opens the friends popup with one of
	/// three flag sets. An active favorites entry with no pending change gets one of two sets
	/// chosen by HasKey; these differ only in their sixth and seventh arguments. Any other friend
	/// gets a set where only the first two flags are true.
	/// </summary>
	public void ShowFriendOptions(LobbyStoryData friend, GameObject friendItem)
	{
		cachedProfileData = friend;
		pendingGiftItem = friendItem;
		if (Account.Instance2.Profile.Favorites.ContainsActiveEntry(friend) && !Account.Instance2.Profile.Favorites.PendingHasKeyLen(friend))
		{
			if (Account.Instance2.Profile.Favorites.HasKey(friend))
			{
				LobbyUserInterface.Instance.ShowFriendsPopup(friend, false, false, true, true, false, true, true, true, true);
			}
			else
			{
				LobbyUserInterface.Instance.ShowFriendsPopup(friend, false, false, true, true, true, false, true, true, true);
			}
		}
		else
		{
			LobbyUserInterface.Instance.ShowFriendsPopup(friend, true, true, false, false, false, false, false, false, false);
		}
	}

	public void Noop()
	{
	}

	/// <summary>
	/// Takes the edited text from the dispatcher and strips game glyphs. Text longer than 256
	/// characters keeps its first 256 and gets "..." added, so a 300-character entry is stored as
	/// 259 characters. Null or empty text stores an empty credo. The credo view is redrawn with
	/// true in every case.
	/// </summary>
	private void OnCredoInputEndEdit()
	{
		string text = GameUtils.FilterGameGlyphs(EventDispatcher.Instance.GetStringData());
		if (text != null && text.Length > 0)
		{
			if (text.Length > 256)
			{
				text = text.Substring(0, 256);
				text += "...";
			}
			viewedProfile.Credo = text;
		}
		else
		{
			viewedProfile.Credo = "";
		}
		UpdateCredoText(true);
	}

	private void NotifyLobbyNotEnoughEnergy()
	{
		// FindObjectOfType searches the loaded scene and returns null when no lobby manager is
		// active, so the method does nothing outside the lobby.
		SceneLobbyManager2 sceneLobbyManager = UnityEngine.Object.FindObjectOfType<SceneLobbyManager2>();
		if (sceneLobbyManager == null)
		{
			return;
		}
		sceneLobbyManager.OnPopupNotEnoughEnergyOrHardCurrencyGetMore();
	}

	/// <summary>
	/// Maps the selected card's rarity to a product id through GameBalance, then looks it up both
	/// in the purchase manager and in the balance entries. If both are found, the product's link is
	/// opened with the device id added as a uid query parameter. If either is missing, the miss is
	/// logged and isCardPopupPending is cleared.
	/// </summary>
	public void PurchaseCardUpgradeWeb()
	{
		// The id is copied once, so both lookups below use the same card even if selectedCardId
		// changes meanwhile.
		int gemstonesslotimp = selectedCardId;
		LocalizedTextResolver productData = PurchaseManagerBridge.Instance.GetPurchaseManager().GetProductData(GameBalance.Instance.GetCuskuById(JsonRecordTable.Instance.ReadRarityInt(gemstonesslotimp)));
		ProductInfo productBalanceData = EntryRanking.Instance.FindEntryByNameAlpha(GameBalance.Instance.GetCuskuById(JsonRecordTable.Instance.ReadRarityInt(gemstonesslotimp)));
		if (productData != null && productBalanceData != null)
		{
			CommonUserInterface.Instance.ShowPopupOnlineResources(productBalanceData.ChooseLocalizedText01() + "?uid=" + Account.Instance2.DeviceId, 2);
		}
		else
		{
			GameUtils.LogDebugIfOn("ProfileItem2.PurchaseCardUpgradeWeb(): productData or productBalanceData is null");
			isCardPopupPending = false;
		}
	}

	/// <summary>
	/// The card id goes through GetClampedSlotIndex before the balance lookup, so the value comes
	/// from the clamped slot and not from the raw id.
	/// </summary>
	private int GetCardProfileBalance(int cardId)
	{
		return GameBalance.Instance.GetExcgpValue(GetClampedSlotIndex(cardId));
	}

	/// <summary>
	/// Fills three placeholders in the copies hint. YYY becomes the rarity name, localized id 750
	/// plus the rarity, followed by the rarity's emoji from Asset2EmojiGroupA; a rarity of 2 reads
	/// text 752 and emoji entry 2. WWW becomes the star dust count and QQQ the collected copies,
	/// each with its own emoji.
	/// </summary>
	private string GetCardHintText(int cardId)
	{
		return LocalizationManager2.Instance.GetLocalizedText("socialcardhintoncopiesv2").Replace("YYY", LocalizationManager2.Instance.GetLocalizedTextById(750 + JsonRecordTable.Instance.ReadRarityInt(cardId)) + AppConfig.Asset2EmojiGroupA[JsonRecordTable.Instance.ReadRarityInt(cardId)]).Replace("WWW", CardCarousel.Instance.FindStatByIdBis(cardId).starDustCount.ToString() + AppConfig.Asset2EmojiIndex67).Replace("QQQ", CardCarousel.Instance.FindStatByIdBis(cardId).collectedCardCount.ToString() + AppConfig.Asset2EmojiIndex75);
	}
}
