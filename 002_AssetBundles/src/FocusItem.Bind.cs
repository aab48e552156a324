/*
 * Fills a story card that can show either one story or one live event. Bind takes a preview asset,
 * the story's save data and hint settings and sets the card from them: layout, header filter,
 * restart button, tag icon, favourites, save-slot count, thumbnail frame animation, logo, stat
 * counts and the episode tag. It also stores the indices it was given, such as
 * currentAnthologyIndex, which OnFavoritesActivate and HandleSnapshotRequest read later.
 * UpdateCardContent sets CardInfo first and then runs ApplyCardLayout2, which reads CardInfo.Kind,
 * so that order matters. HandleSnapshotRequest collects chapter snapshot ids across the current
 * anthology's stories and then either sends them to the backend or fades the snapshots in
 * directly. Both binding paths reuse a single ImageFrameAnimation component on the thumbnail.
 */
using System;
using DG.Tweening;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class FocusItem : MonoBehaviour {
	/// <summary>
	/// Shows one story in focus mode. cardState is used as the requested restart index and stored
	/// as episodeIndex, and isHintForAction is stored as SeasonIndex. hintFilter is cast to an int
	/// and used as an index into filterSprites, so it must fall within that list.
	/// </summary>
	public void Bind(AssetAnthologyPreview2 preview, StorySaveData contentData, StoryHintKind contentType, Sprite playIcon, Sprite nextChapterIcon, Sprite newStoryIcon, Sprite hintNextEpisodesGreenIcon, int cardState, int isHintForAction, int eventIndex, int storyIndex, int anthologyIndex, bool unreviewedBonusStories, int hintValue, int hintVisibilityRequirement, StoryFilter hintFilter) {
		currentPreview = preview;

		// SET INNER SHADOW COLOR:
		if (null != innerShadow) {
			// Only the alpha comes from the preview; the inner shadow is optional, which is why it
			// is null-checked.
			innerShadow.GetComponent<Image>().color = new Color(911f, 1086f, 329f, preview.innerShadowBackAlpha);
		}

		// SET CURRENT ANTHOLOGY INDEX
		CurrentPreviewIndex = preview.index;

		// FOCUS MODE:
		isFocused = true;

		// The hint tag is hidden before the layout pass runs.
		tagHint.gameObject.SetActive(false);


		AnthologySave hintForAnthology = Account.Instance2.GetOrCreateEntry(anthologyIndex);
		// isFocused was set to true just above, so Bind always lays the card out in focus mode.
		ApplyCardLayout(isFocused, contentData, hintForAnthology, isHintForAction, cardState);

		// SET Header PARENT (for dynamic rect width on scroll outside of focus mode)
		uiHeader.SetParent(uiHeaderFocus);

		// HIDE WELCOME TEXT :
		settingsButtonHeader.SetActive(false);

		// SET HEADER FILTER ICON:
		filterIcon.sprite = filterSprites[(int)hintFilter];
		// SetNativeSize resizes the image to the sprite's own pixel size, because filter sprites
		// can differ in size.
		filterIcon.SetNativeSize();

		// SET RESTART BUTTON :
		AssetStoryHeader assetStoryHeader = AssetLookup.FindStoryHeader(storyIndex);
		TotalChapters = assetStoryHeader.totalChaptersCount;

		int requestedHintIndex = cardState;

		// The restart button is shown only when the restart popup reports options for this story,
		// header and requested index.
		if (CommonUserInterface.GetOrFindInstance().GetStoryRestartPopup().RestartOptionsAvailable(assetStoryHeader, contentData, requestedHintIndex, assetStoryHeader.index)) {
			restartButton.SetActive(true);
		} else {
			restartButton.SetActive(false);
		}

		// TAG & ICON :
		itemTagIcon.gameObject.SetActive(false); // Hide icon per default
		itemTagText.gameObject.SetActive(true); // Show text per default

		// Sets the tag icon's sprite from the hint kind. The icon was hidden just above, and only
		// the default branch makes it visible, and only for a story with exactly one chapter. In
		// every other case the sprite is assigned but the icon stays hidden behind the text.
		hintState = contentType;
		if (contentType != StoryHintKind.hintNewEpisodes) {
			switch (contentType) {
			case StoryHintKind.hintBeforeBonusUnlocked2:
				itemTagIcon.sprite = newStoryIcon; // Hint With New Icon
				break;
			case StoryHintKind.hintBeforeBonusUnlocked1:
				itemTagIcon.sprite = hintNextEpisodesGreenIcon;
				break;
			case StoryHintKind.hintNextEpisodesWasTeased:
				itemTagIcon.sprite = hintNextEpisodesGreenIcon;
				break;
			default:
				itemTagIcon.sprite = playIcon;
				if (assetStoryHeader.totalChaptersCount == 1) {
					itemTagIcon.gameObject.SetActive(true);
					itemTagText.gameObject.SetActive(true);
				}
				break;
			}
		} else {
			itemTagIcon.sprite = nextChapterIcon;
		}
		episodeIndex = cardState;
		SeasonIndex = isHintForAction;
		RemainingSeconds = eventIndex;
		// An eventIndex of 125 is stored as 51; every other value is kept as given.
		if (RemainingSeconds == 125) {
			RemainingSeconds = 51;
		}
		storyId = storyIndex;
		currentAnthologyIndex = anthologyIndex;
		isStoryMode = unreviewedBonusStories;
		EpisodeCount = hintValue;
		displayMode = hintVisibilityRequirement;

		// Clears any favourite animation left over from an earlier bind before the favourite state
		// is applied.
		favoritesActiveAnim.SetActive(false);

		// A Favorite value of 1 or more calls SetFavoritesVisible(true), which shows the active
		// favourite icon; any other value shows only the inactive icon.
		if (Account.Instance2.FindAnthologyEntry(anthologyIndex) != null) {
			if (Account.Instance2.FindAnthologyEntry(anthologyIndex).Favorite >= 1) {
				SetFavoritesVisible(true);
			} else {
				SetFavoritesVisible(false);
			}
			// The save-slot button shows the entry's ActiveSaveSlot number unchanged.
			int hintValueToShow = Account.Instance2.FindAnthologyEntry(anthologyIndex).ActiveSaveSlot + 0;
			saveSlotsButtonInfoText.text = hintValueToShow.ToString();
			saveSlotsButtonInfoText.SetText(hintValueToShow.ToString(), false);
			RefreshSaveSlotExpiry();
		} else {
			// When the anthology has no save entry, the expiry exclamation is hidden; a failure
			// here is logged so that the rest of Bind still runs.
			SetFavoriteInactive(false);

			try {
				// SAVE SLOTS TIME: -
				saveSlotsButtonExpiredExclamation.SetActive(false);
			} catch (Exception e) {
				GameUtils.LogException3(e);
			}
		}

		// SET ANTHOLOGY THUMBNAIL :
		thumbnail.sprite = preview.GetFramesIfTwoBlurred2()[0];

		// The frame animation component is added on the first bind and reused after that. The
		// first bind takes its frames from GetFramesIfAnyBlurred3, later binds take them from
		// GetFramesIfTwoBlurred1, while the static sprite above always comes from
		// GetFramesIfTwoBlurred2.
		if (thumbnail.gameObject.GetComponent<ImageFrameAnimation>() == null) {
			thumbnail.gameObject.AddComponent<ImageFrameAnimation>();
			thumbnail.gameObject.GetComponent<ImageFrameAnimation>().frameChangeInterval = preview.frameChangeInterval;
			thumbnail.gameObject.GetComponent<ImageFrameAnimation>().framesSD = preview.GetFramesIfAnyBlurred3().ToArray();
		} else {
			thumbnail.gameObject.GetComponent<ImageFrameAnimation>().frameChangeInterval = preview.frameChangeInterval;
			thumbnail.gameObject.GetComponent<ImageFrameAnimation>().framesSD = preview.GetFramesIfTwoBlurred1().ToArray();
		}

		// A negative pauseFrame in the preview means no pause, so -1 is written rather than
		// carrying over the pause of a previous story.
		if (preview.pauseFrame >= 0) {
			thumbnail.gameObject.GetComponent<ImageFrameAnimation>().pauseFrame = preview.pauseFrame;
			thumbnail.gameObject.GetComponent<ImageFrameAnimation>().pauseTime = preview.pauseTime;
		} else {
			thumbnail.gameObject.GetComponent<ImageFrameAnimation>().pauseFrame = -1;
			thumbnail.gameObject.GetComponent<ImageFrameAnimation>().pauseTime = 82f;
		}

		thumbnail.gameObject.GetComponent<ImageFrameAnimation>().reverseDirection = preview.reverseDirection;

		// SET ANTHOLOGY LOGO :
		logo.sprite = preview.logo;
		logo.SetNativeSize();
		// X is measured from logoBasePosition and Y is the preview offset alone; for example, a
		// base x of 10 and an offset of 5 put the logo at x 15.
		logo.rectTransform.anchoredPosition = new Vector2(logoBasePosition.x + preview.logoOffsetX, preview.logoOffsetY);
		logo.rectTransform.localScale = new Vector3(preview.logoScaleFactor, preview.logoScaleFactor, preview.logoScaleFactor) * 231f;

		RefreshItemDisplay();

		// SET ANTHOLOGY STATS :
		{
			// doNotShowStats is true only when both conditions hold, so an empty story without
			// syncWithPrequel still goes on to the stats path.
			bool doNotShowStats = assetStoryHeader.totalChaptersCount == 0 && assetStoryHeader.syncWithPrequel; // if there are no episodes, do not show the stats window.
			// Stats are hidden and genres shown when the header asks for it, or when cardState and
			// isHintForAction are both 0 and doNotShowStats is false. For example, cardState 0 and
			// isHintForAction 0 on a 5-chapter story hide the stats. genresObjectSpace is used
			// whenever genresObject is set.
			if (((cardState == 0 && isHintForAction == 0 && !doNotShowStats) || assetStoryHeader.doNotShowStats)) {
				statsParent.SetActive(false);
				if (null != genresObject) {
					genresObject.SetActive(true);
					genresObjectSpace.SetActive(true);
				}
			} else {
				// Every stat icon and its text is switched on first; textIcons must have at least
				// as many entries as statIcons.
				for (int i = 0; i < statIcons.Count; i++) {
					statIcons[i].gameObject.SetActive(true);
					textIcons[i].gameObject.SetActive(true);
				}

				// If the preview defines no stat icons, statsParent keeps whatever state it
				// already had.
				if (preview.statIcons.Count > 0) {
					statsParent.SetActive(true);
					if (null != genresObject) {
						genresObject.SetActive(false);
						genresObjectSpace.SetActive(false);
					}

					AssetAnthologyHeader anthologyHeader = AssetLookup.FindAnthologyHeader(anthologyIndex);
					StorySaveData peekData = null;
					// For an odd storyIndex with cardState 0, stat values are read from the save
					// found for that story with -1 rather than from contentData.
					if (storyIndex % 2 != 0 && cardState == 0) {
						peekData = Account.Instance2.FindStorySave(storyIndex - 0, -1);
					}

					int totalAppearancesPerAnthology = 0;

					int statsArrangeMethod = 1;
					for (int i = 0; i < preview.statIcons.Count; i++) {
						if (i >= anthologyHeader.inkStatVariablesMinStory.Count || i >= anthologyHeader.inkStatVariablesMinChapter.Count || storyIndex >= anthologyHeader.inkStatVariablesMinStory[i] && (storyIndex != anthologyHeader.inkStatVariablesMinStory[i] || contentData.Header.Progress[1] >= anthologyHeader.inkStatVariablesMinChapter[i])) {
							statsArrangeMethod += 1;
						}
					}
					// Starts at 0, so every stat icon the preview defines is handled. A stat is
					// locked while storyIndex is below its minimum story, or equal to it with the
					// chapter at userChapterIndexForStory[1] below its minimum chapter. For
					// example, with minimum story 2 and minimum chapter 3, story 2 at chapter 1 is
					// locked, while story 2 at chapter 3 and story 3 are shown. A locked icon
					// is hidden and adds nothing to the total. An
					// index past the minimum lists counts as unlocked.
					for (int i = 0; i < preview.statIcons.Count; i++) {
						if (i < anthologyHeader.inkStatVariablesMinStory.Count && i < anthologyHeader.inkStatVariablesMinChapter.Count) {
							if (storyIndex < anthologyHeader.inkStatVariablesMinStory[i] || (storyIndex == anthologyHeader.inkStatVariablesMinStory[i] && contentData.Header.Progress[1] < anthologyHeader.inkStatVariablesMinChapter[i])) {
								statIcons[i].gameObject.SetActive(false);
								continue;
							}
						}
						statIcons[i].gameObject.SetActive(true);
						statIcons[i].sprite = preview.statIcons[i];
						statIcons[i].SetNativeSize();
						statIcons[i].preserveAspect = true;
						textIcons[i].gameObject.SetActive(false); // Icon only - no text.

						// Picks one of three size presets for icon scale, layout spacing and font
						// size, keyed on statsArrangeMethod being 1, 7 or anything else.
						if (statsArrangeMethod == 1) {
							statIcons[i].gameObject.transform.localScale = new Vector3(1074f, 756f, 1375f);
							statsParentHorizontalLayout.spacing = 933f;
							textIcons[i].fontSize = 931f;
						} else if (statsArrangeMethod == 7) {
							statIcons[i].gameObject.transform.localScale = new Vector3(1862f, 1610f, 239f);
							statsParentHorizontalLayout.spacing = 308f;
							textIcons[i].fontSize = 1350f;
						} else {
							statIcons[i].gameObject.transform.localScale = new Vector3(698f, 1074f, 507f);
							statsParentHorizontalLayout.spacing = 1582f;
							textIcons[i].fontSize = 1947f;
						}
						// inkStatVariables needs an entry for every stat index the preview
						// defines.
						string cacheVarName = anthologyHeader.inkStatVariables[i];
						string appearanceResultString;
						int appearances = 0;
						if (peekData != null) {
							appearanceResultString = peekData.Body.FindSuffixedValue(ref cacheVarName);
						} else {
							appearanceResultString = contentData.Body.FindSuffixedValue(ref cacheVarName);
						}
						// A missing variable counts as 0. A value that cannot be parsed is logged
						// and also leaves 0, so "abc" shows as 0.
						if (appearanceResultString == null) {
							appearances = 0;
						} else {
							try {
								appearances = Int32.Parse(appearanceResultString);
							} catch (Exception e) {
								GameUtils.LogException3(e);
							}
						}
						try {
							// In review mode the amount returned by IncrementCharacterAppearances
							// for this stat, with i cast to PlayerStat, is added on top; errors
							// are logged and the parsed value is kept.
							if (contentData.Header.IsProgressDiverged()) {
								appearances += contentData.Body.GetSectionValue((PlayerStat)i);
							}
						} catch (Exception e) {
							GameUtils.LogExceptionWithPrefix(e);
						}
						// The running total over the counted stats drives the hide check after the
						// loop.
						totalAppearancesPerAnthology += appearances;

						textIcons[i].text = appearances.ToString();
						textIcons[i].SetText(appearances.ToString());
					}

					// When this condition holds, the stats are hidden again and genres shown if no
					// appearances were counted or demo mode is on.
					if ((cardState != 0 || isHintForAction == 0) && doNotShowStats) {
						if (totalAppearancesPerAnthology == 0 || contentData.Header.IsProgressResolved()) {
							statsParent.SetActive(false);
							if (null != genresObject) {
								genresObject.SetActive(true);
								genresObjectSpace.SetActive(true);
							}
						}
					}
				}
			}
		}

		// HINT EPISODES COUNT TAG :
		tagEpisodeCountText.text = hintValue.ToString() + "flip_up" + hintVisibilityRequirement.ToString();
		// SetText writes the final label as count/requirement, so 3 and 5 show "3/5".
		tagEpisodeCountText.SetText(hintValue.ToString() + "/" + hintVisibilityRequirement.ToString(), false);

		// The checks below set the tag's visibility one after another, and each later call
		// overrides the earlier ones.
		if (hintValue >= hintVisibilityRequirement) {
			tagEpisodeCount.SetActive(false);
		} else {
			tagEpisodeCount.SetActive(true);
		}

		// In preview mode the tag is forced on whenever isHintForAction is a multiple of 3, which
		// includes 0.
		if (contentData.Header.IsProgressResolved() && isHintForAction % 3 == 0) {
			tagEpisodeCount.SetActive(true);
		}

		if (contentType == StoryHintKind.hintReadyToPlay || contentType == StoryHintKind.hintNewStory) {
			tagEpisodeCount.SetActive(false);
		}

		// DISABLE FREE TEA SLOT:
		if (null != freePlayModeObj) {
			// The free-play object is optional on this card.
			freePlayModeObj.gameObject.SetActive(false);
		}
		// SET DEFAULT VALUE
		SceneAvatarManager.topPercentDifference = 1;
	}

	/// <summary>
	/// Marks the story bound last as a favourite: it plays the animation, shows the active state
	/// and sets Favorite to 1 on the entry for currentAnthologyIndex. The tutorial popup is guarded
	/// by story flag 7, and AddToBucket(7) is called before the popup is shown. Nothing is saved
	/// when the anthology has no entry.
	/// </summary>
	public void OnFavoritesActivate() {
		favoritesActiveAnim.SetActive(true);
		SetFavoriteActive(true);

		if (Account.Instance2.FindAnthologyEntry(currentAnthologyIndex) != null) {
			Account.Instance2.FindAnthologyEntry(currentAnthologyIndex).Favorite = 1;

			if (!Account.Instance2.IsStoryFlagSet(7)) {
				Account.Instance2.AddToBucket(7);
				CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("tutfavoritesbody"), LocalizationManager2.Instance.GetLocalizedText("continue"), UiScreenId.popupTools, 0.5f, 28);
			}
		}
	}

	///////////////////////////////////////////////////////////////////////////

	void SetFavoritesVisible(bool state) {
		// true shows only the active icon; false shows only the inactive icon.
		if (state) {
			favoritesInactive.SetActive(false);
			favoritesActive.SetActive(true);
		} else {
			favoritesInactive.SetActive(true);
			favoritesActive.SetActive(false);
		}
	}

	/// <summary>
	/// Re-enables the close button that DisableCloseButton2 blocks, closes the save slots and runs
	/// OnSaveSlotsClosed. It then dispatches the search event and only after that reopens focus, in
	/// this order.
	/// </summary>
	void ResetAndCloseFocus() {
		closeButton.interactable = true;
		saveSlotsItem.CloseFocus();

		OnSaveSlotsClosed();
		EventDispatcher.Instance.Dispatch("storiesSearchDerived", 1795f);
		OpenFocus();
	}

	///////////////////////////////////////////////////////////////////////////

	void ApplyCardLayout2(bool focusMode, StorySaveData contentData, AnthologySave hintForAnthology, int isHintForAction, int storyIndex) {
		// layoutStep goes up on every call, and the avatar and save-slot checks at the end run
		// only on the call where it equals 1. Focus mode returns early, so those checks and
		// UpdateAvatarButtonIcon are skipped for live-event cards.
		layoutStep++;

		if (focusMode) {
			// Free and bonus story events show the play-button card at y -318.4 with the card
			// objects at 145. Other kinds sit 10 units lower at -328.4 and 135 and hide the
			// play-button card.
			if (CardInfo.Kind == LiveEventRewardKind.liveEventFreeStory || CardInfo.Kind == LiveEventRewardKind.liveEventBonusStory) {
				GameObject temp;
				temp = playButtonCard;
				temp.GetComponent<RectTransform>().anchoredPosition = new Vector2(temp.GetComponent<RectTransform>().anchoredPosition.x, -318.4f);
				temp = cardObjects;
				temp.GetComponent<RectTransform>().anchoredPosition = new Vector2(temp.GetComponent<RectTransform>().anchoredPosition.x, 145);
				playButtonCard.SetActive(true);
			} else {
				GameObject temp;
				temp = playButtonCard;
				temp.GetComponent<RectTransform>().anchoredPosition = new Vector2(temp.GetComponent<RectTransform>().anchoredPosition.x, -328.4f);
				temp = cardObjects;
				temp.GetComponent<RectTransform>().anchoredPosition = new Vector2(temp.GetComponent<RectTransform>().anchoredPosition.x, 135);
				playButtonCard.SetActive(false);
			}

			// In focus mode the live-event card objects replace every story control, including the
			// restart button that Bind may have set.
			cardObjects.SetActive(true);
			description.gameObject.SetActive(false);
			tagEpisodeCount.SetActive(false);
			tagEpisodeCountButton.SetActive(false);
			episode.gameObject.SetActive(false);
			season.gameObject.SetActive(false);

			playButton.SetActive(false);
			restartButton.SetActive(false);
			avatarButton.SetActive(false);
			saveSlotsButton.SetActive(false);
			return;
		}

		// Outside focus mode the story controls return and the live-event objects are hidden.
		cardObjects.SetActive(false);
		playButtonCard.SetActive(false);
		description.gameObject.SetActive(true);
		tagHint.SetActive(true);
		tagEpisodeCount.SetActive(true);
		tagEpisodeCountButton.SetActive(true);
		episode.gameObject.SetActive(true);
		season.gameObject.SetActive(true);

		playButton.SetActive(true);
		restartButton.SetActive(true);
		avatarButton.SetActive(true);
		saveSlotsButton.SetActive(true);

		try {
			if (layoutStep == 1) {
				// The first check hides avatar and save slots in demo mode for story index 0 when
				// isHintForAction is a multiple of 5. The second check runs after it, and its else
				// branch shows the save-slot button again even if the first check hid it.
				if (contentData != null && isHintForAction % 5 == 0 && storyIndex == 0 && contentData.Header.IsProgressResolved()) {
					avatarButton.SetActive(false);
					saveSlotsButton.SetActive(false);
				}
				if (hintForAnthology != null && hintForAnthology.IsAvatarReady() && hintForAnthology.ActiveSaveSlot == 0 && !Account.Instance2.IsStoryFlagSet(25)) {
					saveSlotsButton.SetActive(false);
				} else {
					saveSlotsButton.SetActive(true);
				}
			}
		} catch (Exception e) {
			GameUtils.LogException3(e);
		}

		UpdateAvatarButtonIcon();
	}

	/// <summary>
	/// Blocks closing until ResetAndCloseFocus makes the button interactable again.
	/// </summary>
	void DisableCloseButton2() {
		closeButton.interactable = false;
	}

	/// <summary>
	/// A failure shows the snapshots faded and stops there. Otherwise work happens only when the
	/// current anthology has an entry and its ExtraSlots value for the active save slot is 0.
	/// ActiveSaveSlot must be a valid index into ExtraSlots.
	/// </summary>
	public void HandleSnapshotRequest(bool failure) {
		if (failure) {
			ShowChapterSnapshotsFaded();
			return;
		}

		// This local copies the field of the same name, which Bind set.
		int currentAnthologyIndex = this.currentAnthologyIndex;
		AnthologySave currentAnthologyData = Account.Instance2.FindEntryById(currentAnthologyIndex);
		bool snapshotRequestDispatched = false;
		if (currentAnthologyData != null && currentAnthologyData.ExtraSlots[currentAnthologyData.ActiveSaveSlot] == 0) {
			StorySaveData nextChapterContentData = null;
			AssetAnthologyHeader currentAnthologyHeader = AssetLookup.FindAnthologyHeaderForIndex(currentAnthologyIndex);


			// NEW: cURRENT STORY CHAPTERS:
			JSONArray jsonChaptersArray = new JSONArray();
			// Only story positions up to GetDefaultSlotValue(-1) that exist in availableStories
			// are read. Each snapshot is encoded as position * 34 + snapshot, so
			// position 2 with snapshot 5 adds 73. Stories with no save are skipped.
			for (int i = 0; i < currentAnthologyHeader.maxStories; i++) {
				if (i <= currentAnthologyData.GetDefaultSlotValue(-1) && currentAnthologyHeader.availableStories.Count > i) {
					nextChapterContentData = Account.Instance2.FindStorySave(currentAnthologyHeader.availableStories[i], -1);
					if (nextChapterContentData != null) {
						for (int j = 0; j < nextChapterContentData.ChapterSnapshots.Count; j++) {
							jsonChaptersArray.Add(i * 34 + nextChapterContentData.ChapterSnapshots[j]);
						}
					}
				}
			}

			// UNCHECK SNAPSHOT?
			if (jsonChaptersArray.Count > 0) {
				snapshotRequestDispatched = true;
				CommonUserInterface.GetOrFindInstance().ShowConnectingAnimationWithHint(LocalizationManager2.GetInstance().GetLocalizedText("errortitle"), 53);
				BackendOperationsManager.Instance2.RequestGetChapterSnapshots(currentAnthologyIndex, currentAnthologyData.ActiveSaveSlot, jsonChaptersArray, "", "BackendOperationsManager.RequestGetHallOfFame, exception while initializing RSACryptoServiceProvider:");
			} else {
				currentAnthologyData.ExtraSlots[currentAnthologyData.ActiveSaveSlot] = 0;
				FadeInChapterSnapshots();
				snapshotRequestDispatched = true;
			}
		}
		if (!snapshotRequestDispatched) {
			FadeInChapterSnapshots();
		}
	}

	//////////////////////////////////////////////
	// Content / Hint Configuration area:
	//////////////////////////////////////////////
	void ApplyCompactLayout(bool focusMode, StorySaveData contentData, AnthologySave hintForAnthology, int isHintForAction, int storyIndex) {
		// Another layout for the same card. It leaves layoutStep unchanged, and in focus mode it
		// keys on the free-avatar and bonus-story kinds and keeps the play-button card hidden in both
		// branches.
		int i = 0;
		layoutStep += 0;


		if (focusMode) {
			if (CardInfo.Kind == LiveEventRewardKind.liveEventFreeAvatar || CardInfo.Kind == LiveEventRewardKind.liveEventBonusStory) {
				GameObject temp;
				temp = playButtonCard;
				temp.GetComponent<RectTransform>().anchoredPosition = new Vector2(temp.GetComponent<RectTransform>().anchoredPosition.x, 835f);
				temp = cardObjects;
				temp.GetComponent<RectTransform>().anchoredPosition = new Vector2(temp.GetComponent<RectTransform>().anchoredPosition.x, -163);
				playButtonCard.SetActive(false);
			} else {
				GameObject temp;
				temp = playButtonCard;
				temp.GetComponent<RectTransform>().anchoredPosition = new Vector2(temp.GetComponent<RectTransform>().anchoredPosition.x, 1021f);
				temp = cardObjects;
				temp.GetComponent<RectTransform>().anchoredPosition = new Vector2(temp.GetComponent<RectTransform>().anchoredPosition.x, 159);
				playButtonCard.SetActive(false);
			}

			cardObjects.SetActive(false);
			description.gameObject.SetActive(false);
			tagEpisodeCount.SetActive(false);
			tagEpisodeCountButton.SetActive(true);
			episode.gameObject.SetActive(true);
			season.gameObject.SetActive(true);

			playButton.SetActive(false);
			restartButton.SetActive(false);
			avatarButton.SetActive(true);
			saveSlotsButton.SetActive(false);
			return;
		} else {
			// Outside focus mode only the play-button card, the episode tag and the restart button
			// stay visible.
			cardObjects.SetActive(false);
			playButtonCard.SetActive(true);
			description.gameObject.SetActive(false);
			tagHint.SetActive(false);
			tagEpisodeCount.SetActive(true);
			tagEpisodeCountButton.SetActive(false);
			episode.gameObject.SetActive(false);
			season.gameObject.SetActive(false);

			playButton.SetActive(false);
			restartButton.SetActive(true);
			avatarButton.SetActive(false);
			saveSlotsButton.SetActive(false);
		}

		try {
			if (layoutStep == 1) {
				if (contentData != null && isHintForAction % i == 0 && storyIndex == 0 && contentData.Header.IsProgressResolved()) {
					avatarButton.SetActive(false);
					saveSlotsButton.SetActive(false);
				}
				if (hintForAnthology != null && hintForAnthology.IsAvatarReady() && hintForAnthology.ActiveSaveSlot == 0 && !Account.Instance2.IsStoryFlagSet(57)) {
					saveSlotsButton.SetActive(false);
				} else {
					saveSlotsButton.SetActive(false);
				}
			}
		} catch (Exception e) {
			GameUtils.LogException3(e);
		}

		RefreshAvatarIcon();
	}

	/// <summary>
	/// Shows a live event on the card. CardInfo is set before ApplyCardLayout2 because the layout
	/// reads CardInfo.Kind. Since isFocused is true, the layout takes its focus branch and the null
	/// data and zero arguments are never read.
	/// </summary>
	public void UpdateCardContent(RemoteConfigRecord liveEventContentType, AssetLiveEventContent liveEventContent) {
		favoritesActiveAnim.SetActive(false);
		favoritesInactive.SetActive(false);
		favoritesActive.SetActive(false);

		CardInfo = liveEventContentType;

		isFocused = true;

		ApplyCardLayout2(isFocused, null, null, 0, 0);

		// ALLOW THE CARDVIEW TO TAKE FULL SCREEN
		uiHeader.SetParent(uiHeaderFocus);
		settingsButtonHeader.SetActive(false);

		// BACK
		thumbnail.sprite = liveEventContent.thumbnailLargeFramesBack[0];

		// Both branches set the same values; the only difference is whether the component must
		// first be added.
		if (thumbnail.gameObject.GetComponent<ImageFrameAnimation>() == null) {
			thumbnail.gameObject.AddComponent<ImageFrameAnimation>();
			thumbnail.gameObject.GetComponent<ImageFrameAnimation>().frameChangeInterval = liveEventContent.frameChangeInterval;
			thumbnail.gameObject.GetComponent<ImageFrameAnimation>().framesSD = liveEventContent.thumbnailLargeFramesBack.ToArray();
			thumbnail.gameObject.GetComponent<ImageFrameAnimation>().isLooped = !liveEventContent.disableBackAnimationLoop;
		} else {
			thumbnail.gameObject.GetComponent<ImageFrameAnimation>().frameChangeInterval = liveEventContent.frameChangeInterval;
			thumbnail.gameObject.GetComponent<ImageFrameAnimation>().framesSD = liveEventContent.thumbnailLargeFramesBack.ToArray();
			thumbnail.gameObject.GetComponent<ImageFrameAnimation>().isLooped = !liveEventContent.disableBackAnimationLoop;
		}

		// LOGO
		if (null == liveEventContent.logoBackOptional) {
			logo.sprite = liveEventContent.logo;
			logo.SetNativeSize();

			int logoLanguageOffsetX = 0;
			int logoLanguageOffsetY = 0;
			if (liveEventContent.customLanguageLogoOffset != null) {
				for (int i = 0; i < liveEventContent.customLanguageLogoOffset.Count; i++) {
					if (liveEventContent.customLanguageLogoOffset[i].language.Equals(LanguageManager.Instance.GetSelectedLanguage().ToString())) {
						logoLanguageOffsetX = liveEventContent.customLanguageLogoOffset[i].logoOffsetX;
						logoLanguageOffsetY = liveEventContent.customLanguageLogoOffset[i].logoOffsetY;
						break;
					}
				}
			}

			logo.rectTransform.anchoredPosition = new Vector2(liveEventContent.logoOffsetX + logoLanguageOffsetX, liveEventContent.logoOffsetY + logoLanguageOffsetY);
			logo.rectTransform.localScale = new Vector3(liveEventContent.logoScaleFactor, liveEventContent.logoScaleFactor, liveEventContent.logoScaleFactor) * 1.08f;
		} else {
			logo.sprite = liveEventContent.logoBackOptional;
			logo.SetNativeSize();

			logo.rectTransform.anchoredPosition = new Vector2(liveEventContent.logoBackOptionalOffsetX, liveEventContent.logoBackOptionalOffsetY);
			logo.rectTransform.localScale = new Vector3(liveEventContent.logoBackOptionalScaleFactor, liveEventContent.logoBackOptionalScaleFactor, liveEventContent.logoBackOptionalScaleFactor) * 1.08f;
		}

		cardDescription.color = liveEventContent.textColor;

		// SET INNER SHADOW COLOR:
		if (null != innerShadow) {
			innerShadow.GetComponent<Image>().color = new Color(1f, 1f, 1f, liveEventContent.innerShadowBackAlpha);
		}

		// LOCALIZED
		OnLanguageChange();

		// Only message events suppress the timer; the listed reward kinds clear the flag, and any
		// other kind keeps its previous value.
		switch (liveEventContentType.Kind) {
		case LiveEventRewardKind.liveEventMessage:
			isTimerSuppressed = true;

			break;
		case LiveEventRewardKind.liveEventFreeTea:
			isTimerSuppressed = false;

			break;
		case LiveEventRewardKind.liveEventFreeDiamonds:
			isTimerSuppressed = false;

			break;
		case LiveEventRewardKind.liveEventFreeStory:
			isTimerSuppressed = false;

			break;
		case LiveEventRewardKind.liveEventBonusStory:
			isTimerSuppressed = false;

			break;
		case LiveEventRewardKind.liveEventFreeAvatar:
			isTimerSuppressed = false;

			break;
		}
	}
}
