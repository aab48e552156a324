/*
 * Handles the profile screen's player actions and shared refresh logic. Most actions open a
 * localized popup and act only from its button callbacks: deleting a favourite cutscene, crafting,
 * breaking or gifting a card, sending a friend request or message. Showing another player's theme,
 * fetching preview parts and cancelling a theme download all read and write the same fields:
 * downloadingThemeId, pendingThemeProfile, otherThemeCoroutine, isThemeDownloading and
 * currentThemeId. Together these fields decide whether a download in progress is kept, cancelled
 * or waited on. cachedProfileData, pendingGiftItem and the cardOptions texts hold a pending social
 * action, and both the gift-success path and the backend-error path clear them.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;


public partial class ProfileItem2 : MonoBehaviour
{
	/// <summary>
	/// Nothing is deleted here: the Yes button passes the three arguments unchanged to
	/// RemoveCutsceneFromLists, and No calls NoOpHandler.
	/// </summary>
	public void ConfirmCutsceneDelete(TextRecord cutscene, GameObject smallItemCutscene, GameObject mainCutsceneAnthology)
	{
		CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("areyousure"), LocalizationManager2.Instance.GetLocalizedText("mypmsg0"), LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), delegate
		{
			RemoveCutsceneFromLists(cutscene, smallItemCutscene, mainCutsceneAnthology);
		}, delegate
		{
			NoOpHandler();
		}, UiScreenId.popupQuitConfirm, 0f, 28);
	}

	public void OnHallOfFameHistoricalRankClick(LobbyStoryData profile)
	{
		string text = LocalizationManager2.Instance.GetLocalizedText("halloffameoriginalpositioninfo");
		// The localized text holds XXX and YYY placeholders, which are replaced by the italic
		// nickname and the italic rank.
		text = text.Replace("XXX", "<i>" + profile.Nickname + "</i>");
		string text2 = "";
		// A rank of 0 or more is shown as a number, so rank 0 prints "0". A negative rank, such as
		// -1, shows the localized "nastring" text.
		if (profile.HallOfFameRank >= 0)
		{
			text2 = profile.HallOfFameRank.ToString();
		}
		else
		{
			text2 = LocalizationManager2.Instance.GetLocalizedText("nastring");
		}
		text = text.Replace("YYY", "<i>" + text2 + "</i>");
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), text, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
	}

	private int GetExchangeTokenAmount(int cardId)
	{
		// Counts occurrences of the clamped slot index, not of the raw card id.
		return Account.Instance2.CountOccurrences2(GetClampedSlotIndex(cardId));
	}

	private void ApplyOtherPlayersPublicProfileTheme(LobbyStoryData profile)
	{
		try
		{
			// -1 means no theme to show. The index is read only for a non-null profile when
			// Revision is 1, and the fdppt balance flag forces it back to -1.
			int num = -1;
			if (profile != null && Account.Instance2.Revision == 1)
			{
				num = profile.GetPublicThemeIndex(Account.Instance2.Theme);
			}
			if (GameBalance.Instance != null && GameBalance.Instance.IsFdpptSet())
			{
				num = -1;
			}
			int appliedPublicProfileThemeIndex = GetAppliedPublicProfileThemeIndex();
			DropOpenThemeRequest();
			// True when the requested theme is the same one already being fetched for this same
			// profile, either waiting in a coroutine or in flight. In that case the download is
			// kept instead of being cancelled and started again.
			bool flag = num >= 0 && num == downloadingThemeId && (profile == pendingThemeProfile) && ((otherThemeCoroutine != null) || isThemeDownloading);
			if (!flag)
			{
				CancelOtherPlayersThemeDownload();
			}
			// With no theme to show, a previously applied theme is cleared, but only if one is
			// applied (index 0 or more).
			if (num < 0)
			{
				if (appliedPublicProfileThemeIndex >= 0)
				{
					ClearPublicProfileTheme(false);
				}
			}
			else
			{
				AssetPublicProfileTheme assetPublicProfileTheme = AssetLookup.FindPublicProfileTheme(num);
				// The theme is stored locally but may not be shown for this player, so the current
				// theme is removed rather than replaced.
				if (null != assetPublicProfileTheme && !CanShowOtherPlayersPublicProfileTheme(assetPublicProfileTheme))
				{
					if (appliedPublicProfileThemeIndex >= 0)
					{
						ClearPublicProfileTheme(false);
					}
				}
				else if (num == appliedPublicProfileThemeIndex)
				{
				}
				else if (null != assetPublicProfileTheme)
				{
					GameUtils.LogDebugIfEnabledFlag("ProfileItem2.ApplyOtherPlayersPublicProfileTheme(): theme " + num + " of another player's profile (" + Account.Instance2.Theme + " lobby), resident");
					ApplyPublicProfileTheme(assetPublicProfileTheme);
				}
				else
				{
					if (appliedPublicProfileThemeIndex >= 0)
					{
						ClearPublicProfileTheme(false);
					}
					if (!flag)
					{
						// Unity cannot start a coroutine on an inactive GameObject, so a closed
						// window skips the download.
						if (!base.gameObject.activeInHierarchy)
						{
							GameUtils.LogDebugIfEnabled("ProfileItem2.ApplyOtherPlayersPublicProfileTheme(): the window is closed, theme " + num + " of another player's profile is not downloaded");
						}
						else
						{
							GameUtils.LogDebugIfEnabledFlag("ProfileItem2.ApplyOtherPlayersPublicProfileTheme(): theme " + num + " of another player's profile (" + Account.Instance2.Theme + " lobby) downloads in the background");
							// The id and profile are stored so that a later call for the same
							// theme sees flag as true and leaves this download alone.
							downloadingThemeId = num;
							pendingThemeProfile = profile;
							otherThemeCoroutine = StartCoroutine(DownloadOtherPlayersPublicProfileTheme(num));
						}
					}
				}
			}
		}
		catch (Exception ex)
		{
			Exception exception = ex;
			GameUtils.LogException3(exception);
		}
	}

	private void RefreshFavoriteCutscenes2(LobbyStoryData profile)
	{
		// Every slot is hidden first, so slots beyond the new list stay hidden after a refresh.
		foreach (Transform item in favoriteCutscenes.transform)
		{
			item.gameObject.SetActive(false);
		}
		// Visibility depends on the title count, while the loop below runs over the name count.
		if (profile.GetCutsceneTitles().Count > 0)
		{
			titleFavoriteCutscenes.SetActive(true);
			favoriteCutscenes.SetActive(true);
			noFavoriteCutscenes.SetActive(false);
			List<string> list = profile.GetCutsceneNames();
			List<string> list2 = profile.GetCutsceneTitles();
			for (int m = 0; m < list.Count; m++)
			{
				// The number of child slots caps how many favourites are shown; extra names are
				// skipped.
				if (m >= favoriteCutscenes.transform.childCount)
				{
					continue;
				}
				string uniqueId = list[m];
				string uniqueId2 = "";
				// If the titles list is shorter than the names list, the thumbnail is looked up
				// with an empty title.
				if (m < list2.Count)
				{
					uniqueId2 = list2[m];
				}
				Sprite sprite = AssetsManager.Instance2.profileDataAsset.GetCutsceneThumbnail(uniqueId2);
				Transform transform2 = favoriteCutscenes.transform.GetChild(m);
				transform2.gameObject.SetActive(true);
				transform2.GetComponent<ContentFavoriteItem>().imageThumb.sprite = sprite;
				// The record is found by matching the name against entry titles in viewedProfile.
				// If nothing matches, Find returns null and that null is what the click handler
				// receives.
				TextRecord cutscene = viewedProfile.GetEntries().Find((TextRecord entry) => entry.Title == uniqueId);
				transform2.GetComponent<Button>();
				// Slots are reused on every refresh, so old listeners are removed; otherwise one
				// click would fire a handler for each past refresh.
				transform2.GetComponent<Button>().onClick.RemoveAllListeners();
				if (!viewedProfile.IsOwnProfile)
				{
					transform2.GetComponent<Button>().onClick.AddListener(delegate
					{
						OnCutsceneClick(cutscene);
					});
				}
				else
				{
					transform2.GetComponent<Button>().onClick.AddListener(delegate
					{
						ViewCutscene(cutscene);
					});
				}
			}
			// The layout is rebuilt at once so the sizes reflect the newly shown thumbnails in
			// this frame, first for the strip and then for the main content.
			LayoutRebuilder.ForceRebuildLayoutImmediate(favoriteCutscenes.GetComponent<RectTransform>());
			LayoutRebuilder.ForceRebuildLayoutImmediate(contentMainTransform.GetComponent<RectTransform>());
		}
		else if (profile.IsOwnProfile)
		{
			titleFavoriteCutscenes.SetActive(false);
			noFavoriteCutscenes.SetActive(false);
			favoriteCutscenes.SetActive(false);
		}
		else
		{
			titleFavoriteCutscenes.SetActive(true);
			noFavoriteCutscenes.SetActive(true);
			favoriteCutscenes.SetActive(false);
		}
	}

	private void ResetAfterBackendError()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupBackendError, 0f, 28);
		// Drops every pending social action (profile data, gift item and friends data) so a retry
		// starts from nothing.
		cachedProfileData = null;
		pendingGiftItem = null;
		friendsData = null;
		isCollectingGift = false;
		// The coroutine is stopped only if one exists, but the field is always cleared afterwards.
		if (friendsCoroutine != null)
		{
			StopCoroutine(friendsCoroutine);
		}
		friendsCoroutine = null;
		showingCardGiftAnimation = false;
		LobbyUserInterface.Instance.GetPopupCardOptions().ResetCustomMessageToFriend();
		cardOptionsNote = "";
		cardOptionsMessage = "";
		MarkAsModified();
	}

	public void OnReportProfileNegative()
	{
		// Acts only when viewing one's own profile with a non-empty headline.
		if (viewedProfile.IsOwnProfile && viewedProfile.Headline.Length > 0)
		{
			Account.Instance2.CountryCode = "";
		}
	}

	private void ShowCraftCardConfirm(int cardId)
	{
		// Message id 1390 has {card} and {token} placeholders. The token line is built from the
		// clamped slot index with amount 1.
		string text = LocalizationManager2.Instance.GetLocalizedTextById(1390).Replace("{card}", FormatCardNameItalic(cardId)).Replace("{token}", SceneLobbyManager2.ExchangeTokenLine(GetClampedSlotIndex(cardId), 1));
		GameUtils.LogDebugIfEnabledFlag("ProfileItem2: craft confirm popup (blueprint) for card " + cardId);
		CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("confirmtitle"), text, LocalizationManager2.Instance.GetLocalizedTextById(1389), LocalizationManager2.Instance.GetLocalizedText("cancel"), delegate
		{
			// Crafting starts only from the confirm button; Cancel calls ResetThemeIndex instead.
			TryCraftCard();
		}, delegate
		{
			ResetThemeIndex();
		}, UiScreenId.popupCraftCardConfirm, 0.25f, 28);
	}

	private void UpdateGradients()
	{
		// Without an applied theme there is nothing to tint, so both gradient lists are left as
		// they are.
		if (null == publicProfileTheme)
		{
			return;
		}
		for (int i = 0; i < gradientsTop.Count; i++)
		{
			ApplyGradientToPreview(gradientsTop[i]);
		}
		for (int j = 0; j < gradientsBottom.Count; j++)
		{
			ApplyGradientToPreview(gradientsBottom[j]);
		}
	}

	public void ViewCardCutscene()
	{
		// The card id comes from the event dispatcher, and a throwaway TextRecord is built from it
		// to play the cutscene.
		int num = EventDispatcher.Instance.GetIntDataC();
		IncrementSettings card = CardCarousel.Instance.FindStatByIdBis(num);
		TextRecord cutscene = new TextRecord();
		cutscene.Title = JsonRecordTable.Instance.ReadEnvText(num);
		string texturePath = AssetLookup.GetEnvironmentIdForCardBody(num);
		// A non-empty environment id replaces the title read from the record table.
		if (texturePath.Length > 0)
		{
			cutscene.Title = texturePath;
		}
		cutscene.SectionCount = 2;
		// A non-empty note set through the card options takes priority over the card's display
		// name as the category.
		if (cardOptionsNote.Length > 0)
		{
			cutscene.Category = cardOptionsNote;
		}
		else
		{
			cutscene.Category = card.DisplayName;
		}
		cutscene.Label = JsonRecordTable.Instance.ReadMidText(num);
		cutscene.BaseIndex = JsonRecordTable.Instance.ReadAntCount(num);
		// RecordVersion is always one above BaseIndex, so a BaseIndex of 3 gives 4.
		cutscene.RecordVersion = cutscene.BaseIndex + 1;
		int num2 = JsonRecordTable.Instance.ReadEpiValue(num);
		int num3 = AssetLookup.GetSupplementaryPackIndex(num);
		// A supplementary pack index of 0 or more replaces the epi value in Detail.
		if (num3 >= 0)
		{
			num2 = num3;
		}
		// For example, an eps value of 5 and num2 of 7 give the Detail "abs5asp7".
		cutscene.Detail = "abs" + JsonRecordTable.Instance.ReadEpsValue(num) + "asp" + num2;
		cutscene.Body = "abs" + JsonRecordTable.Instance.ReadMpsValue(num) + "asp" + JsonRecordTable.Instance.ReadMpiValue(num);
		cutscene.Placement = card;
		ViewCutscene(cutscene);
	}

	private void CheckThemeLoadingState()
	{
		// There is nothing to check when no theme is pending or while its download coroutine is
		// still running.
		if (currentThemeId < 0 || themeDownloadCoroutine != null)
		{
			return;
		}
		// Both branches end the wait the same way: the theme is now available, or the asset
		// manager has gone idle without it. The page state is reset only when the active request
		// is for this theme.
		if (AssetLookup.HasPublicProfileTheme(currentThemeId))
		{
			if (activeThemeRequestId == currentThemeId)
			{
				ResetPageState();
			}
			currentThemeId = -1;
		}
		else if (!AssetsManager.Instance2.IsBusy())
		{
			if (activeThemeRequestId == currentThemeId)
			{
				ResetPageState();
			}
			currentThemeId = -1;
		}
	}

	private void ShowShareRequestConfirm()
	{
		// Acts only when a cached profile exists with non-empty Hobbies.
		if (cachedProfileData != null && cachedProfileData.Hobbies.Length > 0)
		{
			string text = LocalizationManager2.Instance.GetLocalizedText("socialrequestsharegbody");
			string text2 = "";
			// An empty nickname is shown as the localized short name title in angle brackets.
			if (cachedProfileData.Nickname.Length == 0)
			{
				text2 = "<" + LocalizationManager2.Instance.GetLocalizedText("profilenametitleshort") + ">";
			}
			else
			{
				text2 = cachedProfileData.Nickname;
			}
			text = text.Replace("XXX", "<i>" + text2 + "</i>");
			// YYY becomes the shipping amount, which depends on game pass ownership, followed by
			// an emoji constant.
			text = text.Replace("YYY", GameBalance.Instance.GetShippingAmount(Account.Instance2.OwnsGamePass()) + AppConfig.Asset2EmojiIndex108);
			CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("areyousure"), text, LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), delegate
			{
				SendFriendRequest();
			}, delegate
			{
				NoOpHandler();
			}, UiScreenId.popupQuitConfirm, 0f, 28);
		}
	}

	public void OnPublicProfileNicknameEdit()
	{
		CommonUserInterface.Instance.ShowPopupProfileNickNameInput();
	}

	public void OnProfileThemePreviewsEndReached(int previewPart)
	{
		try
		{
			if (GameBalance.Instance != null && GameBalance.Instance.IsFdpptSet())
			{
				GameUtils.LogDebugIfEnabled("ProfileItem2.OnProfileThemePreviewsEndReached(): public profile themes are disabled by the balance (fdppt), preview part " + previewPart + " skipped");
				return;
			}
			// Only one preview part downloads at a time; later requests are dropped, not queued.
			if (downloadingPreviewPart >= 0)
			{
				GameUtils.LogDebugIfEnabledFlag("ProfileItem2.OnProfileThemePreviewsEndReached(): preview part " + downloadingPreviewPart + " is already on its way");
				return;
			}
			// Called first so that a theme load that has already ended clears currentThemeId and
			// stops blocking the preview download.
			CheckThemeLoadingState();
			if (currentThemeId >= 0)
			{
				GameUtils.LogDebugIfEnabledFlag("ProfileItem2.OnProfileThemePreviewsEndReached(): theme " + currentThemeId + " is still loading, preview part " + previewPart + " waits for it");
			}
			else
			{
				// The coroutine started below needs an active GameObject.
				if (!base.gameObject.activeInHierarchy)
				{
					return;
				}
				GameUtils.LogDebugIfEnabledFlag("ProfileItem2.OnProfileThemePreviewsEndReached(): the list reached its last loaded row, preview part " + previewPart + " downloads");
				StartGiftCoroutine(previewPart, false);
			}
		}
		catch (Exception ex)
		{
			Exception exception = ex;
			GameUtils.LogException3(exception);
		}
	}

	public void OnContinueToSendSimpleMessage()
	{
		// The same Hobbies guard as the share request; the message is shown in italics for
		// confirmation.
		if (cachedProfileData != null && cachedProfileData.Hobbies.Length > 0)
		{
			CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("socialmessagetitleconfirm"), "<i>" + cardOptionsMessage + "</i>", LocalizationManager2.Instance.GetLocalizedText("socialmessagebuttonconfirm"), OnContinueToSendSimpleMessagePositive, OnContinueToSendSimpleMessageNegative, UiScreenId.popupQuitConfirm, 0f, 28);
		}
	}

	private void CancelOtherPlayersThemeDownload()
	{
		// A download still waiting in its coroutine is stopped and finished at once.
		if (otherThemeCoroutine != null)
		{
			StopCoroutine(otherThemeCoroutine);
			otherThemeCoroutine = null;
			downloadingThemeId = -1;
			pendingThemeProfile = null;
			StopGiftCollecting();
			GameUtils.LogDebugIfEnabledFlag("ProfileItem2.CancelOtherPlayersPublicProfileThemeDownload(): the waiting download of another player's theme is cancelled");
		}
		else if (isThemeDownloading)
		{
			downloadingThemeId = -1;
			pendingThemeProfile = null;
			if ((null != AssetsManager.Instance2) && AssetsManager.Instance2.IsBusy())
			{
				GameUtils.LogDebugIfEnabledFlag("ProfileItem2.CancelOtherPlayersPublicProfileThemeDownload(): aborting the in-flight download of another player's theme");
				isMessageSending = true;
				AssetsManager.Instance2.ForceStopAllOperations();
			}
			else
			{
				isThemeDownloading = false;
				isMessageSending = false;
				StopGiftCollecting();
			}
		}
	}

	private void ForwardCustomMessage(string message)
	{
		ShowRandomCharPopup(message);
	}

	public void OnBackendRequestSendGiftCardSuccess()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		LobbyUserInterface.Instance.ShowLetterDisappearAnimation("");
		// If the response has no frsendhres field, the result code defaults to 2.
		int resultCode = 2;
		Account.Instance2.Profile.IsModified = true;
		if (((JSONNode)Account.Instance2.ProfileData)["frsendhres"] != null)
		{
			resultCode = ((JSONNode)Account.Instance2.ProfileData)["frsendhres"].AsInt;
		}
		int num = -1;
		if (((JSONNode)Account.Instance2.ProfileData)["frsendhres2"] != null)
		{
			num = ((JSONNode)Account.Instance2.ProfileData)["frsendhres2"].AsInt;
		}
		// A frsendhres2 value of 0 or more wins over the result code. Its text shows in an
		// "important" popup, and both buttons acknowledge it.
		if (num >= 0)
		{
			CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("socialrequestsharegr" + num), LocalizationManager2.Instance.GetLocalizedText("ok"), delegate
			{
				OnGiftSendResultAcknowledged();
			}, delegate
			{
				OnGiftSendResultAcknowledged();
			}, UiScreenId.popupEnergyHint, 0f, 28);
		}
		else if (resultCode < 10)
		{
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("congratstitle"), LocalizationManager2.Instance.GetLocalizedText("socialrequestsharegr" + resultCode), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
			BadgeUnlockTracker.Instance.UnlockSocialBadge(2);
			BadgeUnlockTracker.Instance.UnlockNinthBadgeIfComplete();
			BadgeUnlockTracker.Instance.MarkProfileModifiedOnBadgeMismatch();
			cachedProfileData = null;
			pendingGiftItem = null;
		}
		else
		{
			CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("socialrequestsharegr" + resultCode), LocalizationManager2.Instance.GetLocalizedText("ok"), delegate
			{
				OnGiftSendResultAcknowledged();
			}, delegate
			{
				OnGiftSendResultAcknowledged();
			}, UiScreenId.popupEnergyHint, 0f, 28);
		}
		// Whatever the outcome, the cards and badges sections are refreshed and the message texts
		// are cleared.
		OnNeedToUpdateCollectedCardsSection();
		OnNeedToUpdatedBadgesSection();
		LobbyUserInterface.Instance.GetPopupCardOptions().ResetCustomMessageToFriend();
		cardOptionsMessage = "";
		cardOptionsNote = "";
	}

	private void ResetPageItems(GameObject page)
	{
		// Pages are matched by GameObject name. For each page the profile's list is reset before
		// its grid items.
		if (page.name == contentCharactersPage.name)
		{
			viewedProfile.ResetCutsceneList();
			foreach (Transform item in contentCharactersTransform)
			{
				item.GetComponent<ContentGridItem>().ResetItem();
			}
			UpdateHeaderStatus(ContentCategory.Char);
		}
		if (page.name == contentStoriesPage.name)
		{
			viewedProfile.ResetFavoriteStoriesDirty();
			foreach (Transform item2 in contentStoriesTransform)
			{
				item2.GetComponent<ContentGridItem>().ResetItem();
			}
			UpdateHeaderStatus(ContentCategory.Story);
		}
		if (page.name == contentCutscenesPage.name)
		{
			viewedProfile.ResetOptionsList();
			foreach (Transform item3 in contentCutscenesTransform)
			{
				// Cutscene items are nested inside their rows, so they are gathered with
				// GetComponentsInChildren. This page gets no header update.
				ContentCusceneSmallItem[] componentsInChildren = item3.GetComponentsInChildren<ContentCusceneSmallItem>();
				foreach (ContentCusceneSmallItem contentCusceneSmallItem in componentsInChildren)
				{
					contentCusceneSmallItem.ResetItem();
				}
			}
		}
		if (page.name == contentWishedCardsPage.name)
		{
			Account.Instance2.FlushPendingProfileUpdates();
			foreach (Transform item4 in contentWishedCardsPageTransform)
			{
				item4.GetComponent<ContentCardItem>().ResetItem();
			}
			UpdateHeaderStatus(ContentCategory.Card);
		}
	}

	public void OnPublicProfileCredoEdit()
	{
		CommonUserInterface.Instance.ShowPopupProfileCredoInput();
	}

	private void ConfirmCardBreak()
	{
		// The card is removed from the wished list locally and marked for commit, then the view
		// reloads.
		int cardIndex = selectedCardId;
		Account.Instance2.RemoveWishedCard(cardIndex);
		Account.Instance2.IsPendingCommit = true;
		ReloadProfileView();
	}

	public void OnCardBreakPositive()
	{
		// The break request goes out only for a selected card that exists with a Duration above 0;
		// otherwise nothing happens and no popup is shown.
		if (selectedCardId >= 0 && CardCarousel.Instance.FindStatByIdBis(selectedCardId) != null && CardCarousel.Instance.FindStatByIdBis(selectedCardId).Duration > 0)
		{
			CommonUserInterface.Instance.ShowConnectingAnimation(96);
			BackendOperationsManager.Instance2.RequestBreakCard(onBackendRequestBreakCardSuccess, onBackendRequestBreakCardException, selectedCardId);
		}
	}

	public void ShowProfileMessages()
	{
		// The coroutine starts only when notifications are pending.
		if (NotificationQueue2.Instance.CountPending() > 0)
		{
			cardOptionsCoroutine = StartCoroutine(PendingFriendRoutine2());
		}
	}

	public void OnGenericDoNothing()
	{
		
	}
}
