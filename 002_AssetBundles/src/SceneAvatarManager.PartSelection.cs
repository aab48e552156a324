/*
 * Runs part of the avatar customization screen. It steps each avatar slot to the next allowed part
 * and rebuilds the preview, adds the current look to saved collections after a game-pass check,
 * queues the backend sync of those collections, and plays a transition when the shown character is
 * swapped. The selection calls read shared instance state: asset names, selected components,
 * allowed-id lists, the current filter and wardrobe settings. They write the chosen component back
 * to that state before each BuildAvatar2 rebuild. Static string fields are the callback names
 * given to backend requests, and isAnnouncementPending limits each error popup to one showing.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class SceneAvatarManager : MonoBehaviour
{
	/// <summary>
	/// HidePanel hides social stats only when this is above zero, so the default of -1 always skips
	/// that step.
	/// </summary>
	public static int topPercent = -1;

	public static int topPercentDifference = 0;

	public static int topPercentActiveStory = -1;

	public static string onAvatarScreenLeft = "OnAvatarScreenLeft";

	public static string onSocialStatsAvatarScreenSuccess = "OnSocialStatsAvatarScreenSuccess";

	public static string onSocialStatsAvatarScreenException = "OnSocialStatsAvatarScreenException";

	public static string onAvatarCollectionsBackendFetchSuccess = "OnAvatarCollectionsBackendFetchSuccess";

	public static string onAvatarCollectionsBackendFetchException = "OnAvatarCollectionsBackendFetchException";

	/// <summary>
	/// The sync success and exception names are both passed to RequestSaveAvatarCollections and
	/// RequestSaveSync in TrySyncAvatarCollections, so both sync paths report back through the same
	/// two names.
	/// </summary>
	public static string onAvatarCollectionsBackendSyncSuccess = "OnAvatarCollectionsBackendSyncSuccess";

	public static string onAvatarCollectionsBackendSyncException = "OnAvatarCollectionsBackendSyncException";

	/// <summary>
	/// The flag is cleared before the popup opens, so repeated calls show nothing until
	/// isAnnouncementPending is set again.
	/// </summary>
	private void ShowStoryLoadErrorPopup()
	{
		if (!isAnnouncementPending)
		{
			return;
		}
		isAnnouncementPending = false;
		CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupPlain(LocalizationManager2.CreateLoggedInstance().GetDecoratedText("storyloaderr4"), LocalizationManager2.CreateLoggedInstance().GetFormattedText(string.Empty), LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("\""), UiScreenId.popupOfferwallConvertDone, 1954f, -62);
	}

	/// <summary>
	/// Uses the same one-shot guard as ShowStoryLoadErrorPopup but shows its popup through the
	/// Instance accessors.
	/// </summary>
	private void ShowAvatarLoadErrorPopup()
	{
		if (isAnnouncementPending)
		{
			isAnnouncementPending = false;
			CommonUserInterface.Instance.ShowOneButtonPopupRecorded(LocalizationManager2.Instance.TranslateKey("\""), LocalizationManager2.Instance.TranslateKey("ord"), LocalizationManager2.Instance.GetPlainFormattedText("ok"), UiScreenId.popupClose, 405f, 106);
		}
	}

	/// <summary>
	/// Drops every selected component, slot and loadout reference. Characters are cleared through
	/// ClearAvatarCharacters before wardrobeSettings is nulled.
	/// </summary>
	private void ClearAssetReferences()
	{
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
	/// Used as the "yes" callback of the subscription popup in AddHairToAvatarCollection. The
	/// pending upsell is logged before the offer is shown.
	/// </summary>
	private void ConfirmSubscriptionRequired()
	{
		SubscriptionUpsellTracker.LogPendingUpsell();
		ShowGamePasses();
	}

	/// <summary>
	/// The current screen save is committed before the collection state is cleared, so the
	/// on-screen selection is kept. popupInputMode -1 marks no input popup. Hiding runs only when
	/// both the button and the panel are assigned.
	/// </summary>
	public void ResetAvatarCollectionsInterface()
	{
		ClearAvatarCollectionFilter();
		pendingAvatarCollection = null;
		CommitSelection(GetCurrentScreenSave());
		ClearCollectionState();
		popupInputMode = -1;
		if (null != avatarCollectionsButton && null != avatarCollectionsPanel)
		{
			HideAvatarCollectionsInterface();
		}
	}

	/// <summary>
	/// A null target is ignored, and a CanvasGroup is added if missing. Alpha stays 1 in both
	/// branches, so disabling blocks clicks and raycasts without changing how the target looks.
	/// </summary>
	private void SetCanvasGroupInteractable(GameObject target, bool interactable)
	{
		if (!(null == target))
		{
			CanvasGroup component = target.GetComponent<CanvasGroup>();
			if (null == component)
			{
				component = target.AddComponent<CanvasGroup>();
			}
			if (interactable)
			{
				component.alpha = 1f;
				component.interactable = true;
				component.blocksRaycasts = true;
			}
			else
			{
				component.alpha = 1f;
				component.interactable = false;
				component.blocksRaycasts = false;
			}
		}
	}

	/// <summary>
	/// Returns the save's chapter index, or 10 when there is no save.
	/// </summary>
	private int GetAvatarFilterOrder(StorySaveData storySave)
	{
		if (storySave != null)
		{
			return storySave.ChapterIndex;
		}
		return 10;
	}

	/// <summary>
	/// Empties the face, clothes and filtered-collection lists and drops any wait for a collections
	/// response. The fade manager is reset only when it is assigned.
	/// </summary>
	private void ResetCollectionState()
	{
		ClearAvatarCollectionFilter();
		faceItems.Clear();
		filteredAvatarCollections.Clear();
		clothesItems.Clear();
		awaitingCollectionsResponse = false;
		lastFilterTitle = null;
		HideAllAvatarCollectionNotifications();
		if (null != avatarCollectionsFadeManager)
		{
			avatarCollectionsFadeManager.ResetForNewVisit();
		}
	}

	/// <summary>
	/// The id string joins face and body with ";" only when both are non-empty. For example, face
	/// "f1" and body "b2" give "f1;b2", while an empty body leaves just "f1".
	/// ShowNoRoomPopupIfPending runs whether or not the add succeeded.
	/// </summary>
	private void ApplyAvatarSelection(string collectionName)
	{
		string selectionIds = faceAssetName;
		if (faceAssetName.Length > 0 && bodyAssetName.Length > 0)
		{
			selectionIds = faceAssetName + ";" + bodyAssetName;
		}
		if (AddItemToAvatarCollection(AvatarPartSlot.face, selectionIds, collectionName))
		{
			changedSlots.Clear();
			changedIds.Clear();
			// isAppendingFilter decides between the added and already-added notifications. Only
			// the added path records the changed slot and id, and the other path drops the pending
			// collection.
			if (isAppendingFilter)
			{
				changedSlots.Add(AvatarPartSlot.face);
				changedIds.Add(selectionIds);
				ShowCollectionAddNotification(AssetLookup.LookupLocalizedText(faceAssetName, "avatarstitle" + anthologyHeader.ResolveAssetIndexNegative().ToString(), LanguageManager.Instance.GetSelectedLanguage()), collectionName);
			}
			else
			{
				pendingAvatarCollection = null;
				ShowAlreadyAddedNotification(AssetLookup.LookupLocalizedText(faceAssetName, "avatarstitle" + anthologyHeader.ResolveAssetIndexNegative().ToString(), LanguageManager.Instance.GetSelectedLanguage()), collectionName);
			}
		}
		ShowNoRoomPopupIfPending();
	}

	/// <summary>
	/// The scale is reset to 1 first, so every false or exception path leaves it at 1. A swap needs
	/// a crossfade effect, at least one character, and a last slot that differs from newSlot and is
	/// fully visible (alpha above 0.99).
	/// </summary>
	private bool TryAnimateCharacterSwap(CharacterRenderTexturePool.CharacterSlot newSlot, int sortingOrder)
	{
		try
		{
			currentAnimationScale = 1f;
			if (newSlot == null)
			{
				return false;
			}
			AssetCustomEffects assetCustomEffects = TransitionEffects.LoadCrossfadeFallbackEffect(null);
			if (null == assetCustomEffects)
			{
				return false;
			}
			if (avatarCharacters.Count == 0)
			{
				return false;
			}
			// The last slot is found by using avatarCharacters.Count - 1 as an index into
			// characterRenderTextures.
			CharacterRenderTexturePool.CharacterSlot lastSlot = characterRenderTextures[avatarCharacters.Count - 1];
			if (lastSlot == null || lastSlot == newSlot || null == lastSlot.canvasGroup || lastSlot.canvasGroup.alpha <= 0.99f)
			{
				return false;
			}
			float duration = TransitionEffects.ResolveDefaultDuration(assetCustomEffects);
			// State is recorded only if the swap starts. HideFadedCharacters runs as its
			// completion callback, and a negative animationScaleImpact is clamped to 0.
			if (TransitionEffects.RunSwapWithCallback(lastSlot, newSlot, assetCustomEffects, sortingOrder, HideFadedCharacters))
			{
				isAnimatingCharacters = true;
				existingCharacterDuration = duration;
				currentAnimationScale = Mathf.Max(assetCustomEffects.animationScaleImpact, 0f);
				return true;
			}
			return false;
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
			return false;
		}
	}

	/// <summary>
	/// A non-null allowed list overrides the defaults even when it is empty.
	/// </summary>
	private List<string> GetClothesFilters()
	{
		if (allowedClothesIds != null)
		{
			return allowedClothesIds;
		}
		return defaultClothesFilters;
	}

	/// <summary>
	/// Without an active game pass, a pending upsell is set and a yes/no popup asks the player to
	/// subscribe. With a pass, an empty hair name does nothing. When story flag 65 is unset, the
	/// tutorial popup is shown instead of the new-collection input.
	/// </summary>
	public void AddHairToAvatarCollection()
	{
		PassProductInfo passInfo = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
		if (passInfo == null)
		{
			SubscriptionUpsellTracker.SetPendingUpsell(AnalyticsEventId.subAvColl);
			CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("avatarcollectionssubrequiredtitle"), LocalizationManager2.Instance.GetLocalizedText("avatarcollectionssubrequired1"), LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), ConfirmSubscriptionRequired, DoNothing, UiScreenId.popupSignInQuestion, 0f, 28);
		}
		else if (hairAssetName.Length > 0)
		{
			if (!Account.Instance2.IsStoryFlagSet(65))
			{
				ShowConfirmationPopup("avatarcollectionstutor2title", "avatarcollectionstutor2body", LocalizeAvatarTitle(hairAssetName), HandleBackInput);
				return;
			}
			ShowNewCollectionInput();
		}
	}

	public void HidePanel()
	{
		SetSlidingPanelShown(false, false);
		// Social stats are hidden only when topPercent is positive, social integration and a save
		// are pending, and the manager exists with its data ready.
		if (topPercent > 0 && Account.Instance2.IsSocialIntegrationPending() && Account.Instance2.HasPendingSave() && SocialStatsAvatarManager.InstanceInitialized() && SocialStatsAvatarManager.dataIsReady)
		{
			SocialStatsAvatarManager.Instance.Hide();
		}
	}

	private List<string> GetAllowedHairNames()
	{
		return allowedFaceIds;
	}

	/// <summary>
	/// Returns true only when a request was sent, so the caller can wait for the sync callback.
	/// Without a pass it returns false before anything is queued.
	/// </summary>
	private bool TrySyncAvatarCollections()
	{
		if (EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass) == null)
		{
			return false;
		}
		SimpleJSON.JSONArray avatarCollections = Account.Instance2.GetSortedAvatarCollections(32);
		// Non-empty collections are sent with a full save. Otherwise a changed flag alone triggers
		// a plain save sync. Both paths clear collectionsChanged before returning.
		if (avatarCollections.Count > 0)
		{
			CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.Instance.GetLocalizedText("serversync"), 96);
			BackendOperationsManager.Instance2.QueueRequestSaveChapterSnapshots();
			BackendOperationsManager.Instance2.QueueRequestSaveSync();
			BackendOperationsManager.Instance2.RequestSaveAvatarCollections(avatarCollections, onAvatarCollectionsBackendSyncSuccess, onAvatarCollectionsBackendSyncException);
			collectionsChanged = false;
			return true;
		}
		if (collectionsChanged)
		{
			collectionsChanged = false;
			CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.Instance.GetLocalizedText("serversync"), 96);
			BackendOperationsManager.Instance2.QueueRequestSaveChapterSnapshots();
			BackendOperationsManager.Instance2.RequestSaveSync(onAvatarCollectionsBackendSyncSuccess, onAvatarCollectionsBackendSyncException);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Writes the selected collection's parts into the current screen save's Lines. It does nothing
	/// without a selected collection or a screen save.
	/// </summary>
	private void ApplySelectedAssetNames()
	{
		if (selectedAvatarCollection == null)
		{
			return;
		}
		DialogEntry screenSave = GetCurrentScreenSave();
		if (screenSave == null)
		{
			return;
		}
		SimpleJSON.JSONArray jSONArray = selectedAvatarCollection.GetOwnedIds(AvatarPartSlot.face);
		if (null != jSONArray && allowedFaceIds != null)
		{
			// Takes the first non-empty face entry whose id is in allowedFaceIds.
			for (int i = 0; i < jSONArray.Count; i++)
			{
				string value = jSONArray[i].Value;
				if (value == null || value.Length == 0)
				{
					continue;
				}
				string text = null;
				// For an entry containing the marker phrase, text keeps everything from the first
				// double quote, and value keeps only what comes before the first space.
				if (value.Contains(" could not be revealed"))
				{
					text = value.Substring(value.IndexOf("\""));
					value = value.Substring(0, value.IndexOf(" "));
				}
				if (!allowedFaceIds.Contains(value))
				{
					continue;
				}
				if (text != null && text.Length > 0)
				{
					// If text does not resolve to a component in the hair slot under the current
					// filter, the entry is skipped.
					if (null == AssetLookup.SelectAvatarComponent(text, AvatarPartSlot.hair, NavigationDirection.next, storyHeader, anthologyHeader, null, currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex()))
					{
						continue;
					}
					screenSave.Lines[1] = text;
				}
				screenSave.Lines[1] = value;
				break;
			}
		}
		// Each lookup overwrites its Lines slot only when it finds a name, so slots it misses keep
		// their earlier values.
		string text2 = FindCollectionItem(AvatarPartSlot.hair, allowedHairIds);
		if (text2 != null)
		{
			screenSave.Lines[0] = text2;
		}
		string text3 = FindCollectionItem(AvatarPartSlot.body, allowedClothesIds);
		if (text3 != null)
		{
			screenSave.Lines[1] = text3;
		}
		string text4 = FindCollectionItem(AvatarPartSlot.trinket, allowedTrinketIds);
		if (text4 != null)
		{
			screenSave.Lines[4] = text4;
		}
	}

	private void DoNothing2()
	{
	}

	private void Start()
	{
		// The narrow-screen layout is applied before the notifications are reset.
		ApplyNarrowScreenLayout();
		ResetAvatarCollectionNotifications();
	}

	/// <summary>
	/// A null notification is ignored. Otherwise exactly one dismiss component is kept on it and
	/// pointed back at this manager.
	/// </summary>
	private void BindNotificationDismiss(QuietNotificationManager notification)
	{
		if (!(null == notification))
		{
			AvatarCollectionsNotificationDismissOnClick avatarCollectionsNotificationDismissOnClick = notification.gameObject.GetComponent<AvatarCollectionsNotificationDismissOnClick>();
			if (null == avatarCollectionsNotificationDismissOnClick)
			{
				avatarCollectionsNotificationDismissOnClick = notification.gameObject.AddComponent<AvatarCollectionsNotificationDismissOnClick>();
			}
			avatarCollectionsNotificationDismissOnClick.sceneAvatarManager = this;
		}
	}

	/// <summary>
	/// Returns true only when auto-suffix sync is active or the anthology header ignores the filter
	/// for the lobby. A null avatar or a missing anthology save gives false.
	/// </summary>
	private bool IsAvatarAllowedInFilter(AvatarSaveData avatar)
	{
		if (avatar == null)
		{
			return false;
		}
		if (IsAutoSuffixSyncActive())
		{
			return true;
		}
		if (null != anthologyHeader && anthologyHeader.ignoreAvatarFilterForLobby)
		{
			return true;
		}
		AnthologySave anthologySave = Account.Instance2.FindEntryById(avatar.AccessoryIndex);
		if (anthologySave == null)
		{
			return false;
		}
		// Past those checks, every remaining path returns false, including a matching order id and
		// the scan of custom filtering options.
		int num = anthologySave.GetAvatarIndex(avatar.WardrobeIndex);
		if (num == avatar.AvatarIndex)
		{
			return false;
		}
		if (null != anthologyHeader && anthologyHeader.customAvatarFilteringOptions != null)
		{
			for (int i = 0; i < anthologyHeader.customAvatarFilteringOptions.Count; i++)
			{
				if (anthologyHeader.customAvatarFilteringOptions[i].avatarFilter == num && anthologyHeader.customAvatarFilteringOptions[i].applyInsideLobby && anthologyHeader.customAvatarFilteringOptions[i].targetedAvatarFilters != null && anthologyHeader.customAvatarFilteringOptions[i].targetedAvatarFilters.Contains(avatar.AvatarIndex))
				{
					return false;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Music is cut over the fader's fade-in duration unless canDiscard is set. LeaveAvatarScreen
	/// runs when the fade-in completes.
	/// </summary>
	private void FadeOutConnectingAnimation()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		if (!canDiscard)
		{
			AudioManager.SharedInstance.KillMusic("", CommonUserInterface.Instance.GetFader().GetFadeInDuration());
		}
		CommonUserInterface.Instance.GetFader().FadeIn(LeaveAvatarScreen);
	}

	/// <summary>
	/// Each slot asks SelectAvatarComponent for the entry after its current name, with a filter
	/// list chosen for that slot. With apply false it only returns the candidate, and with apply
	/// true it stores the result, even null, and rebuilds.
	/// </summary>
	public AssetAvatarComponent _NextAssetOfComponentType(bool apply, AvatarPartSlot slot)
	{
		AssetAvatarComponent assetAvatarComponent;
		switch (slot)
		{
		case AvatarPartSlot.body:
			assetAvatarComponent = AssetLookup.SelectAvatarComponent(bodyAssetName, AvatarPartSlot.body, NavigationDirection.next, storyHeader, anthologyHeader, null, currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
			if (apply)
			{
				bodyAssetComponent = assetAvatarComponent;
				BuildAvatar2(bodyAssetComponent, hairAssetComponent, clothesAssetComponent, countAvatar, hairAvatar, clothesAvatar, true, 1, false);
			}
			return assetAvatarComponent;
		// The face result goes into countAvatar, and its allowed list comes from
		// GetAllowedHairNames.
		case AvatarPartSlot.face:
			assetAvatarComponent = AssetLookup.SelectAvatarComponent(faceAssetName, AvatarPartSlot.face, NavigationDirection.next, storyHeader, anthologyHeader, GetAllowedHairNames(), currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
			if (apply)
			{
				countAvatar = assetAvatarComponent;
				// When the face has parents, the first parent is looked up as a body with
				// NavigationDirection.none. The body is replaced only if that lookup finds a
				// component.
				if (null != countAvatar && countAvatar.parents.Count > 0)
				{
					AssetAvatarComponent assetAvatarComponent2 = AssetLookup.SelectAvatarComponent(countAvatar.parents[0], AvatarPartSlot.body, NavigationDirection.none, storyHeader, anthologyHeader, null, currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
					if (null != assetAvatarComponent2)
					{
						bodyAssetComponent = assetAvatarComponent2;
					}
				}
				BuildAvatar2(bodyAssetComponent, hairAssetComponent, clothesAssetComponent, countAvatar, hairAvatar, clothesAvatar, true, 1, false);
			}
			return assetAvatarComponent;
		case AvatarPartSlot.clothes:
			assetAvatarComponent = AssetLookup.SelectAvatarComponent(clothesAssetName, AvatarPartSlot.clothes, NavigationDirection.next, storyHeader, anthologyHeader, GetClothesFilters(), currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
			if (apply)
			{
				clothesAssetComponent = assetAvatarComponent;
				BuildAvatar2(bodyAssetComponent, hairAssetComponent, clothesAssetComponent, countAvatar, hairAvatar, clothesAvatar, true, 1, false);
			}
			return assetAvatarComponent;
		case AvatarPartSlot.hair:
			assetAvatarComponent = AssetLookup.SelectAvatarComponent(hairAssetName, AvatarPartSlot.hair, NavigationDirection.next, storyHeader, anthologyHeader, GetHairSearchTags(), currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
			if (apply)
			{
				hairAssetComponent = assetAvatarComponent;
				BuildAvatar2(bodyAssetComponent, hairAssetComponent, clothesAssetComponent, countAvatar, hairAvatar, clothesAvatar, true, 1, false);
			}
			return assetAvatarComponent;
		// Trinket results are stored in hairAvatar and filtered by GetActiveItemIds.
		case AvatarPartSlot.trinket:
			assetAvatarComponent = AssetLookup.SelectAvatarComponent(fourthAvatarId, AvatarPartSlot.trinket, NavigationDirection.next, storyHeader, anthologyHeader, GetActiveItemIds(), currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
			if (apply)
			{
				hairAvatar = assetAvatarComponent;
				BuildAvatar2(bodyAssetComponent, hairAssetComponent, clothesAssetComponent, countAvatar, hairAvatar, clothesAvatar, true, 1, false);
			}
			return assetAvatarComponent;
		// Overlay results go into clothesAvatar, and the rebuild receives -1 where the other slots
		// pass 1.
		case AvatarPartSlot.overlay:
			assetAvatarComponent = AssetLookup.SelectAvatarComponent(countId, AvatarPartSlot.overlay, NavigationDirection.next, storyHeader, anthologyHeader, overlayFilters, currentAvatarFilter, equippedItemIds, wardrobeSettings, GetSelectedWardrobeIndex());
			if (apply)
			{
				clothesAvatar = assetAvatarComponent;
				BuildAvatar2(bodyAssetComponent, hairAssetComponent, clothesAssetComponent, countAvatar, hairAvatar, clothesAvatar, true, -1, false);
			}
			return assetAvatarComponent;
		// An unhandled slot returns null and leaves state unchanged.
		default:
			return null;
		}
	}
}
