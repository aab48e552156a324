/*
 * Drives a profile screen component. It shows the player's own profile either from the cached
 * account profile or, when none is cached, by asking the backend for the public profile. It fills
 * the card and achievement rows by creating item prefabs under layout transforms and wiring each
 * item's button to a selection handler. Tapping a card leads to ShowCardInfoPopup, which chooses a
 * popup with one to four actions from the card's stats. Opening the profile and sending a friend
 * request follow the same pattern: pending local profile edits are serialized to JSON, the
 * modified flags are cleared, and the JSON is sent with an operations object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class ProfileItem2 : MonoBehaviour {
    /// <summary>
    /// Any other player's theme download is cancelled before the page switches to MyProfile.
    /// Pending edits are captured as JSON along with a default operations object when a pending
    /// commit makes the request below go out, and only then are both flags cleared, so a later call
    /// won't capture the same edits again; otherwise they stay for the save when the window closes.
    /// </summary>
    public void OnProfileClick() {
        CancelOtherPlayersThemeDownload();
        this.activePageType = ProfilePageKind.MyProfile;
        JSONObject jSONObject = null;
        JSONObject jSONObject2 = null;
        if (Account.Instance2.Profile != null && Account.Instance2.IsPendingCommit && (Account.Instance2.Profile.IsModified || Account.Instance2.Profile.HasFavoriteOverride)) {
            jSONObject = Account.Instance2.Profile.ToJson();
            jSONObject2 = GetDefaultOperationsJsonObject(1, true);
            Account.Instance2.Profile.IsModified = false;
            Account.Instance2.Profile.HasFavoriteOverride = false;
        }
        // The null check below runs after RefreshUserProfile, so it sees the profile that call
        // leaves in place.
        Account.Instance2.RefreshUserProfile();
        this.autoSignInSource = false;
        // With no cached profile, the captured JSON is sent with the request; it is null when
        // nothing was modified. The page is then filled through the success or exception callback.
        if (Account.Instance2.Profile == null) {
            CommonUserInterface.Instance.ShowConnectingAnimation(96);
            BackendOperationsManager.Instance2.RequestGetUserPublicProfile(false, jSONObject, jSONObject2, onBackendGetPublicProfileProfileItemSuccess, onBackendGetPublicProfileProfileItemException, false);
        } else {
            // With a cached profile, the page renders at once and is scaled to 1.1. Listeners are
            // told to restart the animation, and the view scrolls to the top, since a
            // verticalNormalizedPosition of 1 is the top of a ScrollRect.
            this.UpdateContent(Account.Instance2.Profile, ProfilePageKind.MyProfile);
            base.GetComponent<RectTransform>().localScale = new Vector3(1.1f, 1.1f, 1.1f);
            EventDispatcher.Instance.Dispatch("OnNeedToRestartProfileItemAnimation", 0f);
            this.mainScrollView.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
        }
    }

    /// <summary>
    /// Adds only the cards past the first maxShownItems ids. With maxShownItems 6 and 10 chapter
    /// ids, items are created for the ids at indices 6 through 9. Each item gets the viewport
    /// margins and the own-profile flag.
    /// </summary>
    private void PopulateCards(LobbyStoryData otherProfile) {
        this.cardsHiddenTextDropDown.color = new Color(1f, 1f, 1f, 0.25f);
        // This field is static, so the expanded-by-default state is shared by every ProfileItem2
        // instance.
        ProfileItem2.expandCollectedCardsByDefault = true;
        Vector2 vector = this.CalculateViewportUpDownMargins(this.mainScrollView);
        Transform transform = this.cards.transform;
        List<int> list = otherProfile.GetChapterIds();
        for (int i = this.maxShownItems; i < list.Count; i++) {
            // cardId is declared inside the loop so each click closure captures its own id. A C#
            // for variable is shared across iterations, so capturing i would make every button
            // report its final value.
            int cardId = list[i];
            GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.cardItem, transform);
            gameObject.GetComponent<ContentCardItem>().SetContent(cardId, otherProfile.IsOwnProfile, vector, false, false);
            gameObject.GetComponent<ContentCardItem>().onCardPressButton.onClick.AddListener(delegate () {
                this.OnCardClickFromMyProfile(cardId);
            });
        }
        // After every card is shown, the expand button loses its listeners and is disabled so it
        // can't add the same cards twice.
        this.cardsExpandButton.onClick.RemoveAllListeners();
        this.cardsExpandButton.GetComponent<AnimationPress>().enabled = false;
        this.cardsExpandButton.GetComponent<Button>().enabled = false;
        // The card container is rebuilt before the main content, so the parent measures the
        // child's new size in the same frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(this.contentMainTransform.GetComponent<RectTransform>());
    }

    /// <summary>
    /// Sends a friend request keyed by a profile id, which travels in the operations object under
    /// "frpid". Profile JSON is attached only when IsModified is true, and the flag is cleared once
    /// the JSON is captured. Two analytics events are logged and IsPendingCommit is raised before
    /// the request starts.
    /// </summary>
    public void OnAddFriendByProfileId(string friendProfileId) {
        CommonUserInterface.Instance.ShowConnectingAnimation(96);
        JSONObject jsonToSend = null;
        if (Account.Instance2.Profile != null && Account.Instance2.Profile.IsModified) {
            jsonToSend = Account.Instance2.Profile.ToJson();
            GameUtils.LogDebugIfEnabledFlag("SocialStatsUserPublicProfile.IsModified = false, OnAddFriendByProfileId()");
            Account.Instance2.Profile.IsModified = false;
        }
        JSONObject operationsJsonObject = GetDefaultOperationsJsonObject(0, true);
        operationsJsonObject.Add("frpid", friendProfileId);
        // Firebase log
        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.socFriend.ToString(), ClientEventCode.frRequest.ToString(), "", false, false);
        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.socFriend.ToString(), ClientEventCode.frRequestPID.ToString(), "", false, false);
        Account.Instance2.IsPendingCommit = true;
        BackendOperationsManager.Instance2.RequestGetUserPublicProfile(false, jsonToSend, operationsJsonObject, onBackendAddFriendByUIDSuccess, onBackendAddFriendByUIDException, false);
    }

    /// <summary>
    /// A card of the player's own collection tapped: it becomes the selected card, whose info popup
    /// offers the actions on it.
    /// </summary>
    public void OnCardClickFromMyProfile(int cardId) {
        this.selectedCardId = cardId;
        this.ShowCardInfoPopup();
    }

    /// <summary>
    /// The info popup's open: the card options show the card as a collected card, from which its
    /// view opens.
    /// </summary>
    public void OnCardViewAsCollectedClick() {
        this.cardViewMode = GiftCardAction.viewGiftCardAsCollected;
        this.cachedProfileData = null;
        this.cardOptionsNote = "";
        CardCarousel.Instance.LoadCards(CardsFilter.cardsFilterCollected, this.lastCardId, -1);
        CardCarousel.Instance.SelectCardByIdBis(this.lastCardId);
        this.ShowCardOptionsOrDownload();
    }

    /// <summary>
    /// Builds the info popup for selectedCardId. The template's XXX, YYY and ZZZ are replaced in
    /// turn by the card's sequence label, its localized character name in italics, and the italic
    /// title of the anthology found through the card's PreviewIndex. The card description follows
    /// after a blank line.
    /// </summary>
    private void ShowCardInfoPopup() {
        this.isCardPopupPending = false;
        int num = this.selectedCardId;
        string message = "";
        // The ?? "" turns a null sequence label into empty text before it is inserted.
        message = "<align=\"center\"><alpha=#88>" + LocalizationManager2.Instance.GetLocalizedText("socialcardvolinfonotev2").Replace("XXX", JsonRecordTable.Instance.FormatSequenceLabel(num) ?? "").Replace("YYY", "<i>" + AssetLookup.LookupLocalizedText(num, "cardschar", LanguageManager.Instance.GetSelectedLanguage()) + "</i>").Replace("ZZZ", "<i>" + AssetLookup.LookupLocalizedText("anthology" + CardCarousel.Instance.FindStatByIdBis(num).PreviewIndex.ToString(), "anthologiestitle", LanguageManager.Instance.GetSelectedLanguage()) + "</i>") + "<alpha=#FF><align=\"left\">\n\n<i>" + JsonRecordTable.Instance.LocalizedCardsDesc(num) + "</i>";
        // Own profile: the popup shows the info text with a single OK button, and the method
        // returns there.
        if (this.viewedProfile.IsOwnProfile) {
            string cardImage = JsonRecordTable.Instance.LocalizedCardsTitle(num);
            CommonUserInterface.Instance.ShowGenericPopup(cardImage, message, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
            return;
        } else {
            // For other profiles, the hint text is appended, and the stats of num choose the
            // buttons. A positive collectedCardCount adds a break action. A positive starDustCount
            // adds a trade toggle whose label and action depend on HasPremiumChoice.
            message = message + "\n\n" + this.GetCardHintText(num);
            string cardImage2 = JsonRecordTable.Instance.LocalizedCardsTitle(num);
            string localizedValue = LocalizationManager2.Instance.GetLocalizedText("socialcollectedcardbreakv2");
            // Example: collectedCardCount 2, starDustCount 0 and a card that isn't collected give
            // four buttons, in the order open, break, make gift card and make tradeable, with the
            // last wired to ShowMissingGiftCardPopup.
            if (CardCarousel.Instance.FindStatByIdBis(num).collectedCardCount > 0) {
                // Star dust or a collected card: the popup offers open, send as gift and break,
                // plus a fourth button chosen below.
                if (CardCarousel.Instance.FindStatByIdBis(num).starDustCount > 0 || CardCarousel.Instance.IsCardCollected(num)) {
                    if (CardCarousel.Instance.FindStatByIdBis(num).starDustCount > 0) {
                        if (Account.Instance2.HasPremiumChoice(num)) {
                            CommonUserInterface.Instance.ShowGenericPopupWithFourButtonsInside(cardImage2, message, LocalizationManager2.Instance.GetLocalizedText("socialcollectedcardopenv2"), LocalizationManager2.Instance.GetLocalizedText("cardoptionssendasgift"), localizedValue, LocalizationManager2.Instance.GetLocalizedText("socialremovetradeable"), new UnityAction(this.OnCardViewAsCollectedClick), new UnityAction(this.OnCardViewClickFromMyProfile), new UnityAction(this.OnBreakCardClick), new UnityAction(this.ShowUntradeConfirmPopup), new UnityAction(this.OnGenericDoNothing), UiScreenId.popupEnergyHint, 0f, 28);
                        } else {
                            CommonUserInterface.Instance.ShowGenericPopupWithFourButtonsInside(cardImage2, message, LocalizationManager2.Instance.GetLocalizedText("socialcollectedcardopenv2"), LocalizationManager2.Instance.GetLocalizedText("cardoptionssendasgift"), localizedValue, LocalizationManager2.Instance.GetLocalizedText("socialmaketradeable"), new UnityAction(this.OnCardViewAsCollectedClick), new UnityAction(this.OnCardViewClickFromMyProfile), new UnityAction(this.OnBreakCardClick), new UnityAction(this.ShowFriendsTutorial), new UnityAction(this.OnGenericDoNothing), UiScreenId.popupEnergyHint, 0f, 28);
                        }
                    } else {
                        // Collected with no star dust: the make-tradeable label opens
                        // ShowMissingGiftCardPopup, not a trade action.
                        CommonUserInterface.Instance.ShowGenericPopupWithFourButtonsInside(cardImage2, message, LocalizationManager2.Instance.GetLocalizedText("socialcollectedcardopenv2"), LocalizationManager2.Instance.GetLocalizedText("cardoptionssendasgift"), localizedValue, LocalizationManager2.Instance.GetLocalizedText("socialmaketradeable"), new UnityAction(this.OnCardViewAsCollectedClick), new UnityAction(this.OnCardViewClickFromMyProfile), new UnityAction(this.OnBreakCardClick), new UnityAction(this.ShowMissingGiftCardPopup), new UnityAction(this.OnGenericDoNothing), UiScreenId.popupEnergyHint, 0f, 28);
                    }
                } else {
                    CommonUserInterface.Instance.ShowGenericPopupWithFourButtonsInside(cardImage2, message, LocalizationManager2.Instance.GetLocalizedText("socialcollectedcardopenv2"), localizedValue, LocalizationManager2.Instance.GetLocalizedText("socialmakegiftcard"), LocalizationManager2.Instance.GetLocalizedText("socialmaketradeable"), new UnityAction(this.OnCardViewAsCollectedClick), new UnityAction(this.OnBreakCardClick), new UnityAction(this.OnCreateGiftCardClick), new UnityAction(this.ShowMissingGiftCardPopup), new UnityAction(this.OnGenericDoNothing), UiScreenId.popupEnergyHint, 0f, 28);
                }
            } else if (CardCarousel.Instance.FindStatByIdBis(num).starDustCount > 0 || CardCarousel.Instance.IsCardCollected(num)) {
                if (CardCarousel.Instance.FindStatByIdBis(num).starDustCount > 0) {
                    if (Account.Instance2.HasPremiumChoice(num)) {
                        CommonUserInterface.Instance.ShowGenericPopupWithThreeButtonsInside(cardImage2, message, LocalizationManager2.Instance.GetLocalizedText("socialcollectedcardopenv2"), LocalizationManager2.Instance.GetLocalizedText("cardoptionssendasgift"), LocalizationManager2.Instance.GetLocalizedText("socialremovetradeable"), new UnityAction(this.OnCardViewAsCollectedClick), new UnityAction(this.OnCardViewClickFromMyProfile), new UnityAction(this.ShowUntradeConfirmPopup), new UnityAction(this.OnGenericDoNothing), UiScreenId.popupEnergyHint, 0f, 28);
                    } else {
                        CommonUserInterface.Instance.ShowGenericPopupWithThreeButtonsInside(cardImage2, message, LocalizationManager2.Instance.GetLocalizedText("socialcollectedcardopenv2"), LocalizationManager2.Instance.GetLocalizedText("cardoptionssendasgift"), LocalizationManager2.Instance.GetLocalizedText("socialmaketradeable"), new UnityAction(this.OnCardViewAsCollectedClick), new UnityAction(this.OnCardViewClickFromMyProfile), new UnityAction(this.ShowFriendsTutorial), new UnityAction(this.OnGenericDoNothing), UiScreenId.popupEnergyHint, 0f, 28);
                    }
                } else {
                    // Collected with no star dust and no collected count: only open and send as
                    // gift are offered.
                    CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(cardImage2, message, LocalizationManager2.Instance.GetLocalizedText("socialcollectedcardopenv2"), LocalizationManager2.Instance.GetLocalizedText("cardoptionssendasgift"), new UnityAction(this.OnCardViewAsCollectedClick), new UnityAction(this.OnCardViewClickFromMyProfile), new UnityAction(this.OnGenericDoNothing), UiScreenId.popupEnergyHint, 0f, 28);
                }
            } else {
                // No collected count, no star dust and not collected: open is the only action.
                CommonUserInterface.Instance.ShowGenericPopupTwoOverride(cardImage2, message, LocalizationManager2.Instance.GetLocalizedText("socialcollectedcardopenv2"), new UnityAction(this.OnCardViewAsCollectedClick), new UnityAction(this.OnGenericDoNothing), UiScreenId.popupEnergyHint, 0f, 28);
            }
        }
        // lastCardId is set only for other profiles, because the own-profile branch returns before
        // reaching this line.
        this.lastCardId = num;
    }

    /// <summary>
    /// Only downloadRetryCount is reset here.
    /// </summary>
    private void ResetPendingItemIndex() {
        this.downloadRetryCount = 0;
    }

    /// <summary>
    /// Runs only when the profile has owned slots. Old items are removed, then the
    /// GetValidIdStrings list is walked from its end, so the last ids are shown first. One item is
    /// made per id until maxShownItems exist; at that point the hidden-count text and expand button
    /// are set up. Profiles with no owned slots only get their title and container visibility set.
    /// </summary>
    private void PopulateAnthologyAchievements2(LobbyStoryData otherProfile) {
        if (AssetLookup.HasAchievement(AssetsManager.Instance2.profileDataAsset.GetProfileActiveParallaxEffectsList())) {
            this.viewAnthologyAchievementsButton.SetActive(false);
        } else {
            this.viewAnthologyAchievementsButton.SetActive(false);
        }
        this.anthologyAchievementsHiddenDropDown.color = new Color(898f, 741f, 1503f, 510f);
        if (otherProfile.GetValidIdStrings().Count != 0) {
            Transform transform = this.anthologyAchievements.transform;
            // Child 1 is deleted repeatedly until only child 0 remains. DestroyImmediate lowers
            // childCount at once, which lets the loop end.
            while (transform.transform.childCount > 1) {
                UnityEngine.Object.DestroyImmediate(transform.transform.GetChild(1).gameObject);
            }
            this.anthologyAchievementsTitle.SetActive(true);
            this.anthologyAchievements.SetActive(true);
            this.noAnthologyAchievements.SetActive(false);
            this.anthologyAchievementsHidden.SetActive(false);
            int num = 0;
            List<string> sortedTrophyAchievementIdsList = otherProfile.GetValidIdStrings();
            for (int i = sortedTrophyAchievementIdsList.Count - 1; i >= 0; i--) {
                string achievementId = sortedTrophyAchievementIdsList[i];
                // The limit is checked before an item is created, so at most maxShownItems items
                // exist. With maxShownItems 5 and 8 ids, ids 7 to 3 get items, and the loop breaks
                // on id 2 when num reaches 5.
                if (num == this.maxShownItems) {
                    this.anthologyAchievementsHidden.SetActive(true);
                    string text = LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("OnOrientationChanged");
                    int count = this.viewedProfile.GetValidChecksums().Count;
                    text = text.Replace(" ('", count.ToString() ?? "UpdateAutoReadOnOffState");
                    int count2 = AssetLookup.GetAchievementSpritesFromOne(AssetsManager.Instance2.profileDataAsset.GetProfileBlockEmojiPackList(), false).Count;
                    text = text.Replace("cue", count2.ToString() ?? "getMessagingHistory");
                    // Dividing as doubles keeps the fraction until rounding. For example, count 3
                    // and count2 4 give 0.75 × 1729 = 1296.75, which rounds to 1297.
                    int num2 = (int)Math.Round((double)count / (double)count2 * 1729d);
                    text = text + "StorySaveBody.GetAvatarIndexWardrobe(), unsupported wardrobe index:" + num2.ToString() + "OnTryToFireNoteshowTimer";
                    this.anthologyAchievementsHiddenText.SetText(text, true);
                    this.anthologyAchievementsHiddenText.text = text;
                    this.anthologyAchievementsExpandButton.GetComponent<AnimationPress>().enabled = true;
                    this.anthologyAchievementsExpandButton.GetComponent<Button>().enabled = true;
                    // Removing the handler before adding it keeps a single
                    // ExpandAnthologyAchievements listener when this code runs on every refresh.
                    this.anthologyAchievementsExpandButton.onClick.RemoveListener(new UnityAction(this.ExpandAnthologyAchievements));
                    this.anthologyAchievementsExpandButton.onClick.AddListener(new UnityAction(this.ExpandAnthologyAchievements));
                    break;
                }
                GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.anthologyAchievementItem, transform);
                gameObject.GetComponent<ContentAnthologyAchievementsItem>().SetContent(achievementId);
                // achievementId is a per-iteration local, so each button reports its own id.
                gameObject.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(delegate () {
                    this.OnAnthologyAchievementClick(achievementId);
                });
                num++;
            }
            // The achievement container and the main content are both animated by separate
            // coroutines started in the same frame.
            base.StartCoroutine(this.AnimateLayoutRoutine(transform.GetComponent<RectTransform>()));
            base.StartCoroutine(this.AnimateLayoutRoutine(this.contentMainTransform.GetComponent<RectTransform>()));
            return;
        }
        // With no owned slots, the own profile hides the title and list, while another player's
        // profile shows them. Both hide the no-achievements label.
        if (otherProfile.IsOwnProfile) {
            this.anthologyAchievementsTitle.SetActive(false);
            this.anthologyAchievements.SetActive(false);
            this.noAnthologyAchievements.SetActive(false);
        } else {
            this.anthologyAchievementsTitle.SetActive(true);
            this.anthologyAchievements.SetActive(true);
            this.noAnthologyAchievements.SetActive(false);
        }
        this.anthologyAchievementsHidden.SetActive(false);
    }

    /// <summary>
    /// Returns the FriendRoutineState iterator. The steps run only when the caller drives the
    /// enumerator, for example through StartCoroutine.
    /// </summary>
    private IEnumerator LayoutRefreshRoutine() {
        return FriendRoutineState();
    }

    /// <summary>
    /// All three steps share one try block, so an exception in one skips the steps after it and is
    /// logged instead of propagating.
    /// </summary>
    private void SafeRefreshContent() {
        try {
            this.RevertPreviewedTheme();
            this.UnloadUnusedAssetsAfterPublicProfileThemeTrim();
            LoadingThemeSubscription.RaiseSubscribeRequested();
        } catch (Exception ex) {
            GameUtils.LogException3(ex);
        }
    }

    /// <summary>
    /// viewedProfile is copied into cachedProfileData before the message input opens.
    /// </summary>
    private void CachePendingProfile() {
        this.cachedProfileData = this.viewedProfile;
        this.OpenProfileMessageInput2();
    }

    /// <summary>
    /// Each raised reopenCardOptionsFlag is acted on once, because it is cleared first. Counts are
    /// refreshed before the total is checked, and options are shown only when that total is above
    /// zero.
    /// </summary>
    public void OnPopupCardOptionsReopen() {
        if (PopupCardOptions.reopenCardOptionsFlag) {
            PopupCardOptions.reopenCardOptionsFlag = false;
            CardCarousel.Instance.RefreshAllCounts();
            if (CardCarousel.Instance.GetTotalCount() > 0) {
                this.ShowCardOptionsOrDownload();
            }
        }
    }

    /// <summary>
    /// Only requests the gift collection.
    /// </summary>
    private void RefreshPageLayout() {
        this.RequestGiftCollection();
    }

    private void FadeInCharactersPage() {
        this.FadeIn(this.contentCharactersPage);
    }

    /// <summary>
    /// Any flag other than 0 or 2 calls OnGenericGetKeyFromStore: a flag of 1 triggers it, while 0
    /// and 2 don't.
    /// </summary>
    private void OnProfileUidInputChanged() {
        if (CommonUserInterface.Instance.GetPopupProfileUIDInput().GetFlag() != 0 && CommonUserInterface.Instance.GetPopupProfileUIDInput().GetFlag() != 2) {
            this.OpenGamePasses();
        }
    }

    private void ResetFireworksEffect() {
        EventDispatcher.Instance.Dispatch("OnLobbyStartFireworksEffectAutoHide", 0f);
    }

    /// <summary>
    /// Avatar and theme grids are cleared only when elem's name matches that page's object name.
    /// The character, story, cutscene, achievement, wished-card and chat containers are emptied on
    /// every call. Hall of Fame items are removed only for that page, and only when the active page
    /// isn't HallOfFameProfile.
    /// </summary>
    private void ClearPageContents(GameObject elem) {
        if (elem.name == this.contentAvatarPage.gameObject.name) {
            while (this.contentAvatarPage.contentGridAvatarTransform.childCount > 0) {
                UnityEngine.Object.DestroyImmediate(this.contentAvatarPage.contentGridAvatarTransform.GetChild(0).gameObject);
            }
            // Removing GetChild(0) while more than one child remains leaves exactly one child, the
            // one that was originally last.
            while (this.contentAvatarPage.contentGridAvatarFramesTransform.childCount > 1) {
                UnityEngine.Object.DestroyImmediate(this.contentAvatarPage.contentGridAvatarFramesTransform.GetChild(0).gameObject);
            }
        }
        // Only the themes page is checked for null before its name is read.
        if (null != this.contentProfileThemesPage && elem.name == this.contentProfileThemesPage.gameObject.name) {
            while (this.contentProfileThemesPage.contentGridThemesTransform.childCount > 0) {
                UnityEngine.Object.DestroyImmediate(this.contentProfileThemesPage.contentGridThemesTransform.GetChild(0).gameObject);
            }
        }
        while (this.contentCharactersTransform.childCount > 0) {
            UnityEngine.Object.DestroyImmediate(this.contentCharactersTransform.GetChild(0).gameObject);
        }
        while (this.contentStoriesTransform.childCount > 0) {
            UnityEngine.Object.DestroyImmediate(this.contentStoriesTransform.GetChild(0).gameObject);
        }
        while (this.contentCutscenesTransform.childCount > 0) {
            UnityEngine.Object.DestroyImmediate(this.contentCutscenesTransform.GetChild(0).gameObject);
        }
        while (this.contentAnthologyAchievementsTransform.childCount > 0) {
            UnityEngine.Object.DestroyImmediate(this.contentAnthologyAchievementsTransform.GetChild(0).gameObject);
        }
        while (this.contentWishedCardsPageTransform.childCount > 0) {
            UnityEngine.Object.DestroyImmediate(this.contentWishedCardsPageTransform.GetChild(0).gameObject);
        }
        while (this.contentChatPage.contentChatTransform.childCount > 0) {
            UnityEngine.Object.DestroyImmediate(this.contentChatPage.contentChatTransform.GetChild(0).gameObject);
        }
        if (elem.name == this.contentHallOfFamePage.gameObject.name) {
            if (this.activePageType == ProfilePageKind.HallOfFameProfile) {
                return;
            }
            while (this.contentHallOfFamePage.contentHallOfFameItemsTransform.childCount > 0) {
                UnityEngine.Object.DestroyImmediate(this.contentHallOfFamePage.contentHallOfFameItemsTransform.GetChild(0).gameObject);
            }
        }
    }

    /// <summary>
    /// Own and other profiles get different one-button popups with different screen ids, offsets
    /// and final arguments.
    /// </summary>
    public void ShowPassPricePopup() {
        if (this.viewedProfile.IsOwnProfile) {
            CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupPlain(LocalizationManager2.GetInstance().GetText("passpricetitle"), LocalizationManager2.GetInstance().GetDecoratedText("$LAYERUTIL"), LocalizationManager2.Instance.GetLocalizedTextFromCatalog("OnAccountSignInRequestException"), UiScreenId.popupBackendErrorStartPlayChapter, 770f, -102);
        } else {
            CommonUserInterface.Instance.ShowOneButtonPopupRecorded(LocalizationManager2.Instance.GetLocalizedText("0"), LocalizationManager2.GetInstance().GetFormattedText("not"), LocalizationManager2.Instance.GetFormattedText("Asset bundle assets destroyed:"), UiScreenId.popupTools, 1640f, -22);
        }
    }

    /// <summary>
    /// Returns true as soon as the exchange token amount is positive or the session is ready.
    /// Otherwise a non-positive owned count gives false, and the result is true only when the
    /// clamped count is 0. For example, tokens 0, session not ready, owned 3 and clamped 0 give
    /// true, while clamped 1 gives false.
    /// </summary>
    private bool HasAvailableCards(int cardIndex) {
        if (this.GetExchangeTokenAmount(cardIndex) > 0) {
            return true;
        }
        if (Localization.IsSessionReady()) {
            return true;
        }
        if (this.GetOwnedCount(cardIndex) <= 0) {
            return false;
        }
        return this.GetClampedCardCount(cardIndex) == 0;
    }

    /// <summary>
    /// When otherThemeCoroutine is set, only the two flags are cleared; downloadingThemeId and
    /// pendingThemeProfile stay untouched for the waiting request. Otherwise the download state is
    /// reset and the anthology cards are updated. isMessageSending then decides which debug message
    /// is logged.
    /// </summary>
    private void OnThemeDownloadFailed() {
        if (null != this.otherThemeCoroutine) {
            this.isThemeDownloading = false;
            this.isMessageSending = false;
            GameUtils.LogDebugIfEnabledFlag("ProfileItem2.OnOtherPlayerPublicProfileThemeDownloadFailed(): a cancelled download failed while a newer request waits for the pipeline, left to it");
            return;
        }
        this.isThemeDownloading = false;
        // The id is saved before it is reset to -1, so the log messages can still report it.
        int num = this.downloadingThemeId;
        this.downloadingThemeId = -1;
        this.pendingThemeProfile = null;
        this.RefreshTradingCards();
        if (this.isMessageSending) {
            this.isMessageSending = false;
            GameUtils.LogDebugIfEnabledFlag("ProfileItem2.OnOtherPlayerPublicProfileThemeDownloadFailed(): the cancelled download of theme " + num.ToString() + " ended");
            return;
        }
        GameUtils.LogDebugIfEnabled(string.Concat(new string[]
        {
            "ProfileItem2.OnOtherPlayerPublicProfileThemeDownloadFailed(): theme ",
            num.ToString(),
            " of another player's profile failed to download, the profile keeps the default art"
        }));
    }
}
