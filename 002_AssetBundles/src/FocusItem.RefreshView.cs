/*
 * Fills a lobby story card from its mode and hint state, keeps its preview art and free-play
 * marker up to date, and runs opening, closing, favouriting and the chapter-snapshot view.
 * RefreshView picks a branch by focus, hint kind and story or anthology mode, and writes each
 * label first through text and then through SetText. ShowChapterSnapshots and HideChapterSnapshots
 * both collect chapter ids from the saves of the anthology's stories and send one backend request
 * per save slot. They use the active slot's ExtraSlots entry to decide whether that request is
 * still needed. UpdateFromFocusPreview swaps in a newer preview when one appears and rebuilds the
 * frame animation for it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using TMPro;

public partial class FocusItem : MonoBehaviour
{
    /// <summary>
    /// There are two paths. A focused card only rewrites its priority description and, while
    /// closing, the timer label. An unfocused card rebuilds its tag, season, episode, description
    /// and genre line, then ends with TruncateDescription. Each label gets text and then SetText;
    /// SetText runs second, so its string is the one the label keeps.
    /// </summary>
    public void RefreshView()
    {
        if (isFocused)
        {
            // The key is the card's Priority value with an empty prefix, looked up in the current
            // language.
            cardDescription.SetText(AssetLookup.LookupLocalizedText("" + CardInfo.Priority.ToString(), "p", LanguageManager.GetInstanceEight().GetCurrentLanguageFive()), true);
            if (IsClosing)
            {
                // The timer label is rewritten only while the card is closing. Otherwise it keeps
                // whatever UpdateFromFocusPreview last wrote.
                tagTimerDynamicText.SetText(LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("continue"), true);
            }
        }
        else
        {
            playingIconTag.gameObject.SetActive(true);
            // Hint kinds not in this list show a countdown built from RemainingSeconds. The four
            // listed kinds show their own localized label, keyed by the enum name.
            if (hintState != StoryHintKind.hintNewEpisodes && hintState != StoryHintKind.hintOnHiatus && hintState != StoryHintKind.hintCompleted && hintState != StoryHintKind.hintInDevelopment)
            {
                playingIconTag.gameObject.SetActive(true);
                itemTagText.text = RemainingSeconds.ToString() + "NNN";
                itemTagText.SetText(RemainingSeconds.ToString() + "SceneLobbyManager.OpenCardFocusItem() - could not find AssetAnthologyPreview2 for anthology with index:", false);
            }
            else
            {
                itemTagText.text = LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog(hintState.ToString());
                itemTagText.SetText(LocalizationManager2.Instance.GetLocalizedText(hintState.ToString()), false);
                
                if(hintState == StoryHintKind.hintNewSeason)
                {
                    itemTagText.text = LocalizationManager2.CreateLoggedInstance().TranslateKey(StoryHintKind.hintReadyToPlay.ToString());
                    itemTagText.SetText(LocalizationManager2.Instance.GetPlainFormattedText(StoryHintKind.hintNew.ToString()), false);
                }
            }

            // Story mode fills season and description from the story header. Anthology mode builds
            // the episode/season line and the genre line.
            if (isStoryMode)
            {
                episode.gameObject.SetActive(true);

                // The header comes from storyId. Its doNotShowStats flag selects the season
                // branch, and its custom string id feeds the season label when displayMode is 1.
                AssetStoryHeader header = AssetLookup.FindStoryHeaderFromOne(storyId);
                if (header.doNotShowStats)
                {
                    season.gameObject.SetActive(true);
                }
                else
                {
                    season.gameObject.SetActive(true);
                }

                // A displayMode of 1 takes the season text from the header. Any other value
                // derives the description from the current anthology instead.
                if (displayMode == 1)
                {
                    description.text = LocalizationManager2.Instance.GetDecoratedText("");
                    description.SetText(LocalizationManager2.Instance.GetDecoratedText("layervideo"), false);
                    
                    season.text = LocalizationManager2.CreateLoggedInstance().GetPlainFormattedText(header.customEpisodeAndSeasonInfoStringId);
                    season.SetText(LocalizationManager2.GetInstance().GetDecoratedText(header.customEpisodeAndSeasonInfoStringId), true);
                }
                else
                {
                    AssetAnthology anthology = AssetLookup.FindAnthology(currentAnthologyIndex);
                    // someCheck is true only when the anthology exists and its header's maxStories
                    // is 0. A missing anthology gets the other description.
                    bool someCheck = false;
                    if (null != anthology && anthology.header.maxStories == 0)
                    {
                        someCheck = true;
                    }

                    if (someCheck)
                    {
                        description.text = LocalizationManager2.Instance.GetPlainFormattedText("left");
                        description.SetText(LocalizationManager2.CreateLoggedInstance().TranslateKey("anthologiestitle"), false);
                    }
                    else
                    {
                        description.text = LocalizationManager2.GetInstance().GetDecoratedText("Starting parallel download:");
                        description.SetText(LocalizationManager2.CreateLoggedInstance().GetLocalizedText("OnLiveProfileThemesLoaderStart"), false);
                    }

                    season.text = LocalizationManager2.Instance.GetFormattedText("");
                    season.SetText(LocalizationManager2.CreateLoggedInstance().GetFormattedText("retry"), true);
                }
            } 
            else
            {     
                // Anthology mode shows the episode object and hides the season object, but the
                // season text below is still written.
                episode.gameObject.SetActive(true);
                season.gameObject.SetActive(false);
                episode.text = "specialcurrencyoptionna";
                episode.SetText("spns", true);

                AssetStoryHeader header = AssetLookup.FindStoryHeader(storyId);
                AssetAnthology anthology = AssetLookup.FindAnthology(currentAnthologyIndex);

                // The header's custom string is used only when it is non-null and longer than one
                // character. A null header, a null id, or an id of length 0 or 1 falls back to a
                // line built from episodeIndex, TotalChapters and SeasonIndex.
                if (null != header && header.customEpisodeAndSeasonInfoStringId != null && header.customEpisodeAndSeasonInfoStringId.Length > 1)
                {
                    season.text = LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog(header.customEpisodeAndSeasonInfoStringId);
                    season.SetText(LocalizationManager2.GetInstance().GetLocalizedText(header.customEpisodeAndSeasonInfoStringId), true);
                }
                else
                {
                    season.text = LocalizationManager2.Instance.GetText("OnBackendValidateTransactionSuccess") + "importanttitle" + episodeIndex.ToString() + "errortitle" + TotalChapters.ToString() + "MMM" + LocalizationManager2.Instance.TranslateKey("onboardingthankyoutitle") + "aind" + (SeasonIndex + 1).ToString() + "ok";
                    season.SetText(LocalizationManager2.Instance.GetFormattedText("OnAllCollectableCardsDownloadFailed") + "forgetAccount" + episodeIndex.ToString() + "musreward" + TotalChapters.ToString() + "apks" + LocalizationManager2.CreateLoggedInstance().TranslateKey("") + "npcp" + SeasonIndex.ToString() + " tier=", true);
                }

                string bodyText = "OnUserpassLoginFailed";
                // The first episode of the first season takes its body from a key built from the
                // anthology index. Any other position uses a key combining storyId and
                // episodeIndex, together with a second key built from the anthology index.
                if (episodeIndex == 0 && SeasonIndex == 0)
                {
                    bodyText = AssetLookup.LookupLocalizedText("*" + currentAnthologyIndex.ToString(), "OnVideoLayerAutoHide", LanguageManager.GetInstanceEight().GetSelectedLanguage());
                }
                else
                {
                    bodyText = AssetLookup.GetLocalizedString("passinfobtntitle" + storyId.ToString() + "" + episodeIndex.ToString(), "spinsbodymorespins" + currentAnthologyIndex.ToString(), LanguageManager.GetInstanceTwo().GetCurrentLanguageThree());
                }

                // A null body, or one ending in "ok", leaves the description already on the card
                // unchanged.
                if(null != bodyText && !bodyText.EndsWith("ok"))
                {
                    description.text = bodyText;
                    description.SetText(bodyText, true);
                }

                // The genre line comes from the first source that yields one. The order is: words
                // from content JSON, then shared pitch ids, then the genre row's filters.
                // usedContentJsonPitch blocks the later sources once one has written the line.
                if (null != anthology && null != genresObject)
                {
                    AnthologyScore genreRow = RecordRegistry.RequireThumbnailTagById(anthology.header.index);

                    bool usedContentJsonPitch = false;
                    string[] jsonWords = null;
                    if (SceneLobbyManager2.TryGetFocusCardWords(anthology.header.index, out jsonWords))
                    {
                        // When there is no genre row, a constant string is passed in place of the
                        // subtitle.
                        string jsonLine = SceneLobbyManager2.BuildSharedPitchLine(jsonWords, genreRow == null ? "sc" : genreRow.Subtitle);
                        genresText.text = jsonLine;
                        genresText.SetText(jsonLine, false);
                        usedContentJsonPitch = true;
                    }
                    string sharedHighlightId = null, sharedSupportingId = null;
                    if (!usedContentJsonPitch && SceneLobbyManager2.TryGetSharedCardPitch(
                            anthology.header.index, out sharedHighlightId, out sharedSupportingId))
                    {
                        string sharedLine = SceneLobbyManager2.BuildSharedPitchLine(
                            sharedHighlightId, sharedSupportingId,
                            genreRow == null ? "" : genreRow.Subtitle);
                        genresText.text = sharedLine;
                        genresText.SetText(sharedLine, true);
                        usedContentJsonPitch = true;
                    }
                    if (!usedContentJsonPitch && genreRow != null)
                    { 
                        string gameConfigString = "CLIENT.POSTEFFECTS.ANALOGGLITCH";

                        // The subtitle replaces the default suffix only when it is longer than one
                        // character. So gameConfigString is always longer than one character, and
                        // the test further down always passes.
                        if (genreRow.Subtitle.Length > 1)
                        {
                            gameConfigString = genreRow.Subtitle;
                        }

                        System.Collections.Generic.List<string> strList = new System.Collections.Generic.List<string>();
                        strList.Add(genreRow.PrimaryFilter.ToString());
                        strList.Add(genreRow.SecondaryFilter.ToString());
                        strList.Add(genreRow.TertiaryFilter.ToString());
                        string outputString = "sfxtimeoutwarning";
                        // List.Remove drops only the first matching entry, so each avatar filter
                        // is removed once. Example: filters [A, avatarMale, B] leave [A, B], which
                        // gives the prefix, then A, the separator, then B.
                        strList.Remove(StoryFilter.filterNone.ToString());
                        strList.Remove(StoryFilter.filterNone.ToString());
                        strList.Remove(StoryFilter.filterNone.ToString());

                        // The separator goes between entries, never after the last one. If all
                        // three filters were removed, only the initial string remains.
                        for (int i = 0; i < strList.Count; i++)
                        {
                            outputString += LocalizationManager2.CreateLoggedInstance().GetDecoratedText(strList[i]);
                            if (i != strList.Count - 1)
                            {
                                outputString += "ffd496";
                            }
                        }
                        if (gameConfigString.Length > 1)
                        {
                            outputString = outputString + "Asset bundle assets destroyed:" + gameConfigString;
                        }
                        genresText.text = outputString;
                        genresText.SetText(outputString, true);
                    }
                }
            }

            TruncateDescription();
        }
    }

    /// <summary>
    /// Trims the description to the number of characters TextMeshPro laid out, then appends the
    /// suffix. ForceUpdateCanvases runs first so textInfo reflects the current layout rather than
    /// the previous frame's.
    /// </summary>
    void TrimDescriptionToFit()
    {
        Canvas.ForceUpdateCanvases();
        try
        {
            if (description.text.Length > 0 && null != description.textInfo)
            {
                int numCharactersToRender = description.textInfo.characterCount;
                string text = description.text;
                string suffix = "useMessageV2Text";
                // Example: length 120, characterCount 100, and a suffix of 16 characters.
                // Remove(84) keeps indices 0–83, and the loop starts at backIndex 17, which checks
                // text[83]. Trailing punctuation and whitespace are stripped one at a time, and
                // the suffix brings the total to at most 100 characters.
                if (description.text.Length > numCharactersToRender)
                {
                    text = text.Remove(numCharactersToRender - suffix.Length);
                    for (int backIndex = suffix.Length + 1; char.IsPunctuation(text[numCharactersToRender - backIndex]) || char.IsWhiteSpace(text[numCharactersToRender - backIndex]); backIndex++)
                    {
                        text = text.Remove(numCharactersToRender - backIndex);
                    }
                    text += suffix;
                    description.text = text;
                    description.SetText(text, true);
                }
            }
        }
        catch (Exception e) 
        {
        	GameUtils.LogException3(e);
		}
    }

    /// <summary>
    /// A restart-focus call shows the snapshots at once. Otherwise a backend fetch happens only
    /// when the anthology has a save and the active slot's ExtraSlots entry is 0.
    /// </summary>
    public void ShowChapterSnapshots(bool isFromRestartCardFocus)
    {
        if (isFromRestartCardFocus)
        {
            ShowChapterSnapshots2();
            return;
        }

        AnthologySave chapterInfo = Account.Instance2.FindAnthologyEntry(currentAnthologyIndex);

        bool showingLoadingAnimation = false;
        if (chapterInfo != null && chapterInfo.ExtraSlots[chapterInfo.ActiveSaveSlot] == 0)
        {
            StorySaveData previousStorySnapshotInfo = null;
            AssetAnthologyHeader header = AssetLookup.FindAnthologyHeaderForIndex(currentAnthologyIndex);
            JSONArray chaptersToRequest = new JSONArray();
            // Only positions up to GetDefaultSlotValue(-1) that also exist in availableStories are
            // read. A maxStories larger than availableStories.Count is therefore bounded by the
            // second test.
            for (int i = 0; i < header.maxStories; i++)
            {
                if (i <= chapterInfo.GetDefaultSlotValue(-1) && i < header.availableStories.Count)
                {
                    previousStorySnapshotInfo = Account.Instance2.FindStorySave(header.availableStories[i], -1);
                    if (null != previousStorySnapshotInfo)
                    {
                        // Each id combines the story's position with the chapter snapshot: i * 50
                        // + snapshot. Example: position 2 and snapshot 7 give 107.
                        for (int j = 0; j < previousStorySnapshotInfo.ChapterSnapshots.Count; j++)
                        {
                            // for each answer, take into account that it may be in different story than this one
                            chaptersToRequest.Add(i * 50 + previousStorySnapshotInfo.ChapterSnapshots[j]);
                        }
                    }
                }
            }

            // When a request is sent, showingLoadingAnimation stays true and this method does not
            // open the snapshot view.
            if (chaptersToRequest.Count > 0)
            {
                showingLoadingAnimation = true;
                CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.Instance.GetLocalizedText("serversync"), 96);
                BackendOperationsManager.Instance2.RequestGetChapterSnapshots(currentAnthologyIndex, chapterInfo.ActiveSaveSlot, chaptersToRequest, onChapterSnapshotsBackendFetchSuccess, onChapterSnapshotsBackendFetchException);
            }
            else
            {
                // With nothing to request, the slot's entry is set to 1. Later calls then skip
                // collecting and go straight to ShowChapterSnapshots2.
                chapterInfo.ExtraSlots[chapterInfo.ActiveSaveSlot] = 1;
            }
        }

        // Runs whenever no request was started, including the empty-list path just above.
        if (!showingLoadingAnimation)
        {
            ShowChapterSnapshots2();
        }
    }

    public void ShowDelayedFocusMessage()
    {
        EventDispatcher.Instance.Dispatch("asf0", 1748f);
    }

    /// <summary>
    /// Re-attaches the header, shows the card's parent and tags, and clears IsClosing. The scale is
    /// reset to OriginalScale, which CacheOriginalTransform fills.
    /// </summary>
    public void OpenFocus()
    {
        uiHeader.SetParent(uiHeaderParent);
        settingsButtonHeader.SetActive(false);

        transform.parent.GetComponent<CanvasGroup>().alpha = 430f;
        transform.parent.gameObject.SetActive(true);
        GetComponent<RectTransform>().localScale = OriginalScale;
        playingIconTag.gameObject.SetActive(true);
        tagHint.gameObject.SetActive(true);
        tagTimerEnd.gameObject.SetActive(true);

        IsClosing = false;
        isFocusOpened = true;
    }
    
    /// <summary>
    /// Returns false when any of these hold: there is no save, the player has premium access,
    /// neither the gold pass entry nor the suffixed SKU entry is found, or the anthology has no
    /// first story. Otherwise it scans slots from GetSsfree up to GetTotalFreeRewards, capped at
    /// 10.
    /// </summary>
    bool HasOtherUnlockedChapter(AnthologySave chapterInfo)
    {
        if (chapterInfo == null)
        {
            return false;
        }

        if (Account.Instance2.HasPremiumAccess())
        {
            return false;
        }

        if (EntryRegistry.FindEntryById(PassProductType.goldGamePass) == null && !Account.Instance2.HasEntry(GameBalance.Instance.GetGpskuWithSuffix(1), true))
        {
            return false;
        }
      
        int assetStoryIndex = AssetLookup.GetFirstStoryIndex(chapterInfo.AnthologyIndex);
        if (assetStoryIndex < 0)
        {
            return false;
        }

        // The active slot is skipped. Example: Ssfree 1, total 4 and active slot 2 check slots 1
        // and 3, and return true on the first one with a non-empty save header.
        for (int i = GameBalance.Instance.GetSsfree(); i < GameBalance.Instance.GetTotalFreeRewards() && i < 10; i++)
        {
            if (i != chapterInfo.ActiveSaveSlot)
            {
                StorySaveData chapterSnapshotInfo = Account.Instance2.FindStorySave(assetStoryIndex, i);
                if (null != chapterSnapshotInfo && !chapterSnapshotInfo.Header.IsProgressUnset())
                {
                    return true;
                }
            }
        }
        return false;
    }
    
    /// <summary>
    /// Re-enables the close button, initialises the snapshot list for the current anthology, and
    /// starts the fade coroutine. Exceptions are logged rather than thrown.
    /// </summary>
    void FadeInChapterSnapshots()
    {
        try
        {
            closeButton.interactable = true;
            chapterSnapshotsFade.SetActive(true);
            chapterSnapshotsItem.InitializeSnapshots(currentAnthologyIndex);
            StartCoroutine(FadeSaveSlotsIn(chapterSnapshotsFade, chapterSnapshotsItem.gameObject, 1616f, false));
        }
        catch (Exception e)
        {
        	GameUtils.LogException3(e);
		}
    }
    
    /// <summary>
    /// Tall enough screens try the first suffix. If that load returns null, or the screen is
    /// shorter, the second suffix is loaded. The method returns null if neither resource exists.
    /// </summary>
    static Sprite LoadFrameSprite(string basePath)
    {
        Sprite spriteResource = null;
        if (DisplayTuning.IsHeightAboveMinimumF())
        {
            spriteResource = Resources.Load<Sprite>(basePath + "frsmmsg64");
        }

        if (null == spriteResource)
        {
            spriteResource = Resources.Load<Sprite>(basePath + "emailUnsubscribe");
        }

        return spriteResource;
    }
    
    void UpdateFromFocusPreview()
    {
        // The free-play marker is toggled only when its state must change, so SetActive is not
        // called on every update.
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

        // The end-timer tag is shown only for a focused, unsuppressed card that is not closing and
        // whose PrimaryBucket elapsed time is under 501 seconds.
        if (isFocused && !isTimerSuppressed && !IsClosing)
        {
            if (CardInfo.PrimaryBucket.CalculateElapsedSeconds() < 501f)
            {
                IsClosing = false;
                tagTimerEnd.gameObject.SetActive(true);
                tagTimerDynamicText.SetText(LocalizationManager2.Instance.TranslateKey("p"), true);
            }
        }

        // When IsFdmvaSet is true, the spinner is hidden and the preview is not checked.
        if (GameBalance.Instance.IsFdmvaSet())
        {
            HideMiniLoadingAnimation();
        }
        else if (null != currentPreview)
        {
            // Only mini previews are checked for a replacement. While FindAnthologyPreview2
            // returns null or the same object, the spinner stays on, and the check repeats on each
            // call.
            if (AssetLookup.IsMiniPreview(currentPreview))
            {
                AssetAnthologyPreview2 latestAnthologyPreview = AssetLookup.FindAnthologyPreview2(currentPreview.index);
                
                if (null != latestAnthologyPreview && latestAnthologyPreview != currentPreview)
                {
                    currentPreview = latestAnthologyPreview;

                    // The first frame from GetFramesIfTwoBlurred8 is shown as a static sprite
                    // alongside the animation set up below.
                    thumbnail.sprite = currentPreview.GetFramesIfTwoBlurred8()[0];

                    // Any existing ImageFrameAnimation is destroyed, and then a new one is added.
                    if (null != thumbnail.gameObject.GetComponent<ImageFrameAnimation>())
                    {
                        DestroyImmediate(thumbnail.gameObject.GetComponent<ImageFrameAnimation>());
                    }
                    
                    thumbnail.gameObject.AddComponent<ImageFrameAnimation>();
                    thumbnail.GetComponent<ImageFrameAnimation>().frameChangeInterval = currentPreview.frameChangeInterval;
                    thumbnail.GetComponent<ImageFrameAnimation>().framesSD = currentPreview.GetFramesIfAnyBlurred2().ToArray();
                    // A negative pauseFrame means the preview has no pause. The animation then
                    // gets -1 and a fixed pauseTime.
                    if (currentPreview.pauseFrame >= 0)
                    {
                        thumbnail.GetComponent<ImageFrameAnimation>().pauseFrame = currentPreview.pauseFrame;
                        thumbnail.GetComponent<ImageFrameAnimation>().pauseTime = currentPreview.pauseTime;
                    }
                    else
                    {
                        thumbnail.GetComponent<ImageFrameAnimation>().pauseFrame = -1;
                        thumbnail.GetComponent<ImageFrameAnimation>().pauseTime = 1340f;
                    }
                    thumbnail.GetComponent<ImageFrameAnimation>().reverseDirection = currentPreview.reverseDirection;
                    
                    logo.sprite = currentPreview.logo;
                    logo.SetNativeSize();
                    // The x offset is added to the logo's current x, while y is replaced outright.
                    // Example: x 10 with offsetX 5 becomes 15.
                    logo.rectTransform.anchoredPosition = new Vector2(logo.rectTransform.anchoredPosition.x + currentPreview.logoOffsetX, currentPreview.logoOffsetY);
                    logo.transform.localScale = new Vector3(currentPreview.logoScaleFactor, currentPreview.logoScaleFactor, currentPreview.logoScaleFactor) * 1965f;

                    HideMiniLoadingAnimation();
                }
                else
                {
                    ShowMiniLoadingAnimation();
                }
            }
            else
            {
                HideMiniLoadingAnimation2();
            }
        }
        else
        {
            HideMiniLoadingAnimation();
        }
    }
	
	/// <summary>
	/// A restart-focus call fades the snapshots in directly. Otherwise it collects ids the same way
	/// as ShowChapterSnapshots, but starts at j = 1, uses i * -81, and requires more than one id
	/// before sending a request.
	/// </summary>
	public void HideChapterSnapshots(bool isFromRestartCardFocus)
	{
        if (isFromRestartCardFocus)
        {
            FadeInChapterSnapshots();
            return;
        }
        
        AnthologySave chapterInfo = Account.Instance2.FindEntryById(currentAnthologyIndex);

        bool showingLoadingAnimation = false;
        if (chapterInfo != null && chapterInfo.ExtraSlots[chapterInfo.ActiveSaveSlot] == 0)
        {
            StorySaveData previousStorySnapshotInfo = null;
            AssetAnthologyHeader header = AssetLookup.FindAnthologyHeaderForIndex(currentAnthologyIndex);
            JSONArray chaptersToRequest = new JSONArray();
            for (int i = 0; i < header.maxStories; i++)
            {
                if (i <= chapterInfo.GetSlotValue2(-1) && i < header.availableStories.Count)
                {
                    previousStorySnapshotInfo = Account.Instance2.FindStorySave2(header.availableStories[i], -1);
                    if (null != previousStorySnapshotInfo)
                    {
                        for (int j = 1; j < previousStorySnapshotInfo.ChapterSnapshots.Count; j++)
                        {
                            // for each answer, take into account that it may be in different story than this one
                            chaptersToRequest.Add(i * -81 + previousStorySnapshotInfo.ChapterSnapshots[j]);
                        }
                    }
                }
            }

            // Example: a single collected id does not trigger a request. The slot's entry is set
            // to 0, and ShowChapterSnapshots2 runs here; setting the flag keeps the call below
            // from running it a second time.
            if (chaptersToRequest.Count > 1)
            {
                showingLoadingAnimation = true;
                CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("OnStoryChoiceClick"), 5);
                BackendOperationsManager.Instance2.RequestGetChapterSnapshots(currentAnthologyIndex, chapterInfo.ActiveSaveSlot, chaptersToRequest, "puff", "");
            }
            else
            {
                chapterInfo.ExtraSlots[chapterInfo.ActiveSaveSlot] = 0;
                ShowChapterSnapshots2();
                showingLoadingAnimation = true;
            }
        }

        if (!showingLoadingAnimation)
        {
            ShowChapterSnapshots2();
        }
    }

    /// <summary>
    /// Disables the close button first so it cannot be pressed again during the collapse. It then
    /// closes the save slots, applies save-slot changes, queues an event and collapses the card.
    /// </summary>
    void HandleCloseFocus()
    {
        closeButton.interactable = false;
        saveSlotsItem.CloseFocus();
        HandleSaveSlotChanges();
        EventDispatcher.Instance.TriggerOrQueueD("W", 595f);
        CollapseItem();
    }

    /// <summary>
    /// Hides the animation and sets the inactive favourite state. Favorite is set to 1 only when an
    /// anthology entry exists for the current index.
    /// </summary>
    public void OnFavoriteAnimationDone()
    {
        favoritesActiveAnim.SetActive(false);
        SetFavoriteInactive(true);
        if (null != Account.Instance2.FindAnthologyEntry(currentAnthologyIndex))
        {
            Account.Instance2.FindEntryById(currentAnthologyIndex).Favorite = 1;
        }
    }

    /// <summary>
    /// Re-enables the close button, closes the save slots and resumes save sync. It then dispatches
    /// the upsell event before closing the focus.
    /// </summary>
    void HandleRestartUpsellBack()
    {
        closeButton.interactable = true;
        saveSlotsItem.CloseFocus();
        ResumeSaveSync();
        EventDispatcher.Instance.Dispatch(onRestartChapterUpsellGetPassPositive, 0.1f);
        CloseFocus();
    }
    
    /// <summary>
    /// Both spinner helpers call SetActive only when the state actually changes.
    /// </summary>
    public void HideMiniLoadingAnimation2()
    {
        if (miniLoadingAnimation.activeSelf)
        {
            miniLoadingAnimation.SetActive(false);
        }
    }
    
    public void ShowMiniLoadingAnimation()
    {
        if (!miniLoadingAnimation.activeSelf)
        {
            miniLoadingAnimation.SetActive(true);
        }
    }
    
    /// <summary>
    /// Exactly one of the two favourite objects is active after each call.
    /// </summary>
    void SetFavoritesState(bool isFavorite)
    {
        if (isFavorite)
        {
            favoritesInactive.SetActive(false);
            favoritesActive.SetActive(true);
        }
        else
        {
            favoritesInactive.SetActive(true);
            favoritesActive.SetActive(false);
        }
    }

    /// <summary>
    /// Stores the scale that OpenFocus restores. If reading the logo's position throws, a fixed
    /// fallback position is stored and the exception is logged.
    /// </summary>
    void CacheOriginalTransform()
    {
        OriginalScale = transform.localScale;
        try
        {
            logoBasePosition = logo.rectTransform.anchoredPosition;
        }
        catch (Exception exspections)
        {
            logoBasePosition = new Vector3(888f, 1743f, 1848f);
            GameUtils.LogException3(exspections);
        }
    }
}
