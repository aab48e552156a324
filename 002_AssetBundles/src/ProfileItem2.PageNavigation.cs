/*
 * Drives the profile window's subpages and the popups opened from them. FadeIn identifies the
 * target page by GameObject name, clears and fills it for viewedProfile, hides the main close
 * button and clears initialized. RestoreMainView later puts the main close button back only while
 * initialized is true. The remaining methods rebuild the wished-card and character grids, reapply
 * the stored public profile theme, build the achievements header, and choose a card-options popup
 * from ownership counts. The backend success callback uses autoSignInSource to decide whether
 * another player's profile or the player's own is shown, then resets it.
 */
using DG.Tweening;
using SimpleJSON;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class ProfileItem2 : MonoBehaviour
{
    /// <summary>
    /// Compares the theme index stored in profileData for the current lobby against the applied one
    /// and decides whether to keep, clear or request a theme. Example: applied 3, stored 5, asset 5
    /// not found and not given up: theme 3 is cleared, then 5 is requested.
    /// </summary>
    void ReapplyStoredPublicProfileTheme(LobbyStoryData profileData)
    {
        try
        {
            // Negative values count as "no theme applied" in every check below.
            int num = this.GetAppliedPublicProfileThemeIndex();
            // While IsFdpptSet is on, a stored theme is never reapplied; any applied theme is only
            // removed.
            if (GameBalance.Instance != null && GameBalance.Instance.IsFdpptSet())
            {
                if (num >= 0)
                {
                    this.ClearPublicProfileTheme();
                }
                return;
            }
            // Runs before any early return below, so another player's pending download is dropped
            // even when nothing new is requested.
            this.CancelOtherPlayersThemeDownload();
            int num2 = profileData.GetPublicThemeIndex(Account.Instance2.Theme);
            // The stored theme is already applied, so nothing is downloaded. The slot is
            // re-selected only when no preview session is active, which leaves a previewed pick in
            // place.
            if (num2 == num)
            {
                if (this.hasPreviewSession == false)
                {
                    this.HandleSlotSelected(num);
                }
                return;
            }
            // A stored index equal to currentThemeId returns before another request is made for
            // it.
            if (num2 >= 0 && num2 == this.currentThemeId)
            {
                return;
            }
            GameUtils.LogDebugIfEnabledFlag("ProfileItem2.ReapplyStoredPublicProfileTheme(): stored " + num2.ToString() + " for the " + Account.Instance2.Theme.ToString() + " lobby, applied " + num.ToString());
            // With a theme applied and the stored one's asset not found, the old art is removed
            // before the new request is decided on.
            if (num >= 0 && num2 >= 0 && null == AssetLookup.FindPublicProfileTheme(num2))
            {
                this.ClearPublicProfileTheme();
            }
            // A theme marked as given up is not requested again, so the default art stays instead
            // of repeating a failing download.
            if (num2 >= 0 && null == AssetLookup.FindPublicProfileTheme(num2) && this.PublicProfileThemeGaveUp(num2) == true)
            {
                GameUtils.LogDebugIfEnabled("ProfileItem2.ReapplyStoredPublicProfileTheme(): the stored theme " + num2.ToString() + " was given up this lobby session, keeping the default art");
                return;
            }
            this.RequestPublicProfileTheme(num2);
        }
        catch (Exception obj)
        {
            // Failures are logged and not rethrown, so the theme state may be left partly updated.
            GameUtils.LogException3(obj);
        }
    }

    /// <summary>
    /// Fills the header template's XXX with the count of the viewed profile's valid id strings and
    /// YYY with the count of achievement sprites. Example: 4 obtained of 12 turns "XXX/YYY" into
    /// "4/12".
    /// </summary>
    void RefreshAchievementsHeader()
    {
        string text = LocalizationManager2.Instance.GetLocalizedText("mypachievtitle");
        int currentObtainedAnthologyAchievements = this.viewedProfile.GetValidIdStrings().Count;
        text = text.Replace("XXX", currentObtainedAnthologyAchievements.ToString() ?? "");
        int num = AssetLookup.GetAchievementSprites(AssetsManager.Instance2.profileDataAsset.GetAnthologyAchievementsData(), true).Count;
        text = text.Replace("YYY", num.ToString() ?? "");
        this.contentAnthologyAchievementsHeaderStatus.SetText(text, true);
        this.contentAnthologyAchievementsHeaderStatus.text = text;
        // The header animation coroutine runs on this component, so it stops if the component is
        // disabled.
        base.StartCoroutine(this.AnimateHeaderStatus(this.contentAnthologyAchievementsHeaderStatus.transform));
    }

    void ShowBackendErrorPopup2()
    {
        // The connecting spinner is hidden before the error popup, so the popup is not shown over
        // a running spinner.
        CommonUserInterface.Instance.HideConnectingAnimation();
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupBackendError, 0f, 28);
    }

    void OnReloadRequested()
    {
        this.ReloadProfileView();
    }

    /// <summary>
    /// A null cutscene is ignored. When ParseOcnmAfterAsp returns a positive value and the platform
    /// check fails, only a popup appears and nothing is stored or downloaded.
    /// </summary>
    public void ViewCutscene(TextRecord cutscene)
    {
        if (cutscene != null)
        {
            int num = cutscene.ParseOcnmAfterAsp();
            if (num > 0 && !PlatformChecks.IsAlwaysReady())
            {
                CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText(""), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
                return;
            }
            // Kept before the download starts. Persistent bundles are unloaded first, so the
            // folder download begins without them loaded.
            this.selectedCutscene = cutscene;
            AssetsManager.Instance2.UnloadPersistentAssetBundles();
            this.DownloadAssetBundleFolder();
        }
    }

    void ResetPageState()
    {
        // Drops the tracked theme request together with its active flag, so a later response is
        // not matched to this page.
        this.activeThemeRequestId = -2;
        this.isThemeRequestActive = false;
    }

    /// <summary>
    /// Opens a subpage by comparing obj.name against each page's GameObject name. Pages that share
    /// a name would all be populated. The Hall of Fame branch can return before the shared
    /// close-button changes at the end.
    /// </summary>
    public void FadeIn(GameObject obj)
    {
        // Friends page gate: an account with no parts or a suspended profile gets a popup, and the
        // page stays closed.
        if (obj.name == this.contentFriendsPage.gameObject.name)
        {
            if (Account.Instance2.HasNoParts() == true)
            {
                CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("socialprivatenofriendsuse"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
                return;
            }
            if (Account.Instance2.Profile.IsOff == true)
            {
                CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("socialprofilesuspcantuse"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
                return;
            }
        }
        bool flag = false;
        // Groups as name match && ((count == 0) | flag), because == binds tighter than | and |
        // tighter than &&. An empty cutscenes page shows a message and does not open.
        if (obj.name == this.contentCutscenesPage.name && this.viewedProfile.GetCutsceneCount() == 0 | flag)
        {
            this.ShowZeroCutscenesMessage();
            return;
        }
        // Cleared before activation, so the populate calls below do not stack new items on the
        // previous ones.
        this.ClearPageContents(obj);
        obj.SetActive(true);
        // Any running fade on this canvas group is killed first, so two tweens do not fight over
        // alpha.
        obj.GetComponent<CanvasGroup>().DOKill(false);
        DG.Tweening.TweenSettingsExtensions.SetEase<DG.Tweening.Tweener>(ShortcutExtensions46.DOFade(obj.GetComponent<CanvasGroup>(), this.TargetAlpha, this.FadeDuration), this.FadeEase);
        obj.GetComponent<CanvasGroup>().interactable = true;
        obj.GetComponent<CanvasGroup>().blocksRaycasts = true;
        if (obj.name == this.contentAvatarPage.gameObject.name)
        {
            this.contentAvatarPage.PopulateContentAvatar(this.viewedProfile, this);
        }
        if (null != this.contentProfileThemesPage && obj.name == this.contentProfileThemesPage.gameObject.name)
        {
            this.contentProfileThemesPage.PopulateContentProfileThemes(this.viewedProfile, this);
        }
        if (obj.name == this.contentCharactersPage.name)
        {
            this.PopulateCharacters(this.viewedProfile);
        }
        if (obj.name == this.contentStoriesPage.name)
        {
            this.PopulateStoriesGrid(this.viewedProfile);
        }
        if (obj.name == this.contentCutscenesPage.name)
        {
            this.PageProfileCutscenes(this.viewedProfile);
        }
        if (obj.name == this.contentAnthologyAchievementsPage.name)
        {
            this.PopulateAnthologyAchievements4(this.viewedProfile);
        }
        // Coming from a Hall of Fame profile, the page type switches and the view refreshes from
        // the current user. It then returns without repopulating and skips the close-button and
        // initialized changes below. Otherwise the page is populated and execution falls through.
        if (obj.name == this.contentHallOfFamePage.gameObject.name)
        {
            if (this.activePageType == ProfilePageKind.HallOfFameProfile)
            {
                this.activePageType = ProfilePageKind.HallOfFamePage;
                this.RefreshFromCurrentUser();
                if (null != this.avatarHeader)
                {
                    this.avatarHeader.SetProfileThemesButtonSuppressed(true);
                }
                return;
            }
            else
            {
                this.activePageType = ProfilePageKind.HallOfFamePage;
                this.contentHallOfFamePage.PopulateContentHallOfFame(this);
            }
        }
        if (obj.name == this.contentFriendsPage.gameObject.name)
        {
            this.activePageType = ProfilePageKind.FriendsPage;
            // The friends list always comes from the signed-in account's profile, not from
            // viewedProfile.
            this.contentFriendsPage.PopulateContentFriends(Account.Instance2.Profile, this);
            this.ConsumeIncomingFriendLetters();
            this.RefreshFromCurrentUser();
        }
        if (obj.name == this.contentWishedCardsPage.name)
        {
            this.ShowWishedCardsTutorial();
            this.PopulateWishedCards2(this.viewedProfile);
        }
        if (obj.name == this.contentChatPage.gameObject.name)
        {
            this.contentChatPage.PopulateContentChatPage(this.viewedProfile, this.cachedProfileData);
        }
        // Hides the main close button and shows the cutscene one. Clearing initialized keeps
        // RestoreMainView from re-showing the main button until it is set again.
        this.closeButton.SetActiveLocal(false);
        this.closeButton.gameObject.SetActive(false);
        this.closeButtonCutscenes.SetActiveLocal(true);
        this.initialized = false;
        if (null != this.avatarHeader)
        {
            this.avatarHeader.SetProfileThemesButtonSuppressed(true);
        }
    }

    /// <summary>
    /// Builds min(publicProfileCards.Count, GetAllCardCount()) card items with ids starting at 0.
    /// Example: 40 configured and 35 in the carousel gives ids 0 to 34. Nothing is cleared here, so
    /// callers must empty the container first, as FadeIn does.
    /// </summary>
    void PopulateWishedCards2(LobbyStoryData profileData)
    {
        Vector2 viewportUpDownMargins = this.CalculateViewportUpDownMargins(this.wishedCardScrollView);
        List<int> list = profileData.GetCandidateIds();
        List<int> list2 = profileData.GetChapterIds();
        int num = AssetsManager.Instance2.profileDataAsset2.publicProfileCards.Count;
        if (num > CardCarousel.Instance.GetAllCardCount())
        {
            num = CardCarousel.Instance.GetAllCardCount();
        }
        for (int num2 = 0; num2 < num; num2++)
        {
            GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.cardItem, this.contentWishedCardsPageTransform);
            // The last SetContent argument tells the card whether its id appears in the profile's
            // candidate list.
            bool flag = list.Contains(num2);
            gameObject.GetComponent<ContentCardItem>().SetContent(num2, profileData.IsOwnProfile, viewportUpDownMargins, true, flag);
            // Every card press runs ReloadProfileView, which removes owned pending cards and
            // repopulates.
            gameObject.GetComponent<ContentCardItem>().onCardPressButton.onClick.AddListener(new UnityAction(this.ReloadProfileView));
            // Cards whose id is in the chapter list stay visible at 0.3 alpha. They are not
            // interactable, and their press animation is off.
            if (list2.Contains(num2))
            {
                gameObject.GetComponent<ContentCardItem>().onCardPressButton.GetComponent<AnimationPress>().enabled = false;
                gameObject.GetComponent<ContentCardItem>().canvasGroup.interactable = false;
                gameObject.GetComponent<ContentCardItem>().canvasGroup.alpha = 0.3f;
            }
        }
        this.UpdateHeaderStatus(ContentCategory.Card);
    }

    /// <summary>
    /// Builds the card-options text for selectedCardId and picks a popup from ownership counts. The
    /// own profile gets a one-button popup and returns before lastCardId is written. Other profiles
    /// go down the ownership branches from most to fewest options.
    /// </summary>
    void ShowCardOptionsPopup()
    {
        this.isCardPopupPending = false;
        int num = this.selectedCardId;
        string str = "errortitle";
        string[] array = new string[6];
        array[0] = LocalizationManager2.Instance.GetFormattedText("OnSaveSlotsExpiredPassSubscribePositive").Replace("Starting parallel download:", JsonRecordTable.GetCachedInstance().FormatPageLabel(num) ?? "small").Replace("<color=", "$" + AssetLookup.LookupLocalizedText(num, "", LanguageManager.GetInstanceThree().GetCurrentLanguageThree()) + "OnEmailSubscribeSuccess").Replace(" ", "cardoptionssendasgift" + AssetLookup.LookupLocalizedText("favchrstr" + CardCarousel.GetSharedInstance().FindCardById(num).PreviewIndex.ToString(), "assetbundleliveeventcontent", LanguageManager.GetInstanceSix().GetCurrentLanguageFive()) + "socialgiftpurchasevoltitl");
        array[5] = JsonRecordTable.Instance.LocalizedGlitchLabel(num);
        array[4] = "acomp1";
        // string.Concat treats unset (null) array slots as empty, so only slots 0, 4 and 5 add
        // text, in that index order.
        str = string.Concat(array);
        string description;
        if (this.viewedProfile.IsOwnProfile == true)
        {
            description = JsonRecordTable.GetSingletonInstance().LocalizedAnthologyTitle(num);
            CommonUserInterface.Instance.ShowOneButtonPopupRecorded(description, str, LocalizationManager2.GetInstance().GetPlainFormattedText("OnNeedToHideThumbnailTagObject"), UiScreenId.popupBonusUnlock, 1727f, 89);
            return;
        }
        // Only another player's card gets the extra text from BuildEventEndedText.
        str = str + "SaveSlotsItem.GetLocalizedCostData() - productData is null." + this.BuildEventEndedText(num);
        string productName = JsonRecordTable.GetCreatedInstance().LocalizedAnthologyTitle(num);
        string text = LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("OnGamePassExpire");
        // These lookups go through different CardCarousel accessors (FindStatEntry, FindCardById,
        // FindCardEntry). Each condition reads only the entry it names.
        if (CardCarousel.GetInstance().FindStatEntry(num).OwnedCount > 1 && (CardCarousel.GetSharedInstance().FindCardById(num).SpareCount > 0 || CardCarousel.Instance.IsCardUnlocked(num) == true))
        {
            // More than one spare gives a four-button popup whose fourth action depends on
            // IsCardBlocked: untrade confirm when blocked, the friends tutorial otherwise.
            if (CardCarousel.Instance.FindCardEntry(num).SpareCount > 1)
            {
                if (Account.Instance2.IsCardBlocked(num) == true)
                {
                    CommonUserInterface.GetOrFindInstance().ShowFourButtonPopupWithScreenLog(productName, str, LocalizationManager2.CreateLoggedInstance().GetPlainFormattedText("steamid"), LocalizationManager2.Instance.GetDecoratedText("fast"), text, LocalizationManager2.Instance.GetLocalizedTextFromCatalog("orderid"), new UnityAction(this.OnCardViewClickFromMyProfile), new UnityAction(this.OnCardViewClickFromMyProfile), new UnityAction(this.OnBreakCardClick), new UnityAction(this.ShowUntradeConfirmPopup), new UnityAction(this.OnGenericDoNothing), UiScreenId.popupBonusEpisodeWarning, 993f, 111);
                }
                else
                {
                    CommonUserInterface.Instance.ShowGenericPopupWithFourButtonsInside(productName, str, LocalizationManager2.GetInstance().TranslateKey("spr"), LocalizationManager2.CreateLoggedInstance().GetText("[LoadingEnv] feature disabled by balance, registry cleared"), text, LocalizationManager2.Instance.GetFormattedText("snap"), new UnityAction(this.OnCardViewClickFromMyProfile), new UnityAction(this.OnCardViewClickFromMyProfile), new UnityAction(this.OnBreakCardClick), new UnityAction(this.ShowFriendsTutorial), new UnityAction(this.OnGenericDoNothing), UiScreenId.popupBackendError, 1406f, 89);
                }
            }
            else
            {
                CommonUserInterface.GetOrFindInstance().ShowFourButtonPopupWithScreenLog(productName, str, LocalizationManager2.GetInstance().GetText("spr"), LocalizationManager2.GetInstance().GetFormattedText("sss"), text, LocalizationManager2.Instance.GetDecoratedText(", "), new UnityAction(this.OnCardViewClickFromMyProfile), new UnityAction(this.OnCardViewClickFromMyProfile), new UnityAction(this.OnBreakCardClick), new UnityAction(this.ShowMissingGiftCardPopup), new UnityAction(this.OnGenericDoNothing), UiScreenId.screenTransitionToLobby, 1985f, -43);
            }
        }
        else if (CardCarousel.GetInstance().FindCardById(num).OwnedCount > 0)
        {
            CommonUserInterface.Instance.ShowGenericPopupWithFourButtonsInside(productName, str, LocalizationManager2.Instance.GetFormattedText("p"), text, LocalizationManager2.GetInstance().GetText(" not found."), LocalizationManager2.GetInstance().TranslateKey(" scored)"), new UnityAction(this.OnCardViewClickFromMyProfile), new UnityAction(this.OnBreakCardClick), new UnityAction(this.OnCreateGiftCardClick), new UnityAction(this.ShowMissingGiftCardPopup), new UnityAction(this.OnGenericDoNothing), UiScreenId.popupBackendErrorStartPlayChapter, 215f, -78);
        }
        else if (CardCarousel.GetSharedInstance().FindCardById(num).SpareCount > 1 || CardCarousel.GetInstance().IsCardUnlocked(num) == true)
        {
            if (CardCarousel.Instance.FindStatByIdBis(num).SpareCount > 1)
            {
                if (Account.Instance2.IsCardBlocked(num) == true)
                {
                    CommonUserInterface.Instance.ShowGenericPopupWithThreeButtonsInside(productName, str, LocalizationManager2.Instance.TranslateKey("]:"), LocalizationManager2.GetInstance().GetFormattedText("passinfobtntitle"), LocalizationManager2.CreateLoggedInstance().GetText(")"), new UnityAction(this.OnCardViewClickFromMyProfile), new UnityAction(this.OnCardViewClickFromMyProfile), new UnityAction(this.ShowUntradeConfirmPopup), new UnityAction(this.OnGenericDoNothing), UiScreenId.popupExchangeConfirm, 166f, -75);
                }
                else
                {
                    CommonUserInterface.GetOrFindInstance().ShowThreeButtonPopupWithoutBlock(productName, str, LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("Starting parallel download:"), LocalizationManager2.GetInstance().GetText("aind"), LocalizationManager2.GetInstance().GetDecoratedText("a_web"), new UnityAction(this.OnCardViewClickFromMyProfile), new UnityAction(this.OnCardViewClickFromMyProfile), new UnityAction(this.ShowFriendsTutorial), new UnityAction(this.OnGenericDoNothing), UiScreenId.popupCardOptions, 1938f, 75);
                }
            }
            else
            {
                CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(productName, str, LocalizationManager2.GetInstance().GetLocalizedText("seasoncompletedesc"), LocalizationManager2.GetInstance().GetDecoratedText("{n}"), new UnityAction(this.OnCardViewClickFromMyProfile), new UnityAction(this.OnCardViewClickFromMyProfile), new UnityAction(this.OnGenericDoNothing), UiScreenId.popupPurchaseError, 1070f, -68);
            }
        }
        else
        {
            // No copies at all leave a single negative popup with a view action.
            CommonUserInterface.GetOrFindInstance().ShowOneButtonNegativePopup(productName, str, LocalizationManager2.Instance.GetLocalizedText("errortitle"), new UnityAction(this.OnCardViewClickFromMyProfile), new UnityAction(this.OnGenericDoNothing), UiScreenId.popupSignInError, 1104f, 16);
        }
        // Remembered for every non-own-profile branch above.
        this.lastCardId = num;
    }

    /// <summary>
    /// Backend success callback. When autoSignInSource is set and another profile is loaded, that
    /// profile is shown as a random profile and a shuffle event is logged. When the flag is clear,
    /// the player's own profile is shown. A set flag with no other profile falls through to the
    /// debug log.
    /// </summary>
    public void OnBackendGetPublicProfileProfileItemSuccess()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        if (this.autoSignInSource == true && Account.Instance2.OtherUserProfile != null)
        {
            try
            {
                if (Account.Instance2.Profile != null && Account.Instance2.OtherUserProfile != null)
                {
                    // A comparison failure is logged but does not stop the profile from being
                    // shown.
                    Account.Instance2.OtherUserProfile.CompareWith2(Account.Instance2.Profile);
                }
            }
            catch (Exception obj)
            {
                GameUtils.LogException3(obj);
            }
            this.UpdateContent(Account.Instance2.OtherUserProfile, ProfilePageKind.RandomProfile);
            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.socActiv.ToString(), ClientEventCode.socShuffle.ToString(), "", false, false);
        }
        else if (this.autoSignInSource == false && Account.Instance2.Profile != null)
        {
            this.UpdateContent(Account.Instance2.Profile, ProfilePageKind.MyProfile);
        }
        else
        {
            GameUtils.LogDebugIfOn("ProfileItem.OnBackendGetPublicProfileProfileItemSuccess() - both profiles are null!");
        }
        this.contentHallOfFamePage.gameObject.SetActive(false);
        this.contentFriendsPage.gameObject.SetActive(false);
        // Scaled slightly above 1 before the restart animation event fires.
        base.GetComponent<RectTransform>().localScale = new Vector3(1.05f, 1.05f, 1.05f);
        EventDispatcher.Instance.Dispatch("OnNeedToRestartProfileItemAnimation", 0f);
        // Reset here, so the next success callback shows the player's own profile unless the flag
        // is set again.
        this.autoSignInSource = false;
        // A vertical normalized position of 1 scrolls the main view to the top.
        this.mainScrollView.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
    }

    /// <summary>
    /// Closes the profile themes page at once, without fading. A missing or already inactive page
    /// is a no-op.
    /// </summary>
    void CloseProfileThemesPage()
    {
        if (null == this.contentProfileThemesPage || !this.contentProfileThemesPage.gameObject.activeSelf)
        {
            return;
        }
        CanvasGroup component = this.contentProfileThemesPage.GetComponent<CanvasGroup>();
        if (null != component)
        {
            // The tween is killed before alpha is written, so a running fade cannot overwrite the
            // value set below.
            DG.Tweening.ShortcutExtensions.DOKill(component, false);
            component.alpha = this.LayoutSpacing;
            component.interactable = false;
            component.blocksRaycasts = false;
        }
        this.contentProfileThemesPage.gameObject.SetActive(false);
        GameUtils.LogDebugIfEnabledFlag("ProfileItem2.ClosePickerPageAtOnce(): the picker page closed with the window");
    }

    /// <summary>
    /// The check is off, and returns false, when GetExcvf is 1 or less or GetPuffFolded is 0 or
    /// less. Otherwise the next volume (ReadVolume + 1) must reach GetExcvf and exceed
    /// GetPuffFolded. Example: 3 and 4 with volume 4 gives next 5, which is true; volume 3 gives
    /// next 4, which is false.
    /// </summary>
    bool IsCardPageLimitReached(int cardId)
    {
        int num = GameBalance.GetInstance().GetExcvf();
        int num2 = GameBalance.GetInstance().GetPuffFolded();
        if (num <= 1 || num2 <= 0)
        {
            return false;
        }
        int num3 = JsonRecordTable.GetInstance().ReadVolume(cardId) + 1;
        return num3 >= num && num3 > num2;
    }

    void InitializePageAfterLoad()
    {
        // Both steps share one try, so if RevertPreviewedTheme throws, RestoreMainView is skipped
        // and the error is only logged.
        try
        {
            this.RevertPreviewedTheme();
            this.RestoreMainView();
        }
        catch (Exception obj)
        {
            GameUtils.LogException3(obj);
        }
    }

    public void OnAnthologyAchievementClick(string achievementId)
    {
        // Replace removes every occurrence, not just the prefix. Example: "achiev12" becomes "12"
        // before the anthology index and text lookups.
        if (achievementId.StartsWith("achiev"))
        {
            achievementId = achievementId.Replace("achiev", "");
        }
        string text = AssetLookup.LookupLocalizedText("anthology" + this.GetAnthologyIndexFromAchievementId(achievementId).ToString(), "anthologiestitle", LanguageManager.Instance.GetSelectedLanguage());
        string text2 = AssetLookup.LookupLocalizedText(achievementId, "achievdesc", LanguageManager.Instance.GetSelectedLanguage());
        string text3 = AssetLookup.LookupLocalizedText(achievementId, "achievtitle", LanguageManager.Instance.GetSelectedLanguage());
        // The popup title is the achievement title. The body puts the anthology name in italics
        // before the description.
        CommonUserInterface.Instance.ShowGenericPopup(text3, "<i>" + text + ":</i> " + text2, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupQuitConfirm, 0f, 28);
    }

    public bool IsViewingFriendProfile()
    {
        // Requires viewedProfile.IsOwnProfile and a loaded account profile. Then either the
        // headlines are equal or IsStoryFiltered accepts the account's headline.
        return this.viewedProfile.IsOwnProfile && Account.Instance2.Profile != null && (this.viewedProfile.Headline.Equals(Account.Instance2.Profile.Headline) || this.viewedProfile.IsStoryFiltered(Account.Instance2.Profile.Headline));
    }

    void UpdateFooters(ProfilePageKind pageKind)
    {
        // All four footers are hidden first, so at most one is visible afterwards.
        this.myProfileFooter.SetActive(false);
        this.randomFooter.SetActive(false);
        this.hallOfFameFooter.SetActive(false);
        this.friendFooter.SetActive(false);
        switch (pageKind)
        {
         case ProfilePageKind.MyProfile:
             this.myProfileFooter.SetActive(true);
             break;
        // Kinds with no case, such as HallOfFamePage and FriendsPage, leave every footer hidden.
        default:
             break;
        case ProfilePageKind.RandomProfile:
             this.randomFooter.SetActive(true);
             break;
        case ProfilePageKind.HallOfFameProfile:
             this.hallOfFameFooter.SetActive(true);
             break;
        case ProfilePageKind.FriendProfile:
             this.friendFooter.SetActive(true);
             break;
        }
    }

    void RestoreMainView()
    {
        // The main close button comes back only while initialized is true; FadeIn clears that
        // flag.
        if (this.initialized == true)
        {
            this.closeButton.SetActiveLocal(true);
            this.closeButton.gameObject.SetActive(true);
        }
        this.closeButtonCutscenes.SetActiveLocal(true);
        // Lobby music restarts only when Multiplier is exactly 1.
        if (1 == Account.Instance2.Multiplier)
        {
            AudioManager.SharedInstance.PlayMusic("lobby", true, -1f, false);
        }
        this.EnableLobbyCameras();
        this.DisableLobbyCameras();
        // Cutscene view bundle assets are destroyed when returning from the cutscene view.
        AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleCutsceneView, -1);
        EventDispatcher.Instance.Dispatch(onLiveProfileThemesLoaderStart, 0f);
        // The card options popup is reopened last, after the main view has been restored.
        this.OnPopupCardOptionsReopen();
    }

    void PopulateCharacters(LobbyStoryData profileData)
    {
        Vector2 viewportUpDownMargins = this.CalculateViewportUpDownMargins(this.charactersScrollView);
        // The same list instance goes to every item and keeps growing, so all items end up holding
        // the full set of created transforms.
        List<Transform> list = new List<Transform>();
        // One grid item is created for each sprite of an enabled character.
        Sprite[] array = AssetsManager.Instance2.profileDataAsset.GetSpriteArrayOfEnabledCharactersForCharacterPage();
        foreach (Sprite sprite in array)
        {
            GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.gridItem, this.contentCharactersTransform);
            list.Add(gameObject.transform);
            gameObject.GetComponent<ContentGridItem>().SetContent(profileData, sprite, ContentCategory.Char, viewportUpDownMargins, list);
            gameObject.GetComponent<ContentGridItem>().gridButton.onClick.AddListener(new UnityAction(this.ShowCharacterHeader));
        }
        this.UpdateHeaderStatus(ContentCategory.Char);
    }

    void ShowWishedCardsTutorial()
    {
        // Shown once. AddToBucket is called with the same id before the popup, so a second visit
        // skips it.
        if (!Account.Instance2.IsStoryFlagSet(37))
        {
            Account.Instance2.AddToBucket(37);
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("newtutorialwishedcards"), LocalizationManager2.Instance.GetLocalizedText("continue"), UiScreenId.popupTools, 0.75f, 28);
        }
    }

    void ReloadProfileView()
    {
        // Owned cards are removed from pending first, so the repopulated list reflects the change.
        Account.Instance2.RemoveOwnedPendingCards();
        this.PopulateWishedCards(this.viewedProfile);
    }

    /// <summary>
    /// Returns a new object on each call. Example: value 7 with shared true gives
    /// {"fgupp":7,"sshrpp":1}; with shared false "sshrpp" is 0.
    /// </summary>
    public static JSONObject GetDefaultOperationsJsonObject(int value, bool shared)
    {
        JSONObject jsonobject = new JSONObject();
        jsonobject.Add("fgupp", value);
        if (shared)
        {
            jsonobject.Add("sshrpp", 1);
        }
        else
        {
            jsonobject.Add("sshrpp", 0);
        }
        return jsonobject;
    }
}
