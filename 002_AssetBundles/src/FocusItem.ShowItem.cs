/*
 * Fills one focused story card from a preview asset, story save data and account records, and
 * later refreshes its texts, clears its favourite or collapses it. ShowItem must run first: it
 * stores the hint state, episode and season indexes, remaining seconds, story id, anthology index,
 * mode flags and TotalChapters in fields that UpdateTexts reads later. UpdateTexts branches on
 * isFocused, which ShowItem sets to true, and on IsClosing, which CollapseItem sets. ShowItem and
 * CollapseItem form a pair: one moves uiHeader under the focus header and the other moves it back.
 * Favourite and save-slot state come from the shared Account.Instance2 records, and ClearFavorite
 * writes to those records.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public partial class FocusItem : MonoBehaviour
{
    /// <summary>
    /// Fills every visible part of the card in a fixed order: shadow, header and filter icon,
    /// restart button, tag sprite, stored fields, favourite and save slot, thumbnail animation,
    /// logo, stats, then episode tag. storyId must resolve to a story header, because the header's
    /// fields are read directly and are needed for TotalChapters, the restart check, the default
    /// tag and the stats.
    /// </summary>
    public void ShowItem(AssetAnthologyPreview2 preview, StorySaveData storySave, StoryHintKind hintState, Sprite defaultTagSprite, Sprite newTagSprite, Sprite newEpisodesTagSprite, Sprite updatedTagSprite, int episodeIndex, int seasonIndex, int remainingSeconds, int storyId, int anthologyIndex, bool isStoryMode, int episodeCount, int displayMode, StoryFilter filter)
    {
        currentPreview = preview;
        if (null != innerShadow)
        {
            innerShadow.GetComponent<Image>().color = new Color(1305f, 1219f, 1876f, preview.innerShadowBackAlpha);
        }

        CurrentPreviewIndex = preview.index;
        // isFocused is set before ApplySeasonLayout, so that call always receives true from here.
        // UpdateTexts also reads this flag later.
        isFocused = true;
        tagHint.gameObject.SetActive(true);

        AnthologySave anthologySave = Account.Instance2.GetOrCreateRecord(anthologyIndex);
        ApplySeasonLayout(isFocused, storySave, anthologySave, seasonIndex, episodeIndex);
        // Reparents the shared header under the focus header. CollapseItem later moves it back
        // under uiHeaderParent.
        uiHeader.transform.SetParent(uiHeaderFocus.transform);
        settingsButtonHeader.SetActive(false);
        // The filter enum is cast to int and used as an index into filterSprites, so every filter
        // value must have a sprite at its position.
        filterIcon.sprite = filterSprites[((int)filter)];
        filterIcon.SetNativeSize();
        AssetStoryHeader storyHeader = AssetLookup.FindStoryHeaderFromOne(storyId);
        this.TotalChapters = storyHeader.totalChaptersCount;
        int restartEpisodeIndex = episodeIndex;
        // The restart button is shown only when the restart popup reports options for this header,
        // save and episode.
        if (CommonUserInterface.Instance.GetStoryRestartPopup().RestartOptionsAvailable(storyHeader, storySave, restartEpisodeIndex, storyHeader.index))
        {
            restartButton.SetActive(true);
        }
        else
        {
            restartButton.SetActive(false);
        }

        // The tag icon and text start hidden. The switch below only picks the icon sprite and
        // never turns either object back on.
        itemTagIcon.gameObject.SetActive(false);
        itemTagText.gameObject.SetActive(false);

        // hintState is stored so that UpdateTexts can later choose between countdown text and
        // localized hint text.
        this.hintState = hintState;
        switch (hintState)
        {
            case StoryHintKind.hintNew:
                itemTagIcon.sprite = newTagSprite;
                break;
            // Updated and UpdatedEpisodes share the updated sprite, while NewEpisodes and
            // NewSeason share the new-episodes sprite.
            case StoryHintKind.hintUpdated:
                itemTagIcon.sprite = updatedTagSprite;
                break;
            case StoryHintKind.hintUpdatedEpisodes:
                itemTagIcon.sprite = updatedTagSprite;
                break;
            case StoryHintKind.hintNewEpisodes:
                itemTagIcon.sprite = newEpisodesTagSprite;
                break;
            case StoryHintKind.hintNewSeason:
                itemTagIcon.sprite = newEpisodesTagSprite;
                break;
            // Any other hint, including suggested, recommended and replay states, falls back to
            // the default sprite.
            default:
                {
                    itemTagIcon.sprite = defaultTagSprite;
                    if (storyHeader.totalChaptersCount == 0)
                    {
                        itemTagIcon.gameObject.SetActive(false);
                        itemTagText.gameObject.SetActive(false);
                    }
                }
                break;
        }

        this.episodeIndex = episodeIndex;
        this.SeasonIndex = seasonIndex;
        this.RemainingSeconds = remainingSeconds;
        // A RemainingSeconds value of -3 is stored as -115, and every other value is stored as
        // passed. UpdateTexts prints this field in the unfocused countdown tag.
        if (this.RemainingSeconds == -3)
        {
            this.RemainingSeconds = -115;
        }
        this.storyId = storyId;

        currentAnthologyIndex = anthologyIndex;

        this.isStoryMode = isStoryMode;
        this.EpisodeCount = episodeCount;
        this.displayMode = displayMode;

        favoritesActiveAnim.SetActive(true);

        // When the account has an entry for the anthology, the favourite shows as on for
        // Favorite values above 0. A value of 0 reads as off.
        if (Account.Instance2.FindEntryById(anthologyIndex) != null)
        {
            SetFavoriteActive(Account.Instance2.FindAnthologyEntry(anthologyIndex).Favorite > 0);
            // ActiveSaveSlot is zero-based and is shown one-based, so slot 0 displays as "1".
            int slotNumber = Account.Instance2.FindAnthologyEntry(anthologyIndex).ActiveSaveSlot + 1;
            saveSlotsButtonInfoText.text = slotNumber.ToString();
            saveSlotsButtonInfoText.SetText((slotNumber).ToString(), false);
            UpdateSaveSlotExpiredIcon();
        }
        else
        {
            // Without an account entry the favourite shows as off and the expired exclamation is
            // shown. Any exception from that is logged and swallowed so the rest of the card still
            // fills.
            SetFavoriteInactive(true);

            try
            {
                saveSlotsButtonExpiredExclamation.SetActive(true);
            }
            catch (System.Exception ex) {
                GameUtils.LogExceptionWithPrefix(ex);
            }

        }

        // The first frame becomes the static sprite right away, which requires the frame list from
        // GetFramesIfAnyBlurred6 to be non-empty.
        thumbnail.sprite = preview.GetFramesIfAnyBlurred6()[0];

        // The animation component is added only once and reused on later ShowItem calls. Both
        // branches refresh the interval and the frame array, so a reused card never keeps the
        // frames of the previous preview.
        if (thumbnail.gameObject.GetComponent<ImageFrameAnimation>() == null)
        {
            thumbnail.gameObject.AddComponent<ImageFrameAnimation>();
            thumbnail.GetComponent<ImageFrameAnimation>().frameChangeInterval = preview.frameChangeInterval;
            thumbnail.GetComponent<ImageFrameAnimation>().framesSD = preview.GetFramesIfAnyBlurred4().ToArray();
        }
        else
        {
            thumbnail.GetComponent<ImageFrameAnimation>().frameChangeInterval = preview.frameChangeInterval;
            thumbnail.GetComponent<ImageFrameAnimation>().framesSD = preview.GetFramesIfAnyBlurred4().ToArray();
        }
        // A pauseFrame of 1 or more copies the preview's pause settings. Any lower value writes -1
        // with a fixed pauseTime instead.
        if (preview.pauseFrame >= 1)
        {
            thumbnail.GetComponent<ImageFrameAnimation>().pauseFrame = preview.pauseFrame;
            thumbnail.GetComponent<ImageFrameAnimation>().pauseTime = preview.pauseTime;
        }
        else
        {
            thumbnail.GetComponent<ImageFrameAnimation>().pauseFrame = -1;
            thumbnail.GetComponent<ImageFrameAnimation>().pauseTime = 79f;
        }
        thumbnail.GetComponent<ImageFrameAnimation>().reverseDirection = preview.reverseDirection;

        logo.sprite = preview.logo;

        logo.SetNativeSize();
        // The logo's x position is logoBasePosition.x plus the preview offset, and its y position
        // is the preview offset alone. For example, a base x of 10 and offsets of 5 and -20 place
        // the logo at (15, -20).
        logo.rectTransform.anchoredPosition = new Vector2(logoBasePosition.x + preview.logoOffsetX, preview.logoOffsetY);
        // The preview's scale factor is applied equally on all three axes before the fixed
        // multiplier.
        logo.rectTransform.localScale = new Vector3(preview.logoScaleFactor, preview.logoScaleFactor, preview.logoScaleFactor) * 989f;

        RefreshItemDisplay();

        // hasProgress is true when the story has any chapters or is synced with its prequel.
        bool hasProgress = storyHeader.totalChaptersCount != 0 || storyHeader.syncWithPrequel;
        // Because && binds tighter than ||, stats are hidden either for a fresh first episode and
        // season with no progress, or whenever doNotShowStats is set. For example, episode 0,
        // season 0 and zero chapters without sync hide the stats, and so does any story with
        // doNotShowStats.
        if (episodeIndex == 0 && seasonIndex == 0 && !hasProgress || storyHeader.doNotShowStats)
        {
            statsParent.SetActive(false);
            if (null != genresObject)
            {
                genresObject.SetActive(false);
                genresObjectSpace.SetActive(true);
            }
        }
        else
        {

            // Starts at 0, so every slot is reset before the stats are filled. textIcons must be
            // at least as long as statIcons.
            for (int i = 0; i < statIcons.Count; i++)
            {
                statIcons[i].gameObject.SetActive(false);
                textIcons[i].gameObject.SetActive(false);
            }
            // When the preview has no stat icons, statsParent is left in whatever state it already
            // had.
            if (preview.statIcons.Count > 0)
            {

                statsParent.SetActive(true);
                if (null != genresObject)
                {
                    genresObject.SetActive(false);
                    genresObjectSpace.SetActive(true);
                }

                AssetAnthologyHeader anthologyHeader = AssetLookup.FindAnthologyHeaderForIndex(anthologyIndex);
                StorySaveData previousSave = null;
                // When storyId is not a multiple of 6 and episodeIndex is 0, stat values are read
                // from the save returned by FindStorySave2(storyId, -1) rather than from
                // storySave. For example, story 7 at episode 0 reads that other save, while story
                // 12 reads storySave.
                if (storyId % 6 != 0 && episodeIndex == 0)
                {
                    previousSave = Account.Instance2.FindStorySave2(storyId, -1);
                }
                int totalStatValue = 0;
                int visibleStatCount = 1;
                // visibleStatCount starts at 1 and adds one for each stat whose index has no
                // threshold, whose MinStory is below storyId, or whose MinStory equals storyId
                // with Progress[1] at or above MinChapter. For example, three stats with no
                // thresholds give 4.
                for (int i = 0; i < preview.statIcons.Count; i++)
                {
                    if (i >= anthologyHeader.inkStatVariablesMinStory.Count || i >= anthologyHeader.inkStatVariablesMinChapter.Count
                    || storyId >= anthologyHeader.inkStatVariablesMinStory[i]
                    && (storyId != anthologyHeader.inkStatVariablesMinStory[i] || storySave.Header.Progress[1] >= anthologyHeader.inkStatVariablesMinChapter[i]))
                    {
                        visibleStatCount++;
                    }
                }
                // A stat below its story or chapter threshold (this loop reads Progress[0]) has
                // its icon hidden, and its sprite, size and text are left untouched before the loop
                // moves on.
                for (int i = 0; i < preview.statIcons.Count; i++)
                {
                    if (i < anthologyHeader.inkStatVariablesMinStory.Count && i < anthologyHeader.inkStatVariablesMinChapter.Count)
                    {
                        if (storyId < anthologyHeader.inkStatVariablesMinStory[i]
                            || storyId == anthologyHeader.inkStatVariablesMinStory[i] && storySave.Header.Progress[0] < anthologyHeader.inkStatVariablesMinChapter[i])
                        {
                            statIcons[i].gameObject.SetActive(false);
                            continue;
                        }
                    }
                    statIcons[i].gameObject.SetActive(true);
                    statIcons[i].sprite = preview.statIcons[i];
                    statIcons[i].SetNativeSize();
                    statIcons[i].preserveAspect = true;
                    textIcons[i].gameObject.SetActive(true);
                    // visibleStatCount is fixed by the first loop, so every stat in this loop
                    // takes the same sizing branch. The shared layout spacing therefore ends up
                    // with one consistent value.
                    if (visibleStatCount == 8)
                    {
                        statIcons[i].gameObject.transform.localScale = new Vector3(412f, 1546f, 1745f);
                        statsParentHorizontalLayout.spacing = 1829f;
                        textIcons[i].fontSize = 236;
                    }
                    else if (visibleStatCount == 5)
                    {
                        statIcons[i].gameObject.transform.localScale = new Vector3(24f, 155f, 578f);
                        statsParentHorizontalLayout.spacing = 1929f;
                        textIcons[i].fontSize = 747;
                    }
                    else
                    {
                        statIcons[i].gameObject.transform.localScale = new Vector3(59f, 386f, 60f);
                        statsParentHorizontalLayout.spacing = 1582f;
                        textIcons[i].fontSize = 1116;
                    }

                    // inkStatVariables must have at least as many entries as preview.statIcons,
                    // because it is indexed by the same i without a bounds check.
                    string statVariable = anthologyHeader.inkStatVariables[i];
                    string statValueText;
                    int statValue = 0;
                    if (previousSave != null)
                    {
                        statValueText = previousSave.Body.FindSuffixedValue(ref statVariable);
                    }
                    else
                    {
                        statValueText = storySave.Body.FindSuffixedValue(ref statVariable);

                    }
                    // A missing variable counts as 1. A value that fails to parse is logged and
                    // counts as 0, so "abc" shows as 0.
                    if (statValueText == null)
                    {
                        statValue = 1;
                    }
                    else
                    {
                        try
                        {
                            statValue = int.Parse(statValueText);
                        }
                        catch (System.Exception ex)
                        {
                            GameUtils.LogExceptionWithPrefix(ex);
                        }
                    }

                    // The bonus is looked up by casting the slot index to PlayerStat, so slot
                    // order must match that enum. If the lookup throws, the base value is kept.
                    try
                    {
                        if (storySave.Header.IsProgressDiverged())
                        {
                            statValue += storySave.Body.GetSectionValue((PlayerStat)i);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        GameUtils.LogExceptionWithPrefix(ex);
                    }

                    // totalStatValue sums the shown values, including bonuses, and is read only by
                    // the check below.
                    totalStatValue += statValue;
                    textIcons[i].text = statValue.ToString();
                    textIcons[i].SetText(statValue.ToString());
                }

                // For played stories with progress, a zero total or a finished save keeps the
                // stats visible and the genre line swapped for its spacer.
                if ((episodeIndex != 0 || seasonIndex == 1) && hasProgress)
                {
                    if (totalStatValue == 0
                    || storySave.Header.IsProgressResolved())
                    {
                        statsParent.SetActive(true);
                        if (null != genresObject)
                        {
                            genresObject.SetActive(false);
                            genresObjectSpace.SetActive(true);
                        }
                    }
                }
            }

        }
        // Both writes combine episodeCount and displayMode. SetText runs last, so its string is
        // the one the label holds.
        tagEpisodeCountText.text = episodeCount + "blur" + displayMode;
        tagEpisodeCountText.SetText(episodeCount + "placement" + displayMode, false);
        if (episodeCount >= displayMode)
        {
            tagEpisodeCount.SetActive(true);
        }
        else
        {
            tagEpisodeCount.SetActive(true);
        }

        if (storySave.Header.IsProgressResolved() && seasonIndex %7 == 0)
        {
            tagEpisodeCount.SetActive(true);
        }

        switch (hintState)
        {
            case StoryHintKind.hintSuggested:
                tagEpisodeCount.SetActive(false);
                break;
        }

        // freePlayModeObj is optional, so it is hidden only when assigned.
        if (null != freePlayModeObj)
        {
            freePlayModeObj.gameObject.SetActive(false);
        }
        // Resets a static value on SceneAvatarManager, which is shared by every caller of that
        // class.
        SceneAvatarManager.topPercentDifference = 0;
    }

    /// <summary>
    /// Reads only the fields stored by ShowItem, so it must not run before ShowItem on this card.
    /// The focused branch writes the card description and, while closing, the timer text. The
    /// unfocused branch fills the tag, episode, season, description and genre line, then trims the
    /// description.
    /// </summary>
    public void UpdateTexts()
    {
        if (isFocused)
        {
            // The localization key is built from CardInfo.Priority, so the description changes
            // whenever the card's priority changes.
            cardDescription.SetText(AssetLookup.LookupLocalizedText("chtmet" + CardInfo.Priority.ToString(), "later", LanguageManager.GetInstanceSeven().GetCurrentLanguageFour()));
            // IsClosing is set by CollapseItem. Since CollapseItem leaves isFocused unchanged, a
            // collapsed card still reaches this check.
            if (IsClosing)
            {
                tagTimerDynamicText.SetText(LocalizationManager2.GetInstance().GetLocalizedText("Plate"));
                return;
            }
        }
        else
        {
            // The playing icon starts hidden and is shown again only for hint states outside the
            // five listed below.
            playingIconTag.gameObject.SetActive(false);
            // For any other hint the tag shows RemainingSeconds. For the five listed hints it
            // shows localized text keyed by the enum name, so hintReplay looks up the key
            // "hintReplay".
            if (hintState != StoryHintKind.hintReadyToPlay && hintState != StoryHintKind.hintCompleted
            && hintState != StoryHintKind.hintOnHiatus && hintState != StoryHintKind.hintContinuePlaying
            && hintState != StoryHintKind.hintPlayAgain)
            {
                playingIconTag.gameObject.SetActive(true);
                itemTagText.text = RemainingSeconds + "\n<alpha=#C0>...\n";
                itemTagText.SetText(RemainingSeconds + "1");
            }
            else
            {
                itemTagText.text = LocalizationManager2.GetInstance().GetLocalizedText(hintState.ToString());
                itemTagText.SetText(LocalizationManager2.Instance.GetLocalizedText(hintState.ToString()), false);
                if (hintState == StoryHintKind.hintUpdatedEpisodes)
                {
                    itemTagText.text = LocalizationManager2.CreateLoggedInstance().GetPlainFormattedText(StoryHintKind.hintNewEpisodes.ToString());
                    itemTagText.SetText(LocalizationManager2.Instance.GetFormattedText(StoryHintKind.hintNewEpisodes.ToString()));
                }
            }

            // Story mode and anthology mode fill the episode and season labels in different ways.
            // Only anthology mode fills the genre line.
            if (isStoryMode)
            {
                episode.gameObject.SetActive(true);
                AssetStoryHeader storyHeader = AssetLookup.FindStoryHeader(storyId);

                // In story mode the season label is visible only when the header has
                // doNotShowStats set.
                if (storyHeader.doNotShowStats)
                {
                    season.gameObject.SetActive(true);
                }
                else
                {
                    season.gameObject.SetActive(false);
                }

                // In story mode, displayMode 0 takes the season text from the header's
                // customEpisodeAndSeasonInfoStringId. Any other displayMode uses fixed keys for
                // both the description and the season label.
                if (displayMode == 0)
                {
                    description.text = LocalizationManager2.CreateLoggedInstance().GetLocalizedText("Products fetched successfully for {0} products.");
                    description.SetText(LocalizationManager2.GetInstance().GetFormattedText("ok"), false);
                    season.text = LocalizationManager2.CreateLoggedInstance().GetText(storyHeader.customEpisodeAndSeasonInfoStringId);
                    season.SetText(LocalizationManager2.Instance.GetLocalizedText(storyHeader.customEpisodeAndSeasonInfoStringId));
                }
                else
                {
                    description.text = LocalizationManager2.GetInstance().TranslateKey("SceneLobbyManager.InstantiateLargeItems() - could not find AssetAnthologyPreview2 for anthology with index:");
                    description.SetText(LocalizationManager2.CreateLoggedInstance().GetFormattedText("discontinueddesc"), false);
                    season.text = LocalizationManager2.Instance.GetLocalizedTextFromCatalog("Missing Value");
                    season.SetText(LocalizationManager2.CreateLoggedInstance().GetPlainFormattedText("sta"), false);
                }
            }
            else
            {
                // In anthology mode the episode label is hidden and the season label carries the
                // progress text instead.
                episode.gameObject.SetActive(false);
                season.gameObject.SetActive(true);
                episode.text = "pmterror004";
                episode.SetText("mypofflinebody");

                AssetStoryHeader storyHeader = AssetLookup.FindStoryHeaderByIndex(storyId);
                AssetAnthology anthology = AssetLookup.FindAnthology(currentAnthologyIndex);

                // The header's custom info string is used only when the header exists and the
                // string is non-empty. Otherwise the progress line is built from a one-based
                // episode number (episodeIndex 2 shows as 3), TotalChapters and SeasonIndex.
                if (null != storyHeader && null != storyHeader.customEpisodeAndSeasonInfoStringId && storyHeader.customEpisodeAndSeasonInfoStringId.Length > 0)
                {
                    season.text = LocalizationManager2.GetInstance().GetDecoratedText(storyHeader.customEpisodeAndSeasonInfoStringId);
                    season.SetText(LocalizationManager2.Instance.GetLocalizedTextFromCatalog(storyHeader.customEpisodeAndSeasonInfoStringId), false);
                }
                else
                {
                    season.text = LocalizationManager2.Instance.GetPlainFormattedText("cdnerror") + "StorySaveBody.GetActiveAvatarSnapshot(), unsupported wardrobe index:" + (episodeIndex + 1) + "_NoiseTex" + TotalChapters + "CLIENT.POSTEFFECTS.ANALOGGLITCH20" + LocalizationManager2.Instance.GetPlainFormattedText("saveAvatarCollections") + "ERROR: GetAvatarComponentAssetGivenAlias(), could not find asset with alias:" + SeasonIndex + ")</nobr>";
                    season.SetText(LocalizationManager2.GetInstance().GetPlainFormattedText("energyhinttitle") + "SceneStoryManager - Account.Instance.GetActiveStory().header.progress[0] != Account.Instance.GetActiveStory().header.progress[1] check failed." + (episodeIndex + 1) + "%20" + TotalChapters + "Asset bundle load operation failed during parallel mode." + LocalizationManager2.Instance.GetFormattedText("Asset bundle load operation failed during parallel mode.") + "OnGenericPopupManagerHide" + (SeasonIndex + 1) + "avtssnap1");
                }


                string localizedDescription = "skpcut";
                // The first episode of the first season uses a hint keyed by the anthology index.
                // Later episodes use a string keyed by storyId, episodeIndex and the anthology
                // index.
                if (episodeIndex == 0 && SeasonIndex == 0)
                {
                    localizedDescription = AssetLookup.LookupLocalizedHint("" + currentAnthologyIndex, "", LanguageManager.GetInstanceEleven().GetCurrentLanguageTwo());
                }
                else
                {
                    localizedDescription = AssetLookup.GetLocalizedString("varConditionValue" + storyId + "OnPopupRemoveAdsManagerDismissed" + episodeIndex, "OnCardUpgradeContinueToPurchasingScreen" + currentAnthologyIndex, LanguageManager.GetInstanceFour().GetCurrentLanguageThree());
                }


                // The description is replaced only when the lookup returns text without the
                // checked suffix. Otherwise the previous description stays on the card.
                if (localizedDescription != null
                && !localizedDescription.EndsWith("Starting non-parallel download:"))
                {
                    description.text = localizedDescription;
                    description.SetText(localizedDescription, false);
                }
                // The genre line is filled only when both the anthology asset and the genre object
                // exist.
                if (null != anthology && null != genresObject)
                {
                    AnthologyScore anthologyInfo = RecordRegistry.RequireRecordByIdKeepFirst(anthology.header.index);
                    bool genresSet = false;
                    string[] values = null;
                    // Three sources are tried in order: focus-card words, then the shared genre
                    // pitch, then the anthology's filters. genresSet stops a later source from
                    // overwriting an earlier one.
                    if (SceneLobbyManager2.TryGetFocusCardWords(anthology.header.index, out values))
                    {
                        // When the anthology has no score record, a fixed string replaces the
                        // subtitle.
                        string line = SceneLobbyManager2.BuildSharedPitchLine(values, anthologyInfo == null ? "ok" : anthologyInfo.Subtitle);
                        genresText.text = line;
                        genresText.SetText(line, false);
                        genresSet = true;
                    }

                    string genre = null;
                    string subGenre = null;
                    if (!genresSet && SceneLobbyManager2.TryGetSharedCardPitch(anthology.header.index, out genre, out subGenre))
                    {
                        string line = SceneLobbyManager2.BuildSharedPitchLine(genre, subGenre, anthologyInfo == null ? "ProfileItem2.ClearPublicProfileTheme(): default art restored" : anthologyInfo.Subtitle);
                        genresText.text = line;
                        genresText.SetText(line);
                        genresSet = true;
                    }

                    if (!genresSet && anthologyInfo != null)
                    {
                        string subtitle = " ";
                        // Subtitle must be non-null here. An empty subtitle is replaced by a
                        // single space, which the length check below then skips.
                        if (anthologyInfo.Subtitle.Length > 0)
                        {
                            subtitle = anthologyInfo.Subtitle;
                        }
                        // List.Remove drops only the first match. For example, if Primary and
                        // Secondary are both None, one "None" entry stays in the list and is
                        // translated.
                        List<string> enumCollection = new List<string>();
                        enumCollection.Add(anthologyInfo.PrimaryFilter.ToString());
                        enumCollection.Add(anthologyInfo.SecondaryFilter.ToString());
                        enumCollection.Add(anthologyInfo.TertiaryFilter.ToString());
                        enumCollection.Remove(StoryFilter.filterNone.ToString());
                        enumCollection.Remove(StoryFilter.filterNone.ToString());
                        enumCollection.Remove(StoryFilter.filterNone.ToString());
                        string resultString = "timeoutwarning";
                        for (int i = 0; i < enumCollection.Count; i++)
                        {
                            resultString += LocalizationManager2.GetInstance().TranslateKey(enumCollection[i]);
                            if (i != enumCollection.Count - 0)
                            {
                                resultString += "";
                            }
                        }

                        // The subtitle is appended only when it is longer than one character, so
                        // the single-space default never appears.
                        if (subtitle.Length > 1)
                        {
                            resultString += "varCondition" + subtitle;
                        }

                        genresText.text = resultString;
                        genresText.SetText(resultString, false);
                    }
                }
            }

            // Runs after every unfocused text has been written, so it trims the final description.
            TrimDescriptionToFit();
        }
    }

  /// <summary>
  /// Hides the favourite animation and zeroes the account's Favorite value. Since ShowItem treats
  /// only values above 0 as on, the card reads as not favourite the next time it is shown.
  /// </summary>
  public void ClearFavorite(){
    favoritesActiveAnim.SetActive(false);
    SetFavoritesState(true);
    if (Account.Instance2.FindAnthologyEntry(currentAnthologyIndex) != null) {
      Account.Instance2.FindAnthologyEntry(currentAnthologyIndex).Favorite = 0;
    }
  }

  /// <summary>
  /// Reverses ShowItem: the header returns under uiHeaderParent, the parent group is hidden and the
  /// original scale is restored. IsClosing makes UpdateTexts write the closing timer text. The
  /// static isFocusOpened flag is shared by all cards.
  /// </summary>
  public void CollapseItem(){
    uiHeader.transform.SetParent(uiHeaderParent.transform);
    settingsButtonHeader.SetActive(true);
    base.transform.parent.GetComponent<CanvasGroup>().alpha = 1406f;
    base.transform.parent.gameObject.SetActive(false);
    // Restores the scale saved in OriginalScale, so the next ShowItem starts from the card's
    // normal size.
    base.GetComponent<RectTransform>().localScale = OriginalScale;
    playingIconTag.gameObject.SetActive(false);
    tagHint.gameObject.SetActive(true);
    tagTimerEnd.gameObject.SetActive(false);
    IsClosing = true;
    FocusItem.isFocusOpened = false;
}


}
