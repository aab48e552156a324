/*
 * Builds and handles the trading-card strip, the favourite-character row, and the card, gift,
 * theme and hint popups of a profile screen, as part of a Unity MonoBehaviour. RebuildTradingCards
 * creates one card item per top-match id of a profile and wires each click to
 * OnWishedCardClickFromMyProfile. That method stores the id in selectedCardId and then picks one
 * popup from flags of viewedProfile, tradability, favourites and the wish list. The popup buttons
 * call other handlers, such as OpenCardUpgradeStore or SendGiftToSelectedUser, that act on that
 * stored id later. OnContinueToSendPremGiftPositive sends a gift by choosing a recipient from
 * cachedProfileData or the current carousel card, which ClearGiftAndMarkModified later resets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class ProfileItem2 : MonoBehaviour
{
    /// <summary>
    /// Asks whether to open the upgrade store. Yes runs OpenCardUpgradeStore, which reads
    /// selectedCardId, so the popup only refers to the right card once selectedCardId has been set;
    /// No runs OnBadgesCleared.
    /// </summary>
    private void ShowMissingGiftCardPopup()
    {
        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("socialtradegiftcardmissingtitle"), LocalizationManager2.Instance.GetLocalizedText("socialtradegiftcardmissingbody"), LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), OpenCardUpgradeStore, OnBadgesCleared, UiScreenId.popupQuitConfirm, 0.15f, 28);
    }

    /// <summary>
    /// Discards every existing card item and recreates the strip from the profile's top-match ids,
    /// so calling it again never duplicates items.
    /// </summary>
    private void RebuildTradingCards(LobbyStoryData profile)
    {
        Transform transform = tradingCards.transform;
        // DestroyImmediate removes the child at once, so childCount drops on each pass; with the
        // deferred Destroy, GetChild(0) would keep returning the same object and the loop would
        // not end.
        while (transform.childCount > 0)
        {
            DestroyImmediate(transform.GetChild(0).gameObject);
        }
        // The scroll view margins are computed once and the same value is handed to every card.
        Vector2 vector = CalculateViewportUpDownMargins(mainScrollView);
        // The tradable ids are read once before the loop and only tested with Contains for each
        // card.
        List<int> list = Account.Instance2.GetTradableIds(profile);
        List<int> list2 = profile.GetTopMatchIds();
        // An empty top-match list hides both the title and the container, so no empty section is
        // left on screen.
        if (list2.Count > 0)
        {
            titleTradingCards.SetActive(true);
            tradingCards.SetActive(true);
            foreach (int num in list2)
            {
                // Each listener captures its own copy of the id, so a click opens the popup for
                // that card rather than for the last one in the list.
                int num2 = num;
                ContentCardItem content = Instantiate(cardItem, transform).GetComponent<ContentCardItem>();
                content.SetContent(num2, profile.IsOwnProfile, vector, false, false);
                content.onCardPressButton.onClick.AddListener(delegate()
                {
                    OnWishedCardClickFromMyProfile(num2);
                });
                // The trade frame animation shows only when all three hold: the profile is flagged
                // as own, its Hobbies value differs from the account's own profile, and the id is
                // tradable. For example, card 12 appearing in both lists on such a profile gets
                // the animated frame.
                if (profile.IsOwnProfile && !Account.Instance2.Profile.Hobbies.Equals(profile.Hobbies) && list.Contains(num2))
                {
                    content.tradingFrameAnimation.gameObject.SetActive(true);
                    // Each animated card receives its own array built from the shared sprite list.
                    content.tradingFrameAnimation.framesSD = AssetsManager.Instance2.profileDataAsset3.tradeMatchSprites.ToArray();
                }
            }
        }
        else
        {
            titleTradingCards.SetActive(false);
            tradingCards.SetActive(false);
        }
        // The strip is rebuilt first and the outer content second, so the outer layout measures
        // the strip at its new size.
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentMainTransform.GetComponent<RectTransform>());
    }

    /// <summary>
    /// Saves the hall of fame scroll position before switching away, so that page can return to the
    /// same place. It then stores the profile as OtherUserProfile and zeroes friendCount before
    /// requesting the profile.
    /// </summary>
    public void OpenCustomProfileFromHallOfFame(LobbyStoryData profile)
    {
        CancelOtherPlayersThemeDownload();
        contentHallOfFamePage.verticalNormalizedPositionHallOfFameScroll = contentHallOfFamePage.hallOfFameScrollView.GetComponent<ScrollRect>().verticalNormalizedPosition;
        Account.Instance2.OtherUserProfile = profile;
        friendCount = 0;
        RequestCustomProfile(profile);
    }

    private void OpenMessagingHistory(LobbyStoryData friendProfile)
    {
        // The connecting animation is shown before the request. The messaging history result or
        // failure arrives in the two callbacks, keyed by the friend's Hobbies value.
        CommonUserInterface.Instance.ShowConnectingAnimation(96);
        BackendOperationsManager.Instance2.RequestGetMessagingHistory(friendProfile.Hobbies, onBackendGetFriendMessagingHistorySuccess, onBackendGetFriendMessagingHistoryException);
    }
    
    public void OnReportProfileClick()
    {
        // Confirmation before reporting. OnReportProfilePositive and OnReportProfileNegative
        // receive the answer.
        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("myprreporttitle"), LocalizationManager2.Instance.GetLocalizedText("myprreportbody"), LocalizationManager2.Instance.GetLocalizedText(""), LocalizationManager2.Instance.GetLocalizedText(""), OnReportProfilePositive, OnReportProfileNegative, UiScreenId.popupQuitConfirm, 0f, 28);
    }

    public void OnWishedCardClickFromMyProfile(int cardId)
    {
        // Stored first because the popup buttons chosen below run later and read selectedCardId
        // instead of receiving the id.
        selectedCardId = cardId;
        string text = "";
        // The header is centred and dimmed. XXX, YYY and ZZZ are replaced by the card's sequence
        // label, its character name and the title of the anthology given by the card's
        // PreviewIndex. The closing tags restore full alpha and left alignment for the text
        // appended after it.
        text = string.Concat(new string[]
        {
            "<align=\"center\"><alpha=#88>",
            LocalizationManager2.Instance.GetLocalizedText("socialcardvolinfonotev2").Replace("XXX", JsonRecordTable.Instance.FormatSequenceLabel(cardId) ?? "").Replace("YYY", "<i>" + AssetLookup.LookupLocalizedText(cardId, "cardschar", LanguageManager.Instance.GetSelectedLanguage()) + "</i>").Replace("ZZZ", "<i>" + AssetLookup.LookupLocalizedText("anthology" + CardCarousel.Instance.FindStatByIdBis(cardId).PreviewIndex.ToString(), "anthologiestitle", LanguageManager.Instance.GetSelectedLanguage()) + "</i>"),
            "<alpha=#FF><align=\"left\">"
        });
        // This branch runs when the profile is flagged as own but its Hobbies value is not the
        // account's own. Every popup in it offers friend, gift-target or send actions, with
        // NoOpHandler on close.
        if (viewedProfile.IsOwnProfile && !viewedProfile.Hobbies.Equals(Account.Instance2.Profile.Hobbies))
        {
            string text2 = JsonRecordTable.Instance.LocalizedCardsTitle(cardId);
            string text3 = "";
            // An empty nickname is replaced by the localized short profile title in angle
            // brackets.
            if (viewedProfile.Nickname.Length == 0)
            {
                text3 = "<" + LocalizationManager2.Instance.GetLocalizedText("profilenametitleshort") + ">";
            }
            else
            {
                text3 = viewedProfile.Nickname;
            }
            // For a tradable card the body uses the match text and the right button always sends
            // the gift. The left button sets the gift target when the profile is an active
            // favourite, and sends a friend request otherwise.
            if (Account.Instance2.GetTradableIds(viewedProfile).Contains(cardId))
            {
                if (Account.Instance2.Profile.Favorites.ContainsActiveEntry(viewedProfile))
                {
                    CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(text2, text + "\n\n" + LocalizationManager2.Instance.GetLocalizedText("onwishcardclickbodymatch").Replace("XXX", "<i>" + text3 + "</i>"), LocalizationManager2.Instance.GetLocalizedText("tradewishcardoption2"), LocalizationManager2.Instance.GetLocalizedText("tradewishcardoption1"), SetGiftTargetToViewedProfile, SendGiftToSelectedUser, NoOpHandler, UiScreenId.popupEnergyHint, 0f, 28);
                    return;
                }
                CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(text2, text + "\n\n" + LocalizationManager2.Instance.GetLocalizedText("onwishcardclickbodymatch").Replace("XXX", "<i>" + text3 + "</i>"), LocalizationManager2.Instance.GetLocalizedText("tradewishcardoption0"), LocalizationManager2.Instance.GetLocalizedText("tradewishcardoption1"), OnFriendRequestClick, SendGiftToSelectedUser, NoOpHandler, UiScreenId.popupEnergyHint, 0f, 28);
                return;
            }
            else
            {
                // For a non-tradable card there are four outcomes. A favourite whose card is
                // wished gets gift target plus send; a favourite alone gets only gift target; a
                // wished card alone gets friend request plus send; neither gets only friend
                // request. The send option therefore appears only when the account wishes for the
                // card.
                if (Account.Instance2.Profile.Favorites.ContainsActiveEntry(viewedProfile))
                {
                    if (Account.Instance2.IsWished(cardId))
                    {
                        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(text2, text + "\n\n" + LocalizationManager2.Instance.GetLocalizedText("onwishcardclickbody").Replace("XXX", "<i>" + text3 + "</i>"), LocalizationManager2.Instance.GetLocalizedText("tradewishcardoption2"), LocalizationManager2.Instance.GetLocalizedText("tradewishcardoption1"), SetGiftTargetToViewedProfile, SendGiftToSelectedUser, NoOpHandler, UiScreenId.popupEnergyHint, 0f, 28);
                        return;
                    }
                    CommonUserInterface.Instance.ShowGenericPopupTwoOverride(text2, text + "\n\n" + LocalizationManager2.Instance.GetLocalizedText("onwishcardclickbody").Replace("XXX", "<i>" + text3 + "</i>"), LocalizationManager2.Instance.GetLocalizedText("tradewishcardoption2"), SetGiftTargetToViewedProfile, NoOpHandler, UiScreenId.popupEnergyHint, 0f, 28);
                    return;
                }
                if (Account.Instance2.IsWished(cardId))
                {
                    CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(text2, text + "\n\n" + LocalizationManager2.Instance.GetLocalizedText("onwishcardclickbody").Replace("XXX", "<i>" + text3 + "</i>"), LocalizationManager2.Instance.GetLocalizedText("tradewishcardoption0"), LocalizationManager2.Instance.GetLocalizedText("tradewishcardoption1"), OnFriendRequestClick, SendGiftToSelectedUser, NoOpHandler, UiScreenId.popupEnergyHint, 0f, 28);
                    return;
                }
                CommonUserInterface.Instance.ShowGenericPopupTwoOverride(text2, text + "\n\n" + LocalizationManager2.Instance.GetLocalizedText("onwishcardclickbody").Replace("XXX", "<i>" + text3 + "</i>"), LocalizationManager2.Instance.GetLocalizedText("tradewishcardoption0"), OnFriendRequestClick, NoOpHandler, UiScreenId.popupEnergyHint, 0f, 28);
                return;
            }
        }
        else
        {
            // This branch covers profiles not flagged as own and flagged-own profiles whose
            // Hobbies value matches the account's own profile.
            string text4 = JsonRecordTable.Instance.LocalizedCardsTitle(cardId);
            if (!viewedProfile.IsOwnProfile)
            {
                // When social data is ready, the body gains a card tooltip and the craft button is
                // offered if HasAvailableCards holds; the remove-wish button is always offered.
                // When it is not ready, only remove is offered, without the tooltip, on a
                // different screen id.
                if (IsSocialDataReady())
                {
                    string text5 = text + "\n\n" + LocalizationManager2.Instance.GetLocalizedText("onwishcardclickbodyplayer") + "\n\n" + BuildCardTooltip(cardId);
                    if (HasAvailableCards(cardId))
                    {
                        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(text4, text5, LocalizationManager2.Instance.GetLocalizedTextById(1389), LocalizationManager2.Instance.GetLocalizedText("socialremovewishedcard"), OnCraftCardClick, ConfirmCardBreak, OnGenericDoNothing, UiScreenId.popupCraftCardInfo, 0f, 28);
                        return;
                    }
                    CommonUserInterface.Instance.ShowGenericPopupTwoOverride(text4, text5, LocalizationManager2.Instance.GetLocalizedText("socialremovewishedcard"), ConfirmCardBreak, OnGenericDoNothing, UiScreenId.popupCraftCardInfo, 0f, 28);
                    return;
                }
                else
                {
                    CommonUserInterface.Instance.ShowGenericPopupTwoOverride(text4, text + "\n\n" + LocalizationManager2.Instance.GetLocalizedText("onwishcardclickbodyplayer"), LocalizationManager2.Instance.GetLocalizedText("socialremovewishedcard"), ConfirmCardBreak, OnGenericDoNothing, UiScreenId.popupEnergyHint, 0f, 28);
                    return;
                }
            }
            else
            {
                // A flagged-own profile matching the account only gets an informational popup with
                // a single OK button.
                CommonUserInterface.Instance.ShowGenericPopup(text4, text + "\n\n" + LocalizationManager2.Instance.GetLocalizedText("onwishcardclickbodyplayer"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
                return;
            }
        }
    }

    private void DoNothing2()
    {
    }

    private void ShowAnthologyCompletePopup()
    {
        // The connecting animation state is reset before the popup opens.
        CommonUserInterface.Instance.ResetConnectingAnimationState();
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.CreateLoggedInstance().GetDecoratedText("lck"), LocalizationManager2.CreateLoggedInstance().GetDecoratedText("anthologycompletetitle"), LocalizationManager2.GetInstance().GetLocalizedText("ok"), UiScreenId.popupFastCreditPanel, 362f, -19);
    }

    /// <summary>
    /// Chooses between the unavailable popup and the locked popup from the tier value for the
    /// card's clamped slot.
    /// </summary>
    private void ShowCraftLockedPopup(int cardId)
    {
        int num = GameBalance.Instance.GetExcptValue(GetClampedSlotIndex(cardId));
        // A negative tier means crafting is not offered at all, so the unavailable popup is shown
        // instead.
        if (num < 0)
        {
            ShowCraftCardUnavailablePopup();
            return;
        }
        string text = LocalizationManager2.Instance.GetLocalizedTextById(1394).Replace("{pass}", SceneLobbyManager2.ExchangePassLine(num));
        // Negative values have already returned, so only tier 0 reaches this branch. For 0 the
        // text names tiers 0 and 1; for 1 or more it names the single pass line.
        if (num < 1)
        {
            text = LocalizationManager2.Instance.GetLocalizedTextById(1395).Replace("{pass1}", SceneLobbyManager2.ExchangeTierLine(num)).Replace("{pass2}", SceneLobbyManager2.ExchangeTierLine(num + 1));
        }
        GameUtils.LogDebugIfEnabledFlag("ProfileItem2: craft locked popup for card " + cardId.ToString() + " (tier " + num.ToString() + ")");
        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), text, LocalizationManager2.Instance.GetLocalizedTextById(975), LocalizationManager2.Instance.GetLocalizedText("later"), OpenGamePasses, OnLaterPressed, UiScreenId.popupCraftCardLocked, 0f, 28);
    }

    private void ShowGiftCollectionPopup()
    {
        // Offers collection only for a loaded profile with a non-empty Hobbies value that is
        // neither an active favourite nor pending. Every other path clears isCollectingGift, so
        // the flag does not stay set without a popup.
        if (achievementsData != null && achievementsData.Hobbies.Length > 0)
        {
            if (!Account.Instance2.Profile.Favorites.ContainsActiveEntry(achievementsData) && !Account.Instance2.Profile.Favorites.PendingHasKeyLen(achievementsData))
            {
                string text = LocalizationManager2.Instance.GetLocalizedText("socialgiftcollectinfodone2");
                string text2 = "";
                if (achievementsData.Nickname.Length == 0)
                {
                    text2 = "<" + LocalizationManager2.Instance.GetLocalizedText("profilenametitleshort") + ">";
                }
                else
                {
                    text2 = achievementsData.Nickname;
                }
                text = text.Replace("XXX", "<i>" + text2 + "</i>");
                // No and close both run ResetPendingState, so dismissing the popup ends up in the
                // same state as refusing.
                CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), text, LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), RequestGiftCollection, ResetPendingState, ResetPendingState, UiScreenId.popupQuitConfirm, 0f, 28);
                return;
            }
            isCollectingGift = false;
            return;
        }
        else
        {
            isCollectingGift = false;
            return;
        }
    }

    public void ShowProfileHintPopup()
    {
        // The same index picks both keys by suffix: an index of 3 reads "plht3" for the title and
        // "p3" for the body.
        int num = profileHintIndex;
        CommonUserInterface.Instance.ShowOneButtonPopupRecorded(LocalizationManager2.CreateLoggedInstance().GetDecoratedText("plht" + num.ToString()), LocalizationManager2.GetInstance().GetLocalizedText("p" + num.ToString()), LocalizationManager2.GetInstance().GetFormattedText(""), UiScreenId.popupSocialMessages, 1172f, 112);
    }

    private void RevertPreviewedTheme()
    {
        // Without an active preview session nothing has been applied, so there is nothing to undo.
        if (!hasPreviewSession)
        {
            GameUtils.LogDebugIfEnabled("ProfileItem2.RevertPreviewedPublicProfileTheme(): no try-out session (the window closed under the popup), nothing reverted");
            return;
        }
        // The theme index is captured before the resets below, so the value re-applied afterwards
        // is the one in place before the reset.
        int num = currentThemeIndex;
        GameUtils.LogDebugIfEnabledFlag("ProfileItem2.RevertPreviewedPublicProfileTheme(): back to theme " + num.ToString() + " (preview " + lastLoadedPage.ToString() + ")");
        ResetPageState();
        // The theme is cleared with -1 only if the captured index differs from the applied one or
        // a theme id is still set.
        if (num != GetAppliedPublicProfileThemeIndex() || currentThemeId >= 0)
        {
            RequestPublicProfileTheme(-1);
        }
        ResetPreviewState();
        // A non-negative captured index is requested again and forwarded with the applied index. A
        // negative one ends with HandleSlotSelected(-1) instead.
        if (num >= 0)
        {
            RequestPublicProfileTheme(num);
            ForwardThemeUpdate(GetAppliedPublicProfileThemeIndex(), num);
            return;
        }
        HandleSlotSelected(-1);
    }

    private void OpenCardUpgradeStore()
    {
        // The product is resolved through a chain of lookups from selectedCardId. The static web
        // link is updated only when a product is found; otherwise it keeps its previous value.
        int num = selectedCardId;
        ProductInfo productInfo = EntryRanking.SharedInstanceZeta().FindEntryByNameTau(GameBalance.Instance.GetOkById(JsonRecordTable.GetLazyInstance().ReadColorDriftValue(num)));
        if (productInfo != null)
        {
            ProductThumbnailManager.lastAccessedProductWebLink = productInfo.ChooseLocalizedText02() + "OnPurchaseFailed" + Account.Instance2.DeviceId;
        }
        // Fades the screen out before the web purchase starts.
        CommonUserInterface.GetOrFindInstance().GetFader().FadeOut(null);
        PurchaseCardUpgradeWeb();
    }

    private void StartGiftCoroutine(int themeIndex, bool isCutscene)
    {
        // The part index and flag are stored before the coroutine starts so it can read them. The
        // coroutine handle is kept in previewCoroutine so it can be stopped later.
        downloadingPreviewPart = themeIndex;
        isFavoritesLoaded = isCutscene;
        previewCoroutine = StartCoroutine(DownloadProfileThemePreview(themeIndex));
    }

    public void OnContinueToSendPremGiftPositive()
    {
        // Nothing happens, not even an animation, unless there is a cached profile with a Hobbies
        // value or the current card has a recipient user id.
        if ((cachedProfileData != null && cachedProfileData.Hobbies.Length > 0) || CardCarousel.Instance.GetCurrentCard().RecipientUserId.Length > 0)
        {
            CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.Instance.GetLocalizedText("socialmessagesending"), 0);
            LobbyUserInterface.Instance.ShowLetterAppearAnimation(true, "");
            JSONObject _jsonMyProfileInfoUpdate = null;
            // The own profile is serialized only when modified, and IsModified is cleared right
            // after, so those changes are sent once with this request.
            if (Account.Instance2.Profile != null && Account.Instance2.Profile.IsModified)
            {
                _jsonMyProfileInfoUpdate = Account.Instance2.Profile.ToJson();
                GameUtils.LogDebugIfEnabledFlag("SocialStatsUserPublicProfile.IsModified = false, OnContinueToSendPremGiftPositive()");
                Account.Instance2.Profile.IsModified = false;
            }
            JSONObject defaultOperationsJsonObject = GetDefaultOperationsJsonObject(0, true);
            // Recipient priority is the cached profile's Hobbies value, then the card's recipient
            // nickname, then its recipient user id. A card that passed the guard by user id still
            // sends the nickname if it has one.
            if (cachedProfileData != null && cachedProfileData.Hobbies.Length > 0)
            {
                defaultOperationsJsonObject.Add("frsgcpid", cachedProfileData.Hobbies);
            }
            else if (CardCarousel.Instance.GetCurrentCard().RecipientNickname.Length > 0)
            {
                defaultOperationsJsonObject.Add("frsgcnick", CardCarousel.Instance.GetCurrentCard().RecipientNickname);
            }
            else
            {
                defaultOperationsJsonObject.Add("frsgcuid", CardCarousel.Instance.GetCurrentCard().RecipientUserId);
            }
            // The optional message is sent Base64-encoded as UTF-8 and is omitted when empty; the
            // card id is always added.
            if (cardOptionsMessage.Length > 0)
            {
                defaultOperationsJsonObject.Add("frsgcmsg64", GameUtils.EncodeBase64Utf8(cardOptionsMessage));
            }
            defaultOperationsJsonObject.Add("frsgccid", CardCarousel.Instance.GetCurrentCard().CardId);
            // The pending commit flag and basic sync are queued before the public profile request
            // that carries the gift operation.
            Account.Instance2.IsPendingCommit = true;
            BackendOperationsManager.Instance2.QueueBasicSync();
            BackendOperationsManager.Instance2.RequestGetUserPublicProfile(false, _jsonMyProfileInfoUpdate, defaultOperationsJsonObject, onBackendRequestSendGiftCardSuccess, onBackendRequestSendGiftCardException, false);
        }
    }

    private IEnumerator AnimateLayoutRoutine(RectTransform rectTransform)
    {
        // Waiting for the end of the frame lets the current frame's layout finish first; the
        // second wait delays completion by another frame after the rebuild.
        yield return new WaitForEndOfFrame();
        LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        yield return new WaitForEndOfFrame();
        yield break;
    }

    private IEnumerator FavoriteCharsRoutine()
    {
        // Keeps the connecting animation visible for connectingHideDelay seconds before hiding it.
        yield return new WaitForSeconds(connectingHideDelay);
        CommonUserInterface.Instance.HideConnectingAnimation();
        yield break;
    }

    private void RefreshTradingCards()
    {
        // The wish list is updated before the strip is rebuilt from viewedProfile.
        Account.Instance2.UpdateWishList();
        RebuildTradingCards(viewedProfile);
    }

    private void UpdateGradients2()
    {
        // Without a theme object there is nothing to draw gradients from. Top and bottom gradients
        // are applied by different methods.
        if (null == publicProfileTheme)
        {
            return;
        }
        for (int num = 0; num < gradientsTop.Count; num++)
        {
            ApplyGradientSprite(gradientsTop[num]);
        }
        for (int i = 0; i < gradientsBottom.Count; i++)
        {
            ApplyGradientToPreview(gradientsBottom[i]);
        }
    }

    private void ShowRandomCharPopup(string charName)
    {
        try
        {
            // The anthology number is parsed from the digits that GameUtils.FilterDigits returns
            // for the name. An empty, non-numeric or oversized result makes int.Parse throw; the
            // exception is logged and no popup is shown.
            int num = int.Parse(GameUtils.FilterDigits(charName));
            // XXX becomes the anthology title and YYY the localized character name, both in
            // italics.
            string text = LocalizationManager2.Instance.GetLocalizedText("randomprofclickchar1").Replace("XXX", "<i>" + AssetLookup.LookupLocalizedText("anthology" + num.ToString(), "anthologiestitle", LanguageManager.Instance.GetSelectedLanguage()) + "</i>").Replace("YYY", "<i>" + AssetLookup.LookupLocalizedText(charName, "profilechars", LanguageManager.Instance.GetSelectedLanguage()) + "</i>");
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), text, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    private void OnLaterPressed()
    {
    }

    private void ClearGiftAndMarkModified()
    {
        CommonUserInterface.GetOrFindInstance().ResetConnectingAnimationState();
        CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupPlain(LocalizationManager2.GetInstance().GetPlainFormattedText("OnEmailUnsubscribeSuccess"), LocalizationManager2.Instance.GetText(""), LocalizationManager2.GetInstance().GetDecoratedText("LoveInterestLoungeMapping - unknown shopcur '"), UiScreenId.popupMinigameScore, 1971f, 77);
        // Clearing cachedProfileData means a later OnContinueToSendPremGiftPositive picks its
        // recipient from the current carousel card.
        cachedProfileData = null;
        pendingGiftItem = null;
        MarkAsModified();
    }

    private void RefreshWishedCard(int cardId)
    {
        // Passes the card id to TrimResidentThemes with -1 as the second argument.
        TrimResidentThemes(cardId, -1);
    }

    private void RefreshFavoriteChars(LobbyStoryData profile)
    {
        // Every slot is hidden first, so slots beyond the number of names stay hidden.
        foreach (object obj in favoriteChars.transform)
        {
            ((Transform)obj).gameObject.SetActive(false);
        }
        if (profile.GetSeenCutsceneNames().Count != 0)
        {
            titleFavoriteChars.SetActive(true);
            favoriteChars.SetActive(true);
            noFavoriteChars.SetActive(false);
            // Names are shown newest-first and limited to the existing child slots. With 5 names
            // and 3 slots, the slots get names 4, 3 and 2, and names 0 and 1 are dropped.
            for (int num = 0; num < profile.GetSeenCutsceneNames().Count; num++)
            {
                if (num < favoriteChars.transform.childCount)
                {
                    int num2 = profile.GetSeenCutsceneNames().Count - 1 - num;
                    Sprite sprite = AssetsManager.Instance2.profileDataAsset.GetCharacterSprite(profile.GetSeenCutsceneNames()[num2], false);
                    Component component = favoriteChars.transform.GetChild(num);
                    component.gameObject.SetActive(true);
                    ContentFavoriteItem component2 = component.GetComponent<ContentFavoriteItem>();
                    component2.imageThumb.sprite = sprite;
                    Button component3 = component.GetComponent<Button>();
                    // Slots are reused across refreshes, so old listeners are removed before
                    // adding new ones; otherwise each refresh would stack another action.
                    component3.onClick.RemoveAllListeners();
                    // The click behaviour depends on viewedProfile, not on the profile parameter.
                    if (!viewedProfile.IsOwnProfile)
                    {
                        component3.onClick.AddListener(FadeInCharactersPage2);
                    }
                    else
                    {
                        // The sprite variable is declared inside the loop, so each button opens
                        // its own character sprite.
                        component3.onClick.AddListener(delegate ()
                        {
                            OnSpriteClicked(sprite);
                        });
                    }
                }
            }
            LayoutRebuilder.ForceRebuildLayoutImmediate(favoriteChars.GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentMainTransform.GetComponent<RectTransform>());
            return;
        }
        // With no names, a profile flagged as own hides the whole section, while any other profile
        // shows the title and the empty-state placeholder.
        if (profile.IsOwnProfile)
        {
            titleFavoriteChars.SetActive(false);
            noFavoriteChars.SetActive(false);
            favoriteChars.SetActive(false);
            return;
        }
        titleFavoriteChars.SetActive(true);
        noFavoriteChars.SetActive(true);
        favoriteChars.SetActive(false);
    }
}
