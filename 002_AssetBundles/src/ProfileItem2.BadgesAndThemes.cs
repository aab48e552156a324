/*
 * Runs a set of profile-screen actions for the viewed public profile, with its badges, friends,
 * themes, trading cards, gifts and messages. The badge grid, the friends section and the about
 * text are rebuilt from a LobbyStoryData profile. Backend actions (collecting the daily reward,
 * sending a message) share one pattern: attach the local profile JSON if it is modified, clear its
 * IsModified flag, set Account.Instance2.IsPendingCommit, then call RequestGetUserPublicProfile.
 * Resident profile theme bundles are trimmed against a device-tier cap. Several popup flows pass
 * these methods as button callbacks, so they continue there.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;


public partial class ProfileItem2 : MonoBehaviour
{
    /// <summary>
    /// Puts the about text on the viewed profile from the dispatcher's current string data, after
    /// filtering game glyphs. A null or empty result clears the text. Longer messages are cut to
    /// 256 characters plus "...": a 300-character message becomes its first 256 characters and the
    /// suffix, 259 in all. UpdateLoveText(true) then runs in every case.
    /// </summary>
    private void LoadLoveMessageText()
    {
        string message = GameUtils.FilterGameGlyphs(EventDispatcher.Instance.GetStringData());
        if (message != null && message.Length > 0)
        {
            //keep the about text short
            if (message.Length > 256)
            {
                message = message.Substring(0, 256);
                message += "...";
            }
            viewedProfile.AboutText = message;
        }
        else
        {
            viewedProfile.AboutText = "";
        }
        UpdateLoveText(true);
    }

    /// <summary>
    /// Sets up controls and cleanup as the panel opens. The back button is only touched once the
    /// item is initialized. RestoreCardOptionsAfterReopen runs last, after the fader bundle is
    /// released and the queued event is triggered.
    /// </summary>
    private void OnPanelOpened()
    {
        //back button
        if (initialized)
        {
            closeButton.SetLocalEnabledAlt10(false);
            //show the back button
            closeButton.gameObject.SetActive(true);
        }

        closeButtonCutscenes.SetLocalEnabledAlt10(true);

        // The ambient sound plays only when the account multiplier is exactly 1.
        if (1 == Account.Instance2.Multiplier)
        {
            AudioManager.ResolveInstance().PlayAmbientUnavailable("ok", true, 1998f, true);
        }

        EnableLobbyCameras();
        DisableLobbyCameras();

        AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleCustomFader, -1);

        EventDispatcher.Instance.TriggerOrQueueD("socialgiftcollectinfodone1", 310f);

        RestoreCardOptionsAfterReopen();
    }

    /// <summary>
    /// Sends the daily reward collect request for the given profile. Nothing happens, not even the
    /// connecting animation, when profile is null or its Hobbies value is empty.
    /// </summary>
    public void CollectDailyReward(LobbyStoryData profile)
    {
        if ((null != profile) && (profile.Hobbies.Length > 0))
        {
            CommonUserInterface.Instance.ShowConnectingAnimation(80);

            JSONObject optionalModifiedDataObjectBase = null;
            // The modified local profile rides along with the request as JSON. Its IsModified flag
            // is cleared right away, so a later request does not send the same changes again.
            if (Account.Instance2.Profile != null && Account.Instance2.Profile.IsModified)
            {
                optionalModifiedDataObjectBase = Account.Instance2.Profile.ToJson();
                GameUtils.LogDebugIfActive(">");
                //user data modified
                Account.Instance2.Profile.IsModified = false;
            }

            JSONObject basicRequestParams = GetDefaultOperationsJsonObject(0, false);

            basicRequestParams.Add("spld", profile.Hobbies);

            FirebaseAnalyticsManager.RetrieveInstance().LogEventExt(true, TelemetryEventCode.dailyRwd.ToString(), ClientEventCode.chpStart.ToString(), "collectDailyRewardCalendar", false, false);

            // The pending commit is marked before the request is made, so it is already set when
            // the backend call runs.
            Account.Instance2.IsPendingCommit = true;

            BackendOperationsManager.Instance2.RequestGetUserPublicProfile(false, optionalModifiedDataObjectBase, basicRequestParams, "af_revenue", "layervideo", true);
        }
    }

    /// <summary>
    /// Starts a card upgrade for selectedCardId. The purchase manager is initialized and
    /// isCardPopupPending is set first. The rarity value read for the card then picks the route:
    /// the backend request if the account lists it as a favorite, the web purchase otherwise.
    /// </summary>
    private void InitializeCardUpgrade()
    {
        PurchaseManagerBridge.Instance.GetPurchaseManager().Initialize();

        isCardPopupPending = true;

        int backendId = selectedCardId;

        int sku = JsonRecordTable.Instance.ReadRarityInt(backendId);

        if (Account.Instance2.IsFavorite(sku))
        {
            ExecuteCardUpgradeBackendRequest();
        }
        else
        {
            PurchaseCardUpgradeWeb();
        }
    }

    /// <summary>
    /// Rebuilds the badge grid from the profile's badge sprites. One BadgeContext is shared by
    /// every badge button and by the expand button, so all of them refer to this item and this
    /// profile.
    /// </summary>
    private void RefreshBadges(LobbyStoryData profile)
    {
        BadgeContext context = new BadgeContext();
        context.owner = this;
        context._profile = profile;

        // Build the full localized list of badges the user owns (without mutating the profile).
        var badges = context._profile.BuildBadgeSprites(context._profile.IsOwnProfile);

        // With no badges at all, the else branch hides the title, the grid and the hidden-count
        // note together.
        if (badges.Count != 0)
        {
            badgesHidden.SetActive(true);
            // Tell the user how many badges they own that are not shown in the grid.
            var notFitText = GetCollectedBadgesNoteText(badges);
            badgesHiddenText.SetText(notFitText, true);
            badgesHiddenText.text = notFitText;

            //turn off all badge buttons
            foreach (Transform child in this.badges.transform)
            {
                //remove listeners, so old badges do not affect new behaviour
                child.GetComponent<Button>().onClick.RemoveAllListeners();
                //turn off
                child.gameObject.SetActive(false);
            }

            //activate title and badges grid
            titleBadges.SetActive(true);
            this.badges.SetActive(true);

            for (int j = 0; j < badges.Count; j++)
            {
                // Badges beyond the number of grid children get no slot and are skipped, but the
                // loop keeps counting.
                if (j < this.badges.transform.childCount)
                {
                    BadgeClickHandler handler = new BadgeClickHandler();
                    handler.context = context;

                    var child = this.badges.transform.GetChild(j);

                    child.gameObject.SetActive(true);

                    handler.sprite = badges[j];

                    child.GetComponent<ContentBadgeItem>().imageThumb.sprite = handler.sprite;
                    child.GetComponent<Button>().onClick.AddListener(handler.OnBadgeClicked);
                }

                // When the grid is collapsed, the loop stops after maxShownBadgesItems badges.
                // With a maximum of 6, it breaks at j = 5, once the sixth badge is placed. When
                // expanded, it fills every available child.
                if (!expandBadgesByDefault && j >= maxShownBadgesItems - 1) break;
            }
        }
        else
        {
            //nothing to show, hide the whole badges section
            badgesHidden.SetActive(false);
            titleBadges.SetActive(false);
            this.badges.SetActive(false);
        }

        // Listeners are removed before any are added, so repeated refreshes do not stack handlers
        // on the expand button.
        badgesExpandButton.onClick.RemoveAllListeners();
        if (!expandBadgesByDefault)
        {
            badgesExpandButton.GetComponent<AnimationPress>().enabled = true;
            badgesExpandButton.GetComponent<Button>().enabled = true;
            badgesExpandButton.onClick.AddListener(context.OnBadgeSelected);
            badgesHiddenTextDropDown.color = new Color(1f, 1f, 1f, 1f);
            return;
        }
        badgesExpandButton.GetComponent<AnimationPress>().enabled = false;
        badgesExpandButton.GetComponent<Button>().enabled = false;
        // Grey out the chevron so the button reads as non-pressable in this mode.
        badgesHiddenTextDropDown.color = new Color(1f, 1f, 1f, 0.25f);
    }


    /// <summary>
    /// Releases resident public profile themes while more of them are loaded than the device cap allows.
    /// Never releases the selected, the previewed, the bright or the dark theme; themes missing from the
    /// resident list go first, then the listed ones in their list order.
    /// </summary>
    /// <param name="selectedIndex">Theme the profile is set to</param>
    /// <param name="previewIndex">Theme being previewed (may be equal to selectedIndex)</param>
    private void TrimResidentThemes(int selectedIndex, int previewIndex)
    {
        // Without an assets manager there is nothing to trim.
        if (null == AssetsManager.Instance2)
        {
            return;
        }

        List<AssetPublicProfileTheme> themeAssets = AssetsManager.Instance2.publicProfileThemeAssets;
        int brightIndex = GetStoredThemeIndex(ThemeVariant.bright);
        int darkIndex = GetStoredThemeIndex(ThemeVariant.dark);
        int cap = GetMaxShownByDeviceTier();

        // Null slots in the asset list are neither counted as resident nor offered for release.
        // Only the non-protected indices become candidates.
        List<int> candidates = new List<int>();
        int residentCount = 0;
        for (int i = 0; i < themeAssets.Count; i++)
        {
            if (null != themeAssets[i])
            {
                residentCount++;
                int index = themeAssets[i].index;
                if (index != selectedIndex && index != previewIndex && index != brightIndex && index != darkIndex)
                {
                    candidates.Add(index);
                }
            }
        }

        // Nothing is released while the resident count is within the cap, even if candidates
        // exist.
        if (residentCount <= cap)
        {
            return;
        }

        // Candidates missing from residentThemeIds go first, then listed ones in list order.
        // Example: resident indices 1, 2, 5, 7, 9 and cap 3, with selected and preview 2, bright
        // 1, dark 9. The candidates are 5 and 7. If residentThemeIds is [5], the order is 7, then
        // 5. Both are released, and the count drops from 5 to 3.
        List<int> trimOrder = new List<int>();
        for (int i = 0; i < candidates.Count; i++)
        {
            if (!residentThemeIds.Contains(candidates[i]))
            {
                trimOrder.Add(candidates[i]);
            }
        }
        for (int i = 0; i < residentThemeIds.Count; i++)
        {
            if (candidates.Contains(residentThemeIds[i]) && !trimOrder.Contains(residentThemeIds[i]))
            {
                trimOrder.Add(residentThemeIds[i]);
            }
        }

        int released = 0;
        // The loop stops as soon as the count reaches the cap. If the candidates run out first,
        // the count stays above the cap, because protected themes are never released.
        for (int i = 0; i < trimOrder.Count && residentCount > cap; i++)
        {
            GameUtils.LogDebugIfEnabledFlag("ProfileItem2.TrimResidentPublicProfileThemes(): theme " + trimOrder[i].ToString() + " released (" + residentCount.ToString() + " resident, cap " + cap.ToString() + ")");
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundlePublicProfileTheme, trimOrder[i]);
            // Keeps residentThemeIds in step with what is actually loaded, so later trims do not
            // pick an index that is already gone.
            residentThemeIds.Remove(trimOrder[i]);
            residentCount--;
            released++;
        }

        // The unused-asset unload runs only after at least one release.
        if (released > 0)
        {
            UnloadUnusedAssetsAfterPublicProfileThemeTrim();
        }
    }

    /// <summary>
    /// Refreshes the badge section and starts ProfileRoutine, but only for another player's
    /// profile. On the own profile this call does nothing.
    /// </summary>
    public void RequestBadgeRefresh()
    {
        if (!viewedProfile.IsOwnProfile)
        {
            PrepareBadgeRefresh();
            OnNeedToUpdatedBadgesSection();
            StartCoroutine(ProfileRoutine());
        }
    }

    /// <summary>
    /// Hides the connecting animation first, so it is gone whether the popup or the hall of fame
    /// follows. With no anthologies it shows a notice instead.
    /// </summary>
    private void OpenHallOfFame()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        if (Account.Instance2.Anthologies.Count == 0)
        {
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("socialhalloffamemissing"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
            return;
        }
        ShowHallOfFame();
    }

    /// <summary>
    /// Handles a failed card asset download. If the failure flag is set and the carousel's current
    /// card passes IsCurrentCardLocked, it simply goes on to show the card.
    /// </summary>
    private void OnCardDownloadFailed()
    {
        if (cardDownloadFailed && CardCarousel.Instance.IsCurrentCardLocked())
        {
            GameUtils.LogDebugIfEnabled("ProfileItem2.OnAllCollectableCardsDownloadFailed(): the pool run failed but the scroll index card is resident, showing");
            ShowCardOptionsOrDownload();
            return;
        }
        //sometimes we miss one or two assets, no one will notice.. just show
        downloadRetryCount++;
        // Early failures retry silently: each call adds one, and while the count stays below
        // AppConfig.PageSize, ShowCardOptionsOrDownload runs again. At the limit the counter
        // resets to 0, failure analytics are logged, and a popup offers retry or cancel.
        if (downloadRetryCount < AppConfig.PageSize)
        {
            ShowCardOptionsOrDownload();
        }
        else
        {
            CommonUserInterface.Instance.HideConnectingAnimation();
            CommonUserInterface.Instance.HideGenericPopupNoButtons();

            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.cdnActiv.ToString(), ClientEventCode.dldFail.ToString(), AnalyticsEventId.cdnPrfToCrd.ToString(), false, false);

            downloadRetryCount = 0;
            CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("cdnerror"), LocalizationManager2.Instance.GetLocalizedText("retry"), ShowCardOptionsOrDownload, HideConnectingAndCancelSelection, UiScreenId.popupCdnDownloadFailed, 0f, 28);
        }
    }

    /// <summary>
    /// The friend limit depends on whether the account owns the game pass. The UID input opens only
    /// while active favorites are below that limit. A null local profile falls through to the limit
    /// popups.
    /// </summary>
    private void CheckFriendSlots()
    {
        int friendLimit = GameBalance.Instance.GetBlankKeyIntByFlag(Account.Instance2.OwnsGamePass());
        if (Account.Instance2.Profile != null && Account.Instance2.Profile.Favorites.ActiveCount() < friendLimit)
        {
            OpenProfileUidInput();
            return;
        }

        //the friends limit is reached, the hint depends on the game pass
        if (!Account.Instance2.OwnsGamePass())
        {
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("friendsmaxlimitdefault"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
            return;
        }
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("friendsmaxlimitdefaultfp"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
    }

    private void OnStateReset()
    {
    }

    /// <summary>
    /// Shows the friends section for another player's profile. Both the text property and SetText
    /// are assigned. With friends and a zero TotalSlots count, the intro text shows and the count
    /// badge is hidden. A positive count shows the events text with that number.
    /// </summary>
    private void UpdateFriendsSection2(LobbyStoryData profile)
    {
        //no friends section on the own profile
        if (profile.IsOwnProfile)
        {
            friendsTitle.SetActive(false);
            friends.SetActive(false);
            noFriends.SetActive(false);
            return;
        }

        friendsTitle.SetActive(true);
        if (profile.Favorites.HasAnyContent())
        {
            friends.SetActive(true);
            noFriends.SetActive(false);

            int eventsCount = profile.Favorites.TotalSlots();
            if (eventsCount == 0)
            {
                friendsActivityText.text = LocalizationManager2.Instance.GetLocalizedText("socialfriendintro");
                friendsActivityText.SetText(LocalizationManager2.Instance.GetLocalizedText("socialfriendintro"), true);
                friendsEventsCountText.transform.parent.gameObject.SetActive(false);
                return;
            }

            friendsActivityText.text = LocalizationManager2.Instance.GetLocalizedText("socialfriendevents");
            friendsActivityText.SetText(LocalizationManager2.Instance.GetLocalizedText("socialfriendevents"), true);
            friendsEventsCountText.transform.parent.gameObject.SetActive(true);
            friendsEventsCountText.text = profile.Favorites.TotalSlots().ToString();
            return;
        }

        friends.SetActive(false);
        noFriends.SetActive(true);
        friendsActivityText.text = LocalizationManager2.Instance.GetLocalizedText("socialfriendintro");
        friendsActivityText.SetText(LocalizationManager2.Instance.GetLocalizedText("socialfriendintro"), true);
    }

    /// <summary>
    /// Besides showing the popup, clears the cached profile and pending gift and marks the item
    /// modified, so later friend flows start from a clean state.
    /// </summary>
    private void ShowWhatsNewPopup()
    {
        CommonUserInterface.GetOrFindInstance().HideConnectingAnimation();
        CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupRecorded(LocalizationManager2.GetInstance().GetPlainFormattedText("seewhatsnew"), LocalizationManager2.CreateLoggedInstance().GetPlainFormattedText("ShaderFastDefaultUIRTCompositeClient"), LocalizationManager2.CreateLoggedInstance().TranslateKey("avatarcollectionsnotifunselected"), UiScreenId.popupAdsConsent, 1573f, -24);
        cachedProfileData = null;
        pendingGiftItem = null;
        MarkAsModified();
    }

    private void OnSocialPanelClosed()
    {
    }

    /// <summary>
    /// Saves the own profile edits before other players' theme downloads are cancelled and the
    /// pre-close steps run. Focus is dropped last.
    /// </summary>
    public void CloseFocus()
    {
        // What was edited on the own profile goes to the server as the window closes.
        SavePublicProfile(false);
        CancelOtherPlayersThemeDownload();
        PreCloseFocus();
        SetProfileFocus(false);
    }

    /// <summary>
    /// Sends the composed message to the cached friend profile. It needs a cached profile with a
    /// non-empty Hobbies value; otherwise nothing is sent.
    /// </summary>
    public void OnContinueToSendSimpleMessagePositive()
    {
        if (cachedProfileData != null && cachedProfileData.Hobbies.Length > 0)
        {
            CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.Instance.GetLocalizedText("socialmessagesending"), 0);
            LobbyUserInterface.Instance.ShowLetterAppearAnimation(true, "");

            JSONObject optionalModifiedDataObjectBase = null;
            if (Account.Instance2.Profile != null && Account.Instance2.Profile.IsModified)
            {
                optionalModifiedDataObjectBase = Account.Instance2.Profile.ToJson();
                GameUtils.LogDebugIfEnabledFlag("SocialStatsUserPublicProfile.IsModified = false, OnContinueToSendSimpleMessagePositive()");
                Account.Instance2.Profile.IsModified = false;
            }

            JSONObject basicRequestParams = GetDefaultOperationsJsonObject(0, true);
            basicRequestParams.Add("frsmpid", cachedProfileData.Hobbies);

            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.socFriend.ToString(), ClientEventCode.frSendMsg.ToString(), "", false, false);

            //the message goes base64 encoded
            if (cardOptionsMessage.Length > 0)
            {
                basicRequestParams.Add("frsmmsg64", GameUtils.EncodeBase64Utf8(cardOptionsMessage));
            }
            else
            {
                basicRequestParams.Add("frsmmsg64", GameUtils.EncodeBase64Utf8("Error."));
            }

            Account.Instance2.IsPendingCommit = true;
            // A basic sync is queued before the message request is made, with success and failure
            // going to the two message callbacks.
            BackendOperationsManager.Instance2.QueueBasicSync();
            BackendOperationsManager.Instance2.RequestGetUserPublicProfile(false, optionalModifiedDataObjectBase, basicRequestParams, onBackendRequestSendMessageSuccess, onBackendRequestSendMessageException, false);
        }
    }

    /// <summary>
    /// Shows the generic backend error popup, then drops the cached friend profile and pending gift
    /// and marks the item modified.
    /// </summary>
    private void ShowBackendErrorPopup3()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupBackendError, 0f, 28);
        cachedProfileData = null;
        pendingGiftItem = null;
        MarkAsModified();
    }

    /// <summary>
    /// Applies a finished card upgrade: selectedCardId is removed from the account's trading cards,
    /// a commit is marked, and the card list is rebuilt.
    /// </summary>
    private void ApplyCardUpgradeResult()
    {
        int cardId = selectedCardId;
        Account.Instance2.RemoveTradingCard(cardId);
        Account.Instance2.IsPendingCommit = true;
        RefreshTradingCards();
    }

    /// <summary>
    /// Fades out the chat page. It returns to the friend options only when the upgrade offer was
    /// not showing and both the cached profile and the pending gift are still set. The offer flag
    /// is cleared afterwards, so the next back press is not affected.
    /// </summary>
    public void OnFriendsMessageHistoryBackButtonClick()
    {
        FadeOut(contentChatPage.gameObject);
        //back to the friend options, unless the upgrade offer was shown
        if (!ContentChatPage.showingUpgradeToFriendsPlus && cachedProfileData != null && null != pendingGiftItem)
        {
            ShowFriendOptions(cachedProfileData, pendingGiftItem);
        }
        ContentChatPage.showingUpgradeToFriendsPlus = false;
    }

    /// <summary>
    /// Looks up the product and price entry for selectedCardId through the same rarity value and
    /// SKU. It returns a built label when the entry allows it, "USD " plus the suffix otherwise,
    /// and an empty string when either lookup is null.
    /// </summary>
    public string GetCardUpgradeLocalizedCostData()
    {
        int cardId = selectedCardId;
        LocalizedTextResolver productData = PurchaseManagerBridge.Instance.GetPurchaseManager().GetProductData(GameBalance.Instance.GetCuskuById(JsonRecordTable.Instance.ReadRarityInt(cardId)));
        ProductInfo priceInfo = EntryRanking.Instance.FindEntryByNameAlpha(GameBalance.Instance.GetCuskuById(JsonRecordTable.Instance.ReadRarityInt(cardId)));
        if (productData != null && priceInfo != null)
        {
            if (priceInfo.CanShowCoverCard())
            {
                return priceInfo.BuildRubLabel();
            }
            return "USD " + priceInfo.Suffix;
        }
        GameUtils.LogDebugIfOn("ProfileItem2.GetCardUpgradeLocalizedCostData() - productData is null.");
        return "";
    }

    /// <summary>
    /// Checks run in order: no parts, suspended profile, then an empty card carousel. Each shows
    /// its own popup and stops.
    /// </summary>
    public void OnSendGiftByUID()
    {
        if (Account.Instance2.HasNoParts())
        {
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("socialprivatenogiftcardsend"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
            return;
        }
        if (Account.Instance2.Profile.IsOff)
        {
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("socialprofilesuspcantuse"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
            return;
        }
        if (CardCarousel.Instance.GetTotalCount() == 0)
        {
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText(""), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
            return;
        }
        //first gift: show the tutorial hint once
        if (!Account.Instance2.IsStoryFlagSet(28))
        {
            Account.Instance2.AddToBucket(28);
            CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("newtutorialgifts"), LocalizationManager2.Instance.GetLocalizedText("continue"), ResetCardOptionsState2, UiScreenId.popupTools, 0f, 28);
            return;
        }
        ResetCardOptionsState2();
    }

    /// <summary>
    /// Updates the hide state of every top-match item under both parents, except the given
    /// transform.
    /// </summary>
    private void RefreshTopMatchHideStates(Transform except)
    {
        foreach (Transform item in topMatchOngoingItemsParent.transform)
        {
            if (item != except)
            {
                item.GetComponent<ContentTopMatchItem>().UpdateHideState();
            }
        }
        foreach (Transform item in topMatchItemsParent.transform)
        {
            if (item != except)
            {
                item.GetComponent<ContentTopMatchItem>().UpdateHideState();
            }
        }
    }

    /// <summary>
    /// The message fills the {card} and {gems} placeholders of text 1391. GetExcst() == 1 selects
    /// text 1393 instead of 1392 for the days line. The days value is read for the clamped slot
    /// index. Confirm goes to TryCraftCard, cancel to ResetThemeIndex.
    /// </summary>
    private void ShowCraftConfirmPopup(int cardId)
    {
        int slotIndex = GetClampedSlotIndex(cardId);
        string message = LocalizationManager2.Instance.GetLocalizedTextById(1391).Replace("{card}", FormatCardNameItalic(cardId)).Replace("{gems}", AppConfig.Asset2EmojiIndex108 + " " + GetExchangeGiftPoints(cardId).ToString());

        int daysTextId = 1392;
        if (GameBalance.Instance.GetExcst() == 1)
        {
            daysTextId = 1393;
        }
        message = message + "\n\n" + Localization.GetDaysText(daysTextId, GameBalance.Instance.GetExcdValue(slotIndex));

        GameUtils.LogDebugIfEnabledFlag("ProfileItem2: craft confirm popup (diamonds) for card " + cardId.ToString());
        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("confirmtitle"), message, LocalizationManager2.Instance.GetLocalizedTextById(1389), LocalizationManager2.Instance.GetLocalizedText("cancel"), TryCraftCard, ResetThemeIndex, UiScreenId.popupCraftCardConfirm, 0.25f, 28);
    }

    /// <summary>
    /// Parses the number between the prefix and "id". Example: "achieva12id3" becomes "a12id3",
    /// then "a12", then "12", so the result is 12. A missing "id" or non-numeric text throws inside
    /// the try and yields 0. achievementId must not be null, since StartsWith is called outside the
    /// try.
    /// </summary>
    public int GetAnthologyIndexFromAchievementId(string achievementId)
    {
        if (achievementId.StartsWith("achiev"))
        {
            achievementId = achievementId.Replace("achiev", "");
        }

        int anthologyIndex = 0;
        try
        {
            anthologyIndex = int.Parse(achievementId.Substring(0, achievementId.IndexOf("id")).Replace("a", ""));
        }
        catch (Exception e)
        {
            anthologyIndex = 0;
            GameUtils.LogException3(e);
        }
        return anthologyIndex;
    }

    private void OpenProfileUidInput()
    {
        CommonUserInterface.Instance.ShowPopupProfileUIDInput(0);
    }

    private void OnBadgesCleared()
    {
    }

    /// <summary>
    /// Opens the theme picker for the account's theme variant. A preview that fails
    /// ValidateRibbonsStrict has its bundle destroyed and a popup shown. A missing preview, an
    /// empty theme list or a missing page each stop the flow too.
    /// </summary>
    private void OpenProfileThemePicker()
    {
        ThemeVariant variant = Account.Instance2.Theme;
        AssetPublicProfileThemePreview preview = AssetLookup.FindPublicProfileThemePreviewSkippingFirst(AssetPublicProfileThemePreview.GetDarkPartOffset(variant));

        if (null != preview && !preview.ValidateRibbonsStrict())
        {
            GameUtils.LogDebugIfEnabled(string.Concat("importanttitle", preview.index.ToString(), ""));
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundlePublicProfileThemePreview, preview.index);
            CommonUserInterface.GetOrFindInstance().ShowGenericPopup(LocalizationManager2.CreateLoggedInstance().GetText("BackendRequestType.basicSync, exception, failing safe:"), LocalizationManager2.Instance.GetText("votes"), LocalizationManager2.CreateLoggedInstance().TranslateKey("folder init done, cleaning failed cache entries: "), UiScreenId.popupOfferwallConvertDone, 907f, -53);
            return;
        }

        if (null == preview)
        {
            GameUtils.LogDebugIfEnabled("-" + variant.ToString() + "off");
            CommonUserInterface.Instance.ShowOneButtonPopupPlain(LocalizationManager2.CreateLoggedInstance().GetText("cutsceneoptionstitle"), LocalizationManager2.Instance.GetText("hd"), LocalizationManager2.Instance.GetPlainFormattedText("null"), UiScreenId.popupThemeMissing, 208f, 23);
            return;
        }

        if (preview.themes.Count == 0)
        {
            GameUtils.LogDebugIfEnabled("accountSuspended" + variant.ToString() + "/");
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("CHECKSUM"), LocalizationManager2.GetInstance().GetFormattedText("continue"), LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog(""), UiScreenId.popupThemeEmpty, 1608f, -14);
            return;
        }

        if (null == contentProfileThemesPage)
        {
            GameUtils.LogDebugIfOn("");
            return;
        }

        // Starts a fresh preview session. currentThemeIndex stays -1 when there is no local
        // profile. The page and cutscene state are reset before the page fades in.
        hasPreviewSession = true;
        currentThemeIndex = -1;
        if (Account.Instance2.Profile != null)
        {
            currentThemeIndex = Account.Instance2.Profile.GetSlotCount(variant);
        }
        lastLoadedPage = -1;
        isCutscenesLoaded = false;
        cachedRankIndex = 4;
        ResetThemeRequest();
        FadeIn(contentProfileThemesPage.gameObject);
    }
}
