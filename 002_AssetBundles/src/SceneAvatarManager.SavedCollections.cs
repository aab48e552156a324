/*
 * Drives the avatar wardrobe screen: it tracks which avatar parts were last applied and re-renders
 * the preview, then loads, adds and deletes the player's saved outfit collections for the selected
 * wardrobe. Collection data lives in two places that are kept in step: a per-wardrobe list of
 * AvatarSaveData objects and a list of packed avatar/color indices in the story or anthology save,
 * from which each JSON file under "Collections/" is found. Adding collections is gated first on an
 * active game pass entry and then on a story flag that decides whether a tutorial popup runs
 * before the name input. Notification helpers toggle a fixed set of popup objects, and the
 * handler-teardown method also restores the environment object and pops the screen stack, relying
 * on hasInitialized to skip that restore on its first run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using TMPro;
using SimpleJSON;



public partial class SceneAvatarManager : MonoBehaviour {

	public int buttonPositiveOffsetWhenNegativeIsHidden = 80;

	public int slidingPanelTranslationAmountY = 412;
	public int slidingPanelTranslationAmountNarrowY = 3;
	public int bottomButtonsOffsetIfNoDescription = 20;

    public List<StoryEnvironmentLayerManager> environmentLayers = new List<StoryEnvironmentLayerManager>();

    
    
    public float avatarCollectionsPanelNarrowDownscale = 1f;
	public float avatarCollectionsButtonNarrowDownscale = 1f;
		
	public float avatarCollectionsPopupApplyDelay = 0.45f;

	public float filterCountsPulseJumpHeight = 12f;
	public float filterCountsPulseStepTime = 0.12f;
	public float filterCountsPulseStaggerTime = 0.06f;

	public float wardrobeScrollCustomFadeInTime = -1f;
	public float wardrobeScrollCustomFadeOutTime = -1f;
	

	/// <summary>
	/// Ids of the parts last passed to ApplyAvatarSelection; each call compares against these and
	/// overwrites them, and ClearAvatarSelections empties them so the next call sees every part as
	/// changed.
	/// </summary>
	private string                                        faceAssetName = "";
	private string                                        bodyAssetName = "";
	private string                                        clothesAssetName = "";
	private string                                        hairAssetName = "";
	private string                                        fourthAvatarId = "";
	private string                                        countId = "";

	private AvatarPartSlot                                componentTypeFilter       = AvatarPartSlot.face;
	private List<PlayerCharacterManager>                  avatarCharacters        = new List<PlayerCharacterManager>();
	private List<CharacterRenderTexturePool.CharacterSlot>  characterRenderTextures        = new List<CharacterRenderTexturePool.CharacterSlot>();
	private bool[]                                        pulsingFilterCounts        = new bool[6];
	private Vector2                                       scrollPosition        = Vector2.zero;

	
	private float                                         existingCharacterDuration               = 0.4f;
	private float                                         currentAnimationScale               = 1.0f;

	private List<string>                                  equippedItemIds               = new List<string>();

	private List<AvatarSaveData>                          faceItems               = new List<AvatarSaveData>();
	private List<AvatarSaveData>                          filteredAvatarCollections               = new List<AvatarSaveData>();
	private List<AvatarSaveData>                          clothesItems               = new List<AvatarSaveData>();

	/// <summary>
	/// Starts below any Time.frameCount value, which begins at 0, so no real frame matches it until
	/// a click records one.
	/// </summary>
	private int                                           lastClickFrame               = -10;
	private Vector2                                       filterScrollPosition               = Vector2.zero;

	private List<AvatarPartSlot>                          changedSlots               = new List<AvatarPartSlot>();
	private List<string>                                  changedIds               = new List<string>();

	/// <summary>
	/// Set to 1 whenever the collections name input popup is opened.
	/// </summary>
	private int                                           popupInputMode               = -1;
	private string                                        collectionsPopupText               = "";
	
	private List<Canvas>                                  disabledCanvases               = new List<Canvas>();

	private string 										   pendingFilterText               = "";
	private string 										   lastFilterText               = "";

	/// <summary>
	/// Renders the preview when the parts differ from the cached ids or when addingAnimation is
	/// set, then attaches tags to the newest avatar character and refreshes the title text.
	/// </summary>
	private void ApplyAvatarSelection(
		AssetAvatarComponent bodyComponent, 
		AssetAvatarComponent hairComponent, 
		AssetAvatarComponent clothesComponent, 
		AssetAvatarComponent faceComponent, 
		AssetAvatarComponent accessoryComponent, 
		AssetAvatarComponent extraComponent, 
		bool                 multiple, 
		int                  characterIndex, 
		bool                 addingAnimation = false
		)
	{
		// Any changed part sets the flag; with all six ids unchanged nothing is rendered unless
		// addingAnimation is true.
		bool needsRender = false;

		// All six parts must be present; a single null part leaves the cached ids untouched and
		// renders nothing.
		if( null == bodyComponent
		 || null == hairComponent
		 || null == clothesComponent
		 || null == faceComponent
		 || null == accessoryComponent
		 || null == extraComponent ) {
			GameUtils.LogDebugLineIfEnabled(", ");
			return;
		}
		//
		if( false == bodyAssetName.Equals(bodyComponent.id) ) {
			needsRender = true;
			bodyAssetName = bodyComponent.id;
		}
		if( false == hairAssetName.Equals(hairComponent.id) ) {
			needsRender = true;
			hairAssetName = hairComponent.id;
		}
		if( false == clothesAssetName.Equals(clothesComponent.id) ) {
			needsRender = true;
			clothesAssetName = clothesComponent.id;
		}
		if( false == faceAssetName.Equals(faceComponent.id) ) {
			needsRender = true;
			faceAssetName = faceComponent.id;
		}
		if( false == fourthAvatarId.Equals(accessoryComponent.id) ) {
			needsRender = true;
			fourthAvatarId = accessoryComponent.id;
		}
		if( false == countId.Equals(extraComponent.id) ) {
			needsRender = true;
			countId = extraComponent.id;
		}
		if( true == needsRender || true == addingAnimation ) {

			RenderAvatarSafely(
				multiple,
				characterIndex,
				bodyComponent,
				hairComponent,
				clothesComponent,
				faceComponent, 
				accessoryComponent,
				extraComponent,
				TextAlignment.left
			);

			// Tags come from the current avatar slot when the previous screen is the avatar
			// screen, otherwise from the current loadout when it is the purchasing screen;
			// indexing Count-1 requires at least one avatar character to exist after rendering.
			if( UiScreenId.screenAvatar == ScreenStack.PopScreenReturnPreviousNoneFallback() ) {
				avatarCharacters[avatarCharacters.Count-1].InitializeExtensions(currentAvatarSlot.Tags);
			}
			else if( UiScreenId.screenPurchasing == ScreenStack.PopScreenReturnPreviousHubOnEmpty() ) {
				avatarCharacters[avatarCharacters.Count-1].InitializeExtensions(currentLoadout.Tags);
			}

			UpdateComponentTitleAndDescription();
		}
	}

	/// <summary>
	/// The first id is always the safe selection index; extra ids come from anthology filtering
	/// options that match the current filter and apply in the current context, where a non-null
	/// storyHeader means inside a story and null means the lobby. Example: selection 2 and a
	/// matching option targeting [2, 5] give [2, 5], since duplicates are skipped.
	/// </summary>
	private List<int> GetAvatarFilterIds () {
		List<int> filterIds = new List<int>();
		filterIds.Add(GetSafeSelectionIndex());

		// With auto suffix sync active, the result is only the selection index.
		if( false == IsAutoSuffixSyncActive() ) { 
			 if( null != anthologyHeader ) {
					if( null != anthologyHeader.customAvatarFilteringOptions ) {
						for( int i = 0; i < anthologyHeader.customAvatarFilteringOptions.Count ; i++ ) {
							if( anthologyHeader.customAvatarFilteringOptions[i].avatarFilter == currentAvatarFilter ) {
								if( ( (null != storyHeader)
								 	  && anthologyHeader.customAvatarFilteringOptions[i].applyInsideStory
								    )
								    || ( (null == storyHeader) 
								         && anthologyHeader.customAvatarFilteringOptions[i].applyInsideLobby
							    ) )
								{
									if( null != anthologyHeader.customAvatarFilteringOptions[i].targetedAvatarFilters ) {
										for( int j = 0; j < anthologyHeader.customAvatarFilteringOptions[i].targetedAvatarFilters.Count; j++ ) {
											if( false == filterIds.Contains(anthologyHeader.customAvatarFilteringOptions[i].targetedAvatarFilters[j]) ) {
												filterIds.Add(anthologyHeader.customAvatarFilteringOptions[i].targetedAvatarFilters[j]);
											}
										}
									}
								}
							}
						}
					}
				}
		}
		return filterIds;
	}

	/// <summary>
	/// Records the click frame and hides the story header even when there is no pending collection
	/// to act on.
	/// </summary>
	public void OnAvatarCollectionsNotificationSelectFilterClick() {
		lastClickFrame = Time.frameCount;
		HideStoryHeader();
		if( null == pendingAvatarCollection ) {
			return;
		}
		// Until story flag 69 is set, a tutorial popup is shown and its confirm callback returns
		// to the lobby instead of reselecting the pending collection.
		if( false == Account.Instance2.IsStoryFlagSet(69) ) {
			ShowConfirmationPopup("avatarcollectionstutor6title", "avatarcollectionstutor6body", "", delegate() {
				ReturnToLobby();
			});
		}
		else {
			ReselectPendingAvatarCollection();
		}
	}

	/// <summary>
	/// True when the sliding panel button is available, or when the hide button exists, is active
	/// and can be clicked.
	/// </summary>
	private bool IsSlidingPanelAvailable() 
    {
        if( IsSlidingPanelButtonAvailable() ) return true;
			
		if( null != slidingPanelButtonHide ) {
			if( slidingPanelButtonHide.gameObject.activeSelf && slidingPanelButtonHide.interactable ) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Needs both the notification and its title; if either is missing nothing is dismissed or
	/// shown.
	/// </summary>
	private void ShowDeletedNotification(string displayName) {
		if( null == avatarCollectionsNotificationDeleted
		 || null == avatarCollectionsNotificationDeletedTitle ) {
			
			return;
		}
		DismissAllNotifications();
		HideStoryHeader();
		
		avatarCollectionsNotificationDeleted.gameObject.SetActive(false); // force OnEnable()/Start()
		avatarCollectionsNotificationDeleted.gameObject.SetActive(true);
		string message = LocalizationManager2.Instance.GetLocalizedText("avatarcollectionsnotifdeleted");
		// The localized text holds a "YYY" placeholder that is replaced by the display name in
		// quotes, cut at 16 characters with "..." appended by the truncation helper.
		message = message.Replace("YYY", "\"" + GameUtils.TruncateAtIndex(displayName, 16, "...") + "\"");
		avatarCollectionsNotificationDeletedTitle.SetText(message);
		avatarCollectionsNotificationDeletedTitle.text = message;
	}

	public void OnFilterFaceClick() {
		SetActiveComponentType(AvatarPartSlot.face);
	}

	/// <summary>
	/// Adds 64, the same number AddFaceToAvatarCollection checks as a story flag, before opening
	/// the name input.
	/// </summary>
	private void OnFilterTutorialConfirmed() {
		Account.Instance2.AddToBucket(64);
		ShowAvatarCollectionsInput();
	}
	
	public void OnAvatarCollectionNotificationBackgroundClick() {
		ClearCollectionState();
	}

	/// <summary>
	/// Removes the screen's event listeners, puts the environment object back under its stored
	/// parent, and pops the screen stack; every step but the final pop and the flag update is
	/// skipped until hasInitialized is true.
	/// </summary>
	private void UnregisterSocialEventHandlers() {
		EventDispatcher.Instance.UnsubscribeB(" ", OnSaveSlotsUpdated);
		EventDispatcher.Instance.UnsubscribeC ("OnSaveSlotDuplicateRequested", RefreshImageEffects);
		EventDispatcher.Instance.UnsubscribeC ("Account.DuplicateAnthologySaveSlot(), wrong slot indices, from:", HideAvatarScreen);
		EventDispatcher.Instance.UnsubscribeB ("*", ToggleStoryHeader);
		EventDispatcher.Instance.UnsubscribeC ("uid", ShowStoryHeaderIfInteractable);
		
		EventDispatcher.Instance.Unsubscribe(onSocialStatsAvatarScreenSuccess, OpenSocialStatsAvatarScreen);
		EventDispatcher.Instance.UnsubscribeB(onSocialStatsAvatarScreenException, ResetSocialStatsData);

		EventDispatcher.Instance.UnsubscribeB(onAvatarCollectionsBackendFetchSuccess, CloseWardrobeToStory);
		EventDispatcher.Instance.Unsubscribe(onAvatarCollectionsBackendFetchException, ShowBlueprintPopup);
		
		EventDispatcher.Instance.UnsubscribeC(onAvatarCollectionsBackendSyncSuccess, FadeOutConnectingAnimation);
		EventDispatcher.Instance.Unsubscribe(onAvatarCollectionsBackendSyncException, OnAvatarCollectionsSyncFailed);
		
		
		EventDispatcher.Instance.UnsubscribeC ("nsktk", OnSocialModeChanged);
		EventDispatcher.Instance.Unsubscribe("socialcollectedcardopenv2", ApplyPopupInput);
		
		EventDispatcher.Instance.Unsubscribe("psk", ResetAvatarCollectionSelection);
		EventDispatcher.Instance.UnsubscribeC (")", ResetAvatarScreenState);
		
		EventDispatcher.Instance.UnsubscribeC ("_BLEND_ADDITIVE", RestoreAvatarCameras);
		
		if( true == hasInitialized ) {
			if( null != environmentObject ) {
				// Passing false keeps the local transform rather than the world position, and the
				// earlier active state is restored before both references are cleared so a later
				// call does nothing here.
				environmentObject.transform.SetParent(activeEnvironmentTransform, false);
				environmentObject.SetActive(environmentWasActive);		
				activeEnvironmentTransform = null;
				environmentObject = null;
			}
			if( UiScreenId.screenLoading == ScreenStack.PopScreenReturnPrevious() ) {
				// Fires only when the screen below is the loading screen.
				EventDispatcher.Instance.TriggerOrQueueD(", ",267f);
			}
		}
		ScreenStack.PopScreen();
		hasInitialized = true;
	}

	private void ClearAvatarSelections()
	{
		faceAssetName = "";
		bodyAssetName = "";
		clothesAssetName = "";
		hairAssetName = "";
		fourthAvatarId = "";
		countId = "";
	}
	
	/// <summary>
	/// The story save wins whenever it is non-null and the anthology save is then ignored; slot
	/// indices 0, 1 and 2 map to AccessoryId, AdValue and AbsoluteValue, and any other index or two
	/// null saves change nothing.
	/// </summary>
	private void SetAvatarSlotValue(
		StorySaveData storySave,
			AnthologySave anthologySave,
		int slotIndex,
		int value
		)
	{
		if( null != storySave ) {
			if(slotIndex == 0) {
				storySave.Body.Priority = value;
			} else if(slotIndex == 1) {
				storySave.Body.Weight = value;
			} else if(slotIndex == 2) {
				storySave.Body.Tick = value;
			}
		} else if( null != anthologySave ) {
			if(slotIndex == 0) {
				anthologySave.AccessoryId = value;
			} else if(slotIndex == 1) {
				anthologySave.AdValue = value;
			} else if(slotIndex == 2) {
				anthologySave.AbsoluteValue = value;
			}
		}
		
	}

	/// <summary>
	/// Without an active game pass entry, a pending upsell is recorded and a yes/no popup is shown
	/// with ConfirmSubscriptionRequired on yes; nothing else runs.
	/// </summary>
	public void AddFaceToAvatarCollection() {
		PassProductInfo passInfo = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
		if (passInfo == null) {
			SubscriptionUpsellTracker.SetPendingUpsell(AnalyticsEventId.subAvColl);
			CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("avatarcollectionssubrequiredtitle"), LocalizationManager2.Instance.GetLocalizedText("avatarcollectionssubrequired1"), LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), this.ConfirmSubscriptionRequired, this.DoNothing, UiScreenId.popupSignInQuestion, 0f, 28);
			return;
		}
		// An empty face id means no part is chosen, so nothing happens; once story flag 64 is set
		// the tutorial popup is skipped and the name input opens directly.
		if( this.faceAssetName.Length > 0 ) {
			if (Account.Instance2.IsStoryFlagSet(64))
			{
				ShowAvatarCollectionsInput();
			}
			else
			{
				ShowConfirmationPopup("avatarcollectionstutor1title", "avatarcollectionstutor1body", LocalizeAvatarTitle(faceAssetName), delegate
				{
					OnFilterTutorialConfirmed();
				});
			}
		}
	}

	
	/// <summary>
	/// Starts the acknowledge glow on the render slot of the newest character, but only when no
	/// character animation is running and that slot is fully faded in, with alpha above 0.99; any
	/// exception is logged and swallowed so the caller keeps going.
	/// </summary>
	private void TryApplyCustomEffects() {
		try {
			if( isAnimatingCharacters || avatarCharacters.Count == 0 ) return;
			CharacterRenderTexturePool.CharacterSlot slot = characterRenderTextures[avatarCharacters.Count-1];
			if( null == slot || null == slot.canvasGroup || slot.canvasGroup.alpha <= 0.99f ) return;
			//
			AssetCustomEffects effects = TransitionEffects.LoadAcknowledgeEffect();
			if( null != effects ) TransitionEffects.StartAcknowledgeGlow(slot, effects, false);
		} catch (Exception e) {
			GameUtils.LogException3(e);
		}
	}
	

	/// <summary>
	/// Removes a collection from both stores and from the pending names, marks collections as
	/// changed, and resets the selection when the deleted one was selected.
	/// </summary>
	public void DeleteAvatarCollection( AvatarSaveData avatarCollection, bool showNotification = false ) {
		if( null == avatarCollection ) {
			GameUtils.LogDebugIfOn("SceneAvatarManager.DeleteAvatarCollection(): null == _avatarCollection");
			return;
		}
		//
		string displayName = GetItemDisplayName(avatarCollection);

		AnthologySave anthologySave = Account.Instance2.FindAnthologyEntry(avatarCollection.AccessoryIndex);
		StorySaveData storySave = null;
		// ItemStyleIndex 0 marks a collection that also needs the active story save; without it,
		// or without the anthology save, nothing is removed.
		if( 0 == avatarCollection.ItemStyleIndex ) {
			storySave = Account.Instance2.GetActiveStory2(-1);
		}

		if( null == anthologySave 
		    || ( 0 == avatarCollection.ItemStyleIndex 
		         && null == storySave ) ) {
			GameUtils.LogDebugIfOn("SceneAvatarManager.DeleteAvatarCollection(): save not available");
			return;
		}
		
		// First, delete the selection
		System.Collections.Generic.List<AvatarSaveData> collections = GetCollectionItemsByCategory(avatarCollection.WardrobeIndex);
		if( null != collections ) {
			collections.Remove(avatarCollection); 
		}
		// second, delete the historic old one
		System.Collections.Generic.List<System.Int32> packIndices  = GetWardrobePackIndices(storySave, anthologySave, avatarCollection.WardrobeIndex);
		if( null != packIndices ) {
			// The packed value built from AvatarIndex and ColorIndex must match what was stored
			// when the collection was added, or this Remove finds nothing.
			packIndices.Remove( AvatarSaveData.CombineIndex(avatarCollection.AvatarIndex, avatarCollection.ColorIndex) );
		}
		//
		Account.Instance2.PendingNames.Remove(avatarCollection.GetFileName());
		//
		collectionsChanged = true;
		// Reference equality: only the exact selected object triggers the filter clear and
		// refresh.
		if( selectedAvatarCollection == avatarCollection ) {
			ClearAvatarCollectionFilter();
			RefreshAvatarCollections(false, 1);
		}

		if( true == showNotification ) {
			ShowDeletedNotification(displayName);
		}
	}

	/// <summary>
	/// Returns the lowest color index not yet used by a collection with the current selection index
	/// in this wardrobe; with used color indices 0, 1 and 3 it returns 2, and a null list gives 0.
	/// </summary>
	private int GetNextAvailableCollectionSlot(int wardrobeIndex) {
		int colorIndex = 0;
		System.Collections.Generic.List<AvatarSaveData> collections = GetCollectionItemsByCategory(wardrobeIndex);
		if( null != collections ) {
			while(true) {
				bool taken = false;
				for( int i = 0; i < collections.Count; i++ ) {
					if( collections[i].AvatarIndex == GetSafeSelectionIndex() && collections[i].ColorIndex == colorIndex ) {
						taken = true; break;
					}
				}
				if( false == taken ) break;
				colorIndex ++;
			}
		}
		return colorIndex;
	}

   	/// <summary>
   	/// Fills the wardrobe's collection list from disk only when the list exists and is empty, so an
   	/// already filled list is never loaded twice; the panel is shown afterwards whatever the load
   	/// outcome.
   	/// </summary>
   	private void LoadAvatarCollections() {
	    try {
			System.Collections.Generic.List<AvatarSaveData> collections = GetCollectionItemsByCategory(GetSelectedWardrobeIndex());
			
	    	if( null != collections 
				 && 0 == collections.Count ) 
			{
				AnthologySave anthologySave = Account.Instance2.FindAnthologyEntry(anthologyHeader.index);
				StorySaveData storySave = null;
				
				// Type 0 means story saves and is used when the previous screen is the story
				// screen; type 1 means lobby, where no story save is needed.
				int slotType = 1;
				if( UiScreenId.screenStory == ScreenStack.PopScreenReturnPrevious() ) {
					slotType = 0;
					storySave = Account.Instance2.GetActiveStory2(-1);
				}
				
				if( null != anthologySave &&
					( 1 == slotType
					 || null != storySave ) ) {
					
					int avatarFilterOrder = GetAvatarFilterOrder(storySave);
					
					System.Collections.Generic.List<System.Int32> packIndices  = GetWardrobePackIndices(storySave, anthologySave, GetSelectedWardrobeIndex());
					
					if( null != packIndices ) {
						System.Collections.Generic.List<int> activeFilters = GetActiveAvatarFilters();

						bool ignoreFilterOnLobby = 1 == slotType && null != anthologyHeader && anthologyHeader.ignoreAvatarFilterForLobby;

						for( int i = 0; i < packIndices.Count; i ++ ) {
							
							// Each entry has its own try/catch, so one bad or missing file skips
							// only that entry.
							try {
								// if the story has ignoreAvatarFilterForLobby, the filter-by-ID is skipped
								if( false == ignoreFilterOnLobby && false == activeFilters.Contains(AvatarSaveData.GetMajorIndex(packIndices[i])) ) continue;

								string resourceName = AvatarSaveData.BuildFileName(slotType, anthologyHeader.index, AvatarSaveData.GetMajorIndex(packIndices[i]), avatarFilterOrder, GetSelectedWardrobeIndex(), AvatarSaveData.GetMinorIndex(packIndices[i]));
								string json;
								if( false == PersistentFileHelper.PersistentFileExists("Collections/" + resourceName)) {
									continue;
								}
								json = PersistentFileHelper.ReadPersistentSlashFile("Collections/" + resourceName);
								
								if(null == json 
								    || json.Length == 0 ) {
									continue;
								}
								// The explicit cast throws for JSON that is not an object, which
								// the inner catch logs.
								JSONObject jsonObject = (JSONObject)JSON.Parse(json);
								if( null == jsonObject ) {
									continue;
								}
								//
								AvatarSaveData collection = new AvatarSaveData();
								collection.FromJson(jsonObject);

								// With auto suffix sync, filter 0 gets an empty style suffix and
								// any other filter gets "+" and its number, such as "+3".
								if( IsAutoSuffixSyncActive() ) {
									if( 0 == currentAvatarFilter ) {
										collection.ApplyStyleVariant("");
									}
									else {
										collection.ApplyStyleVariant("+" + currentAvatarFilter.ToString());
									}
								}


								collection.ValidateComponents();

								if( collection.GetTotalCount() != 0 ) { // basic security
									collections.Add(collection);
								}
							} catch (Exception e) {
								GameUtils.LogException3(e);
							}
						}
					}
				}
			}
		} catch (Exception e) {
			GameUtils.LogException3(e);
		}
		//
		if( null != avatarCollectionsButton && null != avatarCollectionsPanel ) {
			avatarCollectionsButton.SetActive(false);
			avatarCollectionsPanel.SetActive(true);
			SetWardrobeButtonsOffset(true);
			ShowAvatarCollectionsTutorial();
		}
	}

	/// <summary>
	/// Refreshes the collection list first, then shows the selected notification with the
	/// collection's display name.
	/// </summary>
	private void SelectAvatarCollection(AvatarSaveData avatarCollection) {
		RefreshAvatarCollections(true, 1);
		UpdateSelectedNotification(GetItemDisplayName(avatarCollection));
	}

	/// <summary>
	/// Marks social stats data ready only when topPercent is positive and both account checks pass,
	/// and shows the social stats screen only if its manager instance already exists; otherwise the
	/// ready flag is cleared.
	/// </summary>
	private void OpenSocialStatsAvatarScreen() {
		if( topPercent > 0 
		    && Account.Instance2.IsSocialIntegrationPending() 
		    && Account.Instance2.HasPendingSave() ) {
			SocialStatsAvatarManager.dataIsReady = true;
			if( SocialStatsAvatarManager.InstanceInitialized() ) {
				SocialStatsAvatarManager.Instance.InitializeSocialStats(topPercent);
				SocialStatsAvatarManager.Instance.Show();
			}
		}
		else {
			SocialStatsAvatarManager.dataIsReady = false;
		}
	}

	/// <summary>
	/// Uses the lookup that may fall back to a default entry, so the upsell popup shows only when
	/// even that gives null; otherwise the flow needs a face id longer than one character and story
	/// flag 30 to skip the tutorial.
	/// </summary>
	public void ShowSeasonPassPurchasePrompt()
	{
		PassProductInfo passInfo = EntryRegistry.FindEntryByKeyOrDefault(PassCategory.gamePass, true);
		if (passInfo == null)
		{
			SubscriptionUpsellTracker.SetPendingUpsell(AnalyticsEventId.sub90);
			CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedTextFromCatalog("common"), LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("seasoncompletedescspecialepisode"), LocalizationManager2.GetInstance().GetText("proooardevoremercante"), LocalizationManager2.GetInstance().TranslateKey("XXX"), this.OnGamePassRequired, this.DoNothing, UiScreenId.screenPaidMain, 1548f, 47);
		}
		else
		{
			if (faceAssetName.Length > 1)
			{
				if (Account.Instance2.IsStoryFlagSet(30))
				{
					ShowAvatarCollectionsInput();
				}
				else
				{
					ShowConfirmationPopup("</i>.", "OnFullscreenCardOptionClick", LocalizeAvatarTitle(faceAssetName), delegate
					{
						OnFilterTutorialConfirmed();
					});
				}
			}
		}
	}
	/// <summary>
	/// Ignored while characters are animating, so repeated taps cannot start a change
	/// mid-animation.
	/// </summary>
	public void NextAssetOfComponentType() 
    {
		if( isAnimatingCharacters ) return;
		_NextAssetOfComponentType(true, componentTypeFilter);
	}

	private void OnSaveSlotsUpdated() 
    {
		UpdateComponentTitleAndDescription();
	}

	/// <summary>
	/// Restores the previous defaults asset only when the shared one still points at this screen's
	/// anthology header, then always clears the stored header, hides effects tagged "" and "blur",
	/// and deactivates the content and this object.
	/// </summary>
	public void Hide() {
		DestroyPreviewObject();

		if( TransitionEffects.DefaultsAsset == anthologyHeader ) {
			TransitionEffects.DefaultsAsset = previousAnthologyHeader;
		}
		previousAnthologyHeader = null;
		
		if( null != imageEffects ) {
			imageEffects.HideAllEffectsWithTag("");
			imageEffects.HideAllEffectsWithTag("blur");
		}
		
		content.SetActive(false);
		this.gameObject.SetActive(false);
	}

	private void ShowAvatarCollectionsInput() {
		// extraData of -1 is set before the popup opens so it does not carry a value left from an
		// earlier use.
		popupInputMode = 1;
		PopupAvatarCollectionsInput.extraData = -1;
		CommonUserInterface.Instance.ShowPopupAvatarCollectionsInput(collectionsPopupText);
	}

	/// <summary>
	/// Fills OptionalLines with a copy of Lines once, only when it is still null, so later edits to
	/// one array do not change the other; the selection is saved in either case.
	/// </summary>
	private void CopyFilterSetAndRefresh() {
		DialogEntry screenSave = GetCurrentScreenSave();
		if( null != screenSave ) {
			if( null == screenSave.OptionalLines ) {
				screenSave.OptionalLines = new System.String[screenSave.Lines.Length];
				for(int i = 0; i < screenSave.Lines.Length; i++) {
					screenSave.OptionalLines[i] = screenSave.Lines[i];
				}
			}
		}
		SaveSelectionToState(false);
	}

	/// <summary>
	/// Shows the add and selected notifications and hides the rest, skipping any that are not
	/// assigned.
	/// </summary>
	private void ShowAddNotificationState() {
		if(null != avatarCollectionsNotificationAdd) 	avatarCollectionsNotificationAdd.gameObject.SetActive(true);
		if(null != avatarCollectionsNotificationUndo) 	avatarCollectionsNotificationUndo.gameObject.SetActive(false);
		if(null != avatarCollectionsNotificationAlreadyAdded) 	avatarCollectionsNotificationAlreadyAdded.gameObject.SetActive(false);
		if(null != avatarCollectionsNotificationDeleted) 	avatarCollectionsNotificationDeleted.gameObject.SetActive(false);
		if(null != avatarCollectionsNotificationSelected) avatarCollectionsNotificationSelected.gameObject.SetActive(true);
		if(null != avatarCollectionsNotificationUnselected) avatarCollectionsNotificationUnselected.gameObject.SetActive(false);
	}
    
    /// <summary>
    /// Opens settings with the anthology's post-effects setting when the avatar is loaded,
    /// otherwise starts the avatar filter coroutine.
    /// </summary>
    public void OpenSettingsOrSignIn()
	{
		if (FacebookManager.GetInstanceForTitle().IsAvatarLoaded())
		{
			CommonUserInterface.Instance.ShowSettings(true, anthologyHeader.enablePostEffects, false);
		}
		else
		{
			StartCoroutine(RunAvatarFilterRoutine());
		}
	}

	private bool IsPanelButtonAvailable()
    {
		if (IsSlidingPanelButtonAvailable())
		{
			return true;
		}
		return null != slidingPanelButtonHide && slidingPanelButtonHide.gameObject.activeSelf && slidingPanelButtonHide.interactable;
	}

	/// <summary>
	/// Requires the balance flag and an active status for this anthology's index; any missing link
	/// in the asset chain gives false.
	/// </summary>
	private bool HasAvatarCollectionsSettings() {
		if( false == GameBalance.Instance.IsAcfeSet()) {
			return false;
		}
		StatusFlags settings = null;

		if( null != AssetsManager.Instance2 ) {
			if( null != AssetsManager.Instance2.lobbyDataAsset ) {
				if( null != AssetsManager.Instance2.lobbyDataAsset.avatarCollectionsSettingsBalance ) {
					settings = AssetsManager.Instance2.lobbyDataAsset.GetAvatarCollectionsSettingsBalance().FindEntryById(anthologyHeader.index);
				}
			}
		}
		if( null != settings && settings.CheckActive()) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Used as the no-op callback for the second button of the two-button popups.
	/// </summary>
	private void DoNothing() {
	}

}
