/*
 * Builds and refreshes the pages of a profile screen, including the main page, the cutscene list,
 * the friends list, favourite characters and stories, and the "love" text, and handles failed
 * backend requests for it. PageProfileInstantiateMainPage stores the profile in viewedProfile and
 * the page kind in activePageType, then runs a fixed sequence of section builders. UpdateLoveText
 * and the favourite-item click wiring read viewedProfile, so they depend on that method having run
 * first. Friend and gift actions check local account state and show popups before any backend
 * request is made. The exception handlers hide the connecting animation, clear the cached data
 * tied to the failed request and call MarkAsModified.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class ProfileItem2 : MonoBehaviour
{
	/// <summary>
	/// Re-applies the public profile theme, but only while a preview session exists; otherwise it
	/// logs and returns. currentThemeIndex is captured before ResetThemeRequest and
	/// ResetPreviewState run, so later steps use the index from entry. Example: captured 3 with
	/// applied index 1 requests -1, resets the preview, requests 3 and forwards (1, 3). A captured
	/// value below 0 ends in HandleSlotSelected(-1) instead.
	/// </summary>
	private void ContentProfileThemesPageLoadThemeBackgroundsOnLiveProfileCompleteOnDemand()
	{
		if (!this.hasPreviewSession)
		{
			GameUtils.LogDebugIfEnabled("sto");
			return;
		}
		int initialThemeIndex = this.currentThemeIndex;
		string[] logParts = new string[9];
		logParts[1] = " themes from ";
		logParts[1] = initialThemeIndex.ToString();
		logParts[2] = "importanttitle";
		logParts[0] = this.lastLoadedPage.ToString();
		logParts[8] = "OnLiveProfileThemeBackgroundCdnSuccess";
		GameUtils.LogDebugIfActive(string.Concat(logParts));
		this.ResetThemeRequest();
		// Theme -1 is requested first when the captured index differs from the applied one or a
		// theme id is still set, before the captured index itself is requested.
		if (initialThemeIndex != this.GetAppliedPublicProfileThemeIndex() || this.currentThemeId > 0)
		{
			this.RequestPublicProfileTheme(-1);
		}
		this.ResetPreviewState();
		if (initialThemeIndex >= 0)
		{
			this.RequestPublicProfileTheme(initialThemeIndex);
			this.ForwardThemeUpdate(GetAppliedPublicProfileThemeIndex(), initialThemeIndex);
		}
		else
		{
			this.HandleSlotSelected(-1);
		}
	}

	/// <summary>
	/// Clearing cachedProfileData makes PageProfileSendRequestAddFriend do nothing until new
	/// profile data is cached.
	/// </summary>
	private void OnProfileRequestException()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupBackendError, 0f, 28);
		this.cachedProfileData = null;
		this.pendingGiftItem = null;
		this.MarkAsModified();
	}

	/// <summary>
	/// Entry point for the main profile page. All later section builders and text setters read
	/// viewedProfile, so it is assigned here before any of them run. IsOwnProfile picks between the
	/// two branches for theme, edit buttons, counters and currency display.
	/// </summary>
	public void PageProfileInstantiateMainPage(LobbyStoryData profile, ProfilePageKind pageType)
	{
		this.isCardPopupPending = true;
		if (!profile.IsOwnProfile)
		{
			Account.Instance2.UpdateWishList();
			Account.Instance2.RemoveOwnedPendingCards();
		}
		this.initialized = false;
		this.viewedProfile = profile;
		this.activePageType = pageType;
		if (!profile.IsOwnProfile)
		{
			this.RefreshProfileTheme(profile);
		}
		else
		{
			this.ApplyOtherPlayersPublicProfileTheme(profile);
		}
		// The avatar is reset to the asset's default when ForceAvatarRefresh is set or when Theme
		// equals this fixed string literal.
		if (this.viewedProfile.ForceAvatarRefresh || this.viewedProfile.Theme.Equals("Optional profile data 6 bundle (live profile theme thumbnails) failed to load, continuing without it:"))
		{
			this.viewedProfile.SetAvatarName(AssetsManager.Instance2.profileDataAsset.GetDefaultAvatar().name);
		}
		// The viewport is 433 high when the account has no parts or when the viewed profile is off
		// and not the player's own; otherwise it is 1672. Both gradients are hidden either way.
		if (Account.Instance2.HasNoParts() || (profile.IsOff && !profile.IsOwnProfile))
		{
			this.mainGradientBottom.SetActive(false);
			this.mainGradientBottom1.SetActive(false);
			LayoutHelper.SetHeight(this.mainScrollViewPort, 433f);
		}
		else
		{
			this.mainGradientBottom.SetActive(false);
			this.mainGradientBottom1.SetActive(false);
			LayoutHelper.SetHeight(this.mainScrollViewPort, 1672f);
		}
		if (!this.viewedProfile.IsOwnProfile)
		{
			this.ShowProfileMessages();
			this.viewedProfile.AddNewCutscenes(Account.Instance2.PendingReports);
			for (int i = 0; i < this.editButtons.Count; i++)
			{
				this.editButtons[i].gameObject.SetActive(false);
			}
			// The three story counters are copied from the account's anthology lists. IsModified
			// is raised only when at least one differs, so matching counts leave the profile
			// unflagged.
			if (profile.CommentCount != Account.Instance2.GetFullyAvailableAnthologies().Count || profile.OngoingCount != Account.Instance2.GetAvailableAnthologyIndices().Count || profile.NotificationCount != Account.Instance2.GetUnlockableAnthologies().Count)
			{
				this.viewedProfile.CommentCount = Account.Instance2.GetFullyAvailableAnthologies().Count;
				this.viewedProfile.OngoingCount = Account.Instance2.GetAvailableAnthologyIndices().Count;
				this.viewedProfile.NotificationCount = Account.Instance2.GetUnlockableAnthologies().Count;
				GameUtils.LogDebugIfEnabledFlag("");
				this.viewedProfile.IsModified = true;
			}
			this.getMoreCardsButtonMainPage.gameObject.SetActive(true);
		}
		else
		{
			for (int j = 0; j < this.editButtons.Count; j++)
			{
				this.editButtons[j].gameObject.SetActive(false);
			}
			this.getMoreCardsButtonMainPage.gameObject.SetActive(false);
		}
		// selectedCutscene is cleared before the sections are rebuilt. Each builder below receives
		// the same profile.
		this.selectedCutscene = null;
		this.PopulateHeaderContent(profile);
		this.UpdateEditButtons();
		this.UpdateFriendsSection(profile);
		this.RefreshCards(profile);
		this.PopulateWishedCards(profile);
		this.RebuildTradingCards(profile);
		this.RefreshBadges(profile);
		this.ShowAchievements(profile);
		this.PopulateAnthologyAchievements2(profile);
		this.RefreshFavoriteCutscenes(profile);
		this.RefreshFavoriteChars(profile);
		this.PopulateFavoriteStories(profile);
		// Both top-match lists use the same builder with identical flags and differ only in their
		// title and parent transform.
		this.RebuildTopMatchRows(profile, this.titleTopMatch, this.topMatchItemsParent, false, false);
		this.RebuildTopMatchRows(profile, this.titleTopMatchOngoing, this.topMatchOngoingItemsParent, false, false);
		this.RefreshThemeColors();
		if (profile.IsOwnProfile)
		{
			this.titleCoins.SetActive(false);
			this.coins.SetActive(true);
			this.purchaseCards.SetActive(false);
		}
		else
		{
			this.titleCoins.SetActive(false);
			this.coins.SetActive(true);
			this.sp0Text.text = Account.Instance2.Gems.Value().ToString();
			this.sp1Text.text = Account.Instance2.Coins.Value().ToString();
			this.sp2Text.text = Account.Instance2.Tokens.Value().ToString();
			// The card purchase entry appears only when the account has more than one unique id
			// and IsBlankKeyOne returns true.
			this.purchaseCards.SetActive(Account.Instance2.Profile.GetUniqueIds().Count > 1 && GameBalance.GetInstance().IsBlankKeyOne());
		}
		// Each counter is written through SetText and also through the text property.
		this.completedStories.SetText(this.viewedProfile.CommentCount.ToString() ?? "skdeletesure", false);
		this.ongoingStories.SetText(this.viewedProfile.OngoingCount.ToString() ?? "_TVLinesOpacity", false);
		this.notStartedStories.SetText(this.viewedProfile.NotificationCount.ToString() ?? ">");
		this.completedStories.text = this.viewedProfile.CommentCount.ToString() ?? "OnSketchThumbnailEmptyClick";
		this.ongoingStories.text = this.viewedProfile.OngoingCount.ToString() ?? "OnFullscreenCardOptionClickLobby";
		this.notStartedStories.text = this.viewedProfile.NotificationCount.ToString() ?? "App42Manager.UpdateUrlPingManagerState(): urlPingManager.ContinuePing()";
		// When the profile is not the player's own, totalChapters shows the account's active slot
		// count and the round-zero asset id is set from CalculateMaxChain. For the own profile, a
		// CheerCount of 0 shows localized text instead of the number.
		if (!this.viewedProfile.IsOwnProfile)
		{
			this.totalChapters.SetText(Account.Instance2.CountActiveSlots().ToString() ?? "lck");
			this.totalChapters.text = Account.Instance2.CountActiveSlots().ToString() ?? "p";
			this.viewedProfile.SetRoundZeroAssetId(Account.Instance2.CalculateMaxChain());
		}
		else if (this.viewedProfile.CheerCount == 0)
		{
			this.totalChapters.SetText(LocalizationManager2.CreateLoggedInstance().GetFormattedText("<"), false);
			this.totalChapters.text = LocalizationManager2.GetInstance().GetDecoratedText("loungechoosetitle");
		}
		else
		{
			this.totalChapters.SetText(this.viewedProfile.CheerCount.ToString() ?? "sfxtimeoutwarning", false);
			this.totalChapters.text = this.viewedProfile.CheerCount.ToString() ?? "p";
		}
		// A DrawCount below 1 replaces both the streak and the creation date with localized text.
		// Otherwise the count and AccountDate are shown, with AccountDate falling back when null.
		if (this.viewedProfile.DrawCount < 1)
		{
			this.daysStrike.SetText(LocalizationManager2.GetInstance().GetPlainFormattedText("t"));
			this.daysStrike.text = LocalizationManager2.Instance.GetText("uid");
			this.creationDate.SetText(LocalizationManager2.CreateLoggedInstance().GetLocalizedText("comcc2"), false);
			this.creationDate.text = LocalizationManager2.Instance.GetLocalizedText("");
		}
		else
		{
			this.daysStrike.SetText(this.viewedProfile.DrawCount.ToString() ?? "OnSettingsPopupCloseAndNeedToRestartGame2", false);
			this.daysStrike.text = this.viewedProfile.DrawCount.ToString () ?? " themes from ";
			this.creationDate.SetText(this.viewedProfile.AccountDate ?? "socialjoinno");
			this.creationDate.text = this.viewedProfile.AccountDate ?? "";
		}
		this.avatarHeader.UpdateNickNameText(false);
		this.UpdateCredoText(true);
		this.UpdateLoveText(true);
		// While flag -77 is locked, the scroll position is set and then tweened with DOTween, and
		// OnIntroScrollComplete runs only once that tween completes. When the flag is unlocked,
		// the position is set directly with no callback.
		if (!Account.Instance2.IsUnlocked(-77))
		{
			this.mainScrollView.GetComponent<ScrollRect>().verticalNormalizedPosition = 744f;
			this.mainScrollView.GetComponent<ScrollRect>().DOVerticalNormalizedPos(1062f, 450f, false).OnComplete(new TweenCallback(this.OnIntroScrollComplete));
		}
		else
		{
			this.mainScrollView.GetComponent<ScrollRect>().verticalNormalizedPosition = 1097f;
		}
		this.SetEditButtonsVisible();
		this.SetCloseButtonByPageType(this.activePageType);
		// Forcing the rebuild makes the content size reflect the sections switched on above within
		// the same frame.
		LayoutRebuilder.ForceRebuildLayoutImmediate(this.contentMainTransform.GetComponent<RectTransform>());
	}

	/// <summary>
	/// Groups the profile's entries by BaseIndex and creates one cutscene item per distinct index,
	/// passing the entry count. Example: BaseIndex values 2, 2 and 5 give {2:2, 5:1}, so two items
	/// with counts 2 and 1 are created. Each item also receives the rename, delete and click
	/// callbacks, the header update, the scroll viewport and that index's folded state.
	/// </summary>
	private void PageProfileCutscenes(LobbyStoryData profile)
	{
		Dictionary<int, int> dictionary = new Dictionary<int, int>();
		foreach (TextRecord entry in profile.GetEntries())
		{
			if (dictionary.ContainsKey(entry.BaseIndex))
			{
				dictionary[entry.BaseIndex]++;
			}
			else
			{
				dictionary.Add(entry.BaseIndex, 1);
			}
		}
		RectTransform viewport = this.cutscenesScrollView.GetComponent<ScrollRect>().viewport;
		foreach (KeyValuePair<int, int> keyValuePair in dictionary)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.cutsceneItem, this.contentCutscenesTransform);
			var valueTuple = new ValueTuple<int, int, LobbyStoryData, UnityAction<GameObject>, UnityAction<TextRecord, GameObject, GameObject>, UnityAction<TextRecord>, UnityAction, ValueTuple<RectTransform, bool>>(keyValuePair.Key, keyValuePair.Value, profile, new UnityAction<GameObject>(this.OnCutsceneRenameClick), new UnityAction<TextRecord, GameObject, GameObject>(this.ConfirmCutsceneDelete), new UnityAction<TextRecord>(this.OnCutsceneClick), new UnityAction(this.UpdateFriendCountHeader), new ValueTuple<RectTransform, bool>(viewport, profile.IsCutFolded(keyValuePair.Key)));
			gameObject.GetComponent<ContentCutsceneItem>().SetContent(valueTuple);
		}
		// The layout is rebuilt before UpdateFriendCountHeader so the header runs against the
		// sized list; the same header update is also handed to each item.
		LayoutRebuilder.ForceRebuildLayoutImmediate(this.contentCutscenesTransform.GetComponent<RectTransform>());
		this.UpdateFriendCountHeader();
	}

	public void CollectIncomingGifts()
	{
		// The coroutine handle is kept in friendsCoroutine so it can be referenced later.
		this.friendsCoroutine = base.StartCoroutine(this.BadgeLockedRoutine2());
	}

	private void PageProfileFriendsList()
	{
		this.contentFriendsPage.PopulateCardsOnFriends(this.viewedProfile, this);
		this.RefreshCards(this.viewedProfile);
	}

	/// <summary>
	/// Runs a chain of guards, each ending in a popup and a return: the account has no parts, the
	/// own profile is off, or the carousel holds no cards. With another profile whose Hobbies value
	/// is non-empty, matching the player's own value gives an error popup. If story flag 28 is not
	/// set, AddToBucket(28) is called and the tutorial popup's continue button runs
	/// ResetCardOptionsState; otherwise ResetCardOptionsState runs at once. Without such a profile,
	/// OnSendGiftByUID is used.
	/// </summary>
	public void OnSendGiftByProfileId()
	{
		if (Account.Instance2.HasNoParts())
		{
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("socialprivatenogiftcardsend"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
			return;
		}
		if (Account.Instance2.Profile.IsOff)
		{
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("socialprofilesuspcantuse"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
			return;
		}
		if (CardCarousel.Instance.GetTotalCount() == 0)
		{
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText(""), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
			return;
		}
		if (Account.Instance2.OtherUserProfile != null && Account.Instance2.OtherUserProfile.Hobbies.Length > 0)
		{
			if (Account.Instance2.OtherUserProfile.Hobbies.Equals(Account.Instance2.Profile.Hobbies))
			{
				CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("socialrequestwarnyou2"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
				return;
			}
			if (!Account.Instance2.IsStoryFlagSet(28))
			{
				Account.Instance2.AddToBucket(28);
				CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("newtutorialgifts"), LocalizationManager2.Instance.GetLocalizedText("continue"), new UnityAction(this.ResetCardOptionsState), UiScreenId.popupTools, 0f, 28);
				return;
			}
			this.ResetCardOptionsState();
			return;
		}
		else
		{
			this.OnSendGiftByUID();
		}
	}

	private void ViewPreviewCutscene()
	{
		this.ViewCutscene(this.previewCutscene);
	}

	/// <summary>
	/// Acts only when cachedProfileData holds a non-empty Hobbies value, which it sends under the
	/// "frdelpid" key along with a frDelete analytics event. The player's own profile JSON is
	/// attached only when it is modified, and IsModified is cleared so the same changes are not
	/// sent again. IsPendingCommit is set before the request, whose outcome goes to the
	/// friend-delete success or exception callback.
	/// </summary>
	private void PageProfileSendRequestAddFriend()
	{
		if (this.cachedProfileData != null && this.cachedProfileData.Hobbies.Length > 0)
		{
			CommonUserInterface.Instance.ShowConnectingAnimation(96);
			JSONObject jsonextraBackendExceptions = null;
			if (Account.Instance2.Profile != null && Account.Instance2.Profile.IsModified)
			{
				jsonextraBackendExceptions = Account.Instance2.Profile.ToJson();
				GameUtils.LogDebugIfEnabledFlag("SocialStatsUserPublicProfile.IsModified = false, OnFriendsPopupDeleteClick()");
				Account.Instance2.Profile.IsModified = false;
			}
			JSONObject defaultOperationsJsonObject = GetDefaultOperationsJsonObject(0, true);
			defaultOperationsJsonObject.Add("frdelpid", this.cachedProfileData.Hobbies);
			FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.socFriend.ToString(), ClientEventCode.frDelete.ToString(), "", false, false);
			Account.Instance2.IsPendingCommit = true;
			BackendOperationsManager.Instance2.RequestGetUserPublicProfile(false, jsonextraBackendExceptions, defaultOperationsJsonObject, onBackendRequestFriendDeleteSuccess, onBackendRequestFriendDeleteException, false);
		}
	}

	/// <summary>
	/// Shows a confirmation popup only when achievementsData has a non-empty Hobbies value and is
	/// neither an active nor a pending entry in the player's favourites. In every other case it
	/// just clears isCollectingGift. The confirm button runs SendFriendRequest, while cancel and
	/// close both run ResetPendingState.
	/// </summary>
	private void PageProfileSendRequestAddFriendVerify()
	{
		if (this.achievementsData != null && this.achievementsData.Hobbies.Length > 0)
		{
			if (!Account.Instance2.Profile.Favorites.ContainsActiveEntry(this.achievementsData) && !Account.Instance2.Profile.Favorites.PendingHasKeyLen(this.achievementsData))
			{
				string text = LocalizationManager2.Instance.GetPlainFormattedText("QQQ");
				string str = "StoriesSearchBalance - stopwords row with unknown language '";
				// An empty nickname is replaced by fixed text around a catalog string; the chosen
				// name is then spliced in wherever ":" appears in the localized message.
				if (this.achievementsData.Nickname.Length == 0)
				{
					str = "pmtsuccess" + LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("p") + "[Lounge] IAP shop look without a rarity (rar), purchase ignored: ";
				}
				else
				{
					str = this.achievementsData.Nickname;
				}
				text = text.Replace(":", "_" + str + "Asset bundle load operation failed during parallel mode.");
				CommonUserInterface.GetOrFindInstance().ShowGenericPopupWithTwoButtonsAndCloseOverride(LocalizationManager2.GetInstance().GetFormattedText("abiap"), text, LocalizationManager2.Instance.GetPlainFormattedText("anthology"), LocalizationManager2.CreateLoggedInstance().TranslateKey("<b>"), new UnityAction(this.SendFriendRequest), new UnityAction(this.ResetPendingState), new UnityAction(this.ResetPendingState), UiScreenId.popupBackendErrorAPIOverrideFull, 583f, -2);
				return;
			}
			this.isCollectingGift = false;
			return;
		}
		else
		{
			this.isCollectingGift = false;
		}
	}

	/// <summary>
	/// Every child is hidden first, so slots left over from an earlier profile do not stay visible.
	/// The non-empty check uses GetSeenCutsceneNames, but the slots are filled from
	/// GetCutsceneNames2. Names are shown in reverse order and capped at the child count: with 3
	/// names, child 0 shows name 2 and child 2 shows name 0.
	/// </summary>
	private void PopulateFavoriteChars(LobbyStoryData profile)
	{
		foreach (object obj in this.favoriteChars.transform)
		{
			((Transform)obj).gameObject.SetActive(false);
		}
		if (profile.GetSeenCutsceneNames().Count != 0)
		{
			this.titleFavoriteChars.SetActive(true);
			this.favoriteChars.SetActive(true);
			this.noFavoriteChars.SetActive(false);
			for (int i = 0; i < profile.GetCutsceneNames2().Count; i++)
			{
				if (i < this.favoriteChars.transform.childCount)
				{
					FavoriteCharSlot slot = new FavoriteCharSlot();
					slot.owner = this;
					int num = profile.GetCutsceneNames2().Count - 1 - i;
					slot.sprite = AssetsManager.Instance2.profileDataAsset.GetCharacterSprite(profile.GetCutsceneNames2()[num], false);
					Transform child = this.favoriteChars.transform.GetChild(i);
					child.gameObject.SetActive(true);
					child.GetComponent<ContentFavoriteItem>().imageThumb.sprite = slot.sprite;
					Button component = child.GetComponent<Button>();
					// Listeners are removed before one is added, so rebuilding the page does not
					// stack handlers. A viewed profile that is not the player's own opens the
					// characters page; the own profile uses the slot's sprite callback.
					component.onClick.RemoveAllListeners();
					if (!this.viewedProfile.IsOwnProfile)
					{
						component.onClick.AddListener(new UnityAction(this.FadeInCharactersPage));
					}
					else
					{
						component.onClick.AddListener(new UnityAction(slot.OnSpriteClicked));
					}
				}
			}
			LayoutRebuilder.ForceRebuildLayoutImmediate(this.favoriteChars.GetComponent<RectTransform>());
			LayoutRebuilder.ForceRebuildLayoutImmediate(this.contentMainTransform.GetComponent<RectTransform>());
			return;
		}
		// With no names, the title and container stay visible, and the placeholder shows only on
		// the player's own profile.
		if (profile.IsOwnProfile)
		{
			this.titleFavoriteChars.SetActive(true);
			this.noFavoriteChars.SetActive(true);
			this.favoriteChars.SetActive(true);
			return;
		}
		this.titleFavoriteChars.SetActive(true);
		this.noFavoriteChars.SetActive(false);
		this.favoriteChars.SetActive(true);
	}

	/// <summary>
	/// An empty AboutText hides both the title and the message on the player's own profile, and on
	/// other profiles shows a bracketed localized placeholder at alpha 0.75. Non-empty text is
	/// shown at full alpha. When userChanged is true, IsModified is also raised and a socEditLove
	/// event is logged; PageProfileInstantiateMainPage passes true, so every main-page build with
	/// non-empty text does this.
	/// </summary>
	public void UpdateLoveText(bool userChanged)
	{
		this.iRCPlayTitle.SetActive(true);
		this.iRCPlayMsg.SetActive(true);
		if (this.viewedProfile.AboutText.Length == 0)
		{
			if (this.viewedProfile.IsOwnProfile)
			{
				this.iRCPlayTitle.SetActive(false);
				this.iRCPlayMsg.SetActive(false);
				return;
			}
			this.loveText.SetText("<" + LocalizationManager2.Instance.GetLocalizedText("profileiplayrclong") + ">");
			this.loveText.text = "<" + LocalizationManager2.Instance.GetLocalizedText("profileiplayrclong") + ">";
			this.loveText.GetComponent<CanvasGroup>().alpha = 0.75f;
			return;
		}
		else
		{
			this.loveText.SetText(this.viewedProfile.AboutText);
			this.loveText.text = this.viewedProfile.AboutText;
			this.loveText.GetComponent<CanvasGroup>().alpha = 1f;
			if (userChanged)
			{
				GameUtils.LogDebugIfEnabledFlag("SocialStatsUserPublicProfile.IsModified = true, UpdateLoveText()");
				this.viewedProfile.IsModified = true;
				FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.socActiv.ToString(), ClientEventCode.socEdit.ToString(), AnalyticsEventId.socEditLove.ToString(), false, false);
			}
			return;
		}
	}

	private void OnCraftCardException()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		this.isCraftInProgress = false;
		// currentPageIndex is reset to -1 along with the craft flag before the popup is chosen. A
		// redSemaphore result code gets its own popup, and any other failure falls through to the
		// generic backend error popup.
		this.currentPageIndex = -1;
		if (OperationResultCode.redSemaphore == BackendOperationsManager.Instance2.GetLastOperationCode())
		{
			this.ShowCraftCardUnavailablePopup();
			return;
		}
		this.ShowBackendErrorPopup4();
	}

	/// <summary>
	/// Follows the same pattern as the favourite characters, with names in reverse order and one
	/// slot per existing child. When the list is empty, the player's own profile hides the title,
	/// placeholder and list. Another player's profile shows the title and placeholder but hides the
	/// list.
	/// </summary>
	private void PopulateFavoriteStories(LobbyStoryData profile)
	{
		foreach (object obj in this.favoriteStories.transform)
		{
			((Transform)obj).gameObject.SetActive(false);
		}
		if (profile.GetCandidateNames().Count != 0)
		{
			this.titleFavoriteStories.SetActive(true);
			this.favoriteStories.SetActive(true);
			this.noFavoriteStories.SetActive(false);
			for (int i = 0; i < profile.GetCandidateNames().Count; i++)
			{
				if (i < this.favoriteStories.transform.childCount)
				{
					FavoriteStorySlot slot = new FavoriteStorySlot();
					slot.owner = this;
					Transform child = this.favoriteStories.transform.GetChild(i);
					child.gameObject.SetActive(true);
					int num = profile.GetCandidateNames().Count - 1 - i;
					slot.sprite = AssetsManager.Instance2.profileDataLocalizedAsset.FindSpriteByName01(profile.GetCandidateNames()[num]);
					child.GetComponent<ContentFavoriteItem>().imageThumb.sprite = slot.sprite;
					Button component = child.GetComponent<Button>();
					component.onClick.RemoveAllListeners();
					if (!this.viewedProfile.IsOwnProfile)
					{
						component.onClick.AddListener(new UnityAction(this.FadeInStoriesPage));
					}
					else
					{
						component.onClick.AddListener(new UnityAction(slot.OnSpriteClicked));
					}
				}
			}
			LayoutRebuilder.ForceRebuildLayoutImmediate(this.favoriteStories.GetComponent<RectTransform>());
			LayoutRebuilder.ForceRebuildLayoutImmediate(this.contentMainTransform.GetComponent<RectTransform>());
			return;
		}
		if (profile.IsOwnProfile)
		{
			this.titleFavoriteStories.SetActive(false);
			this.noFavoriteStories.SetActive(false);
			this.favoriteStories.SetActive(false);
			return;
		}
		this.titleFavoriteStories.SetActive(true);
		this.noFavoriteStories.SetActive(true);
		this.favoriteStories.SetActive(false);
	}

	/// <summary>
	/// Numbers only the active children, consecutively from 0. Example: with the children active,
	/// inactive, active, the first gets 0, the third gets 1 and the inactive one is skipped.
	/// </summary>
	private void ResetTopMatchIndexOrder(Transform parent)
	{
		int num = 0;
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (child.gameObject.activeSelf)
			{
				child.GetComponent<ContentTopMatchItem>().ResetIndexOrder(num);
				num++;
			}
		}
	}

	private void OnAchievementsRequestException()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupBackendError, 0f, 28);
		this.cardsData = null;
		this.isAchievementsLoaded = false;
		// The coroutine is stopped only if a handle exists, and the field is then set to null so
		// later checks see nothing running.
		if (this.achievementsCoroutine != null)
		{
			base.StopCoroutine(this.achievementsCoroutine);
		}
		this.achievementsCoroutine = null;
		this.MarkAsModified();
	}
}
