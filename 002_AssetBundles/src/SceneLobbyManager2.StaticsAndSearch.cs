/*
 * Drives the story lobby. Static fields hold state that outlives a scene reload, such as
 * offerwall, exchange, ad and save-system results, while instance methods lay out the carousel of
 * anthology thumbnails and live-event cards and run story searches. Search results are chosen by
 * the ranker first and then topped up from the candidate list. Popups are built with
 * CommonUserInterface from localized keys, and moves to other screens go through the fader, whose
 * completion callback runs the next step. Most methods catch exceptions, log them with
 * GameUtils.LogException3 and return a fallback value, so a failure leaves the lobby running. The
 * carousel builder sets anthologyPreview2, and the focus-view methods read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public partial class SceneLobbyManager2 : MonoBehaviour
{
    /// <summary>
    /// Static, like the other fields here, so the value lasts across lobby scene loads for the
    /// whole app session.
    /// </summary>
    public static int freePlayPassAnthologyIndex = -1;

    private static bool assetBundlesCleared = false;

    private static bool isSearchPending = false;

    public static int currentlyPlayingAnthology = -1;

    public static int newSaveSystemErrorCode0 = -1;

    public static int newSaveSystemErrorCode1 = -1;

    public static int newSaveSystemErrorCode2 = -1;

    public static int selectedFirstStoryOffering = -1;

    public static int anthologyPropertiesInitializationCounter = 0;

    public static bool returnedFromCompletedStoryChapter = false;

    public static bool returnedFromStory = false;

    public static bool lobbyIsLoading = false;

    public static bool anthologyIsComplete = false;

    private static string AdSuccessCallbackName = "OnLobbyStoryManagerAdsProviderAdSuccess";

    private static string AdFailedCallbackName = "OnLobbyStoryManagerAdsProviderAdFailed";

    public static int incentAdResultAmount = 0;

    public static int incentAdResultRewardType = 0;

    public static int offerwallPrepareResult = 0;

    public static int offerwallPrepareCurrencyIndex = -1;

    public static int offerwallRewardsCredited = 0;

    public static int offerwallRewardsUnlinked = 0;

    /// <summary>
    /// Fixed at five slots. Callers index it directly, so an index of five or more throws.
    /// </summary>
    public static int[] offerwallRewardAmounts = new int[5];

    public static int offerwallConvertResult = -1;

    public static int offerwallConvertCurrencyIndex = -1;

    public static int offerwallConvertCount = 0;

    public static int offerwallConvertPassResult = -1;

    public static int offerwallConvertPassTier = -1;

    public static int offerwallConvertPassCount = 0;

    public static int exchangeResult = -1;

    public static int exchangeResultIndex = -1;

    public static int exchangeResultTokens = 0;

    public static bool offerwallAnnouncePending = false;

    public static int[] offerwallAnnounceAmounts = new int[5];

    public static int startPlayChapterBackendOperationResult = 0;

    public static int energyFireTime = 1000000;

    public static int dailyRewardFireTime = 86400;

    public static bool showNewSeasonUnlocked = false;

    public static bool showAnthologyComplete = false;

    public static bool showAnthologyCompleteSpecialEpisode = false;

    private static int lastOfferwallAction = 0;

    private static readonly Color32 highlightOrangeColor = new Color32((byte)246, (byte)189, (byte)98, (byte)255);

    public static readonly Color32 footerBadgePink = new Color32((byte)255, (byte)77, (byte)138, (byte)255);

    private static readonly bool isTestBuild = false;

    public static int startChapterManInTheMiddleAttack = 0;

    public static bool lobbyIsActive = false;

    public static bool doNotUpdatePercent = false;

    private static bool isLobbyReadyForAnalytics = false;

    private static bool isSpinsRefreshing = false;

    private static bool isEnergyRefreshing = false;

    public static int spinsFireTime = 1000000;

    private static SceneLobbyManager2 Instance = null;

    /// <summary>
    /// Set back to null by RunStorySearch whenever search is unavailable.
    /// </summary>
    private static string cachedText = null;

    private static readonly int[] specialAnthologyIndices = new int[] { 21 };

    /// <summary>
    /// TextMeshPro space tags with negative em widths that pull an icon glyph closer to its
    /// neighbours. The prefixes and suffixes pair up by index, so both arrays must stay the same
    /// length.
    /// </summary>
    private static readonly string[] IconTagPrefixes = new string[] { "<space=-0.23em>", "<space=-0.18em>", "<space=-0.21em>", "<space=-0.21em>", "<space=-0.23em>" };

    private static readonly string[] IconTagSuffixes = new string[] { "<space=-0.05em>", "<space=-0.10em>", "<space=-0.08em>", "<space=-0.08em>", "<space=-0.05em>" };

    public void OnPopupNotEnoughEnergyOrHardCurrencyGetMore()
    {
        // The purchase manager is initialized before the fade starts.
        // OnPopupNotEnoughEnergyOrHardCurrencyGetMore2 runs only when the fade-in tween completes.
        PurchaseManagerBridge.Instance.GetPurchaseManager().Initialize();
        CommonUserInterface.Instance.GetFader().FadeIn(new TweenCallback(this.OnPopupNotEnoughEnergyOrHardCurrencyGetMore2));
    }

    private void OnOfferwallPassCancelled()
    {
        // Logs before the reset, so the message shows the tier that was pending rather than -1.
        GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2: offerwall pass cancelled for tier " + this.pendingExchangeIndex);
        this.pendingExchangeIndex = -1;
    }

    private void ResetOfferwallState()
    {
        this.StopLobbyParticles();
    }

    /// <summary>
    /// Rebuilds the grouped grid for the continue-playing filter, and only when that filter is grouped. If
    /// it has no grid yet, it can untick that filter's toggle when the account has no available
    /// entries. If a grid exists, the grid is removed and rebuilt only when it was visible and the
    /// filter still matches, and the new parent is left inactive.
    /// </summary>
    private void UpdateFilterGroup(bool clearToggleIfEmpty)
    {
        try
        {
            StoryFilter alphabet = StoryFilter.filterContinuePlaying;
            if (!IsGroupedFilter(alphabet))
            {
                return;
            }
            UnityEngine.GameObject gameObject = null;
            for (int i = 0; i < this.filterGrids.Count; i++)
            {
                if (null != this.filterGrids[i] && alphabet == this.filterGrids[i].GetComponent<GridController>().filter)
                {
                    gameObject = this.filterGrids[i];
                    break;
                }
            }
            if (null == gameObject)
            {
                if (clearToggleIfEmpty)
                {
                    // The toggle is considered only when Ociil is not set or a pattern has already
                    // loaded.
                    if (!GameBalance.GetInstance().IsOciilSet() || this.isPatternLoaded)
                    {
                        if (0 == Account.Instance2.FilterAvailableEntryIds(AssetsManager.Instance2.anthologyAssets).Count)
                        {
                            FilterItem[] componentsInChildren = this.scrollView2Controller.GetComponentsInChildren<FilterItem>(true);
                            // Starts at 1, so the first FilterItem in the list is never unticked
                            // here.
                            for (int j = 1; j < componentsInChildren.Length; j++)
                            {
                                if (alphabet == componentsInChildren[j].id)
                                {
                                    componentsInChildren[j].toggle.isOn = false;
                                    break;
                                }
                            }
                        }
                    }
                }
                return;
            }
            // The active state is read before RemoveGridsByFilter and RemoveGridsForFilter take
            // the grid away, because it decides whether a rebuild follows.
            bool activeSelf = gameObject.activeSelf;
            this.isPatternLoaded = false;
            this.RemoveGridsByFilter(alphabet);
            this.RemoveGridsForFilter(alphabet);
            if (!activeSelf || !this.IsFilterMatch(alphabet))
            {
                return;
            }
            UnityEngine.GameObject gameObject2 = this.BuildGroupedParent(alphabet);
            if (null != gameObject2)
            {
                // The rebuilt parent starts hidden, so a rebuild never shows the group by itself.
                gameObject2.SetActive(false);
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    public bool ExchangeRequestInFlight()
    {
        // activeRequestRow is -1 when no row is waiting, so any index from zero up counts as a
        // request in flight. A backend error on screen counts as well.
        return this.backendErrorShown || this.activeRequestRow >= 0;
    }

    private void ReloadLobbyContent2()
    {
        this.UpdatePassesExpiredBadge();
    }

    public void OpenWheelOfFortuneFinal()
    {
        try
        {
            this.wheelFade.SetActive(true);
            // The fade object is switched on before the coroutine starts, so the transition runs
            // on an active object.
            base.StartCoroutine(this.TransitionFocusRoutine(this.wheelFade, this.wheelItem, this.timeFocusItemAnimation, true));
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    public static string ExchangePassLine(int passTier)
    {
        // The localization key is built from the tier, so tier 2 reads "passtitletype2". The space
        // tags tighten the gaps around the genre label.
        return "<space=-0.31em>" + GetGenreLabel(passTier) + "<space=-0.46em> " + LocalizationManager2.Instance.GetLocalizedText("passtitletype" + passTier);
    }

    private void NoOpHandler()
    {
    }

    /// <summary>
    /// Counts anthologies that have an account entry and whose header's IsChapterOverTotalStrict
    /// accepts the played-chapter count from GetPlayedChapters(-1). Anthologies with no account
    /// entry are skipped.
    /// </summary>
    private int CountUnlockedAnthologies()
    {
        int num = 0;
        for (int i = 0; i < AssetsManager.Instance2.anthologyAssets.Count; i++)
        {
            if (Account.Instance2.FindAnthologyEntry(AssetsManager.Instance2.anthologyAssets[i].header.index) != null && AssetsManager.Instance2.anthologyAssets[i].header.IsChapterOverTotalStrict(Account.Instance2.FindAnthologyEntry(AssetsManager.Instance2.anthologyAssets[i].header.index).GetProgress(-1)))
            {
                num++;
            }
        }
        return num;
    }

    private void ShowSocialJoinRequestPopup()
    {
        // Saved at once, so the request counts as shown even if the session ends before the player
        // picks a button.
        PlayerPrefs.SetInt("socialJoinRequest", 1);
        PlayerPrefs.Save();
        // Russian players get the Vkontakte screen id and ReportRussianLanguage on accept.
        // Everyone else gets the Facebook screen and FlushLog. Both cases run ResetLobbyState2 on
        // decline.
        if (LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.ru)
        {
            CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("socialjointitle"), LocalizationManager2.Instance.GetLocalizedText("socialjoinbody"), LocalizationManager2.Instance.GetLocalizedText("socialjoinyes"), LocalizationManager2.Instance.GetLocalizedText("socialjoinno"), new UnityEngine.Events.UnityAction(this.ReportRussianLanguage), new UnityEngine.Events.UnityAction(this.ResetLobbyState2), UiScreenId.popupSocialJoinRequestVkontakte, 0f, 28);
            return;
        }
        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("socialjointitle"), LocalizationManager2.Instance.GetLocalizedText("socialjoinbody"), LocalizationManager2.Instance.GetLocalizedText("socialjoinyes"), LocalizationManager2.Instance.GetLocalizedText("socialjoinno"), new UnityEngine.Events.UnityAction(this.FlushLog), new UnityEngine.Events.UnityAction(this.ResetLobbyState2), UiScreenId.popupSocialJoinRequestFacebook, 0f, 28);
    }

    private void ShowBackendErrorPopup()
    {
        // The connecting animation is stopped first, so it does not stay on screen behind the
        // error popup.
        CommonUserInterface.Instance.HideConnectingAnimation();
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupBackendError, 0f, 28);
    }

    /// <summary>
    /// Builds at most two cards, one for stories in progress and one for completed stories. A list
    /// with no anthologies adds no card. On an exception, the cards built so far are returned.
    /// </summary>
    private List<CardEntry> BuildContinuePlayingCoverList()
    {
        List<CardEntry> list = new List<CardEntry>();
        try
        {
            List<int> list2 = this.CollectFilteredAnthologies(StoryFilter.filterContinuePlaying);
            if (list2.Count > 0)
            {
                list.Add(this.CreateFilterItem("coverContinue", list2.Count, 0, 0, "", "mystoriespattern", StoryFilter.filterContinuePlaying, list2));
            }
            List<int> list3 = this.CollectFilteredAnthologies(StoryFilter.filterCompleted);
            if (list3.Count > 0)
            {
                list.Add(this.CreateFilterItem("coverCompleted", list3.Count, 0, 0, "", "mystoriespattern", StoryFilter.filterCompleted, list3));
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
        return list;
    }

    private List<CardEntry> BuildPopularCoverList()
    {
        List<CardEntry> list = new List<CardEntry>();
        try
        {
            // An empty popular list gives an empty result, not a card with a count of zero.
            List<int> list2 = this.CollectFilteredAnthologies(StoryFilter.filterMostPopular);
            if (list2.Count > 0)
            {
                list.Add(this.CreateFilterItem("coverPopular", list2.Count, 0, 0, "", "popularpattern", StoryFilter.filterMostPopular, list2));
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
        return list;
    }

    private void ShowSignInSuccessPopup()
    {
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("notifposteffects"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupSignInSuccess, 0.2f, 28);
    }

    private void CopySourceSlotsToDisplayed()
    {
        // Copies element by element over the length of anthologyStates, so baseHintStates must be
        // at least as long or this throws.
        for (int i = 0; i < this.anthologyStates.Length; i++)
        {
            this.anthologyStates[i] = this.baseHintStates[i];
        }
    }

    public void HideStoryRestartPopup()
    {
        CommonUserInterface.Instance.GetStoryRestartPopup().Hide();
    }

    public bool IsIncentAdCooling()
    {
        // Returns false when the timer or the account is missing. Otherwise the ad is cooling only
        // while the timer has not run out and SketchCount is not zero.
        return !(null == this.HardTimerState || null == Account.Instance2) && !this.HardTimerState.IsElapsed() && Account.Instance2.SketchCount != 0;
    }

    public static string BuildPassStatusText(int passTier)
    {
        // Joins, in order, the genre label, CoverNewFallback, fixed markers and the formatted text
        // whose id is offset by the tier.
        return GetGenreLabel(passTier) + CoverNewFallback + "sslind" + LocalizationManager2.Instance.GetFormattedTextById(9 + passTier) + "lnls";
    }

    private void CloseFocusItemAndFadeOut()
    {
        // Focus closes first. The thumbnail tag is then hidden through an event carrying the
        // preview's index, and SaveAllAndResume runs only after the fade-out tween ends.
        this.focusItem.GetComponent<FocusItem>().CloseFocus();
        if (null != this.anthologyPreview2)
        {
            EventDispatcher.Instance.Dispatch("OnNeedToHideThumbnailTagObject", this.anthologyPreview2.index);
        }
        CommonUserInterface.Instance.GetFader().FadeOut(new TweenCallback(this.SaveAllAndResume));
    }

    public void OnOpenStoryCardFocusItem()
    {
        // Closes the current focus and reopens it on anthologyPreview2, the preview the carousel
        // builder picked.
        this.focusItem.GetComponent<FocusItem>().CloseFocus();
        this.OpenFocusItem(this.anthologyPreview2);
    }

    private void ShowDownloadErrorRetryPopup()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        // Both buttons run RefreshAnthologyView, so dismissing the popup also retries. The device
        // id is added to the body text.
        CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error") + " (" + Account.Instance2.DeviceId + ")", LocalizationManager2.Instance.GetLocalizedText("retry"), new UnityEngine.Events.UnityAction(this.RefreshAnthologyView), new UnityEngine.Events.UnityAction(this.RefreshAnthologyView), UiScreenId.popupBackendErrorGetDefaultBundles, 0f, 28);
    }

    /// <summary>
    /// The count starts at 1, and the loop adds the available chapters of each story from index 1
    /// up to maxStories minus one, stopping at the size of availableStories. For example, with
    /// maxStories 4 and three available stories, stories 1 and 2 are added, giving 1 plus their two
    /// counts. An unknown anthology returns 1. Unknown story headers are skipped, and an exception
    /// returns 0.
    /// </summary>
    public int CountAvailableChapters(int anthologyIndex)
    {
        try
        {
            int num = 1;
            int num2 = 0;
            while (num2 < AssetsManager.Instance2.anthologyAssets.Count)
            {
                if (AssetsManager.Instance2.anthologyAssets[num2].header.index == anthologyIndex)
                {
                    for (int i = 1; i < AssetsManager.Instance2.anthologyAssets[num2].header.maxStories; i++)
                    {
                        if (i < AssetsManager.Instance2.anthologyAssets[num2].header.availableStories.Count)
                        {
                            AssetStoryHeader assetStoryHeader = AssetLookup.FindStoryHeaderByIndex(AssetsManager.Instance2.anthologyAssets[num2].header.availableStories[i]);
                            if (null != assetStoryHeader)
                            {
                                num += assetStoryHeader.availableChaptersCount;
                            }
                        }
                    }
                }
                num2++;
            }
            return num;
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
        return 0;
    }

    private void ShowOfferwallPassCoveredPopup(int passTier)
    {
        // {pass} is replaced with the localized pass title. When the current pass tier is above
        // the requested one, a different text is used. An unsynced registry gives -1, which never
        // picks that branch for tiers from -1 up.
        string bodyText = LocalizationManager2.Instance.GetLocalizedTextById(1363).Replace("{pass}", LocalizationManager2.Instance.GetLocalizedText("passtitletype" + passTier));
        if (this.GetCurrentGamePassTier() > passTier)
        {
            bodyText = LocalizationManager2.Instance.GetLocalizedTextById(1437);
        }
        GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2: offerwall pass covered popup for tier " + passTier);
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), bodyText, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupOfferwallPassCovered, 0f, 28);
    }

    private void RebuildLobbyLayout()
    {
        this.DisableCanvases();
    }

    private void HideRewardsAndShowGetMore()
    {
        // The popover is optional. If it exists, it is hidden before moving on to the store path.
        if (null != this.rewardsPopover)
        {
            this.rewardsPopover.Hide();
        }
        this.OnPopupNotEnoughEnergyOrHardCurrencyGetMore();
    }

    private void RefreshStoryStateAfterPopup()
    {
        this.ProcessPendingReload();
    }

    /// <summary>
    /// Rebuilds the carousel. Anthologies with a positive display order are sorted by that order
    /// and dealt alternately into two lists, and the odd list is reversed and placed first. For
    /// sorted a,b,c,d,e this gives d,b,a,c,e, and the middle index (5/2 = 2) holds a, so the
    /// first-ranked anthology sits in the centre and becomes anthologyPreview2. Live-event cards
    /// follow the anthologies, and one of them can take over the centre.
    /// </summary>
    private void RebuildLargeItemsAndCards()
    {
        this.displayedAnthologyIds.Clear();
        this.gridThumbnails.Clear();
        this.cardItems.Clear();
        Dictionary<int, int> dictionary = new Dictionary<int, int>();
        for (int i = 0; i < this.anthologyDisplayOrder.Length; i++)
        {
            dictionary.Add(i, this.anthologyDisplayOrder[i]);
        }
        // orderby is stable, so anthologies with equal order values keep their index order.
        // Entries below zero (not displayed) are dropped.
        dictionary =
            (from x in dictionary
             orderby x.Value
             where x.Value >= 0
             select x).ToDictionary((KeyValuePair<int, int> x) => x.Key, (KeyValuePair<int, int> x) => x.Value);
        List<int> list = new List<int>();
        List<int> list2 = new List<int>();
        List<int> list3 = new List<int>();
        for (int i = 0; i < dictionary.Count; i++)
        {
            if (i % 2 == 0)
            {
                list.Add(dictionary.Keys.ElementAt(i));
            }
            else
            {
                list2.Add(dictionary.Keys.ElementAt(i));
            }
        }
        list2.Reverse();
        list3.AddRange(list2);
        list3.AddRange(list);
        int num = list3.Count / 2;
        for (int j = 0; j < list3.Count; j++)
        {
            // Each item gets its own closure object, so each thumbnail's click callback applies
            // its own preview.
            PreviewAnthologyClosure previewClosure = new PreviewAnthologyClosure();
            previewClosure.owner = this;
            previewClosure.tempAssetAnthologyPreview2 = AssetLookup.FindAnthologyPreview2(list3[j]);
            if (null != previewClosure.tempAssetAnthologyPreview2)
            {
                GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.largeItemPrefab, this.largeItemsParent);
                this.gridThumbnails.Add(gameObject);
                gameObject.GetComponent<ThumbnailItem>().SetContent(previewClosure.tempAssetAnthologyPreview2, new UnityEngine.Events.UnityAction(previewClosure.ApplyPreview), this.anthologyHintStates[previewClosure.tempAssetAnthologyPreview2.index], this.defaultTagSprite, this.inDevelopmentTagSprite, this.completedTagSprite, this.onHiatusTagSprite, null, this.FindFilterForAnthology(previewClosure.tempAssetAnthologyPreview2.index));
                this.AddPageIndicator();
                // A preview whose lookup fails at the centre index leaves anthologyPreview2 with
                // its earlier value.
                if (j == num)
                {
                    this.anthologyPreview2 = previewClosure.tempAssetAnthologyPreview2;
                }
            }
            else
            {
                GameUtils.LogDebugIfOn("SceneLobbyManager.InstantiateLargeItems() - could not find AssetAnthologyPreview2 for anthology with index:" + list3[j]);
            }
        }
        if (null != this.anthologyPreview2)
        {
            // The centred anthology is listed first and then again in its carousel position, so it
            // appears twice in displayedAnthologyIds.
            this.displayedAnthologyIds.Add(this.anthologyPreview2.index);
        }
        for (int k = 0; k < list3.Count; k++)
        {
            this.displayedAnthologyIds.Add(list3[k]);
        }
        // Slot count so far. It grows by one for each live-event card whose content is found.
        int num2 = list3.Count;
        bool flag = false;
        foreach (RemoteConfigRecord current in LiveEventsManager.Instance.GetLiveEvents())
        {
            CardBinding cardBinding = new CardBinding();
            cardBinding.owner = this;
            cardBinding.liveEventDesc = current;
            cardBinding.scriptableObject = AssetLookup.FindLiveEventContentByIndex(current.Priority);
            if (cardBinding.scriptableObject != null)
            {
                num2++;
                GameObject gameObject2 = UnityEngine.Object.Instantiate<GameObject>(this.cardItemPrefab, this.largeItemsParent);
                this.cardItems.Add(gameObject2);
                gameObject2.GetComponent<CardItem>().SetContent(cardBinding.liveEventDesc, cardBinding.scriptableObject, new UnityEngine.Events.UnityAction(cardBinding.ApplyLiveEvent));
                UnityEngine.Object.Instantiate<GameObject>(this.pageIndicatorPrefab, this.pageIndicatorsParent);
                // Only the first eligible card is auto-centred. The focus view must be closed, the
                // properties counter must equal 1, the account must allow the event, and its
                // secondary timer must have run out or have at most one second left. The event is
                // then recorded as recent, and the centre moves to this card's slot.
                if (!flag && !this.isFocusActive && SceneLobbyManager2.anthologyPropertiesInitializationCounter == 1 && Account.Instance2.CanTriggerEvent(cardBinding.liveEventDesc) && (cardBinding.liveEventDesc.SecondaryBucket.IsElapsed() || cardBinding.liveEventDesc.SecondaryBucket.GetRemainingSeconds() <= 1f))
                {
                    Account.Instance2.AddRecentEvent(cardBinding.liveEventDesc);
                    num = num2 - 1;
                    flag = true;
                }
            }
        }
        int num3 = 0;
        int num4 = num2 - 1;
        // Passes the centre slot, the first slot (0) and the last slot (slot count minus one).
        this.scrollView1Controller.UpdateContentAssetsDownloadSuccess(num, num3, num4);
    }

    public void OnPlayClick()
    {
        // An unfinished prequel anthology blocks play before the filter state is checked.
        if (this.NeedToCompletePrequelAnthology())
        {
            return;
        }
        if (!this.isFilterOpen)
        {
            this.OnPlayClickStart();
        }
        else
        {
            this.OnPlaySoonClick();
        }
    }

    private int GetCurrentGamePassTier()
    {
        if (!EntryRegistry.IsSyncComplete())
        {
            // Returns -1 both when the registry has not synced and when there is no active game
            // pass.
            return -1;
        }
        PassProductInfo passInfo = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
        if (passInfo == null)
        {
            return -1;
        }
        return passInfo.PassType;
    }

    /// <summary>
    /// Returns -2 when search is turned off by balance or has no source. It returns -1 when the
    /// lobby is not ready, focus is open, the query is blank, nothing is found, no result has a
    /// card, or an exception occurs. Otherwise it returns the number of thumbnails shown for the
    /// search.
    /// </summary>
    public int RunStorySearch(string query)
    {
        try
        {
            if (GameBalance.Instance.IsFdlssSet() || !StoriesSearchBalance.HasSource())
            {
                if (this.isSearchActive)
                {
                    this.RefreshGroupedContent(true);
                }
                SceneLobbyManager2.cachedText = null;
                this.ResetLobbyState();
                return -2;
            }

            if (SceneLobbyManager2.lobbyIsLoading || !RecordRegistry.HasAnyRecords() || this.filterItemObjects.Count == 0)
            {
                GameUtils.LogDebugIfEnabled("SceneLobbyManager2.RunStorySearch() - lobby not ready, query ignored");
                return -1;
            }

            if (this.IsFocusOpen())
            {
                return -1;
            }

            // The ranker gets the query trimmed only at the start, while the stored query and the
            // blank check use the fully trimmed text.
            string text = query == null ? "" : query.TrimStart();
            string text2 = text.Trim();
            if (text2.Length == 0)
            {
                this.OnSearchClear();
                return -1;
            }

            this.lastSearchQuery = text2;
            this.RebuildSearchCandidates();
            StoriesSearchBalance.Search(text, LanguageManager.Instance.GetSelectedLanguage(), this.searchCandidateIds, this.rankedSearchResults);

            this.searchResultIndices.Clear();
            this.fallbackResultIds.Clear();
            this.bundleAssetsByItem.Clear();
            this.itemOwnerCounts.Clear();
            // Lssmax caps the ranked results. Positive caps below 6 are raised to 6, so 3 becomes
            // 6 and 10 stays 10. Zero or below means no cap.
            int num = GameBalance.Instance.GetLssmax();
            if (num > 0 && num < 6)
            {
                num = 6;
            }

            for (int i = 0; i < this.rankedSearchResults.Count; i++)
            {
                if (num > 0 && this.searchResultIndices.Count >= num)
                {
                    break;
                }
                int anthologyId = this.rankedSearchResults[i].Id;
                // Ranked ids outside the candidate set are dropped and logged, and duplicates are
                // skipped.
                if (!this.searchCandidateIds.Contains(anthologyId))
                {
                    GameUtils.LogDebugIfEnabled("SceneLobbyManager2.RunStorySearch() - ranker returned non-candidate anthology " + anthologyId + ", dropped");
                }
                else if (!this.searchResultIndices.Contains(anthologyId))
                {
                    this.searchResultIndices.Add(anthologyId);
                }
            }

            // Tops the results up to six with candidates the ranker did not return, in candidate
            // order. These are also recorded as fallback results. Nothing is added when six or
            // more ranked results already exist.
            for (int j = 0; j < this.searchCandidateIds.Count; j++)
            {
                if (this.searchResultIndices.Count >= 6)
                {
                    break;
                }
                int num6 = this.searchCandidateIds[j];
                if (!this.searchResultIndices.Contains(num6))
                {
                    this.searchResultIndices.Add(num6);
                    this.fallbackResultIds.Add(num6);
                }
            }

            this.RebuildGroupTexts();
            // Clears the query and the per-item caches, so a failed search leaves no partial
            // state.
            if (this.searchResultIndices.Count == 0)
            {
                GameUtils.LogDebugIfEnabled("SceneLobbyManager2.RunStorySearch() - no candidates, nothing to show for '" + this.lastSearchQuery + "'");
                this.lastSearchQuery = "";
                this.fallbackResultIds.Clear();
                this.bundleAssetsByItem.Clear();
                this.itemOwnerCounts.Clear();
                return -1;
            }

            this.isSearchActive = true;
            this.UpdateSearchFilterVisibility();
            // A result can exist without a thumbnail, so the count of cards, not of results,
            // decides whether anything is shown.
            int num7 = this.CountThumbnailsInFilter();
            if (num7 == 0)
            {
                GameUtils.LogDebugIfEnabled("SceneLobbyManager2.RunStorySearch() - no card for any result of '" + this.lastSearchQuery + "', nothing to show");
                this.RefreshGroupedContent(true);
                return -1;
            }
            this.EnsureFilterItem();
            this.ApplySearchFilter();
            return num7;
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
            return -1;
        }
    }

    private void CacheItemHeight(RectTransform itemRect)
    {
        // Caches the first positive height only. Later calls never overwrite it.
        if (this.cachedItemHeight <= 0f && null != itemRect && itemRect.sizeDelta.y > 0f)
        {
            this.cachedItemHeight = itemRect.sizeDelta.y;
        }
    }

    private void ResetDisplayedSlotsFromIndexOne()
    {
        // Same as the full copy, but starts at 1, so slot 0 keeps its displayed state.
        for (int i = 1; i < this.anthologyStates.Length; i++)
        {
            this.anthologyStates[i] = this.baseHintStates[i];
        }
    }

    private bool HasLobbyDataContent()
    {
        // Returns true only when the lobby data exists, has content, supports the selected
        // language, and at least one layout row lists an index that resolves to an anthology. An
        // exception returns false.
        try
        {
            if (null == AssetsManager.Instance2 || null == AssetsManager.Instance2.lobbyDataAsset)
            {
                return false;
            }
            if (!AssetsManager.Instance2.lobbyDataAsset.HasContent())
            {
                return false;
            }
            if (!AssetsManager.Instance2.lobbyDataAsset.SupportsLanguage(LanguageManager.Instance.GetSelectedLanguage()))
            {
                return false;
            }
            List<SelectionTracker> rows = AssetsManager.Instance2.lobbyDataAsset.GetLayout().GetFranchiseEntries();
            for (int i = 0; i < rows.Count; i++)
            {
                for (int j = 0; j < rows[i].SelectedIndices.Count; j++)
                {
                    if (null != AssetLookup.FindAnthology(rows[i].SelectedIndices[j]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
            return false;
        }
    }
}
