/*
 * Drives one profile screen: it finishes or drops public-profile theme downloads, shows the counts
 * of hidden top matches, runs friend-request, gift-collection and card-break confirmations, and
 * keeps the header, badges and close button in step with the viewed profile. Download callbacks
 * share state through currentThemeId, themeDownloadCoroutine, downloadingPreviewPart and
 * isFavoritesLoaded, and each callback reads these and then resets them. The friend and chat steps
 * pass cachedProfileData and pendingGiftItem from one step to the next. Most actions end in a
 * localized popup whose buttons call back into methods of this class.
 */
using DG.Tweening;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using TMPro;

public partial class ProfileItem2 : MonoBehaviour
{
    /// <summary>
    /// Asks the user to confirm. Yes runs ApplyCardUpgradeResult and No runs ReservedHook, under
    /// the popupQuitConfirm screen id.
    /// </summary>
    private void ShowUntradeConfirmPopup()
    {
        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("areyousure"), LocalizationManager2.Instance.GetLocalizedText("socialwouldyouliketountradecard"), LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), new UnityEngine.Events.UnityAction(ApplyCardUpgradeResult), new UnityEngine.Events.UnityAction(ReservedHook), UiScreenId.popupQuitConfirm, 0.15f, 28);
    }

    /// <summary>
    /// Removing before adding means the id is held once and placed after the others. An id that was
    /// not present is just added.
    /// </summary>
    private void MoveToEnd(int themeId)
    {
        residentThemeIds.Remove(themeId);
        residentThemeIds.Add(themeId);
    }

    /// <summary>
    /// Completion callback for a public theme download. It first gives way to a running
    /// themeDownloadCoroutine, then takes the requested id and drops it, sorts out dropped requests
    /// and other players' profiles, and applies the theme only when its asset can be found after
    /// the download.
    /// </summary>
    private void HandleThemeDownloadSuccess()
    {
        // While the coroutine is still running, this completion belongs to an older, dropped
        // request. The coroutine handles the current one, so nothing here may touch
        // currentThemeId.
        if (null != themeDownloadCoroutine)
        {
            GameUtils.LogDebugIfEnabledFlag("ProfileItem2.OnPublicProfileThemeDownloadSuccess(): a dropped download completed while the request for theme " + currentThemeId.ToString() +
                " waits for the pipeline, left to it");
            return;
        }

        // Setting the id back to -1 as soon as it is read means a second completion for the same
        // request takes the dropped path below rather than applying twice.
        int themeId = currentThemeId;
        currentThemeId = -1;

        CommonUserInterface.Instance.HideConnectingAnimation();
        
        EventDispatcher.Instance.Dispatch(onLiveProfileThemesLoaderStart, 0f);
        
        // A negative id means no request was waiting. On the user's own profile the slot of the
        // applied theme is selected again, or -1 when none is applied, so the picker matches what
        // is shown.
        if (themeId < 0)
        {
            GameUtils.LogDebugIfEnabledFlag("ProfileItem2.OnPublicProfileThemeDownloadSuccess(): a download completed after its request was dropped, nothing applied");
            if (!IsRandomOrFriendProfile())
            {
                HandleSlotSelected(GetAppliedPublicProfileThemeIndex());
            }
            return;
        }

        // Themes are never applied on another player's profile from here.
        if (IsRandomOrFriendProfile())
        {
            GameUtils.LogDebugIfEnabled("ProfileItem2.OnPublicProfileThemeDownloadSuccess(): theme " + themeId.ToString() + 
                " arrived on another player's profile, not applied");
            // The page state is reset only when this id is the active request, so a late
            // completion cannot reset a newer request's page.
            if (activeThemeRequestId == themeId)
            {
                ResetPageState();
            }
            return;
        }
        
        AssetPublicProfileTheme entry = AssetLookup.FindPublicProfileTheme(themeId);
        // No asset found even after a successful download. The miss is recorded and the theme is
        // read back from the DB, and the default art stays until then.
        if (null == entry)
        {
            GameUtils.LogDebugIfEnabled("ProfileItem2.OnPublicProfileThemeDownloadSuccess(): theme " + themeId.ToString() +
                " is not resident after the download, keeping the default art");
            NotePublicProfileThemeMiss(themeId);
            ReadbackProfileThemeFromDB(themeId);
            return;
        }
        ApplyPublicProfileTheme(entry);
    }


    /// <summary>
    /// Clears both pending text fields and also resets the custom message on the card options
    /// popup, which ClearPendingMessage does not do.
    /// </summary>
    public void OnContinueToSendSimpleMessageNegative()
    {
        cardOptionsMessage = "";
        LobbyUserInterface.Instance.GetPopupCardOptions().ResetCustomMessageToFriend();
        cardOptionsNote = "";
    }

    private void ShowCharacterHeader()
    {
        UpdateHeaderStatus(ContentCategory.Char);
    }

    private void RefreshContentView()
    {
        ShowProfileContent();
    }

    /// <summary>
    /// Marks the account for a commit first, then unlocks social badge 0 only when LoginStreak is
    /// exactly 1. It then runs the tracker's revision, ninth-badge and mismatch checks in that
    /// order and redraws the badges for the viewed profile.
    /// </summary>
    public void OnNeedToUpdatedBadgesSection()
    {
        Account.Instance2.IsPendingCommit = true;
        if (1 == Account.Instance2.LoginStreak)
        {
            BadgeUnlockTracker.Instance.UnlockSocialBadge(0);
        }
        BadgeUnlockTracker.Instance.AwardRevisionBadgesFromList();
        BadgeUnlockTracker.Instance.UnlockNinthBadgeIfComplete();
        BadgeUnlockTracker.Instance.MarkProfileModifiedOnBadgeMismatch();
        RefreshBadges(viewedProfile);
    }

    /// <summary>
    /// Picks one of two sets of hidden-count objects. For another player's profile it uses
    /// topMatchHidden and topMatchOngoingHidden, and for the user's own profile it uses the Random
    /// variants. The unused set is hidden first, and the ongoing flag chooses which list of the
    /// active set is updated. A positive count shows the label, a zero count hides it, and IsOff
    /// hides it whatever the count.
    /// </summary>
    private void UpdateTopMatchHiddenState(LobbyStoryData profile, bool ongoing)
    {
        if (!profile.IsOwnProfile)
        {
            topMatchOngoingHiddenRandom.SetActive(false);
            topMatchHiddenRandom.SetActive(false);
            // The label joins the "myphiddentitle" text, a space and the count, so a count of 3
            // reads as the title followed by " 3".
            if (profile.GetEntryCount(ongoing) > 0)
            {
                if (ongoing)
                {
                    if (topMatchOngoingItemsParent.transform.childCount == 0)
                    {
                        topMatchOngoingItemsParent.GetComponent<GridLayoutGroup>().padding.bottom = 15;
                    }
                    else
                    {
                        topMatchOngoingItemsParent.GetComponent<GridLayoutGroup>().padding.bottom = 15;
                    }
                    topMatchOngoingHidden.SetActive(true);
                    topMatchOngoingHiddenText.text = LocalizationManager2.Instance.GetLocalizedText("myphiddentitle") + " " + profile.GetEntryCount(ongoing).ToString();
                }
                else
                {
                    if (topMatchItemsParent.transform.childCount == 0)
                    {
                        topMatchItemsParent.GetComponent<GridLayoutGroup>().padding.bottom = 15;
                    }
                    else
                    {
                        topMatchItemsParent.GetComponent<GridLayoutGroup>().padding.bottom = 15;
                    }
                    topMatchHidden.SetActive(true);
                    topMatchHiddenText.text = LocalizationManager2.Instance.GetLocalizedText("myphiddentitle") + " " + profile.GetEntryCount(ongoing).ToString();
                }
            }
            else if (ongoing)
            {
                topMatchOngoingHidden.SetActive(false);
            }
            else
            {
                topMatchHidden.SetActive(false);
            }
            // IsOff is checked after the count, so it hides a label that was just shown.
            if (profile.IsOff)
            {
                if (ongoing)
                {
                    topMatchOngoingHidden.SetActive(false);
                    return;
                }
                topMatchHidden.SetActive(false);
                return;
            }
            return;
        }
        else
        {
            topMatchOngoingHidden.SetActive(false);
            topMatchHidden.SetActive(false);
            // For the own profile the count goes into the "myphiddentitle2" text in place of XXX,
            // not after it.
            if (profile.GetEntryCount(ongoing) > 0)
            {
                if (ongoing)
                {
                    if (topMatchOngoingItemsParent.transform.childCount == 0)
                    {
                        topMatchOngoingItemsParent.GetComponent<GridLayoutGroup>().padding.bottom = 15;
                    }
                    else
                    {
                        topMatchOngoingItemsParent.GetComponent<GridLayoutGroup>().padding.bottom = 15;
                    }
                    topMatchOngoingHiddenRandom.SetActive(true);
                    topMatchOngoingHiddenTextRandom.text = LocalizationManager2.Instance.GetLocalizedText("myphiddentitle2").Replace("XXX", profile.GetEntryCount(ongoing).ToString() ?? "");
                }
                else
                {
                    if (topMatchItemsParent.transform.childCount == 0)
                    {
                        topMatchItemsParent.GetComponent<GridLayoutGroup>().padding.bottom = 15;
                    }
                    else
                    {
                        topMatchItemsParent.GetComponent<GridLayoutGroup>().padding.bottom = 15;
                    }
                    topMatchHiddenRandom.SetActive(true);
                    topMatchHiddenTextRandom.text = LocalizationManager2.Instance.GetLocalizedText("myphiddentitle2").Replace("XXX", profile.GetEntryCount(ongoing).ToString() ?? "");
                }
            }
            else if (ongoing)
            {
                topMatchOngoingHiddenRandom.SetActive(false);
            }
            else
            {
                topMatchHiddenRandom.SetActive(false);
            }
            if (profile.IsOff)
            {
                if (ongoing)
                {
                    topMatchOngoingHiddenRandom.SetActive(false);
                    return;
                }
                topMatchHiddenRandom.SetActive(false);
            }
            return;
        }
    }

    /// <summary>
    /// Any exception from either step is logged and swallowed. If PopulateHeaderContent throws,
    /// RefreshAllSections is skipped for this call.
    /// </summary>
    private void RunSafeRefresh()
    {
        try
        {
            PopulateHeaderContent(viewedProfile);
            RefreshAllSections();
        }
        catch (Exception ex)
        {
            GameUtils.LogExceptionWithPrefix(ex);
        }
    }

    /// <summary>
    /// Forwards to the overload with true.
    /// </summary>
    public void ClearPublicProfileTheme()
    {
        ClearPublicProfileTheme(true);
    }

    private void ResetPendingState()
    {
        achievementsData = null;
        isCollectingGift = false;
    }

    /// <summary>
    /// Acts only on the user's own profile with a non-empty Headline. It lowers LikeCount by one,
    /// clears the share text and swaps the like buttons back.
    /// </summary>
    public void Unlike()
    {
        if (viewedProfile.IsOwnProfile && viewedProfile.Headline.Length > 0)
        {
            viewedProfile.LikeCount--;
            Account.Instance2.ShareText = "";
            avatarHeader.likesText.text = viewedProfile.LikeCount.ToString() ?? "";
            avatarHeader.likeButton.gameObject.SetActive(true);
            avatarHeader.alreadyLikedButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns -1 when no theme is applied. HandleThemeDownloadSuccess passes this to
    /// HandleSlotSelected as is.
    /// </summary>
    public int GetAppliedPublicProfileThemeIndex()
    {
        if (null == publicProfileTheme)
        {
            return -1;
        }
        return publicProfileTheme.index;
    }

    /// <summary>
    /// Creates one grid item per story sprite in the localized profile asset. The viewport margins
    /// are computed once and given to every item.
    /// </summary>
    private void PopulateStoriesGrid(LobbyStoryData profile)
    {
        Vector2 vector2 = CalculateViewportUpDownMargins(storiesScrollView);
        // The same list object goes to every item and grows as items are added, so it holds all
        // items once the loop ends.
        List<Transform> list = new List<Transform>();
        foreach (Sprite enhancedTopMatchImage in AssetsManager.Instance2.profileDataLocalizedAsset.publicProfileStories)
        {
            GameObject gameObject1 = UnityEngine.Object.Instantiate(gridItem, contentStoriesTransform);
            list.Add(gameObject1.transform);
            gameObject1.GetComponent<ContentGridItem>().SetContent(profile, enhancedTopMatchImage, ContentCategory.Story, vector2, list);
            gameObject1.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(new UnityEngine.Events.UnityAction(SetStoryHeaderStatus));
        }
        UpdateHeaderStatus(ContentCategory.Story);
    }

    /// <summary>
    /// Expects cachedProfileData and pendingGiftItem to be set. It registers the profile in
    /// Favorites, updates the item and moves it to its sorted place, marks the account for a commit
    /// and as modified, and then clears both fields.
    /// </summary>
    private void CommitPendingFriendMove()
    {
        Account.Instance2.Profile.Favorites.RegisterKeyC(cachedProfileData);
        pendingGiftItem.GetComponent<ContentFriendItem>().UpdateContent(true);
        contentFriendsPage.SetSiblingIndexInSortedFriendsList(viewedProfile, cachedProfileData, pendingGiftItem);
        Account.Instance2.IsPendingCommit = true;
        Account.Instance2.Profile.IsModified = true;
        cachedProfileData = null;
        pendingGiftItem = null;
    }

    /// <summary>
    /// The friend limit comes from GameBalance and depends on game pass ownership. Below the limit
    /// it blocks the user's own Hobbies value, warns when the profile is already a friend or
    /// pending, and otherwise asks for confirmation, where Yes runs AddFriendFromPendingId. At or
    /// above the limit, or with no account profile, it shows a limit message chosen by game pass
    /// ownership.
    /// </summary>
    public void OnFriendRequestClick()
    {
        int num = GameBalance.Instance.GetBlankKeyIntByFlag(Account.Instance2.OwnsGamePass());
        // Example: with a limit of 50 and 50 active entries, 50 < 50 is false, so the limit popup
        // is shown.
        if (null != Account.Instance2.Profile && Account.Instance2.Profile.Favorites.ActiveCount() < num)
        {
            if (viewedProfile.Hobbies.Equals(Account.Instance2.Profile.Hobbies))
            {
                CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("socialrequestwarnyou"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
                return;
            }
            if (Account.Instance2.Profile.Favorites.ContainsActiveEntry(viewedProfile) || Account.Instance2.Profile.Favorites.PendingHasKeyLen(viewedProfile))
            {
                string text = LocalizationManager2.Instance.GetLocalizedText("socialfriendrequestfailedxxx");
                string text2 = "";
                // An empty nickname is shown as the short name title in angle brackets. Either
                // form is put in italics in place of XXX.
                text2 = ((viewedProfile.Nickname.Length != 0) ? viewedProfile.Nickname : ("<" + LocalizationManager2.Instance.GetLocalizedText("profilenametitleshort") + ">"));
                text = text.Replace("XXX", "<i>" + text2 + "</i>");
                CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), text, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
                return;
            }
            string text3 = LocalizationManager2.Instance.GetLocalizedText("socialrequestfriend");
            string text4 = "";
            text4 = ((viewedProfile.Nickname.Length != 0) ? viewedProfile.Nickname : ("<" + LocalizationManager2.Instance.GetLocalizedText("profilenametitleshort") + ">"));
            text3 = text3.Replace("XXX", "<i>" + text4 + "</i>");
            CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), text3, LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), new UnityEngine.Events.UnityAction(AddFriendFromPendingId), new UnityEngine.Events.UnityAction(DoNothing), UiScreenId.popupQuitConfirm, 0f, 28);
            return;
        }
        if (!Account.Instance2.OwnsGamePass())
        {
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("friendsmaxlimitdefault"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
            return;
        }
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("friendsmaxlimitdefaultfp"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
    }

    private void ShowAvatarHeader()
    {
        UpdateHeaderStatus(ContentCategory.Avatar);
    }

    private void ShowBackendErrorPopup4()
    {
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupBackendError, 0f, 28);
    }

    /// <summary>
    /// Reads the cooldown at the card's clamped rarity slot and turns any value below 1 into 0.
    /// Example: -2 gives 0 and 3 gives 3.
    /// </summary>
    private int GetSafeCardCount(int cardId)
    {
        int num = Account.Instance2.GetCooldownRemaining(GetClampedSlotIndex(cardId));
        if (num < 1)
        {
            return 0;
        }
        return num;
    }

    /// <summary>
    /// Always hides the connecting animation. Messages load and the chat page fades in only when
    /// both cached fields are still set, so a cleared selection leaves the page closed.
    /// </summary>
    private void OnChatHistoryLoaded()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        if (null != cachedProfileData && null != pendingGiftItem)
        {
            cachedProfileData.LoadMessages(backendMessagingHistoryJSONArrayResponse);
            FadeIn(contentChatPage.gameObject);
        }
    }
    /// <summary>
    /// Acts only for a selected id of 0 or more whose stat exists with Quantity above 0. The body
    /// puts the bold GetCbtospValue for the card's rarity in place of XXX, and the positive button
    /// runs OnCardBreakPositive.
    /// </summary>
    public void OnBreakCardClick()
    {
        if (selectedCardId >= 0 && null != CardCarousel.Instance.FindStatByIdBis(selectedCardId) && CardCarousel.Instance.FindStatByIdBis(selectedCardId).Quantity > 0)
        {
            string message = LocalizationManager2.Instance.GetLocalizedText("cardbreakconfirmationbody").Replace("XXX", "<b>" + GameBalance.Instance.GetCbtospValue(CardCarousel.Instance.FindStatByIdBis(selectedCardId).Rarity).ToString() + "</b>");
            CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("areyousure"), message, LocalizationManager2.Instance.GetLocalizedText("socialcollectedcardbreakv2"), new UnityEngine.Events.UnityAction(OnCardBreakPositive), new UnityEngine.Events.UnityAction(OnGenericDoNothing), UiScreenId.popupEnergyHint, 0.15f, 28);
        }
    }

    // The picker opens on the first preview part it asked for; a later part is added to the open list.
    private void OnProfileThemePreviewDownloadSuccess()
    {
        // Both fields are copied and then cleared before any UI call, so the next preview request
        // starts from -1 and false.
        int partId = downloadingPreviewPart;
        bool openPicker = isFavoritesLoaded;
        downloadingPreviewPart = -1;
        isFavoritesLoaded = false;
        CommonUserInterface.Instance.HideConnectingAnimation();
        EventDispatcher.Instance.Dispatch(onLiveProfileThemesLoaderStart, 0f);
        if (openPicker)
        {
            OpenProfileThemesPage();
        }
        else
        {
            AddProfileThemePreviewRow(partId);
        }
    }

    /// <summary>
    /// Resets the same preview state as the success path but opens nothing and adds no row. It only
    /// shows the CDN error popup.
    /// </summary>
    private void HandleThemePreviewDownloadFailed()
    {
        int partId = downloadingPreviewPart;
        downloadingPreviewPart = -1;
        isFavoritesLoaded = false;

        CommonUserInterface.Instance.HideConnectingAnimation();

        EventDispatcher.Instance.Dispatch(onLiveProfileThemesLoaderStart, 0f);

        GameUtils.LogDebugIfOn("ProfileItem2.OnProfileThemePreviewDownloadFailed(): preview part " +
            partId.ToString() + " failed to download, the theme picker stays as it was");
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("cdnerror"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
    }

    /// <summary>
    /// Returns false while GameBalance has no instance, and otherwise reports whether the account
    /// has a valid schedule.
    /// </summary>
    private bool IsSocialDataReady()
    {
        if (null != GameBalance.Instance)
        {
            return Account.Instance2.HasValidSchedule();
        }
        return false;
    }

    /// <summary>
    /// When story flag 32 is not set and the profile has a social badge, it adds buckets 32 and 34,
    /// shows the congratulation popup with both buttons running ResetFireworksEffect, and logs
    /// frReachHof. Otherwise, when flag 34 is not set, it adds bucket 34 and resets the fireworks
    /// directly.
    /// </summary>
    public void ShowHallOfFame()
    {
        if (!Account.Instance2.IsStoryFlagSet(32) && Account.Instance2.Profile.HasSocialBadge())
        {
            Account.Instance2.AddToBucket(32);
            Account.Instance2.AddToBucket(34);
            CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("halloffamecongrats"), LocalizationManager2.Instance.GetLocalizedText("continue"), new UnityEngine.Events.UnityAction(ResetFireworksEffect), new UnityEngine.Events.UnityAction(ResetFireworksEffect), UiScreenId.popupTools, 0.75f, 28);
            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.socFriend.ToString(), ClientEventCode.frReachHof.ToString(), "", false, false);
        }
        else if (!Account.Instance2.IsStoryFlagSet(34))
        {
            Account.Instance2.AddToBucket(34);
            ResetFireworksEffect();
        }
        // frAccHoff is logged and the page fades in on every call, whichever branch ran.
        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.socFriend.ToString(), ClientEventCode.frAccHoff.ToString(), "", false, false);
        FadeIn(contentHallOfFamePage.gameObject);
    }

    /// <summary>
    /// Used as the No action of the friend request confirmation.
    /// </summary>
    private void DoNothing()
    {
    }

    /// <summary>
    /// Clears only the two text fields and leaves the card options popup as it is.
    /// </summary>
    private void ClearPendingMessage()
    {
        cardOptionsMessage = "";
        cardOptionsNote = "";
    }

    private void OpenGamePasses()
    {
        CommonUserInterface.Instance.ShowGamePasses();
    }

    /// <summary>
    /// On the user's own profile the title is hidden and both friends and noFriends are active. On
    /// another profile the title shows, and the Favorites content chooses between the friends view
    /// and noFriends. With content, a zero TotalSlots sets the texts without updating the count,
    /// and a non-zero TotalSlots writes the count.
    /// </summary>
    private void UpdateFriendsSection(LobbyStoryData profile)
    {
        if (profile.IsOwnProfile)
        {
            friendsTitle.SetActive(false);
            friends.SetActive(true);
            noFriends.SetActive(true);
            return;
        }
        friendsTitle.SetActive(true);
        if (profile.Favorites.HasAnyContent())
        {
            friends.SetActive(true);
            noFriends.SetActive(false);
            if (profile.Favorites.TotalSlots() == 0)
            {
                friendsActivityText.text = LocalizationManager2.GetInstance().GetPlainFormattedText(" not found.");
                friendsActivityText.SetText(LocalizationManager2.Instance.GetPlainFormattedText("importanttitle"), false);
                friendsEventsCountText.transform.parent.gameObject.SetActive(true);
                return;
            }
            friendsActivityText.text = LocalizationManager2.CreateLoggedInstance().GetPlainFormattedText("profilethemeplate");
            friendsActivityText.SetText(LocalizationManager2.Instance.GetPlainFormattedText("fuzzyEnabled"), true);
            friendsEventsCountText.transform.parent.gameObject.SetActive(true);
            friendsEventsCountText.text = profile.Favorites.TotalSlots().ToString();
            return;
        }
        friends.SetActive(false);
        noFriends.SetActive(true);
        friendsActivityText.text = LocalizationManager2.Instance.GetLocalizedTextFromCatalog(onBackendRequestConsumeMessageSuccess);
        friendsActivityText.SetText(LocalizationManager2.CreateLoggedInstance().GetText("pers"), false);
    }

    /// <summary>
    /// Puts the number of chapter ids in place of XXX and the loaded record count in place of YYY,
    /// then adds a rounded percentage. Example: 45 of 120 gives 37.5, which Math.Round's
    /// round-half-to-even makes 38. Returns "n/a" without a viewed profile.
    /// </summary>
    public string GetCollectedCardsNoteText()
    {
        if (null != viewedProfile)
        {
            string text = LocalizationManager2.Instance.GetLocalizedText("");
            int num = viewedProfile.GetChapterIds().Count;
            string text2 = text.Replace("XXX", num.ToString() ?? "");
            int num2 = JsonRecordTable.Instance.CountWhenLoaded();
            return text2.Replace("YYY", num2.ToString() ?? "") + " (" + ((int)Math.Round((double)num / (double)num2 * 100.0)).ToString() + "%)";
        }
        return "n/a";
    }

    /// <summary>
    /// Runs only for friendsData with a non-empty Hobbies. If the own profile is modified, it is
    /// serialized and IsModified is cleared so the changes go with this request. The Hobbies and
    /// AssetPack values are added as frcgft and frcgftsuid, and a basic sync is queued before the
    /// request.
    /// </summary>
    private void RequestGiftCollection()
    {
        if (null != friendsData && friendsData.Hobbies.Length > 0)
        {
            CommonUserInterface.Instance.ShowConnectingAnimation(96);
            JSONObject jsonObject = null;
            if (null != Account.Instance2.Profile && Account.Instance2.Profile.IsModified)
            {
                jsonObject = Account.Instance2.Profile.ToJson();
                GameUtils.LogDebugIfEnabledFlag("SocialStatsUserPublicProfile.IsModified = false, OnFriendsCurrencyPopupCollect()");
                Account.Instance2.Profile.IsModified = false;
            }
            JSONObject jsonObject2 = GetDefaultOperationsJsonObject(0, true);
            jsonObject2.Add("frcgft", friendsData.Hobbies);
            jsonObject2.Add("frcgftsuid", friendsData.AssetPack);
            Account.Instance2.IsPendingCommit = true;
            BackendOperationsManager.Instance2.QueueBasicSync();
            BackendOperationsManager.Instance2.RequestGetUserPublicProfile(false, jsonObject, jsonObject2, onBackendRequestCollectGiftSuccess, onBackendRequestCollectGiftException, false);
        }
    }

    private void RefreshFriendsList()
    {
        PageProfileFriendsList();
    }

    /// <summary>
    /// MyProfile and RandomProfile pages show the close button, set initialized, and allow the
    /// profile themes button again. Every other page type hides the button and clears initialized.
    /// </summary>
    public void SetCloseButtonByPageType()
    {
        if (activePageType == ProfilePageKind.MyProfile || activePageType == ProfilePageKind.RandomProfile)
        {
            closeButton.SetActiveLocal(true);
            closeButton.gameObject.SetActive(true);
            initialized = true;
            if (null != avatarHeader)
            {
                avatarHeader.SetProfileThemesButtonSuppressed(false);
            }
            return;
        }
        closeButton.SetActiveLocal(false);
        closeButton.gameObject.SetActive(false);
        initialized = false;
    }

    private void NoOpUpdate()
    {
    }

    /// <summary>
    /// Keeps a rarity of 0 to 4 and maps any other value to 0. Example: 7 or -1 gives 0, and 3
    /// gives 3.
    /// </summary>
    private int GetClampedSlotIndex(int cardId)
    {
        int num = JsonRecordTable.Instance.ReadRarityInt(cardId);
        if (num >= 0 && num < 5)
        {
            return num;
        }
        return 0;
    }
    /// <summary>
    /// Forwards the index to OnPublicProfileThemeChanged with true.
    /// </summary>
    private void SetPageVisibility(int index)
    {
        OnPublicProfileThemeChanged(index, true);
    }
}
