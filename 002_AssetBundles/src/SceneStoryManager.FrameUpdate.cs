/*
 * Drives the story scene's per-frame work and a set of one-shot handlers for lounge content and
 * premium choices. Update copies values from storyProgress.Body into static fields on CutsceneStep
 * and StoryRowReader every frame. It then runs the overlay, swipe, camera and download-progress
 * checks and times the long-download notice. LoungeMappingIsEligible decides offer visibility
 * through an ordered chain of rejection tests, and PurgeDestroyedLoungeAssets drops lounge-tagged
 * NPCs and environments by checkpoint index. After backend calls, premium choice and undo results
 * are either applied to storyProgress or end in ClearSnapUndo and a popup. Coroutine bodies are
 * enumerator objects built with state 0 and given this manager as owner before StartCoroutine runs
 * them.
 */
using System.Collections.Generic;
using UnityEngine;
public partial class SceneStoryManager : MonoBehaviour
{
    /// <summary>
    /// disappearState is reset every frame, even before the story has loaded; everything after the
    /// storyLoaded check runs only once loading has finished.
    /// </summary>
    private void Update()
    {
        disappearState = 0;
        if (!storyLoaded)
        {
            return;
        }
        // Each block below writes a value from storyProgress.Body into a static field, or a
        // neutral fallback (-1 or 0) when storyProgress is null or the test fails, so the statics
        // are rewritten every frame instead of keeping an earlier chapter's values.
        if (storyProgress != null && storyProgress.Body.GetLayerCount() == 1)
        {
            CutsceneStep.NoneCode = storyProgress.Body.GetSlotValue();
        }
        else
        {
            CutsceneStep.NoneCode = -1;
        }
        // The field is copied only when it equals 1, so BaseCount always ends up as either 1 or 0.
        if (storyProgress != null && storyProgress.Body.ListCursor == 1)
        {
            CutsceneStep.BaseCount = storyProgress.Body.ListCursor;
        }
        else
        {
            CutsceneStep.BaseCount = 0;
        }
        // DefaultOrder also requires storyChatPrefab to be assigned; like BaseCount it can only
        // become 1 or 0.
        if (storyProgress != null && storyProgress.Body.Multiplier == 1 && null != storyChatPrefab)
        {
            CutsceneStep.DefaultOrder = storyProgress.Body.Multiplier;
        }
        else
        {
            CutsceneStep.DefaultOrder = 0;
        }
        if (storyProgress != null)
        {
            CutsceneStep.ZeroCount = storyProgress.Body.ActiveSlot2;
            CutsceneStep.NoneIndex = storyProgress.Body.FallbackIndex;
        }
        else
        {
            CutsceneStep.ZeroCount = 0;
            CutsceneStep.NoneIndex = -1;
        }
        // The threshold is 2: a return of 3 sets IsSanitized to true, and a return of 1 sets it to
        // false.
        if (storyProgress != null && storyProgress.Body.GetDataVersion() >= 2)
        {
            StoryRowReader.IsSanitized = true;
        }
        else
        {
            StoryRowReader.IsSanitized = false;
        }
        ScreenOverlay.UpdateAllSteps();
        UpdateSwipeBrowseForChoices();
        UpdateStoryDriver();
        HideOffscreenCameraIfIdle();
        // Progress goes to the connection animation on every frame unless the asset operation
        // state is Failed.
        if (AssetsManager.Instance2.GetOperationState() != LoadState.Failed)
        {
            CommonUserInterface.Instance.UpdateConnectionAnimationProgress(AssetsManager.Instance2.GetLoadingProgressSnapshot().GetProgress());
        }
        // autoReaderTimer adds up seconds of busy downloading, but only while no generic popup is
        // visible, so time behind another popup does not count. Once it reaches
        // AppConfig.TargetFrameRate the notice is shown whenever no popup is active. The timer
        // returns to zero only when AssetsManager stops being busy.
        if (AssetsManager.Instance2.IsBusy())
        {
            if (autoReaderTimer >= AppConfig.TargetFrameRate)
            {
                if (!CommonUserInterface.Instance.AnyGenericPopupIsActive())
                {
                    CommonUserInterface.Instance.ShowGenericPopupNoButtons(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("longdownloadhint"), UiScreenId.popupTools, 0f, 28);
                }
            }
            else
            {
                if (!CommonUserInterface.Instance.AnyGenericPopupIsActive())
                {
                    autoReaderTimer += Time.deltaTime;
                }
            }
        }
        else
        {
            autoReaderTimer = 0f;
        }
        // This counts down by frame time only while the value is non-negative, so it can stop
        // slightly below zero: 0.01 minus a 0.016 frame leaves -0.006, and the value stays there.
        if (LastSpeedFactor >= 0f)
        {
            LastSpeedFactor -= Time.deltaTime;
        }
    }
    /// <summary>
    /// Returns the loader enumerator without starting it; BeginStoryLoad2 hands it to
    /// StartCoroutine.
    /// </summary>
    private System.Collections.IEnumerator RunStoryLoader()
    {
        return LoungeDownloadRoutine();
    }
    /// <summary>
    /// The pair (SelectedIndex, ParseStatus) selects the branch. (1,0) may show the undo button and
    /// return, (0,1) sets SecondaryCountdown to -1, and (0,0) may call SetSecondaryCountdown(2). Any other pair does
    /// nothing.
    /// </summary>
    private void ApplyUndoButtonState()
    {
        if (LocalizationTextParser.SelectedIndex == 1 && LocalizationTextParser.ParseStatus == 0)
        {
            // The button is shown only when PrimaryCountdown is 0, HasSnapUndo returns true and the
            // header manager exists; SetPrimaryCountdown(5) is applied to the header before that.
            if (storyProgress.Header.PrimaryCountdown == 0 && storyProgress.HasSnapUndo() && null != storyInterfaceHeaderManager)
            {
                storyProgress.Header.SetPrimaryCountdown(5);
                storyInterfaceHeaderManager.ShowInterfaceUndoButton();
                return;
            }
        }
        else if (LocalizationTextParser.SelectedIndex != 0 || LocalizationTextParser.ParseStatus != 0)
        {
            if (LocalizationTextParser.SelectedIndex == 0 && LocalizationTextParser.ParseStatus == 1)
            {
                storyProgress.Header.SecondaryCountdown = -1;
            }
        }
        else if (storyProgress.Header.SecondaryCountdown == 0 && storyProgress.Header.PrimaryCountdown == 0 && storyProgress.HasSnapUndo() && (null != storyInterfaceHeaderManager))
        {
            storyProgress.Header.SetSecondaryCountdown(2);
        }
    }
    private void RefreshLoungeState()
    {
        ShowRateGamePopup();
    }
    /// <summary>
    /// Applies rejection tests in order and returns true only if none of them fires. indexResolver
    /// may be null: non-card mappings with a non-empty IconPath are then rejected, while the
    /// FooterText test is skipped.
    /// </summary>
    public static bool LoungeMappingIsEligible(ShopOfferRules mapping, StorySaveData saveData, SourceSpan sourceSpan, IIndexResolver indexResolver)
    {
        if (!mapping.IsPurchasableForOwner())
        {
            return false;
        }
        // A positive CooldownHours is passed to UnsupportedRevision, and a true result rejects the
        // mapping; zero or a negative value skips this test.
        if (mapping.CooldownHours > 0 && AppManager.Instance.UnsupportedRevision(mapping.CooldownHours))
        {
            return false;
        }
        // While IsBeforeEndStrictC holds for the server time, the mapping needs a non-negative
        // OwnedCount that passes IsBanned2. Otherwise evaluation goes on to the next test.
        if (mapping.IsBeforeEndStrictC(Account.Instance2.GetServerTime()))
        {
            if (mapping.OwnedCount < 0 || !Account.Instance2.IsBanned2(mapping.OwnedCount))
            {
                return false;
            }
        }
        // Any one of four routes satisfies the unlock test: LoungeMappingUnlockReached, the source
        // span accepting SortOrder and MaxPurchases, CardRepository.HKHJIFCGNPM returning true, or
        // a positive MinLevel whose level gate is reached. The mapping is rejected only when all
        // four fail.
        if (!LoungeMappingUnlockReached(mapping, saveData))
        {
            if (null == sourceSpan || !sourceSpan.EndNotBeforeAltStrict(mapping.SortOrder, mapping.MaxPurchases))
            {
                if (!CardRepository.HKHJIFCGNPM(mapping))
                {
                    if (mapping.MinLevel <= 0 || !LoungeMappingGateReached(saveData, mapping.MinLevel, mapping.MaxLevel))
                    {
                        return false;
                    }
                }
            }
        }
        bool isCardMapping = CardRepository.HKHJIFCGNPM(mapping);
        // For non-card mappings with an IconPath, the resolved index must equal BannerText parsed
        // as an integer. With a resolved 4, BannerText "4" passes, "5" rejects and a non-numeric
        // text also rejects.
        if (!isCardMapping && mapping.IconPath != null && mapping.IconPath.Length > 0)
        {
            int value = 0;
            if (indexResolver == null || !indexResolver.TryResolveIndex(mapping.IconPath, out value))
            {
                return false;
            }
            int result = 0;
            if (!int.TryParse(mapping.BannerText, out result))
            {
                return false;
            }
            if (value != result)
            {
                return false;
            }
        }
        // FooterText works the other way round: a match between its resolved index and Category as
        // an integer rejects the mapping. A footer that cannot be resolved is ignored, but a
        // resolved one with non-numeric Category rejects.
        if (!isCardMapping && mapping.FooterText != null && mapping.FooterText.Length > 0)
        {
            int ineligibleValue = 0;
            if (indexResolver != null && indexResolver.TryResolveIndex(mapping.FooterText, out ineligibleValue))
            {
                int ineligibleResult = 0;
                if (!int.TryParse(mapping.Category, out ineligibleResult))
                {
                    return false;
                }
                if (ineligibleValue == ineligibleResult)
                {
                    return false;
                }
            }
        }
        return true;
    }
    private void HideOffscreenCameraIfIdle()
    {
        // The offscreen camera and its canvas are switched off only when no overlay is active and
        // both choice collections are empty. The activeSelf test stops the SetActive call from
        // repeating on every later frame.
        if (activeOverlayCount == 0 && ChoiceHistory.Count == 0 && ChoiceQueue.Count == 0 && playerCharacterOffscreenRenderCamera.gameObject.activeSelf)
        {
            playerCharacterOffscreenRenderCamera.gameObject.SetActive(false);
            playerCharacterRenderTextureCanvas.enabled = false;
        }
    }
    private void ResetPremiumHistoryState()
    {
        // Only state 2 is cleared back to 0; any other value is left unchanged.
        if (loungePremiumChoicesHistoryState == 2)
        {
            loungePremiumChoicesHistoryState = 0;
        }
    }
    private void ProcessDeferredLoungeState()
    {
        DisableVfxBlur();
    }
    private void ShowHeaderIfStoryScreen()
    {
        if (ScreenStack.PeekScreen() != UiScreenId.screenStory)
        {
            return;
        }
        if (null != autoReaderManager)
        {
            autoReaderManager.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// The parameter means disabled, so interactable receives its negation.
    /// </summary>
    private void SetPrimaryButtonInteractable(bool disabled)
    {
        if (null != closeButton)
        {
            closeButton.interactable = !disabled;
        }
    }
    /// <summary>
    /// Returns the number of bundles AssetsManager accepted for queueing, not the number of ids
    /// processed; a null mapping or null TierIds gives 0.
    /// </summary>
    private int QueueNpcAnimationBundles(ShopOfferRules mapping)
    {
        int queuedCount = 0;
        if (mapping == null || null == mapping.TierIds)
        {
            return queuedCount;
        }
        for (int i = 0; i < mapping.TierIds.Count; i++)
        {
            int packId = mapping.TierIds[i];
            // Integer division by 100000 must equal the anthology header value. For pack 1230045
            // that gives 12, so the pack is kept only if ResolveAssetIndexNonNegative returns 12; otherwise it is
            // logged and skipped.
            if (packId / 100000 != anthology.header.ResolveAssetIndexNonNegative())
            {
                GameUtils.LogDebugIfEnabled("[Lounge] npc animation pack of another anthology skipped: " + packId + " (" + mapping.Label + ")");
                continue;
            }
            // Every id from this anthology goes into PurchasedChoiceIds, even when queueing fails,
            // while FreeChoiceIds receives only queued ids. The Contains checks keep duplicates
            // out of both lists.
            if (!PurchasedChoiceIds.Contains(packId))
            {
                PurchasedChoiceIds.Add(packId);
            }
            if (AssetsManager.Instance2.QueueNpcAnimationBundle(packId))
            {
                queuedCount++;
                if (!FreeChoiceIds.Contains(packId))
                {
                    FreeChoiceIds.Add(packId);
                }
            }
        }
        return queuedCount;
    }
    /// <summary>
    /// Initializes the Unity purchase manager and resets the forced non-parallel loading setting
    /// before hiding the loading UI. Waiting for the lounge happens afterwards in a coroutine.
    /// </summary>
    private void FinalizeLoungeStartup()
    {
        PurchaseManagerBridge.GetInstance().GetUnityPurchaseManager().Initialize();
        AssetsManager.Instance2.ResetForceNoParallelLoadOperations();
        CommonUserInterface.Instance.HideConnectingAnimation();
        ResetLoadingAndHidePopup();
        StartCoroutine(DelayedCompletionRoutine());
    }
    private void BeginStoryLoad2()
    {
        // The pending flag is set before StartCoroutine, because Unity runs the routine's first
        // step immediately and that step may already read the flag.
        IsChapterLoadPending = true;
        StartCoroutine(RunStoryLoader());
    }
    private void ContinueAfterCdnData()
    {
        QueueChapterDownloads();
    }
    private void ShowBackendErrorPopup2()
    {
        // The pending lounge character is cleared before the popup appears, and the device id is
        // appended to the error text.
        SceneLoungeManager.SetPendingLoungeCharacter(null);
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error") + " (" + Account.Instance2.DeviceId + ")", LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupBackendError, 0f, 28);
    }
    private System.Collections.IEnumerator RunLoungeRefreshRoutine()
    {
        LoungeRefreshEnumerator loungeRefreshEnumerator = new LoungeRefreshEnumerator(0);
        loungeRefreshEnumerator.owner = this;
        return loungeRefreshEnumerator;
    }
    /// <summary>
    /// Each of the four collections is rebuilt with only the items whose checkpoint index differs
    /// from LOUNGE_ASSETS_CHECKPOINT_INDEX; the old list is cleared and replaced. Only back and
    /// front environment objects are detached and destroyed here. NPC and layer entries are just
    /// dropped from their lists and logged.
    /// </summary>
    private void PurgeDestroyedLoungeAssets()
    {
        List<AssetStoryNpc> list = new List<AssetStoryNpc>();
        for (int i = 0; i < storyNpcs.Count; i++)
        {
            if (storyNpcs[i].GetCheckpointIndex10() != LOUNGE_ASSETS_CHECKPOINT_INDEX)
            {
                list.Add(storyNpcs[i]);
                continue;
            }
            GameUtils.LogDebugIfEnabled("Npc id has been destroyed according to lounge data:" + storyNpcs[i].id);
        }
        storyNpcs.Clear();
        storyNpcs = list;
        List<StoryEnvironmentManager> list2 = new List<StoryEnvironmentManager>();
        for (int j = 0; j < environments.Count; j++)
        {
            if (environments[j].GetOnDemandResourcesCheckpointIndex() != LOUNGE_ASSETS_CHECKPOINT_INDEX)
            {
                list2.Add(environments[j]);
                continue;
            }
            // Detaching first removes the object from the hierarchy at once, since Unity's Destroy
            // takes effect only at the end of the frame.
            environments[j].gameObject.transform.SetParent(null);
            UnityEngine.Object.Destroy(environments[j].gameObject);
            GameUtils.LogDebugIfEnabled("Back environment has been destroyed according to lounge data:" + environments[j].name);
        }
        environments.Clear();
        environments = list2;
        List<StoryEnvironmentManager> list3 = new List<StoryEnvironmentManager>();
        for (int k = 0; k < frontEnvironments.Count; k++)
        {
            if (frontEnvironments[k].GetOnDemandResourcesCheckpointIndex() != LOUNGE_ASSETS_CHECKPOINT_INDEX)
            {
                list3.Add(frontEnvironments[k]);
                continue;
            }
            frontEnvironments[k].gameObject.transform.SetParent(null);
            UnityEngine.Object.Destroy(frontEnvironments[k].gameObject);
            GameUtils.LogDebugIfEnabled("Front environment has been destroyed according to lounge data:" + frontEnvironments[k].name);
        }
        frontEnvironments.Clear();
        frontEnvironments = list3;
        List<StoryEnvironmentLayerManager> list4 = new List<StoryEnvironmentLayerManager>();
        for (int l = 0; l < environmentLayers.Count; l++)
        {
            if (environmentLayers[l].GetOnDemandResourcesCheckpointIndex() != LOUNGE_ASSETS_CHECKPOINT_INDEX)
            {
                list4.Add(environmentLayers[l]);
                continue;
            }
            GameUtils.LogDebugIfEnabled("Environment layer has been destroyed according to lounge data:" + environmentLayers[l].name);
        }
        environmentLayers.Clear();
        environmentLayers = list4;
    }
    public void PromoteLoungeNpcAssetToChapterLifetime(string npcId)
    {
        // Matches on either id or idAka and updates every match, not only the first; entries whose
        // checkpoint index is already negative are left alone.
        for (int i = 0; i < storyNpcs.Count; i++)
        {
            if ((storyNpcs[i].id != null && storyNpcs[i].id.Equals(npcId)) || (storyNpcs[i].idAka != null && storyNpcs[i].idAka.Equals(npcId)))
            {
                if (storyNpcs[i].GetCheckpointIndex10() >= 0)
                {
                    storyNpcs[i].SetCheckpointIndex19(-1);
                }
            }
        }
    }
    private void ActivateCameras()
    {
        for (int i = 0; i < cameras.Count; i++)
        {
            cameras[i].gameObject.SetActive(true);
        }
    }
    private void SubmitUndoPremiumChoice()
    {
        // Sends the story header value, story index and that story's save slot; the result arrives
        // through the success or exception callback.
        BackendOperationsManager.Instance2.RequestUndoPremiumChoice(storyProgress.Header.SnapUndoEntries, storyHeader.index, Account.Instance2.GetSaveSlotForStory(storyHeader.index), onBackendUndoPremiumChoiceSuccess, onBackendUndoPremiumChoiceException);
    }
    /// <summary>
    /// Once the tracker count reaches 3, HideSaveCutsceneButton(false) runs on that increment and on every
    /// later one. Two calls with amount 2 reach 4 and trigger it on the second call.
    /// </summary>
    private void IncrementLoungeCounter(int amount)
    {
        if (null != storyStateTracker)
        {
            storyStateTracker.progressSinceShown += amount;
            if (storyStateTracker.progressSinceShown >= 3)
            {
                HideSaveCutsceneButton(false);
            }
        }
    }
    /// <summary>
    /// Runs after a premium choice backend call. The ad flag and connecting animation are cleared
    /// first. Then storyProgress.ClearSnapUndo runs and the method stops when no overlay is returned
    /// or the flag field equals 1.
    /// </summary>
    private void ResolvePremiumChoiceResult()
    {
        isAdPending = false;
        CommonUserInterface.Instance.HideConnectingAnimation();
        if (ScreenOverlay.FindLastChoiceStep() == null)
        {
            storyProgress.ClearSnapUndo();
            return;
        }
        if (premiumChoiceManInTheMiddleAttack == 1)
        {
            storyProgress.ClearSnapUndo();
            return;
        }
        // A non-negative result takes this path. With a non-empty key the values go to
        // CommitSnapUndo, otherwise ClearSnapUndo runs. onPremiumChoiceExecuted fires either way,
        // followed by the ad-based event when isLoadingStory is true and the hard-based one when
        // it is false.
        if (premiumChoiceBackendOperationResult >= 0)
        {
            if (premiumChoiceBackendOperationResultKey.Length > 0)
            {
                storyProgress.CommitSnapUndo(premiumChoiceBackendOperationResult, premiumChoiceBackendOperationResult2, premiumChoiceBackendOperationResultKey);
            }
            else
            {
                storyProgress.ClearSnapUndo();
            }
            EventDispatcher.Instance.Dispatch(onPremiumChoiceExecuted, 0f);
            if (isLoadingStory)
            {
                EventDispatcher.Instance.Dispatch(onPremiumChoiceExecutedAdBased, 0f);
            }
            else
            {
                EventDispatcher.Instance.Dispatch(onPremiumChoiceExecutedHardBased, 0f);
            }
            // Choice ids for the overlay's current checkpoint are added to
            // freePremiumChoicesFallback from alternatePremiumChoiceSet when it exists, otherwise
            // from pendingChoice; a checkpoint beyond LILIECPJKNH adds nothing.
            if (null != alternatePremiumChoiceSet)
            {
                if (ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint() < alternatePremiumChoiceSet.Options.Count)
                {
                    List<string> list = alternatePremiumChoiceSet.Options[ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint()].CollectLabels();
                    freePremiumChoicesFallback.AddRange(list);
                }
            }
            else if (null != pendingChoice && ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint() < pendingChoice.ChoiceOptions.Count)
            {
                List<string> list2 = pendingChoice.ChoiceOptions[ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint()].CollectLabels();
                freePremiumChoicesFallback.AddRange(list2);
            }
            // The id and key lists are read in pairs by the same index, so the key list must be at
            // least as long as the id list.
            for (int i = 0; i < choiceSecurityIdList.Count; i++)
            {
                Account.Instance2.GetActiveStory2(-1).Body.SetSettingValue(choiceSecurityIdList[i], choiceSecurityKeyList[i]);
            }
            ScreenOverlay.FindLastChoiceStep().Advance(0f, 1);
        }
        else
        {
            // A negative result calls ClearSnapUndo and then shows the not-enough-hard-currency
            // popup, passing the result value to ShowDiamonds.
            storyProgress.ClearSnapUndo();
            CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("holdontitle"), LocalizationManager2.Instance.GetLocalizedText("nomorediamonds"), LocalizationManager2.Instance.GetLocalizedText("yes"), new UnityEngine.Events.UnityAction(OnPopupNotEnoughEnergyOrHardCurrencyGetMore), new UnityEngine.Events.UnityAction(OnPopupNotEnoughEnergyOrHardCurrencyDecline), UiScreenId.popupNotEnoughHardCurrency, 0f, 28).ShowDiamonds(premiumChoiceBackendOperationResult);
        }
    }
    private void NoOpLoungeHandler()
    {
    }
    /// <summary>
    /// Matching entries are collected first and ReplaceNonPlayerCharacter is called afterwards, so
    /// ChoicesOnScreen is not being iterated while those calls run. An exception is logged and ends
    /// the rest of the pass.
    /// </summary>
    private void QueueDialogPendingNpcs()
    {
        try
        {
            List<BundleViewHolder> list = new List<BundleViewHolder>();
            for (int i = 0; i < ChoicesOnScreen.Count; i++)
            {
                if (ChoicesOnScreen[i] == null || null == ChoicesOnScreen[i].Target)
                {
                    continue;
                }
                NonPlayerCharacterManager component = ChoicesOnScreen[i].Target.GetComponent<NonPlayerCharacterManager>();
                if (null == component)
                {
                    continue;
                }
                AcompStep lastDialogStep = component.GetLastDialogStep();
                if (lastDialogStep == null || lastDialogStep.NpcId == null)
                {
                    continue;
                }
                string text = ResolveEnvironmentId(lastDialogStep.NpcId);
                // The entry is skipped when the step gives no id, or when the NPC already shows
                // that id or the body's id with unchanged lounge props. It is also skipped when a
                // step faded it out, when FindAvatarByName finds either id, or when no story NPC asset
                // exists for the id.
                if (text == null || (component.IsEqual(text, Account.Instance2.GetActiveStory2(-1).Body.GetFilteredItems()) && !component.EffectiveLoungePropsChanged()) || (component.GetNpcId() != null && component.GetNpcId().Equals(text) && !component.EffectiveLoungePropsChanged()) || component.FadedOutByStep() || Account.Instance2.GetActiveStory2(-1).Body.FindAvatarByName(text) != null || Account.Instance2.GetActiveStory2(-1).Body.FindAvatarByName(component.GetNpcId()) != null || null == AssetLookup.FindStoryNpc(text, ""))
                {
                    continue;
                }
                list.Add(ChoicesOnScreen[i]);
            }
            for (int j = 0; j < list.Count; j++)
            {
                ReplaceNonPlayerCharacter(list[j]);
            }
        }
        catch (System.Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }
    private void QueueCustomFaderDownload(int faderIndex)
    {
        try
        {
            if (null == anthology || null == anthology.header)
            {
                return;
            }
            // Fader index 100 is skipped when PlatformChecks reports the disabled flag or a
            // low-end tier. Any other index is queued whenever the header returns settings for it.
            if (faderIndex == 100 && (PlatformChecks.IsDisabledFlag() || PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd))
            {
                return;
            }
            CustomFaderSettings customFaderSettings = anthology.header.LookUpFaderSetting(faderIndex);
            if (customFaderSettings != null)
            {
                AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleCustomFader, customFaderSettings.assetIndex, -1, DownloadAction.finishDownloadAndProceed, false, false, false, null, -1, false, "", false, false);
            }
        }
        catch (System.Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }
    private void ShowUndoPassPopup()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        // A flag value of 1 calls ClearSnapUndo and stops, and a non-empty result key leaves the
        // story to come back at the undo point. The undo-limit popup is shown only when neither applies.
        if (premiumChoiceManInTheMiddleAttack == 1)
        {
            storyProgress.ClearSnapUndo();
            return;
        }
        if (premiumChoiceBackendOperationResultKey.Length > 0)
        {
            StartUndoRewind();
            return;
        }
        // One of three texts is chosen: one for no game pass, one for a pass with time left whose
        // XXX placeholder becomes the formatted refill time, and one for a pass without time left.
        string body = "";
        PassProductInfo passInfo = EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass);
        if (passInfo != null)
        {
            if (passInfo.HasAnyTimeLeft())
            {
                body = LocalizationManager2.Instance.GetLocalizedText("passnotmoreundos2");
                body = body.Replace("XXX", GameUtils.FormatDurationWithDays(passInfo.GetRefillTimerSeconds(), false, true));
            }
            else
            {
                body = LocalizationManager2.Instance.GetLocalizedText("passnotmoreundos3");
            }
        }
        else
        {
            body = LocalizationManager2.Instance.GetLocalizedText("passnotmoreundos");
        }
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("holdontitle"), body, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupStoryLoadError, 0f, 28);
    }
    private System.Collections.IEnumerator RunChoiceRetryRoutine()
    {
        ChoiceRetryEnumerator choiceRetryEnumerator = new ChoiceRetryEnumerator(0);
        choiceRetryEnumerator.owner = this;
        return choiceRetryEnumerator;
    }
    public void OnGetCdnDataBeforeOnDemandSuccess()
    {
        ContinueAfterCdnData();
    }
    public static bool IsCurrentAnthologyActive()
    {
        return AnyLoungeCharacterInActiveWardrobe(StoryInterfaceHeaderManager.anthologyIndex, Account.Instance2.GetCurrentStory2());
    }
    /// <summary>
    /// Returns true when a capture starts or is already running, and false when the morph cannot be
    /// used; the manager component is added on first use. Captures are refused for layervideo names
    /// in the step or active layers, any visible fade layer, a missing CameraBundlesVFXFront camera
    /// or an enabled blur on it. Exceptions are logged and return false.
    /// </summary>
    private bool TryBeginMorphCapture(QueueEntry stepEntry)
    {
        MorphCaptureContext morphContext = new MorphCaptureContext();
        morphContext.owner = this;
        try
        {
            if (!EnvironmentMorphManager.MorphFeatureAllowed())
            {
                return false;
            }
            if (null == environmentMorphManager)
            {
                environmentMorphManager = base.gameObject.AddComponent<EnvironmentMorphManager>();
            }
            if (environmentMorphManager.IsCapturing())
            {
                return true;
            }
            for (int i = 0; i < stepEntry.GetEnvironmentSet().LayersToShow.Count; i++)
            {
                // Step names are matched case-sensitively, while layer object names are lowercased
                // before the same check.
                if (stepEntry.GetEnvironmentSet().LayersToShow[i].Contains("layervideo"))
                {
                    return false;
                }
            }
            for (int j = 0; j < environmentLayers.Count; j++)
            {
                if (null != environmentLayers[j] && environmentLayers[j].gameObject.activeInHierarchy && environmentLayers[j].gameObject.name.ToLowerInvariant().Contains("layervideo"))
                {
                    return false;
                }
            }
            for (int k = 0; k < fadeLayers.Count; k++)
            {
                if (null != fadeLayers[k] && fadeLayers[k].gameObject.activeSelf)
                {
                    return false;
                }
            }
            Camera camera = null;
            for (int l = 0; l < cameras.Count; l++)
            {
                if (cameras[l].gameObject.name.Contains("CameraBundlesVFXFront"))
                {
                    camera = cameras[l];
                    break;
                }
            }
            if (null == camera)
            {
                return false;
            }
            UnityStandardAssets.ImageEffects.BlurOptimized component = camera.gameObject.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>();
            if (null != component && component.enabled)
            {
                return false;
            }
            if (!environmentMorphManager.MorphAvailable())
            {
                return false;
            }
            // The step is stored on the context before BeginCapture, because both tween callbacks
            // are bound to morphContext.
            morphContext.stepDesc = stepEntry;
            environmentMorphManager.BeginCapture(camera, new DG.Tweening.TweenCallback(morphContext.ResetStep), new DG.Tweening.TweenCallback(morphContext.CompleteStep));
            return true;
        }
        catch (System.Exception exception)
        {
            GameUtils.LogException3(exception);
            return false;
        }
    }
    /// <summary>
    /// Unlike ResolvePremiumChoiceResult, which uses the overlay from FindLastChoiceStep, this calls
    /// Advance(0f, 1) on the overlay from FindAchievementEntry, and only after achievementSyncReward has
    /// been zeroed.
    /// </summary>
    private void ResetAchievementAndSync()
    {
        Account.Instance2.AddToBucket(22);
        achievementSyncReward = 0;
        ScreenOverlay.FindAchievementEntry().Advance(0f, 1);
    }
}
