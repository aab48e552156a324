/*
 * Runs part of the story-game lobby. On entry, PreInitializeThumbnailsPart1 walks a fixed priority
 * chain and shows at most one startup notice, then seeds the currency counters to match the notice
 * it chose. Button handlers fade the screen before opening the shop, settings or sketches views,
 * and lay out the shop buttons. The offerwall and tile-exchange handlers share request fields
 * (pendingOperationIndex, exchangeTileIndex, backendErrorShown and the exchange result fields)
 * that the routines started here fill and the result handlers read and reset. The static offerwall
 * announcement fields carry queued amounts across scenes until the next lobby entry shows them.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class SceneLobbyManager2: MonoBehaviour
{
    /// <summary>
    /// Returns true on both paths. When isSearchPending is set, it also clears assetBundlesCleared
    /// and leaves isSearchPending unchanged.
    /// </summary>
    public static bool TryConsumePendingFlag()
    {
        if(isSearchPending)
        {
            assetBundlesCleared = false;
            return true;
        }

        return true;
    }

    public void OnRestartStoryButtonClick()
    {
        RestartStoryX(1);
    }

    /// <summary>
    /// Strips a leading "newFilter" or "filter" from the enum name and lowercases the rest. A value
    /// named newFilterAbc or filterAbc both yield "abc". Any other name is only lowercased.
    /// </summary>
    private static string GetFilterKeyName(StoryFilter filter)
    {
        string text = filter.ToString();
        if(text.StartsWith("newFilter"))
        {
            text = text.Substring("newFilter".Length);
        }
        else
        {
            if(text.StartsWith("filter"))
            {
                text = text.Substring("filter".Length);
            }
        }
        return text.ToLowerInvariant();
    }

    private IEnumerator WaitForLobbyReadyRoutine()
    {
        // Only builds the routine object in its start state with this lobby as owner. Nothing runs
        // until a caller passes it to StartCoroutine.
        var x = new QueueDownloadsRoutine(0);
        x.owner = this;
        return x;
    }

    public void RestartStory1()
    {
        RestartStoryX(1);
    }

    /// <summary>
    /// Copies every argument into the routine object so the routine can use them after this method
    /// returns. As with the other routine builders, the caller must start it.
    /// </summary>
    private IEnumerator RetryWithPopupRoutine(string reason, bool showAnimation, int attempts = 1, bool recheckPopup = true)
    {
        return OfferwallCloseCheckRoutine(showAnimation, reason, attempts, recheckPopup);
    }

    /// <summary>
    /// Builds a rich-text title: genre label, the localized "passtitletype" entry for this pass
    /// type, and the days text. The days text is wrapped in nobr so the parenthesised part never
    /// splits across lines.
    /// </summary>
    private static string BuildPassTitleText(int passType)
    {
        return "<space=-0.31em>" + GetGenreLabel(passType) + "<space=-0.46em> " + LocalizationManager2.Instance.GetLocalizedText("passtitletype" + passType) + " <nobr>(" + OfferwallRewards.GetLocalizedDaysText(1360, passType) + ")</nobr>";
    }

    private void OnSceneReady()
    {

    }

    /// <summary>
    /// Single-entry guard. Once dailyReturnRequestPending is set, repeat calls return at once, so
    /// only one connecting animation and refresh routine runs. This method never clears the flag.
    /// </summary>
    private void BeginConnectingOnce()
    {
        if(dailyReturnRequestPending)
        {
            return;
        }
        dailyReturnRequestPending = true;
        // Records the load count at request time so the routine's result can be matched against
        // it.
        dailyReturnDay = CalendarSnapshot.LoadCount;
        CommonUserInterface.Instance.ShowConnectingAnimation(96);
        StartCoroutine(RefreshCardOptionsRoutine());
    }

    private void DisableLobbyCameras2()
    {
        for (int i = 0; i < cameras.Count; ++i)
        {
            cameras[i].enabled = false;
        }
    }

    /// <summary>
    /// Only shows the indicator if it is hidden. A new RunDeferredRefresh routine still starts on
    /// every call.
    /// </summary>
    private void ShowJobIndicatorAndWait()
    {
        if(!backgroundJobIndicator.activeSelf)
        {
            backgroundJobIndicator.SetActive(true);
        }
        StartCoroutine(RunDeferredRefresh());
    }

    public void OnPassesClick()
    {
        ShowGamePassesScreen();
    }

    /// <summary>
    /// Places each active shop button left to right and resizes the panel to fit. With passes and
    /// skin shop both visible, passes sits at LogoWidthSmall and the skin shop at LogoWidthSmall +
    /// LogoWidthLarge + LogoMargin. The panel width is then LogoWidthMax + LogoMargin.
    /// </summary>
    private void LayoutShopButtons(RectTransform panel, int visibleCount)
    {
        try
        {
            GameObject[] array = new GameObject[]
            {
                cardsVolSaleButton,
                passesButton,
                skinShopButton
            };
            int num = 0;
            for (int i = 0; i < array.Length; i++)
            {
                // Null or inactive buttons are skipped and do not advance num, so the visible
                // buttons close up without gaps.
                if (!(null == array[i]) && array[i].activeSelf)
                {
                    RectTransform component = array[i].GetComponent<RectTransform>();
                    if (null != component)
                    {
                        float num2 = LogoWidthSmall + LogoWidthLarge * num;
                        // The extra margin goes only before the skin shop, and only when another
                        // button precedes it.
                        if (array[i] == skinShopButton && num > 0)
                        {
                            num2 += LogoMargin;
                        }
                        component.anchoredPosition = new Vector2(num2, component.anchoredPosition.y);
                    }
                    num++;
                }
            }
            // The width comes from the caller's visibleCount, not from the count of buttons placed
            // above, so the caller must pass the number of active buttons. Counts of 0, 1 and 2
            // all give LogoWidthMax.
            float num3 = LogoWidthMax + LogoWidthLarge * Mathf.Max(0, visibleCount - 2);
            if (null != skinShopButton && skinShopButton.activeSelf && visibleCount > 1)
            {
                num3 += LogoMargin;
            }
            panel.sizeDelta = new Vector2(num3, panel.sizeDelta.y);
            // Anchors the panel at its own width plus 20 to the left, so it grows leftward as
            // buttons are added.
            panel.anchoredPosition = new Vector2(-(num3 + 20f), panel.anchoredPosition.y);
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    /// <summary>
    /// Picks one startup notice by priority: return reward, update welcome, daily reward, the
    /// second daily reward view, offerwall rewards, game tutorial, online resources, owner change,
    /// sign-in advice, theme-loss notices, then ads consent. Each flag records which branch won,
    /// and the currency setup at the end depends on it.
    /// </summary>
    public void PreInitializeThumbnailsPart1()
    {
        bool flag = false;
        bool flag2 = false;
        bool flag3 = false;
        bool flag4 = false;
        bool flag5 = false;
        bool flag6 = false;
        bool flag7 = false;
        bool flag8 = false;
        bool flag9 = false;
        bool flag10 = false;
        bool flag11 = false;
        // Saves straight away when the update bonus is granted, before any popup logic can be
        // interrupted.
        if (LoadingThemeSubscription.TryGrantUpdateBonus())
        {
            Account.Instance2.SaveAll();
        }
        // A drop notice is valid only while LossCount is exactly 1. Otherwise the drop flag is
        // cleared here, so the theme-loss branch below never sees it.
        if (LoadingEnvironmentCache.IsDropFlagSet() && 1 != Account.Instance2.LossCount)
        {
            GameUtils.LogDebugIfEnabledFlag("[LoadingTheme] drop notice without a marked theme, dropped");
            LoadingEnvironmentCache.ClearDropFlag();
        }
        if (Account.Instance2.LastRewardIndex > 0 || Account.Instance2.CurrentRankIndex > 0)
        {
            flag6 = true;
            returnRewardManager.Show(Account.Instance2.LastRewardIndex, Account.Instance2.CurrentRankIndex);
        }
        else
        {
            // The update welcome needs at least 3 days since install, a loaded lobby data asset, a
            // stored session token that differs from the asset's updateWelcomeId, and the selected
            // language in the asset's supported list.
            if(Account.Instance2.GetDaysSinceInstall() >= 3 && null != AssetsManager.Instance2.lobbyDataAsset && !Account.Instance2.SessionToken.Equals(AssetsManager.Instance2.lobbyDataAsset.updateWelcomeId) && AssetsManager.Instance2.lobbyDataAsset.updateWelcomeSupportedLangs.Contains(LanguageManager.Instance.GetSelectedLanguage().ToString()))
            {
                flag = true;
                CommonUserInterface.Instance.ShowPopupUpdateWelcome();
            }
            else if (TryShowDailyReward())
            {
                flag3 = true;
            }
            else
            {
                if(Account.Instance2.BestScoreIndex > 0 || Account.Instance2.HeartCount > 0)
                {
                    flag2 = true;
                    dailyRewardManager.Show(Account.Instance2.DrawRefreshSeconds, Account.Instance2.BestScoreIndex, Account.Instance2.HeartCount);
                }
                else
                {
                    if(offerwallAnnouncePending)
                    {
                        flag5 = true;
                        ShowOfferwallRewards(new UnityAction(RefreshIfLobbyActive));
                    }
                    else
                    {
                        // Story flags 5 and 59 are both set before the popup opens, so the
                        // tutorial shows only once even if the popup is closed without OK.
                        if(!Account.Instance2.IsStoryFlagSet(5))
                        {
                            flag8 = true;
                            Account.Instance2.AddToBucket(5);
                            Account.Instance2.AddToBucket(59);
                            CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("tutorgametitle"), LocalizationManager2.Instance.GetLocalizedText("tutorgamebody"), LocalizationManager2.Instance.GetLocalizedText("ok"), new UnityAction(RefreshIfLobbyActive), new UnityAction(RefreshIfLobbyActive), UiScreenId.popupTutorialLobby0, 0f, 28);
                        }
                        else
                        {
                            // Needs story flag 6 unset, Russian as the selected language, 3 or
                            // more days since install, and the balance check to pass. Flag 6 is
                            // set before showing, so this notice appears once.
                            if(!Account.Instance2.IsStoryFlagSet(6) && LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.ru && Account.Instance2.GetDaysSinceInstall() >= 3 && GameBalance.Instance.IsAlwaysEnabled())
                            {
                                flag9 = true;
                                Account.Instance2.AddToBucket(6);
                                if(LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.ru)
                                {
                                    CommonUserInterface.Instance.ShowPopupOnlineResources(AssetsManager.Instance2.lobbyDataAsset.onlineResourcesLink, -1);
                                }
                                else
                                {
                                    CommonUserInterface.Instance.ShowPopupOnlineResources(AssetsManager.Instance2.lobbyDataAsset.onlineResourcesLinkEn, -1);
                                }
                            }
                            else
                            {
                                if(Account.Instance2.ConsumeDirtyFlag())
                                {
                                    flag10 = true;
                                    CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("ownerchangesuccess"), LocalizationManager2.Instance.GetLocalizedText("ok"), new UnityAction(RefreshIfLobbyActive), new UnityAction(RefreshIfLobbyActive), UiScreenId.popupOwnerChangeSuccess, 0f, 28);
                                }
                                else
                                {
                                    // Shown once, guarded by story flag 60, and only when
                                    // MatchesAnyFilter is false with all five options enabled.
                                    if(!Account.Instance2.IsStoryFlagSet(60) && !Account.Instance2.MatchesAnyFilter(true, true, true, true, true))
                                    {
                                        flag11 = true;
                                        Account.Instance2.AddToBucket(60);
                                        CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("tutorialsigninrec"), LocalizationManager2.Instance.GetLocalizedText("ok"), new UnityAction(RefreshIfLobbyActive), new UnityAction(RefreshIfLobbyActive), UiScreenId.popupTutorialLobby0, 0f, 28);
                                    }
                                    else
                                    {
                                        // Needs LossCount exactly 1, no stored cache entries, and
                                        // the balance flag unset. LossCount is reset to 0 and
                                        // saved, so the notice does not repeat.
                                        if(1 == Account.Instance2.LossCount && LoadingEnvironmentCache.GetStoredEntryCount() == 0 && !GameBalance.Instance.IsFdlseSet())
                                        {
                                            Account.Instance2.LossCount = 0;
                                            flag7 = true;
                                            string text = "cardoptionsloadingthemelost";
                                            // A pending drop flag is cleared here. If removal
                                            // compensation is granted, the text switches to the
                                            // bonus variant.
                                            if(LoadingEnvironmentCache.IsDropFlagSet())
                                            {
                                                LoadingEnvironmentCache.ClearDropFlag();
                                                if(LoadingThemeSubscription.TryGrantRemovalCompensation())
                                                {
                                                    text = "cardoptionsloadingthemelostbonus";
                                                }
                                            }
                                            CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText(text), LocalizationManager2.Instance.GetLocalizedText("ok"), new UnityAction(RefreshIfLobbyActive), new UnityAction(RefreshIfLobbyActive), UiScreenId.popupTutorialLobby0, 0f, 28);
                                            Account.Instance2.SaveAll();
                                        }
                                        else
                                        {
                                            // The lite notice is cleared even when the balance
                                            // flag suppresses the popup, so it never waits for a
                                            // later entry.
                                            if(LoadingEnvironmentCache.HasLiteParkNotice())
                                            {
                                                LoadingEnvironmentCache.ClearLiteParkNotice();
                                                if(!GameBalance.Instance.IsFdlseSet())
                                                {
                                                    flag7 = true;
                                                    CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("cardoptionsloadingthemelostlite"), LocalizationManager2.Instance.GetLocalizedText("ok"), new UnityAction(RefreshIfLobbyActive), new UnityAction(RefreshIfLobbyActive), UiScreenId.popupTutorialLobby0, 0f, 28);
                                                }
                                            }
                                            else
                                            {
                                                if(LoadingEnvironmentCache.HasParkedCrashedTheme())
                                                {
                                                    // Resumes the parked crash state even when the popup
                                                    // is suppressed.
                                                    LoadingEnvironmentCache.ResumeFromCrashPark();
                                                    if (!GameBalance.Instance.IsFdlseSet())
                                                    {
                                                        flag7 = true;
                                                        CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("cardoptionsloadingthemecrash"), LocalizationManager2.Instance.GetLocalizedText("ok"), new UnityAction(RefreshIfLobbyActive), new UnityAction(RefreshIfLobbyActive), UiScreenId.popupTutorialLobby0, 0f, 28);
                                                    }
                                                }
                                                else
                                                {
                                                    if(AdsConsentManager.CanShowConsentPrompt())
                                                    {
                                                        flag4 = true;
                                                        ShowAdsConsentPopup(true);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        // Runs after whichever notice was chosen. The lists are reinitialized only when the stored
        // token differs from the asset's welcome id, and the token is then synced, so this happens
        // once per new welcome id.
        if(null != AssetsManager.Instance2.lobbyDataAsset)
        {
            if(!Account.Instance2.SessionToken.Equals(AssetsManager.Instance2.lobbyDataAsset.updateWelcomeId))
            {
                Account.Instance2.InitializeLists();
            }
            Account.Instance2.SessionToken = AssetsManager.Instance2.lobbyDataAsset.updateWelcomeId;
        }
        // Called on every path, including those where an earlier notice won, so the owner-change
        // branch above is not the only consumer.
        Account.Instance2.ConsumeDirtyFlag();
        energyTimer.SetFireTime(energyFireTime);
        dailyRewardTimer.SetFireTime(dailyRewardFireTime);

        // No notice was shown, so any queued popups get their turn now and the counters show the
        // real totals.
        if(!flag6 && !flag && !flag2 && !flag3 && !flag5 && !flag4 && !flag8 && !flag9 && !flag10 && !flag7 && !flag11)
        {
            ShowPendingPopups();
            UpdateCurrencyTexts();
            return;
        }
        if(flag6)
        {
            // The counters start at the totals minus the amounts just rewarded. A current score of
            // 150 with LastRewardIndex 30 shows 120. The fields are then set to -1, so the reward
            // is not applied again on the next entry.
            SetCurrencyCounters(Account.Instance2.CurrentScore.Value() - Account.Instance2.LastRewardIndex, Account.Instance2.BestScore.Value() - Account.Instance2.CurrentRankIndex);
            Account.Instance2.LastRewardIndex = -1;
            Account.Instance2.CurrentRankIndex = -1;
            return;
        }
        if(flag2)
        {
            // Same pattern for the daily reward: the counters subtract BestScoreIndex and
            // HeartCount, and all three reward fields are reset to -1.
            SetCurrencyCounters(Account.Instance2.CurrentScore.Value() - Account.Instance2.BestScoreIndex, Account.Instance2.BestScore.Value() - Account.Instance2.HeartCount);
            Account.Instance2.BestScoreIndex = -1;
            Account.Instance2.HeartCount = -1;
            Account.Instance2.DrawRefreshSeconds = -1;
            return;
        }
        // Notices that grant no pending amounts show the real totals at once.
        if(flag8 || flag10 || flag9 || flag || flag3 || flag7 || flag11 || flag5 || flag4)
        {
            UpdateCurrencyTexts();
        }
    }

    /// <summary>
    /// Adds entries in order and stops at the first one TryAddRecentSearch rejects. Later entries
    /// are not attempted.
    /// </summary>
    private void AllEntriesPass(List<string> entries)
    {
        for (int i = 0; i < entries.Count; i++)
        {
            if(!TryAddRecentSearch(entries[i]))
            {
                return;
            }
        }
    }

    private void ResetLobbyView()
    {
        DisableCanvases();
    }

    /// <summary>
    /// Looks up the WheelItem component on every pass, so wheelItem must carry that component.
    /// </summary>
    private void EnableWheelCameras()
    {
        for (int i = 0; i < wheelItem.GetComponent<WheelItem>().lobbyCameras.Count; ++i)
        {
            wheelItem.GetComponent<WheelItem>().lobbyCameras[i].enabled = true;
        }
    }

    public void RestartStory3()
    {
        RestartStoryX(3);
    }

    private void ShowEmailCollectPopup()
    {
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("emailcollecheader"), LocalizationManager2.Instance.GetLocalizedText("emailcollectthanks1"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupTools, 0f, 28);
    }

    /// <summary>
    /// Reads and clears pendingOperationIndex and IsRequestPending before branching, so every
    /// result path leaves no request pending. A convert currency index in 0..3 overrides the
    /// pending index.
    /// </summary>
    private void OnOfferwallConvertResult()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        int num = pendingOperationIndex;
        pendingOperationIndex = -1;
        IsRequestPending = false;
        if(offerwallConvertCurrencyIndex >= 0 && offerwallConvertCurrencyIndex < 4)
        {
            num = offerwallConvertCurrencyIndex;
        }
        // Result 3 means the points balance was short. The confirm popup appears only when
        // GetMissingCollectableCount reports a positive shortfall.
        if(3 == offerwallConvertResult)
        {
            int num2 = GetMissingCollectableCount();
            if(num2 > 0)
            {
                ShowConvertConfirmPopup(num, num2);
            }
            else
            {
                OnOfferwallRowClickNotAvailable();
            }
        }
        else
        {
            // Success needs result 0, a positive count and a resolved currency index. Anything
            // else shows the not-available notice.
            if(offerwallConvertResult != 0 || offerwallConvertCount <= 0 || num < 0)
            {
                OnOfferwallRowClickNotAvailable();
            }
            else
            {
                int units = 0;
                if(null != GameBalance.Instance)
                {
                    units = GameBalance.Instance.GetOwpuValue(num);
                }
                // The analytics label is "sp" plus the index, so index 1 gives "sp1". Index 3 uses
                // the "spins" label instead.
                string text = AnalyticsEventId.sp.ToString() + num;
                if(3 == num)
                {
                    text = AnalyticsEventId.spins.ToString();
                }
                FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.ptsConv.ToString(), ClientEventCode.convOk.ToString(), text, false, false);
                ShowOfferwallConvertDone(num, units);
            }
        }
    }

    /// <summary>
    /// Adds each positive amount into the static totals. Zero and negative entries are ignored, and
    /// entries beyond the shorter array are dropped. With two stored slots holding [0,5], amounts
    /// [3,-1,7] leave [3,5].
    /// </summary>
    public static void QueueOfferwallAnnouncement(int[] amounts)
    {
        if(null == amounts)
        {
            return;
        }
        for (int i = 0; i < offerwallAnnounceAmounts.Length && i < amounts.Length; i++)
        {
            if(amounts[i] > 0)
            {
                offerwallAnnounceAmounts[i] += amounts[i];
            }
        }
        // Set even when every amount was ignored. A null array returns earlier without setting it.
        offerwallAnnouncePending = true;
    }

    /// <summary>
    /// Runs as the fade callback from OnCurrencyClick. Clearing and deactivating the particles here
    /// removes what Stop left behind, before the purchasing view opens over the lobby.
    /// </summary>
    public void OnCurrencyClickPart2()
    {
        for (int i = 0; i < lobbyParticles.Count; ++i)
        {
            if (null != lobbyParticles[i])
            {
                lobbyParticles[i].Clear();
                lobbyParticles[i].gameObject.SetActive(false);
            }
        }
        EventDispatcher.Instance.Dispatch("OnNeedToDeactivateFocusItemCloseButton", 0f);
        DisableCanvases();
        CommonUserInterface.Instance.GetPurchasingViewManager().Show(false);
    }

    /// <summary>
    /// Shows an offer only when an active shop item exists and the purchase manager has product
    /// data for its key. Otherwise declining does nothing.
    /// </summary>
    public void OnPopupNotEnoughEnergyOrHardCurrencyDecline()
    {
        JsonStringReader shopItem = Account.Instance2.FindFirstActiveShopItem();
        if (null != shopItem && null != PurchaseManagerBridge.Instance.GetPurchaseManager().GetProductData(shopItem.LookupValue))
        {
            CommonUserInterface.Instance.ShowPopupOffer(shopItem.LookupValue, CommonUserInterface.Instance.GetPurchasingViewManager().GetProductThumbnailGraphics(shopItem.LookupValue));
        }
    }

    private void FreezeAndFadeOut()
    {
        CommonUserInterface.Instance.FreezeUX();
        // UX stays frozen while the fader runs. CloseFocusItemAndFadeOut is then invoked as the
        // fade callback.
        CommonUserInterface.Instance.GetFader().FadeIn(new DG.Tweening.TweenCallback(CloseFocusItemAndFadeOut));
    }

    private IEnumerator ExchangeRoutine(int tileIndex)
    {
        return ExchangeGemsRoutine(tileIndex);
    }
    /// <summary>
    /// With no rows cached, fetches the sketches balance from the backend behind the connecting
    /// animation. Otherwise the lobby update routine runs directly.
    /// </summary>
    public void OnSketchesButtonClick()
    {
        blockingPopupOpen = true;
        if(!JsonRowStore.Instance.HasRows())
        {
            CommonUserInterface.Instance.ShowConnectingAnimation(96);
            BackendOperationsManager.Instance2.RequestGetSketchesBalance(onBackendGetSketchesBalanceSuccess, onBackendGetSketchesBalanceException);
        }
        else
        {
            StartCoroutine(LobbyUpdateRoutine2());
        }
    }

    private void HandleSketchesDismissed()
    {
        DisableCanvases();
    }

    /// <summary>
    /// Does nothing when no idle routine is stored. The field is nulled so a later call cannot stop
    /// it twice.
    /// </summary>
    private void StopPendingCoroutine()
    {
        if(idleCoroutine != null)
        {
            StopCoroutine(idleCoroutine);
            idleCoroutine = null;
        }
    }

    private void ShowOfferwallFailurePopup(int tileIndex)
    {
        string text = LocalizationManager2.Instance.GetFormattedTextById(-157).Replace("", BuildNotFoundMessage(tileIndex)).Replace("OnBackendRequestSendMessageSuccess", LobbyRewardsPopover.ExchangeCooldownText(Account.Instance2.GetRemainingSeconds(tileIndex)));
        GameUtils.LogDebugIfActive("OnStoryInterfaceHeaderSettingsClick" + tileIndex);
        CommonUserInterface.Instance.ShowOneButtonPopupRecorded(LocalizationManager2.Instance.GetDecoratedText("OnPopupSaveSlotInputEndEdit"), text, LocalizationManager2.Instance.GetLocalizedText("́ ̀"), UiScreenId.popupOfferwallUnavailable, 823f, -28);
    }

    /// <summary>
    /// Initializes purchasing and stops particle emission first, then fades. The view itself opens
    /// only in the fade callback, OnCurrencyClickPart2.
    /// </summary>
    public void OnCurrencyClick()
    {
        PurchaseManagerBridge.Instance.GetPurchaseManager().Initialize();
        for (int i = 0; i < lobbyParticles.Count; ++i)
        {
            if (null != lobbyParticles[i])
            {
                lobbyParticles[i].Stop();
            }
        }
        CommonUserInterface.Instance.GetFader().FadeIn(new DG.Tweening.TweenCallback(OnCurrencyClickPart2));
    }

    private void ResetLobbyOnExit()
    {
        DisableCanvases();
    }

    /// <summary>
    /// Missing dictionary entries give a null asset array and a match position of -1, and both are
    /// passed on to the thumbnail as is.
    /// </summary>
    private void ApplyThumbnailSearchMatch(ThumbnailItem thumbnail, int itemIndex)
    {
        try
        {
            if(null == thumbnail)
            {
                return;
            }
            string[] array = null;
            int numMatchPosition = -1;
            bundleAssetsByItem.TryGetValue(itemIndex, out array);
            if(!itemOwnerCounts.TryGetValue(itemIndex, out numMatchPosition))
            {
                numMatchPosition = -1;
            }
            thumbnail.SetSearchMatch(array, numMatchPosition);
        }
        catch(Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    private void ConfirmTileExchange()
    {
        // The stored tile index is read and cleared first, so a second confirmation sees -1 and
        // stops at the range check.
        int tileIndex = exchangeTileIndex;
        exchangeTileIndex = -1;
        GameUtils.LogDebugIfEnabledFlag("SceneLobbyManager2: exchange confirmed for tile " + tileIndex);
        if(!offerwallEnabled)
        {
            return;
        }
        // Only tiles 0 to 4 are accepted.
        if(tileIndex < 0 || tileIndex >= 5)
        {
            return;
        }
        // backendErrorShown is set to true when an exchange starts, so a second exchange while one
        // is in flight shows the not-available notice.
        if(backendErrorShown)
        {
            OnOfferwallRowClickNotAvailable();
        }
        else
        {
            // Either condition sends the player to the not-available notice.
            if(!Account.Instance2.HasValidSchedule() || Localization.IsSessionReady())
            {
                OnOfferwallRowClickNotAvailable();
            }
            else
            {
                // The tile's price must be positive. A price of 0 or less is treated as
                // unavailable.
                int num = GetWheelRewardIndex(tileIndex);
                if(num <= 0)
                {
                    OnOfferwallRowClickNotAvailable();
                }
                else
                {
                    if(IsGamePassTooLow(tileIndex))
                    {
                        ShowExchangeLockedPopup(tileIndex);
                    }
                    else
                    {
                        if(Account.Instance2.GetCooldownRemaining(tileIndex) > 0)
                        {
                            ShowExchangeCoolingPopup(tileIndex);
                        }
                        else
                        {
                            // Compared against BestScore: a price of 50 with a balance of 40 shows
                            // the no-diamonds popup.
                            if(Account.Instance2.BestScore.Value() < num)
                            {
                                ShowNoDiamondsPopup();
                            }
                            else
                            {
                                // Clears the result fields to -1 and 0 before starting the
                                // routine, so its outcome is read from a clean state.
                                activeRequestRow = tileIndex;
                                backendErrorShown = true;
                                exchangeResult = -1;
                                exchangeResultIndex = -1;
                                exchangeResultTokens = 0;
                                CommonUserInterface.Instance.ShowConnectingAnimation(96);
                                StartCoroutine(ExchangeRoutine(tileIndex));
                            }
                        }
                    }
                }
            }
        }
    }

    private void UnloadAudioBundles()
    {
        try
        {
            // For each loaded bundle, destroys every AudioContainer that reports that bundle's
            // name, then unloads the bundle.
            if(loadedAudioBundles.Count > 0)
            {
                AudioContainer[] array = FindObjectsOfType(typeof(AudioContainer)) as AudioContainer[];
                for (int i = 0; i < loadedAudioBundles.Count; ++i)
                {
                    for (int j = 0; j < array.Length; ++j)
                    {
                        if (null != array[j] && loadedAudioBundles[i].Equals(array[j].GetAssetBundleName()))
                        {
                            Destroy(array[j].gameObject);
                        }
                    }
                    AssetsManager.Instance2.UnloadPersistentAssetBundle(loadedAudioBundles[i]);
                }
            }
        }
        catch(Exception ex)
        {
            GameUtils.LogException3(ex);
        }
        // Both lists are cleared after the try block, so they end up empty even when destroying or
        // unloading throws.
        loadedAudioBundles.Clear();
        pendingRefreshNames.Clear();
    }

    private IEnumerator OfferwallRefreshRoutine()
    {
        return EmptyCoroutineEnumerator();
    }
    /// <summary>
    /// Fills the {cost}, {pointsicon}, {units}, {resourceicon} and {amount} placeholders in the
    /// localized template. Cost and units stay 0 when GameBalance is missing. Confirming opens the
    /// offerwall, and "later" runs a no-op hook.
    /// </summary>
    private void ShowConvertConfirmPopup(int currencyIndex, int missingAmount)
    {
        int maxTokensUse = 0;
        int units = 0;
        if(null != GameBalance.Instance)
        {
            maxTokensUse = GameBalance.Instance.GetOwpk();
            units = GameBalance.Instance.GetOwpuValue(currencyIndex);
        }
        string text = LocalizationManager2.Instance.GetLocalizedTextById(1357).Replace("{cost}", maxTokensUse.ToString() ?? "").Replace("{pointsicon}", "<space=-0.1em><space=-0.29em><voffset=0.07em><size=85%>" + FormatLabelText(4, false) + "</size></voffset><space=-0.29em>").Replace("{units}", units.ToString() ?? "").Replace("{resourceicon}", "<space=-0.1em><voffset=0.035em>" + FormatCurrencyAmount(currencyIndex) + "</voffset>").Replace("{amount}", missingAmount.ToString() ?? "");
        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("holdontitle"), text, LocalizationManager2.Instance.GetLocalizedTextById(1358), LocalizationManager2.Instance.GetLocalizedText("later"), new UnityEngine.Events.UnityAction(OnRewardsPopoverOfferwallClick), new UnityEngine.Events.UnityAction(NoOpLobbyHook), UiScreenId.popupOfferwallPointsShort, 0f, 28);
    }

    private IEnumerator SketchesRoutine()
    {
        return SearchBarPulseRoutine();
    }

    private void UpdateFreeDiamondsText()
    {
        // The multiplier stays 1 when no event pass is found. Otherwise it comes from the pass's
        // points-gained slot, with a flag that is true when CoinLimit is 0.
        PassProductInfo passInfo = EntryRegistry.FindEntryByKeyOrDefault(PassCategory.eventPass, true);
        int multiplier = 1;
        if(null != passInfo)
        {
            multiplier = GameBalance.GetInstance().GetPurchaseSlotValueAlt(GameBalance.GetInstance().GetGpskuWithSuffix(passInfo.PassType), GamePassBalanceKey.ptsGained, 0 == Account.Instance2.CoinLimit);
        }
        // Both assignments use the same product, so a base value of 10 with a multiplier of 2
        // shows 20. SetText runs last, so its text is the one displayed.
        notificationFreeDiamondsHiddenText.text = "socialfriendrequestfailed" + GameBalance.GetInstance().GetIahcValue(1) * multiplier;
        notificationFreeDiamondsHiddenText.SetText("col" + GameBalance.Instance.GetIahcValue(1) * multiplier, true);
    }

    public void OnSettingsClick()
    {
        // Settings open directly only when the Facebook manager is initialized. Otherwise the
        // lobby routine runs instead.
        if(FacebookManager.Instance.IsFacebookManagerInitialized())
        {
            CommonUserInterface.Instance.ShowSettings(true, false, false);
        }
        else
        {
            StartCoroutine(RunLobbyRoutine());
        }
    }
}
