/*
 * Drives the story scene's characters and lounge. It spawns non-player character portraits into
 * pooled render-texture slots, and it swaps a shown character for its replacement while carrying
 * over that character's last dialog step. It builds the lounge's outfit offers from the loaded
 * lobby data, filters them by the current anthology, and queues asset bundle downloads, returning
 * how many it queued. Other methods pause and resume the scene, apply custom fade layers, route an
 * energy shortage to a popup, and send the player's paid story choice to the backend. Most methods
 * read the active story through Account.Instance2.GetActiveStory2(-1) and share the on-screen and
 * answered entry lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class SceneStoryManager : MonoBehaviour
{
    /// <summary>
    /// Acquires a pooled render-texture slot under the character pivot and initializes its
    /// character with the active story's variant. It then starts the left-side appearance and the
    /// stepped emotion, and records the entry in AnsweredChoices under entryId. Returns the slot,
    /// or null when the scroll view check, the pool lookup or the slot acquisition fails, or when
    /// any step throws.
    /// </summary>
    private CharacterRenderTexturePool.CharacterSlot SpawnPooledNonPlayerCharacter(string npcId, string entryId, CharacterEmotion enterEmotion, CharacterEmotion leaveEmotion)
    {
        CharacterRenderTexturePool.CharacterSlot nonPlayerCharacterDraw = null;
        GameObject newNpcPrefabInstance = null;
        // Starts at a fixed value so the catch block has a number to compare even when the
        // exception comes before the real fade time is read below.
        float customFadeInTime = 353f;

        try
        {
            if (GameBalance.Instance.IsScrollViewZero())
            {
                return null;
            }

            // Stored in the field rather than a local so the catch block can release the slot
            // through it.
            characterRenderTexturePool = CharacterRenderTexturePool.GetInstance();
            if (null == characterRenderTexturePool)
            {
                return null;
            }

            RectTransform parentRect = this.nonPlayerCharacterPivot.GetComponent<RectTransform>();
            // The pivot's RectTransform is passed for both parameters.
            nonPlayerCharacterDraw = characterRenderTexturePool.AcquireNonPlayerCharacter(parentRect, parentRect);
            if (nonPlayerCharacterDraw == null)
            {
                return null;
            }

            newNpcPrefabInstance = nonPlayerCharacterDraw.RootObject;

            // Middle-left alignment goes with the appear-from-left animation started below.
            LayoutHelper.ApplyAlignment(newNpcPrefabInstance.GetComponent<RectTransform>(), GridAlignment.MiddleLeft);
            NonPlayerCharacterManager newNpcInstanceManager = nonPlayerCharacterDraw.NonPlayerCharacter;
            // The last argument is true here; ReplaceNonPlayerCharacter passes false when it
            // initializes its instance.
            newNpcInstanceManager.Initialize(npcId, Account.Instance2.GetActiveStory2(-1).Body.GetFilteredItems(), HorizontalDirection.right, true);

            ApplyChoiceTarget(npcId);

            // The static fade time is read before the appearance starts. Only a value above 595
            // becomes the appearance fade override: 700 sets it, 400 leaves it unset.
            customFadeInTime = NonPlayerCharacterManager.GetCustomFadeInTime();
            newNpcInstanceManager.AnimateAppearance(StoryTransitionType.animationStoryAppearFromLeft);

            if (customFadeInTime > 595f)
            {
                NonPlayerCharacterManager.SetCustomFadeInTime(customFadeInTime);
            }
            newNpcInstanceManager.SetEmotion(enterEmotion, PopupAppearMode.appearDelayed, leaveEmotion);

            // Adding the entry is the last step, so the entry is recorded only after every earlier
            // step succeeded. If any earlier step throws, nothing is added and the catch block
            // returns the slot.
            this.AnsweredChoices.Add(
                this.CreateCharacter(entryId, newNpcPrefabInstance)
            );

            return nonPlayerCharacterDraw;
        }
        catch (Exception e)
        {
            GameUtils.LogExceptionWithPrefix(e);
            // The slot goes back to the pool whenever both the pool and the slot were obtained
            // before the exception.
            bool foundDuplicateGameObjectInList = false;
            for (int i = 0; i < this.AnsweredChoices.Count; i++)
            {
                if (null != newNpcPrefabInstance && this.AnsweredChoices[i].Target == newNpcPrefabInstance)
                {
                    foundDuplicateGameObjectInList = false;
                    break;
                }
            }
            if (!foundDuplicateGameObjectInList)
            {
                if (null != this.characterRenderTexturePool && nonPlayerCharacterDraw != null)
                {
                    this.characterRenderTexturePool.ReleaseSlot(nonPlayerCharacterDraw);
                }
            }
            // Writes the earlier fade time back when it was above 800 and the static value has
            // since dropped to 100 or less. For example, a value of 900 read earlier and 50 now
            // restores 900.
            if (customFadeInTime > 800f && NonPlayerCharacterManager.GetCustomFadeInTime() <= 100f)
            {
                NonPlayerCharacterManager.SetCustomFadeInTime(customFadeInTime);
            }
            return null;
        }
    }

    /// <summary>
    /// Returns the active story's replacement id only when it is non-empty, differs from the input,
    /// and an asset for it is found under the episodic non-player-character path. Otherwise,
    /// including for null or empty input and on any exception, the input comes back unchanged. For
    /// example, with "a" mapped to "b", the result is "b" when b's asset exists and "a" when it
    /// does not.
    /// </summary>
    private string ResolveReplacementNpcId(string manifestPlaySoundEP)
    {
        try
        {
            if (manifestPlaySoundEP == null || manifestPlaySoundEP.Length == 0)
            {
                return manifestPlaySoundEP;
            }

            string manifestPlayerEP = Account.Instance2.GetActiveStory2(-1).Body.ResolveItemAlias(manifestPlaySoundEP);

            if (manifestPlayerEP == null || manifestPlayerEP.Length == 0 || manifestPlayerEP.Equals(manifestPlaySoundEP))
            {
                return manifestPlaySoundEP;
            }

            if (null == AssetLookup.FindStoryNpc(manifestPlayerEP, "/common/episodic/non-player-character/"))
            {
                return manifestPlaySoundEP;
            }

            return manifestPlayerEP;
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
            return manifestPlaySoundEP;
        }
    }

    private void SelectFullVersion()
    {
        // The sync state is changed before the analytics event and the restart popup, so the
        // restart prompt follows the new build variant.
        Account.Instance2.SetSyncState(BuildVariant.full);

        FirebaseAnalyticsManager.Instance.LogEvent(true, TelemetryEventCode.gmSelect.ToString(), ClientEventCode.gmFull.ToString(), AnalyticsEventId.gmLocSett.ToString(), false, false);

        this.ShowRestartPopup();
    }

    /// <summary>
    /// Resolves the key through the story's variables to a name. Returns true only if an
    /// environment whose GameObject has exactly that name is activeSelf, which holds even when a
    /// parent is inactive.
    /// </summary>
    private bool IsEnvironmentActive(string environmentKey)
    {
        string environmentName = this.storyProgress.Body.LookupText(environmentKey);

        for (int i = 0; i < this.environments.Count; i++)
        {
            if (this.environments[i].gameObject.name.Equals(environmentName) && this.environments[i].gameObject.activeSelf)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Lazy lookup: the bool cast is Unity's object check, so a destroyed instance also triggers a
    /// new FindObjectOfType search. If the scene has none, it logs and returns null.
    /// </summary>
    public static SceneStoryManager Current {
        get
        {
            if (!(bool)Instance)
            {
                Instance = FindObjectOfType(typeof(SceneStoryManager)) as SceneStoryManager;
                if (!(bool)Instance)
                {
                    GameUtils.LogDebugIfOn("There needs to be one active SceneStoryManager script on a GameObject in your scene.");
                }
            }

            return Instance;
        }
    }

    /// <summary>
    /// Returns the StoryChatManager of the first entry whose Label equals the active story's
    /// CurrentChatId. Returns null when no entry matches or when that entry's target has no such
    /// component.
    /// </summary>
    private StoryChatManager FindActiveStoryChat()
    {
        for (int i = 0; i < this.ActiveChatEntries.Count; i++)
        {
            if (this.ActiveChatEntries[i].Label.Equals(Account.Instance2.GetActiveStory2(-1).Body.LocaleName))
            {
                return this.ActiveChatEntries[i].Target.GetComponent<StoryChatManager>();
            }
        }
        return null;
    }

    /// <summary>
    /// Purchasing is initialized and the parallel-load flag reset before the loading UI is hidden.
    /// Only then does the coroutine wait for the lounge to become ready.
    /// </summary>
    private void FinishLoungeLoading()
    {
        PurchaseManagerBridge.Instance.GetPurchaseManager().Initialize();
        AssetsManager.Instance2.ResetForceNoParallelLoadOperations();
        CommonUserInterface.Instance.HideConnectingAnimation();
        this.ResetLoadingAndHidePopup();
        StartCoroutine(this.DelayedCompletionRoutine());
    }

    /// <summary>
    /// Does nothing without a button. Otherwise it hides the button when forced, or when the button
    /// reports a visibility time above 10. Hiding also clears storyStateTracker and resumes the
    /// video layers and audio.
    /// </summary>
    private void HideSaveCutsceneButton(bool forceHide)
    {
        if (null != this.saveCutsceneButton)
        {
            if (forceHide || this.saveCutsceneButton.GetVisibilityTime() > 10.000f)
            {
                this.storyStateTracker = null;
                this.saveCutsceneButton.Hide();
                this.ResumeVideoLayers();
                this.ResumeAudio();
            }
        }
    }

    /// <summary>
    /// Ownership is decided entirely by CardRepository.IsOwned.
    /// </summary>
    public static bool IsOfferOwned(ShopOfferRules offer)
    {
        return CardRepository.IsOwned(offer);
    }

    /// <summary>
    /// Freezes the scene: header events pause when a header exists, and canvases, cameras and the
    /// offscreen character render are switched off. The purchasing view is then filtered to energy
    /// and locked. ResumeVideoLayers and ResumeAudio in HideSaveCutsceneButton are the
    /// counterparts.
    /// </summary>
    public void PauseStory()
    {
        if (null != storyInterfaceHeaderManager)
        {
            storyInterfaceHeaderManager.PauseEvents();
        }

        this.DisableAllCanvases();
        this.DeactivateAllCameras();
        this.HideOffscreenCharacterRender();

        CommonUserInterface.GetOrFindInstance().GetPurchasingViewController().SetResourcesFilter(CurrencyType2.energy);

        CommonUserInterface.Instance.GetPurchasingViewManager().SetLocked(true);

        // Audio is paused only when PauseVideoLayers reports true.
        if (this.PauseVideoLayers())
        {
            this.PauseAllAudio();
        }

        ApplicationFocusManager.ResetToDisabled();
    }

    /// <summary>
    /// Swaps an on-screen character for the one named by its last dialog step, resolved through
    /// ResolveEnvironmentId, and keeps the entry's label. The step's emotions are resolved through
    /// story variables and then parsed. The old on-screen entry and any answered entry with the
    /// same label leave their lists before the spawn. Both are queued for deletion at the end even
    /// if the spawn throws.
    /// </summary>
    private void ReplaceNonPlayerCharacter(BundleViewHolder currentNpcEntry)
    {
        NonPlayerCharacterManager oldNonPlayerCharacterManager = currentNpcEntry.Target.GetComponent<NonPlayerCharacterManager>();

        AcompStep oldLastDialogStep = oldNonPlayerCharacterManager.GetLastDialogStep();

        string originalNpcInformation = currentNpcEntry.Label;
        string newNpcId = this.ResolveEnvironmentId(oldLastDialogStep.NpcId);
        CharacterEmotion newEnterEmotion = LocalizationTextParser.ParseExpressionByName(this.storyProgress.Body.LookupText(oldLastDialogStep.EnterEmotion));
        CharacterEmotion newLeaveEmotion = LocalizationTextParser.ParseExpressionByName(this.storyProgress.Body.LookupText(oldLastDialogStep.LeaveEmotion));

        PromoteLoungeNpcAssetToChapterLifetime(newNpcId);

        List<BundleViewHolder> hotspotsToCleanCurrentNpcs = new List<BundleViewHolder>();
        hotspotsToCleanCurrentNpcs.Add(currentNpcEntry);
        this.ChoicesOnScreen.Remove(currentNpcEntry);

        List<BundleViewHolder> hotspotsToCleanDisappearingNpcs = new List<BundleViewHolder>();
        // Looked up before the spawn, so it finds the earlier answered entry. The catch block
        // repeats the lookup by the same label to remove whatever entry is left after a failed
        // spawn.
        BundleViewHolder newDisappearNPCEntry = this.FindChatEntry(originalNpcInformation);
        if (newDisappearNPCEntry != null)
        {
            hotspotsToCleanDisappearingNpcs.Add(newDisappearNPCEntry);
            this.AnsweredChoices.Remove(newDisappearNPCEntry);
        }

        CharacterRenderTexturePool.CharacterSlot newNonPlayerCharacterDraw = null;
        GameObject newNpcPrefabInstance = null;

        try
        {
            // Besides the pooled slot, a separate prefab instance is created, aligned bottom-right
            // under the pivot and initialized. It is hidden below whenever a slot was returned.
            newNonPlayerCharacterDraw = this.SpawnNonPlayerCharacter(newNpcId, originalNpcInformation, newEnterEmotion, newLeaveEmotion);
            newNpcPrefabInstance = GameObject.Instantiate(AssetsManager.Instance2.nonPlayerCharacterPrefab);
            LayoutHelper.ApplyAlignment(newNpcPrefabInstance.GetComponent<RectTransform>(), GridAlignment.BottomRight);
            newNpcPrefabInstance.transform.SetParent(this.nonPlayerCharacterPivot.transform, false);

            NonPlayerCharacterManager newNpcInstanceManager = newNpcPrefabInstance.GetComponent<NonPlayerCharacterManager>();
            newNpcInstanceManager.Initialize(newNpcId, Account.Instance2.GetActiveStory2(-1).Body.GetFilteredItems(), HorizontalDirection.right, false);

            ApplyChoiceTarget(newNpcId);
            newNpcInstanceManager.AnimateAppearance(StoryTransitionType.animationStoryAppearFromRight);
            newNpcInstanceManager.SetEmotion(newEnterEmotion, PopupAppearMode.appearDelayed, newLeaveEmotion);
            newNpcInstanceManager.RecordLineEmotion(newEnterEmotion, newLeaveEmotion);

            // If the old character's dialogs were destroyed by a step, the new one only receives
            // the step and the marker. Otherwise the dialog is shown again with the appear
            // animation.
            if (oldNonPlayerCharacterManager.DialogsDestroyedByStep())
            {
                newNpcInstanceManager.SetLastDialogStep(oldLastDialogStep);
                newNpcInstanceManager.MarkDialogsDestroyedByStep();
            }
            else
            {
                newNpcInstanceManager.ShowDialog(this.dialogNonPlayerCharacterPrefab, oldLastDialogStep, AnimationPhase.animationAppear);
            }

            // The new entry takes the original label, so later lookups by that label find the
            // replacement.
            this.ChoicesOnScreen.Add(
                this.CreateCharacter(originalNpcInformation, newNpcPrefabInstance)
            );

            if (newNonPlayerCharacterDraw != null)
            {
                newNpcInstanceManager.SetVisibility(false);
            }
        }
        catch (Exception e)
        {
            // Destroys the new instance. If a slot was obtained, it also removes and destroys the
            // answered entry under the label and returns the slot to the pool. Execution then
            // continues, so the old character is still hidden and deleted.
            GameUtils.LogException3(e);
            if (null != newNpcPrefabInstance)
            {
                GameObject.Destroy(newNpcPrefabInstance);
            }
            if (newNonPlayerCharacterDraw != null)
            {
                BundleViewHolder foundNpc = this.FindChatEntry(originalNpcInformation);
                if (foundNpc != null)
                {
                    this.AnsweredChoices.Remove(foundNpc);
                    if (null != foundNpc.Target)
                    {
                        GameObject.Destroy(foundNpc.Target);
                    }
                }
                if (null != this.characterRenderTexturePool)
                {
                    this.characterRenderTexturePool.ReleaseSlot(newNonPlayerCharacterDraw);
                }
            }
        }

        // The old character and its dialogs are hidden at once; the objects themselves are
        // destroyed later by the coroutines.
        oldNonPlayerCharacterManager.HideDialogsAtOnce();
        oldNonPlayerCharacterManager.HideAtOnce();

        if (newDisappearNPCEntry != null && null != newDisappearNPCEntry.Target)
        {
            NonPlayerCharacterManager disappearingNpcInstanceManager = newDisappearNPCEntry.Target.GetComponent<NonPlayerCharacterManager>();
            if (null != disappearingNpcInstanceManager)
            {
                disappearingNpcInstanceManager.HideAtOnce();
            }
        }

        StartCoroutine(DeleteObjectsIterator(hotspotsToCleanCurrentNpcs));
        if (hotspotsToCleanDisappearingNpcs.Count > 0)
        {
            // The disappearing entry goes to DeleteObjectsRoutine, a different routine from the
            // one used for the current entry, and only when that entry was found.
            StartCoroutine(this.DeleteObjectsRoutine(hotspotsToCleanDisappearingNpcs));
        }

        // Set to the new id even when the spawn failed.
        EmotionLoopManager.SetCurrentLoopFrame(newNpcId);
    }

    /// <summary>
    /// Returns true for a null or empty reference. A numeric reference is treated as an event index
    /// for the hub screen, and that event's Label becomes the id; a missing event returns true. The
    /// character is available if the id is unlocked in the active story, if the dash flag is not
    /// set, or if the id is unlocked in the default hub. Any exception also returns true.
    /// </summary>
    private bool IsNonPlayerCharacterAvailable(string npcReference)
    {
        try
        {
            if (npcReference == null || npcReference.Length == 0)
            {
                return true;
            }

            string npcId = npcReference;
            int npcIndex = -1;
            if (int.TryParse(npcReference, out npcIndex))
            {
                ShopOfferRules npcData = AssetsManager.Instance2.lobbyDataAsset.GetLoader().FindEventById2(npcIndex, LoungeDataLoader.GetHubScreenIndex());
                if (npcData == null)
                {
                    GameUtils.LogDebugIfEnabled("OnRestartChapterUpsellGetPassPositive" + npcIndex.ToString() + "OnBackendGetPublicProfileException");
                    return true;
                }
                npcId = npcData.Label;
            }

            bool isLocked = true;
            for (int ice = 0; ice < Account.Instance2.GetActiveStory2(-1).Body.LobbyAssetNames.Count; ice++)
            {
                if (npcId.Equals(Account.Instance2.GetActiveStory2(-1).Body.LobbyAssetNames[ice]))
                {
                    isLocked = false;
                    break;
                }
            }
            // For example, "12" maps to event 12 with Label "x". The result is false only if x is
            // not in UnlockedNpcIds, the dash flag is set, and x is not unlocked in the default
            // hub.
            return (!isLocked || !GameBalance.Instance.IsDashFlagSet() || AssetsManager.Instance2.lobbyDataAsset.GetLoader().IsUnlockedInHub(npcId, LoungeDataLoader.GetDefaultHubIndex()));
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
            return true;
        }
    }

    private void ResumeVideoLayers()
    {
        for (int i = 0; i < this.environmentLayers.Count; i++)
        {
            // Only active layers whose name contains "layervideo" are resumed; names containing
            // "loop" are skipped.
            if (null != this.environmentLayers[i] && this.environmentLayers[i].gameObject.name.Contains("layervideo") && !this.environmentLayers[i].gameObject.name.Contains("loop") && this.environmentLayers[i].gameObject.activeSelf)
            {
                this.environmentLayers[i].ResumeVideoIfPaused();
            }
        }
    }

    private void StartUndoRewind()
    {
        StartCoroutine(this.StoryExitRoutine(true, false));
    }

    /// <summary>
    /// Rebuilds the three premium choice lists from scratch out of the anthology category of the
    /// loaded lobby data, and returns 0 when that category is absent. The returned count covers the
    /// look bundles, the wardrobe music downloads and the static object bundles that were queued.
    /// Animation bundle counts go to pendingAssetCount instead.
    /// </summary>
    private int QueueLoungeLookPackDownloads()
    {
        int retCount = 0;
        this.PremiumChoiceIds.Clear();
        this.PremiumChoiceLabels.Clear();
        this.PremiumChoiceEntries.Clear();

        LoungeGroup loungeLookPackAnthologies = AssetsManager.Instance2.lobbyDataAsset.GetLoader().GetCategoryAfterLoad(StoryInterfaceHeaderManager.anthologyIndex);

        if (null == loungeLookPackAnthologies)
        {
            return 0;
        }

        // Holds the category indexes of categories that offered at least one look. Only static
        // objects in these categories are handled in the second loop.
        List<int> unlockedAnthologyAssetIndexes = new List<int>();

        for (int nen = 0; nen < loungeLookPackAnthologies.Categories.Count; nen++)
        {
            if (IsLoungeCharacterInWardrobe(loungeLookPackAnthologies.Categories[nen]))//We check Look category
            {
                bool unlockedAnthologyAssets = false;
                // Each wardrobe category becomes one LoungeCharacter. It is kept only if at least
                // one of its mappings passes the checks below.
                LoungeCharacter lookCategoryManifest = new LoungeCharacter();
                lookCategoryManifest.Name = loungeLookPackAnthologies.Categories[nen].Name;
                lookCategoryManifest.EnvironmentIndex = loungeLookPackAnthologies.Categories[nen].CategoryIndex;
                for (int lookCategoryObjectIndex = 0; lookCategoryObjectIndex < loungeLookPackAnthologies.Categories[nen].Mappings.Count; lookCategoryObjectIndex++)//We iterate look objects inside Look category
                {
                    if (IsMappingEligible(loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex]))//We check if Look object is Look
                    {
                        // True when the look's asset is found under "chapters/". A look is
                        // considered when it has a positive BaseAmount or that asset exists.
                        bool alreadyPurchased = null != AssetLookup.FindStoryNpc(loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex].Label, "chapters/");
                        if (loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex].BaseAmount > 0 || alreadyPurchased)
                        {
                            // Hide looks whose story family is not offered in the current anthology.
                            if (!alreadyPurchased && loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex].BaseAmount > 0)
                            {
                                // A look without the asset whose BaseAmount is not among the
                                // anthology's available stories is skipped, with no manifest and
                                // no download; so is every such look when there is no anthology.
                                // For example, BaseAmount 7 with available stories {3, 5} is
                                // skipped.
                                if (this.anthology == null || !this.anthology.header.availableStories.Contains(loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex].BaseAmount))
                                {
                                    GameUtils.LogDebugIfEnabled("[Lounge] look pack eps:" + loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex].BaseAmount.ToString() + " is OUTSIDE the anthology's published story family - look not offered: " + loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex].Label);
                                    continue;
                                }
                            }

                            unlockedAnthologyAssets = true;
                            // Copies the mapping's fields into the offer and keeps the mapping
                            // itself in Mode. Cursor and Rank are computed against the current
                            // server time.
                            SessionState lookManifest = new SessionState();
                            lookManifest.PrimaryLabel = loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex].Label;
                            lookManifest.SecondaryLabel = loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex].ProductId;
                            lookManifest.Description = loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex].Headline;
                            lookManifest.Identifier = loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex].Description;
                            lookManifest.IsActive = loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex].IsHighlighted;
                            lookManifest.Level = loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex].SortOrder;
                            lookManifest.Score = loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex].MaxPurchases;
                            lookManifest.IsLocked = LoungeMappingIsLockedPreview(loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex]);
                            lookManifest.SelectedSlot = loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex].SlotIndex;
                            lookManifest.Priority = loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex].StartDay;
                            lookManifest.Quantity = loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex].EndDay;
                            lookManifest.IsVisible = loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex].HasAnyOwnership();
                            lookManifest.TargetSlot = loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex].OwnedCount;
                            lookManifest.Kind = loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex].Tier;
                            lookManifest.Category = loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex].Currency;
                            lookManifest.Notes = loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex].PriceCode;
                            lookManifest.Index = loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex].CooldownHours;
                            lookManifest.Cursor = loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex].GetDiscountedCountRuleFifteen(Account.Instance2.GetServerTime());
                            lookManifest.Rank = loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex].GetDiscountCountRuleTwenty(Account.Instance2.GetServerTime());
                            lookManifest.Total = loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex].RepeatCount;
                            lookManifest.Anchor = loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex].MinOwned;
                            lookManifest.IsEnabled = loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex].IsActive;
                            lookManifest.Mode = loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex];

                            lookCategoryManifest.Looks.Add(lookManifest);
                            this.pendingAssetCount += this.QueueNpcAnimationBundles(loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex]);

                            if (!alreadyPurchased)//Look not already downloaded
                            {
                                // BaseAmount and BonusAmount identify the bundle to fetch, under
                                // the lounge checkpoint index. Each queued bundle adds one to the
                                // return count.
                                AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPack, loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex].BaseAmount, loungeLookPackAnthologies.Categories[nen].Mappings[lookCategoryObjectIndex].BonusAmount, DownloadAction.startDownloadAndProceed, false, true, false, null, LOUNGE_ASSETS_CHECKPOINT_INDEX, false, "", false, false);
                                retCount++;
                            }
                        }
                    }
                }
                if (unlockedAnthologyAssets)
                {
                    this.PremiumChoiceEntries.Add(lookCategoryManifest);
                    int lookCategoryIndex = loungeLookPackAnthologies.Categories[nen].CategoryIndex;
                    // A negative category index falls back to the current story's CategoryIndex,
                    // so -1 becomes that story's index. Duplicate indexes are stored once.
                    if (lookCategoryIndex < 0)
                    {
                        lookCategoryIndex = Account.Instance2.ResolveCurrentStory().Body.Kind;
                    }
                    if (!unlockedAnthologyAssetIndexes.Contains(lookCategoryIndex))
                    {
                        unlockedAnthologyAssetIndexes.Add(lookCategoryIndex);
                    }
                }
            }
        }

        for (int nen = 0; nen < loungeLookPackAnthologies.Counters.Count; nen++)//We iterate look static objects inside static objects category
        {
            if (unlockedAnthologyAssetIndexes.Contains(loungeLookPackAnthologies.Counters[nen].FirstCounter))
            {
                retCount += this.QueueWardrobeMusicDownload(loungeLookPackAnthologies.Counters[nen]);
                this.PremiumChoiceIds.Add(loungeLookPackAnthologies.Counters[nen].FirstCounter);
                this.PremiumChoiceLabels.Add(loungeLookPackAnthologies.Counters[nen].LabelText);
                // The bundle is queued only when no environment object with that name exists and
                // BundleIndex is positive. Any wardrobe music count is added to the return value
                // first.
                if (null == this.FindEnvironmentObject(loungeLookPackAnthologies.Counters[nen].LabelText) && loungeLookPackAnthologies.Counters[nen].SecondCounter > 0)
                {
                    AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPack, loungeLookPackAnthologies.Counters[nen].SecondCounter, loungeLookPackAnthologies.Counters[nen].ThirdCounter, DownloadAction.startDownloadAndProceed, false, true, false, null, LOUNGE_ASSETS_CHECKPOINT_INDEX, false, "", false, false);
                    retCount++;
                }
            }
        }

        return retCount;
    }

    private void ResetCharacterSlots()
    {
        // Replaces the array with seven new counters set to zero.
        this.characterSlots = new SafeCounter[7];
        for (int it = 0; it < 7; it++)
        {
            this.characterSlots[it] = new SafeCounter(0);
        }
    }

    /// <summary>
    /// Does nothing without an anthology or when it has no custom faders. An index of 2 or more
    /// applies that fader, with the asset found by its assetIndex, to every fade layer, but only if
    /// the fader is defined; an undefined one leaves the layers as they are. An index below 2
    /// clears every layer. For example, 3 with a defined fader sets it on every layer, and 1 clears
    /// them all.
    /// </summary>
    private void ApplyCustomFaders(int faderIndex)
    {
        try
        {
            if (null != this.anthology && this.anthology.header.HasCustomFaders())
            {
                if (faderIndex >= 2)
                {
                    if (this.anthology.header.GetCustomFader(faderIndex) != null)
                    {
                        for (int mc = 0; mc < fadeLayers.Count; mc++)
                        {
                            fadeLayers[mc].SetCustomFader(AssetLookup.FindCustomFader(this.anthology.header.GetCustomFader(faderIndex).assetIndex), this.anthology.header.GetCustomFader(faderIndex));
                        }
                    }
                }
                else
                {
                    for (int id = 0; id < fadeLayers.Count; id++)
                    {
                        fadeLayers[id].SetCustomFader(null, null);
                    }
                }
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    private void CheckEnergyAndStartLounge()
    {
        // A negative backend result means the energy check failed. The connecting animation is
        // hidden and a two-button popup shows that result; its callbacks go to the get-more
        // handler and to RefreshLoungeState. Zero or more proceeds straight to lounge setup.
        if (SceneStoryManager.consumeEnergyBackendOperationResult < 0)
        {
            CommonUserInterface.Instance.HideConnectingAnimation();
            CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("areyousurerestartnotea"), LocalizationManager2.Instance.GetLocalizedText("yes"), this.OnPopupNotEnoughEnergyOrHardCurrencyGetMore, this.RefreshLoungeState, UiScreenId.popupNotEnoughHardCurrency, 0f, 28).ShowEnergy(SceneStoryManager.consumeEnergyBackendOperationResult);
        } 
        else
        {
            this.StartLoungeSetup();
        }
    }

    /// <summary>
    /// Reads the pending character id, resolves it, and returns early when either value is empty.
    /// Each ChoiceHistory entry with a target and a manager is skipped in four cases: it IsEqual to
    /// the id and variant while IsLoungeUnchanged is false; it has that id while
    /// AlwaysLoungeChanged is false; it has faded out by a step; or the id has no asset under the
    /// non-player-character path. Every remaining entry is respawned, and exceptions are only
    /// logged.
    /// </summary>
    private void ReplaceDisappearingNpcs()
    {
        try
        {
            StorySaveData _ = Account.Instance2.GetActiveStory2(-1);
            if (_ == null || _.Body.AvatarId == null || _.Body.AvatarId.Length == 0)
            {
                return;
            }
            string manifestEP = this.ResolveEnvironmentId(_.Body.AvatarId);
            if (manifestEP == null || manifestEP.Length == 0)
            {
                return;
            }

            List<BundleViewHolder> hotspotsToClean = new List<BundleViewHolder>();
            for (int lm = 0; lm < this.ChoiceHistory.Count; lm++)
            {
                if (this.ChoiceHistory[lm] == null)
                {
                    continue;
                }
                if (null == this.ChoiceHistory[lm].Target)
                {
                    continue;
                }
                NonPlayerCharacterManager nonPlayerCharacterManager = this.ChoiceHistory[lm].Target.GetComponent<NonPlayerCharacterManager>();
                if (null == nonPlayerCharacterManager)
                {
                    continue;
                }
                if (nonPlayerCharacterManager.IsEqual(manifestEP, _.Body.GetFilteredItems()) && !nonPlayerCharacterManager.EffectiveLoungePropsChanged())
                {
                    continue;
                }
                if (nonPlayerCharacterManager.GetNpcId() != null && nonPlayerCharacterManager.GetNpcId().Equals(manifestEP) && !nonPlayerCharacterManager.EffectiveLoungePropsChanged())
                {
                    continue;
                }
                if (nonPlayerCharacterManager.FadedOutByStep())
                {
                    continue;
                }
                if (null == AssetLookup.FindStoryNpc(manifestEP, "/common/non-player-character/"))
                {
                    continue;
                }
                hotspotsToClean.Add(this.ChoiceHistory[lm]);
            }

            // Entries are collected first, so the spawn calls run only after the scan is finished.
            for (int boy = 0; boy < hotspotsToClean.Count; boy++)
            {
                this.SpawnNpcRenderTexture(hotspotsToClean[boy], manifestEP);
            }
        }
        catch (Exception e)
        {
            GameUtils.LogExceptionWithPrefix(e);
        }
    }

    private void RefreshStoryChat()
    {
        // Refreshes only when CutsceneStep.DefaultOrder is 1, a chat prefab is set, and the active
        // story has a chat session.
        if (CutsceneStep.DefaultOrder == 1 && null != storyChatPrefab && Account.Instance2.GetActiveStory2(-1).Body.GetActivePack() != null)
        {
            Account.Instance2.GetActiveStory2(-1).Body.GetActivePack().CommitPending();
        }
    }

    /// <summary>
    /// Returns when no choice step exists. pendingChoice takes precedence over
    /// alternatePremiumChoiceSet. The option and asset are picked by the checkpoints of different
    /// overlay steps, and the two branches also differ in their chapter value, strings, callback
    /// and final flag. When neither set exists, only a debug line is logged and nothing is sent.
    /// </summary>
    private void ConfirmPremiumChoice()
    {
        if (this.ScreenOverlay.FindLastChoiceStep() == null)
        {
            return;
        }
        if (this.pendingChoice != null)
        {
            CommonUserInterface.Instance.ShowConnectingAnimation(82);
            BackendOperationsManager.Instance2.RequestSendCardAsGift(
                this.pendingChoice.ChoiceOptions[this.ScreenOverlay.FindLastNonNegativeStep().GetStep().GetCheckpoint()],
                this.storyHeader.index,
                Account.Instance2.GetActiveStory2(-1).Header.GetCurrentProgressIndex(),
                this.pendingChoice.GetAssetNameOrNone(this.ScreenOverlay.FindFireEntry().GetStep().GetCheckpoint()),
                Account.Instance2.GetSaveSlotForStory(this.storyHeader.index),
                this.isLoadingStory,
                "confirmtitle",
                "sfxsparklesbundles",
                false
            );
        }
        else if (this.alternatePremiumChoiceSet != null)
        {
            CommonUserInterface.GetOrFindInstance().ShowConnectingAnimationShadowHint(46);
            BackendOperationsManager.Instance2.RequestSendCardAsGift(
                this.alternatePremiumChoiceSet.Options[this.ScreenOverlay.FindFireEntry().GetStep().GetCheckpoint()],
                this.storyHeader.index,
                Account.Instance2.GetActiveStory2(-1).Header.GetCurrentProgressIndex(),
                this.alternatePremiumChoiceSet.GetAssetOrNone(this.ScreenOverlay.FindLastFireableEntry().GetStep().GetCheckpoint()),
                Account.Instance2.GetSaveSlotForStory(this.storyHeader.index),
                this.isLoadingStory,
                "",
                onStoryChoiceClick,
                true
            );
        }
        else
        {
            GameUtils.LogDebugLineIfEnabled("prw");
        }
    }

    /// <summary>
    /// Clears isAdPending and hides the connecting animation before showing a one-button error
    /// popup. Its message ends with the device id in parentheses, as in "text (id)", and its button
    /// calls RetryPremiumChoice.
    /// </summary>
    private void ShowPremiumChoiceErrorPopup()
    {
        this.isAdPending = false;
        CommonUserInterface.Instance.HideConnectingAnimation();
        
        CommonUserInterface.Instance.ShowGenericPopupOneOverride(
            LocalizationManager2.Instance.GetLocalizedText("errortitle"),
            LocalizationManager2.Instance.GetLocalizedText("app42error") + " (" + Account.Instance2.DeviceId + ")",
            LocalizationManager2.Instance.GetLocalizedText("retry"),
            this.RetryPremiumChoice, UiScreenId.popupBackendError, 0f, 28
        );
    }
}
