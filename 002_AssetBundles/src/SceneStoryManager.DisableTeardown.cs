/*
 * Detaches this story scene from the rest of the game when it is disabled, saves the current scene
 * as a named cutscene, applies a premium choice outcome sent back by the backend, opens the
 * rate-or-restart popup and handles failed avatar screen downloads. Almost everything is driven by
 * EventDispatcher: handlers fire on event keys, and OnDisable must remove exactly those key and
 * handler pairs. Handlers read and write shared fields such as storyProgress, storyStateTracker,
 * the premiumChoice result fields and energyNoteIndex. Every path that pauses the story or
 * interface ends by resuming the story or showing a popup whose buttons carry the next step.
 */
using Ink.Runtime;
using System.Collections.Generic;
using UnityEngine;

public partial class SceneStoryManager : MonoBehaviour
{
    /// <summary>
    /// Runs when Unity disables or destroys this component. It hides both image effect layers,
    /// detaches every handler, then pops the screen stack. A new UnityAction built from the same
    /// method on this instance compares equal to one built earlier, so each line names its handler
    /// again instead of keeping the original delegate.
    /// </summary>
    private void OnDisable()
    {
        // Either effects component may be unassigned, so each is checked on its own before its
        // effects are hidden.
        if (null != imageEffects)
        {
            imageEffects.HideAllEffects();
        }
        if (null != imageEffectsOvr)
        {
            imageEffectsOvr.HideAllEffects();
        }
        // Event keys are a mix of string literals and key fields. Each key and handler must match
        // the pair used when subscribing; a pair that differs leaves its handler attached, and it
        // can then run against this disabled scene.
        EventDispatcher.Instance.UnsubscribeC(onNeedToOpenLoveInterestsLounge, new UnityEngine.Events.UnityAction(HandleLoungeRequest));
        EventDispatcher.Instance.UnsubscribeC("OnLoungePremiumChoicesHistorySuccess", new UnityEngine.Events.UnityAction(FinishLoadingWhenReady));
        EventDispatcher.Instance.UnsubscribeC("OnLoungePremiumChoicesHistoryException", new UnityEngine.Events.UnityAction(ResetLoungeState));
        EventDispatcher.Instance.UnsubscribeC("OnPopupProfileSaveCutsceneInputCancel", new UnityEngine.Events.UnityAction(ResumeStory));
        EventDispatcher.Instance.UnsubscribeC("OnPopupProfileSaveCutsceneInputEndEdit", new UnityEngine.Events.UnityAction(HandleCutsceneSaveInput));
        EventDispatcher.Instance.UnsubscribeC(onStoryManInTheMiddleAttackDetected, new UnityEngine.Events.UnityAction(ShowNotGenuineCopyError));
        EventDispatcher.Instance.UnsubscribeC("OnStoryInterfaceHeaderBackClick", new UnityEngine.Events.UnityAction(ToggleInterfaceHeader));
        EventDispatcher.Instance.UnsubscribeC("OnStoryInterfaceHeaderShopClick", new UnityEngine.Events.UnityAction(HandleInteractionTick));
        EventDispatcher.Instance.UnsubscribeC("OnStoryInterfaceHeaderAvatarClick", new UnityEngine.Events.UnityAction(HandleHeaderAvatarClick));
        EventDispatcher.Instance.UnsubscribeC("OnStoryInterfaceHeaderSettingsClick", new UnityEngine.Events.UnityAction(HandleSettingsInput));
        EventDispatcher.Instance.UnsubscribeC("OnStoryInterfaceHeaderRewindClick", new UnityEngine.Events.UnityAction(ShowChapterRewindPopup));
        EventDispatcher.Instance.UnsubscribeC("OnResolutionChanged", new UnityEngine.Events.UnityAction(ShowRestartPopupIfIdle));
        EventDispatcher.Instance.UnsubscribeC("OnPostEffectSettingsChanged", new UnityEngine.Events.UnityAction(RefreshImageEffects));
        EventDispatcher.Instance.UnsubscribeC("OnSettingsPopupClose", new UnityEngine.Events.UnityAction(OnEnvironmentsRefresh));
        EventDispatcher.Instance.UnsubscribeC("OnSettingsPopupCloseAndNeedToRestartGame", new UnityEngine.Events.UnityAction(ResetFilterAndRestartPrompt));
        EventDispatcher.Instance.UnsubscribeC("OnSettingsPopupCloseAndNeedToRestartGame2", new UnityEngine.Events.UnityAction(ShowRestartPopup));
        EventDispatcher.Instance.UnsubscribeC("OnSettingsPopupCloseAndNeedToShowPostEnableNotif", new UnityEngine.Events.UnityAction(ShowPostEffectsNotice));
        EventDispatcher.Instance.UnsubscribeC("OnSettingsPopupCloseAndNeedToShowGameModeNotif", new UnityEngine.Events.UnityAction(CheckForbidTools));
        EventDispatcher.Instance.UnsubscribeC("OnAccountSignInSuccess", new UnityEngine.Events.UnityAction(RestartApp));
        EventDispatcher.Instance.UnsubscribeC(onOnDemandResourcesDownloadSuccess, new UnityEngine.Events.UnityAction(CancelStoryLoad));
        EventDispatcher.Instance.UnsubscribeC(onOnDemandResourcesDownloadFailed, new UnityEngine.Events.UnityAction(RetryDownloadOrShowError));
        EventDispatcher.Instance.UnsubscribeC("OnChoiceExtendedPlayNewAmbient", new UnityEngine.Events.UnityAction(ApplyEnvironmentAmbient));
        EventDispatcher.Instance.UnsubscribeC("OnChoiceExtendedLayerChange", new UnityEngine.Events.UnityAction(LoadStoryFromSavedPair));
        EventDispatcher.Instance.UnsubscribeC("OnChoiceExtendedEnvironmentChangeOnInit", new UnityEngine.Events.UnityAction(StartStoryLoad3));
        EventDispatcher.Instance.UnsubscribeC("OnChoiceExtendedEnvironmentChange", new UnityEngine.Events.UnityAction(StartStoryLoad));
        EventDispatcher.Instance.UnsubscribeC(onRewardScreenAssetsDownloadSuccess, new UnityEngine.Events.UnityAction(FadeInAfterConnect));
        EventDispatcher.Instance.UnsubscribeC(onRewardScreenAssetsDownloadFailed, new UnityEngine.Events.UnityAction(RetryAssetDownload));
        EventDispatcher.Instance.UnsubscribeC(onBackendPremiumChoiceRetry, new UnityEngine.Events.UnityAction(RetryPremiumChoice));
        EventDispatcher.Instance.UnsubscribeC(onBackendPremiumChoiceException, new UnityEngine.Events.UnityAction(ShowPremiumChoiceErrorPopup));
        EventDispatcher.Instance.UnsubscribeC(onBackendPremiumChoiceSuccess, new UnityEngine.Events.UnityAction(ResolvePremiumChoiceResult));
        EventDispatcher.Instance.UnsubscribeC(onAchievementSyncSuccess, new UnityEngine.Events.UnityAction(ShowAchievementReward));
        EventDispatcher.Instance.UnsubscribeC(onAchievementSyncException, new UnityEngine.Events.UnityAction(OnConnectionRetried));
        EventDispatcher.Instance.UnsubscribeC(onStoryCurrencyInfoClick, new UnityEngine.Events.UnityAction(InitPurchaseAndFadeIn));
        EventDispatcher.Instance.UnsubscribeC(onStoryChoiceClick, new UnityEngine.Events.UnityAction(ExitStory));
        EventDispatcher.Instance.UnsubscribeC(onCollectableDialogCollect, new UnityEngine.Events.UnityAction(ExitStoryToHeader));
        EventDispatcher.Instance.UnsubscribeC(onCollectableDialogUsed, new UnityEngine.Events.UnityAction(HideLoungeInterface));
        EventDispatcher.Instance.UnsubscribeC(onCollectableDialogShown, new UnityEngine.Events.UnityAction(HideStoryInterface));
        EventDispatcher.Instance.UnsubscribeC("OnDialogReadInputEndEdit", new UnityEngine.Events.UnityAction(ApplyReadInputChoice));
        EventDispatcher.Instance.UnsubscribeC("OnAccountSave", new UnityEngine.Events.UnityAction(OnAvatarPanelRequested));
        EventDispatcher.Instance.UnsubscribeC("OnStorySplashManagerAssetsDownloadSuccess", new UnityEngine.Events.UnityAction(OnSplashAssetsDownloaded));
        EventDispatcher.Instance.UnsubscribeC(onAvatarScreenClosed, new UnityEngine.Events.UnityAction(FinishStoryLoad));
        EventDispatcher.Instance.UnsubscribeC(onStoryAdsProviderAdSuccess, new UnityEngine.Events.UnityAction(OnStoryAdsProviderAdSuccess));
        EventDispatcher.Instance.UnsubscribeC("OnPopupRemoveAdsManagerDismissed", new UnityEngine.Events.UnityAction(ResumeRemoveAdsOffer));
        EventDispatcher.Instance.UnsubscribeC("OnPurchasingViewLeave", new UnityEngine.Events.UnityAction(OnStoryScreenResumed));
        // These two keys are static members of the avatar and lounge scene managers, not fields of
        // this class.
        EventDispatcher.Instance.UnsubscribeC(SceneAvatarManager.onAvatarScreenLeft, new UnityEngine.Events.UnityAction(ResumeAfterPause));
        EventDispatcher.Instance.UnsubscribeC(onAvatarScreenAssetsDownloadSuccess, new UnityEngine.Events.UnityAction(OnAvatarSelectionCompleted));
        EventDispatcher.Instance.UnsubscribeC(onAvatarScreenAssetsDownloadFailed, new UnityEngine.Events.UnityAction(OnAvatarAssetsDownloadFailed));
        EventDispatcher.Instance.UnsubscribeC(SceneLoungeManager.onLoungeScreenLeft, new UnityEngine.Events.UnityAction(OnStoryStarted));
        EventDispatcher.Instance.UnsubscribeC(onLoungeScreenAssetsDownloadSuccess, new UnityEngine.Events.UnityAction(OpenLoveInterestsLounge));
        EventDispatcher.Instance.UnsubscribeC(onLoungeScreenAssetsDownloadFailed, new UnityEngine.Events.UnityAction(RetryStoryDownload));
        EventDispatcher.Instance.UnsubscribeC(onSceneStoryManagerPremiumChoiceAdsProviderAdSuccess, new UnityEngine.Events.UnityAction(OnAssetBundleLoaded));
        EventDispatcher.Instance.UnsubscribeC(onSceneStoryManagerPremiumChoiceAdsProviderAdFailed, new UnityEngine.Events.UnityAction(ShowAdFailedPopup));
        EventDispatcher.Instance.UnsubscribeC("OnPopupRemoveAdsManagerContinueToPurchasingScreen", new UnityEngine.Events.UnityAction(RefreshStoryUi));
        EventDispatcher.Instance.UnsubscribeC("OnPopupOfferManagerContinueToPurchasingScreen", new UnityEngine.Events.UnityAction(RefreshStoryScreen));
        EventDispatcher.Instance.UnsubscribeC(onGetCdnDataForAvatarScreenSuccess, new UnityEngine.Events.UnityAction(OnGetCdnDataForAvatarScreenSuccess));
        EventDispatcher.Instance.UnsubscribeC(onGetCdnDataForAvatarScreenException, new UnityEngine.Events.UnityAction(OnGetCdnDataForAvatarScreenException));
        EventDispatcher.Instance.UnsubscribeC(onGetCdnDataBeforeOnDemandSuccess, new UnityEngine.Events.UnityAction(OnGetCdnDataBeforeOnDemandSuccess));
        EventDispatcher.Instance.UnsubscribeC(onGetCdnDataBeforeOnDemandException, new UnityEngine.Events.UnityAction(OnGetCdnDataBeforeOnDemandException));
        EventDispatcher.Instance.UnsubscribeC("OnVideoLayerAutoHide", new UnityEngine.Events.UnityAction(ResendPendingDialogue));
        EventDispatcher.Instance.UnsubscribeC(onConsumeEnergySuccess, new UnityEngine.Events.UnityAction(CheckEnergyAndStartLounge));
        EventDispatcher.Instance.UnsubscribeC(onConsumeEnergyException, new UnityEngine.Events.UnityAction(ShowBackendErrorPopup));
        EventDispatcher.Instance.UnsubscribeC(onTryToFireNoteshowTimer, new UnityEngine.Events.UnityAction(ApplyDisappearState));
        EventDispatcher.Instance.UnsubscribeC("OnGamePassUnlockContinueToPurchasingScreen", new UnityEngine.Events.UnityAction(CloseGamePassesIfOnStory));
        EventDispatcher.Instance.UnsubscribeC("OnFullscreenLiveOfferContinueToPurchasingScreen", new UnityEngine.Events.UnityAction(HideStoryScene));
        EventDispatcher.Instance.UnsubscribeC(onBackendPassResourcesChangedType0, new UnityEngine.Events.UnityAction(RefreshStoryPassState));
        EventDispatcher.Instance.UnsubscribeC("OnStoryInterfaceButtonUndoClick", new UnityEngine.Events.UnityAction(ConfirmPassUndo));
        EventDispatcher.Instance.UnsubscribeC(onShowStoryHeaderInterfaceGamePassAndUndoButton, new UnityEngine.Events.UnityAction(ResumeWithUndoButton));
        EventDispatcher.Instance.UnsubscribeC(onBackendUndoPremiumChoiceException, new UnityEngine.Events.UnityAction(ShowUndoErrorPopup));
        EventDispatcher.Instance.UnsubscribeC(onBackendUndoPremiumChoiceSuccess, new UnityEngine.Events.UnityAction(ShowUndoPassPopup));
        EventDispatcher.Instance.UnsubscribeC("OnStoryInterfaceFastForwardActivate", new UnityEngine.Events.UnityAction(ApplyVignetteAndSpeed));
        EventDispatcher.Instance.UnsubscribeC("OnStoryInterfaceFastForwardStop", new UnityEngine.Events.UnityAction(ResetFastForwardState));
        EventDispatcher.Instance.UnsubscribeC("OnStoryInterfaceHeaderShown", new UnityEngine.Events.UnityAction(EnableVfxBlur));
        EventDispatcher.Instance.UnsubscribeC("OnStoryInterfaceHeaderHideComplete", new UnityEngine.Events.UnityAction(ProcessDeferredLoungeState));
        EventDispatcher.Instance.UnsubscribeC("OnStoryInterfaceHeaderShown", new UnityEngine.Events.UnityAction(OnHeaderHidden));
        EventDispatcher.Instance.UnsubscribeC("OnStoryInterfaceHeaderFastForwardEnable", new UnityEngine.Events.UnityAction(EnableFastForwardHeader));
        EventDispatcher.Instance.UnsubscribeC("OnStoryInterfaceHeaderFastForwardDisable", new UnityEngine.Events.UnityAction(HideFastForwardIfStory));
        EventDispatcher.Instance.UnsubscribeC("OnStoryInterfaceAutoReaderActivate", new UnityEngine.Events.UnityAction(OnNextLineRequested));
        EventDispatcher.Instance.UnsubscribeC("OnStoryInterfaceAutoReaderStop", new UnityEngine.Events.UnityAction(StopAutoReader));
        EventDispatcher.Instance.UnsubscribeC("OnStoryInterfaceHeaderAutoReadEnable", new UnityEngine.Events.UnityAction(ShowHeaderIfStoryScreen));
        EventDispatcher.Instance.UnsubscribeC("OnStoryInterfaceHeaderAutoReadDisable", new UnityEngine.Events.UnityAction(StopAutoReaderIfStory));
        EventDispatcher.Instance.UnsubscribeC(PopupGamePassSettingsManager.onPopupGamePassSettingsManagerClose, new UnityEngine.Events.UnityAction(RefreshGamePassState));
        // Runs last, after every handler is gone, so no event handled here can act on the screen
        // stack after this scene's entry is popped.
        ScreenStack.PopScreen();
    }
    
