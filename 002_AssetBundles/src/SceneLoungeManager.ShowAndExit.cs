/*
 * Runs the lounge screen, where the player moves through a list of characters and the outfits
 * ("looks") of each. Show resets the per-visit flags and takes in the static pending flags set
 * beforehand. It then swaps in the anthology's transition defaults, which ExitLounge puts back,
 * and picks the current character, filters the love-interest strip and switches backdrop and
 * music. ConstructChoiceMeta turns the current character's looks into one $CHOICEMETA string of
 * parallel comma-separated lists for the choice UI. The purchase helpers share premiumChoiceIndex,
 * lastLookKey and the awaiting flags with the event handlers that OnEnable subscribes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public partial class SceneLoungeManager : MonoBehaviour
{
    public string ConstructChoiceMeta()
    {
        // With no character selected, or one with no looks, an empty string comes back instead of
        // a $CHOICEMETA line.
        if (catalog == null || catalog.Looks.Count == 0)
        {
            return "";
        }

        // Only the first cap looks are written; extra looks are left out and only logged.
        int cap = GetVisibleChoiceCount();
        if (catalog.Looks.Count > cap)
        {
            GameUtils.LogDebugIfEnabled("[Lounge] character " + catalog.CharacterId + " has " + catalog.Looks.Count + " looks - choice meta capped to " + cap);
        }

        // Eight parallel lists are built. Each one gets exactly one entry per look, in the same
        // order, so index i in every list describes the same look.
        string assetList = "";
        string titleList = "";
        string costList = "";
        string idList = "";
        string subsList = "";
        string shopCur = "";
        string shopRef = "";
        string shopSku = "";

        for (int i = 0; i < cap; i++)
        {
            // The separator goes onto all eight lists together, before every entry but the first,
            // so the lists stay aligned.
            if (i > 0)
            {
                assetList += ",";
                titleList += ",";
                costList += ",";
                idList += ",";
                subsList += ",";
                shopCur += ",";
                shopRef += ",";
                shopSku += ",";
            }

            SessionState look = catalog.Looks[i];

            assetList += look.PrimaryLabel;

            // A missing translation (null, empty or ending in "_not_found") falls back to the raw
            // PrimaryLabel.
            string displayName = AssetLookup.GetLocalizedString(look.PrimaryLabel, "loungetitles", LanguageManager.Instance.GetSelectedLanguage());
            if (displayName == null || displayName.Length == 0 || displayName.EndsWith("_not_found")) displayName = look.PrimaryLabel;
            int rarity = look.Total;
            // Total is clamped into the bounds of Asset5EmojiGroupB. For example, with a 5-entry
            // array a Total of 7 uses index 4 and a Total of -2 uses index 0.
            if (rarity < 0) rarity = 0;
            if (rarity >= AppConfig.Asset5EmojiGroupB.Length) rarity = AppConfig.Asset5EmojiGroupB.Length - 1;
            displayName = NarrowSpaceTag + AppConfig.Asset5EmojiGroupB[rarity] + SmallSpaceTag + displayName;
            // Commas separate list entries and parentheses wrap each field in the meta string, so
            // those characters are swapped for look-alikes that can't break the parsing.
            displayName = displayName.Replace(",", "،").Replace("(", "〈").Replace(")", "〉");
            titleList += displayName;

            string costToken = look.SecondaryLabel;
            // A look counts as shop-configured only if it is visible, has a non-negative
            // TargetSlot and IsBanned2 accepts that slot.
            bool shopConfigured = look.IsVisible && look.TargetSlot >= 0 && Account.Instance2.IsBanned2(look.TargetSlot);
            // Visible looks always get the cost token "free", whatever SecondaryLabel holds; their
            // price is carried in shopcur/shopref/shopsku instead.
            if (look.IsVisible)
            {
                costToken = "free";
                // A visible row that is not shop-configured and whose Category is not a shop
                // currency is logged but still written out.
                if (!shopConfigured && !IsSpecialCurrency(look.Category))
                {
                    GameUtils.LogDebugIfEnabled("[Lounge] half-authored shop row (" + look.Category + "/" + look.Kind + ") - not purchasable: " + look.PrimaryLabel);
                }
            }
            costList += costToken;

            // The id entry is "Description?Identifier" only when both are non-empty and
            // Description isn't "none"; otherwise it is "none".
            if (look.Description != null && look.Description.Length > 0 && !look.Description.Equals("none") && look.Identifier != null && look.Identifier.Length > 0)
            {
                idList += look.Description + "?" + look.Identifier;
            }
            else
            {
                idList += "none";
            }

            if (look.IsActive)
            {
                subsList += "1";
            }
            else
            {
                subsList += "0";
            }

            // shopRef resolves in this order. A configured iapOnly look, or a configured look with
            // a non-zero Cursor, gives "owned". Any other configured look gives "0". An
            // unconfigured iapOnly look with a slot gives its SKU, and an unconfigured look with a
            // slot gives Cursor as text. Everything else stays "none".
            string shopRefToken = "none";
            if (look.IsVisible && IsSpecialCurrency(look.Category))
            {
                // The currency is written as its numeric enum value. Looks that aren't shop items
                // get -1, so the list keeps one entry per look.
                shopCur += ((int)look.Category).ToString();
                if (shopConfigured && (look.Category == CurrencyType.iapOnly || look.Cursor != 0))
                {
                    shopRefToken = "owned";
                }
                else if (shopConfigured)
                {
                    shopRefToken = "0";
                }
                else if (look.Category == CurrencyType.iapOnly && look.TargetSlot >= 0)
                {
                    shopRefToken = GameBalance.Instance.GetSkskuById(look.Total);
                }
                else if (look.TargetSlot >= 0)
                {
                    shopRefToken = "" + look.Cursor;
                }
            }
            else
            {
                shopCur += "-1";
            }
            shopRef += shopRefToken;

            // A SKU is written only for visible looks with a non-negative TargetSlot that
            // IsSkinUnlocked accepts; all others get "none".
            shopSku += (look.IsVisible && IsSkinUnlocked(look) && look.TargetSlot >= 0) ? GameBalance.Instance.GetSkskuById(look.Total) : "none";
        }

        return "$CHOICEMETA type(npc) title(" + GetChooseLookTitle() + ") asset(" + assetList + ") assettitle(" + titleList + ") cost(" + costList + ") id(" + idList + ") requiresubscription(" + subsList + ") shopcur(" + shopCur + ") shopref(" + shopRef + ") shopsku(" + shopSku + ")";
    }

    public void ShowPassDonePopup()
    {
        // Acts only while the offerwall pass-done popup is on top of the screen stack and the
        // lounge isn't busy.
        if (ScreenStack.PeekScreen() != UiScreenId.popupOfferwallPassDone || isBusy)
        {
            return;
        }

        string rsec = GetLocalizedOrFallback("rsec", "OnSceneLobbyManagerExitSyncSuccess");
        // Placeholders in the localized text are replaced with formatted currency amounts.
        rsec = rsec.Replace("ym", FormatCurrencyAmount(0)).Replace("</i>", FormatCurrencyAmount(1)).Replace("YYY", FormatCurrencyTotal(6));
        string customRewardGrantsString = BuildCardCountSummary();
        // The gift-box summary is appended only when it is longer than one character, so an empty
        // summary adds nothing.
        if (customRewardGrantsString.Length > 1)
        {
            rsec += "" + GetLocalizedOrFallback("OnCutsceneViewAssetsDownloadSuccess", "+").Replace("USD", customRewardGrantsString).Replace("os", customRewardGrantsString);
        }

        CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupPlain(GetLocalizedOrFallback("retry", "v"), rsec, LocalizationManager2.CreateLoggedInstance().GetFormattedText("_ColorDrift"), (UiScreenId)(-122), 71f, -12);
    }

    private void HandleHeaderSettingsClick()
    {
        // Settings clicks from the shared header are ignored unless the lounge is the top screen,
        // and also while the header reports it can't be interacted with.
        if (ScreenStack.PeekScreen() != UiScreenId.screenLounge)
        {
            return;
        }

        if (storyInterfaceHeaderManager != null && storyInterfaceHeaderManager.CanInteract())
        {
            OnSettingsClick();
        }
    }

    private void RefreshEnvironment()
    {
        // The references themselves are compared, so the backdrop and music only change when a
        // different character object was selected.
        if ((object)catalog == (object)previousCharacter)
        {
            return;
        }
        // lookIndex is the character's currency id. It picks both the wardrobe backdrop and the
        // "muslounge<anthology>w<id>" track.
        int lookIndex = GetCharacterCurrencyId(catalog);

        // Every backdrop is hidden first so that only the one chosen below ends up active.
        defaultEnvironment.SetActive(false);
        if (defaultEnvironmentCustomWardrobe != null && defaultEnvironmentCustomWardrobe.Count > 0)
        {
            for (int i = 0; i < defaultEnvironmentCustomWardrobe.Count; i++)
            {
                defaultEnvironmentCustomWardrobe[i].SetActive(false);
            }
            // Music is faded out only when moving between characters with different currency ids.
            // That way a shared track keeps playing across characters that use the same backdrop.
            if (previousCharacter != null && catalog != null && GetCharacterCurrencyId(previousCharacter) != lookIndex)
            {
                AudioManager.SharedInstance.KillMusic("", CommonUserInterface.Instance.GetFader().GetFadeInDuration());
            }
        }

        // When TryPlayLoungeMusic reports true, the plain lounge music calls below are skipped.
        bool lookCinematicComingActive = TryPlayLoungeMusic(lookIndex);

        // A wardrobe backdrop is used only if its index is in range and listed in
        // placedEnvironmentIndices; otherwise the default backdrop is shown.
        if (defaultEnvironmentCustomWardrobe != null && defaultEnvironmentCustomWardrobe.Count > 0 && defaultEnvironmentCustomWardrobe.Count > lookIndex && lookIndex >= 0 && placedEnvironmentIndices.Contains(lookIndex))
        {
            defaultEnvironmentCustomWardrobe[lookIndex].SetActive(true);
            if (!lookCinematicComingActive)
            {
                AudioManager.SharedInstance.PlayMusic("muslounge" + loungeAnthologyIndex + "w" + lookIndex, true, -1f, false);
                return;
            }
        }
        else
        {
            defaultEnvironment.SetActive(true);
            if (!lookCinematicComingActive)
            {
                // Music falls back in turn: "muslounge", then "muslounge<anthology>", then
                // "lounge". Each step runs only if the one before returned false.
                if (!AudioManager.SharedInstance.PlayMusic("muslounge", true, -1f, false))
                {
                    if (!AudioManager.SharedInstance.PlayMusic("muslounge" + loungeAnthologyIndex, true, -1f, false))
                    {
                        AudioManager.SharedInstance.PlayMusic("lounge", true, -1f, false);
                    }
                }
            }
        }
    }

    public void Show(bool bVNOverlay = false)
    {
        // Per-visit purchase and selection state is cleared so nothing carries over from an
        // earlier visit.
        isBusy = false;
        premiumChoiceIndex = -1;
        awaitingAutoBuy = false;
        awaitingPurchaseConfirm = false;
        isForceSyncRequested = false;
        isPendingPurchase = false;
        isChoiceLocked = false;
        pendingLookIndex = -1;
        // The static pending flags are copied into instance fields and then cleared, so each
        // SetPending... call affects only the next Show.
        headerHidden = isLoungeEntryPending;
        contentHidden = isLoungeLookApplied;
        effectsHidden = isLoungeNpcLoaded;
        isLoungeEntryPending = false;
        isLoungeLookApplied = false;
        isLoungeNpcLoaded = false;
        if (!headerHidden)
        {
            // Story progress is recorded only when headerHidden is false.
            StoryProgress.RecordProgress(Account.Instance2.ResolveCurrentStory());
        }
        if (null != loungeHeaderBlur)
        {
            loungeHeaderBlur.enabled = false;
        }
        CharacterRenderTexturePool.SetCharacterBandBlur(loungeHeaderBlur, false);
        ApplicationFocusManager.Deactivate();
        if (cameraUI2 != null && cameraUI2VFXBack != null)
        {
            if (bVNOverlay)
            {
                cameraUI2.gameObject.SetActive(false);
                cameraUI2VFXBack.gameObject.SetActive(true);
            }
            else
            {
                cameraUI2.gameObject.SetActive(true);
                cameraUI2VFXBack.gameObject.SetActive(false);
            }
        }
        defaultHeader = AssetLookup.FindAnthologyHeaderForIndex(loungeAnthologyIndex);
        if (null != defaultHeader)
        {
            // The current transition defaults are saved before being replaced, so ExitLounge can
            // restore them.
            pendingHeader = TransitionEffects.DefaultsAsset;
            TransitionEffects.DefaultsAsset = defaultHeader;
            savedAnimationKey = TransitionEffects.ChoiceEffectName;
            TransitionEffects.ChoiceEffectName = defaultHeader.defaultLoungeChoiceTransition;
            savedAnimationName = TransitionEffects.AcknowledgeEffectName;
            TransitionEffects.AcknowledgeEffectName = defaultHeader.defaultLoungeAcknowledgeEffect;
        }
        // Without an anthology header Show stops here, so the lounge GameObject is never
        // activated.
        if (null == defaultHeader)
        {
            GameUtils.LogDebugIfOn("SceneLoungeManager.Show() failed - anthologyHeader is null.");
            return;
        }
        UpdateImageEffects();
        ApplyHorizontalMobileWidthFit();
        CommonUserInterface.Instance.GetFader().FadeOut(null);
        base.gameObject.SetActive(true);

        StartCoroutine(StartTutorialCheck());

        loungeState = AssetsManager.Instance2.lobbyDataAsset.GetLoungeData().GetCategoryById(loungeAnthologyIndex);
        RefreshShopButton(true);
        // An out-of-range index wraps to 0. A pending character id then wins if it matches, and it
        // is cleared either way. If characterList is empty, catalog keeps its earlier value.
        if (characterList.Count > 0)
        {
            if (currentCharacterIndex >= characterList.Count)
            {
                currentCharacterIndex = 0;
            }
            if (pendingLoungeCharacter != null)
            {
                for (int i = 0; i < characterList.Count; i++)
                {
                    if (pendingLoungeCharacter.Equals(characterList[i].CharacterId))
                    {
                        currentCharacterIndex = i;
                        break;
                    }
                }
                pendingLoungeCharacter = null;
            }
            catalog = characterList[currentCharacterIndex];
        }
        pendingLoungeCharacter = null;

        UpdateNavigationArrows();

        ApplyLoveInterestFilter(); // LoveInterest filter.
        RefreshEnvironment(); // Environment visibility.

        content.SetActive(true);
        if (null != loungeExtra)
        {
            loungeExtra.SetActive(true);
            RefreshExtraResetButton();
            RefreshCurrencyInfoButton();
        }
        if (null != nameParent)
        {
            // Turning nameParent off and back on re-runs OnEnable on its components, which
            // restarts their display.
            nameParent.SetActive(false);
            nameParent.SetActive(true);
        }
        RebuildExtendedChoice();
    }

    private void ApplyLoveInterestFilter()
    {
        // Any exception in the strip setup is logged and swallowed, so a bad profile entry cannot
        // stop Show from finishing.
        try
        {
        if (null == storyInterfaceHeaderManager)
        {
            return;
        }
        storyInterfaceHeaderManager.SetCurrentStorySave(Account.Instance2.ResolveCurrentStory());
        storyInterfaceHeaderManager.ForceLoveInterestsSection();
        ClearHeaderCurrenciesText();
        storyInterfaceHeaderManager.HideProgressForLounge();
        // Alpha and strip animation are reset on both love-interest parents, and the start delays
        // are zeroed, so the strip appears at once when the lounge opens.
        ResetCanvasAlpha(storyInterfaceHeaderManager.loveInterestsParent);
        ResetCanvasAlpha(storyInterfaceHeaderManager.loveInterestsParent2);
        ResetStripAnimation(storyInterfaceHeaderManager.loveInterestsParent);
        ResetStripAnimation(storyInterfaceHeaderManager.loveInterestsParent2);
        if (null != storyInterfaceHeaderManager.loveInterestsParent && null != storyInterfaceHeaderManager.loveInterestsParent.transform.parent)
        {
            AnimationTranslation translation = storyInterfaceHeaderManager.loveInterestsParent.transform.parent.GetComponent<AnimationTranslation>();
            if (null != translation)
            {
                translation.delayAtStart = 0f;
            }
        }
        if (null != storyInterfaceHeaderManager.gamePassParent)
        {
            AnimationCanvasGroupAlpha alpha = storyInterfaceHeaderManager.gamePassParent.GetComponent<AnimationCanvasGroupAlpha>();
            if (null != alpha)
            {
                alpha.delayAtStart = 0f;
            }
        }
        // When contentHidden or effectsHidden is set, the filter gets empty lists and the method
        // returns before the filter list is built.
        if (contentHidden)
        {
            storyInterfaceHeaderManager.loungeLoveInterestSpriteFilter = new List<string>();
            storyInterfaceHeaderManager.loungeLoveInterestSpriteFilterCounts = new List<int>();
            return;
        }
        if (effectsHidden)
        {
            storyInterfaceHeaderManager.loungeLoveInterestSpriteFilter = new List<string>();
            storyInterfaceHeaderManager.loungeLoveInterestSpriteFilterCounts = new List<int>();
            return;
        }
        List<string> spriteNames = new List<string>();
        List<int> spriteCounts = new List<int>();
        if (null != AssetsManager.Instance2.profileDataAsset)
        {
            // The filter keeps one sprite per profile character of this anthology that matches a
            // lounge character by CharacterId. Spaces are removed from both oid and sprite before
            // use.
            SimpleJSON.JSONArray characters = AssetsManager.Instance2.profileDataAsset.GetCharacters(loungeAnthologyIndex);
            if (null != characters)
            {
                for (int i = 0; i < characters.Count; i++)
                {
                    SimpleJSON.JSONObject character = characters[i].AsObject;
                    string oid = (string)character["oid"];
                    if (oid == null || oid.Replace(" ", "").Length == 0) continue;
                    oid = oid.Replace(" ", "");
                    for (int j = 0; j < characterList.Count; j++)
                    {
                        if (!oid.Equals(characterList[j].CharacterId)) continue;
                        string sprite = (string)character["sprite"];
                        // A matching character with no sprite or no looks is skipped; the break
                        // ends the search for that profile entry.
                        if (sprite == null || sprite.Replace(" ", "").Length == 0 || characterList[j].Looks.Count <= 0) break;
                        spriteNames.Add(sprite.Replace(" ", ""));
                        int count = characterList[j].Looks.Count;
                        // The count shown on the strip is capped at MaxChoiceSlots. For example, 9
                        // looks with a cap of 6 records 6.
                        if (count > MaxChoiceSlots) count = MaxChoiceSlots;
                        spriteCounts.Add(count);
                        break;
                    }
                }
            }
        }
        // spriteNames and spriteCounts are parallel lists, with entry i of each describing the
        // same character.
        storyInterfaceHeaderManager.loungeLoveInterestSpriteFilter = spriteNames;
        storyInterfaceHeaderManager.loungeLoveInterestSpriteFilterCounts = spriteCounts;
        storyInterfaceHeaderManager.loungeLoveInterestSpriteFilterHidesOthers = true;
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    public static void SetPendingLoungeMode(bool bBackToMenuWhenLeave, bool bHideLoveInterestsStrip)
    {
        // These static flags are read once by the next Show: isLoungeEntryPending becomes
        // headerHidden and isLoungeLookApplied becomes contentHidden.
        isLoungeEntryPending = bBackToMenuWhenLeave;
        isLoungeLookApplied = bHideLoveInterestsStrip;
    }

    private bool IsPointOverShopButton(Vector2 screenPoint)
    {
        try
        {
            // A hidden, inactive or header-covered shop button never counts as hit.
            if (null == loungeShopButton || !loungeShopButton.activeInHierarchy || !isShopButtonVisible || isHeaderShowing)
            {
                return false;
            }
            RectTransform rt = loungeShopButton.GetComponent<RectTransform>();
            if (null == rt)
            {
                return false;
            }
            Canvas canvas = loungeShopButton.GetComponentInParent<Canvas>();
            // Screen Space Overlay canvases need a null camera for the hit test; other render
            // modes use the canvas's worldCamera.
            Camera eventCamera = (null != canvas && canvas.renderMode != UnityEngine.RenderMode.ScreenSpaceOverlay) ? canvas.worldCamera : null;
            return RectTransformUtility.RectangleContainsScreenPoint(rt, screenPoint, eventCamera);
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
            return false;
        }
    }

    public static void SetPendingLoungeLoveInterestsStripHidden(bool hidden)
    {
        // Read once by the next Show as effectsHidden.
        isLoungeNpcLoaded = hidden;
    }

    public void SetParent(GameObject parent)
    {
        if (null != parent)
        {
            // Passing false keeps the lounge's local position, rotation and scale instead of
            // preserving its world placement.
            base.gameObject.transform.SetParent(parent.transform, false);
        }
        else
        {
            base.gameObject.transform.SetParent(null, false);
        }
    }

    private static bool IsDownloadBlocked()
    {
        return true;
    }

    private void FadeOutThenHide()
    {
        RebuildExtendedChoice();
        // ClearCustomFaderIfReady runs as the fade-out completion callback.
        CommonUserInterface.Instance.GetFader().FadeOut(new DG.Tweening.TweenCallback(this.ClearCustomFaderIfReady));
    }

    private static string BuildCardCountSummary()
    {
        StringBuilder customRewardGrantsStringBuilder = new StringBuilder();
        try
        {
            if (Account.Instance2 == null || Account.Instance2.GiftBoxIds == null)
            {
                return "";
            }
            // Gift box ids are counted per index of Asset5EmojiGroupA, and only non-zero counts
            // are written. For example, ids [0,2,2] give entry 0 "x1" and entry 2 "x2", joined by
            // a space. Ids outside the array's range are never counted.
            for (int i = 0; i < AppConfig.Asset5EmojiGroupA.Length; i++)
            {
                int num = 0;
                for (int j = 0; j < Account.Instance2.GiftBoxIds.Count; j++)
                {
                    if (Account.Instance2.GiftBoxIds[j] == i)
                    {
                        num++;
                    }
                }
                if (num > 0)
                {
                    if (customRewardGrantsStringBuilder.Length > 0)
                    {
                        customRewardGrantsStringBuilder.Append(" ");
                    }
                    customRewardGrantsStringBuilder.Append(AppConfig.Asset5EmojiGroupA[i]);
                    // The TextMeshPro <space> tag puts a small gap between the symbol and the "x"
                    // count.
                    customRewardGrantsStringBuilder.Append("<space=0.0625em>x");
                    customRewardGrantsStringBuilder.Append(num);
                }
            }
        }
        catch (Exception ex)
        {
            // On an exception, whatever had been built so far is still returned.
            GameUtils.LogException3(ex);
        }
        return customRewardGrantsStringBuilder.ToString();
    }

    private string GetCharacterStatus()
    {
        // "ok" is returned when no character is selected, and "spld" when there is no current
        // story save; otherwise the story save body decides.
        if (null == catalog)
        {
            return "ok";
        }

        StorySaveData storySave = Account.Instance2.ResolveCurrentStory();
        if (null == storySave)
        {
            return "spld";
        }

        return storySave.Body.LookupValue(catalog.CharacterId);
    }

    public void ExitLounge()
    {
        SetPendingLoungeLook(null);
        HideExtraNotification();
        StopNameAnimationAndReset();
        if (null != loungeExtra)
        {
            loungeExtra.SetActive(true);
        }
        if (null != loungeHeaderBlur)
        {
            loungeHeaderBlur.enabled = true;
        }
        CharacterRenderTexturePool.SetCharacterBandBlur(loungeHeaderBlur, false);
        if (null != imageEffects)
        {
            imageEffects.HideAllEffectsWithTag("ok");
            imageEffects.ShowAllEffectsWithTag("blur_2");
        }
        if (null != activeChoiceExtended)
        {
            UnityEngine.Object.Destroy(activeChoiceExtended.gameObject);
            activeChoiceExtended = null;
        }
        // The earlier transition defaults are restored only if the lounge's header is still the
        // active one, so a header set by someone else since then is left alone.
        if (TransitionEffects.DefaultsAsset == defaultHeader)
        {
            TransitionEffects.DefaultsAsset = pendingHeader;
            TransitionEffects.ChoiceEffectName = savedAnimationKey;
            TransitionEffects.AcknowledgeEffectName = savedAnimationName;
        }
        pendingHeader = null;
        // The saved fields return to fixed defaults, so a second ExitLounge without a Show cannot
        // restore stale values.
        savedAnimationKey = "passrequiredtoplay";
        savedAnimationName = "/";
        headerHidden = false;
        contentHidden = false;
        effectsHidden = true;
        content.SetActive(true);
        base.gameObject.SetActive(false);
    }

    public void OnLoungeSkinStorePurchaseContinue()
    {
        SuspendLoungeForPurchasing();
        // Runs as the fade-in callback from BeginSkinPurchase and opens the store for the SKU
        // saved in lastLookKey.
        CommonUserInterface.Instance.GetPurchasingViewManager().ShowAndPurchaseProduct(lastLookKey, true);
    }

    private void BeginSkinPurchase(int lookIndex)
    {
        SessionState look = catalog.Looks[lookIndex];
        // The SKU is looked up from the look's Total. If no product matches it, the purchase is
        // dropped without changing any state.
        string sku = GameBalance.GetInstance().GetSkskuById(look.Total);
        ProductInfo card = EntryRanking.SharedInstanceIota().FindEntryByNameTheta(sku);
        if (card == null)
        {
            GameUtils.LogDebugMessageIfEnabled(sku + "spinsamounthint" + "OnBackendDailyReturnRewardsSuccess" + look.PrimaryLabel);
            return;
        }

        // The chosen look and slot are stored so the purchase result handlers and
        // OnLoungeUnlockNpcSkinRetry can resume with this look.
        premiumChoiceIndex = lookIndex;
        pendingAssetIndex = look.TargetSlot;
        awaitingAutoBuy = true;
        isForceSyncRequested = false;
        lastLookKey = sku;
        ProductThumbnailManager.lastAccessedProductWebLink = card.ChooseLocalizedText09() + "importanttitle" + Account.Instance2.DeviceId;
        // When IsDownloadBlocked reports true, a popup is shown and awaitingPurchaseConfirm is
        // set. The header is not hidden and no fade to the store starts.
        if (IsDownloadBlocked())
        {
            awaitingPurchaseConfirm = true;
            CommonUserInterface.Instance.ShowPopupOnlineResources(card.ChooseLocalizedText05() + " cannot be downloaded" + Account.Instance2.DeviceId, 7);
            return;
        }

        if (null != storyInterfaceHeaderManager)
        {
            storyInterfaceHeaderManager.Hide();
        }
        CommonUserInterface.Instance.GetFader().FadeIn(new DG.Tweening.TweenCallback(OnLoungeSkinStorePurchaseContinue));
    }

    public void OnLoungeUnlockNpcSkinRetry()
    {
        // A retry goes ahead only while premiumChoiceIndex is still a valid index into the current
        // character's looks.
        if (catalog != null && premiumChoiceIndex >= 0 && premiumChoiceIndex < catalog.Looks.Count)
        {
            BeginLookSelection(premiumChoiceIndex);
            return;
        }
        GameUtils.LogDebugIfOn("OnLoungeUnlockNpcSkinRetry() - invalid situation.");
    }

    public void OnLoungeInfoPanelClick()
    {
        OpenViewedChoiceCard();
    }

    private void HandleGamePassContinueToPurchasing()
    {
        if (ScreenStack.PeekScreen() != UiScreenId.screenLounge)
        {
            return;
        }
        // The flag asks the passes view to reopen once the purchasing screen is left. Passes are
        // then closed instantly, and the lounge is suspended before purchasing takes over.
        PassesItem.reopenOnPurchasingScreenLeft = true;
        CommonUserInterface.Instance.GetGamePasses().InstantClose();
        SuspendLoungeForPurchasing();
    }

    private void OnEnable()
    {
        // Pushing the lounge id makes the ScreenStack.PeekScreen checks in the handlers pass while
        // the lounge is on top.
        ScreenStack.PushScreen(UiScreenId.screenLounge);

        EventDispatcher.Instance.Subscribe("OnPostEffectSettingsChanged", UpdateImageEffects);

        EventDispatcher.Instance.Subscribe("OnApplicationRestart", CloseLoungeWithCustomFader);

        EventDispatcher.Instance.Subscribe("OnStoryInterfaceHeaderBackClick", HandleLoungeBackRequest);

        EventDispatcher.Instance.Subscribe("OnStoryInterfaceHeaderSettingsClick", HandleHeaderSettingsClick);

        EventDispatcher.Instance.Subscribe("OnStoryInterfaceHeaderShopClick", HandleHeaderTap);

        EventDispatcher.Instance.Subscribe("OnStoryCurrencyInfoClick", OnLoungeShopOrCurrencyInfoClick);

        EventDispatcher.Instance.Subscribe("OnStoryChoiceClick", OnLoungeChoiceTapped);
        EventDispatcher.Instance.Subscribe(onLoungePremiumChoiceSuccess, OnLoungeCharacterUnlockResultPopupHideButDiamondsRemain);
        EventDispatcher.Instance.Subscribe(onLoungePremiumChoiceException, ShowPremiumChoiceError);
        EventDispatcher.Instance.Subscribe(onLoungeUnlockNpcSkinSuccess, HandleLoungeUnlockResult);
        EventDispatcher.Instance.Subscribe(onLoungeUnlockNpcSkinException, OnLoungeResultPopupHideMajorProgress);

        EventDispatcher.Instance.Subscribe("OnApplicationFocusBasicSyncSuccess", ResumePendingPurchase);

        EventDispatcher.Instance.Subscribe("OnGamePassUnlockContinueToPurchasingScreen", HandleGamePassContinueToPurchasing);
        EventDispatcher.Instance.Subscribe("OnSkinShopCardSelected", OnSkinShopLookSelected);
        EventDispatcher.Instance.Subscribe("OnSkinShopClose", HideNameParentFromScreen);
        // OnStoryInterfaceHeaderShown and OnStoryInterfaceHeaderHideComplete each get a second
        // handler further down, so both handlers run on those events.
        EventDispatcher.Instance.Subscribe("OnStoryInterfaceHeaderShown", HandleHeaderShown);
        EventDispatcher.Instance.Subscribe("OnStoryInterfaceHeaderHideComplete", OnLoungeHeaderHidden);
        EventDispatcher.Instance.Subscribe("OnPurchasingViewLeave", RestoreAfterPurchasing);
        EventDispatcher.Instance.Subscribe("OnBackendPassResourcesChangedType0", RefreshHeaderStatus);
        EventDispatcher.Instance.Subscribe("OnPopupOfferManagerContinueToPurchasingScreen", RefreshIfInLounge);

        EventDispatcher.Instance.Subscribe(onLoungeLoveInterestShortcutClick, HandleLoveInterestShortcutClick);
        EventDispatcher.Instance.Subscribe("OnStoryInterfaceHeaderShown", ShowNameParentIfVisible);
        EventDispatcher.Instance.Subscribe("OnStoryInterfaceHeaderHideComplete", DisableLoungeHeaderBlur);
        EventDispatcher.Instance.Subscribe("OnChoiceExtendedPanelSlideShown", ShowLoungeExtra2);
        EventDispatcher.Instance.Subscribe("OnChoiceExtendedPanelSlideHidden", HideLoungeOverlays);
        EventDispatcher.Instance.Subscribe("OnChoiceExtendedPanelSlideShownComplete", UpdateLoungeFrame);
        EventDispatcher.Instance.Subscribe("OnChoiceExtendedViewedChoiceChanged", HandleChoiceViewedChanged);
    }

	public void OnNextCharacterClick()
	{
		if(isBusy)
		{
			return;
		}

		if(characterList.Count == 0)
		{
			return;
		}

		// The index wraps around; with 3 characters, index 2 moves to 0.
		currentCharacterIndex++;
		if(currentCharacterIndex >= characterList.Count)
		{
			currentCharacterIndex = 0;
		}

		// The outgoing character is kept in previousCharacter, which RefreshEnvironment compares
		// against to decide whether the backdrop and music must change.
		previousCharacter = catalog;
		catalog = characterList[currentCharacterIndex];
		StampFrameAndHideHeader();
		FadeInLounge();
	}
}
