/*
 * Holds a set of SceneStoryManager helpers that read story and account state and drive the story
 * screen. Static checks decide whether an achievement key matches an unlocked entry, whether a
 * wardrobe item's revision fits a save, and whether any lounge mapping in a category is listed in
 * shop mode. Instance methods copy saved values into the ink story variables, free frame-container
 * bundles for lounge tiers that are not unlocked, show the chapter-entry and notice popups, and
 * resend premium choice requests. They share fields held by the rest of the class: the
 * auto-advance and pending-dialog coroutines, the pending premium choice sets, the isLoadingStory
 * flag, the reader managers, and the free and purchased choice id collections.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public partial class SceneStoryManager : MonoBehaviour
{
    /// <summary>
    /// Splits the key at its first "id". Everything after "id" is the option number. Everything
    /// before it, with every "a" removed, is the campaign. For "a3id17" that gives campaign 3 and
    /// option 17, and the method returns true at the first unlocked entry whose parsed group is 3
    /// and which accepts option 17. A key without "id", or with non-numeric parts, throws from
    /// Substring or int.Parse, and nothing here catches it.
    /// </summary>
    public static bool AchievementIsUnlocked(string achievementString, JSONArray unlockedAchievementsArray)
    {
        // The whole check depends on the class's static achievements collection, not on the array
        // passed in: when that collection is empty the result is false without parsing the key.
        if (achievements.Count > 0)
        {
            int num = int.Parse(achievementString.Substring(achievementString.IndexOf("id") + 2));
            int campaignId = int.Parse(achievementString.Substring(0, achievementString.IndexOf("id")).Replace("a", ""));
            for (int i = 0; i < unlockedAchievementsArray.Count; i++)
            {
                // Each unlocked entry is parsed into its own new BitOptionSet before its group and
                // option are tested.
                BitOptionSet optionSet = new BitOptionSet();
                optionSet.ParseKey((string)unlockedAchievementsArray[i]);
                if (optionSet.Group == campaignId && optionSet.CanSelectOption(num))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Runs UndoRewindRoutine as a coroutine of this MonoBehaviour with both flags false, so it
    /// stops if this object is destroyed or its GameObject is deactivated.
    /// </summary>
    private void StartStoryLoad2()
    {
        StartCoroutine(StoryExitRoutine(false, false));
    }

    /// <summary>
    /// Only removes handlers. It first applies the two image-effect presets, then detaches a fixed
    /// list of key and handler pairs from EventDispatcher, then pops the top screen. A handler
    /// missing from this list, or removed here with a different key or Unsubscribe variant, stays
    /// attached.
    /// </summary>
    private void UnregisterStoryEventHandlers()
    {
        // Each effect component is optional, so each preset is applied only when its reference is
        // set.
        if (imageEffects != null)
        {
            imageEffects.ShowAllEffects();
        }
        if (imageEffectsOvr != null)
        {
            imageEffectsOvr.ShowAllEffects();
        }
        // Several keys recur with different handlers, so every line names both the key and the
        // exact handler.
        EventDispatcher.Instance.UnsubscribeC("p", HandleLoungeRequest);
        EventDispatcher.Instance.UnsubscribeC("p", FinishLoadingWhenReady);
        EventDispatcher.Instance.Unsubscribe("collect", ResetLoungeState);
        EventDispatcher.Instance.Unsubscribe("plya", ResumeStory);
        EventDispatcher.Instance.UnsubscribeC("", HandleCutsceneSaveInput);
        EventDispatcher.Instance.UnsubscribeC("cleancache", ShowLoungeUnavailablePopup);
        EventDispatcher.Instance.Unsubscribe("OnStorySplashManagerCdnSuccess", HandleStoryAdvance);
        EventDispatcher.Instance.UnsubscribeC("$STOPSFX", TickHeader);
        EventDispatcher.Instance.UnsubscribeB("OnApplicationFocusBasicSyncSuccess", HandleHeaderAvatarClick);
        EventDispatcher.Instance.UnsubscribeC("NewReleasesHub.Populate() - ", HandleSettingsInput);
        EventDispatcher.Instance.Unsubscribe(" theme applied on the ", ShowChapterRewindPopup);
        EventDispatcher.Instance.UnsubscribeB(" ", ShowCountryCodeError);
        EventDispatcher.Instance.UnsubscribeC(" ", RefreshImageEffects);
        EventDispatcher.Instance.UnsubscribeC("foldcutsto", OnEnvironmentsRefresh);
        EventDispatcher.Instance.UnsubscribeC("sketches", ShowStoryExitPopup);
        EventDispatcher.Instance.UnsubscribeC(";", ShowRestartPopup);
        EventDispatcher.Instance.UnsubscribeC("rsl2", ShowPostEffectsNotice);
        EventDispatcher.Instance.Unsubscribe("body", CheckForbidTools);
        EventDispatcher.Instance.Unsubscribe("storyAssetPackManager[i].environmentsBackList[j] is null!", RestartApp);
        EventDispatcher.Instance.UnsubscribeC("0", CancelStoryLoad);
        EventDispatcher.Instance.Unsubscribe("envlsp", RetryDownloadOrShowError);
        EventDispatcher.Instance.UnsubscribeC(")", ApplyEnvironmentAmbient);
        EventDispatcher.Instance.Unsubscribe("_not_found", LoadStoryFromSavedPair);
        EventDispatcher.Instance.UnsubscribeB("\n<alpha=#C0>...", StartStoryLoad3);
        EventDispatcher.Instance.UnsubscribeC("avatarcollectionssubrequiredtitle", StartStoryLoad);
        EventDispatcher.Instance.UnsubscribeC(")", FadeInAfterConnect);
        EventDispatcher.Instance.UnsubscribeC("LoveInterestLoungeMapping - unparsable UTC timestamp '", RetryAssetDownload);
        EventDispatcher.Instance.Unsubscribe("inkrevisionmissing", RetryPremiumChoice);
        EventDispatcher.Instance.Unsubscribe("holdontitle", ShowPremiumChoiceErrorPopup);
        EventDispatcher.Instance.UnsubscribeB("OnSaveSlotsItemSlotChanged", ResolvePremiumChoiceResult);
        EventDispatcher.Instance.Unsubscribe("$CHOICEEXECUTED", ShowAchievementReward);
        EventDispatcher.Instance.UnsubscribeB("PlayMusic() file not found, but will try to remove forcenoloop at end for ", OnConnectionRetried);
        EventDispatcher.Instance.UnsubscribeC(" not found.", InitPurchaseAndFadeIn);
        EventDispatcher.Instance.UnsubscribeB("p", ExitStory);
        EventDispatcher.Instance.UnsubscribeB(" this time, caching system not ready and no direct cache files", ExitStoryToHeader);
        EventDispatcher.Instance.UnsubscribeB("sp1", ContinueAfterPurchase);
        EventDispatcher.Instance.Unsubscribe("OnPostEffectSettingsChanged", HideStoryInterface);
        EventDispatcher.Instance.UnsubscribeC("pmterror014", ApplyReadInputChoice);
        EventDispatcher.Instance.UnsubscribeB("avt", OnAvatarPanelRequested);
        EventDispatcher.Instance.Unsubscribe(" ", OnStoreReady);
        EventDispatcher.Instance.UnsubscribeC("ind", FinishStoryLoad);
        EventDispatcher.Instance.Unsubscribe("layervideo", CheckRemoveAdsOffer);
        EventDispatcher.Instance.UnsubscribeC("importanttitle", ResumeRemoveAdsOffer);
        EventDispatcher.Instance.Unsubscribe("", RefreshHubScreen);
        // This key and those on the lines for the lounge-screen and game-pass close handlers come
        // from static members of other classes, so changing those members changes what is detached
        // here.
        EventDispatcher.Instance.UnsubscribeC(SceneAvatarManager.onAvatarScreenLeft, ResumeAfterPause);
        EventDispatcher.Instance.Unsubscribe("passinfobtntitle", OnAvatarSelectionCompleted);
        EventDispatcher.Instance.Unsubscribe("pers", OnAvatarAssetsDownloadFailed);
        EventDispatcher.Instance.UnsubscribeC(SceneLoungeManager.onLoungeScreenLeft, OnStoryStarted);
        EventDispatcher.Instance.UnsubscribeB("Starting non-parallel download:", OpenLoveInterestsLounge);
        EventDispatcher.Instance.Unsubscribe("%", RetryStoryDownload);
        EventDispatcher.Instance.UnsubscribeB("Loaded asset bundle:", OnAssetBundleLoaded);
        EventDispatcher.Instance.UnsubscribeC("asp", ShowAdFailedPopup);
        EventDispatcher.Instance.Unsubscribe("rexps", RefreshStoryUi);
        EventDispatcher.Instance.UnsubscribeB("collectedcardsstats", RefreshStoryScreen);
        EventDispatcher.Instance.UnsubscribeB(", index:", OnGetCdnDataForAvatarScreenSuccess);
        EventDispatcher.Instance.UnsubscribeB("anthology", OnGetCdnDataForAvatarScreenException);
        EventDispatcher.Instance.UnsubscribeC("acli20", OnGetCdnDataBeforeOnDemandSuccess);
        EventDispatcher.Instance.UnsubscribeC("", OnGetCdnDataBeforeOnDemandException);
        EventDispatcher.Instance.UnsubscribeC("w", ResendPendingDialogue);
        EventDispatcher.Instance.Unsubscribe("nam", CheckEnergyAndStartLounge);
        EventDispatcher.Instance.UnsubscribeB("", ShowSignInRequiredPopup);
        EventDispatcher.Instance.Unsubscribe(" is OUTSIDE the anthology's published story family - look not offered: ", ApplyDisappearState);
        EventDispatcher.Instance.UnsubscribeC("skinshopinfobonus", OnGamePassesClick);
        EventDispatcher.Instance.UnsubscribeC("", HideStoryScene);
        EventDispatcher.Instance.UnsubscribeB("socialrequestsharegbody", RefreshStoryPassState);
        EventDispatcher.Instance.Unsubscribe("true", ConfirmPassUndo);
        EventDispatcher.Instance.UnsubscribeB("Asset bundle load operation failed during parallel mode.", ResumeWithUndoButton);
        EventDispatcher.Instance.Unsubscribe("OnSaveSlotDuplicateRequested", ShowUndoErrorPopup);
        EventDispatcher.Instance.UnsubscribeC("", ShowPremiumChoiceDialog);
        EventDispatcher.Instance.UnsubscribeB(") + is present, creating anthology save for anthology ", ApplyVignetteAndSpeed);
        EventDispatcher.Instance.UnsubscribeC(" exp", ResetFastForwardState);
        EventDispatcher.Instance.Unsubscribe(" for ", EnableVfxBlur);
        EventDispatcher.Instance.UnsubscribeC("", ProcessDeferredLoungeState);
        EventDispatcher.Instance.UnsubscribeC("s]", EnableFastForwardHeader);
        EventDispatcher.Instance.UnsubscribeC("Video:", OnStoryVideoEvent);
        EventDispatcher.Instance.UnsubscribeC("LastGiveItemStep() - could not find a give item step.", OnNextLineRequested);
        EventDispatcher.Instance.Unsubscribe("", ResetAutoReader);
        EventDispatcher.Instance.UnsubscribeC("dsv", ShowHeaderIfStoryScreen);
        EventDispatcher.Instance.UnsubscribeC("Steps", StopAutoReaderIfStory);
        EventDispatcher.Instance.UnsubscribeC(PopupGamePassSettingsManager.onPopupGamePassSettingsManagerClose, RefreshGamePassState);
        // The screen is popped only after every listed handler has been removed.
        ScreenStack.PopScreen();
    }

    /// <summary>
    /// Passes the account's current story to LoungeMappingGateReached, so the answer depends on
    /// which story Account.Instance2 reports at call time.
    /// </summary>
    private static bool IsLoungeMappingGateReached(int mappingIndex, int gateIndex)
    {
        return LoungeMappingGateReached(Account.Instance2.GetCurrentStory(), mappingIndex, gateIndex);
    }

    /// <summary>
    /// For each requested name, reads a value from the save body and writes it to the ink story
    /// variables. ResolveImportValue takes the name by ref, so the suffix tests below apply to the
    /// name it hands back. The lowercased name's ending picks the type, and the base name is cut at
    /// the first occurrence of that suffix in the name, ignoring case. For example, "Score_int" is
    /// stored as number variable "Score". Each name is handled on its own, and a missing or unknown
    /// one only logs.
    /// </summary>
    private void ImportInkVariables(StorySaveData saveData, List<string> variableNames)
    {
        for (int i = 0; i < variableNames.Count; i++)
        {
            string variableName = variableNames[i];
            string text = saveData.Body.FindSuffixedValue(ref variableName);
            if (text != null)
            {
                // With text "1", "Met_bool" sets flag "Met" to true. Any other text, such as "0"
                // or "true", sets it to false.
                if (variableName.ToLower().EndsWith(ValueKind._bool.ToString()))
                {
                    // Names the ink story does not declare are logged and skipped, so save data
                    // may carry more names than the story uses.
                    if (StoryVariables.HasVariableNonNull(variableName.Substring(0, variableName.IndexOf(ValueKind._bool.ToString(), StringComparison.OrdinalIgnoreCase))))
                    {
                        if (text.Equals("1"))
                        {
                            StoryVariables.SetFlagVariable(variableName.Substring(0, variableName.IndexOf(ValueKind._bool.ToString(), StringComparison.OrdinalIgnoreCase)), true);
                        }
                        else
                        {
                            StoryVariables.SetFlagVariable(variableName.Substring(0, variableName.IndexOf(ValueKind._bool.ToString(), StringComparison.OrdinalIgnoreCase)), false);
                        }
                    }
                    else
                    {
                        GameUtils.LogDebugIfOn("Warning. Import variable not found in ink file:" + variableName);
                    }
                }
                else if (variableName.ToLower().EndsWith(ValueKind._int.ToString()))
                {
                    if (StoryVariables.HasVariableNonNull(variableName.Substring(0, variableName.IndexOf(ValueKind._int.ToString(), StringComparison.OrdinalIgnoreCase))))
                    {
                        // Convert.ToInt32 throws on non-numeric text such as "12a", and no catch
                        // in this method handles it.
                        StoryVariables.SetNumberVariable(variableName.Substring(0, variableName.IndexOf(ValueKind._int.ToString(), StringComparison.OrdinalIgnoreCase)), Convert.ToInt32(text));
                    }
                    else
                    {
                        GameUtils.LogDebugIfOn("Warning. Import variable not found in ink file:" + variableName);
                    }
                }
                else if (variableName.ToLower().EndsWith(ValueKind._string.ToString()))
                {
                    if (StoryVariables.HasVariableNonNull(variableName.Substring(0, variableName.IndexOf(ValueKind._string.ToString(), StringComparison.OrdinalIgnoreCase))))
                    {
                        StoryVariables.SetTextVariable(variableName.Substring(0, variableName.IndexOf(ValueKind._string.ToString(), StringComparison.OrdinalIgnoreCase)), text);
                    }
                    else
                    {
                        GameUtils.LogDebugIfOn("Warning. Import variable not found in ink file:" + variableName);
                    }
                }
                else if (variableName.ToLower().EndsWith(ValueKind._list.ToString()))
                {
                    if (StoryVariables.HasVariableNonNull(variableName.Substring(0, variableName.IndexOf(ValueKind._list.ToString(), StringComparison.OrdinalIgnoreCase))))
                    {
                        // The raw saved text is passed unchanged as the items to add.
                        StoryVariables.AddItemsToListVariable(variableName.Substring(0, variableName.IndexOf(ValueKind._list.ToString(), StringComparison.OrdinalIgnoreCase)), text);
                    }
                    else
                    {
                        GameUtils.LogDebugIfOn("Warning. Import variable not found in ink file:" + variableName);
                    }
                }
                else
                {
                    // Names with none of the four suffixes are logged, and the loop moves on to
                    // the next name.
                    GameUtils.LogDebugIfOn("Error. Unknown import variable type:" + variableName);
                }
            }
            else
            {
                // A null value means the save has no entry for this name. It is logged as
                // non-critical and the variable keeps its current value.
                GameUtils.LogDebugIfOn("Warning. Import variable not found in save data:" + variableName + ". This is not critical.");
            }
        }
    }

    /// <summary>
    /// Looks up the lounge mapping source for the scene in the default mode. For each tier id that
    /// IsLoungeItemUnlocked rejects, it destroys that tier's frame-container bundle assets and
    /// removes the id from FreeChoiceIds and PurchasedChoiceIds. Tiers that are unlocked keep their
    /// assets and ids.
    /// </summary>
    public void UnloadStoryAssets(string sceneName)
    {
        try
        {
            // A null or empty scene name ends the method before any lookup.
            if (sceneName == null || sceneName.Length == 0)
            {
                return;
            }
            ShopOfferRules offerRules = AssetsManager.Instance2.lobbyDataAsset.GetLoader().FindMappingSource(sceneName, LoungeDataLoader.GetDefaultMode());
            if (offerRules == null)
            {
                return;
            }
            for (int i = 0; i < offerRules.TierIds.Count; i++)
            {
                if (!IsLoungeItemUnlocked(offerRules.TierIds[i], true))
                {
                    AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleFrameContainer, offerRules.TierIds[i]);
                    FreeChoiceIds.Remove(offerRules.TierIds[i]);
                    PurchasedChoiceIds.Remove(offerRules.TierIds[i]);
                }
            }
        }
        catch (Exception e)
        {
            GameUtils.LogExceptionWithPrefix(e);
        }
    }

    /// <summary>
    /// Empties both the current text and the current speaker on the body of the story that
    /// GetActiveStory2(-1) returns.
    /// </summary>
    private void ClearStoryText()
    {
        Account.Instance2.GetActiveStory2(-1).Body.SetPendingPopup("");
        Account.Instance2.GetActiveStory2(-1).Body.SetDisplayName("");
    }

    private void ResumeAudio()
    {
        AudioManager.SharedInstance.ResumeAll();
    }

    /// <summary>
    /// Turns every canvas in canvases back on, with no check of its current state.
    /// </summary>
    private void EnableCanvases()
    {
        for (int i = 0; i < canvases.Count; i++)
        {
            canvases[i].enabled = true;
        }
    }

    /// <summary>
    /// Walks every entry of every group in the category and returns true at the first one
    /// LoungeMappingListedInShopMode accepts. A category that is not found, one with no entries, or
    /// an exception (which is logged) all give false.
    /// </summary>
    public static bool AnyShopRowListedInShopMode(int categoryId)
    {
        try
        {
            LoungeGroup loungeGroup = AssetsManager.Instance2.lobbyDataAsset.GetLoader().GetCategoryAfterLoad(categoryId);
            if (loungeGroup == null)
            {
                return false;
            }
            for (int index2 = 0; index2 < loungeGroup.Categories.Count; ++index2)
            {
                for (int index3 = 0; index3 < loungeGroup.Categories[index2].Entries.Count; ++index3)
                {
                    if (LoungeMappingListedInShopMode(loungeGroup.Categories[index2].Entries[index3]))
                    {
                        return true;
                    }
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
    /// The rules apply in order. A revision below 1 is always allowed, and so is any item when
    /// there is no save. Next, if the save has an active mix list, the item is allowed only if that
    /// list holds its revision. Otherwise the revision must equal the save body's revision. For
    /// example, revision 3 passes with mix list [1, 3]; with no mix list and save revision 2, it
    /// fails.
    /// </summary>
    public static bool IsWardrobeItemAllowed(NameRegistry registry, StorySaveData saveData)
    {
        if (registry.Revision < 1)
        {
            return true;
        }
        if (saveData == null)
        {
            return true;
        }
        List<int> activeMixList = GetActiveWardrobeMixList(saveData);
        if (activeMixList != null)
        {
            return activeMixList.Contains(registry.Revision);
        }
        return registry.Revision == saveData.Body.Kind;
    }

    /// <summary>
    /// Stops the auto-advance and pending-dialog coroutines if they are running, and nulls both
    /// fields either way so later checks see them as idle. It then clears the loading state, hides
    /// the connecting animation, advances the last overlay entry, and resets the transition
    /// counters.
    /// </summary>
    private void CancelStoryLoad()
    {
        if (AutoAdvanceCoroutine != null)
        {
            StopCoroutine(AutoAdvanceCoroutine);
        }
        AutoAdvanceCoroutine = null;
        if (PendingDialogCoroutine != null)
        {
            StopCoroutine(PendingDialogCoroutine);
        }
        PendingDialogCoroutine = null;
        ResetLoadingAndHidePopup();
        CommonUserInterface.Instance.HideConnectingAnimation();
        ScreenOverlay.GetLastEntry().Advance(0f, 1);
        ResetTransitionCounters();
    }

    /// <summary>
    /// Both branches pass RequestEnergyConsume and ClearStoryState as the two button actions and
    /// differ only in texts, screen id and layout values. The first popup is chosen when
    /// chapterIndex is 0 and the story header index is a multiple of 7 (0, 7, 14, and so on). It is
    /// also chosen when the free-tea live event is active, or when the free-story live event is
    /// active for the anthology's first story.
    /// </summary>
    private void ShowStoryEntryPopup()
    {
        // The rating memory is reset before either popup is shown.
        StarRatingSelector.SetRatingMemoryD(false);
        if ((chapterIndex == 0 && storyHeader.index % 7 == 0) || LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeTea, -1, -1) || LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeStory, AssetLookup.GetFirstStoryIndex(anthology.header.index), -1))
        {
            CommonUserInterface.GetOrFindInstance().ShowGenericPopupWithTwoButtons(
                LocalizationManager2.Instance.GetText("amt"),
                LocalizationManager2.Instance.TranslateKey("OnLobbyStopFireworksEffect"),
                LocalizationManager2.Instance.GetText("errortitle"),
                LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("errortitle"),
                RequestEnergyConsume,
                ClearStoryState,
                UiScreenId.popupSocialJoinRequestVkontakte, 936f, 75);
            return;
        }
        CommonUserInterface.GetOrFindInstance().ShowTwoButtonPopupWithFirstAnalytics(
            LocalizationManager2.GetInstance().GetPlainFormattedText("OnChoiceExtendedPlayNewAmbient"),
            LocalizationManager2.CreateLoggedInstance().GetFormattedText("OnChoiceExtendedPanelSlideHidden"),
            LocalizationManager2.CreateLoggedInstance().GetPlainFormattedText("lang"),
            LocalizationManager2.CreateLoggedInstance().TranslateKey("InkUtils.ResolveCustomVariables(), breaking from infinite while loop, input is:"),
            RequestEnergyConsume,
            ClearStoryState,
            UiScreenId.popupChapterStart, 5f, 58);
    }

    /// <summary>
    /// Gives the fast-forward and auto-reader managers the same state, skipping either one whose
    /// reference is null.
    /// </summary>
    private void SetReaderModes(bool enabled)
    {
        if (fastForwardManager != null)
        {
            fastForwardManager.SetState(enabled);
        }
        if (autoReaderManager != null)
        {
            autoReaderManager.SetState(enabled);
        }
    }

    /// <summary>
    /// Acts only while the story screen is on top of ScreenStack. It resets the fast-forward state
    /// first and then activates the fast-forward manager's GameObject.
    /// </summary>
    private void OnStoryVideoEvent()
    {
        if (ScreenStack.PeekScreen() != UiScreenId.screenStory)
        {
            return;
        }
        ResetFastForwardState();
        if (fastForwardManager != null)
        {
            fastForwardManager.gameObject.SetActive(true);
        }
    }

    private void OnAvatarPanelRequested()
    {
        UpdateStorySceneData();
    }

    /// <summary>
    /// Shows a one-button popup built from three localized texts. No callback is attached.
    /// </summary>
    private void ShowPostEffectsNotice()
    {
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"),
            LocalizationManager2.Instance.GetLocalizedText("notifposteffects"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupSignInSuccess,
            0.2f, 28);
    }

    /// <summary>
    /// Does the same cleanup as CancelStoryLoad, except that it fades in with
    /// ActivatePendingScenesNow as the completion callback instead of advancing the overlay, and it
    /// leaves both coroutines running.
    /// </summary>
    private void FadeInAfterConnect()
    {
        ResetLoadingAndHidePopup();
        CommonUserInterface.Instance.HideConnectingAnimation();
        CommonUserInterface.Instance.GetFader().FadeIn(ActivatePendingScenesNow);
        ResetTransitionCounters();
    }

    /// <summary>
    /// Resends the premium choice request for the last choice step on the overlay. pendingChoice
    /// takes priority over alternatePremiumChoiceSet. The checkpoint of that step's entry indexes
    /// both the option list and the asset lookup, so checkpoint 2 sends option 2 and asset 2. The
    /// shared isLoadingStory flag goes with the request, and the result arrives through the success
    /// and exception callbacks.
    /// </summary>
    private void RetryPremiumChoice()
    {
        // With no choice step there is nothing to resend, so neither the connecting animation nor
        // a request is started.
        if (ScreenOverlay.FindLastChoiceStep() == null)
        {
            return;
        }
        if (pendingChoice != null)
        {
            CommonUserInterface.Instance.ShowConnectingAnimation(96);
            BackendOperationsManager.Instance2.RequestPremiumChoice(pendingChoice.ChoiceOptions[ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint()], storyHeader.index, Account.Instance2.GetActiveStory2(-1).Header.GetCurrentProgressIndex(), pendingChoice.GetAssetNameOrNone(ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint()), Account.Instance2.GetSaveSlotForStory(storyHeader.index), isLoadingStory, onBackendPremiumChoiceSuccess, onBackendPremiumChoiceException, false);
            return;
        }
        if (alternatePremiumChoiceSet != null)
        {
            CommonUserInterface.Instance.ShowConnectingAnimation(96);
            BackendOperationsManager.Instance2.RequestPremiumChoice(alternatePremiumChoiceSet.Options[ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint()], storyHeader.index, Account.Instance2.GetActiveStory2(-1).Header.GetCurrentProgressIndex(), alternatePremiumChoiceSet.GetAssetOrNone(ScreenOverlay.FindLastChoiceStep().GetStep().GetCheckpoint()), Account.Instance2.GetSaveSlotForStory(storyHeader.index), isLoadingStory, onBackendPremiumChoiceSuccess, onBackendPremiumChoiceException, false);
            return;
        }
        // Reached only when both choice sets are null. It logs, and no request is sent.
        GameUtils.LogDebugIfOn("OnBackendPremiumChoiceRetry() - invalid situation.");
    }

    /// <summary>
    /// Stores the position of "$CHAPTEND" in PendingSceneName. Both not found (-1) and found at
    /// position 0 become -1, so only a marker after the start counts; "intro$CHAPTEND" gives 5. An
    /// empty name keeps the earlier value. A null name throws on Length, and the exception is
    /// caught and logged. In every case the final check turns any value that is not positive into
    /// -1.
    /// </summary>
    private void FindChapterEndIndex()
    {
        try
        {
            if (PendingSceneName.Length > 0)
            {
                chapterEndIndex = PendingSceneName.IndexOf("$CHAPTEND");
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
        if (chapterEndIndex <= 0)
        {
            chapterEndIndex = -1;
        }
    }

    /// <summary>
    /// Logs any pending upsell and then opens the game passes popup. No story state is touched
    /// here.
    /// </summary>
    private void ResetStoryState()
    {
        SubscriptionUpsellTracker.LogPendingUpsell();
        ShowGamePassesPopup();
    }

    /// <summary>
    /// Adds the root and then each child subtree in child order, depth first. Inactive children are
    /// included. The list is appended to and never cleared, so pass an empty list to get only this
    /// hierarchy. The recursion goes as deep as the hierarchy does.
    /// </summary>
    public static void FindAllObjectsInChildren(GameObject root, List<GameObject> results)
    {
        results.Add(root);
        for (int i = 0; i < root.transform.childCount; i++)
        {
            FindAllObjectsInChildren(root.transform.GetChild(i).gameObject, results);
        }
    }

    /// <summary>
    /// Clears the ad-pending flag and sets isLoadingStory before ProcessPremiumChoice runs.
    /// RetryPremiumChoice passes the same isLoadingStory flag to its backend request.
    /// </summary>
    private void OnAssetBundleLoaded()
    {
        isAdPending = false;
        isLoadingStory = true;
        ProcessPremiumChoice();
    }
}
