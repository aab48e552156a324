/*
 * Runs the avatar customisation screen: it picks which saved avatar entry to edit, previews the
 * chosen parts, applies collection filters and writes the result back. RefreshAvatarSlots picks
 * the slot entry (re-syncing its index with the story wardrobe when arriving from the story
 * screen), then applies the selection and environment layers. BuildAvatar2 keeps the six part-id
 * fields (body, hair, clothes, face, trinket, count) in step with the panels and re-renders on
 * change. SaveSelectionToState and ApplyCollectionSelection copy ids into a Lines array (0 body, 1
 * hair, 2 clothes, 3 face, 4 trinket, 5 count), and HideAvatarScreen commits pending
 * OptionalLines. The previous screen on ScreenStack decides whether the lobby slot or the story
 * loadout is the target, and the swipe tutorial is built only after CanShowSwipeTutorial passes.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using DG.Tweening;
using TMPro;
using SimpleJSON;

public partial class SceneAvatarManager : MonoBehaviour
{
    /// <summary>
    /// Rebuilds the edit state from the saved account data, and the order matters. First the slot
    /// entry is picked, and may be re-synced when arriving from the story screen. Then the panels
    /// are located and the selection is applied with the caller's flags passed through unchanged.
    /// After that the pulsing filter flags are set, and last the environment layers for the
    /// anthology and its last story are shown. The two try blocks only log, so a failed re-sync or
    /// layer step never stops the rest of the refresh.
    /// </summary>
    void RefreshAvatarSlots(bool resetRotations, bool resetBody = false, int contentChanged = 1)
    {
        storyHeader = null;
        currentAvatarSlot = null;
        currentLoadout = null;
        // The fallback slot's mode value picks the entry index, and the entry for that index
        // becomes the lobby target used by SaveSelectionToState and BuildAvatar2.
        selectedAvatarIndex = Account.Instance2.GetFallbackSlot().GetModeValue();
        currentAvatarSlot = Account.Instance2.GetFallbackSlot().GetOrCreateItem(selectedAvatarIndex);
        
        if (ScreenStack.PopScreenReturnPrevious() == UiScreenId.screenStory)
        {
            try
            {
                if (null != anthologyHeader)
                {
                    // Because && binds tighter than ||, the wardrobeSettings null check guards
                    // only the first branch. The second branch fires when the anthology has no
                    // wardrobe settings and its own customisation type is the default.
                    if (anthologyHeader.HasMultipleWardrobeSettings() && wardrobeSettings != null && wardrobeSettings.avatarCustomizationType == AvatarCustomizationMode.avatarCustomizationAutoSuffixAndSync ||
                        anthologyHeader.HasWardrobeSettingsOrNone() == false && anthologyHeader.avatarCustomizationType == AvatarCustomizationMode.avatarCustomizationDefault)
                    {
                        // A re-sync happens only when the active slot reports a non-negative
                        // wardrobe value and the current index differs from the fallback slot's
                        // wardrobe value; the new index is then written back to the fallback slot.
                        if (Account.Instance2.GetActiveSlot().GetWardrobeValue2(-1) >= 0 && selectedAvatarIndex != Account.Instance2.GetFallbackSlot().GetWardrobeValue2(-1))
                        {
                            GameUtils.LogDebugIfEnabled("ok" + selectedAvatarIndex.ToString() + "OnFriendsPopupAddToFavClick" + Account.Instance2.GetActiveEntry().ResolveDefinitionValue(-1).ToString() + "");
                            selectedAvatarIndex = Account.Instance2.GetActiveSlot().GetAnthologyValue(-1);
                            Account.Instance2.GetFallbackSlot().SetWardrobeIndex(selectedAvatarIndex, Account.Instance2.GetFallbackSlot().WardrobeIndex);
                            currentAvatarSlot = Account.Instance2.GetActiveEntry().GetOrCreateItem(selectedAvatarIndex);
                            // Index 0 and non-zero indexes take different rename calls on
                            // different slots.
                            if (selectedAvatarIndex == 0)
                            {
                                Account.Instance2.GetFallbackSlot().ReplaceComponents("sfxtimeoutwarning");
                            }
                            else
                            {
                                Account.Instance2.GetActiveSlot().ReplaceNameTokens("OnBackendGetPublicProfileProfileItemException" + selectedAvatarIndex.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                GameUtils.LogException3(e);
            }
        }

        // Panels are located and the trinket type made active before ApplyAvatarSelection runs, so
        // the selection is applied after both are in place.
        RefreshAvatarComponents();
        SetActiveComponentType(AvatarPartSlot.trinket);

        ApplyAvatarSelection(
            bodyAssetComponent,
            hairAssetComponent,
            clothesAssetComponent,
            countAvatar,
            hairAvatar,
            clothesAvatar,
            resetRotations,
            contentChanged,
            resetBody);



        pulsingFilterCounts[0] = bodyAssetComponent != _NextAssetOfComponentType(true, AvatarPartSlot.body);
        pulsingFilterCounts[1] = hairAssetComponent != _NextAssetOfComponentType(true, AvatarPartSlot.hair);
        // Each flag is true when the current component differs from what _NextAssetOfComponentType
        // returns for that part slot.
        pulsingFilterCounts[8] = countAvatar != _NextAssetOfComponentType(false, AvatarPartSlot.count);
        pulsingFilterCounts[7] = hairAvatar != _NextAssetOfComponentType(false, AvatarPartSlot.hair);
        pulsingFilterCounts[6] = clothesAssetComponent != _NextAssetOfComponentType(true, AvatarPartSlot.face);
        try
        {
            if (null != anthologyHeader)
            {
                AnthologySave assetCollection = Account.Instance2.FindEntryById(anthologyHeader.index);
                if (assetCollection != null)
                {
                    // Tags are walked from the second entry and badges from the first; each call
                    // passes fixed numeric arguments and a final flag of false for tags and true
                    // for badges.
                    for (int i = 1; i < assetCollection.ActiveTags.Count; i++)
                    {
                        ShowOrHideEnvironmentLayer(assetCollection.ActiveTags[i], 1669f, 609f, 1151f, false);
                    }
                    for (int i = 0; i < assetCollection.ActiveBadges.Count; i++)
                    {
                        ShowOrHideEnvironmentLayer(assetCollection.ActiveBadges[i], 564f, 1645f, 353f, true);
                    }
                    // The same layer treatment is repeated for the anthology's last available
                    // story when one exists, using that story body's own tags and badges.
                    StorySaveData lastStory = Account.Instance2.FindLastAvailableStory(anthologyHeader);
                    if (lastStory != null)
                    {
                        for (int i = 1; i < lastStory.Body.DisabledEffects.Count; i++)
                        {
                            ShowOrHideEnvironmentLayer(lastStory.Body.DisabledEffects[i], 1808f, 1292f, 831f, false);
                        }
                        for (int i = 0; i < lastStory.Body.EnabledEffects.Count; i++)
                        {
                            ShowOrHideEnvironmentLayer(lastStory.Body.EnabledEffects[i], 1260f, 890f, 1350f, true);
                        }
                    }
                }
            }

        }
        catch (Exception e)
        {
            GameUtils.LogExceptionWithPrefix(e);
        }
    }

    /// <summary>
    /// ProcessCollectionData decides whether the current hair id is handled for requiredFlags. If
    /// it is, in append mode the hair slot and id are recorded and the localized title is appended
    /// to the collection filter. Otherwise the pending collection is dropped and an already-added
    /// notice is shown. The title key is "avatarstitle" followed by the anthology's negative asset
    /// index. ShowNoRoomPopupIfPending runs whichever way processing went.
    /// </summary>
    void ApplyHairFilter2(string requiredFlags)
    {
        if (AddItemToAvatarCollection(AvatarPartSlot.hair, hairAssetName, requiredFlags))
        {
            // changedSlots and changedIds are cleared together so that the same index in each
            // still pairs a slot with its id.
            changedSlots.Clear();
            changedIds.Clear();
            if (isAppendingFilter)
            {
                changedSlots.Add(AvatarPartSlot.hair);
                changedIds.Add(hairAssetName);
                ShowCollectionAddNotification(AssetLookup.LookupLocalizedText(hairAssetName, "avatarstitle" + anthologyHeader.ResolveAssetIndexNegative().ToString(), LanguageManager.Instance.GetSelectedLanguage()), requiredFlags);
            }
            else
            {
                pendingAvatarCollection = null;
                ShowAlreadyAddedNotification(AssetLookup.LookupLocalizedText(hairAssetName, "avatarstitle" + anthologyHeader.ResolveAssetIndexNegative().ToString(), LanguageManager.Instance.GetSelectedLanguage()), requiredFlags);
            }
            
        }

        ShowNoRoomPopupIfPending();
    }

    /// <summary>
    /// Tweens are killed without completing them (false), so no completion callback fires after the
    /// object is destroyed. The fields are nulled so any later check sees no running tween.
    /// </summary>
    void OnDestroy()
    {
        ClearAssetReferences();
        panelRectTransform.DOKill(false);

        if (fadeSequence != null)
        {
            fadeSequence.Kill(false);
            fadeSequence = null;
        }
        
        if (avatarCollectionsTween != null)
        {
            avatarCollectionsTween.Kill(false);
            avatarCollectionsTween = null;
        }
    }

    /// <summary>
    /// Yes-button callback of the sync popup opened by OnAvatarCollectionsButtonSyncClick.
    /// </summary>
    void OnSyncConfirmed()
    {
        SyncSelectedAvatarCollectionToAnthology();
    }

    /// <summary>
    /// Shows exactly one wardrobe page. The index comes from the active story body when the
    /// previous screen is the story screen, and otherwise from the anthology save. It is then
    /// clamped into the page range.
    /// </summary>
    void UpdateActiveCollectionPage()
    {
        int index = 0;

        if (ScreenStack.PopScreenReturnPrevious() == UiScreenId.screenStory)
        {
            index = Account.Instance2.GetActiveStory2(-1).Body.WardrobeIndex;
        }
        else if (null != anthologyHeader)
        {
            AnthologySave assetCollection = Account.Instance2.FindAnthologyEntry(anthologyHeader.index);
            if (assetCollection != null)
            {
                index = assetCollection.WardrobeIndex;
            }
        }

        // Clamping example with 3 pages: a stored index of -1 becomes 0 and 5 becomes 2.
        if (index < 0)
        {
            index = 0;
        }
        if (index > defaultEnvironmentCustomWardrobe.Count - 1)
        {
            index = defaultEnvironmentCustomWardrobe.Count - 1;
        }

        // Every page is deactivated first, so only the chosen page stays active even if several
        // were active before.
        for (int i = 0; i < defaultEnvironmentCustomWardrobe.Count; i++)
        {
            defaultEnvironmentCustomWardrobe[i].gameObject.SetActive(false);
        }

        defaultEnvironmentCustomWardrobe[index].gameObject.SetActive(true);
    }

    public void DontDestroyOnLoad()
    {
        // The call with an argument resolves to Unity's static Object.DontDestroyOnLoad, not to
        // this parameterless method, so it does not recurse.
        DontDestroyOnLoad(gameObject);
    }

    public void OnFilterClothesClick()
    {
        SetActiveComponentType(AvatarPartSlot.clothes);
    }


    /// <summary>
    /// Writes the six part ids into the lobby slot entry or the story loadout, depending on the
    /// previous screen. Writes are skipped only when all six names are empty, which keeps the
    /// stored values. In the story path ReapplyLoadoutAvatars runs whenever reapplyLoadout is true,
    /// even if nothing was written.
    /// </summary>
    void SaveSelectionToState(bool reapplyLoadout = true)
    {
		bool modified = true;

		try
		{
			// If any name is null, Length throws. The exception is logged and modified stays true,
			// so the write still happens.
			if (bodyAssetName.Length == 0 && faceAssetName.Length == 0 && clothesAssetName.Length == 0 && hairAssetName.Length == 0 && fourthAvatarId.Length == 0 && countId.Length == 0)
			{
				modified = false;
			}
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}

        if (ScreenStack.PopScreenReturnPrevious() == UiScreenId.screenLobby)
        {
            if (modified)
            {
                // Lobby slot layout: 0 body, 1 hair, 2 clothes, 3 face, 4 trinket id, 5 count id.
                // The story branch below uses the same indexes.
                currentAvatarSlot.Lines[0] = bodyAssetName;
                currentAvatarSlot.Lines[3] = faceAssetName;
                currentAvatarSlot.Lines[2] = clothesAssetName;
                currentAvatarSlot.Lines[1] = hairAssetName;
                currentAvatarSlot.Lines[4] = fourthAvatarId;
                currentAvatarSlot.Lines[5] = countId;
            }
        }
        else if (ScreenStack.PopScreenReturnPrevious() == UiScreenId.screenStory)
        {
            if (modified)
            {
                currentLoadout.Lines[2] = clothesAssetName;
                currentLoadout.Lines[1] = hairAssetName;
                currentLoadout.Lines[0] = bodyAssetName;
                currentLoadout.Lines[3] = faceAssetName;
                currentLoadout.Lines[4] = fourthAvatarId;
                currentLoadout.Lines[5] = countId;
            }

            if (reapplyLoadout)
            {
                ReapplyLoadoutAvatars();
            }
        }
    }

    public void ShowPanel()
    {
        SetSlidingPanelShown(true, false);

        // The social stats panel opens only when topPercent is positive, social integration and a
        // save are pending, and the manager exists and has its data ready.
        if (topPercent > 0 &&
            Account.Instance2.IsSocialIntegrationPending() &&
            Account.Instance2.HasPendingSave() &&
            SocialStatsAvatarManager.InstanceInitialized() &&
            SocialStatsAvatarManager.dataIsReady)
        {
            SocialStatsAvatarManager.Instance.Show();
        }
    }

    void RefreshCollectionsNotification()
    {
        // Either reference missing makes the refresh a no-op.
        if (null == avatarCollectionsNotificationUnselected ||
            null == avatarCollectionsNotificationUnselectedTitle)
        {
            return;
        }

        DismissAllNotifications();
        HideStoryHeader();

        // Deactivating and then reactivating makes Unity fire OnDisable and OnEnable on the
        // notification, restarting whatever those handlers do even if it was already shown.
        avatarCollectionsNotificationUnselected.gameObject.SetActive(false);
        avatarCollectionsNotificationUnselected.gameObject.SetActive(true);

        string title = LocalizationManager2.Instance.GetLocalizedText("avatarcollectionsnotifunselected");

        avatarCollectionsNotificationUnselectedTitle.SetText(title, true);
        avatarCollectionsNotificationUnselectedTitle.text = title;
    }

    /// <summary>
    /// The render texture goes back to the pool only when a pool exists. Both array entries are
    /// cleared either way, so the index counts as free afterwards.
    /// </summary>
    private void ReleaseCharacterSlot(int renderTextureSlotIndex)
    {
        if (null != characterTexturePool && characterRenderTextures[renderTextureSlotIndex] != null)
        {
            characterTexturePool.ReleaseSlot(characterRenderTextures[renderTextureSlotIndex]);
        }

        characterRenderTextures[renderTextureSlotIndex] = null;
        avatarCharacters[renderTextureSlotIndex] = null;
    }

    void HideAvatarScreen()
    {
        // CommitSelection ignores null entries, so committing both the lobby slot and the story
        // loadout is harmless when only one is in use.
        CommitSelection(currentAvatarSlot);
        CommitSelection(currentLoadout);

        // The transition default is restored only if it still points at this screen's anthology
        // header, so a value replaced by other code is left alone.
        if (TransitionEffects.DefaultsAsset == anthologyHeader)
        {
            TransitionEffects.DefaultsAsset = previousAnthologyHeader;
        }
        previousAnthologyHeader = null;
        content.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Same flow as ApplyHairFilter2 but for the clothes id: append or notify when
    /// ProcessCollectionData succeeds, then always check for a pending no-room popup.
    /// </summary>
    void ApplyClothesFilter(string updatedText)
    {
        if (AddItemToAvatarCollection(AvatarPartSlot.clothes, clothesAssetName, updatedText))
        {
            changedSlots.Clear();
            changedIds.Clear();
            if (isAppendingFilter)
            {
                changedSlots.Add(AvatarPartSlot.clothes);
                changedIds.Add(clothesAssetName);
                ShowCollectionAddNotification(AssetLookup.LookupLocalizedText(clothesAssetName, "avatarstitle" + anthologyHeader.ResolveAssetIndexNegative().ToString(), LanguageManager.Instance.GetSelectedLanguage()), updatedText);
            }
            else
            {
                pendingAvatarCollection = null;
                ShowAlreadyAddedNotification(AssetLookup.LookupLocalizedText(clothesAssetName, "avatarstitle" + anthologyHeader.ResolveAssetIndexNegative().ToString(), LanguageManager.Instance.GetSelectedLanguage()), updatedText);
            }
        }

        ShowNoRoomPopupIfPending();
    }

    private void ShowBlueprintPopup()
    {
        CommonUserInterface.GetOrFindInstance().HideConnectingAnimation();

        CommonUserInterface.Instance.ShowOneButtonPopupWithNegativeListener(LocalizationManager2.Instance.GetFormattedText("FilterScrollMoveSmooth"), LocalizationManager2.GetInstance().GetText(".") + "rt" + Account.Instance2.DeviceId + "SocialStatsUserPublicProfile.modified = false, OnFriendsPopupManagerRejectClick()", LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("$NPCFADEOUT"), FetchAvatarCollectionsFromBackend, DoNothing2, UiScreenId.popupCraftCardNeedBlueprint, 170f, -106);
        // Set after the popup is shown; the popup's button calls
        // FetchAvatarCollectionsFromBackend, and ShowBackendErrorPopup clears this flag again.
        awaitingCollectionsResponse = true;
    }

    public void HideAvatarCollectionsInterface()
    {
        if (null == avatarCollectionsButton ||
            null == avatarCollectionsPanel)
        {
            return;
        }

        avatarCollectionsButton.SetActive(true);
        avatarCollectionsPanel.SetActive(false);
        SetWardrobeButtonsOffset(false);
    }

    /// <summary>
    /// Builds the looping swipe-hint overlay once. The guards run in order: not already open or
    /// built, the screen is initialized, the sliding panel button is free, CanShowSwipeTutorial
    /// passes with popup checks, the step is not yet recorded, the balance flag is off, and frame
    /// container 0 is usable. The step is recorded as soon as the overlay starts fading in, so it
    /// never reappears even if it is dismissed early. Any exception is only logged.
    /// </summary>
    void TryShowSwipeTutorial()
    {
        try
        {
            // A non-null swipeTutorialObject means an overlay already exists, which stops a second
            // one being created.
            if (isAvatarCollectionsOpen || swipeTutorialObject != null || !hasInitialized)
            {
                return;
            }

            // avoid conflicts with modal flows
            if (!IsSlidingPanelButtonAvailable())
            {
                return;
            }
            if (!CanShowSwipeTutorial(true))
            {
                return;
            }

            // don't show if already tutorialized
            if (Account.Instance2.IsStoryFlagSet(swipeTutorialStepIndex))
            {
                return;
            }

            if (GameBalance.Instance != null && GameBalance.Instance.IsFdfrcSet())
            {
                return;
            }

            AssetFrameContainer containerByIndex = AssetLookup.FindFrameContainer(0);
            // The first frame must be present because it supplies both the static sprite and,
            // through SetNativeSize, the overlay's size.
            if (null == containerByIndex || !containerByIndex.HasAnyFramesB() || null == containerByIndex.frames[0])
            {
                GameUtils.LogDebugIfEnabled("Swipe tutorial frame container not available, tutorial skipped:" + 0.ToString());
                return;
            }

            if (null == slidingPanel || null == slidingPanel.transform.parent)
            {
                return;
            }

            // The overlay is parented to the sliding panel's parent, gets the same layer and
            // becomes the last sibling, so it draws above the panel and its siblings.
            Transform uiSiblingRoot = slidingPanel.transform.parent;

            swipeTutorialObject = new GameObject("SwipeTutorial", typeof(RectTransform));
            swipeTutorialObject.transform.SetParent(uiSiblingRoot, false);
            swipeTutorialObject.layer = uiSiblingRoot.gameObject.layer;
            swipeTutorialObject.transform.SetAsLastSibling();

            RectTransform rt = swipeTutorialObject.GetComponent<RectTransform>();
            rt.anchorMin = new Vector2(0.5f, 0.5f);
            rt.anchorMax = new Vector2(0.5f, 0.5f);
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.anchoredPosition = Vector2.zero;

            Image img = swipeTutorialObject.AddComponent<Image>();
            // With raycastTarget off here and blocksRaycasts off on the canvas group, the overlay
            // never takes touches, so swipes still reach the panel under it.
            img.raycastTarget = false;
            img.sprite = containerByIndex.frames[0];
            img.color = Color.white;
            img.SetNativeSize();

            // The tutorial's canvas group is stored in avatarCollectionsCanvasGroup, so that field
            // refers to this overlay from now on.
            avatarCollectionsCanvasGroup = swipeTutorialObject.AddComponent<CanvasGroup>();
            avatarCollectionsCanvasGroup.alpha = 0f;
            avatarCollectionsCanvasGroup.blocksRaycasts = false;
            avatarCollectionsCanvasGroup.interactable = false;

            ImageFrameAnimation ifa = swipeTutorialObject.AddComponent<ImageFrameAnimation>();
            ifa.framesSD = containerByIndex.frames.ToArray();
            ifa.frameChangeInterval = TutorialFrameInterval;
            ifa.isLooped = true;

            // Starts at alpha 0 and fades to full over 0.35 seconds.
            avatarCollectionsCanvasGroup.DOFade(1f, 0.35f);

            Account.Instance2.AddToBucket(swipeTutorialStepIndex);
            GameUtils.LogDebugIfEnabledFlag("Swipe tutorial shown, frames:" + containerByIndex.frames.Count.ToString());
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// The retry button calls FetchAvatarCollectionsFromBackend again, and the device id is
    /// appended in parentheses to the error body.
    /// </summary>
    void ShowBackendErrorPopup()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();

        CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error") + " (" + Account.Instance2.DeviceId + ")", LocalizationManager2.Instance.GetLocalizedText("retry"), FetchAvatarCollectionsFromBackend, DoNothing2, UiScreenId.popupBackendError, 0f, 28);
        awaitingCollectionsResponse = false;
    }

    /// <summary>
    /// Writes the selected collection's allowed parts into the current screen's save entry. Face
    /// entries are taken in order, and the first one whose face id is in allowedFaceIds wins. If
    /// that entry carries a body id, the body must resolve through SelectAvatarComponent or the
    /// entry is skipped. Hair, clothes and trinket are overwritten only when FindAllowedComponentId
    /// returns a non-null id.
    /// </summary>
    private void ApplyCollectionSelection()
    {
        if (selectedAvatarCollection == null)
        {
            return;
        }

        DialogEntry userData = GetCurrentScreenSave();
        if (userData == null)
        {
            return;
        }

        JSONArray faceIds = selectedAvatarCollection.GetOwnedIds(AvatarPartSlot.face);
        if (null != faceIds && allowedFaceIds != null)
        {
            // a face entry may carry a matching body component after ';'
            for (int i = 0; i < faceIds.Count; i++)
            {
                String faceId = faceIds[i].Value;
                if (null != faceId && 0 != faceId.Length)
                {
                    String bodyId = null;
                    if (faceId.Contains(";"))
                    {
                        // Splitting uses the first ';': "a;b;c" gives face "a" and body "b;c"; an
                        // entry without ';' leaves bodyId null and sets the face only.
                        bodyId = faceId.Substring(faceId.IndexOf(";") + 1);
                        faceId = faceId.Substring(0, faceId.IndexOf(";"));
                    }

                    if (allowedFaceIds.Contains(faceId))
                    {
                        if (null != bodyId && 0 != bodyId.Length)
                        {
                            if (null == AssetLookup.SelectAvatarComponent(bodyId, AvatarPartSlot.body, NavigationDirection.none, storyHeader, anthologyHeader, null, currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex()))
                            {
                                // An unresolvable body skips the whole entry, so neither its body
                                // nor its face is written and the next face entry is tried.
                                continue;
                            }

                            userData.Lines[0] = bodyId;
                        }
                        userData.Lines[3] = faceId;
                        break;
                    }
                }
            }
        }

        String hairResult = FindCollectionItem(AvatarPartSlot.hair, allowedHairIds);
        if (hairResult != null)
        {
            userData.Lines[1] = hairResult;
        }

        String clothesResult = FindCollectionItem(AvatarPartSlot.clothes, allowedClothesIds);
        if (clothesResult != null)
        {
            userData.Lines[2] = clothesResult;
        }

        String trinketResult = FindCollectionItem(AvatarPartSlot.trinket, allowedTrinketIds);
        if (trinketResult != null)
        {
            userData.Lines[4] = trinketResult;
        }
    }

    /// <summary>
    /// Promotes the pending OptionalLines into Lines, copying only up to the shorter of the two
    /// arrays. OptionalLines is then nulled, so a second call does nothing.
    /// </summary>
    private void CommitSelection(DialogEntry userData)
    {
        if (userData == null || userData.OptionalLines == null)
        {
            return;
        }

        for (int i = 0; i < userData.Lines.Length && i < userData.OptionalLines.Length; i++)
        {
            userData.Lines[i] = userData.OptionalLines[i];
        }
        userData.OptionalLines = null;
    }

    /// <summary>
    /// Returns early if any of the six panels is null. Otherwise it copies each panel id into its
    /// stored name field and re-renders only when an id changed or forceChange is set. After
    /// rendering, the last character in avatarCharacters gets the lobby slot's or the story
    /// loadout's tags, chosen by the previous screen, and the title and description are refreshed.
    /// </summary>
    private void BuildAvatar2(AssetAvatarComponent panelBody, AssetAvatarComponent panelHair, AssetAvatarComponent panelClothes, AssetAvatarComponent panelFace, AssetAvatarComponent panelTrinket, AssetAvatarComponent panelCount, bool resetRotations, int contentChanged, bool forceChange = false)
    {
        bool contentChangedAny = false;

        

        if (null == panelBody || null == panelHair || null == panelClothes || null == panelFace || null == panelTrinket || null == panelCount)
        {
            GameUtils.LogDebugIfOn("BuildAvatar() failed - one of components is null. Aborting.");
            return;
        }

        
        if (false == bodyAssetName.Equals(panelBody.id))
        {
            contentChangedAny = true;
            bodyAssetName = panelBody.id;
        }
        if (false == hairAssetName.Equals(panelHair.id))
        {
            contentChangedAny = true;
            hairAssetName = panelHair.id;
        }
        if (false == clothesAssetName.Equals(panelClothes.id))
        {
            contentChangedAny = true;
            clothesAssetName = panelClothes.id;
        }
        if (false == faceAssetName.Equals(panelFace.id))
        {
            contentChangedAny = true;
            faceAssetName = panelFace.id;
        }
        if (false == fourthAvatarId.Equals(panelTrinket.id))
        {
            contentChangedAny = true;
            fourthAvatarId = panelTrinket.id;
        }
        if (false == countId.Equals(panelCount.id))
        {
            contentChangedAny = true;
            countId = panelCount.id;
        }

        if (contentChangedAny || forceChange) 
        {
            RenderAvatarSafely(resetRotations, contentChanged, panelBody, panelHair, panelClothes, panelFace, panelTrinket, panelCount, TextAlignment.center);
            if (ScreenStack.PopScreenReturnPrevious() == UiScreenId.screenLobby)
            {
                avatarCharacters[avatarCharacters.Count - 1].InitializeExtensions(currentAvatarSlot.Tags);    
            } 
            else if (ScreenStack.PopScreenReturnPrevious() == UiScreenId.screenStory)
            {
                avatarCharacters[avatarCharacters.Count - 1].InitializeExtensions(currentLoadout.Tags);
            }

            UpdateComponentTitleAndDescription();
        }
    }

	
	/// <summary>
	/// With the allowed sets null, ApplyCollectionSelection skips the face step, and the other
	/// parts depend on FindAllowedComponentId.
	/// </summary>
	public void ClearAvatarCollectionFilter()
	{
        selectedAvatarCollection = null;
	    allowedFaceIds = null;
	    allowedHairIds = null;
	    allowedClothesIds = null;
        allowedTrinketIds = null;
		RefreshFilterTitle ();
	}

	public void OnAvatarCollectionsButtonSyncClick()
	{
		if (selectedAvatarCollection == null)
		{
			return;
		}

		// Only collections with ItemStyleIndex 0 can be synced; anything else returns without a
		// popup.
		if (selectedAvatarCollection.ItemStyleIndex != 0)
		{
			// wrong avatar filter data
			return;
		}

		string str = LocalizationManager2.Instance.GetLocalizedText("avatarcollectionssyncbody");
		// The display name is passed to GameUtils.TruncateAtIndex with 16 and "...", wrapped in
		// double quotes, and then replaces every "XXX" in the localized body.
		str = str.Replace("XXX", "\"" + GameUtils.TruncateAtIndex(GetItemDisplayName(selectedAvatarCollection), 16, "...") + "\"");

		// Yes runs OnSyncConfirmed, which syncs the selected collection to the anthology; No runs
		// ResetHook.
		CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("avatarcollectionssynctitle"), str, LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), OnSyncConfirmed, ResetHook, UiScreenId.popupSignInQuestion, 0f, 28);
	}

    /// <summary>
    /// The first checks look at this screen: it is initialized, the collections view is closed, the
    /// avatar screen is on top of the stack and the sliding panel is available. With checkPopups
    /// false, the result is decided there. With true, the swipe must also not clash with anything
    /// in progress. Characters must not be animating, both scroll buttons must exist and be
    /// interactable, and the popups semaphore must be green. No popup, notification, connecting
    /// animation, settings popup or collections input may be showing, and the fader must be
    /// transparent.
    /// </summary>
    private bool CanShowSwipeTutorial(bool checkPopups)
    {
        if (!hasInitialized || isAvatarCollectionsOpen)
        {
            return false;
        }

        // PeekScreen reads the top of the stack, while the other methods use
        // PopScreenReturnPrevious to tell lobby from story.
        if (ScreenStack.PeekScreen() != UiScreenId.screenAvatar)
        {
            return false;
        }

        if (!IsSlidingPanelAvailable())
        {
            return false;
        }

        if (!checkPopups)
        {
            return true;
        }

        if (isAnimatingCharacters)
        {
            return false;
        }

        if (null == buttonScrollNext  ||
            null == buttonScrollPrev ||
            !buttonScrollNext.interactable ||
            !buttonScrollPrev.interactable)
        {
            return false;
        }
            
        if (false == SemaphoreManager.GreenLight(UiResetScope.popups))
        {
            return false;
        }

        if (CommonUserInterface.Instance.AnyGenericPopupIsActive() ||
            CommonUserInterface.Instance.PopupGenericNotificationActive() ||
            CommonUserInterface.Instance.ConnectionAnimationEnabled())
        {
            return false;
        }

        if (null != CommonUserInterface.Instance.settingsPopup &&
            CommonUserInterface.Instance.settingsPopup.gameObject.activeSelf)
        {
            return false;
        }

        if (null != CommonUserInterface.Instance.avatarCollectionsInput &&
            CommonUserInterface.Instance.avatarCollectionsInput.gameObject.activeSelf)
        {
            return false;
        }

        if (CommonUserInterface.Instance.GetFader().GetFaderState() != SurfaceMode.transparent)
        {
            return false;
        }

        return true;
    }

    private int GetActiveIndex()
    {
        // Auto-suffix sync always selects index 1, whatever the current filter is.
        if (IsAutoSuffixSyncActive())
        {
            return 1;
        }

        return currentAvatarFilter;
    }

    /// <summary>
    /// The event is dispatched before the fetch starts. The fetch coroutine runs on this component,
    /// so Unity stops it if this GameObject is deactivated.
    /// </summary>
    void LeaveAvatarScreen()
    {
        EventDispatcher.Instance.Dispatch(onAvatarScreenLeft, 0f);

        StartCoroutine(FetchAvatarCollectionsRoutine());
    }
}
