/*
 * Drives the avatar screen's character display and its avatar collections. Update watches for
 * clicks or taps near the top of the screen to show the story header. PlaceCharacterSlot adds each
 * new character and tweens the previous one away, and HideFadedCharacters later releases or hides
 * the characters that have finished fading out. ReapplyLoadoutAvatars writes each wardrobe's saved
 * loadout back into the active story body, keeping only parts whose pack belongs to that wardrobe.
 * The collections flow checks for a game pass, then either asks the backend for collections using
 * the wardrobe's sorted pack indices or loads them locally, and the filter helpers raise add or
 * already-added popups.
 */
using System.Collections.Generic;
using DG.Tweening;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class SceneAvatarManager : MonoBehaviour
{
    /// <summary>
    /// Switches the active component type to trinkets so the part list shows that slot.
    /// </summary>
    public void OnFilterTrinketsClick()                   { SetActiveComponentType(AvatarPartSlot.trinket); }
    //
    private void ShowStoryHeaderIfInteractable()
    {
        // OnSettingsClick runs only when a header manager exists and reports CanInteract, so taps
        // are ignored while the header is busy or absent.
        if (null != storyInterfaceHeaderManager && storyInterfaceHeaderManager.CanInteract())
        {
            OnSettingsClick();
        }
    }
    //
    public AvatarSaveData                           GetSelectedAvatarCollectionFilter() { return selectedAvatarCollection; }
    //
    public void               ShowAvatarCollectionsInterface()
    {
        // Without both the button and the panel there is nothing to toggle, so the method stops
        // before touching any save data.
        if (null == avatarCollectionsButton || null == avatarCollectionsPanel)
        {
            return;
        }
        // When any filter list still holds entries, the call closes the interface instead of
        // opening it.
        if (HasPendingCollectionChanges())
        {
            // close
            DeactivateAvatarCollectionsInterface();
            return;
        }
        // Collections are only offered when collection settings exist; otherwise the interface
        // stays closed.
        if (!HasAvatarCollectionsSettings())
        {
            DeactivateAvatarCollectionsInterface();
            return;
        }
        // With a game-pass entry the collections come from the backend, and that path opens the
        // panel itself.
        if (null != EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass))
        {
            FetchAvatarCollectionsFromBackend();
            return;
        }
        AnthologySave anthologySave = Account.Instance2.FindAnthologyEntry(anthologyHeader.index);
        StorySaveData storySave = null;
        // The story save is used only when the previous screen was the story screen; otherwise
        // only the anthology save is passed on.
        if (UiScreenId.screenStory == ScreenStack.PopScreenReturnPrevious())
        {
            storySave = Account.Instance2.GetActiveStory2(-1);
        }
        // Marks this wardrobe's slot value as 1 before showing the panel;
        // FetchAvatarCollectionsFromBackend sends pack indices only while that value is 0.
        SetAvatarSlotValue(storySave, anthologySave, GetSelectedWardrobeIndex(), 1);
        avatarCollectionsButton.SetActive(false);
        avatarCollectionsPanel.SetActive(true);
        // Offsets the wardrobe buttons to make room for the open collections panel.
        SetWardrobeButtonsOffset(true);

        // Tutor
        ShowAvatarCollectionsTutorial();
    }
    /// <summary>
    /// Returns the collections of the wardrobe currently selected on screen.
    /// </summary>
    public List<AvatarSaveData> GetAvatarCollectionsForCurrentWardrobe()    { return GetCollectionItemsByCategory(GetSelectedWardrobeIndex()); }
    //
    void                      ReapplyLoadoutAvatars()
    {
        // One variable is reused for every part slot; each lookup overwrites it before use.
        AssetAvatarComponent component = null;
        int wardrobeCount = GetWardrobeCount();
        for (int wardrobeIndex = 0; wardrobeIndex < wardrobeCount; ++wardrobeIndex)
        {
            DialogEntry loadout = null;
            // The active wardrobe reads from currentLoadout, the in-memory loadout being edited,
            // so unsaved changes win over the stored wardrobe entry.
            if (wardrobeIndex == Account.Instance2.GetActiveStory2(-1).Body.WardrobeIndex)
            {
                loadout = currentLoadout;
            }
            else
            {
                loadout = Account.Instance2.GetActiveStory2(-1).Body.GetActiveAvatar(wardrobeIndex);
            }

            // Lines is indexed by slot: 0 body, 1 hair, 2 clothes, 3 face, 4 trinket, 5 overlay.
            // Empty or null ids are skipped.
            if (null != loadout.Lines[2] && 0 < loadout.Lines[2].Length)
            {
                component = AssetLookup.FindAvatarComponentById(AvatarPartSlot.clothes, loadout.Lines[2], null);
                // A lookup that finds nothing yields null, and the pack check returns false for
                // null, so component.id is never read on a missing part.
                if (AvatarComponentMatchesWardrobePack(component, wardrobeIndex))
                {
                    // The part is stored together with its parent pack index and the wardrobe it
                    // belongs to.
                    Account.Instance2.GetActiveStory2(-1).Body.AddWardrobeItem(component.id, component.GetParentPackHeader().index, wardrobeIndex);
                }
            }

            if (null != loadout.Lines[1] && 0 < loadout.Lines[1].Length)
            {
                component = AssetLookup.FindAvatarComponentById(AvatarPartSlot.hair, loadout.Lines[1], null);
                if (AvatarComponentMatchesWardrobePack(component, wardrobeIndex))
                {
                    Account.Instance2.GetActiveStory2(-1).Body.AddWardrobeItem(component.id, component.GetParentPackHeader().index, wardrobeIndex);
                }
            }

            if (null != loadout.Lines[0] && 0 < loadout.Lines[0].Length)
            {
                component = AssetLookup.FindAvatarComponentById(AvatarPartSlot.body, loadout.Lines[0], null);
                if (AvatarComponentMatchesWardrobePack(component, wardrobeIndex))
                {
                    Account.Instance2.GetActiveStory2(-1).Body.AddWardrobeItem(component.id, component.GetParentPackHeader().index, wardrobeIndex);
                }
            }

            if (null != loadout.Lines[3] && 0 < loadout.Lines[3].Length)
            {
                component = AssetLookup.FindAvatarComponentById(AvatarPartSlot.face, loadout.Lines[3], null);
                if (AvatarComponentMatchesWardrobePack(component, wardrobeIndex))
                {
                    Account.Instance2.GetActiveStory2(-1).Body.AddWardrobeItem(component.id, component.GetParentPackHeader().index, wardrobeIndex);
                }
            }

            if (null != loadout.Lines[4] && 0 < loadout.Lines[4].Length)
            {
                component = AssetLookup.FindAvatarComponentById(AvatarPartSlot.trinket, loadout.Lines[4], null);
                if (AvatarComponentMatchesWardrobePack(component, wardrobeIndex))
                {
                    Account.Instance2.GetActiveStory2(-1).Body.AddWardrobeItem(component.id, component.GetParentPackHeader().index, wardrobeIndex);
                }
            }
            
            // Overlay is applied last, after clothes, hair, body, face and trinket.
            if (null != loadout.Lines[5] && 0 < loadout.Lines[5].Length)
            {
                component = AssetLookup.FindAvatarComponentById(AvatarPartSlot.overlay, loadout.Lines[5], null);
                if (AvatarComponentMatchesWardrobePack(component, wardrobeIndex))
                {
                    Account.Instance2.GetActiveStory2(-1).Body.AddWardrobeItem(component.id, component.GetParentPackHeader().index, wardrobeIndex);
                }
            }
        }
    }
    //

    void                      Awake()
    {
        // Caches the sliding panel's RectTransform and starts the swipe reference point at its
        // current anchored position.
        panelRectTransform = slidingPanel.GetComponent<RectTransform>();
        lastPointerPosition = panelRectTransform.anchoredPosition;
    }
    void                      Update()
    {
        // Swipe handling runs every frame before the header tap checks.
        HandleSwipeInput();
        //
        if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
        {
            // Normalized y above 0.85 means the top 15% of the screen. For example, a release at
            // 0.9 of the height shows the header, while one at 0.8 does not.
            if (GameUtils.GetMousePositionNormalized().y > 0.85f)
            {
                if (null != storyInterfaceHeaderManager)
                {
                    // IsSameFrame guards against showing the header again within one frame.
                    if (!IsSameFrame())
                    {
                        storyInterfaceHeaderManager.Show(0.0f);
                    }
                }
            }
        }
        else if(GameUtils.AnyTouchBegan() && GameUtils.GetTouchPointNormalized().y > 0.85f)
        {
            if (null != storyInterfaceHeaderManager)
            {
                if (!IsSameFrame())
                {
                    storyInterfaceHeaderManager.Show(0.0f);
                }
            }
        }
    }

    /// <summary>
    /// Each wardrobe index 0, 1 or 2 has its own pack list on the anthology header. Example:
    /// wardrobe 1 with avatarScreenAvatarPacks1 = [3, 7] accepts a component whose parent pack
    /// index is 7 and rejects one from pack 4.
    /// </summary>
    bool                      AvatarComponentMatchesWardrobePack(AssetAvatarComponent component, int wardrobeIndex)
    {
        if (null != component)
        {
            if (0 == wardrobeIndex)
            {
                for (int packIndex = 0; packIndex < anthologyHeader.avatarScreenAvatarPacks.Count; ++packIndex)
                {
                    if (anthologyHeader.avatarScreenAvatarPacks[packIndex] == component.GetParentPackHeader().index)
                    {
                        return true;
                    }
                }
            }
            else if (1 == wardrobeIndex)
            {
                for (int packIndex = 0; packIndex < anthologyHeader.avatarScreenAvatarPacks1.Count; ++packIndex)
                {
                    if (anthologyHeader.avatarScreenAvatarPacks1[packIndex] == component.GetParentPackHeader().index)
                    {
                        return true;
                    }
                }
            }
            else if (2 == wardrobeIndex)
            {
                for (int packIndex = 0; packIndex < anthologyHeader.avatarScreenAvatarPacks2.Count; ++packIndex)
                {
                    if (anthologyHeader.avatarScreenAvatarPacks2[packIndex] == component.GetParentPackHeader().index)
                    {
                        return true;
                    }
                }
            }
            else
            {
                // Any other wardrobe index is only logged and falls through to false.
                GameUtils.LogDebugIfOn("SceneAvatarManager.AvatarComponentsDependsOnAvatarScreenPack(), unsupported wardrobe index:" + wardrobeIndex.ToString());
            }
        }
        // A null component, an unsupported index or no matching pack all give false.
        return false;
    }


    List<int>                 GetWardrobePackIndices(StorySaveData storySave, AnthologySave anthologySave, int wardrobeIndex)
    {
        // The story save takes precedence; the anthology save is consulted only when no story save
        // is given.
        if (null != storySave)
        {
            if (0 == wardrobeIndex)
            {
                return storySave.Body.TimelineIds;
            }
            else if (1 == wardrobeIndex)
            {
                return storySave.Body.TimelineStarts;
            }
            else if (2 == wardrobeIndex)
            {
                return storySave.Body.TimelineEnds;
            }
        }
        else if (null != anthologySave)
        {
            if (0 == wardrobeIndex)
            {
                return anthologySave.AbsoluteIndices;
            }
            else if (1 == wardrobeIndex)
            {
                return anthologySave.AbTestIndices;
            }
            else if (2 == wardrobeIndex)
            {
                return anthologySave.AcliValuesSlot2;
            }
        }
        // Returns null when both saves are null or the wardrobe index is not 0, 1 or 2, so callers
        // must check for null.
        return null;
    }

    void ShowCollectionNameInput()
    {
        // popupInputMode tells the shared input popup which flow opened it: 3 here, 0 for a new
        // collection. extraData is reset to -1 in both cases.
        popupInputMode = 3;
        PopupAvatarCollectionsInput.extraData = -1;
        CommonUserInterface.Instance.ShowPopupAvatarCollectionsInput(collectionsPopupText);
    }

    void ShowNewCollectionInput()
    {
        popupInputMode = 0;
        PopupAvatarCollectionsInput.extraData = -1;
        CommonUserInterface.Instance.ShowPopupAvatarCollectionsInput(collectionsPopupText);
    }

    //
    // Inputs protection

    bool IsPointerClearOfUi(Vector2 screenPosition)
    {
        // With no EventSystem there is nothing to hit, so the pointer counts as clear of UI.
        if (null == EventSystem.current)
        {
            return true;
        }

        PointerEventData pointerData = new PointerEventData(EventSystem.current);
        pointerData.position = screenPosition;
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerData, results);


        // Unfortunately you cannot just check the top most hit object since with the "safe area" there is another
        // canvas floating, so the top most object can be fake. Need to cycle over all hit objects
        for (int resultIndex = 0; resultIndex < results.Count; ++resultIndex)
        {
            if (null != results[resultIndex].gameObject)
            {
                if (null != results[resultIndex].gameObject.GetComponentInParent<IEventSystemHandler>())
                {
                    return false;
                }
            }
        }
        // Reached when no examined hit has a handler, so the pointer counts as clear of UI.
        return true;
    }
    //

    public void AddTrinketToAvatarCollection()
    {
        // Adding to a collection needs an active game-pass entry. Without one, a pending upsell is
        // recorded and a yes/no popup offers the subscription.
        PassProductInfo gamePass = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
        if (null == gamePass)
        {
            SubscriptionUpsellTracker.SetPendingUpsell(AnalyticsEventId.subAvColl);
            CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("avatarcollectionssubrequiredtitle"), LocalizationManager2.Instance.GetLocalizedText("avatarcollectionssubrequired1"), LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), new UnityAction(ConfirmSubscriptionRequired), new UnityAction(DoNothing), UiScreenId.popupSignInQuestion);
            return;
        }
        // Nothing happens when fourthAvatarId is empty.
        if (0 < fourthAvatarId.Length)
        {
            // Until story flag 67 is set, the tutorial popup appears instead of the name input,
            // and its confirm callback runs CompleteCollectionIntroTutorial.
            if (!Account.Instance2.IsStoryFlagSet(67))
            {
                ShowConfirmationPopup("avatarcollectionstutor4title", "avatarcollectionstutor4body", LocalizeAvatarTitle(fourthAvatarId), new UnityAction(CompleteCollectionIntroTutorial));
                return;
            }
            ShowCollectionNameInput();
        }
    }

    void ShowGamePasses()
    {
        CommonUserInterface.Instance.ShowGamePasses();
    }

    void OnGamePassRequired()
    {
        // Logs the upsell recorded earlier by SetPendingUpsell before the game-pass screen opens.
        SubscriptionUpsellTracker.LogPendingUpsell();
        ShowGamePasses();
    }

    bool HasPendingCollectionChanges()
    {
        // A null list counts as empty. Any one non-empty list among the four makes the result
        // true.
        if (null != defaultClothesFilters && 0 < defaultClothesFilters.Count)
        {
            return true;
        }
        if (null != pendingBodyAvatarIds && 0 < pendingBodyAvatarIds.Count)
        {
            return true;
        }
        if (null != defaultItemIds && 0 < defaultItemIds.Count)
        {
            return true;
        }
        if (null != overlayFilters && 0 < overlayFilters.Count)
        {
            return true;
        }
        return false;
    }

    void PlaceCharacterSlot(CharacterRenderTexturePool.CharacterSlot slot, bool animate, int direction, AssetAvatarComponent component1, AssetAvatarComponent component2, AssetAvatarComponent component3, AssetAvatarComponent component4, AssetAvatarComponent component5, AssetAvatarComponent component6, TextAlignment alignment)
    {
        GameObject characterObject;
        PlayerCharacterManager character;
        CanvasGroup canvasGroup;
        // With a pooled slot, the existing object and its canvas group are reused. Without one, a
        // fresh prefab is parented under characterPivot and keeps its own CanvasGroup.
        if (null != slot)
        {
            characterObject = slot.RootObject;
            LayoutHelper.SetAnchorAndPivot(characterObject.GetComponent<RectTransform>(), GridAlignment.BottomCenter);
            character = slot.PlayerCharacter;
            character.InitializeFromComponents(component1, component2, component3, component4, component5, component6, alignment, slot.canvasGroup);
            canvasGroup = slot.canvasGroup;
        }
        else
        {
            characterObject = UnityEngine.Object.Instantiate<GameObject>(AssetsManager.Instance2.playerCharacterPrefab);
            LayoutHelper.SetAnchorAndPivot(characterObject.GetComponent<RectTransform>(), GridAlignment.BottomCenter);
            characterObject.transform.SetParent(characterPivot.transform, false);
            character = characterObject.GetComponent<PlayerCharacterManager>();
            character.InitializeFromComponents(component1, component2, component3, component4, component5, component6, alignment, null);
            canvasGroup = character.GetComponent<CanvasGroup>();
        }

        // The default duration is 0.4 seconds scaled by the debug settings. When
        // TryAnimateCharacterSwap handles the change, existingCharacterDuration is used instead
        // and both fades are skipped.
        if (animate)
        {
            bool swapped = TryAnimateCharacterSwap(slot, direction);
            float duration = 0.4f * AppManager.Instance.debugSettings.ScaleDuration(1.0f);
            if (swapped)
            {
                duration = existingCharacterDuration;
            }

            if (0 < avatarCharacters.Count)
            {
                // The previous character is the last entry of avatarCharacters, read before the
                // new one is appended.
                CanvasGroup previousGroup = GetCollectionCanvasGroup(avatarCharacters.Count - 1);
                PlayerCharacterManager previousCharacter = avatarCharacters[avatarCharacters.Count - 1];
                if (null != previousGroup && null != previousCharacter)
                {
                    RectTransform previousRect = previousCharacter.GetComponent<RectTransform>();
                    if (!swapped)
                    {
                        // Only the fade path sets isAnimatingCharacters; HideFadedCharacters
                        // clears it when the fade completes.
                        isAnimatingCharacters = true;
                        // Stops earlier tweens on the previous group without completing them, so
                        // the new fade starts from the current alpha.
                        previousGroup.DOKill(false);
                        previousGroup.DOFade(0.0f, 0.4f * AppManager.Instance.debugSettings.ScaleDuration(1.0f)).OnComplete(HideFadedCharacters);
                        // The outgoing character slides 50 units in the direction of travel while
                        // fading. Direction -1 moves it left.
                        previousRect.DOAnchorPos(previousRect.anchoredPosition + new Vector2(50.0f, 0.0f) * direction, 0.4f * AppManager.Instance.debugSettings.ScaleDuration(1.0f), false).SetEase(Ease.OutQuad);
                    }
                    previousRect.DOScale(TransitionEffects.ScaleFromOne(previousCharacter.GetAnimationScaleCoefficient(), currentAnimationScale), duration).SetEase(Ease.OutQuad);
                }
            }

            RectTransform characterRect = characterObject.GetComponent<RectTransform>();
            // The new character starts 50 units against the direction and tweens back to its
            // layout position. With direction 1 and x = 0, it starts at -50 and ends at 0.
            LayoutHelper.OffsetAnchoredPosition(characterRect, new Vector2(-50.0f, 0.0f) * direction);
            characterRect.DOAnchorPos(characterRect.anchoredPosition + new Vector2(50.0f, 0.0f) * direction, duration, false).SetEase(Ease.OutQuad);
            float startScale = TransitionEffects.ScaleFromOne(character.GetAnimationScaleCoefficient(), currentAnimationScale);
            // The scale starts at the ScaleFromOne value and tweens to 1 over the same duration as
            // the move.
            characterRect.localScale = new Vector3(startScale, startScale, startScale);
            characterRect.DOScale(1.0f, duration).SetEase(Ease.OutQuad);
            if (!swapped)
            {
                canvasGroup.alpha = 0.0f;
                canvasGroup.DOFade(1.0f, 0.4f * AppManager.Instance.debugSettings.ScaleDuration(1.0f)).SetEase(Ease.OutQuad);
            }
        }
        else
        {
            // Without animation the character appears at once at full opacity.
            canvasGroup.alpha = 1.0f;
        }
        // Both lists grow together, so index i refers to the same character in each; pooled-less
        // characters store a null slot.
        avatarCharacters.Add(character);
        characterRenderTextures.Add(slot);
    }

    List<string> BuildAvatarPackList(AvatarPartSlot slot, string componentId)
    {
        // A null or empty id yields null.
        if (null == componentId || 0 == componentId.Length)
        {
            return null;
        }
        AssetAvatarComponent component = AssetLookup.SelectAvatarComponent(componentId, slot, NavigationDirection.none, storyHeader, anthologyHeader, null, currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
        // When the id resolves under the current filter, equipped items and wardrobe settings, no
        // list is needed and null is returned.
        if (null != component)
        {
            return null;
        }
        // Otherwise the list of ids allowed under the same filters is returned with the requested
        // id appended at the end.
        List<string> componentIds = AssetLookup.GetAvatarComponentIds(slot, storyHeader, anthologyHeader, currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
        componentIds.Add(componentId);
        return componentIds;
    }

    //
    public void OnFilterHairClick()                     { SetActiveComponentType(AvatarPartSlot.hair); }

    private void HideFadedCharacters()
    {
        isAnimatingCharacters = false;
        // Walks the parallel lists by index. Pooled slots whose alpha is below 0.01 with no tween
        // running are released, while non-pooled characters under the same test are only
        // deactivated.
        for (int characterIndex = 0; characterIndex < avatarCharacters.Count; ++characterIndex)
        {
            if (null != characterRenderTextures[characterIndex])
            {
                if (null != characterRenderTextures[characterIndex].canvasGroup &&
                    characterRenderTextures[characterIndex].canvasGroup.alpha < 0.01f &&
                    !DG.Tweening.DOTween.IsTweening(characterRenderTextures[characterIndex].canvasGroup, true))
                {
                    ReleaseCharacterSlot(characterIndex);
                }
            }
            else if (null != avatarCharacters[characterIndex] &&
                avatarCharacters[characterIndex].gameObject.activeSelf &&
                avatarCharacters[characterIndex].GetComponent<CanvasGroup>().alpha < 0.01f &&
                !DG.Tweening.DOTween.IsTweening(avatarCharacters[characterIndex].GetComponent<CanvasGroup>(), true))
            {
                avatarCharacters[characterIndex].gameObject.SetActive(false);
            }
        }
    }

    private void ApplyTrinketFilter(string collectionName)
    {
        // Runs only when fourthAvatarId is in the filter passed as collectionName.
        if (AddItemToAvatarCollection(AvatarPartSlot.trinket, fourthAvatarId, collectionName))
        {
            changedSlots.Clear();
            changedIds.Clear();
            // In append mode the trinket slot and id are recorded and the add popup is shown.
            // Otherwise pendingAvatarCollection is dropped and an already-added notice appears.
            if (isAppendingFilter)
            {
                changedSlots.Add(AvatarPartSlot.trinket);
                changedIds.Add(fourthAvatarId);
                // The title is looked up with fourthAvatarId and a key built from "avatarstitle"
                // plus the anthology's resolved asset index, in the selected language.
                ShowCollectionAddNotification(AssetLookup.LookupLocalizedText(fourthAvatarId, "avatarstitle" + anthologyHeader.ResolveAssetIndexNegative().ToString(), LanguageManager.Instance.GetSelectedLanguage()), collectionName);
            }
            else
            {
                pendingAvatarCollection = null;
                ShowAlreadyAddedNotification(AssetLookup.LookupLocalizedText(fourthAvatarId, "avatarstitle" + anthologyHeader.ResolveAssetIndexNegative().ToString(), LanguageManager.Instance.GetSelectedLanguage()), collectionName);
            }
        }
        //
        ShowNoRoomPopupIfPending();
    }

    private void ApplyHairFilter(string collectionName)
    {
        // Same flow as ApplyTrinketFilter, but tested against hairAssetName.
        if (AddItemToAvatarCollection(AvatarPartSlot.hair, hairAssetName, collectionName))
        {
            changedSlots.Clear();
            changedIds.Clear();
            if (isAppendingFilter)
            {
                changedSlots.Add(AvatarPartSlot.hair);
                changedIds.Add(hairAssetName);
                ShowCollectionAddNotification(AssetLookup.LookupLocalizedText(hairAssetName, "OnApplicationBeforeRestart" + anthologyHeader.ResolveAssetIndex().ToString(), LanguageManager.GetInstanceTwo().GetCurrentLanguageThree()), collectionName);
            }
            else
            {
                pendingAvatarCollection = null;
                ShowAlreadyAddedNotification(AssetLookup.LookupLocalizedText(hairAssetName, " (" + anthologyHeader.ResolveAssetIndexOne().ToString(), LanguageManager.GetInstanceSix().GetCurrentLanguageTwo()), collectionName);
            }
        }
        //
        ShowAvatarLoadErrorPopup();
    }

    void UpdateSelectedNotification(string collectionName)
    {
        if (null == avatarCollectionsNotificationSelected || null == avatarCollectionsNotificationSelectedTitle)
        {
            // Does nothing unless both the notification and its title exist.
            return;
        }

        // Clear first
        DismissAllNotifications();
        // Other notifications and the story header are cleared first so only this notification is
        // visible.
        HideStoryHeader();

        // Deactivating before activating gives a fresh enable even when the notification was
        // already showing.
        avatarCollectionsNotificationSelected.gameObject.SetActive(false);
        avatarCollectionsNotificationSelected.gameObject.SetActive(true);

        // Notification
        string notificationText = LocalizationManager2.Instance.GetLocalizedText("avatarcollectionsnotifselected");
        // The name is shortened by TruncateAtIndex with limit 16 and suffix "...", wrapped in
        // quotes, and substituted for YYY in the localized text.
        notificationText = notificationText.Replace("YYY", "\"" + GameUtils.TruncateAtIndex(collectionName, 16, "...") + "\"");
        avatarCollectionsNotificationSelectedTitle.SetText(notificationText, true);
        avatarCollectionsNotificationSelectedTitle.text = notificationText;
    }

    void                      FetchAvatarCollectionsFromBackend()
    {
        AnthologySave anthologySave = Account.Instance2.FindAnthologyEntry(anthologyHeader.index);
        StorySaveData storySave = null;
        SimpleJSON.JSONArray packIndices = new SimpleJSON.JSONArray();
        // Mode 1 requests anthology collections; it switches to 0 for story collections when the
        // previous screen was the story screen.
        int collectionMode = 1;
        
        // Story avatar collection
        if (UiScreenId.screenStory == ScreenStack.PopScreenReturnPrevious())
        {
            collectionMode = 0;
            storySave = Account.Instance2.GetActiveStory2(-1);
        }

        // A missing anthology save, or a missing story save in story mode, falls back to local
        // loading.
        if (null == anthologySave || (0 == collectionMode && null == storySave))
        {
            // Error
            GameUtils.LogDebugIfOn("SceneAvatarManager.FetchAvatarCollectionsFromBackend(): save not available");
            LoadAvatarCollections();
            return;
        }

        // Pack indices are gathered only while this wardrobe's slot value is 0.
        if (0 == GetSlotValue(storySave, anthologySave, GetSelectedWardrobeIndex()))
        {
            List<int> savedIndices = GetWardrobePackIndices(storySave, anthologySave, GetSelectedWardrobeIndex());

            if (null != savedIndices)
            {
                // Sort the indexes
                List<int> sortedIndices = new List<int>(savedIndices);
                sortedIndices.Sort();
                {for (int indexPosition = 0; indexPosition < sortedIndices.Count; ++indexPosition)
                {
                    packIndices.Add(sortedIndices[indexPosition]);
                }}
            }

            // Even if other trinkets or characters stored on backend are not available on this device
            // we will ask the full list to the backend because they may be available on other smartphones and wanting just those common to all smathphones
            // is a too strict condition
            if (0 < packIndices.Count)
            {
                awaitingCollectionsResponse = true;
            }
            else
            {
                // No indices to send, so the slot value is set to 1 and the collections load
                // locally.
                SetAvatarSlotValue(storySave, anthologySave, GetSelectedWardrobeIndex(), 1);
            }
        }
        
        //
        if (awaitingCollectionsResponse)
        {
            // The request is sent whenever awaitingCollectionsResponse is true, after a connecting
            // animation with the server-sync hint appears.
            CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.Instance.GetLocalizedText("serversync"), 96);

            // Passes the mode, anthology index, filter order, wardrobe index and sorted pack
            // indices. The result arrives through the success or exception callback, and the
            // method returns without loading locally.
            BackendOperationsManager.Instance2.RequestGetAvatarCollections(collectionMode, anthologyHeader.index, GetAvatarFilterOrder(storySave), GetSelectedWardrobeIndex(), packIndices, onAvatarCollectionsBackendFetchSuccess, onAvatarCollectionsBackendFetchException);
            return;
        }
        // Local loading covers the case where no backend request was needed.
        LoadAvatarCollections();
    }

}
