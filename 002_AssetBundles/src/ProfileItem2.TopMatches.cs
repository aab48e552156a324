/*
 * Runs the profile screen's handlers: badge popups that list top-percent entries, rebuilding of
 * top-match rows, random-profile requests, gift and friend actions, and the back flow of the
 * profile-theme picker with its free-change quota. The handlers share instance state:
 * viewedProfile, cachedProfileData, pendingGiftItem, the badgeIds and themeNames sets, and the
 * theme indices, plus static fields that other classes can read. Most paths end in a
 * CommonUserInterface popup with text from LocalizationManager2. Card actions set the carousel
 * filter back to none before they select or show cards. Friend actions set cachedProfileData and
 * pendingGiftItem to null when they finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class ProfileItem2 : MonoBehaviour
{
	/// <summary>
	/// Builds one popup for a badge, with the title key taken from SampleCount and a comma list of
	/// the cards that have a qualifying TopPercent. For example, points with TopPercent 5, 0 and 40
	/// give "Name1 (top 5%), Name3 (40%)." Only the first listed card carries the localized "top"
	/// word. A null lookup shows nothing.
	/// </summary>
	public void OnAchievementClick(ThresholdLookup lookup)
	{
		if (null != lookup)
		{
			string BadgeTitle = LocalizationManager2.Instance.GetLocalizedText("socialachievtitletype" + lookup.SampleCount);
			string Message = LocalizationManager2.Instance.GetLocalizedText("socialachievtypedesc") + "\n\n";
			int Ctr = 0;
			for (int i = 0; i < lookup.Points.Count; ++i)
			{
				// Only values from 1 to 100 are listed. Skipped points do not advance Ctr, so the
				// separator and the "top" prefix follow the listed cards rather than the raw
				// index.
				if (0 < lookup.Points[i].TopPercent && 101 > lookup.Points[i].TopPercent)
				{
					if (0 < Ctr)
					{
						Message += ", ";
					}
					string CardName = AssetLookup.LookupLocalizedText(
					                     "anthology" + lookup.Points[i].PreviewIndex.ToString(), "anthologiestitle",
					                     LanguageManager.Instance.GetSelectedLanguage()
					                 );
					if (0 == Ctr)
					{
						Message += CardName + " (" + LocalizationManager2.Instance.GetLocalizedText("socialtop").ToLowerInvariant() + " " + lookup.Points[i].TopPercent.ToString() + "%)";
					}
					else
					{
						Message += CardName + " (" + lookup.Points[i].TopPercent.ToString() + "%)";
					}
					++Ctr;
				}
			}
			// The full stop is added only when at least one card was listed. With none, the
			// message is just the description followed by two line breaks.
			if (0 < Ctr)
			{
				Message = Message + ".";
			}
			// Ctr picks the popup's last argument in bands of eight. More than 64 cards pass 16,
			// 57 to 64 pass 17, and so on down to 28 for 16 or fewer. For example, 30 cards fall
			// in the 25 to 32 band and pass 22.
			if (64 < Ctr)
			{
				CommonUserInterface.Instance.ShowGenericPopup(BadgeTitle, Message, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupQuitConfirm, 0.0f, 16);
			}
			else if (56 < Ctr)
			{
				CommonUserInterface.Instance.ShowGenericPopup(BadgeTitle, Message, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupQuitConfirm, 0.0f, 17);
			}
			else if (48 < Ctr)
			{
				CommonUserInterface.Instance.ShowGenericPopup(BadgeTitle, Message, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupQuitConfirm, 0.0f, 18);
			}
			else if (40 < Ctr)
			{
				CommonUserInterface.Instance.ShowGenericPopup(BadgeTitle, Message, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupQuitConfirm, 0.0f, 19);
			}
			else if (32 < Ctr)
			{
				CommonUserInterface.Instance.ShowGenericPopup(BadgeTitle, Message, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupQuitConfirm, 0.0f, 20);
			}
			else if (24 < Ctr)
			{
				CommonUserInterface.Instance.ShowGenericPopup(BadgeTitle, Message, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupQuitConfirm, 0.0f, 22);
			}
			else if (16 < Ctr)
			{
				CommonUserInterface.Instance.ShowGenericPopup(BadgeTitle, Message, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupQuitConfirm, 0.0f, 25);
			}
			else
			{
				CommonUserInterface.Instance.ShowGenericPopup(BadgeTitle, Message, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupQuitConfirm, 0.0f, 28);
			}
		}
	}

	public static bool profileWindowActive;

	public static int unlockCardWithSpecialCurrencyResult;

	public static int upgradeToGiftCardResult;
	/// <summary>
	/// The craft-card results start at -1, while the other static results start at their type
	/// defaults.
	/// </summary>
	public static int craftCardResult = -1;
	public static int craftCardResultId = -1;
	public static int craftCardResultMode;

	public static int breakCardsResult;
	/// <summary>
	/// These two statics start as empty collections rather than null.
	/// </summary>
	public static List<int> breakCardSpecialCurrenciesReward = new List<int>();
	public static bool expandCollectedCardsByDefault;
	public static int selectedHallOfFameLanguageFilter;
	public static SimpleJSON.JSONArray backendMessagingHistoryJSONArrayResponse = new SimpleJSON.JSONArray();
	public static bool expandBadgesByDefault;

	public void OnApplicationFocusBasicSyncStart()
	{
		LobbyUserInterface.Instance.GetPopupCardOptions().IsActive();
	}

	/// <summary>
	/// Clears the note and message, takes the other user's profile as cachedProfileData and
	/// switches to send-by-profile-id mode. The carousel is reloaded without a filter only when a
	/// filter is active, and this happens before ShowCardOptionsOrDownload runs.
	/// </summary>
	void ResetCardOptionsState()
	{
		LobbyUserInterface.Instance.GetPopupCardOptions().ResetCustomMessageToFriend();
		cardOptionsNote = "";
		cardOptionsMessage = "";
		cachedProfileData = Account.Instance2.OtherUserProfile;
		cardViewMode = GiftCardAction.sendGiftCardByProfileId;
		if (CardCarousel.Instance.GetFilterModeRef() != CardsFilter.cardsFilterNone)
		{
			CardCarousel.Instance.LoadCards(
				CardsFilter.cardsFilterNone, -1, -1);
		}
		ShowCardOptionsOrDownload();
	}

	void ShowNoMoreDiamondsPopup()
	{
		// The purchasing view is filtered to hard currency before the popup opens, so it is
		// already set when the yes callback runs. Declining goes to NoOpHandler.
		CommonUserInterface.Instance.GetPurchasingViewManager().SetResourcesFilter(CurrencyType2.hardCurrency);
		CommonUserInterface.Instance.ShowGenericPopupTwoOverride(
		    LocalizationManager2.Instance.GetLocalizedText("holdontitle"),
		    LocalizationManager2.Instance.GetLocalizedText("nomorediamonds"),
		    LocalizationManager2.Instance.GetLocalizedText("yes"), 
		    NotifyLobbyNotEnoughEnergy,
		    NoOpHandler, 
		    UiScreenId.popupNotEnoughHardCurrency,
		    0.0f, 28
		);
	}

	public void OnCutsceneRenameClick(GameObject cutsceneItem)
	{
		CommonUserInterface.Instance.ShowPopupProfileSaveCutsceneInput();
		// Keeps the tapped item in cutsceneItemObject so it is available while the input popup is
		// open.
		cutsceneItemObject = cutsceneItem;
	}

	void FadeInCharactersPage2()
	{
		FadeIn(contentCharactersPage);
	}

	void PrepareLoadingTransition()
	{
		// Swaps to the cutscene close button and clears any open popup and the connecting
		// animation. It then registers ShowCutsceneView on the fader so the view appears once the
		// fade completes. Music is stopped and the pending item index is reset.
		closeButton.gameObject.SetActive(false);
		closeButtonCutscenes.gameObject.SetActive(true);
		CommonUserInterface.GetOrFindInstance().CloseNoButtonsPopup();
		CommonUserInterface.GetOrFindInstance().HideConnectingAnimation();
		CommonUserInterface.GetOrFindInstance().GetFader().FadeIn(ShowCutsceneView);

		AudioManager.GetSnapshotInstance().KillMusic("[LoadingTheme] drop notice without a marked theme, dropped", 258f);
		ResetPendingItemIndex();
	}

	void TryProceedAfterDownload()
	{
		downloadRetryCount += 1;
		// Once downloadRetryCount reaches AppConfig.PageSize, this logs a weak-signal analytics
		// event, sets the count to 1 and shows a one-button popup whose button calls
		// DownloadAssetBundleFolder. Below that limit the download starts directly.
		if (downloadRetryCount >= AppConfig.PageSize)
		{
			CommonUserInterface.Instance.HideConnectingAnimation();
			FirebaseAnalyticsManager.FetchInstance().LogParallelEvent(
				true,
				TelemetryEventCode.mntActiv.ToString(),
				ClientEventCode.WEAK_SIGNAL.ToString(), 
				AnalyticsEventId.FEATURE_UNAVAILABLE.ToString(),
				true,
				true
			);
			downloadRetryCount = 1;
			CommonUserInterface.Instance.ShowOneButtonPositivePopupWithoutBlock(
			                   LocalizationManager2.Instance.GetPlainFormattedText(" "),
			                   LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog(" "),
			                   LocalizationManager2.CreateLoggedInstance().TranslateKey("loungenotavailable"),
			                   DownloadAssetBundleFolder, UiScreenId.none, 1140f, -62);
			return;
		}

		DownloadAssetBundleFolder();
	}

	void AddFriendFromPendingId()
	{
		// Sends a friend request with viewedProfile.Hobbies as the id and hides the add-friend
		// button. Nothing happens unless IsOwnProfile is set and the value is non-empty.
		if (viewedProfile.IsOwnProfile && viewedProfile.Hobbies.Length > 0)
		{
			OnAddFriendByProfileId(viewedProfile.Hobbies);
			avatarHeader.addFriendButton.gameObject.SetActive(false);
		}
	}

	void OnAllCollectableCardsDownloaded()
	{
		// If an earlier failure is flagged and the current card is not locked, the failure path
		// runs again instead of showing options. Otherwise the flag is cleared, the theme loader
		// event is dispatched, popups and the spinner are hidden, and the options are shown.
		if (cardDownloadFailed && !(CardCarousel.Instance.IsCurrentCardLocked()))
		{
			GameUtils.LogDebugIfOn("ProfileItem2.OnAllCollectableCardsDownloadSuccess(): the pool ended but the scroll index card is still not resident");
			OnCardDownloadFailed();
			return;
		}
		cardDownloadFailed = false;
		EventDispatcher.Instance.Dispatch(onLiveProfileThemesLoaderStart, 0.0f);
		CommonUserInterface.Instance.HideGenericPopupNoButtons();
		CommonUserInterface.Instance.HideConnectingAnimation();
		ResetPendingItemIndex();
		ShowCardOptionsOrDownload();
	}

	/// <summary>
	/// Fills hiddenRoot with one ContentTopMatchItem for each entry that the profile does not
	/// already contain. Shown entries are tracked by ChainText in themeNames when isOngoing is
	/// true, or in badgeIds when it is false. When keepExisting is false, the tracking set is
	/// cleared and all rows are destroyed. When it is true, inactive rows are shown again and only
	/// new entries get rows.
	/// </summary>
	void RebuildTopMatchRows(LobbyStoryData profileData, GameObject randomRoot, GameObject hiddenRoot, bool isOngoing = false, bool keepExisting = false)
	{
		bool _isOngoing = isOngoing;
		LobbyStoryData profile = profileData;
		GameObject topmatchRandom = randomRoot;
		GameObject topmatchhidden = hiddenRoot;
		if (keepExisting)
		{
			// Hidden rows exist only on another player's profile, where each row gets a hide
			// button, so only that case turns them back on.
			if (!profile.IsOwnProfile)
			{
				for (int childIndex = 0; childIndex < topmatchhidden.transform.childCount; ++childIndex)
				{
					Transform currentChild = topmatchhidden.transform.GetChild(childIndex);
					if (!currentChild.gameObject.activeSelf)
					{
						currentChild.gameObject.SetActive(true);
						currentChild.GetComponent<ContentTopMatchItem>().ResetOnUnhide();
					}
				}
			}
		}
		else
		{
			if (_isOngoing)
			{
				themeNames.Clear();
			}
			else
			{
				badgeIds.Clear();
			}

			while (0 < topmatchhidden.transform.childCount)
			{
				// DestroyImmediate is used so that childCount drops inside the loop. Destroy
				// removes children only at the end of the frame, so this while loop would never
				// end.
				DestroyImmediate(topmatchhidden.transform.GetChild(0).gameObject);
			}
		}

		// Both roots start hidden and are switched on only when there are entries to show.
		topmatchRandom.SetActive(false);
		topmatchhidden.SetActive(false);

		List<TextJoiner> limitedTopMatchProfiles = new List<TextJoiner>();

		if (_isOngoing)
		{
			limitedTopMatchProfiles = profile.GetSecondaryMatches();
		}
		else
		{
			limitedTopMatchProfiles = profile.GetTopMatches();
		}

		if (0 != limitedTopMatchProfiles.Count)
		{
			// The viewport margins are computed once and passed to every row.
			Vector2 ContentRect = CalculateViewportUpDownMargins(mainScrollView);

			topmatchRandom.SetActive(true);
			topmatchhidden.SetActive(true);
			// On the player's own profile with nothing to display, the roots stay hidden even
			// though the list is non-empty.
			if (!profile.HasTopMatchesToDisplay(_isOngoing) && profile.IsOwnProfile)
			{
				topmatchRandom.SetActive(false);
				topmatchhidden.SetActive(false);
			}

			// During an incremental rebuild this counts entries in list order, so each new row is
			// moved to its entry's position in the list. Rows already shown advance the count
			// without moving. For example, A already shown and B new puts B at sibling index 1.
			int actualOrderIndex = 0;
			for (int j = 0; j < limitedTopMatchProfiles.Count; ++j)
			{
				// The index and entry are copied into per-iteration locals so each lambda captures
				// its own entry.
				int myJIndex = j;
				TextJoiner myProfileTopMatchEntry = limitedTopMatchProfiles[myJIndex];

				if (!profile.ContainsTopMatchEntry(myProfileTopMatchEntry, _isOngoing))
				{
					if (keepExisting)
					{
						if (_isOngoing)
						{
							// The set lookup keeps an entry that is already on screen from getting
							// a second row.
							if (!themeNames.Contains(myProfileTopMatchEntry.ChainText()))
							{
								GameObject go = Instantiate(topMatchItem, topmatchhidden.transform);
								go.GetComponent<ContentTopMatchItem>().SetContent(myProfileTopMatchEntry, ContentRect, profile, () => OnTopMatchEntryClick(go), () => OnAssetNameClick(myProfileTopMatchEntry));
								themeNames.Add(myProfileTopMatchEntry.ChainText());
								if (!profile.IsOwnProfile)
								{
									Button hide = go.GetComponent<ContentTopMatchItem>().hide;
									hide.onClick.AddListener(() => OnTopMatchEntryHide(myProfileTopMatchEntry));
									hide.onClick.AddListener(() => TopMatchTimerHide(go));

									if (keepExisting)
									{
										go.transform.SetSiblingIndex(actualOrderIndex);
										++actualOrderIndex;
									}
								}
							}
							else
							{
								++actualOrderIndex;
							}
						}
						else
						{
							if (!badgeIds.Contains(myProfileTopMatchEntry.ChainText()))
							{
								GameObject go = Instantiate(topMatchItem, topmatchhidden.transform);
								go.GetComponent<ContentTopMatchItem>().SetContent(myProfileTopMatchEntry, ContentRect, profile, () => OnTopMatchEntryClick(go), () => OnAssetNameClick(myProfileTopMatchEntry));
								badgeIds.Add(myProfileTopMatchEntry.ChainText());
								if (!profile.IsOwnProfile)
								{
									Button hide = go.GetComponent<ContentTopMatchItem>().hide;
									hide.onClick.AddListener(() => OnTopMatchEntryHide(myProfileTopMatchEntry));
									hide.onClick.AddListener(() => TopMatchTimerHide(go));

									if (keepExisting)
									{
										go.transform.SetSiblingIndex(actualOrderIndex);
										++actualOrderIndex;
									}
								}
							}
							else
							{
								++actualOrderIndex;
							}
						}

						// Skips the fresh-build code below, which must not run for incremental
						// rebuilds.
						continue;
					}

					// Fresh-build path. keepExisting is always false here, so the sibling move
					// below never runs and rows keep their creation order.
					GameObject newEntry = Instantiate(topMatchItem, topmatchhidden.transform);
					newEntry.GetComponent<ContentTopMatchItem>().SetContent(myProfileTopMatchEntry, ContentRect, profile, () => OnTopMatchEntryClick(newEntry), () => OnAssetNameClick(myProfileTopMatchEntry));
					if (_isOngoing)
					{
						themeNames.Add(myProfileTopMatchEntry.ChainText());
					}
					else
					{
						badgeIds.Add(myProfileTopMatchEntry.ChainText());
					}

					if (!profile.IsOwnProfile)
					{
						Button hide = newEntry.GetComponent<ContentTopMatchItem>().hide;
						hide.onClick.AddListener(() => OnTopMatchEntryHide(myProfileTopMatchEntry));
						hide.onClick.AddListener(() => TopMatchTimerHide(newEntry));

						if (keepExisting)
						{
							newEntry.transform.SetSiblingIndex(actualOrderIndex);
							++actualOrderIndex;
						}
					}
				}
			}

			// Empty padding items are added only for another player's profile during an
			// incremental rebuild.
			if (!profile.IsOwnProfile & keepExisting)
			{
				AddEmptyItemsToReachTargetCount(topmatchhidden.transform);
			}

			UpdateTopMatchHiddenState(profile, _isOngoing);

			// Forces layout now so the row list and the main content have correct sizes in this
			// frame rather than after the next layout pass.
			UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(topmatchhidden.GetComponent<RectTransform>());
			UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(contentMainTransform.GetComponent<RectTransform>());
		}
		else
		{
			// With no entries, another player's profile hides both random roots plus the matching
			// hidden root. The player's own profile hides both hidden roots plus the matching
			// random root.
			if (!profile.IsOwnProfile)
			{
				topMatchOngoingHiddenRandom.SetActive(false);
				topMatchHiddenRandom.SetActive(false);
				if (_isOngoing)
				{
					topMatchOngoingHidden.SetActive(false);
				}
				else
				{
					topMatchHidden.SetActive(false);
				}
			}
			else
			{
				topMatchOngoingHidden.SetActive(false);
				topMatchHidden.SetActive(false);
				if (_isOngoing)
				{
					topMatchOngoingHiddenRandom.SetActive(false);
				}
				else
				{
					topMatchHiddenRandom.SetActive(false);
				}
			}

			UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(topmatchhidden.GetComponent<RectTransform>());
			UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(contentMainTransform.GetComponent<RectTransform>());
		}
	}

	void AddProfileThemePreviewRow(int previewIndex)
	{
		AssetPublicProfileThemePreview myThemePreview = AssetLookup.FindPublicProfileThemePreview(previewIndex);

		// A missing preview, or one that fails ValidateRibbonsStrict, is logged and has its bundle
		// assets destroyed if it was loaded, and an error popup is shown. Nothing is added to the
		// picker in that case.
		if (null == myThemePreview || !myThemePreview.ValidateRibbonsStrict())
		{
			GameUtils.LogDebugIfEnabled("ProfileItem2.AddProfileThemePreviewRows(): preview part " + previewIndex + " did not arrive with its art (resident: " + (null != myThemePreview) + ")");
			if (null != myThemePreview)
			{
				AssetsManager.Instance2.DestroyAssetBundleAssets(
					AssetBundleKind.AssetBundlePublicProfileThemePreview, previewIndex
				);
			}
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("cdnerror"),
			                   LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0.0f, 28);
			return;
		}

		// A preview that arrives while the themes page is missing or inactive is skipped without
		// adding it.
		if (null == contentProfileThemesPage || !contentProfileThemesPage.gameObject.activeInHierarchy)
		{
			GameUtils.LogDebugIfEnabledFlag("ProfileItem2.AddProfileThemePreviewRows(): preview part " + previewIndex + " arrived after the picker closed, its next open lists it");
			return;
		}
		contentProfileThemesPage.AddThemePreviewPart(myThemePreview, GetAppliedPublicProfileThemeIndex());
	}

	void SendGiftToSelectedProfile()
	{
		// The selected id is saved before the carousel reload so the same card can be selected
		// again afterwards.
		lastCardId = selectedCardId;
		if (CardCarousel.Instance.GetFilterModeAlt() != CardsFilter.cardsFilterNone)
		{
			CardCarousel.Instance.LoadCards(
				CardsFilter.cardsFilterNone, -1, -1);
		}
		CardCarousel.GetInstance().SelectCardByIdAlt(lastCardId);
		OnSendGiftByProfileId();
	}

	public void OnSpecialCurrencyClick2()
	{
		// profileHintIndex picks the keys. For example, 2 reads "specialcurrencytitle2" and
		// "specialcurrencydesc2".
		int currentPage = profileHintIndex;
		CommonUserInterface.Instance.ShowGenericPopup(
		    LocalizationManager2.Instance.GetLocalizedText("specialcurrencytitle" + currentPage),
		    LocalizationManager2.Instance.GetLocalizedText("specialcurrencydesc" + currentPage),
		    LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0.0f, 28
		);
	}

	public void OnHallOfFamePageBackButtonClick()
	{
		// Runs the full OnProfileClick when a commit is pending or no profile is loaded. Otherwise
		// it shows the player's own profile and fades out the hall of fame page. The scroll is
		// reset in both cases.
		if (Account.Instance2.IsPendingCommit || null == Account.Instance2.Profile)
		{
			OnProfileClick();
		}
		else
		{
			UpdateContent(Account.Instance2.Profile, ProfilePageKind.MyProfile);
			FadeOut(contentHallOfFamePage.gameObject);
		}

		// Reset scroll position
		contentHallOfFamePage.verticalNormalizedPositionHallOfFameScroll = 1.0f;
	}

	/// <summary>
	/// Requests a random public profile after three gates, each of which ends in a popup: the
	/// account has no parts, the profile is suspended, or this is the first use.
	/// </summary>
	public void OnShuffleClick()
	{
		CancelOtherPlayersThemeDownload();

		if (Account.Instance2.HasNoParts())
		{
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"),
			                    LocalizationManager2.Instance.GetLocalizedText("socialprivatenorandom"),
			                    LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0.0f, 28);
			return;
		}

		if (true == Account.Instance2.Profile.IsOff)
		{
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"),
			                    LocalizationManager2.Instance.GetLocalizedText("socialprofilesuspcantuse"),
			                    LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0.0f, 28);
			return;
		}

		// The flag is set before the popup, whose continue button calls OnShuffleClick again, so
		// the second pass skips this gate.
		if (!Account.Instance2.IsStoryFlagSet(18))
		{
			Account.Instance2.AddToBucket(18);

			CommonUserInterface.Instance.ShowGenericPopupOneOverride(
			    LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"),
			    LocalizationManager2.Instance.GetLocalizedText("randomprofilewhatis"),
			    LocalizationManager2.Instance.GetLocalizedText("continue"),
			    OnShuffleClick, UiScreenId.popupTools, 0.0f, 28);
			return;
		}

		autoSignInSource = true;

		// connect animation
		CommonUserInterface.Instance.ShowConnectingAnimation(96);

		// request if necessary
		if (null != Account.Instance2.Profile)
		{
			// The player's own profile JSON is sent only when it changed or when the seconds since
			// start exceed GetSpppi(). IsModified is then cleared and MarkSessionCheck is called,
			// so a later tap sends null until one of those conditions holds again.
			if (Account.Instance2.Profile.IsModified || 
			    Account.Instance2.GetSecondsSinceStart() > GameBalance.Instance.GetSpppi())
			{
				if (Account.Instance2.Profile.IsModified)
				{
					GameUtils.LogDebugIfEnabled("RequestGetUserPublicProfile(): Account.Instance.userPublicProfile.IsModified");
				}
				else
				{
					GameUtils.LogDebugIfEnabled("RequestGetUserPublicProfile(): timer hit: " + Account.Instance2.GetSecondsSinceStart());
				}
				BackendOperationsManager.Instance2.RequestGetUserPublicProfile(
				    true, Account.Instance2.Profile.ToJson(), null,
				    onBackendGetPublicProfileProfileItemSuccess,
				    onBackendGetPublicProfileProfileItemException, false
				);
				Account.Instance2.Profile.IsModified = false;
				Account.Instance2.MarkSessionCheck();
			}
			else
			{
				BackendOperationsManager.Instance2.RequestGetUserPublicProfile(
				    true, null, null,
				    onBackendGetPublicProfileProfileItemSuccess,
				    onBackendGetPublicProfileProfileItemException, false
				);
			}
		}
		else
		{
			BackendOperationsManager.Instance2.RequestGetUserPublicProfile(
			    true, null, null,
			    onBackendGetPublicProfileProfileItemSuccess,
			    onBackendGetPublicProfileProfileItemException, false
			);
		}
	}

	void ApplyFriendRemoval()
	{
		// cachedProfileData and pendingGiftItem must both be set before this runs. It removes the
		// favorite, clears the row's friend marker and refreshes the list, then sets both fields
		// to null and clears IsPendingCommit.
		Account.Instance2.Profile.Favorites.RemoveEntry(cachedProfileData);
		pendingGiftItem.GetComponent<ContentFriendItem>().UpdateContent(false);
		contentFriendsPage.SetSiblingIndexInSortedFriendsList(viewedProfile, cachedProfileData, pendingGiftItem);

		Account.Instance2.IsPendingCommit = false;
		cachedProfileData = null;
		pendingGiftItem = null;
	}

	public void OnProfileThemesPageBack()
	{
		try
		{
			// Without a preview session there is nothing to persist, so it only returns to the
			// notebook page.
			if (!hasPreviewSession)
			{
				HideProfileThemesPage();
				return;
			}

			CheckThemeLoadingState();
			// currentThemeId overrides the applied theme when it is 0 or more. For example,
			// applied 3 with currentThemeId -1 keeps 3, and currentThemeId 5 keeps 5.
			int themeIndexToPersist = GetAppliedPublicProfileThemeIndex();
			if (currentThemeId >= 0)
			{
				themeIndexToPersist = currentThemeId;
			}
			lastLoadedPage = themeIndexToPersist;

			// When cutscenes are not loaded or the theme is unchanged, the applied theme is
			// refreshed with no quota check.
			if (!isCutscenesLoaded || themeIndexToPersist == currentThemeIndex)
			{
				RefreshThemeColors();
				HideProfileThemesPage();
				return;
			}

			// A negative index with cachedRankIndex set means the last tapped theme never
			// appeared, so the stored theme is restored.
			if (themeIndexToPersist < 0 && cachedRankIndex >= 0)
			{
				GameUtils.LogDebugIfEnabled("ProfileItem2.OnProfileThemesPageBack(): the last tapped theme " + cachedRankIndex + " never made it onto the window, back to the stored theme " + currentThemeIndex);
				RevertPreviewedTheme();
				HideProfileThemesPage();
				return;
			}

			if (themeIndexToPersist < 0 || PublicProfileThemeQuota.IsFreeChangeBlocked())
			{
				CommitPreviewedProfileTheme(false);
				HideProfileThemesPage();
				return;
			}

			// With free changes left the player confirms a free change; with none they confirm a
			// reset. Each popup has its own confirm and cancel callbacks.
			if (PublicProfileThemeQuota.RemainingFreeChanges() > 0)
			{
				PublicProfileThemeQuota.ShowFreeChangeConfirmPopup(SafeRefreshProfile, InitializeSafely);
			}
			else
			{
				PublicProfileThemeQuota.ShowResetConfirmPopup(SafeRefreshContent, InitializePageAfterLoad);
			}
		}
		catch (Exception exception)
		{
			GameUtils.LogException3(exception);
			ResetPreviewState();
			HideProfileThemesPage();
		}
	}

	void ResetThemeIndex()
	{
		currentPageIndex = -1;
	}

	public void NotePublicProfileThemeMiss(int myThemeIndex)
	{
		// Negative indices are not counted.
		if (myThemeIndex < 0)
		{
			return;
		}

		// Counts misses per theme index in cardCountById. For example, the first miss of theme 4
		// stores 1 and the second stores 2.
		int seenCount = 0;
		if (cardCountById.ContainsKey(myThemeIndex))
		{
			seenCount = cardCountById[myThemeIndex];
		}
		++seenCount;
		cardCountById[myThemeIndex] = seenCount;

		GameUtils.LogDebugIfEnabled("ProfileItem2.NotePublicProfileThemeMiss(): theme " + myThemeIndex + " missed " + seenCount + " time(s) this lobby session");
	}

	public void OnOfflineHeaderClick()
	{
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"),
		                    LocalizationManager2.Instance.GetLocalizedText("mypofflinebody"),
		                    LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0.0f, 28);
	}

	void ShowFriendRequestShareResult()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		// The codes default to 1 for frsendhres and -1 for frsendhres2 when ProfileData lacks
		// them.
		int friendRequestCount = 1;
		Account.Instance2.Profile.IsModified = true;

		if (Account.Instance2.ProfileData["frsendhres"] != null)
		{
			friendRequestCount = Account.Instance2.ProfileData["frsendhres"].AsInt;
		}

		int specialFriendRequestCount = -1;
		if (Account.Instance2.ProfileData["frsendhres2"] != null)
		{
			specialFriendRequestCount = Account.Instance2.ProfileData["frsendhres2"].AsInt;
		}

		// A non-negative frsendhres2 chooses the message by itself. Otherwise, codes under 10 show
		// a congratulations popup and unlock social badges, while 10 or more show an
		// important-title popup. For example, frsendhres 3 alone shows "socialrequestsharegr3" and
		// unlocks badge 2.
		if (specialFriendRequestCount >= 0)
		{
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"),
			                    LocalizationManager2.Instance.GetLocalizedText("socialrequestsharegr" + specialFriendRequestCount),
			                    LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0.0f, 28);
		}
		else if (friendRequestCount < 10)
		{
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("congratstitle"),
			                    LocalizationManager2.Instance.GetLocalizedText("socialrequestsharegr" + friendRequestCount),
			                    LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0.0f, 28);

			BadgeUnlockTracker.Instance.UnlockSocialBadge(2);
			BadgeUnlockTracker.Instance.UnlockNinthBadgeIfComplete();
			BadgeUnlockTracker.Instance.MarkProfileModifiedOnBadgeMismatch();
		}
		else
		{
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"),
			                    LocalizationManager2.Instance.GetLocalizedText("socialrequestsharegr" + friendRequestCount),
			                    LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0.0f, 28);
		}

		// Clears the pending friend state and refreshes the badges section after every result.
		cachedProfileData = null;
		pendingGiftItem = null;
		OnNeedToUpdatedBadgesSection();
	}

	public void ConsumeIncomingFriendLetters()
	{
		// With at least one favorite, starts ThemeRoutine and keeps the coroutine in
		// achievementsCoroutine. With none, the friends tutorial is shown once, guarded by story
		// flag 29.
		if (0 < Account.Instance2.Profile.Favorites.ActiveCount())
		{
			achievementsCoroutine = StartCoroutine(ThemeRoutine());
		}
		else
		{
			if (!Account.Instance2.IsStoryFlagSet(29))
			{
				Account.Instance2.AddToBucket(29);
				CommonUserInterface.Instance.ShowGenericPopup(
				    LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"),
				    LocalizationManager2.Instance.GetLocalizedText("newtutorialfriends"),
				    LocalizationManager2.Instance.GetLocalizedText("continue"),
				    UiScreenId.popupTools, 0.0f, 28);
			}
		}
	}

	public void RestoreCardOptionsAfterReopen()
	{
		// Runs only when reopenCardOptionsFlag is set. Stats are recalculated before the total is
		// read, and options show only when at least one card exists.
		if (PopupCardOptions.reopenCardOptionsFlag)
		{
			PopupCardOptions.reopenCardOptionsFlag = false;
			CardCarousel.GetSharedInstance().RecalculateAllStats();
			if (0 < CardCarousel.GetInstance().GetCardTotal())
			{ShowCardOptionsOrDownload();}
		}
	}
}
