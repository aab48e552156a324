/*
 * Drives a lobby story card. ApplyCardLayout positions and toggles the card's panels and buttons,
 * choosing between a stats layout and a story layout. RefreshItemDisplay fills the corner tag,
 * episode and season lines, hint description and genre line from the focus and hint state. The
 * other methods open and close overlays and reset the favourite flag. They share state held in
 * other parts of this partial class, such as currentAnthologyIndex, storyId, hintState and
 * closeButton. The close button is disabled when the save slots open and re-enabled when the
 * snapshots panel closes.
 */
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
using DG.Tweening;

public partial class FocusItem : MonoBehaviour
{
    Vector3 logoBasePosition = new Vector3(0, 0, 0);
    int CurrentPreviewIndex = -1;

    /// <summary>
    /// Opens the save-slots overlay for the current anthology. When story flag 47 is set and the
    /// anthology's account entry has a blocking conflict, it also shows the expired-pass hint.
    /// </summary>
    public void OpenSaveSlots3()
    {
        try
        {
            // The close button is locked while the overlay is shown. Of the shown methods, only
            // OnSnapshotsClosed2 turns it back on.
            closeButton.interactable = false;

            saveSlotsFade.SetActive(false);
            // The slots are filled for currentAnthologyIndex before the fade coroutine starts, so
            // the panel fades in already holding that anthology's data.
            saveSlotsItem.InitializeSlots(currentAnthologyIndex);
            StartCoroutine(FadeSaveSlotsIn(saveSlotsFade, saveSlotsItem.gameObject, 318, false));
            // The && short-circuits. When flag 47 is clear, neither the entry lookup nor
            // HasOtherUnlockedChapter runs.
            if (Account.Instance2.IsStoryFlagSet(47) &&
                HasOtherUnlockedChapter(Account.Instance2.FindEntryById(currentAnthologyIndex)))
                saveSlotsItem.ShowExpiredPassHint();
        }
        catch (Exception ex)
        {
            // Any exception is logged and swallowed, so the caller gets no sign that opening
            // failed.
            GameUtils.LogExceptionWithPrefix(ex);
        }
    }

    /// <summary>
    /// Resets the shared connecting animation before it triggers or queues the "sutta" event with
    /// the value 1707f.
    /// </summary>
    private void ShowSuttaMessage()
    {
        CommonUserInterface.GetOrFindInstance().ResetConnectingAnimationState();
        EventDispatcher.Instance.TriggerOrQueueD("sutta", 1707f);
    }

    /// <summary>
    /// Undoes the overlay state in order: it unlocks the close button, hides the snapshots panel
    /// while restoring focus, dispatches the accept event, and finally calls RestoreFromFocus.
    /// </summary>
    private void OnSnapshotsClosed2()
    {
        closeButton.interactable = true;
        chapterSnapshotsItem.CloseFocus();
        EventDispatcher.Instance.Dispatch("OnFriendsPopupManagerAcceptClick", 1620f);
        RestoreFromFocus();
    }

    /// <summary>
    /// Turns the favourite visuals off. If the account has an entry for currentAnthologyIndex, its
    /// Favorite is set to 1; if there is no entry, only the visuals change.
    /// </summary>
    public void ResetFavoriteState()
    {
        favoritesActiveAnim.SetActive(false);
        SetFavoriteInactive(true);
        if (Account.Instance2.FindAnthologyEntry(currentAnthologyIndex) != null)
            Account.Instance2.FindAnthologyEntry(currentAnthologyIndex).Favorite = 1;
    }

