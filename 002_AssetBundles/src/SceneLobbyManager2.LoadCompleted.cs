/*
 * Finishes lobby startup for the lobby scene. Once lobby assets load, stored anthology and story
 * progress is checked and repaired against the story headers, and analytics record the download
 * and texture-quality results. The scene then either builds the story list, filters and search, or
 * starts downloading the active story's assets. ValidateAnthologyProgress runs first and queues
 * the lobby downloads, and HandleLobbyLoadCompleted later consumes the static restart, undo and
 * rewind flags on SceneTransitionToLobbyManager and settles downloadMode. Other handlers pass
 * exchange and pass clicks through a chain of early returns, detect blocking popups, react to the
 * card pool download and the story-start result, and share state through fields such as
 * downloadMode, blockingPopupOpen and isOfferwallOpen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using Image = UnityEngine.UI.Image;
using UnityEngine.Serialization;

using DG.Tweening;

public partial class SceneLobbyManager2 : MonoBehaviour
{
	/// <summary>
	/// Repairs saved progress for each loaded anthology whose default slot value
	/// IsChapterOverTotalStrict accepts. It forces the last available story's saved chapter pair to
	/// that story's final chapter, then falls back to lobby mode if the active story has no loaded
	/// anthology, and finally queues the lobby downloads. An exception in the repair loop is logged
	/// and stops only the loop, so the fallback and the queuing still run.
	/// </summary>
	private void ValidateAnthologyProgress()
	{
		AssetsManager.Instance2.CleanAssetBundleManagerHasBeenResetFlag();
		try
		{
			for(int anthologyIndex = 0; anthologyIndex < AssetsManager.Instance2.anthologyAssets.Count; anthologyIndex++)
			{
				// The null test must come first: && short-circuits, so GetDefaultSlotValue is
				// never called on a missing entry.
				if(Account.Instance2.FindAnthologyEntry(AssetsManager.Instance2.anthologyAssets[anthologyIndex].header.index)!=null
				   && AssetsManager.Instance2.anthologyAssets[anthologyIndex].header.IsChapterOverTotalStrict(Account.Instance2.FindAnthologyEntry(AssetsManager.Instance2.anthologyAssets[anthologyIndex].header.index).GetDefaultSlotValue(-1)))
				{
					// Only the last entry of availableStories is checked. An empty list makes the
					// index -1, which throws and is logged by the catch below.
					StorySaveData lastStorySave = Account.Instance2.GetStorySaveSafe(AssetsManager.Instance2.anthologyAssets[anthologyIndex].header.availableStories[AssetsManager.Instance2.anthologyAssets[anthologyIndex].header.availableStories.Count - 1], -1);
					if(lastStorySave!=null)
					{
						AssetStoryHeader storyHeader = AssetLookup.FindStoryHeaderByIndex(lastStorySave.Header.Index);
						if(null!=storyHeader)
						{
							// Both saved values must equal the final chapter index. With
							// totalChaptersCount 10 both must be 9, so a save holding [9, 7] is
							// rewritten to [9, 9].
							if(lastStorySave.Header.Progress[0]!= storyHeader.totalChaptersCount - 1 || lastStorySave.Header.Progress[1]!= storyHeader.totalChaptersCount - 1)
							{
								GameUtils.LogDebugIfOn("(fixed) Unknown last season chapter progress reset situation, while story is completed, for anthology:" + AssetsManager.Instance2.anthologyAssets[anthologyIndex].header.index);
								FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.bugRep.ToString(),
									                     ClientEventCode.handBfix.ToString(), AnalyticsEventId.bugPrgrReset.ToString(), false, false);
								// The chained assignment writes the same final index into both
								// entries before SetSyncLevel(0) is called on the header.
								lastStorySave.Header.Progress[0] = lastStorySave.Header.Progress[1] = storyHeader.totalChaptersCount - 1;
								lastStorySave.Header.SetSyncLevel(0);
							}
						}
					}
				}
			}
		}
		catch(Exception exception)
		{
			GameUtils.LogException3(exception);
		}
		// This applies only when entering a story with a non-negative active index. If that
		// story's anthology asset is not loaded, the active index is cleared and the mode becomes
		// stayInLobby, so the later load step builds the lobby instead.
		if(downloadMode==StoryEntryMode.loadIntoStory
		   && Account.Instance2.ActiveAnthologyIndex>=0
		   && null == AssetLookup.GetAnthologyByStoryUnsafe(Account.Instance2.ActiveAnthologyIndex, true))
		{
			GameUtils.LogDebugIfOn("Account.Instance.activeStory is set to " + Account.Instance2.ActiveAnthologyIndex + ", but an anthology asset was not loaded for this story, falling back to lobby loading.");
			Account.Instance2.ActiveAnthologyIndex = -1;
			downloadMode = StoryEntryMode.stayInLobby;
		}
		// Part 1 of the lobby load is logged before the downloads are queued; cdnLbyLoadPt2 is
		// logged later in HandleLobbyLoadCompleted.
		FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.cdnActiv.ToString(),
			ClientEventCode.dldCompl.ToString(), AnalyticsEventId.cdnLbyLoadPt1.ToString(), false, false);
		QueueLobbyDownloads();
	}

	private void RequestIncentAdReward()
	{
		// The connecting animation is shown before the request; success and failure go to the two
		// callbacks passed below.
		CommonUserInterface.Instance.ShowConnectingAnimation(96);
		BackendOperationsManager.Instance2.RequestGetIncentAdReward(incentAdResultRewardType, 0, IncentRewardAdSuccessCallback, IncentRewardAdExceptionCallback);
	}

	public void OnSearchFocusClosed()
	{
	}

	/// <summary>
	/// Returns how many items are short of the GameBalance requirement. With required 10 and owned
	/// 4 it returns 6, and with owned 12 it returns 0. A missing GameBalance leaves required at 0,
	/// so the result is 0.
	/// </summary>
	int GetMissingCollectableCount()
	{
		int required = 0;
		if(GameBalance.Instance!=null)
		{
			required = GameBalance.Instance.GetOwpk();
		}
		
		int owned = 0;
		if(Account.Instance2!=null)
		{
			owned = Account.Instance2.Shards.Value();
		}

		if(required>0 && owned<required)
		{
			return required - owned;
		}
		return 0;
	}

	/// <summary>
	/// The checks run in order and the first active view returns true. Any exception, such as a
	/// null offer or purchasing view, is logged and the method reports no blocking popup.
	/// </summary>
	bool IsAnyBlockingPopupActive()
	{
		try
		{
			if(CommonUserInterface.Instance.AnyGenericPopupIsActive())
			{
				return true;
			}
			
			if(null!=CommonUserInterface.Instance.delayedFullScreenBlock && CommonUserInterface.Instance.delayedFullScreenBlock.activeSelf)
			{
				return true;
			}
			
			if(CommonUserInterface.Instance.GetFullscreenLiveOffer().gameObject.activeSelf)
			{
				return true;
			}
			
			if(CommonUserInterface.Instance.GetPurchasingViewManager().gameObject.activeSelf)
			{
				return true;
			}
			
			if(CommonUserInterface.Instance.PopupGenericNotificationActive())
			{
				return true;
			}
			
			if(null != dailyRewardManager && dailyRewardManager.gameObject.activeInHierarchy)
			{
				return true;
			}
			if(null != returnRewardManager && returnRewardManager.gameObject.activeInHierarchy)
			{
				return true;
			}
			if(null != dailyReturnRewardsManager && dailyReturnRewardsManager.gameObject.activeInHierarchy)
			{
				return true;
			}
		}
		catch(Exception exception)
		{
			GameUtils.LogException3(exception);
		}
		return false;
	}

	private void OnCardPoolDownloadCompleted()
	{
		// While the offerwall is open, an unlocked current card sends this completion down the
		// failure path instead of closing the popup.
		if(isOfferwallOpen && ! CardCarousel.Instance.IsCurrentCardLocked())
		{
			GameUtils.LogDebugIfOn("SceneLobbyManager2.OnAllCollectableCardsDownloadSuccessLobby(): the pool ended but the scroll index card is still not resident");
			HandleCardsDownloadFailed();
			return;
		}
		// The offerwall flag and popups are cleared and the counters reset before the card options
		// are shown; blockingPopupOpen is released last.
		isOfferwallOpen = false;
		CommonUserInterface.Instance.HideGenericPopupNoButtons();
		CommonUserInterface.Instance.HideConnectingAnimation();
		ResetLoadCounters();
		ShowCardOptionsOrDownload();
		blockingPopupOpen = false;
	}	

	/// <summary>
	/// Each failed precondition returns without feedback until the tile checks. A locked tile, a
	/// cooldown and a short balance each show their own popup. For example, a price of 50 with
	/// BestScore.Value() at 30 shows the no-diamonds popup.
	/// </summary>
	public void OnExchangeTileClick(int tileIndex)
	{
		if(!offerwallEnabled)
		{
			return;
		}
		
		// Only tiles 0 to 4 are accepted.
		if(tileIndex<0 || tileIndex >= 5)
		{
			return;
		}
		
		if(backendErrorShown)
		{
			return;
		}
		
		if(!Account.Instance2.HasValidSchedule())
		{
			return;
		}
		
		if(Localization.IsSessionReady())
		{
			return;
		}
		
		int price = GetWheelRewardIndex(tileIndex);
		if(price <= 0)
		{
			return;
		}
		
		if(IsGamePassTooLow(tileIndex))
		{
			ShowExchangeLockedPopup(tileIndex);
			return;
		}
		
		if(Account.Instance2.GetCooldownRemaining(tileIndex)>0)
		{
			ShowExchangeCoolingPopup(tileIndex);
			return;
		}
		
		if(Account.Instance2.BestScore.Value() < price)
		{
			ShowNoDiamondsPopup();
			return;
		}
		
		// The chosen tile is kept in a field while the confirm popup is shown.
		exchangeTileIndex = tileIndex;
		ShowExchangeConfirmPopup(tileIndex);
	}

	void Start()
	{
		disclaimerImpers.text = LocalizationManager2.Instance.GetLocalizedText("disclaimerimpers");
		// Invoke finds the method by its string name, so renaming RefreshDisclaimerText makes the
		// call silently do nothing.
		Invoke("RefreshDisclaimerText", disclaimerImpersLifeTime);
	}

	private void HandleStartPlayChapterResult()
	{
		// Currency texts are refreshed on every path, including the early exit below.
		UpdateCurrencyTexts();

		// When startChapterManInTheMiddleAttack is 1, only the connecting animation is hidden and
		// blockingPopupOpen stays as it was.
		if(startChapterManInTheMiddleAttack == 1)
		{
			CommonUserInterface.Instance.HideConnectingAnimation();
			return;
		}

		// A non-negative result counts as success. The falling-currency animation plays only when
		// the energy difference is non-zero, and the lobby routine then continues the start.
		if(startPlayChapterBackendOperationResult >= 0)
		{
			if(Account.Instance2.GetScoreDifference(CurrencyType2.energy) != 0)
			{
				// we have energy and the result was sucessful - start the game play story scene
				currencyTeaFallingImage.gameObject.SetActive(true);
				currencyTeaFallingImage.GetComponent<AnimationTranslation>().PlayAnimation();
				currencyTeaFallingImage.GetComponent<AnimationCanvasGroupAlpha>().PlayAnimation(false);
			}

			StartCoroutine(RunLobbyRoutine4());
			return;
		}

		blockingPopupOpen = false;

		// the returned result is a failure
		CommonUserInterface.Instance.HideConnectingAnimation();
		// The purchasing view is filtered to energy before the no-energy popup opens.
		CommonUserInterface.Instance.GetPurchasingViewManager().SetResourcesFilter(CurrencyType2.energy);
		OnNeedToShowNoMoreEnergyPopup();
	}

	private void PlayLobbyExitSequence()
	{
		AdoptStoryEnvironments();
		CommonUserInterface.GetOrFindInstance().ResetConnectingAnimationState();
		// LobbyLoungePart2 runs only when the fader calls back, after the rest of this method has
		// returned.
		CommonUserInterface.Instance.GetFader().FadeOut(delegate () { LobbyLoungePart2(); });

		// Only odd positions are stopped: with 6 particle systems, indices 1, 3 and 5 stop and 0,
		// 2 and 4 keep playing.
		for(int j = 1; j < lobbyParticles.Count; j += 2)
		{
			if(lobbyParticles[j] != null)
			{
				lobbyParticles[j].Stop();
			}
		}
		ResetLoadCounters();
		blockingPopupOpen = false;
	}

	private void HandleLobbyLoadCompleted()
	{
		EntryRegistry2.ClearPending();
		bool progressRestored = false;
		// At most one of restart, undo or rewind is applied, in that priority. progressRestored
		// later keeps loadStory mode from being overridden.
		if(downloadMode == StoryEntryMode.loadIntoStory && Account.Instance2.FindStorySave(Account.Instance2.ActiveAnthologyIndex, -1) != null)
		{
			if(SceneTransitionToLobbyManager.isRestartingChapter)
			{
				anthologyData = Account.Instance2.FindStorySave(Account.Instance2.ActiveAnthologyIndex, -1);
				anthologyData.RestorePack();
				progressRestored = true;
			}
			else if(SceneTransitionToLobbyManager.isRestoringUndoPoint)
			{
				anthologyData = Account.Instance2.FindStorySave(Account.Instance2.ActiveAnthologyIndex, -1);
				anthologyData.ApplySnapUndo(SceneStoryManager.premiumChoiceBackendOperationResultKey);
				progressRestored = true;
			}
			else if(SceneTransitionToLobbyManager.isRestoringRewindPoint)
			{
				anthologyData = Account.Instance2.FindStorySave(Account.Instance2.ActiveAnthologyIndex, -1);
				anthologyData.RestoreExtraData();
				progressRestored = true;
			}
		}
		// All three transition flags are cleared whether or not one was used, so none carries over
		// to the next lobby load.
		SceneTransitionToLobbyManager.isRestartingChapter = false;
		SceneTransitionToLobbyManager.isRestoringUndoPoint = false;
		SceneTransitionToLobbyManager.isRestoringRewindPoint = false;
		lobbyIsLoading = false;
		lastOfferwallAction++;

		for(int anthologyIndex = 0; anthologyIndex < AssetsManager.Instance2.anthologyAssets.Count; anthologyIndex++)
		{
			if(null != AssetsManager.Instance2.anthologyAssets[anthologyIndex])
			{
				AnthologySave anthologySave = Account.Instance2.FindAnthologyEntry(AssetsManager.Instance2.anthologyAssets[anthologyIndex].header.index);
				if(anthologySave != null)
				{
					for(int storyIndex = 0; storyIndex < AssetsManager.Instance2.anthologyAssets[anthologyIndex].header.availableStories.Count; storyIndex++)
					{
						StorySaveData storySave = Account.Instance2.FindStorySave(AssetsManager.Instance2.anthologyAssets[anthologyIndex].header.availableStories[storyIndex], -1);
						if(storySave != null)
						{
							AssetStoryHeader storyHeader = AssetLookup.FindStoryHeaderByIndex(AssetsManager.Instance2.anthologyAssets[anthologyIndex].header.availableStories[storyIndex]);
							// This raises an anthology counter that lags a completed story. If the
							// story at position 2 passes IsChapterOverTotalStrict while the
							// counter is 2 or less, the counter becomes 3, one past that story in
							// list order.
							if(null != storyHeader && storyHeader.IsChapterOverTotalStrict(storySave.Header.GetCurrentProgressIndex()) && anthologySave.GetDefaultSlotValue(-1) <= storyIndex)
							{
								anthologySave.SetCounter(storyIndex + 1, -1);
								Debug.LogError("Fixed the bug when anthology progress would not be incremented in SceneStoryManager at chapter end, for story with index:" + storyHeader.index);
							}
						}
					}
				}
			}
		}

		FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.cdnActiv.ToString(),
			ClientEventCode.dldCompl.ToString(), AnalyticsEventId.cdnLbyLoadPt2.ToString(), false, false);

		// The texture quality is logged once; resetting IsInitialized stops a repeat until
		// something sets it again.
		if(AssetBundles.AsyncLoadEnumerator.IsInitialized)
		{
			if(AssetBundles.AsyncLoadEnumerator.CurrentStatus == AssetBundles.TextureQuality.ultra)
			{
				FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.issueRepCdn.ToString(), ClientEventCode.cdnSigUltra.ToString(), "", false, false);
			}
			else if(AssetBundles.AsyncLoadEnumerator.CurrentStatus == AssetBundles.TextureQuality.high)
			{
				FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.issueRepCdn.ToString(), ClientEventCode.cdnSigHigh.ToString(), "", false, false);
			}
			else if(AssetBundles.AsyncLoadEnumerator.CurrentStatus == AssetBundles.TextureQuality.mid)
			{
				FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.issueRepCdn.ToString(), ClientEventCode.cdnSigMid.ToString(), "", false, false);
			}
			else if(AssetBundles.AsyncLoadEnumerator.CurrentStatus == AssetBundles.TextureQuality.low)
			{
				FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.issueRepCdn.ToString(), ClientEventCode.cdnSigLow.ToString(), "", false, false);
			}
			AssetBundles.AsyncLoadEnumerator.IsInitialized = false;
		}

		if(selectedFirstStoryOffering >= 0)
		{
			Account.Instance2.AddToBucket(5);
		}

		// && binds tighter than ||, so the last clause is (!IsStoryFlagSet(5) &&
		// selectedFirstStoryOffering == -1). Any match keeps the player in the lobby unless
		// progress was just restored.
		if(Account.Instance2.BestScoreIndex > 0 || Account.Instance2.HeartCount > 0 || Account.Instance2.RefreshInterval > 0
		   || Account.Instance2.LastRewardIndex > 0 || Account.Instance2.CurrentRankIndex > 0
		   || !Account.Instance2.IsStoryFlagSet(5) && selectedFirstStoryOffering == -1)
		{
			if(!progressRestored)
			{
				downloadMode = StoryEntryMode.stayInLobby;
			}
		}

		try
		{
			if(downloadMode == StoryEntryMode.loadIntoStory && Account.Instance2.ActiveAnthologyIndex >= 0)
			{
				AssetAnthology anthology = AssetLookup.GetAnthologyByStoryUnsafe(Account.Instance2.ActiveAnthologyIndex, false);
				if(null != anthology)
				{
					AssetStoryHeader storyHeader = AssetLookup.FindStoryHeaderByIndex(Account.Instance2.ActiveAnthologyIndex);
					if(null != storyHeader)
					{
						// A null active save or an out-of-range chapter index throws here. The
						// catch logs it and leaves downloadMode unchanged.
						int chapterIndex = Account.Instance2.GetActiveStory2(-1).Header.GetCurrentProgressIndex();
						// A chapter with no asset packs cancels the automatic story load and
						// returns to lobby mode.
						if(storyHeader.chapterAssetPacks[chapterIndex].assetPacks.Count == 0)
						{
							GameUtils.LogDebugIfEnabled("Blocking automatic story load attempt for a chapter with 0 asset packs - story:" + Account.Instance2.ActiveAnthologyIndex + ", chapter:" + chapterIndex);
							Account.Instance2.ActiveAnthologyIndex = -1;
							downloadMode = StoryEntryMode.stayInLobby;
						}
					}
				}
			}
		}
		catch(Exception exception)
		{
			GameUtils.LogException3(exception);
		}

		// The day-one event fires only within the first day of install and when GemCount is
		// exactly 1.
		if(Account.Instance2.GetDaysSinceInstall() < 1 && 1 == Account.Instance2.GemCount)
		{
			FirebaseAnalyticsManager.Instance.LogEvent(true, TelemetryEventCode.d1Ret.ToString(), ClientEventCode.d1Board.ToString(), AnalyticsEventId.d1LobbyLoaded.ToString(), true, false);
		}

		// The loading snapshot restarts at 0.8 for a first-story offering, 0.9 for a story load,
		// or 0 for the lobby, always ending at 1.
		if(selectedFirstStoryOffering >= 0)
		{
			AssetsManager.Instance2.GetLoadingProgressSnapshot().SetRange(0.8f, 1f);
		}
		else if(downloadMode == StoryEntryMode.loadIntoStory)
		{
			AssetsManager.Instance2.GetLoadingProgressSnapshot().SetRange(0.9f, 1f);
		}
		else
		{
			AssetsManager.Instance2.GetLoadingProgressSnapshot().SetRange(0f, 1f);
		}

		if(downloadMode == StoryEntryMode.stayInLobby)
		{
			try
			{
				// A profile update failure is logged and does not stop the lobby from being built.
				if(isProfileDirty && IsLobbyDataAvailable())
				{
					UpdateAnthologiesPropertiesV2(false, true);
					anthologyUpdated = true;
				}
			}
			catch(Exception exception)
			{
				GameUtils.LogException3(exception);
			}
			TransitionToLobby();
			// The screen ratio is clamped to 0..1.5: ratio 0 gives -23, ratio 1 gives 0, and ratio
			// 1.5 gives 11.5, truncated to 11.
			scrollView0Content.GetComponent<VerticalLayoutGroup>().padding.top = (int) (-23f * (1f - PlatformChecks.ClampScreenYRatioC(0f, 1.5f)));
			RebuildLargeItemsAndCards();
			BuildFilterItems();
			BuildFilterTabs();
			InitializeLobbySearch();
		}
		else
		{
			// The story path skips lobby building and starts the downloads for the active
			// anthology.
			returnedFromCompletedStoryChapter = false;
			AssetAnthology activeAnthology = AssetLookup.GetAnthologyByStorySafe(Account.Instance2.ActiveAnthologyIndex);
			StartLobbyAssetDownloads(activeAnthology);
		}

		if(isLobbyReadyForAnalytics && !isSpinsRefreshing)
		{
			// The flag is set before logging, so the three lobby-end events are sent only once
			// while it stays set.
			isSpinsRefreshing = true;
			FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.lobbyHitNew.ToString(), ClientEventCode.lbyEnd.ToString(), AnalyticsEventId.lbyCdnTry.ToString() + AssetsManager.Instance2.GetSetDepotsCount(), false, false);
			FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.lobbyHitNew.ToString(), ClientEventCode.lbyEnd.ToString(), AnalyticsEventId.lbySrvTry.ToString() + App42Manager.Instance.GetCustomCodeUrlOffset(), false, false);
			FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.lobbyHitNew.ToString(), ClientEventCode.lbyEnd.ToString(), "", false, false);
		}
	}

	public bool GetSearchStateForEditor(out List<int> resultIndices, out List<GameObject> grids,
		out List<GameObject> thumbnails, out GameObject filterItem, out Transform content)
	{
		// The lists are returned as copies, so callers cannot change the search state through
		// them; the GameObject and Transform are the live objects.
		resultIndices = new List<int>(searchResultIndices);
		grids = new List<GameObject>(filterGrids);
		thumbnails = new List<GameObject>(listThumbnails);
		filterItem = filterItemInstance;
		content = scrollView0Content;
		return isSearchActive;
	}

	void FocusFilterItem(StoryFilter filter)
	{
		try
		{
			// Centers the first active filter item whose id matches; null entries and inactive
			// items are skipped.
			for(int j=0; j<filterItemObjects.Count; j++)
			{
				FilterItem item = (null == filterItemObjects[j])?null:filterItemObjects[j].GetComponent<FilterItem>();
				if(null!=item && filter == item.id && filterItemObjects[j].activeSelf)
				{
					scrollView2Controller.SetItemOnCenterImmediate(filterItemObjects[j].transform);
					break;
				}
			}
		}
		catch(Exception exception)
		{
			GameUtils.LogException3(exception);
		}
	}

	/// <summary>
	/// Picks the amount by device tier, falling back to Stride for other tiers, and raises any
	/// value below 1 to 1. For example, a configured 0 becomes 1.
	/// </summary>
	int GetTimeOfDayRewardAmount()
	{
		int amount = AppConfig.Stride;
		DeviceTier tier = PlatformChecks.GetCurrentTier();
		if(tier == DeviceTier.lowEnd)
		{
			amount = AppConfig.SixCount;
		}
		else if(tier == DeviceTier.midEnd)
		{
			amount = AppConfig.BitsPerChannel;
		}
		
		if(amount < 1)
		{
			amount = 1;
		}
		
		return amount;
	}

	List<CardEntry> GetItemsForFilter(StoryFilter filter)
	{
		switch(filter)
		{
			case StoryFilter.filterFranchises:
				return BuildFranchiseGroups();
			case StoryFilter.filterExplore:
				return BuildExploreSpecs();
			case StoryFilter.filterStarter:
				return BuildStarterSpecs();
			case StoryFilter.filterNew:
				return BuildNewFilterItems();
			case StoryFilter.filterMostPopular:
				return BuildPopularCoverList();
			case StoryFilter.filterAll:
				return BuildFilterGroups();
			case StoryFilter.filterSearch:
				return BuildSearchResultSpecs();
			case StoryFilter.filterContinuePlaying:
				return BuildContinuePlayingCoverList();
			case StoryFilter.filterFavorites:
				return GetFavoriteCollections();
			// An unhandled filter yields a new empty list, never null.
			default:
				return new List<CardEntry>();
		}
	}

	private bool IsLobbyDataReady()
	{
		// Each link is null-checked before HasLoveInterestsLoungeAssets is called.
		return null != AssetsManager.Instance2 && null != AssetsManager.Instance2.lobbyDataAsset && AssetsManager.Instance2.lobbyDataAsset.HasLoveInterestsLoungeAssets();
	}

	private static string FormatCurrencyAmount(int amount) { return FormatLabelText(amount, true); }

	private IEnumerator RunLobbyStartupSequence()
	{
		// These methods return prebuilt enumerator objects with their state set to 0. They run
		// only when passed to StartCoroutine.
		return CheckBusyCollectDailyReward();
	}

	private IEnumerator PlayCurrencyFallRoutine(int currencyIndex)
	{
		return CurrencyCoroutine(currencyIndex);
	}

	private IEnumerator TransitionFocusRoutine(GameObject background, GameObject focusTarget, float timeOfTransition, bool updateAlpha)
	{
		return rollDownSlotsProfile(focusTarget, timeOfTransition, updateAlpha, background);
	}

	/// <summary>
	/// The checks run in order. A reached pass level shows the covered popup, and more than 1
	/// remaining shows the pass popup. A current tier from 1 up to but not including passLevel
	/// stores pendingExchangeIndex and offers the higher tier. Otherwise the index is stored and
	/// the confirm popup is shown.
	/// </summary>
	public void OnBulkExchangeTileClick(int passLevel)
	{
		if(!offerwallEnabled)
		{
			return;
		}
		
		if(passLevel < 0)
		{
			return;
		}
		
		if(OfferwallRequestInFlight())
		{
			return;
		}
		
		if(IsGamePassLevelReached(passLevel))
		{
			ShowOfferwallPassCoveredPopup(passLevel);
			return;
		}
		
		int remaining = GetRemainingRewardAmount(passLevel);
		if(remaining > 1)
		{
			ShowOfferwallPassPopup(passLevel, remaining);
			return;
		}
		
		int currentTier = GetCurrentGamePassTier();
		if(currentTier >= 1 && currentTier < passLevel)
		{
			pendingExchangeIndex = passLevel;
			ShowHigherTierPassPopup(passLevel);
			return;
		}
		
		pendingExchangeIndex = passLevel;
		ShowOfferwallPassConfirm(passLevel, 212f);
	}

	private void UpdateScrollViewPosition(RectTransform target, float position, float minPosition, float maxPosition)
	{
		try
		{
			SetRectHeight(target, position);
			// The alpha is the position's fraction of the range. With min 0, max 200 and position
			// 50, it is 0.25.
			SetSearchBarAlpha((position - minPosition) / (maxPosition - minPosition));
			if(null != scrollView0Content)
			{
				// The content layout is marked for rebuild so it refreshes after the position
				// change.
				LayoutRebuilder.MarkLayoutForRebuild(scrollView0Content);
			}
		}
		catch(Exception exception)
		{
			GameUtils.LogException3(exception);
		}
	}
}
