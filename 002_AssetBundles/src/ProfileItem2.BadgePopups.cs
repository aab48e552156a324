/*
 * Drives part of the profile screen: popups for cutscenes, badges, friend matches and anthologies,
 * the wished-card list, top-match lists, and applying downloaded public-profile themes. Most
 * handlers read shared fields (viewedProfile, cachedProfileData, pendingGiftItem, previewCutscene)
 * that earlier handlers set, and clear them once used. A popup button callback therefore depends
 * on the handler that opened it having stored its target first; for example, OnCutsceneClick sets
 * previewCutscene before ShowCardThemeVideoPrompt reads it. Almost every state change ends in
 * MarkAsModified, which flags the account profile so the backend processes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public partial class ProfileItem2 : MonoBehaviour
{
    private void ResetProfileState()
    {
        // Hides the connecting spinner before the one-button popup opens, then clears the cached
        // profile, pending gift and friends data so no later handler acts on them.
        CommonUserInterface.GetOrFindInstance().HideConnectingAnimation();
        CommonUserInterface.Instance.ShowOneButtonPopupRecorded(LocalizationManager2.GetInstance().GetLocalizedText("1"), LocalizationManager2.CreateLoggedInstance().GetPlainFormattedText("evar"), LocalizationManager2.Instance.GetLocalizedText("time"), UiScreenId.popupEmailError, 575f, 8);
        cachedProfileData = null;
        pendingGiftItem = null;
        friendsData = null;
        isCollectingGift = true;
        // Stops the running friends coroutine and nulls the handle, so a later null check reads as
        // "nothing running".
        if (friendsCoroutine != null) StopCoroutine(friendsCoroutine);
        friendsCoroutine = null;
        showingCardGiftAnimation = false;

        LobbyUserInterface.FindInstanceOrFail().CardOptions().ResetCustomMessageToFriend();

        // Puts the card-options note and message fields back to fixed values, then flags the
        // profile as modified.
        cardOptionsNote = "energyhinttitle";
        cardOptionsMessage = "/";

        MarkAsModified();
    }

    /// <summary>
    /// Opens a cutscene directly when there is no viewed profile, when it is the player's own
    /// profile, or when either global flag is set; otherwise it shows a two-button options popup. A
    /// null cutscene is ignored.
    /// </summary>
    public void OnCutsceneClick(TextRecord cutscene)
    {
        try
        {
            if (cutscene == null)
            {
                return;
            }
            if (viewedProfile == null || viewedProfile.IsOwnProfile || GameBalance.Instance.IsFdlseSet() || PlatformChecks.IsDisabledFlag())
            {
                ViewCutscene(cutscene);
                return;
            }
            // Stored so that the popup callbacks (view, theme prompt) act on this cutscene after
            // the user picks a button.
            previewCutscene = cutscene;
            string teamName = cutscene.Category == null ? "" : cutscene.Category.Trim();
            string text = LocalizationManager2.Instance.GetLocalizedText("cutsceneoptionsbody");
            // With no category, the placeholder and its leading space are removed; otherwise it
            // becomes the italic trimmed category, e.g. " Lions " becomes "<i>Lions</i>".
            if (teamName.Length == 0)
                text = text.Replace(" XXX", "").Replace("XXX", "");
            else
                text = text.Replace("XXX", "<i>" + teamName + "</i>");
            CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(LocalizationManager2.Instance.GetLocalizedText("cutsceneoptionstitle"), text, LocalizationManager2.Instance.GetLocalizedText("cutsceneoptionsview"), LocalizationManager2.Instance.GetLocalizedText("cardoptionsloadingtheme"), ViewPreviewCutscene, ShowCardThemeVideoPrompt, OnGenericDoNothing, UiScreenId.popupEnergyHint, 0f, 28);
        }
        catch (System.Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }

    /// <summary>
    /// Runs as the second button of the cutscene options popup and reads previewCutscene, which
    /// OnCutsceneClick set.
    /// </summary>
    private void ShowCardThemeVideoPrompt()
    {
        try
        {
            // An unusable theme only gets an information popup; a usable one gets a confirmation
            // whose yes button calls FriendsPopupIdLinkButtonClick.
            if (false == LoadingThemeController.IsThemeUsable(previewCutscene))
            {
                CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("cardoptionsloadingthemevideo"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0.15f, 28);
                return;
            }
            CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("areyousure"), LoadingThemeSubscription.GetLoadingThemeBody(), LoadingThemeSubscription.GetSubscribeButtonLabel(), LocalizationManager2.Instance.GetLocalizedText("no"), FriendsPopupIdLinkButtonClick, OnGenericDoNothing, UiScreenId.popupQuitConfirm, 0.15f, 28);
        }
        catch (System.Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }

    /// <summary>
    /// Takes the typed text from EventDispatcher and strips it with FilterGameGlyphs; null or empty
    /// input leaves the cutscene unchanged.
    /// </summary>
    private void RenameSelectedCutscene()
    {
        string text = GameUtils.FilterGameGlyphs(EventDispatcher.Instance.GetStringData());
        if (null != text && text.Length > 0)
        {
            var cs = cutsceneItemObject.GetComponent<ContentCusceneSmallItem>();
            // The profile data is renamed first, keyed by the current header, and the list item is
            // updated afterwards.
            viewedProfile.RenameCutscene2(cs.Cutscene.Header, text);
            cs.RenameCutscene();
        }
    }

    private void ShowTradeCardConfirm()
    {
        // Yes calls ApplyCutsceneChange and no calls NoOpHandler.
        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("areyousure"), LocalizationManager2.Instance.GetLocalizedText("socialwouldyouliketotradecard"), LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), ApplyCutsceneChange, NoOpHandler, UiScreenId.popupQuitConfirm, 0.15f, 28);
    }

    /// <summary>
    /// Maps the selected card to its rarity, the rarity to a product name, and the name to a
    /// product entry.
    /// </summary>
    private void OpenCardUpgradeWeb()
    {
        int id = selectedCardId;
        string sku = GameBalance.Instance.GetCuskuById(JsonRecordTable.Instance.ReadRarityInt(id));
        ProductInfo product = EntryRanking.Instance.FindEntryByNameAlpha(sku);
        if (null != product)
        {
            // The link gets the device id as a uid query parameter and is kept in a static field
            // shared with ProductThumbnailManager.
            string webLink = product.ChooseLocalizedText01() + "?uid=" + Account.Instance2.DeviceId;
            ProductThumbnailManager.lastAccessedProductWebLink = webLink;
        }
        // The fade-out and purchase run even when no product was found; in that case the stored
        // link keeps its previous value.
        CommonUserInterface.Instance.GetFader().FadeOut(null);
        PurchaseCardUpgradeWeb();
    }

    private void ViewSelectedCutscene()
    {
        ViewCutscene(previewCutscene);
    }

    void StartRefreshRoutine()
    {
        StartCoroutine(RefreshFriendRoutine());
    }

    public void OnNeedToUpdateCollectedGiftsSection()
    {
        // Sets the pending-commit flag before refreshing the gifts section from the viewed
        // profile.
        Account.Instance2.IsPendingCommit = true;
        contentFriendsPage.UpdateReceivedGifts(viewedProfile);
    }

    private void ResetThemeRequest()
    {
        // Clears the active-request flag and resets the request id, so no earlier theme request
        // counts as current.
        activeThemeRequestId = -96;
        isThemeRequestActive = false;
    }

    private void NoOpHandler()
    {
    }

    private void ShowBackendErrorPopup()
    {
        // Hides the spinner, shows the backend error popup, then flags the profile as modified.
        CommonUserInterface.Instance.HideConnectingAnimation();
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupBackendError, 0f, 28);
        MarkAsModified();
    }

    private void RefreshFromCurrentUser()
    {
        // Does nothing when the account has no profile loaded.
        if (Account.Instance2.Profile == null) return;
        ReapplyStoredPublicProfileTheme(Account.Instance2.Profile);
    }

    /// <summary>
    /// Completion handler for another player's public-profile theme download. It applies the theme
    /// only when the download is still wanted and still matches the profile on screen.
    /// </summary>
    private void OnProfileThemeDownloaded()
    {
        // While otherThemeCoroutine is set, a newer request owns the download pipeline: only the
        // busy flags are cleared, and the request id and profile stay for that request.
        if (otherThemeCoroutine != null)
        {
            isThemeDownloading = false;
            isMessageSending = false;

            GameUtils.LogDebugIfEnabledFlag("ProfileItem2.OnOtherPlayerPublicProfileThemeDownloadSuccess(): a cancelled download completed while a newer request waits for the pipeline, left to it");
            return;
        }
        isThemeDownloading = false;
        isMessageSending = false;
        // Snapshots the requested id and profile before clearing them, so the checks below test
        // the request as it was made.
        int requestedIndex = downloadingThemeId;
        LobbyStoryData requestedConfig = pendingThemeProfile;
        downloadingThemeId = -1;
        pendingThemeProfile = null;
        ResetThemeRequest();
        // A negative id means the request was cancelled, and the wished cards are redrawn with the
        // theme index currently applied.
        if (requestedIndex < 0)
        {
            GameUtils.LogDebugIfEnabledFlag("ProfileItem2.OnOtherPlayerPublicProfileThemeDownloadSuccess(): a download completed after its request was cancelled, nothing applied");
            RefreshWishedCard(GetAppliedPublicProfileThemeIndex());
            return;
        }
        // Skips the theme when the screen no longer shows a random or friend profile, or when it
        // shows a different profile than the one captured at request time.
        if (!IsRandomOrFriendProfile() || viewedProfile != requestedConfig)
        {
            GameUtils.LogDebugIfEnabledFlag("ProfileItem2.OnOtherPlayerPublicProfileThemeDownloadSuccess(): theme " + requestedIndex.ToString() + " arrived after the window moved on, not applied");
            RefreshWishedCard(GetAppliedPublicProfileThemeIndex());
            return;
        }
        AssetPublicProfileTheme theLoadedTheme = AssetLookup.FindPublicProfileTheme(requestedIndex);
        // No theme found after the download leaves the current art in place without a redraw.
        if (null == theLoadedTheme)
        {
            GameUtils.LogDebugIfEnabled("ProfileItem2.OnOtherPlayerPublicProfileThemeDownloadSuccess(): theme " + requestedIndex.ToString() + " is not resident after the download, the profile keeps the default art");
            return;
        }
        if (!CanShowOtherPlayersPublicProfileTheme(theLoadedTheme))
        {
            RefreshWishedCard(GetAppliedPublicProfileThemeIndex());
            return;
        }
        ApplyPublicProfileTheme(theLoadedTheme);
    }

    private void OpenProfileMessageInput2()
    {
        // Opens the message input only when the cached profile has a non-empty Hobbies value.
        if (cachedProfileData != null && cachedProfileData.Hobbies.Length > 0)
        {
            CommonUserInterface.Instance.ShowPopupProfileMessageInput(0);
        }
    }

    private void PopulateWishedCards(LobbyStoryData profile)
    {
        // A profile with no chapter ids hides the title, the empty notice and the list together,
        // with no rebuild.
        if (profile.GetChapterIds().Count == 0)
        {
            titleWishedCards.SetActive(false);
            noWishedCards.SetActive(false);
            wishedCards.SetActive(false);
            return;
        }

        Transform tradedCardsViews = wishedCards.transform;

        // Clear existing entries in view.
        while (tradedCardsViews.childCount > 0)
        {
            // DestroyImmediate is needed here because Destroy is deferred to the end of the frame,
            // so childCount would never drop and this loop would not end.
            Object.DestroyImmediate(tradedCardsViews.GetChild(0).gameObject);
        }

        Vector2 viewportUpDownMargins = CalculateViewportUpDownMargins(mainScrollView);

        // Itera sobre cartas y añadira cada carta como un elemento de la vista.
        List<int> tradableIds = Account.Instance2.GetTradableIds(profile);
        // Each candidate id becomes one card item; tradableIds only decides which items get the
        // trade-match frame.
        List<int> candidateIds = profile.GetCandidateIds();

        if (candidateIds.Count != 0)
        {
            titleWishedCards.SetActive(true);
            noWishedCards.SetActive(false);
            wishedCards.SetActive(true);

            foreach (int cardId in candidateIds)
            {
                ContentCardItem theContentCardItem = Instantiate(cardItem, tradedCardsViews).GetComponent<ContentCardItem>();
                // Each foreach iteration has its own cardId, so every listener below opens its own
                // card.
                theContentCardItem.SetContent(cardId, profile.IsOwnProfile, viewportUpDownMargins, false, false);

                // Adds a listener to the main button.
                theContentCardItem.onCardPressButton.onClick.AddListener(() =>
                {
                    OnWishedCardClickFromMyProfile(cardId);
                });

                // Highlight cards that are a match.
                if (profile.IsOwnProfile && Account.Instance2.Profile.Hobbies.Equals(profile.Hobbies) == false && tradableIds.Contains(cardId))
                {
                    // The frame is shown for the player's own profile when the account Hobbies
                    // differ from this profile's and the card is in the tradable list.
                    theContentCardItem.tradingFrameAnimation.gameObject.SetActive(true);
                    theContentCardItem.tradingFrameAnimation.framesSD = AssetsManager.Instance2.profileDataAsset3.tradeMatchSprites.ToArray();
                }
            }
        }
        else
        {
            // With no candidates, the player's own profile hides the whole section, while another
            // player's profile shows the title and the empty notice.
            if (profile.IsOwnProfile)
            {
                titleWishedCards.SetActive(false);
                wishedCards.SetActive(false);
                noWishedCards.SetActive(false);
            }
            else
            {
                titleWishedCards.SetActive(true);
                wishedCards.SetActive(false);
                noWishedCards.SetActive(true);
            }
        }
        // The list is rebuilt before the main content, so the outer layout measures the list's new
        // height in this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(tradedCardsViews.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentMainTransform.GetComponent<RectTransform>());
    }

    // Marcar el perfil del usuario como modificado para procesar cambios en el backend
    public void MarkAsModified()
    {
        // With no account profile loaded this is a no-op; otherwise it sets both the modified and
        // favorite-override flags.
        if (Account.Instance2.Profile != null)
        {
            Account.Instance2.Profile.IsModified = true;
            Account.Instance2.Profile.HasFavoriteOverride = true;
            GameUtils.LogDebugIfOn("ProfileItem.MarkAsModified() - marking user profile as modified.");
        }
    }

    IEnumerator CreateCardActionRoutine(int cardId, int mode)
    {
        // Returns a hand-built enumerator carrying the owner, card id and mode; it only runs when
        // passed to StartCoroutine.
        return CardActionRoutine(cardId, mode);
    }

    private void ShowAnthologyPopup(string anthologyKey)
    {
        try
        {
            // The key goes through FilterDigits and is parsed as an int, which is then used to
            // rebuild an "anthology" key for the title lookup; any exception is logged and no
            // popup opens.
            int orderLimitsValue = int.Parse(GameUtils.FilterDigits(anthologyKey));
            string matchupSummaryDisplayText = LocalizationManager2.Instance.GetLocalizedText("randomprofclickanth").Replace("XXX", "<i>" + AssetLookup.LookupLocalizedText("anthology" + orderLimitsValue.ToString(), "anthologiestitle", LanguageManager.Instance.GetSelectedLanguage()) + "</i>");
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), matchupSummaryDisplayText, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
        }
        catch (System.Exception exception) { GameUtils.LogException3(exception); }
    }

    int GetClampedCardCount(int cardId)
    {
        // A negative cooldown is clamped to zero, e.g. -3 becomes 0, while 5 is returned
        // unchanged.
        int remaining = Account.Instance2.GetCooldownRemaining(GetClampedSlotIndex(cardId));
        if (remaining < 0)
        {
            return 0;
        }
        return remaining;
    }

    private void FinishPendingTrade()
    {
        // updateRequired is read before cachedProfileData is cleared, and the coroutine receives
        // the references before both fields are nulled.
        CommonUserInterface.GetOrFindInstance().HideConnectingAnimation();
        bool updateRequired = viewedProfile.Favorites.ContainsActiveEntry(cachedProfileData);
        StartCoroutine(contentFriendsPage.RefreshContentFriendsOnAcceptFriend(pendingGiftItem, cachedProfileData, updateRequired));
        cachedProfileData = null;
        pendingGiftItem = null;

        // The viewed profile's modified flag is reset after the pending trade is handed to the
        // friends page.
        viewedProfile.IsModified = false;
    }

    private void RefreshFriendsCards()
    {
        contentFriendsPage.PopulateCardsOnFriends(viewedProfile, this);
        RefreshCards(viewedProfile);
    }

    private void AddTopMatchItem(GameObject item, LobbyStoryData profile, bool ongoing = false)
    {
        // Hides the item, updates the hidden state, then reorders and rebuilds whichever list
        // (ongoing or finished) the item belongs to.
        item.SetActive(false);

        UpdateTopMatchHiddenState(profile, ongoing);
        if (ongoing)
        {
            ResetTopMatchIndexOrder(topMatchOngoingItemsParent.transform);
            LayoutRebuilder.ForceRebuildLayoutImmediate(topMatchOngoingItemsParent.GetComponent<RectTransform>());
        }
        else
        {
            ResetTopMatchIndexOrder(topMatchItemsParent.transform);
            LayoutRebuilder.ForceRebuildLayoutImmediate(topMatchItemsParent.GetComponent<RectTransform>());
        }
        // The outer content is rebuilt last, so it picks up the changed list height.
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentMainTransform.GetComponent<RectTransform>());
    }

    /// <summary>
    /// Builds the badge title and description from pendingActionKey, e.g. "socialbadge105locked"
    /// gives the locked flag and number 105.
    /// </summary>
    public void OnBadgeClick2()
    {
        try
        {
            string Structure = pendingActionKey;
            bool isSelfProfile = false;
            // A "locked" marker sets isSelfProfile and is stripped, so the remaining key can be
            // parsed and turned into text keys.
            if (Structure.Contains("locked"))
            {
                isSelfProfile = true;
                Structure = Structure.Replace("locked", "");
            }

            if (Structure.Length > 14)
            {
                Structure = Structure.Substring(0, ColumnCountMax);
            }

            int jobValue = 0;
            try
            {
                // When parsing fails, the error is logged and jobValue stays 0, so the badge-0
                // handling below applies.
                jobValue = int.Parse(Structure.Replace("socialbadge", ""));
            }
            catch (System.Exception exception) { GameUtils.LogException3(exception); }

            string keyDescription = "";
            // Badges 100 to 199 read their text from the badges asset table; all others use the
            // general localization.
            if (isSelfProfile && !viewedProfile.IsOwnProfile)
            {
                // set locked description for other players badges
                if (jobValue >= 100 && jobValue <= 199)
                    keyDescription = "<align=\"center\"><i><alpha=#88>" + LocalizationManager2.Instance.GetLocalizedText("socialbadgelocked") + "</i><align=\"left\"><alpha=#FF>\n\n" + AssetLookup.LookupLocalizedText(Structure.Replace("socialbadge", "socialbadgedesc"), "badges", LanguageManager.Instance.GetSelectedLanguage());
                else
                    keyDescription = "<align=\"center\"><i><alpha=#88>" + LocalizationManager2.Instance.GetLocalizedText("socialbadgelocked") + "</i><align=\"left\"><alpha=#FF>\n\n" + LocalizationManager2.Instance.GetLocalizedText(Structure.Replace("socialbadge", "socialbadgedesc"));
            }
            else if (jobValue >= 100 && jobValue <= 199)
            {
                // set localized badge text
                keyDescription = AssetLookup.LookupLocalizedText(Structure.Replace("socialbadge", "socialbadgedesc"), "badges", LanguageManager.Instance.GetSelectedLanguage());
            }
            else
            {
                keyDescription = LocalizationManager2.Instance.GetLocalizedText(Structure.Replace("socialbadge", "socialbadgedesc"));
            }

            string keyTitle = "";
            if (jobValue >= 100 && jobValue <= 199)
            {
                // set localized badge text
                keyTitle = AssetLookup.LookupLocalizedText(Structure.Replace("socialbadge", "socialbadgetitle"), "badges", LanguageManager.Instance.GetSelectedLanguage());
            }
            else
            {
                keyTitle = LocalizationManager2.Instance.GetLocalizedText(Structure.Replace("socialbadge", "socialbadgetitle"));
            }

            switch (jobValue)
            {
                case 0:
                case 9:
                case 10:
                    // Badges 0, 9 and 10 put their threshold value into the description
                    // placeholder.
                    keyDescription = keyDescription.Replace("XXX", GameBalance.Instance.GetSbdgValue(jobValue).ToString() ?? "");
                    break;
            }

            // Badge 1 puts the account year into its title instead of a percentage.
            if (jobValue != 1)
            {
                if (isSelfProfile && !viewedProfile.IsOwnProfile)
                {
                    float progressValue = 0f;
                    int progressPercent = -1;
                    if (jobValue == 0)
                    {
                        progressValue = Account.Instance2.CardLimit;
                        // Percent is the ceiling of progress over threshold; e.g. 45 of 50 gives
                        // 90.
                        progressPercent = (int)Mathf.Ceil(progressValue / GameBalance.Instance.GetSbdgValue(jobValue) * 100f);
                    }
                    else if (jobValue == 9)
                    {
                        progressValue = viewedProfile.DrawCount;
                        progressPercent = (int)Mathf.Ceil(progressValue / GameBalance.Instance.GetSbdgValue(jobValue) * 100f);
                    }
                    else if (jobValue == 10)
                    {
                        progressValue = Account.Instance2.CardLimit;
                        progressPercent = (int)Mathf.Ceil(progressValue / GameBalance.Instance.GetSbdgValue(jobValue) * 100f);
                    }
                    else if (
                        jobValue == 3 || jobValue == 4 || jobValue == 5
                        || jobValue == 6 || jobValue == 7 || jobValue == 8
                        || jobValue >= 100 && jobValue < 200
                    )
                    {
                        progressPercent = BadgeUnlockTracker.Instance.GetBadgeValue(jobValue);
                    }

                    switch (jobValue)
                    {
                        case 0:
                        case 9:
                        case 10:
                            // Reaching the threshold forces 100, while rounding up below it is
                            // capped at 99; e.g. 199 of 200 rounds up to 100 and is shown as 99.
                            if (progressValue >= GameBalance.Instance.GetSbdgValue(jobValue))
                                progressPercent = 100;
                            else if (progressPercent >= 100)
                                progressPercent = 99;
                            break;
                    }

                    // Badges that never set a percent keep -1 and get no suffix; any other value
                    // is clamped to 0 to 100.
                    if (progressPercent >= 0)
                    {
                        progressPercent = Mathf.Clamp(progressPercent, 0, 100);
                        keyTitle += " (" + progressPercent.ToString() + "%)";
                    }
                }
            }
            else
            {
                keyTitle = keyTitle.Replace("XXX", viewedProfile.AccountYear.ToString() ?? "");
            }

            CommonUserInterface.Instance.ShowGenericPopup(keyTitle, keyDescription, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
        }
        catch (System.Exception exception) { GameUtils.LogException3(exception); }
    }

    private void ShowFriendMatchPopup()
    {
        // With no cached profile or empty Hobbies no popup opens, but the cached fields are still
        // cleared at the end.
        if (cachedProfileData != null && cachedProfileData.Hobbies.Length > 0)
        {
            string title = LocalizationManager2.Instance.GetLocalizedText("socialfriendmatchtitle").Replace("XXX", cachedProfileData.MatchPercent.ToString() + "%");
            string message;
            // A zero match percent or no shared anthologies uses the first info text; otherwise
            // the second text is followed by a blank line and the list.
            if (cachedProfileData.MatchPercent == 0 || cachedProfileData.ExtraIds.Count == 0)
            {
                message = LocalizationManager2.Instance.GetLocalizedText("socialfriendmatchinfo1");
            }
            else
            {
                message = LocalizationManager2.Instance.GetLocalizedText("socialfriendmatchinfo0") + "\n\n";
            }

            int countValues = 0;
            // Joins anthology titles with commas and ends with a period, e.g. two ids give "A,
            // B.".
            for (int index = 0; index < cachedProfileData.ExtraIds.Count; index++)
            {
                if (countValues > 0) message = message + ", ";
                string anthologyTitle = AssetLookup.LookupLocalizedText("anthology" + cachedProfileData.ExtraIds[index].ToString(), "anthologiestitle", LanguageManager.Instance.GetSelectedLanguage());
                message = message + anthologyTitle;
                countValues++;
            }
            if (countValues > 0) message = message + ".";

            // The last popup argument steps down by 3 for each further 8 anthologies above 16;
            // e.g. 20 titles give 25 and 50 titles give 13.
            if (countValues > 48)
            {
                CommonUserInterface.Instance.ShowGenericPopup(title, message, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupQuitConfirm, 0f, 13);
            }
            else if (countValues > 40)
            {
                CommonUserInterface.Instance.ShowGenericPopup(title, message, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupQuitConfirm, 0f, 16);
            }
            else if (countValues > 32)
            {
                CommonUserInterface.Instance.ShowGenericPopup(title, message, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupQuitConfirm, 0f, 19);
            }
            else if (countValues > 24)
            {
                CommonUserInterface.Instance.ShowGenericPopup(title, message, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupQuitConfirm, 0f, 22);
            }
            else if (countValues > 16)
            {
                CommonUserInterface.Instance.ShowGenericPopup(title, message, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupQuitConfirm, 0f, 25);
            }
            else
            {
                CommonUserInterface.Instance.ShowGenericPopup(title, message, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupQuitConfirm, 0f, 28);
            }
        }

        // Always cleared, so a later handler cannot reuse this friend's data.
        cachedProfileData = null;
        pendingGiftItem = null;
    }

    private void SetEditButtonsVisible()
    {
        // The edit buttons show only when the viewed profile is not the player's own.
        if (!viewedProfile.IsOwnProfile)
        {
            editRCPlayButton.SetActive(true);
            editCredoButton.SetActive(true);
        }
        else
        {
            editRCPlayButton.SetActive(false);
            editCredoButton.SetActive(false);
        }
    }

    private void ViewCardFromCollection(int cardId)
    {
        // The view mode is set and the cached profile and note are cleared before the carousel
        // loads, so the options shown next do not use data from a friend.
        cardViewMode = GiftCardAction.viewCardAsCrafted;
        cachedProfileData = null;
        cardOptionsNote = "";
        // The carousel is loaded with collected cards focused on this id before the id is
        // selected, so that the selection finds it.
        CardCarousel.Instance.LoadCards(CardsFilter.cardsFilterCollected, cardId, -1);
        CardCarousel.Instance.SelectCardByIdBis(cardId);

        ShowCardOptionsOrDownload();
    }

    private void ReservedHook()
    {

    }

    private void ForwardThemeUpdate(int themeIndex, int keepCount)
    {
        // Passes the theme index and keep count straight to TrimResidentThemes.
        TrimResidentThemes(themeIndex, keepCount);
    }
}
