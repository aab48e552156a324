/*
 * Drives the character lounge screen: it pages through characters, shows the look choices of the
 * current one and turns a tap on a choice into a popup, a store purchase, a backend request or a
 * direct look change. Most handlers first check that the lounge is the top screen in ScreenStack
 * and that isBusy is clear, so input that arrives during a fade or a request is dropped. State is
 * shared through fields such as catalog, the viewed or selected choice index and the pending
 * purchase fields that a fader callback reads later. Screen changes run through the common fader,
 * which is given a callback that continues the work. Info panels, arrows, the currency info button
 * and the header are refreshed from the viewed choice and the account balances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using TMPro;
using SimpleJSON;

public partial class SceneLoungeManager : MonoBehaviour
{
    private void DeactivateLoungeExtra()
    {
        // The notification is hidden even when loungeExtra is null, so the two steps are
        // independent.
        HideExtraNotification();
        if (null != loungeExtra)
        {
            loungeExtra.SetActive(false);
        }
    }

    public void ReloadLounge()
    {
        RebuildLoungeChoices();
    }

    private void FadeInLounge()
    {
        // The custom fader is used only when its info exists, the platform flag is off and the
        // device is not low end; otherwise FadeIn runs with whatever fader is already set.
        if (defaultHeader.LookUpFaderSetting(loungeCustomFaderIndex) != null && !PlatformChecks.IsDisabledFlag() && PlatformChecks.GetCurrentTier() != DeviceTier.lowEnd)
        {
            CommonUserInterface.Instance.GetFader().SetCustomFader(AssetLookup.FindCustomFader(defaultHeader.LookUpFaderSetting(loungeCustomFaderIndex).assetIndex), defaultHeader.LookUpFaderSetting(loungeCustomFaderIndex));
        }
        // FadeOutToMainScreen is passed as the fade's callback, so the screen switch continues
        // from there rather than here.
        CommonUserInterface.Instance.GetFader().FadeIn(FadeOutToMainScreen);
    }
    /// <summary>
    /// Looks among the siblings of extendedChoicePivot, meaning the children of its parent. It
    /// returns null when the pivot, its parent or the named child is missing, so callers must check
    /// the result.
    /// </summary>
    private GameObject FindChildObject(string childName)
    {
        if (null == extendedChoicePivot || null == extendedChoicePivot.transform.parent)
        {
            return null;
        }
        Transform transform = extendedChoicePivot.transform.parent.Find(childName);
        if (null == transform)
        {
            return null;
        }
        return transform.gameObject;
    }

    private void ShowLoungeExtra2()
    {
        // The panel is only shown while the lounge is the top screen, so a late call after
        // navigating away does nothing.
        if (UiScreenId.screenLounge != ScreenStack.PeekScreen())
        {
            return;
        }
        if (null != loungeExtra)
        {
            loungeExtra.SetActive(true);
            // When isExtraPanelVisible is set, the flag is consumed and the reveal waits
            // ThreeQuarterDelay so that it follows the show animation; otherwise the reveal starts
            // at once.
            if (isExtraPanelVisible)
            {
                isExtraPanelVisible = false;
                PlayLoungeShowAnimation();
                FadeInShopButton(ThreeQuarterDelay);
            }
            else
            {
                PlayExtraPanelAnimation();
                FadeInShopButton(0.0f);
            }
            // Runs after the animation has been started, so the reset button and header are laid
            // out on the next frame.
            StartCoroutine(LoungeExtraRoutine());
        }
    }

    /// <summary>
    /// choiceIndex is used without a bounds check, so callers must pass an index inside
    /// catalog.Choices. An unknown SKU is logged and returns before any pending state is written.
    /// </summary>
    private void PurchaseLoungeSkin(int choiceIndex)
    {
        SessionState choice = catalog.Choices[choiceIndex];
        string sku = GameBalance.Instance.GetSkskuById(choice.Total);
        ProductInfo product = EntryRanking.Instance.FindEntryByNameAlpha(sku);
        if (product == null)
        {
            GameUtils.LogDebugIfOn("[Lounge] skin sku unknown to the purchasing balance, purchase ignored: " + sku + " (" + choice.PrimaryLabel + ")");
            return;
        }
        // These fields record the purchase in progress for OnLoungeSkinStorePurchaseContinue or
        // for the popup path. awaitingAutoBuy is set and isForceSyncRequested is cleared on both
        // paths.
        premiumChoiceIndex = choiceIndex;
        pendingAssetIndex = choice.TargetSlot;
        awaitingAutoBuy = true;
        isForceSyncRequested = false;
        lastLookKey = sku;
        ProductThumbnailManager.lastAccessedProductWebLink = product.ChooseLocalizedText01() + "?uid=" + Account.Instance2.DeviceId;
        // When downloads are blocked, the product link is shown in a popup and
        // awaitingPurchaseConfirm marks that the purchase waits on that popup instead of the fade.
        if (IsDownloadBlocked())
        {
            awaitingPurchaseConfirm = true;
            CommonUserInterface.Instance.ShowPopupOnlineResources(product.ChooseLocalizedText01() + "?uid=" + Account.Instance2.DeviceId, 2);
            return;
        }
        if (null != storyInterfaceHeaderManager)
        {
            storyInterfaceHeaderManager.Hide();
        }
        CommonUserInterface.Instance.GetFader().FadeIn(OnLoungeSkinStorePurchaseContinue);
    }

    /// <summary>
    /// The title is resolved in two stages and nameText is always set at the end, so a character
    /// with no title gets an empty string instead of keeping the previous name.
    /// </summary>
    private void UpdateLoungeName()
    {
        if (null == nameText)
        {
            return;
        }
        string title = "";
        try
        {
            if (catalog != null && catalog.CharacterId != null && null != AssetsManager.Instance2.lobbyDataAsset)
            {
                // Primary source: lobby_data rows in the selected language.
                NameRegistry lobbyDataRow = AssetsManager.Instance2.lobbyDataAsset.GetTable().FindCharacter(catalog.CharacterId, loungeAnthologyIndex);
                if (lobbyDataRow != null && lobbyDataRow.Prefix != null && lobbyDataRow.Prefix.Length > 0)
                {
                    string localizedTitle = AssetLookup.GetLocalizedString(lobbyDataRow.Prefix, "lititle", LanguageManager.Instance.GetSelectedLanguage());
                    // A localized result ending in "_not_found" counts as a missing entry and
                    // leaves title empty, so the fallback below is tried.
                    if (null != localizedTitle && localizedTitle.Length > 0 && !localizedTitle.EndsWith("_not_found"))
                    {
                        title = localizedTitle;
                    }
                }
            }
            if (title.Length == 0 && catalog != null && catalog.CharacterId != null && null != AssetsManager.Instance2.profileDataAsset)
            {
                // Fallback: profile_data rows carrying a "lititle" variant title block.
                JSONArray rows = AssetsManager.Instance2.profileDataAsset.GetRows(loungeAnthologyIndex, catalog.CharacterId);
                if (null != rows)
                {
                    for (int i = 0; i < rows.Count; i++)
                    {
                        JSONObject row = rows[i].AsObject;
                        string oid = (string)row["oid"];
                        // Spaces are stripped from oid before it is compared, so a row with oid
                        // "ab c" matches the character id "abc".
                        if (oid != null && oid.Replace(" ", "").Equals(catalog.CharacterId))
                        {
                            string titleKey = (string)row["lititle"];
                            // With no "lititle" value, the key is var and ant joined with their
                            // spaces removed; for example var "x y" and ant "2" give "xy2".
                            if (titleKey == null || titleKey.Replace(" ", "").Length == 0)
                            {
                                string variant = (string)row["var"];
                                string anthology = (string)row["ant"];
                                titleKey = (null == variant ? "" : variant.Replace(" ", "")) + (null == anthology ? "" : anthology.Replace(" ", ""));
                            }
                            if (titleKey != null && titleKey.Replace(" ", "").Length != 0)
                            {
                                string localizedKey = AssetLookup.GetLocalizedString(titleKey.Replace(" ", ""), "lititle", LanguageManager.Instance.GetSelectedLanguage());
                                if (null != localizedKey && localizedKey.Length > 0 && !localizedKey.EndsWith("_not_found"))
                                {
                                    title = localizedKey;
                                }
                                // The loop stops at the first matching row with a non-empty key
                                // even when that key fails to localize, so later rows are never
                                // tried.
                                break;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // An exception is logged and whatever title was found before it is still written
            // below.
            GameUtils.LogException3(ex);
        }
        nameText.SetText(title, true);
    }

    /// <summary>
    /// Ignored while busy or when another screen is on top.
    /// </summary>
    public void OnLoungeCurrencyInfoButtonClick()
    {
        if (ScreenStack.PeekScreen() != UiScreenId.screenLounge || isBusy)
        {
            return;
        }
        string text = GetLocalizedOrFallback("loungetreasuresbody", "specialcurrencyblocktitle");
        // The placeholders {sp0}, {sp1} and {sp2} are filled with the gem, coin and token balances
        // from FormatCurrencyAmount, each with its emoji prefix.
        text = text.Replace("{sp0}", FormatCurrencyAmount(0)).Replace("{sp1}", FormatCurrencyAmount(1)).Replace("{sp2}", FormatCurrencyAmount(2));
        string tokenBalanceText = BuildCardCountSummary();
        // The extra paragraph is added only when the summary is non-empty. Both {tk} and {sp} are
        // replaced, so either form of the template gets the same summary.
        if (tokenBalanceText.Length > 0)
        {
            text = text + "\n\n" + GetLocalizedOrFallback("loungetokensyouhave", "loungetreasuresyouhave").Replace("{tk}", tokenBalanceText).Replace("{sp}", tokenBalanceText);
        }
        CommonUserInterface.Instance.ShowGenericPopup(GetLocalizedOrFallback("loungetreasurestitle", "specialcurrencyblocktitle"), text, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupSignInQuestion, 0.0f, 28);
    }

    private CanvasGroup GetShopCanvasGroup()
    {
        // Returns null without caching when there is no shop button.
        if (null == loungeShopButton)
        {
            return null;
        }
        // The component lookup is cached in npcNavCanvasGroup. If the button has no CanvasGroup,
        // the field stays null and the lookup is repeated on the next call.
        if (null == npcNavCanvasGroup)
        {
            npcNavCanvasGroup = loungeShopButton.GetComponent<CanvasGroup>();
        }
        return npcNavCanvasGroup;
    }

    private void Start()
    {
    }

    private void HandleHeaderTap()
    {
        if (ScreenStack.PeekScreen() != UiScreenId.screenLounge)
        {
            return;
        }
        // Header details open only while the lounge is on top and the header reports that it can
        // take input.
        if (null == storyInterfaceHeaderManager || !storyInterfaceHeaderManager.CanInteract())
        {
            return;
        }
        OnLoungeShopOrCurrencyInfoClick();
    }

    /// <summary>
    /// Index 0 gives gems and 1 gives coins; any other value, including negative ones, falls
    /// through to tokens.
    /// </summary>
    private static string FormatCurrencyAmount(int currencyIndex)
    {
        if (currencyIndex == 0)
        {
            return AppConfig.Asset5EmojiIndex6 + Account.Instance2.Gems.Value().ToString();
        }
        if (1 == currencyIndex)
        {
            return AppConfig.Asset5EmojiIndex7 + Account.Instance2.Coins.Value().ToString();
        }
        return AppConfig.Asset5EmojiIndex8 + Account.Instance2.Tokens.Value().ToString();
    }

    // Drop the currently-displayed character's skin choice: wipe the saved
    // character mapping and release its looks from every story asset.
    public void RemoveSuperMappingForCurrentCharacter()
    {
        if (null == catalog)
        {
            return;
        }
        // The mapping must be read before RemoveMapping, because the story assets need the old
        // value to release its looks.
        string forbiddenMapping = Account.Instance2.ResolveCurrentStory().Body.LookupValue(catalog.CharacterId);
        Account.Instance2.ResolveCurrentStory().Body.RemoveKeyedValue(catalog.CharacterId);
        // The save is written before the assets are released, so the removal is stored even if
        // releasing throws.
        Account.Instance2.SaveAll();
        for (int i = 0; i < AssetsManager.Instance2.storyAssets.Count; i++)
        {
            AssetsManager.Instance2.storyAssets[i].ReleaseSuperMappedLookNpcAnimationPacks(forbiddenMapping);
        }
        // Shows the "loungeskinremoved" action after a 0.5 second delay.
        StartDelayedAction("loungeskinremoved", 0.5f);
    }

    private void RefreshLoungeInfoPanels()
    {
        try
        {
            if (null == activeChoiceExtended || catalog == null)
            {
                return;
            }
            // The viewed index comes from the remapped choice view, and an out-of-range value
            // leaves every panel as it was.
            int viewedRemappedChoiceIndex = activeChoiceExtended.GetViewedRemappedChoiceIndex();
            if (viewedRemappedChoiceIndex < 0 || viewedRemappedChoiceIndex >= catalog.Choices.Count)
            {
                return;
            }
            SessionState choice = catalog.Choices[viewedRemappedChoiceIndex];
            ApplyInfoPanelOffset();
            EnsureInfoPanelTapGuard();
            if (null != loungeLockedIcon)
            {
                loungeLockedIcon.SetActive(choice.IsLocked);
            }
            if (null != loungeInfoUnlockText)
            {
                string unlockText = null;
                // The unlock text is shown only for locked choices. Its template gets Level and
                // Score through FillLoungeTemplate.
                if (choice.IsLocked)
                {
                    unlockText = GetCachedStringOrFallback("loungelockedinfo");
                }
                loungeInfoUnlockText.gameObject.SetActive(null != unlockText);
                if (null != unlockText)
                {
                    loungeInfoUnlockText.SetText(FillLoungeTemplate(unlockText, choice.Level, choice.Score), true);
                }
            }
            if (null != loungeInfoBonusText)
            {
                string bonusText = null;
                // A negative SelectedSlot hides the bonus text. Slot 2, for example, reads the key
                // "loungebonus2" and fills it with Priority and Quantity.
                if (choice.SelectedSlot >= 0)
                {
                    bonusText = GetCachedStringOrFallback("loungebonus" + choice.SelectedSlot.ToString());
                }
                loungeInfoBonusText.gameObject.SetActive(null != bonusText);
                if (null != bonusText)
                {
                    loungeInfoBonusText.SetText(FillLoungeTemplate(bonusText, choice.Priority, choice.Quantity), true);
                }
            }
            if (null != loungeInfoLoveInterestText)
            {
                string loveInterestText = null;
                if (choice.IsEnabled)
                {
                    loveInterestText = GetCachedStringOrFallback("loungelireq");
                }
                loungeInfoLoveInterestText.gameObject.SetActive(null != loveInterestText);
                if (null != loveInterestText)
                {
                    loungeInfoLoveInterestText.SetText(loveInterestText, true);
                }
            }
            if (null != loungeInfoPanelImage)
            {
                // The background image is shown when the unlock or bonus text is visible, and the
                // next check also turns it on for the love-interest text alone.
                bool panelVisible = (null != loungeInfoUnlockText && loungeInfoUnlockText.gameObject.activeSelf) || (null != loungeInfoBonusText && loungeInfoBonusText.gameObject.activeSelf);
                loungeInfoPanelImage.enabled = panelVisible;
            }
            if (null != loungeInfoPanelImage && null != loungeInfoLoveInterestText && loungeInfoLoveInterestText.gameObject.activeSelf)
            {
                loungeInfoPanelImage.enabled = true;
            }
            RefreshExtraResetButton();
            RefreshCurrencyInfoButton();
        }
        catch (Exception ex)
        {
            // Any exception is logged, so the panels can end up partly updated.
            GameUtils.LogException3(ex);
        }
    }
    private void ClearHeaderCurrenciesText()
    {
        if (null == storyInterfaceHeaderManager)
        {
            return;
        }
        storyInterfaceHeaderManager.SetLoungeCurrenciesText("");
    }
    /// <summary>
    /// Acts only while the lounge is on top; it refreshes the game pass display and then blanks the
    /// lounge currency text.
    /// </summary>
    private void RefreshHeaderStatus()
    {
        if (UiScreenId.screenLounge != ScreenStack.PeekScreen())
        {
            return;
        }
        if (null != storyInterfaceHeaderManager)
        {
            storyInterfaceHeaderManager.RefreshGamePass();
        }
        ClearHeaderCurrenciesText();
    }
    private void UpdateNavigationArrows()
    {
        try
        {
            // The arrow objects are looked up once and cached. A failed lookup stays null and is
            // retried on the next call.
            if (null == npcPrevButton)
            {
                npcPrevButton = FindChildObject(ButtonPrevNpc);
            }
            if (null == npcNextButton)
            {
                npcNextButton = FindChildObject(ButtonNextNpc);
            }
            // Both arrows are shown only when there is more than one character to page through.
            bool flag = characterList.Count > 1;
            if (null != npcPrevButton)
            {
                npcPrevButton.SetActive(flag);
            }
            if (null != npcNextButton)
            {
                npcNextButton.SetActive(flag);
            }
        }
        catch (Exception ex)
        {
            // A null characterList or other failure is logged and leaves the arrows as they were.
            GameUtils.LogException3(ex);
        }
    }

    private void CloseLoungeWithFade()
    {
        if (isBusy)
        {
            return;
        }
        StampFrameAndHideHeader();
        // The lounge is hidden and left in FadeOutThenHide, the fade's callback.
        CommonUserInterface.Instance.GetFader().FadeIn(FadeOutThenHide);
    }

    private void PlayLoungeShowAnimation()
    {
        try
        {
            if (null == loungeExtra)
            {
                return;
            }
            if (null == extraAlphaAnimator)
            {
                extraAlphaAnimator = loungeExtra.GetComponent<AnimationCanvasGroupAlpha>();
            }
            if (null == extraAlphaAnimator)
            {
                return;
            }
            // The look-selection routine is stopped before a new ExtendedChoiceRoutine is stored
            // in pendingCoroutine.
            StopLookSelectionRoutine();
            if (null == buttonCanvasGroup)
            {
                buttonCanvasGroup = loungeExtra.GetComponent<CanvasGroup>();
            }
            if (null != buttonCanvasGroup)
            {
                // DOKill(false) stops running tweens where they are without jumping to their end
                // values.
                buttonCanvasGroup.DOKill(false);
            }
            // The show path reverses the alpha animator and turns off interaction; the hide path
            // below does the opposite.
            extraAlphaAnimator.SetDirection(false);
            BlockRaycastsIfAny(false);
            pendingCoroutine = StartCoroutine(ExtendedChoiceRoutine());
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    private static bool IsSkinUnlocked(SessionState card)
    {
        // True only when the card and its Mode exist and Mode reports completed; a null card
        // counts as locked.
        return card != null && card.Mode != null && card.Mode.IsCompleted();
    }

    private void PlayLoungeHideAnimation()
    {
        try
        {
            if (null == loungeExtra)
            {
                return;
            }
            if (null == extraAlphaAnimator)
            {
                extraAlphaAnimator = loungeExtra.GetComponent<AnimationCanvasGroupAlpha>();
            }
            if (null == extraAlphaAnimator)
            {
                return;
            }
            StopLookSelectionRoutine();
            if (null == buttonCanvasGroup)
            {
                buttonCanvasGroup = loungeExtra.GetComponent<CanvasGroup>();
            }
            if (null != buttonCanvasGroup)
            {
                // DOKill(true) completes running tweens to their end values before killing them,
                // unlike the show path.
                buttonCanvasGroup.DOKill(true);
            }
            extraAlphaAnimator.SetDirection(false);
            BlockRaycastsIfAny(true);
            pendingCoroutine = StartCoroutine(ExtendedChoiceRoutine());
        }
        catch (Exception ex)
        {
            GameUtils.LogExceptionWithPrefix(ex);
        }
    }

    /// <summary>
    /// Same index mapping and counters as FormatCurrencyAmount.
    /// </summary>
    private static string FormatCurrencyTotal(int currencyIndex)
    {
        if (currencyIndex == 0)
        {
            return AppConfig.Asset5EmojiIndex6 + Account.Instance2.Gems.Value().ToString();
        }
        if (1 == currencyIndex)
        {
            return AppConfig.Asset5EmojiIndex7 + Account.Instance2.Coins.Value().ToString();
        }
        return AppConfig.Asset5EmojiIndex8 + Account.Instance2.Tokens.Value().ToString();
    }

    private IEnumerator LoungeEntryRoutine()
    {
        // Waits one second before revealing the extra panel.
        yield return new WaitForSeconds(1f);
        if (null != loungeExtra)
        {
            loungeExtra.SetActive(true);
            var animator = extraAlphaAnimator;
            if (null == animator)
            {
                // The fetched animator is kept in a local only, so extraAlphaAnimator stays as it
                // was.
                animator = loungeExtra.GetComponent<AnimationCanvasGroupAlpha>();
            }
            if (null != animator)
            {
                animator.PlayAnimation();
            }
            else
            {
                GameUtils.LogDebugIfOn("SceneLoungeManager loungeExtra has no AnimationCanvasGroupAlpha; card-change reveal is visually disabled.");
            }
        }
        // Called even when loungeExtra is null, so entry handling does not depend on the panel.
        OnLoungeEnterHook();
    }

    private void StampFrameAndHideHeader()
    {
        // The current frame count is saved in lastSwipeFrame as part of closing.
        lastSwipeFrame = Time.frameCount;
        FadeOutExtraPanel();
        if (null != storyInterfaceHeaderManager)
        {
            storyInterfaceHeaderManager.Hide();
        }
    }

    private void OnLoungeChoiceTapped()
    {
        if (UiScreenId.screenLounge != ScreenStack.PeekScreen())
        {
            return;
        }
        if (isBusy)
        {
            return;
        }
        if (loungeDataCache == null || catalog == null)
        {
            return;
        }
        // The selected index, not the viewed one, decides which choice a tap acts on.
        int choiceIndex = loungeDataCache.GetCheckpoint();
        if (choiceIndex < 0 || choiceIndex >= catalog.Choices.Count)
        {
            return;
        }
        SessionState choice = catalog.Choices[choiceIndex];
        // Locked choices and an owned character end the tap with an information popup.
        if (choice.IsLocked)
        {
            CommonUserInterface.Instance.ShowGenericPopup(GetLocalizedOrFallback("loungelockedtitle", "importanttitle"), FillLoungeTemplate(LocalizationManager2.Instance.GetLocalizedText("loungelockedpopup"), choice.Level, choice.Score), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupSignInQuestion, 0.0f, 28);
            return;
        }
        if (IsCurrentNpcOwned())
        {
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), GetLocalizedOrFallback("loungestoryfinished", "specialcurrencyoptionna"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupSignInQuestion, 0.0f, 28);
            return;
        }
        // A choice is premium when its entry in Costs is above zero; a missing list or a
        // short list counts as not premium.
        bool isPremium = choiceOwnership.Costs != null && choiceIndex < choiceOwnership.Costs.Count && choiceOwnership.Costs[choiceIndex] > 0;
        PassProductInfo gamePass = EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass);
        // A choice that needs the pass, judged with the free-avatar live event taken into account,
        // ends with an upsell popup unless a game pass with time left exists.
        if (choiceOwnership.NeedsSubscription(choiceIndex, LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, -1)))
        {
            if (gamePass == null || !gamePass.HasAnyTimeLeft())
            {
                SubscriptionUpsellTracker.SetPendingUpsell(AnalyticsEventId.subLngLook);
                CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("passrequiredtoplay"), LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), new UnityEngine.Events.UnityAction(OpenGamePasses), new UnityEngine.Events.UnityAction(OnLoungeAwakeHook), UiScreenId.popupSignInQuestion, 0.0f, 28);
                return;
            }
        }
        // A visible choice with a shop currency category and a slot for which IsBanned2 is false
        // goes to the purchase flow.
        if (choice.IsVisible && IsSpecialCurrency(choice.Category) && !Account.Instance2.IsBanned2(choice.TargetSlot))
        {
            TryPurchaseLoungeLook(choiceIndex);
            return;
        }
        else if (choice.IsVisible)
        {
            // Other visible choices are refused unless their slot is valid and IsBanned2 is true
            // for it; in that case the tap falls through to the premium and apply steps below.
            if (choice.TargetSlot < 0 || !Account.Instance2.IsBanned2(choice.TargetSlot))
            {
                GameUtils.LogDebugIfEnabled("[Lounge] half-authored shop row tapped, not purchasable: " + choice.PrimaryLabel);
                ShowSpecialCurrencyPopup("loungeskinunavailable");
                return;
            }
        }
        // Only an unpurchased premium choice needs a pass here; one already bought passes straight
        // on.
        if (isPremium && !IsPremiumChoicePurchased(choiceIndex))
        {
            if (gamePass == null || !gamePass.HasAnyTimeLeft())
            {
                SubscriptionUpsellTracker.SetPendingUpsell(AnalyticsEventId.subLngLook);
                CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), GetLocalizedOrFallback("loungegempassbody", "passrequiredtoplay"), LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), new UnityEngine.Events.UnityAction(OpenGamePasses), new UnityEngine.Events.UnityAction(OnLoungeAwakeHook), UiScreenId.popupSignInQuestion, 0.0f, 28);
                return;
            }
        }
        if (isPremium)
        {
            premiumChoiceIndex = choiceIndex;
            // isBusy blocks further taps while the backend request runs, and premiumChoiceIndex
            // records which choice the result belongs to.
            isBusy = true;
            if (null != storyInterfaceHeaderManager)
            {
                storyInterfaceHeaderManager.Hide();
            }
            CommonUserInterface.Instance.ShowConnectingAnimation(96);
            // The request uses the choice's id from choiceOwnership and the save slot of the
            // current story.
            BackendOperationsManager.Instance2.RequestPremiumChoice(choiceOwnership.ChoiceOptions[choiceIndex], choice.Level, choice.Score, choice.PrimaryLabel, Account.Instance2.GetSaveSlotForStory(Account.Instance2.ResolveCurrentStory().Header.Index), false, onLoungePremiumChoiceSuccess, onLoungePremiumChoiceException, true);
        }
        else
        {
            // A non-premium choice is applied locally with no request, and the confirm effect is
            // focused when choiceIndexList has a positive entry for it.
            ApplySelectedLook(choiceIndex);
            if (null != activeChoiceExtended)
            {
                bool focusPremium = choiceIndexList != null && choiceIndex < choiceIndexList.Count && choiceIndexList[choiceIndex] > 0;
                activeChoiceExtended.PlayLoungeChoiceConfirmedEffects(focusPremium);
            }
        }
    }

    /// <summary>
    /// XXX becomes slotIndex plus one and YYY becomes the story's position in its anthology plus
    /// one; for example slotIndex 2 with the story first in the anthology gives "3" and "1".
    /// </summary>
    private string FillLoungeTemplate(string template, int storyIndex, int slotIndex)
    {
        // Resolve the 1-based slot ordinal from the target anthology's number.
        int slotOrdinal = 1;
        try
        {
            // When no anthology is found, or the lookup throws, YYY keeps the default of 1.
            AssetAnthology assetAnthology = AssetLookup.GetAnthologyByStorySafe(storyIndex);
            if (null != assetAnthology)
            {
                slotOrdinal = assetAnthology.header.IndexOfStory(storyIndex) + 1;
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
        return template.Replace("XXX", (slotIndex + 1).ToString() ?? "").Replace("YYY", slotOrdinal.ToString() ?? "");
    }

    /// <summary>
    /// Includes the event currency, while RefreshCurrencyInfoButton accepts only the other three.
    /// </summary>
    private static bool IsSpecialCurrency(CurrencyType currency)
    {
        return currency == CurrencyType.specialCurrencyBase || currency == CurrencyType.specialCurrency1 || currency == CurrencyType.specialCurrency2 || currency == CurrencyType.specialCurrencyEvent;
    }

    /// <summary>
    /// Places elements from right to left: each call centers the element half its scaled width left
    /// of x and returns the next x. With a width of 200 and currentScale 0.5, the element spans 100
    /// units and the result is x minus 100 minus PanelPaddingY.
    /// </summary>
    private float PlaceLoungeInfoElement(GameObject element, float x, float y)
    {
        if (null == element)
        {
            // A null element or one without a RectTransform returns x unchanged, so the next
            // element takes its place.
            return x;
        }
        RectTransform component = element.GetComponent<RectTransform>();
        if (null == component)
        {
            return x;
        }
        component.localScale = new Vector3(currentScale, currentScale, 1f);
        float num = component.sizeDelta.x * currentScale;
        // The drag displacement and the last touch position move every element by the same amount.
        component.localPosition = new Vector3(x - num * 0.5f + loungeExtraDisplacement.x + lastTouchPosition.x, y + loungeExtraDisplacement.y + lastTouchPosition.y, 0f);
        element.SetActive(true);
        return x - num - PanelPaddingY;
    }

    /// <summary>
    /// Returns an empty string when there is no catalog or current story; otherwise it returns the
    /// story's mapping for the character.
    /// </summary>
    private string GetCurrentSkinKey()
    {
        if (catalog == null)
        {
            return "";
        }
        StorySaveData saveData = Account.Instance2.ResolveCurrentStory();
        if (saveData == null)
        {
            return "";
        }
        return saveData.Body.LookupValue(catalog.CharacterId);
    }
    private void CloseLounge2()
    {
        // The lounge is reset and rebuilt before the fade out, so the scene is already updated
        // when it is revealed.
        StopNameAnimation();
        RefreshEnvironment();
        RebuildExtendedChoice();
        CommonUserInterface.Instance.GetFader().FadeOut(ClearCustomFaderIfReady);
    }
    private IEnumerator LoungeExtraRoutine()
    {
        // Waits one frame before restoring the reset button position.
        yield return 0;
        if (null != loungeExtraResetButton)
        {
            loungeExtraResetButton.transform.localPosition = initialResetButtonPosition;
        }
        if (null != storyInterfaceHeaderManager)
        {
            // The extra panel is faded out before the header gets its lounge layout (progress
            // hidden) and is shown again.
            FadeOutExtraPanel();
            storyInterfaceHeaderManager.HideProgressForLounge();
            storyInterfaceHeaderManager.Show();
        }
    }

    private void RefreshCurrencyInfoButton()
    {
        try
        {
            if (null == loungeCurrencyInfoButton)
            {
                return;
            }
            SessionState choice = GetViewedChoice();
            // The button is shown only for a visible choice with a valid slot, one of the three
            // non-event special currencies, and a slot for which IsBanned2 is false.
            bool flag = choice != null && choice.IsVisible && choice.TargetSlot >= 0 && (choice.Category == CurrencyType.specialCurrencyBase || choice.Category == CurrencyType.specialCurrency1 || choice.Category == CurrencyType.specialCurrency2) && !Account.Instance2.IsBanned2(choice.TargetSlot);
            // Once the lounge is ready, the button sits at initialShopPosition while the reset
            // button is shown and at initialCostPosition otherwise.
            if (isLoungeReady)
            {
                bool isVisible = null != loungeExtraResetButton && loungeExtraResetButton.activeSelf;
                loungeCurrencyInfoButton.transform.localPosition = isVisible ? initialShopPosition : initialCostPosition;
            }
            loungeCurrencyInfoButton.SetActive(flag);
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }
}