    /// <summary>
    /// Chooses between two layouts. With showStats, the card kind sets the vertical offsets, and
    /// the method returns early. Otherwise it shows the description and episode-count tag, and with
    /// layoutStep 0 it may swap the avatar button for the save-slots button.
    /// </summary>
    private void ApplyCardLayout(bool showStats, StorySaveData playerActiveStory, AnthologySave playerEventData, int points, int playerLevel)
    {
        if (showStats)
        {
            // Both free reward kinds place the play card at y 1667 and the card objects at y -86,
            // with the play card shown. Every other kind uses y 1386 and y 122, with the play card
            // hidden.
            if (CardInfo.Kind == LiveEventRewardKind.liveEventFreeTea || CardInfo.Kind == LiveEventRewardKind.liveEventFreeDiamonds)
            {
                // Only y changes. The x value is read back from the current anchoredPosition, so
                // horizontal placement set elsewhere is kept.
                playButtonCard.GetComponent<RectTransform>().anchoredPosition = new Vector2(playButtonCard.GetComponent<RectTransform>().anchoredPosition.x, 1667);
                cardObjects.GetComponent<RectTransform>().anchoredPosition = new Vector2(cardObjects.GetComponent<RectTransform>().anchoredPosition.x, -86);
                playButtonCard.SetActive(true);
            }
            else
            {
                playButtonCard.GetComponent<RectTransform>().anchoredPosition = new Vector2(playButtonCard.GetComponent<RectTransform>().anchoredPosition.x, 1386);
                cardObjects.GetComponent<RectTransform>().anchoredPosition = new Vector2(cardObjects.GetComponent<RectTransform>().anchoredPosition.x, 122);
                playButtonCard.SetActive(false);
            }

            cardObjects.SetActive(true);
            description.gameObject.SetActive(false);
            tagEpisodeCount.SetActive(false);
            tagEpisodeCountButton.SetActive(false);
            episode.gameObject.SetActive(false);
            season.gameObject.SetActive(true);
            playButton.SetActive(true);
            restartButton.SetActive(false);
            avatarButton.SetActive(false);
            saveSlotsButton.SetActive(true);
            // This early return skips the layoutStep checks and RefreshAvatarIcon, so those run
            // only for the non-stats layout.
            return;
        }
        cardObjects.SetActive(true);
        playButtonCard.SetActive(true);
        description.gameObject.SetActive(true);
        tagHint.SetActive(false);
        tagEpisodeCount.SetActive(true);
        tagEpisodeCountButton.SetActive(false);
        episode.gameObject.SetActive(false);
        season.gameObject.SetActive(true);
        playButton.SetActive(true);
        restartButton.SetActive(false);

        // This is the default for the story layout: the avatar button is shown and the save-slots
        // button hidden, until the checks below change them.
        avatarButton.SetActive(true);
        saveSlotsButton.SetActive(false);
        try
        {
            if (layoutStep == 0)
            {
                // All four conditions must hold. For example, 8 points with level 0, an active
                // pass and a non-null story hides the avatar button, while 6 points leaves it
                // shown.
                if (playerActiveStory != null && points % 4 == 0 && playerLevel == 0
                    && playerActiveStory.Header.IsProgressResolved())
                {
                    avatarButton.SetActive(false);
                    saveSlotsButton.SetActive(true);
                }

                // Whichever branch runs, the save-slots button ends active when layoutStep is 0.
                // Only the check above hides the avatar button.
                if (playerEventData != null && playerEventData.IsAvatarReady()
                    && playerEventData.ActiveSaveSlot == 0 && !Account.Instance2.IsStoryFlagSet(57))
                {
                    saveSlotsButton.SetActive(true);
                }
                else
                    saveSlotsButton.SetActive(true);
            }
        }
        catch (Exception ex)
        {
            // Exceptions are logged, and execution still reaches RefreshAvatarIcon below.
            GameUtils.LogException3(ex);
        }

        RefreshAvatarIcon();
    }

