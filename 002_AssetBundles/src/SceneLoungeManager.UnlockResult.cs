/*
 * Turns the backend's unlock result and error codes into ownership updates or a matching popup. It
 * also picks the payment path for a look purchase, rebuilds the swipeable choice panel from the
 * catalog with its prices and starting selection, and places the info buttons against the sliding
 * panel. Shared fields such as isBusy, premiumChoiceIndex, pendingLookIndex, awaitingAutoBuy and
 * awaitingPurchaseConfirm carry state from a purchase request to the later handling of its answer.
 * RebuildLoungeChoices creates activeChoiceExtended, and the layout, viewed-look and title-tap
 * methods return early until it exists. Most layout and refresh work runs inside try blocks that
 * log exceptions instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class SceneLoungeManager : MonoBehaviour
{
    /// <summary>
    /// Reads the result and error codes left in unlockNpcSkinResult and unlockNpcSkinError. Success
    /// needs result 1 and a premiumChoiceIndex inside the catalog; anything else goes to the error
    /// branches, which are chosen by the error code alone.
    /// </summary>
    private void HandleLoungeUnlockResult()
    {
        // Cleared first so the screen accepts input again whatever popup follows; CloseLounge
        // returns early while isBusy is set.
        isBusy = false;

        // A "Connecting..." modal must not survive into the popup state.
        CommonUserInterface.Instance.HideConnectingAnimation();

        ClearHeaderCurrenciesText();

        // Both codes are copied and zeroed before branching, so each answer is read once; a repeat
        // call with no new values sees 0 and 0 and reaches the generic error popup showing "(0)".
        int lookServerCode = unlockNpcSkinResult;
        int lookErrorCode = unlockNpcSkinError;
        unlockNpcSkinResult = 0;
        unlockNpcSkinError = 0;

        // Example: result 1 with premiumChoiceIndex 3 in a five-entry catalog counts as a
        // purchase, but result 1 with premiumChoiceIndex -1 is handled as a failure.
        bool purchasedLook = lookServerCode == 1
            && catalog != null
            && premiumChoiceIndex >= 0
            && premiumChoiceIndex < catalog.Looks.Count;

        // The header is restored only on failure paths; a successful purchase leaves it as it is.
        if (null != storyInterfaceHeaderManager && !purchasedLook)
        {
            BlurHeaderAndItsBackgrounds();
            storyInterfaceHeaderManager.Show(0f);
        }

        if (purchasedLook)
        {
            int idx = premiumChoiceIndex;
            SessionState purchased = catalog.Looks[idx];
            // The Contains check keeps the same TargetSlot from being added to BannedIds twice.
            if (!Account.Instance2.BannedIds.Contains(purchased.TargetSlot))
            {
                Account.Instance2.BannedIds.Add(purchased.TargetSlot);
            }
            ApplySelectedLook(idx);

            if (choiceOwnership != null)
            {
                // The cost is zeroed only when Costs has an entry at idx, so a shorter cost list
                // is never indexed out of range.
                if (choiceOwnership.Costs != null && idx < choiceOwnership.Costs.Count)
                {
                    choiceOwnership.Costs[idx] = 0;
                }
                choiceOwnership.ResetShopRefOwned(idx);
            }

            if (null != activeChoiceExtended)
            {
                activeChoiceExtended.RefreshPremiumChoiceOwnedState(idx);
                activeChoiceExtended.RefreshShopCostDisplays();
                activeChoiceExtended.PlayLoungeChoiceConfirmedEffects(true);
            }
            return;
        }

        // Every failure path resets premiumChoiceIndex to -1, while pendingIndex keeps the old
        // value for the branches below; the success path above leaves premiumChoiceIndex
        // unchanged.
        int pendingIndex = premiumChoiceIndex;
        premiumChoiceIndex = -1;
        bool hasPendingLook = catalog != null && pendingIndex >= 0 && pendingIndex < catalog.Looks.Count;

        // Marking the look IsReady makes TryPurchaseLoungeLook show the expired-offer popup for it
        // and stop before sending any request.
        if (lookErrorCode == 6)
        {
            if (hasPendingLook) catalog.Looks[pendingIndex].IsReady = true;
            ShowSpecialCurrencyPopup("loungeofferexpired");
            return;
        }
        if (lookErrorCode == 7)
        {
            // A price that changed while the offer was open is re-read and the lounge closes.
            if (hasPendingLook && RefreshItemPrice(catalog.Looks[pendingIndex]))
            {
                // RefreshItemPrice returns true only when the amount or Rank actually changed; an
                // unchanged price takes the else branch instead.
                CloseLoungeWithFade();
            }
            else
            {
                if (hasPendingLook) catalog.Looks[pendingIndex].IsReady = true;
                ShowSpecialCurrencyPopup("loungepricechanged");
            }
            return;
        }
        // When the index no longer fits the catalog, the popup receives CurrencyType.None instead
        // of the look's Category.
        if (lookErrorCode == 2)
        {
            ShowSkinNotEnoughPopup(hasPendingLook
                ? catalog.Looks[pendingIndex].Category
                : CurrencyType.None);
            return;
        }
        if (lookErrorCode == 3)
        {
            // The lounge closes after the popup only when the look is unlockable and its Total
            // story is still locked; otherwise only the popup is shown.
            if (hasPendingLook && IsLookUnlockable(catalog.Looks[pendingIndex])
                && !Account.Instance2.IsStoryUnlocked(catalog.Looks[pendingIndex].Total))
            {
                CommonUserInterface.Instance.ShowGenericPopup(
                    LocalizationManager2.Instance.GetLocalizedText("importanttitle"),
                    GetLocalizedOrFallback("loungeskintokenmissing", "loungeskinpurchasepending"),
                    LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
                CloseLoungeWithFade();
            }
            else
            {
                CommonUserInterface.Instance.ShowGenericPopup(
                    LocalizationManager2.Instance.GetLocalizedText("importanttitle"),
                    GetLocalizedOrFallback("loungeskinpurchasepending", "app42error"),
                    LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
            }
            return;
        }
        // Only a popup is shown here; apart from the index reset above, no state changes.
        if (lookErrorCode == 4)
        {
            CommonUserInterface.Instance.ShowGenericPopup(
                LocalizationManager2.Instance.GetLocalizedText("importanttitle"),
                GetLocalizedOrFallback("loungeskinupdaterequired", "outdatedrev"),
                LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
            return;
        }
        if (lookErrorCode == 5)
        {
            if (hasPendingLook) catalog.Looks[pendingIndex].IsReady = true;
            ShowSpecialCurrencyPopup("loungeskinunavailable");
            return;
        }

        // Any error code without its own branch ends here, including 0 and 1, with the code
        // appended to the message, e.g. "(8)".
        CommonUserInterface.Instance.ShowGenericPopup(
            LocalizationManager2.Instance.GetLocalizedText("errortitle"),
            LocalizationManager2.Instance.GetLocalizedText("app42error") + " (" + lookErrorCode + ")",
            LocalizationManager2.Instance.GetLocalizedText("ok"),
            UiScreenId.popupBackendError, 0f, 28);
    }
    
    /// <summary>
    /// Returns true only when the track at index has a non-empty NoteText, the music channel
    /// reports that clip as available, and PlayMusic itself returns true. A missing loungeState, a
    /// missing clip or an exception all return false, and exceptions are logged.
    /// </summary>
    private bool TryPlayLoungeMusic(int index)
    {
        try
        {
            if (loungeState == null)
            {
                return false;
            }
            CounterRecord track = loungeState.FindCounterBySlot(index);
            if (track == null || track.NoteText == null || track.NoteText.Length == 0)
            {
                return false;
            }
            if (!AudioManager.SharedInstance.AudioClipAvailable(AudioChannel.music, track.NoteText))
            {
                return false;
            }
            return AudioManager.SharedInstance.PlayMusic(track.NoteText, true, -1f, false);
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
        return false;
    }
    
    /// <summary>
    /// Returns true when the stored int is nonzero or DisplayTuning.IsDisabledFlagD() is true.
    /// Without the checked key the stored value is not read, and only the flag decides.
    /// </summary>
    private bool HasSeenLoungeIntro()
    {
        int motionOn = 0;
        if (PlayerPrefs.HasKey("OnLiveProfileThemesLoaderStop"))
        {
            motionOn = PlayerPrefs.GetInt("OnSketchViewLeft");
        }
        else
        {
            motionOn = 0;
        }
        return motionOn != 0 || DisplayTuning.IsDisabledFlagD();
    }
    
    /// <summary>
    /// Places the currency info button and the reset button in loungeExtra's local space, anchored
    /// at the left middle of the sliding panel's rest position. isLoungeReady stays false after an
    /// early return or an exception and becomes true only once both buttons are placed.
    /// </summary>
    private void UpdateLoungeLayout()
    {
        try
        {
            isLoungeReady = false;
            if (null == loungeExtra || null == activeChoiceExtended || null == activeChoiceExtended.slidingPanelButtonHide)
            {
                return;
            }

            RectTransform panel = activeChoiceExtended.slidingPanelButtonHide.GetComponent<RectTransform>();
            if (null == panel)
            {
                return;
            }

            // Moving loungeExtra to the last sibling makes it draw above its siblings, so the
            // buttons are not covered by them.
            loungeExtra.transform.SetAsLastSibling();

            Vector3[] corners = new Vector3[4];
            // Unity fills the corners in the order bottom-left, top-left, top-right, bottom-right,
            // so corners[0] and corners[2] give the bottom and top y; for example, y 100 and 300
            // give a middle of 200.
            panel.GetWorldCorners(corners);

            // The offset moves the anchor from the panel's current corner to where the panel
            // rests.
            Vector3 offToRest = activeChoiceExtended.GetSlidingPanelWorldOffsetToRest();
            float panelMidY = (corners[0].y + corners[2].y) * 0.5f;
            Vector3 worldAnchor = new Vector3(corners[0].x, panelMidY, corners[0].z) + offToRest;
            Vector3 localAnchor = loungeExtra.transform.InverseTransformPoint(worldAnchor);

            // narrowT is 0 on screens that are not narrow. Example: narrowT 0.5 with
            // loungeExtraNarrowDownscale 0.8 gives currentScale 0.9, and lastTouchPosition becomes
            // half of the configured narrow offsets.
            float narrowT = GetNarrowScreenFactor();
            currentScale = Mathf.Lerp(1f, loungeExtraNarrowDownscale, narrowT);
            lastTouchPosition = new Vector2(loungeExtraNarrowOffsetX * narrowT, loungeExtraNarrowOffsetY * narrowT);

            PlaceLoungeInfoElement(loungeCurrencyInfoButton, localAnchor.x - PanelHeight, localAnchor.y);
            if (null != loungeCurrencyInfoButton)
            {
                // The position is recorded after placement, so later readers get this layout's
                // position rather than the prefab's.
                initialShopPosition = loungeCurrencyInfoButton.transform.localPosition;
            }

            // Example: anchor x 0, PanelHeight 100, EightyOffset 80, scale 0.9 and PanelPaddingY
            // 10 give -100 - 72 - 10 = -182.
            float panelLeftEdge = localAnchor.x - PanelHeight
                - EightyOffset * currentScale - PanelPaddingY;
            PlaceLoungeInfoElement(loungeExtraResetButton, panelLeftEdge, localAnchor.y);
            if (null != loungeExtraResetButton)
            {
                initialCostPosition = loungeExtraResetButton.transform.localPosition;
            }

            // Set before the two refresh calls run, so they see the finished layout.
            isLoungeReady = true;
            RefreshExtraResetButton();

            RefreshCurrencyInfoButton();
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }
    
    /// <summary>
    /// True when the panel's viewed choice maps to a catalog entry whose PrimaryLabel equals the
    /// current skin key; an empty key never matches.
    /// </summary>
    private bool IsPendingLoungeLookViewed()
    {
        if (null == activeChoiceExtended || catalog == null)
        {
            return false;
        }

        int remapped = activeChoiceExtended.GetViewedRemappedChoiceIndex();
        if (remapped < 0 || remapped >= catalog.Looks.Count)
        {
            return false;
        }

        string activeIdentity = GetCurrentSkinKey();
        return activeIdentity.Length > 0
            && activeIdentity.Equals(catalog.Looks[remapped].PrimaryLabel);
    }

    /// <summary>
    /// Runs its checks in a fixed order: a missing shop index, an expired offer, the IAP-only path,
    /// an already unlocked story, a price change, a missing price, then the currency or
    /// dual-payment paths. Only the last steps send an unlock request or open the payment popup.
    /// </summary>
    private void TryPurchaseLoungeLook(int lookIndex)
    {
        SessionState look = catalog.Looks[lookIndex];
        // A negative TargetSlot means the look has no shop index, so nothing is sent.
        if (look.TargetSlot < 0)
        {
            GameUtils.LogDebugIfEnabled("[Lounge] shop look without a shop index, purchase ignored: " + look.PrimaryLabel);
            return;
        }

        // && binds tighter than ||, so the offer counts as expired when IsReady is set, or when
        // Mode exists and its check against the server time returns true. Either way IsReady is
        // set, so later attempts stop here at once.
        if (look.IsReady || look.Mode != null
            && look.Mode.PCLFOLJBJFF(Account.Instance2.GetServerTime()))
        {
            look.IsReady = true;
            ShowSpecialCurrencyPopup("loungeofferexpired");
            return;
        }

        // IAP-only looks skip every currency check, and both flags are cleared before the store
        // path starts.
        if (look.Category == CurrencyType.iapOnly)
        {
            isPendingPurchase = false;
            isChoiceLocked = false;
            PurchaseLoungeSkin(lookIndex);
            return;
        }

        // An unlocked story is selected without payment unless an auto-buy or confirmation is
        // waiting for this same TargetSlot. Example: awaitingAutoBuy true with pendingAssetIndex
        // equal to TargetSlot skips this branch and reaches the pending branch further down.
        if (IsSkinUnlocked(look) && look.Total >= 0
            && Account.Instance2.IsStoryUnlocked(look.Total)
            && (!awaitingAutoBuy && !awaitingPurchaseConfirm || pendingAssetIndex != look.TargetSlot))
        {
            isPendingPurchase = true;
            BeginLookSelection(lookIndex);
            return;
        }

        // The price is read again before charging; if it changed, the lounge closes instead of
        // buying at the old price.
        if (RefreshItemPrice(look))
        {
            CloseLoungeWithFade();
            return;
        }

        // A negative Cursor means the look has no currency price.
        if (look.Cursor < 0)
        {
            GameUtils.LogDebugIfEnabled("[Lounge] shop look without a price, purchase ignored: " + look.PrimaryLabel);
            ShowSpecialCurrencyPopup("loungeskinunavailable");
            return;
        }

        if (IsSkinUnlocked(look))
        {
            if (awaitingAutoBuy || awaitingPurchaseConfirm)
            {
                // Resumes the purchase that is already pending for this slot, with the choice
                // locked, instead of starting a new one.
                if (pendingAssetIndex == look.TargetSlot)
                {
                    isPendingPurchase = true;
                    isChoiceLocked = true;
                    PurchaseLoungeSkin(lookIndex);
                    return;
                }
            }

            if (look.Total >= 0 && Account.Instance2.IsStoryUnlocked(look.Total))
            {
                isPendingPurchase = true;
                BeginLookSelection(lookIndex);
                return;
            }

            // While another generic popup is active the call ends silently, so popups never stack.
            if (CommonUserInterface.Instance.AnyGenericPopupIsActive())
            {
                return;
            }

            // No store product resolved: single currency path.
            string iapPriceText = GetShopPriceText(look);
            // An empty store price text leaves only the currency method.
            if (iapPriceText.Length == 0)
            {
                GameUtils.LogDebugIfEnabled("[Lounge] dual-payment look without a resolvable store price, currency method only: " + look.PrimaryLabel);
                RequestCharacterUnlock(lookIndex);
                return;
            }

            // pendingLookIndex is remembered for the two-button popup's callbacks; the close
            // callback resets it to -1.
            pendingLookIndex = lookIndex;
            CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(
                GetLocalizedOrFallback("loungepurchasetitle", "importanttitle"),
                GetLocalizedOrFallback("loungepurchasebody", "specialcurrencyoptionna"),
                look.Cursor.ToString() + "<space=0.0625em>" + GetCurrencyLabel(look.Category),
                iapPriceText + "<space=0.0625em>" + AppConfig.Asset5EmojiIndex0,
                OnLoungeDualPaymentCurrencyClick, OnLoungeDualPaymentIapClick,
                OnLoungeDualPaymentCloseClick,
                UiScreenId.popupEnergyHint, 0f, 28);
        }
        else
        {
            // A look whose skin is not unlocked goes straight to the currency unlock request.
            RequestCharacterUnlock(lookIndex);
        }
    }

    /// <summary>
    /// Destroys any existing panel and, if a prefab and catalog entries exist, builds a new one
    /// with adjusted prices, per-language texts, character cards, a starting selection and the
    /// locked-info rules. On an early return activeChoiceExtended stays null, which the other
    /// methods' null checks rely on.
    /// </summary>
    private void RebuildLoungeChoices()
    {
        UpdateLoungeName();

        if (null != activeChoiceExtended)
        {
            Destroy(activeChoiceExtended.gameObject);
            activeChoiceExtended = null;
        }

        if (null == extendedChoicePrefab || catalog == null || catalog.Looks.Count == 0)
        {
            return;
        }

        choiceOwnership = new StoryStepChoiceMeta(ConstructChoiceMeta());
        // Prices are adjusted before Costs is copied into choiceIndexList, so the list holds the
        // adjusted costs.
        ApplyChoicePrices(choiceOwnership);

        choiceIndexList = null;
        if (choiceOwnership.Costs != null)
        {
            choiceIndexList = new List<int>(choiceOwnership.Costs);
        }

        loungeDataCache = new StoryChoiceList(GetVisibleChoiceCount());
        loungeDataCache.ChoiceSource = choiceOwnership;
        loungeDataCache.UpdateAllChoiceLabelsRaw();

        // The retry text goes into slot 0 and into the current language's slot; FillEmptyStrings
        // then copies slot 0 into every other empty slot, so every language reads the retry text.
        string[] characterCover = new string[77];
        string retryCover = LocalizationManager2.Instance.GetFormattedText("retry");
        characterCover[(int)LanguageManager.GetInstanceEight().GetCurrentLanguageOne()] = retryCover;
        characterCover[0] = retryCover;
        FillEmptyStrings(characterCover);

        // The loop starts at 1, so choice 0 keeps its own texts, and each choice gets its own
        // clone rather than a shared array.
        for (int i = 1; i < loungeDataCache.Choices.Count; ++i)
        {
            loungeDataCache.Choices[i].Rows = (string[])characterCover.Clone();
        }

        FillEmptyWithFirst(choiceOwnership.Titles);

        List<AssetStoryNpc> premiumModels = new List<AssetStoryNpc>();
        // Index 0 is skipped, and cards are added only when found, so premiumModels can hold fewer
        // entries than there are visible choices.
        for (int i = 1; i < GetVisibleChoiceCount(); ++i)
        {
            AssetStoryNpc charCard = AssetLookup.FindStoryNpc(catalog.Looks[i].PrimaryLabel, "OnStoryChoiceClick");
            if (null != charCard)
            {
                premiumModels.Add(charCard);
            }
        }

        GameObject il2cppChoicePanel = Instantiate(extendedChoicePrefab);
        // Passing false to SetParent keeps the prefab's local position and scale, and the layer is
        // copied so the whole hierarchy shares the pivot's layer.
        il2cppChoicePanel.transform.SetParent(extendedChoicePivot.transform, false);
        SetLayerRecursively(il2cppChoicePanel, extendedChoicePivot.layer);
        extendedChoicePivot.transform.SetAsFirstSibling();
        activeChoiceExtended = il2cppChoicePanel.GetComponent<ChoiceExtendedManager>();

        SetupLoungeTitleTap();

        activeChoiceExtended.SetCanProceedCheck(new Func<bool>(CanSwipeToBrowse));

        activeChoiceExtended.SetPointerPosition(loungeShopCostDisplacement);

        activeChoiceExtended.SetLoungeShopButtonSprites(loungeShopButtonSprite, loungeShopButtonPressedSprite);

        isExtraPanelVisible = true;
        activeChoiceExtended.ApplyTitleExpand(724f);
        activeChoiceExtended.SetLoungeLookPreview(true);

        // The starting choice is, in order of priority, the pending look's label, then the current
        // character key, then FindIndexHandlerOfLookCurrentlySelectedInLounge(). The first two searches start at 1, so they never pick
        // index 0, and pendingLoungeLook is cleared after a single use.
        string initialKey = GetCharacterStatus();
        int initialIndex = -1;
        if (pendingLoungeLook != null && pendingLoungeLook.Length > 0)
        {
            for (int i = 1; i < GetVisibleChoiceCount(); ++i)
            {
                if (pendingLoungeLook.Equals(catalog.Looks[i].PrimaryLabel))
                {
                    initialIndex = i;
                    break;
                }
            }
            pendingLoungeLook = null;
        }
        if (initialIndex < 1 && initialKey.Length > 1)
        {
            for (int i = 1; i < GetVisibleChoiceCount(); ++i)
            {
                if (initialKey.Equals(catalog.Looks[i].PrimaryLabel))
                {
                    initialIndex = i;
                    break;
                }
            }
        }
        if (initialIndex < 1)
        {
            initialIndex = FindIndexHandlerOfLookCurrentlySelectedInLounge();
        }

        // The initial choice is set before Initialize runs.
        if (initialIndex >= 0)
        {
            activeChoiceExtended.SetInitialChoiceByRemappedIndex(initialIndex);
        }

        activeChoiceExtended.Initialize(loungeDataCache, Account.Instance2.ResolveCurrentStory(),
            null, premiumModels, null);

        List<int> lockedIndices = new List<int>();
        for (int i = 1; i < GetVisibleChoiceCount(); ++i)
        {
            if (catalog.Looks[i].IsLocked)
            {
                lockedIndices.Add(i);
            }
        }
        activeChoiceExtended.SetLoungePremiumInfoVisibilityRules(lockedIndices);
    }
    
    /// <summary>
    /// A missing key defaults to 1, so the lounge counts as ready when
    /// DisplayTuning.IsAlwaysEnabled() is true; a stored value other than 1 blocks it.
    /// </summary>
    private bool IsLoungeReadyToShow()
    {
        int proceedFlag = 0;
        if (PlayerPrefs.HasKey("post"))
        {
            proceedFlag = PlayerPrefs.GetInt("post");
        }
        else
        {
            proceedFlag = 1;
        }
        return proceedFlag == 1 && DisplayTuning.IsAlwaysEnabled();
    }
    
    /// <summary>
    /// Runs only while the lounge is on top. The selected entry is taken and cleared, so one
    /// selection is handled once. The pending look is kept only when the catalog's Name
    /// equals the row's DisplayName after SelectCharacterByName.
    /// </summary>
    private void OnSkinShopLookSelected()
    {
        if (ScreenStack.PeekScreen() != UiScreenId.screenLounge)
        {
            return;
        }
        ItemData row = SkinShopItem.lastSelectedEntry;
        SkinShopItem.lastSelectedEntry = null;
        if (row == null)
        {
            return;
        }

        CommonUserInterface.Instance.GetSkinShop().InstantClose();
        // Records the frame of this selection in lastSwipeFrame.
        lastSwipeFrame = UnityEngine.Time.frameCount;

        SetPendingLoungeLook(row.Description);
        SelectCharacterByName(row.DisplayName);
        if (catalog == null || !row.DisplayName.Equals(catalog.Name))
        {
            SetPendingLoungeLook(null);
        }
        RefreshShopButton(false);
    }

    /// <summary>
    /// Both flags are static, so they are shared by every instance.
    /// </summary>
    public static void SetPurchaseFlags(bool entryPending, bool lookApplied)
    {
        isLoungeEntryPending = entryPending;
        isLoungeLookApplied = lookApplied;
    }

    /// <summary>
    /// The component is looked up once and cached, and it is triggered only while the notification
    /// object is active in the hierarchy.
    /// </summary>
    private void RefreshLoungeNotification()
    {
        try
        {
            if (null == loungeExtraNotificationGeneric || !loungeExtraNotificationGeneric.activeInHierarchy)
            {
                return;
            }
            if (null == notificationComponent)
            {
                notificationComponent = loungeExtraNotificationGeneric.GetComponent<QuietNotificationManager>();
            }
            if (null != notificationComponent)
            {
                notificationComponent.TriggerAppear();
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogExceptionWithPrefix(ex);
        }
    }

    private void DisableLoungeHeaderBlur()
    {
        if (null != loungeHeaderBlur)
        {
            loungeHeaderBlur.enabled = false;
        }
        // This call runs even when loungeHeaderBlur is null.
        CharacterRenderTexturePool.SetCharacterBandBlur(loungeHeaderBlur, false);
    }

    /// <summary>
    /// For each choice, the base cost comes from the GameBalance key. A base of 0 skips the entry
    /// and leaves its cost as it was. Otherwise the tier offset at the quality index is added,
    /// except for IsVisible entries, which keep the base. Example: base 100 plus offset 20 gives
    /// 120, or 100 when IsVisible. The loop stops at the shortest list.
    /// </summary>
    private void ApplyChoicePrices(StoryStepChoiceMeta choiceMeta)
    {
        try
        {
            for (int i = 0; i < catalog.Looks.Count; ++i)
            {
                if (i >= choiceMeta.Costs.Count || i >= choiceMeta.CostStrings.Count)
                {
                    break;
                }
                int clientId = GameBalance.Instance.GetKeyWithSuffixC(choiceMeta.CostStrings[i]);
                if (clientId == 0)
                {
                    continue;
                }
                int[] tierStrengths = LocalizationTextParser.ComputeOffsetsC(
                    catalog.Looks[i].Level,
                    catalog.Looks[i].Score);
                int fallWidth = clientId + tierStrengths[LocalizationTextParser.QualityNameToIndex(choiceMeta.CostStrings[i])];
                if (catalog.Looks[i].IsVisible)
                {
                    fallWidth = clientId;
                }
                choiceMeta.Costs[i] = fallWidth;
                if (i < choiceMeta.ChoiceOptions.Count && choiceMeta.ChoiceOptions[i] != null)
                {
                    choiceMeta.ChoiceOptions[i].Priority = fallWidth;
                }
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    /// <summary>
    /// Resets the same state as the unlock failure path, then shows an error that includes
    /// DeviceId, with a retry button that calls OnLoungePremiumChoiceRetry.
    /// </summary>
    private void ShowPremiumChoiceError()
    {
        isBusy = false;

        CommonUserInterface.Instance.HideConnectingAnimation();
        if (null != storyInterfaceHeaderManager)
        {
            BlurHeaderAndItsBackgrounds();
            storyInterfaceHeaderManager.Show(0f);
        }

        CommonUserInterface.Instance.ShowGenericPopupOneOverride(
            LocalizationManager2.Instance.GetLocalizedText("errortitle"),
            LocalizationManager2.Instance.GetLocalizedText("app42error") + " (" + Account.Instance2.DeviceId + ")",
            LocalizationManager2.Instance.GetLocalizedText("retry"),
            OnLoungePremiumChoiceRetry,
            UiScreenId.popupBackendError, 0f, 28);
    }
    
    /// <summary>
    /// Depth-first recursion, so every descendant gets the same layer.
    /// </summary>
    private void SetLayerRecursively(GameObject target, int layer)
    {
        target.layer = layer;
        for (int i = 0; i < target.transform.childCount; ++i)
        {
            SetLayerRecursively(target.transform.GetChild(i).gameObject, layer);
        }
    }
    
    private void FadeOutShopButton(float delay = 0f)
    {
        CanvasGroup shopButtonCanvasGroup = GetShopButtonCanvasGroup();
        if (null == shopButtonCanvasGroup)
        {
            return;
        }
        // DOKill(false) stops running tweens without completing them, so an earlier fade does not
        // fight this one. Raycasts are switched off at once, so the button cannot be tapped while
        // it fades.
        shopButtonCanvasGroup.DOKill(false);
        shopButtonCanvasGroup.blocksRaycasts = false;
        shopButtonCanvasGroup.DOFade(0f, ThreeEighthsAlpha).SetDelay(delay).SetEase(Ease.Linear);
    }
    
    /// <summary>
    /// isBusy blocks a second close and is not cleared here. The music fades over the fader's
    /// fade-in duration, so both finish together, and LeaveLoungeScreen runs as the fader's
    /// callback.
    /// </summary>
    public void CloseLounge()
    {
        if (isBusy)
        {
            return;
        }
        
        isBusy = true;
        
        AudioManager.SharedInstance.KillMusic("", CommonUserInterface.Instance.GetFader().GetFadeInDuration());
        CommonUserInterface.Instance.GetFader().FadeIn(LeaveLoungeScreen);
        
        if (null != storyInterfaceHeaderManager)
        {
            storyInterfaceHeaderManager.Hide();
        }
    }
    
    public void PersistAcrossScenes()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void OnLoungeDualPaymentCloseClick()
    {
        pendingLookIndex = -1;
    }

    /// <summary>
    /// The CanvasGroup is fetched once and then served from npcNavCanvasGroup.
    /// </summary>
    private CanvasGroup GetShopButtonCanvasGroup()
    {
        if (null == loungeShopButton)
        {
            return null;
        }
        if (null == npcNavCanvasGroup)
        {
            npcNavCanvasGroup = loungeShopButton.GetComponent<CanvasGroup>();
        }
        return npcNavCanvasGroup;
    }

    /// <summary>
    /// A back request closes the lounge when the header accepts input; otherwise it restores the
    /// header instead. With no header, nothing happens.
    /// </summary>
    private void HandleLoungeBackRequest()
    {
        if (ScreenStack.PeekScreen() != UiScreenId.screenLounge)
        {
            return;
        }
        if (null != storyInterfaceHeaderManager)
        {
            if (storyInterfaceHeaderManager.CanInteract())
            {
                CloseLounge();
            }
            else
            {
                ForceDestroyPopupGenericAndChildren();
                BlurHeaderAndItsBackgrounds();
                storyInterfaceHeaderManager.Show(0f);
            }
        }
    }

    /// <summary>
    /// Opens the skin shop only on the lounge screen, when it is not busy and the header is
    /// showing. Missing lobby data or array data shows a feature-unavailable popup instead.
    /// </summary>
    public void OnLoungeShopButtonClick()
    {
        if (ScreenStack.PeekScreen() != UiScreenId.screenLounge || isBusy || headerHidden)
        {
            return;
        }
        if (null == AssetsManager.Instance2.lobbyDataAsset
            || !AssetsManager.Instance2.lobbyDataAsset.HasLoveInterestsLoungeAssets()
            || !JsonArrayHolder.Instance.HasArrayData())
        {
            CommonUserInterface.Instance.ShowGenericPopup(
                LocalizationManager2.Instance.GetLocalizedText("importanttitle"),
                LocalizationManager2.Instance.GetLocalizedText("featurenotavailable"),
                LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupSignInQuestion, 0f, 28);
            return;
        }
        lastSwipeFrame = UnityEngine.Time.frameCount;
        CommonUserInterface.Instance.ShowSkinShop(loungeAnthologyIndex, GetDistinctCharacterNames());
    }

    /// <summary>
    /// Returns 0 unless the screen is too narrow for 960. Otherwise a height-to-width ratio of 2 or
    /// less gives 0, about 2.333 or more gives 1, and 2.1667 gives about 0.5.
    /// </summary>
    private float GetNarrowScreenFactor()
    {
        if (!NarrowScreenScaler.ScreenIsTooNarrow(960f))
        {
            return 0f;
        }
        return UnityEngine.Mathf.Clamp01((DisplayTuning.AspectRatioHeightOverWidthI() - 2f) / 0.33299994f);
    }

    /// <summary>
    /// Lays out the lounge only while it is the top screen.
    /// </summary>
    private void UpdateLoungeFrame()
    {
        if (ScreenStack.PeekScreen() != UiScreenId.screenLounge)
        {
            return;
        }
        UpdateLoungeLayout();
    }

    /// <summary>
    /// Overwrites Cursor and Rank with the values computed at server time and returns true only if
    /// either changed. Example: Cursor 50 and a new amount of 60 returns true. Items with no Mode,
    /// IAP-only items and items with CurrencyType.None never change.
    /// </summary>
    private static bool RefreshItemPrice(SessionState item)
    {
        if (item == null || item.Mode == null || item.Category == CurrencyType.iapOnly || item.Category == CurrencyType.None)
        {
            return false;
        }

        long nowNetworkMillis = Account.Instance2.GetServerTime();
        int amount = item.Mode.GetDiscountedCountRuleFifteen(nowNetworkMillis);
        int seconds = item.Mode.GetDiscountCountRuleTwenty(nowNetworkMillis);
        if (amount == item.Cursor && seconds == item.Rank)
        {
            return false;
        }

        item.Cursor = amount;
        item.Rank = seconds;
        return true;
    }

    /// <summary>
    /// Copies element 0 into every null or empty slot. If element 0 is itself null or empty, the
    /// array is left unchanged.
    /// </summary>
    private void FillEmptyStrings(string[] values)
    {
        if (values == null || values.Length == 0)
        {
            return;
        }
        string op = values[0];
        if (op == null || op.Length == 0)
        {
            return;
        }
        for (int i = 0; i < values.Length; ++i)
        {
            if (values[i] == null || values[i].Length == 0)
            {
                values[i] = op;
            }
        }
    }

    /// <summary>
    /// Acts only while awaitingAutoBuy is set. If the pending choice is gone, not unlockable or on
    /// another slot, all pending state is cleared. A locked story clears auto-buy and restarts
    /// selection only when a force sync was requested; otherwise the entry routine starts.
    /// </summary>
    private void ResumePendingPurchase()
    {
        if (!awaitingAutoBuy)
        {
            return;
        }
        awaitingPurchaseConfirm = false;
        isPendingPurchase = true;
        if (catalog == null || premiumChoiceIndex < 0 || premiumChoiceIndex >= catalog.Looks.Count
            || !IsLookUnlockable(catalog.Looks[premiumChoiceIndex])
            || catalog.Looks[premiumChoiceIndex].TargetSlot != pendingAssetIndex)
        {
            awaitingAutoBuy = false;
            isForceSyncRequested = false;
            premiumChoiceIndex = -1;
            return;
        }
        SessionState purchased = catalog.Looks[premiumChoiceIndex];
        if (!Account.Instance2.IsStoryUnlocked(purchased.Total))
        {
            awaitingAutoBuy = false;
            if (isForceSyncRequested)
            {
                isForceSyncRequested = false;
                StartCoroutine(LookSelectionRoutine(premiumChoiceIndex));
            }
            return;
        }
        isForceSyncRequested = false;
        StartCoroutine(LoungeEntryRoutine());
    }

    /// <summary>
    /// The guard is added once per title. onTap is set only when the guard is new, so repeated
    /// calls keep the first handler.
    /// </summary>
    private void SetupLoungeTitleTap()
    {
        if (null == activeChoiceExtended || null == activeChoiceExtended.itemTitle)
        {
            return;
        }

        TextMeshProUGUI title = activeChoiceExtended.itemTitle;
        title.raycastTarget = true;
        LoungeTapGuard guard = title.GetComponent<LoungeTapGuard>();
        if (null == guard)
        {
            guard = title.gameObject.AddComponent<LoungeTapGuard>();
            guard.onTap = OnLoungeLookTitleClick;
        }
    }

    /// <summary>
    /// Has the same effect as SetPendingLoungeCharacter; both write pendingLoungeCharacter.
    /// </summary>
    public static void SetPendingLoungeCharacterKey(string characterKey)
    {
        pendingLoungeCharacter = characterKey;
    }

    public static void SetPendingLoungeCharacter(string characterKey)
    {
        pendingLoungeCharacter = characterKey;
    }
}
