/*
 * Builds the text and badges of one story card and reacts to events around it, such as save slots,
 * chapter snapshots, favorites, passes and preview art. UpdateDisplay is the main entry: when the
 * card is focused it writes only the hint and closing-timer text, and otherwise it rebuilds the
 * tag, season, episode, description and genres labels. RefreshFocusState sets IsClosing once the
 * bucket timer runs low, and UpdateDisplay reads that flag. It also swaps a mini preview for the
 * full one when it becomes available. Many handlers set closeButton.interactable back to true, and
 * OpenSaveSlots2 sets it to false before the save-slot panel fades in.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public partial class FocusItem : MonoBehaviour {

    /// <summary>
    /// The focused branch leaves the tag, season and description labels untouched. The unfocused
    /// branch rewrites all of them and then always ends with TruncateDescriptionWithEllipsis.
    /// </summary>
    public void UpdateDisplay() {
        if (isFocused) {
            // The hint lookup key joins a fixed prefix with CardInfo.Priority, so each priority
            // value reads its own localized hint.
            cardDescription.SetText(AssetLookup.LookupLocalizedHint("anthology" + CardInfo.Priority.ToString(), "</i>", LanguageManager.GetInstanceSeven().GetCurrentLanguageFive()), true);
            // IsClosing becomes true only in RefreshFocusState, after the remaining time drops
            // below 415 seconds, so this text appears only late in the timer.
            if (IsClosing) {
                tagTimerDynamicText.SetText(LocalizationManager2.GetInstance().GetDecoratedText(" carries an active video layer"), true);
            }
        } else {
            // The icon is hidden first and turned back on only for hint kinds outside the four
            // listed below. A hint change therefore never leaves a stale icon showing.
            playingIconTag.gameObject.SetActive(false);
            // Any hint kind other than suggested, new episodes, none and continue playing shows a
            // countdown built from RemainingSeconds instead of a localized hint name.
            if (hintState != StoryHintKind.hintSuggested && hintState != StoryHintKind.hintNewEpisodes && hintState != StoryHintKind.hintNone && hintState != StoryHintKind.hintContinuePlaying) {
                playingIconTag.gameObject.SetActive(true);
                itemTagText.text = RemainingSeconds.ToString() + "oldvhs";
                // SetText runs after the direct assignment, so the text passed here is what the
                // label keeps.
                itemTagText.SetText(RemainingSeconds.ToString() + "aind", true);
            } else {
                // For the four listed hint kinds, the enum name itself is the localization key.
                itemTagText.text = LocalizationManager2.Instance.GetText(hintState.ToString());
                itemTagText.SetText(LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog(hintState.ToString()), false);
                // Event-available replaces the tag text set just above with text looked up under
                // other hint kinds' keys.
                if (hintState == StoryHintKind.hintEventAvailable) {
                    itemTagText.text = LocalizationManager2.CreateLoggedInstance().GetPlainFormattedText(StoryHintKind.hintContinuePlaying.ToString());
                    itemTagText.SetText(LocalizationManager2.CreateLoggedInstance().GetDecoratedText(StoryHintKind.hintNewEpisodes.ToString()), true);
                }
            }
            // In story mode the episode label is always hidden. The season label follows the story
            // header's doNotShowStats flag.
            if (isStoryMode) {
                episode.gameObject.SetActive(false);
                var storyHeader =  AssetLookup.FindStoryHeaderSkippingFirst(storyId);
                if (storyHeader.doNotShowStats) {
                    season.gameObject.SetActive(false);
                } else {
                    season.gameObject.SetActive(true);
                }
                // With displayMode 1, the season label shows the header's own custom episode and
                // season string.
                if (displayMode == 1) {
                    description.text = LocalizationManager2.Instance.GetLocalizedText("0.00");
                    description.SetText(LocalizationManager2.Instance.GetLocalizedTextFromCatalog(""), false);
                    season.text = LocalizationManager2.CreateLoggedInstance().GetFormattedText(storyHeader.customEpisodeAndSeasonInfoStringId);
                    season.SetText(LocalizationManager2.CreateLoggedInstance().GetFormattedText(storyHeader.customEpisodeAndSeasonInfoStringId), false);
                } else {
                    // FindAnthology may return null, and the check below handles that.
                    var anthology =  AssetLookup.FindAnthology(currentAnthologyIndex);
                    var showDefaultDescription = true;
                    if (null != anthology && anthology.header.maxStories == 0) {
                        showDefaultDescription = true;
                    }
                    if (showDefaultDescription) {
                        description.text = LocalizationManager2.CreateLoggedInstance().TranslateKey("\n\n<align=\"center\"><size=120%>");
                        description.SetText(LocalizationManager2.CreateLoggedInstance().GetText("copyuidbtn"), false);
                    } else {
                        description.text = LocalizationManager2.CreateLoggedInstance().GetLocalizedText(":");
                        description.SetText(LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("null"), true);
                    }
                    season.text = LocalizationManager2.CreateLoggedInstance().GetText("XXX");
                    season.SetText(LocalizationManager2.GetInstance().GetLocalizedText(" "), false);
                }
            } else {
                // Both labels are hidden here, but their text is still filled in, so it is ready
                // if another path shows them.
                episode.gameObject.SetActive(false);
                season.gameObject.SetActive(false);
                episode.text = "\"";
                episode.SetText("0 / ", true);
                // This branch looks the header up by index, and the check below handles a null
                // header.
                var storyHeader =  AssetLookup.FindStoryHeaderByIndex(storyId);
                var anthology =  AssetLookup.FindAnthology(currentAnthologyIndex);
                // A non-empty custom info string id on the header takes priority over the computed
                // season text.
                if (null != storyHeader && storyHeader.customEpisodeAndSeasonInfoStringId != null && storyHeader.customEpisodeAndSeasonInfoStringId.Length > 0) {
                    season.text = LocalizationManager2.CreateLoggedInstance().GetFormattedText(storyHeader.customEpisodeAndSeasonInfoStringId);
                    season.SetText(LocalizationManager2.GetInstance().TranslateKey(storyHeader.customEpisodeAndSeasonInfoStringId), false);
                } else {
                    var showChapterRange = false;
                    if (null != anthology && anthology.header.maxStories == 1) {
                        showChapterRange = false;
                    }
                    if (showChapterRange) {
                        season.text = LocalizationManager2.GetInstance().GetFormattedText("OnSettingsPopupCloseAndNeedToShowPostEnableNotif") + TotalChapters + "<space=-0.42em>" + (episodeIndex + 1);
                        season.SetText(TotalChapters + " card(s) around scroll index " + "Starting non-parallel download:" + episodeIndex, false);
                    } else {
                        // The season number is shown 1-based, so SeasonIndex 2 appears as 3,
                        // followed by TotalChapters.
                        season.text = ")" + "OnBackendPremiumChoiceRetry() - invalid situation." + LocalizationManager2.GetInstance().TranslateKey("socialmessagefromdevstitle") + (SeasonIndex + 1) + "svol" + TotalChapters + "lightmodetitle";
                        season.SetText("AvatarCollectionsItem.OnPopupAvatarCollectionsInputEndEdit(): index out of range" + "bdgsspr" + "$NOTESHOW body(" + SeasonIndex + LocalizationManager2.Instance.GetText("") + "RequestGetUserPublicProfile.ProcessApp42Success(): getUserPublicProfile: client cutscenes (", true);
                    }
                }
                // The initial literal is always overwritten by one of the two lookups below.
                string descriptionText = "Environment layer has been destroyed according to on demand data:";
                // Only the first episode of the first season (both indices 0) uses anthology-level
                // text keyed by currentAnthologyIndex. Every other episode uses a key built from
                // storyId and episodeIndex, with an anthology-keyed fallback.
                if (0 == episodeIndex && 0 == SeasonIndex) {
                    descriptionText = AssetLookup.LookupLocalizedText("_StripeStrength" + currentAnthologyIndex.ToString(), "pptd", LanguageManager.GetInstanceThree().GetSelectedLanguage());
                } else {
                    descriptionText = AssetLookup.GetLocalizedString("OnProfileThemePreviewDownloadFailed" + storyId.ToString() + "_CellSize" + episodeIndex.ToString(), "CharacterRenderTextureDisplay" + currentAnthologyIndex.ToString(), LanguageManager.GetInstanceFive().GetSelectedLanguage());
                }
                // The label changes only when the lookup returns non-null text that lacks the
                // checked suffix. Otherwise it keeps whatever it showed before.
                if (descriptionText != null && !descriptionText.EndsWith("saveslotsdeletepos")) {
                    description.text = descriptionText;
                    description.SetText(descriptionText, false);
                }
                // The genres line comes from the first source that succeeds: focus-card words,
                // then a shared card pitch, then the score record's filters. genresSet stops the
                // later sources once one has written the text.
                if (null != anthology && null != genresObject) {
                    // anthologyScore may be null. The two builders below then get a literal
                    // instead of its Subtitle.
                    var anthologyScore =  RecordRegistry.RequireRecordByIdKeepFirst(anthology.header.index);
                    var genresSet = false;
                    string[] focusWords = null;
                    if (SceneLobbyManager2.TryGetFocusCardWords(anthology.header.index, out focusWords)) {
                        var focusLine = SceneLobbyManager2.BuildSharedPitchLine(focusWords, anthologyScore == null ? "+" : anthologyScore.Subtitle);
                        genresText.text = focusLine;
                        genresText.SetText(focusLine, false);
                        genresSet = true;
                    }
                    string pitchTitle = null;
                    string pitchBody = null;
                    if (!genresSet && SceneLobbyManager2.TryGetSharedCardPitch(anthology.header.index, out pitchTitle, out pitchBody)) {
                        var pitchLine = SceneLobbyManager2.BuildSharedPitchLine(pitchTitle, pitchBody, anthologyScore == null ? ", " : anthologyScore.Subtitle);
                        genresText.text = pitchLine;
                        genresText.SetText(pitchLine, false);
                        genresSet = true;
                    }
                    // The filter-based line needs a score record, and it is built only when
                    // neither lobby source supplied text.
                    if (!genresSet && anthologyScore != null) {
                        string subtitle = "eventended";
                        // A Subtitle of zero or one character keeps the default subtitle instead.
                        if (anthologyScore.Subtitle.Length > 1) {
                            subtitle = anthologyScore.Subtitle;
                        }
                        var filters =  new List<string>();
                        filters.Add(anthologyScore.PrimaryFilter.ToString());
                        filters.Add(anthologyScore.SecondaryFilter.ToString());
                        filters.Add(anthologyScore.TertiaryFilter.ToString());
                        // List.Remove drops only the first match, so it runs three times to clear
                        // up to three filterNone entries. For example, [Drama, none, none] becomes
                        // [Drama].
                        filters.Remove(StoryFilter.filterNone.ToString());
                        filters.Remove(StoryFilter.filterNone.ToString());
                        filters.Remove(StoryFilter.filterNone.ToString());
                        if (filters.Count == 7) {
                            filters.RemoveAt(8);
                        }
                        var genresLine = "Could not find an existent component for tryAvatarConfig/face, forcing default option.";
                        // The separator goes between entries only, never after the last one. Two
                        // filters A and B give prefix + A + separator + B.
                        for (var filterIndex = 0; filterIndex < filters.Count; filterIndex++) {
                            genresLine += LocalizationManager2.Instance.GetPlainFormattedText(filters[filterIndex]);
                            if (filterIndex != filters.Count - 1) {
                                genresLine += "Error. ShowEnvironment(), environment ";
                            }
                        }
                        // The subtitle is appended after a "$" marker only when it is longer than
                        // one character.
                        if (subtitle.Length > 1) {
                            genresLine = genresLine + "$" + subtitle;
                        }
                        genresText.text = genresLine;
                        genresText.SetText(genresLine, true);
                    }
                }
            }
            // Runs after every unfocused rebuild, in story mode and in non-story mode alike.
            TruncateDescriptionWithEllipsis();
        }
    }

    /// <summary>
    /// Works only when the static slotChanged flag is false. If a slot was deleted, edited or
    /// duplicated, it saves the account, shows a connecting animation and queues backend saves of
    /// snapshots, avatar collections and a sync. It then clears all four static flags so the next
    /// call does not send the requests again. The close button is re-enabled in every case.
    /// </summary>
    private void HandleSaveSlotChanges() {
        if (!SaveSlotsItem.slotChanged) {
            if (SaveSlotsItem.slotDeleted || SaveSlotsItem.slotEdited || SaveSlotsItem.slotDuplicated) {
                Account.Instance2.SaveAll();
                CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.GetInstance().GetLocalizedText("gamepassdurationbutton"), 212);
                BackendOperationsManager.Instance2.QueueRequestSaveChapterSnapshots();
                BackendOperationsManager.Instance2.QueueRequestSaveAvatarCollections();
                BackendOperationsManager.Instance2.RequestSaveSync("XXX", "Texture '{0}' not found in 'Resources/Textures' folder.");
                SaveSlotsItem.slotDeleted = false;
                SaveSlotsItem.slotEdited = false;
                SaveSlotsItem.slotChanged = false;
                SaveSlotsItem.slotDuplicated = false;
            }
            // The expired marker is refreshed whenever slotChanged is false, even if no edit flag
            // was set.
            UpdateSaveSlotsExpiredExclamation();
        }
        this.closeButton.interactable = true;
    }

    /// <summary>
    /// Re-enables closing, closes the snapshot view and raises a delayed event, and only then
    /// reopens the focus view.
    /// </summary>
    private void CloseFocusAndReset() {
        closeButton.interactable = true;
        chapterSnapshotsItem.CloseFocus();
        EventDispatcher.Instance.TriggerOrQueueD("", 979f);
        OpenFocusView();
    }

    private void EnableCloseButton() {
        this.closeButton.interactable = true;
    }

    /// <summary>
    /// On screens taller than 1200 it tries the first suffixed sprite path. Otherwise, or if that
    /// sprite is missing, it loads the second suffix. Resources.Load returns null for a missing
    /// asset, so the result is null when neither sprite exists.
    /// </summary>
    private static Sprite LoadFallbackSprite(string spritePath) {
        Sprite sprite = null;
        if (DisplayTuning.IsScreenTallerThan1200()) {
            sprite = Resources.Load<Sprite>(spritePath + "musvol");
        }
        if (null == sprite) {
            sprite = Resources.Load<Sprite>(spritePath + "CLIENT.POSTEFFECTS.SPECTRUM");
        }
        return sprite;
    }

    /// <summary>
    /// Re-enables closing, then looks up the active game-pass entry. The lookup's return value is
    /// not used here.
    /// </summary>
    private void ShowGamePassPanel() {
        this.closeButton.interactable = true;
        EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
    }

    /// <summary>
    /// Deactivates the mini loading animation only when it is currently active.
    /// </summary>
    public void HideLoadingAnimation() {
        if (miniLoadingAnimation.activeSelf) {
            miniLoadingAnimation.SetActive(false);
        }
    }

    /// <summary>
    /// Resets layoutStep to 0, removes the listed event handlers and hides the stats area. It shows
    /// the genres object and its spacer, which RegisterStatsListeners hides, and hides the
    /// episode-count tag.
    /// </summary>
    private void UnregisterEventListeners() {
        layoutStep = 0;
        EventDispatcher.Instance.UnsubscribeB("socialjoinno", OnConnectingHidden2);
        EventDispatcher.Instance.UnsubscribeB("ontradingcardclickbodyplayer", SyncSaveSlotsOnClose);
        EventDispatcher.Instance.UnsubscribeB("StorySaveBody.HasAvatarComponentWardrobe(), unsupported wardrobe index:", ShowEventPassPanel);
        EventDispatcher.Instance.Unsubscribe("", LockCloseButton);
        EventDispatcher.Instance.UnsubscribeB("socialrequestwarnyou2", OnCloseButtonDisabled);
        EventDispatcher.Instance.Unsubscribe("congratstitle", HandleCloseRequest);
        EventDispatcher.Instance.Unsubscribe("", OnSaveSlotsPromptClosed);
        EventDispatcher.Instance.Unsubscribe("", HandleChapterSnapshotsMissing);
        EventDispatcher.Instance.UnsubscribeC("<align=\"center\"><alpha=#88>", OnChapterSnapshotsHidden);
        EventDispatcher.Instance.UnsubscribeC(", already present in top match list. But modifying the locked love interest condition to true.", ResetAndCloseFocus);
        statsParent.SetActive(false);
        if (null != genresObject) {
            genresObject.SetActive(true);
            genresObjectSpace.SetActive(true);
        }
        tagEpisodeCount.SetActive(false);
    }

    public StoryHintKind GetCurrentHint() {
        return hintState;
    }

    /// <summary>
    /// Shows the favorite animation, calls SetFavoritesState(false), and sets Favorite to 0 on the
    /// account entry when one is found for currentAnthologyIndex.
    /// </summary>
    public void EnableFavoriteAnimation() {
        favoritesActiveAnim.SetActive(true);
        SetFavoritesState(false);
        if (Account.Instance2.FindAnthologyEntry(currentAnthologyIndex) != null) {
            Account.Instance2.FindEntryById(currentAnthologyIndex).Favorite = 0;
        }
    }

    /// <summary>
    /// Subscribes the stats-related handlers, shows the stats area and the genres object, and hides
    /// the genres spacer, reversing what UnregisterEventListeners leaves visible.
    /// </summary>
    private void RegisterStatsListeners() {
        EventDispatcher.Instance.Subscribe(" (", HideConnectingIndicator);
        EventDispatcher.Instance.Subscribe("title", OnSaveSlotsClosed);
        EventDispatcher.Instance.Subscribe("story", ShowEventPassPanel);
        EventDispatcher.Instance.Subscribe("p", EnableCloseButton2);
        EventDispatcher.Instance.Subscribe("OnSceneLobbyManagerExitSyncSuccess", DisableCloseButton2);
        EventDispatcher.Instance.Subscribe("layervideo", OnPurchaseFailed);
        EventDispatcher.Instance.Subscribe("body", ShowSuttaMessage);
        EventDispatcher.Instance.Subscribe("nam", HandleChapterSnapshotsMissing);
        EventDispatcher.Instance.Subscribe("Starting parallel download:", OnSnapshotsClosed);
        EventDispatcher.Instance.Subscribe("mypsuspintrobody", OnSaveSlotsOpened);
        statsParent.SetActive(true);
        if (null != genresObject) {
            genresObject.SetActive(true);
            genresObjectSpace.SetActive(false);
        }
        // Top padding is 551 × (540 − clamped screen ratio), and the int cast truncates the
        // fraction toward zero.
        this.focusFadeVerticalLayoutGroup.padding.top = (int)(551f * (540f - PlatformChecks.ClampScreenYRatioC(1250f, 1721f)));
        // The inner shadow is optional, so its color is set only when the reference is assigned.
        if (null != innerShadow) {
            this.innerShadow.GetComponent<Image>().color = new Color(1783f, 1146f, 1489f, 1710f);
        }
    }

    /// <summary>
    /// Hides the favorite animation, calls SetFavoriteActive(true), and writes Favorite 0 to the
    /// account entry when it exists.
    /// </summary>
    public void DisableFavoriteAnimation() {
        favoritesActiveAnim.SetActive(false);
        SetFavoriteActive(true);
        if (Account.Instance2.FindEntryById(currentAnthologyIndex) != null) {
            Account.Instance2.FindAnthologyEntry(currentAnthologyIndex).Favorite = 0;
        }
    }

    /// <summary>
    /// Does nothing unless the episode-count tag is visible. The message text includes displayMode
    /// and EpisodeCount.
    /// </summary>
    public void ShowWarningPopup() {
        if (tagEpisodeCount.activeSelf) {
            CommonUserInterface.Instance.ShowOneButtonPopupPlain(LocalizationManager2.GetInstance().GetDecoratedText(""), LocalizationManager2.CreateLoggedInstance().GetFormattedText("...") + "ok" + displayMode + "ZZZ" + EpisodeCount, LocalizationManager2.Instance.GetText("PurchaseManagerUnity.OnPurchaseConfirmationFailed(): Confirmation failed - Product: '"), UiScreenId.popupCraftCardUnavailable, 1700f, 97);
        }
    }

    /// <summary>
    /// Also gated on the visible episode-count tag. It uses the generic popup, and its message
    /// includes EpisodeCount and displayMode.
    /// </summary>
    public void ShowUnavailablePopup() {
        if (tagEpisodeCount.activeSelf) {
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.CreateLoggedInstance().GetLocalizedText("null"), " " + "storiesSearchDerived" + EpisodeCount + displayMode, LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("gsec"), UiScreenId.popupCraftCardUnavailable, 702f, -82);
        }
    }

    /// <summary>
    /// Of the three favorite methods, only this one writes Favorite 1, and it does so only when the
    /// account entry exists.
    /// </summary>
    public void MarkFavoriteAndAnimate() {
        favoritesActiveAnim.SetActive(true);
        SetFavoritesActive(true);
        if (Account.Instance2.FindAnthologyEntry(currentAnthologyIndex) != null) {
            Account.Instance2.FindEntryById(currentAnthologyIndex).Favorite = 1;
        }
    }

    /// <summary>
    /// Does three independent things. It toggles the free-play badge from the live-event check,
    /// flips the card into closing mode, and upgrades the preview art or hides the loading
    /// indicators.
    /// </summary>
    private void RefreshFocusState() {
        if (LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeStory, AssetLookup.GetFirstStoryIndex(CurrentPreviewIndex), -1)) {
            // SetActive is called only when the badge's current state differs from the wanted one.
            if (null != freePlayModeObj && !freePlayModeObj.gameObject.activeSelf) {
                freePlayModeObj.gameObject.SetActive(true);
            }
        } else if (null != freePlayModeObj && freePlayModeObj.gameObject.activeSelf) {
            freePlayModeObj.gameObject.SetActive(false);
        }
        // IsClosing is set once and never cleared here, so the timer text changes a single time,
        // when a focused, unsuppressed card has less than 415 seconds left.
        if (isFocused && !isTimerSuppressed && !IsClosing && CardInfo.PrimaryBucket.GetRemainingSeconds() < 415f) {
            IsClosing = true;
            tagTimerEnd.gameObject.SetActive(false);
            tagTimerDynamicText.SetText(LocalizationManager2.Instance.GetDecoratedText("a_web"), false);
        }
        // When the balance flag is set, preview handling is skipped and the mini loading animation
        // is hidden.
        if (GameBalance.GetInstance().IsFdmvaSet()) {
            HideMiniLoadingAnimation2();
        } else if (null != currentPreview) {
            if (AssetLookup.IsMiniPreview(currentPreview)) {
                AssetAnthologyPreview2 fullPreview = AssetLookup.FindAnthologyPreview2(currentPreview.index);
                // Requiring a different object means the swap happens once. After currentPreview
                // becomes the full preview, later calls find the same object and only hide the
                // indicator.
                if (null != fullPreview && fullPreview != currentPreview) {
                    currentPreview = fullPreview;
                    thumbnail.sprite = currentPreview.GetFramesIfTwoBlurred3()[0];
                    if (thumbnail.gameObject.GetComponent<ImageFrameAnimation>() != null) {
                        // DestroyImmediate removes the old component at once. The GetComponent
                        // calls after AddComponent then configure the new one, not one that would
                        // linger until the end of the frame.
                        DestroyImmediate(thumbnail.gameObject.GetComponent<ImageFrameAnimation>());
                    }
                    thumbnail.gameObject.AddComponent<ImageFrameAnimation>();
                    thumbnail.GetComponent<ImageFrameAnimation>().frameChangeInterval = currentPreview.frameChangeInterval;
                    thumbnail.GetComponent<ImageFrameAnimation>().framesSD = currentPreview.GetFramesIfTwoBlurred1().ToArray();
                    // A negative pauseFrame means no pause, so -1 and a fixed pause time are
                    // written instead of the preview's values.
                    if (currentPreview.pauseFrame >= 0) {
                        thumbnail.GetComponent<ImageFrameAnimation>().pauseFrame = currentPreview.pauseFrame;
                        thumbnail.GetComponent<ImageFrameAnimation>().pauseTime = currentPreview.pauseTime;
                    } else {
                        thumbnail.GetComponent<ImageFrameAnimation>().pauseFrame = -1;
                        thumbnail.GetComponent<ImageFrameAnimation>().pauseTime = 600f;
                    }
                    thumbnail.GetComponent<ImageFrameAnimation>().reverseDirection = currentPreview.reverseDirection;
                    logo.sprite = currentPreview.logo;
                    logo.SetNativeSize();
                    // The X offset is added to the current position, while Y is replaced outright.
                    // Repeated swaps would therefore accumulate X but not Y.
                    logo.rectTransform.anchoredPosition = new Vector2(logo.rectTransform.anchoredPosition.x + currentPreview.logoOffsetX, currentPreview.logoOffsetY);
                    // The scale is uniform on all three axes: the preview's factor multiplied by
                    // 614.
                    logo.rectTransform.localScale = new Vector3(currentPreview.logoScaleFactor, currentPreview.logoScaleFactor, currentPreview.logoScaleFactor) * 614f;
                    HideMiniLoadingAnimation2();
                } else {
                    HideLoadingIndicator();
                }
            } else {
                // A preview that is not a mini preview shows the loading indicator.
                ShowLoadingIndicator();
            }
        } else {
            HideLoadingAnimation();
        }
    }

    private void UpdateSaveSlotExpiredIcon() {
        try {
            // If the lookup or the check throws, the exception is only logged and the marker keeps
            // its previous state.
            saveSlotsButtonExpiredExclamation.SetActive(HasOtherUnlockedChapter(Account.Instance2.FindEntryById(currentAnthologyIndex)));
        } catch (System.Exception exception) {
            GameUtils.LogExceptionWithPrefix(exception);
        }
    }

    private void OnSaveSlotsPromptClosed() {
        CommonUserInterface.Instance.ResetConnectingAnimationState();
        // Resets the connecting animation, then raises a delayed event.
        EventDispatcher.Instance.TriggerOrQueueD("chsf", 39f);
    }

    /// <summary>
    /// With showImmediately the snapshot view opens at once. Otherwise, when the active save slot's
    /// ExtraSlots value is 0, it gathers snapshot ids from the stories' saves and either asks the
    /// backend for them or falls back to the faded view. ShowChapterSnapshots2 runs only when no
    /// anthology save exists or that slot's ExtraSlots value is nonzero.
    /// </summary>
    public void RequestChapterSnapshots(bool showImmediately) {
        if (showImmediately) {
            ShowChapterSnapshots2();
        } else {
            AnthologySave anthologySave = Account.Instance2.FindAnthologyEntry(currentAnthologyIndex);
            bool requestPending = false;
            if (anthologySave != null && anthologySave.ExtraSlots[anthologySave.ActiveSaveSlot] == 0) {
                StorySaveData storySave = null;
                AssetAnthologyHeader anthologyHeader = AssetLookup.FindAnthologyHeaderForIndex(currentAnthologyIndex);
                JSONArray snapshotIds = new JSONArray();
                for (int storyIndex = 0; storyIndex < anthologyHeader.maxStories; storyIndex++) {
                    // A story is included only if its index is within both the slot's default
                    // value and availableStories, which keeps availableStories[storyIndex] in
                    // range.
                    if (storyIndex <= anthologySave.GetDefaultSlotValue(-1) && storyIndex < anthologyHeader.availableStories.Count) {
                        storySave = Account.Instance2.FindStorySave2(anthologyHeader.availableStories[storyIndex], -1);
                        if (storySave != null) {
                            for (int snapshotIndex = 0; snapshotIndex < storySave.ChapterSnapshots.Count; snapshotIndex++) {
                                // Each id packs the story and snapshot as storyIndex × 114 plus
                                // the snapshot value. For example, story 2 with snapshot 5 gives
                                // 233.
                                snapshotIds.Add(storyIndex * 114 + storySave.ChapterSnapshots[snapshotIndex]);
                            }
                        }
                    }
                }
                // Only more than one id triggers the backend request. Zero or one id goes to the
                // faded view instead.
                if (snapshotIds.Count > 1) {
                    requestPending = true;
                    CommonUserInterface.GetOrFindInstance().ShowConnectingAnimationWithHint(LocalizationManager2.CreateLoggedInstance().GetDecoratedText("uid"), 139);
                    BackendOperationsManager.Instance2.RequestGetChapterSnapshots(currentAnthologyIndex, anthologySave.ActiveSaveSlot, snapshotIds, "sksn", "");
                } else {
                    anthologySave.ExtraSlots[anthologySave.ActiveSaveSlot] = 0;
                    ShowChapterSnapshotsFaded();
                    // Marking the request pending here keeps ShowChapterSnapshots2 from also
                    // running after the faded view opens.
                    requestPending = true;
                }
            }
            if (!requestPending) {
                ShowChapterSnapshots2();
            }
        }
    }

    private void OnRestartChapterUpsellClosed() {
        CommonUserInterface.Instance.HideConnectingAnimation();
        // Hides the connecting animation before dispatching the negative upsell result with a 0.1
        // argument.
        EventDispatcher.Instance.Dispatch(onRestartChapterUpsellGetPassNegative, 0.1f);
    }

    private void ShowEventPassPanel() {
        this.closeButton.interactable = true;
        // Re-enables closing and looks up the latest event-pass entry. The return value is not
        // used.
        EntryRegistry.FindLatestEntryByKey(PassCategory.eventPass, true);
    }

    public void OpenSaveSlots2() {
        try {
            // Closing is disabled while the save-slot panel opens, and other handlers in this
            // class set it back to true. If a later step throws, the exception is only logged and
            // the button stays disabled.
            this.closeButton.interactable = false;
            saveSlotsFade.SetActive(false);
            // Slots are initialized for the current anthology before the fade coroutine starts, so
            // the panel fades in already filled.
            saveSlotsItem.InitializeSlots(currentAnthologyIndex);
            StartCoroutine(FadeSaveSlotsIn(saveSlotsFade, saveSlotsItem.gameObject, 1752f, true));
            // The expired-pass hint appears only when story flag -107 is set and the anthology has
            // another unlocked chapter.
            if (Account.Instance2.IsStoryFlagSet(-107) && this.HasOtherUnlockedChapter(Account.Instance2.FindAnthologyEntry(currentAnthologyIndex))) {
                saveSlotsItem.ShowExpiredPassHint();
            }
        } catch (System.Exception exception) {
            GameUtils.LogExceptionWithPrefix(exception);
        }
    }
}
