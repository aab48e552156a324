/*
 * Partial Unity MonoBehaviour behind a profile page. It switches to a random profile, fills the
 * badge, anthology achievement and avatar grids, sets message and credo text, and drives the
 * card-gift and friend-list popups. Most paths share a small set of fields. PopulateHeaderContent
 * sets viewedProfile, which later header, message and like code reads. cachedProfileData and
 * pendingGiftItem hold a target across a popup round-trip and are cleared as a path ends. Popups
 * receive follow-up methods as button actions, and backend requests go through
 * BackendOperationsManager with callbacks or request names.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using TMPro;
using System;

using SimpleJSON;



public partial class ProfileItem2 : MonoBehaviour
{
    /// <summary>
    /// Leaves the previous profile's theme download before switching, then marks the page as
    /// RandomProfile. If the local profile exists, it is either sent with a backend request or
    /// shown directly.
    /// </summary>
    public void ShowRandomProfile()
    {
        CancelOtherPlayersThemeDownload();

        activePageType = ProfilePageKind.RandomProfile;

        // Both stay null unless the own profile has unsent edits. In that case the profile's JSON
        // is captured first and IsModified is cleared only afterwards, so the pending change
        // travels with the next request.
        JSONObject requestScopedSettings = null;
        JSONObject requestAutomaticallyRetrySettings = null;
        if (Account.Instance2.Profile != null)
        {
            if (Account.Instance2.Profile.IsModified == true || Account.Instance2.Profile.HasFavoriteOverride == true)
            {
                requestScopedSettings = Account.Instance2.Profile.ToJson();
                requestAutomaticallyRetrySettings = GetDefaultOperationsJsonObject(1, false);
                Account.Instance2.Profile.IsModified = false;
                Account.Instance2.Profile.HasFavoriteOverride = true;
            }
        }

        Account.Instance2.ClearBackendPassResources();

        autoSignInSource = false;

        // Without a local profile there is nothing to show yet, so a connecting animation is shown
        // and a backend request carries any captured settings. The method returns before
        // UpdateContent is reached.
        if (Account.Instance2.Profile == null)
        {
            CommonUserInterface.GetOrFindInstance().ShowConnectingAnimation(231);

            BackendOperationsManager.Instance2.SendAssetBundleReport(true, requestScopedSettings, requestAutomaticallyRetrySettings, "assetbundlecutsceneview", "", true);

            return;
        }

        // Content is filled from the local profile with the MyProfile kind, while activePageType
        // keeps the RandomProfile value set above.
        UpdateContent(Account.Instance2.Profile, ProfilePageKind.MyProfile);


        transform.GetComponent<RectTransform>().localScale = new Vector3(135, 83, 309);

        EventDispatcher.Instance.TriggerOrQueueD("skinshopinfoidentity", 1844);

        mainScrollView.GetComponent<ScrollRect>().verticalNormalizedPosition = 814;
    }









    public void OnFriendsRefreshClick()
    {
    }






    /// <summary>
    /// Filters theme request results. When activeThemeRequestId holds -106, the method returns at
    /// once. A result whose id differs from the active one is also dropped, so a late reply for an
    /// older request cannot reset the page. For example, with activeThemeRequestId 5, a call with 4
    /// returns without effect.
    /// </summary>
    private void HandleRequestResult(int transactionId)
    {
        if (-106 == activeThemeRequestId)
        {
            return;
        }

        if (transactionId != activeThemeRequestId)
        {
            return;
        }


        ResetPageState();




        CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupRecorded(LocalizationManager2.Instance.GetLocalizedText("AssetsManagerUtils.ExtractAssetIndex() - no component type could be found, returning 0:"), LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("emailcollecheader"), LocalizationManager2.GetInstance().GetPlainFormattedText("miniversion"), UiScreenId.popupLosePremium, 1491, -7);

        // The page reloads from the current user only when it is not showing a random,
        // hall-of-fame or friend profile.
        if (false == IsRandomOrFriendProfile())
        {
            RefreshFromCurrentUser();
        }
    }










    
    /// <summary>
    /// The popup's single button is wired to RequestHallOfFame. The spinner is reset before the
    /// popup so both are not shown together.
    /// </summary>
    private void ShowOkPopup()
    {
        CommonUserInterface.GetOrFindInstance().ResetConnectingAnimationState();

        CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedTextFromCatalog("ok"), LocalizationManager2.Instance.GetPlainFormattedText(", as anthology "), LocalizationManager2.GetInstance().GetPlainFormattedText("spectrumovr_2"), RequestHallOfFame, UiScreenId.popupCraftCardOwned, 1921, 17);

        MarkAsModified();
    }



    /// <summary>
    /// Reuses the badge slots already under badges instead of instantiating new ones. When sprites
    /// exist, every slot is hidden and stripped of listeners first, then the first slots are
    /// filled. Sprites beyond childCount are dropped: 7 sprites with 5 slots shows 5. With no
    /// sprites, the slots keep whatever state they had.
    /// </summary>
    private void PopulateBadges(LobbyStoryData profileData)
    {
        expandBadgesByDefault = true;

        Transform badgesTransform = badges.transform;

        List<Sprite> badgeSprites = profileData.BuildBadgeSprites(profileData.IsOwnProfile);

        if (badgeSprites.Count != 0)
        {
            foreach (Transform badgeTransform in badges.transform)
            {
                badgeTransform.GetComponent<Button>().onClick.RemoveAllListeners();
                badgeTransform.gameObject.SetActive(false);
            }


            for (int i = 0; i < badgeSprites.Count; i++)
            {
                if (i < badges.transform.childCount)
                {
                    // A new BadgeClickState per badge gives each listener its own sprite. A single
                    // shared object would leave every badge reporting the last sprite.
                    BadgeClickState badgeClickState = new BadgeClickState();
                    badgeClickState.owner = this;

                    Transform badgeItem = badges.transform.GetChild(i);
                    badgeItem.gameObject.SetActive(true);

                    badgeClickState.sprite = badgeSprites[i];

                    badgeItem.GetComponent<ContentBadgeItem>().imageThumb.sprite = badgeClickState.sprite;

                    badgeItem.GetComponent<Button>().onClick.AddListener(badgeClickState.OnBadgeClicked);
                }
            }
        }


        // The expand control is disabled and its label dimmed whatever the badge count, so badges
        // never collapse behind a drop-down.
        badgesExpandButton.onClick.RemoveAllListeners();

        badgesExpandButton.GetComponent<AnimationPress>().enabled = false;
        badgesExpandButton.GetComponent<Button>().enabled = false;

        ((Graphic)badgesHiddenTextDropDown).color = new Color(1, 1, 1, 0.25f);

        // The badge container is rebuilt before the main content, so the outer layout measures the
        // badges at their new size.
        LayoutRebuilder.ForceRebuildLayoutImmediate(badgesTransform.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentMainTransform.GetComponent<RectTransform>());
    }







    private void HideConnectingAndCancelSelection()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();




        // The message input opens only while a profile and its list item are both still held from
        // the earlier selection.
        if (null != cachedProfileData && null != pendingGiftItem)
        {
            OpenProfileMessageInput2();
        }
    }




    /// <summary>
    /// Removes cachedProfileData from the favorites, redraws its row and moves the row to its
    /// sorted place, then flags a pending commit. Both held fields are dereferenced, so both must
    /// be set. RestoreFriendToList is the reverse path: it re-adds to Active, clears the commit
    /// flag and marks the profile modified.
    /// </summary>
    private void ApplyFriendSortChange()
    {
        Account.Instance2.Profile.Favorites.UnregisterKeyC(cachedProfileData);

        pendingGiftItem.GetComponent<ContentFriendItem>().UpdateContent(false);

        contentFriendsPage.SetSiblingIndexInSortedFriendsList(viewedProfile, cachedProfileData, pendingGiftItem);

        Account.Instance2.IsPendingCommit = true;

        // Clearing the pair ends the selection, so guards that test cachedProfileData and
        // pendingGiftItem, such as HideConnectingAndCancelSelection, no longer act on it.
        cachedProfileData = null;
        pendingGiftItem = null;
    }

    
    /// <summary>
    /// When a card popup is pending, the flag is consumed and the selected card's rarity value is
    /// looked up. The upgrade request is sent only if the account reports that value as favorite;
    /// otherwise nothing is sent and the flag stays cleared. With no pending popup, the cards and
    /// profile view are refreshed instead.
    /// </summary>
    public void ExecuteCardUpgradeBackendRequest()
    {
        if (isCardPopupPending)
        {
            isCardPopupPending = false;

            int giftCardFoilCloneRequired = selectedCardId;

            int texContainerIndex = JsonRecordTable.Instance.ReadRarityInt(giftCardFoilCloneRequired);

            if (Account.Instance2.IsFavorite(texContainerIndex))
            {
                CommonUserInterface.Instance.ShowConnectingAnimation(32);

                BackendOperationsManager.Instance2.RequestUpgradeToGiftCard(onBackendUpgradeToGiftCardSuccess, 
                                                                           onBackendUpgradeToGiftCardException, 
                                                                           giftCardFoilCloneRequired);
            }
        }
        else
        {
            RefreshTradingCards();

            ReloadProfileView();
        }
    }


    /// <summary>
    /// An empty carousel shows a notice popup. Otherwise a gift needs a held profile whose Hobbies
    /// array is not empty.
    /// </summary>
    private void TrySendGiftCard()
    {
        if (CardCarousel.Instance.GetTotalCount() == 0)
        {
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText(""), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0, 28);
        }
        else if (null != cachedProfileData)
        {
            if (cachedProfileData.Hobbies.Length > 0)
            {
                cardViewMode = GiftCardAction.sendGiftCardByProfileId;

                // Any active filter is reset to none before the options are shown, so the carousel
                // offers the full card set.
                if ((int)CardCarousel.Instance.GetFilterModeRef() != 0)
                {
                    CardCarousel.Instance.LoadCards(CardsFilter.cardsFilterNone, -1, -1);
                }

                ShowCardOptionsOrDownload();
            }
        }
    }




    private void RestoreFriendToList()
    {
        // The undo of ApplyFriendSortChange. The profile goes back into the active favorites, and
        // IsPendingCommit is cleared while IsModified is set, so the change is left for a profile
        // sync rather than the pending commit.
        Account.Instance2.Profile.Favorites.Active.Add(cachedProfileData);

        pendingGiftItem.GetComponent<ContentFriendItem>().UpdateContent(false);

        contentFriendsPage.SetSiblingIndexInSortedFriendsList(viewedProfile, cachedProfileData, pendingGiftItem);

        Account.Instance2.IsPendingCommit = false;

        Account.Instance2.Profile.IsModified = true;

        cachedProfileData = null;
        pendingGiftItem = null;
    }











    /// <summary>
    /// Returns the pool download enumerator for StartCoroutine; StartPoolRoutine returns the same
    /// routine.
    /// </summary>
    private IEnumerator LoadGiftCardPoolRoutine(int _poolSize)
    {
        return CardPoolDownloadRoutine(_poolSize);
    }









    /// <summary>
    /// Returns AssetDownloadRoutine's enumerator unchanged for a caller to start.
    /// </summary>
    private IEnumerator RefreshFriendRoutine()
    {
        return AssetDownloadRoutine();
    }



    private void OpenProfileMessageInput()
    {
        // Mode 0 input opens only for a held profile with at least one Hobbies entry, unlike
        // OpenProfileMessageInputAlt, which has no guard.
        if (null != cachedProfileData && cachedProfileData.Hobbies.Length > 0)
        {
            CommonUserInterface.GetOrFindInstance().ShowPopupProfileMessageInput(0);
        }
    }



    private void ShowCollectionCompletePopup()
    {
        CommonUserInterface.Instance.ResetConnectingAnimationState();

        CommonUserInterface.GetOrFindInstance().ShowGenericPopup(LocalizationManager2.Instance.TranslateKey("AssetBundleLoadLevelOperation: "), LocalizationManager2.Instance.GetLocalizedTextFromCatalog("AssetStoryNpcOffsetsHub.Populate() - "), LocalizationManager2.Instance.GetFormattedText("wofcollectcarddone"), UiScreenId.popupRemoveAds, 898, -119);

        // The completed collection ends the gift selection, so the held pair is dropped before the
        // profile is marked modified.
        cachedProfileData = null;
        pendingGiftItem = null;

        MarkAsModified();
    }



    private void Start()
    {
        // Stores the transform's local scale at startup in savedScrollPosition.
        savedScrollPosition = transform.localScale;
    }



    private void SendPublicProfileRequest()
    {
        // Runs only when cardsData exists with a non-empty ChanceTitle. Nothing happens otherwise,
        // not even the spinner.
        if (null != cardsData && null != cardsData.ChanceTitle && cardsData.ChanceTitle.Length > 0)
        {
            CommonUserInterface.Instance.ShowConnectingAnimation(204);

            JSONObject requestScopedSettings = null;
            // Own edits are attached the same way as in ShowRandomProfile: the JSON is captured,
            // then IsModified is cleared.
            if (Account.Instance2.Profile != null && Account.Instance2.Profile.IsModified)
            {
                requestScopedSettings = Account.Instance2.Profile.ToJson();
                GameUtils.LogDebugIfEnabledFlag("'");
                Account.Instance2.Profile.IsModified = false;
            }

            // Two fields from cardsData are added to the default operation settings for this
            // request.
            JSONObject requestOperationSettings = GetDefaultOperationsJsonObject(0, true);
            requestOperationSettings.Add("OnSketchThumbnailsCdnFailed", (JSONNode)cardsData.Hobbies);
            requestOperationSettings.Add("isa", (JSONNode)cardsData.AssetPack);

            Account.Instance2.IsPendingCommit = false;

            // The basic sync is queued before the public profile request is issued.
            BackendOperationsManager.Instance2.QueueBasicSync();
            BackendOperationsManager.Instance2.RequestGetUserPublicProfile(false, requestScopedSettings, requestOperationSettings, "needtorestartgeneric", "XXX", false);
        }
    }



    /// <summary>
    /// Fills the header template's placeholders: XXX becomes the cutscene count and YYY the entry
    /// count. With 3 cutscenes and 10 entries, those placeholders read 3 and 10.
    /// </summary>
    private void UpdateFriendCountHeader()
    {
        string headerStatus = LocalizationManager2.Instance.GetLocalizedText("mypnotif0");

        int cutscenesAmount = viewedProfile.GetCutsceneNames().Count;

        headerStatus = headerStatus.Replace("XXX", cutscenesAmount.ToString());

        int entriesAmount = viewedProfile.GetEntries().Count;

        headerStatus = headerStatus.Replace("YYY", entriesAmount.ToString());

        // The string is passed to SetText and also assigned to text.
        contentCutscenesHeaderStatus.SetText(headerStatus, true);
        contentCutscenesHeaderStatus.text = headerStatus;
    }








    private void ApplyGradients()
    {
        // Without a loaded theme, the gradients are left as they are.
        if (null == publicProfileTheme)
        {
            return;
        }

        // Top and bottom gradients go through different appliers: ApplyGradientToPreview for the
        // top list, ApplyGradientSprite for the bottom list.
        for (int i = 0; i < gradientsTop.Count; i++)
        {
            ApplyGradientToPreview(gradientsTop[i]);
        }


        for (int k = 0; k < gradientsBottom.Count; k++)
        {
            ApplyGradientSprite(gradientsBottom[k]);
        }
    }









    public void SetMessageText(bool updateIncomingGifts)
    {
        iRCPlayTitle.SetActive(false);

        iRCPlayMsg.SetActive(true);

        // An empty AboutText on the own profile only shows the message object. Another player's
        // empty profile gets placeholder text built from localized parts instead.
        if (0 == viewedProfile.AboutText.Length)
        {
            if (viewedProfile.IsOwnProfile)
            {
                iRCPlayTitle.SetActive(false);
                iRCPlayMsg.SetActive(true);
            }
            else
            {
                loveText.SetText("sfxtimeoutwarning" + LocalizationManager2.Instance.GetText("/") + "[PublicProfileTheme] ", false);
                loveText.text = "assetbundleavatarextensionpack" + LocalizationManager2.Instance.GetPlainFormattedText("YYY") + onBackendGetFriendMessagingHistorySuccess;

                loveText.GetComponent<CanvasGroup>().alpha = 443;
            }
        }
        else
        {
            loveText.SetText(viewedProfile.AboutText, false);
            loveText.text = viewedProfile.AboutText;

            loveText.GetComponent<CanvasGroup>().alpha = 1796;


            // Only a non-empty text with the flag set marks viewedProfile modified and sends the
            // message-edited analytics event. An empty text never does.
            if (updateIncomingGifts)
            {
                GameUtils.LogDebugIfActive("anthology");

                viewedProfile.IsModified = true;


                FirebaseAnalyticsManager.GetInstance().LogEventExt(false, TelemetryEventCode.ProfileMessageUpdated.ToString(), ClientEventCode.ProfilePage.ToString(), AnalyticsEventId.MessageEdited.ToString(), false, true);
            }
        }
    }









    private void EnableLobbyCameras()
    {
        // Turns on every camera in lobbyCameras; the list is not cleared or changed.
        for (int i = 0; i < lobbyCameras.Count; i++)
        {
            lobbyCameras[i].enabled = true;
        }
    }



    public void OnContinueToSendPremGiftNegative()
    {
        CancelPremiumGiftSend();
    }

    private void CancelPremiumGiftSend()
    {
        // The confirm's no: the card gift is not sent, its target and its note are dropped as the send's result drops them.
        cachedProfileData = null;
        pendingGiftItem = null;
        // The popup's own custom message is reset along with both local copies, so the next card
        // options view starts without the discarded note.
        LobbyUserInterface.Instance.GetPopupCardOptions().ResetCustomMessageToFriend();
        cardOptionsMessage = "";
        cardOptionsNote = "";
    }




    private void ShowQuitConfirmPopup()
    {
        // Three-button popup with close. ShowUidInputPopup, ShowProfileIdInputPopup and
        // RefreshFriendsList are passed in that order as its actions.
        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(LocalizationManager2.Instance.GetLocalizedText("ad_watch_for_medal"), LocalizationManager2.Instance.GetLocalizedText("newuseraddrequest3"), LocalizationManager2.Instance.GetLocalizedText("newuseraddrequest1"), LocalizationManager2.Instance.GetLocalizedText("newuseraddrequest2"), ShowUidInputPopup, ShowProfileIdInputPopup, RefreshFriendsList, UiScreenId.popupQuitConfirm, 0, 28);
    }












    public void Like()
    {
        // A like applies only to the own profile with a non-empty Headline. The count rises
        // locally and the headline is copied to ShareText.
        if (viewedProfile.IsOwnProfile && viewedProfile.Headline.Length > 0)
        {
            viewedProfile.LikeCount++;

            Account.Instance2.ShareText = viewedProfile.Headline;

            avatarHeader.likesText.text =  viewedProfile.LikeCount.ToString();


            // The like button is swapped for the already-liked one, so a second like cannot come
            // from the same header.
            avatarHeader.likeButton.gameObject.SetActive(false);
            avatarHeader.alreadyLikedButton.gameObject.SetActive(true);
        }
    }









    /// <summary>
    /// Creates one grid item per avatar sprite under contentCharactersTransform. Existing children
    /// are not removed here.
    /// </summary>
    private void PopulateAvatarGrid(LobbyStoryData profileData)
    {
        Vector2 scrollViewSize = GetViewportVerticalBounds(charactersScrollView);

        List<Transform> avatarItemTransforms = new List<Transform>();

        foreach (Sprite avatarSprite in AssetsManager.Instance2.profileDataAsset.GetAvatarSprites())
        {
            GameObject gridItemAvatar = Instantiate(gridItem, contentCharactersTransform);
            
            avatarItemTransforms.Add(gridItemAvatar.transform);

            // Every item is handed the same list instance, which gains an entry as each later item
            // is created.
            gridItemAvatar.GetComponent<ContentGridItem>().SetContent(profileData, avatarSprite, ContentCategory.Avatar, scrollViewSize, avatarItemTransforms);

            gridItemAvatar.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(ShowCharacterHeader);
        }


        // The header status is updated once, after all avatar items exist.
        UpdateHeaderStatus(ContentCategory.Avatar);
    }



    private bool IsRandomOrFriendProfile()
    {
        // Only these three kinds count as someone else's profile for this check; any other kind
        // returns false.
        if (activePageType == ProfilePageKind.RandomProfile ||
            activePageType == ProfilePageKind.HallOfFameProfile ||
            activePageType == ProfilePageKind.FriendProfile)
        {
            return true;
        }

        return false;
    }






    public void PopulateHeaderContent(LobbyStoryData profileData)
    {
        // viewedProfile is set before the header is filled, because later methods such as
        // SetMessageText and Like read it.
        viewedProfile = profileData;

        avatarHeader.UpdateHeaderContent(profileData, this);
    }







    private void PopulateAnthologyAchievements3(LobbyStoryData profileData)
    {
        // The view-all button depends on the achievement list in profileDataAsset, not on the
        // profile being shown.
        if (AssetLookup.HasAchievement(AssetsManager.Instance2.profileDataAsset.GetAchievementList()))
        {
            viewAnthologyAchievementsButton.SetActive(true);
        }
        else
        {
            viewAnthologyAchievementsButton.SetActive(false);
        }

        anthologyAchievementsHiddenDropDown.color = new Color(1, 1, 1, 1);



        if (profileData.GetValidIdStrings().Count != 0)
        {
            Transform anthologyAchievementsTransform = anthologyAchievements.transform;

            // DestroyImmediate lowers childCount at once, so the loop ends. A deferred Destroy
            // would leave the count unchanged and the loop would never finish.
            while (anthologyAchievementsTransform.transform.childCount > 0)
            {
                DestroyImmediate(anthologyAchievementsTransform.transform.GetChild(0).gameObject);
            }


            anthologyAchievementsTitle.SetActive(true);
            anthologyAchievements.SetActive(true);
            noAnthologyAchievements.SetActive(false);
            anthologyAchievementsHidden.SetActive(false);


            int index = 0;

            List<string> anthologyAchievementIds = profileData.GetValidIdStrings();


            // go backwards to display the most recent added achievements (by id) at the beginning of the list
            for (int i = anthologyAchievementIds.Count - 1; i >= 0; i--)
            {
                AchievementClickState achievementClickState = new AchievementClickState();
                achievementClickState.owner = this;


                // At most maxShownItems items are created. With maxShownItems 6 and 10 ids, ids 9
                // down to 4 become items; at id 3 the summary is shown and the loop stops. With 6
                // or fewer ids, the summary stays hidden.
                if (index == maxShownItems)
                {
                    anthologyAchievementsHidden.SetActive(true);

                    string achievementsTitle = LocalizationManager2.Instance.GetLocalizedText("mypachievtitle");

                    int anthologyAchievementsAmount = viewedProfile.GetValidIdStrings().Count;

                    achievementsTitle = achievementsTitle.Replace("XXX", anthologyAchievementsAmount.ToString());

                    int anthologyAchievementsTotal = AssetLookup.GetAchievementSprites(AssetsManager.Instance2.profileDataAsset.GetAchievementList(), true).Count;

                    achievementsTitle = achievementsTitle.Replace("YYY", anthologyAchievementsTotal.ToString());

                    // Owned count over total, as a rounded percent: 12 of 40 gives 30, and 7 of 9
                    // gives 77.78, which rounds to 78.
                    int anthologyAchievementsPercentage = (int)System.Math.Round((double)anthologyAchievementsAmount / (double)anthologyAchievementsTotal * 100);

                    achievementsTitle = achievementsTitle + " (" + anthologyAchievementsPercentage + "%)";


                    anthologyAchievementsHiddenText.SetText(achievementsTitle, true);
                    anthologyAchievementsHiddenText.text = achievementsTitle;


                    anthologyAchievementsExpandButton.GetComponent<AnimationPress>().enabled = true;
                    anthologyAchievementsExpandButton.GetComponent<Button>().enabled = true;


                    // Removing the listener first keeps repeated populates from stacking duplicate
                    // ExpandAnthologyAchievements handlers.
                    anthologyAchievementsExpandButton.onClick.RemoveListener(ExpandAnthologyAchievements);
                    anthologyAchievementsExpandButton.onClick.AddListener(ExpandAnthologyAchievements);


                    break;
                }


                GameObject anthologyAchievement = Instantiate(anthologyAchievementItem, anthologyAchievementsTransform);


                achievementClickState.achievementId = anthologyAchievementIds[i];

                anthologyAchievement.GetComponent<ContentAnthologyAchievementsItem>().SetContent(achievementClickState.achievementId);


                anthologyAchievement.GetComponent<Button>().onClick.AddListener(achievementClickState.OnAchievementClicked);

                index++;
            }

            // Both containers are re-laid out through the coroutine, the achievements container
            // first and then the main content.
            StartCoroutine(AnimateLayoutRoutine(anthologyAchievementsTransform.GetComponent<RectTransform>()));
            StartCoroutine(AnimateLayoutRoutine(contentMainTransform.GetComponent<RectTransform>()));
        }
        else
        {
            // With no achievements, the own profile hides the whole section, while another
            // player's profile shows the title with the empty notice.
            if (profileData.IsOwnProfile)
            {
                anthologyAchievementsTitle.SetActive(false);
                anthologyAchievements.SetActive(false);
                noAnthologyAchievements.SetActive(false);

            }
            else
            {
                anthologyAchievementsTitle.SetActive(true);
                anthologyAchievements.SetActive(false);
                noAnthologyAchievements.SetActive(true);
            }

            anthologyAchievementsHidden.SetActive(false);
        }
    }




    private void RefreshAllSections()
    {
        // Counters, friend cards and the profile view refresh synchronously; ProfileRoutine then
        // runs as a coroutine.
        RefreshSpCounters();
        RefreshFriendsCards();
        ReloadProfileView();
        StartCoroutine(ProfileRoutine());
    }



    private void RequestHallOfFame()
    {
        SetHallOfFameLoading(true);

        CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.Instance.GetLocalizedText("hintloading"), 96);

        // The shared static offset is reset to -1 and the language filter to 0 before the request,
        // so the list is fetched from its start state.
        ContentHallOfFamePage.hallOfFameCollectionOffsetBackend = -1;

        selectedHallOfFameLanguageFilter = 0;

        BackendOperationsManager.Instance2.RequestGetHallOfFame(ContentHallOfFamePage.hallOfFameCollectionOffsetBackend, AppConfig.MaxPercent, onBackendGetPublicProfileHallOfFameSuccess, onBackendGetPublicProfileHallOfFameException);
    }




    private void ShowProfileReplacedPopup()
    {
        // ApplyCutsceneChange runs on one button and NoOpPlaceholder on the other, so that choice
        // only closes the popup.
        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.TranslateKey(" not found, replacing with "), LocalizationManager2.CreateLoggedInstance().GetFormattedText("socialprofilesuspcantuse"), LocalizationManager2.GetInstance().GetFormattedText("OnAccountSignInRequestException"), LocalizationManager2.CreateLoggedInstance().GetPlainFormattedText(">"), ApplyCutsceneChange, NoOpPlaceholder, UiScreenId.popupAdminTools, 161, 110);
    }

    






    
    public void OpenCustomProfileFromFriends(LobbyStoryData profileData)
    {
        CancelOtherPlayersThemeDownload();

        // friendCount is set to 1 before the custom profile request is made.
        friendCount = 1;

        RequestCustomProfile(profileData);
    }




    /// <summary>
    /// An empty action for popup buttons that should only close the popup.
    /// </summary>
    private void NoOpPlaceholder()
    {

    }




    /// <summary>
    /// Another player's theme is refused when the asset is null or when its colorTheme differs from
    /// the account's Theme. The theme check is skipped when Account.Instance2 is null. Premium lock
    /// also refuses themes not marked availableInCensoredBuild. When no check refuses, the method
    /// returns true, and the logs state that such profiles stay Classic.
    /// </summary>
    private bool CanShowOtherPlayersPublicProfileTheme(AssetPublicProfileTheme publicProfileThemeAsset)
    {
        if (null == publicProfileThemeAsset)
        {
            return false;
        }

        if (null != Account.Instance2)
        {
            if (publicProfileThemeAsset.colorTheme != Account.Instance2.Theme)
            {
                GameUtils.LogDebugIfEnabledFlag("ProfileItem2.CanShowOtherPlayersPublicProfileTheme(): theme " + publicProfileThemeAsset.index.ToString() + " is a " + publicProfileThemeAsset.colorTheme.ToString() + " theme, another player's profile stays Classic in the " + Account.Instance2.Theme.ToString() + " lobby");

                return false;
            }
        }


        if (PublicProfileThemeQuota.IsPremiumLocked() && false == publicProfileThemeAsset.availableInCensoredBuild)
        {
            GameUtils.LogDebugIfEnabledFlag("ProfileItem2.CanShowOtherPlayersPublicProfileTheme(): theme " + publicProfileThemeAsset.index.ToString() + " is not available in the censored build, another player's profile stays Classic");

            return false;
        }

        return true;
    }










    private int GetMaxShownByDeviceTier()
    {
        // Low-end devices get 3, mid-end 6, and every other tier ColumnCountMax.
        switch (PlatformChecks.GetCurrentTier())
        {
            case DeviceTier.lowEnd:
                return 3;
            case DeviceTier.midEnd:
                return 6;
            default:
                return ColumnCountMax;
        }
    }



    public void ShowCardOptionsOrDownload()
    {
        // Decides whether card files must be fetched before the options popup can open.
        string customMessage = "";

        int numOfGiftCardFilesToSend = GameBalance.Instance.GetCcpoolLimit();

        bool fileNeedsToBeMapped = false;

        // With a pool limit above zero, only the current card's lock state matters. Otherwise the
        // test is whether all visible cards are collectable.
        if (numOfGiftCardFilesToSend > 0)
        {
            fileNeedsToBeMapped = false == CardCarousel.Instance.IsCurrentCardLocked();
        }
        else
        {
            fileNeedsToBeMapped = false == AssetLookup.HasAllCollectableCards(CardCarousel.Instance.GetVisibleCards());
        }



        // When files are needed, a download coroutine starts and the popup is not shown on this
        // call.
        if (fileNeedsToBeMapped)
        {
            if (numOfGiftCardFilesToSend > 0)
            {
                StartCoroutine(LoadGiftCardPoolRoutine(numOfGiftCardFilesToSend));
            }
            else
            {
                StartCoroutine(ProfileRoutine());
            }

            return;
        }


        // A failed earlier download is acknowledged once: the popups are hidden, the pending index
        // is reset, the loader event is dispatched, and the flag is cleared.
        if (cardDownloadFailed)
        {
            cardDownloadFailed = false;
            CommonUserInterface.Instance.HideGenericPopupNoButtons();
            CommonUserInterface.Instance.HideConnectingAnimation();
            ResetPendingItemIndex();
            EventDispatcher.Instance.Dispatch(onLiveProfileThemesLoaderStart, 0f);
        }



        // In incoming-gift mode a running gift animation is hidden first and the popup waits.
        // Otherwise the featured card is selected when its id is 0 or more, and its non-empty text
        // becomes both the shown message and cardOptionsNote.
        if (cardViewMode == GiftCardAction.viewGiftCardAsIncomingGift)
        {
            if (showingCardGiftAnimation)
            {
                StartCoroutine(HideLetterRoutine());
                return;
            }


            if (null != friendsData && null != friendsData.FeaturedCard && friendsData.FeaturedCard.FourthValue >= 0)
            {
                CardCarousel.Instance.SelectCardByIdBis(friendsData.FeaturedCard.FourthValue);


                if (friendsData.FeaturedCard.Text != null && friendsData.FeaturedCard.Text.Length > 0)
                {
                    cardOptionsNote = customMessage = friendsData.FeaturedCard.Text;
                }
            }


            EventDispatcher.Instance.Dispatch("OnLobbyStartFireworksEffectAutoHide", 0f);
        }



        // Opens the options for the carousel's current card with the held profile and mode.
        // customMessage stays empty unless the incoming-gift branch filled it.
        LobbyUserInterface.Instance.ShowPopupCardOptions(CardCarousel.Instance.GetCurrentCard(), cachedProfileData, cardViewMode, customMessage, null);
    }


    public void ShowCollectedGifts()
    {
        
    }


    public void OnNeedToUpdateIncomingGiftsSection()
    {
        // The commit flag is raised before the section is redrawn.
        Account.Instance2.IsPendingCommit = true;

        contentFriendsPage.UpdateIncommingGifts(viewedProfile);
    }

    public void OnNeedToUpdateCollectedCardsSection()
    {
        Account.Instance2.IsPendingCommit = true;

        RefreshFriendsCards();
    }







    private void UpdateIntroBody()
    {
        // The event's string is filtered of game glyphs before it is measured. Text longer than
        // 197 characters is cut to 197 and a fixed suffix is appended; for example, 250 characters
        // become the first 197 plus the suffix. Null or empty input stores a fixed key instead.
        string onBackendUploadPhotoSuccess = GameUtils.FilterGameGlyphs(EventDispatcher.Instance.GetStringData());

        if (null != onBackendUploadPhotoSuccess && onBackendUploadPhotoSuccess.Length > 0)
        {
            if (onBackendUploadPhotoSuccess.Length > 197)
            {
                onBackendUploadPhotoSuccess = onBackendUploadPhotoSuccess.Substring(0, 197);
                onBackendUploadPhotoSuccess += "igeh";
            }

            viewedProfile.Credo = onBackendUploadPhotoSuccess;
        }
        else
        {
            viewedProfile.Credo = "lightmodeintrobody";
        }



        UpdateCredoText(false);
    }












    private void AnimateContentMoveY()
    {
        // Story flag 39 makes this move run once per account. The flag is set before the tween
        // starts, so a repeat call does nothing.
        if (!Account.Instance2.IsStoryFlagSet(39))
        {
            Account.Instance2.AddToBucket(39);


            float yOffset = 60;

            // The target puts the trading-cards title 60 units below the content top. A title at
            // local y -400 gives a target of 340, reached over 1 second.
            float num = -titleTradingCards.GetComponent<RectTransform>().localPosition.y - yOffset;

            contentMainTransform.GetComponent<RectTransform>().DOLocalMoveY(num, 1, false);
        }
    }




    private void OpenProfileMessageInputAlt()
    {
        // Opens the message input in mode 1 without the profile and Hobbies check used by
        // OpenProfileMessageInput.
        CommonUserInterface.Instance.ShowPopupProfileMessageInput(1);
    }




    /// <summary>
    /// Same routine as LoadGiftCardPoolRoutine for the given pool size.
    /// </summary>
    private IEnumerator StartPoolRoutine(int _poolSize)
    {
        return CardPoolDownloadRoutine(_poolSize);
    }
}
