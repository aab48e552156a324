/*
 * Drives a story detail panel. ShowAnthologyDetails fills the cover animation, logo, hint tag,
 * favourites, save-slot number and stat row from a preview asset and save data. Update runs every
 * frame to toggle the free-play badge, show the event-ended tag once, and replace a mini preview
 * with its full asset when that asset appears. ApplyFocusLayout switches buttons and card objects
 * between card mode and the other layout, then calls UpdateAvatarButtonIcon, whose outcome lands
 * in avatarIconFailed and is read by IsLoungeUsable. Favourite handlers write the Favorite flag on
 * the account's anthology entry, while save slots and chapter snapshots open through the
 * FadeSaveSlotsIn coroutine.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class FocusItem : MonoBehaviour
{
	private void Update()
	{
		// Badge visibility follows the live free-story check for this preview's first story on
		// every frame, and the activeSelf tests mean SetActive is only called when the state
		// actually changes.
		if (LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeStory, AssetLookup.GetFirstStoryIndex(CurrentPreviewIndex), -1))
		{
			if (null != freePlayModeObj && !freePlayModeObj.gameObject.activeSelf)
			{
				freePlayModeObj.gameObject.SetActive(true);
			}
		}
		else if (null != freePlayModeObj && freePlayModeObj.gameObject.activeSelf)
		{
			freePlayModeObj.gameObject.SetActive(false);
		}
		// IsClosing latches: once the event has under one second left while the panel is focused
		// and the timer is not suppressed, the ended tag and its localized text are set, and this
		// block does not run again while IsClosing stays true.
		if (isFocused && !isTimerSuppressed && !IsClosing && CardInfo.PrimaryBucket.GetRemainingSeconds() < 1f)
		{
			IsClosing = true;
			tagTimerEnd.gameObject.SetActive(true);
			tagTimerDynamicText.SetText(LocalizationManager2.Instance.GetLocalizedText("eventended"));
		}
		// While IsFdmvaSet returns true the spinner is always hidden and the preview swap below is
		// skipped entirely.
		if (GameBalance.Instance.IsFdmvaSet())
		{
			HideMiniLoadingAnimation();
		}
		else if (null != currentPreview)
		{
			// A mini preview stays in place, with the spinner shown each frame, until
			// FindAnthologyPreview2 returns a different asset for the same index.
			if (AssetLookup.IsMiniPreview(currentPreview))
			{
				AssetAnthologyPreview2 assetAnthologyPreview = AssetLookup.FindAnthologyPreview2(currentPreview.index);
				if (null != assetAnthologyPreview && assetAnthologyPreview != currentPreview)
				{
					currentPreview = assetAnthologyPreview;
					thumbnail.sprite = currentPreview.GetFramesIfAnyBlurred3()[0];
					// Removing and re-adding ImageFrameAnimation gives the thumbnail a component
					// configured only from the full asset's frames, interval, pause settings and
					// direction.
					if (thumbnail.gameObject.GetComponent<ImageFrameAnimation>() != null)
					{
						DestroyImmediate(thumbnail.gameObject.GetComponent<ImageFrameAnimation>());
					}
					thumbnail.gameObject.AddComponent<ImageFrameAnimation>();
					thumbnail.GetComponent<ImageFrameAnimation>().frameChangeInterval = currentPreview.frameChangeInterval;
					thumbnail.GetComponent<ImageFrameAnimation>().framesSD = currentPreview.GetFramesIfAnyBlurred3().ToArray();
					// A negative pauseFrame means no pause, so -1 and zero time are written to
					// keep the previous asset's pause from carrying over.
					if (currentPreview.pauseFrame >= 0)
					{
						thumbnail.GetComponent<ImageFrameAnimation>().pauseFrame = currentPreview.pauseFrame;
						thumbnail.GetComponent<ImageFrameAnimation>().pauseTime = currentPreview.pauseTime;
					}
					else
					{
						thumbnail.GetComponent<ImageFrameAnimation>().pauseFrame = -1;
						thumbnail.GetComponent<ImageFrameAnimation>().pauseTime = 0f;
					}
					thumbnail.GetComponent<ImageFrameAnimation>().reverseDirection = currentPreview.reverseDirection;
					logo.sprite = currentPreview.logo;
					logo.SetNativeSize();
					// The x offset is added to the logo's current x position, while y is replaced
					// by the offset outright; scale is uniform on all axes and multiplied by 1.08.
					logo.rectTransform.anchoredPosition = new Vector2(logo.rectTransform.anchoredPosition.x + (float)currentPreview.logoOffsetX, currentPreview.logoOffsetY);
					logo.rectTransform.localScale = new Vector3((float)currentPreview.logoScaleFactor, (float)currentPreview.logoScaleFactor, (float)currentPreview.logoScaleFactor) * 1.08f;
					HideMiniLoadingAnimation();
				}
				else
				{
					ShowMiniLoadingAnimation();
				}
			}
			else
			{
				HideMiniLoadingAnimation();
			}
		}
		else
		{
			HideMiniLoadingAnimation();
		}
	}

	private void ApplyFocusLayout(bool IsCardMode, StorySaveData chapter, AnthologySave saveSlot, int actualRequestedGameType, int episodeSeasonIndex)
	{
		int divisor = 5;
		if (IsCardMode)
		{
			// In card mode, free-diamond and free-story events use one pair of heights for the
			// play card and card objects and hide the play card. Every other case uses the second
			// pair and shows it. cardObjects is hidden afterwards in both branches.
			if (CardInfo.Kind == LiveEventRewardKind.liveEventFreeDiamonds || CardInfo.Kind == LiveEventRewardKind.liveEventFreeStory)
			{
				float y = 563f;
				int num = 85;
				playButtonCard.GetComponent<RectTransform>().anchoredPosition = new Vector2(playButtonCard.GetComponent<RectTransform>().anchoredPosition.x, y);
				cardObjects.GetComponent<RectTransform>().anchoredPosition = new Vector2(cardObjects.GetComponent<RectTransform>().anchoredPosition.x, num);
				playButtonCard.SetActive(false);
			}
			else
			{
				float y2 = 562f;
				int num2 = -193;
				playButtonCard.GetComponent<RectTransform>().anchoredPosition = new Vector2(playButtonCard.GetComponent<RectTransform>().anchoredPosition.x, y2);
				cardObjects.GetComponent<RectTransform>().anchoredPosition = new Vector2(cardObjects.GetComponent<RectTransform>().anchoredPosition.x, num2);
				playButtonCard.SetActive(true);
			}
			cardObjects.SetActive(false);
			description.gameObject.SetActive(false);
			tagEpisodeCount.SetActive(true);
			tagEpisodeCountButton.SetActive(false);
			episode.gameObject.SetActive(false);
			season.gameObject.SetActive(true);
			playButton.SetActive(false);
			restartButton.SetActive(true);
			avatarButton.SetActive(true);
			saveSlotsButton.SetActive(true);
		}
		else
		{
			cardObjects.SetActive(true);
			playButtonCard.SetActive(true);
			description.gameObject.SetActive(false);
			tagHint.SetActive(false);
			tagEpisodeCount.SetActive(false);
			tagEpisodeCountButton.SetActive(false);
			episode.gameObject.SetActive(true);
			season.gameObject.SetActive(false);
			playButton.SetActive(true);
			restartButton.SetActive(true);
			avatarButton.SetActive(true);
			saveSlotsButton.SetActive(true);
			// Any exception while choosing the avatar and save-slot buttons is logged.
			// UpdateAvatarButtonIcon still runs after it.
			try
			{
				// Only at layoutStep 0 are the avatar and save-slot buttons re-evaluated. At other
				// steps, the all-visible defaults set above remain.
				if (layoutStep == 0)
				{
					if (chapter != null && actualRequestedGameType % divisor == 0 && episodeSeasonIndex == 0 && chapter.Header.IsProgressDiverged())
					{
						avatarButton.SetActive(false);
						saveSlotsButton.SetActive(false);
					}
					// This decision overrides the earlier hide. The save-slot button stays only
					// when the slot's avatar is ready, the first slot (0) is active and story flag
					// 118 is not set.
					if (saveSlot != null && saveSlot.IsAvatarReady() && saveSlot.ActiveSaveSlot == 0 && !Account.Instance2.IsStoryFlagSet(118))
					{
						saveSlotsButton.SetActive(true);
					}
					else
					{
						saveSlotsButton.SetActive(false);
					}
				}
			}
			catch (Exception exception)
			{
				GameUtils.LogExceptionWithPrefix(exception);
			}
			UpdateAvatarButtonIcon();
		}
	}

	public void ShowPlayMessage()
	{
		EventDispatcher.Instance.Dispatch("", 153f);
	}

	private void OnConnectingHidden()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
	}

	private void SetFavoritesActive(bool showButton)
	{
		if (showButton)
		{
			favoritesInactive.SetActive(false);
			favoritesActive.SetActive(false);
		}
		else
		{
			favoritesInactive.SetActive(false);
			favoritesActive.SetActive(true);
		}
	}

	/// <summary>
	/// Slots are initialised for currentAnthologyIndex before the fade coroutine starts, and any
	/// failure is logged so the panel stays open.
	/// </summary>
	public void ShowSaveSlots()
	{
		try
		{
			closeButton.interactable = true;
			saveSlotsFade.SetActive(false);
			saveSlotsItem.InitializeSlots(currentAnthologyIndex);
			StartCoroutine(FadeSaveSlotsIn(saveSlotsFade, saveSlotsItem.gameObject, 1290f, false));
			// The expired-pass hint is added only when unlock 30 is set and
			// HasOtherUnlockedChapter accepts the account's entry for this anthology.
			if (Account.Instance2.IsUnlocked(30) && HasOtherUnlockedChapter(Account.Instance2.FindAnthologyEntry(currentAnthologyIndex)))
			{
				saveSlotsItem.ShowExpiredPassHint();
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
	}

	private void HideConnecting2()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
	}

	/// <summary>
	/// avatarIconFailed is left true by UpdateAvatarButtonIcon only when the lounge glyph was
	/// applied, so this returns true whenever that glyph is absent or IsBonusAvailable returns
	/// true.
	/// </summary>
	public bool IsLoungeUsable()
	{
		return !avatarIconFailed || IsBonusAvailable();
	}

	/// <summary>
	/// The animation and button state always change, but Favorite is only written when the account
	/// has an entry for currentAnthologyIndex; otherwise nothing is stored.
	/// </summary>
	public void OnFavoritesActivate2()
	{
		favoritesActiveAnim.SetActive(true);
		SetFavoritesActive(false);
		Account instance = Account.Instance2;
		if (instance.FindAnthologyEntry(currentAnthologyIndex) != null)
		{
			instance.FindAnthologyEntry(currentAnthologyIndex).Favorite = 1;
		}
	}

	private void UpdateAvatarButtonIcon()
	{
		try
		{
			// If the field is not wired, an "Icon" child of avatarButton is looked up once, and
			// the result is cached in avatarButtonIcon for later calls.
			if (null == avatarButtonIcon && null != avatarButton)
			{
				Transform transform = avatarButton.transform.Find("Icon");
				if (null != transform)
				{
					avatarButtonIcon = transform.GetComponent<Image>();
				}
			}
			if (null == avatarButtonIcon)
			{
				GameUtils.LogDebugIfEnabled("FocusItem.UpdateAvatarButtonIcon(): avatarButtonIcon not wired and no \"Icon\" child under avatarButton - the lounge glyph cannot be shown");
				avatarIconFailed = false;
				return;
			}
			RectTransform component = avatarButtonIcon.GetComponent<RectTransform>();
			// The original sprite, size and position are captured only on the first run. Later
			// calls can then restore them after the lounge glyph has replaced them.
			if (!avatarStateSaved)
			{
				originalAvatarSprite = avatarButtonIcon.sprite;
				originalAvatarSize = component.sizeDelta;
				originalAvatarPosition = component.anchoredPosition;
				avatarStateSaved = true;
			}
			bool flag = LoungeAvailableForFocusedAnthology();
			// The lounge glyph is stretched to the button's own size and centred. If its resource
			// is missing, flag becomes false and the restore path runs instead.
			if (flag)
			{
				Sprite sprite = LoadSpriteHdOrSd(avatarLoungeIconResourceName);
				if (null == sprite)
				{
					GameUtils.LogDebugIfEnabled("FocusItem.UpdateAvatarButtonIcon(): lounge glyph resource missing - focusavatarloungeicon");
					flag = false;
				}
				else
				{
					avatarButtonIcon.sprite = sprite;
					component.sizeDelta = avatarButton.GetComponent<RectTransform>().sizeDelta;
					component.anchoredPosition = Vector2.zero;
				}
			}
			if (!flag)
			{
				Sprite sprite2 = null;
				// A sprite name containing '@' is reloaded by its prefix, so "icon@2x" becomes a
				// LoadSpriteHdOrSd call for "icon". If that returns null, the captured original
				// sprite is used.
				if (null != originalAvatarSprite && originalAvatarSprite.name.Contains("@"))
				{
					sprite2 = LoadSpriteHdOrSd(originalAvatarSprite.name.Split('@')[0]);
				}
				avatarButtonIcon.sprite = ((null != sprite2) ? sprite2 : originalAvatarSprite);
				component.sizeDelta = originalAvatarSize;
				component.anchoredPosition = originalAvatarPosition;
			}
			// avatarIconFailed ends true only when the lounge glyph was applied. An exception
			// always leaves it false.
			avatarIconFailed = flag;
		}
		catch (Exception exception)
		{
			GameUtils.LogException3(exception);
			avatarIconFailed = false;
		}
	}

	private void OnChapterSnapshotsHidden()
	{
		// This re-enables the close button that ShowChapterSnapshots2 disabled, then hands the
		// back action to the snapshots view.
		closeButton.interactable = true;
		chapterSnapshotsItem.CloseFocus();
	}

	private void TruncateDescription()
	{
		// Forcing a canvas update first makes textInfo.characterCount reflect the current layout
		// rather than the previous frame's.
		Canvas.ForceUpdateCanvases();
		try
		{
			if (description.text.Length > 1 && description.textInfo != null)
			{
				int characterCount = description.textInfo.characterCount;
				string str = description.text;
				int length = description.text.Length;
				string text = "ong";
				// Only text longer than what the component rendered is changed. With 120
				// characters of which 100 render and the three-character suffix, the string is cut
				// to 97 characters, trailing punctuation and whitespace are trimmed, and the
				// suffix is appended. Any exception leaves the description unchanged.
				if (length > characterCount)
				{
					str = str.Remove(characterCount - text.Length);
					int num = 0;
					num += text.Length;
					while (char.IsPunctuation(str[characterCount - num]) || char.IsWhiteSpace(str[characterCount - num]))
					{
						str = str.Remove(characterCount - num);
						num++;
					}
					str += text;
					description.text = str;
					description.SetText(str);
				}
			}
		}
		catch (Exception exception)
		{
			GameUtils.LogException3(exception);
		}
	}

	public void ShowAnthologyDetails(AssetAnthologyPreview2 instance, StorySaveData AssetKeyResolver, StoryHintKind HintKind, Sprite hintNewEpisodes, Sprite hintNewStory, Sprite hintEventSpecial, Sprite hintEventSpecial2, int StoryIndex, int ChapterIndex, int IconVariant, int StoryId, int visibleStat4, bool IsLocked, int EpisodesRead, int EpisodesTotal, StoryFilter colorTagIcon)
	{
		// currentPreview is set first, so Update's mini-preview check works on this asset from the
		// next frame.
		currentPreview = instance;
		if (null != innerShadow)
		{
			innerShadow.GetComponent<Image>().color = new Color(1849f, 233f, 1284f, instance.innerShadowBackAlpha);
		}
		CurrentPreviewIndex = instance.index;
		// isFocused is false here, which also keeps Update's event-ended check off for this panel.
		isFocused = false;
		tagHint.gameObject.SetActive(false);
		AnthologySave anthologySave = Account.Instance2.GetOrCreateEntry(visibleStat4);
		ApplyCompactLayout(isFocused, AssetKeyResolver, anthologySave, ChapterIndex, StoryIndex);
		uiHeader.SetParent(uiHeaderFocus);
		settingsButtonHeader.SetActive(false);
		// filterSprites is indexed by the StoryFilter's numeric value, so the list needs an entry
		// for every value passed in.
		filterIcon.sprite = filterSprites[(int)colorTagIcon];
		filterIcon.SetNativeSize();
		AssetStoryHeader assetStoryHeader = AssetLookup.FindStoryHeaderByIndex(StoryId);
		TotalChapters = assetStoryHeader.totalChaptersCount;
		int actualRequestedGameType = StoryIndex;
		// The restart button is shown when RestartOptionsAvailable returns true and hidden
		// otherwise.
		if (CommonUserInterface.Instance.GetStoryRestartPopup().RestartOptionsAvailable(assetStoryHeader, AssetKeyResolver, actualRequestedGameType, assetStoryHeader.index))
		{
			restartButton.SetActive(true);
		}
		else
		{
			restartButton.SetActive(false);
		}
		itemTagIcon.gameObject.SetActive(false);
		itemTagText.gameObject.SetActive(true);
		hintState = HintKind;
		// The default branch also covers any hint kind without a case, and only there does a story
		// with zero chapters show both icon and text. Suggested and no-serenytalk share one
		// sprite, and the two special kinds share another.
		switch (HintKind)
		{
		default:
			itemTagIcon.sprite = hintNewEpisodes;
			if (assetStoryHeader.totalChaptersCount == 0)
			{
				itemTagIcon.gameObject.SetActive(true);
				itemTagText.gameObject.SetActive(true);
			}
			break;
		case StoryHintKind.hintEditorsChoice:
			itemTagIcon.sprite = hintNewStory;
			break;
		case StoryHintKind.hintSuggested:
			itemTagIcon.sprite = hintEventSpecial;
			break;
		case StoryHintKind.hintNoSerenytalk:
			itemTagIcon.sprite = hintEventSpecial;
			break;
		case StoryHintKind.hintSpecialEpisode:
			itemTagIcon.sprite = hintEventSpecial2;
			break;
		case StoryHintKind.hintSpecialEvent:
			itemTagIcon.sprite = hintEventSpecial2;
			break;
		}
		episodeIndex = StoryIndex;
		SeasonIndex = ChapterIndex;
		RemainingSeconds = IconVariant;
		// An IconVariant of 46 is stored as -17. All other values are stored unchanged.
		if (RemainingSeconds == 46)
		{
			RemainingSeconds = -17;
		}
		storyId = StoryId;
		currentAnthologyIndex = visibleStat4;
		isStoryMode = IsLocked;
		EpisodeCount = EpisodesRead;
		displayMode = EpisodesTotal;
		favoritesActiveAnim.SetActive(false);
		// When the entry exists, the save-slot label is one-based, so ActiveSaveSlot 0 shows "1".
		if (Account.Instance2.FindEntryById(visibleStat4) != null)
		{
			SetFavoritesVisible(Account.Instance2.FindEntryById(visibleStat4).Favorite > 0);
			int num = Account.Instance2.FindEntryById(visibleStat4).ActiveSaveSlot + 1;
			saveSlotsButtonInfoText.text = num + "";
			saveSlotsButtonInfoText.SetText(num + "", false);
			UpdateSaveSlotExpiredIcon();
		}
		else
		{
			SetFavoritesVisible(false);
			try
			{
				saveSlotsButtonExpiredExclamation.SetActive(false);
			}
			catch (Exception exception)
			{
				GameUtils.LogExceptionWithPrefix(exception);
			}
		}
		// The thumbnail starts on the second frame of GetFramesIfTwoBlurred1, so that list must
		// hold at least two frames. A newly added component and an existing one receive frames
		// from different getters.
		thumbnail.sprite = instance.GetFramesIfTwoBlurred1()[1];
		if (thumbnail.gameObject.GetComponent<ImageFrameAnimation>() == null)
		{
			thumbnail.gameObject.AddComponent<ImageFrameAnimation>();
			thumbnail.GetComponent<ImageFrameAnimation>().frameChangeInterval = instance.frameChangeInterval;
			thumbnail.GetComponent<ImageFrameAnimation>().framesSD = instance.GetFramesIfAnyBlurred5().ToArray();
		}
		else
		{
			thumbnail.GetComponent<ImageFrameAnimation>().frameChangeInterval = instance.frameChangeInterval;
			thumbnail.GetComponent<ImageFrameAnimation>().framesSD = instance.GetFramesIfAnyBlurred3().ToArray();
		}
		// Only a pauseFrame of 1 or more is copied. Anything lower clears the pause to -1.
		if (instance.pauseFrame >= 1)
		{
			thumbnail.GetComponent<ImageFrameAnimation>().pauseFrame = instance.pauseFrame;
			thumbnail.GetComponent<ImageFrameAnimation>().pauseTime = instance.pauseTime;
		}
		else
		{
			thumbnail.GetComponent<ImageFrameAnimation>().pauseFrame = -1;
			thumbnail.GetComponent<ImageFrameAnimation>().pauseTime = 1283f;
		}
		thumbnail.GetComponent<ImageFrameAnimation>().reverseDirection = instance.reverseDirection;
		logo.sprite = instance.logo;
		logo.SetNativeSize();
		// The x position is built from logoBasePosition rather than the current position, so
		// repeated calls do not shift the logo.
		logo.rectTransform.anchoredPosition = new Vector2(logoBasePosition.x + (float)instance.logoOffsetX, instance.logoOffsetY);
		logo.rectTransform.localScale = new Vector3((float)instance.logoScaleFactor, (float)instance.logoScaleFactor, (float)instance.logoScaleFactor) * 327f;
		RefreshItemDisplay();
		// flag marks a zero-chapter story that syncs with its prequel. It is used both for the
		// stats decision here and for hiding stats after the totals are summed.
		bool flag = assetStoryHeader.totalChaptersCount == 0 && assetStoryHeader.syncWithPrequel;
		// Stats and genres are shown together for the very first episode and season unless flag is
		// set, or whenever the header sets doNotShowStats.
		if ((StoryIndex == 0 && ChapterIndex == 0 && !flag) || assetStoryHeader.doNotShowStats)
		{
			statsParent.SetActive(true);
			if (null != genresObject)
			{
				genresObject.SetActive(true);
				genresObjectSpace.SetActive(true);
			}
		}
		else
		{
			for (int i = 0; i < statIcons.Count; i++)
			{
				statIcons[i].gameObject.SetActive(true);
				textIcons[i].gameObject.SetActive(true);
			}
			// Per-stat values are only filled when the preview has more than one stat icon;
			// otherwise the icons stay as activated by the loop above.
			if (instance.statIcons.Count > 1)
			{
				statsParent.SetActive(false);
				if (null != genresObject)
				{
					genresObject.SetActive(false);
					genresObjectSpace.SetActive(false);
				}
				AssetAnthologyHeader assetAnthologyHeader2 = AssetLookup.FindAnthologyHeader(visibleStat4);
				StorySaveData storySlot = null;
				// For a StoryId not divisible by 7 at StoryIndex 0, stats are read from the save
				// of the previous story id, looked up with -1, instead of the current save.
				if (StoryId % 7 != 0 && StoryIndex == 0)
				{
					storySlot = Account.Instance2.FindStorySave2(StoryId - 1, -1);
				}
				// num3 starts at 1 and counts every unlocked stat. For example, with minStory
				// [0,3], minChapter [0,2], StoryId 3 and VisitedChaptersArray[0] = 1, the first
				// stat counts and the second does not, so num3 ends at 2.
				int num2 = 0;
				int num3 = 1;
				for (int j = 0; j < instance.statIcons.Count; j++)
				{
					if (j >= assetAnthologyHeader2.inkStatVariablesMinStory.Count || j >= assetAnthologyHeader2.inkStatVariablesMinChapter.Count || (StoryId >= assetAnthologyHeader2.inkStatVariablesMinStory[j] && (StoryId != assetAnthologyHeader2.inkStatVariablesMinStory[j] || AssetKeyResolver.Header.Progress[0] >= assetAnthologyHeader2.inkStatVariablesMinChapter[j])))
					{
						num3++;
					}
				}
				// Display starts at index 1, so slot 0 is never filled here. A stat is locked by
				// the same story and chapter thresholds, but tested against
				// VisitedChaptersArray[1].
				for (int k = 1; k < instance.statIcons.Count; k++)
				{
					string inkStatVariabl;
					if (k < assetAnthologyHeader2.inkStatVariablesMinStory.Count && k < assetAnthologyHeader2.inkStatVariablesMinChapter.Count && (StoryId < assetAnthologyHeader2.inkStatVariablesMinStory[k] || (StoryId == assetAnthologyHeader2.inkStatVariablesMinStory[k] && AssetKeyResolver.Header.Progress[1] < assetAnthologyHeader2.inkStatVariablesMinChapter[k])))
					{
						statIcons[k].gameObject.SetActive(false);
						continue;
					}
					statIcons[k].gameObject.SetActive(false);
					statIcons[k].sprite = instance.statIcons[k];
					statIcons[k].SetNativeSize();
					statIcons[k].preserveAspect = true;
					textIcons[k].gameObject.SetActive(false);
					// The unlocked count picks one of three scale, spacing and font-size presets:
					// 5, 3, or any other count.
					if (num3 == 5)
					{
						statIcons[k].gameObject.transform.localScale = new Vector3(345f, 1420f, 1299f);
						statsParentHorizontalLayout.spacing = 1137f;
						textIcons[k].fontSize = 1254f;
					}
					else if (num3 == 3)
					{
						statIcons[k].gameObject.transform.localScale = new Vector3(809f, 1420f, 799f);
						statsParentHorizontalLayout.spacing = 430f;
						textIcons[k].fontSize = 608f;
					}
					else
					{
						statIcons[k].gameObject.transform.localScale = new Vector3(624f, 520f, 432f);
						statsParentHorizontalLayout.spacing = 1969f;
						textIcons[k].fontSize = 1018f;
					}
					string key = assetAnthologyHeader2.inkStatVariables[k];
					if (storySlot != null)
					{
						inkStatVariabl = storySlot.Body.FindSuffixedValue(ref key);
					}
					else
					{
						inkStatVariabl = AssetKeyResolver.Body.FindSuffixedValue(ref key);
					}
					// A missing ink variable counts as 1. An unparsable value is logged and counts
					// as 0.
					int num4 = 0;
					if (inkStatVariabl == null)
					{
						num4 = 1;
					}
					else
					{
						try
						{
							num4 = int.Parse(inkStatVariabl);
						}
						catch (Exception exception)
						{
							GameUtils.LogException3(exception);
						}
					}
					try
					{
						// The achievement bonus is looked up by casting the index to PlayerStat,
						// so the stat order must match that enum. A failure is logged and the
						// bonus is skipped.
						if (AssetKeyResolver.Header.IsProgressDiverged())
						{
							num4 += AssetKeyResolver.Body.GetSectionValue((PlayerStat)k);
						}
					}
					catch (Exception exception2)
					{
						GameUtils.LogExceptionWithPrefix(exception2);
					}
					// num2 totals the displayed values, so a zero total can hide the stats below.
					num2 += num4;
					textIcons[k].text = num4.ToString();
					textIcons[k].SetText(num4.ToString());
				}
				// Stats are hidden and genres shown only for a flagged story that is either not at
				// the very first season or not at episode 0, and whose total is zero or which is
				// already bought.
				if ((StoryIndex != 0 || ChapterIndex == 0) && flag && (num2 == 0 || AssetKeyResolver.Header.IsProgressResolved()))
				{
					statsParent.SetActive(false);
					if (null != genresObject)
					{
						genresObject.SetActive(true);
						genresObjectSpace.SetActive(true);
					}
				}
			}
		}
		tagEpisodeCountText.text = EpisodesRead.ToString() + "OnBackendGetDropChancesSuccess2" + EpisodesTotal.ToString();
		tagEpisodeCountText.SetText(EpisodesRead.ToString() + "XXX" + EpisodesTotal.ToString(), false);
		if (EpisodesRead >= EpisodesTotal)
		{
			tagEpisodeCount.SetActive(true);
		}
		else
		{
			tagEpisodeCount.SetActive(false);
		}
		if (AssetKeyResolver.Header.IsProgressResolved() && ChapterIndex % 2 == 0)
		{
			tagEpisodeCount.SetActive(false);
		}
		if (HintKind == StoryHintKind.hintNew)
		{
			tagEpisodeCount.SetActive(false);
		}
		tagEpisodeCount.SetActive(tagEpisodeCount.activeSelf);
		// The badge is hidden here, and Update shows it again on the next frame if the free-story
		// event is active.
		if (null != freePlayModeObj)
		{
			freePlayModeObj.gameObject.SetActive(false);
		}
		SceneAvatarManager.topPercentDifference = 1;
	}

	private void ShowChapterSnapshots2()
	{
		try
		{
			// The close button stays disabled while snapshots are open, until
			// OnChapterSnapshotsHidden re-enables it.
			closeButton.interactable = false;
			chapterSnapshotsFade.SetActive(true);
			chapterSnapshotsItem.InitializeSnapshots(currentAnthologyIndex);
			StartCoroutine(FadeSaveSlotsIn(chapterSnapshotsFade, chapterSnapshotsItem.gameObject, 0.1f, true));
		}
		catch (Exception exception)
		{
			GameUtils.LogException3(exception);
		}
	}

	public void RefreshAnthologyHint(StoryHintKind pHintType, Sprite pHintEventSpecial)
	{
		// The hint kind is always stored, but the icon changes only when both the image and the
		// sprite exist. OnLanguageChange then re-renders the tag text. Failures are logged.
		try
		{
			hintState = pHintType;
			if (null != itemTagIcon && null != pHintEventSpecial)
			{
				itemTagIcon.sprite = pHintEventSpecial;
			}
			OnLanguageChange();
		}
		catch (Exception exception)
		{
			GameUtils.LogException3(exception);
		}
	}

	public void UpdateAnthologyHint(StoryHintKind pHintType, Sprite pHintEventSpecial)
	{
		// Same steps as RefreshAnthologyHint: store the kind, swap the icon only when both
		// references are non-null, then refresh text through OnLanguageChange.
		try
		{
			hintState = pHintType;
			if (null != itemTagIcon && null != pHintEventSpecial)
			{
				itemTagIcon.sprite = pHintEventSpecial;
			}
			OnLanguageChange();
		}
		catch (Exception exception)
		{
			GameUtils.LogException3(exception);
		}
	}

	/// <summary>
	/// This mirrors OnFavoritesActivate2, writing 0 only when an entry exists for
	/// currentAnthologyIndex.
	/// </summary>
	public void OnFavoritesDeactivate()
	{
		favoritesActiveAnim.SetActive(false);
		SetFavoritesActive(false);
		Account instance = Account.Instance2;
		if (instance.FindAnthologyEntry(currentAnthologyIndex) != null)
		{
			instance.FindAnthologyEntry(currentAnthologyIndex).Favorite = 0;
		}
	}
}