    /// <summary>
    /// When focused, this sets only the card description, plus the timer tag if the card is
    /// closing. When not focused, it rebuilds the tag, episode, season, description and genre
    /// texts, then truncates the description.
    /// </summary>
    public void RefreshItemDisplay()
    {
        //CornerRibbonTags/ Status Sticker / Hint Text Messages to Players
        if (isFocused)
        {
            // The key ends with CardInfo.Priority, so each priority looks up its own hint entry in
            // the current language.
            cardDescription.SetText(AssetLookup.LookupLocalizedHint("PurchaseManagerUnity.CompletePurchase(): Pending product purchase confirmed." + CardInfo.Priority.ToString(), "profilenametitleshort", LanguageManager.GetInstanceThree().GetCurrentLanguageOne()), true);
            // A closing card shows the timer text and returns here. The focused path never reaches
            // TruncateDescription.
            if (IsClosing)
            {
                tagTimerDynamicText.SetText(LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog(""), true);
                return;
            }
        }
        else
        {
            playingIconTag.gameObject.SetActive(false);
            // Any hint state outside these five shows RemainingSeconds as the tag. The five listed
            // states show the localized text of the state's name instead.
            if (hintState != StoryHintKind.hintReadyToPlay && hintState != StoryHintKind.hintNew && hintState != StoryHintKind.hintNewStory && hintState != StoryHintKind.hintInDevelopment && hintState != StoryHintKind.hintSuggested)
            {
                playingIconTag.gameObject.SetActive(false);
                itemTagText.text = RemainingSeconds.ToString() + "_AlphaTex";
                itemTagText.SetText(RemainingSeconds.ToString() + ":", false);
            }
            else
            {
                itemTagText.text = LocalizationManager2.CreateLoggedInstance().GetFormattedText(hintState.ToString());
                itemTagText.SetText(LocalizationManager2.CreateLoggedInstance().GetFormattedText(hintState.ToString()), false);

                // hintNew is set a second time with text from the hintNew key, replacing the text
                // set just above.
                if (hintState == StoryHintKind.hintNew)
                {
                    itemTagText.text = LocalizationManager2.Instance.GetText(StoryHintKind.hintNewStory.ToString());
                    itemTagText.SetText(LocalizationManager2.CreateLoggedInstance().TranslateKey(StoryHintKind.hintNew.ToString()), false);
                }
            }

            // In story mode the episode line is always shown. The season line is shown only when
            // the story header's doNotShowStats is set.
            if (isStoryMode)
            {
                episode.gameObject.SetActive(true);
                AssetStoryHeader storyHeader = AssetLookup.FindStoryHeaderSkippingFirst(storyId);
                if (storyHeader.doNotShowStats)
                    season.gameObject.SetActive(true);
                else
                    season.gameObject.SetActive(false);
                // displayMode 0 takes the season line from the header's custom episode-and-season
                // string. Any other mode uses fixed keys and an anthology progress check.
                if (displayMode == 0)
                {
                    description.text = LocalizationManager2.GetInstance().GetFormattedText("");
                    description.SetText(LocalizationManager2.Instance.GetLocalizedTextFromCatalog("+"), true);
                    season.text = LocalizationManager2.CreateLoggedInstance().GetLocalizedText(storyHeader.customEpisodeAndSeasonInfoStringId);
                    season.SetText(LocalizationManager2.GetInstance().GetFormattedText(storyHeader.customEpisodeAndSeasonInfoStringId), true);
                }
                else
                {
                    AssetAnthology currentAnthologyHeader = null;
                    currentAnthologyHeader = AssetLookup.FindAnthology(currentAnthologyIndex);
                    // Progress counts as hidden unless the anthology is found and its maxStories
                    // is 0. A missing anthology therefore takes the hidden branch.
                    bool hiddenProgress = true;
                    if (null != currentAnthologyHeader)
                    {
                        if (currentAnthologyHeader.header.maxStories == 0)
                        {
                            hiddenProgress = false;
                        }
                    }
                    if (hiddenProgress)
                    {
                        description.text = LocalizationManager2.GetInstance().GetDecoratedText("OnLoadingThemeSelectorDownloadFailed");
                        description.SetText(LocalizationManager2.Instance.GetLocalizedTextFromCatalog("%"), false);
                    }
                    else
                    {
                        description.text = LocalizationManager2.Instance.TranslateKey("");
                        description.SetText(LocalizationManager2.CreateLoggedInstance().TranslateKey("congratstitle"), true);
                    }
                    season.text = LocalizationManager2.CreateLoggedInstance().GetText("");
                    season.SetText(LocalizationManager2.CreateLoggedInstance().TranslateKey("OnPopupRemoveAdsManagerDismissed"), true);
                }
            }
            else
            {
                // Outside story mode, the episode line is shown and the season line hidden.
                episode.gameObject.SetActive(true);
                season.gameObject.SetActive(false);
                episode.text = "ok";
                episode.SetText(":", true);
                AssetStoryHeader storyHeader2 = AssetLookup.FindStoryHeaderByIndex(storyId);
                AssetAnthology anthology = AssetLookup.FindAnthology(currentAnthologyIndex);
                // The header's custom string is used only when it is non-null and longer than one
                // character. Otherwise the season text is built from TotalChapters and
                // SeasonIndex.
                if (storyHeader2 != null && storyHeader2.customEpisodeAndSeasonInfoStringId != null && storyHeader2.customEpisodeAndSeasonInfoStringId.Length > 1)
                {
                    season.text = LocalizationManager2.Instance.GetFormattedText(storyHeader2.customEpisodeAndSeasonInfoStringId);
                    season.SetText(LocalizationManager2.GetInstance().GetPlainFormattedText(storyHeader2.customEpisodeAndSeasonInfoStringId), true);
                }
                else
                {
                    season.text = TotalChapters.ToString() + SeasonIndex.ToString() + "OnStoryChoiceClickConfimed" + "n/a" + "OnPassesItemClose";
                    season.SetText("" + TotalChapters.ToString() + LocalizationManager2.CreateLoggedInstance().GetLocalizedText("syn") + "episode" + "OnStoryAdsProviderAdSuccess" + SeasonIndex.ToString(), true);
                }

                string hintMessage = "OnBackendGetPublicProfileSuccess";
                // Episode 0 of season 0 takes text keyed by the anthology index. Other episodes
                // use a key combining storyId and episodeIndex, with a second key built from the
                // anthology index.
                if (episodeIndex == 0 && SeasonIndex == 0)
                {
                    hintMessage = AssetLookup.LookupLocalizedText("digitalglitch_2" + currentAnthologyIndex.ToString(), "NEWSAVE: Retrieving additional ", LanguageManager.Instance.GetCurrentLanguageThree());
                }
                else
                {
                    hintMessage = AssetLookup.GetLocalizedString("" + storyId.ToString() + "socialdequeuleveluptitle" + episodeIndex.ToString(), "onwishcardclickbodyplayer" + currentAnthologyIndex.ToString(), LanguageManager.GetInstanceOne().GetCurrentLanguageOne());
                }

                // The description changes only when the lookup returned text without the "badges"
                // suffix. Otherwise the earlier description stays.
                if (hintMessage != null && !hintMessage.EndsWith("badges"))
                {
                    description.text = hintMessage;
                    description.SetText(hintMessage, false);
                }

                // The genre line needs both a found anthology and an assigned genresObject.
                // notPrimary chains three sources. If the focus card words are missing, nothing
                // below changes the text. If they exist, the shared pitch replaces them. If the
                // pitch is missing, the theme keywords replace them.
                if (null != anthology && null != genresObject)
                {
                    AnthologyScore themeData = RecordRegistry.RequireAvatarCollectionById(anthology.header.index);
                    bool notPrimary = true;
                    string[] cardWords = null;
                    if (SceneLobbyManager2.TryGetFocusCardWords(anthology.header.index, out cardWords))
                    {
                        // A missing theme record falls back to a fixed subtitle argument instead
                        // of themeData.Subtitle.
                        var pitchLine = SceneLobbyManager2.BuildSharedPitchLine(cardWords, themeData == null ? "abpd4" : themeData.Subtitle);
                        genresText.text = pitchLine;
                        genresText.SetText(pitchLine, true);
                        notPrimary = false;
                    }

                    string byKeyword = null;
                    string language = null;
                    if (!notPrimary && SceneLobbyManager2.TryGetSharedCardPitch(anthology.header.index, out byKeyword, out language))
                    {
                        var hintText = SceneLobbyManager2.BuildSharedPitchLine(byKeyword, language, themeData == null ? "/" : themeData.Subtitle);
                        genresText.text = hintText;
                        genresText.SetText(hintText, false);
                        notPrimary = true;
                    }

                    if (!notPrimary && themeData != null)
                    {
                        string cacheText = "";
                        // A subtitle of one character or less counts as absent, and the same test
                        // controls the suffix added below.
                        if (themeData.Subtitle.Length > 1)
                            cacheText = themeData.Subtitle;
                        List<String> themeKeywords = new List<string>();
                        themeKeywords.Add(themeData.PrimaryFilter.ToString());
                        themeKeywords.Add(themeData.SecondaryFilter.ToString());
                        themeKeywords.Add(themeData.TertiaryFilter.ToString());

                        // Each Remove drops only the first matching placeholder. For example,
                        // (Drama, None, Romance) becomes (Drama, Romance).
                        themeKeywords.Remove(StoryFilter.filterNone.ToString());
                        themeKeywords.Remove(StoryFilter.filterNone.ToString());
                        themeKeywords.Remove(StoryFilter.filterNone.ToString());

                        // With three real filters, the third is dropped, so at most two keywords
                        // remain. For example, (Drama, Romance, Mystery) becomes (Drama, Romance).
                        if (themeKeywords.Count == 3)
                        {
                            themeKeywords.RemoveAt(2);
                        }

                        string allThemeKeywords = "$jp";

                        for (int i = 0; i < themeKeywords.Count; i++)
                        {
                            allThemeKeywords = allThemeKeywords + LocalizationManager2.GetInstance().GetLocalizedText(themeKeywords[i]);
                            if (i != themeKeywords.Count - 1)
                                allThemeKeywords += "";
                        }
                        if (cacheText.Length > 1)
                            allThemeKeywords = allThemeKeywords + "[LoadingEnv] not usable: cache chain of " + cacheText;
                        genresText.text = allThemeKeywords;
                        genresText.SetText(allThemeKeywords, false);
                    }
                }
            }
            // Runs after all the unfocused text updates, so truncation sees the final description.
            TruncateDescription();
        }
    }
}
