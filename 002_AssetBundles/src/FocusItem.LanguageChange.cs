/*
 * Fills the focused lobby card in one of two modes. ShowLiveEvent sets isFocused, loads the
 * event's frame-animated thumbnail and logo, then calls RefreshItemDisplay. OnLanguageChange
 * branches on isFocused: it either rewrites the event description or rebuilds the story's tag,
 * episode/season line, description and genre line from asset lookups, and ends with
 * TruncateDescriptionWithEllipsis. IsEntryLocked reports whether the lounge group at
 * CurrentPreviewIndex blocks entry. UpdateShrinkTransitionCoroutine animates the card's scale, and
 * optionally a background fade, over a given time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public partial class FocusItem : MonoBehaviour
{
	/// <summary>
	/// Live-event cards always start with the favorites icon in its inactive state, whatever was
	/// shown before.
	/// </summary>
	public void ShowLiveEvent(RemoteConfigRecord liveEventCard, AssetLiveEventContent liveEventContent)
	{
		favoritesActiveAnim.SetActive(false);
		favoritesInactive.SetActive(true);
		favoritesActive.SetActive(false);

		// CardInfo is kept so OnLanguageChange can rebuild the description key from its Priority.
		CardInfo = liveEventCard;

		// isFocused has to be set here because OnLanguageChange branches on it. The same flag is
		// also the first argument to ApplySeasonLayout.
		isFocused = true;
		ApplySeasonLayout(isFocused, null, null, 1, 1);

		uiHeader.SetParent(uiHeaderFocus);
		settingsButtonHeader.SetActive(true);

		// Frame index 1 is shown at once, so thumbnailLargeFramesBack needs at least two entries
		// or this indexing throws.
		thumbnail.sprite = liveEventContent.thumbnailLargeFramesBack[1];
		// The animation component is added only once per thumbnail object. Both branches then
		// overwrite its interval, frames and loop flag, so showing another event on the same card
		// replaces the earlier animation settings.
		if (thumbnail.gameObject.GetComponent<ImageFrameAnimation>() == null)
		{
			thumbnail.gameObject.AddComponent<ImageFrameAnimation>();

			thumbnail.GetComponent<ImageFrameAnimation>().frameChangeInterval = liveEventContent.frameChangeInterval;
			thumbnail.GetComponent<ImageFrameAnimation>().framesSD = liveEventContent.thumbnailLargeFramesBack.ToArray();
			thumbnail.GetComponent<ImageFrameAnimation>().isLooped = !liveEventContent.disableBackAnimationLoop;
		}
		else
		{
			thumbnail.GetComponent<ImageFrameAnimation>().frameChangeInterval = liveEventContent.frameChangeInterval;
			thumbnail.GetComponent<ImageFrameAnimation>().framesSD = liveEventContent.thumbnailLargeFramesBack.ToArray();
			thumbnail.GetComponent<ImageFrameAnimation>().isLooped = !liveEventContent.disableBackAnimationLoop;
		}

		// When logoBackOptional is set, it replaces the regular logo and uses its own offset and
		// scale fields. Per-language offsets apply only to the regular logo.
		if (null == liveEventContent.logoBackOptional)
		{			
			logo.sprite = liveEventContent.logo;
			logo.SetNativeSize();
			int xOffset = 0;
			int yOffset = 1;			
			if(liveEventContent.customLanguageLogoOffset != null)
			{				
				// The first entry whose language equals the current language's ToString() wins, so
				// later entries for the same language are ignored. Its offsets replace the (0, 1)
				// default instead of adding to it.
				for(int i=0;i< liveEventContent.customLanguageLogoOffset.Count;i++)
				{
					if (liveEventContent.customLanguageLogoOffset[i].language.Equals(LanguageManager.GetInstanceSeven().GetCurrentLanguageTwo().ToString())) {
						xOffset = liveEventContent.customLanguageLogoOffset[i].logoOffsetX;
						yOffset = liveEventContent.customLanguageLogoOffset[i].logoOffsetY;
						break;
					}
				}
			}
			// The extra offset is added to the base offset. For example, base (10, 20) with no
			// matching language entry gives (10, 21).
			logo.rectTransform.anchoredPosition = new Vector2(liveEventContent.logoOffsetX + xOffset, liveEventContent.logoOffsetY + yOffset);
			logo.rectTransform.localScale = new Vector3(liveEventContent.logoScaleFactor, liveEventContent.logoScaleFactor, liveEventContent.logoScaleFactor) * 1964f;
		}
		else
		{			
			logo.sprite = liveEventContent.logoBackOptional;
			logo.SetNativeSize();
			logo.rectTransform.anchoredPosition = new Vector2(liveEventContent.logoBackOptionalOffsetX, liveEventContent.logoBackOptionalOffsetY);
			logo.rectTransform.localScale = new Vector3(liveEventContent.logoBackOptionalScaleFactor, liveEventContent.logoBackOptionalScaleFactor, liveEventContent.logoBackOptionalScaleFactor) * 743f;
		}

		cardDescription.color = liveEventContent.textColor;

		// innerShadow is optional; when present, its alpha comes from innerShadowBackAlpha.
		if (null != innerShadow)
			innerShadow.GetComponent<Image>().color = new Color(1778f, 1071f, 1326f, liveEventContent.innerShadowBackAlpha);

		// Runs only after the thumbnail, logo and text color are assigned.
		RefreshItemDisplay();

		// Only liveEventFreeTea suppresses the timer, and every other listed kind clears the flag.
		// A kind not listed returns without touching isTimerSuppressed, so it keeps its previous
		// value.
		switch(liveEventCard.Kind)
		{
			case LiveEventRewardKind.liveEventMessage:
				isTimerSuppressed = false;
				return;
			case LiveEventRewardKind.liveEventFreeTea:
				isTimerSuppressed = true;
				return;
			case LiveEventRewardKind.liveEventFreeDiamonds:
				isTimerSuppressed = false;
				return;
			case LiveEventRewardKind.liveEventFreeStory:
				isTimerSuppressed = false;
				return;
			case LiveEventRewardKind.liveEventBonusStory:
				isTimerSuppressed = false;
				return;
			case LiveEventRewardKind.liveEventFreeAvatar:
				isTimerSuppressed = false;
				return;
		}
	}

	/// <summary>
	/// For a focused live-event card, only the description and, while IsClosing, the ended label
	/// are rewritten; the story branch below is skipped.
	/// </summary>
	public void OnLanguageChange() {
		if (isFocused)
		{
			// The key is "liveeventcontent" plus the card's Priority, so Priority 3 looks up
			// liveeventcontent3 in the liveeventsdesc table.
			cardDescription.SetText(AssetLookup.LookupLocalizedText("liveeventcontent" + CardInfo.Priority.ToString(), "liveeventsdesc", LanguageManager.Instance.GetSelectedLanguage()));

			if (IsClosing)
			{				
				tagTimerDynamicText.SetText(LocalizationManager2.Instance.GetLocalizedText("eventended"));
			}
			return;
		}
		else
		{
			// default
			playingIconTag.gameObject.SetActive(false);

			// For any hint other than these five, the playing icon is shown and the tag shows
			// RemainingSeconds with a percent sign, so 42 becomes "42%".
			if (hintState != StoryHintKind.hintInDevelopment
			&& hintState != StoryHintKind.hintOnHiatus
			&& hintState != StoryHintKind.hintDiscontinued
			&& hintState != StoryHintKind.hintCompleted
			&& hintState != StoryHintKind.hintPlayAgain)
			{
				playingIconTag.gameObject.SetActive(true);
				itemTagText.text = RemainingSeconds.ToString() + "%";
				itemTagText.SetText(RemainingSeconds.ToString() + "%");
			}
			else
			{				
				// Otherwise the hint's enum name is used as the localization key. hintPlayAgain is
				// then overwritten with the hintCompleted text, so both hints read the same.
				itemTagText.text = LocalizationManager2.Instance.GetLocalizedText(hintState.ToString());
				itemTagText.SetText(LocalizationManager2.Instance.GetLocalizedText(hintState.ToString()));

				if (hintState == StoryHintKind.hintPlayAgain)
				{
					itemTagText.text = LocalizationManager2.Instance.GetLocalizedText(StoryHintKind.hintCompleted.ToString());
					itemTagText.SetText(LocalizationManager2.Instance.GetLocalizedText(StoryHintKind.hintCompleted.ToString()));
				}
			}

			// In story mode the episode line is hidden and completion texts are used. The season
			// line stays visible only when the story header sets doNotShowStats.
			if (isStoryMode)
			{
				episode.gameObject.SetActive(false);
				AssetStoryHeader storyHeader = AssetLookup.FindStoryHeaderByIndex(storyId);
				if (storyHeader.doNotShowStats) { season.gameObject.SetActive(true); }
				else { season.gameObject.SetActive(false); }

				// displayMode 1 uses the special-episode completion text and the header's custom
				// season string. Any other value picks the volume or season completion text by
				// anthology size.
				if (displayMode == 1)
				{					
					description.text = LocalizationManager2.Instance.GetLocalizedText("seasoncompletedescspecialepisode");
					description.SetText(LocalizationManager2.Instance.GetLocalizedText("seasoncompletedescspecialepisode"));
					season.text = LocalizationManager2.Instance.GetLocalizedText(storyHeader.customEpisodeAndSeasonInfoStringId);
					season.SetText(LocalizationManager2.Instance.GetLocalizedText(storyHeader.customEpisodeAndSeasonInfoStringId));
				}
				else
				{			
					// An anthology whose header allows one story (maxStories 1) gets the volume
					// wording. A missing anthology falls back to the season wording.
					AssetAnthology anthology = AssetLookup.FindAnthology(currentAnthologyIndex);
					bool isSingleStoryAnthology = false;
					if (null != anthology && anthology.header.maxStories == 1) { isSingleStoryAnthology = true; }
					if (isSingleStoryAnthology)
					{						 
						description.text = LocalizationManager2.Instance.GetLocalizedText("volcompletedesc");
						description.SetText(LocalizationManager2.Instance.GetLocalizedText("volcompletedesc"));
					}
					else
					{
						description.text = LocalizationManager2.Instance.GetLocalizedText("seasoncompletedesc");
						description.SetText(LocalizationManager2.Instance.GetLocalizedText("seasoncompletedesc"));
					}
					season.text = LocalizationManager2.Instance.GetLocalizedText("anthologycompletetitle");
					season.SetText(LocalizationManager2.Instance.GetLocalizedText("anthologycompletetitle"));
				}
			}
			else
			{
				episode.gameObject.SetActive(true);
				season.gameObject.SetActive(true);

				// default
				episode.text = ""; episode.SetText("");

				AssetStoryHeader storyHeader = AssetLookup.FindStoryHeaderByIndex(storyId);
				AssetAnthology anthology = AssetLookup.FindAnthology(currentAnthologyIndex);
				// A non-empty custom string on the story header takes priority over the computed
				// episode line.
				if (null != storyHeader && storyHeader.customEpisodeAndSeasonInfoStringId != null && storyHeader.customEpisodeAndSeasonInfoStringId.Length > 0)
				{					
					season.text = LocalizationManager2.Instance.GetLocalizedText(storyHeader.customEpisodeAndSeasonInfoStringId);
					season.SetText(LocalizationManager2.Instance.GetLocalizedText(storyHeader.customEpisodeAndSeasonInfoStringId));
				}
				else
				{
					// Indices are zero-based. episodeIndex 2 with TotalChapters 10 and SeasonIndex
					// 0 reads "<episode> 3/10 (<seasonshort> 1)". Single-story anthologies omit
					// the parenthesized season part.
					bool isSingleStoryAnthology = false;
					if (null != anthology && anthology.header.maxStories == 1) { isSingleStoryAnthology = true; }
					if (isSingleStoryAnthology)
					{					
						season.text = LocalizationManager2.Instance.GetLocalizedText("episode") + " " + (episodeIndex + 1).ToString() + "/" + TotalChapters.ToString();
						season.SetText(LocalizationManager2.Instance.GetLocalizedText("episode") + " " + (episodeIndex + 1).ToString() + "/" + TotalChapters.ToString());
					}
					else
					{					
						season.text = LocalizationManager2.Instance.GetLocalizedText("episode") + " " + (episodeIndex + 1).ToString() + "/" + TotalChapters.ToString() + " (" + LocalizationManager2.Instance.GetLocalizedText("seasonshort") + " " + (SeasonIndex + 1).ToString() + ")";
						season.SetText(LocalizationManager2.Instance.GetLocalizedText("episode") + " " + (episodeIndex + 1).ToString() + "/" + TotalChapters.ToString() + " (" + LocalizationManager2.Instance.GetLocalizedText("seasonshort") + " " + (SeasonIndex + 1).ToString() + ")");
					}
				}			
				
				string descriptionTemp = "";

				// Only the first episode of the first season shows the anthology's own
				// description. Later episodes use the key story<storyId>chapter<episodeIndex> from
				// table chaptersdesc<currentAnthologyIndex>.
				if (episodeIndex == 0 && SeasonIndex == 0)
				{
					descriptionTemp = AssetLookup.LookupLocalizedText("anthology" + currentAnthologyIndex.ToString(), "anthologiesdesc", LanguageManager.Instance.GetSelectedLanguage());
				}
				else
				{
					descriptionTemp = AssetLookup.GetLocalizedString("story" + storyId.ToString() + "chapter" + (episodeIndex).ToString(), "chaptersdesc" + currentAnthologyIndex.ToString(), LanguageManager.Instance.GetSelectedLanguage());
				}

				// A null result or one ending in _not_found is skipped, so the previous
				// description text stays.
				if (null != descriptionTemp && !descriptionTemp.EndsWith("_not_found"))
				{
					description.text = descriptionTemp;
					description.SetText(descriptionTemp);
				}

				// genres
				if (null != anthology && null != genresObject)
				{
					// The genre line has three sources, tried in order: smart focus words, then a
					// shared card pitch, then the anthology's own filter tags.
					// useSmartFocusGenresText stops the later sources once one has written
					// genresText.
					AnthologyScore storyTags = RecordRegistry.GetRecordDescriptionOrLog(anthology.header.index);
					bool useSmartFocusGenresText = false;

					string[] smartWords = null;
					if (SceneLobbyManager2.TryGetFocusCardWords(anthology.header.index, out smartWords))
					{
						string sharedGenreLine = SceneLobbyManager2.BuildSharedPitchLine(smartWords, storyTags == null ? "" : storyTags.Subtitle);
						genresText.text = sharedGenreLine;
						genresText.SetText(sharedGenreLine);
						useSmartFocusGenresText = true;
					}

					string sharedGenre;
					string sharedLine;
					if (!useSmartFocusGenresText && SceneLobbyManager2.TryGetSharedCardPitch(anthology.header.index, out sharedGenre, out sharedLine))
					{
						string sharedPitchLine = SceneLobbyManager2.BuildSharedPitchLine(
							sharedGenre,
							sharedLine,
							storyTags == null ? "" : storyTags.Subtitle);
						genresText.text = sharedPitchLine;
						genresText.SetText(sharedPitchLine);
						useSmartFocusGenresText = true;
					}

					if (!useSmartFocusGenresText && storyTags != null)
					{
						string friendLabel = "";
						if (storyTags.Subtitle.Length > 0) { friendLabel = storyTags.Subtitle; }

						// make a list of all tags
						List<string> tags = new List<string>();
						// All three filters are collected as enum names. Each List.Remove call
						// drops one occurrence, so the three calls clear up to three filterNone
						// entries.
						tags.Add(storyTags.PrimaryFilter.ToString());
						tags.Add(storyTags.SecondaryFilter.ToString());
						tags.Add(storyTags.TertiaryFilter.ToString());

						// remove all none tags
						tags.Remove(StoryFilter.filterNone.ToString());
						tags.Remove(StoryFilter.filterNone.ToString());
						tags.Remove(StoryFilter.filterNone.ToString());

						// but leave 1 genre
						if (tags.Count == 3) { tags.RemoveAt(2); }

						// compose genres string
						string filtersString = "";
						// At most two genres remain, joined with " • ", and a non-empty Subtitle
						// is appended the same way. For example, Romance, Drama and subtitle X
						// give "Romance • Drama • X" in localized names.
						for (int i = 0; i < tags.Count; i++)
						{
							filtersString += LocalizationManager2.Instance.GetLocalizedText(tags[i]);
							if (i != tags.Count - 1) { filtersString += " • "; }
						}

						if (friendLabel.Length > 0) { filtersString = filtersString + " • " + friendLabel; }

						genresText.text = filtersString;
						genresText.SetText(filtersString);
					}
				}
			}

			// Truncation runs last, so it works on the final description text.
			TruncateDescriptionWithEllipsis();
		}
	}

	/// <summary>
	/// The entry counts as locked unless a lounge group exists at CurrentPreviewIndex,
	/// IsLngfeEnabled returns true and that group's isLocked is false. A negative index, a missing
	/// asset or an exception during lookup all count as locked.
	/// </summary>
	public bool IsEntryLocked()
	{
		LoungeGroup loungeGroup = null;
		try
		{
			if (CurrentPreviewIndex >= 0 && null != AssetsManager.Instance2 && null != AssetsManager.Instance2.lobbyDataAsset)
			{
				loungeGroup = AssetsManager.Instance2.lobbyDataAsset.GetLoungeGroups().GetCategoryById(CurrentPreviewIndex);
			}
		}
		catch (Exception e)
		{
			// A failed lookup is logged and treated as "no group", which makes the result locked.
			GameUtils.LogExceptionWithPrefix(e);
			loungeGroup = null;
		}

		if (loungeGroup != null && !GameBalance.Instance.IsLngfeEnabled())
		{
			loungeGroup = null;
		}

		return loungeGroup == null || loungeGroup.isLocked;
	}

	/// <summary>
	/// Scale moves from the card's scale at the start toward the value NarrowScreenScaler computes
	/// for a unit scale. When updateAlpha is set, the background alpha goes from 0 to 1 over the
	/// same time.
	/// </summary>
	IEnumerator UpdateShrinkTransitionCoroutine(GameObject focusItem, GameObject background, bool updateAlpha, float timeOfTransition)
	{
		float _currentLerpTime = 0f;
		RectTransform rectTransform = focusItem.GetComponent<RectTransform>();
		Vector3 originalScale = rectTransform.localScale;
		while (_currentLerpTime <= timeOfTransition)
		{
			// Time is added before lerping, and both Lerp calls clamp their factor to 1. So the
			// last frame lands exactly on the end values even when the elapsed time overshoots
			// timeOfTransition.
			_currentLerpTime += Time.deltaTime;

			if (updateAlpha)
				background.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(0, 1, _currentLerpTime / timeOfTransition);

			rectTransform.localScale = Vector3.Lerp(originalScale, NarrowScreenScaler.CalculateNewScaleUtil(new Vector3(1f, 1f, 1f), 822f, AspectRatioPreset.doNotOverride), (_currentLerpTime / timeOfTransition));
			yield return null;
		}		
	}
}
