/*
 * Builds the avatar customisation screen's behaviour around named collections of saved pieces.
 * OpenAvatarScreen resets state, takes over the current environment, loads the default ids and
 * refreshes every slot. RefreshAvatarComponents picks the equipped component for each slot and
 * fills in each filter's count. Collection edits check the game pass and a tutorial flag, then go
 * through the popup text handled by ApplyPopupInput. Renames are written to a per-collection file.
 * The options panel slides in or out from lastPointerPosition, by a distance that grows on tall
 * narrow screens.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class SceneAvatarManager : MonoBehaviour
{
    /// <summary>
    /// Clears other notifications and the story header, then shows the "added" notice with a title
    /// built from the localized template. XXX is replaced by the quoted item name and YYY by the
    /// quoted collection name. Each name is cut at 16 characters with "..." and the cut texts are
    /// kept in pendingFilterText and lastFilterText.
    /// </summary>
    private void ShowCollectionAddNotification(string itemName, string collectionName)
    {
        DismissAllNotifications();
        HideStoryHeader();
        // Turning the object off before turning it on makes Unity run its enable handling again,
        // so the notice restarts even if it was still showing.
        avatarCollectionsNotificationAdd.gameObject.SetActive(false);
        avatarCollectionsNotificationAdd.gameObject.SetActive(true);
        string str = LocalizationManager2.Instance.GetLocalizedText("avatarcollectionsaddtitle");
        pendingFilterText = GameUtils.TruncateAtIndex(itemName, 16, "...");
        str = str.Replace("XXX", "\"" + pendingFilterText + "\"");
        lastFilterText = GameUtils.TruncateAtIndex(collectionName, 16, "...");
        str = str.Replace("YYY", "\"" + lastFilterText + "\"");
        avatarCollectionsNotificationAddTitle.SetText(str);
        avatarCollectionsNotificationAddTitle.text = str;
    }

    /// <summary>
    /// Returns false at once for a null or empty item id. Otherwise returns whatever
    /// AddOrUpdateAvatarCollection reports.
    /// </summary>
    private bool AddItemToAvatarCollection(AvatarPartSlot slot, string itemId, string collectionId)
    {
        if (itemId == null || itemId.Length == 0)
        {
            return false;
        }
        // The active story's save is used only when the previous screen is the story screen. From
        // any other screen GetAvatarFilterOrder receives null.
        StorySaveData storySave = null;
        if (ScreenStack.PopScreenReturnPrevious() == UiScreenId.screenStory)
        {
            storySave = Account.Instance2.GetActiveStory2(-1);
        }
        return AddOrUpdateAvatarCollection(collectionId, anthologyHeader.index, GetAvatarFilterOrder(storySave), GetSelectedWardrobeIndex(), slot, itemId);
    }

    /// <summary>
    /// The checks run in a fixed order. Without an active game pass, the player gets a yes/no
    /// subscription popup and the upsell event is recorded. With a pass but story flag 68 unset,
    /// the tutorial popup runs instead. Only when both checks pass does the create-collection popup
    /// open.
    /// </summary>
    public void AddAllToAvatarCollection()
    {
        PassProductInfo passInfo = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
        if (passInfo == null)
        {
            SubscriptionUpsellTracker.SetPendingUpsell(AnalyticsEventId.subAvColl);
            CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("avatarcollectionssubrequiredtitle"),
                LocalizationManager2.Instance.GetLocalizedText("avatarcollectionssubrequired1"), LocalizationManager2.Instance.GetLocalizedText("yes"),
                LocalizationManager2.Instance.GetLocalizedText("no"), ConfirmSubscriptionRequired, DoNothing, UiScreenId.popupSignInQuestion, 0.0f, 28);
            return;
        }
        if (!Account.Instance2.IsStoryFlagSet(68))
        {
            ShowConfirmationPopup("avatarcollectionstutor5title", "avatarcollectionstutor5body", "", CompleteCollectionSyncTutorial);
            return;
        }
        OpenCollectionCreatePopup();
    }

    /// <summary>
    /// Makes the selected filter title jump up by filterCountsPulseJumpHeight and fall back. Each
    /// half takes filterCountsPulseStepTime, so the whole pulse lasts twice that.
    /// </summary>
    private void PulseSelectedFilterTitle()
    {
        if (null == avatarCollectionsSelectedFilterTitle)
        {
            return;
        }
        // Kill(false) stops any running pulse where it stands, without jumping it to its end.
        if (avatarCollectionsTween != null)
        {
            avatarCollectionsTween.Kill(false);
            avatarCollectionsTween = null;
        }
        // The resting position is captured only on the first pulse. A pulse started while the
        // title is mid-jump therefore still snaps back to the true rest position and does not
        // drift upward.
        if (!isCollectionFilterActive)
        {
            filterScrollPosition = avatarCollectionsSelectedFilterTitle.rectTransform.anchoredPosition;
            isCollectionFilterActive = true;
        }
        avatarCollectionsSelectedFilterTitle.rectTransform.anchoredPosition = filterScrollPosition;
        avatarCollectionsTween = DOTween.Sequence();
        avatarCollectionsTween.Append(avatarCollectionsSelectedFilterTitle.rectTransform
        .DOAnchorPosY(filterScrollPosition.y + filterCountsPulseJumpHeight, filterCountsPulseStepTime, false)
        .SetEase<Tweener>(Ease.OutQuad));
        avatarCollectionsTween.Append(avatarCollectionsSelectedFilterTitle.rectTransform
        .DOAnchorPosY(filterScrollPosition.y, filterCountsPulseStepTime, false)
        .SetEase<Tweener>(Ease.InQuad));
    }

    /// <summary>
    /// Returns the collection's item ids for a slot that can still be selected under the current
    /// filters and wardrobe. Empty and duplicate ids are dropped. Face entries keep only the text
    /// before the first ';'. For example, face entries "a;1", "a;2" and "b" become "a" and "b"
    /// before validation.
    /// </summary>
    private List<string> GetValidCollectionItemIds(AvatarPartSlot slot, string fallbackId)
    {
        List<string> itemIds = new List<string>();
        JSONArray jsonarray = selectedAvatarCollection.GetOwnedIds(slot);
        if (null != jsonarray)
        {
            for (int index = 0; index < jsonarray.Count; index++)
            {
                string textvalue = jsonarray[index].Value;
                if (AvatarPartSlot.face == slot && textvalue != null && textvalue.Contains(";"))
                {
                    textvalue = textvalue.Substring(0, textvalue.IndexOf(";"));
                }
                if (textvalue != null && textvalue.Length > 0 && (-1 == itemIds.IndexOf(textvalue)))
                {
                    itemIds.Add(textvalue);
                }
            }
        }
        List<string> singleItem = new List<string>();
        // Walks backwards so RemoveAt does not shift entries that are still to be checked. Each id
        // is tested alone, as a one-item list, so an id is removed when SelectAvatarComponent
        // returns null for it.
        for (int itemIndex = itemIds.Count - 1; itemIndex >= 0; itemIndex--)
        {
            singleItem.Clear();
            singleItem.Add(itemIds[itemIndex]);
            if (null == AssetLookup.SelectAvatarComponent(itemIds[itemIndex], slot, NavigationDirection.none, storyHeader, anthologyHeader,
            singleItem, currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex()))
            {
                itemIds.RemoveAt(itemIndex);
            }
        }
        // The fallback is added only when nothing valid is left and the fallback is non-empty. So
        // an empty list comes back only when both sources are empty.
        if (itemIds.Count == 0 && fallbackId != null && fallbackId.Length > 0)
        {
            itemIds.Add(fallbackId);
        }
        return itemIds;
    }

    /// <summary>
    /// Prepares and shows the screen. If no anthology header is found for the active entry, it
    /// returns early after the camera and reset steps, with hasInitialized already set.
    /// </summary>
    public void OpenAvatarScreen(List<string> clothesFilters, List<string> bodyAvatarIds, List<string> itemIds, List<string> overlayFilterIds,
    GameObject environment, bool hideDiscard, bool allowDiscard, bool sceneLoading, bool showVfxBack)
    {
        ResetCollectionState();
        topPercent = -1;
        isAvatarCollectionsOpen = false;
        isBusy = false;
        DestroyPreviewObject();
        ApplicationFocusManager.QueueEnableRequestDeferred();

        // Both UI cameras must exist for either to be toggled. The main UI camera is always turned
        // on, and the VFX backdrop camera follows showVfxBack.
        if (null != cameraUI2 && null != cameraUI2VFXBack)
        {
            if (showVfxBack)
            {
                cameraUI2.gameObject.SetActive(true);
                cameraUI2VFXBack.gameObject.SetActive(true);
            }
            else
            {
                cameraUI2.gameObject.SetActive(true);
                cameraUI2VFXBack.gameObject.SetActive(false);
            }
        }
        hasInitialized = true;
        anthologyHeader = AssetLookup.FindAnthologyHeader(Account.Instance2.GetActiveEntry().AnthologyIndex);
        if (null == anthologyHeader)
        {
            GameUtils.LogDebugLineIfEnabled("rsind");
            return;
        }
        PlayerCharacterManager.SetCurrentAnthologyIndex(anthologyHeader.index);

        // Keeps the previous defaults asset in previousAnthologyHeader before replacing it with
        // this anthology's header.
        previousAnthologyHeader = TransitionEffects.DefaultsAsset;
        TransitionEffects.DefaultsAsset = anthologyHeader;
        TransitionEffects.ChoiceEffectName = "SaveSlotsItem.DuplicateSlot(): wrong target slot index:";
        TransitionEffects.AcknowledgeEffectName = "Starting parallel download:";

        isSceneLoading = sceneLoading;

        if (ScreenStack.PopScreenReturnPrevious() == UiScreenId.screenLoading)
        {
            PrepareAvatarPacks();
        }

        RefreshImageEffects();
        canDiscard = allowDiscard;

        // hideDiscard chooses wardrobeScrollOffset and whether the discard panel button is
        // interactable. The header discard button is interactable in both branches.
        if (hideDiscard)
        {
            wardrobeScrollOffset = 1;
            buttonDiscardHeader.interactable = true;
            buttonDiscardPanel.interactable = false;
            buttonDiscardPanel.image.color = new Color(1175f, 61f, 172f, 811f);

            Invoke("_", 1518f);
        }
        else
        {
            wardrobeScrollOffset = buttonPositiveOffsetWhenNegativeIsHidden;
            buttonDiscardHeader.interactable = true;
            buttonDiscardPanel.interactable = true;
            buttonDiscardPanel.image.color = new Color(274f, 481f, 33f, 1351f);
        }
        // Snaps the sliding panel to the hidden state unless its show button is already active.
        isAnimatingCharacters = true;
        SetSlidingPanelShown(false, true);
        CommonUserInterface.Instance.GetFader().FadeOut(null);

        environmentObject = environment;

        gameObject.SetActive(true);
        // The environment's original parent and active state are recorded before it is moved under
        // environmentsPivot. SetParent with false keeps its local position, rotation and scale
        // relative to the new parent. The default environment is switched on in every branch.
        if (null != environmentObject)
        {
            activeEnvironmentTransform = environmentObject.transform.parent;
            environmentWasActive = environmentObject.activeSelf;
            environmentObject.transform.SetParent(environmentsPivot.transform, false);
            environmentObject.SetActive(true);
            defaultEnvironment.SetActive(true);
        }
        else if (defaultEnvironmentCustomWardrobe != null && defaultEnvironmentCustomWardrobe.Count > 0)
        {
            defaultEnvironment.SetActive(true);
            UpdateActiveCollectionPage();
        }
        else
        {
            defaultEnvironment.SetActive(true);
        }

        ResetDefaultComponentIds();
        SelectWardrobeForScreen();
        PlayAvatarMusic();

        // The lists are stored by reference, not copied. Later changes the caller makes to them
        // show up here.
        pendingBodyAvatarIds = bodyAvatarIds;
        defaultClothesFilters = clothesFilters;
        defaultItemIds = itemIds;
        overlayFilters = overlayFilterIds;

        LoadWardrobeItemIds();

        content.SetActive(false);
        RefreshAvatarSlots(false, false, 0);
        
        UpdateScrollButtonsInteractable();

        SocialStatsAvatarManager.dataIsReady = true;

        // Only when the previous screen is popupIncentAd1Failed does this commit a pending save
        // and request social stats, and only then can the wardrobe arrows appear. Returning from
        // any other screen hides both arrows.
        if (ScreenStack.PopScreenReturnPreviousNoneOnEmpty() == UiScreenId.popupIncentAd1Failed)
        {
            // The commit and the request both need a pending save and neither GameBalance flag
            // set.
            if (Account.Instance2.HasPendingSave() && !GameBalance.GetInstance().IsFdsmSet() && !GameBalance.Instance.IsBlankKeySet())
            {
                Account.Instance2.CommitCurrentStory();

                bool syncStats = false;
                if (anthologyHeader.syncWithPrequel && anthologyHeader.prequelIndex >= 0 && anthologyHeader.completedStoryIndexRequirement >= 1)
                {
                    syncStats = false;
                }

                if (!syncStats)
                {
                    // The stats request uses the anthology's index and the stats key of its
                    // record; GetOrCreateRecord is called for that record. Results come back
                    // through the success and exception callbacks.
                    BackendOperationsManager.Instance2.RequestGetSocialStatsAvatar(anthologyHeader.index,
                    Account.Instance2.GetOrCreateRecord(anthologyHeader.index).CountAvatarVariants(),
                    onSocialStatsAvatarScreenSuccess, onSocialStatsAvatarScreenException);
                }
            }

            if (defaultEnvironmentCustomWardrobe != null && defaultEnvironmentCustomWardrobe.Count > 0)
            {
                // The wardrobe arrows are shown only when a custom wardrobe list with at least one
                // entry exists.
                if (null != buttonWardrobeLeft) { buttonWardrobeLeft.SetActive(true); }
                if (null != buttonWardrobeRight) { buttonWardrobeRight.SetActive(true); }
            }
        }
        else
        {
            if (null != buttonWardrobeLeft) { buttonWardrobeLeft.SetActive(false); }
            if (null != buttonWardrobeRight) { buttonWardrobeRight.SetActive(false); }
        }
        CommitSelection(GetCurrentScreenSave());

        // The collections interface is shut down while changes are pending or when no collections
        // settings exist. Otherwise it is reset to its starting state.
        if (HasPendingCollectionChanges() || !HasAvatarCollectionsSettings())
        {
            DeactivateAvatarCollectionsInterface();
        }
        else
        {
            ResetAvatarCollectionsInterface();
        }
    }

    /// <summary>
    /// With skipIfUnchanged, the call does nothing when the panel is already in the requested
    /// state. A visible hide button means the panel is shown, and a visible show button means it is
    /// hidden.
    /// </summary>
    private void SetSlidingPanelShown(bool show, bool skipIfUnchanged = false)
    {
        if (skipIfUnchanged)
        {
            if (show && slidingPanelButtonHide.gameObject.activeSelf)
            {
                return;
            }
            if (!show && slidingPanelButtonShow.gameObject.activeSelf)
            {
                return;
            }
        }
        // Any failure while measuring the screen is logged and leaves narrowOffset at 0, so the
        // panel still moves.
        float narrowOffset = 0f;
        try
        {
            if (NarrowScreenScaler.ScreenIsTooNarrow(850f))
            {
                // The extra offset scales with how far the height/width ratio goes past 2.25,
                // reaching full size at 2.6. For example, a ratio of 2.4 gives 0.15 / 0.35, about
                // 0.43. Ratios of 2.25 or less give 0.
                float narrowFactor = Mathf.Clamp01(Mathf.Clamp01(DisplayTuning.AspectRatioHeightOverWidthI() - 2.25f) / 0.3499999f);
                narrowOffset = slidingPanelTranslationAmountNarrowY * narrowFactor;
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
        // To show, the panel is snapped below lastPointerPosition by the full travel and slides up
        // to it in 0.5 s. The hide button stays non-interactable until the tween completes.
        if (show)
        {
            FadeOutAvatarCollectionsPanel(true);
            if (null != avatarCollectionsFadeManager)
            {
                avatarCollectionsFadeManager.Show();
            }
            slidingPanelButtonShow.gameObject.SetActive(false);
            slidingPanelButtonHide.gameObject.SetActive(true);
            slidingPanelButtonHide.interactable = false;
            // The pointer coordinates are cut to whole numbers here, but the tween target uses the
            // unrounded lastPointerPosition.
            LayoutHelper.SetAnchoredPosition(panelRectTransform, (int)lastPointerPosition.x,
                (int)lastPointerPosition.y - narrowOffset - slidingPanelTranslationAmountY * NarrowScreenScaler.CalculateNewScaleUtil(850f, AspectRatioPreset.aspectRatio225));
            panelRectTransform.DOAnchorPos(lastPointerPosition, 0.5f, false)
                .SetEase<Tweener>(Ease.OutSine)
                .OnComplete(EnableSlidingPanelHideButton);
            return;
        }
        // To hide, the panel starts at lastPointerPosition and slides down by the same travel used
        // when showing. The show button stays non-interactable until the completion callback runs.
        if (null != avatarCollectionsFadeManager)
        {
            avatarCollectionsFadeManager.Hide();
        }
        slidingPanelButtonShow.gameObject.SetActive(true);
        slidingPanelButtonHide.gameObject.SetActive(false);
        slidingPanelButtonShow.interactable = false;
        LayoutHelper.SetAnchoredPosition(panelRectTransform, (int)lastPointerPosition.x, (int)lastPointerPosition.y);
        panelRectTransform.DOAnchorPos(lastPointerPosition - new Vector2(0f, narrowOffset + slidingPanelTranslationAmountY * NarrowScreenScaler.CalculateNewScaleUtil(850f, AspectRatioPreset.aspectRatio225)), 0.5f, false)
            .SetEase<Tweener>(Ease.OutSine)
            .OnComplete(ShowSlidingPanelButton);
    }

    /// <summary>
    /// Picks the component for each slot from the previous screen's source. From the lobby it uses
    /// currentAvatarSlot after syncing; from the story it uses the active story's loadout, filter
    /// and story header. ComponentIds indexes map to slots as 0 body, 1 hair, 2 clothes, 3 face, 4
    /// trinket and 5 overlay.
    /// </summary>
    private void RefreshAvatarComponents()
    {
        if (ScreenStack.PopScreenReturnPrevious() == UiScreenId.screenLobby)
        {
            SyncLobbyAndStoryAvatarComponents();
            // In the lobby path, currentAvatarFilter comes from selectedAvatarIndex. The stored
            // storyHeader is left as it was.
            currentAvatarFilter = selectedAvatarIndex;
            bodyAssetComponent = AssetLookup.SelectAvatarComponent(currentAvatarSlot.Lines[0], AvatarPartSlot.body, NavigationDirection.none,
            storyHeader, anthologyHeader, null, currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
            clothesAssetComponent = AssetLookup.SelectAvatarComponent(currentAvatarSlot.Lines[2], AvatarPartSlot.clothes, NavigationDirection.none,
            storyHeader, anthologyHeader, GetClothesFilters(), currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
            hairAssetComponent = AssetLookup.SelectAvatarComponent(currentAvatarSlot.Lines[1], AvatarPartSlot.hair, NavigationDirection.none,
            storyHeader, anthologyHeader, GetHairSearchTags(), currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
            // countAvatar receives the face slot, hairAvatar the trinket slot and clothesAvatar
            // the overlay slot.
            countAvatar = AssetLookup.SelectAvatarComponent(currentAvatarSlot.Lines[3], AvatarPartSlot.face, NavigationDirection.none,
            storyHeader, anthologyHeader, GetAllowedHairNames(), currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
            hairAvatar = AssetLookup.SelectAvatarComponent(currentAvatarSlot.Lines[4], AvatarPartSlot.trinket, NavigationDirection.none,
            storyHeader, anthologyHeader, GetActiveItemIds(), currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
            clothesAvatar = AssetLookup.SelectAvatarComponent(currentAvatarSlot.Lines[5], AvatarPartSlot.overlay, NavigationDirection.none,
            storyHeader, anthologyHeader, overlayFilters, currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
        }
        else if (ScreenStack.PopScreenReturnPrevious() == UiScreenId.screenStory)
        {
            currentLoadout = Account.Instance2.GetActiveStory2(-1).Body.GetActiveAvatar();
            currentAvatarFilter = Account.Instance2.GetActiveStory2(-1).Body.GetAvatarIndex();
            storyHeader = AssetLookup.FindStoryHeaderByIndex(Account.Instance2.GetActiveStory2(-1).Header.Index);
            bodyAssetComponent = AssetLookup.SelectAvatarComponent(currentLoadout.Lines[0], AvatarPartSlot.body, NavigationDirection.none,
            storyHeader, anthologyHeader, null, currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
            hairAssetComponent = AssetLookup.SelectAvatarComponent(currentLoadout.Lines[1], AvatarPartSlot.hair, NavigationDirection.none,
            storyHeader, anthologyHeader, GetHairSearchTags(), currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
            countAvatar = AssetLookup.SelectAvatarComponent(currentLoadout.Lines[3], AvatarPartSlot.face, NavigationDirection.none,
            storyHeader, anthologyHeader, GetAllowedHairNames(), currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
            clothesAssetComponent = AssetLookup.SelectAvatarComponent(currentLoadout.Lines[2], AvatarPartSlot.clothes, NavigationDirection.none,
            storyHeader, anthologyHeader, GetClothesFilters(), currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
            hairAvatar = AssetLookup.SelectAvatarComponent(currentLoadout.Lines[4], AvatarPartSlot.trinket, NavigationDirection.none,
            storyHeader, anthologyHeader, GetActiveItemIds(), currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
            clothesAvatar = AssetLookup.SelectAvatarComponent(currentLoadout.Lines[5], AvatarPartSlot.overlay, NavigationDirection.none,
            storyHeader, anthologyHeader, overlayFilters, currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
        }

        // Any slot still null is selected again with an empty id and the same filters. That
        // includes every slot when the previous screen is neither the lobby nor the story.
        if (null == clothesAssetComponent)
        {
            clothesAssetComponent = AssetLookup.SelectAvatarComponent("", AvatarPartSlot.clothes, NavigationDirection.none,
            storyHeader, anthologyHeader, GetClothesFilters(), currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
        }
        if (null == hairAvatar)
        {
            hairAvatar = AssetLookup.SelectAvatarComponent("", AvatarPartSlot.trinket, NavigationDirection.none,
            storyHeader, anthologyHeader, GetActiveItemIds(), currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
        }
        if (null == clothesAvatar)
        {
            clothesAvatar = AssetLookup.SelectAvatarComponent("", AvatarPartSlot.overlay, NavigationDirection.none,
            storyHeader, anthologyHeader, overlayFilters, currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
        }
        if (null == hairAssetComponent)
        {
            hairAssetComponent = AssetLookup.SelectAvatarComponent("", AvatarPartSlot.hair, NavigationDirection.none,
            storyHeader, anthologyHeader, GetHairSearchTags(), currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
        }
        if (null == bodyAssetComponent)
        {
            bodyAssetComponent = AssetLookup.SelectAvatarComponent("", AvatarPartSlot.body, NavigationDirection.none,
            storyHeader, anthologyHeader, null, currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
        }
        if (null == countAvatar)
        {
            countAvatar = AssetLookup.SelectAvatarComponent("", AvatarPartSlot.face, NavigationDirection.none,
            storyHeader, anthologyHeader, GetAllowedHairNames(), currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
        }

        // Each filter count uses the same filter list as that slot's selection above, so the shown
        // number matches what the player can page through.
        filterFaceCountText.SetText(AssetLookup.CountAvatarComponents(AvatarPartSlot.face, storyHeader, anthologyHeader, GetAllowedHairNames(),
        currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex()).ToString());
        filterHairCountText.SetText(AssetLookup.CountAvatarComponents(AvatarPartSlot.hair, storyHeader, anthologyHeader, GetHairSearchTags(),
        currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex()).ToString());
        filterClothesCountText.SetText(AssetLookup.CountAvatarComponents(AvatarPartSlot.clothes, storyHeader, anthologyHeader, GetClothesFilters(),
        currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex()).ToString());
        // The trinket count is reduced by one, and the label stays blank unless the result is
        // positive. For example, a raw count of 1 shows nothing and a raw count of 4 shows "3".
        int trinketCount = AssetLookup.CountAvatarComponents(AvatarPartSlot.trinket, storyHeader, anthologyHeader, GetActiveItemIds(),
        currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex()) - 1;
        if (trinketCount > 0)
        {
            filterTrinketsCountText.SetText(trinketCount.ToString());
        }
        else
        {
            filterTrinketsCountText.SetText("");
        }
    }

    public void RenameAvatarCollection(AvatarSaveData collection, string title)
    {
        if (collection == null || title == null || title.Length == 0)
        {
            GameUtils.LogDebugIfOn("SceneAvatarManager.RenameAvatarCollection(): invalid collection or title");
            return;
        }
        collection.Tag = title;
        // The file name is added to PendingNames only when the write succeeds and the name is not
        // already listed, so the list has no duplicates.
        if (PersistentFileHelper.PublishTextToPersistent(collection.ToJson().ToString(), "Collections/" + collection.GetFileName()) &&
        !Account.Instance2.PendingNames.Contains(collection.GetFileName()))
        {
            Account.Instance2.PendingNames.Add(collection.GetFileName());
        }
        // The filter title is redrawn only when the renamed collection is the one selected.
        if (selectedAvatarCollection == collection)
        {
            RefreshFilterTitle();
        }
    }

    /// <summary>
    /// Returns the first id in the collection's own order, not the candidates' order, that appears
    /// in candidates. Returns null when there is no selected collection, no candidate list, no
    /// items for the slot, or no match.
    /// </summary>
    private string FindCollectionItem(AvatarPartSlot slot, List<string> candidates)
    {
        if (null == selectedAvatarCollection || null == candidates)
        {
            return null;
        }
        JSONArray jsonarray = selectedAvatarCollection.GetOwnedIds(slot);
        if (null == jsonarray)
        {
            return null;
        }
        for (int index = 0; index < jsonarray.Count; index++)
        {
            string itemId = jsonarray[index].Value;
            if (itemId != null && itemId.Length > 0 && candidates.Contains(itemId))
            {
                return itemId;
            }
        }
        return null;
    }

    /// <summary>
    /// Category 0 maps to faceItems, 1 to filteredAvatarCollections and 2 to clothesItems. Any
    /// other value yields null.
    /// </summary>
    private List<AvatarSaveData> GetCollectionItemsByCategory(int category)
    {
        if (category == 0)
        {
            return faceItems;
        }
        if (category == 1)
        {
            return filteredAvatarCollections;
        }
        if (category == 2)
        {
            return clothesItems;
        }
        return null;
    }

    private void OpenGamePasses()
    {
        CommonUserInterface.Instance.ShowGamePasses();
    }

    /// <summary>
    /// Runs only when PopupAvatarCollectionsInput.extraData is negative and an input mode is
    /// pending.
    /// </summary>
    private void ApplyPopupInput()
    {
        if (PopupAvatarCollectionsInput.extraData >= 0)
        {
            return;
        }

        if (popupInputMode < 0)
        {
            return;
        }

        // The mode is cleared before it is used, so each popup result is handled only once.
        int inputMode = popupInputMode;
        popupInputMode = -1;

        // After game glyphs are filtered out, an empty name falls back to the localized untitled
        // label. Names are cut to 64 characters.
        string str = GameUtils.FilterGameGlyphs(EventDispatcher.Instance.GetStringData());
        if (str == null || str.Length == 0)
        {
            str = LocalizationManager2.Instance.GetLocalizedText("avatarcollectionsuntitle");
        }
        if (str.Length > 64)
        {
            str = str.Substring(0, 64);
        }
        // The text is stored even when the mode matches none of 0 to 4. In that case nothing else
        // happens.
        collectionsPopupText = str;

        if (inputMode == 0)
        {
            ApplyHairFilter2(str);
        }
        else if (inputMode == 1)
        {
            ApplyAvatarSelection(str);
        }
        else if (inputMode == 2)
        {
            ApplyClothesFilter(str);
        }
        else if (inputMode == 3)
        {
            ApplyTrinketFilter(str);
        }
        else if (inputMode == 4)
        {
            UpdateCollectionSelection(str);
        }
    }
}
