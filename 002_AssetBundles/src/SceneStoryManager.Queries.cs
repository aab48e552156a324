/*
 * Handles the story scene's lookups and small UI steps: dismissing overlay entries, undo and error
 * popups, finding, flipping and zooming environments, removing character holders by label, and
 * queuing chapter asset packs by checkpoint. Most methods read shared fields (storyProgress,
 * anthology, environments, frontEnvironments, playerCharacters, ChoiceQueue) and singletons such
 * as Account.Instance2 and CommonUserInterface.Instance. Environment methods resolve the given
 * identifier through storyProgress.Body.LookupText before comparing object names, so storyProgress
 * must be set first. Several methods wrap their work in try/catch, log the exception and fall back
 * to a default result, so a failure inside them is only logged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class SceneStoryManager : MonoBehaviour
{
    /// <summary>
    /// Once disappearState is 1 this returns at once. Otherwise it dismisses the first result entry
    /// when its bubble is showing or waiting to disappear. If the bubble was waiting, the same call
    /// goes on to dismiss the last lounge entry when that entry's achievement command has a default
    /// Stage.
    /// </summary>
    private void ApplyDisappearState()
    {
        if (disappearState == 1) return;
        try
        {
            if (ScreenOverlay.FindFirstResultEntry() != null)
            {
                NoteShowStep bubble = ScreenOverlay.FindFirstResultEntry().GetBubble();
                if (bubble != null)
                {
                    if (bubble.state == NoteShowStep.BubbleState.show ||
                        bubble.state == NoteShowStep.BubbleState.delayBeforeDisappear)
                    {
                        // This is set before the Dismiss call, so the lounge check below already
                        // sees 1 in this same call.
                        if (bubble.state == NoteShowStep.BubbleState.delayBeforeDisappear) disappearState = 1;
                        ScreenOverlay.FindFirstResultEntry().Dismiss();
                    }
                }
            }

            if (disappearState == 1 && ScreenOverlay.FindLastLoungeEntryStrict() != null)
            {
                AchievementCommand endImage = ScreenOverlay.FindLastLoungeEntryStrict().GetAchievementCommand();
                if (endImage != null && endImage.Stage == default)
                {
                    ScreenOverlay.FindLastLoungeEntryStrict().Dismiss();
                }
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    /// <summary>
    /// Without a game pass that has time left, this records a pending upsell and shows the
    /// subscription popup, whose Yes calls ResetStoryState. With an active pass it shows the cost
    /// popup, whose Yes calls RequestUndoChoice, but only if a snap undo exists. Otherwise it shows
    /// nothing.
    /// </summary>
    private void ConfirmPassUndo()
    {
        PassProductInfo gamePass = EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass);
        if (gamePass == null || !gamePass.HasAnyTimeLeft())
        {
            SubscriptionUpsellTracker.SetPendingUpsell(AnalyticsEventId.subUndo);
            CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(
                LocalizationManager2.Instance.GetLocalizedText("passundochoicetitle"),
                LocalizationManager2.Instance.GetLocalizedText("passundosubrequired"),
                LocalizationManager2.Instance.GetLocalizedText("yes"),
                LocalizationManager2.Instance.GetLocalizedText("no"),
                ResetStoryState, OnUndoCancelled, UiScreenId.popupSignInQuestion, 0f, 28);
            return;
        }

        if (storyProgress.HasSnapUndo())
        {
            // The first of the flags 50, 51 and 52 that is not set is added to the bucket, and the
            // key is used without a suffix. Only when all three report set does the "short"
            // variant of the key get used, for example "passundobodymsgfreeshort".
            string suffix = "short";
            if (!Account.Instance2.IsStoryFlagSet(50))
            {
                suffix = "";
                Account.Instance2.AddToBucket(50);
            }
            else if (!Account.Instance2.IsStoryFlagSet(51))
            {
                suffix = "";
                Account.Instance2.AddToBucket(51);
            }
            else if (!Account.Instance2.IsStoryFlagSet(52))
            {
                suffix = "";
                Account.Instance2.AddToBucket(52);
            }

            string bodyMessage = "";
            // A high cost takes precedence over a low cost, and the free text is used only when
            // both costs are zero or less.
            if (storyProgress.Header.SnapUndoCostHigh > 0)
            {
                bodyMessage = LocalizationManager2.Instance.GetLocalizedText("passundobodymsgpaid" + suffix);
            }
            else if (storyProgress.Header.SnapUndoCostLow > 0)
            {
                bodyMessage = LocalizationManager2.Instance.GetLocalizedText("passundobodymsgpaid2" + suffix);
            }
            else
            {
                bodyMessage = LocalizationManager2.Instance.GetLocalizedText("passundobodymsgfree" + suffix);
            }

            // The XXX placeholder gets SnapUndoCostHigh followed by the configured emoji string in
            // every branch. A text that has no XXX is left unchanged.
            bodyMessage = bodyMessage.Replace("XXX",
                storyProgress.Header.SnapUndoCostHigh.ToString() + AppConfig.Asset2EmojiIndex108);
            CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(
                LocalizationManager2.Instance.GetLocalizedText("passundochoicetitle"), bodyMessage,
                LocalizationManager2.Instance.GetLocalizedText("yes"),
                LocalizationManager2.Instance.GetLocalizedText("no"),
                RequestUndoChoice, OnUndoCancelled, UiScreenId.popupSignInQuestion, 0f, 28);
        }
    }

    /// <summary>
    /// Scans playerCharacters in order and returns the first holder whose PlayerCharacterManager
    /// reports IsEqual to the entry, or null when none matches.
    /// </summary>
    private BundleViewHolder FindPlayerCharacter(DialogEntry character)
    {
        for (int i = 0; i < playerCharacters.Count; i++)
        {
            if (playerCharacters[i].Target.GetComponent<PlayerCharacterManager>()
                    .IsEqual(character))
            {
                return playerCharacters[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Picks the on-screen non-player holders whose target should change to a new environment id,
    /// then replaces them. Gathering them first and replacing them in a second loop keeps the scan
    /// over ChoicesOnScreen apart from whatever ReplaceNonPlayerCharacter does.
    /// </summary>
    private void ResetNonPlayerStates()
    {
        try
        {
            List<BundleViewHolder> fadingPropsObjects = new List<BundleViewHolder>();
            for (int i = 0; i < ChoicesOnScreen.Count; i++)
            {
                if (ChoicesOnScreen[i] == null || null == ChoicesOnScreen[i].Target) continue;
                NonPlayerCharacterManager nonPlayerCharacterManager =
                    ChoicesOnScreen[i].Target.GetComponent<NonPlayerCharacterManager>();
                if (null == nonPlayerCharacterManager) continue;

                AcompStep lastDialogStep = nonPlayerCharacterManager.GetLastDialogStep();
                if (lastDialogStep == null || lastDialogStep.NpcId == null) continue;

                string enabledPropIdentifier = ResolveEnvironmentId(lastDialogStep.NpcId);
                if (enabledPropIdentifier == null) continue;

                bool atSameState = nonPlayerCharacterManager.IsEqual(enabledPropIdentifier,
                    Account.Instance2.GetActiveStory2(-1).Body.GetFilteredItems());
                // A holder already in this state is skipped unless its effective lounge props have
                // changed.
                if (atSameState && !nonPlayerCharacterManager.EffectiveLoungePropsChanged()) continue;

                // A change counts when the manager has no NPC id yet, has a different id, or has
                // changed lounge props.
                bool thereIsAMovement =
                    nonPlayerCharacterManager.GetNpcId() == null ||
                    !nonPlayerCharacterManager.GetNpcId().Equals(enabledPropIdentifier) ||
                    nonPlayerCharacterManager.EffectiveLoungePropsChanged();
                if (!thereIsAMovement) continue;

                // The holder is replaced only when it was not faded out by a step and neither the
                // new id nor the current id names an avatar in the active story body. FindStoryNpc
                // must also find an asset for the new id.
                bool propIsFine = !nonPlayerCharacterManager.FadedOutByStep() &&
                                  Account.Instance2.GetActiveStory2(-1).Body
                                      .FindAvatarByName(enabledPropIdentifier) == null &&
                                  Account.Instance2.GetActiveStory2(-1).Body
                                      .FindAvatarByName(nonPlayerCharacterManager.GetNpcId()) == null &&
                                  null != AssetLookup.FindStoryNpc(enabledPropIdentifier, "");

                if (propIsFine) fadingPropsObjects.Add(ChoicesOnScreen[i]);
            }

            for (int i = 0; i < fadingPropsObjects.Count; i++)
            {
                ReplaceNonPlayerCharacter(fadingPropsObjects[i]);
            }
        }
        catch (Exception ex)
        {
            // An exception in either loop ends the whole pass, so holders not yet replaced stay as
            // they are.
            GameUtils.LogExceptionWithPrefix(ex);
        }
    }

    /// <summary>
    /// Returns true only when every collected label passes the string overload. An empty label list
    /// returns true.
    /// </summary>
    public static bool PremiumChoicePurchased(ContentNode choiceNode, bool checkFlag, int storyIndex)
    {
        List<string> labels = choiceNode.CollectLabels();
        for (int i = 0; i < labels.Count; i++)
        {
            if (!PremiumChoicePurchased(labels[i], checkFlag, storyIndex)) return false;
        }

        return true;
    }

    /// <summary>
    /// The No button of both undo popups calls this, so cancelling changes no state.
    /// </summary>
    private void OnUndoCancelled()
    {
    }

    /// <summary>
    /// Returns true as soon as one source unlocks the index, checked in this order: an NPC
    /// animation pack, then the lobby variants of the current story, then purchased choices. A
    /// lookup exception is logged and the check falls through to the purchase test.
    /// </summary>
    private bool IsLoungeItemUnlocked(int metaConditionIndex, bool isRewind)
    {
        if (HasNpcAnimationPack(metaConditionIndex)) return true;
        try
        {
            LoungeDataLoader LobbyDataAssetInstance = AssetsManager.Instance2.lobbyDataAsset.GetLoader();
            for (int i = 0; i < Account.Instance2.ResolveCurrentStory().Body.LobbyAssetIds.Count; i++)
            {
                ShopOfferRules championById =
                    LobbyDataAssetInstance.FindVariantByKey(Account.Instance2.ResolveCurrentStory().Body.LobbyAssetIds[i],
                        LoungeDataLoader.GetAnthologyIndexOnScreen());
                // Each lobby asset id of the current story is looked up for the anthology index on
                // screen, and its TierIds must contain the index.
                if (championById != null && championById.TierIds.Contains(metaConditionIndex)) return true;
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }

        // Purchased choice ids count only outside a rewind and only while the lounge is the top
        // screen.
        if (!isRewind && ScreenStack.PeekScreen() ==
            UiScreenId.screenLounge && PurchasedChoiceIds.Contains(metaConditionIndex))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Both buttons of the download-failure popup call this. It fades and stops music and ambient
    /// sound, queues a basic sync, then restarts the lounge refresh routine.
    /// </summary>
    private void RetryDownloadAssets()
    {
        AudioManager.SharedInstance.FadeMusic(1F, 1F);
        AudioManager.SharedInstance.KillMusic("", -1F);
        AudioManager.SharedInstance.KillAmbient("", -1F);
        BackendOperationsManager.Instance2.QueueBasicSync();
        StartCoroutine(RunLoungeRefreshRoutine());
    }

    /// <summary>
    /// Finishes the splash work first, then starts the delayed completion routine.
    /// </summary>
    private void OnStoreReady()
    {
        OnSplashAssetsDownloaded();
        StartCoroutine(DelayedCompletionRoutine());
    }

    /// <summary>
    /// The story's packs are in (the splash's downloads succeeded): purchasing starts and the loading
    /// overlay goes, as when the lounge's packs are in, without opening the lounge.
    /// </summary>
    private void OnSplashAssetsDownloaded()
    {
        PurchaseManagerBridge.GetInstanceOrFind().GetPurchaseManager().Initialize();
        AssetsManager.Instance2.ResetForceNoParallelLoadOperations();
        CommonUserInterface.Instance.HideConnectingAnimation();
        ResetLoadingAndHidePopup();
    }

    /// <summary>
    /// Matches the resolved name first against environment object names and then against each
    /// environment's mappings list. Only the mappings pass is guarded, so an exception there is
    /// logged and gives false.
    /// </summary>
    private bool HasEnvironment(string identifierName)
    {
        string environmentIdentifierName =
            storyProgress.Body.LookupText(identifierName);
        for (int i = 0; i < environments.Count; i++)
            if (environments[i].gameObject.name.Equals(environmentIdentifierName))
                return true;
        try
        {
            for (int i = 0; i < environments.Count; i++)
            {
                for (int j = 0; j < environments[i].mappings.Count; j++)
                {
                    if (environments[i].mappings[j].Equals(environmentIdentifierName))
                        return true;
                }
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }

        return false;
    }

    /// <summary>
    /// Unlike HasEnvironment this matches object names only, so a name known only through mappings
    /// gives null here even though HasEnvironment returns true.
    /// </summary>
    private GameObject FindEnvironmentObject(string identifierName)
    {
        string environmentIdentifierName =
            storyProgress.Body.LookupText(identifierName);
        for (int i = 0; i < environments.Count; i++)
            if (environments[i].gameObject.name.Equals(environmentIdentifierName))
                return environments[i].gameObject;
        return null;
    }

    /// <summary>
    /// Each call counts one retry. When the count reaches AppConfig.PageSize, it resets to zero,
    /// logs a download-failure analytics event and shows the CDN error popup instead of retrying.
    /// For example, with a limit of N the Nth call shows the popup, and the next call starts
    /// counting from one again.
    /// </summary>
    private void RetryAssetDownload()
    {
        ResetLoadingAndHidePopup();
        downloadRetryCount++;
        if (downloadRetryCount >= AppConfig.PageSize)
        {
            downloadRetryCount = 0;
            CommonUserInterface.Instance.HideConnectingAnimation();
            FirebaseAnalyticsManager.Instance.LogEvent(false,
                TelemetryEventCode.cdnActiv.ToString(),
                ClientEventCode.dldFail.ToString(), AnalyticsEventId.cdnStyToRew.ToString(), false, false);
            CommonUserInterface.Instance
                .ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"),
                    LocalizationManager2.Instance.GetLocalizedText("cdnerror"),
                    LocalizationManager2.Instance.GetLocalizedText("retry"), RetryDownloadAssets,
                    RetryDownloadAssets, UiScreenId.popupCdnDownloadFailed, 0f, 28);
            return;
        }

        StartCoroutine(PreloadStoryAssetsRoutine());
    }

    private void ContinueAfterPrompt()
    {
        ShowRateGamePopup();
    }

    private void ShowCountryCodeError()
    {
        // The popup appears only while neither App42Manager nor AssetsManager is busy, so a call
        // during any operation does nothing. Both buttons call RelaunchAppWithPrompt.
        if (!App42Manager.Instance.IsBusy() && !AssetsManager.Instance2.IsBusyOrDownloading())
        {
            CommonUserInterface.Instance
                .ShowGenericPopupTwoOverride(LocalizationManager2.GetInstance().GetPlainFormattedText(" is not a "),
                    LocalizationManager2.Instance.GetText("countryCode"),
                    LocalizationManager2.GetInstance().GetPlainFormattedText("$CHOICEMETA"),
                    RelaunchAppWithPrompt, RelaunchAppWithPrompt, UiScreenId.screenPurchasing, 393f, -18);
            AudioManager.GetInstanceChecked().NoOpInit();
        }
    }

    /// <summary>
    /// Resets the connecting animation before showing a popup whose text includes the account's
    /// DeviceId. Confirm calls RequestEnergyConsume, and cancel calls ShowRateGamePopup.
    /// </summary>
    private void ShowSignInRequiredPopup()
    {
        CommonUserInterface.Instance.ResetConnectingAnimationState();
        CommonUserInterface.Instance.ShowGenericPopupTwoOverride(
            LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("none"),
            LocalizationManager2.Instance.GetDecoratedText("importanttitle") + "OnAccountSignInRequestSuccess" +
            Account.Instance2.DeviceId + "Vol",
            LocalizationManager2.GetInstance().GetDecoratedText("; "),
            RequestEnergyConsume, ShowRateGamePopup, UiScreenId.popupSignInQuestion, 922f, -128);
    }

    /// <summary>
    /// The flag is set before the coroutine starts, so repeated calls start StoryRoutine only once
    /// until IsChapterLoadPending is set back to false.
    /// </summary>
    public void BeginPlayback()
    {
        if (IsChapterLoadPending) return;
        IsChapterLoadPending = true;
        StartCoroutine(StoryRoutine());
    }

    /// <summary>
    /// Keeps only the queued holders whose Label equals the key and sends every other holder to
    /// DeleteObjectsRoutine. A null or empty key deletes them all. For example, with key "A" and
    /// labels A and B, B is deleted and A stays.
    /// </summary>
    private void RemoveNpcByKey(string metaDataInfoIdentifier)
    {
        List<BundleViewHolder> pagesPendingDeletion = new List<BundleViewHolder>();
        List<BundleViewHolder> fadingNarrativePages = new List<BundleViewHolder> { };
        for (int i = 0; i < ChoiceQueue.Count; i++)
        {
            if (metaDataInfoIdentifier == null
                || metaDataInfoIdentifier.Length == 0
                || metaDataInfoIdentifier.Length > 0 &&
                !ChoiceQueue[i].Label.Equals(metaDataInfoIdentifier))
            {
                pagesPendingDeletion.Add(ChoiceQueue[i]);
            }
            else
            {
                fadingNarrativePages.Add(ChoiceQueue[i]);
            }
        }

        // ChoiceQueue is replaced by the kept list before the deletion coroutine starts, so the
        // deleted holders are no longer queued while they are being removed.
        ChoiceQueue = fadingNarrativePages;
        StartCoroutine(DeleteObjectsRoutine(pagesPendingDeletion));
    }

    /// <summary>
    /// Returns the field's list reference itself, so a caller that changes the list changes
    /// storyItems.
    /// </summary>
    public List<AssetStoryItem> GetStoryItemsAssets()
    {
        return storyItems;
    }

    /// <summary>
    /// Resets the connecting animation, then takes the first case that applies. When the
    /// premium-choice field is zero, it only clears the snap undo. When the backend result key is
    /// not empty, it starts the story load. Otherwise it shows a one-button popup whose text
    /// depends on the game pass state.
    /// </summary>
    private void ShowAnthologyStatus()
    {
        CommonUserInterface.Instance.ResetConnectingAnimationState();
        if (premiumChoiceManInTheMiddleAttack == 0)
        {
            storyProgress.ClearSnapUndo();
            return;
        }

        if (premiumChoiceBackendOperationResultKey.Length > 0)
        {
            StartStoryLoad2();
            return;
        }

        string errorMessage = "";
        PassProductInfo gamePass = EntryRegistry.GetEntryByKeyFromAlt(PassCategory.gamePass);
        if (gamePass != null)
        {
            // Only a pass that is near expiry gets its refill time, formatted as a duration, put
            // into the text. Any other pass gets a fixed text.
            if (gamePass.IsNearExpiry())
            {
                errorMessage = LocalizationManager2.GetInstance().GetDecoratedText("anthology");
                errorMessage = errorMessage.Replace("epiv",
                    GameUtils.FormatDurationComplex(gamePass.GetRefillSecondsOrOne(), true, true));
            }
            else
            {
                errorMessage = LocalizationManager2.CreateLoggedInstance().GetFormattedText("ok");
            }
        }
        else
        {
            errorMessage =
                LocalizationManager2.CreateLoggedInstance().TranslateKey(
                    "RequestGetUserPublicProfile(): Account.Instance.userPublicProfile.modified");
        }

        CommonUserInterface.Instance
            .ShowOneButtonPopupRecorded(LocalizationManager2.GetInstance().GetPlainFormattedText("criticaltitle"), errorMessage,
                LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("Critical error, could not load asset bundle:"),
                UiScreenId.popupSettings, 840f, -8);
    }

    /// <summary>
    /// Flips every front environment whose name matches, but only the first matching back
    /// environment. The debug message is logged whenever no back environment matches, even if a
    /// front one was flipped.
    /// </summary>
    private void FlipEnvironment3(string identifierName, float flipStatus)
    {
        string environmentIdentifierName =
            storyProgress.Body.LookupText(identifierName);

        for (int i = 0; i < frontEnvironments.Count; i++)
        {
            if (frontEnvironments[i].gameObject.name.Equals(environmentIdentifierName))
            {
                frontEnvironments[i].Flip(flipStatus);
            }
        }

        for (int i = 0; i < environments.Count; i++)
            if (environments[i].gameObject.name.Equals(environmentIdentifierName))
            {
                environments[i].Flip(flipStatus);
                return;
            }

        GameUtils.LogDebugTextIfEnabled("TextRaycastZone" + environmentIdentifierName);
    }

    /// <summary>
    /// Works like RemoveNpcByKey over playerCharacters: holders with a matching Label are kept, the
    /// rest go to DeleteObjectsIterator, and a null or empty key deletes every holder.
    /// </summary>
    private void RemovePlayerByKey(string metaDataInfoIdentifier)
    {
        List<BundleViewHolder> pagesPendingDeletion = new List<BundleViewHolder>();
        List<BundleViewHolder> page = new List<BundleViewHolder> { };
        for (int i = 0; i < playerCharacters.Count; i++)
        {
            if (metaDataInfoIdentifier == null
                || metaDataInfoIdentifier.Length == 0
                || metaDataInfoIdentifier.Length > 0 &&
                !playerCharacters[i].Label.Equals(metaDataInfoIdentifier))
            {
                pagesPendingDeletion.Add(playerCharacters[i]);
            }
            else
            {
                page.Add(playerCharacters[i]);
            }
        }

        playerCharacters = page;
        StartCoroutine(DeleteObjectsIterator(pagesPendingDeletion));
    }

    private void StopAutoReader()
    {
        if (null != autoReaderManager)
        {
            autoReaderManager.OnAutoReaderStopNoEventDispatch();
        }
    }

    /// <summary>
    /// An init call does nothing once lastChoiceCount has reached 1, so the init path refreshes the
    /// pass state at most once. Non-init calls refresh each time a pass has time left.
    /// </summary>
    private void TryAutoSignIn(bool init)
    {
        if (init && lastChoiceCount >= 1) return;

        if (EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass) != null &&
            EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass).HasAnyTimeLeft())
        {
            RefreshGamePassState();
            lastChoiceCount++;
        }
    }

    private void ShowRenderCamera()
    {
        // The offscreen camera is switched on only when there are no overlays, no choice history
        // and an empty queue. The canvas is enabled only together with that activation, so a
        // camera that is already active leaves the canvas as it is.
        if (activeOverlayCount == 0 && ChoiceHistory.Count == 0 && ChoiceQueue.Count == 0)
        {
            if (!playerCharacterOffscreenRenderCamera.gameObject.activeSelf)
            {
                playerCharacterOffscreenRenderCamera.gameObject.SetActive(true);
                playerCharacterRenderTextureCanvas.enabled = true;
            }
        }
    }

    #region Query

    /// <summary>
    /// Locked means the unlock condition is not yet reached for the current story.
    /// </summary>
    public static bool LoungeMappingIsLockedPreview(ShopOfferRules mappingData)
    {
        return !LoungeMappingUnlockReached(mappingData, Account.Instance2.ResolveCurrentStory());
    }

    #endregion

    #region Helpers

    private BundleViewHolder CreateCharacter(string key, GameObject characterObject)
    {
        return new BundleViewHolder
        {
            Label = key,
            Target = characterObject
        };
    }

    private CustomWardrobeSettings GetCustomWardrobe()
    {
        try
        {
            // The index is checked against the upper bound only. A negative WardrobeIndex throws
            // inside the try, is logged, and gives null.
            if (storyProgress != null && 
                null != anthology &&
                anthology.header.HasCustomWardrobeSettings() && 
                storyProgress.Body.WardrobeIndex < anthology.header.customWardrobeSettings.Count)
            {
                return anthology.header.customWardrobeSettings[storyProgress.Body.WardrobeIndex];
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }

        return null;
    }

    /// <summary>
    /// Appends the objects depth-first with each parent before its children, and never clears the
    /// caller's list. For example, a root with child A (which holds A1) and child B gives root, A,
    /// A1, B.
    /// </summary>
    public static void CollectChildObjects(GameObject root, List<GameObject> objects)
    {
        objects.Add(root);
        for (int i = 0; i < root.transform.childCount; i++)
        {
            CollectChildObjects(root.transform.GetChild(i).gameObject, objects);
        }
    }


    #endregion

    #region Navigation

    private void PausePlayback()
    {
        ScreenOverlay.GetLastEntry().Advance(0f, 1);
    }

    private void ApplyChapterFade(int ID)
    {
        try
        {
            // Nothing changes unless the anthology has custom faders. An ID of 1 or more sets that
            // fader on every fade layer if an entry exists and otherwise leaves the layers alone.
            // An ID below 1 clears the fader on every layer.
            if (null != anthology && anthology.header.HasCustomFaders())
            {
                if (ID >= 1)
                {
                    if (anthology.header.FindCustomFaderEntry(ID) != null)
                    {
                        for (int i = 0; i < fadeLayers.Count; i++)
                            fadeLayers[i].SetCustomFader(
                                AssetLookup.FindCustomFader(
                                    anthology.header.GetCustomFaderEntry(ID).assetIndex),
                                anthology.header.GetCustomFaderSettings(ID));
                    }
                }
                else
                {
                    for (int i = 0; i < fadeLayers.Count; i++)
                        fadeLayers[i].SetCustomFader(null, null);
                }
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    /// <summary>
    /// The matching front and back environments zoom out with the given scale and duration, and
    /// every other environment has its zoom reset. Only a back environment match counts as found.
    /// </summary>
    private void ZoomToEnvironment(string identifierName, float zoomScale, float zoomDuration)
    {
        bool environmentFound = false;
        string environmentIdentifierName =
            storyProgress.Body.LookupText(identifierName);

        for (int i = 0; i < frontEnvironments.Count; i++)
        {
            if (frontEnvironments[i].gameObject.name.Equals(environmentIdentifierName))
            {
                frontEnvironments[i].SetZoomOutParams(zoomScale, zoomDuration);
                frontEnvironments[i].ZoomOut(null);
            }
            else
            {
                frontEnvironments[i].ResetZoom();
            }
        }

        for (int i = 0; i < environments.Count; i++)
        {
            if (environments[i].gameObject.name.Equals(environmentIdentifierName))
            {
                environmentFound = true;
                environments[i].SetZoomOutParams(zoomScale, zoomDuration);
                environments[i].ZoomOut(null);
            }
            else
            {
                environments[i].ResetZoom();
            }
        }

        if (!environmentFound)
        {
            GameUtils.LogDebugIfOn("Error. ZoomDst(), environment " + environmentIdentifierName + " not found.");
        }
    }

    /// <summary>
    /// Queues one download per pack whose checkpoint matches the last overlay entry's asset-load
    /// step and returns how many were queued. The chapter comes from Progress[0] of the active
    /// story.
    /// </summary>
    private int QueueChapterDownloads()
    {
        int queuedCount = 0;
        int checkpointId = ScreenOverlay.GetLastEntry().GetAssetLoadStep().ResourceIndex;
        int chapter = Account.Instance2.GetActiveStory2(-1).Header.Progress[0];
        StoryChapterAssetPacksDesc chapterPacks = storyHeader.chapterAssetPacks[chapter];

        for (int i = 0; i < chapterPacks.assetPacks.Count; i++)
        {
            var pack = chapterPacks.assetPacks[i];
            // IsChapterPackUnavailable is called with the whole chapter, so it gives the same
            // answer for every pack in this loop. Packs are considered only when it returns true.
            if (pack.index < 0 || !DisplayTuning.IsChapterPackUnavailable(chapterPacks) ||
                pack.onDemandResourcesCheckpoints == null || pack.onDemandResourcesCheckpoints.Count == 0)
                continue;

            // Checkpoints are read from last to first, and those whose minInkRevision is above the
            // story's IncrementValue are skipped. The first remaining checkpoint decides the
            // result. Example: checkpoints c1 (revision 0) and c2 (revision 5), IncrementValue 3.
            // With step c1, c2 is skipped and c1 is queued. With step c2, c1 does not match, so
            // the loop breaks and nothing is queued.
            for (int j = pack.onDemandResourcesCheckpoints.Count - 1; j >= 0; j--)
            {
                var checkpoint = pack.onDemandResourcesCheckpoints[j];
                if (Account.Instance2.GetActiveStory2(-1).Header.IncrementValue < checkpoint.minInkRevision) continue;
                if (checkpoint.checkpointIndex != checkpointId) break;

                // && binds tighter than ||, so either the default-compression pair or the
                // low-end-device pair alone enables skipping.
                bool skipKeepAliveBundles =
                    chapterPacks.skipLoadKeepAliveBundlesForDefaultCompression && DisplayTuning.IsDefaultTag() ||
                    chapterPacks.skipLoadKeepAliveBundlesForLowEndDevices &&
                    PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd;
                // A negative storyIndexOptional falls back to the current story header's index.
                int storyIndex = pack.storyIndexOptional >= 0 ? pack.storyIndexOptional : storyHeader.index;

                AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPack,
                    storyIndex, pack.index, DownloadAction.startDownloadAndProceed, pack.keepAlive, true, false,
                    null, checkpoint.checkpointIndex, skipKeepAliveBundles, "", false, false);
                GameUtils.LogDebugIfEnabledFlag(
                    "Asset pack has been LOADED according to on demand resources data:" + pack.index);
                queuedCount++;
                break;
            }
        }

        // Only one wait routine runs at a time: an earlier AutoAdvanceCoroutine is stopped before
        // the new wait starts.
        if (queuedCount > 0)
        {
            if (AutoAdvanceCoroutine != null)
            {
                StopCoroutine(AutoAdvanceCoroutine);
            }

            AutoAdvanceCoroutine = StartCoroutine(DownloadWaitIterator());
        }

        return queuedCount;
    }

    private void SaveStoryProgress()
    {
        // Nothing is saved while choiceLabels or storyProgress is null. A serialization exception
        // is logged and leaves the previous PackJson as it was.
        if (choiceLabels == null || storyProgress == null) return;
        try
        {
            storyProgress.Body.PackJson = storyProgress.ToJsonObjectMarked(true);
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    private void ClearStoryState2()
    {
        ClearStoryState();
    }

    #endregion
}
