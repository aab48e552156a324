/*
 * Drives the avatar customisation screen: it builds a preview avatar from six part slots (body,
 * face, clothes, hair, trinket, overlay), lets the player step backwards through the parts allowed
 * for each slot, and then either saves the result or restores the backed-up lines.
 * InitializeAvatarScreen resets state, picks the wardrobe, runs InitializeAndBuildAvatar, and only
 * then sets the scroll buttons, because those read the per-slot flags that the build computes.
 * Every part change ends in BuildAvatar2 with all six current components, so those fields work as
 * shared state between the navigation, title and save code. ApplyChanges and DiscardChanges both
 * finish with Account.Instance2.SaveAll and BeginCollectionsLoad, and OnDisable removes every
 * event subscription and puts the borrowed environment object back where it came from.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Collections.Generic;
using System.Linq;
using Quaternion = UnityEngine.Quaternion;
using Vector3 = UnityEngine.Vector3;
using UnityEngine.Events;

public partial class SceneAvatarManager : MonoBehaviour
{
    /// <summary>
    /// Runs whenever the component is disabled, so every handler is unsubscribed each time, even if
    /// the screen never finished initialising; the event keys must match the ones used when
    /// subscribing or the handlers stay attached.
    /// </summary>
    private void OnDisable()
    {
        EventDispatcher.Instance.UnsubscribeC("OnLanguageChange", OnSaveSlotsUpdated);
        EventDispatcher.Instance.UnsubscribeC("OnPostEffectSettingsChanged", RefreshImageEffects);
        EventDispatcher.Instance.UnsubscribeC("OnApplicationRestart", HideAvatarScreen);
        EventDispatcher.Instance.UnsubscribeC("OnStoryInterfaceHeaderBackClick", ToggleStoryHeader);
        EventDispatcher.Instance.UnsubscribeC("OnStoryInterfaceHeaderSettingsClick", ShowStoryHeaderIfInteractable);
        EventDispatcher.Instance.UnsubscribeC(onSocialStatsAvatarScreenSuccess, OpenSocialStatsAvatarScreen);
        EventDispatcher.Instance.UnsubscribeC(onSocialStatsAvatarScreenException, ResetSocialStatsData);
        EventDispatcher.Instance.UnsubscribeC(onAvatarCollectionsBackendFetchSuccess, HideConnectingState);
        EventDispatcher.Instance.UnsubscribeC(onAvatarCollectionsBackendFetchException, ShowBackendErrorPopup);
        EventDispatcher.Instance.UnsubscribeC(onAvatarCollectionsBackendSyncSuccess, FadeOutConnectingAnimation);
        EventDispatcher.Instance.UnsubscribeC(onAvatarCollectionsBackendSyncException, OnAvatarCollectionsSyncFailed);
        EventDispatcher.Instance.UnsubscribeC("OnSocialModeChanged", OnSocialModeChanged);
        EventDispatcher.Instance.UnsubscribeC("OnPopupAvatarCollectionsInputEndEdit", ApplyPopupInput);
        EventDispatcher.Instance.UnsubscribeC("OnPopupAvatarCollectionsInputCancel", ResetAvatarCollectionSelection);
        EventDispatcher.Instance.UnsubscribeC("OnGamePassUnlockContinueToPurchasingScreen", ResetAvatarScreenState);
        EventDispatcher.Instance.UnsubscribeC("OnPurchasingViewLeave", RestoreAvatarCameras);
        // The environment restore and the closed event only happen after a completed
        // initialisation; the screen pop and the reset of hasInitialized below happen on every
        // disable.
        if (hasInitialized)
        {
            if (null != environmentObject)
            {
                // Puts the environment object back under the transform it was borrowed from and
                // restores its earlier active state before the references are dropped, so
                // reopening the screen can borrow it again.
                environmentObject.transform.SetParent(activeEnvironmentTransform, false);
                environmentObject.SetActive(environmentWasActive);
                activeEnvironmentTransform = null;
                environmentObject = null;
            }
            // The previous screen is checked before the final PopScreen, so the closed event is
            // sent only when the player returns to the story screen.
            if (ScreenStack.PopScreenReturnPrevious() == UiScreenId.screenStory)
            {
                EventDispatcher.Instance.Dispatch("OnAvatarScreenClosed", 0f);
            }
        }
        ScreenStack.PopScreen();
        hasInitialized = false;
    }

    /// <summary>
    /// Sets up the slot, the active avatar index and the six part components, builds the preview,
    /// records per slot whether stepping can change the part, and then shows or hides environment
    /// layers from saved tags and badges. The nextPrevButton, refreshCopiedDataToRealMemory and
    /// assetStatus arguments are passed straight to BuildAvatar2.
    /// </summary>
    private void InitializeAndBuildAvatar(bool nextPrevButton, bool refreshCopiedDataToRealMemory = false, int assetStatus = 1)
    {
        // The header, slot and loadout references are cleared first, so nothing from an earlier
        // session leaks into this build.
        storyHeader = null;
        currentAvatarSlot = null;
        currentLoadout = null;
        selectedAvatarIndex = Account.Instance2.GetFallbackSlot().GetActiveValue();
        currentAvatarSlot = Account.Instance2.GetFallbackSlot().FindOrCreateAvatarItem(selectedAvatarIndex);
        // The avatar index is only realigned when the player entered from the lobby.
        if (ScreenStack.PopScreenReturnPrevious() == UiScreenId.screenLobby)
        {
            try
            {
                if (null != anthologyHeader)
                {
                    // Custom wardrobe settings, when the anthology has them, decide whether auto
                    // suffix and sync applies; otherwise the anthology's own
                    // avatarCustomizationType decides.
                    if (
                        (anthologyHeader.HasCustomWardrobeSettings() &&
                            (null != wardrobeSettings && wardrobeSettings.avatarCustomizationType == AvatarCustomizationMode.avatarCustomizationAutoSuffixAndSync)) ||
                        (!anthologyHeader.HasCustomWardrobeSettings() &&
                            (anthologyHeader.avatarCustomizationType == AvatarCustomizationMode.avatarCustomizationAutoSuffixAndSync))
                        )
                    {
                        // The anthology value is adopted only if it is zero or more and differs
                        // from the active index; a stored -1 leaves the current index alone.
                        if (Account.Instance2.GetFallbackSlot().GetAnthologyValue(-1) >= 0 &&
                            selectedAvatarIndex != Account.Instance2.GetFallbackSlot().GetAnthologyValue(-1))
                        {
                            GameUtils.LogDebugIfEnabled("SceneAvatarManager.RFInitializeAndBuildAvatar(), silent update for avatar index on active slot, was:" + selectedAvatarIndex.ToString() + ", setting to:" + Account.Instance2.GetFallbackSlot().GetAnthologyValue(-1).ToString() + ", also auto-syncing all avatar elements with new index.");
                            selectedAvatarIndex = Account.Instance2.GetFallbackSlot().GetAnthologyValue(-1);
                            Account.Instance2.GetFallbackSlot().SetWardrobeIndex(selectedAvatarIndex, Account.Instance2.GetFallbackSlot().WardrobeIndex);
                            currentAvatarSlot = Account.Instance2.GetFallbackSlot().FindOrCreateAvatarItem(selectedAvatarIndex);
                            // Index 0 passes an empty suffix to ReplaceComponents, and any other
                            // index passes "+" and the number, so index 3 gives "+3".
                            if (selectedAvatarIndex == 0)
                            {
                                Account.Instance2.GetFallbackSlot().ReplaceComponents("");
                            }
                            else
                            {
                                Account.Instance2.GetFallbackSlot().ReplaceComponents("+" + selectedAvatarIndex.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A failure in the realignment is logged and the build carries on with whatever
                // index was set before the throw.
                GameUtils.LogException3(e);
            }
        }

        RefreshAvatarComponents();

        // The face tab is selected before the build, so the screen always opens on the face slot.
        SetActiveComponentType(AvatarPartSlot.face);

        BuildAvatar2(bodyAssetComponent, hairAssetComponent, clothesAssetComponent, countAvatar, hairAvatar, clothesAvatar, nextPrevButton, assetStatus, refreshCopiedDataToRealMemory);

        // Each flag is true when the part returned for the next step differs from the current
        // part, meaning the slot has more than one choice; UpdateScrollButtonsInteractable reads
        // these flags to turn the arrows on or off. The array is indexed as 0 body, 1 hair, 2
        // clothes, 3 face, 4 trinket.
        pulsingFilterCounts[0] = (bodyAssetComponent != _NextAssetOfComponentType(false, AvatarPartSlot.body));
        pulsingFilterCounts[1] = (hairAssetComponent != _NextAssetOfComponentType(false, AvatarPartSlot.hair));
        pulsingFilterCounts[3] = (countAvatar != _NextAssetOfComponentType(false, AvatarPartSlot.face));
        pulsingFilterCounts[4] = (hairAvatar != _NextAssetOfComponentType(false, AvatarPartSlot.trinket));
        pulsingFilterCounts[2] = (clothesAssetComponent != _NextAssetOfComponentType(false, AvatarPartSlot.clothes));

        try
        {
            if (null != anthologyHeader)
            {
                AnthologySave anthologySave = Account.Instance2.FindAnthologyEntry(anthologyHeader.index);
                if (null != anthologySave)
                {
                    StorySaveData storySave;
                    // Anthology-level tags are shown and badges are hidden first; the last
                    // available story's own tags and badges are applied afterwards, so where both
                    // touch the same layer the story-level call wins.
                    for (int i = 0; i < anthologySave.ActiveTags.Count; ++i)
                    {
                        ShowOrHideEnvironmentLayer(anthologySave.ActiveTags[i], 1f, 1f, 0f, true);
                    }

                    for (int i = 0; i < anthologySave.ActiveBadges.Count; ++i)
                    {
                        ShowOrHideEnvironmentLayer(anthologySave.ActiveBadges[i], 0f, 0f, 0f, false);
                    }

                    storySave = Account.Instance2.FindLastAvailableStory(anthologyHeader);
                    if (null != storySave)
                    {
                        for (int i = 0; i < storySave.Body.DisabledEffects.Count; ++i)
                        {
                            ShowOrHideEnvironmentLayer(storySave.Body.DisabledEffects[i], 1f, 1f, 0f, true);
                        }

                        for (int i = 0; i < storySave.Body.EnabledEffects.Count; ++i)
                        {
                            ShowOrHideEnvironmentLayer(storySave.Body.EnabledEffects[i], 0f, 0f, 0f, false);
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            // A failure while applying layers is logged, and the avatar built above stays in
            // place.
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Adds 66 to the account bucket and then opens the collection edit popup.
    /// </summary>
    private void TrackAvatarAction()
    {
        Account.Instance2.AddToBucket(66);
        OpenCollectionEditPopup();
    }

    private void UpdateScrollButtonsInteractable()
    {
        // The flag array is indexed by the integer value of componentTypeFilter, so the arrows are
        // enabled only when the current slot has an alternative to step to.
        if (pulsingFilterCounts[(int)componentTypeFilter])
        {
            buttonScrollNext.interactable = true;
            buttonScrollPrev.interactable = true;
            return;
        }
        buttonScrollNext.interactable = false;
        buttonScrollPrev.interactable = false;
    }

    /// <summary>
    /// A popupInputMode of -1 marks that no collection popup input is in progress.
    /// </summary>
    private void ResetAvatarCollectionSelection()
    {
        popupInputMode = -1;
    }

    /// <summary>
    /// Clears the title and description, then fills the title with the localized name of the
    /// current part for the selected slot, using the key "avatarstitle" followed by the anthology's
    /// avatar constraints. Overlay has no case, so its title stays empty.
    /// </summary>
    private void UpdateComponentTitleAndDescription()
    {
        componentDesc.SetText("", true);
        componentTitle.SetText("", true);

        switch (componentTypeFilter)
        {
            case (AvatarPartSlot.body):
                if (null != bodyAssetComponent)
                {
                    componentTitle.SetText(AssetLookup.LookupLocalizedText(bodyAssetComponent.id, "avatarstitle" + anthologyHeader.GetAvatarConstraints().ToString(), LanguageManager.Instance.GetSelectedLanguage()), true);
                }
                else
                {
                    GameUtils.LogDebugIfOn("UpdateComponentTitleDesc() failed - AssetAvatarComponentType.body is null.");
                }
                break;
            case (AvatarPartSlot.face):
                if (null != countAvatar)
                {
                    componentTitle.SetText(AssetLookup.LookupLocalizedText(countAvatar.id, "avatarstitle" + anthologyHeader.GetAvatarConstraints().ToString(), LanguageManager.Instance.GetSelectedLanguage()), true);
                }
                else
                {
                    GameUtils.LogDebugIfOn("UpdateComponentTitleDesc() failed - AssetAvatarComponentType.face is null.");
                }
                break;
            case (AvatarPartSlot.clothes):
                if (null != clothesAssetComponent)
                {
                    componentTitle.SetText(AssetLookup.LookupLocalizedText(clothesAssetComponent.id, "avatarstitle" + anthologyHeader.GetAvatarConstraints().ToString(), LanguageManager.Instance.GetSelectedLanguage()), true);
                }
                else
                {
                    GameUtils.LogDebugIfOn("UpdateComponentTitleDesc() failed - AssetAvatarComponentType.clothes is null.");
                }
                break;
            case (AvatarPartSlot.hair):
                if (null != hairAssetComponent)
                {
                    componentTitle.SetText(AssetLookup.LookupLocalizedText(hairAssetComponent.id, "avatarstitle" + anthologyHeader.GetAvatarConstraints().ToString(), LanguageManager.Instance.GetSelectedLanguage()), true);
                }
                else
                {
                    GameUtils.LogDebugIfOn("UpdateComponentTitleDesc() failed - AssetAvatarComponentType.hair is null.");
                }
                break;
            case (AvatarPartSlot.trinket):
                // hairAvatar holds the trinket part, as _PreviousAssetOfComponentType shows.
                if (null != hairAvatar)
                {
                    componentTitle.SetText(AssetLookup.LookupLocalizedText(hairAvatar.id, "avatarstitle" + anthologyHeader.GetAvatarConstraints().ToString(), LanguageManager.Instance.GetSelectedLanguage()), true);
                }
                else
                {
                    GameUtils.LogDebugIfOn("UpdateComponentTitleDesc() failed - AssetAvatarComponentType.trinket is null.");
                }
                break;
        }

        // Because the description is set to empty just above, its length is zero at the check
        // below and the no-description offsets are applied.
        componentDesc.SetText("", true);

        if (null != panelButtonPositiveOffset && null != panelButtonNegativeOffsets)
        {
            if (componentDesc.text.Length == 0)
            {
                // The positive panel keeps wardrobeScrollOffset horizontally in both branches;
                // only the vertical offset changes with the description.
                panelButtonPositiveOffset.SetOffset(wardrobeScrollOffset, bottomButtonsOffsetIfNoDescription);
                panelButtonNegativeOffsets.SetOffset(0f, bottomButtonsOffsetIfNoDescription);
            }
            else
            {
                panelButtonPositiveOffset.SetOffset(wardrobeScrollOffset, 0f);
                panelButtonNegativeOffsets.SetOffset(0f, 0f);
            }
        }
    }

    /// <summary>
    /// Saves the current selection as the applied look. When isSceneLoading is set it also plays
    /// feedback first: each sparkle sound name is tried in turn until one plays, ending with
    /// "sparkles", then the particles and custom effects run.
    /// </summary>
    public void ApplyChanges()
    {
        if (isSceneLoading)
        {
            if (!AudioManager.SharedInstance.PlaySfx("sparklesbundles", false))
            {
                if (!AudioManager.SharedInstance.PlaySfx("sfxsparklesbundles", false))
                {
                    if (!AudioManager.SharedInstance.PlaySfx("sfxsparklesbundles" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), false))
                    {
                        AudioManager.SharedInstance.PlaySfx("sparkles", false);
                    }
                }
            }

            applyParticles.GetComponent<AnimationScale>().PlayAnimation();
            applyParticles.Play();

            TryApplyCustomEffects();
        }

        // SaveSelectionToState runs before OptionalLines is cleared, so the saved lines hold the
        // new look.
        SaveSelectionToState(true);

        DialogEntry tempavatardata = GetCurrentScreenSave();
        if (null != tempavatardata)
        {
            // OptionalLines is the backup that DiscardChanges copies back; setting it to null
            // makes the applied look permanent, and a later discard has nothing to restore.
            tempavatardata.OptionalLines = null;
        }

        Account.Instance2.SaveAll();

        BeginCollectionsLoad(isSceneLoading);
    }

    /// <summary>
    /// Shows the social stats panel when social integration is pending, a save is pending and the
    /// blank key is not set, and hides it otherwise. If the panel's data is not ready yet, the
    /// current story is committed and a fetch is requested instead of showing the panel.
    /// </summary>
    public void ShowHideSocialFeatures()
    {
        if (Account.Instance2.IsSocialIntegrationPending() && Account.Instance2.HasPendingSave() && !GameBalance.Instance.IsBlankKeySet())
        {
            if (
                SocialStatsAvatarManager.InstanceInitialized() &&
                SocialStatsAvatarManager.dataIsReady
            )
            {
                SocialStatsAvatarManager.Instance.Show();
            }
            else
            {
                Account.Instance2.CommitCurrentStory();

                bool requestRequestGetSocialStatsAvatar = false;

                // For an anthology that syncs with a prequel and has both a prequel index and a
                // completed story requirement of zero or more, no request is sent, so the panel
                // stays unshown on this call.
                if (
                    anthologyHeader.syncWithPrequel &&
                    anthologyHeader.prequelIndex >= 0 &&
                    anthologyHeader.completedStoryIndexRequirement >= 0
                )
                {
                    requestRequestGetSocialStatsAvatar = true;
                }

                if (!requestRequestGetSocialStatsAvatar)
                {
                    // The result comes back through the onSocialStatsAvatarScreenSuccess and
                    // onSocialStatsAvatarScreenException events, which the OnDisable
                    // unsubscriptions tie to OpenSocialStatsAvatarScreen and ResetSocialStatsData.
                    BackendOperationsManager.Instance2.RequestGetSocialStatsAvatar(anthologyHeader.index, Account.Instance2.GetOrCreateRecord(anthologyHeader.index).CountAvatarVariants(), onSocialStatsAvatarScreenSuccess, onSocialStatsAvatarScreenException);
                }
            }
        }
        else
        {
            if (
                SocialStatsAvatarManager.InstanceInitialized() &&
                SocialStatsAvatarManager.dataIsReady
            )
            {
                SocialStatsAvatarManager.Instance.Hide();
            }
        }
    }

    public void OpenAvatarCollectionsManagementPopup()
    {
        ClearCollectionState();
        CommonUserInterface.Instance.ShowAvatarCollectionsItem();
        // The tutorial popup appears only until story flag 71 is set; closing it and pressing
        // continue both complete the tutorial, so the player cannot leave it unfinished.
        if (!Account.Instance2.IsStoryFlagSet(71))
        {
            CommonUserInterface.Instance.ShowGenericPopupOneOverrideWithCloseOverride(LocalizationManager2.Instance.GetLocalizedText("avatarcollectionstutor8title"), LocalizationManager2.Instance.GetLocalizedText("avatarcollectionstutor8body"), LocalizationManager2.Instance.GetLocalizedText("continue"),
            () =>
            {
                CompleteAvatarCollectionTutorial();
            },
            () =>
            {
                CompleteAvatarCollectionTutorial();
            },
            UiScreenId.popupSignInQuestion, 0.5f, 28);
        }
    }

    /// <summary>
    /// Returns the custom wardrobe settings chosen by the active story's WardrobeIndex, or null
    /// when there is no header, the anthology has no custom settings, the index is past the end of
    /// the list, or a lookup throws, in which case the exception is logged.
    /// </summary>
    private CustomWardrobeSettings GetCurrentCustomWardrobeSettings()
    {
        try
        {
            if (
                null != anthologyHeader &&
                anthologyHeader.HasCustomWardrobeSettings() &&
                Account.Instance2.GetActiveStory2(-1).Body.WardrobeIndex < anthologyHeader.customWardrobeSettings.Count
            )
            {
                return anthologyHeader.customWardrobeSettings[Account.Instance2.GetActiveStory2(-1).Body.WardrobeIndex];
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }

        return null;
    }

    /// <summary>
    /// Asks AssetLookup for the part before the current one in the given slot and returns it. With
    /// doBuild false it only looks the part up; with doBuild true it stores the part in that slot's
    /// field and rebuilds the avatar with all six components. Each slot searches from its own
    /// current name with its own filter list; an unknown slot returns null.
    /// </summary>
    public AssetAvatarComponent _PreviousAssetOfComponentType(bool doBuild, AvatarPartSlot assetType)
    {
        AssetAvatarComponent asset;

        switch (assetType)
        {
            case (AvatarPartSlot.body):
                asset = AssetLookup.SelectAvatarComponent(bodyAssetName, AvatarPartSlot.body, NavigationDirection.prev, storyHeader, anthologyHeader, null, currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
                if (doBuild)
                {
                    bodyAssetComponent = asset;
                    BuildAvatar2(bodyAssetComponent, hairAssetComponent, clothesAssetComponent, countAvatar, hairAvatar, clothesAvatar, true, -1, false);
                }
                return asset;
            case (AvatarPartSlot.face):
                asset = AssetLookup.SelectAvatarComponent(faceAssetName, AvatarPartSlot.face, NavigationDirection.prev, storyHeader, anthologyHeader, GetAllowedHairNames(), currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
                if (doBuild)
                {
                    // countAvatar holds the face part.
                    countAvatar = asset;
                    // A face that lists parents pulls the body to the body found for its first
                    // parent, so the face and body stay matched; if that lookup returns null, the
                    // old body is kept.
                    if (null != countAvatar && countAvatar.parents.Count > 0)
                    {
                        AssetAvatarComponent matchingBodyForFace = AssetLookup.SelectAvatarComponent(countAvatar.parents[0], AvatarPartSlot.body, NavigationDirection.none, storyHeader, anthologyHeader, null, currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
                        if (null != matchingBodyForFace)
                        {
                            bodyAssetComponent = matchingBodyForFace;
                        }
                    }
                    BuildAvatar2(bodyAssetComponent, hairAssetComponent, clothesAssetComponent, countAvatar, hairAvatar, clothesAvatar, true, -1, false);
                }
                return asset;
            case (AvatarPartSlot.clothes):
                asset = AssetLookup.SelectAvatarComponent(clothesAssetName, AvatarPartSlot.clothes, NavigationDirection.prev, storyHeader, anthologyHeader, GetClothesFilters(), currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
                if (doBuild)
                {
                    clothesAssetComponent = asset;
                    BuildAvatar2(bodyAssetComponent, hairAssetComponent, clothesAssetComponent, countAvatar, hairAvatar, clothesAvatar, true, -1, false);
                }
                return asset;
            case (AvatarPartSlot.hair):
                asset = AssetLookup.SelectAvatarComponent(hairAssetName, AvatarPartSlot.hair, NavigationDirection.prev, storyHeader, anthologyHeader, GetHairSearchTags(), currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
                if (doBuild)
                {
                    hairAssetComponent = asset;
                    BuildAvatar2(bodyAssetComponent, hairAssetComponent, clothesAssetComponent, countAvatar, hairAvatar, clothesAvatar, true, -1, false);
                }
                return asset;
            case (AvatarPartSlot.trinket):
                // The trinket slot searches from fourthAvatarId and stores its result in
                // hairAvatar.
                asset = AssetLookup.SelectAvatarComponent(fourthAvatarId, AvatarPartSlot.trinket, NavigationDirection.prev, storyHeader, anthologyHeader, GetActiveItemIds(), currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
                if (doBuild)
                {
                    hairAvatar = asset;
                    BuildAvatar2(bodyAssetComponent, hairAssetComponent, clothesAssetComponent, countAvatar, hairAvatar, clothesAvatar, true, -1, false);
                }
                return asset;
            case (AvatarPartSlot.overlay):
                // The overlay slot searches from countId with overlayFilters and stores its result
                // in clothesAvatar.
                asset = AssetLookup.SelectAvatarComponent(countId, AvatarPartSlot.overlay, NavigationDirection.prev, storyHeader, anthologyHeader, overlayFilters, currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
                if (doBuild)
                {
                    clothesAvatar = asset;
                    BuildAvatar2(bodyAssetComponent, hairAssetComponent, clothesAssetComponent, countAvatar, hairAvatar, clothesAvatar, true, -1, false);
                }
                return asset;
            default:
                return null;
        }
    }

    /// <summary>
    /// The sliding panel button is enabled before the swipe tutorial is attempted.
    /// </summary>
    private void ShowSlidingPanelButton()
    {
        slidingPanelButtonShow.interactable = true;
        TryShowSwipeTutorial();
    }

    /// <summary>
    /// The chosen collection is stored before the title refresh and the coroutine run, since both
    /// follow the new selection.
    /// </summary>
    public void SelectAvatarCollectionFilterFromPopup(AvatarSaveData avatarCollection)
    {
        selectedAvatarCollection = avatarCollection;

        RefreshFilterTitle();

        StartCoroutine(CoArrangeCollectionFacesDelayed(avatarCollection));
    }

    /// <summary>
    /// Switches the highlighted slot tab and refreshes the title and the arrows. Overlay is ignored
    /// entirely, so picking it leaves the current tab as it is.
    /// </summary>
    private void SetActiveComponentType(AvatarPartSlot assetType)
    {
        if (assetType != AvatarPartSlot.overlay)
        {
            // The loop turns the icons for values 1 to 4 off, except the chosen slot's own icon;
            // icon i uses array index i - 1. For a slot with value 2, indices 0, 2 and 3 are set
            // off and index 1 is then set on.
            for (int i = 1; i < 6; ++i)
            {
                if ((int)assetType != i && i != 5)
                {
                    filters[i - 1].sprite = filtersOffSD[i - 1];
                }
            }
            // The chosen slot's value, minus one, picks its icon, so the slot values must stay
            // within the filter array's range.
            filters[(int)assetType - 1].sprite = filtersOnSD[(int)assetType - 1];
            componentTypeFilter = assetType;
            UpdateComponentTitleAndDescription();
            UpdateScrollButtonsInteractable();
        }
    }

    private void ShowStoryInterfaceHeader()
    {
        if (null != storyInterfaceHeaderManager)
        {
            storyInterfaceHeaderManager.Show(0f);
        }
    }

    private void DoNothing3()
    {
    }

    /// <summary>
    /// The order matters: characters and selections are cleared and the wardrobe and item ids are
    /// loaded before the build, and the scroll buttons are updated after the build fills in the
    /// per-slot flags they read.
    /// </summary>
    private void InitializeAvatarScreen()
    {
        ClearAvatarCharacters();
        ClearAvatarSelections();
        SelectWardrobeForScreen();
        PlayAvatarMusic();
        LoadWardrobeItemIds();
        InitializeAndBuildAvatar(true, true, 1);
        UpdateScrollButtonsInteractable();
        SetSlidingPanelShown(true, true);
    }

    /// <summary>
    /// Hair searches use allowedHairIds when it is set, and fall back to pendingBodyAvatarIds
    /// otherwise.
    /// </summary>
    private List<string> GetHairSearchTags()
    {
        if (null != allowedHairIds)
        {
            return allowedHairIds;
        }

        return pendingBodyAvatarIds;
    }

    /// <summary>
    /// Uses the same localized title lookup as UpdateComponentTitleAndDescription, with the key
    /// "avatarstitle" followed by the anthology's avatar constraints.
    /// </summary>
    private string LocalizeAvatarTitle(string id)
    {
       return AssetLookup.LookupLocalizedText(id, "avatarstitle" + anthologyHeader.GetAvatarConstraints().ToString(), LanguageManager.Instance.GetSelectedLanguage());
    }

    /// <summary>
    /// Adds 63 to the account bucket.
    /// </summary>
    private void TrackAvatarScreenEvent()
    {
        Account.Instance2.AddToBucket(63);
    }

    /// <summary>
    /// Restores the look from before editing, rebuilds the preview, writes the part names back to
    /// the loadout when returning to the story screen, saves, and hides the story header.
    /// </summary>
    public void DiscardChanges()
    {
        DialogEntry tempavatardata = GetCurrentScreenSave();
        bool wasPreviousSoundsAssetsAvailable;

        if (null != tempavatardata && null != tempavatardata.OptionalLines)
        {
            for (int i = 0; i < tempavatardata.Lines.Length && i < tempavatardata.OptionalLines.Length; ++i)
            {
                tempavatardata.Lines[i] = tempavatardata.OptionalLines[i];
            }

            // The backup is cleared after the copy, so a second discard does nothing to the lines.
            tempavatardata.OptionalLines = null;

            ClearAvatarCollectionFilter();
        }

        RefreshAvatarComponents();
        BuildAvatar2(bodyAssetComponent, hairAssetComponent, clothesAssetComponent, countAvatar, hairAvatar, clothesAvatar, true, -1, false);

        wasPreviousSoundsAssetsAvailable = true;
        try
        {
            // When all six part names are empty there is no previous look to write back, so the
            // loadout lines are left as they are. If a name is null, the exception is logged and
            // the flag stays true.
            if (bodyAssetName.Length == 0 && faceAssetName.Length == 0 && clothesAssetName.Length == 0 && hairAssetName.Length == 0 && fourthAvatarId.Length == 0 && countId.Length == 0)
            {
                wasPreviousSoundsAssetsAvailable = false;
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }

        if (ScreenStack.PopScreenReturnPrevious() == UiScreenId.screenStory)
        {
            if (wasPreviousSoundsAssetsAvailable)
            {
                // Loadout order is 0 body, 1 hair, 2 clothes, 3 face, 4 fourthAvatarId, 5 countId.
                currentLoadout.Lines[2] = clothesAssetName;
                currentLoadout.Lines[1] = hairAssetName;
                currentLoadout.Lines[0] = bodyAssetName;
                currentLoadout.Lines[3] = faceAssetName;
                currentLoadout.Lines[4] = fourthAvatarId;
                currentLoadout.Lines[5] = countId;
            }

            ReapplyLoadoutAvatars();
        }

        Account.Instance2.SaveAll();
        BeginCollectionsLoad(false);

        if (null != storyInterfaceHeaderManager)
        {
            storyInterfaceHeaderManager.Hide();
        }
    }

    /// <summary>
    /// Resizes the target's RectTransform and then multiplies its current x and y scale by
    /// targetScaleShrink, leaving z unchanged. A scale of (1, 1, 1) with 0.8 becomes (0.8, 0.8, 1),
    /// and calling it again compounds to 0.64. A missing target or RectTransform makes this a
    /// no-op.
    /// </summary>
    private void ApplyPanelLayoutAndScale(GameObject target, float targetWidth, float targetHeight, float targetScaleShrink)
    {
        if (null == target)
        {
            return;
        }

        RectTransform targetRect = target.GetComponent<RectTransform>();
        if (null == targetRect)
        {
            return;
        }
        LayoutHelper.ResizeRectTransform(targetRect, targetWidth, targetHeight);

        Vector3 v3Temp = targetRect.localScale;
        targetRect.localScale = new Vector3(v3Temp.x * targetScaleShrink, v3Temp.y * targetScaleShrink, v3Temp.z);
    }

#region public

    public void DeactivateAvatarCollectionsInterface()
    {
        // Nothing is hidden unless both the button and the panel exist; the wardrobe buttons are
        // then offset for the layout without collections.
        if (null != avatarCollectionsButton && null != avatarCollectionsPanel)
        {
            avatarCollectionsButton.SetActive(false);
            avatarCollectionsPanel.SetActive(false);
            SetWardrobeButtonsOffset(false);
        }
    }

    public void RestoreEntryAvatarComponents()
    {
        ClearCollectionState();
        // Whether a collection was selected is captured before ClearAvatarCollectionFilter runs,
        // so the coroutine still knows if a filter was cleared.
        bool avatarCollectionFilterCopy = (null != selectedAvatarCollection);
        ClearAvatarCollectionFilter();
        StartCoroutine(AnnounceCollectionSelectionRoutine(avatarCollectionFilterCopy));
    }

    public void OnSettingsClick()
    {
        // With the manager initialized, settings open with the anthology's post-effects switch;
        // otherwise RunAvatarFilterRoutine runs instead.
        if (FacebookManager.Instance.IsFacebookManagerInitialized())
        {
            CommonUserInterface.Instance.ShowSettings(false, anthologyHeader.enablePostEffects, false);
        }
        else
        {
            StartCoroutine(RunAvatarFilterRoutine());
        }
    }
#endregion
}