    /// <summary>
    /// Pauses every channel through the verified AudioManager instance, not through SharedInstance
    /// as used elsewhere here.
    /// </summary>
    private void PauseAllAudio()
    {
        AudioManager.GetInstanceVerified().PauseAll();
    }
    
    /// <summary>
    /// Handles the end of editing in the save-cutscene name popup. The name comes from the
    /// dispatcher's current string data and has game glyphs filtered out.
    /// </summary>
    private void HandleCutsceneSaveInput()
    {
        var cutsceneName = GameUtils.FilterGameGlyphs(EventDispatcher.Instance.GetStringData());

        // A null or empty name, or a missing state tracker, skips the save entirely. The story,
        // dialog and audio are still resumed below.
        if (cutsceneName != null && cutsceneName.Length > 0 && storyStateTracker != null)
        {
            // Looks up the environment object named by the tracker. Only the component result is
            // null-checked here.
            StoryEnvironmentManager storyEnvironmentManager = FindEnvironmentObject(storyStateTracker.environmentName).GetComponent<StoryEnvironmentManager>();

            if (null != storyEnvironmentManager)
            {
                // Saved layers and variables are keyed by the environment manager's name in the
                // active story's progress. savedEnvLayers may gain the video layer below before it
                // is passed on.
                List<string> savedEnvLayers = Account.Instance2.GetActiveStory2(-1).Body.GetItemsWithPrefix(storyEnvironmentManager.name);
                List<string> savedEnvVars = Account.Instance2.GetActiveStory2(-1).Body.FindNonVideoItemsByPrefix(storyEnvironmentManager.name);

                string videoLayerAssetBundleName = "";
                // A video layer is recorded only when both the last video layer name and its
                // bundle name are non-empty. From progress format version 3 on, the name is first
                // converted to the progress layer naming.
                if (StoryEnvironmentLayerManager.lastVideoLayerName.Length > 0 && StoryEnvironmentLayerManager.lastVideoLayerAssetBundleName.Length > 0)
                {
                    string lastVideoLayerName_ = StoryEnvironmentLayerManager.lastVideoLayerName;
                    if(storyProgress.Body.GetFormatVersion() >= 3)
                    {
                        lastVideoLayerName_ = storyProgress.Body.ResolveItemAlias(lastVideoLayerName_);
                    }

                    // The layer must belong to this environment. For an environment named "park",
                    // the converted name must start with "parklayervideo".
                    if (lastVideoLayerName_.StartsWith(storyEnvironmentManager.name + "layervideo"))
                    {
                        // The bundle name is set only when the layer is newly added. If the layer
                        // is already saved, videoLayerAssetBundleName stays empty.
                        if (!savedEnvLayers.Contains(lastVideoLayerName_))
                        {
                            videoLayerAssetBundleName = StoryEnvironmentLayerManager.lastVideoLayerAssetBundleName;
                            savedEnvLayers.Add(lastVideoLayerName_);
                        }
                    }
                }

                // When no music container holds the tracker's clip, the bundle folder stays an
                // empty string. The same holds for sfx below.
                string musicAssetBundleFolder = "";
                AudioContainer musicContainer = AudioManager.SharedInstance.GetContainerForAudioClip(AudioChannel.music, storyStateTracker.musicName);
                if (null != musicContainer)
                {
                    musicAssetBundleFolder = musicContainer.GetAssetBundleName();
                }

                string sfxAssetBundleFolder = "";
                AudioContainer sfxContainer = AudioManager.SharedInstance.GetContainerForAudioClip(AudioChannel.sfx, storyStateTracker.sfxName);
                if (null != sfxContainer)
                {
                    sfxAssetBundleFolder = sfxContainer.GetAssetBundleName();
                }

                // AddReport's result picks the success or failure note. CollectLayerNames receives
                // savedEnvLayers after the optional video layer was added.
                if (Account.Instance2.AddReport(storyEnvironmentManager.name, storyStateTracker.GetEnvironmentState(storyEnvironmentManager.name), CollectLayerNames(storyEnvironmentManager, savedEnvLayers, savedEnvVars), savedEnvVars, storyProgress.Body.GetFormatVersion(), cutsceneName, storyStateTracker.primarySlot, storyStateTracker.secondarySlot, storyEnvironmentManager.GetAssetBundleName(), storyStateTracker.musicName, musicAssetBundleFolder, storyStateTracker.sfxName, sfxAssetBundleFolder, videoLayerAssetBundleName, storyStateTracker.primaryEffect, storyStateTracker.secondaryEffect, storyEnvironmentManager.GetAssetBundleFolderIndex()))
                {
                    string text = LocalizationManager2.Instance.GetLocalizedText("savecutscenedone");
                    // "(X)" is replaced first, before parentheses are swapped, or the placeholder
                    // would no longer match. The name is inserted before the swaps, so its own
                    // commas and parentheses are replaced too. The text therefore carries no raw
                    // comma or parenthesis into the body(...) argument built below.
                    text = text.Replace("(X)", "<i>\"" + cutsceneName + "\"</i>");
                    text = text.Replace(",", "،");
                    text = text.Replace("(", "〈");
                    text = text.Replace(")", "〉");
                    ScreenOverlay.ParseAndQueue("$NOTESHOW body(" + text + ")", new List<string>(), new List<Choice>(), false, false, false, false);
                    // The save is logged to analytics only on success.
                    FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.socActiv.ToString(), ClientEventCode.socCut.ToString(), AnalyticsEventId.socCutSave.ToString(), false, false);
                }
                else
                {
                    // The failure text is embedded without any character replacement.
                    string text = LocalizationManager2.Instance.GetLocalizedText("cutscenesavefailed");
                    ScreenOverlay.ParseAndQueue("$NOTESHOW body(" + text + ")", new List<string>(), new List<Choice>(), false, false, false, false);
                }
            }

            // Runs for any valid name and tracker, even when no environment manager was found.
            HideSaveCutsceneButton(true);
        }
        // These three run on every path through this handler, including an empty name.
        SetReaderModes(true);
        ResumeVideoLayers();
        ResumeAudio();
    }

    /// <summary>
    /// Activates any scenes the assets manager holds as pending.
    /// </summary>
    private void ActivatePendingScenesNow()
    {
        AssetsManager.Instance2.ActivatePendingScenes();
    }

    /// <summary>
    /// Applies the backend's answer for a premium choice. The pending-ad flag and the connecting
    /// animation are cleared first on every path. Exactly one branch below then runs.
    /// </summary>
    private void HandlePremiumChoiceResult()
    {
        isAdPending = false;
        CommonUserInterface.GetOrFindInstance().HideConnectingAnimation();

        // With no story loaded, the story simply continues and no result is applied.
        if (ScreenOverlay.FindLastChoiceStep() == null)
        {
            storyProgress.ClearSnapUndo();
        }
        else if (premiumChoiceManInTheMiddleAttack == 1)
        {
            storyProgress.ClearSnapUndo();
        }
        else if (premiumChoiceBackendOperationResult >= 1)
        {
            if (premiumChoiceBackendOperationResultKey.Length > 0)
            {
                storyProgress.CommitSnapUndo(premiumChoiceBackendOperationResult, premiumChoiceBackendOperationResult2, premiumChoiceBackendOperationResultKey);
            }
            else
            {
                storyProgress.ClearSnapUndo();
            }
            EventDispatcher.Instance.TriggerOrQueueD("", 239f);
            // Which event is sent depends on isLoadingStory. While loading it is dispatched
            // directly; otherwise it is triggered or queued.
            if (isLoadingStory)
            {
                EventDispatcher.Instance.Dispatch("", 208f);
            }
            else
            {
                EventDispatcher.Instance.TriggerOrQueueD("id", 1317f);
            }

            // apply effect of free choices if exist
            if (alternatePremiumChoiceSet != null)
            {
                // is this a free choice
                if (ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint() < alternatePremiumChoiceSet.Options.Count)
                {
                    // The alternate set is used in preference to pendingChoice. Effects are added
                    // only when the selected index is within the set's choices. With 3 choices,
                    // index 2 adds option 2's effects and index 3 adds nothing.
                    List<string> aList = alternatePremiumChoiceSet.Options[ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint()].CollectLabels(); // the free choice effect
                    freePremiumChoicesFallback.AddRange(aList);
                }
            }
            else if (pendingChoice != null)
            {
                // This runs only when there is no alternate set, with the same bound check against
                // pendingChoice's choices.
                if (ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint() < pendingChoice.ChoiceOptions.Count)
                {
                    List<string> aList = pendingChoice.ChoiceOptions[ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint()].CollectLabels(); // the free choice effect
                    freePremiumChoicesFallback.AddRange(aList);
                }
            }

            // validation
            for (int i = 1; i < choiceSecurityIdList.Count; ++i)
            {
                // Ids and keys are paired by index, so choiceSecurityKeyList needs at least as
                // many entries as choiceSecurityIdList.
                Account.Instance2.GetActiveStory2(-1).Body.SetSettingValue(choiceSecurityIdList[i], choiceSecurityKeyList[i]);
            }

            ScreenOverlay.FindLastChoiceStep().Advance(1852f, 0);
        }
        else
        {
            // A result below 1 continues the story and shows the connection error popup.
            // ShowDiamonds receives that same result value.
            storyProgress.ClearSnapUndo();
            CommonUserInterface.Instance.ShowOneButtonPopupWithNegativeListener(LocalizationManager2.CreateLoggedInstance().TranslateKey(""), LocalizationManager2.GetInstance().GetLocalizedText("isp"), LocalizationManager2.GetInstance().GetFormattedText("app42error"), new UnityEngine.Events.UnityAction(ShowNotEnoughEnergyPopup), new UnityEngine.Events.UnityAction(OnPopupNotEnoughEnergyOrHardCurrencyDecline), UiScreenId.popupConnectionError, 1563f, -36).ShowDiamonds(premiumChoiceBackendOperationResult);
        }
    }

    /// <summary>
    /// Marks an energy purchase, continues the story, hides the header undo button and opens the
    /// rating popup with stars.
    /// </summary>
    private void ShowRateGamePopup()
    {
        isEnergyPurchase = true;
        // Caps button text size at 39 for English. Any other selected language gets 33, for
        // example a 36-point label drops to 33.
        int maxButtonsTextSize = 39;
        if (LanguageManager.Instance.GetSelectedLanguage() != LanguageCode.en) maxButtonsTextSize = 33;

        storyProgress.ClearSnapUndo();

        if (null != storyInterfaceHeaderManager)
        {
            storyInterfaceHeaderManager.HideInterfaceUndoButton();
        }

        // The actions are passed in the order ShowRatingOrRestartPrompt, PausePlayback,
        // ClearStarRatingSelection. ShowStars and SetMaxButtonsTextsSize are chained onto the
        // popup the call returns.
        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverrideGreen(LocalizationManager2.Instance.GetLocalizedText("wasitfuntitle"), LocalizationManager2.Instance.GetLocalizedText("rateleveoffun"), LocalizationManager2.Instance.GetLocalizedText("restartepisode"), LocalizationManager2.Instance.GetLocalizedText("areyousurerestartratebtn"), new UnityEngine.Events.UnityAction(ShowRatingOrRestartPrompt), new UnityEngine.Events.UnityAction(PausePlayback), new UnityEngine.Events.UnityAction(ClearStarRatingSelection), UiScreenId.popupRate, 0.2f, 28).ShowStars().SetMaxButtonsTextsSize(maxButtonsTextSize);
    }

    /// <summary>
    /// Scans ChoiceQueue in order and returns the first entry whose target's PlayerCharacterManager
    /// differs from the dialog entry's save data. It returns null when none does.
    /// </summary>
    private BundleViewHolder FindCharacterObject(DialogEntry dialogEntry)
    {
        for (int i = 0; i < ChoiceQueue.Count; i++)
        {
            if (ChoiceQueue[i].Target.GetComponent<PlayerCharacterManager>().IsEqual(dialogEntry) == false)
            {
                return ChoiceQueue[i];
            }
        }
        return null;
    }

    private void HandleHeaderAvatarClick()
    {
        // A click is ignored when there is no header manager, when the header cannot take input,
        // or when it is paused.
        if (null != storyInterfaceHeaderManager && storyInterfaceHeaderManager.CanInteract())
        {
            if (storyInterfaceHeaderManager.IsPaused())
            {
                return;
            }

            OnAvatarClick();
        }
    }

    // GetActiveWardrobeMixList
    public static List<int> GetActiveWardrobeMixList()
    {
        // The static overload resolves the current story from the account and passes it to the
        // overload that takes a story.
        return GetActiveWardrobeMixList(Account.Instance2.ResolveCurrentStory());
    }

    /// <summary>
    /// Called after the avatar screen download fails. It clears the loading state and counts
    /// failures in energyNoteIndex. It retries silently until the count reaches AppConfig.PageSize;
    /// if that were 3, failures one and two retry, and the third resets the count to 0 and shows an
    /// error.
    /// </summary>
    private void OnAvatarAssetsDownloadFailed()
    {
        ResetLoadingAndHidePopup();
        IsChapterLoadPending = false;
        energyNoteIndex++;

        if (energyNoteIndex >= AppConfig.PageSize)
        {
            energyNoteIndex = 0;
            // The failure is logged only once per full run of retries, not on every silent retry.
            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.cdnActiv.ToString(), ClientEventCode.dldFail.ToString(), AnalyticsEventId.cdnStyToAvt.ToString(), false, false);

            CommonUserInterface.Instance.HideConnectingAnimation();
            // The popup shape depends on whether the story view holds a pending choice. Both
            // shapes wire every button to OnAvatarClick, which starts over.
            if (pendingChoice == null)
            {
                CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("cdnerror"), LocalizationManager2.Instance.GetLocalizedText("retry"), new UnityEngine.Events.UnityAction(OnAvatarClick), UiScreenId.popupCdnDownloadFailed, 0f, 28);
            }
            else
            {
                CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("cdnerror"), LocalizationManager2.Instance.GetLocalizedText("retry"), new UnityEngine.Events.UnityAction(OnAvatarClick), new UnityEngine.Events.UnityAction(OnAvatarClick), UiScreenId.popupCdnDownloadFailed, 0f, 28);
            }
            // Returning here leaves the next attempt to the player's button instead of starting
            // the coroutine.
            return;
        }

        // A silent retry restarts the whole avatar screen asset download.
        StartCoroutine(AvatarScreenDownloadRoutine());
    }
}
