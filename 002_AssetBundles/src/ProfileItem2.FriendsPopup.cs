/*
 * Handles the profile window's friend-request buttons, the popups shown for a selected card,
 * fading out profile pages and switching the footer to match the page type. The friend and message
 * actions share one pattern: show the connecting animation, serialize the account profile only if
 * it changed, add the target id to the JSON from GetDefaultOperationsJsonObject, set
 * Account.Instance2.IsPendingCommit and send the request with success and exception callbacks. The
 * response handlers shown here hide the connecting animation first, then show a result popup. The
 * methods share viewedProfile, cachedProfileData, lastCardId and isFriendsPageOpen, so these must
 * be set before the matching click or response handler runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class ProfileItem2 : MonoBehaviour
{
	/// <summary>
	/// Sends an accept only while the account's active favorites are below the cap and
	/// cachedProfileData has a non-empty Hobbies value. If the account profile is null, the first
	/// test fails and the limit popup is shown, not the request. If the count is below the cap but
	/// there is no cached target, nothing happens.
	/// </summary>
	private void FriendsPopupAcceptClick()
	{
		// The cap comes from GameBalance keyed by game pass ownership, so pass owners can have a
		// different limit. With a cap of 50, 49 active entries sends the request, and 50 falls
		// through to the limit popup.
		int num = GameBalance.Instance.GetBlankKeyIntByFlag(Account.Instance2.OwnsGamePass());
		if (Account.Instance2.Profile != null && Account.Instance2.Profile.Favorites.ActiveCount() < num)
		{
			if (this.cachedProfileData != null && this.cachedProfileData.Hobbies.Length > 0)
			{
				CommonUserInterface.Instance.ShowConnectingAnimation(96);
				JSONObject jsonObjectEx = null;
				// The profile JSON is sent only when modified, and IsModified is cleared right
				// after serializing so the same changes are not sent again; otherwise jsonObjectEx
				// stays null.
				if (Account.Instance2.Profile != null && Account.Instance2.Profile.IsModified)
				{
					jsonObjectEx = Account.Instance2.Profile.ToJson();
					GameUtils.LogDebugIfEnabledFlag("SocialStatsUserPublicProfile.IsModified = false, FriendsPopupAcceptClick()");
					Account.Instance2.Profile.IsModified = false;
				}
				JSONObject defaultOperationsJsonObject = GetDefaultOperationsJsonObject(0, true);
				// The cached profile's Hobbies value is what the backend receives as the accepted
				// id.
				defaultOperationsJsonObject.Add("fraccpid", this.cachedProfileData.Hobbies);
				FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.socFriend.ToString(), ClientEventCode.frAccept.ToString(), "", false, false);
				Account.Instance2.IsPendingCommit = true;
				// The outcome arrives only through the two callbacks; this method returns at once
				// and leaves the connecting animation visible.
				BackendOperationsManager.Instance2.RequestGetUserPublicProfile(false, jsonObjectEx, defaultOperationsJsonObject, onBackendRequestFriendAcceptSuccess, onBackendRequestFriendAcceptException, false);
				return;
			}
		}
		else
		{
			// At the cap the only difference is the text key: pass owners get the "fp" variant of
			// the limit message.
			if (!Account.Instance2.OwnsGamePass())
			{
				CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("friendsmaxlimitdefault"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
				return;
			}
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("friendsmaxlimitdefaultfp"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
		}
	}

	private void OnGalleryAvatarsDump(int avatarIndex)
	{
		this.TrimResidentThemes(avatarIndex, -1);
	}

	/// <summary>
	/// A FadeOutContext holds the GameObject so the tween's OnComplete can deactivate that exact
	/// object after the fade ends. The object must have a CanvasGroup, as
	/// GetComponent&lt;CanvasGroup&gt;() is used three times without a null check.
	/// </summary>
	public void FadeOut(GameObject go)
	{
		ProfileItem2.FadeOutContext context = new ProfileItem2.FadeOutContext();
		context._gameObject = go;
		// Pages are matched by GameObject name, not by reference, so leaving any of these five
		// pages re-applies viewedProfile to the view.
		if (context._gameObject.name == this.contentAvatarPage.gameObject.name || context._gameObject.name == this.contentCharactersPage.name || context._gameObject.name == this.contentStoriesPage.name || context._gameObject.name == this.contentCutscenesPage.name || context._gameObject.name == this.contentWishedCardsPage.name)
		{
			this.ApplyProfileData(this.viewedProfile);
		}
		// Only on the viewer's own profile: with zero slots the friends section is rebuilt, and
		// otherwise only the counter text is updated with the slot count.
		if (context._gameObject.name == this.contentFriendsPage.name && this.activePageType == ProfilePageKind.MyProfile)
		{
			int eventsCount = this.viewedProfile.Favorites.TotalSlots();
			if (eventsCount == 0)
			{
				this.UpdateFriendsSection2(this.viewedProfile);
			}
			else
			{
				this.friendsEventsCountText.text = eventsCount.ToString();
			}
		}
		// Fades alpha toward the LayoutSpacing value over FadeDuration using FadeEase;
		// deactivation waits for the tween to finish.
		context._gameObject.GetComponent<CanvasGroup>().DOFade(this.LayoutSpacing, this.FadeDuration).SetEase(this.FadeEase).OnComplete(new TweenCallback(context.Deactivate));
		// Input is cut off immediately, not after the fade, so the page cannot be clicked while it
		// is disappearing.
		context._gameObject.GetComponent<CanvasGroup>().interactable = false;
		context._gameObject.GetComponent<CanvasGroup>().blocksRaycasts = false;
		this.SetCloseButtonByPageType();
	}

	private void OnCollectAllCardsClick()
	{
		// Reloads the carousel with no filter before selecting lastCardId, so the selection
		// applies to the full, freshly loaded card set.
		CardCarousel.Instance.LoadCards(CardsFilter.cardsFilterNone, -1, -1);
		CardCarousel.Instance.SelectCardByIdBis(this.lastCardId);
	}

	/// <summary>
	/// Stores the card id in selectedCardId, builds a shared message prefix, then picks one popup
	/// by profile state. The first branch covers a profile flagged as own whose Hobbies differ from
	/// the account's. The second covers profiles not flagged as own. The final call runs only for
	/// an own profile whose Hobbies equal the account's.
	/// </summary>
	public void OnChallengeModePlayedBySelectedFriend(int challengeIndex)
	{
		this.selectedCardId = challengeIndex;
		// The prefix str2 is built from catalog text through chained Replace calls. It uses the
		// card's sequence label, with a literal fallback when that label is null, localized text
		// for the current language, and a hint keyed by the card's PreviewIndex. FindCardById must
		// return a card here, or reading PreviewIndex throws.
		string str2 = "OnEmailUnsubscribeSuccess" + LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("$").Replace("p", JsonRecordTable.GetCachedInstance().FormatSequenceLabel(challengeIndex) ?? "SceneLobbyManager2: exchange confirmed for tile ").Replace(">", "yes" + AssetLookup.LookupLocalizedText(challengeIndex, "", LanguageManager.GetInstanceSix().GetCurrentLanguageThree()) + "sprite").Replace("backend.json", string.Concat("", AssetLookup.LookupLocalizedHint("OnBackendConvertOfferwallPointsSuccess" + CardCarousel.Instance.FindCardById(challengeIndex).PreviewIndex.ToString(), "Character ", LanguageManager.GetInstanceSeven().GetCurrentLanguageFour()), "statreceived")) + "\n\n<align=\"center\"><size=120%>";
		if (this.viewedProfile.IsOwnProfile && !this.viewedProfile.Hobbies.Equals(Account.Instance2.Profile.Hobbies))
		{
			string privateProfileThemeTitle = JsonRecordTable.GetSharedInstance().LocalizedAnthologyTitle(challengeIndex);
			string titleStatus;
			// An empty nickname is replaced by a label built from localized text, so titleStatus
			// is what gets inserted into the popup text below.
			if (this.viewedProfile.Nickname.Length == 0)
			{
				titleStatus = "%" + LocalizationManager2.Instance.GetLocalizedText("”") + "grayscale";
			}
			else
			{
				titleStatus = this.viewedProfile.Nickname;
			}
			// Six outcomes: tradable with the viewed profile active in favorites, tradable without
			// it, then not tradable split by favorites membership and by whether the card is
			// wished. Each popup wires different actions to its buttons, and the close action is
			// NoOpHandler.
			if (Account.Instance2.GetTradableIds(this.viewedProfile).Contains(challengeIndex))
			{
				if (Account.Instance2.Profile.Favorites.ContainsActiveEntry(this.viewedProfile))
				{
					CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(privateProfileThemeTitle, str2 + "<size=28px><align=\"center\"><i>" + LocalizationManager2.CreateLoggedInstance().GetDecoratedText("XXX").Replace("@SD", string.Concat("OnOnDemandResourcesDownloadSuccess", titleStatus, "")), LocalizationManager2.Instance.TranslateKey("..."), LocalizationManager2.CreateLoggedInstance().GetLocalizedText("YYY"), new UnityAction(this.CachePendingProfile), new UnityAction(this.SendGiftToSelectedUser), new UnityAction(this.NoOpHandler), UiScreenId.popupCardTradeFriendConfirm, 630f, -43);
					return;
				}
				CommonUserInterface.GetOrFindInstance().ShowGenericPopupWithTwoButtonsAndCloseOverride(privateProfileThemeTitle, str2 + "OnVideoLayerPlaybackEndsSoon" + LocalizationManager2.GetInstance().GetDecoratedText("id").Replace("OnApplicationFocusNeedToUpdateCurrency", "OnNeedToActivateFocusItemCloseButton" + titleStatus + "find"), LocalizationManager2.GetInstance().GetDecoratedText("none"), LocalizationManager2.GetInstance().GetDecoratedText("OnAllCollectableCardsDownloadSuccessLobby"), new UnityAction(this.OnInstantExchange), new UnityAction(this.SendGiftToSelectedUser), new UnityAction(this.NoOpHandler), UiScreenId.popupCardTradeConfirm, 675f, -81);
				return;
			}
			if (Account.Instance2.Profile.Favorites.ContainsActiveEntry(this.viewedProfile))
			{
				if (Account.Instance2.IsWished(challengeIndex))
				{
					CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(privateProfileThemeTitle, str2 + "igne" + LocalizationManager2.CreateLoggedInstance().GetText("OnBackendPremiumChoiceException").Replace("socialbadge", string.Concat("importanttitle", titleStatus, "")), LocalizationManager2.GetInstance().GetPlainFormattedText("OnApplicationFocusBasicSyncEcxeption"), LocalizationManager2.Instance.GetLocalizedText(">"), new UnityAction(this.SetGiftTargetToViewedProfile), new UnityAction(this.SendGiftToSelectedUser), new UnityAction(this.NoOpHandler), UiScreenId.popupCardWishedFriend, 197f, -4);
					return;
				}
				// A favorite whose card is neither tradable nor wished gets a single-button popup
				// wired to CachePendingProfile.
				CommonUserInterface.Instance.ShowOneButtonNegativePopup(privateProfileThemeTitle, str2 + "sfxtimeoutwarning" + LocalizationManager2.Instance.GetText(" (").Replace(" of ", "loungestoryfinished" + titleStatus + "0"), LocalizationManager2.Instance.GetFormattedText("yes"), new UnityAction(this.CachePendingProfile), new UnityAction(this.NoOpHandler), UiScreenId.screenStory, 91f, -22);
				return;
			}
			if (Account.Instance2.IsWished(challengeIndex))
			{
				CommonUserInterface.GetOrFindInstance().ShowGenericPopupWithTwoButtonsAndCloseOverride(privateProfileThemeTitle, str2 + "lounge" + LocalizationManager2.Instance.GetLocalizedText("OnStorySplashManagerAssetBundleFolderInitializeSuccess").Replace("title", "storyChapterComplete" + titleStatus + "importanttitle"), LocalizationManager2.GetInstance().TranslateKey("OnSketchThumbnailDuplicatePositive"), LocalizationManager2.Instance.GetText("next2"), new UnityAction(this.OnInstantExchange), new UnityAction(this.SendGiftToSelectedProfile), new UnityAction(this.NoOpHandler), UiScreenId.popupIncentAd0Failed, 1237f, 21);
				return;
			}
			CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupWithNegativeListener(privateProfileThemeTitle, str2 + "actor" + LocalizationManager2.Instance.GetText("profileitem2powercreateid").Replace("profilethemedefaultselected", "sfxchatnotification" + titleStatus + "+"), LocalizationManager2.Instance.GetPlainFormattedText("OnBackendConvertOfferwallPointsPassException"), new UnityAction(this.OnInstantExchange), new UnityAction(this.NoOpHandler), UiScreenId.popupCardInfoStranger, 1977f, 123);
			return;
		}
		// Title used by every popup from here to the end of the method.
		string privateProfileThemeText = JsonRecordTable.GetSingletonInstance().LocalizedTimeoutWarning(challengeIndex);
		if (!this.viewedProfile.IsOwnProfile)
		{
			if (this.IsSocialDataReady())
			{
				// string.Concat joins slots 0 to 5 in index order, and null slots add nothing, so
				// assigning slots out of order does not change the result.
				string[] array = new string[] { null, str2, null, null, null, null };
				array[1] = " concept(s), week ";
				array[2] = LocalizationManager2.GetInstance().GetPlainFormattedText("storiesSearchDerived");
				array[4] = "OnStartFreePassException";
				array[3] = this.BuildCardTooltip(challengeIndex);
				string message = string.Concat(array);
				// CanUseCard decides between the two-button options popup, which offers
				// OpenCardUpgradeStore, and the one-button info popup, which leads to
				// onNotExistsCharacter.
				if (this.CanUseCard(challengeIndex))
				{
					CommonUserInterface.GetOrFindInstance().ShowGenericPopupWithTwoButtonsAndCloseOverride(privateProfileThemeText, message, LocalizationManager2.CreateLoggedInstance().GetSelectedFormattedTextById(154), LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("p"), new UnityAction(this.OpenCardUpgradeStore), new UnityAction(this.ShowMoveEnvironmentError), new UnityAction(this.OnGenericDoNothing), UiScreenId.popupCardOptions, 518f, -72);
					return;
				}
				CommonUserInterface.GetOrFindInstance().ShowOneButtonNegativePopup(privateProfileThemeText, message, LocalizationManager2.Instance.GetFormattedText("OnOwnPublicProfileThemeCdnFailed"), new UnityAction(this.onNotExistsCharacter), new UnityAction(this.OnGenericDoNothing), UiScreenId.popupCardInfo, 1115f, 117);
				return;
			}
			else
			{
				// When social data is not ready, only the onNotExistsCharacter action is offered.
				CommonUserInterface.Instance.ShowGenericPopupTwoOverride(privateProfileThemeText, str2 + "acli20" + LocalizationManager2.CreateLoggedInstance().TranslateKey("retry"), LocalizationManager2.CreateLoggedInstance().TranslateKey("sai"), new UnityAction(this.onNotExistsCharacter), new UnityAction(this.OnGenericDoNothing), UiScreenId.popupTutorialLobby2, 1366f, 48);
				return;
			}
		}
		CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupRecorded(privateProfileThemeText, str2 + "fids" + LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("sind"), LocalizationManager2.GetInstance().TranslateKey("aind2"), UiScreenId.popupOfferwallConvertConfirm, 1868f, 25);
	}

	private void FriendsPopupIdLinkButtonClick()
	{
		// Exceptions thrown by the subscription event are logged and swallowed, so a failing
		// subscriber cannot escape this button handler.
		try
		{
			LoadingThemeSubscription.RaiseSubscribeRequested();
		}
		catch (Exception exception)
		{
			GameUtils.LogException3(exception);
		}
	}

	/// <summary>
	/// Handles the upgrade-to-gift-card response using upgradeToGiftCardResult, which must already
	/// be set when this runs. Only a value of 1 counts as success: collected cards, trading cards
	/// and the profile view are refreshed before the congratulations popup, so the popup sits over
	/// current data. Any other value shows the backend error popup.
	/// </summary>
	private void onBackendRequestUpgradeToGiftCardResponse()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		if (upgradeToGiftCardResult == 1)
		{
			this.OnNeedToUpdateCollectedCardsSection();
			this.RefreshTradingCards();
			this.ReloadProfileView();
			CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("congratstitle"), LocalizationManager2.Instance.GetLocalizedText("socialcardupgradesuccess"), LocalizationManager2.Instance.GetLocalizedText("open"), new UnityAction(this.OnUpgradeToGiftCardSuccess), new UnityAction(this.OnCollectAllCardsClick), UiScreenId.popupTools, 0f, 28);
			return;
		}
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("socialcardupgradefailed"), LocalizationManager2.Instance.GetLocalizedText("continue"), UiScreenId.popupBackendError, 0f, 28);
	}

	/// <summary>
	/// Asks for confirmation; "yes" runs ConfirmCardBreak and "no" does nothing.
	/// </summary>
	private void onNotExistsCharacter()
	{
		CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("areyousure"), LocalizationManager2.Instance.GetLocalizedText("socialwouldyouliketounwishcard"), LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), new UnityAction(this.ConfirmCardBreak), new UnityAction(this.OnGenericDoNothing), UiScreenId.popupQuitConfirm, 0.15f, 28);
	}

	/// <summary>
	/// Reloads the unfiltered carousel, re-selects lastCardId, then opens that card as if it had
	/// been clicked on the viewer's own profile.
	/// </summary>
	private void OnUpgradeToGiftCardSuccess()
	{
		CardCarousel.Instance.LoadCards(CardsFilter.cardsFilterNone, -1, -1);
		CardCarousel.Instance.SelectCardByIdBis(this.lastCardId);
		this.OnCardClickFromMyProfile(this.lastCardId);
	}

	private void OnBackPressed()
	{
	}

	/// <summary>
	/// isFriendsPageOpen works as a guard here: while it is set, the call returns, and this method
	/// never clears it. When the object is inactive, Unity cannot start a coroutine on it, so
	/// assets are unloaded at once. Otherwise the flag is set and UpdateTopMatchRoutine runs.
	/// </summary>
	private void UnloadUnusedAssetsAfterPublicProfileThemeTrim()
	{
		if (this.isFriendsPageOpen)
		{
			return;
		}
		if (!base.gameObject.activeInHierarchy)
		{
			GameUtils.LogDebugIfEnabledFlag("ProfileItem2.UnloadUnusedAssetsAfterPublicProfileThemeTrim(): unloading unused assets at once (the window is closing)");
			Resources.UnloadUnusedAssets();
			return;
		}
		this.isFriendsPageOpen = true;
		base.StartCoroutine(this.UpdateTopMatchRoutine());
	}

	/// <summary>
	/// Same request pattern as the friend buttons, but it needs cardsData with a non-empty
	/// ChanceTitle and sends both Hobbies and Headline. It also queues a basic sync before sending,
	/// and logs no analytics event.
	/// </summary>
	private void onEmailSubscribeSuccess()
	{
		if (this.cardsData != null && this.cardsData.ChanceTitle != null && this.cardsData.ChanceTitle.Length > 0)
		{
			CommonUserInterface.Instance.ShowConnectingAnimation(96);
			JSONObject jsonObjectEx = null;
			if (Account.Instance2.Profile != null && Account.Instance2.Profile.IsModified)
			{
				jsonObjectEx = Account.Instance2.Profile.ToJson();
				GameUtils.LogDebugIfEnabledFlag("SocialStatsUserPublicProfile.IsModified = false, onEmailSubscribeSuccess()");
				Account.Instance2.Profile.IsModified = false;
			}
			JSONObject defaultOperationsJsonObject = GetDefaultOperationsJsonObject(0, true);
			defaultOperationsJsonObject.Add("frcmpid", this.cardsData.Hobbies);
			defaultOperationsJsonObject.Add("frcmpidsuid", this.cardsData.Headline);
			Account.Instance2.IsPendingCommit = true;
			BackendOperationsManager.Instance2.QueueBasicSync();
			BackendOperationsManager.Instance2.RequestGetUserPublicProfile(false, jsonObjectEx, defaultOperationsJsonObject, onBackendRequestConsumeMessageSuccess, onBackendRequestConsumeMessageException, false);
		}
	}

	/// <summary>
	/// Builds the confirmation text from a localized template, inserting the italic card name and
	/// the emoji followed by the card's balance, then appends a days line. The first button runs
	/// TryCraftCard and the second ResetThemeIndex.
	/// </summary>
	private void ShowExchangeConfirmationPopup(int chapterIndex)
	{
		int slotIndex = this.GetClampedSlotIndex(chapterIndex);
		string text = LocalizationManager2.GetInstance().GetLocalizedTextById(-38).Replace("eventended", this.FormatCardNameItalic(chapterIndex)).Replace("OnStoryManInTheMiddleAttackDetected", AppConfig.Asset2EmojiIndex108 + "OnSketchViewLeft" + this.GetCardProfileBalance(chapterIndex).ToString());
		// The first argument to GetDaysText is -45 by default and 61 when GetExcst() returns 0;
		// the day count itself comes from the clamped slot index.
		int num = -45;
		if (GameBalance.GetInstance().GetExcst() == 0)
		{
			num = 61;
		}
		text = text + "\n\n" + Localization.GetDaysText(num, GameBalance.GetInstance().GetExcdValue(slotIndex));
		GameUtils.LogDebugIfEnabledFlag("energyhinttitle" + chapterIndex.ToString());
		CommonUserInterface.GetOrFindInstance().ShowTwoButtonPopupWithFirstAnalytics(LocalizationManager2.Instance.GetPlainFormattedText("Asset bundle load operation failed during parallel mode."), text, LocalizationManager2.GetInstance().GetFormattedTextById(76), LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("hintsigning"), new UnityAction(this.TryCraftCard), new UnityAction(this.ResetThemeIndex), UiScreenId.popupOfferwallConvertConfirm, 444f, -104);
	}

	/// <summary>
	/// A negative requirement for the slot returns false. If the entry registry has not finished
	/// syncing, it returns true. After that, it returns true when there is no active game pass or
	/// its PassType is below the requirement. With a requirement of 2, pass type 1 returns true and
	/// pass type 2 returns false.
	/// </summary>
	private bool ShowUnlockPopupReloaded(int chapterIndex)
	{
		int collectablesPointsConversionRate = GameBalance.Instance.GetExcptValue(this.GetClampedSlotIndex(chapterIndex));
		if (collectablesPointsConversionRate < 0)
		{
			return false;
		}
		if (!EntryRegistry.IsSyncComplete())
		{
			return true;
		}
		PassProductInfo passProductInfo = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
		return passProductInfo == null || passProductInfo.PassType < collectablesPointsConversionRate;
	}

	/// <summary>
	/// Clears cachedProfileData and pendingGiftItem after the error popup, so a later click cannot
	/// resend to the old target; MarkAsModified runs last.
	/// </summary>
	private void onBackendRestChallengeException()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupBackendError, 0f, 28);
		this.cachedProfileData = null;
		this.pendingGiftItem = null;
		this.MarkAsModified();
	}

	/// <summary>
	/// Hides all four footers first so that at most one is visible. Any page kind not listed leaves
	/// every footer hidden.
	/// </summary>
	private void SetCloseButtonByPageType(ProfilePageKind pageType)
	{
		this.myProfileFooter.SetActive(false);
		this.randomFooter.SetActive(false);
		this.hallOfFameFooter.SetActive(false);
		this.friendFooter.SetActive(false);
		switch (pageType)
		{
		case ProfilePageKind.MyProfile:
			this.myProfileFooter.SetActive(true);
			return;
		case ProfilePageKind.RandomProfile:
			this.randomFooter.SetActive(true);
			return;
		case ProfilePageKind.HallOfFameProfile:
			this.hallOfFameFooter.SetActive(true);
			return;
		case ProfilePageKind.FriendProfile:
			this.friendFooter.SetActive(true);
			return;
		default:
			return;
		}
	}

	/// <summary>
	/// Reject follows the accept pattern without the favorites cap check. It sends the cached
	/// Hobbies under the reject key and logs a frReject event.
	/// </summary>
	private void FriendsPopupSocialButtonClick()
	{
		if (this.cachedProfileData != null && this.cachedProfileData.Hobbies.Length > 0)
		{
			CommonUserInterface.Instance.ShowConnectingAnimation(96);
			JSONObject jsonObjectEx = null;
			if (Account.Instance2.Profile != null && Account.Instance2.Profile.IsModified)
			{
				jsonObjectEx = Account.Instance2.Profile.ToJson();
				GameUtils.LogDebugIfEnabledFlag("SocialStatsUserPublicProfile.IsModified = false, FriendsPopupSocialButtonClick()");
				Account.Instance2.Profile.IsModified = false;
			}
			JSONObject defaultOperationsJsonObject = GetDefaultOperationsJsonObject(0, true);
			defaultOperationsJsonObject.Add("frrjctpid", this.cachedProfileData.Hobbies);
			FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.socFriend.ToString(), ClientEventCode.frReject.ToString(), "", false, false);
			Account.Instance2.IsPendingCommit = true;
			BackendOperationsManager.Instance2.RequestGetUserPublicProfile(false, jsonObjectEx, defaultOperationsJsonObject, onBackendRequestFriendRejectSuccess, onBackendRequestFriendRejectException, false);
		}
	}

	/// <summary>
	/// Runs every frame while this component is enabled.
	/// </summary>
	private void Update()
	{
		ThemedFrameAnimator.RefreshPendingOnVersionChange();
	}

	/// <summary>
	/// The card id goes through the same GetClampedSlotIndex mapping used by the exchange and
	/// unlock helpers before the balance lookup.
	/// </summary>
	private int GetExchangeGiftPoints(int cardId)
	{
		return GameBalance.Instance.GetExcgpValue(this.GetClampedSlotIndex(cardId));
	}

	/// <summary>
	/// Returns at once if gift collecting is already stopped. The event is dispatched only when a
	/// dispatcher instance exists, but the flag is cleared either way.
	/// </summary>
	private void StopGiftCollecting()
	{
		if (!this.isCollectingGift2)
		{
			return;
		}
		this.isCollectingGift2 = false;
		if (EventDispatcher.Instance != null)
		{
			EventDispatcher.Instance.Dispatch(onLiveProfileThemesLoaderStart, 0f);
		}
	}

	public void OnGetMoreCardsClick()
	{
		this.OnSendGiftByUID();
	}

	/// <summary>
	/// Disables every listed camera; nothing in this method turns them back on.
	/// </summary>
	private void DisableLobbyCameras()
	{
		for (int i = 0; i < this.lobbyCameras.Count; i++)
		{
			this.lobbyCameras[i].enabled = false;
		}
	}

	private void HideProfileThemesPage()
	{
		// Skips the fade when the page is unassigned or already inactive, so FadeOut is not run on
		// a hidden page.
		if (this.contentProfileThemesPage != null && this.contentProfileThemesPage.gameObject.activeSelf)
		{
			this.FadeOut(this.contentProfileThemesPage.gameObject);
		}
	}

	public void CopyViewedProfileCountryCode()
	{
		// Only acts for an own profile with a non-empty Headline; otherwise CountryCode is left
		// unchanged.
		if (this.viewedProfile.IsOwnProfile && this.viewedProfile.Headline.Length > 0)
		{
			Account.Instance2.CountryCode = "OnEmailUnsubscribeSuccess";
		}
	}

	/// <summary>
	/// Easing and duration used by the CanvasGroup fade in FadeOut.
	/// </summary>
	private readonly Ease FadeEase = Ease.OutQuad;

	private readonly float FadeDuration = 0.5f;

	private readonly float TargetAlpha = 1f;

	/// <summary>
	/// Hidden in the Inspector, so its value comes from this initializer or from code, not from
	/// scene editing.
	/// </summary>
	[HideInInspector]
	public int maxShownItems = 18;

	public List<Canvas> lobbyCanvases = new List<Canvas>();

	public List<Camera> lobbyCameras = new List<Camera>();

	private bool initialized = true;

	/// <summary>
	/// Fields below start at -1 or -2 instead of 0, so an untouched field never equals a real index
	/// or id of 0.
	/// </summary>
	private int currentPageIndex = -1;

	private string cardOptionsMessage = "";

	[Header("PublicProfileTheme")]
	public ProfileItem2.PublicProfileThemeTargets publicProfileThemeTargets = new ProfileItem2.PublicProfileThemeTargets();

	private int currentThemeId = -1;

	private Dictionary<Image, Sprite> imageSpriteBackup = new Dictionary<Image, Sprite>();

	private Dictionary<Graphic, Color> graphicColorBackup = new Dictionary<Graphic, Color>();

	private Dictionary<Graphic, Color> graphicColorOverrides = new Dictionary<Graphic, Color>();

	private Dictionary<Image, Sprite> imageSpriteOverrides = new Dictionary<Image, Sprite>();

	private Dictionary<string, Sprite> spriteCache = new Dictionary<string, Sprite>();

	private string pendingActionKey = "";

	private int selectedCardId = -1;

	private string cardOptionsNote = "";

	public int maxShownBadgesItems = 12;

	private List<string> badgeIds = new List<string>();

	private List<string> themeNames = new List<string>();

	private int downloadingPreviewPart = -1;

	/// <summary>
	/// Starts at -2, a different value from the -1 that most neighbouring fields start with.
	/// </summary>
	private int activeThemeRequestId = -2;

	private int currentThemeIndex = -1;

	private int lastLoadedPage = -1;

	private int cachedRankIndex = -2;

	/// <summary>
	/// Maps a card id to an int count. Lookups for ids not yet added must use TryGetValue or
	/// ContainsKey, or the indexer throws.
	/// </summary>
	private Dictionary<int, int> cardCountById = new Dictionary<int, int>();

	private List<int> residentThemeIds = new List<int>();

	private int downloadingThemeId = -1;
}
