/*
 * Runs part of the avatar screen: it cycles the anthology's wardrobe behind a fader, picks the
 * music for the current wardrobe, animates the filter count labels, and keeps the
 * avatar-collection buttons, notifications and tutorial steps in step with the selected
 * collection. Much of the work is shared state rather than parameters: selectedAvatarCollection
 * decides which collection buttons work and whether syncing is offered, and isAnimatingCharacters
 * blocks browsing while characters move. Wardrobe changes run as a chain: fade in, rebuild the
 * collections interface while the screen is covered, then fade out. Syncing copies the selected
 * collection into numbered JSON files under Collections/ and records their packed keys in the
 * anthology save.
 */
using DG.Tweening;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class SceneAvatarManager : MonoBehaviour
{
    public Camera cameraUI2;
    public Camera cameraUI2VFXBack;
    public AssetAnthologyAvatarHeader header;
    public GameObject content;
    public ParticleSystem applyParticles;
    public TextMeshProUGUI filterFaceCountText;
    public TextMeshProUGUI filterHairCountText;
    public TextMeshProUGUI filterClothesCountText;
    public TextMeshProUGUI filterTrinketsCountText;
    public TextMeshProUGUI filterOverlaysCountText;
    public Button buttonDiscardPanel;
    public Button buttonDiscardHeader;
    public Button buttonScrollNext;
    public Button buttonScrollPrev;
    public List<Image> filters;
    public List<Sprite> filtersOnSD;
    public List<Sprite> filtersOffSD;
    public GameObject slidingPanel;
    public Button slidingPanelButtonShow;
    public Button slidingPanelButtonHide;
    public TextMeshProUGUI componentDesc;
    public TextMeshProUGUI componentTitle;
    public GameObject characterPivot;
    public GameObject environmentsPivot;
    public GameObject defaultEnvironment;
    public List<GameObject> defaultEnvironmentCustomWardrobe;
    public RectTransformOffsetManager panelButtonPositiveOffset;
    public RectTransformOffsetManager panelButtonNegativeOffsets;
    public StoryInterfaceHeaderManager storyInterfaceHeaderManager;
    public ImageEffectsSelector imageEffects;
    public GameObject buttonWardrobeLeft;
    public GameObject buttonWardrobeRight;
    public GameObject avatarCollectionsButton;
    public GameObject avatarCollectionsPanel;
    public QuietNotificationManager avatarCollectionsNotificationUnselected;
    public TextMeshProUGUI avatarCollectionsNotificationUnselectedTitle;
    public QuietNotificationManager avatarCollectionsNotificationSelected;
    public TextMeshProUGUI avatarCollectionsNotificationSelectedTitle;
    public QuietNotificationManager avatarCollectionsNotificationDeleted;
    public TextMeshProUGUI avatarCollectionsNotificationDeletedTitle;
    public QuietNotificationManager avatarCollectionsNotificationAlreadyAdded;
    public TextMeshProUGUI avatarCollectionsNotificationAlreadyAddedTitle;
    public QuietNotificationManager avatarCollectionsNotificationAdd;
    public TextMeshProUGUI avatarCollectionsNotificationAddTitle;
    public QuietNotificationManager avatarCollectionsNotificationUndo;
    public TextMeshProUGUI avatarCollectionsNotificationUndoTitle;
    public TextMeshProUGUI avatarCollectionsSelectedFilterTitle;
    public GameObject buttonClearAvatarCollectionFilter;
    public GameObject buttonAddFaceToAvatarCollection;
    public GameObject buttonAddHairToAvatarCollection;
    public GameObject buttonAddClothesToAvatarCollection;
    public GameObject buttonAddTrinketToAvatarCollection;
    public GameObject buttonAddAllToAvatarCollection;
    public GameObject textButtonAddAllToAvatarCollection;
    public GameObject avatarCollectionsHeader;
    public GameObject avatarCollectionsHeaderHiddenSelected;
    public GameObject avatarCollectionsHeaderHiddenUnselected;
    public GameObject buttonSyncAvatarCollection;
    public AvatarCollectionsFadeManager avatarCollectionsFadeManager;
    public float avatarCollectionsPanelNarrowOffsetX;
    public float avatarCollectionsPanelNarrowOffsetY;
    public float avatarCollectionsButtonNarrowOffsetX;
    public float avatarCollectionsButtonNarrowOffsetY;
    public float buttonsWardrobeAvatarCollectionsPanelOffsetY;

    private AssetAvatarComponent bodyAssetComponent;
    private AssetAvatarComponent hairAssetComponent;
    private AssetAvatarComponent clothesAssetComponent;
    private AssetAvatarComponent hairAvatar;
    private AssetAvatarComponent clothesAvatar;
    private AssetAvatarComponent countAvatar;
    /// <summary>
    /// Set on every AcquirePlayerCharacterHandle call, so it is null if the pool could not be
    /// created.
    /// </summary>
    private CharacterRenderTexturePool characterTexturePool;
    private AssetStoryHeader storyHeader;
    private AssetAnthologyHeader anthologyHeader;
    private List<string> pendingBodyAvatarIds;
    private List<string> defaultItemIds;
    private List<string> overlayFilters;
    private List<string> defaultClothesFilters;
    private GameObject environmentObject;
    private Transform activeEnvironmentTransform;
    private bool environmentWasActive;
    private DialogEntry currentAvatarSlot;
    private DialogEntry currentLoadout;
    private int selectedAvatarIndex;
    private int currentAvatarFilter;
    private Vector2 lastPointerPosition;
    private RectTransform panelRectTransform;
    /// <summary>
    /// While true, ScrollWardrobeNext and PreviousAssetOfComponentType return at once, so a second
    /// request cannot start during a character animation.
    /// </summary>
    private bool isAnimatingCharacters;

    public const int wardrobeCustomFaderIndex = 1;
    public const int swipeTutorialFrameContainerIndex = 0;
    public const int swipeTutorialStepIndex = 73;
    private const float TutorialFrameInterval = 0.05f;
    private const float panelSlideDelay = 0.12f;
    private const float tutorialHoldTime = 0.8f;
    private const float pulseLoopDuration = 1.5f;
    private bool isBusy;
    private float swipeTutorialTimer;
    private bool isAvatarCollectionsOpen;
    private GameObject swipeTutorialObject;
    private CanvasGroup avatarCollectionsCanvasGroup;
    private AssetAnthologyHeader previousAnthologyHeader;
    /// <summary>
    /// When true, PlayAvatarMusic does nothing and OnAvatarCollectionsSyncFailed does not fade the
    /// music out.
    /// </summary>
    private bool canDiscard;
    private bool isSceneLoading;
    private bool hasInitialized;
    private int wardrobeScrollOffset;
    private CustomWardrobeSettings wardrobeSettings;
    /// <summary>
    /// Set after CloseWardrobeToStory asks for the avatar collections to load.
    /// </summary>
    private bool awaitingCollectionsResponse;
    /// <summary>
    /// Null means no collection is selected. RefreshAvatarCollectionButtons enables either the
    /// clear-filter button (selected) or the add buttons (not selected), never both.
    /// </summary>
    private AvatarSaveData selectedAvatarCollection;
    /// <summary>
    /// The undo notification does nothing unless this is non-null and changedIds has entries.
    /// </summary>
    private AvatarSaveData pendingAvatarCollection;
    private bool isAppendingFilter;
    private bool isAnnouncementPending;
    /// <summary>
    /// Set only after a synced collection file has been written and its key moved to the front of
    /// the anthology list.
    /// </summary>
    private bool collectionsChanged;
    private bool buttonsOffsetApplied;
    /// <summary>
    /// Holds the running filter-count pulse so the next pulse can kill it first.
    /// </summary>
    private Sequence fadeSequence;
    /// <summary>
    /// Filled on the first pulse only. Every later pulse resets the labels to these positions
    /// before it builds new tweens.
    /// </summary>
    private Vector2[] filterCountsOriginalPositions;
    private Sequence avatarCollectionsTween;
    private bool isCollectionFilterActive;
    private string lastFilterTitle;
    private List<string> allowedFaceIds;
    private List<string> allowedHairIds;
    private List<string> allowedClothesIds;
    /// <summary>
    /// When non-null, even if empty, GetActiveItemIds returns this list instead of defaultItemIds.
    /// </summary>
    private List<string> allowedTrinketIds;
    private bool isFilterPulsing;

    /// <summary>
    /// The returned enumerator does no work until it is iterated, for example by StartCoroutine. It
    /// carries this manager as Owner and the collection to create.
    /// </summary>
    private IEnumerator CreateAvatarCollectionRoutine(AvatarSaveData _avatarCollection)
    {
        return CoArrangeCollectionFacesDelayed(_avatarCollection);
    }

    /// <summary>
    /// Plays two rounds of staggered jumps over the face, hair, clothes and trinket count labels.
    /// The overlay count label is not part of the pulse.
    /// </summary>
    private void PulseFilterCounts()
    {
        // Kill is called without completing the old sequence, so labels can be stopped mid-jump.
        // The reset to the cached positions below undoes that offset.
        if(fadeSequence != null)
        {
            DG.Tweening.TweenExtensions.Kill(fadeSequence, false);
            fadeSequence = null;
        }
    
        TMPro.TextMeshProUGUI[] countTexts = new TextMeshProUGUI[] { filterFaceCountText, filterHairCountText, filterClothesCountText, filterTrinketsCountText };
        if(filterCountsOriginalPositions == null)
        {
            filterCountsOriginalPositions = new Vector2[countTexts.Length];
            for(int i = 0; i < countTexts.Length; i++)
            {
                if(null != countTexts[i])
                    filterCountsOriginalPositions[i] = countTexts[i].rectTransform.anchoredPosition;
            }
        }
    
        for(int i = 0; i < countTexts.Length; i++)
        {
            if(null != countTexts[i])
                countTexts[i].rectTransform.anchoredPosition = filterCountsOriginalPositions[i];
        }
    
        fadeSequence = DG.Tweening.DOTween.Sequence();
        // One round lasts at least long enough for every label to start, and for a whole jump to
        // finish. With a stagger of 0.1 and a step of 0.15, max(0.4, 0.3) gives 0.4, so round two
        // starts labels at 0.4, 0.5, 0.6 and 0.7.
        float loopDuration = Mathf.Max(countTexts.Length * filterCountsPulseStaggerTime, 2.0f * filterCountsPulseStepTime);
        for(int i = 0; i < 2; i++)
        {
            for(int j = 0; j < countTexts.Length; j++)
            {
                if(null == countTexts[j])
                    continue;
                // Null labels are skipped, but they still take up their stagger slot, so the
                // timing of the other labels does not shift.
                float startTime = i * loopDuration + j * filterCountsPulseStaggerTime;
                // Rises by filterCountsPulseJumpHeight over one step with OutQuad, then falls back
                // to the cached Y over the next step with InQuad.
                fadeSequence.Insert(startTime, TweenSettingsExtensions.SetEase<Tweener>(ShortcutExtensions46.DOAnchorPosY(countTexts[j].rectTransform, filterCountsOriginalPositions[j].y + filterCountsPulseJumpHeight, filterCountsPulseStepTime), Ease.OutQuad));
                fadeSequence.Insert(startTime + filterCountsPulseStepTime, TweenSettingsExtensions.SetEase<Tweener>(ShortcutExtensions46.DOAnchorPosY(countTexts[j].rectTransform, filterCountsOriginalPositions[j].y, filterCountsPulseStepTime), Ease.InQuad));
            }
        }
    }

    public void ScrollWardrobeNext()
    {
        // Ignored while characters animate, and also when the previous screen is the story screen;
        // the wardrobe index is changed only from the anthology path.
        if(isAnimatingCharacters)
            return;
        ApplyStoryWardrobeFade();
        if(ScreenStack.PopScreenReturnPrevious() != UiScreenId.screenStory)
        {
            if(null != anthologyHeader)
            {
                var anthologyData = Account.Instance2.FindAnthologyEntry(anthologyHeader.index);
                if(anthologyData != null)
                {
                    anthologyData.WardrobeIndex++;
                    // Wraps to the first wardrobe. With three custom wardrobe environments, index
                    // 2 becomes 3, which is greater than 2, so it resets to 0.
                    if(anthologyData.WardrobeIndex > defaultEnvironmentCustomWardrobe.Count - 1)
                        anthologyData.WardrobeIndex = 0;
                    // SwitchAvatarCollectionsInterface runs only after the fade-in finishes, so
                    // the interface is rebuilt while the screen is covered.
                    CommonUserInterface.Instance.GetFader().FadeInWithCustomFader(GetWardrobeFadeTime(), SwitchAvatarCollectionsInterface);
                }
            }
        }
    }

    /// <summary>
    /// Binds the dismiss behaviour on all six collection notifications.
    /// </summary>
    private void ResetAvatarCollectionNotifications()
    {
        BindNotificationDismiss(avatarCollectionsNotificationAdd);
        BindNotificationDismiss(avatarCollectionsNotificationUndo);
        BindNotificationDismiss(avatarCollectionsNotificationAlreadyAdded);
        BindNotificationDismiss(avatarCollectionsNotificationDeleted);
        BindNotificationDismiss(avatarCollectionsNotificationSelected);
        BindNotificationDismiss(avatarCollectionsNotificationUnselected);
    }

    public void OnAvatarCollectionsNotificationUndoAddClick()
    {
        // Records the frame of this click before any early return, so the click is recorded even
        // when there is nothing to undo.
        lastClickFrame = Time.frameCount;
        HideStoryHeader();
        // Undo needs both a pending collection and at least one changed id; otherwise the click
        // only hides the story header.
        if(null == pendingAvatarCollection || 0 == changedIds.Count)
            return;
        // Once story flag 70 is set the entries are removed directly. Before that, a tutorial
        // confirmation is shown, and its callback leaves the collections view instead of undoing.
        if(Account.Instance2.IsStoryFlagSet(70))
        {
            RemoveSelectedAvatarCollectionEntries();
        }
        else
        {
            ShowConfirmationPopup("avatarcollectionstutor7title", "avatarcollectionstutor7body", "", ExitAvatarCollections);
        }
    }

    private void CompleteAvatarCollectionTutorial()
    {
        Account.Instance2.AddToBucket(71);
    }

    private void OnAvatarCollectionsSyncFailed()
    {
        // The music fade uses the fader's fade-in duration, so sound and picture finish together
        // before LeaveAvatarScreen runs.
        CommonUserInterface.Instance.HideConnectingAnimation();
        if(!canDiscard)
            AudioManager.SharedInstance.KillMusic("", CommonUserInterface.Instance.GetFader().GetFadeInDuration());
        CommonUserInterface.Instance.GetFader().FadeIn(LeaveAvatarScreen);
    }

    private void RefreshAvatarCollectionButtons()
    {
        // A selected collection dims the panel and disables every add button. Only the
        // clear-filter button stays usable until the selection is cleared.
        SetCanvasGroupInteractable(buttonClearAvatarCollectionFilter, selectedAvatarCollection != null);
        SetCanvasGroupInteractable(buttonAddFaceToAvatarCollection, selectedAvatarCollection == null);
        SetCanvasGroupInteractable(buttonAddHairToAvatarCollection, selectedAvatarCollection == null);
        SetCanvasGroupInteractable(buttonAddClothesToAvatarCollection, selectedAvatarCollection == null);
        SetCanvasGroupInteractable(buttonAddTrinketToAvatarCollection, selectedAvatarCollection == null);
        SetCanvasGroupInteractable(buttonAddAllToAvatarCollection, selectedAvatarCollection == null);
        SetGraphicDimmed(avatarCollectionsPanel, selectedAvatarCollection != null);
        SetGraphicDimmed(textButtonAddAllToAvatarCollection, selectedAvatarCollection != null);
        if(null != buttonSyncAvatarCollection)
            buttonSyncAvatarCollection.SetActive(null != selectedAvatarCollection && 0 == selectedAvatarCollection.ItemStyleIndex && IsAvatarAllowedInCollection(selectedAvatarCollection));
        SyncCollectionHeaderImage();
    }

    private IEnumerator AnnounceCollectionSelectionRoutine(bool _announceUnselected)
    {
        return CoAvatarColllectionInteractionTransition(_announceUnselected);
    }

    public void OnSocialModeChanged()
    {
        ShowHideSocialFeatures();
    }

    private void CompleteCollectionSyncTutorial()
    {
        Account.Instance2.AddToBucket(68);
        // Marks tutorial step 68 in the bucket, then opens the collection creation popup.
        OpenCollectionCreatePopup();
    }

    private void PlayAvatarMusic()
    {
        // When canDiscard is true the current music is left playing.
        if(!canDiscard)
        {
            if(0 == GetSelectedWardrobeIndex())
            {
                // The first wardrobe tries up to three tracks, stopping at the first that
                // PlayMusic reports as played: "musavatar", then the anthology track (anthology 3
                // gives "musavatar3"), then "avatar".
                if(!AudioManager.SharedInstance.PlayMusic("musavatar", true, -1.0f, false) &&
                    !AudioManager.SharedInstance.PlayMusic("musavatar" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), true, -1.0f, false))
                {
                    AudioManager.SharedInstance.PlayMusic("avatar", true, -1.0f, false);
                    return;
                }
            }
            else
            {
                // Other wardrobes have a single track with no fallback. Anthology 3 with wardrobe
                // 2 gives "musavatar3w2".
                AudioManager.SharedInstance.PlayMusic("musavatar" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString() + "w" + GetSelectedWardrobeIndex().ToString(), true, -1.0f, false);
            }
        }
    }

    /// <summary>
    /// Returns null when the pool is missing or any step throws; the exception is logged, so
    /// callers must handle a null slot.
    /// </summary>
    private CharacterRenderTexturePool.CharacterSlot AcquirePlayerCharacterHandle()
    {
        try
        {
            characterTexturePool = CharacterRenderTexturePool.GetOrCreate();
            if (characterTexturePool == null) return null;

            RectTransform characterRT  = characterPivot.GetComponent<RectTransform>();
            // The character pivot's RectTransform is passed for both arguments.
            return characterTexturePool.AcquirePlayerCharacter(characterRT, characterRT);
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
            return null;
        }
    }

    private void CompleteCollectionIntroTutorial()
    {
        Account.Instance2.AddToBucket(67);
        // Marks tutorial step 67 in the bucket, then asks for the collection name.
        ShowCollectionNameInput();
    }

    private void OnEnable()
    {
        // The avatar screen is pushed onto ScreenStack before the handlers are subscribed. Backend
        // fetch and sync results for avatar collections each have their own success and exception
        // handlers below.
        ScreenStack.PushScreen(UiScreenId.screenAvatar);
        EventDispatcher.Instance.Subscribe("OnLanguageChange", OnSaveSlotsUpdated);
        EventDispatcher.Instance.Subscribe("OnPostEffectSettingsChanged", RefreshImageEffects);
        EventDispatcher.Instance.Subscribe("OnApplicationRestart", HideAvatarScreen);
        EventDispatcher.Instance.Subscribe("OnStoryInterfaceHeaderBackClick", ToggleStoryHeader);
        EventDispatcher.Instance.Subscribe("OnStoryInterfaceHeaderSettingsClick", ShowStoryHeaderIfInteractable);
        EventDispatcher.Instance.Subscribe(onSocialStatsAvatarScreenSuccess, OpenSocialStatsAvatarScreen);
        EventDispatcher.Instance.Subscribe(onSocialStatsAvatarScreenException, ResetSocialStatsData);
        EventDispatcher.Instance.Subscribe(onAvatarCollectionsBackendFetchSuccess, HideConnectingState);
        EventDispatcher.Instance.Subscribe(onAvatarCollectionsBackendFetchException, ShowBackendErrorPopup);
        EventDispatcher.Instance.Subscribe(onAvatarCollectionsBackendSyncSuccess, FadeOutConnectingAnimation);
        EventDispatcher.Instance.Subscribe(onAvatarCollectionsBackendSyncException, OnAvatarCollectionsSyncFailed);
        EventDispatcher.Instance.Subscribe("OnSocialModeChanged", OnSocialModeChanged);
        EventDispatcher.Instance.Subscribe("OnPopupAvatarCollectionsInputEndEdit", ApplyPopupInput);
        EventDispatcher.Instance.Subscribe("OnPopupAvatarCollectionsInputCancel", ResetAvatarCollectionSelection);
        EventDispatcher.Instance.Subscribe("OnGamePassUnlockContinueToPurchasingScreen", ResetAvatarScreenState);
        EventDispatcher.Instance.Subscribe("OnPurchasingViewLeave", RestoreAvatarCameras);
    }

    /// <summary>
    /// Each notification is null-checked, so unassigned ones are skipped rather than throwing.
    /// </summary>
    private void HideAllAvatarCollectionNotifications()
    {
        if(null != avatarCollectionsNotificationAdd)
            avatarCollectionsNotificationAdd.gameObject.SetActive(false);
        if(null != avatarCollectionsNotificationUndo)
            avatarCollectionsNotificationUndo.gameObject.SetActive(false);
        if(null != avatarCollectionsNotificationAlreadyAdded)
            avatarCollectionsNotificationAlreadyAdded.gameObject.SetActive(false);
        if(null != avatarCollectionsNotificationDeleted)
            avatarCollectionsNotificationDeleted.gameObject.SetActive(false);
        if(null != avatarCollectionsNotificationSelected)
            avatarCollectionsNotificationSelected.gameObject.SetActive(false);
        if(null != avatarCollectionsNotificationUnselected)
            avatarCollectionsNotificationUnselected.gameObject.SetActive(false);
    }

    private void LoadWardrobeItemIds()
    {
        // Starts from a new empty list, so the non-story path, an unsupported wardrobe index and
        // any caught exception all leave an empty list.
        equippedItemIds = new List<string>();
        if(ScreenStack.PopScreenReturnPrevious() == UiScreenId.screenStory)
        {
            try
            {
                // Wardrobe indices 0, 1 and 2 map to the first, second and third wardrobe item
                // lists of the active story's progress. Any other index is logged and the empty
                // list is kept.
                if(Account.Instance2.GetActiveStory2(-1).Body.WardrobeIndex == 0)
                {
                    equippedItemIds = Account.Instance2.GetActiveStory2(-1).Body.PinnedTags;
                    return;
                }
                if(Account.Instance2.GetActiveStory2(-1).Body.WardrobeIndex == 1)
                {
                    equippedItemIds = Account.Instance2.GetActiveStory2(-1).Body.BottomExtraPaths;
                    return;
                }
                if(Account.Instance2.GetActiveStory2(-1).Body.WardrobeIndex == 2)
                {
                    equippedItemIds = Account.Instance2.GetActiveStory2(-1).Body.LockedTags;
                    return;
                }
                GameUtils.LogDebugIfOn("SceneAvatarManager.Show(), unsupported wardrobe index:" + Account.Instance2.GetActiveStory2(-1).Body.WardrobeIndex.ToString());
            }
            catch(System.Exception exception)
            {
                GameUtils.LogException3(exception);
            }
        }
    }

    private void SyncSelectedAvatarCollectionToAnthology()
    {
        AvatarSaveData collection = selectedAvatarCollection;
        // Only a selected collection with ItemStyleIndex 0 that passes IsAvatarAllowedInCollection
        // is synced; anything else returns with no popup.
        if(collection == null || collection.ItemStyleIndex != 0)
        {
            return;
        }
        if(!IsAvatarAllowedInCollection(collection))
        {
            return;
        }
        // The collection's AccessoryIndex is used to find the anthology save, and its
        // WardrobeIndex to pick the list of packed keys.
        AnthologySave loadedSave = Account.Instance2.FindAnthologyEntry(collection.AccessoryIndex);
        if(loadedSave == null)
        {
            GameUtils.LogDebugIfOn("SceneAvatarManager.SyncSelectedAvatarCollectionToAnthology(): anthology save not available");
            return;
        }
        List<int> savedAnthologyCollections = GetWardrobePackIndices(null, loadedSave, collection.WardrobeIndex);
        if(savedAnthologyCollections == null)
        {
            GameUtils.LogDebugIfOn("SceneAvatarManager.SyncSelectedAvatarCollectionToAnthology(): anthology indices list not available");
            return;
        }

        // Searches the saved files for this avatar for one whose Tag matches, ignoring case. The
        // first match wins. A null Tag never matches, so it always leads to a new copy.
        AvatarSaveData _existing = null;
        for(int i = 0; i < savedAnthologyCollections.Count; i++)
        {
            if(AvatarSaveData.GetMajorIndex(savedAnthologyCollections[i]) == collection.AvatarIndex)
            {
                try
                {
                    string fileName = AvatarSaveData.BuildFileName(1, collection.AccessoryIndex, collection.AvatarIndex, 10, collection.WardrobeIndex, AvatarSaveData.GetMinorIndex(savedAnthologyCollections[i]));
                    // Missing, empty or unparsable files are skipped. Exceptions are logged and
                    // the loop moves on to the next key.
                    if(!PersistentFileHelper.PersistentFileExists("Collections/" + fileName))
                        continue;
                    string text = PersistentFileHelper.ReadPersistentSlashFile("Collections/" + fileName);
                    if(text == null || text.Length == 0)
                        continue;
                    JSONObject json = (JSONObject)JSON.Parse(text);
                    if(json == null)
                        continue;
                    AvatarSaveData _candidate = new AvatarSaveData();
                    _candidate.FromJson(json);
                    if(collection.Tag != null &&
                        string.Equals(collection.Tag, _candidate.Tag, StringComparison.OrdinalIgnoreCase))
                    {
                        _existing = _candidate;
                        break;
                    }
                }
                catch(Exception ex)
                {
                    GameUtils.LogException3(ex);
                }
            }
        }

        bool _isNew = false;
        if(_existing == null)
        {
            // Finds the lowest serial not yet used by this avatar. With serials 0, 1 and 3 in use,
            // the scan stops at 2.
            int _nextSerial = 0;
            while(true)
            {
                bool _used = false;
                for(int i = 0; i < savedAnthologyCollections.Count; i++)
                {
                    if(AvatarSaveData.GetMajorIndex(savedAnthologyCollections[i]) == collection.AvatarIndex &&
                        AvatarSaveData.GetMinorIndex(savedAnthologyCollections[i]) == _nextSerial)
                    { _used = true; break; }
                }
                if(!_used) break;
                _nextSerial++;
            }
            // Serials 0 to 149 are allowed; reaching 150 shows the full popup and writes nothing.
            if(_nextSerial >= 150)
            {
                ShowSyncFullPopup();
                return;
            }
            // A JSON round trip makes a separate object from the selected collection, so setting
            // the style, slot and serial does not change the selection.
            _existing = new AvatarSaveData();
            _existing.FromJson(collection.ToJson());
            _existing.ItemStyleIndex = 1;
            _existing.SlotIndex = 10;
            _existing.ColorIndex = _nextSerial;
            _isNew = true;
        }
        else
        {
            // For an existing file, it is rewritten only when HasMatchingScopeItem returns true.
            _isNew = HasMatchingScopeItem(collection, _existing);
        }

        if(_isNew)
        {
            // When the write fails, the full popup is shown and neither the key list nor
            // PendingNames is touched.
            if(!PersistentFileHelper.PublishTextToPersistent(_existing.ToJson().ToString(), "Collections/" + _existing.GetFileName()))
            {
                GameUtils.LogDebugIfOn("SceneAvatarManager.SyncSelectedAvatarCollectionToAnthology(): collection file write failed");
                ShowSyncFullPopup();
                return;
            }

            // Remove then Insert(0) moves the key to the front and keeps it in the list once,
            // whether it was there before or not.
            savedAnthologyCollections.Remove(AvatarSaveData.CombineIndex(_existing.AvatarIndex, _existing.ColorIndex));
            savedAnthologyCollections.Insert(0, AvatarSaveData.CombineIndex(_existing.AvatarIndex, _existing.ColorIndex));
            // PendingNames gets each file name at most once.
            if(!Account.Instance2.PendingNames.Contains(_existing.GetFileName()))
                Account.Instance2.PendingNames.Add(_existing.GetFileName());
            collectionsChanged = true;
        }

        // The success popup is also shown when a matching file existed and nothing was written.
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("congratstitle"), LocalizationManager2.Instance.GetLocalizedText("avatarcollectionssyncdone"),
            LocalizationManager2.Instance.GetLocalizedText("continue"), UiScreenId.popupSignInQuestion, 0.1f, 28);
    }

    private CustomWardrobeSettings GetActiveWardrobeSettings()
    {
        try
		{
            // Gives the settings for the anthology's current wardrobe index. It returns null when
            // there is no header, no extra settings, no save entry, or an index past the end. A
            // negative index throws, which is logged and also gives null.
            if(null != anthologyHeader && anthologyHeader.HasExtraWardrobeSettings())
            {
                var anthologyData = Account.Instance2.FindAnthologyEntry(anthologyHeader.index);
                if(anthologyData != null &&
                    anthologyData.WardrobeIndex < anthologyHeader.customWardrobeSettings.Count)
                {
                    return anthologyHeader.customWardrobeSettings[anthologyData.WardrobeIndex];
                }
            }
        }
        catch(Exception e)
        {
            GameUtils.LogException3(e);
        }
        return null;
	}

    private List<string> GetActiveItemIds()
    {
        if(null != allowedTrinketIds)
            return allowedTrinketIds;
        return defaultItemIds;
    }

    public void PreviousAssetOfComponentType()
    {
        // Passes true along with the current componentTypeFilter; ignored while characters
        // animate.
        if(!isAnimatingCharacters)
            _PreviousAssetOfComponentType(true, componentTypeFilter);
    }

    private void CloseWardrobeToStory()
    {
        CommonUserInterface.Instance.ResetConnectingAnimationState();
        LoadAvatarCollections();
        // The flag is set only after LoadAvatarCollections has been called.
        awaitingCollectionsResponse = true;
    }

    private void SwitchAvatarCollectionsInterface()
    {
        // Runs while the custom fader covers the screen. The newly selected wardrobe's settings
        // decide whether the collections interface is turned off or reset, and ResetCustomFader
        // runs after the fade-out.
        if(!HasAvatarCollectionsSettings())
            DeactivateAvatarCollectionsInterface();
        else
            ResetAvatarCollectionsInterface();
        UpdateActiveCollectionPage();
        RefreshAll();
        CommonUserInterface.Instance.GetFader().FadeOutWithCustomFader(GetWardrobeFadeOutTime(), ResetCustomFader);
    }

    private bool IsPointerOverUI(Vector2 screenPosition)
    {
        // Without an EventSystem no raycast is possible, so the pointer is treated as not over UI.
        if(null != EventSystem.current == false)
            return false;
        PointerEventData pointerData = new PointerEventData(EventSystem.current);
        pointerData.position = screenPosition;
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerData, results);
        for(int i = 0; i < results.Count; i++)
        {
            // A hit counts only if it or an ancestor has a component that handles events. A plain
            // image with no handler above it does not block the pointer.
            if(null != results[i].gameObject)
                if(results[i].gameObject.GetComponentInParent<IEventSystemHandler>() != null)
                    return true;
        }
        return false;
    }

    private void ResetSocialStatsData()
    {
        // The ready flag is cleared only when topPercent is positive and both a social integration
        // and a save are pending; otherwise it is left as it was.
        if(0 < topPercent && Account.Instance2.IsSocialIntegrationPending() && Account.Instance2.HasPendingSave())
            SocialStatsAvatarManager.dataIsReady = false;
    }
}
