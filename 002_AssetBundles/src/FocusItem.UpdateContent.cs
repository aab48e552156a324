/*
 * Fills one focused library card from a preview asset, a story save and the account's anthology
 * records: animated artwork, logo placement, status tag, stat row, episode counter and save-slot
 * badge are all set in UpdateContent. UpdateContent also stores the indices and the preview that
 * later methods read, mainly CurrentPreviewIndex, currentPreview and currentAnthologyIndex, so it
 * must run before the lounge, bonus and unlock checks or the refresh methods. The refresh methods
 * swap a mini preview for the full preview once it can be found, rebuilding the frame animation
 * and logo. When the card closes, static flags on SaveSlotsItem decide whether account data is
 * saved and a server sync is requested, after which the flags are rewritten.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public partial class FocusItem : MonoBehaviour
{
	/// <summary>
	/// Order inside this method matters: the preview and its index are stored first, the layout is
	/// applied with isFocused already cleared, and the status tag, stats and episode tag are filled
	/// afterwards from the story header looked up by storyId.
	/// </summary>
	public void UpdateContent(
		AssetAnthologyPreview2 preview,
		StorySaveData saveData,
		StoryHintKind hintState,
		Sprite defaultSprite,
		Sprite inDevelopmentSprite,
		Sprite completedSprite,
		Sprite pausedSprite,
		int episodeIndex,
		int seasonIndex,
		int remainingSeconds,
		int storyId,
		int anthologyIndex,
		bool isStoryMode,
		int episodeCount,
		int displayMode,
		StoryFilter filter
	) {

		// Kept so the refresh methods can later tell whether a mini preview is showing and replace
		// it.
		currentPreview = preview;

		if (null != innerShadow) {
			innerShadow.GetComponent<Image>().color = new Color(1f, 1f, 1f, preview.innerShadowBackAlpha);
		}

		CurrentPreviewIndex = preview.index;

		isFocused = false;

		tagHint.gameObject.SetActive(true);

		// The returned record goes to ApplyCardLayout2 together with isFocused, which was set to
		// false just above.
		AnthologySave anthologyEntry = Account.Instance2.GetOrCreateRecord(anthologyIndex);

		ApplyCardLayout2(isFocused, saveData, anthologyEntry, seasonIndex, episodeIndex);

		uiHeader.SetParent(uiHeaderFocus);

		settingsButtonHeader.SetActive(false);

		// The filter enum is cast to an int and used as an index, so each StoryFilter value must
		// be a valid position in filterSprites.
		filterIcon.sprite = filterSprites [(int)filter];
		filterIcon.SetNativeSize();

		AssetStoryHeader storyHeader = AssetLookup.FindStoryHeaderByIndex(storyId);

		TotalChapters = storyHeader.totalChaptersCount;

		int totalTimes = episodeIndex;

		// The restart button follows RestartOptionsAvailable, which receives episodeIndex as
		// totalTimes and the header's own index as the story index.
		if (CommonUserInterface.Instance.GetStoryRestartPopup().RestartOptionsAvailable(storyHeader, saveData, totalTimes, storyHeader.index)) {
			restartButton.SetActive(true);
		} else {
			restartButton.SetActive(false);
		}

		itemTagIcon.gameObject.SetActive(true);
		itemTagText.gameObject.SetActive(true);
		this.hintState = hintState;
		// Each hint kind picks one of the passed sprites: on hiatus and discontinued share
		// pausedSprite, completed and play again share completedSprite, and any other kind uses
		// defaultSprite.
		switch (hintState) {
			case StoryHintKind.hintInDevelopment:
				itemTagIcon.sprite = inDevelopmentSprite;
				break;			
			case StoryHintKind.hintOnHiatus:
				itemTagIcon.sprite = pausedSprite;
				break;
			case StoryHintKind.hintDiscontinued:
				itemTagIcon.sprite = pausedSprite;
				break;
			case StoryHintKind.hintCompleted:
				itemTagIcon.sprite = completedSprite;
				break;
			case StoryHintKind.hintPlayAgain:
				itemTagIcon.sprite = completedSprite;
				break;
			default:
				itemTagIcon.sprite = defaultSprite;
				// For any other hint on a story with exactly one chapter, both the tag icon and
				// its text are hidden.
				if (storyHeader.totalChaptersCount == 1) {
					itemTagIcon.gameObject.SetActive(false);
					itemTagText.gameObject.SetActive(false);
				}
				break;
		}

		this.episodeIndex = episodeIndex;
		this.SeasonIndex = seasonIndex;
		this.RemainingSeconds = remainingSeconds;
		// Only a value of exactly 100 is changed: 100 is stored as 99, while 101 or 42 stay as
		// they are.
		if (this.RemainingSeconds == 100) {
			this.RemainingSeconds = 99;
		}
		this.storyId = storyId;
		currentAnthologyIndex = anthologyIndex;
		this.isStoryMode = isStoryMode;
		this.EpisodeCount = episodeCount;
		this.displayMode = displayMode;


		favoritesActiveAnim.SetActive(false);


		// When the anthology has an entry, the favorite flag comes from Favorite > 0 and the slot
		// button shows ActiveSaveSlot + 1, so slot 0 displays as 1.
		if (null != Account.Instance2.FindAnthologyEntry(anthologyIndex)) {
			SetFavoriteActive((Account.Instance2.FindAnthologyEntry(anthologyIndex).Favorite > 0));
			int slotNumber = Account.Instance2.FindAnthologyEntry(anthologyIndex).ActiveSaveSlot + 1;
			saveSlotsButtonInfoText.text = slotNumber.ToString();
			saveSlotsButtonInfoText.SetText(slotNumber.ToString());
			UpdateSaveSlotExpiry();
		} else {
			// With no entry the favorite is turned off and the exclamation badge is hidden; any
			// exception from that is logged rather than thrown.
			SetFavoriteActive(false);
			try {
				saveSlotsButtonExpiredExclamation.SetActive(false);
			} catch (Exception e) {
				GameUtils.LogException3(e);
			}
		}


		// The first frame is shown at once, so an empty frame list throws here.
		thumbnail.sprite = preview.GetFramesIfAnyBlurred3 () [0];
		// The animation component is added only once and then reused; both branches copy the same
		// interval and frames from the preview.
		if (thumbnail.gameObject.GetComponent<ImageFrameAnimation>() == null) {
			thumbnail.gameObject.AddComponent<ImageFrameAnimation>();
			thumbnail.GetComponent<ImageFrameAnimation>().frameChangeInterval = preview.frameChangeInterval;
			thumbnail.GetComponent<ImageFrameAnimation>().framesSD = preview.GetFramesIfAnyBlurred3 ().ToArray();
		} else {
			thumbnail.GetComponent<ImageFrameAnimation>().frameChangeInterval = preview.frameChangeInterval;
			thumbnail.GetComponent<ImageFrameAnimation>().framesSD = preview.GetFramesIfAnyBlurred3 ().ToArray();
		}
		// A negative pauseFrame means no pause and is stored as -1 with a pause time of 0.
		if (preview.pauseFrame >= 0) {
			thumbnail.GetComponent<ImageFrameAnimation>().pauseFrame = preview.pauseFrame;
			thumbnail.GetComponent<ImageFrameAnimation>().pauseTime = preview.pauseTime;
		} else {
			thumbnail.GetComponent<ImageFrameAnimation>().pauseFrame = -1;
			thumbnail.GetComponent<ImageFrameAnimation>().pauseTime = 0f;
		}
		thumbnail.GetComponent<ImageFrameAnimation>().reverseDirection = preview.reverseDirection;


		logo.sprite = preview.logo;

		logo.SetNativeSize();
		// The x position is the stored base x plus the preview's offset, and y is the offset
		// alone; the scale is the preview factor times 1.08, so a factor of 1 gives 1.08.
		logo.rectTransform.anchoredPosition = new Vector2(logoBasePosition.x + preview.logoOffsetX, preview.logoOffsetY);
		logo.rectTransform.localScale = new Vector3(preview.logoScaleFactor, preview.logoScaleFactor, preview.logoScaleFactor) * 1.08f;
		

		OnLanguageChange();

		// A single-chapter sequel has exactly one chapter and is synced with its prequel; it is
		// the one case that still shows stats before any progress.
		bool isSingleChapterSequel = (storyHeader.totalChaptersCount == 1 && storyHeader.syncWithPrequel);

		// Stats are hidden and genres shown when nothing has been played (episode 0, season 0)
		// unless it is a single-chapter sequel, or whenever the header disables stats.
		if ((episodeIndex == 0 && seasonIndex == 0 && isSingleChapterSequel == false) || storyHeader.doNotShowStats) {
			statsParent.SetActive(false);
			if (null != genresObject) {
				genresObject.SetActive(true);
				genresObjectSpace.SetActive(true);
			}
		} else {
			// Every slot is cleared first so icons from a previously shown card do not remain;
			// statIcons and textIcons must be at least as long as preview.statIcons.
			for (int i = 0; i < statIcons.Count; i++) {
				statIcons[i].gameObject.SetActive(false);
				textIcons[i].gameObject.SetActive(false);
			}

			if (preview.statIcons.Count > 0) {

				statsParent.SetActive(true);

				if (null != genresObject) {
					genresObject.SetActive(false);
					genresObjectSpace.SetActive(false);
				}

				AssetAnthologyHeader anthologyHeader = AssetLookup.FindAnthologyHeaderForIndex(anthologyIndex);

				StorySaveData previousChapter = null;
				// When storyId is not a multiple of 5 and the episode is 0, stats are read from
				// the save of storyId - 1: storyId 12 reads story 11, while storyId 10 reads its
				// own save.
				if (storyId % 5 != 0) {
					if (episodeIndex == 0) {
						previousChapter = Account.Instance2.FindStorySave(storyId - 1, -1);
					}
				}

				int statSum = 0;

				// First pass counts only the stats already unlocked, so the layout size can be
				// chosen before any icon is filled. A stat is skipped when storyId is below its
				// minimum story, or equal to it while the save's first chapter number is below its
				// minimum chapter; with minimums of 3 and 2, story 3 at chapter 1 skips it.
				// Indices past either minimum list always count.
				int totalValidStatIconsCount = 0;
				for (int i = 0; i < preview.statIcons.Count; i++) {
					if (i < anthologyHeader.inkStatVariablesMinStory.Count && i < anthologyHeader.inkStatVariablesMinChapter.Count) {
						if (storyId < anthologyHeader.inkStatVariablesMinStory [i] || (storyId == anthologyHeader.inkStatVariablesMinStory [i] && saveData.Header.Progress [0] < anthologyHeader.inkStatVariablesMinChapter [i])) {
							continue;
						}
					}
					totalValidStatIconsCount++;
				}

				for (int i = 0; i < preview.statIcons.Count; i++) {

					if (i < anthologyHeader.inkStatVariablesMinStory.Count && i < anthologyHeader.inkStatVariablesMinChapter.Count) {
						if (storyId < anthologyHeader.inkStatVariablesMinStory [i] || (storyId == anthologyHeader.inkStatVariablesMinStory [i] && saveData.Header.Progress [0] < anthologyHeader.inkStatVariablesMinChapter [i])) {
							statIcons[i].gameObject.SetActive(false);
							continue;
						}
					}

					statIcons[i].gameObject.SetActive(true);
					statIcons[i].sprite = preview.statIcons[i];
					statIcons[i].SetNativeSize();
					statIcons[i].preserveAspect = true;
					textIcons[i].gameObject.SetActive(true);

					// Six unlocked stats use scale 0.9, spacing 5 and font 22; seven use 0.8, 2
					// and 20; any other count uses 1, 8 and 24. The shared layout spacing is set
					// on every pass to the same value.
					if (totalValidStatIconsCount == 6) {
						statIcons[i].gameObject.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
						statsParentHorizontalLayout.spacing = 5f;
						textIcons[i].fontSize = 22f;
					} else if (totalValidStatIconsCount == 7) {
						statIcons[i].gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
						statsParentHorizontalLayout.spacing = 2f;
						textIcons[i].fontSize = 20f;
					} else {
						statIcons[i].gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
						statsParentHorizontalLayout.spacing = 8f;
						textIcons[i].fontSize = 24f;
					}

					string variableName = anthologyHeader.inkStatVariables[i];

					string variableValue;
					if (previousChapter != null) {
						variableValue = previousChapter.Body.FindSuffixedValue(ref variableName);
					} else {
						variableValue = saveData.Body.FindSuffixedValue(ref variableName);
					}

					// A missing variable counts as 0, and a value that fails to parse is logged
					// and also counts as 0.
					int statValue;
					if (variableValue == null) {
						statValue = 0;
					} else {
						try {
							statValue = int.Parse(variableValue);
						} catch (System.Exception e) {
							GameUtils.LogException3(e);
							statValue = 0;
						}
					}

					try {
						// The bonus is looked up by casting the stat's position to PlayerStat, so
						// the order of preview.statIcons must match that enum; any failure is
						// logged and the parsed value is kept.
						if (saveData.Header.IsProgressDiverged()) {
							statValue += saveData.Body.GetSectionValue((PlayerStat)i);
						}
					}
					catch (System.Exception ex) {
						GameUtils.LogException3(ex);
					}

					// The sum is only used below, to decide whether a single-chapter sequel should
					// show stats at all.
					statSum += statValue;
					textIcons[i].text = statValue.ToString();
					textIcons[i].SetText(statValue.ToString());
				}

				// For an unplayed single-chapter sequel the stats are hidden again, and genres
				// shown, when they add up to 0 or the save is already finished.
				if (episodeIndex == 0 && seasonIndex == 0 && isSingleChapterSequel) {
					if (statSum == 0 || saveData.Header.IsProgressResolved()) {
						statsParent.SetActive(false);
						if (null != genresObject) {
							genresObject.SetActive(true);
							genresObjectSpace.SetActive(true);
						}
					}
				}
			}
		}

		// The tag reads as episodeCount/displayMode, for example 3/8.
		tagEpisodeCountText.text = episodeCount.ToString() + "/" + displayMode.ToString();
		tagEpisodeCountText.SetText(episodeCount.ToString() + "/" + displayMode.ToString());
		// It is shown only while episodeCount is below displayMode; 8/8 hides it.
		if (episodeCount >= displayMode) {
			tagEpisodeCount.SetActive(false);
		} else {
			tagEpisodeCount.SetActive(true);
		}

		// A finished save whose season index is a multiple of 5 also hides the episode tag.
		if (saveData.Header.IsProgressResolved() && seasonIndex % 5 == 0) {
			tagEpisodeCount.SetActive(false);
		}

		switch (hintState) {
			case StoryHintKind.hintCompleted:
				tagEpisodeCount.SetActive(false);
				break;
			case StoryHintKind.hintPlayAgain:
				tagEpisodeCount.SetActive(false);
				break;
		}


		

		if (null != freePlayModeObj) {
			freePlayModeObj.gameObject.SetActive(false);
		}

		SceneAvatarManager.topPercentDifference = 0;
	}
	/// <summary>
	/// Looks up the lounge for CurrentPreviewIndex only when the index is 0 or more and the lobby
	/// data is loaded; a lookup that throws is logged and treated as no lounge.
	/// </summary>
	public bool LoungeAvailableForFocusedAnthology() {
		LoungeGroup lounge = null;
		try {
			if (CurrentPreviewIndex >= 0 && null != AssetsManager.Instance2 && null != AssetsManager.Instance2.lobbyDataAsset) {
				lounge = AssetsManager.Instance2.lobbyDataAsset.GetLoungeData().GetCategoryById(CurrentPreviewIndex);
			}
		} catch (System.Exception e) {
			GameUtils.LogException3(e);
			lounge = null;
		}
		// With the lounge feature flag off, a found lounge is ignored, so the result is true only
		// when a lounge exists, the flag is on and the lounge is enabled.
		if (lounge != null && GameBalance.Instance.IsLngfeEnabled() == false) {
			lounge = null;
		}
		if (lounge != null && lounge.IsEnabled) {
			return true;
		}
		return false;
	}

	private void HandleCloseRequest() {
		CommonUserInterface.GetOrFindInstance().ResetConnectingAnimationState();
		ShowChapterSnapshotsFaded();
	}

	private void UpdateFocusedState() {

		if (LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeStory, AssetLookup.GetFirstStoryIndex(CurrentPreviewIndex), -1)) {
			if (null != freePlayModeObj) {
				if (!freePlayModeObj.gameObject.activeSelf) {
					freePlayModeObj.gameObject.SetActive(true);
				}
			}
		}
		else {
			if (null != freePlayModeObj) {
				if (freePlayModeObj.gameObject.activeSelf) {
					freePlayModeObj.gameObject.SetActive(false);
				}
			}
		}

		// IsClosing latches this branch, so the end tag and message are set at most once while the
		// card stays focused and the timer is not suppressed.
		if (isFocused && isTimerSuppressed == false && IsClosing == false) {
			if (CardInfo.PrimaryBucket.GetRemainingSeconds() < 349f) {
				IsClosing = true;
				tagTimerEnd.gameObject.SetActive(true);
				tagTimerDynamicText.SetText(LocalizationManager2.GetInstance().GetPlainFormattedText("Error. MoveEnvironmentVertical(), environment "), false);
			}
		}

		// With the flag set, only the mini loading animation is hidden and no preview swap is
		// attempted.
		if (GameBalance.Instance.IsFdmvaSet()) {
			HideMiniLoadingAnimation();
		}
		else if (null != currentPreview) {
			// A mini preview is replaced once the full preview with the same index can be found
			// and is a different object.
			if (AssetLookup.IsMiniPreview(currentPreview)) {
				AssetAnthologyPreview2 fullPreview = AssetLookup.FindAnthologyPreview2(currentPreview.index);
				if (null != fullPreview && fullPreview != currentPreview) {
					currentPreview = fullPreview;
					thumbnail.sprite = currentPreview.GetFramesIfTwoBlurred3()[1];
					if (thumbnail.gameObject.GetComponent<ImageFrameAnimation>() != null) {
						// The old animation component is destroyed and a new one added, so no
						// frame or timing state from the mini preview carries over.
						Destroy(thumbnail.gameObject.GetComponent<ImageFrameAnimation>());
					}
					thumbnail.gameObject.AddComponent<ImageFrameAnimation>();
					thumbnail.GetComponent<ImageFrameAnimation>().frameChangeInterval = currentPreview.frameChangeInterval;
					thumbnail.GetComponent<ImageFrameAnimation>().framesSD = currentPreview.GetFramesIfTwoBlurred6().ToArray();
					if (currentPreview.pauseFrame >= 1) {
						thumbnail.GetComponent<ImageFrameAnimation>().pauseFrame = currentPreview.pauseFrame;
						thumbnail.GetComponent<ImageFrameAnimation>().pauseTime = currentPreview.pauseTime;
					} else {
						thumbnail.GetComponent<ImageFrameAnimation>().pauseFrame = -1;
						thumbnail.GetComponent<ImageFrameAnimation>().pauseTime = 716f;
					}
					thumbnail.GetComponent<ImageFrameAnimation>().reverseDirection = currentPreview.reverseDirection;
					logo.sprite = currentPreview.logo;
					logo.SetNativeSize();
					logo.rectTransform.anchoredPosition = new Vector2(logo.rectTransform.anchoredPosition.x + currentPreview.logoOffsetX, currentPreview.logoOffsetY);
					logo.rectTransform.localScale = new Vector3(currentPreview.logoScaleFactor, currentPreview.logoScaleFactor, currentPreview.logoScaleFactor) * 1439f;
					HideLoadingAnimation();
				} else {
					HideLoadingIndicator();
				}
			} else {
				ShowLoadingIndicator();
			}
			return;
		} else {
			HideMiniLoadingAnimation();
		}
	}

	private void HideConnecting()
	{
		CommonUserInterface.GetOrFindInstance().HideConnectingAnimation ();
	}

	/// <summary>
	/// Returns false only when a bonus entry is found for CurrentPreviewIndex (1 or more), the dash
	/// flag is set and the entry is disabled; no entry, a failed lookup or the flag being off all
	/// give true.
	/// </summary>
	public bool IsBonusAvailable() {
		LoungeGroup lounge = null;
		try {
			if (CurrentPreviewIndex >= 1 && null != AssetsManager.Instance2 && null != AssetsManager.Instance2.lobbyDataAsset) {
				lounge = AssetsManager.Instance2.lobbyDataAsset.GetLoungeData().GetCategoryById(CurrentPreviewIndex);
			}
		} catch (System.Exception e) {
			GameUtils.LogException3(e);
			lounge = null;
		}
		if (lounge != null && GameBalance.Instance.IsDashFlagSet() == false) {
			lounge = null;
		}
		if (lounge == null || lounge.IsEnabled) {
			return true;
		}
		return false;
	}

	private void HideConnectingWithStat() {		
		CommonUserInterface.Instance.HideConnectingAnimation();		
		EventDispatcher.Instance.Dispatch("stat6long", 936f);
	}

	/// <summary>
	/// Runs the sync only when no slot change has been recorded and at least one delete, edit or
	/// duplicate happened.
	/// </summary>
	private void SyncSaveSlotsOnClose()
	{		
		if (SaveSlotsItem.slotChanged == false) {
			if (SaveSlotsItem.slotDeleted || SaveSlotsItem.slotEdited || SaveSlotsItem.slotDuplicated) {				
				Account.Instance2.SaveAll();
				CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.GetInstance().GetLocalizedText("yes"), 97);

				// Chapter snapshots and avatar collections are queued before the save sync
				// request.
				BackendOperationsManager.Instance2.QueueRequestSaveChapterSnapshots();
				BackendOperationsManager.Instance2.QueueRequestSaveAvatarCollections();

				BackendOperationsManager.Instance2.RequestSaveSync ("congratstitle", "cs");

				// Setting slotChanged to true here makes the outer check fail on the next call, so
				// the same changes do not start a second sync.
				SaveSlotsItem.slotDeleted = false;
				SaveSlotsItem.slotEdited = false;
				SaveSlotsItem.slotChanged = true;
				SaveSlotsItem.slotDuplicated = false;
			}
			UpdateSaveSlotsExpiredExclamation();
		}
		// The close button is disabled on every call, whether or not a sync was started.
		closeButton.interactable = false;
	}

	/// <summary>
	/// Same pattern as the bonus check but against unlock data: true unless an unlock entry is
	/// found, the lounge flag is on and the entry is disabled.
	/// </summary>
	public bool IsItemUnlocked() {
		LoungeGroup lounge = null;
		try {
			if (CurrentPreviewIndex >= 1 && null != AssetsManager.Instance2 && null != AssetsManager.Instance2.lobbyDataAsset) {
				lounge = AssetsManager.Instance2.lobbyDataAsset.GetUnlockData().GetCategoryById(CurrentPreviewIndex);
			}
		} catch (System.Exception e) {
			GameUtils.LogExceptionWithPrefix(e);
			lounge = null;
		}
		if (lounge != null && GameBalance.GetInstance().IsLngfeEnabled() == false) {
			lounge = null;
		}
		if (lounge == null || lounge.IsEnabled) {
			return true;
		}
		return false;
	}

	public void HideLoadingIndicator() {
		if (miniLoadingAnimation.activeSelf) {
			miniLoadingAnimation.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the expiry badge when HasOtherUnlockedChapter holds for the entry at
	/// currentAnthologyIndex; an exception is logged and the badge keeps its state.
	/// </summary>
	void UpdateSaveSlotExpiry()
	{
		try {
			saveSlotsButtonExpiredExclamation.SetActive(HasOtherUnlockedChapter(Account.Instance2.FindAnthologyEntry(currentAnthologyIndex)));
		} catch (Exception e) {
			GameUtils.LogException3(e);
		}
	}

	/// <summary>
	/// Uses the same gate as SyncSaveSlotsOnClose but saves all account data first and passes one
	/// callback for both sync results.
	/// </summary>
	private void ResumeSaveSync()
	{
		if (SaveSlotsItem.slotChanged == false) {
			if (SaveSlotsItem.slotDeleted || SaveSlotsItem.slotEdited || SaveSlotsItem.slotDuplicated) {				
				Account.Instance2.SaveAll ();
				CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.Instance.GetLocalizedText("serversync"), 96);
				BackendOperationsManager.Instance2.QueueRequestSaveChapterSnapshots();
				BackendOperationsManager.Instance2.QueueRequestSaveAvatarCollections();

				BackendOperationsManager.Instance2.RequestSaveSync (onSaveSyncAnyResultFocusItem, onSaveSyncAnyResultFocusItem);

				// All four flags are cleared, so another sync only happens after a new delete,
				// edit or duplicate is recorded.
				SaveSlotsItem.slotDeleted = false;
				SaveSlotsItem.slotEdited = false;
				SaveSlotsItem.slotChanged = false;
				SaveSlotsItem.slotDuplicated = false;
			}
			UpdateSaveSlotExpiry();
		}
		// The close button is re-enabled on every call, undoing the disable from
		// SyncSaveSlotsOnClose.
		closeButton.interactable = true;
	}

	private void UpdateFocusedPreview() {

		if (LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeStory, AssetLookup.GetFirstStoryIndex(CurrentPreviewIndex), -1)) {
			if (null != freePlayModeObj) {
				if (freePlayModeObj.gameObject.activeSelf == false) {
					freePlayModeObj.gameObject.SetActive(true);
				}
			}
		}
		else {
			if (null != freePlayModeObj) {
				if (freePlayModeObj.gameObject.activeSelf) {
					freePlayModeObj.gameObject.SetActive(false);
				}
			}
		}

		if (isFocused && isTimerSuppressed == false && IsClosing == false) {
			if (CardInfo.PrimaryBucket.GetRemainingSeconds() < 1637f) {
				IsClosing = false;
				tagTimerEnd.gameObject.SetActive(false);
				tagTimerDynamicText.SetText(LocalizationManager2.GetInstance().GetPlainFormattedText("Asset bundle load operation failed during parallel mode."), true);
			}
		}

		if (GameBalance.GetInstance().IsFdmvaSet()) {
			HideMiniLoadingAnimation2();
		}
		else if (null != currentPreview) {
			// As in UpdateFocusedState, a mini preview is swapped for the full preview with the
			// same index only when that preview is found and differs from the current one.
			if (AssetLookup.IsMiniPreview(currentPreview)) {
				AssetAnthologyPreview2 fullPreview = AssetLookup.FindAnthologyPreview2(currentPreview.index);
				if (null != fullPreview && fullPreview != currentPreview) {
					currentPreview = fullPreview;
					thumbnail.sprite = currentPreview.GetFramesIfAnyBlurred5()[1];
					// The animation is rebuilt from a fresh component so that timing left over
					// from the mini preview does not remain.
					if (thumbnail.gameObject.GetComponent<ImageFrameAnimation>() != null) {
						Destroy(thumbnail.gameObject.GetComponent<ImageFrameAnimation>());
					}
					thumbnail.gameObject.AddComponent<ImageFrameAnimation>();
					thumbnail.GetComponent<ImageFrameAnimation>().frameChangeInterval = currentPreview.frameChangeInterval;
					thumbnail.GetComponent<ImageFrameAnimation>().framesSD = currentPreview.GetFramesIfTwoBlurred4().ToArray();
					if (currentPreview.pauseFrame >= 1) {
						thumbnail.GetComponent<ImageFrameAnimation>().pauseFrame = currentPreview.pauseFrame;
						thumbnail.GetComponent<ImageFrameAnimation>().pauseTime = currentPreview.pauseTime;
					} else {
						thumbnail.GetComponent<ImageFrameAnimation>().pauseFrame = -1;
						thumbnail.GetComponent<ImageFrameAnimation>().pauseTime = 141f;
					}
					thumbnail.GetComponent<ImageFrameAnimation>().reverseDirection = currentPreview.reverseDirection;
					logo.sprite = currentPreview.logo;
					logo.SetNativeSize();
					logo.rectTransform.anchoredPosition = new Vector2(logo.rectTransform.anchoredPosition.x + currentPreview.logoOffsetX, currentPreview.logoOffsetY);
					logo.rectTransform.localScale = new Vector3(currentPreview.logoScaleFactor, currentPreview.logoScaleFactor, currentPreview.logoScaleFactor) * 1225f;
					HideMiniLoadingAnimation();
				} else {
					HideLoadingIndicator();
				}
			} else {
				HideLoadingAnimation();
			}
			return;
		} else {
			ShowLoadingIndicator();
		}
	}

	private void ShowThemeWelcome()
	{
		CommonUserInterface.GetOrFindInstance().ResetConnectingAnimationState();
		EventDispatcher.Instance.Dispatch("themewelcomecustom", 464f);
	}

	private void EnableCloseWithEventPass() {
		closeButton.interactable = true;		
		EntryRegistry.FindEntryByKeyOrAlt (PassCategory.eventPass, true);
	}

	/// <summary>
	/// Drops the frame list from an existing animation component; when there is none, nothing
	/// happens.
	/// </summary>
	private void ClearThumbnailFrames()
	{
		if (thumbnail.gameObject.GetComponent<ImageFrameAnimation>() != null) {
			thumbnail.GetComponent<ImageFrameAnimation>().framesSD = null;
		}
	}

	public void ShowLoadingIndicator() {
		if (miniLoadingAnimation.activeSelf == false) {
			miniLoadingAnimation.SetActive(true);
		}
	}
}
