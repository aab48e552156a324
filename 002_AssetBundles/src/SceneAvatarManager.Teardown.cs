/*
 * Tears down and maintains the avatar dressing screen. DestroyUnusedAvatarPackAssets pops the
 * screen stack and uses the screen underneath to decide which avatar pack bundles to destroy. It
 * then forces a garbage collection and unloads unused resources. The other helpers share the
 * screen's fields: popupInputMode selects how the shared collections input popup is used, the
 * notification widgets are dismissed before another is shown, and the narrow-screen layout scales
 * panels by aspect ratio. Adding clothes to a collection first requires an active game pass, then
 * a one-time confirmation controlled by story flag 66.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class SceneAvatarManager : MonoBehaviour 
{

	/// <summary>
	/// When anthologyHeader is null this returns before popping the screen stack, so no bundles are
	/// destroyed and no garbage collection or resource unload runs.
	/// </summary>
	public void DestroyUnusedAvatarPackAssets()
	{
		if(null == anthologyHeader)
		{
			return;
		}

		// The screen uncovered by this pop picks the branch. Returning to the story keeps the
		// packs the player can still use; returning to the lobby destroys every pack listed in the
		// header.
		var previousScreen = ScreenStack.PopScreenReturnPrevious();
		if(previousScreen == UiScreenId.screenStory)
		{
			ApplicationFocusManager.Deactivate();

			// The three header lists map to slot arguments 0, 1 and 2. A pack is destroyed only
			// when all four checks fail: it is not among the story's packs for that wardrobe, not
			// kept by an owned game pass, not used by a saved avatar, and not exposed by the story.
			for(int i = 0; i < anthologyHeader.avatarScreenAvatarPacks.Count; i++)
			{	
				if(!Account.Instance2.GetActiveStory2(-1).Body.DependsOnPack(anthologyHeader.avatarScreenAvatarPacks[i], 0))
					if(!PackUsageChecker.IsAvatarPackForPromo(Account.Instance2.OwnsGamePass(), anthologyHeader.avatarScreenAvatarPacks[i]))
						if(!Account.Instance2.GetActiveStory2(-1).Body.AvatarPackIsUsedByAnyAvatarWardrobe(anthologyHeader.avatarScreenAvatarPacks[i], 0))
							if(!Account.Instance2.GetActiveStory2(-1).Body.IsPackListed(anthologyHeader.avatarScreenAvatarPacks[i], 0))
								AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAvatarPack, anthologyHeader.avatarScreenAvatarPacks[i]);
			}
			// Same four checks as the first list, but with slot 1.
			for(int i = 0; i < anthologyHeader.avatarScreenAvatarPacks1.Count; i++)
			{
				if(!Account.Instance2.GetActiveStory2(-1).Body.DependsOnPack(anthologyHeader.avatarScreenAvatarPacks1[i], 1))
					if(!PackUsageChecker.IsAvatarPackForPromo(Account.Instance2.OwnsGamePass(), anthologyHeader.avatarScreenAvatarPacks1[i]))
						if(!Account.Instance2.GetActiveStory2(-1).Body.AvatarPackIsUsedByAnyAvatarWardrobe(anthologyHeader.avatarScreenAvatarPacks1[i], 1))
							if(!Account.Instance2.GetActiveStory2(-1).Body.IsPackListed(anthologyHeader.avatarScreenAvatarPacks1[i], 1))
								AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAvatarPack, anthologyHeader.avatarScreenAvatarPacks1[i]);
			}
			// Same four checks again, with slot 2.
			for(int i = 0; i < anthologyHeader.avatarScreenAvatarPacks2.Count; i++)
			{
				if(!Account.Instance2.GetActiveStory2(-1).Body.DependsOnPack(anthologyHeader.avatarScreenAvatarPacks2[i], 2))
					if(!PackUsageChecker.IsAvatarPackForPromo(Account.Instance2.OwnsGamePass(), anthologyHeader.avatarScreenAvatarPacks2[i]))
						if(!Account.Instance2.GetActiveStory2(-1).Body.AvatarPackIsUsedByAnyAvatarWardrobe(anthologyHeader.avatarScreenAvatarPacks2[i], 2))
							if(!Account.Instance2.GetActiveStory2(-1).Body.IsPackListed(anthologyHeader.avatarScreenAvatarPacks2[i], 2))
								AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAvatarPack, anthologyHeader.avatarScreenAvatarPacks2[i]);
			}
			

			// For the pack ids held in the story body, the plain unlocked check is not used. Instead the
			// pack is kept if it is on either header free list, used by a saved avatar, exposed by
			// the story, or kept by an owned game pass; otherwise its bundle is destroyed.
			for(int i = 0; i < Account.Instance2.GetActiveStory2(-1).Body.PackIds.Count; i++)
			{
				if(!Account.Instance2.GetActiveStory2(-1).Body.AvatarPackIsUsedByAnyAvatarWardrobe(Account.Instance2.GetActiveStory2(-1).Body.PackIds[i], 0) &&
					!Account.Instance2.GetActiveStory2(-1).Body.IsPackListed(Account.Instance2.GetActiveStory2(-1).Body.PackIds[i], 0) &&
					!PackUsageChecker.IsAvatarPackForPromo(Account.Instance2.OwnsGamePass(), Account.Instance2.GetActiveStory2(-1).Body.PackIds[i]) &&
					!anthologyHeader.IsAvatarOnFreeList(Account.Instance2.GetActiveStory2(-1).Body.PackIds[i], 0) &&
					!anthologyHeader.IsAvatarOnFreeListExtraData(Account.Instance2.GetActiveStory2(-1).Body.PackIds[i], 0))
				{
					AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAvatarPack, Account.Instance2.GetActiveStory2(-1).Body.PackIds[i]);
					GameUtils.LogDebugIfEnabledFlag("Avatar pack has been destroyed:" + Account.Instance2.GetActiveStory2(-1).Body.PackIds[i].ToString());
				}
				else
				{
					// Every id that escapes destruction is logged as kept, so each entry in the
					// list produces exactly one log line.
					GameUtils.LogDebugIfEnabled("Avatar pack has been kept:" + Account.Instance2.GetActiveStory2(-1).Body.PackIds[i].ToString());
				}
			}

			// The secondary id list uses slot 1 for both the unlock checks and the free-list
			// checks.
			for(int i = 0; i < Account.Instance2.GetActiveStory2(-1).Body.BottomIds.Count; i++)
			{
				if(!Account.Instance2.GetActiveStory2(-1).Body.AvatarPackIsUsedByAnyAvatarWardrobe(Account.Instance2.GetActiveStory2(-1).Body.BottomIds[i], 1) &&
					!Account.Instance2.GetActiveStory2(-1).Body.IsPackListed(Account.Instance2.GetActiveStory2(-1).Body.BottomIds[i], 1) &&
					!PackUsageChecker.IsAvatarPackForPromo(Account.Instance2.OwnsGamePass(), Account.Instance2.GetActiveStory2(-1).Body.BottomIds[i]) &&
					!anthologyHeader.IsAvatarOnFreeList(Account.Instance2.GetActiveStory2(-1).Body.BottomIds[i], 1) &&
					!anthologyHeader.IsAvatarOnFreeListExtraData(Account.Instance2.GetActiveStory2(-1).Body.BottomIds[i], 1))
				{
					AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAvatarPack, Account.Instance2.GetActiveStory2(-1).Body.BottomIds[i]);
					GameUtils.LogDebugIfEnabledFlag("Avatar pack has been destroyed:" + Account.Instance2.GetActiveStory2(-1).Body.BottomIds[i].ToString());
				}
				else
				{
					GameUtils.LogDebugIfEnabled("Avatar pack has been kept:" + Account.Instance2.GetActiveStory2(-1).Body.BottomIds[i].ToString());
				}
			}

			// The collection id list uses slot 2, and still destroys under the AvatarPack bundle
			// kind.
			for(int i = 0; i < Account.Instance2.GetActiveStory2(-1).Body.ShoesItemIds.Count; i++)
			{
				if(!Account.Instance2.GetActiveStory2(-1).Body.AvatarPackIsUsedByAnyAvatarWardrobe(Account.Instance2.GetActiveStory2(-1).Body.ShoesItemIds[i], 2) &&
					!Account.Instance2.GetActiveStory2(-1).Body.IsPackListed(Account.Instance2.GetActiveStory2(-1).Body.ShoesItemIds[i], 2) &&
					!PackUsageChecker.IsAvatarPackForPromo(Account.Instance2.OwnsGamePass(), Account.Instance2.GetActiveStory2(-1).Body.ShoesItemIds[i]) &&
					!anthologyHeader.IsAvatarOnFreeList(Account.Instance2.GetActiveStory2(-1).Body.ShoesItemIds[i], 2) &&
					!anthologyHeader.IsAvatarOnFreeListExtraData(Account.Instance2.GetActiveStory2(-1).Body.ShoesItemIds[i], 2))
				{
					AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAvatarPack, Account.Instance2.GetActiveStory2(-1).Body.ShoesItemIds[i]);
					GameUtils.LogDebugIfEnabledFlag("Avatar pack has been destroyed:" + Account.Instance2.GetActiveStory2(-1).Body.ShoesItemIds[i].ToString());
				}
				else
				{
					GameUtils.LogDebugIfEnabled("Avatar pack has been kept:" + Account.Instance2.GetActiveStory2(-1).Body.ShoesItemIds[i].ToString());
				}
			}
			

			// An extension pack survives only when IsArItemInSubscription reports it as part of
			// the active purchase pack. Extension packs use their own bundle kind.
			for(int i = 0; i < anthologyHeader.avatarScreenAvatarExtensionPacks.Count; i++)
			{
				if(!PackUsageChecker.IsArItemInSubscription(Account.Instance2.OwnsGamePass(), anthologyHeader.avatarScreenAvatarExtensionPacks[i]))
					AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAvatarExtensionPack, anthologyHeader.avatarScreenAvatarExtensionPacks[i]);
			}
		}
		else if(previousScreen == UiScreenId.screenLobby)
		{
			// On the way back to the lobby, all header-listed packs and extension packs are
			// destroyed with no checks. The story body id lists are not visited in this branch.
			ApplicationFocusManager.Activate();
			
			for(int i = 0; i < anthologyHeader.avatarScreenAvatarPacks.Count; i++)
			{
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAvatarPack, anthologyHeader.avatarScreenAvatarPacks[i]);
			}

			for(int i = 0; i < anthologyHeader.avatarScreenAvatarPacks1.Count; i++)
			{
				
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAvatarPack, anthologyHeader.avatarScreenAvatarPacks1[i]);
			}
			for(int i = 0; i < anthologyHeader.avatarScreenAvatarPacks2.Count; i++)
			{
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAvatarPack, anthologyHeader.avatarScreenAvatarPacks2[i]);
			}
			
			for(int i = 0; i < anthologyHeader.avatarScreenAvatarExtensionPacks.Count; i++)
			{
				AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAvatarExtensionPack, anthologyHeader.avatarScreenAvatarExtensionPacks[i]);
			}
		}
		
		// Runs after either branch, and also when the uncovered screen is neither the story nor
		// the lobby. Collecting first lets objects released above become unreferenced before the
		// unload.
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
	}



	/// <summary>
	/// True only when lastClickFrame was recorded in the current frame. For example, frameCount 500
	/// and lastClickFrame 500 give a difference of 0, so the result is true.
	/// </summary>
	private bool IsSameFrame()
	{
		return (Time.frameCount - lastClickFrame) == 0;
	}

	/// <summary>
	/// A non-empty Tag is used as is. Otherwise the name is the page's 1-based position in the
	/// parent list for its WardrobeIndex, so the third page gives "3". A null list gives "0", and a
	/// page missing from the list also gives "0" because IndexOf returns -1.
	/// </summary>
	private string GetItemDisplayName( AvatarSaveData inPage )
	{
		string pageName = inPage.Tag;
		if ( pageName == null || pageName.Length == 0 )
        {
			List<AvatarSaveData> pages = GetCollectionItemsByCategory( inPage.WardrobeIndex );
			int index = 0;
			if( pages != null )
			{
				index = pages.IndexOf( inPage ) + 1;
			}
			pageName = index.ToString();
        }
		return pageName;
	}
	

	/// <summary>
	/// The shown characters and selections are cleared first. The avatar is built only after the
	/// wardrobe is selected and its item ids are loaded; the scroll buttons and eyewear content are
	/// updated last.
	/// </summary>
	private void RefreshAll()
    {
		ClearAvatarCharacters();
		ClearAvatarSelections();
		SelectWardrobeForScreen();
		PlayAvatarMusic();
		LoadWardrobeItemIds();
		InitializeAndBuildAvatar( false, false, 1 );
		UpdateScrollButtonsInteractable();
		SetSlidingPanelShown(true, true);
	}

	/// <summary>
	/// Takes a slot from the character pool before placing it. If placing throws, the exception is
	/// logged and the slot goes back to the pool unless characterRenderTextures already holds it.
	/// The exception is then rethrown, so callers still see the failure.
	/// </summary>
	private void RenderAvatarSafely(bool bRecreateSlot, int renderLayer, AssetAvatarComponent fullBodiesPartsAAC, AssetAvatarComponent fullBodiesExtensionsAAC, AssetAvatarComponent bottomBodiesPartsAAC, AssetAvatarComponent bottomBodiesExtensionsAAC, AssetAvatarComponent topBodiesPartsAAC, AssetAvatarComponent topBodiesExtensionsAAC, TextAlignment pUniquePartChangedEvent)
	{
		CharacterRenderTexturePool.CharacterSlot pNewRenderSlot = AcquirePlayerCharacterHandle();
		try
		{
			PlaceCharacterSlot(pNewRenderSlot, bRecreateSlot, renderLayer, fullBodiesPartsAAC, fullBodiesExtensionsAAC, bottomBodiesPartsAAC, bottomBodiesExtensionsAAC, topBodiesPartsAAC, topBodiesExtensionsAAC, pUniquePartChangedEvent);
		}
		catch(Exception ex)
		{
			GameUtils.LogException3(ex);

			if(null != characterTexturePool && null != pNewRenderSlot && !characterRenderTextures.Contains(pNewRenderSlot))
			{
				characterTexturePool.ReleaseSlot(pNewRenderSlot);
			}

			throw;
		}

	}
	
	/// <summary>
	/// Mode 4 marks the input popup as creating a collection (editing uses 2). extraData is reset
	/// to -1 before the popup opens.
	/// </summary>
	private void OpenCollectionCreatePopup()
    {
		popupInputMode = 4;
		PopupAvatarCollectionsInput.extraData = -1;
		CommonUserInterface.Instance.ShowPopupAvatarCollectionsInput(collectionsPopupText);
	}

	/// <summary>
	/// Returns 0 while auto suffix sync is active, whatever currentAvatarFilter holds.
	/// </summary>
	private int GetSafeSelectionIndex()
    {
		if ( IsAutoSuffixSyncActive() )
        {
			return 0;
        }

		return currentAvatarFilter;
	}

	/// <summary>
	/// The selection is stored before the title refresh and the collection select, so both run
	/// after the new filter is in place.
	/// </summary>
	public void SelectAvatarCollectionFilter(AvatarSaveData filterPart)
    {
		selectedAvatarCollection = filterPart;
		RefreshFilterTitle();
		SelectAvatarCollection(filterPart);
    }

	/// <summary>
	/// The pending flag is cleared before the popup is shown, so a later call will not show the
	/// no-room message again.
	/// </summary>
	private void ShowNoRoomPopupIfPending()
	{
		if ( isAnnouncementPending )
		{
			isAnnouncementPending = false;

			CommonUserInterface.Instance.ShowGenericPopup( LocalizationManager2.Instance.GetLocalizedText( "importanttitle" ),
														LocalizationManager2.Instance.GetLocalizedText( "avatarcollectionsnoroom" ),
														LocalizationManager2.Instance.GetLocalizedText( "ok" ),
														UiScreenId.popupSignInQuestion,
														0.1f,
														28 );
		}
	}

	/// <summary>
	/// Every layer whose GameObject name matches is affected, not just the first one. A true
	/// transition calls Show and a false one calls Hide. A debug line is logged only when no layer
	/// matched.
	/// </summary>
	void ShowOrHideEnvironmentLayer( string name, float frames, float sin, float off, bool transition = true )
	{
		bool found = false;
		for ( int i = 0; i < environmentLayers.Count; i++ )
		{
			if ( environmentLayers[ i ].gameObject.name.Equals( name ) )
			{
				found = true;
				if ( transition )
				{
					environmentLayers[ i ].Show( frames, sin, off, null, false );
				}
				else
				{
					environmentLayers[ i ].Hide( frames, sin, off );
				}
			}
		}
		if( !found )
		  GameUtils.LogDebugIfOn( "Error. ShowHideLayer(), environmentLayer " + name + " not found." );
	}

	/// <summary>
	/// Requires anthologyHeader to be set. Each header list passes its own slot (0, 1 or 2) to
	/// AddAvatarPackHiddenExposedWardrobe, matching the indices used when packs are destroyed.
	/// </summary>
	private void PrepareAvatarPacks()
	{
		for(int i = 0; i < anthologyHeader.avatarScreenAvatarPacks.Count; i++)
		{
			Account.Instance2.GetActiveStory2(-1).Body.AddAvatarPackHiddenExposedWardrobe( anthologyHeader.avatarScreenAvatarPacks[ i ], 0 );
		}

		for(int i = 0; i < anthologyHeader.avatarScreenAvatarPacks1.Count; i++)
		{
			Account.Instance2.GetActiveStory2(-1).Body.AddAvatarPackHiddenExposedWardrobe( anthologyHeader.avatarScreenAvatarPacks1[ i ], 1 );
		}

		for(int i = 0; i < anthologyHeader.avatarScreenAvatarPacks2.Count; i++)
		{
			Account.Instance2.GetActiveStory2(-1).Body.AddAvatarPackHiddenExposedWardrobe( anthologyHeader.avatarScreenAvatarPacks2[i], 2 );
		}
	}
	

	/// <summary>
	/// Only the alpha changes: 0.5 when dimmed and 1.0 otherwise, with RGB kept. Nothing happens
	/// when the object or its Graphic is missing.
	/// </summary>
	private void SetGraphicDimmed( GameObject inMenuItem, bool inDeactivate )
	{
		if( null == inMenuItem ) { return; }

		Graphic graphic = inMenuItem.GetComponent< Graphic >();

		if ( null == graphic ) { return; }

		Color lTempColor = graphic.color;
		if ( inDeactivate )
		{
			 lTempColor.a = 0.5f;
		} else
		{
			lTempColor.a = 1.0f;
		}
		graphic.color = lTempColor;
	}


	/// <summary>
	/// Does nothing when either widget is missing, so other notifications and the header stay
	/// untouched in that case.
	/// </summary>
	private void ShowAlreadyAddedNotification2(string previousCollectionID, string previousCollectionName)
	{
		if(
			(null == avatarCollectionsNotificationAlreadyAdded) ||
			(null == avatarCollectionsNotificationAlreadyAddedTitle)
		)
		{
			return;
		}


		DismissAllNotifications();
		HideStoryHeader();

		// Turning the object off and back on re-runs its enable logic even when it is already
		// active.
		avatarCollectionsNotificationAlreadyAdded.gameObject.SetActive(false);
		avatarCollectionsNotificationAlreadyAdded.gameObject.SetActive(true);




		string showText = LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog(" and input ");
		
		showText = showText.Replace("/", "splash" + GameUtils.TruncateAtIndex( previousCollectionID, 102,"frdelpid" ) + "OnAccountSignInSuccess");

		showText = showText.Replace("{1}", "profilenametitleshort" + GameUtils.TruncateAtIndex( previousCollectionName, -68,"oid" ) + "friendsmaxlimitdefaultfp");


		avatarCollectionsNotificationAlreadyAddedTitle.SetText(showText);
		avatarCollectionsNotificationAlreadyAddedTitle.text = showText;

	}

	/// <summary>
	/// When the header can interact, this discards changes instead of showing the header. Otherwise
	/// it calls Show with 0f.
	/// </summary>
	private void ToggleStoryHeader()
	{
		if(null != storyInterfaceHeaderManager)
		{
			if(storyInterfaceHeaderManager.CanInteract())
			{
				DiscardChanges();
			}
			else
			{
				storyInterfaceHeaderManager.Show(0f);
			}
		}
	}
	
	
	/// <summary>
	/// When swipeTutorialObject is already null this returns, so repeated calls do nothing.
	/// </summary>
	private void FadeOutAvatarCollectionsPanel(bool sliding)
	{
		if(null == swipeTutorialObject)
		{
			return;
		}
		
		
		if(sliding && (null != avatarCollectionsCanvasGroup) )
		{
			FadeOutState anAvatarScreenToPopupTransition = new FadeOutState();
			anAvatarScreenToPopupTransition.fadingObject = swipeTutorialObject;
			
			CanvasGroup refCanvasGroup = avatarCollectionsCanvasGroup;
			
			// Both fields are cleared before the tween starts. Later calls therefore return early,
			// and the fade works on the local copies.
			swipeTutorialObject = null;
			avatarCollectionsCanvasGroup = null;
			
			refCanvasGroup.DOKill();
			// DOKill stops any running tween on the group. The FadeOutState destroys the object
			// once the 0.25 second fade to zero finishes.
			refCanvasGroup.DOFade(0.0f, 0.25f).OnComplete(anAvatarScreenToPopupTransition.DestroyFadingObject);	
		}
		else
		{
			DestroyPreviewObject();
		}
	}


	/// <summary>
	/// Applies only when ScreenIsTooNarrow(960f) reports a narrow screen.
	/// </summary>
	private void ApplyNarrowScreenLayout()
	{
		if(!NarrowScreenScaler.ScreenIsTooNarrow(960f))
		{
			return;
		}
		
		// The multiplier rises from 0 at a height-over-width ratio of 2.0 to 1 at about 2.333. For
		// example, a ratio of 2.1667 gives (0.1667 / 0.333) = 0.5, so the offsets are halved and
		// the scale sits halfway between 1.0 and the downscale value.
		float resizeMultiplier = Mathf.Clamp01((DisplayTuning.AspectRatioHeightOverWidthI() - 2.0f) / 0.33299994f);

		ApplyPanelLayoutAndScale(avatarCollectionsPanel, avatarCollectionsPanelNarrowOffsetX * resizeMultiplier, avatarCollectionsPanelNarrowOffsetY * resizeMultiplier, Mathf.Lerp(1.0f, avatarCollectionsPanelNarrowDownscale, resizeMultiplier));
		ApplyPanelLayoutAndScale(avatarCollectionsButton, avatarCollectionsButtonNarrowOffsetX * resizeMultiplier, avatarCollectionsButtonNarrowOffsetY * resizeMultiplier, Mathf.Lerp(1.0f, avatarCollectionsButtonNarrowDownscale, resizeMultiplier));
	}
	

	private void HideStoryHeader()
    {
		if(null != storyInterfaceHeaderManager)
		{
			storyInterfaceHeaderManager.Hide();
		}
    }
	

	/// <summary>
	/// Acts only while the avatar screen is on top of the stack.
	/// </summary>
	private void ResetAvatarScreenState()
	{
		if( ScreenStack.PeekScreen() != UiScreenId.screenAvatar )
		{
			return;
		}

		// The reopen flag is set before the passes UI closes.
		PassesItem.reopenOnPurchasingScreenLeft = true;
		CommonUserInterface.Instance.GetGamePasses().InstantClose();

		ClearCollectionState();

		// The list is emptied before the three DisableCanvasesAround calls.
		disabledCanvases.Clear();

		DisableCanvasesAround(content);
		DisableCanvasesAround(characterPivot);
		DisableCanvasesAround(slidingPanel);

		if(null != cameraUI2 && null != cameraUI2VFXBack)
		{
			// Records whether the VFX back camera was active before both cameras are switched off.
			isFilterPulsing = cameraUI2VFXBack.gameObject.activeSelf;

			cameraUI2.gameObject.SetActive(false);
			cameraUI2VFXBack.gameObject.SetActive(false);
		}
	}
	

	/// <summary>
	/// When resolveString is non-empty, "XXX" in the body text becomes the string truncated at 16
	/// with "..." and wrapped in double quotes. A null or empty resolveString leaves the body
	/// unchanged. Choosing "no" calls DoNothing3.
	/// </summary>
	private void ShowConfirmationPopup(string titleKey, string bodyKey, string resolveString, UnityAction yesCallBack)
	{
		string popupMessage = LocalizationManager2.Instance.GetLocalizedText(bodyKey);
		if(resolveString != null && resolveString.Length > 0)
			popupMessage = popupMessage.Replace("XXX", "\"" + GameUtils.TruncateAtIndex(resolveString, 16,"...") + "\"");
		
		CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText(titleKey), 
			popupMessage, 
			LocalizationManager2.Instance.GetLocalizedText("yes"), 
			LocalizationManager2.Instance.GetLocalizedText("no"), 
			yesCallBack, DoNothing3, UiScreenId.popupSignInQuestion, 0, 28);
	}

	/// <summary>
	/// Prefers the canvas group of the render texture slot, then the CanvasGroup on the avatar
	/// character, and returns null when both are null. indexNum must be in range for
	/// characterRenderTextures, and also for avatarCharacters when the slot is null.
	/// </summary>
	private CanvasGroup GetCollectionCanvasGroup(int indexNum)
	{
		if(null != characterRenderTextures[ indexNum ])
		{
			return characterRenderTextures[ indexNum ].canvasGroup;
		} else if(null != avatarCharacters[ indexNum ])
		{
			return avatarCharacters[ indexNum ].GetComponent<CanvasGroup>();
		}
		else
		{
			return null;
		}
	}


	/// <summary>
	/// Mode 2 marks the shared input popup as editing; creating uses 4.
	/// </summary>
	private void OpenCollectionEditPopup()
    {
		popupInputMode = 2;
		PopupAvatarCollectionsInput.extraData = -1;
		
		CommonUserInterface.Instance.ShowPopupAvatarCollectionsInput(collectionsPopupText);
	}

	/// <summary>
	/// Dismisses notifications and empties the changed slot and id lists, so no pending collection
	/// survives.
	/// </summary>
	private void ClearCollectionState()
	{
		DismissAllNotifications();

		changedSlots.Clear();
		changedIds.Clear();
		pendingAvatarCollection = null;
	}

	private void EnableSlidingPanelHideButton()
	{
		slidingPanelButtonHide.interactable = true;
	}

	private void ExitAvatarCollections()
	{
		// The bucket entry is added before the selected collection entries are removed.
		Account.Instance2.AddToBucket(70);
		RemoveSelectedAvatarCollectionEntries();
	}

	/// <summary>
	/// Only notifications that exist and are active are forced to disappear; null or hidden ones
	/// are skipped.
	/// </summary>
	private void DismissAllNotifications()
	{
		if(null != avatarCollectionsNotificationAdd && avatarCollectionsNotificationAdd.gameObject.activeSelf)
		{
			avatarCollectionsNotificationAdd.ForceDisappearAnimation();
		}

		if(null != avatarCollectionsNotificationUndo && avatarCollectionsNotificationUndo.gameObject.activeSelf)
		{
			avatarCollectionsNotificationUndo.ForceDisappearAnimation();
		}

		if(null != avatarCollectionsNotificationAlreadyAdded && avatarCollectionsNotificationAlreadyAdded.gameObject.activeSelf)
		{
			avatarCollectionsNotificationAlreadyAdded.ForceDisappearAnimation();
		}

		if(null != avatarCollectionsNotificationDeleted && avatarCollectionsNotificationDeleted.gameObject.activeSelf)
		{
			avatarCollectionsNotificationDeleted.ForceDisappearAnimation();
		}

		if(null != avatarCollectionsNotificationSelected && avatarCollectionsNotificationSelected.gameObject.activeSelf)
		{
			avatarCollectionsNotificationSelected.ForceDisappearAnimation();
		}

		if(null != avatarCollectionsNotificationUnselected && avatarCollectionsNotificationUnselected.gameObject.activeSelf)
		{
			avatarCollectionsNotificationUnselected.ForceDisappearAnimation();
		}
	}

	/// <summary>
	/// Without an active game pass, a pending upsell is recorded and a yes/no popup offers the
	/// subscription. Choosing "yes" calls ConfirmSubscriptionRequired, and nothing is added.
	/// </summary>
	public void AddClothesToAvatarCollection()
	{
		PassProductInfo activePass = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
		if(activePass == null)
		{
			SubscriptionUpsellTracker.SetPendingUpsell(AnalyticsEventId.subAvColl);
			CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("avatarcollectionssubrequiredtitle"), 
				LocalizationManager2.Instance.GetLocalizedText("avatarcollectionssubrequired1"), 
				LocalizationManager2.Instance.GetLocalizedText("yes"), 
				LocalizationManager2.Instance.GetLocalizedText("no"), 
				ConfirmSubscriptionRequired, DoNothing, UiScreenId.popupSignInQuestion, 0, 28);
			return;
		}

		// An empty clothesAssetName does nothing. When story flag 66 is not set, a confirmation
		// showing the localized clothes name appears and "yes" calls TrackAvatarAction. Once the
		// flag is set, the edit popup opens directly.
		if(clothesAssetName.Length > 0)
		{
			if(!Account.Instance2.IsStoryFlagSet(66))
			{
				ShowConfirmationPopup("avatarcollectionstutor3title", "avatarcollectionstutor3body", LocalizeAvatarTitle(clothesAssetName), TrackAvatarAction);
				return;
			}

			OpenCollectionEditPopup();
		}
	}
	
	/// <summary>
	/// Collections are loaded before awaitingCollectionsResponse is cleared, so the flag stays true
	/// until LoadAvatarCollections returns.
	/// </summary>
	private void HideConnectingState()
    {
		CommonUserInterface.Instance.HideConnectingAnimation();
		LoadAvatarCollections();
		awaitingCollectionsResponse = false;
	}
}
