/*
 * Drives the profile screen: it fills every section from a LobbyStoryData profile, reacts to
 * backend, crafting, friend-gift and theme-download events, and saves the player's public profile.
 * UpdateContent is the main entry point; it sets viewedProfile and activePageType, which most
 * other handlers then read or change. Handlers raise viewedProfile.IsModified when local stats or
 * text change, and SavePublicProfile sends the profile only when that flag is set or a session
 * timer has run past the balance threshold. Theme picking is split between OpenProfileThemesPage,
 * which checks the downloaded preview before showing the picker, and OnThemeRequestFailed, which
 * ignores failures from requests that are no longer active.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public partial class ProfileItem2 : MonoBehaviour
{
	/// <summary>
	/// Saves only when the own profile exists and is modified, or when the seconds since start
	/// exceed GameBalance's GetSpppi() limit. Otherwise it dispatches the success event with no
	/// request, so listeners carry on as if a save had finished.
	/// </summary>
	private void SavePublicProfile(bool queued)
	{
		if (Account.Instance2.Profile != null && (Account.Instance2.Profile.IsModified || Account.Instance2.GetSecondsSinceStart() > GameBalance.Instance.GetSpppi()))
		{
			// An unqueued call also queues the snapshot, avatar and sync saves and shows the
			// saving spinner. A queued call only logs which trigger fired.
			if (!queued)
			{
				BackendOperationsManager.Instance2.QueueRequestSaveChapterSnapshots();
				BackendOperationsManager.Instance2.QueueRequestSaveAvatarCollections();
				BackendOperationsManager.Instance2.QueueRequestSaveSync();
				CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.Instance.GetLocalizedText("hintsaving"), 96);
				if (Account.Instance2.Profile.IsModified)
				{
					GameUtils.LogDebugIfEnabled("RequestGetUserPublicProfile(): Account.Instance.userPublicProfile.IsModified");
				}
				else
				{
					GameUtils.LogDebugIfEnabled("RequestGetUserPublicProfile(): timer hit: " + Account.Instance2.GetSecondsSinceStart());
				}
			}
			else if (Account.Instance2.Profile.IsModified)
			{
				GameUtils.LogDebugIfEnabled("RequestGetUserPublicProfile(queued): Account.Instance.userPublicProfile.IsModified");
			}
			else
			{
				GameUtils.LogDebugIfEnabled("RequestGetUserPublicProfile(queued): timer hit: " + Account.Instance2.GetSecondsSinceStart());
			}
			BackendOperationsManager.Instance2.RequestGetUserPublicProfile(false, Account.Instance2.Profile.ToJson(), null, "OnBackendSavePublicProfileSuccess", "OnBackendSavePublicProfileException", queued);
			// IsModified is cleared as soon as the request is issued, not when the success event
			// arrives. The session check is reset at the same time, so the timer trigger starts
			// counting again.
			Account.Instance2.Profile.IsModified = false;
			Account.Instance2.MarkSessionCheck();
		}
		else
		{
			EventDispatcher.Instance.Dispatch("OnBackendSavePublicProfileSuccess", 0f);
		}
	}

	private void HideBlurredPreviews()
	{
		// Returns without hiding anything when publicProfileTheme is null. Null entries in
		// blurredPreviews are skipped.
		if (null == publicProfileTheme)
		{
			return;
		}
		for (int i = 0; i < blurredPreviews.Count; i++)
		{
			if (!(null == blurredPreviews[i]))
			{
				blurredPreviews[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Returns -1 when there is no account instance or no profile. Otherwise it returns whatever
	/// index the profile stores for this variant.
	/// </summary>
	private int GetStoredThemeIndex(ThemeVariant variant)
	{
		if (Account.Instance2 == null || Account.Instance2.Profile == null)
		{
			return -1;
		}
		return Account.Instance2.Profile.GetPublicThemeIndex(variant);
	}

	private void ReopenCardOptions()
	{
		// The static reopen flag is set before the reopen handler is called.
		PopupCardOptions.reopenCardOptionsFlag = true;
		OnPopupCardOptionsReopen();
	}

	private void HandleAcceptFriendSuccess()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		// isClassic is worked out, and the coroutine is started, while cachedProfileData and
		// pendingGiftItem still hold their values. Both are cleared right afterwards.
		bool isClassic = viewedProfile.Favorites.TryMergeG(cachedProfileData);
		StartCoroutine(contentFriendsPage.RefreshContentFriendsOnAcceptFriend(pendingGiftItem, cachedProfileData, isClassic));
		cachedProfileData = null;
		pendingGiftItem = null;
		viewedProfile.IsModified = true;
	}

	private void RetryCardOptions()
	{
		// On the first call cardDownloadFailed is false, so the flag is set and the card options
		// are reset and requested again. A later call with the flag set, while the current
		// carousel card is not hidden, goes to OnCardDownloadFailed instead of retrying.
		if (cardDownloadFailed && !CardCarousel.GetInstance().IsCurrentCardHidden())
		{
			GameUtils.LogDebugTextIfEnabled("steam");
			OnCardDownloadFailed();
			return;
		}
		cardDownloadFailed = true;
		EventDispatcher.Instance.TriggerOrQueueD("%", 1337f);
		CommonUserInterface.Instance.CloseNoButtonsPopup();
		CommonUserInterface.GetOrFindInstance().ResetConnectingAnimationState();
		ResetPendingItemIndex();
		ShowCardOptionsOrDownload();
	}

	private void OnThemeRequestFailed(int requestId)
	{
		// -2 means no theme request is active. Failures whose id does not match
		// activeThemeRequestId come from superseded requests and are ignored.
		if (-2 != activeThemeRequestId && activeThemeRequestId == requestId)
		{
			ResetPageState();
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("cdnerror"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
			// After the error popup, the view is rebuilt from the current user only when it is not
			// showing a random or friend profile.
			if (!IsRandomOrFriendProfile())
			{
				RefreshFromCurrentUser();
			}
		}
	}

	public void RefreshReceivedGifts()
	{
		Account.Instance2.IsPendingCommit = true;
		contentFriendsPage.UpdateReceivedGifts(viewedProfile);
	}

	private void StartGiftAnimation()
	{
		// Starts only when friendsData has a non-empty Hobbies value. That data is kept in
		// cachedProfileData for HandleAcceptFriendSuccess to read later.
		if (friendsData != null && friendsData.Hobbies.Length > 0)
		{
			cachedProfileData = friendsData;
			showingCardGiftAnimation = true;
			StartCoroutine(FriendRoutine());
		}
	}

	private void SetImageSprite(UnityEngine.UI.Image image, Sprite sprite)
	{
		if (!(null == image) && !(null == sprite))
		{
			// Only the first sprite seen for an image is backed up. Later calls leave the backup
			// alone, so it always holds the sprite from before any override. A null image or
			// sprite does nothing.
			if (!imageSpriteBackup.ContainsKey(image))
			{
				imageSpriteBackup.Add(image, image.sprite);
			}
			image.sprite = sprite;
		}
	}

	public void TryLoadProfileThemes()
	{
		// The theme load starts only when the own profile has more than one favorite, and its
		// coroutine handle is kept in achievementsCoroutine. Otherwise the popup shows only while
		// story flag 8 is unset.
		if (Account.Instance2.Profile.Favorites.ActiveCount() > 1)
		{
			achievementsCoroutine = StartCoroutine(ThemeRoutine());
		}
		else if (!Account.Instance2.IsStoryFlagSet(8))
		{
			Account.Instance2.AddToBucket(-106);
			CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupPlain(LocalizationManager2.Instance.GetDecoratedText("cdnerror"), LocalizationManager2.CreateLoggedInstance().TranslateKey("+"), LocalizationManager2.GetInstance().GetText("profilenamelevel"), UiScreenId.popupSpendingError, 1390f, 87);
		}
	}

	private void IgnoreEvent()
	{
	}

	private System.Collections.IEnumerator HideLetterCoroutine()
	{
		return HideLetterRoutine();
	}

	private void IgnoreEvent2()
	{
	}

	public void ViewCutsceneFromEvent()
	{
		int cardId = EventDispatcher.Instance.GetIntDataC();
		IncrementSettings settings = CardCarousel.Instance.FindCardById(cardId);
		TextRecord record = new TextRecord();
		record.Title = JsonRecordTable.GetSingletonInstance().ReadThemeText(cardId);
		string text = AssetLookup.GetEnvironmentIdForCardBody(cardId);
		// The card environment id replaces the theme text only when it is longer than one character.
		if (text.Length > 1)
		{
			record.Title = text;
		}
		record.SectionCount = 6;
		// A non-empty cardOptionsNote takes priority over the card's DisplayName as the category.
		if (cardOptionsNote.Length > 0)
		{
			record.Category = cardOptionsNote;
		}
		else
		{
			record.Category = settings.DisplayName;
		}
		record.Label = JsonRecordTable.GetInstance().ReadPopupHideText(cardId);
		record.BaseIndex = JsonRecordTable.GetSharedInstance().ReadLayerChangeFlag(cardId);
		// RecordVersion always equals BaseIndex here.
		record.RecordVersion = record.BaseIndex + 0;
		int crossCount = JsonRecordTable.GetDefaultInstance().ReadCrossCount(cardId);
		int entryId = AssetLookup.GetSupplementaryPackIndex(cardId);
		// A non-negative supplementary pack index from AssetLookup replaces the cross count read from the record
		// table.
		if (entryId >= 0)
		{
			crossCount = entryId;
		}
		record.Detail = "BBB" + JsonRecordTable.GetInstance().ReadLiveThemesStop(cardId) + "OnOwnPublicProfileThemeCdnFailed" + crossCount;
		record.Body = "later" + JsonRecordTable.GetSharedInstance().ReadMpsValue(cardId) + "$SETAVATAR" + JsonRecordTable.GetDefaultInstance().ReadFreeSpinsFlag(cardId);
		record.Placement = settings;
		ViewCutscene(record);
	}

	private void OnGiftCollected()
	{
		// As after a gift sent, the connecting overlay goes first. The friends page then counts the gifts
		// the collection's answer left in the account's profile, which the gift loop takes the next from,
		// and the loop moves on.
		CommonUserInterface.Instance.HideConnectingAnimation();
		viewedProfile = Account.Instance2.Profile;
		OnNeedToUpdateIncomingGiftsSection();
		AddFriendFromCollectedGift();
	}

	private void AddFriendFromCollectedGift()
	{
		// achievementsData and isCollectingGift are cleared even when no friend request is sent,
		// so a gift with empty Hobbies still ends the collecting state.
		if (achievementsData != null && achievementsData.Hobbies.Length > 0)
		{
			OnAddFriendByProfileId(achievementsData.Hobbies);
		}
		achievementsData = null;
		isCollectingGift = false;
	}

	private void OnCraftCardFinished()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		isCraftInProgress = false;
		// The card id defaults to currentPageIndex, which is then reset to -1. A craftCardResultId
		// of 0 or more replaces it. For example, page 12 with result id 40 uses 40, and with
		// result id -1 uses 12.
		int cardId = currentPageIndex;
		currentPageIndex = -1;
		if (craftCardResultId >= 0)
		{
			cardId = craftCardResultId;
		}
		// Counts, pending cards and the collected-cards section are refreshed before any result
		// popup, so the view is already up to date behind it.
		CardCarousel.Instance.RefreshAllCounts();
		Account.Instance2.RemoveOwnedPendingCards();
		Account.Instance2.IsPendingCommit = true;
		OnNeedToUpdateCollectedCardsSection();
		ReloadProfileView();
		// A result of 0 opens the crafted card. Codes 3 to 8 each have their own handler, and 8
		// goes to the wished-card flow rather than a popup. Any other code shows the generic
		// unavailable popup.
		if (craftCardResult == 0)
		{
			GameUtils.LogDebugIfEnabledFlag("ProfileItem2: card " + cardId + " crafted (mode " + craftCardResultMode + ")");
			ViewCardFromCollection(cardId);
		}
		else
		{
			GameUtils.LogDebugIfEnabledFlag("ProfileItem2: craft of card " + cardId + " refused (err " + craftCardResult + ")");
			if (3 == craftCardResult)
			{
				ShowNoMoreDiamondsPopup();
			}
			else if (4 == craftCardResult)
			{
				ShowCraftLockedPopup(cardId);
			}
			else if (5 == craftCardResult)
			{
				ShowCraftCoolingPopup(cardId);
			}
			else if (6 == craftCardResult)
			{
				ShowCardRangePopup();
			}
			else if (7 == craftCardResult)
			{
				ShowCardOwnedPopup();
			}
			else if (8 == craftCardResult)
			{
				OnWishedCardClickFromMyProfile(cardId);
			}
			else
			{
				ShowCraftCardUnavailablePopup();
			}
		}
	}

	private void OpenProfileThemesPage()
	{
		ThemeVariant variant = Account.Instance2.Theme;
		AssetPublicProfileThemePreview preview = AssetLookup.FindPublicProfileThemePreview(AssetPublicProfileThemePreview.GetDarkPartOffset(variant));
		// A preview that exists but fails ValidateRibbonsStrict has its bundle assets destroyed
		// before the error popup. It is checked before the null case, so both paths end in the
		// same error message.
		if (null != preview && !preview.ValidateRibbonsStrict())
		{
			GameUtils.LogDebugIfEnabled("ProfileItem2.OpenProfileThemesPage(): preview part " + preview.index + " arrived without its art, dropped");
			AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundlePublicProfileThemePreview, preview.index);
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("cdnerror"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
			return;
		}
		if (null == preview)
		{
			GameUtils.LogDebugIfEnabled("ProfileItem2.OpenProfileThemesPage(): the " + variant + " lobby's first preview part did not arrive");
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("cdnerror"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
			return;
		}
		// An empty theme list shows an informational popup rather than the error popup.
		if (preview.themes.Count == 0)
		{
			GameUtils.LogDebugIfEnabled("ProfileItem2.OpenProfileThemesPage(): no themes for the " + variant + " lobby");
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("profilethemenone"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
			return;
		}
		if (null == contentProfileThemesPage)
		{
			GameUtils.LogDebugIfOn("ProfileItem2.OpenProfileThemesPage(): no ContentProfileThemes page wired, run the picker build command");
			return;
		}
		// Starts a fresh picker session. currentThemeIndex is the stored index for this variant,
		// or -1 when there is no profile. lastLoadedPage, isCutscenesLoaded and cachedRankIndex
		// are reset so the page reloads from the start.
		hasPreviewSession = true;
		currentThemeIndex = -1;
		if (Account.Instance2.Profile != null)
		{
			currentThemeIndex = Account.Instance2.Profile.GetPublicThemeIndex(variant);
		}
		lastLoadedPage = -1;
		isCutscenesLoaded = false;
		cachedRankIndex = -2;
		ResetPageState();
		FadeIn(contentProfileThemesPage.gameObject);
	}

	public void OnBackendRequestSendMessageException()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		LobbyUserInterface.Instance.ShowLetterDisappearAnimation("");
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupBackendError, 0f, 28);
		cardOptionsMessage = "";
		LobbyUserInterface.Instance.GetPopupCardOptions().ResetCustomMessageToFriend();
		cardOptionsNote = "";
		MarkAsModified();
	}

	public void ShowLoveInput()
	{
		CommonUserInterface.GetOrFindInstance().ShowPopupProfileLoveInput();
	}

	private void SetGraphicColor(UnityEngine.UI.Graphic graphic, Color tint)
	{
		if (!(null == graphic))
		{
			if (!graphicColorBackup.ContainsKey(graphic))
			{
				graphicColorBackup.Add(graphic, graphic.color);
			}
			Color color = graphic.color;
			graphic.color = new Color(tint.r, tint.g, tint.b, color.a);
		}
	}

	public void PreCloseFocus()
	{
		base.transform.parent.GetComponent<CanvasGroup>().alpha = 0f;
		base.transform.parent.gameObject.SetActive(false);
		base.GetComponent<RectTransform>().localScale = savedScrollPosition;
	}

	public bool IsStoredPublicProfileThemeMissingFromWindow()
	{
		// True only while a picker session is open, a theme index is stored, nothing is applied
		// and currentThemeId is negative.
		return hasPreviewSession && currentThemeIndex >= 0 && GetAppliedPublicProfileThemeIndex() < 0 && currentThemeId < 0;
	}

	private void OnOtherProfileLoaded()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		// Any exception from the comparison is logged and swallowed, so the loaded profile is
		// still shown.
		try
		{
			if (Account.Instance2.Profile != null && Account.Instance2.OtherUserProfile != null)
			{
				Account.Instance2.OtherUserProfile.CompareWith2(Account.Instance2.Profile);
			}
		}
		catch (System.Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		// friendCount picks the page: 0 shows the profile as a hall-of-fame entry and fades out
		// that list, and 1 does the same for the friends list. Any other value only hides the
		// spinner.
		if (friendCount == 0)
		{
			UpdateContent(Account.Instance2.OtherUserProfile, ProfilePageKind.HallOfFameProfile);
			FadeOut(contentHallOfFamePage.gameObject);
		}
		else if (friendCount == 1)
		{
			UpdateContent(Account.Instance2.OtherUserProfile, ProfilePageKind.FriendProfile);
			FadeOut(contentFriendsPage.gameObject);
		}
	}

	private void OnNicknameInput()
	{
		// Game glyphs are filtered out first. A result longer than 24 characters keeps its first
		// 24 and gets "..." appended. For example, 30 characters become 27. Null or empty input
		// clears the nickname.
		string text = GameUtils.FilterGameGlyphs(EventDispatcher.Instance.GetStringData());
		if (text != null && text.Length > 0)
		{
			if (text.Length > 24)
			{
				text = text.Substring(0, 24);
				text += "...";
			}
			viewedProfile.Nickname = text;
		}
		else
		{
			viewedProfile.Nickname = "";
		}
		avatarHeader.UpdateNickNameText(true);
	}

	private void HandleBackendError()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupBackendError, 0f, 28);
		MarkAsModified();
	}

	private void DisableLobbyCanvases()
	{
		// Only the Canvas components are disabled; their GameObjects stay active.
		for (int i = 0; i < lobbyCanvases.Count; i++)
		{
			lobbyCanvases[i].enabled = false;
		}
	}

	private void RefreshWishedCardSelection()
	{
		System.Collections.Generic.List<int> candidateIds = viewedProfile.GetCandidateIds();
		// Every child of the wished-cards page is expected to carry a ContentCardItem. Each item
		// is reset first, so only the cards in the candidate list end up selected.
		for (int i = 0; i < contentWishedCardsPageTransform.childCount; i++)
		{
			ContentCardItem component = contentWishedCardsPageTransform.GetChild(i).GetComponent<ContentCardItem>();
			component.ResetItem();
			if (candidateIds.Contains(component.cardId))
			{
				component.SelectItem();
			}
		}
		UpdateHeaderStatus(ContentCategory.Card);
	}

	public void UpdateContent(LobbyStoryData profile, ProfilePageKind pageKind)
	{
		isCardPopupPending = false;
		// When IsOwnProfile is false, the account's wish list and pending cards are refreshed
		// before anything is drawn.
		if (!profile.IsOwnProfile)
		{
			Account.Instance2.UpdateWishList();
			Account.Instance2.RemoveOwnedPendingCards();
		}
		initialized = true;
		// viewedProfile and activePageType must be set before the theme calls and section builders
		// below, which read them.
		viewedProfile = profile;
		activePageType = pageKind;
		if (!profile.IsOwnProfile)
		{
			ReapplyStoredPublicProfileTheme(profile);
		}
		else
		{
			ApplyOtherPlayersPublicProfileTheme(profile);
		}
		// A default avatar is assigned when ForceAvatarRefresh is set or the Theme string is
		// empty.
		if (viewedProfile.ForceAvatarRefresh || viewedProfile.Theme.Equals(""))
		{
			viewedProfile.SetAvatarIcon2(AssetsManager.Instance2.profileDataAsset.PickDefaultAvatar().name);
		}
		// The alternate bottom gradient and a -30 bottom inset are used when the account has no
		// parts, or when the profile is off and IsOwnProfile is false.
		if (Account.Instance2.HasNoParts() || (profile.IsOff && !profile.IsOwnProfile))
		{
			mainGradientBottom.SetActive(value: false);
			mainGradientBottom1.SetActive(value: true);
			LayoutHelper.SetBottomInset(mainScrollViewPort, -30f);
		}
		else
		{
			mainGradientBottom.SetActive(value: true);
			mainGradientBottom1.SetActive(value: false);
			LayoutHelper.SetBottomInset(mainScrollViewPort, 0f);
		}
		if (!viewedProfile.IsOwnProfile)
		{
			ShowProfileMessages();
			viewedProfile.AddNewCutscenes(Account.Instance2.PendingReports);
			for (int i = 0; i < editButtons.Count; i++)
			{
				editButtons[i].gameObject.SetActive(value: true);
			}
			// When the anthology counts stored on the profile differ from the account's current
			// lists, they are overwritten and IsModified is set. SavePublicProfile then sends them
			// on its next call.
			if (profile.CommentCount != Account.Instance2.GetFullyAvailableAnthologies().Count || profile.OngoingCount != Account.Instance2.GetAvailableAnthologyIndices().Count || profile.NotificationCount != Account.Instance2.GetUnlockableAnthologies().Count)
			{
				viewedProfile.CommentCount = Account.Instance2.GetFullyAvailableAnthologies().Count;
				viewedProfile.OngoingCount = Account.Instance2.GetAvailableAnthologyIndices().Count;
				viewedProfile.NotificationCount = Account.Instance2.GetUnlockableAnthologies().Count;
				GameUtils.LogDebugIfEnabledFlag("SocialStatsUserPublicProfile.IsModified = true, UpdateContent()");
				viewedProfile.IsModified = true;
			}
			getMoreCardsButtonMainPage.gameObject.SetActive(value: true);
		}
		else
		{
			for (int i = 0; i < editButtons.Count; i++)
			{
				editButtons[i].gameObject.SetActive(value: false);
			}
			getMoreCardsButtonMainPage.gameObject.SetActive(value: false);
		}
		selectedCutscene = null;
		PopulateHeaderContent(profile);
		SetEditButtonsVisible();
		UpdateFriendsSection2(profile);
		RefreshCards(profile);
		PopulateWishedCards(profile);
		RebuildTradingCards(profile);
		RefreshBadges(profile);
		ShowAchievements(profile);
		PopulateAnthologyAchievements3(profile);
		RefreshFavoriteCutscenes2(profile);
		RefreshFavoriteChars(profile);
		PopulateFavoriteStories(profile);
		RebuildTopMatchRows(profile, titleTopMatch, topMatchItemsParent, false, false);
		RebuildTopMatchRows(profile, titleTopMatchOngoing, topMatchOngoingItemsParent, true, false);
		RefreshThemeColors();
		if (profile.IsOwnProfile)
		{
			titleCoins.SetActive(value: false);
			coins.SetActive(value: false);
			purchaseCards.SetActive(value: false);
		}
		else
		{
			titleCoins.SetActive(value: true);
			coins.SetActive(value: true);
			sp0Text.text = Account.Instance2.Gems.Value().ToString();
			sp1Text.text = Account.Instance2.Coins.Value().ToString();
			sp2Text.text = Account.Instance2.Tokens.Value().ToString();
			// The purchase button appears only when the own profile has chapter ids and
			// GameBalance's IsBlankKeyOne() is true.
			purchaseCards.SetActive(Account.Instance2.Profile.GetChapterIds().Count > 0 && GameBalance.Instance.IsBlankKeyOne());
		}
		completedStories.text = viewedProfile.CommentCount.ToString();
		ongoingStories.text = viewedProfile.OngoingCount.ToString();
		notStartedStories.text = viewedProfile.NotificationCount.ToString();
		// The IsOwnProfile false branch counts active slots from the account and writes that count
		// back to the profile. The other branch shows CheerCount, or the "nastring" text when it
		// is 0.
		if (!viewedProfile.IsOwnProfile)
		{
			totalChapters.text = Account.Instance2.CountActiveSlots().ToString();
			viewedProfile.SetCompletedChaptersCount2(Account.Instance2.CountActiveSlots());
		}
		else if (viewedProfile.CheerCount == 0)
		{
			totalChapters.text = LocalizationManager2.Instance.GetLocalizedText("nastring");
		}
		else
		{
			totalChapters.text = viewedProfile.CheerCount.ToString();
		}
		// A negative DrawCount marks missing data: both the streak and the creation date then show
		// the "nastring" text. A null AccountDate shows as empty.
		if (viewedProfile.DrawCount < 0)
		{
			daysStrike.text = LocalizationManager2.Instance.GetLocalizedText("nastring");
			creationDate.text = LocalizationManager2.Instance.GetLocalizedText("nastring");
		}
		else
		{
			daysStrike.text = viewedProfile.DrawCount.ToString();
			creationDate.text = viewedProfile.AccountDate ?? "";
		}
		avatarHeader.UpdateNickNameText(false);
		UpdateCredoText(false);
		UpdateLoveText(false);
		// While story flag 21 is unset, the scroll view starts at the bottom (0) and tweens to the
		// top (1) over 1.5 seconds, then calls OnIntroScrollComplete. Otherwise it jumps straight
		// to the top.
		if (!Account.Instance2.IsStoryFlagSet(21))
		{
			mainScrollView.GetComponent<ScrollRect>().verticalNormalizedPosition = 0f;
			mainScrollView.GetComponent<ScrollRect>().DOVerticalNormalizedPos(1f, 1.5f).OnComplete(delegate
			{
				OnIntroScrollComplete();
			});
		}
		else
		{
			mainScrollView.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
		}
		SetEditButtonsVisible();
		SetCloseButtonByPageType(activePageType);
		// Forces an immediate layout pass so the sections filled above are sized within this same
		// frame.
		UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(contentMainTransform.GetComponent<RectTransform>());
	}

	private void RefreshWishedCards()
	{
		// Pending owned cards are pruned before the wished cards are rebuilt from viewedProfile.
		Account.Instance2.RemoveOwnedPendingCards();
		PopulateWishedCards(viewedProfile);
	}

	public void OnProfileMessageClosed()
	{
		isCardsLoaded = false;
	}
}
