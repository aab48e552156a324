/*
 * Ties the avatar screen's current outfit to saved collections, and keeps lobby and story avatars
 * consistent. AddOrUpdateAvatarCollection finds or creates a collection by title and context. It
 * saves the collection under "Collections/", moves it to the front of the collection list and of
 * the wardrobe's pack keys, and queues its file name in Account.Instance2.PendingNames.
 * UpdateCollectionSelection runs this for each of four outfit parts and records in changedSlots
 * and changedIds what was actually new. RemoveSelectedAvatarCollectionEntries later uses that
 * record to undo. pendingAvatarCollection is the state that add, reselect and undo share. Other
 * helpers filter visible avatars, read swipes and run the fades for leaving the screen.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using DG.Tweening;
using TMPro;

public partial class SceneAvatarManager : MonoBehaviour {
    /// <summary>
    /// Collects the avatar indices whose components may be shown, and the safe current selection
    /// always comes first. Unless auto suffix sync is active, it also adds the targets of every
    /// custom filtering option that matches currentAvatarFilter. That option must apply in the
    /// current context, which is story when storyHeader is set and lobby otherwise. Duplicates are
    /// skipped: selection 2 with targets {2, 5, 5} gives [2, 5].
    /// </summary>
    private List<int> GetActiveAvatarFilters() {

        List<int> list = new List<int>();
        list.Add(GetSafeSelectionIndex());

        if (!IsAutoSuffixSyncActive() && null != anthologyHeader && anthologyHeader.customAvatarFilteringOptions != null) {
            for (int i = 0; i < anthologyHeader.customAvatarFilteringOptions.Count; i++) {
                if (anthologyHeader.customAvatarFilteringOptions[i].avatarFilter == currentAvatarFilter) {
                    if ((null != storyHeader && anthologyHeader.customAvatarFilteringOptions[i].applyInsideStory) || (null == storyHeader && anthologyHeader.customAvatarFilteringOptions[i].applyInsideLobby)) {
                        if (anthologyHeader.customAvatarFilteringOptions[i].targetedAvatarFilters != null) {
                            for (int j = 0; j < anthologyHeader.customAvatarFilteringOptions[i].targetedAvatarFilters.Count; j++) {
                                if (!list.Contains(anthologyHeader.customAvatarFilteringOptions[i].targetedAvatarFilters[j])) {
                                    list.Add(anthologyHeader.customAvatarFilteringOptions[i].targetedAvatarFilters[j]);
                                }
                            }
                        }
                    }
                }
            }
        }

        return list;
    }

    private void HandleBackInput() {
        // Records bucket 65 on the account before opening the new-collection input.
        Account.Instance2.AddToBucket(65);

        ShowNewCollectionInput();
    }

    #region collections
    /// <summary>
    /// Returns early when no collection filter is selected, so nothing is rebuilt and the
    /// notification is not refreshed.
    /// </summary>
    public void UnselectSelectedAvatarCollectionFilter() {
        if (null == selectedAvatarCollection) {
            return;
        }

        ClearAvatarCollectionFilter();

        // reselect current avatar (show all)
        RefreshAvatarCollections(false, -1);

        // Runs after the rebuild, so the notification reflects the unfiltered state.
        RefreshCollectionsNotification();
    }
    /// <summary>
    /// Adds the current hair, face, clothes and trinket ids to the collection with the given title.
    /// Each "changed" flag reads isAppendingFilter straight after its own call, so it must be read
    /// before the next part is added. Otherwise it would report the result of a later part.
    /// </summary>
    private void UpdateCollectionSelection(string collectionTitle) {
        bool hairValid = AddItemToAvatarCollection(AvatarPartSlot.hair, hairAssetName, collectionTitle);
        bool hairChanged = hairValid && isAppendingFilter;

        string faceId = faceAssetName;
        // The face and body ids are joined with ";" only when both are non-empty. Face "a" with
        // body "b" gives "a;b", and with an empty body the id stays "a".
        if (faceAssetName.Length > 0 && bodyAssetName.Length > 0) {
            faceId = faceAssetName + ";" + bodyAssetName;
        }
        bool faceValid = AddItemToAvatarCollection(AvatarPartSlot.face, faceId, collectionTitle);
        bool faceChanged = faceValid && isAppendingFilter;

        bool clothesValid = AddItemToAvatarCollection(AvatarPartSlot.clothes, clothesAssetName, collectionTitle);
        bool clothesChanged = clothesValid && isAppendingFilter;

        bool trinketValid = AddItemToAvatarCollection(AvatarPartSlot.trinket, fourthAvatarId, collectionTitle);
        bool trinketChanged = trinketValid && isAppendingFilter;

        // any valid packs
        if (hairValid || faceValid || clothesValid || trinketValid) {
            // The undo record is reset only when at least one part was valid. A fully failed
            // attempt therefore keeps the previous record.
            changedSlots.Clear();
            changedIds.Clear();

            if (hairChanged) {
                changedSlots.Add(AvatarPartSlot.hair);
                changedIds.Add(hairAssetName);
            }

            if (faceChanged) {
                changedSlots.Add(AvatarPartSlot.face);
                changedIds.Add(faceId);
            }

            if (clothesChanged) {
                changedSlots.Add(AvatarPartSlot.clothes);
                changedIds.Add(clothesAssetName);
            }

            if (trinketChanged) {
                changedSlots.Add(AvatarPartSlot.trinket);
                changedIds.Add(fourthAvatarId);
            }

            // When nothing was new, pendingAvatarCollection is cleared so that a later undo has
            // nothing to remove. The user is then shown the already-added notice instead.
            if (hairChanged || faceChanged || clothesChanged || trinketChanged) {
                ShowCollectionAddNotification(LocalizationManager2.Instance.GetLocalizedText("avatarcollectionsalltitle"), collectionTitle);
            } else {
                pendingAvatarCollection = null;

                ShowAlreadyAddedNotification(LocalizationManager2.Instance.GetLocalizedText("avatarcollectionsalltitle"), collectionTitle);
            }
        }

        // Runs on every path, even when no part was valid.
        ShowNoRoomPopupIfPending();
    }

    // releases the current filter
    private void RefreshAvatarCollections(bool applySelection = false, int buildMode = 1) {
        // Runs the steps in a fixed order: clear state, copy the filter set, rebuild the
        // collection ids, apply the selection only when asked, then rebuild the avatar with
        // buildMode. applySelection is therefore always applied to freshly rebuilt ids. Scroll
        // buttons and filter count pulses are updated last.
        ClearCollectionState();

        CopyFilterSetAndRefresh();

        RebuildCollectionIds();

        if (applySelection) {
            ApplyCollectionSelection();
        }

        InitializeAndBuildAvatar(true, true, buildMode);
        UpdateScrollButtonsInteractable();

        PulseFilterCounts();
    }

    private void ShowAlreadyAddedNotification(string allTitle, string collectionTitle) {
        // Does nothing when either the notification or its title text is missing.
        if (null == avatarCollectionsNotificationAlreadyAdded || null == avatarCollectionsNotificationAlreadyAddedTitle) {
            return;
        }

        DismissAllNotifications();
        HideStoryHeader();

        // Turning the object off and on again restarts it through Unity's OnDisable/OnEnable, even
        // if it was already showing.
        avatarCollectionsNotificationAlreadyAdded.gameObject.SetActive(false);
        avatarCollectionsNotificationAlreadyAdded.gameObject.SetActive(true);

        string message = LocalizationManager2.Instance.GetLocalizedText("avatarcollectionsnotifalreadyadded");
        // Both titles are wrapped in quotes after TruncateAtIndex is called with a limit of 16 and
        // "..." as the suffix.
        message = message.Replace("XXX", "\"" + GameUtils.TruncateAtIndex(allTitle, 16, "...") + "\"");
        message = message.Replace("YYY", "\"" + GameUtils.TruncateAtIndex(collectionTitle, 16, "...") + "\"");

        // The message is applied through SetText and also assigned to text directly.
        avatarCollectionsNotificationAlreadyAddedTitle.SetText(message, true);
        avatarCollectionsNotificationAlreadyAddedTitle.text = message;
    }

    /// <summary>
    /// Coroutine that refreshes the view and may hide the social stats button, then waits the
    /// delay. If TrySyncAvatarCollections returns false, the screen is left through a fade-in that
    /// calls LeaveAvatarScreen when it finishes. Music is killed over the fader's fade-in duration,
    /// but only when canDiscard is false.
    /// </summary>
    private IEnumerator FadeInAfterDelay(float delay) {
        SetSlidingPanelShown(false, true);

        if ((topPercent > 0) && Account.Instance2.IsSocialIntegrationPending() && Account.Instance2.HasPendingSave() && SocialStatsAvatarManager.InstanceInitialized() && SocialStatsAvatarManager.dataIsReady) {
            // hide stats button if necessary
            SocialStatsAvatarManager.Instance.Hide();
        }

        yield return new WaitForSeconds(delay);

        if (!TrySyncAvatarCollections()) {
            if (!canDiscard) {
                AudioManager.SharedInstance.KillMusic("", CommonUserInterface.Instance.GetFader().GetFadeInDuration());
            }
            CommonUserInterface.Instance.GetFader().FadeIn(LeaveAvatarScreen);
        }
    }

    private void ApplyStoryWardrobeFade() {
        // Custom Fade In / Out Supersede
        float fadeTime = GetWardrobeFadeTime();
        // A positive custom wardrobe fade time, scaled by GetAsf2Scale, sets how long the music
        // fades. Otherwise the fader's own fade-in duration is used.
        if (fadeTime > 0) {
            AudioManager.SharedInstance.KillMusic("", fadeTime * GameBalance.Instance.GetAsf2Scale());
        } else {
            AudioManager.SharedInstance.KillMusic("", CommonUserInterface.Instance.GetFader().GetFadeInDuration());
        }

        SetSlidingPanelShown(false, true);

        // Saves the selection before OptionalLines is cleared and the custom fader is installed.
        SaveSelectionToState(true);

        // Custom Fade In / Out Supersede
        if (null != GetCurrentScreenSave()) {
            // GetCurrentScreenSave is looked up again here, so it follows whichever screen the
            // stack reports as previous: the lobby slot, the story loadout or none.
            GetCurrentScreenSave().OptionalLines = null;
        }

        // Installs the custom fader from fader settings 1 only when the anthology provides them,
        // with the fader asset looked up by assetIndex.
        if (anthologyHeader.GetCustomFaderSettings(1) != null) {
            CommonUserInterface.Instance.GetFader().SetCustomFader(AssetLookup.FindCustomFader(anthologyHeader.GetCustomFaderSettings(1).assetIndex), anthologyHeader.GetCustomFaderSettings(1));
        }
    }

    private void ShowSyncFullPopup() {
        // Informational popup with a single OK button and no callback, built only from localized
        // keys.
        CommonUserInterface.Instance.ShowGenericPopup(
            LocalizationManager2.Instance.GetLocalizedText("importanttitle"),
            LocalizationManager2.Instance.GetLocalizedText("avatarcollectionssyncfull"),
            LocalizationManager2.Instance.GetLocalizedText("ok"),
            UiScreenId.popupSignInQuestion, 0.1f, 28
        );
    }

    private bool IsSlidingPanelButtonAvailable() {
        // True only when the button exists, is active itself and is interactable. activeSelf
        // ignores whether its parents are active.
        return null != slidingPanelButtonShow &&
            slidingPanelButtonShow.gameObject.activeSelf &&
            (slidingPanelButtonShow.interactable);
    }

    private void ClearCachedWardrobeState() {
        // Drops the cached asset components, avatars, lobby slot and story loadout, then clears
        // the avatar characters. wardrobeSettings is cleared last.
        bodyAssetComponent = null;
        hairAssetComponent = null;
        clothesAssetComponent = null;
        hairAvatar = null;
        clothesAvatar = null;
        countAvatar = null;
        currentAvatarSlot = null;
        currentLoadout = null;

        ClearAvatarCharacters();

        wardrobeSettings = null;
    }

    /// <summary>
    /// Reads one swipe from touch or mouse and moves through the assets of the current component
    /// type. With touches, only the first touch is read, and a second finger cancels the gesture.
    /// The mouse is read only when there are no touches. isBusy marks a gesture that started away
    /// from the UI while CanShowSwipeTutorial(false) allowed it.
    /// </summary>
    private void HandleSwipeInput() {
        try {
            bool began = false;
            bool ended = false;
            bool canceled = false;

            Vector2 position = Vector2.zero;

            if (Input.touchCount > 0) {
                Touch touch = Input.GetTouch(0);
                position = touch.position;

                if (TouchPhase.Began == touch.phase) {
                    began = true;
                } else if (TouchPhase.Ended == touch.phase) {
                    ended = true;
                } else if (TouchPhase.Canceled == touch.phase) {
                    canceled = true;
                }

                // touch count
                if (Input.touchCount > 1) {
                    canceled = true;
                }
            } else {
                position = Input.mousePosition;

                if (Input.GetMouseButtonDown(0)) {
                    began = true;
                } else if (Input.GetMouseButtonUp(0)) {
                    ended = true;
                }
            }

            // Cancel takes priority over a start or end in the same frame.
            if (canceled) {
                isBusy = false;
            } else if (began) {
                isBusy = CanShowSwipeTutorial(false) && !IsPointerOverUI(position);
                scrollPosition = position;
                swipeTutorialTimer = Time.unscaledTime;
            } else if (ended && isBusy) {
                isBusy = false;

                if (!CanShowSwipeTutorial(true)) {
                    return;
                }

                // Rejects a gesture held longer than tutorialHoldTime, measured in unscaled time
                // so that time scale has no effect.
                if (Time.unscaledTime - swipeTutorialTimer > tutorialHoldTime) return;

                Vector2 delta = position - scrollPosition;
                // The horizontal distance must reach Screen.width times panelSlideDelay: a width
                // of 1080 with 0.1 needs 108 pixels. It must also be at least the vertical
                // distance times pulseLoopDuration, so mostly vertical drags are ignored.
                if (Mathf.Abs(delta.x) < Screen.width * panelSlideDelay) return;
                if (Mathf.Abs(delta.x) < Mathf.Abs(delta.y) * pulseLoopDuration) return;

                FadeOutAvatarCollectionsPanel(true);

                // Stores the frame of this swipe in lastClickFrame.
                lastClickFrame = Time.frameCount;

                // A leftward swipe, with negative delta x, goes to the previous asset, and a
                // rightward swipe goes to the next.
                if (delta.x < 0) {
                    PreviousAssetOfComponentType();
                } else {
                    NextAssetOfComponentType();
                }
            }
        } catch (Exception e) {
            // Exceptions are logged and not rethrown, so one bad input frame does not break the
            // caller.
            GameUtils.LogException3(e);
        }
    }

    private float GetWardrobeFadeOutTime() {
        // The custom fade-out time is used only when the anthology has fader settings 1 and the
        // time is positive. Otherwise -1 is returned to mean none.
        if (null != anthologyHeader && anthologyHeader.GetCustomFaderSettings(1) != null && wardrobeScrollCustomFadeOutTime > 0) {
            return wardrobeScrollCustomFadeOutTime;
        }
        return -1;
    }

    private void ResetDefaultComponentIds() {
        // Resets the six component ids to fixed literal defaults, and the body id becomes empty.
        faceAssetName = "nsktk";
        bodyAssetName = "";
        clothesAssetName = " ";

        hairAssetName = "profilenametitleshort";
        fourthAvatarId = "trsv";
        countId = "wdb";
    }

    private void ReselectPendingAvatarCollection() {
        // Reselects the pending collection only if it is still in the current wardrobe's list, for
        // example after it was deleted elsewhere.
        if (null == pendingAvatarCollection) {
            return;
        }

        List<AvatarSaveData> collections = GetCollectionItemsByCategory(GetSelectedWardrobeIndex());
        if ((null == collections) || !collections.Contains(pendingAvatarCollection)) {
            return;
        }

        SelectAvatarCollectionFilter(pendingAvatarCollection);

        // Hides the add notification at once, because the collection it announced is now the
        // active filter.
        if (avatarCollectionsNotificationAdd.gameObject.activeSelf) {
            avatarCollectionsNotificationAdd.ForceDisappearAnimation();
        }
    }

    private void SyncLobbyAndStoryAvatarComponents() {
        try {
            if ((UiScreenId.screenLobby == ScreenStack.PopScreenReturnPrevious()) && (null != currentAvatarSlot)) {
                bool lobbyIsEmpty = true;
                // The last two lines are left out of the emptiness check: with 7 lines, only
                // indices 0 to 4 are checked.
                for (int i = 0; i < currentAvatarSlot.Lines.Length - 2; i++) {
                    if (currentAvatarSlot.Lines[i] != null && currentAvatarSlot.Lines[i].Length > 0) {
                        lobbyIsEmpty = false;
                        break;
                    }
                }

                if (Account.Instance2.CurrentStoryIndex >= 0) {
                    DialogEntry storyEntry = Account.Instance2.GetStorySaveSafe(Account.Instance2.CurrentStoryIndex, -1).Body.GetActiveAvatar(Account.Instance2.GetFallbackSlot().WardrobeIndex);

                    if (lobbyIsEmpty) { // FirstStory -> AnthologyStory avatar sync
                        for (int i = 0; i < storyEntry.Lines.Length; i++) {
                            if (null != storyEntry.Lines[i]) {
                                currentAvatarSlot.Lines[i] = storyEntry.Lines[i];
                            }
                        }

                        GameUtils.LogDebugIfEnabled("SceneAvatarManager.SyncLobbyAndStoryAvatarComponents(), first story->anthology avatar sync for wardrobe index:" + Account.Instance2.GetFallbackSlot().WardrobeIndex);
                    }

                    // overlay may be forced based on the current deck
                    if (null != wardrobeSettings && wardrobeSettings.avatarOverlayDefault.Length > 0) {
                        currentAvatarSlot.Lines[5] = wardrobeSettings.avatarOverlayDefault;
                    } else {
                        currentAvatarSlot.Lines[5] = "avataroverlay0"; // no forced overlay: lobby default
                    }

                    // Story overlay ids of one character or fewer are not resolved, so the forced
                    // or default overlay stays.
                    if (storyEntry.Lines[5].Length > 1) {
                        AssetAvatarComponent overlayComponent = AssetLookup.SelectAvatarComponent(storyEntry.Lines[5], AvatarPartSlot.overlay, NavigationDirection.none, storyHeader, anthologyHeader, overlayFilters, currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());

                        if (null != overlayComponent && overlayComponent.showOverlayOutsideStory) {
                            currentAvatarSlot.Lines[5] = storyEntry.Lines[5];
                        }
                    }
                }
            }
        } catch (Exception e) {
            // Errors are logged and swallowed, so the lobby slot may be left partly synced.
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Undo step that removes each recorded pair of slot and id from the pending collection. Pairs
    /// are matched by position, up to the shorter of the two lists.
    /// </summary>
    private void RemoveSelectedAvatarCollectionEntries() {
        if (null == pendingAvatarCollection || changedIds.Count == 0) {
            return;
        }

        bool removed = false;
        for (int i = 0; i < changedIds.Count && i < changedSlots.Count; i++) {
            if (pendingAvatarCollection.RemoveComponent(changedSlots[i], changedIds[i])) {
                removed = true;
            }
        }

        if (removed) {
            // An emptied collection is deleted outright. Otherwise it is saved again and its file
            // name queued once. The view is rebuilt only when that collection is the active
            // filter.
            if (0 == pendingAvatarCollection.GetTotalCount()) {
                DeleteAvatarCollection(pendingAvatarCollection, false);
                pendingAvatarCollection = null;
            } else {
                if (PersistentFileHelper.PublishTextToPersistent(pendingAvatarCollection.ToJson().ToString(), "Collections/" + pendingAvatarCollection.GetFileName()) && !Account.Instance2.PendingNames.Contains(pendingAvatarCollection.GetFileName())) {
                    Account.Instance2.PendingNames.Add(pendingAvatarCollection.GetFileName());
                }

                if (selectedAvatarCollection == pendingAvatarCollection) {
                    RefreshAvatarCollections(false, 1);
                }
            }
        }

        // The undo record and pending collection are cleared, so the same undo cannot run twice.
        // The undo notification is shown even when no pair was actually removed.
        changedSlots.Clear();
        changedIds.Clear();
        pendingAvatarCollection = null;

        DismissAllNotifications();
        HideStoryHeader();

        avatarCollectionsNotificationUndo.gameObject.SetActive(false);
        avatarCollectionsNotificationUndo.gameObject.SetActive(true);

        string title = LocalizationManager2.Instance.GetLocalizedText("avatarcollectionsundotitle");
        // Puts pendingFilterText and lastFilterText, in quotes, into the XXX and YYY placeholders.
        title = title.Replace("XXX", "\"" + pendingFilterText + "\"");
        title = title.Replace("YYY", "\"" + lastFilterText + "\"");

        avatarCollectionsNotificationUndoTitle.SetText(title, true);
        avatarCollectionsNotificationUndoTitle.text = title;
    }

    /// <summary>
    /// Turns off every enabled Canvas on the target, its parents and its children, including
    /// inactive ones. Each one is recorded once in disabledCanvases. Canvases that were already off
    /// are not recorded, so the list holds only canvases this method turned off.
    /// </summary>
    private void DisableCanvasesAround(GameObject target) {
        if (null == target) {
            return;
        }

        Canvas[] parentCanvases = target.GetComponentsInParent<Canvas>(true);
        for (int i = 0; i < parentCanvases.Length; i++) {
            if (parentCanvases[i].enabled && !disabledCanvases.Contains(parentCanvases[i])) {
                parentCanvases[i].enabled = false;
                disabledCanvases.Add(parentCanvases[i]);
            }
        }

        Canvas[] childCanvases = target.GetComponentsInChildren<Canvas>(true);
        for (int i = 0; i < childCanvases.Length; i++) {
            if (childCanvases[i].enabled && !disabledCanvases.Contains(childCanvases[i])) {
                childCanvases[i].enabled = false;
                disabledCanvases.Add(childCanvases[i]);
            }
        }
    }

    /// <summary>
    /// Maps wardrobe index 0, 1 or 2 to AccessoryId, AdValue or AbsoluteValue. The story save is
    /// used when present and the anthology save otherwise. Any other index, or no save at all,
    /// returns 1. A story save with index 3 returns 1 without looking at the anthology save.
    /// </summary>
    private int GetSlotValue(StorySaveData storySave, AnthologySave anthologySave, int wardrobeIndex) {
        if (null != storySave) {
            if (0 == wardrobeIndex) {
                return storySave.Body.Priority;
            } else if (1 == wardrobeIndex) {
                return storySave.Body.Weight;
            } else if (2 == wardrobeIndex) {
                return storySave.Body.Tick;
            }
        } else if (null != anthologySave) {
            if (0 == wardrobeIndex) {
                return anthologySave.AccessoryId;
            } else if (1 == wardrobeIndex) {
                return anthologySave.AdValue;
            } else if (2 == wardrobeIndex) {
                return anthologySave.AbsoluteValue;
            }
        }

        return 1;
    }

    /// <summary>
    /// Returns false for an empty title or id, a missing save or a full wardrobe, and true
    /// otherwise, even when nothing new was added. isAppendingFilter ends up true only when a
    /// collection was created or the component was new. Callers read it right after the call.
    /// </summary>
    public bool AddOrUpdateAvatarCollection(string title, int anthologyIndex, int slotIndex, int wardrobeIndex, AvatarPartSlot componentType, string componentId) {
        isAppendingFilter = false;
        isAnnouncementPending = false;

        if (title == null || title.Length == 0 || componentId == null || componentId.Length == 0) {
            GameUtils.LogDebugIfOn("SceneAvatarManager.AddOrUpdateAvatarCollection(): invalid title or component id");
            return false;
        }

        AnthologySave anthologySave = Account.Instance2.FindAnthologyEntry(anthologyHeader.index);
        StorySaveData storySave = null;
        // Type 1 is used for the lobby or any other screen, and type 0 when the previous screen is
        // a story. The story save is required only for type 0.
        int screenType = 1;
        if (UiScreenId.screenStory == ScreenStack.PopScreenReturnPrevious()) {
            screenType = 0;
            storySave = Account.Instance2.GetActiveStory2(-1);
        }

        if (null == anthologySave || ((0 == screenType) && (null == storySave))) {
            GameUtils.LogDebugIfOn("SceneAvatarManager.AddOrUpdateAvatarCollection(): save not available");
            return false;
        }

        List<AvatarSaveData> collections = GetCollectionItemsByCategory(wardrobeIndex);
        if (null == collections) {
            return false;
        }

        AvatarSaveData collection = null;

        for (int i = 0; i < collections.Count; i++) {
            // A collection matches when its screen type, anthology, safe avatar selection, slot
            // and wardrobe are all equal and its title matches ignoring case. "Blue" and "blue"
            // therefore share one collection.
            if (collections[i].ItemStyleIndex == screenType && collections[i].AccessoryIndex == anthologyIndex && collections[i].AvatarIndex == GetSafeSelectionIndex() && collections[i].SlotIndex == slotIndex && collections[i].WardrobeIndex == wardrobeIndex && string.Equals(title, collections[i].Tag, StringComparison.OrdinalIgnoreCase)) {
                collection = collections[i];
                break;
            }
        }

        bool changed = false;

        if (null == collection) {
            int freeIndex = GetNextAvailableCollectionSlot(wardrobeIndex);

            // Free slots run below 150: index 149 is accepted, while 150 fails and sets
            // isAnnouncementPending.
            if (150 <= freeIndex) {
                GameUtils.LogDebugIfOn("SceneAvatarManager.AddOrUpdateAvatarCollection(): no free collection index left for this wardrobe");
                isAnnouncementPending = true;
                return false;
            }

            collection = new AvatarSaveData();
            collection.Tag = title;
            collection.ItemStyleIndex = screenType;
            collection.AccessoryIndex = anthologyIndex;
            collection.AvatarIndex = GetSafeSelectionIndex();
            collection.SlotIndex = slotIndex;
            collection.WardrobeIndex = wardrobeIndex;
            collection.ColorIndex = freeIndex;

            collections.Add(collection);

            changed = true;
        }

        // Set before the component is added, so reselect and undo target this collection even when
        // the part was already there.
        pendingAvatarCollection = collection;

        if (collection.AddComponent(componentType, componentId)) {
            changed = true;
        }

        isAppendingFilter = changed;

        if (!changed) {
            return true;
        }

        // Only a successful save reorders the lists and queues the file. If the save fails, a new
        // collection stays in memory where it was added.
        if (PersistentFileHelper.PublishTextToPersistent(collection.ToJson().ToString(), "Collections/" + collection.GetFileName())) {
            List<int> packIndices = GetWardrobePackIndices(storySave, anthologySave, wardrobeIndex);
            if (null != packIndices) {
                // Removing and then inserting at index 0 moves the key to the front without
                // duplicating it. A key that was missing is simply inserted.
                packIndices.Remove(AvatarSaveData.CombineIndex(collection.AvatarIndex, collection.ColorIndex));
                packIndices.Insert(0, AvatarSaveData.CombineIndex(collection.AvatarIndex, collection.ColorIndex));
            }
            collections.Remove(collection);
            collections.Insert(0, collection);

            if (!Account.Instance2.PendingNames.Contains(collection.GetFileName())) {
                Account.Instance2.PendingNames.Add(collection.GetFileName());
            }
        }

        return true;
    }

    private DialogEntry GetCurrentScreenSave() {
        // The previous screen decides which save is edited: the lobby slot, the story loadout, or
        // null for any other screen.
        if (ScreenStack.PopScreenReturnPrevious() == UiScreenId.screenLobby) {
            return currentAvatarSlot;
        } else if (ScreenStack.PopScreenReturnPrevious() == UiScreenId.screenStory) {
            return currentLoadout;
        }

        return null;
    }

    // filter
    private bool IsAvatarAllowedInCollection(AvatarSaveData collection) {
        // Null is rejected, while auto suffix sync or the anthology's lobby flag allows every
        // collection. Otherwise the collection must belong to the anthology's current avatar for
        // its wardrobe. It may also be allowed by a lobby option: with anthology avatar 3,
        // collection avatar 7 and an option for filter 3 that targets [7], the collection is
        // allowed. Only applyInsideLobby is checked here, whatever the current screen.
        if (null == collection) {
            return false;
        }

        if (IsAutoSuffixSyncActive()) {
            return true;
        } else if ((null != anthologyHeader) && (anthologyHeader.ignoreAvatarFilterForLobby)) {
            return true;
        }

        AnthologySave anthologySave = Account.Instance2.FindAnthologyEntry(collection.AccessoryIndex);
        if (null == anthologySave) {
            return false;
        }

        int avatarIndex = anthologySave.GetAvatarIndex(collection.WardrobeIndex);
        if (avatarIndex == collection.AvatarIndex) {
            return true;
        }

        if (null != anthologyHeader && anthologyHeader.customAvatarFilteringOptions != null) {
            for (int i = 0; i < anthologyHeader.customAvatarFilteringOptions.Count; i++) {
                if (anthologyHeader.customAvatarFilteringOptions[i].avatarFilter == avatarIndex && anthologyHeader.customAvatarFilteringOptions[i].applyInsideLobby && anthologyHeader.customAvatarFilteringOptions[i].targetedAvatarFilters != null && anthologyHeader.customAvatarFilteringOptions[i].targetedAvatarFilters.Contains(collection.AvatarIndex)) {
                    return true;
                }
            }
        }

        return false;
    }

    private void DestroyPreviewObject() {
        // Stops DOTween tweens on the canvas group before the object is destroyed. Both references
        // are cleared even when there was nothing to destroy.
        if (null != swipeTutorialObject) {
            if (null != avatarCollectionsCanvasGroup) {
                avatarCollectionsCanvasGroup.DOKill();
            }
            Destroy(swipeTutorialObject);
        }
        swipeTutorialObject = null;
        avatarCollectionsCanvasGroup = null;
    }

    private void SyncCollectionHeaderImage() {
        // Copies the sprite from the hidden selected or unselected template, depending on whether
        // a collection filter is active. If any piece is missing, the header's sprite is left as
        // it is.
        if (null == avatarCollectionsHeader) {
            return;
        }

        GameObject source = avatarCollectionsHeaderHiddenUnselected;
        if (null != selectedAvatarCollection) {
            source = avatarCollectionsHeaderHiddenSelected;
        }

        if (null == source) {
            return;
        }

        Image headerImage = avatarCollectionsHeader.GetComponent<Image>();
        Image sourceImage = source.GetComponent<Image>();

        if (null == headerImage || null == sourceImage) {
            return;
        }

        headerImage.sprite = sourceImage.sprite;
    }
    #endregion
}
