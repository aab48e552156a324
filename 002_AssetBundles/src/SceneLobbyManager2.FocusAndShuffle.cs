/*
 * Keeps the lobby screen in step with account state: it refreshes timers, currency counters and
 * the free-diamonds ad block, decides which story filters have content and which filter tab is
 * active, and opens a story's detail card after clamping its save slot to the slots the player may
 * use. Shuffle clicks walk the player through a chain of account flags, showing a tutorial popup
 * on the first step and a reconfigure prompt on the last before the cards are rebuilt. Several
 * methods share fields: OpenFocusItem and OnShuffleClick set filterState, GetFocusIndices reads it
 * back, and blockingPopupOpen is set on exit and cleared by focus and shuffle handling. Most UI
 * calls are wrapped in try/catch so a failing step is logged rather than breaking the lobby.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System;
using DG.Tweening;
using System.Linq;

public partial class SceneLobbyManager2 : MonoBehaviour
{
	/// <summary>
	/// Branches the same way as the success handler below: it clears isCoroutineRunning, resumes
	/// the held story when daily rewards were pending, and otherwise unloads profile data only if
	/// the daily return rewards window is closed; it never loads the portrait.
	/// </summary>
	void OnDailyReturnRewardsPortraitCdnFailed()
	{
		GameUtils.LogDebugIfEnabled("SceneLobbyManager2.OnDailyReturnRewardsPortraitCdnFailed()");

		isCoroutineRunning = false;

		if (dailyRewardsPending)
		{
			ResumePendingStory();
			return;
		}

		if (!dailyReturnRewardsManager.IsOpen())
		{
			UnloadProfileData();
		}
	}

	/// <summary>
	/// Same branching as the failure handler, except that when the daily return rewards window is
	/// still open the downloaded portrait is loaded into it.
	/// </summary>
	void OnDailyReturnRewardsPortraitCdnSuccess()
	{
		GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2.OnDailyReturnRewardsPortraitCdnSuccess()");

		isCoroutineRunning = false;

		if (dailyRewardsPending)
		{
			ResumePendingStory();
			return;
		}

		if (!dailyReturnRewardsManager.IsOpen())
		{
			UnloadProfileData();
		}
		else
		{
			LoadDailyReturnPortrait();
		}

	}

	/// <summary>
	/// Builds one non-breaking rich-text line from the genre label and a localized text whose id is
	/// offset by the tier, so tier 2 reads text id 1385; the negative space tags tighten the gaps
	/// around the label.
	/// </summary>
	public static string ExchangeTierLine(int tier)
	{
		return "<nobr><space=-0.31em>" + GetGenreLabel(tier) + "<space=-0.46em> " + LocalizationManager2.Instance.GetLocalizedTextById(1383 + tier) + "</nobr>";
	}

	/// <summary>
	/// Includes inactive children so a hidden filter item can still be found; only the first item
	/// with a matching id is activated and centered, and no match leaves the scroll view unchanged.
	/// </summary>
	void ActivateFilterItem2(StoryFilter filterId)
	{
		try
		{
			FilterItem[] filterItems = scrollView2Controller.GetComponentsInChildren<FilterItem>(true);

			for (int i = 0; i < filterItems.Length; i++)
			{
				if (filterItems[i].id == filterId)
				{
					filterItems[i].SetActiveFilter(true);
					scrollView2Controller.SetItemOnCenterImmediate(filterItems[i].transform);
					break;
				}
			}
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}
	}

	private void ReportRussianLanguage()
	{
		GameUtils.OpenTelegramLinkAlt(LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.ru);
	}

	/// <summary>
	/// Freezes input before the fade starts so no tap lands during it; CloseFocusAndFadeToLobby
	/// runs as the fade-in completion callback.
	/// </summary>
	void FreezeAndFadeIn()
	{
		CommonUserInterface.Instance.FreezeUX();
		CommonUserInterface.Instance.GetFader().FadeIn(CloseFocusAndFadeToLobby);
	}

	/// <summary>
	/// Fades out with LobbyLoungePart2 as the completion callback, stops the particle systems that
	/// still exist (null entries are skipped), resets load counters and sets blockingPopupOpen,
	/// which OpenFocusItem and OnShuffleClick later clear.
	/// </summary>
	void BeginLobbyExit()
	{
		AdoptStoryEnvironments();
		CommonUserInterface.GetOrFindInstance().ResetConnectingAnimationState();
		CommonUserInterface.GetOrFindInstance().GetFader().FadeOut(LobbyLoungePart2);

		for (int i = 0; i < lobbyParticles.Count; i++)
		{
			if (null != lobbyParticles[i])
				lobbyParticles[i].Stop();
		}

		ResetLoadCounters();
		blockingPopupOpen = true;
	}

	/// <summary>
	/// Restarts the spins and energy timers from their stored fire times, refreshes the
	/// free-diamonds and gem displays, and restarts the daily reward timer only if one exists.
	/// </summary>
	private void RefreshLobbyTimers()
	{
		spinsTimer.ResetWithDelay(spinsFireTime);
		energyTimer.ResetWithDelay(energyFireTime);

		UpdateFreeDiamondsNotification();
		RefreshGemPillText();
		if (dailyRewardTimer != null)
		{
			dailyRewardTimer.ResetWithDelay(dailyRewardFireTime);
		}
		CheckDailyReturnReward();
		try
		{
			// A lobby promotion is consumed only when no fullscreen live offer, purchasing view or
			// generic popup is showing, so it never stacks on another overlay; an exception from
			// these lookups is logged and the promotion is skipped.
			if (!CommonUserInterface.Instance.GetFullscreenLiveOffer().gameObject.activeSelf && !CommonUserInterface.Instance.GetPurchasingViewManager().gameObject.activeSelf && !CommonUserInterface.Instance.AnyGenericPopupIsActive())
				ConsumeLobbyPromotion();
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
	}


	void UpdateCurrencyTexts()
	{
		// The tea counter shows CurrentScore and the diamonds counter shows BestScore, each
		// animated through AnimationTextIncrement with the same 1f and 0f arguments.
		teaText.GetComponent<AnimationTextIncrement>().Set(Account.Instance2.CurrentScore.Value(), 1f, 0f);
		diamondsText.GetComponent<AnimationTextIncrement>().Set(Account.Instance2.BestScore.Value(), 1f, 0f);
	}

	/// <summary>
	/// Sets cutsceneStarted before turning off lobby cameras, wheel canvases and particles, then
	/// hands cutsceneData to the cutscene view.
	/// </summary>
	void StartIntroCutscene()
	{
		cutsceneStarted = true;
		DisableLobbyCameras();
		DisableWheelCanvases();
		StopLobbyParticles();
		CommonUserInterface.Instance.GetCutsceneViewManager().Show(cutsceneData);
	}

	/// <summary>
	/// Treats the focus card as open either by the FocusItem static flag or while the fade overlay
	/// is active.
	/// </summary>
	bool IsFocusOpen()
	{
		return FocusItem.isFocusOpened || (null != focusFade && focusFade.activeSelf);
	}

	/// <summary>
	/// Returns the focused anthology alone after OpenFocusItem, a copy of all displayed ids after a
	/// shuffle, and an empty list in any other state or when no anthology index has been focused.
	/// </summary>
	List<int> GetFocusIndices()
	{
		List<int> ret = new List<int>();

		if (filterState == ItemUseAction.openFocusItem && focusedAnthologyIndex2 >= 0)
		{
			ret.Add(focusedAnthologyIndex2);
		}
		else if (filterState == ItemUseAction.shuffleUse && displayedAnthologyIds.Count >= 0)
		{
			ret.AddRange(displayedAnthologyIds.GetRange(0, displayedAnthologyIds.Count));
		}

		return ret;
	}

	/// <summary>
	/// Each filter has its own availability rule, and most also require
	/// IsFilterMatchingAnyAnthology, so a tab whose precondition passes but which matches no story
	/// still reports false. Search needs an active search with at least one result; unknown ids and
	/// thrown exceptions give false.
	/// </summary>
	bool IsFilterMatch(StoryFilter id)
	{
		try
		{
			switch (id)
			{
				case StoryFilter.filterFranchises:
					return HasLobbyDataContent();
				case StoryFilter.filterExplore:
					return ExploreTabAvailable();
				case StoryFilter.filterStarter:
					return GetCachedAvailability();
				case StoryFilter.filterSearch:
					return isSearchActive && searchResultIndices.Count > 0;
				case StoryFilter.filterNew:
					return (!IsLobbyDataAvailable()) && IsFilterMatchingAnyAnthology(id);
				case StoryFilter.filterFavorites:
					return (Account.Instance2.GetLoadedAssetIds(AssetsManager.Instance2.anthologyAssets).Count > 0) && IsFilterMatchingAnyAnthology(id);
				case StoryFilter.filterContinuePlaying:
					// Continue Playing passes when any story has partial progress or any anthology
					// is unlocked, and a matching anthology exists.
					return ((CountPartialProgress() > 0) || (CountUnlockedAnthologies() > 0)) && IsFilterMatchingAnyAnthology(id);
				case StoryFilter.filterAll:
				case StoryFilter.filterMostPopular:
					return IsFilterMatchingAnyAnthology(id);
				default:
					return false;
			}
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
			return false;
		}
	}

	void QuitApplication6()
	{
		Application.Quit();
	}

	public void DownloadAssetBundleFolderLobby()
	{
		StartCoroutine(DownloadAssetBundleFolderRoutine());
	}

	/// <summary>
	/// Sets filterState and focusedAnthologyIndex2 first so GetFocusIndices reports this anthology,
	/// swaps a mini preview for its full preview when one is found, then fills and animates the
	/// focus card. A null preview returns without changing any state.
	/// </summary>
	void OpenFocusItem(AssetAnthologyPreview2 preview)
	{
		try
		{
			if (null == preview)
			{
				return;
			}

			GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager.OpenFocusItem() - using save slot " + Account.Instance2.GetOrCreateRecord(preview.index).ActiveSaveSlot.ToString() + " for anthology " + preview.index.ToString());

			filterState = ItemUseAction.openFocusItem;
			focusedAnthologyIndex2 = preview.index;

			// blockingPopupOpen is cleared when the lookup returns the same preview or nothing; it
			// stays as it was only when a different full preview replaces the mini one.
			if (AssetLookup.IsMiniPreview(preview))
			{
				AssetAnthologyPreview2 fullPreview = AssetLookup.FindAnthologyPreview2(preview.index);
				if (null != fullPreview)
				{
					if (preview == fullPreview)
					{
						blockingPopupOpen = false;
					}
					preview = fullPreview;
				}
				else
				{
					blockingPopupOpen = false;
				}
			}

			anthologyPreview2 = preview;
			
			try
			{
				// Free slots are always counted; paid slots are added for premium access or for
				// the paid entry. Example: with 2 free and 3 paid slots, a non-paying player whose
				// active slot is 3 is moved back to slot 0, while a paying player keeps slots 0 to
				// 4.
				int maxSaveSlots = GameBalance.Instance.GetSsfree();
				if (Account.Instance2.HasPremiumAccess() || Account.Instance2.HasEntry(GameBalance.Instance.GetGpskuWithSuffix(1), true))
				{
					maxSaveSlots += GameBalance.Instance.GetSspaid();
				}

				if (Account.Instance2.GetOrCreateRecord(preview.index).ActiveSaveSlot >= maxSaveSlots)
				{
					Account.Instance2.GetOrCreateRecord(preview.index).ActiveSaveSlot = 0;
					GameUtils.LogDebugIfOn("SceneLobbyManager.OpenFocusItem() - resetting activeSaveSlotIndex to 0, user is using a paid slot.");
				}
			}
			catch (Exception ex)
			{
				GameUtils.LogException3(ex);
			}

			InitStoryChapterInformation2(preview);
			

			focusFade.SetActive(true);

			// Captured only after InitStoryChapterInformation2 has run for this preview, then
			// passed unchanged to the card.
			StoryHintKind anthaState = anthologyStates[preview.index];
			int focusIndex = currentFocusIndex;
			int chapterIndex = currentChapterIndex;
			int progressPercent = GetAnthologyProgressPercent(preview.index);
			int storyIndex = currentStory.index;
			int anthologyIndex = currentAnthology.header.index;

			try
			{
				// Applies only to an anthology synced with a prequel whose first available story
				// is still locked. The prequel's record is copied into this anthology directly
				// when no completed-story requirement is set, or, when one is set, only once
				// IsChapterOverTotalStrict accepts the required story's completed count.
				if (currentAnthology.header.syncWithPrequel && currentAnthology.header.prequelIndex >= 0 && currentAnthology.header.availableStories.Count > 0 && Account.Instance2.GetStorySaveSafe(currentAnthology.header.availableStories[0], -1).Header.IsProgressUnset())
				{
					if (currentAnthology.header.completedStoryIndexRequirement >= 0)
					{
						//Check whether the requirement for dependant anthology is satisfied.
						AssetStoryHeader reqAssetStoryHeader = AssetLookup.FindStoryHeaderByIndex(currentAnthology.header.completedStoryIndexRequirement);
						if (null != reqAssetStoryHeader && reqAssetStoryHeader.IsChapterOverTotalStrict(Account.Instance2.GetStorySaveSafe(reqAssetStoryHeader.index, -1).Header.GetCurrentProgressIndex()))
						{
							//Dependent anthology should be opened. Set prequel story state to "Complete" state.
							Account.Instance2.GetOrCreateRecord(currentAnthology.header.index).CopyFrom3(Account.Instance2.GetOrCreateRecord(currentAnthology.header.prequelIndex));
						}
					}
					else
					{
						//Dependent anthology should be opened. Set prequel story state to "Complete" state.
						Account.Instance2.GetOrCreateRecord(currentAnthology.header.index).CopyFrom3(Account.Instance2.GetOrCreateRecord(currentAnthology.header.prequelIndex));
					}
				}
			}
			catch (Exception ex)
			{
				GameUtils.LogException3(ex);
			}


			focusItem.GetComponent<FocusItem>().UpdateContent(
				preview,
				anthologyData,
				anthaState,
				defaultTagSprite,
				inDevelopmentTagSprite,
				completedTagSprite,
				onHiatusTagSprite,
				focusIndex,
				chapterIndex,
				progressPercent,
				storyIndex,
				anthologyIndex,
				anthologyIsComplete,
				GetAnthologyAvailableChaptersCount(anthologyIndex),
				GetAnthologyTotalChaptersCount(anthologyIndex),
				FindFilterForAnthology(preview.index)
				);

			StartCoroutine(TransitionBackgroundRoutine(focusFade, focusItem, timeFocusItemAnimation, true));

			// A large thumbnail list with at most one frame sets the shared isLowVersion flag to
			// true and more frames set it to false; without a frame list the flag keeps its
			// previous value.
			if ((null != preview) && (null != preview.thumbnailLargeFrames))
			{
				if (preview.thumbnailLargeFrames.Count <= 1)
				{
					AssetAnthologyPreview2.isLowVersion = true;
				}
				else
				{
					AssetAnthologyPreview2.isLowVersion = false;
				}
			}
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}
	}

	/// <summary>
	/// When the profile window is open, LoadingThemeSubscription.PopupPending is set before the
	/// profile card closes; otherwise the game passes screen is shown instead.
	/// </summary>
	void CloseProfileOrFocus()
	{
		try
		{
			if (ProfileItem2.profileWindowActive && null != profileItem2)
			{
				LoadingThemeSubscription.PopupPending = true;
				profileItem2.GetComponent<ProfileItem2>().CloseFocus();
			}
			else
			{
				ShowGamePassesScreen();
			}
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}
	}

	void HandleFreeDiamondsClick()
	{
		OnFreeDiamondsClick();
	}

	/// <summary>
	/// Picks among at most the first three candidates, weighting each by its Progress cubed and
	/// skipping labels longer than maxLabelLength unless that limit is zero or less. Example:
	/// progress 1 and 2 give weights 1 and 8, so the second is returned about 8 times in 9. If no
	/// candidate carries weight, the shortest label among the first three wins; an empty list gives
	/// null.
	/// </summary>
	private static FilterCandidate PickWeightedEntry(List<FilterCandidate> candidates, int maxLabelLength)
	{
		if (candidates.Count == 0)
		{
			return null;
		}

		int count = Mathf.Min(3, candidates.Count);
		float totalWeight = 0f;

		for (int i = 0; i < count; i++)
		{
			if (maxLabelLength <= 0 || candidates[i].Label.Length <= maxLabelLength)
			{
				totalWeight += candidates[i].Progress * candidates[i].Progress * candidates[i].Progress;
			}
		}

		if (totalWeight <= 0f)
		{
			FilterCandidate shortest = candidates[0];
			for (int i = 1; i < count; i++)
			{
				if (candidates[i].Label.Length < shortest.Label.Length)
				{
					shortest = candidates[i];
				}
			}
			return shortest;
		}

		float roll = UnityEngine.Random.value * totalWeight;
		float accumulated = 0f;

		for (int i = 0; i < count; i++)
		{
			if (maxLabelLength <= 0 || candidates[i].Label.Length <= maxLabelLength)
			{
				accumulated += candidates[i].Progress * candidates[i].Progress * candidates[i].Progress;
				if (roll <= accumulated)
				{
					return candidates[i];
				}
			}
		}

		return candidates[0];
	}

	/// <summary>
	/// Shuffle tutorial ladder: while flag 8 is unset it is set and a tutorial popup is shown whose
	/// continue button calls this method again. Each later click sets the next unset flag from 10
	/// to 15, one per click, and shuffles; setting 15 shows a yes/no reconfigure prompt instead,
	/// where yes goes to OnSetupRecommendedFinalize and no or close re-enter this method. Once all
	/// flags are set, every click shuffles directly.
	/// </summary>
	public void OnShuffleClick()
	{
		blockingPopupOpen = false;

		filterState = ItemUseAction.shuffleUse;

		if (!Account.Instance2.IsStoryFlagSet(8))
		{
			Account.Instance2.AddToBucket(8);
			CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("tutshufflebody"), LocalizationManager2.Instance.GetLocalizedText("continue"), new UnityEngine.Events.UnityAction(OnShuffleClick), UiScreenId.popupTools, 0f, 28);
			return;
		}
		if (!Account.Instance2.IsStoryFlagSet(10))
		{
			Account.Instance2.AddToBucket(10);
		}
		else if (!Account.Instance2.IsStoryFlagSet(11))
		{
			Account.Instance2.AddToBucket(11);
		}
		else if (!Account.Instance2.IsStoryFlagSet(12))
		{
			Account.Instance2.AddToBucket(12);
		}
		else if (!Account.Instance2.IsStoryFlagSet(13))
		{
			Account.Instance2.AddToBucket(13);
		}
		else if (!Account.Instance2.IsStoryFlagSet(14))
		{
			Account.Instance2.AddToBucket(14);
		}
		else if (!Account.Instance2.IsStoryFlagSet(15))
		{
			Account.Instance2.AddToBucket(15);
			CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("tutshufflereconfigbody"), LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), OnSetupRecommendedFinalize, this.OnShuffleClick, this.OnShuffleClick, UiScreenId.popupTools, 0f, 28);
			return;
		}

		UpdateAnthologiesPropertiesV2(true, false);
		scrollView1Controller.StopAnimationOnShuffleCoroutine();

		// DestroyImmediate removes the child at once, so childCount drops on each pass and the
		// loop empties the parent; a deferred Destroy would leave the count unchanged and the loop
		// would never end.
		while (largeItemsParent.childCount > 0)
		{
			DestroyImmediate(largeItemsParent.GetChild(0).gameObject);
		}
		while (pageIndicatorsParent.childCount > 0)
		{
			DestroyImmediate(pageIndicatorsParent.GetChild(0).gameObject);
		}
		// Set before the rebuild so the flag is already true while the new items are created.
		scrollView1Controller.isOnShuffleClick = true;
		RebuildLargeItemsAndCards();
	}

	/// <summary>
	/// Returns the first active, toggled-on filter item other than search; if there is none, it
	/// falls back to the saved last filter option parsed as a StoryFilter name, and finally to
	/// filterNew when that option is search, cannot be parsed or throws.
	/// </summary>
	StoryFilter GetActiveFilter2()
	{
		for (int i = 0; i < filterItemObjects.Count; i++)
		{
			FilterItem ii = null == filterItemObjects[i] ? null : filterItemObjects[i].GetComponent<FilterItem>();
			if (null != ii && StoryFilter.filterSearch != ii.id && filterItemObjects[i].activeSelf && null != ii.toggle && ii.toggle.isOn)
			{
				return ii.id;
			}
		}

		try
		{
			StoryFilter filterId = (StoryFilter)Enum.Parse(typeof(StoryFilter), GetLastFilterOption());
			if (StoryFilter.filterSearch != filterId)
			{
				return filterId;
			}
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}
		return StoryFilter.filterNew;
	}

	/// <summary>
	/// Restores the story to its chapter start (RestorePack), queues a backend restart request and removes the
	/// recorded scene choices, both keyed by the id composed from the story index and its current
	/// save slot.
	/// </summary>
	public void RestartChapterSilent(AssetStoryHeader ash, StorySaveData storyAvailable)
	{
		storyAvailable.RestorePack();
		BackendOperationsManager.Instance2.PostponeRequestRestartChapterOrStory(Account.ComposeId2(ash.index, Account.Instance2.GetSaveSlotForStory(ash.index)));
		Account.Instance2.RemoveSceneChoice(Account.ComposeId2(ash.index, Account.Instance2.GetSaveSlotForStory(ash.index)), storyAvailable.Header.GetCurrentProgressIndex());
		GameUtils.LogDebugIfOn("Error: SceneLobbyManager2.RestartChapterSilent() hit. Send this message to Jordan.");
	}

	void OnRewardsPopoverOfferwallClick()
	{
		if (null != rewardsPopover)
			rewardsPopover.Hide();
		OnOfferwallRowClick(4);
	}

	/// <summary>
	/// Looks up the story's entry on the current lobby instance and returns false, with both
	/// outputs null, when there is no instance, no entry or no Id. On success it marks the entry
	/// selected and returns its Name as the pitch, or its Description when Name is null.
	/// </summary>
	public static bool TryGetSharedCardPitch(int storyIndex, out string packageName, out string pitch)
	{
		packageName = null;
		pitch = null;
		try
		{
			if (null == Instance)
			{
				return false;
			}

			LobbyRequestInfo c = Instance.GetLocalizedEntry(storyIndex);

			if (null == c || null == c.Id)
			{
				return false;
			}
			c.IsSelected = true;
			packageName = c.Id;
			pitch = null != c.Name ? c.Name : c.Description;
			return true;
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}
		return false;
	}

	/// <summary>
	/// Does nothing unless the animation is active; it clears the flag, stops and forgets the
	/// coroutine, and hides the shared connecting animation only when asked.
	/// </summary>
	void StopConnectingAnimation(bool hideConnectingAnimation)
	{
		if (false == connectingAnimationActive)
		{
			return;
		}
		connectingAnimationActive = false;
		if (null != connectingAnimationCoroutine)
		{
			StopCoroutine(connectingAnimationCoroutine);
			connectingAnimationCoroutine = null;
		}
		if (hideConnectingAnimation)
		{
			CommonUserInterface.GetOrFindInstance().HideConnectingAnimation();
		}
	}

	public void BeginConnectingAnimation()
	{
		CommonUserInterface.GetOrFindInstance().ShowConnectingAnimation(115);
		StartCoroutine(LobbyRoutine());
	}

	/// <summary>
	/// Acts only while the free-diamonds notification is shown. With a positive SketchCount the
	/// hard-ad countdown replaces the info block, and hardAdCanBeWatched stays true until
	/// ConsumeTrigger fires; that resets SketchCount to 1, enables the button and clears the flag.
	/// With no sketches the info text returns and the flag is cleared.
	/// </summary>
	void UpdateHardAdTimer()
	{
		if (notificationFreeDiamonds.activeSelf)
		{
			if (Account.Instance2.SketchCount > 0)
			{
				incentAdHardTimerBlock.SetActive(true);
				notificationFreeDiamondsInfo.gameObject.SetActive(false);
				textIncentAdHardTimer.text = GameUtils.FormatDurationHms((int)HardTimerState.GetRemainingSeconds());
				textIncentAdHardTimer.SetText(GameUtils.FormatRewardPath((int)HardTimerState.GetRemainingSeconds()), false);

				if (HardTimerState.ConsumeTrigger())
				{
					Account.Instance2.SketchCount = 1;
					incentAdHardButton.interactable = true;
					RewardOption.hardAdCanBeWatched = false;
				}					
				else
				{
					RewardOption.hardAdCanBeWatched = true;
				}
			}
			else
			{
				incentAdHardButton.interactable = true;
				incentAdHardTimerBlock.SetActive(false);
				notificationFreeDiamondsInfo.gameObject.SetActive(true);
				notificationFreeDiamondsText.gameObject.SetActive(true);
				notificationFreeDiamondsImage.SetActive(false);
				RewardOption.hardAdCanBeWatched = false;
			}
		}
		else
		{
			RewardOption.hardAdCanBeWatched = false;
		}

		// The remaining seconds are copied to RewardOption whenever the timer exists, whether or
		// not the notification is shown.
		if (HardTimerState != null)
		{
			RewardOption.hardAdFireTime = (int)HardTimerState.GetRemainingSeconds();
		}			
	}

	/// <summary>
	/// Returns the largest Duration among ranked search results, or 1 when the list is empty or no
	/// value is positive; the negated comparison also catches NaN, so the result is always a
	/// positive divisor.
	/// </summary>
	float GetMaxWeight()
	{
		float maxWeight = 0f;
		for (int i = 0; i < rankedSearchResults.Count; i++)
		{
			if (rankedSearchResults[i].Duration > maxWeight)
			{
				maxWeight = rankedSearchResults[i].Duration;
			}
		}
		if (!(maxWeight > 0f))
		{
			return 1f;
		}
		return maxWeight;
	}

	public void OnSocialFeaturesClick()
	{
		ShowHideSocialFeatures();
	}

	/// <summary>
	/// The height is cached only while the stored value is still at most 73; the first item taller
	/// than 135 replaces it, and from then on the larger cached value blocks further updates.
	/// </summary>
	void RecordItemHeight(RectTransform itemRect)
	{
		if (cachedItemHeight <= 73f && null != itemRect && itemRect.sizeDelta.y > 135f)
		{
			cachedItemHeight = itemRect.sizeDelta.y;
		}
	}

	void ShowExitConfirmPopup(int AssetHeaderIndex)
	{
		string bodyText = LocalizationManager2.CreateLoggedInstance().GetSelectedFormattedTextById(-141).Replace("", BuildNoWrapLabel(AssetHeaderIndex)).Replace("*", LobbyRewardsPopover.ExchangeCooldownText(Account.Instance2.GetCooldownRemaining(AssetHeaderIndex)));
		GameUtils.LogDebugIfEnabledFlag("OnAccountSignInSuccess" + AssetHeaderIndex.ToString());

		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("OnStoryInterfaceFastForwardStop"), bodyText, LocalizationManager2.GetInstance().GetText("confirmexit"), UiScreenId.ifYouPressFlag, 1848f, 57);
	}

	/// <summary>
	/// Ignores null, empty and over-long names, checking length before capitalizing; duplicates are
	/// matched case-insensitively, so "rose" is dropped when "Rose" is already listed.
	/// </summary>
	void AddUniqueLimitedString(List<string> strings, string targetString)
	{
		if(null == strings || null == targetString || targetString.Length == 0 || targetString.Length > MaxNameLength)
		{
			return;
		}

		targetString = CapitalizeFirstLetter(targetString);

		for (int i = 0; i < strings.Count; i++)
		{
			if (string.Equals(strings[i], targetString, StringComparison.OrdinalIgnoreCase))
			{
				return;
			}
		}
		strings.Add(targetString);
	}

	/// <summary>
	/// Reports progress when the save's progress array holds a non-negative second entry, or else
	/// when the current anthology's saved progress is above zero; exceptions are logged and give
	/// false.
	/// </summary>
	bool HasPlayableProgress(StorySaveData cdnDownloaderParams)
	{
		try
		{
			if (cdnDownloaderParams != null && cdnDownloaderParams.Header != null && cdnDownloaderParams.Header.Progress != null && cdnDownloaderParams.Header.Progress.Length > 1 && cdnDownloaderParams.Header.Progress[1] >= 0)
				return true;

			if (null != currentAnthology && null != currentAnthology.header)
			{
				AnthologySave anthologySave = Account.Instance2.FindAnthologyEntry(currentAnthology.header.index);
				if (null != anthologySave && anthologySave.GetProgress(-1) > 0)
					return true;
			}
		}
		catch (Exception e)
		{
			GameUtils.LogExceptionWithPrefix(e);
		}

		return false;
	}
}
