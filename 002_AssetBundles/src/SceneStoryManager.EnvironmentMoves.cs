/*
 * Helpers the story scene uses to show, hide, create and move environment layers, swap NPC
 * character slots, queue lounge asset downloads and show restart or exit popups. Environment
 * layers are found by GameObject name in environmentLayers. From data version 3 the requested name
 * first goes through storyProgress.Body.LookupText, and a "*" in the name switches matching from
 * exact to substring. Several UI handlers return at once unless ScreenStack.PeekScreen() is the
 * story screen, so they do nothing while another screen is on top. Coroutine fields and counters
 * shared with the rest of the class are cleared together by StopPendingRoutinesAndReset and
 * ResetTransitionCounters. Asset and layer work catches its exceptions and logs them through
 * GameUtils.LogException3 instead of passing them to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public partial class SceneStoryManager : MonoBehaviour
{
    void RestartAppAfterPrompt()
    {
        // Used as both the confirm and the dismiss callback of the restart popups below, so either
        // button ends in a restart.
        AppManager.Instance.RestartApp(true, false);
    }

    void ResetLoadingAndHidePopup()
    {
        // Clears both the reader timer and the splash's static loading time so the next load
        // counts from zero; StopPendingRoutinesAndReset and OnAvatarSelectionCompleted both call
        // this.
        autoReaderTimer = 0;
        StorySplashManager.loadingTime = 0;
        CommonUserInterface.Instance.HideGenericPopupNoButtons();
    }

    void ShowGamePassesPopup()
    {
        CommonUserInterface.Instance.ShowGamePasses();
    }

    void OnEnvironmentsRefresh()
    {
        ResumeStory();
    }

    /// <summary>
    /// Sets the lounge's pending character from the active story's avatar id, but only when none is
    /// pending yet. It returns silently when there is no active story, the avatar id is empty, or
    /// the lobby loader has no matching asset. Any exception is logged and swallowed, so callers
    /// never see a failure.
    /// </summary>
    static void QueuePendingLoungeCharacter()
    {
        try
        {
            if (SceneLoungeManager.HasPendingLoungeCharacter())
            {
                return;
            }

            StorySaveData storyData = Account.Instance2.GetActiveStory2(-1);
            if (storyData == null)
            {
                return;
            }

            // A null AvatarId would throw at the Length check; the catch below logs that exception
            // like any other.
            string currentCharacterID = storyData.Body.AvatarId;
            if (currentCharacterID.Length == 0)
            {
                return;
            }

            NameRegistry itemCharacterAsset = AssetsManager.Instance2.lobbyDataAsset.GetLoader().GetItemCharacterAssetByGuid(currentCharacterID);
            if (itemCharacterAsset == null)
            {
                return;
            }

            SceneLoungeManager.SetPendingLoungeCharacter(itemCharacterAsset.Label);
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Returns the morph manager's Play result for the set's morph style, speed and strength.
    /// completeDelay is the in time plus the out time, e.g. 0.5 in and 0.75 out gives 1.25.
    /// animationDuration stays 1 unless the set has a Zoom, in which case Zoom.ScaleX is used. On
    /// any exception the morph is cancelled at once and -1 is returned as the failure value.
    /// </summary>
    float PlayEnvironmentRequest(QueueEntry environmentData)
    {
        try
        {
            float completeDelay = environmentData.GetEnvironmentSet().TransitionInTime + environmentData.GetEnvironmentSet().TransitionOutTime;
            float animationDuration = 1;
            if (environmentData.GetEnvironmentSet().Zoom != null)
            {
                animationDuration = environmentData.GetEnvironmentSet().Zoom.ScaleX;
            }
            return environmentMorphManager.Play(environmentData.GetEnvironmentSet().MorphStyle, environmentData.GetEnvironmentSet().MorphSpeed, environmentData.GetEnvironmentSet().MorphStrength, animationDuration, completeDelay);
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
            if (null != environmentMorphManager)
            {
                environmentMorphManager.CancelImmediate();
            }
            return -1;
        }
    }

	/// <summary>
	/// Acts only when the story screen is on top. It flags the passes item to reopen once the
	/// purchasing screen is left and closes the passes popup without animation. It then turns off
	/// every canvas, every camera and the offscreen character render, so nothing of the story view
	/// stays visible.
	/// </summary>
	void CloseGamePassesIfOnStory()
	{
		if (ScreenStack.PeekScreen() != UiScreenId.screenStory)
		{
			return;
		}

		PassesItem.reopenOnPurchasingScreenLeft = true;

		CommonUserInterface.Instance.GetGamePasses().InstantClose();
		DisableAllCanvases();
		DeactivateAllCameras();
		HideOffscreenCharacterRender();
	}

    /// <summary>
    /// Skips the prompt while either the App42 manager or the assets manager reports busy.
    /// Otherwise it shows the same restart popup as ShowRestartPopup and then resets the audio
    /// settings right after showing it.
    /// </summary>
    void ShowRestartPopupIfIdle()
    {
        if (App42Manager.Instance.IsBusy() || AssetsManager.Instance2.IsBusy())
        {
            return;
        }
      
        // Both buttons route to RestartAppAfterPrompt, so this popup can only end in a restart.
        CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("needtorestartgeneric"), LocalizationManager2.Instance.GetLocalizedText("ok"), RestartAppAfterPrompt, RestartAppAfterPrompt, UiScreenId.popupSignInSuccess, 0.2f, 28);
        AudioManager.SharedInstance.ResetAudioSettings();
    }

    /// <summary>
    /// Does nothing unless the story screen is on top; stops the auto reader without dispatching
    /// its stop event, then deactivates its GameObject.
    /// </summary>
    void StopAutoReaderIfStory()
    {
		if (ScreenStack.PeekScreen() != UiScreenId.screenStory)
		{
			return;
		}
		
        if (null != autoReaderManager)
        {
            autoReaderManager.OnAutoReaderStopNoEventDispatch();
            autoReaderManager.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs only on the story screen. It initializes the purchase manager and hides the header if
    /// present. It then fades in with OnStoryCurrencyInfoClickPart2 as the completion callback, so
    /// that second part runs only after the fade.
    /// </summary>
    void InitPurchaseAndFadeIn()
    {
		if (ScreenStack.PeekScreen() != UiScreenId.screenStory)
		{
			return;
		}

        PurchaseManagerBridge.Instance.GetPurchaseManager().Initialize();
        if (null != storyInterfaceHeaderManager)
        {
            storyInterfaceHeaderManager.Hide();
        }
        CommonUserInterface.Instance.GetFader().FadeIn(OnStoryCurrencyInfoClickPart2);
    }

    void ShowRestartPopup()
	{
        CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("needtorestartgeneric"), LocalizationManager2.Instance.GetLocalizedText("ok"), RestartAppAfterPrompt, RestartAppAfterPrompt, UiScreenId.popupSignInSuccess, 0.2f, 28);
	}

    /// <summary>
    /// Finds the first camera whose name contains "CameraBundlesVFXTopMost" and enables its
    /// BlurOptimized component if it has one. The loop breaks at that first match whether or not
    /// the component exists, so later cameras with the same name part are untouched.
    /// </summary>
    void EnableVfxBlur()
    {
        for(int i=0; i<this.cameras.Count; i++)
        {
            if (this.cameras[i].gameObject.name.Contains("CameraBundlesVFXTopMost"))
            {
                if (null != this.cameras[i].gameObject.GetComponent<BlurOptimized>())
                {
                    this.cameras[i].gameObject.GetComponent<BlurOptimized>().enabled = true;
                }
                break;
            }
        }
    }

    /// <summary>
    /// Disables only the Canvas components; their GameObjects stay active.
    /// </summary>
    void DisableAllCanvases()
    {
        for(int i=0; i<canvases.Count; i++)
        {
            canvases[i].enabled = false;
        }
    }

    /// <summary>
    /// Unlike DisableAllCanvases, this deactivates each camera's whole GameObject.
    /// </summary>
    void DeactivateAllCameras()
    {
        for(int i=0; i<cameras.Count; i++)
        {
            cameras[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Mirror of EnableVfxBlur: only the first camera whose name contains "CameraBundlesVFXTopMost"
    /// is considered, and its blur is turned off if the component exists.
    /// </summary>
    void DisableVfxBlur()
    {
        for(int i=0; i<this.cameras.Count; i++)
        {
            if (this.cameras[i].gameObject.name.Contains("CameraBundlesVFXTopMost"))
            {
                if (null != this.cameras[i].gameObject.GetComponent<BlurOptimized>())
                {
                    this.cameras[i].gameObject.GetComponent<BlurOptimized>().enabled = false;
                }
                break;
            }
        }
    }

    /// <summary>
    /// Shows or hides every environment layer whose GameObject name matches the requested layer; on
    /// a miss it may build a new video layer. Matching is exact unless the resolved name contains
    /// "*". In that case the stars are removed and any layer whose name contains the rest matches,
    /// so one call can toggle several layers. Position and duration pass straight to the layer's
    /// Show or Hide; Show also receives videoPlaybackCamera and actIndexGte3.
    /// </summary>
    void ShowHideEnvironmentLayer3(string environmentLayerName, float positionX, float positionY, float durationSeconds, bool show, bool actIndexGte3)
    {
        bool environmentLayerFound = false;
        bool fastLayerImage = false;
        string environmentLayerToUse = environmentLayerName;

        // From data version 3 on, the incoming name is passed through the story's LookupText
        // before any matching.
        if (3 <= storyProgress.Body.GetDataVersion())
        {
            environmentLayerToUse = storyProgress.Body.LookupText(environmentLayerName);
        }

        // Example: "forest*" becomes "forest" and then matches both "forest" and "forestlayer2" by
        // substring.
        if (environmentLayerToUse.Contains("*"))
        {
            fastLayerImage = true;
            environmentLayerToUse = environmentLayerToUse.Replace("*", "");
        }

        for (int i=0; i < environmentLayers.Count; i++)
        {
            if (!fastLayerImage)
            {
                if (environmentLayers[i].gameObject.name.Equals(environmentLayerToUse))
                {
                    environmentLayerFound = true;
                    if (show) //layer could be video
                    {
                        environmentLayers[i].Show(positionX, positionY, durationSeconds, videoPlaybackCamera, actIndexGte3);
                    }
                    else
                    {
                        environmentLayers[i].Hide(positionX, positionY, durationSeconds);
                    }
                }
            }
            else
            {
                if (environmentLayers[i].gameObject.name.Contains(environmentLayerToUse))
                {
                    environmentLayerFound = true;
                    if (show) //layer could be video
                    {
                        environmentLayers[i].Show(positionX, positionY, durationSeconds, videoPlaybackCamera, actIndexGte3);
                    }
                    else
                    {
                        environmentLayers[i].Hide(positionX, positionY, durationSeconds);
                    }
                }
            }
        }

        if (!environmentLayerFound)
        {
            // Only a missed show request can create a layer. The name must contain "layervideo",
            // ContentTier must be at least 2, a video playback camera must exist, IsAlwaysReady
            // must pass and IsFdvpSet must be false. Every other miss only logs.
            try
            {
                //creates layer
				if (show && environmentLayerToUse.Contains("layervideo") && 2 <= storyProgress.Body.ContentTier && null != videoPlaybackCamera && PlatformChecks.IsAlwaysReady() && !GameBalance.Instance.IsFdvpSet())
                {
                    //get environmentName
                    string environmentName = environmentLayerToUse.Substring(0, environmentLayerToUse.IndexOf("layer"));
                    // environmentName is the text before the first "layer", e.g. "parklayervideo"
                    // gives "park". IndexOf cannot be -1 here because the name contains
                    // "layervideo".
                    GameObject parentEnvironment = null;

                    //look for environment in layerEnvironments
                    for (int i = 0; i < frontEnvironments.Count; i++)
                    {
                        if (frontEnvironments[i].gameObject.name.Equals(environmentName))
                        {
                            //create environment layer
                            parentEnvironment = new GameObject(environmentLayerToUse);
                            parentEnvironment.SetActive(false);
                            parentEnvironment.transform.SetParent(frontEnvironments[i].gameObject.transform, false);
                            parentEnvironment.AddComponent<CanvasGroup>();
                            parentEnvironment.layer = LayerMask.NameToLayer("UIEnvironmentsFront");

                            // The new layer GameObject is named after the resolved layer and
                            // starts inactive on UIEnvironmentsFront with a CanvasGroup. It takes
                            // the parent environment's on-demand resources checkpoint index and is
                            // appended to environmentLayers, so the re-scan below finds it.
                            StoryEnvironmentLayerManager storyEnvironmentLayerManager = parentEnvironment.AddComponent<StoryEnvironmentLayerManager>();
                            storyEnvironmentLayerManager.SetOnDemandResourcesCheckpointIndex(frontEnvironments[i].GetOnDemandResourcesCheckpointIndex());
                            environmentLayers.Add(storyEnvironmentLayerManager);
                            break;
                        }
                    }

                    // Front environments take precedence; main environments are searched only when
                    // no front environment had the name.
                    if (null == parentEnvironment)
                    {
                        //look for environment in main environments
                        for (int i = 0; i < environments.Count; i++)
                        {
                            if (environments[i].gameObject.name.Equals(environmentName))
                            {
                                //create environment layer
                                parentEnvironment = new GameObject(environmentLayerToUse);
                                parentEnvironment.SetActive(false);
                                parentEnvironment.transform.SetParent(environments[i].gameObject.transform, false);
                                parentEnvironment.AddComponent<CanvasGroup>();
                                parentEnvironment.layer = LayerMask.NameToLayer("UIEnvironmentsFront");

                                StoryEnvironmentLayerManager storyEnvironmentLayerManager = parentEnvironment.AddComponent<StoryEnvironmentLayerManager>();
                                storyEnvironmentLayerManager.SetOnDemandResourcesCheckpointIndex(environments[i].GetOnDemandResourcesCheckpointIndex());
                                environmentLayers.Add(storyEnvironmentLayerManager);
                                break;
                            }
                        }
                    }

                    // Re-runs the same matching over the grown list. Nothing matched before, so
                    // only the newly created layer can match now, and its name fits both the exact
                    // and the substring mode.
                    if (null != parentEnvironment)
                    {
                        for (int i = 0; i < environmentLayers.Count; i++)
                        {
                            if (!fastLayerImage)
                            {
                                if (environmentLayers[i].gameObject.name.Equals(environmentLayerToUse))
                                {
                                    environmentLayerFound = true;
                                    if (show)
                                    {
                                        environmentLayers[i].Show(positionX, positionY, durationSeconds, videoPlaybackCamera, actIndexGte3);
                                    }
                                    else
                                    {
                                        environmentLayers[i].Hide(positionX, positionY, durationSeconds);
                                    }
                                }
                            }
                            else
                            {
                                if (environmentLayers[i].gameObject.name.Contains(environmentLayerToUse))
                                {
                                    environmentLayerFound = true;
                                    if (show)
                                    {
                                        environmentLayers[i].Show(positionX, positionY, durationSeconds, videoPlaybackCamera, actIndexGte3);
                                    }
                                    else
                                    {
                                        environmentLayers[i].Hide(positionX, positionY, durationSeconds);
                                    }
                                }
                            }
                        }
                    }

                    if (!environmentLayerFound)
                    {
                        GameUtils.LogDebugIfOn("Error. ShowHideEnvironmentLayer(), environmentLayer " + environmentLayerToUse + " not found.");
                    }
                }
                else
                {
                    GameUtils.LogDebugIfOn("Error. ShowHideEnvironmentLayer(), environmentLayer " + environmentLayerToUse + " not found.");
                }
            }
            catch (Exception e)
            {
                GameUtils.LogException3(e);
            }
        }
    }

    /// <summary>
    /// Advances the top step only when the last overlay entry is a vertical environment move and
    /// the tail entry's environment set has reached changeEnvironmentVideoPrepared. Calls made
    /// before that phase do nothing.
    /// </summary>
    public void UpdateVerticalEnvironmentMove()
    {
        if(ScreenOverlay.PeekLastEntry().GetStep().Type == CutsceneStep.CommandType.environmentMoveVertical && ScreenOverlay.GetTailEntry().GetEnvironmentSet().CurrentPhase == StoryStepEnvironmentSet.EnvironmentSetPhase.changeEnvironmentVideoPrepared)
        {
            ScreenOverlay.PeekTopStep().Advance(659, 1);
        }
    }

    /// <summary>
    /// Waits in unscaled real time, so Time.timeScale does not stretch the wait; nothing else
    /// happens after it.
    /// </summary>
    IEnumerator WaitSecondsRoutine(float resumeInSeconds)
    {
        yield return new WaitForSecondsRealtime(resumeInSeconds);
    }

    void ClearLoungeAndShowPasses()
    {
        // The pending upsell is logged before the passes popup opens.
        SubscriptionUpsellTracker.LogPendingUpsell();
        ShowGamePassesPopup();
    }

    /// <summary>
    /// Sets the current story and anthology indices to -1 and deletes the saved "lastFilter"
    /// preference. PlayerPrefs is saved at once so the deletion persists even if the app restarts
    /// from the popup that follows.
    /// </summary>
    void ResetFilterAndRestartPrompt()
    {
        Account.Instance2.CurrentStoryIndex = -1;
        Account.Instance2.ActiveAnthologyIndex = -1;
        PlayerPrefs.DeleteKey("lastFilter");
        PlayerPrefs.Save();
        CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("needtorestartgeneric"), LocalizationManager2.Instance.GetLocalizedText("ok"), RestartAppAfterPrompt, RestartAppAfterPrompt, UiScreenId.popupSignInSuccess, 0.2f, 28);
    }

    /// <summary>
    /// Stops the auto-advance and pending-dialog coroutines if they are running. Both fields are
    /// nulled either way, so later null checks treat them as idle. It then clears the loading
    /// state, resets the connecting animation, advances the overlay tail entry and zeroes the
    /// transition counters.
    /// </summary>
    void StopPendingRoutinesAndReset()
    {
        if (null != AutoAdvanceCoroutine)
        {
            StopCoroutine(AutoAdvanceCoroutine);
        }
        AutoAdvanceCoroutine = null;
        if (null != PendingDialogCoroutine)
        {
            StopCoroutine(PendingDialogCoroutine);
        }
        PendingDialogCoroutine = null;
        ResetLoadingAndHidePopup();
        CommonUserInterface.Instance.ResetConnectingAnimationState();
        ScreenOverlay.TailEntry().Advance(1647, 0);
		ResetTransitionCounters();
    }

    /// <summary>
    /// Equivalent to returning LoungeMappingUnlockReached(offerRules, storyData) directly.
    /// </summary>
    public static bool IsUnlockReached(ShopOfferRules offerRules, StorySaveData storyData)
    {
        bool expected = true;
        return LoungeMappingUnlockReached(offerRules, storyData) == expected;
    }

    /// <summary>
    /// True when environments is empty or none of them is active itself. activeSelf ignores the
    /// parent's state, so an active environment under an inactive parent still makes this false.
    /// </summary>
    bool AllEnvironmentsHidden()
    {
        for (int i = 0; i < environments.Count; i++)
        {
            if (environments[i].gameObject.activeSelf)
            {
                return false;
            }
        }

        return true;
    }

    void StartLoungeSetup()
    {
		// The exit routine runs asynchronously, so this method returns before the exit finishes.
		StartCoroutine(StoryExitRoutine(false, false));
    }

    /// <summary>
    /// Only on the story screen: resets the fast-forward state first, then hides the fast-forward
    /// control if it exists.
    /// </summary>
    void HideFastForwardIfStory()
    {
		if (ScreenStack.PeekScreen() != UiScreenId.screenStory)
		{
			return;
		}

        ResetFastForwardState();
        if (null != fastForwardManager)
        {
            fastForwardManager.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sums PauseVideoIfPlaying results over active layers whose name contains "bundles no longer
    /// cached" but not "asp". It returns true when the sum is positive. Because it calls
    /// PauseVideoIfPlaying on each such layer, it changes playback state and is not a pure query.
    /// </summary>
    bool HasActiveUncachedLayers()
    {
        int number = 0;
        for (int i = 0; i < environmentLayers.Count; i++)
        {
            if (null != environmentLayers[i] && environmentLayers[i].gameObject.name.Contains("bundles no longer cached") && !(environmentLayers[i].gameObject.name.Contains("asp")) && environmentLayers[i].gameObject.activeSelf)
            {
                number = number + environmentLayers[i].PauseVideoIfPlaying();
            }
        }
        return number > 0;
    }

	/// <summary>
	/// Shows a one-button popup with ExitToLobby and RestartAppAfterPrompt wired as its two
	/// callbacks.
	/// </summary>
	void ShowParentCardsWarning()
    {
        CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupWithNegativeListener(LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog(""), LocalizationManager2.CreateLoggedInstance().GetPlainFormattedText(" parentCards="), LocalizationManager2.Instance.GetText(""), new UnityAction(ExitToLobby), RestartAppAfterPrompt, (UiScreenId) (-63), 1116, -101);
    }

    public void OnBackClickPart2()
    {
        // LoadScene in its default single mode unloads the current story scene.
        SceneManager.LoadScene("SceneTransitionToLobby");
    }

    /// <summary>
    /// Refreshes swipe-to-browse on each hidden choice whose target has a ChoiceExtendedManager;
    /// null entries and targets without that component are skipped.
    /// </summary>
    void UpdateSwipeBrowseForChoices()
    {
        for(int i=0; i<HiddenChoices.Count; i++)
        {
            if(null != HiddenChoices[i] && null != HiddenChoices[i].Target)
            {
                ChoiceExtendedManager choiceExtendedManager = HiddenChoices[i].Target.GetComponent<ChoiceExtendedManager>();
                if(null != choiceExtendedManager)
                {
                    choiceExtendedManager.UpdateSwipeToBrowse();
                }
            }
        }
    }

    /// <summary>
    /// Does nothing unless the overlay has a give-item step. It applies the disappear state and
    /// hides the header, then advances that step only if it is blocking.
    /// </summary>
    void ExitStoryToHeader()
    {
        if (null == ScreenOverlay.FindLastGiveItemStep())
        {
            return;
        }

        ApplyDisappearState();
        if (null != storyInterfaceHeaderManager)
        {
            storyInterfaceHeaderManager.Hide();
        }

        if (ScreenOverlay.FindLastGiveItemStep().IsBlocking())
        {
            ScreenOverlay.FindLastGiveItemStep().Advance(0, 1);
        }
    }

    /// <summary>
    /// Copies every skipped choice into a new list and clears SkippedChoices before the delete
    /// coroutine starts. The coroutine works on that snapshot, and entries added to SkippedChoices
    /// later are not deleted by it.
    /// </summary>
    void RestartCharacterCoroutines()
    {
        List<BundleViewHolder> NPCsToRemove = new List<BundleViewHolder>();

        for (int i = 0; i < SkippedChoices.Count; i++)
        {
            NPCsToRemove.Add(SkippedChoices[i]);
        }
        SkippedChoices.Clear();

        StartCoroutine(DeleteObjectsIterator(NPCsToRemove));
    }

    /// <summary>
    /// Returns 1 when it queues a story asset pack download for a music clip, and 0 otherwise. It
    /// skips when the clip name is empty, the story number (FourthCounter) is not positive, the
    /// display flag is off or the cooldown has expired. It also skips when the story is outside the
    /// anthology's available stories or the clip is already available. Exceptions are logged and
    /// also give 0.
    /// </summary>
    int QueueWardrobeMusicDownload(CounterRecord musicRecord)
    {
        try
        {
            if (musicRecord.NoteText == null || musicRecord.NoteText.Length == 0)
            {
                return 0;
            }

            int storyNumber = musicRecord.FourthCounter;
            if (storyNumber <= 0)
            {
                return 0;
            }
            if (!DisplayTuning.IsEnabledFlagG() || Account.Instance2.IsCooldownExpired())
            {
                return 0;
            }

            if (null == anthology || !anthology.header.availableStories.Contains(storyNumber))
            {
                GameUtils.LogDebugIfEnabled("[Lounge] wardrobe music pack mps:" + storyNumber + " is OUTSIDE the anthology's story family - not queued (clip:" + musicRecord.NoteText + ")");
                return 0;
            }

            if (AudioManager.SharedInstance.AudioClipAvailable(AudioChannel.music, musicRecord.NoteText))
            {
                return 0;
            }

            // The key joins the story number and FifthCounter, e.g. story 12 and pack 3 give
            // "abs12asp3". It is added to FreeChoiceLabels before queueing, so later calls for the
            // same pack return 0.
            string originalPath = "abs" + storyNumber + "asp" + musicRecord.FifthCounter;

            if (FreeChoiceLabels.Contains(originalPath))
            {
                return 0;
            }

            FreeChoiceLabels.Add(originalPath);
            // The download is queued under LOUNGE_ASSETS_CHECKPOINT_INDEX.
            AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPack, storyNumber, musicRecord.FifthCounter, DownloadAction.startDownloadAndProceed, true, true, false, null, LOUNGE_ASSETS_CHECKPOINT_INDEX, false, "", false, false);

            return 1;
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }

        return 0;
    }

    /// <summary>
    /// Zeroes the retry, note, pending-layer and step counters together;
    /// StopPendingRoutinesAndReset and OnAvatarSelectionCompleted call it after their other resets.
    /// </summary>
    void ResetTransitionCounters()
    {
        downloadRetryCount = 0;
        energyNoteIndex = 0;
        pendingLayerCount = 0;
        currentStoryStep = 0;
    }

    /// <summary>
    /// Returns the first player slot whose PlayerCharacterManager reports IsEqual for the entry, or
    /// null. The component is used without a null check, so every slot target needs it.
    /// </summary>
    BundleViewHolder FindCharacterSlotFor(DialogEntry dialogEntry)
    {
        for (int i = 0; i < playerCharacters.Count; i++)
        {
            if (playerCharacters[i].Target.GetComponent<PlayerCharacterManager>().IsEqual(dialogEntry))
            {
                return playerCharacters[i];
            }
        }
        return null;
    }

	/// <summary>
	/// Deactivates the offscreen character camera's GameObject and disables the render texture
	/// canvas; both references must be set.
	/// </summary>
	void HideOffscreenCharacterRender()
	{
		playerCharacterOffscreenRenderCamera.gameObject.SetActive(false);
		playerCharacterRenderTextureCanvas.enabled = false;
	}

    /// <summary>
    /// Replaces an existing NPC slot with a freshly instantiated render-texture NPC for the given
    /// asset pack and keeps the old character's last emotions. The old slot is removed from
    /// ChoiceHistory and hidden at once before the new one is built. DestroyStoryChatsRoutine
    /// destroys it afterwards even if building the new one fails.
    /// </summary>
    void SpawnNonPlayerCharacterSlot(BundleViewHolder characterSlot, string assetBundleStoryAssetPackName)
    {
        NonPlayerCharacterManager LastCharacter = characterSlot.Target.GetComponent<NonPlayerCharacterManager>();
        string bundleId = characterSlot.Label;
        // Emotions are read before HideAtOnce so the new character can be set to the same
        // expression and delayed default.
        CharacterEmotion lastEmotion = LastCharacter.GetLastEmotionRequested();
        CharacterEmotion lastDelayedEmotion = LastCharacter.GetLastDelayedDefaultEmotionRequested();

        PromoteLoungeNpcAssetToChapterLifetime(assetBundleStoryAssetPackName);

        List<BundleViewHolder> removeObject = new List<BundleViewHolder>();
        removeObject.Add(characterSlot);
        ChoiceHistory.Remove(characterSlot);
        LastCharacter.HideAtOnce();

        GameObject loadedAssetBundleNonPlayerCharacter = null;
        try
        {
            loadedAssetBundleNonPlayerCharacter = GameObject.Instantiate(AssetsManager.Instance2.nonPlayerCharacterRenderTexturePrefab);

            LayoutHelper.AnchorizeRectTransform(
                loadedAssetBundleNonPlayerCharacter.GetComponent<RectTransform>(),
                GridAlignment.BottomRight);

                LayoutHelper.AnchorPositionItem(
                loadedAssetBundleNonPlayerCharacter.GetComponent<RectTransform>(),
                -1,
                1,
                1);

            loadedAssetBundleNonPlayerCharacter.transform.SetParent(playerCharacterPivot.transform, false);

            // The insert index comes from ChoiceQueue entries whose target sits under
            // playerCharacterPivot. The loop keeps the last such index and stops at the entry
            // labelled with this bundle id. Example: entries at sibling indices 2, 4, 5 with the
            // match at 4 give 4, and no match gives 5. With no entry under the pivot the index
            // stays -1 and the new character becomes the first sibling.
            int insertSiblingIndex = -1;
            for (int i = 0; i < ChoiceQueue.Count; i++)
            {
                if (ChoiceQueue[i] == null
                    || null == ChoiceQueue[i].Target
                    || ChoiceQueue[i].Target.transform.parent != playerCharacterPivot.transform)
                {
                    continue;
                }

                insertSiblingIndex = ChoiceQueue[i]
                    .Target.transform.GetSiblingIndex();

                if (ChoiceQueue[i].Label != null
                    && ChoiceQueue[i].Label.Equals(bundleId))
                {
                    break;
                }
            }
            if (insertSiblingIndex >= 0)
            {
                loadedAssetBundleNonPlayerCharacter.transform.SetSiblingIndex(insertSiblingIndex);
            }
            else
            {
                loadedAssetBundleNonPlayerCharacter.transform.SetAsFirstSibling();
            }

            // Initialize reads the active story's filtered items, so an active story must exist. A
            // failure anywhere in this block destroys the half-built object, and nothing is added
            // to ChoiceHistory.
            NonPlayerCharacterManager nonPlayerCharacter = loadedAssetBundleNonPlayerCharacter.GetComponent<NonPlayerCharacterManager>();
            nonPlayerCharacter.Initialize(
                assetBundleStoryAssetPackName,
                Account.Instance2.GetActiveStory2(-1).Body.GetFilteredItems(),
                HorizontalDirection.left,
                false);

            ApplyChoiceTarget(assetBundleStoryAssetPackName);
            
            nonPlayerCharacter.AnimateAppearance(StoryTransitionType.animationStoryAppearFromLeft);
            nonPlayerCharacter.SetEmotion(lastEmotion, PopupAppearMode.appearDelayed, lastDelayedEmotion);
            nonPlayerCharacter.RecordLineEmotion(lastEmotion, lastDelayedEmotion);
            nonPlayerCharacter.DisableFadeOnAppearAndDisappar();
            // The new history entry reuses the replaced slot's bundle id.
            ChoiceHistory.Add(CreateCharacter(bundleId, loadedAssetBundleNonPlayerCharacter));
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
            if (null != loadedAssetBundleNonPlayerCharacter)
            {
                Destroy(loadedAssetBundleNonPlayerCharacter);
            }
        }

        StartCoroutine(DestroyStoryChatsRoutine(removeObject));

        // Runs even when the spawn above failed, since the catch does not return.
        EmotionLoopManager.SetCurrentLoopFrame(assetBundleStoryAssetPackName);
    }

    /// <summary>
    /// Resolves the name through the story text lookup and repositions every front environment with
    /// that exact name. It returns the SetPosition result of the first matching main environment.
    /// Front environments never affect the return value. If no main environment matches, it logs
    /// and returns 0 even when front environments were moved.
    /// </summary>
    float MoveEnvironmentTo(String environmentName, ScreenSide side, TextSpeed speed, Ease easeType)
    {
        string environmentToUse = storyProgress.Body.LookupText(environmentName);

        for (int i = 0; i < frontEnvironments.Count; i++)
        {
            if (frontEnvironments[i].gameObject.name.Equals(environmentToUse))
            {
                frontEnvironments[i].SetPosition(side, speed, easeType);
            }
        }

        for (int i = 0; i < environments.Count; i++)
        {
            if (environments[i].gameObject.name.Equals(environmentToUse))
            {
                return environments[i].SetPosition(side, speed, easeType);
            }
        }

        GameUtils.LogDebugIfOn("Error. MoveEnvironment(), environment " + environmentToUse + " not found.");
        return 0;
    }

    void StartCharacterEntrySequence()
    {
        // The name comes from the dispatcher's current string data, so this must run while that
        // event's data is set.
        string environmentName = EventDispatcher.Instance.GetStringData();
        StartCoroutine(ChangeEnvironmentCoroutine(environmentName, false));
    }

    /// <summary>
    /// Clears loading, the pending chapter load and the connecting animation, then fades in with
    /// OnAvatarClickPart2 as the completion callback. The counters are reset right away, before the
    /// fade completes.
    /// </summary>
    void OnAvatarSelectionCompleted()
    {
        ResetLoadingAndHidePopup();
        IsChapterLoadPending = false;
        CommonUserInterface.Instance.HideConnectingAnimation();
        CommonUserInterface.Instance.GetFader().FadeIn(OnAvatarClickPart2);
        ResetTransitionCounters();
    }

    void RelaunchAppWithPrompt()
    {
        AppManager.GetInstanceOrWarnEmpty().StartSemicolonRoutine(true, true);
    }

    /// <summary>
    /// Both branches show the same yes/no popup (yes runs RequestEnergyConsume, no runs
    /// ClearStoryState) and differ only in body text. Body 0 is used for chapter 0 of a story whose
    /// index is a multiple of 5, or while the free-tea event or the free-story event for the
    /// anthology's first story is active. For example, chapter 0 of story 10 gets body 0, and
    /// chapter 1 of story 10 with no event gets body 1.
    /// </summary>
    void ShowRatingOrRestartPrompt()
    {
		StarRatingSelector.RememberLastRating(true);

		if ((0 == chapterIndex && 0 == storyHeader.index % 5) || (LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeTea, -1, -1) || LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeStory, AssetLookup.GetFirstStoryIndex(anthology.header.index), -1)))
		{
			CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("areyousurerestartepbody0"), LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), RequestEnergyConsume, ClearStoryState, UiScreenId.popupSignInQuestion, 0.2f, 28);
		}
		else
		{
			CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("areyousurerestartepbody1"), LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), RequestEnergyConsume, ClearStoryState, UiScreenId.popupSignInQuestion, 0.2f, 28);
		}
    }

    /// <summary>
    /// Waits in real time, then stops fast-forward and the auto reader without dispatching their
    /// stop events; either manager is skipped if it is null by then.
    /// </summary>
    IEnumerator DelayedCharacterCoroutine(float delayInSeconds)
    {
        float delay = delayInSeconds;
        yield return new WaitForSecondsRealtime(delay);
        if (null != fastForwardManager)
        {
            fastForwardManager.OnFastFowardStopNoEvetDispatch();
        }
        if (null != autoReaderManager)
        {
            autoReaderManager.OnAutoReaderStopNoEventDispatch();
        }
    }

    /// <summary>
    /// Builds a plain slot record pairing the bundle id with its GameObject; nothing is looked up
    /// or checked here.
    /// </summary>
    BundleViewHolder CreateCharacterSlot(string assetBundleId, GameObject nonPlayerCharacter)
    {
        BundleViewHolder record = new BundleViewHolder();
        record.Label = assetBundleId;
        record.Target = nonPlayerCharacter;
        return record;
    }
}
