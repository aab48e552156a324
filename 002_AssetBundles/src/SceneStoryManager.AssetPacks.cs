/*
 * Builds and runs the story scene around a loaded chapter. CollectAssetPacks moves the contents of
 * every scene pack into this scene's pivots and lists, keeps the chapter ink, and then destroys
 * each pack object. The save helpers write the int story variables and the environment state into
 * the active story progress. The remaining methods gate player input, decide when a choice can be
 * unlocked by a rewarded ad, send lounge and undo requests to the backend, show error or pass
 * popups, and hide or restore canvases, cameras and the character render around the shop or a
 * pause.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Ink.Runtime;
using TMPro;
using UnityEngine.EventSystems;

public partial class SceneStoryManager : MonoBehaviour
{
    private void CollectAssetPacks()
    {
        SceneStoryAssetPackManager[] AssetStoryPackManagers = FindObjectsOfType<SceneStoryAssetPackManager>();
        // Each pack is emptied in full and then destroyed before the next one is read, so every
        // environment, layer, item and NPC must be moved or listed first. Null entries are logged
        // and skipped rather than stopping the loop.
        for (int i = 0; i < AssetStoryPackManagers.Length; i++)
        {
            // Move all background environments to the scene
            for (int j = 0; j < AssetStoryPackManagers[i].environmentsBackList.Count; j++)
            {
                if (null != AssetStoryPackManagers[i].environmentsBackList[j])
                {
                    // With worldPositionStays false, the object keeps its local position, rotation
                    // and scale, now relative to the back pivot instead of the pack.
                    AssetStoryPackManagers[i].environmentsBackList[j].transform.SetParent(environmentsBackPivot.transform, false);
                    environments.Add(AssetStoryPackManagers[i].environmentsBackList[j]);
                }
                else
                {
                    GameUtils.LogDebugIfOn("storyAssetPackManager[i].environmentsBackList[j] is null!");
                }
            }

            // Move all foreground environments to the scene
            for (int j = 0; j < AssetStoryPackManagers[i].environmentsFrontList.Count; j++)
            {
                if (null != AssetStoryPackManagers[i].environmentsFrontList[j])
                {
                    AssetStoryPackManagers[i].environmentsFrontList[j].transform.SetParent(environmentsFrontPivot.transform, false);
                    frontEnvironments.Add(AssetStoryPackManagers[i].environmentsFrontList[j]);
                }
                else
                {
                    GameUtils.LogDebugIfOn("storyAssetPackManager[i].environmentsFrontList[j] is null!");
                }
            }

            // Move all environment layers to the scene.
            for (int j = 0; j < AssetStoryPackManagers[i].environmentsLayersList.Count; j++)
            {
                if (null != AssetStoryPackManagers[i].environmentsLayersList[j])
                {
                    environmentLayers.Add(AssetStoryPackManagers[i].environmentsLayersList[j]);
                    // Every layer is listed, but only shared layers are reparented, and only when
                    // a shared front pivot exists. Other layers keep their current parent.
                    if (null != sharedLayersFrontPivot && AssetStoryPackManagers[i].environmentsLayersList[j].isShared)
                    {
                        AssetStoryPackManagers[i].environmentsLayersList[j].transform.SetParent(sharedLayersFrontPivot.transform, false);
                    }
                }
                else
                {
                    GameUtils.LogDebugIfOn("storyAssetPackManager[i].environmentsFrontList[j] is null!");
                }
            }

            // Collect all story items.
            for (int j = 0; j < AssetStoryPackManagers[i].storyItemsAssets.Count; j++)
            {
                if (null != AssetStoryPackManagers[i].storyItemsAssets[j])
                {
                    storyItems.Add(AssetStoryPackManagers[i].storyItemsAssets[j]);
                }
                else
                {
                    GameUtils.LogDebugIfOn("storyAssetPackManager[i].storyItemsAssets[j] is null!");
                }
            }

            // Collect all npcs.
            for (int j = 0; j < AssetStoryPackManagers[i].storyNpcAssets.Count; j++)
            {
                if (null != AssetStoryPackManagers[i].storyNpcAssets[j])
                {
                    storyNpcs.Add(AssetStoryPackManagers[i].storyNpcAssets[j]);
                }
                else
                {
                    GameUtils.LogDebugIfOn("storyAssetPackManager[i].storyNpcAssets[j] is null!");
                }
            }

            // copy chapter ink into memory.
            if (null != AssetStoryPackManagers[i].chapterInk)
            {
                // Only one ink asset is kept, so when several packs carry a chapter ink, the last
                // one found wins.
                inkAsset = AssetStoryPackManagers[i].chapterInk;
            }

            // dump the asset story pack asset bundle.
            Destroy(AssetStoryPackManagers[i].gameObject);
        }
    }

    private void HandleInteractionTick()
    {
        // Input is handled only when the header manager exists, allows interaction and is not
        // paused. Otherwise the tick does nothing.
        if (null != storyInterfaceHeaderManager && storyInterfaceHeaderManager.CanInteract())
        {
            if (storyInterfaceHeaderManager.IsPaused())
            {
                return;
            }
            InitPurchaseAndFadeIn();
        }
    }

    private SafeCounter[] GetCharacterSlots()
    {
        // The stat variables are refreshed first, so callers always get current slot values. The
        // array returned is the field itself, so changes to it reach this component.
        RefreshStatVariables();
        return characterSlots;
    }

    private void StartStorySequence()
    {
        SetReaderModes(true);
        ResetEnvironmentLayers();
        ResumeAudio();
    }

    /// <summary>
    /// Returns an enumerator object with this component set as Owner, for StartCoroutine to run.
    /// AvatarScreenRoutine builds the same routine type with the same starting state.
    /// </summary>
    private IEnumerator StoryRoutine()
    {
        return AvatarScreenDownloadRoutine();
    }

    private void ReloadStory()
    {
        ReloadChapter();
    }

    private void SyncInkVariables()
    {
        // Nothing is saved unless the labels, the ink story and the progress all exist.
        if (null == choiceLabels || null == inkStory || null == storyProgress)
        {
            return;
        }
        try
        {
            List<string> intVariableNames = new List<string>();
            List<int> intVariableValues = new List<int>();
            // The name and value lists are filled in step, so index i in one always matches index
            // i in the other. Labels that are not int variables are left out.
            for (int i = 0; i < choiceLabels.Count; i++)
            {
                if (StoryVariables.IsIntVariable(choiceLabels[i]))
                {
                    intVariableNames.Add(choiceLabels[i]);
                    intVariableValues.Add(StoryVariables.GetIntOrZero(choiceLabels[i]));
                }
            }
            // A negative first header position is clamped, so -1 is saved as 0.
            storyProgress.Body.LoadComponents(Math.Max(0, storyProgress.Header.Progress[0]), intVariableNames, intVariableValues, BuildLoungeProgressSummary());
            storyProgress.Body.AddLastSceneIds(GetStorywardrobeIdList(false));
        }
        catch (Exception ex)
        {
            // Exceptions are logged and not rethrown. If SetEnvironmentState throws, the variables
            // stored just before it stay saved.
            GameUtils.LogException3(ex);
        }
    }

    /// <summary>
    /// choiceTag must not be null. The &amp;&amp; chain stops at the first false test, so
    /// PremiumChoicePurchased runs only after the screen, streak, platform, ad-readiness and
    /// duplicate checks all pass.
    /// </summary>
    public static bool QualifiesAsAdBasedChoice(ContentNode node, string choiceTag, bool hasWeb)
    {
        if (ScreenStack.PeekScreen() == UiScreenId.screenLounge)
        {
            return false;
        }
        else if (choiceTag.Equals("micro") && Account.Instance2.LoginStreak == 0 && PlatformChecks.IsNeverAllowed() && AdsManagerLP.Instance.IsReadyRewarded() && Account.Instance2.DuplicateCount == 0 && !PremiumChoicePurchased(node, hasWeb, -1))
        {
            return true;
        }
        return false;
    }

    private void ShowPremiumChoiceDialog()
    {
        // The connecting animation is reset first, so it is cleared on every return path below.
        CommonUserInterface.GetOrFindInstance().ResetConnectingAnimationState();
        if (premiumChoiceManInTheMiddleAttack == 1)
        {
            storyProgress.ClearSnapUndo();
            return;
        }
        // A result key of length 0 or 1 falls through to the pass popup. Only a longer key
        // restarts the story load.
        if (premiumChoiceBackendOperationResultKey.Length > 1)
        {
            StartStoryLoad2();
            return;
        }
        string message;
        PassProductInfo passInfo = EntryRegistry.ResolveEntryByKey(PassCategory.eventPass);
        if (passInfo != null)
        {
            // When the event pass is near expiry, the "CoverCard" placeholder in the text is
            // replaced with the formatted refill time. Other cases use fixed texts.
            if (passInfo.IsNearExpiry())
            {
                message = LocalizationManager2.Instance.GetLocalizedTextFromCatalog("");
                message = message.Replace("CoverCard", GameUtils.FormatDurationComplex(passInfo.GetRefillSecondsOrOne(), true, true));
            }
            else
            {
                message = LocalizationManager2.CreateLoggedInstance().GetDecoratedText("black");
            }
        }
        else
        {
            message = LocalizationManager2.GetInstance().GetLocalizedText("socialbadge");
        }
        CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupPlain(LocalizationManager2.CreateLoggedInstance().TranslateKey("ImageEnvironmentMorph"), message, LocalizationManager2.GetInstance().GetLocalizedText("fvrt"), UiScreenId.popupEventPass, 558f, 39);
    }

    private void ResumeAfterPause()
    {
        if (null != storyInterfaceHeaderManager)
        {
            storyInterfaceHeaderManager.ResumeEvents();
        }
        // The pending-load flag is cleared and the canvases, cameras and render texture are turned
        // back on before the flow coroutine starts, so the story resumes on a visible scene.
        IsChapterLoadPending = false;
        EnableCanvases();
        ActivateCameras();
        ShowPlayerRenderTexture();
        // Each queued target is rebuilt from the active story's saved player character data. Every
        // target must carry a PlayerCharacterManager.
        for (int i = 0; i < ChoiceQueue.Count; i++)
        {
            ChoiceQueue[i].Target.GetComponent<PlayerCharacterManager>().InitializeFromSaveData(Account.Instance2.GetActiveStory2(-1).Body.GetActiveAvatar(), TextAlignment.left, PlayerCharacterCanvasGroup);
        }
        RefreshStatVariables();
        StartCoroutine(RunStoryFlow());
    }

    private IEnumerator ExitStoryRoutine()
    {
        return FacebookInitRoutine();
    }

    private static void AddUniqueTag(List<string> tags, string tag)
    {
        if (tag == null)
        {
            return;
        }
        // Spaces are removed before the empty and duplicate checks, so "a b" and "ab" count as the
        // same tag, and " " is dropped.
        tag = tag.Replace(" ", "");
        if (tag.Length == 0 || tags.Contains(tag))
        {
            return;
        }
        tags.Add(tag);
    }

    private void ResetStoryState4()
    {
        EventDispatcher.Instance.Dispatch("+", 468f);
        pendingChoice = null;
        alternatePremiumChoiceSet = null;
        ApplicationFocusManager.QueueRestoreRequest();
        // The primary button is enabled only when UndoState is not 1 and at least one premium
        // choice is recorded.
        SetPrimaryButtonInteractable(Account.Instance2.GetActiveStory2(-1).Body.Offset != 1 && Account.Instance2.GetActiveStory2(-1).Body.AvatarId.Length > 0);
    }

    private IEnumerator DeleteObjectsRoutine2(List<BundleViewHolder> objectsToDelete)
    {
        return DialogTitleDisappearRoutine(objectsToDelete);
    }

    private IEnumerator DelayRoutine(float resumeInSeconds)
    {
        return FadeOutAfterDelayRoutine(resumeInSeconds);
    }

    private void FinishStoryLoad()
    {
        // An avatar setup step that is still in avatarConfig is advanced. The step type is read
        // again below, so music can start when this advance leaves the setup step.
        if (ScreenOverlay.GetLastEntry().GetStep().Type == CutsceneStep.CommandType.avatarSetup && ScreenOverlay.GetLastEntry().GetAvatarLoadout().currentState == AvatarSetupStep.LoadoutState.avatarConfig)
        {
            ScreenOverlay.GetLastEntry().Advance(0f, 1);
        }

        // play ambient sounds
        if (ScreenOverlay.GetLastEntry().GetStep().Type != CutsceneStep.CommandType.avatarSetup && Account.Instance2.GetActiveStory2(-1).Body.AudioTrack.Length > 0 && null != anthology && anthology.header.ambientFreeAudio)
        {
            AudioManager.SharedInstance.PlayMusic(Account.Instance2.GetActiveStory2(-1).Body.AudioTrack, true, 1f, false);
        }

        // Blur effects are hidden only when post effects are on, imageEffects exists and no tag
        // starts with "blur".
        if (IsPostEnabled() && null != imageEffects && !HasTagPrefix("blur"))
        {
            imageEffects.HideAllEffectsWithTag("blur");
        }
        AudioManager.SharedInstance.FadeMusic(Account.Instance2.GetActiveStory2(-1).Body.CanvasHeight, 1f);
        ResumeStoryInterface();
        ResumeAudio();
    }

    private void RequestUndoChoice()
    {
        // The connecting animation stays up until one of the two callbacks, success or exception,
        // handles the reply.
        CommonUserInterface.Instance.ShowConnectingAnimation(96);
        BackendOperationsManager.Instance2.RequestUndoPremiumChoice(storyProgress.Header.SnapUndoEntries, storyHeader.index, Account.Instance2.GetSaveSlotForStory(storyHeader.index), onBackendUndoPremiumChoiceSuccess, onBackendUndoPremiumChoiceException);
    }

    private void RestartApplication()
    {
        AppManager.Instance.RestartApp(true, true);
    }

    public void OnPopupNotEnoughEnergyOrHardCurrencyGetMore2()
    {
        // Canvases, cameras and the offscreen render are hidden before the purchase view opens.
        // isEnergyPurchase picks energy as the filter; otherwise hard currency.
        DisableAllCanvases();
        DeactivateAllCameras();
        HideOffscreenCharacterRender();
        if (isEnergyPurchase)
        {
            CommonUserInterface.Instance.GetPurchasingViewManager().SetResourcesFilter(CurrencyType2.energy);
        }
        else
        {
            CommonUserInterface.Instance.GetPurchasingViewManager().SetResourcesFilter(CurrencyType2.hardCurrency);
        }
        CommonUserInterface.Instance.GetPurchasingViewManager().Show(true);
    }

    private IEnumerator AvatarScreenRoutine()
    {
        return AvatarScreenDownloadRoutine();
    }

    private void QueuePendingDeletes()
    {
        // The items are copied and the list is cleared before the coroutine starts.
        // PurchasedChoices can then be refilled at once while the copy is destroyed after the
        // delay.
        List<BundleViewHolder> objectsToDelete = new List<BundleViewHolder>();
        for (int i = 0; i < PurchasedChoices.Count; i++)
        {
            objectsToDelete.Add(PurchasedChoices[i]);
        }
        PurchasedChoices.Clear();
        StartCoroutine(DeleteObjectsIterator(objectsToDelete));
    }

    private bool CanAcceptStoryInput()
    {
        // Input is accepted only when the story is loaded, no chapter load is pending, no back is
        // requested and the story screen is on top.
        return storyLoaded && !IsChapterLoadPending && !isBackRequested && ScreenStack.PeekScreen() == UiScreenId.screenStory;
    }

    private void HideStoryInterface()
    {
        // Nothing is hidden when the overlay has no show-item step.
        if (ScreenOverlay.FindLastShowItemStep() == null)
        {
            return;
        }
        ApplyDisappearState();
        if (null != storyInterfaceHeaderManager)
        {
            storyInterfaceHeaderManager.Hide();
        }
        // A blocking show-item step is advanced so the story does not stay waiting on an item that
        // is no longer shown.
        if (ScreenOverlay.FindLastShowItemStep().IsBlocking())
        {
            ScreenOverlay.FindLastShowItemStep().Advance(0f, 1);
        }
    }

    private void HandleLoungeRequest()
    {
        // Every path that refuses the lounge clears the pending lounge character, so no stale
        // request is left behind.
        if (IsChapterLoadPending)
        {
            SceneLoungeManager.SetPendingLoungeCharacter(null);
            return;
        }
        if (pendingChoice != null && pendingChoice.category == StoryStepChoiceMeta.AssetCategory.npc)
        {
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("loungenotavailable"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupStoryLoadError, 0f, 28);
            SceneLoungeManager.SetPendingLoungeCharacter(null);
            return;
        }
        if (!AnyLoungeCharacterInActiveWardrobe())
        {
            SceneLoungeManager.SetPendingLoungeCharacter(null);
            return;
        }
        QueuePendingLoungeCharacter();
        if (HasUnlockablePremiumChoice())
        {
            // Ask for lounge characters history of choices
            awaitingLoungeHistory = true;
            CommonUserInterface.Instance.ShowConnectingAnimation(96);
            if (!RequestLoungePremiumChoicesHistory() && awaitingLoungeHistory)
            {
                awaitingLoungeHistory = false;
                CommonUserInterface.Instance.HideConnectingAnimation();
                ShowBackendErrorPopup2();
            }
            return;
        }
        // Without an unlockable premium choice, no history is needed and the load starts right
        // away.
        BeginStoryLoad2();
    }

    private void ShowOffscreenCharacterCamera()
    {
        playerCharacterOffscreenRenderCamera.gameObject.SetActive(true);
        playerCharacterRenderTextureCanvas.enabled = true;
    }

    private List<string> CollectLayerNames(StoryEnvironmentManager storyEnvironmentManager, List<string> list, List<string> visibleLayers)
    {
        List<GameObject> allChildren = new List<GameObject>();
        try
        {
            // Every descendant is compared by reference with every registered layer, so the cost
            // grows with children times layers.
            FindAllObjectsInChildren(storyEnvironmentManager.gameObject, allChildren);

            for (int i = 0; i < allChildren.Count; i++)
            {
                for (int j = 0; j < environmentLayers.Count; j++)
                {
                    // Verify if reference on layer list is the same of the given child
                    if (environmentLayers[j].gameObject == allChildren[i] && allChildren[i].activeSelf && !allChildren[i].name.Contains("layervideo") && !list.Contains(allChildren[i].name))
                    {
                        // Names found in visibleLayers are logged and left out, so those layers
                        // are not saved.
                        if (!visibleLayers.Contains(allChildren[i].name))
                        {
                            // Declare that environment is visible
                            list.Add(allChildren[i].name);
                        }
                        else
                        { // Show warning when scene is hided with layerhide but is sleeping with particle system
                            GameUtils.LogDebugIfEnabled("Layer " + allChildren[i].name + " stripped from saved cutscene data because it was earlier hidden with LAYERHIDE. Looks like this might be a sleeping particle emitter.");
                        }
                    }
                }
            }
        }
        catch(Exception ex)
        {
            GameUtils.LogException3(ex);
        }

        // The list passed in is filled in place and returned. After an exception, it holds
        // whatever was gathered before the failure.
        return list;
    }

    private void ShowBackendErrorPopup()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        // The device id is added to the message in parentheses. Retry calls RequestEnergyConsume,
        // and the other action opens ShowRateGamePopup.
        CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error") + " (" + Account.Instance2.DeviceId + ")", LocalizationManager2.Instance.GetLocalizedText("retry"), new UnityEngine.Events.UnityAction(RequestEnergyConsume), new UnityEngine.Events.UnityAction(ShowRateGamePopup), UiScreenId.popupBackendError, 0.0f, 28);
    }

    private void StartStoryLoad()
    {
        // The string stored on the dispatcher is passed as the environment to change to, with
        // false as the second argument.
        string storedData = EventDispatcher.Instance.GetStringData();

        StartCoroutine(ChangeEnvironmentCoroutine(storedData, false));
    }

    public static bool QualifiesAsSkipAdChoice(ContentNode node, string choiceTag, bool hasWeb)
    {
        // Like QualifiesAsAdBasedChoice, but the test fails on the avatar screen instead of the
        // lounge and checks a different tag literal. choiceTag must not be null.
        if (ScreenStack.PeekScreen() == UiScreenId.screenAvatar)
        {
            return false;
        }
        else if (choiceTag.Equals(";") && Account.Instance2.LoginStreak == 0 && PlatformChecks.IsNeverAllowed() && AdsManagerLP.Instance.IsReadyRewarded() && Account.Instance2.DuplicateCount == 0 && !PremiumChoicePurchased(node, hasWeb, -1))
        {
            return true;
        }
        return false;
    }
}
