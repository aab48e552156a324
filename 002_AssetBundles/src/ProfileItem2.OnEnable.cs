/*
 * Handles part of the profile window. OnEnable sets the scroll speed and registers handlers for
 * popup, backend and download events through EventDispatcher, and those handlers, such as
 * RefreshSpCounters and HandleFriendDeleteSuccess, run later when their events fire.
 * ApplyPublicProfileTheme puts a downloaded theme's sprites and colors onto the window's themed
 * targets, or drops and retries a theme whose sprites are not all bound. Other methods build
 * localized texts for badges, achievements and craft popups, expand the achievement list and stage
 * a typed message draft. Fields such as viewedProfile, cachedProfileData, pendingGiftItem and
 * cardOptionsMessage carry state between these calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Profile item2
/// </summary>
public partial class ProfileItem2 : MonoBehaviour {
    /// <summary>
    /// Keeps a per-value tally in cardCountById and logs it when debug logging is enabled.
    /// </summary>
    public void CountAndLogConditionValue(int conditionValue) {
        // Zero and negative values are ignored and leave the dictionary unchanged.
        if (conditionValue <= 0) {
            return;
        }

        // A value not yet in the dictionary starts from 1 and is then incremented. For example,
        // the first call with 7 stores 2 and the next call stores 3.
        int count = 1;
        if (cardCountById.ContainsKey(conditionValue)) {
            count = cardCountById[conditionValue];
        }

        count++;
        cardCountById[conditionValue] = count;

        GameUtils.LogDebugIfEnabled("varConditionValue" + conditionValue + "/" + count + " from ");
    }
    /// <summary>
    /// Adds the achievements that are not yet listed to the anthology list and then turns the
    /// expand control off, so this runs only once per list.
    /// </summary>
    private void ExpandAnthologyAchievements() {
        // Dims the drop-down indicator to a quarter of its alpha to show that the list is already
        // expanded.
        anthologyAchievementsHiddenDropDown.color = new Color(1, 1, 1, 0.25f);
        var parentTransform = anthologyAchievements.transform;
        var achievements = viewedProfile.GetValidIdStrings();
        // Walks from index Count - maxShownItems - 1 down to 0, so it adds every entry except the
        // last maxShownItems, in reverse order. With 10 ids and maxShownItems 4 it adds indices 5
        // to 0 (six items). With 4 or fewer ids it adds nothing.
        for (var i = achievements.Count - maxShownItems - 1; i >= 0 ; i--) {
            // Each button gets its own entry object, so its click handler works on the achievement
            // id stored in that entry.
            var entry = new AchievementEntry();
            entry.dy = this;
            var achievementItem = Instantiate(anthologyAchievementItem, parentTransform);
            entry.achievementId = achievements[i];
            achievementItem.GetComponent<ContentAnthologyAchievementsItem>().SetContent(entry.achievementId);
            achievementItem.GetComponent<Button>().onClick.AddListener(entry.OnAchievementClicked);
        }
        
        // Removing the listener and disabling the button and its press animation stops a second
        // click from adding the same items again.
        anthologyAchievementsExpandButton.onClick.RemoveListener(ExpandAnthologyAchievements);
        anthologyAchievementsExpandButton.GetComponent<AnimationPress>().enabled = false;
        anthologyAchievementsExpandButton.GetComponent<Button>().enabled = false;
        
        // The inner list is rebuilt first so that the outer content's rebuild uses the list's new
        // size in the same frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(parentTransform.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentMainTransform.GetComponent<RectTransform>());
    }
    /// <summary>
    /// Fills the localized header pattern with the unlocked count (the profile's valid ids) and the
    /// total count (the achievement sprites from the asset). It then sets the label and starts the
    /// header animation coroutine.
    /// </summary>
    private void RefreshAchievementsHeaderStatus() {
        var status = LocalizationManager2.Instance.GetPlainFormattedText("lsv");
        var unlockedCount = viewedProfile.GetValidIdStrings().Count;
        status = status.Replace("skduplicatecant0", unlockedCount.ToString());
        var totalCount = AssetLookup.GetAchievementSpritesFromOne(AssetsManager.Instance2.profileDataAsset.GetAllAchievements(), false).Count;
        status = status.Replace("Products fetch failed for {0} products: {1}", totalCount.ToString());
        contentAnthologyAchievementsHeaderStatus.SetText(status, false);
        contentAnthologyAchievementsHeaderStatus.text = status;
        StartCoroutine(AnimateHeaderStatus(contentAnthologyAchievementsHeaderStatus.transform));
    }
    /// <summary>
    /// Friends-page card clicks use the same handling as clicks on the player's own profile.
    /// </summary>
    public void OnCardClickFromFriends(int cardIndex) {
        OnCardClickFromMyProfile(cardIndex);
    }
    /// <summary>
    /// Builds the badge note from the localized pattern, with XXX replaced by the collected count
    /// and YYY by the list size, followed by the rounded percentage. Null sprites and sprites whose
    /// name contains "locked" are not counted as collected, but they still count toward the total.
    /// For example, 3 collected out of 4 gives the pattern text plus " (75%)".
    /// </summary>
    public string GetCollectedBadgesNoteText(List<Sprite> list) {
        if (viewedProfile != null) {
            var collectedBadges = 0;
            for (var i = 0; i < list.Count; i++) {
                if (null == list[i]) {
                    continue;
                }

                if (list[i].name.Contains("locked")) {
                    continue;
                }

                collectedBadges++;
            }

            var notePattern = LocalizationManager2.Instance.GetLocalizedText("note_profile_badges");
            var NS = notePattern.Replace("XXX", collectedBadges.ToString()).Replace("YYY", list.Count.ToString());
            var NSP = (int) Math.Round((double) collectedBadges / (double) list.Count * 100.0);
            return NS + " (" + NSP + "%)";
        }

        // Without a viewed profile the note is the fixed text "n/a".
        return "n/a";
    }
    /// <summary>
    /// Commits the previewed theme and then reloads the view. Any exception is logged and
    /// swallowed, so callers carry on. If the commit throws, the reload is skipped.
    /// </summary>
    private void SafeRefreshProfile() {
        try {
            CommitPreviewedProfileTheme(true);
            ReloadProfileView();
        } catch (Exception e) {
            GameUtils.LogException3(e);
        }
    }
    // message draft text, shortened to fit the card message
    private void LoadMessageDraft() {
        // The dispatcher's current string data has its game glyphs filtered out before its length
        // is checked.
        var label = GameUtils.FilterGameGlyphs(EventDispatcher.Instance.GetStringData());
        if (label != null && label.Length > 0) {
            // Longer drafts are cut to 154 characters and NAMES_SPLITTER is appended. For example,
            // a 200-character draft becomes 154 characters plus the splitter.
            if (label.Length > 154) {
                label = label.Substring(0, 154);
                label += NAMES_SPLITTER;
            }

            cardOptionsMessage = label;
        } else {
            cardOptionsMessage = "ias";
        }

        PostMessageInput();
    }
    /// <summary>
    /// Marks the window active, signals the live theme loader to start and registers every event
    /// handler each time the component is enabled.
    /// </summary>
    private void OnEnable() {
        profileWindowActive = true;
        EventDispatcher.Instance.Dispatch(onLiveProfileThemesLoaderStart, 0f);

        // Each profile scroll view gets the same scroll sensitivity of 100.
        mainScrollView.GetComponent<ScrollRect>().scrollSensitivity = 100f;
        charactersScrollView.GetComponent<ScrollRect>().scrollSensitivity = 100f;
        storiesScrollView.GetComponent<ScrollRect>().scrollSensitivity = 100f;
        cutscenesScrollView.GetComponent<ScrollRect>().scrollSensitivity = 100f;
        contentHallOfFamePage.hallOfFameScrollView.GetComponent<ScrollRect>().scrollSensitivity = 100f;
        wishedCardScrollView.GetComponent<ScrollRect>().scrollSensitivity = 100f;
        contentAvatarPage.avatarScrollView.GetComponent<ScrollRect>().scrollSensitivity = 100f;
        // The themes page and its scroll view are null-checked here, unlike the other pages.
        if (contentProfileThemesPage != null && contentProfileThemesPage.themesScrollView != null) {
            contentProfileThemesPage.themesScrollView.GetComponent<ScrollRect>().scrollSensitivity = 100f;
        }
        contentFriendsPage.friendsScrollView.GetComponent<ScrollRect>().scrollSensitivity = 100f;
        contentChatPage.chatScrollView.GetComponent<ScrollRect>().scrollSensitivity = 100f;


        // Cutscene events: leaving a cutscene restores the main view, and the asset bundle folder
        // and download results start a refresh, go to the main menu or handle the failure.
        EventDispatcher.Instance.Subscribe("OnCutsceneViewLeft", RestoreMainView);
        EventDispatcher.Instance.Subscribe(CutsceneAssetBundleFolderInitializeSuccess, StartRefreshRoutine);
        EventDispatcher.Instance.Subscribe(CutsceneAssetsDownloadSuccess, ExitToMainMenu);
        EventDispatcher.Instance.Subscribe(CutsceneAssetsDownloadFailed, HandleDownloadFailure);

        // Popup text inputs: each end-edit event applies the typed value, and the nickname, love
        // and credo cancels all go to OnStateReset.
        EventDispatcher.Instance.Subscribe(PopupProfileNicknameInput.onPopupProfileNicknameInputEndEdit, OnNicknameInput);
        EventDispatcher.Instance.Subscribe("OnPopupProfileNicknameInputCancel", OnStateReset);
        EventDispatcher.Instance.Subscribe("OnPopupProfileLoveInputEndEdit", LoadLoveMessageText);
        EventDispatcher.Instance.Subscribe("OnPopupProfileLoveInputCancel", OnStateReset);
        EventDispatcher.Instance.Subscribe("OnPopupProfileCredoInputEndEdit", OnCredoInputEndEdit);
        EventDispatcher.Instance.Subscribe("OnPopupProfileCredoInputCancel", OnStateReset);

        // Each backend request in this group has a success event and an exception event, and each
        // is mapped to its own handler.
        EventDispatcher.Instance.Subscribe(onBackendGetPublicProfileProfileItemSuccess, OnBackendGetPublicProfileProfileItemSuccess);
        EventDispatcher.Instance.Subscribe(onBackendGetPublicProfileProfileItemException, OnProfileRequestException);
        EventDispatcher.Instance.Subscribe(onBackendGetPublicProfileHallOfFameSuccess, OpenHallOfFame);
        EventDispatcher.Instance.Subscribe(onBackendGetPublicProfileHallOfFameException, ShowBackendErrorRetryPopup);
        EventDispatcher.Instance.Subscribe("OnPopupProfileSaveCutsceneInputCancel", NoOpUpdate);
        EventDispatcher.Instance.Subscribe("OnPopupProfileSaveCutsceneInputEndEdit", RenameSelectedCutscene);

        EventDispatcher.Instance.Subscribe("OnPopupProfileUIDInputEndEdit", SubmitFriendRequest);
        EventDispatcher.Instance.Subscribe("OnPopupProfileUIDInputCancel", OnProfileUidInputChanged);
        EventDispatcher.Instance.Subscribe(onBackendAddFriendByUIDSuccess, ShowFriendRequestResult);
        EventDispatcher.Instance.Subscribe(onBackendAddFriendByUIDException, HandleBackendError);
        EventDispatcher.Instance.Subscribe(onBackendRequestCustomProfileSuccess, OnOtherProfileLoaded);
        EventDispatcher.Instance.Subscribe(onBackendRequestCustomProfileException, ShowBackendErrorPopup);
        EventDispatcher.Instance.Subscribe("OnFriendsPopupManagerAcceptClick", FriendsPopupAcceptClick);
        EventDispatcher.Instance.Subscribe("OnFriendsPopupManagerRejectClick", FriendsPopupSocialButtonClick);
        EventDispatcher.Instance.Subscribe("OnFriendsPopupSendPremClick", TrySendGiftCard);
        EventDispatcher.Instance.Subscribe("OnFriendsPopupSendSimpleClick", ShowShareRequestConfirm);
        EventDispatcher.Instance.Subscribe("OnFriendsPopupAddToFavClick", CommitPendingFriendMove);
        EventDispatcher.Instance.Subscribe("OnFriendsPopupRemovFromFavClick", ApplyFriendSortChange);
        EventDispatcher.Instance.Subscribe("OnFriendsPopupFriendMatchClick", ShowFriendMatchPopup);
        EventDispatcher.Instance.Subscribe("OnFriendsPopupDeleteClick", PageProfileSendRequestAddFriend);
        EventDispatcher.Instance.Subscribe(onBackendRequestFriendRejectSuccess, OnFriendRequestRejected);
        EventDispatcher.Instance.Subscribe(onBackendRequestFriendRejectException, ResetAfterBackendError2);
        EventDispatcher.Instance.Subscribe(onBackendRequestFriendAcceptSuccess, HandleAcceptFriendSuccess);
        EventDispatcher.Instance.Subscribe(onBackendRequestFriendAcceptException, ResetProfileState);
        EventDispatcher.Instance.Subscribe(onBackendRequestFriendDeleteSuccess, HandleFriendDeleteSuccess);
        EventDispatcher.Instance.Subscribe(onBackendRequestFriendDeleteException, RestoreFriendToList);
        EventDispatcher.Instance.Subscribe(onBackendRequestShareHardSuccess, ShowFriendRequestShareResult);
        EventDispatcher.Instance.Subscribe(onBackendRequestShareHardException, ShowBackendErrorPopup3);
        EventDispatcher.Instance.Subscribe(onFriendsCurrencyPopupCollect, RequestGiftCollection);
        EventDispatcher.Instance.Subscribe(onBackendRequestCollectGiftSuccess, OnGiftCollected);
        EventDispatcher.Instance.Subscribe(onBackendRequestCollectGiftException, ResetAfterBackendError);
        EventDispatcher.Instance.Subscribe(AllCollectableCardsDownloadSuccess, OnAllCollectableCardsDownloaded);
        EventDispatcher.Instance.Subscribe(AllCollectableCardsDownloadFailed, OnCardDownloadFailed);
        EventDispatcher.Instance.Subscribe(PublicProfileThemeDownloadSuccess, HandleThemeDownloadSuccess);
        EventDispatcher.Instance.Subscribe(ProfileThemePreviewDownloadSuccess, OnProfileThemePreviewDownloadSuccess);
        EventDispatcher.Instance.Subscribe(ProfileThemePreviewDownloadFailed, HandleThemePreviewDownloadFailed);
        EventDispatcher.Instance.Subscribe(PublicProfileThemeDownloadFailed, OnPublicProfileThemeDownloadFailed);
        EventDispatcher.Instance.Subscribe(OtherPlayerPublicProfileThemeDownloadSuccess, OnProfileThemeDownloaded);
        EventDispatcher.Instance.Subscribe(OtherPlayerPublicProfileThemeDownloadFailed, OnThemeDownloadFailed);
        EventDispatcher.Instance.Subscribe(onLiveProfileThemesLoaderStop, ClearFriendsFlag);
        
        // The theme reconciliation runs after the theme download events above are registered, so
        // their handlers are already in place.
        ReconcilePublicProfileThemeOnEnable();
        EventDispatcher.Instance.Subscribe(onProfileMessageClosed, OnProfileMessageClosed);
        
        EventDispatcher.Instance.Subscribe("OnFriendsPopupSendMessageClick", OpenProfileMessageInput2);
        EventDispatcher.Instance.Subscribe("onFriendsPopupOpenMessageHistory", OnFriendsPopupOpenMessageHistory);
        
        EventDispatcher.Instance.Subscribe("OnPopupProfileMessageInputEndEdit", OnMessageInputEntered);
        EventDispatcher.Instance.Subscribe("OnPopupProfileMessageInputCancel", ClearCardOptionsMessage);
        
        EventDispatcher.Instance.Subscribe(onBackendRequestSendMessageException, OnBackendRequestSendMessageException);
        EventDispatcher.Instance.Subscribe(onBackendRequestSendMessageSuccess, OnBackendRequestSendMessageSuccess);
        EventDispatcher.Instance.Subscribe(onContinueToSendSimpleMessage, OnContinueToSendSimpleMessage);
        
        // Consuming a message uses the same HandleBackendError handler as the add-friend
        // exception.
        EventDispatcher.Instance.Subscribe(onFriendsMessageConsume, onEmailSubscribeSuccess);
        EventDispatcher.Instance.Subscribe(onBackendRequestConsumeMessageSuccess, ClearPendingProfile);
        EventDispatcher.Instance.Subscribe(onBackendRequestConsumeMessageException, HandleBackendError);

        EventDispatcher.Instance.Subscribe("OnPopupCardOptionsBackClick", OnPopupCardOptionsBackClick);
        EventDispatcher.Instance.Subscribe("OnPopupCardOptionsNextClick", OnPopupCardOptionsNextClick);
        EventDispatcher.Instance.Subscribe("OnPurchasingViewLeave", RefreshSpCounters);
        EventDispatcher.Instance.Subscribe("OnApplicationFocusBasicSyncSuccess", OnApplicationFocusBasicSyncSuccess);
        EventDispatcher.Instance.Subscribe("OnFullscreenCardOptionClick", ViewCardCutscene);
        EventDispatcher.Instance.Subscribe("OnPopupCardOptionsSendGiftClick", PromptSendPremiumGift);
        EventDispatcher.Instance.Subscribe(onBackendRequestSendGiftCardSuccess, OnBackendRequestSendGiftCardSuccess);
        EventDispatcher.Instance.Subscribe(onBackendRequestSendGiftCardException, onBackendRestChallengeException);
        EventDispatcher.Instance.Subscribe(onFriendsGiftPopulCollectPart1, StartGiftAnimation);
        EventDispatcher.Instance.Subscribe(onFriendsGiftPopulCollectPart2, RefreshPageLayout);
        EventDispatcher.Instance.Subscribe("OnPopupCardOptionsEditClick", OpenProfileMessageInputAlt);
        EventDispatcher.Instance.Subscribe("onPopupCardOptionsCloseClick", ClearPendingMessage);
        EventDispatcher.Instance.Subscribe("OnApplicationFocusBasicSyncStart", OnApplicationFocusBasicSyncStart);
        EventDispatcher.Instance.Subscribe("OnPopupCardOptionsUnlockWithSpSuccessContinue", RefreshAllSections);
        EventDispatcher.Instance.Subscribe(onBackendRequestBreakCardSuccess, ShowCardBreakResult);
        EventDispatcher.Instance.Subscribe(onBackendRequestBreakCardException, ShowProfileErrorPopup);
        EventDispatcher.Instance.Subscribe(onBackendUpgradeToGiftCardSuccess, onBackendRequestUpgradeToGiftCardResponse);
        EventDispatcher.Instance.Subscribe(onBackendUpgradeToGiftCardException, ShowBackendErrorPopup2);
        EventDispatcher.Instance.Subscribe(onBackendCraftCardSuccess, OnCraftCardFinished);
        EventDispatcher.Instance.Subscribe(onBackendCraftCardException, OnCraftCardException);
        EventDispatcher.Instance.Subscribe(onCraftedCardCollect, OnReloadRequested);

        EventDispatcher.Instance.Subscribe(onBackendGetFriendMessagingHistorySuccess, OnChatHistoryLoaded);
        EventDispatcher.Instance.Subscribe(onBackendGetFriendMessagingHistoryException, HideConnectingAndCancelSelection);
    }
    /// <summary>
    /// Applies a public profile theme to the window, or clears it when the theme is null.
    /// </summary>
    public void ApplyPublicProfileTheme(AssetPublicProfileTheme theme) {
        if (null == theme) {
            ClearPublicProfileTheme();
            return;
        }
        // A theme with unbound sprites is not applied. Its bundle assets are destroyed, the miss
        // is noted, any current theme is cleared (with false) and a retry is requested for the
        // same index.
        if (!theme.AllSpritesBound()) {
            GameUtils.LogDebugIfEnabled("ProfileItem2.ApplyPublicProfileTheme(): theme " + theme.index + " has no textures, dropped");
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundlePublicProfileTheme, theme.index);
            NotePublicProfileThemeMiss(theme.index);
            if (null != publicProfileTheme) {
                ClearPublicProfileTheme(false);
            }
            RetryPublicProfileTheme(theme.index);
            return;
        }
        // A color theme that differs from the account's lobby theme is only logged and still
        // applied.
        if (Account.Instance2 != null && theme.colorTheme != Account.Instance2.Theme) {
            GameUtils.LogDebugIfEnabled("ProfileItem2.ApplyPublicProfileTheme(): theme " + theme.index + " is a "
                + theme.colorTheme + " theme applied on the " + Account.Instance2.Theme + " lobby");
        }

        // Every list of themed targets is filled from one theme field. Backgrounds, small headers
        // and avatar borders get sprites, and the header texts get the header text color.
        int i;
        for (i = 0; i < publicProfileThemeTargets.backgrounds.Count; i++) {
            SetImageSprite(publicProfileThemeTargets.backgrounds[i], theme.spriteBack);
        }
        for (i = 0; i < publicProfileThemeTargets.smallHeaders.Count; i++) {
            SetImageSprite(publicProfileThemeTargets.smallHeaders[i], theme.spriteHeaderSmall);
        }
        SetImageSprite(publicProfileThemeTargets.hallOfFameHeader, theme.spriteHeaderHallOfFame);
        SetImageSprite(publicProfileThemeTargets.chatHeader, theme.spriteHeaderChat);
        for (i = 0; i < publicProfileThemeTargets.avatarBorders.Count; i++) {
            SetImageSprite(publicProfileThemeTargets.avatarBorders[i], theme.spriteHeaderAvatarBorder);
        }
        for (i = 0; i < publicProfileThemeTargets.headerTexts.Count; i++) {
            SetTextColor(publicProfileThemeTargets.headerTexts[i], theme.headerTextColor);
        }
        SetGraphicColor(publicProfileThemeTargets.closeButton, theme.closeButtonColor);

        // The avatar header is optional. When it is present it receives both big header sprites
        // and the accent color, then redraws itself for this page.
        if (null != avatarHeader) {
            avatarHeader.themeHeaderSprite = theme.spriteHeaderBig;
            avatarHeader.themeHeaderRandomSprite = theme.spriteHeaderBigRandom;
            avatarHeader.hasThemeAccent = true;
            avatarHeader.themeAccentColor = theme.accentColor;
            avatarHeader.RefreshHeaderSpriteForPage(this);
        }

        // publicProfileTheme is set only after all targets are updated. The color, gradient and
        // page-visibility steps run after this assignment, so they run with the new theme already
        // stored.
        publicProfileTheme = theme;
        MoveToEnd(theme.index);
        RefreshThemeColors();
        UpdateGradients();

        GameUtils.LogDebugIfEnabledFlag("ProfileItem2.ApplyPublicProfileTheme(): theme " + theme.index + " (" + theme.colorTheme + ") applied");
        SetPageVisibility(theme.index);
    }

    /// <summary>
    /// Shows the craft cooldown popup, with {time} replaced by the cooldown text that
    /// LobbyRewardsPopover gives for this card's clamped count.
    /// </summary>
    private void ShowCraftCoolingPopup(int cardTableIndex) {
        var message = LocalizationManager2.Instance.GetLocalizedTextById(1396)
            .Replace("{time}", LobbyRewardsPopover.ExchangeCooldownText(GetClampedCardCount(cardTableIndex)));
        GameUtils.LogDebugIfEnabledFlag("ProfileItem2: craft cooling popup for card " + cardTableIndex);
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), message, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupCraftCardCooling, 0f, 28);
    }

    /// <summary>
    /// Shows the popup asking for a blueprint, with {token} replaced by the exchange token line for
    /// the card's clamped slot index.
    /// </summary>
    private void ShowCraftNeedsBlueprintPopup(int cardTableIndex) {
        int tabId = GetClampedSlotIndex(cardTableIndex);
        var message = LocalizationManager2.Instance.GetLocalizedTextById(1407)
            .Replace("{token}", SceneLobbyManager2.ExchangeTokenLine(tabId, 1));
        GameUtils.LogDebugIfEnabledFlag("ProfileItem2: craft needs a blueprint popup for card " + cardTableIndex);
        CommonUserInterface.Instance.ShowGenericPopup(
            LocalizationManager2.Instance.GetLocalizedText("importanttitle"),
            message,
            LocalizationManager2.Instance.GetLocalizedText("ok"),
            UiScreenId.popupCraftCardNeedBlueprint,
            0.25f,
            28);
    }


    /// <summary>
    /// Registered for "OnPurchasingViewLeave", so the three currency labels show the account's
    /// current gems, coins and tokens after leaving the purchasing view.
    /// </summary>
    private void RefreshSpCounters() {

        sp0Text.text = Account.Instance2.Gems.Value().ToString();
        sp1Text.text = Account.Instance2.Coins.Value().ToString();
        sp2Text.text = Account.Instance2.Tokens.Value().ToString();
    }

    /// <summary>
    /// Opens the save-cutscene input popup and stores the given object as cutsceneItemObject. The
    /// popup's end-edit and cancel events go to the handlers registered in OnEnable.
    /// </summary>
    public void SetSaveCutsceneInputTarget(GameObject modalGO) {
        CommonUserInterface.GetOrFindInstance().ShowPopupProfileSaveCutsceneInput();

        cutsceneItemObject = modalGO;
    }
    private void ShowUidInputPopup() {
        // The popup's end-edit event is handled by SubmitFriendRequest, as registered in OnEnable.
        CommonUserInterface.Instance.ShowPopupProfileUIDInput(1);
    }
    /// <summary>
    /// Runs on the friend-delete success event. It removes cachedProfileData from the favorites and
    /// marks the profile as modified.
    /// </summary>
    private void HandleFriendDeleteSuccess() {
        CommonUserInterface.Instance.HideConnectingAnimation();
        viewedProfile.Favorites.RemoveEntry(cachedProfileData);
        viewedProfile.IsModified = true;
        // The friends page is refreshed with pendingGiftItem before both pending fields are
        // cleared. Clearing them first would pass null to the refresh.
        contentFriendsPage.RefreshContentFriendsOnDeleteFriend(pendingGiftItem);
        cachedProfileData = null;
        pendingGiftItem = null;
        // After the removal, checks whether the friends page is now empty.
        OnNeedToCheckForEmptyFriendsPage();
    }
}
