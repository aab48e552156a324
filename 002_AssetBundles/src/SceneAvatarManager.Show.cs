/*
 * Runs the avatar wardrobe screen. Show sets the cameras, the anthology header, the environment,
 * the wardrobe settings and the item id lists, then builds the avatar. Scrolling, collection
 * selection and backend responses later rework that state. The methods share anthologyHeader,
 * wardrobeSettings, selectedAvatarCollection and the allowed id lists, so Show has to run before
 * the others; ResetCustomFader, for one, reads anthologyHeader without a null check. Much of the
 * logic branches on whether ScreenStack.PopScreenReturnPrevious() reports the story or the lobby
 * screen, so the same call acts differently depending on where the wardrobe was opened from.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
public partial class SceneAvatarManager : MonoBehaviour
{
    /// <summary>
    /// Returns true if any included or excluded asset id in the metadata, for face, hair, clothes
    /// or trinket, is also in the same category of the scope. For example, metadata that includes
    /// hair "h2", checked against a scope holding hair "h2", gives true. The loops never stop
    /// early, so every id is scanned, but the result is the same. Categories whose id arrays are
    /// null are skipped.
    /// </summary>
    bool HasMatchingScopeItem(AvatarSaveData _metadata, AvatarSaveData _scope)
    {
        bool rc = false;
        AvatarPartSlot[] allowedCategories = new AvatarPartSlot[] { AvatarPartSlot.face, AvatarPartSlot.hair, AvatarPartSlot.clothes, AvatarPartSlot.trinket };
        for (int i = 0; i < allowedCategories.Length; i++) {
            JSONArray includedAssetIDs = (JSONArray)_metadata.GetOwnedIds(allowedCategories[i]);
            if (null != includedAssetIDs) {
                for (int j = 0; j < includedAssetIDs.Count; j++) {
                    if (_scope.ContainsAssetIDInCategory(allowedCategories[i], includedAssetIDs[j].Value))
                    {
                        rc = true;
                    }
                }
            }
            JSONArray excludedAssetIDs = (JSONArray)_metadata.GetPendingIds(allowedCategories[i]);
            if (null != excludedAssetIDs) {
                for (int j = 0; j < excludedAssetIDs.Count; j++) {
                    if (_scope.ContainsAssetIDInCategory(allowedCategories[i], excludedAssetIDs[j].Value))
                    {
                        rc = true;
                    }
                }
            }
        }
        return rc;
    }

    /// <summary>
    /// Shows or hides both the untagged effects and the "blur" effects, following IsPostEnabled.
    /// When imageEffects is null, nothing happens on either path.
    /// </summary>
    void RefreshImageEffects()
    {
        if (IsPostEnabled()) {
            if (null != imageEffects) {
                imageEffects.ShowAllEffectsWithTag("");
                imageEffects.ShowAllEffectsWithTag("blur");
            }
        } else {
            if (null != imageEffects) {
                imageEffects.HideAllEffectsWithTag("");
                imageEffects.HideAllEffectsWithTag("blur");
            }
        }
    }

    /// <summary>
    /// Adds 69 to the account bucket, then reselects the pending avatar collection.
    /// </summary>
    void ReturnToLobby()
    {
        Account.Instance2.AddToBucket(69);
        ReselectPendingAvatarCollection();
    }

    /// <summary>
    /// When the header has extra wardrobe settings, the per-wardrobe wardrobeSettings decides, and
    /// null settings give false. Otherwise the header's own customization type decides. A null
    /// header always gives false.
    /// </summary>
    bool IsAutoSuffixSyncActive()
    {
        if (null == anthologyHeader) {
            return false;
        }
        if (anthologyHeader.HasExtraWardrobeSettings() && null != wardrobeSettings && wardrobeSettings.avatarCustomizationType == AvatarCustomizationMode.avatarCustomizationAutoSuffixAndSync) {
            return true;
        }
        if (!anthologyHeader.HasExtraWardrobeSettings() && anthologyHeader.avatarCustomizationType == AvatarCustomizationMode.avatarCustomizationAutoSuffixAndSync) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Marks the collections view as open and not busy, then clears the collection state before the
    /// fade-in starts.
    /// </summary>
    void BeginCollectionsLoad(bool enterStory)
    {
        isAvatarCollectionsOpen = true;
        isBusy = false;
        FadeOutAvatarCollectionsPanel(false);
        ClearCollectionState();
        try {
            // Avatar data is pushed to player prefs only when not coming from the story. Any
            // exception is logged rather than rethrown, so the fade-in below still starts.
            if (ScreenStack.PopScreenReturnPrevious() != UiScreenId.screenStory) {
                LobbyTopMatchSelectorManager.InitializeInstance();
                if (LobbyTopMatchSelectorManager.InstanceInitialized()) {
                    LobbyTopMatchSelectorManager.Instance.UpdatePlayerPrefsWithAvatarData(true);
                }
            }
        } catch (Exception e) {
            GameUtils.LogException3(e);
        }
        // Entering a story delays the fade-in by 1.25 seconds; every other path fades in at once.
        if (enterStory) {
            StartCoroutine(FadeInAfterDelay(1.25f));
        } else {
            StartCoroutine(FadeInAfterDelay(0));
        }
    }

    /// <summary>
    /// Returns the custom fade time only when fader setting 1 exists and the time is positive.
    /// Otherwise it returns -1. For example, 0.8 gives 0.8, while 0 gives -1.
    /// ScrollWardrobePrevious passes the result to FadeInWithCustomFader.
    /// </summary>
    float GetWardrobeFadeTime()
    {
        if (null != anthologyHeader && anthologyHeader.LookUpFaderSetting(1) != null && wardrobeScrollCustomFadeInTime > 0) {
            return wardrobeScrollCustomFadeInTime;
        }
        return -1;
    }

    /// <summary>
    /// Index i runs over avatarCharacters but also reads characterRenderTextures, so that list must
    /// be at least as long. Slots that have a render texture go through ReleaseCharacterSlot. Other
    /// slots are torn down here. Both lists end up empty.
    /// </summary>
    void ClearAvatarCharacters()
    {
        for (int i = 0; i < avatarCharacters.Count; i++) {
            if (null != characterRenderTextures[i]) {
                ReleaseCharacterSlot(i);
            } else if (null != avatarCharacters[i]) {
                avatarCharacters[i].gameObject.SetActive(false);
                // Tweens on the CanvasGroup, the RectTransform and the component itself are killed
                // before Destroy, so no running tween is left aimed at a destroyed object.
                DOTween.Kill(avatarCharacters[i].GetComponent<CanvasGroup>());
                DOTween.Kill(avatarCharacters[i].GetComponent<RectTransform>());
                DOTween.Kill(avatarCharacters[i]);
                Destroy(avatarCharacters[i].gameObject);
            }
        }
        avatarCharacters.Clear();
        characterRenderTextures.Clear();
    }

    public void Show(List<string> _avatarIDs, List<string> _environmentIDs, List<string> _discoveredAssetIDs, List<string> _currentInventory, GameObject _environmentObject, bool _allowDiscard, bool _facialAnimationRequired, bool _avatarCollectionsEnabled, bool _reduceOpacityForCameraCapture)
    {
        // Clears collection filters, lists and flags from any earlier opening before the new state
        // is built.
        ResetCollectionsState();
        topPercent = -1;
        isAvatarCollectionsOpen = false;
        isBusy = false;
        DestroyPreviewObject();

        ApplicationFocusManager.Deactivate();
        // With reduced opacity for camera capture, the VFX back camera replaces the main UI2
        // camera. When either camera is missing, both are left untouched.
        if (null != cameraUI2 && null != cameraUI2VFXBack) {
            if (_reduceOpacityForCameraCapture) {
                cameraUI2.gameObject.SetActive(false);
                cameraUI2VFXBack.gameObject.SetActive(true);
            } else {
                cameraUI2.gameObject.SetActive(true);
                cameraUI2VFXBack.gameObject.SetActive(false);
            }
        }
        hasInitialized = true;

        // The header comes from the fallback slot's anthology index. If it is null, Show returns
        // here with hasInitialized already true and the cameras already switched, but before the
        // screen object is activated.
        anthologyHeader = AssetLookup.FindAnthologyHeaderForIndex(Account.Instance2.GetFallbackSlot().AnthologyIndex);
        if (null == anthologyHeader) {
            GameUtils.LogDebugIfOn("Show() failed - anthologyHeader is null.");
            return;
        }
        PlayerCharacterManager.SetCurrentAnthologyIndex(anthologyHeader.index);
        // The previous defaults asset is kept in previousAnthologyHeader before TransitionEffects
        // is pointed at this anthology.
        previousAnthologyHeader = TransitionEffects.DefaultsAsset;
        TransitionEffects.DefaultsAsset = anthologyHeader;

        TransitionEffects.ChoiceEffectName = "";
        TransitionEffects.AcknowledgeEffectName = "";

        isSceneLoading = _avatarCollectionsEnabled;
        if (ScreenStack.PopScreenReturnPrevious() == UiScreenId.screenStory) {
            PrepareAvatarPacks();
        }
        RefreshImageEffects();

        canDiscard = _facialAnimationRequired;

        // When discarding is allowed, the discard buttons are usable and opaque, the scroll offset
        // is 0, and the story header appears after one second through Invoke by name. Otherwise
        // the buttons are disabled, given alpha 0, and the scroll offset moves by
        // buttonPositiveOffsetWhenNegativeIsHidden.
        if (_allowDiscard) {
            wardrobeScrollOffset = 0;
            buttonDiscardHeader.interactable = true;
            buttonDiscardPanel.interactable = true;
            buttonDiscardPanel.image.color = new Color(1, 1, 1, 1);
            Invoke("ShowStoryInterfaceHeader", 1f);
        } else {
            wardrobeScrollOffset = buttonPositiveOffsetWhenNegativeIsHidden;
            buttonDiscardHeader.interactable = false;
            buttonDiscardPanel.interactable = false;
            buttonDiscardPanel.image.color = new Color(1, 1, 1, 0);
        }

        isAnimatingCharacters = false;
        SetSlidingPanelShown(true, false);
        CommonUserInterface.Instance.GetFader().FadeOut(null);

        environmentObject = _environmentObject;
        this.gameObject.SetActive(true);
        // A passed environment is reparented under environmentsPivot with local values kept. Its
        // old parent and active state are stored in activeEnvironmentTransform and
        // environmentWasActive. Without one, the default environment is used, unless there are at
        // least two custom wardrobes, in which case the collection page is shown instead.
        if (null != environmentObject) {
            activeEnvironmentTransform = environmentObject.transform.parent;
            environmentWasActive = environmentObject.activeSelf;
            environmentObject.transform.SetParent(environmentsPivot.transform, false);
            environmentObject.SetActive(true);
            defaultEnvironment.SetActive(false);
        } else {
            if (null != defaultEnvironmentCustomWardrobe && defaultEnvironmentCustomWardrobe.Count > 1) {
                defaultEnvironment.SetActive(false);
                UpdateActiveCollectionPage();
            } else {
                defaultEnvironment.SetActive(true);
            }
        }

        ClearAvatarSelections();
        SelectWardrobeForScreen();
        PlayAvatarMusic();

        // The incoming id lists are stored under these fields before LoadWardrobeItemIds and
        // InitializeAndBuildAvatar run. Note the pairing: the environment ids go into
        // pendingBodyAvatarIds.
        pendingBodyAvatarIds = _environmentIDs;
        defaultClothesFilters = _avatarIDs;
        defaultItemIds = _discoveredAssetIDs;
        overlayFilters = _currentInventory;
        LoadWardrobeItemIds();
        content.SetActive(true);
        InitializeAndBuildAvatar(false, false, 1);
        UpdateScrollButtonsInteractable();
        SocialStatsAvatarManager.dataIsReady = false;

        // Only from the lobby can a pending save be committed and social stats requested, and only
        // then are the wardrobe arrows turned on. From any other screen the arrows are hidden.
        // From the lobby with at most one wardrobe, the arrows keep their earlier state.
        if (ScreenStack.PopScreenReturnPrevious() == UiScreenId.screenLobby) {
            if (Account.Instance2.HasPendingSave() && !GameBalance.Instance.IsFdsmSet() && !GameBalance.Instance.IsBlankKeySet()) {
                Account.Instance2.CommitCurrentStory();
                bool isSceneAvatarCollectibleAndUnlockable = false;
                // An anthology counts as collectible and unlockable only if it syncs with a
                // prequel and both indices are zero or above. For example, prequelIndex -1 leaves
                // the flag false, so the social stats request is sent.
                if (anthologyHeader.syncWithPrequel && anthologyHeader.prequelIndex >= 0 && anthologyHeader.completedStoryIndexRequirement >= 0) {
                    isSceneAvatarCollectibleAndUnlockable = true;
                }
                if (!isSceneAvatarCollectibleAndUnlockable) {
                    BackendOperationsManager.Instance2.RequestGetSocialStatsAvatar(anthologyHeader.index, Account.Instance2.GetOrCreateRecord(anthologyHeader.index).CountAvatarVariants(), onSocialStatsAvatarScreenSuccess, onSocialStatsAvatarScreenException);
                }
            }
            if (null != defaultEnvironmentCustomWardrobe && defaultEnvironmentCustomWardrobe.Count > 1) {
                if (null != buttonWardrobeLeft) {
                    buttonWardrobeLeft.SetActive(true);
                }
                if (null != buttonWardrobeRight) {
                    buttonWardrobeRight.SetActive(true);
                }
            }
        } else {
            if (null != buttonWardrobeLeft) {
                buttonWardrobeLeft.SetActive(false);
            }
            if (null != buttonWardrobeRight) {
                buttonWardrobeRight.SetActive(false);
            }
        }

        // The current screen save is committed first. Then the collections interface is turned off
        // if there are pending changes or no collection settings, and reset otherwise.
        CommitSelection(GetCurrentScreenSave());
        if (HasPendingCollectionChanges() || !HasAvatarCollectionsSettings()) {
            DeactivateAvatarCollectionsInterface();
        } else {
            ResetAvatarCollectionsInterface();
        }
    }

    /// <summary>
    /// The tutorial popup appears only while story flag 63 is unset. Both its continue and close
    /// callbacks go to TrackAvatarScreenEvent.
    /// </summary>
    void ShowAvatarCollectionsTutorial()
    {
        if (!Account.Instance2.IsStoryFlagSet(63)) {
            CommonUserInterface.Instance.ShowGenericPopupOneOverrideWithCloseOverride(LocalizationManager2.Instance.GetLocalizedText("avatarcollectionstutor0title"), LocalizationManager2.Instance.GetLocalizedText("avatarcollectionstutor0body"), LocalizationManager2.Instance.GetLocalizedText("continue"), TrackAvatarScreenEvent, TrackAvatarScreenEvent, UiScreenId.popupSignInQuestion, 0.75f, 28);
        }
    }

    /// <summary>
    /// Writes each backend collection to "Collections/&lt;id&gt;" in persistent storage. Only if no
    /// write failed does it set the avatar slot value for the selected wardrobe.
    /// </summary>
    public void ProcessBackendGetAvatarCollectionsResponse(JSONArray _backendAvatarCollections)
    {
        // A response that arrives after the avatar screen is no longer on top is dropped, and the
        // awaiting flag is cleared. A null array is only logged and leaves the flag as it was.
        if (ScreenStack.PeekScreen() != UiScreenId.screenAvatar) {
            awaitingCollectionsResponse = false;
            return;
        }
        if (null == _backendAvatarCollections) {
            GameUtils.LogDebugIfOn("SceneAvatarManager.ProcessBackendGetAvatarCollectionsResponse(): null == _backendAvatarCollections");
            return;
        }
        try {
            AnthologySave anthologySave = Account.Instance2.FindAnthologyEntry(anthologyHeader.index);

            StorySaveData storySave = null;
            // storySave stays null unless the wardrobe was opened from the story.
            if (ScreenStack.PopScreenReturnPrevious() == UiScreenId.screenStory) {
                storySave = Account.Instance2.GetActiveStory2(-1);
            }

            bool allWriteSucceeded = true;
            for (int i = 0; i < _backendAvatarCollections.Count; i++) {
                JSONObject backendAvatarCollectionJO = (JSONObject)_backendAvatarCollections[i].AsObject;
                if (null != backendAvatarCollectionJO) {
                    // An entry missing any of the six scope keys is skipped. A skipped entry does
                    // not count as a failed write.
                    if (backendAvatarCollectionJO["ias"] == null || backendAvatarCollectionJO["aind"] == null || backendAvatarCollectionJO["avind"] == null || backendAvatarCollectionJO["sltind"] == null || backendAvatarCollectionJO["wind"] == null || backendAvatarCollectionJO["cind"] == null) {
                        GameUtils.LogDebugIfOn("SceneAvatarManager.ProcessBackendGetAvatarCollectionsResponse(): entry is missing scope fields, skipping");
                        continue;
                    }
                    AvatarSaveData metadata = new AvatarSaveData();
                    metadata.FromJson(backendAvatarCollectionJO);
                    // Ids listed in PendingNames are never written, because the && short-circuits,
                    // and they count as successes.
                    if (!Account.Instance2.PendingNames.Contains(metadata.GetFileName()) && !PersistentFileHelper.PublishTextToPersistent(((object)backendAvatarCollectionJO).ToString(), "Collections/" + metadata.GetFileName()))
                    {
                        allWriteSucceeded = false;
                        GameUtils.LogDebugIfOn("SceneAvatarManager.ProcessBackendGetAvatarCollectionsResponse(): failed writing " + metadata.GetFileName());
                    }
                }
            }

            if (allWriteSucceeded) {
                SetAvatarSlotValue(storySave, anthologySave, GetSelectedWardrobeIndex(), 1);
            }
        } catch (Exception e) {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Acts only while the avatar screen is on top. It brings back the camera that matches
    /// isFilterPulsing, then re-enables every stored canvas.
    /// </summary>
    void RestoreAvatarCameras()
    {
        if (ScreenStack.PeekScreen() != UiScreenId.screenAvatar) {
            return;
        }
        if (null != cameraUI2 && null != cameraUI2VFXBack) {
            if (isFilterPulsing) {
                cameraUI2VFXBack.gameObject.SetActive(true);
            } else {
                cameraUI2.gameObject.SetActive(true);
            }
        }
        for (int i = 0; i < disabledCanvases.Count; i++) {
            if (null != disabledCanvases[i]) {
                disabledCanvases[i].enabled = true;
            }
        }
        // Clearing the list means a second call enables nothing more.
        disabledCanvases.Clear();
        if (PassesItem.reopenOnPurchasingScreenLeft) {
            OpenGamePasses();
        }
    }

    /// <summary>
    /// Returns the number of custom wardrobe settings on the header. It returns 1 when there are
    /// none, when the header is null, or when an exception is thrown.
    /// </summary>
    int GetWardrobeCount()
    {
        try {
            if (null != anthologyHeader && anthologyHeader.HasExtraWardrobeSettings()) {
                return anthologyHeader.customWardrobeSettings.Count;
            }
        } catch (Exception e) {
            GameUtils.LogException3(e);
        }
        return 1;
    }

    /// <summary>
    /// Falls back to wardrobe 0 when no wardrobe settings are selected.
    /// </summary>
    int GetSelectedWardrobeIndex()
    {
        if (null != wardrobeSettings) {
            return wardrobeSettings.index;
        }
        return 0;
    }

    public void SelectCollectionItem(AvatarSaveData _metadata)
    {
        // The field is set first so that RefreshFilterTitle shows this collection's tag.
        this.selectedAvatarCollection = _metadata;
        RefreshFilterTitle();
        SelectAvatarCollection(_metadata);
    }

    /// <summary>
    /// Ignored while characters are animating. The story wardrobe fade is always applied, but the
    /// index only changes outside the story, and only when an anthology save exists.
    /// </summary>
    public void ScrollWardrobePrevious()
    {
        if (isAnimatingCharacters) {
            return;
        }
        ApplyStoryWardrobeFade();
        if (ScreenStack.PopScreenReturnPrevious() != UiScreenId.screenStory && null != anthologyHeader) {
            AnthologySave anthologySave = Account.Instance2.FindAnthologyEntry(anthologyHeader.index);
            if (null != anthologySave) {
                anthologySave.WardrobeIndex--;
                // Wraps past the first wardrobe to the last one. For example, with 3 custom
                // wardrobes, index 0 becomes 2.
                if (anthologySave.WardrobeIndex < 0) {
                    anthologySave.WardrobeIndex = defaultEnvironmentCustomWardrobe.Count - 1;
                }
                // SwitchAvatarCollectionsInterface is passed as the fader's callback, so it runs
                // after the fade, not immediately.
                CommonUserInterface.Instance.GetFader().FadeInWithCustomFader(GetWardrobeFadeTime(), SwitchAvatarCollectionsInterface);
            }
        }
    }

    public void SetParent(GameObject parent)
    {
        if (null != parent) {
            // Local position, rotation and scale are kept (worldPositionStays false). A null
            // parent moves the object to the scene root.
            this.gameObject.transform.SetParent(parent.transform, false);
        } else {
            this.gameObject.transform.SetParent(null, false);
        }
    }

    void ResetHook()
    {
    }

    /// <summary>
    /// All four lists are dropped and rebuilt. With no collection selected, the full pack lists are
    /// used. With a collection, the shorter custom-wardrobe lists are used.
    /// </summary>
    void RebuildCollectionIds()
    {
        this.allowedFaceIds = null;
        this.allowedHairIds = null;
        this.allowedClothesIds = null;
        this.allowedTrinketIds = null;
        if (null == selectedAvatarCollection) {
            this.allowedFaceIds = BuildAvatarPackList(AvatarPartSlot.face, faceAssetName);
            this.allowedHairIds = BuildAvatarPackList(AvatarPartSlot.hair, hairAssetName);
            this.allowedClothesIds = BuildAvatarPackList(AvatarPartSlot.clothes, clothesAssetName);
            this.allowedTrinketIds = BuildAvatarPackList(AvatarPartSlot.trinket, fourthAvatarId);
        } else {
            this.allowedFaceIds = GetValidCollectionItemIds(AvatarPartSlot.face, faceAssetName);
            this.allowedHairIds = GetValidCollectionItemIds(AvatarPartSlot.hair, hairAssetName);
            this.allowedClothesIds = GetValidCollectionItemIds(AvatarPartSlot.clothes, clothesAssetName);
            this.allowedTrinketIds = GetValidCollectionItemIds(AvatarPartSlot.trinket, fourthAvatarId);
            // The trinket that the current filter and equipped items resolve to is added if it is
            // missing, so it stays selectable. For example, if the list holds t1 and t2 and t5 is
            // resolved, the list becomes t1, t2, t5.
            AssetAvatarComponent evaluatedAvatarComponent = AssetLookup.SelectAvatarComponent("", AvatarPartSlot.trinket, NavigationDirection.none, storyHeader, anthologyHeader, null, currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
            if (null != evaluatedAvatarComponent && !allowedTrinketIds.Contains(evaluatedAvatarComponent.id)) {
                allowedTrinketIds.Add(evaluatedAvatarComponent.id);
            }
        }
    }

    void RefreshFilterTitle()
    {
        // The collection buttons are refreshed even when there is no title label.
        RefreshAvatarCollectionButtons();
        if (null == avatarCollectionsSelectedFilterTitle) {
            return;
        }
        string title = LocalizationManager2.Instance.GetLocalizedText("avatarcollectionsentrytitle");
        if (null != selectedAvatarCollection) {
            // The collection tag is truncated at 16 characters with "...". The localized entry
            // title is used when no collection is selected.
            title = GameUtils.TruncateAtIndex(selectedAvatarCollection.Tag, 16, "...");
        }
        // The title pulses only when it changes from an earlier title. lastFilterTitle is null
        // after ResetCollectionsState, so the first title after a reset never pulses.
        bool titleChanged = null != lastFilterTitle && !title.Equals(lastFilterTitle);
        lastFilterTitle = title;
        avatarCollectionsSelectedFilterTitle.SetText(title, true);
        avatarCollectionsSelectedFilterTitle.text = title;
        if (titleChanged) {
            PulseSelectedFilterTitle();
        }
    }

    public void OnSocialStatsClosed()
    {
        SetSlidingPanelShown(false, false);

        // topPercent is set to -1 in Show, so the fade-out flow only starts once it has been
        // raised above 1 and every promotion, save and data-ready condition holds.
        if (topPercent > 1) {
            if (Account.Instance2.HasPendingPromotion() && Account.Instance2.HasPendingSave() && SocialStatsAvatarManager.InstanceInitialized() && SocialStatsAvatarManager.dataIsReady) {
                SocialStatsAvatarManager.Instance.Hide();
            }
        }
    }

    /// <summary>
    /// A missing "post" key counts as 1. The result is true only when the stored value is 1 and
    /// DisplayTuning.IsAlwaysEnabled also holds. For example, a stored 0 gives false.
    /// </summary>
    bool IsPostEnabled()
    {
        int stateSaved = 0;
        if (UnityEngine.PlayerPrefs.HasKey("post")) {
            stateSaved = UnityEngine.PlayerPrefs.GetInt("post");
        } else {
            stateSaved = 1;
        }
        return (stateSaved == 1) && DisplayTuning.IsAlwaysEnabled();
    }

    void ResetCollectionsState()
    {
        // Show calls this first, so no filter, item list or awaiting flag from an earlier opening
        // survives.
        ClearAvatarCollectionFilter();
        faceItems.Clear();
        filteredAvatarCollections.Clear();
        clothesItems.Clear();
        awaitingCollectionsResponse = false;
        lastFilterTitle = null;
        ShowAddNotificationState();
        if (null != avatarCollectionsFadeManager) {
            avatarCollectionsFadeManager.Show();
        }
    }
		
    /// <summary>
    /// buttonsOffsetApplied keeps the shift from piling up. For example, with an offset of 40,
    /// enabling moves both arrows by +40, enabling again does nothing, and disabling moves them by
    /// -40. When either button is missing, nothing moves and the flag is unchanged.
    /// </summary>
    void SetWardrobeButtonsOffset(bool _enable)
    {
        if (null == buttonWardrobeLeft || null == buttonWardrobeRight) {
            return;
        }
        if (_enable == buttonsOffsetApplied) {
            return;
        }
        float extraButtonTopOffsetY = buttonsWardrobeAvatarCollectionsPanelOffsetY;
        if (!_enable) {
            extraButtonTopOffsetY = -extraButtonTopOffsetY;
        }
        RectTransform extraButtonLeftRect = buttonWardrobeLeft.GetComponent<RectTransform>();
        if (null != extraButtonLeftRect) {
            LayoutHelper.OffsetAnchoredPosition(extraButtonLeftRect, 0, extraButtonTopOffsetY);
        }
        RectTransform extraButtonRightRect = buttonWardrobeRight.GetComponent<RectTransform>();
        if (null != extraButtonRightRect) {
            LayoutHelper.OffsetAnchoredPosition(extraButtonRightRect, 0, extraButtonTopOffsetY);
        }
        buttonsOffsetApplied = _enable;
    }

    public void OnEventPassClicked()
    {
        // With no event pass entry, a pending upsell is recorded and a two-button popup offers
        // OnGamePassRequired or DoNothing. With an entry, nothing happens unless faceAssetName is
        // non-empty.
        PassProductInfo eventPassInfo = EntryRegistry.FindLatestEntryByKey(PassCategory.eventPass, false);
        if (null == eventPassInfo) {
            SubscriptionUpsellTracker.SetPendingUpsell(AnalyticsEventId.cdnStyOnDemand);
            CommonUserInterface.GetOrFindInstance().ShowGenericPopupWithTwoButtons(LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog(", redundant variants "), LocalizationManager2.GetInstance().TranslateKey(" cands="), LocalizationManager2.CreateLoggedInstance().GetFormattedText("langNeutral"), LocalizationManager2.CreateLoggedInstance().GetDecoratedText("[LoadingEnv] reusing loaded dependency "), OnGamePassRequired, DoNothing, UiScreenId.popupNotEnoughStats, 1710f, 66);
        } else if (faceAssetName.Length > 0) {
            // The confirmation popup is shown while story flag 31 is unset. Otherwise the
            // collections input opens directly.
            if (!Account.Instance2.IsStoryFlagSet(31)) {
                ShowConfirmationPopup("", "OnSketchThumbnailsCdnSuccess", LocalizeAvatarTitle(faceAssetName), OnFilterTutorialConfirmed);
            } else {
                ShowAvatarCollectionsInput();
            }
        }
    }

    /// <summary>
    /// Without a swipe tutorial object, nothing happens. Without animation or a canvas group,
    /// DestroyPreviewObject runs instead.
    /// </summary>
    private void FadeOutFadingObject(bool animate) {
        if (null == swipeTutorialObject) {
            return;
        }
        if (animate && null != avatarCollectionsCanvasGroup) {
            FadeOutState fadeOutState = new FadeOutState();
            fadeOutState.fadingObject = swipeTutorialObject;
            CanvasGroup preservedFadingCanvasGroup = avatarCollectionsCanvasGroup;
            // The fields are cleared before the tween, so later calls see no object. The
            // FadeOutState keeps the reference and destroys the object when the fade completes.
            // Tweens already on the group are killed first.
            swipeTutorialObject = null;
            avatarCollectionsCanvasGroup = null;
            DOTween.Kill(preservedFadingCanvasGroup);
            preservedFadingCanvasGroup.DOFade(0f, 0.25f).OnComplete(fadeOutState.DestroyFadingObject);
        } else {
            DestroyPreviewObject();
        }
    }

    void SelectWardrobeForScreen()
    {
        // From the lobby, the active wardrobe settings are used. From any other screen, the
        // current custom wardrobe settings are used.
        if (ScreenStack.PopScreenReturnPrevious() == UiScreenId.screenLobby) {
            wardrobeSettings = GetActiveWardrobeSettings();
        } else {
            wardrobeSettings = GetCurrentCustomWardrobeSettings();
        }
    }

    void ResetCustomFader()
    {
        // The custom fader is cleared only when the header has fader settings. anthologyHeader
        // must already be set by Show.
        if (this.anthologyHeader.HasFaderSettingsPresent()) {
            CommonUserInterface.Instance.GetFader().SetCustomFader(null, null);
        }
    }
}
