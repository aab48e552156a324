/*
 * Builds the lobby's explore and search content and handles a set of lobby popups and button
 * callbacks. The explore plan is ranked once by ItemRanker and kept in filteredPatternGroups, and
 * the card specs for starter and search results are built from lobby data and from
 * searchResultIndices. Grids and their thumbnails are tracked in the shared filterGrids and
 * listThumbnails lists, which RemoveGridsByFilter keeps in step. Coroutine fields such as
 * searchCoroutine, fadeCoroutine and connectingAnimationCoroutine are stopped before they are
 * restarted, so only one routine runs per field. Most methods catch and log exceptions, so a
 * failure gives null, an empty list or a partial update instead of throwing to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public partial class SceneLobbyManager2 : MonoBehaviour
{
	// The explore carousel's groups, ranked from the lobby data concepts and
	// cached after the first successful build.
	private List<LobbyEntry> BuildExplorePlan()
	{
		try
		{
			// Once the list is built, it is returned as it is and the lobby data below is not read
			// again while the field stays non-null.
			if (filteredPatternGroups != null) { return filteredPatternGroups; }
			// Returning here stores nothing, so a later call tries the build again once the lobby
			// data asset exists.
			if (null == AssetsManager.Instance2 || null == AssetsManager.Instance2.lobbyDataAsset) { return null; }
			List<Options2> concepts = FilterLocalizedItems(AssetsManager.Instance2.lobbyDataAsset.GetExploreCatalog().GetExploreConcepts());
			AvatarPartData planState = BuildPlayerLobbyState();
			// The ranker gets three callbacks from this class, each keyed by an int: a playability
			// test, the starter filters and an anthology area.
			filteredPatternGroups = ItemRanker.BuildRanking(concepts, planState,
				new Func<int, bool>(IsStoryPlayable),
				new Func<int, List<StoryFilter>>(GetStarterConcepts),
				new Func<int, float>(GetAnthologyArea));
			GameUtils.LogDebugIfEnabledFlag($"SceneLobbyManager2.GetExplorePlan() - {filteredPatternGroups.Count} group(s) planned from {concepts.Count} concept(s), week {planState.Index}, day {planState.Priority}");
			return filteredPatternGroups;
		}
		catch (Exception e)
		{
			// If the ranking threw, the field was never assigned, so the next call rebuilds the
			// plan instead of returning a stale one.
			GameUtils.LogException3(e);
		}
		return null;
	}

	private void HandleThemeCdnFailure()
	{
		GameUtils.LogDebugIfEnabled("SceneLobbyManager2.OnOwnPublicProfileThemeCdnFailed()");
	}

	private void HandleThemeCdnSuccess()
	{
		GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2.OnOwnPublicProfileThemeCdnSuccess()");
	}

	private void FlushLog2()
	{
		GameUtils.OpenFacebookLink();
	}

	private void RemoveGridsByFilter(StoryFilter filter)
	{
		try
		{
			// Walking backwards lets RemoveAt(i) run without shifting entries that are still to be
			// visited.
			for (int i = filterGrids.Count - 1; i >= 0; i--)
			{
				GameObject grid = filterGrids[i];
				if (null == grid) { continue; }

				if (grid.GetComponent<GridController>().filter == filter)
				{
					// Thumbnails that are null or lie anywhere under the matched grid are dropped,
					// so listThumbnails never points into a destroyed grid.
					for (int j = listThumbnails.Count - 1; j >= 0; j--)
					{
						if (null == listThumbnails[j] ||
							listThumbnails[j].transform.parent == grid.transform ||
							listThumbnails[j].transform.IsChildOf(grid.transform))
						{
							listThumbnails.RemoveAt(j);
						}
					}
					filterGrids.RemoveAt(i);
					// Destroy only takes effect at the end of the frame, so the grid is
					// deactivated and detached first to take it out of the layout at once.
					grid.SetActive(false);
					grid.transform.SetParent(null, false);
					UnityEngine.Object.Destroy(grid);
				}
			}
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}
	}

	// <nobr> keeps the rarity part on one line; the text after it may wrap.
	private static string BuildNoWrapLabel(int currencyIndex)
	{
		return "<nobr>" + BuildRarityLabel(currencyIndex) + "</nobr>" + GetTextAfterFirstSpace(currencyIndex);
	}

	private void CacheSearchButtonLayout()
	{
		try
		{
			// Stash the inspector-set search-button geometry before hiding it.
			if (null != searchButton)
			{
				headerRect = searchButton.GetComponent<RectTransform>();
				headerGroup = searchButton.GetComponent<CanvasGroup>();
				if (null != headerRect)
				{
					// The position is read while the button still has the geometry set in the
					// inspector, before it is hidden below.
					searchBarAnchorPosition = headerRect.anchoredPosition;
				}
				if (searchButton.activeSelf)
				{
					searchButton.SetActive(false);
				}
			}

			if (null != scrollView0Content)
			{
				VerticalLayoutGroup scrollContentLayout =
					scrollView0Content.GetComponent<VerticalLayoutGroup>();
				if (null != scrollContentLayout)
				{
					// Negative layout spacing becomes a non-negative value: a spacing of -12 gives
					// 12, and a spacing of 8 gives 0.
					searchFadeTimer = Mathf.Max(0f, -scrollContentLayout.spacing);
				}
			}

			AddRectMaskIfMissing();
			// The panels are hidden last, after the button and layout values have been read.
			SetLobbyPanelsVisible(false);
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}
	}

	private void OnLobbyShown2()
	{
		for (int i = 0; i < lobbyParticles.Count; i++)
		{
			if (null != lobbyParticles[i])
			{
				lobbyParticles[i].gameObject.SetActive(true);
				lobbyParticles[i].Play();
			}
		}
		EnableAllCameras();
		// This block runs once per cutscene, because the flag is cleared at the end. If a call
		// above throws, the flag stays set and the block runs again on the next show.
		if (cutsceneStarted)
		{
			// Lobby music is started only when Multiplier equals 1.
			if (1 == Account.Instance2.Multiplier)
			{
				AudioManager.SharedInstance.PlayMusic("lobby", true, -1f, false);
			}
			EnableWheelCameras();
			EnableWheelCanvases();
			AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleCutsceneView, -1);
			OnPopupCardOptionsReopen();
			cutsceneStarted = false;
		}
	}

	public void ActivateFilter(StoryFilter filterId)
	{
		try
		{
			// Passing true includes inactive items. Only the first item with a matching id is
			// activated and centred, and nothing happens if none matches.
			foreach (FilterItem candidate in scrollView2Controller.GetComponentsInChildren<FilterItem>(true))
			{
				if (candidate.id == filterId)
				{
					candidate.GetComponent<FilterItem>().SetActiveFilter(true);
					scrollView2Controller.SetItemOnCenter(candidate.transform, false);
					break;
				}
			}
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}
	}

	private void RestartRefreshRoutine()
	{
		try
		{
			// The previous routine is stopped first, so only one SketchesRoutine runs through this
			// field.
			if (searchCoroutine != null)
			{
				StopCoroutine(searchCoroutine);
			}
			searchCoroutine = StartCoroutine(SketchesRoutine());
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}
	}

	private void ShowDailyReturnRewardsPopup()
	{
		string message = "";
		// Each BuildPopupMessage call receives the message built so far. The space tags are
		// TextMeshPro spacing markup that sits next to each icon.
		message = BuildPopupMessage(message, BuildTierStarsText(5) + "<space=-0.11em>", "drcwmemospins");
		message = BuildPopupMessage(message, BuildTierStarsText(0) + GemsSpaceTag, "drcwmemogems");
		message = BuildPopupMessage(message, BuildTierStarsText(1) + "<space=-0.04em>", "drcwmemotea");
		// Each token in the localized text is replaced by its icon and spacing markup before the
		// text is added under the reward lines.
		string rewardsText = LocalizationManager2.Instance.GetLocalizedText("")
			.Replace(SkinTokenText, IconTagPrefixes[0] + AppConfig.Asset5EmojiGroupC[0] + IconTagSuffixes[0] + ShortSpaceTag)
			.Replace(BlueprintTokenText, "<space=-0.31em>" + AppConfig.Asset5EmojiGroupD[0] + "<space=-0.28em><space=-0.11em>")
			.Replace(TreasuresTokenText, ComposeKey() + "<space=-0.06em>")
			.Replace(SpinsTokenText, BuildTierStarsText(5) + "<space=-0.11em>");
		message = message + "\n\n" + rewardsText;
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText(""), message, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupDailyReturnRewardsMemo, 0f, 28);
	}

	private void RefreshDisclaimerText()
	{
		disclaimerImpers.text = LocalizationManager2.Instance.GetLocalizedText("copyrightlobby");
	}

	private void OnIdleTick()
	{
	}

	private void CloseRewardsPopover()
	{
		if (null != rewardsPopover)
		{
			rewardsPopover.Hide();
		}
		ShowGamePassesScreen();
	}

	private void UpdateFreeDiamondsNotification2()
	{
		// When the notification is hidden, the hard ad is always marked as not watchable.
		if (notificationFreeDiamonds.activeSelf)
		{
			// A positive SketchCount shows the countdown. Once the timer has elapsed, the count is
			// reset to 0, so the next call takes the else branch and shows the normal
			// notification.
			if (Account.Instance2.SketchCount > 0)
			{
				incentAdHardTimerBlock.SetActive(true);
				notificationFreeDiamondsInfo.gameObject.SetActive(false);
				textIncentAdHardTimer.text = GameUtils.FormatDurationHms((int)HardTimerState.GetRemainingTime());
				textIncentAdHardTimer.SetText(GameUtils.FormatDurationHms((int)HardTimerState.GetRemainingTime()), true);
				if (HardTimerState.IsElapsed())
				{
					Account.Instance2.SketchCount = 0;
					incentAdHardButton.interactable = true;
					RewardOption.hardAdCanBeWatched = true;
				}
				else
				{
					RewardOption.hardAdCanBeWatched = false;
				}
			}
			else
			{
				incentAdHardButton.interactable = true;
				incentAdHardTimerBlock.SetActive(false);
				notificationFreeDiamondsInfo.gameObject.SetActive(true);
				notificationFreeDiamondsText.gameObject.SetActive(true);
				notificationFreeDiamondsImage.SetActive(true);
				RewardOption.hardAdCanBeWatched = true;
			}
		}
		else
		{
			RewardOption.hardAdCanBeWatched = false;
		}
		if (HardTimerState != null)
		{
			// The remaining time is truncated to whole seconds before it is stored.
			RewardOption.hardAdFireTime = (int)HardTimerState.GetRemainingTime();
		}
	}

	private void InitializeLobbySearch()
	{
		try
		{
			// Clearing cachedText on every early exit means no earlier query is restored when
			// search can't run.
			if (null == lobbySearchBar)
			{
				cachedText = null;
				return;
			}
			// Search is offered only when the Fdlss balance flag is unset and a search source
			// exists.
			bool searchAvailable = !GameBalance.Instance.IsFdlssSet() && StoriesSearchBalance.HasSource();
			ResetSearchBarState(searchAvailable);
			if (!searchAvailable)
			{
				cachedText = null;
				return;
			}
			lobbySearchBar.Initialize(new UnityAction(OnSearchQueryStarted), new Func<string, int>(RunStorySearch), new UnityAction(OnSearchClear), new UnityAction(OnSearchFocusClosed), new UnityAction(AdjustScrollToExtraContent));
			// A query left over from before restarts WaitForLobbyAssets, after stopping any
			// instance that is still running.
			if (!string.IsNullOrEmpty(cachedText))
			{
				if (fadeCoroutine != null)
				{
					StopCoroutine(fadeCoroutine);
					fadeCoroutine = null;
				}
				fadeCoroutine = StartCoroutine(WaitForLobbyAssets());
			}
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}
	}

	private IEnumerator RunCurrencyRoutine2(int currencyIndex)
	{
		return CurrencyCoroutine(currencyIndex);
	}

	private void SaveDailyReturnRewards()
	{
		CalendarSnapshot data = dailyReturnRewardsManager.GetData();
		if (data != null)
		{
			// PlayerPrefs.Save writes the packed date key to disk at once. The popup is hidden
			// even when there is no data to save.
			PlayerPrefs.SetInt("'", data.PackDateKey());
			PlayerPrefs.Save();
		}
		HideLookPopup();
	}

	private void ShowBackendErrorPopup2()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupBackendError, 0f, 28);
	}

	private bool IsLobbyDataAvailable()
	{
		try
		{
			// If AssetsManager.Instance2 is null, the exception is caught and false is returned.
			// The result is true only when the asset has data for the selected language.
			if (null != AssetsManager.Instance2.lobbyDataAsset)
			{
				return AssetsManager.Instance2.lobbyDataAsset.HasLanguageData(LanguageManager.Instance.GetSelectedLanguage());
			}
			return false;
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
			return false;
		}
	}

	private void SetPendingRefresh(bool downloaded)
	{
		isLoungeShown = true;
		isLoungeDownloaded = downloaded;
	}

	public void OnWheelOfFortuneClick()
	{
		// The blocking flag is set before either path, including the one that waits on the
		// backend.
		blockingPopupOpen = true;
		// Without populated drop-chance sheets, the backend request is sent with the connecting
		// animation shown, and the wheel is not opened here.
		if (!SheetTable.Instance.IsPopulated())
		{
			CommonUserInterface.Instance.ShowConnectingAnimation(96);
			BackendOperationsManager.Instance2.RequestGetDropChancesBalance(onBackendGetDropChancesSuccess, onBackendGetDropChancesException);
			return;
		}
		StartCoroutine(OpenWheelOfFortune());
	}

	private bool CanShowAnthology(AssetAnthology anthology, bool mini)
	{
		try
		{
			// Mini rejections at this point leave isSearchPending and currentTabIndex untouched.
			if (mini && GameBalance.Instance.IsFdmvaSet()) { return false; }
			if (mini && !anthology.mini2VersionAvailable) { return false; }

			// From here on, every rejection sets isSearchPending, and rejections of full versions
			// also increment currentTabIndex, so the counter counts rejected full anthologies.
			if (GameBalance.Instance.IsFhvaSet())
			{
				isSearchPending = true;
				if (!mini) { currentTabIndex++; }
				return false;
			}
			if (!anthology.lowEndVersionAvailable)
			{
				isSearchPending = true;
				if (!mini) { currentTabIndex++; }
				return false;
			}
			// On the Flva flag, the disabled flag or a low-end tier, the full version is always
			// shown, and the mini version only when its display order is negative.
			if (GameBalance.Instance.IsFlvaSet() || PlatformChecks.IsDisabledFlag())
			{
				if (!mini) { return true; }
				return anthologyDisplayOrder[anthology.header.index] < 0;
			}
			if (PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd)
			{
				if (!mini) { return true; }
				return anthologyDisplayOrder[anthology.header.index] < 0;
			}
			// On other tiers both versions need a negative display order. For example, an order of
			// 3 with mini false increments currentTabIndex and returns false.
			isSearchPending = true;
			if (anthologyDisplayOrder[anthology.header.index] >= 0)
			{
				if (!mini) { currentTabIndex++; }
				return false;
			}
			return true;
		}
		catch (Exception e)
		{
			// An exception counts as a rejection and updates the same state.
			isSearchPending = true;
			GameUtils.LogException3(e);
			if (!mini) { currentTabIndex++; }
			return false;
		}
	}

	private void StartProfileRefresh()
	{
		if (!ProfileItem2.profileWindowActive) { return; }

		isFilterActive = true;
		profileLoadFinished = false;
		// Only one load routine is started. If one is already assigned, only the flags are reset.
		if (panelCoroutine == null)
		{
			panelCoroutine = StartCoroutine(RunLobbyLoadRoutine());
		}
	}

	// One starter card per explore group that has a name in the selected language.
	private List<CardEntry> BuildStarterSpecs()
	{
		List<CardEntry> specs = new List<CardEntry>();
		try
		{
			List<LobbyEntry> groups = GetStarterGroups();
			// An empty list, not null, is returned when the groups or lobby data are missing.
			if (groups == null || null == AssetsManager.Instance2 || null == AssetsManager.Instance2.lobbyDataAsset) { return specs; }

			ExploreConceptCatalog catalog = AssetsManager.Instance2.lobbyDataAsset.GetExploreCatalog();
			LanguageCode language = LanguageManager.Instance.GetSelectedLanguage();
			for (int i = 0; i < groups.Count; i++)
			{
				string conceptName = catalog.ReadExplorePartZero(groups[i].Label, language);
				if (conceptName == null || conceptName.Length == 0)
				{
					GameUtils.LogDebugIfEnabled("SceneLobbyManager2.BuildStarterSpecs() - concept " + groups[i].Label + " has no name in the text pack explore tab, group skipped");
				}
				else
				{
					CardEntry spec = new CardEntry();
					spec.Kind = CoverTextSource.coverTextExplore;
					spec.Label = groups[i].Label;
					spec.Description = StarterPatternName;
					spec.FilterMode = StoryFilter.filterStarter;
					spec.IsLocked = true;
					spec.Level = 1;
					spec.IsHidden = false;
					// The List constructor copies the group's tags into a separate list, so later
					// changes to the spec don't alter the group.
					spec.Tags = new List<int>(groups[i].Tags);
					specs.Add(spec);
				}
			}
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}
		return specs;
	}

	private void RefreshAllLanguageTexts()
	{
		try
		{
			ResetLobbyState3();
			UpdateAnthologiesHints();
			foreach (GameObject thumbnail in gridThumbnails)
			{
				ThumbnailItem item = thumbnail.GetComponent<ThumbnailItem>();
				item.OnLanguageChange();
				item.UpdateAnthologieHint(anthologyStates[item.index]);
			}
			foreach (GameObject card in cardItems)
			{
				card.GetComponent<CardItem>().OnLanguageChange();
			}
			foreach (GameObject filter in filterItemObjects)
			{
				filter.GetComponent<FilterItem>().OnLanguageChange();
			}
			ApplyCoverTexts();
			foreach (GameObject thumbnail in listThumbnails)
			{
				// For each list thumbnail the hint source depends on its grid: a default filter
				// uses anthologyIcons, the search filter uses GetDisplayHintStatus, and any other
				// grid uses anthologyStates.
				ThumbnailItem item = thumbnail.GetComponent<ThumbnailItem>();
				item.OnLanguageChange();
				// The inner try lets one failing thumbnail be logged without stopping the rest of
				// the loop.
				try
				{
					StoryHintKind hint = anthologyStates[item.index];
					GridController grid = thumbnail.transform.parent.GetComponent<GridController>();
					if (null != grid && grid.filter == default(StoryFilter))
					{
						hint = anthologyIcons[item.index];
					}
					else if (null != grid && StoryFilter.filterSearch == grid.filter)
					{
						hint = GetDisplayHintStatus(item.index);
					}
					// The hint is rewritten only when the new hint or the item's current hint is
					// unavailable.
					if (IsUnavailableHint(hint) || IsHintUnavailable(item.GetAnthologyHintName()))
					{
						item.UpdateAnthologieHint(hint);
					}
				}
				catch (Exception e)
				{
					GameUtils.LogException3(e);
				}
			}
			focusItem.GetComponent<FocusItem>().OnLanguageChange();
			try
			{
				if (null != anthologyPreview2)
				{
					FocusItem focus = focusItem.GetComponent<FocusItem>();
					StoryHintKind focusHint = anthologyStates[anthologyPreview2.index];
					if (IsUnavailableHint(focusHint) || IsUnavailableHint(focus.GetAnthologyHint()))
					{
						focus.RefreshAnthologyHint(focusHint, GetTagSprite(focusHint));
					}
				}
			}
			catch (Exception e)
			{
				GameUtils.LogException3(e);
			}
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}
		// This call is outside the try, so the footer text is refreshed even when an earlier step
		// throws.
		UpdateFooterSaleText();
	}

	private void SignInWithFacebook()
	{
		AccountSignInManager.Instance.StartSignInLogic(LoginProvider.facebook, SaveSource.auto, LoginProvider.none, 0);
	}

	private bool StartConnectingRoutine()
	{
		CommonUserInterface.Instance.ShowConnectingAnimation(96);
		connectingAnimationActive = true;
		// Any running delayed setup is stopped before a new one starts. The method always returns
		// true.
		if (connectingAnimationCoroutine != null)
		{
			StopCoroutine(connectingAnimationCoroutine);
		}
		connectingAnimationCoroutine = StartCoroutine(DelayedSetupRoutine());
		return true;
	}

	public void OnOfferwallInfoClick()
	{
		if (!offerwallEnabled) { return; }

		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedTextById(1350), LocalizationManager2.Instance.GetLocalizedTextById(1351), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupOfferwallInfo, 0f, MaxAnimationFrames);
	}

	// Search results split into direct matches and fallback matches, one card each.
	private List<CardEntry> BuildSearchResultSpecs()
	{
		List<CardEntry> specs = new List<CardEntry>();
		try
		{
			List<int> directIds = new List<int>();
			List<int> fallbackIds = new List<int>();
			for (int i = 0; i < searchResultIndices.Count; i++)
			{
				int id = searchResultIndices[i];
				// Ids that have no anthology are dropped.
				if (null == AssetLookup.FindAnthology(id)) { continue; }

				// Each id goes into one list only, and repeats are ignored. For example, indices
				// [4, 7, 4, 9] with 7 in fallbackResultIds give direct [4, 9] and fallback [7].
				if (fallbackResultIds.Contains(id))
				{
					if (!fallbackIds.Contains(id))
					{
						fallbackIds.Add(id);
					}
				}
				else if (!directIds.Contains(id))
				{
					directIds.Add(id);
				}
			}
			if (directIds.Count > 0)
			{
				specs.Add(CreateFilterItem(CoverSearchName, directIds.Count, 0, 0, lastSearchQuery, SearchPatternName, StoryFilter.filterSearch, directIds));
			}
			if (fallbackIds.Count > 0)
			{
				string coverName = CoverSearchMoreName;
				// With direct results the fallback card is titled as "more", and without any it is
				// titled as "none". No results gives an empty list.
				if (directIds.Count == 0)
				{
					coverName = CoverSearchNoneName;
				}
				specs.Add(CreateFilterItem(coverName, fallbackIds.Count, 0, 0, lastSearchQuery, SearchPatternName, StoryFilter.filterSearch, fallbackIds));
			}
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}
		return specs;
	}

	private void OnOfferwallDismissed()
	{
		// A recovery dismiss cancels the connecting state and skips the rewards check.
		if (OfferwallManagerTJ.lastDismissWasRecovery)
		{
			GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2.OnOfferwallContentDismissed() - a lost-show recovery, no rewards check");
			CancelConnecting(true);
			return;
		}
		StartOfferwallCloseCheck("dismiss of currency " + OfferwallManagerTJ.lastDismissedCurrencyIndex.ToString(), true);
	}

	private void HandleBackPressed()
	{
		try
		{
			// With the profile window open, Back only closes its focus. Otherwise it opens the
			// game passes screen.
			if (ProfileItem2.profileWindowActive && null != profileItem2)
			{
				LoadingThemeSubscription.PopupPending = true;
				profileItem2.GetComponent<ProfileItem2>().CloseFocus();
				return;
			}
			ShowGamePassesScreen();
		}
		catch (Exception e)
		{
			GameUtils.LogExceptionWithPrefix(e);
		}
	}
}
